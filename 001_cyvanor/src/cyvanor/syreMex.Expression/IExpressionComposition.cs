namespace syreMex.Expression
{
    /// <summary>
    /// Provides the interface that is able to communicate with the IExpressionHost.
    /// </summary>
    public interface IExpressionComposition
    {
        /// <summary>
        /// The name of composition.
        /// </summary>
        string CompositionName { get; }

        /// <summary>
        /// The code of the composition.
        /// </summary>
        long CompositionCode { get; }

        /// <summary>
        /// Execute expression and get timelines by index.
        /// </summary>
        /// <param name="index">Layer index.</param>
        /// <returns>Timeline of ITimeline.</returns>
        syreMex.Plugin.Interface.ITimeline[] ExecuteExpression(int index);
    }
}
