using System;

namespace NiVE2
{
    /// <summary>
    /// NiVE2で共通して使用するコントロールを表します
    /// </summary>
    interface ICommonControl : IDisposable
    {
        /// <summary>
        /// 高さ変更時に発生するイベント
        /// </summary>
        event EventHandler HeightChanged;

        /// <summary>
        /// リソース破棄時に発生するイベント
        /// </summary>
        new event EventHandler Disposed;

        /// <summary>
        /// 履歴要求時に発生するイベント
        /// </summary>
        event EventHandler<HistoryEventArgs> HistoryRequest;
    }
}
