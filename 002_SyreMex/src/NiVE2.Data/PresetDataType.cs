namespace NiVE2.Data
{
    /// <summary>
    /// プリセットファイルに保存したデータの種類
    /// </summary>
    enum PresetDataType
    {
        /// <summary>エフェクトプリセット（.nvep）</summary>
        EffectPreset,
        /// <summary>プロパティプリセット（.nvpp）</summary>
        PropertyPreset,
        /// <summary>エクスプレッション（.nvec）</summary>
        Expression
    }
}
