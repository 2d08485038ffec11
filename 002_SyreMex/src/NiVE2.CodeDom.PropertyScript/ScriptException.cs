using System;

namespace NiVE2.CodeDom.PropertyScript
{
    /// <summary>
    /// プロパティスクリプトのエラー
    /// </summary>
    public class ScriptException : Exception
    {
        private Token token;

        /// <summary>
        /// 例外を作成します
        /// </summary>
        /// <param name="message">内容</param>
        /// <param name="token">エラーの位置 (わからない場合は null)</param>
        /// <param name="inner">元の例外</param>
        public ScriptException(string message, Token token, Exception inner)
            : base(message, inner)
        {
            this.token = token;
        }

        /// <summary>
        /// エラーの位置を取得します (わからない場合は null)
        /// </summary>
        public Token Token
        {
            get { return token; }
        }
    }
}
