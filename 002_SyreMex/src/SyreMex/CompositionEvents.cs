/*
 * Holds event data for composition events. One type pairs an integer with a MovedItem value, and
 * the other carries a CompositionHost reference. Both are read-only after construction.
 */
using System;

namespace syreMex
{
    internal class ItemMovedEventArgs : EventArgs
    {
        private int m;
        private MovedItem it;

        public ItemMovedEventArgs(int moved, MovedItem item)
        {
            m = moved;
            it = item;
        }

        public int Moved { get { return m; } }
        public MovedItem Item { get { return it; } }
    }

    internal class CompositionEventArgs : EventArgs
    {
        private CompositionHost ho;

        public CompositionEventArgs(CompositionHost composition)
        {
            // Stores the reference itself, so the handler works on the same CompositionHost object
            // as the sender.
            ho = composition;
        }

        public CompositionHost Composition
        {
            get { return ho; }
        }
    }
}
