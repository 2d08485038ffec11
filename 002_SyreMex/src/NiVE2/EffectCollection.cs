/*
 * Shows the effects of one layer as an expandable row. A header band holds an open/close arrow,
 * and below it sits one EffectControl per effect, each with an on/off switch painted in the left
 * margin. The controls list mirrors the layer's effect list: edits go to the layer model first,
 * and RefreshControl then adds, removes and re-sorts rows to match. Mouse events from a host panel
 * are routed by vertical position to the row under the pointer, and dragging a selected row
 * reorders effects by turn. Each edit raises HistoryRequest with actions that find the collection
 * again by composition and layer code, and a linked second collection for the same layer mirrors
 * refreshes, names, switches and expression state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Drawing;
using NiVE2.Utils.History;
using NiVE2.Data.Project;
using NiVE2.Utils;

namespace NiVE2
{
    /// <summary>
    /// レイヤーの行に表示するエフェクトのコレクション
    /// </summary>
    class EffectCollection : UserControl, IUsePropertyControl, IRenderableControl ,ITurnChangeableControl, ICommonControl
    {
        #region member

        /// <summary>
        /// Vertical offset that centres the expand arrow in the header band. For a 19 pixel header
        /// and an arrow image 16 pixels tall it is (19 - 16) * 0.5 = 1.5, truncated to 1.
        /// </summary>
        private readonly int ArrowImageTop;
        /// <summary>
        /// Offset that centres the 16 pixel enable switch in each row's own header. OnPaint and the
        /// switch hit test in OnMouseDown both add it to a row's top, so the two must stay in step.
        /// </summary>
        private readonly int SwitchTop;

        /// <summary>
        /// Splitter position stored without the padding. SplitterDistance reports split + padding,
        /// so a padding change made through LayoutPadding leaves the reported distance unchanged.
        /// </summary>
        private int split;

        /// <summary>
        /// Height of the header band, read from the control height right after InitializeComponent.
        /// Every row offset, hit test and expanded height (restHeight + panel height) is measured
        /// from it.
        /// </summary>
        private int restHeight;

        /// <summary>
        /// Y of the mouse-down inside the pressed EffectControl. effect_MouseMove divides the
        /// distance from it by a row height to get how many slots to move the selection.
        /// </summary>
        private int sy;

        /// <summary>
        /// Horizontal indent of the arrow, label and row panel. LayoutPadding shifts split and the
        /// panel's Left together when it changes.
        /// </summary>
        private int padding = 0;

        /// <summary>
        /// Whether effect rows are shown. While false, the mouse routing methods and RenderControl
        /// ignore the rows entirely, and the height is just the header.
        /// </summary>
        private bool extended;

        /// <summary>
        /// Header selection state. OnPaint uses it only to pick the arrow image and the switch
        /// frame style.
        /// </summary>
        private bool selected;

        /// <summary>
        /// Set by effect_MouseDown when a press leaves a row selected, and cleared by
        /// effect_MouseUp. While it is set, row mouse moves reorder the selection.
        /// </summary>
        private bool click;

        /// <summary>
        /// Set once a drag step has moved something. effect_MouseUp clears it and then rechecks
        /// every turn against the snapshot before recording history.
        /// </summary>
        private bool change;

        /// <summary>
        /// Whether rows display their effect names. ProcessingControl copies it into every new row.
        /// </summary>
        private bool effectName;

        /// <summary>
        /// True while this collection is asking its linked collection to refresh. The linked one
        /// reads it through CallParent and then does not call back, which stops endless mutual
        /// refreshes.
        /// </summary>
        private bool callParent;

        /// <summary>
        /// Marks a collection created by GetLinkedCollection. Dispose uses it so that a child never
        /// disposes its parent.
        /// </summary>
        private bool child;

        private ScalableControlRenderer su;

        /// <summary>
        /// Selection tracker shared with the rows. effect_MouseDown reports the pressed row or the
        /// layer to it, and the property commands read its SelectedProperty.
        /// </summary>
        private LastSelectObject last;

        private StringFormat format;

        /// <summary>
        /// Layer model that owns the effects. Every edit goes through it before the rows are
        /// rebuilt.
        /// </summary>
        private ILayerProperty layer;

        /// <summary>
        /// Composition of the layer, kept for its ItemCode. History actions pass that code to
        /// GetCollection to find whichever collection exists when they run.
        /// </summary>
        private ICompositionProperty composition;

        /// <summary>
        /// One row per effect, in turn order after RefreshControl or SortEffect. Painting, hit
        /// testing and mouse offsets all sum row heights in this order, so its order must match the
        /// panel's.
        /// </summary>
        private List<EffectControl> controls;

        /// <summary>
        /// Turn of every effect, captured at the mouse-down that armed a drag. effect_MouseUp
        /// compares against it to detect a reorder and uses it as the state to restore.
        /// </summary>
        private Dictionary<IEffectProperty, int> old;

        /// <summary>
        /// Row that got the last routed mouse event. While a button is held, moves and ups go to it
        /// even when the pointer leaves its band.
        /// </summary>
        private EffectControl prevEventControl;

        /// <summary>
        /// The other collection for the same layer. In a parent this is the child made by
        /// GetLinkedCollection; in a child it is the parent. It is null when none exists or after
        /// the child is disposed.
        /// </summary>
        private EffectCollection linkedCollection;

        /// <summary>
        /// Context menu shared by every row. menu_Opening works out which row it was opened on.
        /// </summary>
        private ContextMenuStrip menu;

        /// <summary>
        /// Row the context menu was last opened on, or null when it was opened elsewhere. Every
        /// menu command except paste and preset load acts on it and does nothing while it is null.
        /// </summary>
        private EffectControl lastShowMenuControl;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Panel that hosts the effect rows at (19, 19), right of the switch column and under the
        /// header. It holds the row selection and computes the stacked height.
        /// </summary>
        private TurnChangeablePanel turnChangeablePanel1;

        #endregion

        #region ctor

        /// <summary>
        /// Builds the header, the shared context menu and one row for each effect the layer holds
        /// at construction time.
        /// </summary>
        public EffectCollection(ScalableControlRenderer scRender, LastSelectObject lastSelect,ILayerProperty parentLayer)
        {
            this.InitializeComponent();

            // Read right after InitializeComponent, so this is the collapsed header height before
            // any rows are added.
            this.restHeight = this.Height;

            this.su = scRender;

            this.last=lastSelect;

            this.layer = parentLayer;

            this.composition = this.layer.CompositionProperty;

            this.controls=new List<EffectControl>();

            this.menu = new ContextMenuStrip();

            ToolStripMenuItem editmenu = new ToolStripMenuItem("編集(&E)");

            ToolStripMenuItem cut = new ToolStripMenuItem("切り取り(&T)");

            ToolStripMenuItem copy = new ToolStripMenuItem("コピー(&C)");

            ToolStripMenuItem paste = new ToolStripMenuItem("貼り付け(&P)");

            ToolStripMenuItem delete = new ToolStripMenuItem("削除(&E)");

            ToolStripMenuItem clone = new ToolStripMenuItem("複製(&D)");

            ToolStripMenuItem up = new ToolStripMenuItem("上に移動(&U)");

            ToolStripMenuItem down = new ToolStripMenuItem("下に移動(&D)");

            ToolStripMenuItem rename = new ToolStripMenuItem("エフェクトのリネーム(&N)...");

            ToolStripMenuItem enableExpression = new ToolStripMenuItem("エクスプレッションを使用する(&X)");
            ToolStripMenuItem save = new ToolStripMenuItem("エフェクトプリセットとして保存(&S)...");
            ToolStripMenuItem load = new ToolStripMenuItem("エフェクトプリセットの読み込み(&L)...");
            
            this.menu.Opening += new CancelEventHandler(menu_Opening);
            
            cut.Click += new EventHandler(切り取りTToolStripMenuItem_Click);
            copy.Click += new EventHandler(コピーCToolStripMenuItem_Click);
            paste.Click += new EventHandler(貼り付けPToolStripMenuItem_Click);
            delete.Click += new EventHandler(削除EToolStripMenuItem_Click);
            clone.Click += new EventHandler(複製DToolStripMenuItem_Click);
            up.Click += new EventHandler(上に移動UToolStripMenuItem_Click);
            down.Click += new EventHandler(下に移動DToolStripMenuItem_Click);
            rename.Click += new EventHandler(エフェクトのリネームNToolStripMenuItem_Click);
            enableExpression.Click += new EventHandler(エクスプレッションを使用するXToolStripMenuItem_Click);
            save.Click += new EventHandler(エフェクトプリセットとして保存SToolStripMenuItem_Click);
            load.Click += new EventHandler(エフェクトプリセットの読み込みLToolStripMenuItem_Click);
            
            editmenu.DropDownItems.AddRange(new ToolStripItem[]{cut,copy,paste,delete,new ToolStripSeparator(),clone});
            
            // The edit submenu holds cut, copy, paste, delete and clone. The top level then holds
            // up, down, rename, the expression toggle and the preset items. menu_Opening reaches
            // the expression toggle by position (index 6, counting separators), so inserting an
            // item before it moves the check mark to the wrong item.
            this.menu.Items.AddRange(new ToolStripItem[] 
            { 
                editmenu,new ToolStripSeparator(),up,down,new ToolStripSeparator(),rename,enableExpression, new ToolStripSeparator(), save, load
            });

            // Rows are created in the order the layer returns its effects. AddEffectControl also
            // sizes each row and wires its events.
            IEffectProperty[] effect = parentLayer.GetEffectProperty();

            foreach (IEffectProperty p in effect)
            {
                this.AddEffectControl(p);
            }

            // Both offsets depend only on restHeight, so they stay fixed when the collection
            // expands or collapses.
            this.ArrowImageTop = (int)((this.restHeight - ResourcesHelper.ExtendClose.Height) * 0.5);
            this.SwitchTop = (int)((this.restHeight - 16) * 0.5);
        }

        #endregion

        #region prop

        /// <summary>
        /// Moves the arrow, label and row panel right by the padding. The setter first removes the
        /// old padding from split and the panel's Left, then applies the new value. For example,
        /// padding 0 to 5 with split 100 and Left 19 gives split 95 and Left 24, while
        /// SplitterDistance stays 100.
        /// </summary>
        public int LayoutPadding
        {
            get
            {
                return this.padding;
            }
            set
            {
                this.split += this.padding;
                this.turnChangeablePanel1.Left -= this.padding;
                this.padding = value;
                this.split -= value;
                this.turnChangeablePanel1.Left += this.padding;
            }
        }

        /// <summary>
        /// エフェクトを表示するか
        /// </summary>
        public bool Extended
        {
            get
            {
                return this.extended;
            }
            set
            {
                // Acts only on a real change, so visibility, height events and repaint are not
                // repeated for the same value.
                if (this.extended != value)
                {
                    this.extended = value;
                    this.turnChangeablePanel1.Visible = value;
                    for (int i = 0; i < this.controls.Count; i++)
                    {
                        this.controls[i].Visible = value;
                    }
                    // Relayout happens before the panel height is read, so the expanded height
                    // covers the current rows.
                    this.turnChangeablePanel1.ReLayout();
                    if (value)
                    {
                        base.Height = this.restHeight + this.turnChangeablePanel1.Height;
                    }
                    else
                    {
                        base.Height = this.restHeight;
                    }
                    // HeightChanged lets the host restack whatever lies below this collection.
                    this.OnHeightChanged();
                  // Only the 19x19 arrow square at the padding offset is repainted, since the
                  // arrow is the only header part that changes.
                  this.Invalidate(new Rectangle(this.padding, 0,19,19));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// エフェクト名を表示するか
        /// </summary>
        public bool ShowEffectName
        {
            get
            {
                return this.effectName;
            }
            set
            {
                if (this.effectName != value)
                {
                    this.effectName = value;
                    for (int i = 0; i < this.controls.Count; i++)
                    {
                        this.controls[i].ShowEffectName = value;
                    }
                    // Propagation stops at the linked collection: it calls back into this one,
                    // whose value already matches, so the equality check ends the loop.
                    if (this.linkedCollection != null)
                    {
                        this.linkedCollection.ShowEffectName = value;
                    }
                }
            }
        }

        public ILayerProperty Layer
        {
            get { return this.layer; }
        }

        private bool CallParent
        {
            get { return this.callParent; }
        }

        private bool IsChildCollection
        {
            get { return this.child; }
            set { this.child = value; }
        }

        private EffectCollection LinkedCollection
        {
            get { return this.linkedCollection; }
            set { this.linkedCollection = value; }
        }

        /// <summary>
        /// レイヤーと同じ高さに高さを調整する
        /// </summary>
        public int SplitterDistance
        {
            get { return this.split + this.padding; }
            set
            {
                // Rows receive the distance relative to the panel's left edge. With value 150 and
                // panel Left 19, each row gets 131.
                this.split = value - this.padding;

                for (int i = 0; i < this.controls.Count; i++)
                {
                    this.controls[i].SplitterDistance = value - this.turnChangeablePanel1.Left;
                }
                // Only the header band is repainted, because the width of the label depends on
                // split.
                this.Invalidate(new Rectangle(0,0,this.Width,this.restHeight));
                this.Update();
            }
        }

        public Control Control
        {
            get { return this; }
        }

        #endregion

        #region command

        /// <summary>
        /// 再描画を促す
        /// </summary>
        public event EventHandler RealtimePropertyChange;

        #region Select

        public event EventHandler SelectKeyFrameChanged;

        public event EventHandler SelectPropertyChanged;

        #endregion

        /// <summary>
        /// Forwards to every row; this collection draws nothing of its own here.
        /// </summary>
        public void ChangeProperty()
        {
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].ChangeProperty();
            }
        }

        /// <summary>
        ///  <see cref="IRenderableControl"/>のメンバ
        /// </summary>
        public void DrawSeparateControlLine(Graphics g, int y, int width)
        {
            // Draws the header's bottom line one pixel above the first row. It then calls each
            // row's DrawSeparateControlLine with that row's top, advancing by each row's height in
            // list order.
            int top = y + restHeight;
            g.DrawLine(SystemPens.ControlLightLight, 0, top - 1, width, top - 1);

            for (int c = 0; c < this.controls.Count; c++)
            {
                this.controls[c].DrawSeparateControlLine(g, top, width);
                top += this.controls[c].Height;
            }
        }

        /// <summary>
        /// True when any row needs drawing regardless of position. RenderControl draws such rows
        /// even when they lie outside the parent.
        /// </summary>
        public bool ForceRendering
        {
            get { return this.controls.Exists(x => x.ForceRendering); }
        }

        /// <summary>
        /// True when any row accepts mouse events. The routing loops below pick only rows for which
        /// this is true.
        /// </summary>
        public bool FireMouseEvent
        {
            get { return this.controls.Exists(x => x.FireMouseEvent); }
        }

        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            // Rows are drawn only while expanded. Each visible row is skipped unless it overlaps
            // 0..parent.Height or forces rendering. With a parent 300 high, a row spanning
            // 290..330 is drawn, and one at 310..350 is skipped. Hidden rows add no height to the
            // running top.
            if (this.extended)
            {
                int top = y + this.restHeight;
                for (int i = 0; i < this.controls.Count; i++)
                {
                    if (this.controls[i].Visible)
                    {
                        int bottom = top + this.controls[i].Height;
                        if ((top < parent.Height && bottom > 0) || this.controls[i].ForceRendering)
                        {
                            this.controls[i].RenderControl(g, top, parent);
                        }
                        top = bottom;
                    }
                }
            }
            // The header's bottom line is drawn whether or not the rows are shown.
            g.DrawLine(SystemPens.ControlLightLight, 0, restHeight - 1 + y, parent.Width, restHeight - 1 + y);
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (this.extended)
            {
                // Converts the point to row space by removing the header, then walks the
                // cumulative heights. The tests are strict, so a point exactly on a row's top edge
                // hits nothing. With a header of 19 and rows 40 and 60 high, Y 79 becomes 60,
                // which falls in the second row (40..100) at local Y 20.
                int top = point.Y - this.restHeight;
                int cur = 0;
                EffectControl target = null;
                for (int i = 0; i < this.controls.Count; i++)
                {
                    int bottom = cur + this.controls[i].Height;
                    if (top > cur && bottom > top && this.controls[i].FireMouseEvent)
                    {
                        target = this.controls[i];
                        top -= cur;
                        break;
                    }
                    cur = bottom;
                }

                //オーバーレイカーソルの変更
                if (target != this.prevEventControl)
                {
                    // When the row under the pointer changes, the cursor goes back to the default.
                    // The new row, or null, becomes the target of later drag moves and ups.
                    this.Cursor = Cursors.Default;
                    this.prevEventControl = target;
                }
                if (target != null)
                {
                    target.FireMouseDown(new Point(point.X, top), buttons, parent);
                }
            }
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (this.extended)
            {
                int top = point.Y - this.restHeight;
                int cur = 0;
                int i;
                // With a button held and a row that took the press, the move goes to that row. Its
                // offset is the summed heights of the rows before it in the list, so the drag
                // keeps reaching it even when the pointer has left its band.
                if (buttons != MouseButtons.None && prevEventControl != null)
                {
                    int index = this.controls.IndexOf(prevEventControl);
                    for (i = 0; i < index; i++)
                    {
                        cur += this.controls[i].Height;
                    }

                    this.prevEventControl.FireMouseMove(new Point(point.X, top - cur), buttons, parent);
                }
                else
                {
                    // With no button held, the move is hit-tested like a press. This also resets
                    // the cursor and the drag target when the row under the pointer changes.
                    EffectControl target = null;
                    for (i = 0; i < this.controls.Count; i++)
                    {
                        int bottom = cur + this.controls[i].Height;
                        if (top > cur && bottom > top && this.controls[i].FireMouseEvent)
                        {
                            target = this.controls[i];
                            top -= cur;
                            break;
                        }
                        cur = bottom;
                    }

                    //オーバーレイカーソルの変更
                    if (target != this.prevEventControl)
                    {
                        this.Cursor = Cursors.Default;
                        this.prevEventControl = target;
                    }
                    if (target != null)
                    {
                        target.FireMouseMove(new Point(point.X, top), buttons, parent);
                    }
                }
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (this.extended)
            {
                int top = point.Y - this.restHeight;
                int cur = 0;
                int i;
                // A release with a button still reported goes to the row that took the press, with
                // the same offset as in FireMouseMove, so that row can finish its drag.
                if (buttons != MouseButtons.None && prevEventControl != null)
                {
                    int index = this.controls.IndexOf(prevEventControl);
                    for (i = 0; i < index; i++)
                    {
                        cur += this.controls[i].Height;
                    }

                    this.prevEventControl.FireMouseUp(new Point(point.X, top - cur), buttons, parent);
                }
                else
                {
                    // Otherwise the release is hit-tested as in FireMouseDown and goes to the row
                    // under the pointer.
                    EffectControl target = null;
                    for (i = 0; i < this.controls.Count; i++)
                    {
                        int bottom = cur + this.controls[i].Height;
                        if (top > cur && bottom > top && this.controls[i].FireMouseEvent)
                        {
                            target = this.controls[i];
                            top -= cur;
                            break;
                        }
                        cur = bottom;
                    }

                    //オーバーレイカーソルの変更
                    if (target != this.prevEventControl)
                    {
                        this.Cursor = Cursors.Default;
                        this.prevEventControl = target;
                    }
                    if (target != null)
                    {
                        target.FireMouseUp(new Point(point.X, top), buttons, parent);
                    }
                }
            }
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (this.extended)
            {
                // Uses the same hit test as FireMouseDown, but leaves prevEventControl and the
                // cursor unchanged.
                int top = point.Y - this.restHeight;
                int cur = 0;
                EffectControl target = null;
                for (int i = 0; i < this.controls.Count; i++)
                {
                    int bottom = cur + this.controls[i].Height;
                    if (top > cur && bottom > top && this.controls[i].FireMouseEvent)
                    {
                        target = this.controls[i];
                        top -= cur;
                        break;
                    }
                    cur = bottom;
                }
                if (target != null)
                {
                    target.FireMouseDoubleClick(new Point(point.X, top), buttons, parent);
                }
            }
        }

        /// <summary>
        ///  <see cref="ITurnChangeableControl"/>のメンバ
        /// </summary>
        public int Turn
        {
            // A collection reports a fixed turn of 0 and ignores assignments, so its own position
            // is not changed through this member.
            get { return 0; }
            set 
            {
            //何もしない
            }
        }

        int ITurnChangeableControl.Height
        {
            get { return this.Height; }
        }
        /// <summary>
        /// Returns the header height, which is the height of the collection while collapsed.
        /// </summary>
        public int RestoreHeight
        {
            get { return this.restHeight; }
        }

        bool ITurnChangeableControl.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }

        public bool Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                }

                // Clearing the selection also clears the row selection in the panel. This happens
                // even when the header was already unselected.
                if (!value)
                {
                    this.turnChangeablePanel1.RemoveSelectAll();
                }
            }
        }

        bool ITurnChangeableControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        int ITurnChangeableControl.Top
        {
            get { return base.Top; }
        }

        public event EventHandler TurnChanged;

        /// <summary>
        /// 高さが変わったことを通知する
        /// </summary>
        public event EventHandler HeightChanged;

        /// <summary>
        /// 履歴追加を要求する
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest;

        #endregion

        #region func

        #region static 

        /// <summary>
        /// 指定したレイヤーに含まれるEffectCollectionを取得する
        /// </summary>
        /// <param name="compositionCode"></param>
        /// <param name="layerCode"></param>
        /// <returns></returns>
        public static EffectCollection GetCollection(int compositionCode, int layerCode)
        {
            // Finds the collection through the composition's timeline panel and the layer control
            // with the given code, and returns null when either is missing. History actions use it
            // so that they act on whichever collection shows the layer when they run.
            TimelinePanel tp = (TimelinePanel)ControlManager.Manager.GetCompositionControl(compositionCode);
            if (tp != null)
            {
                LayerControl lc = tp.Collection.FindLayer(layerCode);
                if (lc != null)
                {
                    return lc.EffectCollection;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the rows of the collection found for the codes, and does nothing when there is
        /// none.
        /// </summary>
        public static void RefreshCollection(int compositionCode, int layerCode)
        {
            EffectCollection co = EffectCollection.GetCollection(compositionCode, layerCode);
            if (co != null)
            {
                co.RefreshControl();
            }
        }

		/// <summary>
		/// 表示だけ切り替えをリフレッシュする
		/// </summary>
		/// <param name="compositionCode"></param>
		/// <param name="layerCode"></param>
		private static void RefreshSwitch(int compositionCode, int layerCode)
        {
            // Repaints the found collection and its linked one without rebuilding rows, for
            // changes that only affect the switch icons.
            EffectCollection co = EffectCollection.GetCollection(compositionCode, layerCode);
            if (co != null)
            {
                co.Invalidate(false);
                co.Update();
                if (co.LinkedCollection != null)
                {
                    co.LinkedCollection.Invalidate(false);
                    co.LinkedCollection.Update();
                }
            }
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // The arrow image is chosen from two flags: selected or not, and open or closed.
            if (selected)
            {
                if (this.extended)
                {
                    g.DrawImageUnscaled(ResourcesHelper.SelectedExtendOpen, 4 + this.padding, ArrowImageTop);
                }
                else
                {
                    g.DrawImageUnscaled(ResourcesHelper.SelectedExtendClose, 4 + this.padding, ArrowImageTop);
                }

            }
            else
            {
                if (this.extended)
                {
                    g.DrawImageUnscaled(ResourcesHelper.ExtendOpen, 4 + this.padding, ArrowImageTop);
                }
                else
                {
                    g.DrawImageUnscaled(ResourcesHelper.ExtendClose, 4 + this.padding, ArrowImageTop);
                }
            }

            // The label is clipped to the width left of the splitter, so it shrinks as the
            // splitter moves left.
            g.DrawString("エフェクト", this.Font, SystemBrushes.ControlText, new RectangleF(17 + this.padding, 3, this.split - this.turnChangeablePanel1.Left + this.padding + 2, this.restHeight - 3), format);
            g.DrawLine(SystemPens.ControlLightLight, 0, this.restHeight - 1, this.Width, this.restHeight - 1);

            // For each row, starting under the header, this draws a separator up to the panel's
            // left edge, the 15x15 switch frame at x 2, and the enable icon when the effect is on.
            // The running y must follow the same order and heights as the switch hit test in
            // OnMouseDown.
            for (int c = 0, y = this.restHeight; c < this.controls.Count; c++)
            {
                g.DrawLine(SystemPens.ControlLightLight, 0, y + this.controls[c].Height - 1, this.turnChangeablePanel1.Left - this.padding, y + this.controls[c].Height - 1);

                ControlRender.Draw3DRect(g, 2, y + this.SwitchTop, 15, 15, true, this.selected);

                if (this.controls[c].Effect.EnableEffect)
                {
                    g.DrawImageUnscaled(ResourcesHelper.EnableEffect, 4, y + this.SwitchTop + 1);
                }

                this.controls[c].DrawSeparateControlLine(g, y,this.turnChangeablePanel1.Left);
                y += this.controls[c].Height;
            }
            g.DrawLine(SystemPens.ControlLightLight, 0, this.Height - 1, this.Width, this.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // In the header band, a click from the padding up to restHeight pixels to its
                // right toggles expansion. With padding 0 and a 19 pixel header, X 0 to 19
                // toggles.
                if (e.Y > -1 && e.Y <= this.restHeight)//展開スイッチ
                {
                    if (e.X > this.padding - 1 && e.X <= this.padding + this.restHeight)
                    {
                        this.Extended = !this.extended;
                        return;
                    }
                }
                else if (e.Y > this.restHeight)
                {
                    // Switch column, between X 2 and 17, in the row area below the header.
                    if (e.X > 1 && e.X < 18)//表示切替スイッチ
                    {
						bool handled = false;
						// y starts as the pointer's offset from the first switch's top and drops
						// by each row's height. A negative y means the click fell in the gap above
						// a switch and stops the search, and 0..14 is a hit. With a header of 19,
						// SwitchTop 1 and rows 40 high, Y 62 gives 42, then 2 in the second row,
						// which is a hit.
						for (int i = 0, y = e.Y - this.restHeight - this.SwitchTop; i < this.controls.Count; i++)
                        {
							if (y < 0)
							{
								break;
							}
							else if (y < 15)
							{
                                // The new state is the inverse of the clicked row's state, and it
                                // is applied to every affected row.
                                bool enable = !(this.controls[i].Effect.EnableEffect);
                                // On a selected row, the new state goes to all selected rows, not
                                // only the clicked one. One history entry holds their item codes
                                // and old states together.
                                if (this.controls[i].Selected)
                                {
                                    EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
                                    int[] codes = new int[controls.Length];
                                    bool[] old = new bool[controls.Length];

                                    for (int c = 0; c < controls.Length; c++)
                                    {
                                        codes[c] = controls[c].Effect.ItemCode;
                                        old[c] = controls[c].Effect.EnableEffect;
                                        controls[c].Effect.EnableEffect = enable;
                                    }
                                    this.Invalidate(false);
                                    this.Update();
                                    //履歴追加
                                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                                        new Utils.Action<bool[], int[]>((en, c) =>
                                        {
                                            for (int a = 0; a < c.Length; a++)
                                            {
                                                // The first action restores each effect's old state
                                                // by code through the layer, then repaints the
                                                // switches of whatever collection now shows the
                                                // layer.
                                                this.layer.FindEffect(c[a]).EnableEffect = old[a];
                                            }
                                            EffectCollection.RefreshSwitch(this.composition.ItemCode, this.layer.ItemCode);
                                        }),
                                        new Utils.Action<bool, int[]>((en, c) =>
                                        {
                                            for (int a = 0; a < c.Length; a++)
                                            {
                                                this.layer.FindEffect(c[a]).EnableEffect = en;
                                            }
                                            EffectCollection col = EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);
                                            if (col != null)
                                            {
                                                col.Invalidate(false);
                                                col.Update();
                                            }
                                        }), new object[] { old, codes }, new object[] { enable, codes }), HistoryMessage.ChangeEnableEffect));
                                }
                                else
                                {
                                    // On an unselected row only that row changes, and only its
                                    // switch square is repainted.
                                    bool old = this.controls[i].Effect.EnableEffect;
                                    this.controls[i].Effect.EnableEffect = enable;
                                    this.Invalidate(new Rectangle(0, this.controls[i].Top + this.restHeight, 19, this.controls[i].RestoreHeight));
                                    this.Update();
                                    //履歴追加
                                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                                        new Utils.Action<bool, int>((en, c) =>
                                        {
                                            this.layer.FindEffect(c).EnableEffect = en;
                                            EffectCollection.RefreshSwitch(this.composition.ItemCode,this.layer.ItemCode);
                                        }), new object[] { old, this.controls[i].Effect.ItemCode }, new object[] { enable, this.controls[i].Effect.ItemCode }), HistoryMessage.ChangeEnableEffect));
                                }

                                // The linked collection paints the same switches, so it is
                                // repainted too.
                                if (this.linkedCollection != null)
                                {
                                    this.linkedCollection.Invalidate(false);
                                    this.linkedCollection.Update();
                                }
                                handled = true;
								break;
							}
							y -= this.controls[i].Height;
                        }
						// A click in the switch column that hits no switch goes on to the normal
						// handling.
						if (!handled)
						{
							base.OnMouseDown(e);
						}
                    }
                    else
                    {
                        base.OnMouseDown(e);
                    }
                }
                else //カーソルイベント発火
                {
                    base.OnMouseDown(e);
                }
            }
            else//メニュー
            {
                base.OnMouseDown(e);
            }
        }

        #region control

        /// <summary>
        /// キーフレームに再評価をかけて、再描画します
        /// </summary>
        public void RefreshControl()
        {
            // Reconciles rows with the layer's current effects. Rows whose effect is gone are
            // removed, effects without a row get one, turns are renumbered from the layer's order
            // and the rows are re-sorted. Layout is suspended so the panel lays out once at the
            // end.
            this.turnChangeablePanel1.SuspendLayout();
            // The effect array sits in an anonymous object so the predicate below can read its
            // entries while the loop nulls them out.
            var holder = new
            {
                effect = this.layer.GetEffectProperty(),
            };
            IEffectProperty[] effects = this.layer.GetEffectProperty();

            //現在のコントロールの一覧を取得
            List<EffectControl> rest = new List<EffectControl>(this.controls);
            Predicate<EffectControl> p = null;

            //現在の一覧にあるコントロールを、現在のエフェクトを取得した一覧から削除していく
            for (int i = 0; i < holder.effect.Length; i++)
            {
                // The predicate is built once and cached in p. It reads the loop variable i, which
                // the delegate captures, so each call compares against the current entry. Matching
                // is by reference.
                EffectControl v = this.controls.Find(p ?? (p = delegate(EffectControl x)
                {
                    return (object)x.Effect == (object)holder.effect[i];
                }));

                //見つかった場合、残っている一覧からそのコントロールを除外
                if (v != null)
                {
                    rest.Remove(v);

                    //現在エフェクトを取得した一覧から、そのコントロールに相当するエフェクトをnullで置換し、後の処理で
                    //紐付けされていないとする
                    holder.effect[i] = null;
                }
            }

            //残っている一覧のコントロールを削除する
            for (int i = 0; i < rest.Count; i++)
            {
                // Each leftover row belongs to an effect the layer no longer holds.
                this.RemoveEffectControl(rest[i].Effect);
            }

            //削除されていないエフェクト一覧から、コントロールを紐付けしていく
            for (int i = 0; i < holder.effect.Length; i++)
            {
                // A null entry already had a row; the others are effects new to the layer.
                if (holder.effect[i] != null)
                {
                    this.AddEffectControl(holder.effect[i]);
                }
            }

            //終わったらターンをふり直す
            for (int i = 0; i < effects.Length; i++)
            {
                // Turns become each effect's index in the layer's order, so they run from 0 to n-1
                // with no gaps or repeats before both lists are sorted.
                effects[i].Turn = i;
            }
            this.layer.SortEffect();
            this.controls.Sort(delegate(EffectControl x, EffectControl y)
            {
                return (x.Turn.CompareTo(y.Turn));
            });
            this.turnChangeablePanel1.ResumeLayout();
            this.turnChangeablePanel1.Refresh();

            // Height is updated only while expanded; a collapsed collection keeps the header
            // height.
            if (this.extended)
            {
                this.Height = this.restHeight + this.turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }

            // Asks the host to repaint the full height of the collection.
            this.OnRefreshRequest(this, new Rectangle(0, 0, -1, this.Height));
            if (this.linkedCollection != null)
            {
                //子コレクションはrefreshの再帰を防ぐ
                if (!this.linkedCollection.CallParent)
                {
                    // callParent stays true for the whole nested call. The linked collection sees
                    // it through CallParent and skips refreshing this one back.
                    this.callParent = true;
                    this.linkedCollection.RefreshControl();
                    this.callParent = false;
                }
            }

        }

        #endregion

        #region command

        /// <summary>
        /// エフェクトの追加
        /// </summary>
        /// <param name="plugin"></param>
        public void AddEffect(Type plugin)
        {
            // The layer builds the effect from the plugin type. A null result means it cannot, and
            // then only an error message is shown.
            IEffectProperty prop = this.layer.AddEffect(plugin);
            if (prop != null)
            {
                this.AddEffectControl(prop);
                // The first action removes the new effect and the second adds the same instance
                // back. Both go through the collection found by code when there is one, so its
                // rows follow; otherwise they go straight to the layer.
                this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                    new System.Action<IEffectProperty>(
                        delegate(IEffectProperty e)
                        {
                            EffectCollection col = EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);

                            if (col != null)
                            {
                                col.RemoveEffect(e);
                            }
                            else
                            {
                                this.layer.RemoveEffect(e);
                            }
                        }
                        ),
                        new System.Action<IEffectProperty>(
                        delegate(IEffectProperty e)
                        {
                            EffectCollection col = EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);

                            if (col != null)
                            {
                                col.AddEffect(e);
                            }
                            else
                            {
                                this.layer.AddEffect(e);
                            }
                        }
                        ), new object[] { prop }, new object[] { prop }), HistoryMessage.AddEffect));
            }
            else
            {
                MessageBox.Show("このエフェクトは対応していません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// エフェクトを追加
        /// </summary>
        /// <param name="effect"></param>
        private void AddEffect(IEffectProperty effect)
        {
            // Model first, then the row. The history actions of AddEffect use this through the
            // collection they look up.
            this.layer.AddEffect(effect);
            this.AddEffectControl(effect);
        }

        /// <summary>
        /// エフェクトを削除
        /// </summary>
        /// <param name="effect"></param>
        private void RemoveEffect(IEffectProperty effect)
        {
            // Model first, then the row, so the effect is already gone from the layer when the
            // linked collection refreshes.
            this.layer.RemoveEffect(effect);
            this.RemoveEffectControl(effect);
        }

        /// <summary>
        /// エフェクトのコントロールを追加
        /// </summary>
        /// <param name="effect"></param>
        private void AddEffectControl(IEffectProperty effect)
        {
            // Each new row is configured before it joins the list and the panel.
            EffectControl ec = new EffectControl(this.su, this.last, this.layer, effect);
            this.ProcessingControl(ec);
            this.controls.Add(ec);

            this.turnChangeablePanel1.AddControl(ec);

            // A linked collection is rebuilt to show the new row too, unless it started this
            // refresh itself.
            if (this.linkedCollection != null)
            {
                if (!this.linkedCollection.CallParent)
                {
                    this.callParent = true;
                    this.linkedCollection.RefreshControl();
                    this.callParent = false;
                }
            }
        }

        /// <summary>
        /// エフェクトのコントロールを削除
        /// </summary>
        /// <param name="effect"></param>
        private void RemoveEffectControl(IEffectProperty effect)
        {
            // Matches by reference, as RefreshControl does.
            EffectControl ec = this.controls.Find(delegate(EffectControl x)
            {
                return (object)effect == (object)x.Effect;
            });

            this.turnChangeablePanel1.RemoveControl(ec);
            this.controls.Remove(ec);

            if (this.linkedCollection != null)
            {
                if (!this.linkedCollection.CallParent)
                {
                    this.callParent = true;
                    this.linkedCollection.RefreshControl();
                    this.callParent = false;
                }
            }
        }

        /// <summary>
        /// エフェクトのコントロールにイベントを振って、オプション設定を行います
        /// </summary>
        /// <param name="effect"></param>
        private void ProcessingControl(EffectControl effect)
        {
            // The row's width matches the panel, and its splitter is relative to the panel's left
            // edge. With split 150, padding 0 and Left 19, the row gets 131, the same value the
            // SplitterDistance setter would pass.
            effect.Control.Width = this.turnChangeablePanel1.Width;
            effect.SplitterDistance = this.split - this.turnChangeablePanel1.Left + this.padding;
            effect.ShowEffectName = this.effectName;
            //イベント

            effect.Control.ContextMenuStrip = this.menu;

            // All rows share one menu. The handlers below forward the rows' events to this
            // collection's own events or act on them.
            effect.RealtimePropertyChange += new EventHandler(effect_RealtimePropertyChange);

            effect.HistoryRequest += new EventHandler<HistoryEventArgs>(effect_HistoryRequest);

            effect.RefreshRequest += new EventHandler<HaveValueEventArgs<Rectangle>>(effect_RefreshRequest);

            effect.MouseDown += new MouseEventHandler(effect_MouseDown);

            effect.MouseMove += new MouseEventHandler(effect_MouseMove);

            effect.MouseUp += new MouseEventHandler(effect_MouseUp);

            effect.SelectKeyFrameChanged += new EventHandler(effect_SelectKeyFrame);

            effect.SelectPropertyChanged += new EventHandler(effect_SelectPropertyChanged);

        }

        /// <summary>
        /// 順番の整理
        /// </summary>
        private void SortEffect()
        {
            // Sorts the layer and the rows by Turn and repaints, without adding or removing rows
            // as RefreshControl does.
            this.layer.SortEffect();
            this.controls.Sort(delegate(EffectControl x, EffectControl y)
            {
                return (x.Turn.CompareTo(y.Turn));
            });
            this.Invalidate(false);
            this.Update();
        }

        #endregion

        #region event

        /// <summary>
        /// Each raiser below skips the call when no handler is attached.
        /// </summary>
        private void OnHeightChanged()
        {
            if (this.HeightChanged != null)
            {
                this.HeightChanged(this, EventArgs.Empty);
            }
        }

        private void OnRealtimePropertyChange()
        {
            if (this.RealtimePropertyChange != null)
            {
                this.RealtimePropertyChange(this, EventArgs.Empty);
            }
        }

        private void OnSelectKeyFrameChange()
        {
            if (this.SelectKeyFrameChanged != null)
            {
                this.SelectKeyFrameChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectPropertyChanged()
        {
            if (this.SelectPropertyChanged != null)
            {
                this.SelectPropertyChanged(this, EventArgs.Empty);
            }
        }

        private void OnRefreshRequest(object sender, Rectangle rect)
        {
            if (this.RefreshRequest != null)
            {
                this.RefreshRequest(sender, new HaveValueEventArgs<Rectangle>(rect));
            }
        }

        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (this.HistoryRequest != null)
            {
                this.HistoryRequest(sender, e);
            }
        }

        #region effect events

        private void effect_RealtimePropertyChange(object sender, EventArgs e)
        {
            this.OnRealtimePropertyChange();
        }

        private void effect_HistoryRequest(object sender, HistoryEventArgs e)
        {
            // The collection becomes the sender, so the host sees a single source for all history
            // of this layer.
            this.OnHistoryRequest(this, e);
        }

        private void effect_RefreshRequest(object sender, HaveValueEventArgs<Rectangle> e)
        {
            // Row rectangles are moved into collection coordinates by the row's Top plus the
            // header. With Top 40 and a header of 19, Y 5 becomes 64.
            Rectangle clone = e.Value;
            clone.Y += ((IUsePropertyControl)sender).Top + this.restHeight;
            this.OnRefreshRequest(this, clone);
        }

        private void effect_MouseUp(object sender, MouseEventArgs e)
        {
            // Finishes a press that effect_MouseDown armed; a release after any other press does
            // nothing here.
            if (this.click)
            {
                this.click = false;
                IEffectProperty[] effects = this.layer.GetEffectProperty();

                // A drag can move rows and then move them back, so every turn is compared with the
                // snapshot before any history is recorded.
                if (change)
                {
                    change = false;
                    for (int i = 0; i < effects.Length; i++)
                    {
                        if (old[effects[i]] != effects[i].Turn)
                        {
                            change = true;
                            break;
                        }
                    }

                    if (change)
                    {
                        // The current turns of each effect become the second state, and the
                        // snapshot from mouse-down becomes the first. The single action receives
                        // one or the other.
                        Dictionary<IEffectProperty, int> current = new Dictionary<IEffectProperty, int>();
                        for (int i = 0; i < effects.Length; i++)
                        {
                            current.Add(effects[i], effects[i].Turn);
                        }


                        this.SortEffect();
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                            new System.Action<Dictionary<IEffectProperty, int>>(
                            delegate(Dictionary<IEffectProperty, int> dic)
                            {
                                // Each effect gets back the turn stored for it. Then the layer
                                // sorts, and the collection for the codes is rebuilt.
                                IEffectProperty[] keys = new IEffectProperty[dic.Count];
                                dic.Keys.CopyTo(keys, 0);

                                for (int i = 0; i < keys.Length; i++)
                                {
                                    keys[i].Turn = dic[keys[i]];
                                }
                                this.layer.SortEffect();

                                EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                            }), new object[] { old }, new object[] { current }), HistoryMessage.ChangeEffectTurn));
                    }
                }
                // Layout was held off during the drag. It is released and redone once here.
                this.turnChangeablePanel1.SuppressReLayout = false;
                this.turnChangeablePanel1.ReLayout();
                this.OnRefreshRequest(this, new Rectangle(0, 0, -1, this.Height));
                // The linked collection is rebuilt after every armed press, whether or not
                // anything moved.
                if (this.linkedCollection != null)
                {
                    this.callParent = true;
                    this.linkedCollection.RefreshControl();
                    this.callParent = false;
                }
            }
        }

        private void effect_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.click)
            {
                // The selection is sorted by turn, and the pressed row is located in it.
                EffectControl effect = (EffectControl)sender;
                EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
                Array.Sort<EffectControl>(controls, delegate(EffectControl x, EffectControl y) { return (x.Turn.CompareTo(y.Turn)); });
                int select = Array.FindIndex<EffectControl>(controls, delegate(EffectControl x) { return (effect == x); });
                // Integer division means a full row height of movement is needed per step. With
                // rows 19 high, pressing at 5 and moving to 45 gives 40 / 19 = 2 slots down, while
                // a movement of -18 gives 0.
                int diff = (e.Y - sy) / ((ITurnChangeableControl)sender).RestoreHeight;

                // Nothing happens until a whole step is reached, or when the pressed row is not
                // part of the selection.
                if (diff != 0 && select > -1)//移動防止
                {
                    //選択したものを下に動かす
                    for (int i = select - 1, t = effect.Turn - 1; i > -1; i--, t--)
                    {
                        // The selection is first packed into a block around the pressed row.
                        // Selected rows before it take the turns just before its turn, and rows
                        // after it take the turns just after.
                        this.layer.TurnChange(controls[i].Effect, t);
                    }
                    //選択したものを上に動かす
                    for (int i = select + 1, t = effect.Turn + 1; i < controls.Length; i++, t++)
                    {
                        this.layer.TurnChange(controls[i].Effect, t);
                    }

                    Array.Sort<EffectControl>(controls, delegate(EffectControl x, EffectControl y) { return (x.Turn.CompareTo(y.Turn)); });

                    if (diff > 0)//下に移動
                    {
                        // Moving down, the block may go only as far as its last row reaching turn
                        // Count - 1. With 5 effects and the block ending at turn 2, it can move at
                        // most 2.
                        diff = Math.Min(diff, this.layer.Count - controls[controls.Length - 1].Turn - 1);
                        for (int i = controls[controls.Length - 1].Turn + 1, c = 0; c < -diff && i < this.layer.Count; i++, c++)
                        {
                            if (!(this.controls[i].Visible))
                            {
                                diff++;
                            }
                        }

                        // Reapplying the limit keeps the block inside the layer, whatever the loop
                        // above changed.
                        diff = Math.Min(diff, this.layer.Count - controls[controls.Length - 1].Turn - 1);

                        if (diff > 0)
                        {
                            // The last row of the block moves first, so the row nearest the
                            // destination goes before the others.
                            for (int i = controls.Length - 1; i > -1; i--)
                            {
                                this.layer.TurnChange(controls[i].Effect, controls[i].Turn + diff);
                            }
                        }

                    }
                    else//上に移動
                    {
                        // Moving up, the block may go only as far as its first row reaching turn
                        // 0.
                        diff = Math.Max(diff, -controls[0].Turn);

                        for (int i = controls[controls.Length - 1].Turn - 1, c = 0; c >= diff && i > -1; i--, c--)
                        {
                            if (!(this.controls[i].Visible))
                            {
                                diff--;
                            }
                        }

                        diff = Math.Max(diff, -controls[0].Turn);

                        if (diff < 0)
                        {
                            // The first row of the block moves first, nearest the destination.
                            for (int i = 0; i < controls.Length; i++)
                            {
                                this.layer.TurnChange(controls[i].Effect, controls[i].Turn + diff);
                            }
                        }
                    }

                    // Relayout and refresh show the new order at once. SortEffect then brings the
                    // layer and the rows list into turn order.
                    this.turnChangeablePanel1.ReLayout();
                    this.turnChangeablePanel1.Refresh();
                    this.SortEffect();

                    // Tells effect_MouseUp that it must compare turns.
                    change = true;
                }
            }
        }

        private void effect_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The panel updates its selection for the pressed row with the current Ctrl and
                // Shift state.
                this.turnChangeablePanel1.SelectChange((ITurnChangeableControl)sender, KeyState.DownCtrl(),KeyState.DownShift());
                if (((ITurnChangeableControl)sender).Selected)
                {
                    // Only a press that leaves the row selected arms a drag. The turns are
                    // snapshotted, the press point stored and panel relayout suppressed until
                    // mouse-up.
                    this.old = new Dictionary<IEffectProperty, int>();
                    IEffectProperty[] effects = this.layer.GetEffectProperty();
                    for (int i = 0; i < effects.Length; i++)
                    {
                        this.old.Add(effects[i], effects[i].Turn);
                    }

                    this.sy = e.Y;
                    this.click = true;
                    this.turnChangeablePanel1.SuppressReLayout = true;
                    this.last.SelectEffect(LayerCollection.GetCollection(this.composition.ItemCode).FindLayer(this.layer.ItemCode),(EffectControl)sender);
                }
                else if (this.turnChangeablePanel1.LastSelect != null)
                {
                    // When the press deselected the row, the panel's last selected row becomes
                    // current; if there is none, the layer itself does.
                    this.last.SelectEffect(LayerCollection.GetCollection(this.composition.ItemCode).FindLayer(this.layer.ItemCode), (EffectControl)this.turnChangeablePanel1.LastSelect);
                }
                else
                {
                    this.last.SelectLayer(LayerCollection.GetCollection(this.composition.ItemCode).FindLayer(this.layer.ItemCode));
                }


                //プロパティ欄を変更
                this.OnSelectPropertyChanged();
            }
        }

        void effect_SelectKeyFrame(object sender, EventArgs e)
        {
            // A key frame chosen in a row makes that row the only selected one before the event is
            // passed on.
            this.turnChangeablePanel1.SelectOne((ITurnChangeableControl)sender);
            this.OnSelectKeyFrameChange();
        }

        void effect_SelectPropertyChanged(object sender, EventArgs e)
        {
            this.turnChangeablePanel1.SelectOne((ITurnChangeableControl)sender);
            this.OnSelectPropertyChanged();
        }

        #endregion

        #region linkedCollection events

        /// <summary>
        /// Events from a child collection are raised again from this one, so a host listening here
        /// also hears about the child.
        /// </summary>
        void linkedCollection_SelectPropertyChanged(object sender, EventArgs e)
        {
            this.OnSelectPropertyChanged();
        }

        void linkedCollection_RealtimePropertyChange(object sender, EventArgs e)
        {
            this.OnRealtimePropertyChange();
        }

        /// <summary>
        /// Cleared on disposal, so later calls no longer reach the disposed collection.
        /// </summary>
        void linkedCollection_Disposed(object sender, EventArgs e)
        {
            //消えたよ
            this.linkedCollection = null;
        }

        #endregion

        private void turnChangeablePanel1_HeightChanged(object sender, EventArgs e)
        {
            // The collection height follows the row panel only while expanded, but HeightChanged
            // is raised in both cases.
            if (this.extended)
            {
                base.Height = this.restHeight + this.turnChangeablePanel1.Height;
                this.Invalidate(false);
                this.Update();
            }

            this.OnHeightChanged();
        }

        private void EffectCollection_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Double clicks right of the switch column toggle expansion.
                if (e.X > this.turnChangeablePanel1.Left)
                {
                    this.Extended = !this.extended;
                }
            }
        }

        private void EffectCollection_SizeChanged(object sender, EventArgs e)
        {
            // The list is null until the constructor creates it, which happens after
            // InitializeComponent.
            if (this.controls != null)
            {
                // 19 is the panel's left offset, so the panel reaches the right edge. Each row is
                // given the same width.
                this.turnChangeablePanel1.Width = this.Width - 19;
                for (int i = 0; i < this.controls.Count; i++)
                {
                    this.controls[i].Control.Width = this.turnChangeablePanel1.Width;
                }
            }
        }

        #endregion

        private void menu_Opening(object sender, CancelEventArgs e)
        {
            // Resets the target, then finds the row whose control opened the menu and ticks the
            // expression item from that row's state. A menu opened anywhere else leaves the target
            // null.
            this.lastShowMenuControl = null;
            Control source = this.menu.SourceControl;
            for (int i = 0; i < this.controls.Count; i++)
            {
                if (source == controls[i].Control)
                {
                    this.lastShowMenuControl = this.controls[i];
                    ((ToolStripMenuItem)this.menu.Items[6]).Checked = this.lastShowMenuControl.EnableExpression;
                    break;
                }
            }
        }

        private void エクスプレッションを使用するXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                // b is the state of the row under the menu, and the command flips it to !b.
                bool b = this.lastShowMenuControl.EnableExpression;
                if (this.lastShowMenuControl.Selected)
                {
                    EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
                    List<int> changed = new List<int>();

                    // Only selected rows that are still in state b change, so all of them end at
                    // !b. With A on, B off and the menu on A, A turns off, B stays off, and only
                    // A's code is recorded.
                    for (int i = 0; i < controls.Length; i++)
                    {
                        if (controls[i].EnableExpression == b)
                        {
                            controls[i].EnableExpression = !b;
                            changed.Add(controls[i].Effect.ItemCode);
                        }
                    }

                    // The linked collection shows the same effects, so each changed row is
                    // mirrored there by code.
                    if (this.linkedCollection != null)
                    {
                        for (int i = 0; i < changed.Count; i++)
                        {
                            this.linkedCollection.FindEffect(changed[i]).EnableExpression = !b;
                        }
                    }

                    // History is recorded only when some row changed. The single action receives
                    // the codes with the old state in one argument set and the new state in the
                    // other.
                    if (changed.Count > 0)
                    {
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                           new Utils.Action<int[], bool>(
                            delegate(int[] ef, bool en)
                            {
                                // The action sets the state through the current collection and its
                                // linked one, or through the layer when no collection exists.
                                EffectCollection collection =
                                    EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);

                                if (collection != null)
                                {
                                    for (int i = 0; i < ef.Length; i++)
                                    {
                                        collection.FindEffect(ef[i]).EnableExpression = en;
                                    }

                                    collection = collection.LinkedCollection;
                                    if (collection != null)
                                    {
                                        for (int i = 0; i < ef.Length; i++)
                                        {
                                            collection.FindEffect(ef[i]).EnableExpression = en;
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < ef.Length; i++)
                                    {
                                        this.layer.FindEffect(ef[i]).EnableExpression = en;
                                    }
                                }
                            }), new object[]{ changed.ToArray(),b }, new object[]{changed.ToArray(),!b}), HistoryMessage.ChangeEnableExpression));
                    }
                }
                else
                {
                    // On an unselected row, only that row and its twin in the linked collection
                    // change.
                    this.lastShowMenuControl.EnableExpression = !b;

                    if (this.linkedCollection != null)
                    {
                        this.linkedCollection.FindEffect(this.lastShowMenuControl.ItemCode).EnableExpression
                            = !b;
                    }

                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new Utils.Action<int, bool>(
                        delegate(int ef, bool en)
                        {
                            EffectCollection collection =
                                EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);

                            if (collection != null)
                            {
                                collection.FindEffect(ef).EnableExpression = en;
                                collection = collection.LinkedCollection;
                                if (collection!=null)
                                {
                                    collection.FindEffect(ef).EnableExpression = en;
                                }
                            }
                            else
                            {
                                this.layer.FindEffect(ef).EnableExpression = en;
                            }
                        }), new object[] { this.lastShowMenuControl.Effect.ItemCode, b }, new object[] { this.lastShowMenuControl.Effect.ItemCode, !b }), HistoryMessage.ChangeEnableExpression));
                }
            }
        }

        private void エフェクトのリネームNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //エフェクトの名前を変更するためのフォームを表示
            if (this.lastShowMenuControl != null)
            {
                // The dialog is filled in with the current name and the plugin name of the effect.
                using (NameWindow nameWindow = new NameWindow("レイヤーのリネーム", "レイヤーの名前"))
                {
                    //値を決める
                    nameWindow.NameText = this.lastShowMenuControl.ItemName;
                    nameWindow.BaseText = this.lastShowMenuControl.Effect.EffectBase.PluginName;

                    // Nothing changes unless the dialog is confirmed.
                    if (nameWindow.ShowDialog() == DialogResult.OK)
                    {
                        //履歴のために、今のエフェクトの名前を保存しておく
                        string old = this.lastShowMenuControl.ItemName;
                        //エフェクト名を変更
                        this.lastShowMenuControl.ItemName = nameWindow.NameText;

                        //子コレクションを連動させる
                        if (this.linkedCollection != null)
                        {
                            this.linkedCollection.FindEffect(this.lastShowMenuControl.ItemCode).ItemName =
                                nameWindow.NameText;
                        }
                        //履歴追加
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                            new Utils.Action<string, int>(
                            delegate(string itemName, int c)
                            {
                                // The action sets the name by code on the current collection and
                                // its linked one, or on the layer when no collection exists.
                                EffectCollection collection =EffectCollection.GetCollection(this.composition.ItemCode, this.layer.ItemCode);
                                if (collection != null)
                                {
                                    collection.FindEffect(c).ItemName=itemName;
                                    collection = collection.LinkedCollection;
                                    if (collection != null)
                                    {
                                        collection.FindEffect(c).ItemName = itemName;
                                    }
                                }
                                else
                                {
                                    this.layer.FindEffect(c).ItemName = itemName;
                                }
                            }), new object[] { old, this.lastShowMenuControl.ItemCode }, new object[] { nameWindow.NameText, this.lastShowMenuControl.ItemCode }), HistoryMessage.ChangeEffectName));
                    }
                }
            }
        }

        private void 下に移動DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                //ターンの一括操作
                if (this.lastShowMenuControl.Selected)
                {
                    // The effect array is wrapped so the lookup delegate further down can use it.
                    // The key-value snapshot of every turn taken here is the state to restore.
                    var margin = new
                    {
                        effect = this.layer.GetEffectProperty()
                    };
                    EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();

                    KeyValuePair<IEffectProperty, int>[] old = new KeyValuePair<IEffectProperty, int>[margin.effect.Length];
                    for (int i = 0; i < margin.effect.Length; i++)
                    {
                        old[i] = new KeyValuePair<IEffectProperty, int>(margin.effect[i], margin.effect[i].Turn);
                    }

                    Array.Sort<EffectControl>(controls,
                    delegate(EffectControl x, EffectControl y)
                    {
                        return (x.Turn.CompareTo(y.Turn));
                    });
                    // The selection is packed around the row under the menu in the same way as in
                    // a drag.
                    int select = Array.FindIndex<EffectControl>(controls,
                        delegate(EffectControl x)
                        {
                            return (this.lastShowMenuControl == x);
                        });

                    //選択したものを下に動かす
                    if (select > -1)
                    {
                        for (int i = select - 1, t = this.lastShowMenuControl.Turn - 1; i > -1; i--, t--)
                        {
                            this.layer.TurnChange(controls[i].Effect, t);
                        }
                        //選択したものを上に動かす
                        for (int i = select + 1, t = this.lastShowMenuControl.Turn + 1; i < controls.Length; i++, t++)
                        {
                            this.layer.TurnChange(controls[i].Effect, t);
                        }
                    }

                    Array.Sort<EffectControl>(controls,
                    delegate(EffectControl x, EffectControl y)
                    {
                        return (x.Turn.CompareTo(y.Turn));
                    });

                    //下に移動
                    int diff = Math.Min(1, this.layer.Count - controls[controls.Length - 1].Turn - 1);

                    for (int i = controls[controls.Length - 1].Turn + 1, c = 0; c < -diff && i < this.layer.Count; i++, c++)
                    {
                        if (!(this.controls[i].Visible))
                        {
                            diff++;
                        }
                    }

                    // This is one step down, limited so the last selected row stays at Count - 1
                    // or earlier. When that row is already last, diff is 0 and nothing moves.
                    diff = Math.Min(diff, this.layer.Count - controls[controls.Length - 1].Turn - 1);

                    if (diff > 0)
                    {
                        for (int i = controls.Length - 1; i > -1; i--)
                        {
                            this.layer.TurnChange(controls[i].Effect, controls[i].Turn + diff);
                        }
                    }

                    // Sorting and rebuilding happen before the comparison, so the turns read below
                    // are the final ones.
                    this.layer.SortEffect();
                    this.RefreshControl();

                    // Each effect's new turn is compared with its snapshot, found by reference.
                    // The first difference sets anyChange, and later lookups are skipped.
                    bool anyChange = false;
                    KeyValuePair<IEffectProperty, int>[] current = new KeyValuePair<IEffectProperty, int>[margin.effect.Length];
                    for (int i = 0; i < margin.effect.Length; i++)
                    {
                        current[i] = new KeyValuePair<IEffectProperty, int>(margin.effect[i], margin.effect[i].Turn);
                        if (!anyChange)
                        {
                            var find = Array.Find<KeyValuePair<IEffectProperty, int>>(old,
                            delegate(KeyValuePair<IEffectProperty, int> x)
                            {
                                return (margin.effect[i] == x.Key);
                            });

                            if (find.Value != margin.effect[i].Turn)
                            {
                                anyChange = true;
                            }
                        }
                    }

                    //とりあえずの復元のみに機能するように。
                    if (anyChange)
                    {
                        // The action assigns each stored turn back, sorts the layer and rebuilds
                        // the collection found by code.
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new System.Action<KeyValuePair<IEffectProperty, int>[]>(
                        delegate(KeyValuePair<IEffectProperty, int>[] x)
                        {
                            for (int i = 0; i < x.Length; i++)
                            {
                                x[i].Key.Turn = x[i].Value;
                            }
                            this.layer.SortEffect();

                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new object[] { old }, new object[] { current }), HistoryMessage.ChangeEffectTurn));
                    }
                }
                else
                {
                    // A single unselected row moves down one place unless it is already last.
                    // History keeps the effect with its old and new turns.
                    int turn = this.lastShowMenuControl.Effect.Turn;

                    if (turn < this.layer.Count - 1)
                    {
                        this.layer.TurnChange(this.lastShowMenuControl.Effect, turn + 1);
                        this.layer.SortEffect();
                        this.RefreshControl();
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new Utils.Action<IEffectProperty, int>(
                        delegate(IEffectProperty m, int x)
                        {
                            this.layer.TurnChange(m, x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new object[] { this.lastShowMenuControl.Effect, turn }, new object[] { this.lastShowMenuControl.Effect, this.lastShowMenuControl.Effect.Turn }), HistoryMessage.ChangeEffectTurn));
                    }
                }
            }
        }

        private void 上に移動UToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                if (this.lastShowMenuControl.Selected)
                {
                    // This works like the move-down command with a step of -1, limited so the
                    // first selected row does not go below turn 0.
                    var margin = new
                    {
                        effect = this.layer.GetEffectProperty()
                    };
                    EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
                    KeyValuePair<IEffectProperty, int>[] old = new KeyValuePair<IEffectProperty, int>[margin.effect.Length];
                    for (int i = 0; i < margin.effect.Length; i++)
                    {
                        old[i] = new KeyValuePair<IEffectProperty, int>(margin.effect[i], margin.effect[i].Turn);
                    }

                    Array.Sort<EffectControl>(controls,
                    delegate(EffectControl x, EffectControl y)
                    {
                        return (x.Turn.CompareTo(y.Turn));
                    });
                    int select = Array.FindIndex<EffectControl>(controls,
                        delegate(EffectControl x)
                        {
                            return (this.lastShowMenuControl == x);
                        });

                    //選択したものを下に動かす
                    if (select > -1)
                    {
                        for (int i = select - 1, t = this.lastShowMenuControl.Turn - 1; i > -1; i--, t--)
                        {
                            this.layer.TurnChange(controls[i].Effect, t);
                        }
                        //選択したものを上に動かす
                        for (int i = select + 1, t = this.lastShowMenuControl.Turn + 1; i < controls.Length; i++, t++)
                        {
                            this.layer.TurnChange(controls[i].Effect, t);
                        }
                    }

                    Array.Sort<EffectControl>(controls,
                    delegate(EffectControl x, EffectControl y)
                    {
                        return (x.Turn.CompareTo(y.Turn));
                    });

                    //上に移動
                    int diff = Math.Max(-1, -controls[0].Turn);

                    for (int i = controls[controls.Length - 1].Turn - 1, c = 0; c >= diff && i > -1; i--, c--)
                    {
                        if (!(this.controls[i].Visible))
                        {
                            diff--;
                        }
                    }

                    // Reapplying the limit keeps the first row at turn 0 or later.
                    diff = Math.Max(diff, -controls[0].Turn);

                    if (diff < 0)
                    {
                        for (int i = 0; i < controls.Length; i++)
                        {
                            this.layer.TurnChange(controls[i].Effect, controls[i].Turn + diff);
                        }
                    }

                    this.layer.SortEffect();
                    this.RefreshControl();

                    bool anyChange = false;
                    KeyValuePair<IEffectProperty, int>[] current = new KeyValuePair<IEffectProperty, int>[margin.effect.Length];
                    for (int i = 0; i < margin.effect.Length; i++)
                    {
                        current[i] = new KeyValuePair<IEffectProperty, int>(margin.effect[i], margin.effect[i].Turn);
                        if (!anyChange)
                        {
                            var find = Array.Find<KeyValuePair<IEffectProperty, int>>(old,
                                delegate(KeyValuePair<IEffectProperty, int> x)
                                {
                                    return (margin.effect[i] == x.Key);
                                });

                            if (find.Value != margin.effect[i].Turn)
                            {
                                anyChange = true;
                            }
                        }
                    }
                    
                    //とりあえずの復元のみに機能するように。
                    if (anyChange)
                    {
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                        new System.Action<KeyValuePair<IEffectProperty, int>[]>(
                        delegate(KeyValuePair<IEffectProperty, int>[] x)
                        {
                            for (int i = 0; i < x.Length; i++)
                            {
                                x[i].Key.Turn = x[i].Value;
                            }
                            this.layer.SortEffect();

                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new object[] { old }, new object[] { current }), HistoryMessage.ChangeEffectTurn));
                    }
                }
                else
                {
                    // A single unselected row moves up one place unless it is already first.
                    int turn = this.lastShowMenuControl.Effect.Turn;

                    if (turn > 0)
                    {
                        this.layer.TurnChange(this.lastShowMenuControl.Effect, turn - 1);
                        this.layer.SortEffect();
                        this.RefreshControl();
                        this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                            new Utils.Action<IEffectProperty, int>(
                            delegate(IEffectProperty m, int x)
                            {
                                this.layer.TurnChange(m, x);
                                EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                            }), new object[] { this.lastShowMenuControl.Effect, turn }, new object[] { this.lastShowMenuControl.Effect, this.lastShowMenuControl.Effect.Turn }), HistoryMessage.ChangeEffectTurn));
                    }
                }
            }
        }

        private void 複製DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                // A selected row clones the whole selection through CloneEffect.
                if (this.lastShowMenuControl.Selected)
                {
                    this.CloneEffect();
                }
                else
                {
                    // Copy then paste through the layer gives a separate effect. The first action
                    // removes that instance, and the second adds it back.
                    IEffectProperty[] clone = this.layer.PasteEffect(this.layer.CopyEffect(new IEffectProperty[] { this.lastShowMenuControl.Effect }));
                    this.RefreshControl();
                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                        new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                        {
                            this.layer.RemoveEffect(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                        {
                            this.layer.AddEffect(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new object[] { clone[0] }, new object[] { clone[0] }), HistoryMessage.CloneEffect));
                }
            }
        }

        private void 削除EToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                // Selected rows are deleted together through DeleteEffect; otherwise only the row
                // under the menu is deleted.
                if (this.lastShowMenuControl.Selected)
                {
                    this.DeleteEffect();
                }
                else
                {
                    IEffectProperty prop = this.lastShowMenuControl.Effect;
                    this.layer.RemoveEffect(prop);
                    this.RefreshControl();
                    // The first action adds the removed instance back, and the second removes it
                    // again.
                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                    {
                        this.layer.AddEffect(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                    {
                        this.layer.RemoveEffect(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new object[] { prop }, new object[] { prop }), HistoryMessage.RemoveEffect));
                }
            }
        }

        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only serializable clipboard data that is CopyData of type Effect is pasted; anything
            // else is ignored.
            IDataObject datas = Clipboard.GetDataObject();
            if (datas != null)
            {
                object data = datas.GetData(DataFormats.Serializable);

                if (data != null && data is CopyData)
                {
                    CopyData cd = (CopyData)data;
                    switch (cd.Type)
                    {
                        case ObjectType.Effect:
                            this.PasteEffect((CopyData)data);
                            break;
                    }
                }
            }
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                // Selected rows are copied together. Otherwise the row under the menu is
                // serialized on its own with the newest data version.
                if (this.lastShowMenuControl.Selected)
                {
                    CopyData data = this.CopyEffect();
                    Clipboard.SetData(DataFormats.Serializable, data);
                }
                else
                {
                    IEffectProperty effect = this.lastShowMenuControl.Effect;
                    CopyData data = new CopyData(DataController.SerializeArray(
                        layer.CopyEffect(new IEffectProperty[] { effect }), DataController.NewestProjectDataVersion)
                    , ObjectType.Effect);
                    Clipboard.SetData(DataFormats.Serializable, data);
                }
            }
        }

        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                // Selected rows go through CutEffect, which rebuilds the rows and records history
                // itself.
                if (this.lastShowMenuControl.Selected)
                {
                    CopyData data = this.CutEffect();

                    Clipboard.SetData(DataFormats.Serializable, data);
                }
                else
                {
                    IEffectProperty effect = this.lastShowMenuControl.Effect;
                    // The layer removes the effect and returns its data for serializing. Rows are
                    // rebuilt and history recorded before the clipboard is filled.
                    CopyData data = new CopyData(DataController.SerializeArray(
                        layer.CutEffect(new IEffectProperty[] { effect }), DataController.NewestProjectDataVersion)
                    , ObjectType.Effect);
                    this.RefreshControl();
                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                    {
                        this.layer.AddEffect(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new System.Action<IEffectProperty>(delegate(IEffectProperty x)
                    {
                        this.layer.RemoveEffect(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new object[] { effect }, new object[] { effect }), HistoryMessage.CutEffect));
                    Clipboard.SetData(DataFormats.Serializable, data);
                }
            }
        }

        private void エフェクトプリセットとして保存SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.lastShowMenuControl != null)
            {
                //保存用ダイアログ
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = "NiVE2 エフェクトプリセット(*.nvep)|*.nvep";
                    // Nothing is written unless a file is chosen.
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        //保存処理
                        DataBox db = new DataBox();
                        // The preset is stamped with the newest data version. LoadEffectPreset
                        // refuses presets stamped newer than that.
                        db.DataVersion = DataController.NewestProjectDataVersion;


                        IEffectProperty[] effect = null;
                        // Selected rows are saved together; otherwise only the row under the menu
                        // is saved.
                        if (this.lastShowMenuControl.Selected)
                        {
                            EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
                            effect = new IEffectProperty[controls.Length];
                            
                            for (int i = 0; i < controls.Length; i++)
                            {
                                effect[i] = controls[i].Effect;
                            }                            
                        }
                        else
                        {
                            effect = new IEffectProperty[] { this.lastShowMenuControl.Effect };
                        }


                        // Effects are copied through the layer before serializing, the same data
                        // that copy and paste use.
                        db.SerializedData = DataController.SerializeArray(this.layer.CopyEffect(effect), db.DataVersion);
                        PresetData data = new PresetData();

                        data.Data = db;
                        data.Type = PresetDataType.EffectPreset;


                        DataController.SavePresetData(data, sfd.FileName);

                    }
                }
            }
        }

        #endregion

        private void エフェクトプリセットの読み込みLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "NiVE2 エフェクトプリセット(*.nvep)|*.nvep";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file goes through LoadEffectPreset, which shows its own error
                    // messages.
                    LoadEffectPreset(ofd.FileName);
                }
            }
        } 

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {	
				// Only a parent disposes its linked child; a child leaves its parent alone. The
				// child's Disposed event then clears the parent's reference.
				if (!this.child)
				{
                    if (this.linkedCollection != null)
                    {
                        this.linkedCollection.Dispose();
                    }
				}
				
                if (this.controls != null)
                {
                    for (int i = 0; i < this.controls.Count; i++)
                    {
                        // Rows are disposed one by one here, alongside the base disposal.
                        this.controls[i].Dispose();
                    }
                }


                if (this.menu != null)
                {
                    this.menu.Dispose();
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel sits at (19, 19), right of the switch column and under a 19 pixel header.
        /// Other offsets in this class use 19 to match.
        /// </summary>
        private void InitializeComponent()
        {
            this.turnChangeablePanel1 = new TurnChangeablePanel();
            this.SuspendLayout();
            // 
            // turnChangeablePanel1
            // 
            this.turnChangeablePanel1.CanTurnChange = false;
            this.turnChangeablePanel1.HideDisabled = false;
            this.turnChangeablePanel1.Location = new Point(19, 19);
            this.turnChangeablePanel1.Name = "turnChangeablePanel1";
            this.turnChangeablePanel1.Size = new Size(200, 0);
            this.turnChangeablePanel1.SuppressReLayout = false;
            this.turnChangeablePanel1.TabIndex = 0;
            this.turnChangeablePanel1.XPosition = 0;
            this.turnChangeablePanel1.YPosition = 0;
            this.turnChangeablePanel1.HeightChanged += new EventHandler(this.turnChangeablePanel1_HeightChanged);
            // 
            // EffectCollection
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.turnChangeablePanel1);
            this.DoubleBuffered = true;
            this.Name = "EffectCollection";
            this.Size = new Size(219, 19);
            this.SizeChanged += new EventHandler(this.EffectCollection_SizeChanged);
            this.MouseDoubleClick += new MouseEventHandler(this.EffectCollection_MouseDoubleClick);
            this.ResumeLayout(false);
        }

        public void LoadEffectPreset(string file)
        {
            // Three checks run before anything changes: the file must load, its data version must
            // not be newer than the newest supported, and its type must be an effect preset. Each
            // failure shows a message and returns.
            PresetData data = DataController.LoadPresetData(file);

            if (data == null)
            {
                MessageBox.Show("エフェクトプリセットの読み込みに失敗しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (data.Data.DataVersion > DataController.NewestProjectDataVersion)
            {
                MessageBox.Show("エフェクトプリセットの読み込みに失敗しました。本体のバージョンが古い可能性があります。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (data.Type != PresetDataType.EffectPreset)
            {
                MessageBox.Show("読み込まれたプリセットはエフェクトプリセットではありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            object[] datas = DataController.DeserializeArray(data.Data.SerializedData);
            if (datas != null)
            {
                // Each element is cast to EffectData, so an element of any other type throws
                // InvalidCastException.
                EffectData[] effects = Array.ConvertAll<object, EffectData>
                (datas, delegate(object x) { return (EffectData)x; });

                IEffectProperty[] before = this.layer.PasteEffect(effects);

                // Rows are rebuilt and history recorded only when something was pasted. The first
                // action removes the pasted effects, and the second adds them again.
                if (before.Length > 0)
                {
                    this.RefreshControl();
                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                        new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                        {
                            this.layer.RemoveEffectRange(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode,
                                this.layer.ItemCode);
                        }), new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                        {
                            this.layer.AddEffectRange(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode,
                                this.layer.ItemCode);
                        }), new object[] { before }, new object[] { before }), HistoryMessage.LoadEffectPreset));
                }
            }
        }

        public void SelectAllEffect()
        {
            this.turnChangeablePanel1.SelectAll();
        }

        public void RemoveSelectAllEffect()
        {
            this.turnChangeablePanel1.RemoveSelectAll();
        }

        public void ExtendAllControl()
        {
            // Opens every row; the collection's own Extended state is not changed.
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Extend = true;
            }
        }

        public CopyData CopyEffect()
        {
            // Returns null when no row is selected. Otherwise it serializes copies of the selected
            // effects with the newest data version.
            EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
            if (controls.Length > 0)
            {
                IEffectProperty[] effects = new IEffectProperty[controls.Length];
                for (int i = 0; i < controls.Length; i++)
                {
                    effects[i] = controls[i].Effect;
                }
                return new CopyData(DataController.SerializeArray(layer.CopyEffect(effects), DataController.NewestProjectDataVersion), ObjectType.Effect);
            }
            return null;
        }

        public CopyData CutEffect()
        {
            // Returns null when no row is selected. Otherwise the layer removes the effects and
            // returns their data, the rows are rebuilt, and history is recorded with the same
            // instances: the first action adds them back, the second removes them.
            EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
            if (controls.Length > 0)
            {
                IEffectProperty[] effects = new IEffectProperty[controls.Length];
                for (int i = 0; i < controls.Length; i++)
                {
                    effects[i] = controls[i].Effect;
                }
                CopyData cd = new CopyData(DataController.SerializeArray(layer.CutEffect(effects), DataController.NewestProjectDataVersion), ObjectType.Effect);

                this.RefreshControl();
                this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.AddEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }),
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.RemoveEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new object[] { effects }, new object[] { effects }), HistoryMessage.CutEffect));
                return cd;
            }
            return null;
        }

        public void PasteEffect(CopyData data)
        {
            // Data that fails to deserialize is ignored. History is recorded only when the layer
            // returns pasted effects.
            object[] objs = DataController.DeserializeArray(data.Data);
            if (objs != null)
            {
                EffectData[] effectDatas = Array.ConvertAll<object, EffectData>(objs,delegate(object x) { return (EffectData)x; });
                IEffectProperty[] effect = this.layer.PasteEffect(effectDatas);
                if (effect.Length > 0)
                {
                    this.RefreshControl();

                    this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                        new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                        {
                            this.layer.RemoveEffectRange(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }),
                        new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                        {
                            this.layer.AddEffectRange(x);
                            EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                        }), new object[] { effect }, new object[] { effect }), HistoryMessage.PasteEffect));
                }
            }
        }

        public void DeleteEffect()
        {
            // Removes all selected effects in one call, with one history entry.
            EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
            if (controls.Length > 0)
            {
                IEffectProperty[] effects = new IEffectProperty[controls.Length];
                for (int i = 0; i < controls.Length; i++)
                {
                    effects[i] = controls[i].Effect;
                }

                this.layer.RemoveEffectRange(effects);
                
                this.RefreshControl();
                this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.AddEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }),
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.RemoveEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new object[] { effects }, new object[] { effects }), HistoryMessage.RemoveEffect));
            }
        }

        public void CloneEffect()
        {
            EffectControl[] controls = this.turnChangeablePanel1.GetSelected<EffectControl>();
            if (controls.Length > 0)
            {
                IEffectProperty[] before = new IEffectProperty[controls.Length];
                EffectData[] data = new EffectData[controls.Length];
                for (int i = 0; i < controls.Length; i++)
                {
                    // Each saved copy gets its turn raised by one, so it is pasted one place after
                    // its source. An effect at turn 2 gives data with turn 3.
                    before[i] = controls[i].Effect;
                    data[i] = before[i].SaveData();
                    data[i].Turn++;
                }
                // DeepCopy gives data that shares nothing with the source effects.
                data = Array.ConvertAll<object, EffectData>(DataController.DeepCopy(data
                    , DataController.NewestProjectDataVersion), delegate(object x) { return (EffectData)x; });

                // before now holds the pasted clones. The first action removes them, and the
                // second adds them back.
                before = this.layer.PasteEffect(data);


                this.RefreshControl();
                this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.RemoveEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }),
                    new System.Action<IEffectProperty[]>(delegate(IEffectProperty[] x)
                    {
                        this.layer.AddEffectRange(x);
                        EffectCollection.RefreshCollection(this.composition.ItemCode, this.layer.ItemCode);
                    }), new object[] { before }, new object[] { before }), HistoryMessage.CloneEffect));
            }
        }

        public CopyData CopyProperty()
        {
            // Property commands act only when the selected property sits in an
            // AddablePropertyEditControlCollection, and they are handed to that collection.
            // Otherwise copy and cut return null.
            if (this.GetPropertySelected())
            {
                return ((AddablePropertyEditControlCollection)this.last.SelectedProperty.ParentControl).CopyProperty();
            }
            return null;
        }

        public CopyData CutProperty()
        {
            if (this.GetPropertySelected())
            {
                return ((AddablePropertyEditControlCollection)this.last.SelectedProperty.ParentControl).CutProperty();
            }
            return null;
        }

        public void DeleteProperty()
        {
            if (this.GetPropertySelected())
            {
                ((AddablePropertyEditControlCollection)this.last.SelectedProperty.ParentControl).DeleteProperty();
            }
        }

        public void CloneProperty()
        {
            if (this.GetPropertySelected())
            {
                ((AddablePropertyEditControlCollection)this.last.SelectedProperty.ParentControl).CloneProperty();
            }
        }

        /// <summary>
        /// 子コレクションを返す
        /// </summary>
        /// <returns></returns>
        public EffectCollection GetLinkedCollection()
        {
            // On first request, a collection for the same layer is created with the same renderer
            // and selection tracker. It links back to this one, is marked as a child, copies the
            // name setting, and has its disposal and events wired here. Later calls return the
            // same instance.
            if (this.linkedCollection == null)
            {
                this.linkedCollection = new EffectCollection(this.su, this.last, this.layer);
                this.linkedCollection.LinkedCollection = this;
                this.linkedCollection.IsChildCollection = true;
                this.linkedCollection.ShowEffectName = this.effectName;
                this.linkedCollection.Disposed += new EventHandler(linkedCollection_Disposed);
                this.linkedCollection.RealtimePropertyChange += new EventHandler(linkedCollection_RealtimePropertyChange);
                this.linkedCollection.SelectPropertyChanged += new EventHandler(linkedCollection_SelectPropertyChanged);
            }

            return this.linkedCollection;
        }

        public EffectControl FindEffect(int code){
            // Returns the first row whose effect has the code, or null.
            return this.controls.Find(x => x.Effect.ItemCode == code);
        }

        public bool GetPropertySelected()
        {
            // True only when a property is selected and its parent control is an
            // AddablePropertyEditControlCollection, the type the property commands cast to.
            return (this.last.SelectedProperty != null && (this.last.SelectedProperty.ParentControl is AddablePropertyEditControlCollection));
        }
    }
}
