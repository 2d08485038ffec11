using System;
using System.Drawing;

namespace syreMex._2DUtils {
	/// <summary>
	/// 2次元の座標変換を表す3×3の行列です。
	/// 点は行ベクトル [x y 1] として左から掛け、変換は後から適用するものを右に追加します (System.Drawing.Drawing2D.Matrix の MatrixOrder.Append と同じ)
	/// </summary>
	public class Matrix3D {
		private double[,] m = new double[3, 3];

		/// <summary>
		/// 単位行列で初期化します
		/// </summary>
		public Matrix3D() {
			LoadIdentity();
		}

		/// <summary>
		/// 単位行列に戻します
		/// </summary>
		public void LoadIdentity() {
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					m[i, j] = (i == j) ? 1.0 : 0.0;
				}
			}
		}

		/// <summary>
		/// 指定した行列の変換をこの変換の後に追加します
		/// </summary>
		/// <param name="matrix">追加する変換</param>
		public void Multiply(Matrix3D matrix) {
			Append(matrix.m);
		}

		/// <summary>
		/// 平行移動を追加します
		/// </summary>
		/// <param name="x">X方向の移動量</param>
		/// <param name="y">Y方向の移動量</param>
		public void Translate(float x, float y) {
			Append(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { x, y, 1 } });
		}

		/// <summary>
		/// 原点を中心にした回転を追加します
		/// </summary>
		/// <param name="angle">角度(度、時計回り)</param>
		public void Rotate(float angle) {
			double r = angle * Math.PI / 180.0;
			double c = Math.Cos(r), s = Math.Sin(r);
			Append(new double[,] { { c, s, 0 }, { -s, c, 0 }, { 0, 0, 1 } });
		}

		/// <summary>
		/// 原点を中心にした拡大縮小を追加します
		/// </summary>
		/// <param name="x">X方向の倍率</param>
		/// <param name="y">Y方向の倍率</param>
		public void Scale(float x, float y) {
			Append(new double[,] { { x, 0, 0 }, { 0, y, 0 }, { 0, 0, 1 } });
		}

		/// <summary>
		/// 点を変換します
		/// </summary>
		internal PointF TransformPoint(double x, double y) {
			double w = x * m[0, 2] + y * m[1, 2] + m[2, 2];
			return new PointF((float)((x * m[0, 0] + y * m[1, 0] + m[2, 0]) / w), (float)((x * m[0, 1] + y * m[1, 1] + m[2, 1]) / w));
		}

		/// <summary>
		/// 逆変換の行列を返します。逆変換がない場合は null を返します
		/// </summary>
		internal Matrix3D Inverse() {
			double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
				- m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
				+ m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
			if (det == 0.0 || double.IsNaN(det) || double.IsInfinity(det)) {
				return null;
			}
			Matrix3D inv = new Matrix3D();
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					// 余因子行列の転置
					int r0 = (j + 1) % 3, r1 = (j + 2) % 3, c0 = (i + 1) % 3, c1 = (i + 2) % 3;
					inv.m[i, j] = (m[r0, c0] * m[r1, c1] - m[r0, c1] * m[r1, c0]) / det;
				}
			}
			return inv;
		}

		private void Append(double[,] b) {
			double[,] r = new double[3, 3];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					r[i, j] = m[i, 0] * b[0, j] + m[i, 1] * b[1, j] + m[i, 2] * b[2, j];
				}
			}
			m = r;
		}
	}
}
