/*
 * A fixed-size modal dialog that lists item names top to bottom and lets the user pick one as a
 * move destination. The caller fills the list through the constructor, may preselect a row with
 * Turn, shows the dialog, and reads Turn back after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 項目の移動先を選ぶダイアログです
	/// </summary>
	class ItemMoveWindow : Form
	{
		ListBox itemList;

		/// <summary>
		/// 並んでいる項目の名前を指定してダイアログを初期化します
		/// </summary>
		/// <param name="items">上から順に並んだ項目の名前</param>
		public ItemMoveWindow(string[] items)
		{
			Label label = new Label();
			label.Text = "移動先";
			label.SetBounds(12, 9, 200, 20);
			itemList = new ListBox();
			itemList.SetBounds(12, 30, 273, 160);
			itemList.Items.AddRange(items);
			// Setting DialogResult on a modal form closes it, so a double-click confirms the row
			// just as the OK button does.
			itemList.DoubleClick += delegate { DialogResult = DialogResult.OK; };
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(129, 200, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(210, 200, 75, 23);

			Controls.AddRange(new Control[] { label, itemList, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "指定位置に移動";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 235);
		}

		/// <summary>
		/// 移動先の位置 (上から何番目か) を取得又は設定します
		/// </summary>
		public int Turn
		{
			// Returns -1 when no row is selected, including after OK with nothing chosen.
			get { return itemList.SelectedIndex; }
			set { itemList.SelectedIndex = value; }
		}
	}
}
