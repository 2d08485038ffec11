using System;
using System.Reflection;

namespace syreMex.Expression
{
    [Serializable]
    public enum RefuseCause
    {
        /// <summary>
        /// Applied the RefuseExpression attribute.
        /// </summary>
        AppliedRefuseAttribute,
        /// <summary>
        /// Used RefuseExpression namespace.
        /// </summary>
        UsedRefuseNamespace,
        /// <summary>
        /// Used delegate.
        /// </summary>
        UseDelegate,
        /// <summary>
        /// Can't execute System.Reflection.Assembly.LoadFrom
        /// </summary>
        CantTrackingAssembly,
        /// <summary>
        /// Members carry implicit values from zero in declaration order, so inserting or reordering
        /// members changes stored or serialized numbers.
        /// </summary>
        Unknown
    }
    /// <summary>
    /// Represents the type of refuse.
    /// </summary>
    public class RefuseType
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only, so an instance keeps its values once
        /// created.
        /// </summary>
        private Type t;
        private MethodBase m;
        private RefuseCause c;

        /// <summary>
        /// Create the instance of syreMex.Expression.RefuseType.
        /// </summary>
        /// <param name="type">Refuse type information.</param>
        /// <param name="method">Refuse method information.</param>
        /// <param name="cause">Refuse cause.</param>
        public RefuseType(Type type, MethodBase method, RefuseCause cause)
        {
            // Arguments are stored without checks; a null type or method is returned unchanged by
            // its property.
            t = type;
            m = method;
            c = cause;
        }

        /// <summary>
        /// Gets refuse type information.
        /// </summary>
        public System.Type Type
        {
            get
            {
                return t;
            }
        }

        /// <summary>
        /// Gets refuse method information.
        /// </summary>
        public MethodBase Method
        {
            get
            {
                return m;
            }
        }

        /// <summary>
        /// Gets refuse cause.
        /// </summary>
        public RefuseCause Cause
        {
            get
            {
                return c;
            }
        }
    }
}
