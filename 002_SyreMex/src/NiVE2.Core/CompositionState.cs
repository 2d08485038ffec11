namespace NiVE2.Core
{
    /// <summary>
    /// コンポジションの状態
    /// </summary>
    enum CompositionState
    {
        /// <summary>通常（編集・プレビュー）</summary>
        Normal,
        /// <summary>書き出しのレンダリング中</summary>
        Rendering
    }
}
