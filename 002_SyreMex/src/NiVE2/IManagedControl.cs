using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// 各編集コントロールの取りまとめを行うコントロールのインターフェース
    /// </summary>
    interface IManagedControl : ICommonControl
    {
        /// <summary>
        /// コードを返す
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// リアルタイム値変更時に発生するイベント
        /// </summary>
        event EventHandler RealtimePropertyChange;

        /// <summary>
        /// レイヤー選択時に発生するイベント
        /// </summary>
        event EventHandler SelectLayerChange;

        /// <summary>
        /// プリコンポーズ要求時に発生するイベント
        /// </summary>
        event EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequest;

        /// <summary>
        /// 素材変更要求時に発生するイベント
        /// </summary>
        event EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequest;

        /// <summary>
        /// 指定したコードのコントロールを返す
        /// </summary>
        /// <param name="code">コード</param>
        IManagedControl GetManagedControl(int code);
    }
}
