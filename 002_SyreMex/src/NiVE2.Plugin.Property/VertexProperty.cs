/*
 * A three-component float coordinate. Interpolation treats X, Y and Z as independent scalars, and
 * equality, hashing and text output each read those three members of the held Vertex.
 */
using System;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Property
{
    /// <summary>
    /// 3 次元の座標 (位置・アンカーポイント・スケールなど) のプロパティ
    /// </summary>
    [Serializable]
    public class VertexProperty : PropertyBase
    {
        private Vertex vertex;

        /// <summary>
        /// 座標のプロパティを作成します
        /// </summary>
        /// <param name="propertyName">プロパティの名前</param>
        /// <param name="vertex">座標</param>
        public VertexProperty(string propertyName, Vertex vertex)
            : base(propertyName)
        {
            this.vertex = vertex;
        }

        /// <summary>
        /// 座標を取得または設定します
        /// </summary>
        public Vertex VertexValue
        {
            get { return vertex; }
            set { vertex = value; }
        }

        public override PropertyInterpolationType SupportInterpolationType
        {
            get { return PropertyInterpolationType.Step | PropertyInterpolationType.Linear | PropertyInterpolationType.UserDefined; }
        }

        public override PropertyBase Copy()
        {
            return new VertexProperty(PropertyName, vertex);
        }

        /// <summary>
        /// Each axis is interpolated on its own with the same type and rate, and this instance
        /// supplies the second of the four points. All three neighbours must be non-null
        /// VertexProperty instances, or the casts or field reads throw.
        /// </summary>
        public override PropertyBase Interpolation(PropertyInterpolationType type, PropertyBase previous, PropertyBase next, PropertyBase afterNext, double rate)
        {
            Vertex p = ((VertexProperty)previous).vertex;
            Vertex n = ((VertexProperty)next).vertex;
            Vertex a = ((VertexProperty)afterNext).vertex;

            return new VertexProperty(PropertyName, new Vertex(
                (float)Interpolation(type, p.X, vertex.X, n.X, a.X, rate),
                (float)Interpolation(type, p.Y, vertex.Y, n.Y, a.Y, rate),
                (float)Interpolation(type, p.Z, vertex.Z, n.Z, a.Z, rate)));
        }

        public override bool Equals(object obj)
        {
            VertexProperty other = obj as VertexProperty;
            // Components are compared one by one with float ==, and the property name must also
            // match.
            return other != null && PropertyName == other.PropertyName &&
                vertex.X == other.vertex.X && vertex.Y == other.vertex.Y && vertex.Z == other.vertex.Z;
        }

        public override int GetHashCode()
        {
            // Shifting the Y and Z hashes by one and two bits keeps swapped components from always
            // cancelling to the same XOR. For example, (1, 2, 0) and (2, 1, 0) would hash alike
            // under a plain XOR.
            return vertex.X.GetHashCode() ^ (vertex.Y.GetHashCode() << 1) ^ (vertex.Z.GetHashCode() << 2);
        }

        public override string ToString()
        {
            // Each component uses the current culture's float formatting, giving for example "1,
            // 2.5, 0".
            return vertex.X.ToString() + ", " + vertex.Y.ToString() + ", " + vertex.Z.ToString();
        }
    }
}
