/*
 * A float angle in degrees, copied, compared and interpolated through the PropertyBase overrides;
 * Interpolation and Copy always build a new instance and never change this one.
 */
using System;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Property
{
    /// <summary>
    /// 回転角のプロパティ
    /// </summary>
    [Serializable]
    public class RadianProperty : PropertyBase
    {
        private float angle;

        /// <summary>
        /// 回転角のプロパティを作成します
        /// </summary>
        /// <param name="propertyName">プロパティの名前</param>
        /// <param name="angle">角度 (度)</param>
        public RadianProperty(string propertyName, float angle)
            : base(propertyName)
        {
            this.angle = angle;
        }

        /// <summary>
        /// 角度 (度) を取得または設定します
        /// </summary>
        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        public override PropertyInterpolationType SupportInterpolationType
        {
            get { return PropertyInterpolationType.Step | PropertyInterpolationType.Linear | PropertyInterpolationType.UserDefined; }
        }

        public override PropertyBase Copy()
        {
            return new RadianProperty(PropertyName, angle);
        }

        /// <summary>
        /// This instance is the second of four points: the previous, this, next and afterNext
        /// angles go with rate to the inherited scalar overload, and the double result is cast back
        /// to float. Each neighbour must be a non-null RadianProperty, or the cast or the field
        /// access throws.
        /// </summary>
        public override PropertyBase Interpolation(PropertyInterpolationType type, PropertyBase previous, PropertyBase next, PropertyBase afterNext, double rate)
        {
            return new RadianProperty(PropertyName, (float)Interpolation(type,
                ((RadianProperty)previous).angle, angle, ((RadianProperty)next).angle, ((RadianProperty)afterNext).angle, rate));
        }

        public override bool Equals(object obj)
        {
            RadianProperty other = obj as RadianProperty;
            // Both the name and the angle must match. GetHashCode below uses only the angle, which
            // stays consistent because equal objects always share it.
            return other != null && PropertyName == other.PropertyName && angle == other.angle;
        }

        public override int GetHashCode()
        {
            return angle.GetHashCode();
        }

        public override string ToString()
        {
            // The number uses the current culture's formatting, so 45 gives "45°" and 1.5 may give
            // "1,5°" in a culture with a decimal comma.
            return angle.ToString() + "°";
        }
    }
}
