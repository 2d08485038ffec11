/*
 * Shows a fixed-size modal list of file names and lets the user pick one, which the caller reads
 * through SelectItem after ShowDialog returns OK. OK, Enter and double-click close with OK, and
 * Cancel or Escape close with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// トラックのアイテムを入れ替えるとき、入れ替え先のアイテムを選ぶダイアログです
	/// </summary>
	class MediaChangeWindow : Form
	{
		ListBox list;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		/// <param name="items">選べるアイテムのファイル名</param>
		public MediaChangeWindow(string[] items)
		{
			list = new ListBox();
			list.SetBounds(12, 12, 360, 160);
			list.Items.AddRange(items);
			// Preselecting the first entry means pressing OK at once still returns a name. If
			// items is empty, this setter throws because index 0 does not exist.
			list.SelectedIndex = 0;
			list.DoubleClick += new EventHandler(list_DoubleClick);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(216, 182, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(297, 182, 75, 23);

			Controls.AddRange(new Control[] { list, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "アイテムの入れ替え";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(384, 217);
		}

		/// <summary>
		/// 選ばれたアイテムのファイル名
		/// </summary>
		public string SelectItem
		{
			get { return (string)list.SelectedItem; }
		}

		void list_DoubleClick(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, so a double-click does the same as
			// the OK button.
			DialogResult = DialogResult.OK;
		}
	}
}
