using System;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Plugin.Interface;

namespace NiVE2.Core
{
    /// <summary>
    /// レイヤーにかけたエフェクト
    /// </summary>
    interface IEffectProperty
    {
        /// <summary>
        /// エフェクトの識別番号 (レイヤーの中で一意) を取得します
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// エフェクトの名前を取得または設定します
        /// </summary>
        string ItemName { get; set; }

        /// <summary>
        /// レイヤーの中での並び順 (0 から、小さいほど先に処理) を取得または設定します
        /// </summary>
        int Turn { get; set; }

        /// <summary>
        /// エフェクトをかけたレイヤーを取得します
        /// </summary>
        ILayerProperty Layer { get; }

        /// <summary>
        /// エフェクトプラグインを取得します
        /// </summary>
        EffectBase EffectBase { get; }

        /// <summary>
        /// エフェクトが有効かどうかを取得または設定します
        /// </summary>
        bool EnableEffect { get; set; }

        /// <summary>
        /// エクスプレッションを使うかどうかを取得または設定します
        /// </summary>
        bool EnableExpression { get; set; }

        /// <summary>
        /// プロパティにかけるエクスプレッションを取得します
        /// </summary>
        Expression Expression { get; }

        /// <summary>
        /// プロパティのマネージャを取得します (プラグインのプロパティと同じ並び)
        /// </summary>
        IPropertyManager[] GetPropertyManager();

        /// <summary>
        /// プロパティの編集コントロールを作成し、マネージャに登録します
        /// </summary>
        PropertyEditControlBase[] GetPropertyControl();

        /// <summary>
        /// 保存データを作成します
        /// </summary>
        EffectData SaveData();
    }
}
