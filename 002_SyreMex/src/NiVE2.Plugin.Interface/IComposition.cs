using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// オートメーションやプラグインから見たコンポジション
    /// </summary>
    public interface IComposition
    {
        /// <summary>
        /// 指定した時間に使用されるカメラレイヤーを取得します
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns>カメラレイヤー (カメラがない場合は null)</returns>
        ILayer GetActiveCamera(double time);
    }
}
