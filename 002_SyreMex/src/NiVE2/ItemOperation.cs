/*
 * Three item operation values, with None as the default zero.
 */
namespace NiVE2
{
    enum ItemOperation
    {
        None,
        AddTimeline,
        RemoveItem
    }
}
