using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// OpenGL のレンダラーの設定(板の大きさ、アンチエイリアス、背景色)のダイアログです
	/// </summary>
	class OpenGLSettingWindow : Form
	{
		NumericUpDown polygonBox;
		CheckBox antiBox;
		Panel colorPanel;
		CheckBox transparentBox;
		Color color = Color.Transparent;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		public OpenGLSettingWindow()
		{
			Label polygonLabel = new Label();
			polygonLabel.Text = "板の大きさ";
			polygonLabel.SetBounds(12, 15, 60, 20);
			polygonBox = new NumericUpDown();
			polygonBox.DecimalPlaces = 3;
			polygonBox.Increment = 0.1m;
			polygonBox.Minimum = 0.001m;
			polygonBox.Maximum = 100000m;
			polygonBox.SetBounds(75, 12, 80, 20);
			antiBox = new CheckBox();
			antiBox.Text = "アンチエイリアス";
			antiBox.SetBounds(170, 12, 120, 20);
			Label colorLabel = new Label();
			colorLabel.Text = "背景色";
			colorLabel.SetBounds(12, 45, 60, 20);
			colorPanel = new Panel();
			colorPanel.BorderStyle = BorderStyle.FixedSingle;
			colorPanel.SetBounds(75, 42, 40, 20);
			Button select = new Button();
			select.Text = "選択...";
			select.SetBounds(121, 40, 70, 23);
			select.Click += new EventHandler(select_Click);
			transparentBox = new CheckBox();
			transparentBox.Text = "透明";
			transparentBox.SetBounds(200, 42, 80, 20);
			transparentBox.CheckedChanged += new EventHandler(transparentBox_CheckedChanged);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(124, 78, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(205, 78, 75, 23);

			Controls.AddRange(new Control[] { polygonLabel, polygonBox, antiBox, colorLabel, colorPanel, select, transparentBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "レンダラの設定";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(292, 114);
			ShowColor();
		}

		/// <summary>
		/// 板(画像を貼る四角形)の大きさの倍率を取得又は設定します
		/// </summary>
		public double PolygonSize
		{
			get { return (double)polygonBox.Value; }
			set { polygonBox.Value = (decimal)value; }
		}

		/// <summary>
		/// アンチエイリアスをかけるかどうかを取得又は設定します
		/// </summary>
		public bool AntiAlias
		{
			get { return antiBox.Checked; }
			set { antiBox.Checked = value; }
		}

		/// <summary>
		/// 背景色を取得又は設定します
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; ShowColor(); }
		}

		void ShowColor()
		{
			transparentBox.Checked = color.A == 0;
			colorPanel.BackColor = color.A == 0 ? SystemColors.Control : color;
		}

		void select_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				if (color.A != 0) dialog.Color = color;
				if (dialog.ShowDialog(this) == DialogResult.OK) Color = dialog.Color;
			}
		}

		void transparentBox_CheckedChanged(object sender, EventArgs e)
		{
			if (transparentBox.Checked) color = Color.Transparent;
			else if (color.A == 0) color = Color.FromArgb(255, color);
			colorPanel.BackColor = color.A == 0 ? SystemColors.Control : color;
		}
	}
}
