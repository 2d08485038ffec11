using System;

namespace NiVE2.Data.UI
{
    /// <summary>
    /// アイテムウインドウの状態
    /// </summary>
    [Serializable]
    class ItemUIData
    {
        /// <summary>
        /// フォルダを取得または設定します
        /// </summary>
        public ItemDirectoryUIData[] Directories { get; set; }

        /// <summary>
        /// アイテムを取得または設定します
        /// </summary>
        public ItemElementUIData[] Items { get; set; }

        /// <summary>
        /// 削除したが履歴に残っているアイテムを取得または設定します
        /// </summary>
        public ItemElementUIData[] Removed { get; set; }
    }
}
