using System;

namespace NiVE2.Plugin.Utils
{
    /// <summary>
    /// レンダラが対応するレイヤースイッチ
    /// </summary>
    /// <remarks>
    /// 対応していないスイッチはタイムラインで操作できず、レンダリングでも使われません。
    /// </remarks>
    [Serializable]
    public class LayerSwitch
    {
        /// <summary>
        /// 3D レイヤーに対応するかどうかを取得または設定します
        /// </summary>
        public bool Enable3D { get; set; }

        /// <summary>
        /// モーションブラーに対応するかどうかを取得または設定します
        /// </summary>
        public bool MotionBlur { get; set; }

        /// <summary>
        /// 高画質での描画に対応するかどうかを取得または設定します
        /// </summary>
        public bool HighRenderingQuality { get; set; }
    }
}
