/*
 * A fixed-size settings dialog with five check boxes stacked one above another and OK and Cancel
 * buttons. The caller sets the bool properties before showing it and reads them back after OK.
 * Each property reads and writes one box's Checked state directly, so nothing is copied or checked
 * until the caller reads it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 環境設定のダイアログです
	/// </summary>
	class OptionWindow : Form
	{
		CheckBox alwaysBox = new CheckBox();
		CheckBox associateBox = new CheckBox();
		CheckBox toolBox = new CheckBox();
		CheckBox waveBox = new CheckBox();
		CheckBox multiBox = new CheckBox();

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		public OptionWindow()
		{
			// The boxes and texts arrays are paired by index, and this order sets each row's
			// position, so associateBox is the bottom row even though it is declared second.
			CheckBox[] boxes = new CheckBox[] { alwaysBox, toolBox, waveBox, multiBox, associateBox };
			string[] texts = new string[] { "操作のたびにプレビューを更新する", "ツールウインドウ形式で表示する",
				"プレビューで音声を再生する", "マルチスレッドでレンダリングする", "プロジェクトファイル(*.nvp)を関連付ける" };
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i].Text = texts[i];
				// Rows are 26 px apart: the fifth box (i = 4) sits at y = 116 and ends at 138,
				// above the buttons at y = 150.
				boxes[i].SetBounds(12, 12 + i * 26, 300, 22);
				Controls.Add(boxes[i]);
			}
			Button ok = new Button();
			ok.Text = "OK";
			// When the form is shown with ShowDialog, a button with a DialogResult closes the
			// dialog and returns that result.
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(156, 150, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(237, 150, 75, 23);

			Controls.AddRange(new Control[] { ok, cancel });
			// AcceptButton and CancelButton map the Enter and Esc keys to the two buttons.
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "環境設定";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(324, 185);
		}

		/// <summary>
		/// 操作のたびにプレビューを更新するかどうか
		/// </summary>
		public bool AlwaysRefresh
		{
			get { return alwaysBox.Checked; }
			set { alwaysBox.Checked = value; }
		}

		/// <summary>
		/// プロジェクトファイルを関連付けるかどうか
		/// </summary>
		public bool Associate
		{
			get { return associateBox.Checked; }
			set { associateBox.Checked = value; }
		}

		/// <summary>
		/// 子ウインドウをツールウインドウ形式にするかどうか
		/// </summary>
		public bool ToolStyle
		{
			get { return toolBox.Checked; }
			set { toolBox.Checked = value; }
		}

		/// <summary>
		/// プレビューで音声を再生するかどうか
		/// </summary>
		public bool WavePlayer
		{
			get { return waveBox.Checked; }
			set { waveBox.Checked = value; }
		}

		/// <summary>
		/// マルチスレッドでレンダリングするかどうか
		/// </summary>
		public bool MultiThread
		{
			get { return multiBox.Checked; }
			set { multiBox.Checked = value; }
		}
	}
}
