using System;
using NiVE2.Data;

namespace NiVE2.Core
{
    /// <summary>
    /// コンポジションごとのレンダラの設定の基本クラス
    /// </summary>
    /// <remarks>
    /// 設定を持つレンダラはこのクラスから派生した [Serializable] のクラスを作ります。設定はプロジェクトと一緒に保存されます。
    /// </remarks>
    [Serializable]
    public class RendererSetting
    {
        /// <summary>
        /// 中身もすべて複製した設定を作成します
        /// </summary>
        public RendererSetting Clone()
        {
            return (RendererSetting)DataController.DeepCopy(this);
        }
    }
}
