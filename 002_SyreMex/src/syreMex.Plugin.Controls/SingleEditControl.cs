/*
 * Edits one number with two decimal places through a NumericUpDown.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 実数(SingleProperty)を編集するコントロール
	/// </summary>
	public class SingleEditControl : PropertyEditSkeleton {
		private NumericUpDown number;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public SingleEditControl(string name)
			: base(name) {
			number = AddNumber("", 2);
			number.ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// エディタに値を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			SingleProperty p = (SingleProperty)property;
			// The range shown comes from the displayed value, but number_ValueChanged takes its
			// range from the default property, so every stored value carries the default's range.
			ShowNumber(number, p.TypeSafeValue, p.MaxValue, p.MinValue);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			SingleProperty p = (SingleProperty)DefaultProperty;
			SetValue(new SingleProperty(PropertyName, (float)number.Value, p.MaxValue, p.MinValue));
		}
	}
}
