using System;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// エクスプレッションを持つアイテム (レイヤー・エフェクト)
    /// </summary>
    interface IExpressionItem
    {
        /// <summary>
        /// アイテムの識別番号を取得します
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// アイテムの名前を取得します
        /// </summary>
        string ItemName { get; }
    }
}
