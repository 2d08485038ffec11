/*
 * Edits a true/false property through one check box, turning each change into a new
 * BooleanProperty that goes to SetValue.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 真偽値(BooleanProperty)をチェックボックスで編集するコントロール
	/// </summary>
	public class BooleanEditControl : PropertyEditSkeleton {
		private CheckBox check;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public BooleanEditControl(string name)
			: this(name, "") {
		}

		/// <summary>
		/// プロパティ名とチェックボックスの文字を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="text">チェックボックスの文字</param>
		protected BooleanEditControl(string name, string text)
			: base(name) {
			// The protected overload lets subclasses give the check box a caption; the public
			// constructor leaves it empty.
			check = new CheckBox();
			check.Text = text;
			check.AutoSize = true;
			check.CheckedChanged += new EventHandler(check_CheckedChanged);
			EditPanel.Controls.Add(check);
		}

		/// <summary>
		/// エディタに値を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			// Setting Checked here raises CheckedChanged, but SetValue ignores it while the base
			// class is showing a value, so displaying a value does not create an edit.
			check.Checked = ((BooleanProperty)property).TypeSafeValue;
		}

		private void check_CheckedChanged(object sender, EventArgs e) {
			SetValue(new BooleanProperty(PropertyName, check.Checked));
		}
	}
}
