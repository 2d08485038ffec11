using System;

namespace syreMex._3DUtils {
	/// <summary>
	/// 3次元空間上の点、又はベクトルを表します
	/// </summary>
	[Serializable]
	public struct Vertex {
		private double x;
		private double y;
		private double z;

		/// <summary>
		/// 座標を指定してVertexを初期化します
		/// </summary>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="z">Z座標</param>
		public Vertex(double x, double y, double z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// X座標を取得又は設定します
		/// </summary>
		public double X {
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Y座標を取得又は設定します
		/// </summary>
		public double Y {
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// Z座標を取得又は設定します
		/// </summary>
		public double Z {
			get { return z; }
			set { z = value; }
		}
	}
}
