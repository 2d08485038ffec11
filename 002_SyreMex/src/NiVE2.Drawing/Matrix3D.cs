using System.Drawing;

namespace NiVE2.Drawing
{
    /// <summary>
    /// 2次元の座標変換に使う3×3の行列
    /// </summary>
    /// <remarks>
    /// 座標は行ベクトルとして左から掛けます（[x y 1] × 行列）。
    /// Translate・Scaleは現在の変換の後に新しい変換を追加します（MatrixOrder.Appendと同じ順）。
    /// </remarks>
    public class Matrix3D
    {
        private float m11 = 1F, m12 = 0F;
        private float m21 = 0F, m22 = 1F;
        private float dx = 0F, dy = 0F;

        /// <summary>
        /// 平行移動を追加します
        /// </summary>
        public void Translate(float x, float y)
        {
            dx += x;
            dy += y;
        }

        /// <summary>
        /// 拡大縮小を追加します
        /// </summary>
        public void Scale(float x, float y)
        {
            m11 *= x;
            m21 *= x;
            dx *= x;
            m12 *= y;
            m22 *= y;
            dy *= y;
        }

        /// <summary>
        /// 座標を変換します
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <returns>変換後の座標</returns>
        public PointF GetPoint(float x, float y)
        {
            return new PointF(x * m11 + y * m21 + dx, x * m12 + y * m22 + dy);
        }
    }
}
