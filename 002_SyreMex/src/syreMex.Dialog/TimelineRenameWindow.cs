/*
 * Fixed-size dialog with one text box for a track name, which TimelineName reads and writes
 * directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex.Dialog
{
	/// <summary>
	/// トラックの名前を変えるダイアログです
	/// </summary>
	class TimelineRenameWindow : Form
	{
		TextBox nameBox;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		public TimelineRenameWindow()
		{
			Label label = new Label();
			label.Text = "トラック名";
			label.SetBounds(12, 15, 70, 20);
			nameBox = new TextBox();
			nameBox.SetBounds(85, 12, 200, 20);
			Button ok = new Button();
			ok.Text = "OK";
			// A button's DialogResult closes the form with that result when clicked, so no click
			// handlers are needed.
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(129, 44, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(210, 44, 75, 23);

			Controls.AddRange(new Control[] { label, nameBox, ok, cancel });
			// Enter presses OK and Esc presses Cancel.
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "トラックのリネーム";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 80);
		}

		/// <summary>
		/// トラック名を取得又は設定します
		/// </summary>
		public string TimelineName
		{
			// The text is returned as typed, untrimmed and possibly empty.
			get { return nameBox.Text; }
			set { nameBox.Text = value; }
		}
	}
}
