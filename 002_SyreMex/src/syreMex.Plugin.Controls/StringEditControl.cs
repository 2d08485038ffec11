/*
 * Shows a StringProperty in one text box on the base class's edit panel and sends every change of
 * its text back through SetValue as a new StringProperty.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 文字列(StringProperty)をテキストボックスで編集するコントロール
	/// </summary>
	public class StringEditControl : PropertyEditSkeleton {
		private TextBox text;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public StringEditControl(string name)
			: base(name) {
			text = new TextBox();
			text.Width = 140;
			text.Margin = new Padding(1, 0, 1, 0);
			text.TextChanged += new EventHandler(text_TextChanged);
			EditPanel.Controls.Add(text);
		}

		/// <summary>
		/// エディタに文字列を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			text.Text = ((StringProperty)property).TypeSafeValue;
		}

		private void text_TextChanged(object sender, EventArgs e) {
			// Setting text.Text in ShowValue also raises TextChanged when the text differs, so
			// showing a value calls SetValue as well, not only typing.
			SetValue(new StringProperty(PropertyName, text.Text));
		}
	}
}
