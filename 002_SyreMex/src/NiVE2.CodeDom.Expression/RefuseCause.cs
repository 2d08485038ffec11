using System;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// コンパイルしたコードの型を拒否した理由
    /// </summary>
    public enum RefuseCause
    {
        /// <summary>信頼済みでないアセンブリの型を使っている</summary>
        UntrustedAssembly,
        /// <summary>信頼済みでないアセンブリの型から派生した型を定義している</summary>
        InconsistentInheritance
    }
}
