/*
 * Stacks groups of property editors vertically, shifted right by a padding, and grows its own
 * height to fit them. The groups' height, history, refresh, realtime and selection events are
 * passed upward, with refresh rectangles moved into this control's coordinates. Drawing and mouse
 * input from the timeline panel go to the group under the given y. The group that took a mouse
 * down keeps moves while a button is held and receives the following mouse up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Plugin.Interface;

namespace NiVE2
{
    /// <summary>
    /// レイヤーのプロパティ (トランスフォーム) を編集するコントロール
    /// </summary>
    /// <remarks>
    /// プロパティのまとまり (<see cref="PropertyEditControlCollection"/>) を <see cref="LayoutPadding"/> だけ字下げして縦に並べ、
    /// タイムライン側の描画とマウス操作をそれぞれのまとまりへ渡します。
    /// </remarks>
    class LayerPropertyControl : UserControl, IRenderableControl, ITurnChangeableControl, ICommonControl
    {
        /// <summary>
        /// Left indent of every group; changing it moves the groups' Left, so the split must be
        /// applied again.
        /// </summary>
        private int padding;
        /// <summary>
        /// Label and editor boundary measured from this control's left edge; each group receives it
        /// minus its own Left.
        /// </summary>
        private int split = 150;
        private int turn;
        private bool selected;
        /// <summary>
        /// List order is the order of the groups from top to bottom.
        /// </summary>
        private List<PropertyEditControlCollection> collections = new List<PropertyEditControlCollection>();
        /// <summary>
        /// Group that took the last mouse down, or null when none is pressed.
        /// </summary>
        private PropertyEditControlCollection capture;

        public LayerPropertyControl(ScalableControlRenderer scRender, LastSelectObject lastSelect, PropertyEditControlBase[] controls, ILayerProperty layer)
            : this(scRender, lastSelect, controls, layer, "トランスフォーム")
        {
        }

        /// <summary>
        /// 見出しを指定して、1つのまとまりを持つコントロールを作成する
        /// </summary>
        protected LayerPropertyControl(ScalableControlRenderer scRender, LastSelectObject lastSelect, PropertyEditControlBase[] controls, ILayerProperty layer, string label)
        {
            this.DoubleBuffered = true;
            // The starting height is replaced by ReLayout once the group is added.
            this.Size = new Size(300, 19);

            PropertyEditControlCollection collection = new PropertyEditControlCollection(scRender, lastSelect, controls, layer);
            collection.LabelName = label;
            collection.HeightChanged += (sender, e) => ReLayout();
            collection.HistoryRequest += (sender, e) => OnHistoryRequest(e);
            // Moves the group's rectangle into this control's coordinates; for example, y 5 in a
            // group at top 40 becomes 45.
            collection.RefreshRequest += (sender, e) => OnRefreshRequest(new Rectangle(e.Value.X, e.Value.Y + collection.Top, e.Value.Width, e.Value.Height));
            collection.RealtimePropertyChange += (sender, e) => OnRealtimePropertyChange();
            // Choosing something in one group clears the others and marks this control as
            // selected.
            collection.SelectPropertyChanged += (sender, e) => CollectionSelected(collection, SelectPropertyChanged);
            collection.SelectKeyFrameChanged += (sender, e) => CollectionSelected(collection, SelectKeyFrameChanged);
            collections.Add(collection);
            Controls.Add(collection);
            ReLayout();
        }

        #region プロパティ

        /// <summary>
        /// 並べているプロパティのまとまり
        /// </summary>
        public PropertyEditControlCollection[] Collections
        {
            get { return collections.ToArray(); }
        }

        /// <summary>
        /// 左側の字下げ
        /// </summary>
        public int LayoutPadding
        {
            get { return padding; }
            set
            {
                padding = value;
                ReLayout();
                // The split is applied again because the groups' Left has just moved; for example,
                // split 150 with padding 20 gives each group 130.
                SplitterDistance = split;
            }
        }

        /// <summary>
        /// ラベルと編集部品の境目 (このコントロールの左端から)
        /// </summary>
        public int SplitterDistance
        {
            get { return split; }
            set
            {
                split = value;
                foreach (PropertyEditControlCollection c in collections)
                {
                    c.SplitterDistance = value - c.Left;
                }
            }
        }

        public int Turn
        {
            get { return turn; }
            set
            {
                // TurnChanged fires only when the value actually changes.
                if (turn != value)
                {
                    turn = value;
                    if (TurnChanged != null)
                    {
                        TurnChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int RestoreHeight
        {
            get { return Height; }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // Setting true only sets the flag; setting false also clears every group.
                selected = value;
                if (!value)
                {
                    foreach (PropertyEditControlCollection c in collections)
                    {
                        c.Selected = false;
                    }
                }
            }
        }

        public bool ForceRendering
        {
            get { return false; }
        }

        public bool FireMouseEvent
        {
            get { return true; }
        }

        int ITurnChangeableControl.Height
        {
            get { return Height; }
        }

        int ITurnChangeableControl.Top
        {
            get { return Top; }
        }

        bool ITurnChangeableControl.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        bool ITurnChangeableControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        #endregion

        #region イベント

        public event EventHandler TurnChanged;
        public event EventHandler HeightChanged;
        public event EventHandler<HistoryEventArgs> HistoryRequest;
        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;
        public event EventHandler RealtimePropertyChange;
        public event EventHandler SelectKeyFrameChanged;
        public event EventHandler SelectPropertyChanged;

        #endregion

        #region メソッド

        /// <summary>
        /// フレームカーソルの時間の値を表示する
        /// </summary>
        public void ChangeProperty()
        {
            foreach (PropertyEditControlCollection c in collections)
            {
                c.ChangeProperty();
            }
        }

        /// <summary>
        /// まとまりを並べ直して高さを決める
        /// </summary>
        public void ReLayout()
        {
            // Places each group at x = padding directly below the previous one; for example,
            // heights 19 and 40 give tops 0 and 19 and a total height of 59.
            int top = 0;
            foreach (PropertyEditControlCollection c in collections)
            {
                c.Location = new Point(padding, top);
                // Clamped at zero so a control narrower than the padding does not give a group a
                // negative width.
                c.Width = Math.Max(Width - padding, 0);
                top += c.Height;
            }
            // HeightChanged fires only when the total height actually changes.
            if (Height != top)
            {
                Height = top;
                if (HeightChanged != null)
                {
                    HeightChanged(this, EventArgs.Empty);
                }
            }
        }

        private void CollectionSelected(PropertyEditControlCollection collection, EventHandler handler)
        {
            foreach (PropertyEditControlCollection c in collections)
            {
                if (c != collection)
                {
                    c.Selected = false;
                }
            }
            // The field is written directly rather than through Selected, so the other groups are
            // not cleared a second time.
            selected = true;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 描画とマウス

        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            foreach (PropertyEditControlCollection c in collections)
            {
                int top = y + c.Top;
                // Groups lying wholly above the panel or below its bottom edge are not drawn.
                if (top < parent.Height && top + c.Height > 0)
                {
                    c.RenderControl(g, top, parent);
                }
            }
        }

        private PropertyEditControlCollection Find(int y)
        {
            // Ranges are half-open, so a y on a boundary belongs to the lower group; a y outside
            // every group gives null.
            return collections.Find(c => y >= c.Top && y < c.Top + c.Height);
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            capture = Find(point.Y);
            if (capture != null)
            {
                // Points are passed on in the receiving group's own coordinates.
                capture.FireMouseDown(new Point(point.X, point.Y - capture.Top), buttons, parent);
            }
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // While a button is held, moves go to the captured group even after the pointer leaves
            // it; with no button held they go to the group under the pointer.
            PropertyEditControlCollection c = buttons != MouseButtons.None && capture != null ? capture : Find(point.Y);
            if (c != null)
            {
                c.FireMouseMove(new Point(point.X, point.Y - c.Top), buttons, parent);
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (capture != null)
            {
                PropertyEditControlCollection c = capture;
                // Capture is cleared before forwarding, so a mouse up with no earlier down on a
                // group does nothing.
                capture = null;
                c.FireMouseUp(new Point(point.X, point.Y - c.Top), buttons, parent);
            }
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // Double clicks go by position, not by capture.
            PropertyEditControlCollection c = Find(point.Y);
            if (c != null)
            {
                c.FireMouseDoubleClick(new Point(point.X, point.Y - c.Top), buttons, parent);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach (PropertyEditControlCollection c in collections)
            {
                // Keeps group widths in step with this control's width, as ReLayout does.
                c.Width = Math.Max(Width - padding, 0);
            }
        }

        #endregion

        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(this, e);
            }
        }

        private void OnRefreshRequest(Rectangle rect)
        {
            if (RefreshRequest != null)
            {
                RefreshRequest(this, new HaveValueEventArgs<Rectangle>(rect));
            }
        }

        private void OnRealtimePropertyChange()
        {
            if (RealtimePropertyChange != null)
            {
                RealtimePropertyChange(this, EventArgs.Empty);
            }
        }
    }
}
