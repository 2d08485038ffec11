using System;
using NiVE2.Plugin.Interface;

namespace NiVE2.Data
{
    /// <summary>
    /// プロパティプリセットを読み込めるプロパティを見分ける情報
    /// </summary>
    /// <remarks>
    /// 読み込み先のプロパティがプリセットのプロパティセットの型をすべて追加できるときに読み込めます。
    /// </remarks>
    [Serializable]
    class PropertyPresetIdentification
    {
        private Type[] type;

        /// <summary>
        /// 情報を作成します
        /// </summary>
        /// <param name="property">プリセットを保存したプロパティ</param>
        /// <param name="type">プリセットに含まれるプロパティセットの型</param>
        public PropertyPresetIdentification(AddablePropertyBase property, Type[] type)
        {
            this.type = type;
        }

        /// <summary>
        /// プリセットに含まれるプロパティセットの型を取得します
        /// </summary>
        public Type[] Type
        {
            get { return type; }
        }
    }
}
