using System;

namespace NiVE2.CodeDom.Automation
{
    /// <summary>
    /// オートメーションのコードが制限時間を過ぎたときの例外 (AutomationCode のテンプレートが投げます)
    /// </summary>
    public class CodeTimeoutException : Exception
    {
        /// <summary>
        /// 例外を作成します
        /// </summary>
        public CodeTimeoutException()
            : base("オートメーションの実行が制限時間を過ぎました")
        {
        }
    }
}
