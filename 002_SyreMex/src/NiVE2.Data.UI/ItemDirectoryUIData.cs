using System;

namespace NiVE2.Data.UI
{
    /// <summary>
    /// アイテムウインドウのフォルダ
    /// </summary>
    [Serializable]
    class ItemDirectoryUIData
    {
        /// <summary>
        /// フォルダの名前を取得または設定します
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// フォルダを置いた場所を取得または設定します
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 並び順を取得または設定します
        /// </summary>
        public int Turn { get; set; }
    }
}
