using System;

namespace NiVE2.Core
{
    /// <summary>
    /// クリップボードでやり取りする、コピー・切り取りしたオブジェクト
    /// </summary>
    /// <remarks>
    /// レイヤーとエフェクトは <see cref="NiVE2.Data.DataController.SerializeArray"/> で直列化したバイト列、
    /// プロパティは保存データの配列を持ちます。
    /// </remarks>
    [Serializable]
    class CopyData
    {
        private object data;
        private ObjectType type;

        /// <summary>
        /// コピーしたデータを作成します
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="type">データの種類</param>
        public CopyData(object data, ObjectType type)
        {
            this.data = data;
            this.type = type;
        }

        /// <summary>
        /// データを取得します
        /// </summary>
        public object Data
        {
            get { return data; }
        }

        /// <summary>
        /// データの種類を取得します
        /// </summary>
        public ObjectType Type
        {
            get { return type; }
        }
    }
}
