using System;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Utils;

namespace NiVE2.Plugin.Interface
{
    /// <summary>
    /// レンダラプラグインの基本クラス
    /// </summary>
    /// <remarks>
    /// コンポジションごとに 1 つずつ作られ、その時間に見えているレイヤーを 1 枚の画像に描きます。
    /// </remarks>
    public abstract class RendererBase
    {
        /// <summary>
        /// プラグインの名前を取得します
        /// </summary>
        public abstract string PluginName { get; }

        /// <summary>
        /// 対応するレイヤースイッチを取得します
        /// </summary>
        public abstract LayerSwitch GetSupport();

        /// <summary>
        /// 新しいコンポジションの設定を作成します (設定を持たないレンダラは null)
        /// </summary>
        public virtual RendererSetting CreateSetting()
        {
            return null;
        }

        /// <summary>
        /// 設定ウインドウを表示します
        /// </summary>
        /// <param name="setting">編集する設定 (書き換えてかまいません)</param>
        /// <returns>設定が変更されたかどうか</returns>
        public virtual bool ShowSettingWindow(RendererSetting setting)
        {
            return false;
        }

        /// <summary>
        /// レイヤーを描画します
        /// </summary>
        /// <remarks>
        /// image の大きさはコンポジションの大きさに解像度の比率を掛けたものです。
        /// レイヤーの座標はコンポジションの大きさを基準にしています。
        /// </remarks>
        /// <param name="image">描画先 (透明な画像)</param>
        /// <param name="composition">コンポジション</param>
        /// <param name="layers">描画するレイヤー (奥から手前の順)</param>
        /// <param name="time">コンポジションの時間</param>
        /// <param name="setting">コンポジションの設定 (<see cref="CreateSetting"/> で作ったもの)</param>
        public abstract void Rendering(NBitmap image, IComposition composition, ILayer[] layers, double time, RendererSetting setting);
    }
}
