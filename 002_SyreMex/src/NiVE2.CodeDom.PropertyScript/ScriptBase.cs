using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.CodeDom.PropertyScript
{
    /// <summary>
    /// プロパティスクリプトから作られるクラスの基本クラス
    /// </summary>
    /// <remarks>
    /// スクリプトは <see cref="Main"/> の中身になり、<see cref="Value"/> を書き換えてプロパティの値を決めます。
    /// </remarks>
    public abstract class ScriptBase
    {
        private double time;
        private PropertyBase value;

        /// <summary>
        /// 評価する時間を取得します
        /// </summary>
        public double Time
        {
            get { return time; }
        }

        /// <summary>
        /// プロパティの値 (はじめはキーフレームから求めた値) を取得または設定します
        /// </summary>
        public PropertyBase Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// スクリプトの本体です
        /// </summary>
        protected abstract void Main();

        /// <summary>
        /// スクリプトを実行します
        /// </summary>
        /// <param name="value">キーフレームから求めた値</param>
        /// <param name="time">時間</param>
        /// <returns>スクリプトが決めた値</returns>
        internal PropertyBase Execute(PropertyBase value, double time)
        {
            this.value = value;
            this.time = time;
            Main();
            return this.value;
        }
    }
}
