/*
 * Edits a VertexRotationProperty as three pairs of fields: a whole-turn count and an angle for
 * each axis. ShowValue gives the count fields the full int range and the angle fields −360..360.
 * Any field change builds a new property from all six fields and passes it to SetValue. The
 * property's TypeSafeValue later combines each pair as turns × 360 + angle.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;

namespace syreMex._3DUtils {
	/// <summary>
	/// X・Y・Z軸まわりの回転(VertexRotationProperty)を軸ごとに回転数と角度で編集するコントロール
	/// </summary>
	public class VertexRotationEditControl : PropertyEditSkeleton {
		/// <summary>
		/// Each axis pairs a turn-count field with an angle field.
		/// </summary>
		private NumericUpDown xRotate, x;
		private NumericUpDown yRotate, y;
		private NumericUpDown zRotate, z;

		/// <summary>
		/// プロパティ名と各軸の回転の名前を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="xName">X軸まわりの回転の名前</param>
		/// <param name="yName">Y軸まわりの回転の名前</param>
		/// <param name="zName">Z軸まわりの回転の名前</param>
		public VertexRotationEditControl(string name, string xName, string yName, string zName)
			: base(name) {
			// Fields are added as turn count and then angle for each axis, and all six share one
			// handler.
			xRotate = AddNumber(xName, 0);
			x = AddNumber("x", 2);
			yRotate = AddNumber(yName, 0);
			y = AddNumber("x", 2);
			zRotate = AddNumber(zName, 0);
			z = AddNumber("x", 2);
			NumericUpDown[] numbers = { xRotate, x, yRotate, y, zRotate, z };
			for (int i = 0; i < numbers.Length; i++) numbers[i].ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// エディタに各軸の回転数と角度を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			VertexRotationProperty p = (VertexRotationProperty)property;
			// Arguments are value, maximum and minimum; turn counts may take any int.
			ShowNumber(xRotate, p.XRotate, int.MaxValue, int.MinValue);
			// Angles are limited to ±360. A count of 1 with an angle of −90, for example, means
			// 270 degrees in total.
			ShowNumber(x, p.X, 360, -360);
			ShowNumber(yRotate, p.YRotate, int.MaxValue, int.MinValue);
			ShowNumber(y, p.Y, 360, -360);
			ShowNumber(zRotate, p.ZRotate, int.MaxValue, int.MinValue);
			ShowNumber(z, p.Z, 360, -360);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			// The constructor takes angle then count for each axis, the reverse of the on-screen
			// field order. The decimal field values are cast to double and int.
			SetValue(new VertexRotationProperty(PropertyName, (double)x.Value, (int)xRotate.Value,
				(double)y.Value, (int)yRotate.Value, (double)z.Value, (int)zRotate.Value));
		}
	}
}
