/*
 * This modal dialog drives an export one frame per timer tick. Once shown, it calls the method
 * from SetMethod for each frame from index through endpoint and updates the bar and the label. It
 * then closes itself with OK when done, or with Cancel after the user cancels. If no method was
 * set, the first tick closes it with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 書き出しを1フレームずつ進め、その進み具合を表示するダイアログです
	/// </summary>
	class ProgressWindow : Form
	{
		ProgressBar bar;
		Label label;
		Timer timer;
		System.Action<int> method;
		int length;
		int index;
		int end;
		bool cancel;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		/// <param name="length">プロジェクトの長さ(フレーム数)</param>
		/// <param name="index">最初に書き出すフレーム</param>
		/// <param name="endpoint">最後に書き出すフレーム</param>
		public ProgressWindow(int length, int index, int endpoint)
		{
			this.length = length;
			this.index = index;
			end = endpoint;

			label = new Label();
			label.SetBounds(12, 12, 300, 20);
			bar = new ProgressBar();
			bar.SetBounds(12, 36, 300, 20);
			bar.Minimum = index;
			// The bar runs to endpoint+1 so it is only full after the last frame. For example,
			// frames 10..19 give a range of 10..20, and after frame 19 index becomes 20.
			bar.Maximum = endpoint + 1;
			Button cancelButton = new Button();
			cancelButton.Text = "キャンセル";
			cancelButton.SetBounds(237, 66, 75, 23);
			cancelButton.Click += new EventHandler(cancelButton_Click);
			timer = new Timer();
			// A 1 ms interval runs one frame per tick on the UI thread, so the cancel click and
			// painting are handled between frames.
			timer.Interval = 1;
			timer.Tick += new EventHandler(timer_Tick);

			Controls.AddRange(new Control[] { label, bar, cancelButton });
			CancelButton = cancelButton;
			Text = "書き出し中";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			// With no control box, the only ways out are the cancel button and Escape through
			// CancelButton.
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(324, 100);
		}

		/// <summary>
		/// キャンセルされたかどうか
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
		}

		/// <summary>
		/// 1フレームを書き出す処理を設定します(引数はフレーム番号)
		/// </summary>
		public void SetMethod(System.Action<int> method)
		{
			this.method = method;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ShowProgress();
			timer.Start();
		}

		void timer_Tick(object sender, EventArgs e)
		{
			// The cancel flag is only checked at the next tick, so the frame in progress always
			// finishes before the dialog closes.
			if (cancel || method == null || index > end)
			{
				timer.Stop();
				DialogResult = cancel ? DialogResult.Cancel : DialogResult.OK;
				return;
			}
			method(index);
			index++;
			ShowProgress();
		}

		void ShowProgress()
		{
			// Math.Min keeps the value within the bar's range even if index has gone past end+1.
			bar.Value = Math.Min(index, end + 1);
			// The label shows the next frame index against the whole project length, not against
			// the chosen range.
			label.Text = string.Format("{0} / {1} フレーム", index, length);
		}

		void cancelButton_Click(object sender, EventArgs e)
		{
			cancel = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
