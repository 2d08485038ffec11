using System;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// ユーザーがプロパティセットを追加・削除できるプロパティの基本クラス
    /// </summary>
    [Serializable]
    public abstract class AddablePropertyBase : PropertyBase
    {
        /// <summary>
        /// プロパティを作成します
        /// </summary>
        /// <param name="propertyName">プロパティの名前</param>
        protected AddablePropertyBase(string propertyName)
            : base(propertyName)
        {
        }

        /// <summary>
        /// 追加されているプロパティセットを取得します
        /// </summary>
        public abstract PropertyBase[] Properties { get; }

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
