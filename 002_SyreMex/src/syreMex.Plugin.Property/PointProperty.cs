using System;
using System.Drawing;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 整数の座標(Point)のプロパティ。実数の座標としても読めます
	/// </summary>
	[Serializable]
	public class PointProperty : PointFProperty {
		/// <summary>
		/// PointPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="maxX">Xの最大値</param>
		/// <param name="minX">Xの最小値</param>
		/// <param name="maxY">Yの最大値</param>
		/// <param name="minY">Yの最小値</param>
		public PointProperty(string name, Point value, float maxX, float minX, float maxY, float minY)
			: base(name, value, maxX, minX, maxY, minY) {
		}

		/// <summary>
		/// 値を取得します
		/// </summary>
		public new Point TypeSafeValue {
			get { return Point.Round(base.TypeSafeValue); }
		}

		/// <summary>
		/// 次のキーフレームの座標まで直線で補間し、整数に丸めます
		/// </summary>
		public override IEffectProperty Interpolate(IEffectProperty next, double rate) {
			PointFProperty p = (PointFProperty)base.Interpolate(next, rate);
			return new PointProperty(PropertyName, Point.Round(p.TypeSafeValue), MaxX, MinX, MaxY, MinY);
		}
	}
}
