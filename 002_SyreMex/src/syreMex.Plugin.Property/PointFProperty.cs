using System;
using System.Drawing;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 座標(PointF)のプロパティ
	/// </summary>
	[Serializable]
	public class PointFProperty : IEffectProperty {
		private string name;
		private PointF value;
		private float maxX;
		private float minX;
		private float maxY;
		private float minY;

		/// <summary>
		/// PointFPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		/// <param name="maxX">Xの最大値</param>
		/// <param name="minX">Xの最小値</param>
		/// <param name="maxY">Yの最大値</param>
		/// <param name="minY">Yの最小値</param>
		public PointFProperty(string name, PointF value, float maxX, float minX, float maxY, float minY) {
			this.name = name;
			this.value = value;
			this.maxX = maxX;
			this.minX = minX;
			this.maxY = maxY;
			this.minY = minY;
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
		public PointF TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// Xの最大値を取得します
		/// </summary>
		public float MaxX {
			get { return maxX; }
		}

		/// <summary>
		/// Xの最小値を取得します
		/// </summary>
		public float MinX {
			get { return minX; }
		}

		/// <summary>
		/// Yの最大値を取得します
		/// </summary>
		public float MaxY {
			get { return maxY; }
		}

		/// <summary>
		/// Yの最小値を取得します
		/// </summary>
		public float MinY {
			get { return minY; }
		}

		/// <summary>
		/// 次のキーフレームの座標まで直線で補間します
		/// </summary>
		public virtual IEffectProperty Interpolate(IEffectProperty next, double rate) {
			PointF to = ((PointFProperty)next).value;
			return new PointFProperty(name, new PointF((float)(value.X + (to.X - value.X) * rate), (float)(value.Y + (to.Y - value.Y) * rate)),
				maxX, minX, maxY, minY);
		}
	}
}
