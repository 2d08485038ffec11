/*
 * Six item kinds, numbered from Video at zero to Special at five.
 */
using NiVE2.Properties;

namespace NiVE2
{
    enum ItemType
    {
        Video,
        Audio,
        Image,
        Camera,
        Composition,
        Special
    }
}
