/*
 * Edits a camera's field of view and aspect ratio through two numeric boxes created by the base
 * class's AddNumber. ShowValue loads both boxes from the property. A change in either box builds a
 * new CameraOptionProperty from both current values and passes it to SetValue.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;

namespace syreMex._3DUtils {
	/// <summary>
	/// カメラの視野角とアスペクト比(CameraOptionProperty)を編集するコントロール
	/// </summary>
	public class CameraOptionEditControl : PropertyEditSkeleton {
		private NumericUpDown fov;
		private NumericUpDown aspect;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public CameraOptionEditControl(string name)
			: base(name) {
			fov = AddNumber("視野角", 2);
			aspect = AddNumber("アスペクト比", 3);
			fov.ValueChanged += new EventHandler(number_ValueChanged);
			aspect.ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// エディタに視野角とアスペクト比を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			CameraOptionProperty p = (CameraOptionProperty)property;
			ShowNumber(fov, p.TypeSafeValue.Fov, 180, 0);
			ShowNumber(aspect, p.TypeSafeValue.Aspect, 100, 0);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			// Both boxes are read on every change, so editing one keeps the other's current value
			// in the new property.
			SetValue(new CameraOptionProperty(PropertyName, (double)fov.Value, (double)aspect.Value));
		}
	}
}
