/*
 * Small fixed, centred window without a control box or taskbar entry, showing a title and a
 * changeable progress text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 起動中に進み具合を表示するウインドウです
	/// </summary>
	class SplashWindow : Form
	{
		Label textLabel;

		/// <summary>
		/// ウインドウを初期化します
		/// </summary>
		public SplashWindow()
		{
			Label title = new Label();
			title.Text = "PeldariaVisualEffects";
			title.Font = new Font(Font.FontFamily, 16F, FontStyle.Bold);
			title.SetBounds(12, 12, 376, 32);
			textLabel = new Label();
			textLabel.SetBounds(12, 52, 376, 84);

			Controls.AddRange(new Control[] { title, textLabel });
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 148);
		}

		/// <summary>
		/// 表示する文字列を変えて、すぐに描き直します
		/// </summary>
		/// <param name="text">表示する文字列</param>
		public void ShowText(string text)
		{
			textLabel.Text = text;
			// Refresh repaints at once instead of waiting for a paint message, so the text shows
			// even while the UI thread stays busy.
			Refresh();
		}
	}
}
