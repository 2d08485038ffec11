using System;

namespace syreMex._3DUtils {
	/// <summary>
	/// OpenGL で描画するときの視点を表します
	/// </summary>
	public class Camera {
		private Vertex location;
		private Vertex target;
		private Vertex up;
		private double fov;
		private double aspect;
		private Vertex scale = new Vertex(1.0, 1.0, 1.0);

		/// <summary>
		/// 視点、注視点、上方向、視野角、アスペクト比を指定して初期化します
		/// </summary>
		/// <param name="location">視点</param>
		/// <param name="target">注視点</param>
		/// <param name="up">上方向</param>
		/// <param name="fov">視野角(度)</param>
		/// <param name="aspect">アスペクト比</param>
		public Camera(Vertex location, Vertex target, Vertex up, double fov, double aspect) {
			this.location = location;
			this.target = target;
			this.up = up;
			this.fov = fov;
			this.aspect = aspect;
		}

		/// <summary>
		/// 視点を取得します
		/// </summary>
		public Vertex Location {
			get { return location; }
		}

		/// <summary>
		/// 注視点を取得します
		/// </summary>
		public Vertex Target {
			get { return target; }
		}

		/// <summary>
		/// 上方向を取得します
		/// </summary>
		public Vertex Up {
			get { return up; }
		}

		/// <summary>
		/// 視野角(度)を取得します
		/// </summary>
		public double Fov {
			get { return fov; }
		}

		/// <summary>
		/// アスペクト比を取得します
		/// </summary>
		public double Aspect {
			get { return aspect; }
		}

		/// <summary>
		/// ビュー行列の前に掛ける、ワールド座標の拡大縮小の行列を取得します
		/// </summary>
		public Matrix4D Matrix {
			get {
				return new Matrix4D(new double[,] {
					{ scale.X, 0, 0, 0 },
					{ 0, scale.Y, 0, 0 },
					{ 0, 0, scale.Z, 0 },
					{ 0, 0, 0, 1 }
				});
			}
		}

		/// <summary>
		/// 視点を移動します
		/// </summary>
		/// <param name="v">移動量</param>
		public void LocationTranslate(Vertex v) {
			location = new Vertex(location.X + v.X, location.Y + v.Y, location.Z + v.Z);
		}

		/// <summary>
		/// 注視点を移動します
		/// </summary>
		/// <param name="v">移動量</param>
		public void TargetTranslate(Vertex v) {
			target = new Vertex(target.X + v.X, target.Y + v.Y, target.Z + v.Z);
		}

		/// <summary>
		/// 視点を中心に、視線と上方向を X軸、Y軸、Z軸の順に回転します
		/// </summary>
		/// <param name="rotation">各軸まわりの角度(度)</param>
		public void LookAround(Vertex rotation) {
			Vertex d = new Vertex(target.X - location.X, target.Y - location.Y, target.Z - location.Z);
			d = Rotate(d, rotation);
			target = new Vertex(location.X + d.X, location.Y + d.Y, location.Z + d.Z);
			up = Rotate(up, rotation);
		}

		/// <summary>
		/// ワールド座標の拡大縮小を掛け合わせます
		/// </summary>
		/// <param name="v">各軸の倍率</param>
		public void Scale(Vertex v) {
			scale = new Vertex(scale.X * v.X, scale.Y * v.Y, scale.Z * v.Z);
		}

		private static Vertex Rotate(Vertex v, Vertex degree) {
			double x = degree.X * Math.PI / 180.0, y = degree.Y * Math.PI / 180.0, z = degree.Z * Math.PI / 180.0;
			// X軸
			Vertex a = new Vertex(v.X, v.Y * Math.Cos(x) - v.Z * Math.Sin(x), v.Y * Math.Sin(x) + v.Z * Math.Cos(x));
			// Y軸
			Vertex b = new Vertex(a.X * Math.Cos(y) + a.Z * Math.Sin(y), a.Y, -a.X * Math.Sin(y) + a.Z * Math.Cos(y));
			// Z軸
			return new Vertex(b.X * Math.Cos(z) - b.Y * Math.Sin(z), b.X * Math.Sin(z) + b.Y * Math.Cos(z), b.Z);
		}
	}
}
