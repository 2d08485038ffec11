namespace NiVE2
{
    enum PreviewColorMode
    {
        ARGB,
        A,
        R,
        G,
        B
    }
}
