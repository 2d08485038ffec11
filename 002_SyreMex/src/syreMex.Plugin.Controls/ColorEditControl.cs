/*
 * Shows a color property as the background of a flat button and edits it with the standard color
 * dialog, passing the chosen color to SetValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 色(ColorProperty)を色の設定ダイアログで編集するコントロール
	/// </summary>
	public class ColorEditControl : PropertyEditSkeleton {
		private Button button;
		private Color color;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public ColorEditControl(string name)
			: base(name) {
			button = new Button();
			button.Width = 40;
			button.Margin = new Padding(1, 0, 1, 0);
			button.FlatStyle = FlatStyle.Flat;
			button.Click += new EventHandler(button_Click);
			EditPanel.Controls.Add(button);
		}

		/// <summary>
		/// エディタに色を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			// Kept so the click handler can seed the dialog and reuse the alpha value.
			color = ((ColorProperty)property).TypeSafeValue;
			// Forced to full opacity so that a translucent color still shows clearly on the
			// button.
			button.BackColor = Color.FromArgb(255, color);
		}

		private void button_Click(object sender, EventArgs e) {
			using (ColorDialog dialog = new ColorDialog()) {
				dialog.Color = color;
				dialog.FullOpen = true;
				// If the stored color has alpha 128 and the user picks red, the new value is red
				// with alpha 128.
				if (dialog.ShowDialog(this) == DialogResult.OK) {
					// ダイアログでは不透明度を選べないので元の不透明度を残す
					SetValue(new ColorProperty(PropertyName, Color.FromArgb(color.A, dialog.Color)));
				}
			}
		}
	}
}
