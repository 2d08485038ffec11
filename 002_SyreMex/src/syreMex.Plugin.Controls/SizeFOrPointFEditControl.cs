/*
 * Edits a pair of numbers, as width and height for sizes or as X and Y for points; SoPEditType
 * sets the captions, the decimal places and the property type. For the integer point kind, values
 * from edits and from GetProperty both pass through ToPoint, so interpolated positions come back
 * as whole numbers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 座標(PointFProperty・PointProperty)又は大きさ(SizeFProperty)を編集するコントロール
	/// </summary>
	public class SizeFOrPointFEditControl : PropertyEditSkeleton {
		private SoPEditType type;
		private NumericUpDown first;
		private NumericUpDown second;

		/// <summary>
		/// プロパティ名と編集する値の種類を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="type">編集する値の種類</param>
		public SizeFOrPointFEditControl(string name, SoPEditType type)
			: base(name) {
			this.type = type;
			// Integer points show no decimals; sizes and float points show two.
			int decimals = type == SoPEditType.Point ? 0 : 2;
			if (IsSize) {
				// Only the Size kind is captioned as a percentage; SizeOnly has no unit.
				string unit = type == SoPEditType.Size ? "(%)" : "";
				first = AddNumber("幅" + unit, decimals);
				second = AddNumber("高さ" + unit, decimals);
			} else {
				first = AddNumber("X", decimals);
				second = AddNumber("Y", decimals);
			}
			first.ValueChanged += new EventHandler(number_ValueChanged);
			second.ValueChanged += new EventHandler(number_ValueChanged);
		}

		/// <summary>
		/// 指定したフレームでのプロパティを取得します。整数の座標(SoPEditType.Point)では丸めたPointPropertyを返します
		/// </summary>
		public override IEffectProperty GetProperty(int index) {
			IEffectProperty p = base.GetProperty(index);
			// Interpolation can give fractions between key frames; for the integer kind (10.4,
			// 20.6) becomes (10, 21).
			return type == SoPEditType.Point && p != null ? ToPoint((PointFProperty)p) : p;
		}

		/// <summary>
		/// エディタに値を表示します
		/// </summary>
		protected override void ShowValue(IEffectProperty property) {
			if (IsSize) {
				SizeFProperty p = (SizeFProperty)property;
				ShowNumber(first, p.TypeSafeValue.Width, p.MaxWidth, p.MinWidth);
				ShowNumber(second, p.TypeSafeValue.Height, p.MaxHeight, p.MinHeight);
			} else {
				PointFProperty p = (PointFProperty)property;
				ShowNumber(first, p.TypeSafeValue.X, p.MaxX, p.MinX);
				ShowNumber(second, p.TypeSafeValue.Y, p.MaxY, p.MinY);
			}
		}

		private bool IsSize {
			get { return type == SoPEditType.Size || type == SoPEditType.SizeOnly; }
		}

		private static PointProperty ToPoint(PointFProperty p) {
			// Values that are already integer are returned as they are; any other value is rounded
			// and keeps its ranges.
			if (p is PointProperty) return (PointProperty)p;
			return new PointProperty(p.PropertyName, Point.Round(p.TypeSafeValue), p.MaxX, p.MinX, p.MaxY, p.MinY);
		}

		private void number_ValueChanged(object sender, EventArgs e) {
			if (IsSize) {
				// Ranges come from the default property, not from the displayed value, so edits
				// keep the original limits.
				SizeFProperty s = (SizeFProperty)DefaultProperty;
				SetValue(new SizeFProperty(PropertyName, new SizeF((float)first.Value, (float)second.Value),
					s.MaxWidth, s.MinWidth, s.MaxHeight, s.MinHeight));
			} else {
				PointFProperty p = (PointFProperty)DefaultProperty;
				PointFProperty value = new PointFProperty(PropertyName, new PointF((float)first.Value, (float)second.Value), p.MaxX, p.MinX, p.MaxY, p.MinY);
				// The integer kind stores a rounded PointProperty instead of the float value.
				SetValue(type == SoPEditType.Point ? ToPoint(value) : value);
			}
		}
	}
}
