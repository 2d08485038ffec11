/*
 * A three-component float vector that can only be read from outside. Add, Subtract and Multiple
 * build new values and leave their operands unchanged. Normalize is the only member that changes a
 * value in place. Because Vertex is a struct, calling Normalize on a copy, such as a value
 * returned by a property getter, leaves the original unchanged.
 */
using System;

namespace NiVE2.Drawing
{
    /// <summary>
    /// 3次元の座標（ベクトル）
    /// </summary>
    [Serializable]
    public struct Vertex
    {
        private float x;
        private float y;
        private float z;

        /// <summary>
        /// 座標を指定して作成します
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="z">Z座標</param>
        public Vertex(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// X座標
        /// </summary>
        public float X
        {
            get { return x; }
        }

        /// <summary>
        /// Y座標
        /// </summary>
        public float Y
        {
            get { return y; }
        }

        /// <summary>
        /// Z座標
        /// </summary>
        public float Z
        {
            get { return z; }
        }

        /// <summary>
        /// 長さを1にします（長さが0のときはそのまま）
        /// </summary>
        public void Normalize()
        {
            // Normalize uses the Euclidean length. For example, (3, 4, 0) has length 5 and becomes
            // (0.6, 0.8, 0).
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            // The zero vector is left as it is; dividing by a length of 0 would produce NaN
            // components.
            if (length > 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }
        }

        /// <summary>
        /// 2つのベクトルの和を返します
        /// </summary>
        public static Vertex Add(Vertex a, Vertex b)
        {
            return new Vertex(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>
        /// 2つのベクトルの差（a - b）を返します
        /// </summary>
        public static Vertex Subtract(Vertex a, Vertex b)
        {
            return new Vertex(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>
        /// ベクトルを定数倍したものを返します
        /// </summary>
        public static Vertex Multiple(Vertex a, float scale)
        {
            // Each component is scaled by the same factor, so (1, 2, 3) with a scale of 2 becomes
            // (2, 4, 6).
            return new Vertex(a.x * scale, a.y * scale, a.z * scale);
        }
    }
}
