using System;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;

namespace NiVE2.Data.Project
{
    /// <summary>
    /// エフェクトを保存・コピーするときのデータ
    /// </summary>
    [Serializable]
    public class EffectData
    {
        /// <summary>
        /// エフェクトの識別番号を取得または設定します
        /// </summary>
        internal int ItemCode { get; set; }

        /// <summary>
        /// エフェクトプラグインの型の完全名を取得または設定します
        /// </summary>
        internal string PluginName { get; set; }

        /// <summary>
        /// エフェクトの名前を取得または設定します
        /// </summary>
        internal string ItemName { get; set; }

        /// <summary>
        /// レイヤーの中での並び順を取得または設定します
        /// </summary>
        public int Turn { get; set; }

        /// <summary>
        /// エフェクトが有効かどうかを取得または設定します
        /// </summary>
        internal bool EnableEffect { get; set; }

        /// <summary>
        /// エクスプレッションを使うかどうかを取得または設定します
        /// </summary>
        internal bool EnableExpression { get; set; }

        /// <summary>
        /// プロパティとキーフレームを取得または設定します
        /// </summary>
        internal PropertyManager[] Properties { get; set; }

        /// <summary>
        /// エクスプレッションを取得または設定します
        /// </summary>
        internal ExpressionData Expression { get; set; }
    }
}
