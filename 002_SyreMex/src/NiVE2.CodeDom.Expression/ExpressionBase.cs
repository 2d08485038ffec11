using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// エクスプレッションのコードから作られるクラスの基本クラス
    /// </summary>
    /// <remarks>
    /// メインのコードは <see cref="Main"/> の中身になり、メソッド・フィールドのコードはクラスのメンバになります。
    /// </remarks>
    public abstract class ExpressionBase
    {
        private double time;
        private PropertyBase[] property;

        /// <summary>
        /// 評価する時間 (レイヤーの位置からの秒数) を取得します
        /// </summary>
        public double Time
        {
            get { return time; }
        }

        /// <summary>
        /// アイテムのこの時間のプロパティを取得します
        /// </summary>
        public PropertyBase[] Property
        {
            get { return property; }
        }

        /// <summary>
        /// 名前からこの時間のプロパティを取得します
        /// </summary>
        /// <param name="name">プロパティの名前</param>
        /// <returns>プロパティ (ない場合は null)</returns>
        public PropertyBase GetProperty(string name)
        {
            return Array.Find(property, x => x.PropertyName == name);
        }

        /// <summary>
        /// 同じ名前のプロパティを置き換えます
        /// </summary>
        /// <param name="value">新しい値のプロパティ (名前と型は置き換えるものと同じ)</param>
        public void SetProperty(PropertyBase value)
        {
            int index = Array.FindIndex(property, x => x.PropertyName == value.PropertyName);
            if (index < 0)
            {
                throw new ArgumentException("プロパティ \"" + value.PropertyName + "\" はありません");
            }
            if (property[index].GetType() != value.GetType())
            {
                throw new ArgumentException("プロパティ \"" + value.PropertyName + "\" の型は " + property[index].GetType().Name + " です");
            }
            property[index] = value;
        }

        /// <summary>
        /// エクスプレッションのメインのコードです
        /// </summary>
        protected abstract void Main();

        /// <summary>
        /// プロパティにエクスプレッションを適用します
        /// </summary>
        /// <param name="property">この時間のプロパティ (配列は書き換えません)</param>
        /// <param name="time">レイヤーの位置からの時間</param>
        /// <returns>適用後のプロパティ</returns>
        internal PropertyBase[] Execute(PropertyBase[] property, double time)
        {
            this.property = (PropertyBase[])property.Clone();
            this.time = time;
            Main();
            return this.property;
        }
    }
}
