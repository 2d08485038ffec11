namespace syreMex.Expression
{
    /// <summary>
    /// Provides the host interface is able to communicate with the IExpressionComposition.
    /// </summary>
    public interface IExpressionHost : syreMex.Plugin.Interface.IHost
    {
        /// <summary>
        /// Get IExpressionComposition.
        /// </summary>
        /// <returns>syreMex.Expression.IExpressionComposition</returns>
        IExpressionComposition[] GetComposition();
    }
}
