/*
 * Two change modes passed with the mouse-driven layer and camera edits.
 */
namespace NiVE2
{
    enum PropertyChangeMode
    {
        Begin,
        Current
    }
}
