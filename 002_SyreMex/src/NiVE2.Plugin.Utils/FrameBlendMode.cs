using System;

namespace NiVE2.Plugin.Utils
{
    /// <summary>
    /// レイヤーのフレームブレンドモード
    /// </summary>
    [Serializable]
    public enum FrameBlendMode
    {
        /// <summary>
        /// フレームブレンドしない
        /// </summary>
        None,

        /// <summary>
        /// 通常のフレームブレンド
        /// </summary>
        Normal,

        /// <summary>
        /// フレームミックス
        /// </summary>
        FrameMix,

        /// <summary>
        /// フレーム単位
        /// </summary>
        Frame,

        /// <summary>
        /// スムージング
        /// </summary>
        Smoothing,

        /// <summary>
        /// 後ろのフレームからブレンド
        /// </summary>
        BlendFromBack,

        /// <summary>
        /// 継ぎ目のないループ
        /// </summary>
        SeamlessLoop,

        /// <summary>
        /// 未判別
        /// </summary>
        Undetected
    }
}
