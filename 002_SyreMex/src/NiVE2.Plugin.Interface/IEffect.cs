using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// オートメーションやプラグインから見たエフェクト
    /// </summary>
    public interface IEffect
    {
        /// <summary>
        /// エフェクトが有効かどうかを取得します
        /// </summary>
        bool EnableEffect { get; }
    }
}
