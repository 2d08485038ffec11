using System;
using NiVE2.Drawing;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// エフェクトプラグインの基本クラス
    /// </summary>
    /// <remarks>
    /// エフェクトはレイヤーごとに 1 つずつ作られます。プロパティの値はホストがキーフレームから求め、
    /// <see cref="GetDefaultProperty"/> と同じ並びで <see cref="ProcessingImage"/> に渡します。
    /// </remarks>
    public abstract class EffectBase
    {
        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public abstract string PluginName { get; }

        /// <summary>
        /// エフェクトメニューでの分類を取得します
        /// </summary>
        public abstract string Category { get; }

        /// <summary>
        /// プロパティの初期値を取得します
        /// </summary>
        public abstract PropertyBase[] GetDefaultProperty();

        /// <summary>
        /// プロパティの編集コントロールを作成します (プロパティの名前で対応づけられます)
        /// </summary>
        public abstract PropertyEditControlBase[] GetControl();

        /// <summary>
        /// 画像にエフェクトをかけます
        /// </summary>
        /// <param name="image">レイヤーの画像 (書き換えてかまいません)</param>
        /// <param name="property">その時間のプロパティ (<see cref="GetDefaultProperty"/> と同じ並び)</param>
        /// <returns>エフェクトをかけた画像</returns>
        public abstract NBitmap ProcessingImage(NBitmap image, PropertyBase[] property);
    }
}
