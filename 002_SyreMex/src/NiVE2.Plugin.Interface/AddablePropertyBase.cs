using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// ユーザーがプロパティセットを追加・削除できるプロパティの基本クラス
    /// </summary>
    [Serializable]
    public abstract class AddablePropertyBase : PropertyBase
    {
        private PropertyBase[] properties = new PropertyBase[0];

        /// <summary>
        /// プロパティを作成します
        /// </summary>
        /// <param name="propertyName">プロパティの名前</param>
        protected AddablePropertyBase(string propertyName)
            : base(propertyName)
        {
        }

        /// <summary>
        /// 追加されているプロパティセットを並び順で取得します
        /// </summary>
        /// <remarks>
        /// エフェクトに渡すときに、プログラムがその時間の値を持つプロパティセットを入れます。
        /// </remarks>
        public PropertyBase[] Properties
        {
            get { return properties; }
            internal set { properties = value; }
        }

        /// <summary>
        /// 追加できるプロパティセットの型を取得します
        /// </summary>
        public abstract Type[] PropertyTypes { get; }

        /// <summary>
        /// プリセットの名前を取得します (プリセットがない場合は null)
        /// </summary>
        public virtual string[] PropertyPreset
        {
            get { return null; }
        }

        /// <summary>
        /// 指定した型の新しいプロパティセットを作成します
        /// </summary>
        /// <param name="type"><see cref="PropertyTypes"/> のいずれかの型</param>
        public abstract PropertySetBase CreateProperty(Type type);

        /// <summary>
        /// プリセットのプロパティセットを作成します
        /// </summary>
        /// <param name="name">プリセットの名前</param>
        /// <returns>プロパティセット (プリセットがない場合は null)</returns>
        public virtual PropertySetBase[] GetPropertyPreset(string name)
        {
            return null;
        }
    }
}
