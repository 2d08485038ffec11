/*
 * This dialog extends the GDI settings dialog. It moves every inherited control down one row and
 * puts a plate-size box and an anti-alias check box in the freed top row. Callers set and read the
 * added values through PolygonSize and AntiAlias.
 */
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// OpenGL のレンダラーの設定(板の大きさ、アンチエイリアス、背景色)のダイアログです
	/// </summary>
	class OpenGLSettingWindow : GDISettingWindow
	{
		NumericUpDown polygonBox;
		CheckBox antiBox;

		/// <summary>
		/// ダイアログを初期化します (GDI の背景色の行の上に、板の大きさとアンチエイリアスの行を置きます)
		/// </summary>
		public OpenGLSettingWindow()
		{
			// This runs before the new controls are added, so only the base controls move 30
			// pixels down. Their tab order also shifts by 3, which leaves indexes 0 to 2 for the
			// new row.
			foreach (Control control in Controls)
			{
				control.Top += 30;
				control.TabIndex += 3;
			}
			Label polygonLabel = new Label();
			polygonLabel.Text = "板の大きさ";
			polygonLabel.SetBounds(12, 15, 60, 20);
			polygonLabel.TabIndex = 0;
			polygonBox = new NumericUpDown();
			polygonBox.DecimalPlaces = 3;
			polygonBox.Increment = 0.1m;
			polygonBox.Minimum = 0.001m;
			polygonBox.Maximum = 100000m;
			polygonBox.SetBounds(75, 12, 80, 20);
			polygonBox.TabIndex = 1;
			antiBox = new CheckBox();
			antiBox.Text = "アンチエイリアス";
			antiBox.SetBounds(170, 12, 120, 20);
			antiBox.TabIndex = 2;
			Controls.AddRange(new Control[] { polygonLabel, polygonBox, antiBox });
			ClientSize = new Size(292, 114);
		}

		/// <summary>
		/// 板(画像を貼る四角形)の大きさの倍率を取得又は設定します
		/// </summary>
		public double PolygonSize
		{
			get { return (double)polygonBox.Value; }
			// The box allows 0.001 to 100000. A value outside that range makes the NumericUpDown
			// setter throw ArgumentOutOfRangeException.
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
	}
}
