using System;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 並び替え可能なコントロールのインターフェース
    /// </summary>
    interface ITurnChangeableControl : ICommonControl
    {
        /// <summary>
        /// 高さを返す
        /// </summary>
        int Height { get; }

        /// <summary>
        /// コントロールの始点の縦軸を返す
        /// </summary>
        int Top { get; }

        /// <summary>
        /// 自身の紐づけられた番号
        /// </summary>
        int Turn { get; set; }

        /// <summary>
        /// コントロールを再度開いたら高さがどのぐらいになるのかアクセスする
        /// </summary>
        int RestoreHeight { get; }

        /// <summary>
        /// 選択状態を取得または設定する
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// コントロールが入力可能かを取得または設定する
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// コントロールの可視性を取得または設定する
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// 順序が変更された時に発生するイベント
        /// </summary>
        event EventHandler TurnChanged;
    }
}
