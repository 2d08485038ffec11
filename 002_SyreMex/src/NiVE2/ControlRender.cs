/*
 * Draws a one-pixel 3D frame from four lines using system colors, either sunken or raised, with a
 * darker shadow option for dark backgrounds.
 */
using System.Drawing;

namespace NiVE2
{
    /// <summary>
    /// コントロールの描画に使う共通の処理
    /// </summary>
    static class ControlRender
    {
        /// <summary>
        /// 立体的に見える枠を描画します
        /// </summary>
        /// <param name="g">描画先</param>
        /// <param name="x">左端</param>
        /// <param name="y">上端</param>
        /// <param name="width">幅（右端の線はx + widthに引きます）</param>
        /// <param name="height">高さ（下端の線はy + heightに引きます）</param>
        /// <param name="sunken">へこんだ枠のときtrue、浮き出た枠のときfalse</param>
        /// <param name="dark">影を濃い色で描くときtrue（暗い背景の上に描くとき）</param>
        public static void Draw3DRect(Graphics g, float x, float y, float width, float height, bool sunken, bool dark)
        {
            Pen shadow = dark ? SystemPens.ControlDarkDark : SystemPens.ControlDark;
            Pen light = SystemPens.ControlLightLight;
            // Sunken puts the shadow on the top and left and the light on the bottom and right;
            // raised reverses them.
            Pen topLeft = sunken ? shadow : light;
            Pen bottomRight = sunken ? light : shadow;

            // Edges are drawn at x + width and y + height, so x = 0 and width = 10 puts the lines
            // at 0 and 10, spanning 11 pixels.
            float right = x + width;
            float bottom = y + height;

            g.DrawLine(topLeft, x, y, right, y);
            g.DrawLine(topLeft, x, y, x, bottom);
            // The bottom and right lines are drawn last, so they cover the shared top-right and
            // bottom-left corner pixels.
            g.DrawLine(bottomRight, x, bottom, right, bottom);
            g.DrawLine(bottomRight, right, y, right, bottom);
        }
    }
}
