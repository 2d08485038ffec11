/*
 * Reports the first offending type that AssemblyGenerator.CheckType finds. The message names the
 * base type only when the cause is InconsistentInheritance; any other cause gets a general
 * message.
 */
using System;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// コンパイルしたコードが信頼済みでないアセンブリの型を使っているときの例外
    /// </summary>
    public class TypeRefuseException : Exception
    {
        private RefusedType type;

        /// <summary>
        /// 例外を作成します
        /// </summary>
        /// <param name="type">拒否した型</param>
        public TypeRefuseException(RefusedType type)
            : base(type.Cause == RefuseCause.InconsistentInheritance ?
                "信頼済みでないアセンブリの型 (" + type.Type.FullName + ") から派生した型が定義されているため、このコードは使用できません。" :
                "信頼済みでないアセンブリの型が使われているため、このコードは使用できません。")
        {
            this.type = type;
        }

        /// <summary>
        /// 拒否した型を取得します
        /// </summary>
        public RefusedType Type
        {
            get { return type; }
        }
    }
}
