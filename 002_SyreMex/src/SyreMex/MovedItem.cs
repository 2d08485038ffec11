/*
 * Three values that name which item was moved: the media, its start or its end.
 */
namespace syreMex
{
    enum MovedItem
    {
        Media,
        Start,
        End,
    }
}
