using System;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// レイヤーやエフェクトが持つプロパティの基本クラス
    /// </summary>
    /// <remarks>
    /// プロパティは値として扱われます。派生クラスは値の比較 (<see cref="Equals"/>)、複製、
    /// 2 つの値の間の補間を自分の値の種類に合わせて実装します。
    /// </remarks>
    [Serializable]
    public abstract class PropertyBase
    {
        private string propertyName;

        /// <summary>
        /// プロパティを作成します
        /// </summary>
        /// <param name="propertyName">プロパティの名前</param>
        protected PropertyBase(string propertyName)
        {
            this.propertyName = propertyName;
        }

        /// <summary>
        /// プロパティの名前を取得します
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// このプロパティが対応する補間の種類を取得します
        /// </summary>
        public abstract PropertyInterpolationType SupportInterpolationType { get; }

        /// <summary>
        /// 値も名前も同じプロパティを新しく作成します
        /// </summary>
        public abstract PropertyBase Copy();

        /// <summary>
        /// 値が等しいかどうかを取得します
        /// </summary>
        /// <param name="obj">比較するオブジェクト</param>
        public abstract override bool Equals(object obj);

        /// <summary>
        /// 値から求めたハッシュコードを取得します
        /// </summary>
        public abstract override int GetHashCode();

        /// <summary>
        /// 指定したデータの値を持つ、このプロパティと同じ名前のプロパティを作成します
        /// </summary>
        /// <param name="data">貼り付けるデータ</param>
        /// <returns>貼り付けたプロパティ (このプロパティに貼り付けられないデータの場合は null)</returns>
        public virtual PropertyBase PasteProperty(object data)
        {
            PropertyBase source = data as PropertyBase;
            if (source == null || source.GetType() != this.GetType())
            {
                return null;
            }

            PropertyBase result = source.Copy();
            result.propertyName = this.propertyName;
            return result;
        }

        /// <summary>
        /// このプロパティ (キーフレームの値) から次のキーフレームの値までの間の値を作成します
        /// </summary>
        /// <remarks>
        /// 既定では補間せず、このプロパティの複製を返します。
        /// </remarks>
        /// <param name="type">補間の種類 (<see cref="PropertyInterpolationType.Linear"/> または <see cref="PropertyInterpolationType.UserDefined"/>)</param>
        /// <param name="previous">前のキーフレームの値 (ない場合はこのプロパティ)</param>
        /// <param name="next">次のキーフレームの値</param>
        /// <param name="afterNext">次の次のキーフレームの値 (ない場合は next)</param>
        /// <param name="rate">このキーフレームから次のキーフレームまでの位置 (0～1)</param>
        public virtual PropertyBase Interpolation(PropertyInterpolationType type, PropertyBase previous, PropertyBase next, PropertyBase afterNext, double rate)
        {
            return this.Copy();
        }

        /// <summary>
        /// 数値 1 つを補間します
        /// </summary>
        /// <remarks>
        /// <see cref="PropertyInterpolationType.Linear"/> は current と next を結ぶ直線、
        /// <see cref="PropertyInterpolationType.UserDefined"/> は 4 点を通る Catmull-Rom スプライン、
        /// それ以外は current のままです。
        /// </remarks>
        /// <param name="type">補間の種類</param>
        /// <param name="previous">前のキーフレームの値</param>
        /// <param name="current">このキーフレームの値</param>
        /// <param name="next">次のキーフレームの値</param>
        /// <param name="afterNext">次の次のキーフレームの値</param>
        /// <param name="rate">current から next までの位置 (0～1)</param>
        protected static double Interpolation(PropertyInterpolationType type, double previous, double current, double next, double afterNext, double rate)
        {
            switch (type)
            {
                case PropertyInterpolationType.Linear:
                    return current + (next - current) * rate;

                case PropertyInterpolationType.UserDefined:
                    double r2 = rate * rate;
                    double r3 = r2 * rate;
                    return 0.5 * (2.0 * current
                        + (next - previous) * rate
                        + (2.0 * previous - 5.0 * current + 4.0 * next - afterNext) * r2
                        + (3.0 * current - previous - 3.0 * next + afterNext) * r3);

                default:
                    return current;
            }
        }
    }
}
