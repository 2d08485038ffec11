/*
 * Represents a 4×4 transform stored as [row, column] that is built up by premultiplying
 * translation, scale and rotation matrices, so each added step applies after the existing
 * transform to column vectors. View builds a look-at matrix from eye, target and up vectors.
 * Multiple composes two matrices into a new one. GetMatrix flattens the result into the
 * column-major 16-element array that LoadMatrix and MultMatrix take.
 */
using System;

namespace syreMex._3DUtils {
	/// <summary>
	/// 3次元の座標変換を表す4×4の行列です。
	/// 点は列ベクトルとして右から掛けます (OpenGL と同じ)
	/// </summary>
	public class Matrix4D {
		/// <summary>
		/// Elements as [row, column]; Append replaces this array with a new one instead of writing
		/// into it.
		/// </summary>
		private double[,] m;

		/// <summary>
		/// 行列の要素 [行, 列] を指定して初期化します
		/// </summary>
		/// <param name="elements">4×4の要素</param>
		internal Matrix4D(double[,] elements) {
			// The array is stored as given, not copied, so a caller that later changes it also
			// changes this matrix.
			m = elements;
		}

		/// <summary>
		/// 単位行列で初期化します
		/// </summary>
		public Matrix4D()
			: this(new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } }) {
		}

		/// <summary>
		/// 平行移動をこの変換の後に追加します
		/// </summary>
		/// <param name="v">移動量</param>
		public void Translate(Vertex v) {
			// The offsets sit in the last column because points are multiplied as column vectors.
			Append(new double[,] { { 1, 0, 0, v.X }, { 0, 1, 0, v.Y }, { 0, 0, 1, v.Z }, { 0, 0, 0, 1 } });
		}

		/// <summary>
		/// 各軸の拡大縮小をこの変換の後に追加します
		/// </summary>
		/// <param name="v">各軸の倍率</param>
		public void Scale(Vertex v) {
			Append(new double[,] { { v.X, 0, 0, 0 }, { 0, v.Y, 0, 0 }, { 0, 0, v.Z, 0 }, { 0, 0, 0, 1 } });
		}

		/// <summary>
		/// X軸、Y軸、Z軸の順の回転をこの変換の後に追加します
		/// </summary>
		/// <param name="degree">各軸まわりの角度(度)</param>
		public void Rotate(Vertex degree) {
			// Degrees to radians.
			double x = degree.X * Math.PI / 180.0, y = degree.Y * Math.PI / 180.0, z = degree.Z * Math.PI / 180.0;
			// Appending X, then Y, then Z gives m = Rz·Ry·Rx·m_old, so a point is rotated about X
			// first and about Z last.
			Append(new double[,] { { 1, 0, 0, 0 }, { 0, Math.Cos(x), -Math.Sin(x), 0 }, { 0, Math.Sin(x), Math.Cos(x), 0 }, { 0, 0, 0, 1 } });
			Append(new double[,] { { Math.Cos(y), 0, Math.Sin(y), 0 }, { 0, 1, 0, 0 }, { -Math.Sin(y), 0, Math.Cos(y), 0 }, { 0, 0, 0, 1 } });
			Append(new double[,] { { Math.Cos(z), -Math.Sin(z), 0, 0 }, { Math.Sin(z), Math.Cos(z), 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } });
		}

		/// <summary>
		/// 視点、注視点、上方向からビュー行列を作成します (gluLookAt と同じ)
		/// </summary>
		/// <param name="eye">視点</param>
		/// <param name="target">注視点</param>
		/// <param name="up">上方向</param>
		/// <returns>ビュー行列</returns>
		public static Matrix4D View(Vertex eye, Vertex target, Vertex up) {
			// f is the unit direction from eye to target, s is the side axis, and u is the up axis
			// recomputed to be orthogonal to both. If up is parallel to f, the cross product is
			// zero, Normalize returns it unchanged, and both s and u become zero.
			Vertex f = Normalize(new Vertex(target.X - eye.X, target.Y - eye.Y, target.Z - eye.Z));
			Vertex s = Normalize(Cross(f, up));
			Vertex u = Cross(s, f);
			// The rows are the camera axes, with −f in the third row so the camera looks down its
			// own −Z. The last column moves eye to the origin.
			return new Matrix4D(new double[,] {
				{ s.X, s.Y, s.Z, -Dot(s, eye) },
				{ u.X, u.Y, u.Z, -Dot(u, eye) },
				{ -f.X, -f.Y, -f.Z, Dot(f, eye) },
				{ 0, 0, 0, 1 }
			});
		}

		/// <summary>
		/// 2つの行列の積 a×b を返します (b の変換の後に a の変換)
		/// </summary>
		/// <param name="a">左の行列</param>
		/// <param name="b">右の行列</param>
		/// <returns>積</returns>
		public static Matrix4D Multiple(Matrix4D a, Matrix4D b) {
			// The new array starts at zero, so the += below sums over k.
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 4; j++) {
					for (int k = 0; k < 4; k++) {
						// r[i,j] = Σk a[i,k]·b[k,j], the row-by-column product.
						r[i, j] += a.m[i, k] * b.m[k, j];
					}
				}
			}
			return new Matrix4D(r);
		}

		/// <summary>
		/// OpenGL に渡す列優先の配列を取得します
		/// </summary>
		/// <returns>16個の要素</returns>
		public double[] GetMatrix() {
			double[] result = new double[16];
			for (int j = 0; j < 4; j++) {
				for (int i = 0; i < 4; i++) {
					// Element [i,j] goes to index j×4+i; for example, the X translation at [0,3]
					// lands at index 12.
					result[j * 4 + i] = m[i, j];
				}
			}
			return result;
		}

		private void Append(double[,] a) {
			// The added matrix goes on the left, so it is applied after the existing transform.
			m = Multiple(new Matrix4D(a), this).m;
		}

		private static double Dot(Vertex a, Vertex b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		private static Vertex Cross(Vertex a, Vertex b) {
			return new Vertex(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		private static Vertex Normalize(Vertex v) {
			double l = Math.Sqrt(Dot(v, v));
			// A zero-length vector is returned as is, to avoid dividing by zero.
			return l == 0.0 ? v : new Vertex(v.X / l, v.Y / l, v.Z / l);
		}
	}
}
