using System;

namespace syreMex.Expression
{
    /// <summary>
    /// タイムアウト例外のクラスです
    /// </summary>
    public class ExpressionTimeoutException : Exception
    {
        /// <summary>
        /// エラーメッセージを取得します
        /// </summary>
        public override string Message { get { return "エクスプレッション評価時間が長すぎるため、中断されました。"; } }
    }
}
