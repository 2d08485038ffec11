/*
 * Stacks ITurnChangeableControl items top to bottom in Turn order inside a UserControl and tracks
 * which of them are selected. AddControl and InsertControl hook each item's HeightChanged,
 * TurnChanged and HistoryRequest events, so height and order changes flow back into ReLayout and
 * history requests are passed on unchanged. ReLayout sorts by Turn, renumbers from zero, restacks
 * the visible items from YPosition down and resizes the panel. The controls list keeps Turn order
 * while the selected list keeps selection order, and SuspendLayout and ResumeLayout bracket bulk
 * additions so positioning happens once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// レイヤーの順番を変更可能なパネル
    /// </summary>
    class TurnChangeablePanel : UserControl, ICommonControl
    {
        /// <summary>
        /// 高さ変更時に発生するイベント
        /// </summary>
        public event EventHandler HeightChanged;

        /// <summary>
        /// 履歴要求時に発生するイベント
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest;

        /// <summary>
        /// 選択状態変更時に発生するイベント
        /// </summary>
        public event EventHandler SelectChanged;

        /// <summary>
        /// Left edge given to every child; XPosition pushes changes to all of them.
        /// </summary>
        private int xpos;
        /// <summary>
        /// Top margin: the first stacked item starts here and ReLayout adds it again below the last
        /// item, so with 4 the panel gets 4 pixels above and below.
        /// </summary>
        private int ypos;
        /// <summary>
        /// True between SuspendLayout and ResumeLayout; while set, AddControl, InsertControl and
        /// RemoveControl skip positioning, selection events, ReLayout and HeightChanged.
        /// </summary>
        private bool suspend = false;
        /// <summary>
        /// When true, a child's TurnChanged no longer triggers ReLayout; positions stay stale until
        /// ReLayout is called.
        /// </summary>
        private bool suppress = false;
        private bool canTurnChange = true;
        /// <summary>
        /// When true, disabled items take no vertical space in ReLayout and YPosition and are
        /// pushed to the back of the child z-order.
        /// </summary>
        private bool hideDisabled;

        /// <summary>
        /// Tracked items, sorted by ReLayout so that each item's Turn equals its index here.
        /// </summary>
        private List<ITurnChangeableControl> controls;
        /// <summary>
        /// Selected items in the order they were selected; LastSelect reads the end and a Shift
        /// range anchors on the first entry.
        /// </summary>
        private List<ITurnChangeableControl> selected;

        /// <summary>
        /// コンポーネントを初期化します
        /// </summary>
        public TurnChangeablePanel()
        {
            // Paints through an off-screen buffer to reduce flicker while children are restacked.
            this.DoubleBuffered = true;
            controls = new List<ITurnChangeableControl>();
            selected = new List<ITurnChangeableControl>();
        }

        // 選択数を返すプロパティ
        public int SelectCount { get { return selected.Count; } }

        /// <summary>
        /// コントロールの横座標
        /// </summary>
        public int XPosition
        {
            get { return xpos; }
            set
            {
                if (xpos != value)
                {
                    xpos = value;

                    // Iterates the WinForms child collection, so the hosted controls of property
                    // wrappers move too.
                    foreach (Control c in Controls)
                    {
                        c.Left = xpos;
                    }
                }
            }
        }

        /// <summary>
        /// コントロールの縦座標
        /// </summary>
        public int YPosition
        {
            get { return ypos; }
            set
            {
                if (ypos != value)
                {
                    ypos = value;

                    // Restacks visible items in list order from the new offset like ReLayout, but
                    // without re-sorting, renumbering, widening or updating the panel Height; with
                    // ypos 4 and heights 20 and 30 the tops become 4 and 24.
                    int pos = ypos;
                    for (int i = 0; i < controls.Count; i++)
                    {
                        if (controls[i].Visible)
                        {
                            Control control = null;
                            if (controls[i] is IUsePropertyControl)
                            {
                                control = ((IUsePropertyControl)controls[i]).Control;
                            }
                            else
                            {
                                control = (Control)controls[i];
                            }

                            if (!hideDisabled || controls[i].Enabled)
                            {
                                control.Top = pos;
                                pos += control.Height;
                            }
                            else
                            {
                                // A disabled item hidden by HideDisabled keeps its old Top and is
                                // moved to the last child index, the back of the z-order.
                                Controls.SetChildIndex(control, Controls.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 各コントロールの順序が変更可能か
        /// </summary>
        public bool CanTurnChange
        {
            get { return canTurnChange; }
            set { canTurnChange = value; }
        }

        /// <summary>
        /// 各コントロールの順序が変更された時の再配置を抑制するか
        /// </summary>
        public bool SuppressReLayout
        {
            get { return suppress; }
            set { suppress = value; }
        }

        /// <summary>
        /// 有効でないコントロールを非表示にするか
        /// </summary>
        public bool HideDisabled
        {
            get { return hideDisabled; }
            set
            {
                if (hideDisabled != value)
                {
                    hideDisabled = value;
                    // Toggling restacks at once, so disabled items appear or vanish immediately.
                    ReLayout();
                }
            }
        }

        /// <summary>
        /// 最後に選択されたインスタンスを返すプロパティ
        /// </summary>
        public ITurnChangeableControl LastSelect
        {
            get
            {
                if (selected.Count > 0)
                {
                    return selected[selected.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// コントロールの追加のレイアウトサスペンスを開始する
        /// </summary>
        public new void SuspendLayout()
        {
            // Declared with new, not override, so calls through a Control or UserControl reference
            // reach only the base method and leave the suspend flag unset.
            base.SuspendLayout();
            suspend = true;
        }

        /// <summary>
        /// コントロールの追加のレイアウトサスペンスを終了する
        /// </summary>
        public new void ResumeLayout()
        {
            // Items added while suspended get their positions here, but they are not added to the
            // selection list even if already Selected, and no HeightChanged is raised.
            suspend = false;
            ReLayout();
            base.ResumeLayout();
        }

        /// <summary>
        /// コントロールを追加する
        /// </summary>
        /// <param name="control"></param>
        public void AddControl(ITurnChangeableControl control)
        {
            // Appends at the end: the new item takes the next free Turn number.
            control.Turn = controls.Count;
            // Height, order and history changes of the item reach ReLayout and the panel's own
            // events; RemoveControl detaches the same handlers.
            control.HeightChanged += new EventHandler(control_HeightChanged);
            control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
            control.TurnChanged += new EventHandler(control_TurnChanged);

            Control ctrl = null;
            // An IUsePropertyControl supplies the WinForms control to host; any other item must
            // itself be a Control, or the cast throws InvalidCastException.
            if (control is IUsePropertyControl)
            {
                ctrl = ((IUsePropertyControl)control).Control;
            }
            else
            {
                ctrl = (Control)control;
            }

            if (!suspend)
            {
                if (controls.Count > 0)
                {
                    // Provisional position below the last item; when not suspended, ReLayout
                    // further down recomputes every Top.
                    ctrl.Top = controls[controls.Count - 1].Top + controls[controls.Count - 1].Height + ypos;
                }
                else
                {
                    ctrl.Top = ypos;
                }

                ctrl.Left = xpos;

                // Items that arrive already selected join the selection list so LastSelect and
                // GetSelected include them.
                if (control.Selected)
                {
                    selected.Add(control);
                    OnSelectChanged();
                }
            }

            controls.Add(control);
            Controls.Add(ctrl);

            if (!suspend)
            {
                ReLayout();
                OnHeightChanged();
            }
        }

        /// <summary>
        /// コントロールを挿入する
        /// </summary>
        /// <param name="control"></param>
        public void InsertControl(ITurnChangeableControl control)
        {
            control.HeightChanged += new EventHandler(control_HeightChanged);
            control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
            control.TurnChanged += new EventHandler(control_TurnChanged);

            Control ctrl = null;
            if (control is IUsePropertyControl)
            {
                ctrl = ((IUsePropertyControl)control).Control;
            }
            else
            {
                ctrl = (Control)control;
            }

            if (!suspend)
            {
                if (controls.Count > 0)
                {
                    ctrl.Top = controls[controls.Count - 1].Top + controls[controls.Count - 1].Height + ypos;
                }
                else
                {
                    ctrl.Top = ypos;
                }

                ctrl.Left = xpos;

                if (control.Selected)
                {
                    selected.Add(control);
                    OnSelectChanged();
                }
            }

            // Turn is read as the wanted position; a value at or beyond the end clamps to an
            // append.
            if (control.Turn >= controls.Count)
            {
                control.Turn = controls.Count;
                controls.Add(control);
            }
            else
            {
                // Shifts every item from the insertion point down by one Turn: with Turns 0, 1, 2
                // and an insert at 1, the old items at 1 and 2 become 2 and 3 and the new item
                // fills 1. A negative Turn throws ArgumentOutOfRangeException when indexing
                // controls.
                int pos = control.Turn;
                int turn = pos + 1;

                while (pos < controls.Count)
                {
                    if (controls[pos].Turn != turn)
                    {
                        controls[pos].Turn = turn;
                    }

                    pos++;
                    turn++;
                }

                controls.Insert(control.Turn, control);
            }

            Controls.Add(ctrl);

            if (!suspend)
            {
                ReLayout();
                OnHeightChanged();
            }
        }

        /// <summary>
        /// コントロールを削除する
        /// </summary>
        /// <param name="control"></param>
        public void RemoveControl(ITurnChangeableControl control)
        {
            // Removing a freshly created delegate works because delegates to the same method on
            // the same instance compare equal.
            control.HeightChanged -= new EventHandler(control_HeightChanged);
            control.HistoryRequest -= new EventHandler<HistoryEventArgs>(control_HistoryRequest);
            control.TurnChanged -= new EventHandler(control_TurnChanged);

            // The item is only detached; its hosted control is not disposed here, so the caller
            // stays responsible for it.
            controls.Remove(control);

            if (selected.Contains(control))
            {
                selected.Remove(control);
            }

            Control ctrl = null;
            if (control is IUsePropertyControl)
            {
                ctrl = ((IUsePropertyControl)control).Control;
            }
            else
            {
                ctrl = (Control)control;
            }

            Controls.Remove(ctrl);

            if (!suspend)
            {
                // SelectChanged is raised only if the removed item still reports Selected; the
                // item's own Selected flag is left unchanged.
                if (control.Selected)
                {
                    selected.Remove(control);
                    OnSelectChanged();
                }

                ReLayout();
                OnHeightChanged();
            }
        }

        /// <summary>
        /// 再配置する
        /// </summary>
        public void ReLayout()
        {
            ReLayout(false);
        }

        /// <summary>
        /// 再配置する
        /// </summary>
        /// <param name="fitWidth">コントロールを横に広げるか</param>
        public void ReLayout(bool fitWidth)
        {
            // List.Sort is not stable, so items sharing a Turn may swap places.
            controls.Sort((x, y) => x.Turn.CompareTo(y.Turn));

            // Renumbers to 0 through n-1 so gaps close: Turns 0, 2, 5 become 0, 1, 2.
            for (int i = 0; i < controls.Count; i++)
            {
                if (controls[i].Turn != i)
                {
                    controls[i].Turn = i;
                }
            }

            int pos = ypos;
            if (fitWidth)
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    // Invisible items keep their Top and take no space.
                    if (controls[i].Visible)
                    {
                        Control control = null;
                        if (controls[i] is IUsePropertyControl)
                        {
                            control = ((IUsePropertyControl)controls[i]).Control;
                        }
                        else
                        {
                            control = (Control)controls[i];
                        }

                        if (!hideDisabled || controls[i].Enabled)
                        {
                            // Each stacked control is stretched to the panel's width.
                            control.Width = Width;
                            control.Top = pos;
                            pos += control.Height;
                        }
                        else
                        {
                            Controls.SetChildIndex(control, Controls.Count - 1);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    if (controls[i].Visible)
                    {
                        Control control = null;
                        if (controls[i] is IUsePropertyControl)
                        {
                            control = ((IUsePropertyControl)controls[i]).Control;
                        }
                        else
                        {
                            control = (Control)controls[i];
                        }

                        if (!hideDisabled || controls[i].Enabled)
                        {
                            control.Width = Width;
                            control.Top = pos;
                            pos += control.Height;
                        }
                        else
                        {
                            Controls.SetChildIndex(control, Controls.Count - 1);
                        }
                    }
                }
            }

            // Adds the top margin again as bottom margin: with ypos 4 and visible heights 20 and
            // 30, tops are 4 and 24, pos ends at 54 and Height becomes 58.
            Height = pos + ypos;
        }

        /// <summary>
        /// 全てのインスタンスの選択状態を付与する
        /// </summary>
        public void SelectAll()
        {
            // Skipped, with no SelectChanged, when the counts already match; hidden and disabled
            // items are selected too.
            if (selected.Count < controls.Count)
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].Selected = true;
                }

                selected.Clear();
                // Selection order becomes panel order, so LastSelect turns into the last item.
                selected.AddRange(controls);
                OnSelectChanged();
            }
        }

        /// <summary>
        /// 新たに選択されたインスタンスの状態を変更する
        /// Control, Shiftどちらも対応している
        /// </summary>
        /// <param name="control">対象のインスタンス</param>
        /// <param name="ctrl">ctrlキーが押されているか</param>
        /// <param name="shift">shiftキーが押されているか</param>
        public void SelectChange(ITurnChangeableControl control, bool ctrl, bool shift)
        {
            // Ctrl toggles just this item and leaves the rest of the selection alone.
            if (ctrl)
            {
                //Ctrlの場合
                if (!control.Selected)
                {
                    control.Selected = true;
                    selected.Add(control);
                    OnSelectChanged();
                }
                else
                {
                    control.Selected = false;
                    selected.Remove(control);
                    OnSelectChanged();
                }
            }
            else if (shift && selected.Count > 0)
            {
                //Shiftの場合
                ITurnChangeableControl[] old = selected.ToArray();
                selected.Clear();

                // The range anchors on the first selected item; because the loop below starts from
                // that anchor, it stays first in selected and later Shift-clicks keep the same
                // anchor.
                int start = controls.IndexOf(old[0]);
                int end = controls.IndexOf(control);

                int dir = Math.Sign(end - start);

                if (dir != 0)
                {
                    // Walks from the anchor towards the clicked item in either direction: anchor
                    // at index 1 and a click at 4 selects 1, 2, 3, then 4 is added after the loop.
                    for (int i = start; i != end; i += dir)
                    {
                        controls[i].Selected = true;
                        selected.Add(controls[i]);
                    }

                    control.Selected = true;
                    selected.Add(control);

                    // Items selected before but outside the new range are cleared.
                    for (int i = 0; i < old.Length; i++)
                    {
                        if (!selected.Contains(old[i]))
                        {
                            old[i].Selected = false;
                        }
                    }

                    OnSelectChanged();
                }
                else
                {
                    // Shift-click on the anchor itself: it is already selected, so only the others
                    // are cleared and the selection shrinks to it.
                    for (int i = 0; i < old.Length; i++)
                    {
                        if (old[i] != control)
                        {
                            old[i].Selected = false;
                        }
                    }

                    selected.Add(control);
                    OnSelectChanged();
                }
            }
            else
            {
                // Plain click, or Shift with nothing selected: clicking an already selected item
                // changes nothing, so a multi-selection survives a click on one of its members.
                if (!control.Selected)
                {
                    RemoveSelectAll();
                    control.Selected = true;
                    selected.Add(control);
                    OnSelectChanged();
                }
            }
        }

        /// <summary>
        /// インスタンスを1件だけ選択状態にする
        /// </summary>
        /// <param name="control"></param>
        public void SelectOne(ITurnChangeableControl control)
        {
            // Clears every other selected item's flag; unlike SelectChange, no SelectChanged is
            // raised.
            for (int i = 0; i < selected.Count; i++)
            {
                if (selected[i] != control)
                {
                    selected[i].Selected = false;
                }
            }

            control.Selected = true;
            selected.Clear();
            selected.Add(control);
        }

        /// <summary>
        /// 選択状態が正しいものかをチェックし正しくないものを除去する
        /// </summary>
        public void RefreshSelected()
        {
            for (int i = 0; i < selected.Count; i++)
            {
                // Drops items that are hidden, or disabled while HideDisabled is on; the i-- keeps
                // the next item from being skipped after RemoveAt. No SelectChanged is raised.
                if (!selected[i].Visible || (hideDisabled && !selected[i].Enabled))
                {
                    selected[i].Selected = false;
                    selected.RemoveAt(i);

                    i--;
                }
            }
        }

        /// <summary>
        /// 全てのインスタンスの選択状態を解除する
        /// </summary>
        public void RemoveSelectAll()
        {
            // SelectChanged fires only when something was actually selected.
            if (selected.Count > 0)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    selected[i].Selected = false;
                }

                selected.Clear();
                OnSelectChanged();
            }
        }

        /// <summary>
        /// 全てのコントロールの高さの合計を返す
        /// </summary>
        public int GetAllControlHeight()
        {
            int height = 0;

            // Matches items by index in both collections: the i-th tracked item decides visibility
            // and the i-th WinForms child supplies the height.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (controls[i].Visible)
                {
                    if (!hideDisabled || controls[i].Enabled)
                    {
                        height += Controls[i].Height;
                    }
                }
            }

            return height;
        }

        /// <summary>
        /// 選択状態のインスタンスの配列を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T[] GetSelected<T>()
        {
            T[] retValue = new T[selected.Count];

            for (int i = 0; i < retValue.Length; i++)
            {
                // Cast through object so any T compiles; an item that is not a T throws
                // InvalidCastException, and the order is selection order.
                retValue[i] = (T)(object)selected[i];
            }

            return retValue;
        }

        /// <summary>
        /// 高さ変更時に発生するイベント
        /// </summary>
        private void OnHeightChanged()
        {
            if (HeightChanged != null)
            {
                HeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 履歴要求時に発生するイベント
        /// </summary>
        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                // Forwards the child's own sender and arguments, so listeners see which item
                // asked, not the panel.
                HistoryRequest(sender, e);
            }
        }

        /// <summary>
        /// 選択状態変更時に発生するイベント
        /// </summary>
        private void OnSelectChanged()
        {
            if (SelectChanged != null)
            {
                SelectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// コントロールの高さが変更された時のハンドラー
        /// </summary>
        private void control_HeightChanged(object sender, EventArgs e)
        {
            // Restacks first so listeners of the panel's HeightChanged already see the new Height.
            ReLayout();
            OnHeightChanged();
        }

        /// <summary>
        /// 履歴要求時のハンドラー
        /// </summary>
        private void control_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(sender, e);
        }

        /// <summary>
        /// インスタンスの順序が入れ替わった時のハンドラー
        /// </summary>
        private void control_TurnChanged(object sender, EventArgs e)
        {
            // With SuppressReLayout on, Turn changes wait for an explicit ReLayout.
            if (!suppress)
            {
                ReLayout();
            }
        }

        /// <summary>
        /// 明示的なコントロールの破棄
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && controls != null)
            {
                // Disposes the hosted control of each item still tracked, which for
                // IUsePropertyControl items is the wrapper's Control; items removed earlier are
                // not disposed here.
                for (int i = 0; i < controls.Count; i++)
                {
                    if (controls[i] is IUsePropertyControl)
                    {
                        ((IUsePropertyControl)controls[i]).Control.Dispose();
                    }
                    else
                    {
                        ((Control)controls[i]).Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
