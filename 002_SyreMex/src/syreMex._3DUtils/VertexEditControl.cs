/*
 * Edits a VertexProperty through three numeric fields, one per coordinate. ShowValue loads the
 * value and the per-axis limits into the fields. Any field change builds a new VertexProperty from
 * all three fields and passes it to SetValue. The limits for the new property come from
 * DefaultProperty, so edits keep the range set when the property was created.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;

namespace syreMex._3DUtils {
	/// <summary>
	/// 3次元座標(VertexProperty)を座標ごとに編集するコントロール
	/// </summary>
	public class VertexEditControl : PropertyEditSkeleton {
		private NumericUpDown x;
		private NumericUpDown y;
		private NumericUpDown z;

		/// <summary>
		/// プロパティ名と各座標の名前を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="xName">X座標の名前</param>
		/// <param name="yName">Y座標の名前</param>
		/// <param name="zName">Z座標の名前</param>
		public VertexEditControl(string name, string xName, string yName, string zName)
			: base(name) {
			// Fields are added in X, Y, Z order.
			x = AddNumber(xName, 2);
			y = AddNumber(yName, 2);
			z = AddNumber(zName, 2);
			// All three fields share one handler, and it reads every field, not just the sender.
			x.ValueChanged += new EventHandler(number_ValueChanged);
			y.ValueChanged += new EventHandler(number_ValueChanged);
			z.ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// エディタに座標を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			// Throws InvalidCastException if a different property type is passed.
			VertexProperty p = (VertexProperty)property;
			// The ShowNumber arguments are value, maximum and minimum, in that order.
			ShowNumber(x, p.TypeSafeValue.X, p.MaxValue.X, p.MinValue.X);
			ShowNumber(y, p.TypeSafeValue.Y, p.MaxValue.Y, p.MinValue.Y);
			ShowNumber(z, p.TypeSafeValue.Z, p.MaxValue.Z, p.MinValue.Z);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			// Max and min are taken from DefaultProperty, not from the property last shown.
			VertexProperty p = (VertexProperty)DefaultProperty;
			SetValue(new VertexProperty(PropertyName, new Vertex((double)x.Value, (double)y.Value, (double)z.Value), p.MaxValue, p.MinValue));
		}
	}
}
