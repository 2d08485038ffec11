using System;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// オートメーションやプラグインから見たレイヤー
    /// </summary>
    public interface ILayer
    {
        /// <summary>
        /// 映像を持っているかどうかを取得します
        /// </summary>
        bool HaveVideo { get; }

        /// <summary>
        /// 映像が有効かどうかを取得します
        /// </summary>
        bool EnableVideo { get; }

        /// <summary>
        /// 音声が有効かどうかを取得します
        /// </summary>
        bool EnableAudio { get; }

        /// <summary>
        /// 高画質で描画するかどうかを取得します
        /// </summary>
        bool EnableHighRenderingQuality { get; }

        /// <summary>
        /// エフェクトが有効かどうかを取得します
        /// </summary>
        bool EnableEffect { get; }

        /// <summary>
        /// モーションブラーが有効かどうかを取得します
        /// </summary>
        bool EnableMotionBlur { get; }

        /// <summary>
        /// 3D レイヤーかどうかを取得します
        /// </summary>
        bool Enable3D { get; }

        /// <summary>
        /// フレームブレンドモードを取得します
        /// </summary>
        FrameBlendMode FrameBlendMode { get; }
    }
}
