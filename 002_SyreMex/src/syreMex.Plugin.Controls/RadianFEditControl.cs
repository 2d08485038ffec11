/*
 * Edits a rotation as a whole number of turns plus an angle, and rebuilds the RadianFProperty from
 * both editors whenever either one changes.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 回転(RadianFProperty)を回転数と角度で編集するコントロール
	/// </summary>
	public class RadianFEditControl : PropertyEditSkeleton {
		private NumericUpDown rotate;
		private NumericUpDown angle;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public RadianFEditControl(string name)
			: base(name) {
			// Turns have no decimal places; the angle has two and is captioned "x".
			rotate = AddNumber("", 0);
			angle = AddNumber("x", 2);
			rotate.ValueChanged += new EventHandler(number_ValueChanged);
			angle.ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// エディタに値を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			RadianFProperty p = (RadianFProperty)property;
			ShowNumber(rotate, p.Rotate, int.MaxValue, int.MinValue);
			// The angle is clamped to -360..360, while turns cover the int range.
			ShowNumber(angle, p.Angle, 360, -360);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			// Both values are read together: 2 turns and 45.5 give RadianFProperty(name, 2,
			// 45.5f).
			SetValue(new RadianFProperty(PropertyName, (int)rotate.Value, (float)angle.Value));
		}
	}
}
