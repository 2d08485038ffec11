/*
 * Builds a fixed-size about dialog entirely in code: a label showing the running assembly's
 * version, and a single OK button that is both the accept and the cancel button, so Enter and Esc
 * each close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// バージョン情報のダイアログです
	/// </summary>
	class AboutBox1 : Form
	{
		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		public AboutBox1()
		{
			Label label = new Label();
			// The version comes from the assembly that contains this class.
			label.Text = "PeldariaVisualEffects\r\n\r\nバージョン " + Assembly.GetExecutingAssembly().GetName().Version
				+ "\r\n\r\nhttp://wiki.example/syreMex/";
			label.SetBounds(12, 12, 300, 90);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(237, 110, 75, 23);

			Controls.AddRange(new Control[] { label, ok });
			AcceptButton = ok;
			CancelButton = ok;
			Text = "PeldariaVisualEffects のバージョン情報";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(324, 145);
		}
	}
}
