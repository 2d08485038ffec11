using System;

namespace NiVE2.Data.UI
{
    /// <summary>
    /// プロジェクトと一緒に保存するタイムラインウインドウの状態: 開いているコンポジションのタブ
    /// </summary>
    [Serializable]
    class TimelineUIData
    {
        /// <summary>
        /// タブに開いているコンポジションの番号 (タブの順) を取得または設定します
        /// </summary>
        public int[] Compositions { get; set; }

        /// <summary>
        /// 選択しているコンポジションの番号 (ない場合は -1) を取得または設定します
        /// </summary>
        public int Selected { get; set; }
    }
}
