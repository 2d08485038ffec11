using System.Collections.Generic;
using syreMex.Plugin.Interface;

namespace syreMex.Expression
{
    /// <summary>
    /// &lt;式&gt;エフェクト用インターフェイスです
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// 指定されたExpressionPropertyを返します
        /// </summary>
        ExpressionProperty Property { get; }

        /// <summary>
        /// 監視するプロパティのリストを指定します
        /// </summary>
        List<IEffectProperty> MonitorProperty { get; }

        /// <summary>
        /// エクスプレッションエフェクトのイベントハンドラ内の処理です
        /// </summary>
        /// <param name="property">プロパティ情報</param>
        void Initialize(ExpressionProperty property);

        /// <summary>
        /// Takes no arguments and returns nothing, so it can only work through state the
        /// implementing object already holds, such as the Property given to Initialize.
        /// </summary>
        void Expression();
    }

    /// <summary>
    /// &lt;式&gt;プロパティ、又は式エフェクトによって取得可能なオブジェクト用インターフェイスです
    /// </summary>
    public interface IExpressionItem
    {
        /// <summary>
        /// オブジェクトの名前を取得します
        /// </summary>
        string ItemName { get; }

        /// <summary>
        /// オブジェクトのコードを取得します
        /// </summary>
        int ItemCode { get; }

        /// <summary>
        /// このオブジェクトの現在位置を指定します
        /// </summary>
        int Turn { get; }

        /// <summary>
        /// このオブジェクトのプロパティ配列を取得します
        /// </summary>
        IEffectProperty[] Properties { get; }
    }

    /// <summary>
    /// &lt;式&gt;エフェクトによって取得可能なオブジェクト用インターフェイスです
    /// </summary>
    public interface IExpressionTrack : IExpressionItem
    {
        /// <summary>
        /// トラック上のオブジェクト配列を取得します
        /// </summary>
        /// <returns>トラック上のオブジェクト配列</returns>
        IExpressionItem[] GetEffect();
    }
}
