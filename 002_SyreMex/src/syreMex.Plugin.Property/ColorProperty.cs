/*
 * Holds a named color as an effect property. Interpolate blends each ARGB channel toward the next
 * keyframe's color and rounds it to an integer, producing a new ColorProperty.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 色のプロパティ
	/// </summary>
	[Serializable]
	public class ColorProperty : IEffectProperty {
		private string name;
		private Color value;

		/// <summary>
		/// ColorPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">色</param>
		public ColorProperty(string name, Color value) {
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 色を取得します
		/// </summary>
		public Color TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 次のキーフレームの色までARGBの各成分を直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			Color to = ((ColorProperty)next).value;
			// next must be a ColorProperty, or the cast throws.
			return new ColorProperty(name, Color.FromArgb(Blend(value.A, to.A, rate), Blend(value.R, to.R, rate),
				Blend(value.G, to.G, rate), Blend(value.B, to.B, rate)));
		}

		private static int Blend(int from, int to, double rate) {
			// For example, R from 10 to 15 at rate 0.5 gives 12.5, which rounds to even as 12.
			// With rate in [0, 1) the result stays between the two channel values, so FromArgb
			// gets values in 0..255.
			return (int)Math.Round(from + (to - from) * rate, MidpointRounding.ToEven);
		}
	}
}
