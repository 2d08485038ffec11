using System;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// エクスプレッションの評価中に起きた例外
    /// </summary>
    public class ExpressionException : Exception
    {
        /// <summary>
        /// 例外を作成します
        /// </summary>
        /// <param name="inner">評価中に起きた例外</param>
        public ExpressionException(Exception inner)
            : base(inner.GetType().Name + ": " + inner.Message, inner)
        {
        }
    }
}
