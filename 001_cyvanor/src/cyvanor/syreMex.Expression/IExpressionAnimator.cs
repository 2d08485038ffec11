/*
 * Declares two linked item interfaces: an animator exposes its text material, which returns item
 * arrays.
 */
namespace syreMex.Expression
{
    public interface IExpressionAnimator : IExpressionItem
    {
        IExpressionTextMaterial Material { get; }
    }

    public interface IExpressionTextMaterial : IExpressionItem
    {
        IExpressionItem[] GetAnimator();
    }
}
