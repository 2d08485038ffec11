using System;
using NiVE2.Drawing;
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

        /// <summary>
        /// 指定した時間の画像 (エフェクトをかけたもの) を取得します
        /// </summary>
        /// <param name="time">コンポジションの時間</param>
        /// <returns>画像 (その時間に映像がない場合は null)</returns>
        NBitmap GetImage(double time);

        /// <summary>
        /// 指定した時間の変換行列を取得します
        /// </summary>
        /// <remarks>
        /// 画像の座標 (左上が原点、Z = 0) をコンポジションの座標に変換します。親レイヤーの変換も含みます。
        /// </remarks>
        /// <param name="time">コンポジションの時間</param>
        Matrix4D GetMatrix(double time);
    }
}
