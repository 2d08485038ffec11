using System;
using syreMex.Plugin.Interface;

namespace syreMex
{
    /// <summary>
    /// Contract for a text animation plugin. Implementers are IDisposable, so the owner must call
    /// Dispose. When random is true, seed drives the randomness, so the same seed should give the
    /// same result. type carries the animation time value.
    /// </summary>
    interface ITextAnimator : IDisposable
    {
        /// <summary>
        /// プラグインの処理順番を取得
        /// </summary>
        int AnimatorPriority { get; }

        /// <summary>
        /// プラグイン名を取得
        /// </summary>
        string PluginName { get; }

        /// <summary>
        /// ホスト情報のセット
        /// </summary>
        /// <param name="host">ホスト</param>
        void Initialize(IHost host);

        /// <summary>
        /// プロパティのコントロールを取得
        /// </summary>
        /// <returns>プロパティのコントロール</returns>
        IPropertyEditControl[] GetControls();

        /// <summary>
        /// デフォルトのプロパティを取得
        /// </summary>
        IEffectProperty[] GetDefaultProperty();

        /// <summary>
        /// アニメーション処理
        /// </summary>
        /// <param name="text">基準になるテキスト</param>
        /// <param name="property">プロパティ</param>
        /// <param name="random">ランダム適用フラグ</param>
        /// <param name="seed">ランダムのシード値</param>
        /// <param name="type">アニメーション時間用数値</param>
        /// <returns>結果</returns>
        TextElement ProcessingText(TextElement text, IEffectProperty[] property, bool random, int seed, int type);
    }
}
