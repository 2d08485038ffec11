/*
 * Asks for a start frame and an end frame inside a project of the given length. Both boxes range
 * from 0 to length-1, and the end box starts at the last frame. OK closes the dialog only when the
 * start is not after the end. Callers read Index and EndPoint after DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 指定範囲を書き出すときの範囲を決めるダイアログです
	/// </summary>
	class OnTheWayRenderSettingWindow : Form
	{
		NumericUpDown startBox;
		NumericUpDown endBox;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		/// <param name="length">プロジェクトの長さ(フレーム数)</param>
		public OnTheWayRenderSettingWindow(int length)
		{
			Label startLabel = new Label();
			startLabel.Text = "開始フレーム";
			startLabel.SetBounds(12, 15, 90, 20);
			startBox = new NumericUpDown();
			startBox.SetBounds(105, 12, 100, 20);
			// Math.Max keeps the maximum at 0 when length is 0, so an empty project still offers
			// the range 0..0 instead of a maximum of -1.
			startBox.Maximum = Math.Max(length - 1, 0);
			Label endLabel = new Label();
			endLabel.Text = "終了フレーム";
			endLabel.SetBounds(12, 41, 90, 20);
			endBox = new NumericUpDown();
			endBox.SetBounds(105, 38, 100, 20);
			endBox.Maximum = startBox.Maximum;
			// For example, a length of 300 gives a range of 0..299 with the end preset to 299, so
			// the default choice covers the whole project.
			endBox.Value = endBox.Maximum;
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(49, 72, 75, 23);
			ok.Click += new EventHandler(ok_Click);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(130, 72, 75, 23);

			Controls.AddRange(new Control[] { startLabel, startBox, endLabel, endBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "指定範囲を書き出し";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(217, 107);
		}

		/// <summary>
		/// 最初に書き出すフレーム
		/// </summary>
		public int Index
		{
			get { return (int)startBox.Value; }
		}

		/// <summary>
		/// 最後に書き出すフレーム
		/// </summary>
		public int EndPoint
		{
			get { return (int)endBox.Value; }
		}

		void ok_Click(object sender, EventArgs e)
		{
			// The OK button has no DialogResult, so returning here keeps the dialog open. Enter
			// also reaches this check through AcceptButton.
			if (Index > EndPoint)
			{
				MessageBox.Show("開始フレームは終了フレーム以前にして下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
