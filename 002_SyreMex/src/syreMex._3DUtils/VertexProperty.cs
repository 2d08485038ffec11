using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils {
	/// <summary>
	/// 3次元座標(Vertex)のプロパティ
	/// </summary>
	[Serializable]
	public class VertexProperty : IEffectProperty {
		private string name;
		private Vertex value;
		private Vertex max;
		private Vertex min;

		/// <summary>
		/// VertexPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="max">各座標の最大値</param>
		/// <param name="min">各座標の最小値</param>
		public VertexProperty(string name, Vertex value, Vertex max, Vertex min) {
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
		public Vertex TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 各座標の最大値を取得します
		/// </summary>
		public Vertex MaxValue {
			get { return max; }
		}

		/// <summary>
		/// 各座標の最小値を取得します
		/// </summary>
		public Vertex MinValue {
			get { return min; }
		}

		/// <summary>
		/// 次のキーフレームの座標まで直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			Vertex to = ((VertexProperty)next).value;
			return new VertexProperty(name, new Vertex(value.X + (to.X - value.X) * rate, value.Y + (to.Y - value.Y) * rate,
				value.Z + (to.Z - value.Z) * rate), max, min);
		}
	}
}
