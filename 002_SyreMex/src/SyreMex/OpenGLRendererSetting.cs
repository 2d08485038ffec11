/*
 * [Serializable] lets these two public fields go into binary-serialized data. The constructor
 * overwrites both field initializers with the given plate size and background color.
 */
using System;
using System.Drawing;

namespace syreMex
{
    /// <summary>
    /// OpenGL のレンダラの設定(板の大きさと背景色)です。プロジェクトに保存されます
    /// </summary>
    [Serializable]
    internal class OpenGLRendererSetting
    {
        public double PolygonSize = 1;

        public Color BackColor = Color.Transparent;

        public OpenGLRendererSetting(double polygonSize, Color backColor)
        {
            PolygonSize = polygonSize;
            BackColor = backColor;
        }
    }
}
