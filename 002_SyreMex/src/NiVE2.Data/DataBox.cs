using System;

namespace NiVE2.Data
{
    /// <summary>
    /// 直列化したデータと、そのデータ形式のバージョン
    /// </summary>
    [Serializable]
    class DataBox
    {
        /// <summary>
        /// データ形式のバージョンを取得または設定します
        /// </summary>
        public int DataVersion { get; set; }

        /// <summary>
        /// 直列化したデータを取得または設定します
        /// </summary>
        public byte[] SerializedData { get; set; }
    }
}
