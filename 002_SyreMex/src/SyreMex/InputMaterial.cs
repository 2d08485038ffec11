/*
 * A collapsible timeline row: clicking label1 switches it between a collapsed height (restHeight)
 * and an expanded height (extendHeight). The expanded area stacks property edit controls, then
 * other common controls, then an optional expression editor. Subclasses add children through
 * AddEditControl, which wires their history and height events and calls ReLayout to recompute
 * positions. Position, length, cursor, splitter and scale values set on the row are pushed down to
 * the property edit controls. Expression evaluation either runs the expression editor or snapshots
 * each control's property at an index into expProp. SaveMaterial and LoadMaterial carry keyframes
 * by property name, along with the expression text and its enabled flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Data;
using syreMex.Plugin.Property;
using syreMex.Expression;
using syreMex.History;
using syreMex.Properties;

namespace syreMex
{
    partial class InputMaterial : UserControl, ICommonControl, IExpressionItem
    {
        /// <summary>
        /// Backing delegate for the HeightChanged event; it is raised only through OnHeightChanged.
        /// </summary>
        private EventHandler heightChanged;
        public event EventHandler<HistoryEventArgs> HistoryRequest;
        protected TimelineTrack parentTrack;
        /// <summary>
        /// Property snapshot exposed through Properties. It starts empty and is replaced by
        /// PreLoadProperty or by the non-expression branch of Expression, with one entry per
        /// property control in list order.
        /// </summary>
        protected IEffectProperty[] expProp = new IEffectProperty[0];
        private ExpressionEditControl expression;
        /// <summary>
        /// restHeight is the collapsed height taken from the designer size; extendHeight is the
        /// height applied when expanded. code backs both ItemCode and TimelineCode.
        /// </summary>
        private int extendHeight, restHeight, length, pos, cursor, split, code, scale = 1;
        /// <summary>
        /// load is true while state is being restored, which makes the expression menu handler skip
        /// recording history. extended tracks the expanded state, and hide tracks whether child
        /// controls are hidden.
        /// </summary>
        private bool load = false, extended = false, enableExpression = false,hide = false;
        /// <summary>
        /// Tag given to the wrapped history entries built in _HistoryRequest.
        /// </summary>
        private HistoryType historyType;
        /// <summary>
        /// List order decides both the vertical stacking in ReLayout and the order of entries in
        /// expProp.
        /// </summary>
        private List<IPropertyEditControl> propertyControl = new List<IPropertyEditControl>();
        private List<ICommonControl> otherControl = new List<ICommonControl>();
        #region コンストラクタとかHistoryRequestとか

        /// <summary>
        /// host must also implement IExpressionHost, because the cast below throws otherwise.
        /// </summary>
        public InputMaterial(IHost host,TimelineTrack parent,HistoryType type)
        {
            InitializeComponent();
            this.historyType = type;
            this.parentTrack = parent;
            // Read after InitializeComponent so it picks up the designer height of 17.
            restHeight = this.Height;
            expression = new ExpressionEditControl((IExpressionHost)host);
            expression.HistoryRequest += new EventHandler<HistoryEventArgs>(_HistoryRequest);
            expression.ExtendMenu += new EventHandler(_HeightChanged);
            expression.Enter += new EventHandler(_Enter);
            // The editor sits to the right of the toggle icon. It is not added to Controls until
            // expressions are enabled.
            expression.Location = new Point(label1.Width, restHeight);
            // With no children yet, the expanded height equals the collapsed height.
            extendHeight = restHeight;
        }

        #endregion

        #region IExpressionItem メンバ

        public virtual String ItemName
        {
            get { return "InputMaterial"; }
        }

        public virtual int ItemCode
        {
            get { return code; }
        }

        public virtual int Turn
        {
            get { return 0; }
        }

        public virtual syreMex.Plugin.Interface.IEffectProperty[] Properties
        {
            get { return expProp; }
        }

        public virtual int Length
        {
            get { return length; }
            // Each assignment is forwarded to every property control, so controls added later only
            // receive the next assignment.
            set { length = value; for (int i = 0; i < propertyControl.Count; i++) { propertyControl[i].Length = value; } }
        }

        public virtual int Position
        {
            get { return pos; }
            set { pos = value; for (int i = 0; i < propertyControl.Count; i++) { propertyControl[i].Position = value; } }
        }

        public virtual int CursorPoint
        {
            get { return cursor; }
            set { cursor = value; for (int i = 0; i < propertyControl.Count; i++) { propertyControl[i].CursorPoint = value; } }
        }

        public virtual int SplitterDistance
        {
            get { return split; }
            // Children start to the right of label1, so they receive the distance minus its width;
            // for example, 200 with a 17-pixel icon gives 183.
            set { split = value; for (int i = 0; i < propertyControl.Count; i++) { propertyControl[i].SplitterDistance = value - label1.Width; }
                expression.SplitterDistance = value - label1.Width; }
        }

        public virtual int TimelineScale
        {
            get { return scale; }
            // Only controls implementing IScalingTimeline receive the scale; the others are
            // skipped.
            set { scale = value; for (int i = 0; i < propertyControl.Count; i++) { if (propertyControl[i] is IScalingTimeline) ((IScalingTimeline)propertyControl[i]).TimelineScale = value; } }
        }

        public virtual int TimelineCode
        {
            get { return code; }
            // This writes the same field that ItemCode returns.
            set { code = value; }
        }

        public virtual void Expression(syreMex.Plugin.Interface.ITimeline[] track, int index)
        {
            // Defaults to preloading, so the expression sees fresh property values for this index.
            Expression(track, index, true);
        }

        public virtual void Expression(syreMex.Plugin.Interface.ITimeline[] track, int index,bool preload)
        {
            // With expressions enabled, any ExpressionException is annotated with item and track
            // identity and shown in an error box rather than rethrown.
            if (enableExpression)
            {
                try
                {
                    if (preload) PreLoadProperty(index);
                    expression.Expression(track, this, index);
                }
                catch (ExpressionException e)
                {
                    e.ItemName = "TextAnimatorMaterial";
                    e.ItemCode = this.code;
                    e.TrackCode = parentTrack.TimelineCode;
                    e.TrackName = parentTrack.TimelineName;
                    MessageBox.Show("エクスプレッション評価中にエラーが発生しました。\r\n" +
                        "エラー: " + e.Exception.Message + "\r\n" +
                        "アイテム名: " + e.ItemName + "\r\n" +
                        "アイテムコード: " + e.ItemCode.ToString() + "\r\n" +
                        "トラック名: " + e.TrackName + "\r\n" +
                        "トラックのアイテムコード" + e.TrackCode.ToString(), "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // Without expressions, the result is just the raw property of each control at the
                // index, the same as PreLoadProperty.
                expProp = new IEffectProperty[this.propertyControl.Count];
                for (int i = 0; i < expProp.Length; i++)
                {
                    expProp[i] = this.propertyControl[i].GetProperty(index);
                }
            }
        }

        #endregion

        #region IControl メンバ

        public virtual void SynchronizeKeyFrame(int moved)
        {
            for (int i = 0; i < propertyControl.Count; i++)
            {
                // The move is forwarded only to controls that implement ISynchronizeKeyFrame and
                // have their Synchronize flag on.
                if (propertyControl[i] is ISynchronizeKeyFrame)
                {
                    ISynchronizeKeyFrame sync = (ISynchronizeKeyFrame)propertyControl[i];
                    if (sync.Synchronize)
                        sync.SynchronizeKeyFrame(moved);
                }
            }
        }

        public virtual void Add(Object o)
        {
        }

        /// <summary>
        /// Cut and Copy return an empty CopyData, and Paste rejects any data with an error message.
        /// </summary>
        public virtual CopyData Cut()
        {
            return new CopyData();
        }

        public virtual CopyData Copy()
        {
            return new CopyData();
        }

        public virtual void Paste(CopyData data)
        {
            MessageBox.Show("このトラックには該当のデータは貼り付けられません","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
        }

        public virtual void Delete()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void SelectAll()
        {
        }

        public virtual bool Selected
        {
            get { return false; }
        }

        #endregion

        #region IFile メンバ
        public virtual InputMaterialData SaveMaterial()
        {
            Dictionary<string,KeyFrame[]> property  = new Dictionary<string,KeyFrame[]>();
            for (int i = 0; i < propertyControl.Count; i++)
            {
                // Keyframes are keyed by PropertyName; two controls with the same name would make
                // Dictionary.Add throw.
                property.Add(propertyControl[i].PropertyName, propertyControl[i].GetKeyFrames());
            }
            return new InputMaterialData(enableExpression, expression.SaveExpression(), property);
        }

        public virtual void LoadMaterial(InputMaterialData data)
        {
            // load stays true for the whole restore.
            load = true;
            Dictionary<string,KeyFrame[]> property = data.Property;
            string[] names = new string[property.Count];
            property.Keys.CopyTo(names, 0);
            // Saved names with no matching control are ignored, controls without a saved entry
            // keep their keyframes, and the first control whose name matches wins.
            for (int i = 0; i < names.Length; i++)
            {
                for (int j = 0; j < propertyControl.Count; j++)
                {
                    if(propertyControl[j].PropertyName.Equals(names[i]))
                    {
                        propertyControl[j].SetKeyFrames(property[names[i]]);
                        break;
                    }
                }
            }
            // The expression text is loaded before the enable flag is applied.
            // ChangeEnableExpression then adds or removes the editor and recomputes the height.
            expression.LoadExpression(data.Expression);
            ChangeEnableExpression(data.EnableExpression);
            load = false;
        }

        #endregion

        #region IWinFormsControl メンバ

        public event EventHandler HeightChanged
        {
            add { heightChanged += value; }
            remove { heightChanged -= value; }
        }

        /// <summary>
        /// Text maps to the header caption in label2 instead of the control's own text.
        /// </summary>
        public override string Text
        {
            get
            {
                return label2.Text;
            }
            set
            {
                label2.Text = value;
            }
        }

        public bool EnableExpression
        {
            get { return enableExpression; }
            // The setter acts only on an actual change. It adjusts extendHeight by the editor's
            // height instead of re-measuring, and resizes and notifies only while expanded; it
            // records no history itself.
            set
            {
                if (enableExpression != value)
                {
                    enableExpression = value;
                    エクスプレッションを使用するXToolStripMenuItem.Checked = value;
                    if (value)
                    {
                        this.Controls.Add(expression);
                        expression.Visible = true;
                        extendHeight += expression.Height;
                    }
                    else
                    {
                        this.Controls.Remove(expression);
                        expression.Visible = false;
                        extendHeight -= expression.Height;
                    }
                    if (extended)
                    {
                        this.Height = extendHeight;
                        OnHeightChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool Extended
        {
            get { return extended; }
        }

        public TimelineTrack ParentTrack
        {
            get { return parentTrack; }
        }
        #endregion

        #region 使うためのメソッドとか

        /// <summary>
        /// Width of the toggle icon, which is the left offset of every child control.
        /// </summary>
        protected int LabelWidth
        {
            get { return label1.Width; }
        }

        protected void AddEditControl(IPropertyEditControl control)
        {
            // Property editors are cast to Control, so a non-Control implementation throws. They
            // share contextMenuStrip2, whose copy item identifies the editor through
            // SourceControl.
            control.HistoryRequest += new EventHandler<HistoryEventArgs>(_HistoryRequest);
            if (control is IExtendEvent)
            {
                ((IExtendEvent)control).ExtendMenu += new EventHandler(_HeightChanged);
            }
            Control c = (Control)control;
            c.ContextMenuStrip = this.contextMenuStrip2;
            c.Left = label1.Width;
            propertyControl.Add(control);
            this.Controls.Add(c);
            ReLayout();
        }

        protected void AddEditControl(ICommonControl control)
        {
            // Other common controls also forward key and focus events to this row. A change in
            // their height reruns _HeightChanged.
            control.HistoryRequest += new EventHandler<HistoryEventArgs>(_HistoryRequest);
            control.HeightChanged += new EventHandler(_HeightChanged);
            Control c = (Control)control;
            c.KeyDown += new KeyEventHandler(_KeyDown);
            c.KeyUp += new KeyEventHandler(_KeyUp);
            c.Enter += new EventHandler(_Enter);
            c.Left = label1.Width;
            otherControl.Add(control);
            this.Controls.Add(c);
            ReLayout();
        }

        /// <summary>
        /// Lets subclasses suppress history recording from the expression menu during their own
        /// restores.
        /// </summary>
        protected void SetLoad(bool state)
        {
            load = state;
        }

        #endregion

        //全部のコントロールの位置の更新と、extendHeightの再計算
        private void ReLayout()
        {
            this.SuspendLayout();
            // For example, with restHeight 17 and property controls 20 and 30 tall, the tops
            // become 17 and 37, the editor top becomes 67, and extendHeight is 67 plus the editor
            // height if enabled. The row's own Height is not changed here.
            extendHeight = restHeight;
            for (int i = 0; i < propertyControl.Count; i++)
            {
                Control c = (Control)propertyControl[i];
                c.Top = extendHeight;
                extendHeight += c.Height;
            }
            for (int i = 0; i < otherControl.Count; i++)
            {
                Control c = (Control)otherControl[i];
                c.Top = extendHeight;
                extendHeight += c.Height;
            }
            // The editor is positioned even while disabled, so enabling it later only needs its
            // height added.
            expression.Top = extendHeight;
            if (enableExpression) extendHeight += expression.Height;
            this.ResumeLayout();
        }

        /// <summary>
        /// Called before an expression runs, so that Properties holds each control's value at the
        /// index.
        /// </summary>
        protected void PreLoadProperty(int index)
        {
            expProp = new IEffectProperty[propertyControl.Count];
            for (int i = 0; i < expProp.Length; i++)
            {
                expProp[i] = propertyControl[i].GetProperty(index);
            }
        }

        /// <summary>
        /// Used both by LoadMaterial and by the undo/redo entries from the menu handler. Unlike the
        /// EnableExpression setter, it re-measures extendHeight through _HeightChanged instead of
        /// adding or subtracting.
        /// </summary>
        private void ChangeEnableExpression(bool en)
        {
            load = true;
            エクスプレッションを使用するXToolStripMenuItem.Checked = en;
            enableExpression = en;
            if (en)
            {
                this.Controls.Add(expression);
            }
            else
            {
                this.Controls.Remove(expression);
            }
            _HeightChanged(this, EventArgs.Empty);
            load = false;
        }

        #region override

        /// <summary>
        /// Raised only when a subscriber exists; the parent track relies on it to relayout rows
        /// after a height change.
        /// </summary>
        private void OnHeightChanged(object sender, EventArgs e)
        {
            if (heightChanged != null) heightChanged(sender, e);
        }

        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (HistoryRequest != null) HistoryRequest(sender, e);
        }

        #endregion

        #region イベントとか

        private void InputMaterial_ClientSizeChanged(object sender, EventArgs e)
        {
            // Children span the row width minus the icon; for example, 301 − 17 = 284, which
            // matches label2's designer width.
            int width = this.Width - label1.Width;
            label2.Width = expression.Width = width;
            for (int i = 0; i < propertyControl.Count; i++)
            {
                ((Control)propertyControl[i]).Width = width;
            }
            for (int i = 0; i < otherControl.Count; i++)
            {
                ((Control)otherControl[i]).Width = width;
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // The expand state and the icon image flip together, and HeightChanged is raised on
            // every toggle.
            extended = !extended;
            if (extended)
            {
                label1.Image = Resources.e2;
                this.Height = extendHeight;
            }
            else
            {
                label1.Image = Resources.e1;
                this.Height = restHeight;
            }
            OnHeightChanged(this, EventArgs.Empty);
        }

        private void _KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        private void _KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        /// <summary>
        /// Focus entering any child is reported as entering this row, with SelectEnterEventArgs.
        /// </summary>
        private void _Enter(object sender, EventArgs e)
        {
            this.OnEnter(new SelectEnterEventArgs());
        }

        private void _HistoryRequest(object sender, HistoryEventArgs e)
        {
            // Expression-item histories are wrapped in a dual entry whose undo calls the inner
            // Undo and whose redo calls the inner Redo, tagged with this row's historyType. All
            // other entries pass through unchanged.
            if (e.History != null && e.History.Type == HistoryType.ExpressionItemType)
            {
                HistoryRange range = HistoryFactory.MakeDual(
                    (Delegate)(new Action<IHistory>((history) => { history.Undo(); })),
                    (Delegate)(new Action<IHistory>((history) => { history.Redo(); })),
                    new object[] { e.History }, new object[] { e.History }, this.historyType);
                OnHistoryRequest(sender, range);
            }
            else
            {
                OnHistoryRequest(sender, e);
            }
        }

        private void _HeightChanged(object sender, EventArgs e)
        {
            // Applies hide to every child. Only the editor is repositioned here; child tops stay
            // as ReLayout left them.
            for (int i = 0; i < propertyControl.Count; i++)
            {
                ((Control)propertyControl[i]).Visible = !hide;
            }
            for (int i = 0; i < otherControl.Count; i++)
            {
                ((Control)otherControl[i]).Visible = !hide;
            }
            if (!hide)
            {
                // The editor goes below the last other control if any exist, otherwise below the
                // last property control. This needs at least one child when not hidden, or the
                // index is −1.
                if(otherControl.Count > 0) expression.Top = ((Control)otherControl[otherControl.Count - 1]).Top + ((Control)otherControl[otherControl.Count - 1]).Height;
                else expression.Top = ((Control)propertyControl[propertyControl.Count - 1]).Top + ((Control)propertyControl[propertyControl.Count - 1]).Height;
            }
            else
            {
                // When hidden, the editor moves up directly under the header.
                expression.Top = restHeight;
            }
            if (enableExpression)
            {
                // extendHeight is the editor's bottom when enabled, otherwise its top, which is
                // where the visible content ends.
                extendHeight = expression.Top + expression.Height;
            }
            else
            {
                extendHeight = expression.Top;
            }
            if (extended)
            {
                this.Height = extendHeight;
                OnHeightChanged(sender, EventArgs.Empty);
            }
        }

        private void エクスプレッションを使用するXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked before Click, so Checked holds the new
            // state. Undo replays the opposite value and redo replays the new value, both through
            // ChangeEnableExpression.
            if (!load)
            {
                ChangeEnableExpression(エクスプレッションを使用するXToolStripMenuItem.Checked);
                OnHistoryRequest(this, HistoryFactory.MakeSingle(
                    new Action<bool>(ChangeEnableExpression), 
                    new object[]{!エクスプレッションを使用するXToolStripMenuItem.Checked}, 
                    new object[]{エクスプレッションを使用するXToolStripMenuItem.Checked }, 
                    HistoryType.CheckBoxType));
            }
        }

        private void プロパティを隠すPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The hide toggle is not recorded in history.
            hide = プロパティを隠すPToolStripMenuItem.Checked;
            _HeightChanged(this, EventArgs.Empty);
        }

        //エクスプレッションにコピー
        private void エクスプレッションにコピーPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SourceControl is the property editor that was right-clicked, since only property
            // editors get this menu. The editor inserts a call that reads that property by its
            // name.
            expression.AddExpressionCode("ExpressionUtils.GetProperty(Property.ThisProperty, \"" + ((IPropertyEditControl)((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl).PropertyName + "\");");
        }

        #endregion
    }
}
