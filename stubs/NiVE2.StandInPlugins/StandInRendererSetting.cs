// Stand-in: settings of the stand-in 2D renderer (StandInRenderer), the renderer plug-in NiVE2 loads from its plugins folder.
using System;
using System.Drawing;
using NiVE2.Core;

namespace NiVE2.StandInPlugins
{
    /// <summary>
    /// 2D レンダラの設定
    /// </summary>
    [Serializable]
    public class StandInRendererSetting : RendererSetting
    {
        /// <summary>
        /// 背景色を取得または設定します (既定は透明)
        /// </summary>
        public Color BackgroundColor { get; set; }
    }
}
