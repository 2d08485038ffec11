using System;
using syreMex.Plugin.Interface;

namespace syreMex._3DUtils {
	/// <summary>
	/// X・Y・Z軸まわりの回転(角度と回転数)のプロパティ
	/// </summary>
	[Serializable]
	public class VertexRotationProperty : IEffectProperty {
		private string name;
		private double x;
		private int xRotate;
		private double y;
		private int yRotate;
		private double z;
		private int zRotate;

		/// <summary>
		/// VertexRotationPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="x">X軸まわりの角度(度)</param>
		/// <param name="xRotate">X軸まわりの回転数</param>
		/// <param name="y">Y軸まわりの角度(度)</param>
		/// <param name="yRotate">Y軸まわりの回転数</param>
		/// <param name="z">Z軸まわりの角度(度)</param>
		/// <param name="zRotate">Z軸まわりの回転数</param>
		public VertexRotationProperty(string name, double x, int xRotate, double y, int yRotate, double z, int zRotate) {
			this.name = name;
			this.x = x;
			this.xRotate = xRotate;
			this.y = y;
			this.yRotate = yRotate;
			this.z = z;
			this.zRotate = zRotate;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 回転数を含めた各軸まわりの角度(度)を取得します
		/// </summary>
		public Vertex TypeSafeValue {
			get { return new Vertex(xRotate * 360.0 + x, yRotate * 360.0 + y, zRotate * 360.0 + z); }
		}

		/// <summary>
		/// X軸まわりの角度(度)を取得します
		/// </summary>
		public double X {
			get { return x; }
		}

		/// <summary>
		/// X軸まわりの回転数を取得します
		/// </summary>
		public int XRotate {
			get { return xRotate; }
		}

		/// <summary>
		/// Y軸まわりの角度(度)を取得します
		/// </summary>
		public double Y {
			get { return y; }
		}

		/// <summary>
		/// Y軸まわりの回転数を取得します
		/// </summary>
		public int YRotate {
			get { return yRotate; }
		}

		/// <summary>
		/// Z軸まわりの角度(度)を取得します
		/// </summary>
		public double Z {
			get { return z; }
		}

		/// <summary>
		/// Z軸まわりの回転数を取得します
		/// </summary>
		public int ZRotate {
			get { return zRotate; }
		}

		/// <summary>
		/// 回転数を含めた角度で次のキーフレームまで軸ごとに直線で補間します
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			Vertex from = TypeSafeValue;
			Vertex to = ((VertexRotationProperty)next).TypeSafeValue;
			double tx = from.X + (to.X - from.X) * rate;
			double ty = from.Y + (to.Y - from.Y) * rate;
			double tz = from.Z + (to.Z - from.Z) * rate;
			int rx = (int)Math.Truncate(tx / 360.0), ry = (int)Math.Truncate(ty / 360.0), rz = (int)Math.Truncate(tz / 360.0);
			return new VertexRotationProperty(name, tx - rx * 360.0, rx, ty - ry * 360.0, ry, tz - rz * 360.0, rz);
		}
	}
}
