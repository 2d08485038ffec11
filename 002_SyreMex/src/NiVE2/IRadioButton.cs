using System;

namespace NiVE2
{
    /// <summary>
    /// 特殊な挙動を行っていたラジオボタンコントロールのインターフェース
    /// </summary>
    interface IRadioButton
    {
        /// <summary>
        /// 解放時に発生するイベント
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// 選択状態が変更された時に発生するイベント
        /// </summary>
        event EventHandler CheckedChanged;

        /// <summary>
        /// 選択状態を変更する
        /// </summary>
        bool ChangeChecked { get; set; }

        /// <summary>
        /// 選択されているかを示す値
        /// </summary>
        bool Checked { get; }
    }
}
