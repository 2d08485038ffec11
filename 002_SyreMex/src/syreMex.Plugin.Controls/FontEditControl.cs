/*
 * Shows a font property's name and point size on a button and edits it with the standard font
 * dialog, passing the chosen font to SetValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// フォント(FontProperty)をフォントの設定ダイアログで編集するコントロール
	/// </summary>
	public class FontEditControl : PropertyEditSkeleton {
		private Button button;
		/// <summary>
		/// The property is kept rather than a Font; a Font is taken from TypeSafeValue when needed
		/// and disposed after each use.
		/// </summary>
		private FontProperty font;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public FontEditControl(string name)
			: base(name) {
			button = new Button();
			button.Width = 140;
			button.Margin = new Padding(1, 0, 1, 0);
			button.Click += new EventHandler(button_Click);
			EditPanel.Controls.Add(button);
		}

		/// <summary>
		/// エディタにフォント名と大きさを表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			font = (FontProperty)property;
			using (Font f = font.TypeSafeValue) {
				// A 12-point Arial font shows as "Arial 12pt".
				button.Text = f.Name + " " + f.SizeInPoints.ToString() + "pt";
			}
		}

		private void button_Click(object sender, EventArgs e) {
			using (FontDialog dialog = new FontDialog())
			using (Font f = font.TypeSafeValue) {
				// The dialog opens on the current font; on Cancel nothing changes.
				dialog.Font = f;
				if (dialog.ShowDialog(this) == DialogResult.OK) {
					SetValue(new FontProperty(PropertyName, dialog.Font));
				}
			}
		}
	}
}
