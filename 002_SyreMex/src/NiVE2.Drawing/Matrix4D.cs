/*
 * A 4×4 float matrix for 3D transforms that treats points as row vectors. Translate, Scale, Rotate
 * and Append each build a matrix and multiply it on the right of the current one, so it is applied
 * after the earlier transforms. Transform applies the matrix and divides by w. Invert replaces the
 * matrix with its inverse by Gauss-Jordan elimination, and View builds a look-at matrix. The
 * private helpers do the multiplication, row swaps and vector arithmetic.
 */
using System;

namespace NiVE2.Drawing
{
    /// <summary>
    /// 3次元の座標変換に使う4×4の行列
    /// </summary>
    /// <remarks>
    /// 座標は行ベクトルとして左から掛けます（[x y z 1] × 行列）。
    /// 平行移動成分は4行目（[3, 0]～[3, 2]）に入ります。
    /// Translate・Rotateは現在の変換の後に新しい変換を追加します。
    /// </remarks>
    public class Matrix4D
    {
        /// <summary>
        /// Indexed as [row, column]. Row 3 holds the translation and column 3 produces w.
        /// </summary>
        private float[,] m;

        /// <summary>
        /// 単位行列で作成します
        /// </summary>
        public Matrix4D()
        {
            m = Identity();
        }

        /// <summary>
        /// 要素
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="column">列</param>
        public float this[int row, int column]
        {
            get { return m[row, column]; }
        }

        /// <summary>
        /// 平行移動を追加します
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            float[,] t = Identity();
            t[3, 0] = x;
            t[3, 1] = y;
            t[3, 2] = z;
            // Multiplying on the right means t acts after m. Example: Translate(1,0,0) followed by
            // Scale(2,1,1) sends the origin to (1,0,0) and then to (2,0,0).
            m = Multiply(m, t);
        }

        /// <summary>
        /// 拡大縮小を追加します
        /// </summary>
        public void Scale(float x, float y, float z)
        {
            float[,] t = Identity();
            t[0, 0] = x;
            t[1, 1] = y;
            t[2, 2] = z;
            m = Multiply(m, t);
        }

        /// <summary>
        /// 別の行列の変換を追加します
        /// </summary>
        /// <param name="matrix">この変換の後に行う変換</param>
        public void Append(Matrix4D matrix)
        {
            m = Multiply(m, matrix.m);
        }

        /// <summary>
        /// X軸、Y軸、Z軸の順の回転を追加します
        /// </summary>
        /// <param name="x">X軸周りの回転角</param>
        /// <param name="y">Y軸周りの回転角</param>
        /// <param name="z">Z軸周りの回転角</param>
        /// <param name="degree">角度が度数のときtrue、ラジアンのときfalse</param>
        public void Rotate(float x, float y, float z, bool degree)
        {
            // The X rotation is applied first, then Y, then Z.
            double rate = degree ? Math.PI / 180.0 : 1.0;
            m = Multiply(m, Rotation(x * rate, 1, 2));
            m = Multiply(m, Rotation(y * rate, 2, 0));
            m = Multiply(m, Rotation(z * rate, 0, 1));
        }

        /// <summary>
        /// 逆行列にします
        /// </summary>
        public void Invert()
        {
            // The work is done on copies, so m changes only when the inverse is complete.
            float[,] a = (float[,])m.Clone();
            float[,] inv = Identity();

            // For each column, the row with the largest absolute value becomes the pivot. The
            // pivot row is scaled so the pivot is 1, and the column is cleared from every other
            // row. Applying the same row operations to inv turns the identity into the inverse.
            for (int col = 0; col < 4; col++)
            {
                // 絶対値が最大の行を軸にする
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                        pivot = row;
                }
                SwapRows(a, col, pivot);
                SwapRows(inv, col, pivot);

                float p = a[col, col];
                for (int j = 0; j < 4; j++)
                {
                    a[col, j] /= p;
                    inv[col, j] /= p;
                }

                for (int row = 0; row < 4; row++)
                {
                    if (row == col)
                        continue;
                    float f = a[row, col];
                    for (int j = 0; j < 4; j++)
                    {
                        a[row, j] -= f * a[col, j];
                        inv[row, j] -= f * inv[col, j];
                    }
                }
            }

            m = inv;
        }

        /// <summary>
        /// 座標を変換します
        /// </summary>
        /// <param name="v">変換する座標</param>
        /// <returns>変換後の座標</returns>
        public Vertex Transform(Vertex v)
        {
            // Matrices built only from Translate, Scale, Rotate, View and inverses of these keep
            // column 3 at (0,0,0,1), so w is 1 and the division changes nothing.
            float x = v.X * m[0, 0] + v.Y * m[1, 0] + v.Z * m[2, 0] + m[3, 0];
            float y = v.X * m[0, 1] + v.Y * m[1, 1] + v.Z * m[2, 1] + m[3, 1];
            float z = v.X * m[0, 2] + v.Y * m[1, 2] + v.Z * m[2, 2] + m[3, 2];
            float w = v.X * m[0, 3] + v.Y * m[1, 3] + v.Z * m[2, 3] + m[3, 3];
            return new Vertex(x / w, y / w, z / w);
        }

        /// <summary>
        /// 視点から注視点を見るビュー行列を作成します
        /// </summary>
        /// <param name="eye">視点</param>
        /// <param name="target">注視点</param>
        /// <param name="up">上方向</param>
        /// <returns>ワールド座標をカメラ座標（視線が+Z）に変換する行列</returns>
        public static Matrix4D View(Vertex eye, Vertex target, Vertex up)
        {
            // Z points from the eye to the target. X is up × Z, and Y is Z × X; Y is unit length
            // because Z and X are orthonormal.
            Vertex zAxis = Vertex.Subtract(target, eye);
            zAxis.Normalize();
            Vertex xAxis = Cross(up, zAxis);
            xAxis.Normalize();
            Vertex yAxis = Cross(zAxis, xAxis);

            Matrix4D view = new Matrix4D();
            float[,] v = view.m;
            v[0, 0] = xAxis.X; v[0, 1] = yAxis.X; v[0, 2] = zAxis.X;
            v[1, 0] = xAxis.Y; v[1, 1] = yAxis.Y; v[1, 2] = zAxis.Y;
            v[2, 0] = xAxis.Z; v[2, 1] = yAxis.Z; v[2, 2] = zAxis.Z;
            // The negated dot products move the eye to the origin. Example: eye (0,0,-10), target
            // at the origin and up (0,1,0) give the axes X, Y and Z and a translation of (0,0,10),
            // so the origin maps to (0,0,10).
            v[3, 0] = -Dot(xAxis, eye);
            v[3, 1] = -Dot(yAxis, eye);
            v[3, 2] = -Dot(zAxis, eye);
            return view;
        }

        private static float[,] Identity()
        {
            float[,] r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                r[i, i] = 1F;
            return r;
        }

        /// <summary>
        /// 軸a→軸bの向きに回す回転行列（X軸周りは1,2、Y軸周りは2,0、Z軸周りは0,1）
        /// </summary>
        private static float[,] Rotation(double angle, int a, int b)
        {
            // Rotates axis a toward axis b: a row vector along axis a becomes (cos along a, sin
            // along b). For the X rotation (a=1, b=2), Y turns toward Z.
            float[,] r = Identity();
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            r[a, a] = c;
            r[a, b] = s;
            r[b, a] = -s;
            r[b, b] = c;
            return r;
        }

        private static float[,] Multiply(float[,] a, float[,] b)
        {
            // A new array starts at zero, so the products can be added straight into it.
            float[,] r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i, j] += a[i, k] * b[k, j];
            return r;
        }

        private static void SwapRows(float[,] a, int i, int j)
        {
            for (int k = 0; k < 4; k++)
            {
                float t = a[i, k];
                a[i, k] = a[j, k];
                a[j, k] = t;
            }
        }

        private static Vertex Cross(Vertex a, Vertex b)
        {
            return new Vertex(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static float Dot(Vertex a, Vertex b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }
    }
}
