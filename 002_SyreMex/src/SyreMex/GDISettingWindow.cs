/*
 * Dialog for the GDI renderer's background color. A swatch, a color picker button and a
 * transparency check box all edit one color field, which the caller reads back through Color after
 * OK. Alpha 0 counts as transparent and shows the swatch in the system control color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// GDI のレンダラーの設定(背景色)のダイアログです
	/// </summary>
	class GDISettingWindow : Form
	{
		Panel colorPanel;
		CheckBox transparentBox;
		Color color = Color.Transparent;

		/// <summary>
		/// ダイアログを初期化します
		/// </summary>
		public GDISettingWindow()
		{
			Label label = new Label();
			label.Text = "背景色";
			label.SetBounds(12, 15, 60, 20);
			colorPanel = new Panel();
			colorPanel.BorderStyle = BorderStyle.FixedSingle;
			colorPanel.SetBounds(75, 12, 40, 20);
			Button select = new Button();
			select.Text = "選択...";
			select.SetBounds(121, 10, 70, 23);
			select.Click += new EventHandler(select_Click);
			transparentBox = new CheckBox();
			transparentBox.Text = "透明";
			transparentBox.SetBounds(200, 12, 80, 20);
			transparentBox.CheckedChanged += new EventHandler(transparentBox_CheckedChanged);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(124, 48, 75, 23);
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(205, 48, 75, 23);

			Controls.AddRange(new Control[] { label, colorPanel, select, transparentBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "レンダラの設定";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(292, 84);
			ShowColor();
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
			// Changing Checked here can raise transparentBox_CheckedChanged, which may rewrite
			// color.
			transparentBox.Checked = color.A == 0;
			colorPanel.BackColor = color.A == 0 ? SystemColors.Control : color;
		}

		void select_Click(object sender, EventArgs e)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				// A transparent color is not handed to the picker, so the picker opens at its own
				// default.
				if (color.A != 0) dialog.Color = color;
				if (dialog.ShowDialog(this) == DialogResult.OK) Color = dialog.Color;
			}
		}

		void transparentBox_CheckedChanged(object sender, EventArgs e)
		{
			// Checking discards the RGB. Unchecking a transparent color makes it opaque with the
			// same RGB, so Color.Transparent becomes opaque white.
			if (transparentBox.Checked) color = Color.Transparent;
			else if (color.A == 0) color = Color.FromArgb(255, color);
			colorPanel.BackColor = color.A == 0 ? SystemColors.Control : color;
		}
	}
}
