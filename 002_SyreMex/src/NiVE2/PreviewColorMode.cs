/*
 * Preview channel modes; None shares zero with ARGB, so the two compare equal.
 */
namespace NiVE2
{
    enum PreviewColorMode
    {
        ARGB,
        None = ARGB,
        A,
        R,
        G,
        B
    }
}
