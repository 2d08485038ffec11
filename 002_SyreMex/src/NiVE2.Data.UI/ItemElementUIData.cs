using System;

namespace NiVE2.Data.UI
{
    /// <summary>
    /// アイテムウインドウのアイテム (入力の素材)
    /// </summary>
    [Serializable]
    class ItemElementUIData
    {
        /// <summary>
        /// 入力のファイル名を取得または設定します
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// 入力プラグインの型の完全名を取得または設定します
        /// </summary>
        public string InputPlugin { get; set; }

        /// <summary>
        /// 入力の中の素材の番号を取得または設定します
        /// </summary>
        public int ChildCode { get; set; }

        /// <summary>
        /// 素材が映像を持っているかどうかを取得または設定します
        /// </summary>
        public bool HaveVideo { get; set; }

        /// <summary>
        /// 素材が音声を持っているかどうかを取得または設定します
        /// </summary>
        public bool HaveAudio { get; set; }

        /// <summary>
        /// 素材が静止画かどうかを取得または設定します
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// アイテムを置いたフォルダを取得または設定します
        /// </summary>
        public string ItemDirectory { get; set; }

        /// <summary>
        /// アイテムの名前を取得または設定します
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 並び順を取得または設定します
        /// </summary>
        public int Turn { get; set; }
    }
}
