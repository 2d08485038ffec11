/*
 * Contract for an item with a settable turn and selection state, plus a read-only restore height,
 * shy flag and name.
 */
namespace syreMex
{
    interface ITurnChangeable
    {
        int Turn { get; set; }
        int RestoreHeight { get; }
        bool Selected { get; set; }
        bool Shy { get; }
        string ItemName { get; }
    }
}
