/*
 * One dialog serves both creating a project and editing its settings. The newProject flag enables
 * the name, folder and renderer fields only for a new project, while size, frame rate and length
 * stay editable in both cases. The properties read and write the controls directly. OK checks the
 * name and folder only for a new project before closing with OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// 新規プロジェクトとプロジェクト設定のダイアログです
	/// </summary>
	class ProjectWindow : Form
	{
		TextBox nameBox = new TextBox();
		TextBox pathBox = new TextBox();
		NumericUpDown widthBox = new NumericUpDown();
		NumericUpDown heightBox = new NumericUpDown();
		NumericUpDown rateBox = new NumericUpDown();
		NumericUpDown timeBox = new NumericUpDown();
		ComboBox rendererBox = new ComboBox();
		bool newProject;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		/// <param name="title">ダイアログのタイトル</param>
		/// <param name="newProject">新規プロジェクトなら true (名前・保存先・レンダラを選べます)</param>
		public ProjectWindow(string title, bool newProject)
		{
			this.newProject = newProject;
			// Labels are stacked 27 pixels apart starting at y=15, and each input sits 3 pixels
			// higher in the same row. For example, the fifth label (frame rate) is at 15+4*27=123
			// and the rate box at 120.
			string[] labels = new string[] { "プロジェクト名", "保存先", "幅", "高さ", "フレームレート", "時間(秒)", "レンダラ" };
			for (int i = 0; i < labels.Length; i++)
			{
				Label label = new Label();
				label.Text = labels[i];
				label.SetBounds(12, 15 + i * 27, 95, 20);
				Controls.Add(label);
			}
			nameBox.SetBounds(110, 12, 250, 20);
			nameBox.Text = "新規プロジェクト";
			pathBox.SetBounds(110, 39, 214, 20);
			pathBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			Button browse = new Button();
			browse.Text = "...";
			browse.SetBounds(330, 38, 30, 22);
			browse.Click += new EventHandler(browse_Click);
			widthBox.SetBounds(110, 66, 80, 20);
			heightBox.SetBounds(110, 93, 80, 20);
			// Each side is limited to 1..8192 pixels, and the ProjectSize setter throws for a
			// value outside this range.
			widthBox.Minimum = heightBox.Minimum = 1;
			widthBox.Maximum = heightBox.Maximum = 8192;
			widthBox.Value = 640;
			heightBox.Value = 480;
			rateBox.SetBounds(110, 120, 80, 20);
			rateBox.DecimalPlaces = 3;
			rateBox.Minimum = 0.001M;
			// The rate runs from 0.001 to 240 with three decimals. The FrameRate setter throws for
			// values outside that range.
			rateBox.Maximum = 240;
			rateBox.Value = 30;
			timeBox.SetBounds(110, 147, 80, 20);
			timeBox.Minimum = 1;
			timeBox.Maximum = 36000;
			timeBox.Value = 60;
			rendererBox.SetBounds(110, 174, 120, 20);
			rendererBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// The enum values themselves are the items, so the list shows their names and Renderer
			// can cast SelectedItem straight back.
			rendererBox.Items.AddRange(new object[] { SelectedRenderer.GDI, SelectedRenderer.OpenGL, SelectedRenderer.Ex2D });
			rendererBox.SelectedIndex = 0;
			nameBox.Enabled = pathBox.Enabled = browse.Enabled = rendererBox.Enabled = newProject;
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(204, 210, 75, 23);
			ok.Click += new EventHandler(ok_Click);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(285, 210, 75, 23);

			Controls.AddRange(new Control[] { nameBox, pathBox, browse, widthBox, heightBox, rateBox, timeBox, rendererBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(372, 245);
		}

		/// <summary>
		/// プロジェクト名
		/// </summary>
		public string ProjectName
		{
			get { return nameBox.Text; }
			set { nameBox.Text = value; }
		}

		/// <summary>
		/// プロジェクトの保存先フォルダ
		/// </summary>
		public string Path
		{
			get { return pathBox.Text; }
			set { pathBox.Text = value; }
		}

		/// <summary>
		/// 画面サイズ
		/// </summary>
		public Size ProjectSize
		{
			get { return new Size((int)widthBox.Value, (int)heightBox.Value); }
			set
			{
				widthBox.Value = value.Width;
				heightBox.Value = value.Height;
			}
		}

		/// <summary>
		/// フレームレート
		/// </summary>
		public double FrameRate
		{
			get { return (double)rateBox.Value; }
			set { rateBox.Value = (decimal)value; }
		}

		/// <summary>
		/// 時間(秒)
		/// </summary>
		public int Time
		{
			get { return (int)timeBox.Value; }
			set { timeBox.Value = value; }
		}

		/// <summary>
		/// レンダラ
		/// </summary>
		public SelectedRenderer Renderer
		{
			// The cast assumes an item is selected. The constructor starts with the first one,
			// GDI.
			get { return (SelectedRenderer)rendererBox.SelectedItem; }
			set { rendererBox.SelectedItem = value; }
		}

		void browse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = pathBox.Text;
				// The folder is replaced only when the user confirms the browser. Cancelling keeps
				// the typed path.
				if (dialog.ShowDialog(this) == DialogResult.OK) pathBox.Text = dialog.SelectedPath;
			}
		}

		void ok_Click(object sender, EventArgs e)
		{
			// Blank or whitespace-only names are refused, and so are names with characters invalid
			// in file names, so a name like clip:1 fails because of the colon. The OK button has
			// no DialogResult, so returning here keeps the dialog open.
			if (newProject && (nameBox.Text.Trim().Length == 0 || nameBox.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0))
			{
				MessageBox.Show("プロジェクト名が正しくありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The folder must already exist, since this dialog never creates it. For an existing
			// project, neither check runs.
			if (newProject && !Directory.Exists(pathBox.Text))
			{
				MessageBox.Show("保存先のフォルダがありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
