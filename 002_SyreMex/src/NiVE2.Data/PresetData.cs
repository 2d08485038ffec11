using System;

namespace NiVE2.Data
{
    /// <summary>
    /// プリセットファイル (エフェクト・プロパティ・エクスプレッション) の中身
    /// </summary>
    [Serializable]
    class PresetData
    {
        /// <summary>
        /// プリセットの種類を取得または設定します
        /// </summary>
        public PresetDataType Type { get; set; }

        /// <summary>
        /// 直列化したプリセットを取得または設定します
        /// </summary>
        public DataBox Data { get; set; }

        /// <summary>
        /// プリセットを使える対象の情報を取得または設定します (プロパティプリセットでは <see cref="PropertyPresetIdentification"/>)
        /// </summary>
        public object Identity { get; set; }
    }
}
