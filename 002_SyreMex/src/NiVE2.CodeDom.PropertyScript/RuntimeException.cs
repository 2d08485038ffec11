using System;

namespace NiVE2.CodeDom.PropertyScript
{
    /// <summary>
    /// プロパティスクリプトの実行中に起きたエラー (元の例外は InnerException)
    /// </summary>
    public class RuntimeException : ScriptException
    {
        /// <summary>
        /// 例外を作成します
        /// </summary>
        /// <param name="inner">実行中に起きた例外</param>
        public RuntimeException(Exception inner)
            : base("スクリプトの実行中に例外 " + inner.GetType().Name + " が発生しました", null, inner)
        {
        }
    }
}
