using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 単精度浮動小数点数のプロパティ
	/// </summary>
	[Serializable]
	public class SingleProperty : IEffectProperty {
		private string name;
		private float value;
		private float max;
		private float min;

		/// <summary>
		/// SinglePropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="max">最大値</param>
		/// <param name="min">最小値</param>
		public SingleProperty(string name, float value, float max, float min) {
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
		public float TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 最大値を取得します
		/// </summary>
		public float MaxValue {
			get { return max; }
		}

		/// <summary>
		/// 最小値を取得します
		/// </summary>
		public float MinValue {
			get { return min; }
		}

		/// <summary>
		/// 次のキーフレームの値まで直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			float to = ((SingleProperty)next).value;
			return new SingleProperty(name, (float)(value + (to - value) * rate), max, min);
		}
	}
}
