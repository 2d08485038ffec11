using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// いくつかのプロパティをまとめたプロパティの基本クラス
    /// </summary>
    /// <remarks>
    /// <see cref="AddablePropertyBase"/> に追加される単位です。
    /// 識別番号と並び順は追加先のマネージャが割り当てます。
    /// </remarks>
    [Serializable]
    public abstract class PropertySetBase : PropertyBase
    {
        private int propertyCode;
        private int turn;

        /// <summary>
        /// プロパティセットを作成します
        /// </summary>
        /// <param name="propertyName">プロパティセットの名前</param>
        protected PropertySetBase(string propertyName)
            : base(propertyName)
        {
        }

        /// <summary>
        /// まとめているプロパティを取得します
        /// </summary>
        /// <remarks>
        /// 保持している配列を返します。エフェクトに渡すときは、プログラムが複製 (<see cref="PropertyBase.Copy"/>) の
        /// この配列にその時間の値を入れます。
        /// </remarks>
        public abstract PropertyBase[] Properties { get; }

        /// <summary>
        /// 追加先で割り当てられた識別番号を取得または設定します (0 は未割り当て)
        /// </summary>
        public int PropertyCode
        {
            get { return propertyCode; }
            internal set { propertyCode = value; }
        }

        /// <summary>
        /// 追加先での並び順を取得または設定します
        /// </summary>
        public int Turn
        {
            get { return turn; }
            internal set { turn = value; }
        }

        /// <summary>
        /// まとめているプロパティの編集コントロールを作成します
        /// </summary>
        public abstract PropertyEditControlBase[] GetControl();
    }
}
