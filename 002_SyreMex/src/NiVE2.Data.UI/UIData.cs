using System;

namespace NiVE2.Data.UI
{
    /// <summary>
    /// プロジェクトと一緒に保存するウインドウの状態
    /// </summary>
    [Serializable]
    class UIData
    {
        /// <summary>
        /// タイムラインウインドウの状態を取得または設定します
        /// </summary>
        public object Composition { get; set; }

        /// <summary>
        /// アイテムウインドウの状態を取得または設定します
        /// </summary>
        public ItemUIData Item { get; set; }
    }
}
