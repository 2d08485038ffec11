using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 32ビット整数のプロパティ
	/// </summary>
	[Serializable]
	public class Int32Property : IEffectProperty {
		private string name;
		private int value;
		private int max;
		private int min;

		/// <summary>
		/// Int32Propertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="max">最大値</param>
		/// <param name="min">最小値</param>
		public Int32Property(string name, int value, int max, int min) {
			this.name = name;
			this.value = value;
			this.max = max;
			this.min = min;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 値を取得します
		/// </summary>
		public int TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 最大値を取得します
		/// </summary>
		public int MaxValue {
			get { return max; }
		}

		/// <summary>
		/// 最小値を取得します
		/// </summary>
		public int MinValue {
			get { return min; }
		}

		/// <summary>
		/// 次のキーフレームの値まで直線で補間し、整数に丸めます
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			int to = ((Int32Property)next).value;
			return new Int32Property(name, (int)Math.Round(value + ((double)to - value) * rate, MidpointRounding.ToEven), max, min);
		}
	}
}
