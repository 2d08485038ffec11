/*
 * Paints the background image of a borderless, screen-centred window that does not appear in the
 * taskbar. The image holds a vertical gradient, a fixed title, the assembly version and
 * caller-supplied text near the bottom. Subclasses call DrawText whenever that text changes. Each
 * call builds a fresh bitmap at the current client size, swaps it in as BackgroundImage and
 * disposes the previous one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 枠のない、スプラッシュ画像の上に文字を描くウィンドウ (「NiVEについて」の基本クラス)
    /// </summary>
    /// <remarks>
    /// スプラッシュ画像はないので、仮の背景にプログラム名とバージョンを描きます。
    /// </remarks>
    class LayeredSplash : Form
    {
        private string createBy = "";
        private bool directionRightToLeft;

        public LayeredSplash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // Double buffering reduces flicker when Invalidate repaints the stretched background.
            DoubleBuffered = true;
        }

        /// <summary>
        /// スプラッシュ画像の作者を取得します (ない場合は空文字列)
        /// </summary>
        protected string CreateBy
        {
            get { return createBy; }
        }

        /// <summary>
        /// 文字を右から (右寄せで) 描くかどうかを取得します
        /// </summary>
        protected bool DirectionRightToLeft
        {
            get { return directionRightToLeft; }
        }

        /// <summary>
        /// スプラッシュ画像に文字を描いて表示します
        /// </summary>
        /// <param name="text">画像の下部に描く文字列</param>
        protected void DrawText(string text)
        {
            // The bitmap matches ClientSize at call time, so set the window size before calling
            // DrawText; a later resize keeps the old image until DrawText runs again.
            Bitmap image = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush back = new LinearGradientBrush(ClientRectangle, Color.FromArgb(40, 48, 72), Color.FromArgb(96, 112, 160), 90F))
            using (Font title = new Font(Font.FontFamily, 16F, FontStyle.Bold))
            {
                g.FillRectangle(back, ClientRectangle);
                g.DrawString("PeldariaVisualEffects", title, Brushes.White, 12, 24);
                // The version is read from the assembly that declares LayeredSplash, not from the
                // subclass's assembly.
                g.DrawString("Version " + typeof(LayeredSplash).Assembly.GetName().Version.ToString(), Font, Brushes.White, 14, 60);
                // The text area is the lower half of the client area minus 12-pixel margins: a
                // 400x300 client gives x 12, y 150, width 376, height 138, and Bottom makes
                // wrapped text sit on that area's bottom edge.
                Rectangle area = new Rectangle(12, ClientSize.Height / 2, ClientSize.Width - 24, ClientSize.Height / 2 - 12);
                TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.Bottom |
                    (directionRightToLeft ? TextFormatFlags.Right : TextFormatFlags.Left);
                TextRenderer.DrawText(g, text, Font, area, Color.White, flags);
            }
            // The new image is assigned before the old one is disposed, so the form never points
            // at a disposed background.
            Image old = BackgroundImage;
            BackgroundImage = image;
            if (old != null)
            {
                old.Dispose();
            }
            Invalidate();
        }
    }
}
