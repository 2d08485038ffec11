using System;
using System.Reflection;

namespace NiVE2.CodeDom.Expression
{
    /// <summary>
    /// コンパイルしたコードで拒否した型と、それが見つかった場所
    /// </summary>
    public class RefusedType
    {
        private Type type;
        private MethodBase method;
        private RefuseCause cause;

        /// <summary>
        /// 拒否した型を作成します
        /// </summary>
        /// <param name="type">拒否した型</param>
        /// <param name="method">見つかったメソッド (継承の場合は null)</param>
        /// <param name="cause">理由</param>
        public RefusedType(Type type, MethodBase method, RefuseCause cause)
        {
            this.type = type;
            this.method = method;
            this.cause = cause;
        }

        /// <summary>
        /// 拒否した型を取得します
        /// </summary>
        public Type Type
        {
            get { return type; }
        }

        /// <summary>
        /// 型が見つかったメソッドを取得します (継承の場合は null)
        /// </summary>
        public MethodBase Method
        {
            get { return method; }
        }

        /// <summary>
        /// 拒否した理由を取得します
        /// </summary>
        public RefuseCause Cause
        {
            get { return cause; }
        }
    }
}
