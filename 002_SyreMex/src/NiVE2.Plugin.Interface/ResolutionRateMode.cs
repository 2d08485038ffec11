using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// コンポジションのプレビュー解像度
    /// </summary>
    [Serializable]
    public enum ResolutionRateMode
    {
        /// <summary>
        /// フル画質
        /// </summary>
        Full,

        /// <summary>
        /// 1/2 画質
        /// </summary>
        Half,

        /// <summary>
        /// 1/3 画質
        /// </summary>
        Third,

        /// <summary>
        /// 1/4 画質
        /// </summary>
        Quarter,

        /// <summary>
        /// 1/8 画質
        /// </summary>
        Octet
    }
}
