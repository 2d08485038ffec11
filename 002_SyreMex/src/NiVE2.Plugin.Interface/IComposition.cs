using System;
using System.Drawing;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// オートメーションやプラグインから見たコンポジション
    /// </summary>
    public interface IComposition
    {
        /// <summary>
        /// コンポジションの大きさを取得します
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// 指定した時間に使用されるカメラレイヤーを取得します
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns>カメラレイヤー (カメラがない場合は null)</returns>
        ILayer GetActiveCamera(double time);
    }
}
