/*
 * Stacks a vertical list of item controls and lets the user reorder them, singly or as a selected
 * group. Each item carries an integer turn that matches its position in the items list. ReLayout
 * sorts by turn and stacks the visible items, and RefreshSelect rekeys the selection by the new
 * turns. TurnUp, TurnDown, the InsertMove dialog and a left-button drag (MouseDown, MouseMove,
 * MouseUp) each pack the selected items into a contiguous block around the moved item through
 * TurnChangeNoReLayout. Turns are snapshotted before a move, and the before/after pairs are raised
 * as one undo/redo entry through HistoryRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using syreMex.History;

namespace syreMex
{
    /// <summary>
    /// Every item handed to this panel must be both an ITurnChangeable and a Control, because it is
    /// cast to Control when it is hooked, added, removed and laid out.
    /// </summary>
    internal class TurnChangePanel : Panel
    {
        /// <summary>
        /// Items in turn order once sorted. The move code reads entries such as items[t.Turn + 1]
        /// and items[i] by turn, so it gives correct results only while each item's turn equals its
        /// index in this list.
        /// </summary>
        private List<ITurnChangeable> items = new List<ITurnChangeable>();
        /// <summary>
        /// Snapshot of every item's turn, taken when a move starts (MouseDown, TurnUp, TurnDown,
        /// InsertMove). It supplies the before values of the history entry. For drags and
        /// InsertMove it also decides whether anything really moved.
        /// </summary>
        private Dictionary<ITurnChangeable, int> turn = new Dictionary<ITurnChangeable, int>();
        /// <summary>
        /// Selected items, re-added by RefreshSelect with their current turn as key. The move code
        /// calls an item's position in this list its index, meaning its rank within the selection
        /// rather than its turn.
        /// </summary>
        private IndexSortedList<int, ITurnChangeable> selected;
        /// <summary>
        /// Backing delegates for the public events below. The On... helpers raise them and skip the
        /// call when nothing is subscribed.
        /// </summary>
        private event EventHandler<HistoryEventArgs> HistoryRequestEvent;
        private event EventHandler<MouseEventArgs> MouseMovedItemEvent;
        private event EventHandler MovedItemEvent;
        /// <summary>
        /// Y of the left-button press, in the pressed control's own coordinates. Drag steps are
        /// measured from it.
        /// </summary>
        private int clickPoint;
        /// <summary>
        /// True from a left-button press until release, or until a move event fails the drag
        /// checks.
        /// </summary>
        private bool move;
        /// <summary>
        /// Shared by every move path. MouseDown clears it, each moving step sets it, and MouseUp
        /// and InsertMove recompute it against the snapshot before deciding whether to record
        /// history.
        /// </summary>
        private bool changed;
        /// <summary>
        /// Designer component container, disposed in Dispose when it is set.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// When true, ReLayout hides items whose own Shy flag is set, and RefreshSelect drops them
        /// from the selection.
        /// </summary>
        private bool shy;
        /// <summary>
        /// When true, ReLayout sets the panel height to the bottom edge of the stacked visible
        /// items.
        /// </summary>
        private bool auto;

        public TurnChangePanel()
        {
            this.InitializeComponent();
            this.selected = new IndexSortedList<int, ITurnChangeable>();
            // The selection list can ask for a refresh. The panel answers with RefreshSelect,
            // which rebuilds the keys from current turns.
            this.selected.RequestRefresh += this.selected_RequestRefresh;
            // Double buffering covers the panel's own painting across the frequent re-layouts.
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Raised with one undo/redo entry after a move path decides that turns changed.
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            add { this.HistoryRequestEvent += value; }
            remove { this.HistoryRequestEvent -= value; }
        }

        /// <summary>
        /// Raised after each drag step that re-laid out the items. The sender is the pressed
        /// control and the arguments are that mouse event's.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMovedItem
        {
            add { this.MouseMovedItemEvent += value; }
            remove { this.MouseMovedItemEvent -= value; }
        }

        /// <summary>
        /// Raised with the moved item as sender after a recorded move and after its undo or redo. A
        /// drag raises it at every release, whether or not anything moved.
        /// </summary>
        public event EventHandler MovedItem
        {
            add { this.MovedItemEvent += value; }
            remove { this.MovedItemEvent -= value; }
        }

        public bool Shy
        {
            get { return this.shy; }
            set
            {
                this.shy = value;
                // Lay out first so visibility follows the flag, then refresh the selection so that
                // items which just became hidden are unselected.
                this.ReLayout();
                this.RefreshSelect();
            }
        }

        public bool AutoResize
        {
            get { return this.auto; }
            // Takes effect on the next ReLayout; setting it does not resize the panel now.
            set { this.auto = value; }
        }

        public int SelectedCount
        {
            get { return this.selected.Count; }
        }

        public ITurnChangeable SelectedOldest
        {
            get { return this.selected.Oldest; }
        }

        /// <summary>
        /// Indexes by list position, which is turn order after any re-layout or move.
        /// </summary>
        public ITurnChangeable this[int index]
        {
            get { return this.items[index]; }
        }

        public void SelectedClear()
        {
            this.selected.Clear();
        }

        public void SelectedAdd(int key, ITurnChangeable item)
        {
            // Items that are not in the panel are ignored. The caller's key stands until the next
            // RefreshSelect rekeys the entry by the item's turn.
            if (this.items.Contains(item))
            {
                this.selected.Add(key, item);
            }
        }

        /// <summary>
        /// The key is the item's turn once RefreshSelect has run.
        /// </summary>
        public bool SelectedRemove(int key)
        {
            return this.selected.Remove(key);
        }

        public bool SelectedContainsValue(ITurnChangeable item)
        {
            return this.selected.ContainsValue(item);
        }

        /// <summary>
        /// The argument is a rank within the selection, not a turn.
        /// </summary>
        public ITurnChangeable SelectedGetValue(int index)
        {
            return this.selected.GetValue(index);
        }

        public void Add(ITurnChangeable item)
        {
            // Hook the drag handlers before the item joins the panel.
            item = this.ProcessingItem(item);
            // Clamp the requested turn to 0..Count so the Insert below stays in range. With 4
            // items, a turn of 9 becomes 4 and the item is appended; a turn of -2 becomes 0.
            if (item.Turn < 0)
            {
                item.Turn = 0;
            }
            else if (item.Turn > this.items.Count)
            {
                item.Turn = this.items.Count;
            }
            // The list position equals the clamped turn. ReLayout then sorts by turn and stacks
            // the controls.
            this.items.Insert(item.Turn, item);
            this.Controls.Add((Control)item);
            this.ReLayout();
            this.RefreshSelect();
        }

        public void AddRange(ITurnChangeable[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = this.ProcessingItem(item[i]);
                // Each turn is capped at the current count, which grows by one per inserted item.
                // On an empty panel, two items that both ask for turn 5 land at 0 and then 1.
                if (item[i].Turn > this.items.Count)
                {
                    item[i].Turn = this.items.Count;
                }
                this.items.Insert(item[i].Turn, item[i]);
                this.Controls.Add((Control)item[i]);
            }
            // Lay out and refresh the selection once for the whole batch rather than once per
            // item.
            this.ReLayout();
            this.RefreshSelect();
        }

        public void Remove(ITurnChangeable item)
        {
            // Unhook the drag handlers so the removed control no longer drives moves in this
            // panel.
            item = this.DeprocessingItem(item);
            this.Controls.Remove((Control)item);
            this.items.Remove(item);
            this.ReLayout();
            // RefreshSelect drops the removed item from the selection and clears its Selected
            // flag.
            this.RefreshSelect();
        }

        /// <summary>
        /// Empties controls, items, snapshot and selection in one go, without a layout pass or a
        /// selection refresh.
        /// </summary>
        public void Clear()
        {
            this.Controls.Clear();
            this.items.Clear();
            this.turn.Clear();
            this.selected.Clear();
        }

        /// <summary>
        /// Moves the selected block containing t up by one turn. Selected items ranked before t are
        /// packed directly above t's new turn, and t swaps with its upper neighbour. Selected items
        /// ranked after t are packed directly below it. If the block cannot rise, only the
        /// after-items are gathered.
        /// </summary>
        public void TurnUp(ITurnChangeable t)
        {
            // Nothing happens unless t is in the selection; index is t's rank there.
            if (this.selected.Count > 0 && this.selected.ContainsValue(t))
            {
                int index = this.selected.IndexOfValue(t);
                if (index > -1)
                {
                    int oldTurn = t.Turn;
                    // Snapshot every turn before anything changes; these become the history
                    // entry's before values.
                    this.turn.Clear();
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        this.turn.Add(this.items[i], this.items[i].Turn);
                    }
                    // There must be more turns above t than selected items ranked before it. With
                    // t at turn 2 and rank 2, its two predecessors can at best fill turns 0 and 1,
                    // so the block cannot rise.
                    if (oldTurn > index)
                    {
                        List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                        List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                        for (int i = index - 1; i > -1; i--)
                        {
                            ITurnChangeable item = this.selected.GetValue(i);
                            // Target for the rank-i predecessor, chosen so the block ends just
                            // above t's new turn. With t at 5 and rank 2, ranks 1 and 0 go to 3
                            // and 2, and t itself ends at 4.
                            int tu = t.Turn - index + i - 1;
                            if (item.Turn > tu)
                            {
                                changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                            else if (item.Turn < tu)
                            {
                                changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                        }
                        // Upward placements run in ascending target order. TurnChangeNoReLayout
                        // raises by one the turn of every item in [target, old), so placing the
                        // smallest target first keeps later shifts from moving it. The downward
                        // list is built in descending target order, which keeps its (old, target]
                        // shifts clear of items already placed.
                        changeItem.Sort(
                            (x, y) =>
                            {
                                return x.Value - y.Value;
                            });
                        for (int i = 0; i < changeItemTemp.Count; i++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[i];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        for (int i = 0; i < changeItem.Count; i++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItem[i];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        // The predecessors now fill up to t.Turn - 2, so the item at t.Turn - 1
                        // swaps with t: it moves down one turn and t moves up one.
                        this.items[t.Turn - 1].Turn++;
                        t.Turn--;
                        // Re-sort so list positions match the new turns before the after-items are
                        // placed by turn.
                        this.items.Sort(
                            (x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                        this.changed = true;
                    }
                    // Pack the selected items ranked after t directly below it: rank index+1 goes
                    // to t.Turn+1, and so on. This also runs when the block could not rise.
                    for (int i = index + 1; i < this.selected.Count; i++)
                    {
                        this.changed |= this.TurnChangeNoReLayout(this.selected.GetValue(i), t.Turn + i - index);
                    }

                    if (this.changed)
                    {
                        // Lay out the new order before recording it.
                        this.ReLayout();
                        // Pair each item with its before turn from the snapshot and its current
                        // turn.
                        Dictionary<ITurnChangeable, KeyValuePair<int, int>> list = new Dictionary<ITurnChangeable, KeyValuePair<int, int>>();
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            ITurnChangeable item = this.items[i];
                            list.Add(item, new KeyValuePair<int, int>(this.turn[item], item.Turn));
                        }
                        // One closure serves both directions. The first argument array passes undo
                        // true, which restores each item's Key (before) turn; the second passes
                        // false, which applies the Value (after) turn. Either way it re-sorts,
                        // lays out, rekeys the selection and raises MovedItem.
                        this.OnHistoryRequest(HistoryFactory.MakeSingle(
                            new History.Action<Dictionary<ITurnChangeable, KeyValuePair<int, int>>, bool>(
                            (turns, undo) =>
                            {
                                // The closure looks up every item in the panel at the time it runs
                                // in the captured dictionary.
                                if (undo)
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Key;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Value;
                                    }
                                }
                                this.items.Sort(
                                    (x, y) =>
                                    {
                                        return x.Turn - y.Turn;
                                    });
                                this.ReLayout();
                                this.RefreshSelect();
                                this.OnMovedItem(t, EventArgs.Empty);
                            }), new object[] { list, true }, new object[] { list, false }, default(HistoryType)));
                        // Rekey the selection by the new turns now; the closure repeats this only
                        // when undo or redo runs.
                        this.RefreshSelect();
                        this.OnMovedItem(t, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of TurnUp. Selected items ranked after t are packed directly below t's new turn,
        /// and t swaps with its lower neighbour. Selected items ranked before t are packed directly
        /// above it.
        /// </summary>
        public void TurnDown(ITurnChangeable t)
        {
            if (this.selected.Count > 0 && this.selected.ContainsValue(t))
            {
                int index = this.selected.IndexOfValue(t);
                if (index > -1)
                {
                    int oldTurn = t.Turn;
                    this.turn.Clear();
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        this.turn.Add(this.items[i], this.items[i].Turn);
                    }
                    // The block needs room below: t's turn plus the number of selected items from
                    // t onward must stay under the item count. With 10 items, 3 selected and t
                    // ranked 0 at turn 7, the sum is 10, so nothing moves because the block
                    // already fills turns 7 to 9.
                    if (oldTurn + this.selected.Count - index < this.items.Count)
                    {
                        List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                        List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                        for (int i = index + 1; i < this.selected.Count; i++)
                        {
                            ITurnChangeable item = this.selected.GetValue(i);
                            // Target for rank i, chosen so the followers sit just below t's next
                            // turn. With t at 2 and rank 0, ranks 1 and 2 go to 4 and 5, and t
                            // ends at 3.
                            int tu = t.Turn + i + 1 - index;
                            if (item.Turn > tu)
                            {
                                changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                            else if (item.Turn < tu)
                            {
                                changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                        }
                        // Downward placements run in descending target order, followed by upward
                        // ones, which are built in ascending order. Each shift made by
                        // TurnChangeNoReLayout then misses the items already placed.
                        changeItemTemp.Sort(
                            (x, y) =>
                            {
                                return y.Value - x.Value;
                            });
                        for (int i = 0; i < changeItemTemp.Count; i++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[i];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        for (int i = 0; i < changeItem.Count; i++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItem[i];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        // The followers fill from t.Turn + 2 on, so the item at t.Turn + 1 swaps
                        // with t.
                        this.items[t.Turn + 1].Turn--;
                        t.Turn++;
                        this.items.Sort(
                            (x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                        this.changed = true;
                    }
                    // Gather the predecessors directly above t: rank index-1 goes to t.Turn-1, and
                    // so on.
                    for (int i = index - 1; i > -1; i--)
                    {
                        this.changed |= this.TurnChangeNoReLayout(this.selected.GetValue(i), t.Turn + i - index);
                    }

                    if (this.changed)
                    {
                        this.ReLayout();
                        Dictionary<ITurnChangeable, KeyValuePair<int, int>> list = new Dictionary<ITurnChangeable, KeyValuePair<int, int>>();
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            ITurnChangeable item = this.items[i];
                            list.Add(item, new KeyValuePair<int, int>(this.turn[item], item.Turn));
                        }
                        this.OnHistoryRequest(HistoryFactory.MakeSingle(
                            new History.Action<Dictionary<ITurnChangeable, KeyValuePair<int, int>>, bool>(
                            (turns, undo) =>
                            {
                                if (undo)
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Key;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Value;
                                    }
                                }
                                this.items.Sort(
                                    (x, y) =>
                                    {
                                        return x.Turn - y.Turn;
                                    });
                                this.ReLayout();
                                this.RefreshSelect();
                                this.OnMovedItem(t, EventArgs.Empty);
                            }), new object[] { list, true }, new object[] { list, false }, default(HistoryType)));
                        this.RefreshSelect();
                        this.OnMovedItem(t, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user choose a target turn in ItemMoveWindow, then walks the selected block
        /// there by repeating the TurnDown or TurnUp step, stopping early at the list edge. One
        /// history entry covers the whole walk.
        /// </summary>
        public void InsertMove(ITurnChangeable t)
        {
            if (this.items.Count > 1)
            {
                // The local array shadows the field; this.items still refers to the panel's list.
                // The dialog receives item names in list (turn) order.
                string[] items = new string[this.items.Count];
                this.turn.Clear();
                for (int i = 0; i < this.items.Count; i++)
                {
                    items[i] = this.items[i].ItemName;
                    this.turn.Add(this.items[i], this.items[i].Turn);
                }
                ItemMoveWindow w = new ItemMoveWindow(items);
                w.Turn = t.Turn;
                if (w.ShowDialog() == DialogResult.OK)
                {
                    int index = this.selected.IndexOfValue(t);
                    // Signed distance to the chosen turn: positive means down-steps and negative
                    // means up-steps. Going from turn 3 to turn 6 gives 3 down-steps.
                    int count = w.Turn - t.Turn;
                    int to = t.Turn;
                    // Down-steps require t to be in the selection. The outer room test skips the
                    // walk entirely when the block already touches the bottom.
                    if (count > 0 && index > -1)
                    {
                        if (to + this.selected.Count - index < this.items.Count)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                // Each step re-checks room using to, which holds t's turn after
                                // the previous step. Once the bottom is reached, the remaining
                                // iterations only regather the predecessors.
                                if (to + this.selected.Count - index < this.items.Count)
                                {
                                    List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                                    List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                                    for (int j = index + 1; j < this.selected.Count; j++)
                                    {
                                        ITurnChangeable item = this.selected.GetValue(j);
                                        int tu = t.Turn + j + 1 - index;
                                        if (item.Turn > tu)
                                        {
                                            changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                        else if (item.Turn < tu)
                                        {
                                            changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                    }
                                    changeItemTemp.Sort(
                                        (x, y) =>
                                        {
                                            return y.Value - x.Value;
                                        });
                                    for (int j = 0; j < changeItemTemp.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    for (int j = 0; j < changeItem.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItem[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    this.items[t.Turn + 1].Turn--;
                                    t.Turn++;
                                    this.items.Sort(
                                        (x, y) =>
                                        {
                                            return x.Turn - y.Turn;
                                        });
                                }

                                // Regather the predecessors above t after every step, as TurnDown
                                // does.
                                for (int j = index - 1; j > -1; j--)
                                {
                                    this.TurnChangeNoReLayout(this.selected.GetValue(j), t.Turn + j - index);
                                }
                                to = t.Turn;
                            }
                            // One layout pass after all the steps. changed is set here even if no
                            // step moved anything, and is corrected against the snapshot below.
                            this.ReLayout();
                            this.changed = true;
                        }
                    }
                    else if (count < 0)
                    {
                        // Up-steps run while t's turn exceeds its rank, which is TurnUp's room
                        // test; to follows t after each step.
                        if (to > index)
                        {
                            for (int i = 0; i > count; i--)
                            {
                                if (to > index)
                                {
                                    List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                                    List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                                    for (int j = index - 1; j > -1; j--)
                                    {
                                        ITurnChangeable item = this.selected.GetValue(j);
                                        int tu = t.Turn - index + j - 1;
                                        if (item.Turn > tu)
                                        {
                                            changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                        else if (item.Turn < tu)
                                        {
                                            changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                    }
                                    changeItem.Sort(
                                        (x, y) =>
                                        {
                                            return x.Value - y.Value;
                                        });
                                    for (int j = 0; j < changeItemTemp.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    for (int j = 0; j < changeItem.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItem[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    this.items[t.Turn - 1].Turn++;
                                    t.Turn--;
                                    this.items.Sort(
                                        (x, y) =>
                                        {
                                            return x.Turn - y.Turn;
                                        });
                                }
                                // Regather the followers below t after every step, as TurnUp does.
                                for (int j = index + 1; j < this.selected.Count; j++)
                                {
                                    this.TurnChangeNoReLayout(this.selected.GetValue(j), t.Turn + j - index);
                                }
                                to = t.Turn;
                            }
                            this.ReLayout();
                            this.changed = true;
                        }
                    }
                    else
                    {
                        // Reached when the chosen turn is unchanged, or when a later turn was
                        // chosen but t is not selected. t stays where it is and the selection is
                        // packed around it: rank j goes to t.Turn - index + j.
                        List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                        List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                        for (int j = index - 1; j > -1; j--)
                        {
                            ITurnChangeable item = this.selected.GetValue(j);
                            int tu = t.Turn - index + j;
                            if (item.Turn > tu)
                            {
                                changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                            else if (item.Turn < tu)
                            {
                                changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                        }
                        for (int j = index + 1; j < this.selected.Count; j++)
                        {
                            ITurnChangeable item = this.selected.GetValue(j);
                            int tu = t.Turn - index + j;
                            if (item.Turn > tu)
                            {
                                changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                            else if (item.Turn < tu)
                            {
                                changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                            }
                        }
                        // Upward placements go in ascending order and downward ones in descending
                        // order, and the downward ones are applied first, so the shifts made by
                        // TurnChangeNoReLayout skip items already placed.
                        changeItem.Sort(
                            (x, y) =>
                            {
                                return x.Value - y.Value;
                            });
                        changeItemTemp.Sort(
                            (x, y) =>
                            {
                                return y.Value - x.Value;
                            });
                        for (int j = 0; j < changeItemTemp.Count; j++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[j];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        for (int j = 0; j < changeItem.Count; j++)
                        {
                            KeyValuePair<ITurnChangeable, int> kv = changeItem[j];
                            this.TurnChangeNoReLayout(kv.Key, kv.Value);
                        }
                        this.items.Sort(
                            (x, y) =>
                            {
                                return x.Turn - y.Turn;
                            });
                        this.ReLayout();
                        this.changed = true;
                    }
                    // changed is recomputed against the snapshot, so a walk that ends where it
                    // started records no history and raises no MovedItem.
                    if (this.changed)
                    {
                        this.changed = false;
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            if (this.turn[this.items[i]] != this.items[i].Turn)
                            {
                                this.changed = true;
                                break;
                            }
                        }
                        if (this.changed)
                        {
                            Dictionary<ITurnChangeable, KeyValuePair<int, int>> list = new Dictionary<ITurnChangeable, KeyValuePair<int, int>>();
                            for (int i = 0; i < this.items.Count; i++)
                            {
                                ITurnChangeable item = this.items[i];
                                list.Add(item, new KeyValuePair<int, int>(this.turn[item], item.Turn));
                            }
                            this.OnHistoryRequest(HistoryFactory.MakeSingle(
                                new History.Action<Dictionary<ITurnChangeable, KeyValuePair<int, int>>, bool>(
                                (turns, undo) =>
                                {
                                    if (undo)
                                    {
                                        for (int i = 0; i < this.items.Count; i++)
                                        {
                                            this.items[i].Turn = turns[this.items[i]].Key;
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < this.items.Count; i++)
                                        {
                                            this.items[i].Turn = turns[this.items[i]].Value;
                                        }
                                    }
                                    this.items.Sort(
                                        (x, y) =>
                                        {
                                            return x.Turn - y.Turn;
                                        });
                                    this.ReLayout();
                                    this.RefreshSelect();
                                    this.OnMovedItem(t, EventArgs.Empty);
                                }), new object[] { list, true }, new object[] { list, false }, default(HistoryType)));
                            this.RefreshSelect();
                            this.OnMovedItem(t, EventArgs.Empty);
                        }
                    }
                }
            }
            else
            {
                // Shown when the panel holds fewer than two items.
                MessageBox.Show("移動できません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void ReLayout()
        {
            this.SuspendLayout();
            // Stacking starts at the smallest Top among the child controls, but never above 0.
            // Tops of -40, 0 and 30 start the stack at -40, keeping an offset already applied to
            // the children. All-positive tops start it at 0.
            int beginTop = 0;
            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (beginTop > this.Controls[i].Top)
                {
                    beginTop = this.Controls[i].Top;
                }
            }
            // Sorting here keeps list position and turn order in step for the index-based move
            // code.
            this.items.Sort(
                (x, y) =>
                {
                    return x.Turn - y.Turn;
                });
            for (int i = 0; i < this.items.Count; i++)
            {
                Control c = (Control)this.items[i];
                // An item is shown unless both the panel and the item are shy. Hidden items take
                // no vertical space but keep their turn.
                if (!this.shy || !this.items[i].Shy)
                {
                    c.Visible = true;
                    c.Left = 0;
                    c.Top = beginTop;
                    beginTop += c.Height;
                }
                else
                {
                    c.Visible = false;
                }
            }
            if (this.auto)
            {
                // beginTop is now the bottom edge of the last visible item. The height spans the
                // stack from the panel's top, less any negative start offset.
                this.Height = beginTop;
            }
            // Apply the pending layout once, after every position has changed.
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Rebuilds the selection so each entry is keyed by its item's current turn. An entry whose
        /// item has left the panel, or is hidden in shy mode, is dropped and its Selected flag is
        /// cleared.
        /// </summary>
        public void RefreshSelect()
        {
            ITurnChangeable[] list = new ITurnChangeable[this.selected.Count];
            // Copy first, because the list is cleared and refilled below.
            this.selected.Values.CopyTo(list, 0);
            this.selected.Clear();
            for (int i = 0; i < list.Length; i++)
            {
                if (this.items.Contains(list[i]))
                {
                    if (!this.shy || !list[i].Shy)
                    {
                        this.selected.Add(list[i].Turn, list[i]);
                    }
                    else
                    {
                        list[i].Selected = false;
                    }
                }
                else
                {
                    list[i].Selected = false;
                }
            }
        }

        public T[] GetItems<T>() where T : ITurnChangeable
        {
            // Casts each item in list order. Asking for a type that some item is not throws
            // InvalidCastException.
            T[] t = new T[this.items.Count];
            for (int i = 0; i < t.Length; i++)
            {
                t[i] = (T)this.items[i];
            }
            return t;
        }

        public T[] GetSelectItems<T>() where T : ITurnChangeable
        {
            // Returns the selection in rank order.
            T[] t = new T[this.selected.Count];
            for (int i = 0; i < t.Length; i++)
            {
                t[i] = (T)this.selected.GetValue(i);
            }
            return t;
        }

        /// <summary>
        /// Moves item to turn t and shifts the items in between by one, assuming items[i].Turn == i
        /// on entry. Moving from 5 to 2 raises the items at 2, 3, 4 to 3, 4, 5. Moving from 2 to 5
        /// lowers the items at 3, 4, 5 to 2, 3, 4. Returns true only if the turn changed; layout is
        /// left to the caller so steps can be batched.
        /// </summary>
        private bool TurnChangeNoReLayout(ITurnChangeable item, int t)
        {
            if (item.Turn != t)
            {
                if (item.Turn - t > 0)
                {
                    for (int i = t; i < item.Turn; i++)
                    {
                        this.items[i].Turn++;
                    }
                }
                else
                {
                    for (int i = item.Turn + 1; i <= t; i++)
                    {
                        this.items[i].Turn--;
                    }
                }
                item.Turn = t;
                // Re-sort so the next call can again index items by turn.
                this.items.Sort(
                    (x, y) =>
                    {
                        return x.Turn - y.Turn;
                    });
                return true;
            }
            return false;
        }

        private ITurnChangeable ProcessingItem(ITurnChangeable item)
        {
            // Hooks the three drag handlers. The cast requires every item to be a Control.
            Control c = (Control)item;
            c.MouseDown += this.c_MouseDown;
            c.MouseMove += this.c_MouseMove;
            c.MouseUp += this.c_MouseUp;
            return item;
        }

        private ITurnChangeable DeprocessingItem(ITurnChangeable item)
        {
            // Detaches the same handlers that ProcessingItem attached.
            Control c = (Control)item;
            c.MouseDown -= this.c_MouseDown;
            c.MouseMove -= this.c_MouseMove;
            c.MouseUp -= this.c_MouseUp;
            return item;
        }

        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (this.HistoryRequestEvent != null)
            {
                this.HistoryRequestEvent(this, e);
            }
        }

        /// <summary>
        /// Forwards the dragged control as sender, not the panel.
        /// </summary>
        private void OnMouseMovedItem(object sender, MouseEventArgs e)
        {
            if (this.MouseMovedItemEvent != null)
            {
                this.MouseMovedItemEvent(sender, e);
            }
        }

        private void OnMovedItem(object sender, EventArgs e)
        {
            if (this.MovedItemEvent != null)
            {
                this.MovedItemEvent(sender, e);
            }
        }

        private void selected_RequestRefresh(object sender, EventArgs e)
        {
            // Answers the selection list's refresh request by rekeying it from current turns.
            this.RefreshSelect();
        }

        #region アイテム制御

        /// <summary>
        /// Ends a drag. A history entry is recorded only when some turn differs from the snapshot
        /// taken at the press. MovedItem is raised at every release that ends a drag, whether or
        /// not anything moved.
        /// </summary>
        private void c_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.move)
            {
                this.move = false;
                if (this.changed)
                {
                    this.changed = false;
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        if (this.turn[this.items[i]] != this.items[i].Turn)
                        {
                            this.changed = true;
                            break;
                        }
                    }
                    if (this.changed)
                    {
                        Dictionary<ITurnChangeable, KeyValuePair<int, int>> list = new Dictionary<ITurnChangeable, KeyValuePair<int, int>>();
                        for (int i = 0; i < this.items.Count; i++)
                        {
                            ITurnChangeable item = this.items[i];
                            list.Add(item, new KeyValuePair<int, int>(this.turn[item], item.Turn));
                        }
                        this.OnHistoryRequest(HistoryFactory.MakeSingle(
                            new History.Action<Dictionary<ITurnChangeable, KeyValuePair<int, int>>, bool>(
                            (turns, undo) =>
                            {
                                if (undo)
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Key;
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < this.items.Count; i++)
                                    {
                                        this.items[i].Turn = turns[this.items[i]].Value;
                                    }
                                }
                                this.items.Sort(
                                    (x, y) =>
                                    {
                                        return x.Turn - y.Turn;
                                    });
                                this.ReLayout();
                                this.RefreshSelect();
                                this.OnMovedItem(sender, EventArgs.Empty);
                            }), new object[] { list, true }, new object[] { list, false }, default(HistoryType)));
                        // The drag handlers rekey the selection only here, so ranks used during
                        // the drag are those from before it.
                        this.RefreshSelect();
                    }
                }
                this.OnMovedItem(sender, EventArgs.Empty);
            }
        }

        private void c_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.move)
            {
                // Only a left-button move over a selected control continues the drag; any other
                // move event ends it.
                if (e.Button == MouseButtons.Left && this.selected.ContainsValue((ITurnChangeable)sender))
                {
                    ITurnChangeable t = (ITurnChangeable)sender;
                    // Whole item heights dragged since the press, truncated toward zero. With the
                    // press at 10, the cursor at 75 and a RestoreHeight of 30, 65 / 30 gives 2
                    // down-steps. e.Y is in the pressed control's coordinates, so after that
                    // control is re-laid out under the cursor the offset shrinks again.
                    int count = (e.Y - this.clickPoint) / t.RestoreHeight;
                    int index = this.selected.IndexOfValue(t);
                    int oldTurn = t.Turn;
                    if (count > 0 && index > -1)
                    {
                        // Same room test as TurnDown.
                        if (oldTurn + this.selected.Count - index < this.items.Count)
                        {
                            int shyCount = 0;
                            if (this.shy)
                            {
                                // In shy mode, count the hidden shy items directly below t so the
                                // loop adds that many extra steps. With two hidden items and count
                                // 1, i runs from -2 to 0, giving three steps, and t lands past
                                // them.
                                while (t.Turn + 1 + shyCount < this.items.Count && this.items[t.Turn + 1 + shyCount].Shy)
                                {
                                    shyCount++;
                                }
                            }
                            for (int i = -shyCount; i < count; i++)
                            {
                                // Each step re-checks room using oldTurn, which holds t's turn
                                // after the previous step.
                                if (oldTurn + this.selected.Count - index < this.items.Count)
                                {
                                    List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                                    List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                                    for (int j = index + 1; j < this.selected.Count; j++)
                                    {
                                        ITurnChangeable item = this.selected.GetValue(j);
                                        int tu = t.Turn + j + 1 - index;
                                        if (item.Turn > tu)
                                        {
                                            changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                        else if (item.Turn < tu)
                                        {
                                            changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                        }
                                    }
                                    changeItemTemp.Sort(
                                        (x, y) =>
                                        {
                                            return y.Value - x.Value;
                                        });
                                    for (int j = 0; j < changeItemTemp.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    for (int j = 0; j < changeItem.Count; j++)
                                    {
                                        KeyValuePair<ITurnChangeable, int> kv = changeItem[j];
                                        this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                    }
                                    this.items[t.Turn + 1].Turn--;
                                    t.Turn++;
                                    this.items.Sort(
                                        (x, y) =>
                                        {
                                            return x.Turn - y.Turn;
                                        });
                                }

                                for (int j = index - 1; j > -1; j--)
                                {
                                    this.TurnChangeNoReLayout(this.selected.GetValue(j), t.Turn + j - index);
                                }
                                oldTurn = t.Turn;
                            }
                            // One layout pass per mouse event, then MouseMovedItem so listeners
                            // can follow the drag.
                            this.ReLayout();
                            this.changed = true;
                            this.OnMouseMovedItem(sender, e);
                        }
                    }
                    else if (count < 0 && oldTurn > index)
                    {
                        int shyCount = 0;
                        if (this.shy)
                        {
                            // In shy mode, count the hidden shy items directly above t. i then
                            // runs from shyCount down to count + 1, so one hidden item with count
                            // -1 gives two steps.
                            while (t.Turn - shyCount > 0 && this.items[t.Turn - 1 - shyCount].Shy)
                            {
                                shyCount++;
                            }
                        }
                        for (int i = shyCount; i > count; i--)
                        {
                            if (oldTurn > index)
                            {
                                List<KeyValuePair<ITurnChangeable, int>> changeItem = new List<KeyValuePair<ITurnChangeable, int>>();
                                List<KeyValuePair<ITurnChangeable, int>> changeItemTemp = new List<KeyValuePair<ITurnChangeable, int>>();
                                for (int j = index - 1; j > -1; j--)
                                {
                                    ITurnChangeable item = this.selected.GetValue(j);
                                    int tu = t.Turn - index + j - 1;
                                    if (item.Turn > tu)
                                    {
                                        changeItem.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                    }
                                    else if (item.Turn < tu)
                                    {
                                        changeItemTemp.Add(new KeyValuePair<ITurnChangeable, int>(item, tu));
                                    }
                                }
                                changeItem.Sort(
                                    (x, y) =>
                                    {
                                        return x.Value - y.Value;
                                    });
                                for (int j = 0; j < changeItemTemp.Count; j++)
                                {
                                    KeyValuePair<ITurnChangeable, int> kv = changeItemTemp[j];
                                    this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                }
                                for (int j = 0; j < changeItem.Count; j++)
                                {
                                    KeyValuePair<ITurnChangeable, int> kv = changeItem[j];
                                    this.TurnChangeNoReLayout(kv.Key, kv.Value);
                                }
                                this.items[t.Turn - 1].Turn++;
                                t.Turn--;
                                this.items.Sort(
                                    (x, y) =>
                                    {
                                        return x.Turn - y.Turn;
                                    });
                            }
                            for (int j = index + 1; j < this.selected.Count; j++)
                            {
                                this.TurnChangeNoReLayout(this.selected.GetValue(j), t.Turn + j - index);
                            }
                            oldTurn = t.Turn;
                        }
                        this.ReLayout();
                        this.changed = true;
                        this.OnMouseMovedItem(sender, e);
                    }
                }
                else
                {
                    this.move = false;
                }
            }
        }

        private void c_MouseDown(object sender, MouseEventArgs e)
        {
            // A left press starts a drag: it stores the press Y, clears changed and snapshots all
            // turns for the later comparison and history entry. Other buttons leave the drag state
            // as it is.
            if (e.Button == MouseButtons.Left)
            {
                this.move = true;
                this.changed = false;
                this.clickPoint = e.Y;
                this.turn.Clear();
                for (int i = 0; i < this.items.Count; i++)
                {
                    this.turn.Add(this.items[i], this.items[i].Turn);
                }
            }
        }

        #endregion

        #region デザイナー

        /// <summary>
        /// Disposes the designer container when it exists, then the base panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup; it only names the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TurnChangePanel
            // 
            this.Name = "TurnChangePanel";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
