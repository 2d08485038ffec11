/*
 * Pairs a time and a property value with the interpolation kind for the segment that starts at
 * this keyframe. Fields are set only in the constructor, and Copy calls the property's own Copy
 * instead of reusing the reference.
 */
using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.Plugin.Utils
{
    /// <summary>
    /// ある時間のプロパティの値と、そこから次のキーフレームまでの補間の種類
    /// </summary>
    [Serializable]
    public class KeyFrame
    {
        private double time;
        private PropertyBase property;
        private PropertyInterpolationType type;

        /// <summary>
        /// キーフレームを作成します
        /// </summary>
        /// <param name="time">時間 (レイヤーの位置からの秒数)</param>
        /// <param name="property">この時間のプロパティ</param>
        /// <param name="type">次のキーフレームまでの補間の種類</param>
        public KeyFrame(double time, PropertyBase property, PropertyInterpolationType type)
        {
            this.time = time;
            this.property = property;
            this.type = type;
        }

        /// <summary>
        /// 時間を取得します
        /// </summary>
        public double Time
        {
            get { return time; }
        }

        /// <summary>
        /// この時間のプロパティを取得します
        /// </summary>
        public PropertyBase Property
        {
            get { return property; }
        }

        /// <summary>
        /// 次のキーフレームまでの補間の種類を取得します
        /// </summary>
        public PropertyInterpolationType Type
        {
            get { return type; }
        }

        /// <summary>
        /// プロパティも複製したキーフレームを作成します
        /// </summary>
        public KeyFrame Copy()
        {
            // A null property makes this throw NullReferenceException because Copy is called on it
            // unconditionally. Time and type are value types and are carried over as they are.
            return new KeyFrame(time, property.Copy(), type);
        }
    }
}
