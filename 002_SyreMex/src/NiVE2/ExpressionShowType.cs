/*
 * Five values naming which expression part is shown; Main is zero.
 */
namespace NiVE2
{
    enum ExpressionShowType
    {
        Main,
        Method,
        Using,
        Reference,
        Property
    }
}
