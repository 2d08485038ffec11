/*
 * Implements a collapsible WinForms panel: a header strip with a disclosure arrow and a label, and
 * beneath it one indented row per property edit control. The constructor wraps each control in a
 * row, hooks the row's events so they are re-raised from this control with row-relative rectangles
 * shifted by the row's Top, then loads values at the frame cursor and lays out. LayoutRows stacks
 * the shown rows plus an optional expression row, sets the height (header only when collapsed) and
 * reports a real change through HeightChanged. Drawing and mouse input from a RenderablePanel are
 * routed to the row under the pointer; the row that received a press keeps drags and the release.
 * Frame cursor events from the renderer refresh the values until Dispose unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Utils;

namespace NiVE2
{
    /// <summary>
    /// 見出しの下にプロパティの編集コントロールを並べた、開閉できるまとまり (エフェクト1つ、トランスフォームなど)
    /// </summary>
    /// <remarks>
    /// 編集コントロールは <see cref="PropertyEditControlContainer"/> (追加できるプロパティは
    /// <see cref="AddablePropertyEditControlCollection"/>) で包み、見出しの下に順に並べます。
    /// エクスプレッションを付けた場合は、<see cref="EnableExpression"/> のときに最後の行に表示します。
    /// フレームカーソルが動くと、各編集コントロールにその時間の値を表示します。
    /// </remarks>
    class PropertyEditControlCollection : UserControl, IPropertyEditControl, IUsePropertyControl, IRenderableControl, ITurnChangeableControl, ICommonControl
    {
        /// <summary>
        /// Left offset of every row and width of the arrow area; a left click on the header left of
        /// this toggles expansion.
        /// </summary>
        private const int Indent = 19;
        /// <summary>
        /// Height of the header strip, which is also the collapsed height and the value of
        /// RestoreHeight.
        /// </summary>
        private const int HeaderHeight = 19;

        private string labelName = "";
        /// <summary>
        /// Splitter x in this control's coordinates; children get it minus their own Left, so with
        /// Indent 19 and the default 150 a row receives 131.
        /// </summary>
        private int split = 150;
        /// <summary>
        /// Used only while no property set is attached; see Turn.
        /// </summary>
        private int turn;
        private bool extended;
        private bool selected;
        private bool enableExpression;
        /// <summary>
        /// Re-entrancy guard, so a nested call (for instance from a row's HeightChanged fired while
        /// widths or this control's height are being set) returns instead of laying out twice.
        /// </summary>
        private bool layouting;

        private ScalableControlRenderer su;
        private LastSelectObject last;
        private ILayerProperty layer;
        private PropertySetBase propertySet;
        private IPropertyEditControl parentControl;
        private StringFormat format;

        /// <summary>
        /// Holds only the plain wrapped rows, for GetContainer; rows holds every row in display
        /// order, and code below casts each entry to one of the two row types, so no other kind may
        /// be added.
        /// </summary>
        private List<PropertyEditControlContainer> containers = new List<PropertyEditControlContainer>();
        private List<Control> rows = new List<Control>();
        /// <summary>
        /// Optional row laid out after all others; null until AddExpressionControl is called.
        /// </summary>
        private ExpressionControl expression;
        /// <summary>
        /// Row that received the last mouse press, so drags and the release reach it even after the
        /// pointer leaves it.
        /// </summary>
        private IRenderableControl capture;

        public PropertyEditControlCollection(ScalableControlRenderer scRender, LastSelectObject lastSelect, PropertyEditControlBase[] controls, ILayerProperty parentLayer)
        {
            this.su = scRender;
            this.last = lastSelect;
            this.layer = parentLayer;
            this.DoubleBuffered = true;
            // Starts 300 wide and header-only, since extended is false until the user expands it.
            this.Size = new Size(300, HeaderHeight);
            // NoWrap with character trimming keeps the label on one line, cut off at the splitter.
            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            this.format.Trimming = StringTrimming.Character;

            foreach (PropertyEditControlBase c in controls)
            {
                // Addable controls get their own collection row; its selection events go through
                // ChildSelected so sibling rows are deselected before the event is passed up.
                if (c is AddablePropertyEditControl)
                {
                    AddablePropertyEditControlCollection addable = new AddablePropertyEditControlCollection((AddablePropertyEditControl)c, scRender, lastSelect, parentLayer);
                    addable.ParentControl = this;
                    addable.SelectPropertyChanged += (sender, e) => ChildSelected((Control)sender, false);
                    addable.SelectKeyFrameChanged += (sender, e) => ChildSelected((Control)sender, true);
                    addable.RealtimePropertyChange += (sender, e) => OnRealtimePropertyChange();
                    AddRow(addable, addable);
                }
                else
                {
                    // Plain controls are wrapped in a container, which is also recorded in
                    // containers; its PropertyChanged is re-raised as RealtimePropertyChange.
                    PropertyEditControlContainer container = new PropertyEditControlContainer(c, scRender, parentLayer, this);
                    container.PropertyChanged += (sender, e) => OnRealtimePropertyChange();
                    containers.Add(container);
                    AddRow(container, container);
                }
            }

            // Both ordinary and preview-playback cursor moves refresh the values; Dispose removes
            // both handlers.
            su.FrameCursorChanged += su_FrameCursorChanged;
            su.FrameCursorChangedFromPreviewPlaying += su_FrameCursorChanged;
            // Values for the current cursor are loaded before the first layout, which sets the
            // collapsed height.
            ChangeProperty();
            LayoutRows();
        }

        /// <summary>
        /// Hooks a row's events and appends it. The refresh rectangle arrives in row coordinates
        /// and row.Top is read when the event fires, so a row now at Top 38 asking for Y 5 yields Y
        /// 43 here, even after relayout.
        /// </summary>
        private void AddRow(Control row, IRenderableControl renderable)
        {
            renderable.HeightChanged += (sender, e) => LayoutRows();
            renderable.HistoryRequest += (sender, e) => OnHistoryRequest(e);
            renderable.RefreshRequest += (sender, e) => OnRefreshRequest(new Rectangle(e.Value.X, e.Value.Y + row.Top, e.Value.Width, e.Value.Height));
            rows.Add(row);
            Controls.Add(row);
        }

        #region プロパティ

        /// <summary>
        /// 見出しに表示する名前
        /// </summary>
        public string LabelName
        {
            get { return labelName; }
            set
            {
                // Null is stored as an empty string, so drawing and PropertyName never see null.
                labelName = value ?? "";
                Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
            }
        }

        /// <summary>
        /// 中の編集コントロールを表示しているか
        /// </summary>
        public bool Extended
        {
            get { return extended; }
            set
            {
                // Only a real change relayouts; the invalidated area covers just the arrow, whose
                // shape depends on extended.
                if (extended != value)
                {
                    extended = value;
                    LayoutRows();
                    Invalidate(new Rectangle(0, 0, Indent, HeaderHeight));
                }
            }
        }

        /// <summary>
        /// エクスプレッションの行を表示するか
        /// </summary>
        public bool EnableExpression
        {
            get { return enableExpression; }
            set
            {
                // Only a real change relayouts; LayoutRows decides whether the expression row
                // counts toward the height.
                if (enableExpression != value)
                {
                    enableExpression = value;
                    LayoutRows();
                }
            }
        }

        /// <summary>
        /// 追加できるプロパティの1組を編集している場合のプロパティ
        /// </summary>
        public PropertySetBase PropertySet
        {
            get { return propertySet; }
            set { propertySet = value; }
        }

        public string PropertyName
        {
            // With no property set attached, the header label serves as the name.
            get { return propertySet != null ? propertySet.PropertyName : labelName; }
        }

        public Type PropertyType
        {
            get { return propertySet != null ? propertySet.GetType() : null; }
        }

        public IPropertyEditControl ParentControl
        {
            get { return parentControl; }
            set { parentControl = value; }
        }

        public int SplitterDistance
        {
            get { return split; }
            set
            {
                // Each child gets the splitter relative to its own Left, keeping every splitter at
                // the same x on screen.
                split = value;
                foreach (Control row in rows)
                {
                    if (row is PropertyEditControlContainer)
                    {
                        ((PropertyEditControlContainer)row).SplitterDistance = value - row.Left;
                    }
                    else
                    {
                        ((AddablePropertyEditControlCollection)row).SplitterDistance = value - row.Left;
                    }
                }
                if (expression != null)
                {
                    expression.SplitterDistance = value - expression.Left;
                }
                Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
            }
        }

        public Control Control
        {
            get { return this; }
        }

        public int Turn
        {
            // Reads from the attached property set when there is one, otherwise the local field;
            // TurnChanged fires only when the local field changes.
            get { return propertySet != null ? propertySet.Turn : turn; }
            set
            {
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
            get { return HeaderHeight; }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // The header is repainted only on a real change.
                if (selected != value)
                {
                    selected = value;
                    Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
                }
                // Clearing cascades to every row even if this header was already unselected;
                // setting true selects no row.
                if (!value)
                {
                    foreach (Control row in rows)
                    {
                        ((ITurnChangeableControl)row).Selected = false;
                    }
                }
            }
        }

        public bool ForceRendering
        {
            // Returning false lets the panel skip this control when it is off-screen.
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
        /// エクスプレッションの行を追加する
        /// </summary>
        public void AddExpressionControl(Expression exp, IExpressionItem item)
        {
            // The expression row uses the layer's composition property and the shared renderer;
            // its events are forwarded like other rows, its refresh rectangle shifted by its Top.
            expression = new ExpressionControl(exp, item, layer.CompositionProperty, su);
            expression.HeightChanged += (sender, e) => LayoutRows();
            expression.HistoryRequest += (sender, e) => OnHistoryRequest(e);
            expression.RefreshRequest += (sender, e) => OnRefreshRequest(new Rectangle(e.Value.X, e.Value.Y + expression.Top, e.Value.Width, e.Value.Height));
            Controls.Add(expression);
            // The initial visibility is taken from the item only when it is an effect property;
            // otherwise the current value stays. The field is set directly so layout runs once
            // below.
            IEffectProperty effect = item as IEffectProperty;
            if (effect != null)
            {
                enableExpression = effect.EnableExpression;
            }
            LayoutRows();
        }

        /// <summary>
        /// 編集コントロールを並べたものを返す
        /// </summary>
        public PropertyEditControlContainer[] GetContainer()
        {
            // Returns a copy, so callers cannot change the internal list.
            return containers.ToArray();
        }

        /// <summary>
        /// フレームカーソルの時間の値を編集コントロールに表示する
        /// </summary>
        public void ChangeProperty()
        {
            // Time is relative to the layer start: cursor 120 and layer position 100 give 20.
            // Addable collections are asked to work out their own time.
            double time = su.FrameCursor - layer.Position;
            foreach (Control row in rows)
            {
                if (row is PropertyEditControlContainer)
                {
                    ((PropertyEditControlContainer)row).PropertyEditControl.ChangeProperty(time);
                }
                else
                {
                    ((AddablePropertyEditControlCollection)row).ChangeProperty();
                }
            }
        }

        /// <summary>
        /// y is this control's top in the caller's graphics; draws the header's bottom line and,
        /// when expanded, one line along the bottom of each shown row.
        /// </summary>
        public void DrawSeparateControlLine(Graphics g, int y, int width)
        {
            g.DrawLine(SystemPens.ControlLightLight, 0, y + HeaderHeight - 1, width, y + HeaderHeight - 1);
            if (extended)
            {
                foreach (Control row in GetShownRows())
                {
                    int bottom = y + row.Top + row.Height - 1;
                    g.DrawLine(SystemPens.ControlLightLight, 0, bottom, width, bottom);
                }
            }
        }

        /// <summary>
        /// 中の行を並べ直して高さを決める
        /// </summary>
        private void LayoutRows()
        {
            if (layouting)
            {
                return;
            }
            layouting = true;
            // Rows start just below the header; hidden containers are skipped and keep their old
            // location.
            int top = HeaderHeight;
            foreach (Control row in rows)
            {
                if (IsShown(row))
                {
                    // With width 300 a row gets 281; Math.Max keeps the width from going negative
                    // when this control is narrower than Indent.
                    row.Location = new Point(Indent, top);
                    row.Width = Math.Max(Width - Indent, 0);
                    top += row.Height;
                }
            }
            if (expression != null)
            {
                // The expression row is positioned even when disabled, but adds to the height only
                // when enabled.
                expression.Location = new Point(Indent, top);
                expression.Width = Math.Max(Width - Indent, 0);
                if (enableExpression)
                {
                    top += expression.Height;
                }
            }
            // Rows are still positioned while collapsed, so expanding needs only this height
            // change.
            int height = extended ? top : HeaderHeight;
            // HeightChanged is raised only on a real change and only after the guard is cleared,
            // so a handler may trigger another layout.
            bool changed = Height != height;
            Height = height;
            layouting = false;
            if (changed)
            {
                OnHeightChanged();
            }
        }

        /// <summary>
        /// Rows that are not containers (addable collections) count as always shown.
        /// </summary>
        private bool IsShown(Control row)
        {
            PropertyEditControlContainer container = row as PropertyEditControlContainer;
            return container == null || container.Shown;
        }

        /// <summary>
        /// タイムラインに描画する行 (表示しているもの) を上から順に返す
        /// </summary>
        private List<Control> GetShownRows()
        {
            // Keeps display order, with the enabled expression row last, matching the stacking in
            // LayoutRows.
            List<Control> list = rows.FindAll(IsShown);
            if (expression != null && enableExpression)
            {
                list.Add(expression);
            }
            return list;
        }

        /// <summary>
        /// 中の行が選択されたときに、ほかの行の選択を外して選択を通知する
        /// </summary>
        /// <param name="container">選択された行</param>
        /// <param name="key">選択されたキーフレーム (キーフレームでなければnull)</param>
        public void SelectContainer(PropertyEditControlContainer container, KeyFrame key)
        {
            // Deselects sibling rows and notifies the parent first, then selects this row and
            // records the selection in the last-selection tracker, as a keyframe when key is given
            // and otherwise as a property.
            ChildSelected(container, key != null);
            container.Selected = true;
            // Without a tracker the selection stays local to this control.
            if (last != null)
            {
                if (key != null)
                {
                    last.SelectKeyFrame(this, key);
                }
                else
                {
                    last.SelectProperty(this);
                }
            }
        }

        /// <summary>
        /// Clears every other row, raises the keyframe or property event depending on keyFrame,
        /// then marks the header selected and repaints it if it was not already.
        /// </summary>
        private void ChildSelected(Control child, bool keyFrame)
        {
            foreach (Control row in rows)
            {
                if (row != child)
                {
                    ((ITurnChangeableControl)row).Selected = false;
                }
            }
            // 親に先に知らせる (追加できるプロパティの行は、まだ選択されていない行だけを選択の一覧に入れる)
            if (keyFrame)
            {
                if (SelectKeyFrameChanged != null)
                {
                    SelectKeyFrameChanged(this, EventArgs.Empty);
                }
            }
            else if (SelectPropertyChanged != null)
            {
                SelectPropertyChanged(this, EventArgs.Empty);
            }
            if (!selected)
            {
                selected = true;
                Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
            }
        }

        #endregion

        #region 描画とマウス

        /// <summary>
        /// y is this control's top in the panel; rows are drawn only when expanded, and each is
        /// culled unless it overlaps the panel or forces rendering.
        /// </summary>
        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            if (extended)
            {
                foreach (Control row in GetShownRows())
                {
                    int top = y + row.Top;
                    IRenderableControl r = (IRenderableControl)row;
                    // With a panel 400 high, a row at 390 and 19 high is drawn; one at -30 ends at
                    // -11 and is skipped.
                    if ((top < parent.Height && top + row.Height > 0) || r.ForceRendering)
                    {
                        r.RenderControl(g, top, parent);
                    }
                }
            }
            // The header's bottom line is drawn after the rows.
            g.DrawLine(SystemPens.ControlLightLight, 0, y + HeaderHeight - 1, parent.Width, y + HeaderHeight - 1);
        }

        /// <summary>
        /// y is in this control's coordinates; returns the shown row under it and its Top, or null
        /// when collapsed, over the header, or over a row that declines mouse events.
        /// </summary>
        private IRenderableControl FindRow(int y, out int top)
        {
            top = 0;
            if (extended)
            {
                foreach (Control row in GetShownRows())
                {
                    if (y >= row.Top && y < row.Top + row.Height && ((IRenderableControl)row).FireMouseEvent)
                    {
                        top = row.Top;
                        return (IRenderableControl)row;
                    }
                }
            }
            return null;
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            int top;
            // Each press replaces the capture, which becomes null when the press misses every row.
            capture = FindRow(point.Y, out top);
            if (capture != null)
            {
                capture.FireMouseDown(new Point(point.X, point.Y - top), buttons, parent);
            }
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // With a button held, the captured row gets the move, offset by its current Top, even
            // outside its bounds.
            if (buttons != MouseButtons.None && capture != null)
            {
                capture.FireMouseMove(new Point(point.X, point.Y - ((Control)capture).Top), buttons, parent);
                return;
            }
            int top;
            IRenderableControl row = FindRow(point.Y, out top);
            if (row != null)
            {
                row.FireMouseMove(new Point(point.X, point.Y - top), buttons, parent);
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            if (capture != null)
            {
                // Capture is cleared before forwarding, so it is released even if the row's
                // handler throws.
                IRenderableControl row = capture;
                capture = null;
                row.FireMouseUp(new Point(point.X, point.Y - ((Control)row).Top), buttons, parent);
            }
        }

        /// <summary>
        /// Double-clicks are not captured; they go to whichever row is under the pointer.
        /// </summary>
        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            int top;
            IRenderableControl row = FindRow(point.Y, out top);
            if (row != null)
            {
                row.FireMouseDoubleClick(new Point(point.X, point.Y - top), buttons, parent);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (selected)
            {
                // The selection highlight covers only the header up to the splitter.
                g.FillRectangle(SystemBrushes.ControlDark, 0, 0, split, HeaderHeight);
            }
            // The arrow sits in a 9-pixel-tall box centred in the header: (19 - 9) / 2 = 5.
            // Expanded points down, collapsed points right.
            int arrowTop = (HeaderHeight - 9) / 2;
            Point[] arrow = extended ?
                new Point[] { new Point(4, arrowTop + 2), new Point(12, arrowTop + 2), new Point(8, arrowTop + 7) } :
                new Point[] { new Point(6, arrowTop), new Point(11, arrowTop + 4), new Point(6, arrowTop + 8) };
            g.FillPolygon(SystemBrushes.ControlText, arrow);
            // The label is clipped between Indent and the splitter; Math.Max avoids a negative
            // width.
            g.DrawString(labelName, Font, SystemBrushes.ControlText, new RectangleF(Indent, 3, Math.Max(split - Indent, 0), HeaderHeight - 3), format);
            g.DrawLine(SystemPens.ControlLightLight, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, Width, Height - 1);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left press on the arrow toggles expansion and returns without calling base, so no
            // MouseDown event is raised for it.
            if (e.Button == MouseButtons.Left && e.X < Indent && e.Y < HeaderHeight)
            {
                Extended = !extended;
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Only the label area toggles on double-click; in the arrow area each press of the
            // double-click already toggled.
            if (e.Button == MouseButtons.Left && e.X >= Indent && e.Y < HeaderHeight)
            {
                Extended = !extended;
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Widths follow each row's current Left without a full relayout.
            base.OnSizeChanged(e);
            foreach (Control row in rows)
            {
                row.Width = Math.Max(Width - row.Left, 0);
            }
            if (expression != null)
            {
                expression.Width = Math.Max(Width - expression.Left, 0);
            }
        }

        #endregion

        /// <summary>
        /// Reloads values on every cursor move, including during preview playback.
        /// </summary>
        private void su_FrameCursorChanged(object sender, EventArgs e)
        {
            ChangeProperty();
        }

        private void OnHeightChanged()
        {
            if (HeightChanged != null)
            {
                HeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Requests from rows are re-raised with this control as sender and the arguments
        /// unchanged.
        /// </summary>
        private void OnHistoryRequest(HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(this, e);
            }
        }

        /// <summary>
        /// Callers pass rectangles already shifted into this control's coordinates.
        /// </summary>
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

        /// <summary>
        /// Unhooks the renderer events so cursor moves no longer reach a disposed control, then
        /// frees the string format.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                su.FrameCursorChanged -= su_FrameCursorChanged;
                su.FrameCursorChangedFromPreviewPlaying -= su_FrameCursorChanged;
                if (format != null)
                {
                    format.Dispose();
                    format = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
