/*
 * Shows one addable property as a collapsible header row, with one child
 * PropertyEditControlCollection row per property set that an IAddablePropertyManager holds. The
 * manager holds the sets: RefreshControl compares its sets with controlDictionary by PropertyCode,
 * creates or disposes children, and sorts the controls list by the manager's turn order. That sync
 * runs on construction, on the manager's layout event and after a load. The add menu in the
 * header, the shared child context menu, drag reordering and the clipboard commands change the
 * manager and then raise HistoryRequest with replay actions built from saved set data or turn
 * maps. Drawing and mouse events from an outer RenderablePanel go to the child under the pointer,
 * with Y shifted by the header height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Utils;
using NiVE2.Utils.History;


namespace NiVE2 {
    internal partial class AddablePropertyEditControlCollection
        : UserControl, IPropertyEditControl, IUsePropertyControl, IRenderableControl, ITurnChangeableControl, ICommonControl {

        #region private フィールド

        /// <summary>
        /// Vertical offset of the expand arrow images, centring them in the header: (restHeight -
        /// ExtendClose.Height) * 0.5, truncated by the int cast; with the designer's 19-pixel
        /// height and, say, a 9-pixel image this gives 5.
        /// </summary>
        private readonly int ArrowImageTop;
        /// <summary>
        /// Top of the 15x15 add button drawn beside the splitter, centred as a 16-pixel box: (19 -
        /// 16) * 0.5 = 1.5, truncated to 1 with the designer height.
        /// </summary>
        private readonly int PropertySwitchTop;

        /// <summary>
        /// Value that both LabelName and PropertyName return; it starts as the addable property's
        /// PropertyName.
        /// </summary>
        private string name = "";
        /// <summary>
        /// Text that OnPaint draws in the header, taken from the edit control's LabelName in the
        /// constructor.
        /// </summary>
        private string labelName = "";
        private int turn;
        /// <summary>
        /// Splitter x position in this control's coordinates; children receive it shifted left by
        /// the panel's Left.
        /// </summary>
        private int split;
        /// <summary>
        /// Height of the header row alone, read right after InitializeComponent (19 with the
        /// designer size); when expanded, the control's height is this plus the panel height.
        /// </summary>
        private int restHeight;
        /// <summary>
        /// Whether the child rows are shown; changed through the Extended property.
        /// </summary>
        private bool extended;
        private bool selected;
        /// <summary>
        /// True between the edit control's StartLoadProperty and EndLoadProperty; while set, child
        /// refresh requests are not passed upward.
        /// </summary>
        private bool load;
        /// <summary>
        /// Drag-reorder flag: set by a left press that leaves the pressed child selected, cleared
        /// by the next mouse up on a child.
        /// </summary>
        private bool click;
        /// <summary>
        /// Y of that press in the child's coordinates; control_MouseMove measures drag distance
        /// from it.
        /// </summary>
        private int sy;

        private ScalableControlRenderer su;
        /// <summary>
        /// Selection tracker handed to every child and told which property was selected last.
        /// </summary>
        private LastSelectObject last;

        /// <summary>
        /// Label format, disposed in Dispose.
        /// </summary>
        private StringFormat format;

        private ILayerProperty layer;
        private IPropertyEditControl parentControl;
        /// <summary>
        /// Child that got the last forwarded mouse event; FireMouseMove and FireMouseUp keep
        /// sending to it while a button is reported.
        /// </summary>
        private PropertyEditControlCollection prevEventControl;
        /// <summary>
        /// Children in the manager's turn order after each RefreshControl; rendering, hit testing
        /// and separator drawing walk this list top to bottom to work out y offsets.
        /// </summary>
        private List<PropertyEditControlCollection> controls;
        /// <summary>
        /// Turn of every child by PropertyCode, taken when a drag starts; control_MouseUp compares
        /// against it and stores it as the earlier state in history.
        /// </summary>
        private ReadOnlyDictionary<int, int> old;
        /// <summary>
        /// Child for each PropertyCode; RefreshControl, AddProperty and RemoveProperty keep it in
        /// step with the controls list.
        /// </summary>
        private Dictionary<int, PropertyEditControlCollection> controlDictionary;

        private AddablePropertyEditControl addableControl;
        private AddablePropertyBase addable;
        private IAddablePropertyManager manager;

        /// <summary>
        /// Child the shared context menu was opened on, or null if it opened elsewhere; set in
        /// menu_Opening.
        /// </summary>
        private PropertyEditControlCollection lastShowMenuControl;

        /// <summary>
        /// Menu opened by the header's add button, listing creatable property types and, when
        /// presets exist, preset names.
        /// </summary>
        private ContextMenuStrip addMenu;
        /// <summary>
        /// Context menu shared by all children, for clipboard, delete, duplicate, move and
        /// save-as-preset commands.
        /// </summary>
        private ContextMenuStrip menu;

        #endregion

        #region コンストラクタ
        /// <summary>
        /// Takes everything from the edit control, builds both menus, subscribes to the manager and
        /// to the load events, builds the children through RefreshControl, and fixes the image
        /// offsets from the header height last.
        /// </summary>
        public AddablePropertyEditControlCollection(AddablePropertyEditControl propertyEditControl, ScalableControlRenderer scRender, LastSelectObject lastSelect, ILayerProperty parentLayer) {
            this.InitializeComponent();

            this.su = scRender;
            this.last = lastSelect;
            this.layer = parentLayer;

            // Read before any child exists, so it holds the header height only.
            this.restHeight = this.Height;

            this.addableControl = propertyEditControl;
            this.addable = propertyEditControl.AddableProperty;
            this.name = this.addable.PropertyName;
            this.labelName = propertyEditControl.LabelName;
            // The cast throws InvalidCastException if the edit control's Manager is not an
            // IAddablePropertyManager.
            this.manager = (IAddablePropertyManager) propertyEditControl.Manager;

            // NoWrap with LineLimit keeps the label on one line; Character trimming cuts it at the
            // last character that fits.
            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            this.format.Trimming = StringTrimming.Character;

            this.controls = new List<PropertyEditControlCollection>();
            this.controlDictionary = new Dictionary<int, PropertyEditControlCollection>();

            this.addMenu = new ContextMenuStrip();
            {
                Type[] types = this.addable.PropertyTypes;
                String[] presets = this.addable.PropertyPreset;

                // With presets the menu gets two submenus, one for types and one for preset names;
                // without, types are listed at the top level. An instance of each type is created
                // here only to read its PropertyName for the caption.
                if (presets != null) {
                    ToolStripMenuItem propItem = new ToolStripMenuItem("プロパティ");
                    ToolStripMenuItem presetItem = new ToolStripMenuItem("プリセット");

                    for (int i = 0; i < types.Length; i++) {
                        PropertySetBase prop = this.addable.CreateProperty(types[i]);
                        ToolStripMenuItem item = new ToolStripMenuItem(prop.PropertyName);

                        // propertyItem_Click creates a new set of the Type stored in Tag.
                        item.Tag = types[i];
                        item.Click += this.propertyItem_Click;

                        propItem.DropDownItems.Add(item);
                    }

                    for (int i = 0; i < presets.Length; i++) {
                        ToolStripMenuItem item = new ToolStripMenuItem(presets[i]);

                        // presetItem_Click passes the preset name stored in Tag to
                        // GetPropertyPreset.
                        item.Tag = presets[i];
                        item.Click += this.presetItem_Click;

                        presetItem.DropDownItems.Add(item);
                    }

                    this.addMenu.Items.Add(propItem);
                    this.addMenu.Items.Add(presetItem);
                } else {
                    for (int i = 0; i < types.Length; i++) {
                        PropertySetBase prop = this.addable.CreateProperty(types[i]);
                        ToolStripMenuItem item = new ToolStripMenuItem(prop.PropertyName);

                        item.Tag = types[i];
                        item.Click += this.propertyItem_Click;

                        this.addMenu.Items.Add(item);
                    }
                }
            }

            // Removed again in Dispose; each manager layout change then rebuilds the children
            // through RefreshControl(true).
            this.manager.PropertySetLayoutChanged += this.manager_PropertySetLayoutChanged;

            this.menu = new ContextMenuStrip();
            {
                // Opening records which child the menu belongs to before any item handler can run.
                this.menu.Opening += this.menu_Opening;

                ToolStripMenuItem cutItem = new ToolStripMenuItem("切り取り(&T)");
                ToolStripMenuItem copyItem = new ToolStripMenuItem("コピー(&C)");
                ToolStripMenuItem pasteItem = new ToolStripMenuItem("貼り付け(&P)");
                ToolStripMenuItem removeItem = new ToolStripMenuItem("削除(&E)");
                ToolStripMenuItem cloneItem = new ToolStripMenuItem("複製(&D)");
                ToolStripMenuItem upItem = new ToolStripMenuItem("上に移動(&U)");
                ToolStripMenuItem downItem = new ToolStripMenuItem("下に移動(&B)");
                ToolStripMenuItem presetItem = new ToolStripMenuItem("プリセットとして保存(&S)");

                cutItem.Click += this.切り取りTToolStripMenuItem_Click;
                copyItem.Click += this.コピーCToolStripMenuItem_Click;
                pasteItem.Click += this.貼り付けPToolStripMenuItem_Click;
                removeItem.Click += this.削除EToolStripMenuItem_Click;
                cloneItem.Click += this.複製DToolStripMenuItem_Click;
                upItem.Click += this.上に移動UToolStripMenuItem_Click;
                downItem.Click += this.下に移動BToolStripMenuItem_Click;
                presetItem.Click += this.プリセットとして保存SToolStripMenuItem_Click;

                this.menu.Items.AddRange(
                    new ToolStripItem[] {
                        cutItem,
                        copyItem,
                        pasteItem,
                        removeItem,
                        cloneItem,
                        new ToolStripSeparator(),
                        upItem,
                        downItem,
                        new ToolStripSeparator(),
                        presetItem
                    }
                );
            }

            // These events toggle the load flag; the end event also does one full refresh.
            propertyEditControl.StartLoadProperty += this.propertyEditControl_StartLoadProperty;
            propertyEditControl.EndLoadProperty += this.propertyEditControl_EndLoadProperty;

            // Builds the first children without a refresh request, since no outside code can have
            // subscribed to RefreshRequest yet.
            this.RefreshControl(false);

            // Both offsets use restHeight, so later changes to the control's height do not move
            // the images.
            this.ArrowImageTop = (int) ((this.restHeight - ResourcesHelper.ExtendClose.Height) * 0.5);
            this.PropertySwitchTop = (int) ((this.restHeight - 16) * 0.5);
        }
        #endregion

        #region プロパティ

        public bool Extended {
            get { return this.extended; }
            // Setting a new value shows or hides the panel and every child, relayouts, sets the
            // height to header plus panel when open or header alone when closed, raises
            // HeightChanged so the owner can re-stack rows, and repaints only the 19x19 arrow
            // cell. Setting the current value does nothing.
            set {
                if (this.extended != value) {
                    this.extended = value;
                    this.turnChangeablePanel1.Visible = value;
                    for (int i = 0; i < this.controls.Count; i++) this.controls[i].Visible = value;
                    this.turnChangeablePanel1.ReLayout();
                    if (value) {
                        this.Height = this.restHeight + this.turnChangeablePanel1.Height;
                    } else {
                        this.Height = this.restHeight;
                    }
                    this.OnHeightChanged();
                    this.Invalidate(new Rectangle(0, 0, 19, 19));
                    this.Update();
                }
            }
        }

        #endregion

        #region IPropertyEditControl メンバ

        public string LabelName {
            get {
                return this.name;
            }
            // Both getter and setter use the name field; a change repaints the header strip from x
            // = 20 to the right edge.
            set {
                if (!this.name.Equals(value)) {
                    this.name = value;
                    this.Invalidate(new Rectangle(20, 0, this.Width - 20, 19));
                    this.Update();
                }
            }
        }

        public string PropertyName {
            get { return this.name; }
        }

        public IPropertyEditControl ParentControl {
            get { return this.parentControl; }
            set { this.parentControl = value; }
        }

        /// <summary>
        /// Runtime type of the addable property itself, not of any child set.
        /// </summary>
        public Type PropertyType {
            get { return this.addable.GetType(); }
        }

        /// <summary>
        /// Children live inside the panel, so they get the value minus the panel's Left: with the
        /// designer Left of 19, 150 becomes 131. The header is repainted even when the value is
        /// unchanged.
        /// </summary>
        public int SplitterDistance {
            get { return this.split; }
            set {
                this.split = value;
                for (int i = 0; i < this.controls.Count; i++) this.controls[i].SplitterDistance = value - this.turnChangeablePanel1.Left;
                this.Invalidate(new Rectangle(0, 0, this.Width, this.restHeight));
                this.Update();
            }
        }

        public Control Control {
            get { return this; }
        }

        public event EventHandler RealtimePropertyChange;

        public event EventHandler SelectKeyFrameChanged;

        public event EventHandler SelectPropertyChanged;

        #region method

        /// <summary>
        /// Passes the call to every child.
        /// </summary>
        public void ChangeProperty() {
            for (int i = 0; i < this.controls.Count; i++) {
                this.controls[i].ChangeProperty();
            }
        }

        /// <summary>
        /// Draws the line under the header at y + restHeight - 1, one pixel lower when this control
        /// has a parent, and when expanded lets each child draw its own lines, moving down by each
        /// child's height. Example: y 0, header 19, no parent → line at 18; after a 40-pixel child
        /// the next child gets 58.
        /// </summary>
        public void DrawSeparateControlLine(Graphics g, int y, int width) {
            int lineY = y + this.restHeight - 1;

            if (this.parentControl != null) {
                lineY++;
            }

            g.DrawLine(SystemPens.ControlLightLight, 0, lineY, width, lineY);

            if (this.extended) {
                for (int i = 0; i < this.controls.Count; i++) {
                    this.controls[i].DrawSeparateControlLine(g, lineY, width);
                    lineY += this.controls[i].Height;
                }
            }
        }

        #endregion

        #endregion

        #region IRenderableControl メンバ

        /// <summary>
        /// True if any child needs drawing even when scrolled out of view.
        /// </summary>
        public bool ForceRendering {
            get { return this.controls.Exists(x => x.ForceRendering); }
        }

        /// <summary>
        /// True if any child wants mouse events forwarded to it.
        /// </summary>
        public bool FireMouseEvent {
            get { return this.controls.Exists(x => x.FireMouseEvent); }
        }

        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        #region method

        /// <summary>
        /// When expanded, draws visible children starting at y + restHeight. A child is drawn if it
        /// overlaps the parent's 0..Height range or forces rendering; hidden children do not
        /// advance top. Example: y -30, header 19 → first child top -11; with height 40 its bottom
        /// is 29 &gt; 0, so it is drawn.
        /// </summary>
        public void RenderControl(Graphics g, int y, RenderablePanel parent) {
            if (this.extended) {
                int top = y + this.restHeight;
                for (int i = 0; i < this.controls.Count; i++) {
                    if (this.controls[i].Visible) {
                        int bottom = top + this.controls[i].Height;

                        if (top < parent.Height && bottom > 0 || this.controls[i].ForceRendering) {
                            this.controls[i].RenderControl(g, top, parent);
                        }

                        top = bottom;
                    }
                }
            }

            // The header's bottom line is drawn in every case, expanded or not.
            g.DrawLine(SystemPens.ControlLightLight, 0, this.restHeight - 1 + y, parent.Width, this.restHeight - 1 + y);
        }

        /// <summary>
        /// Hit-tests the children below the header and forwards the press in the found child's own
        /// coordinates. Bounds are strict, so a point exactly on a child's top or bottom edge finds
        /// nothing, and only children with FireMouseEvent count. Example: header 19, heights 30 and
        /// 40, point.Y 60 → relTop 41, which lies in 30..70, so the second child gets Y 11.
        /// </summary>
        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (this.extended) {
                int relTop = point.Y - this.restHeight;
                int top = 0;
                PropertyEditControlCollection find = null;
                for (int i = 0; i < this.controls.Count; i++) {
                    int bottom = top + this.controls[i].Height;

                    if (relTop > top && bottom > relTop && this.controls[i].FireMouseEvent) {
                        find = this.controls[i];
                        relTop -= top;

                        break;
                    }
                    top = bottom;
                }

                // A new target resets any cursor the earlier child set and becomes the target for
                // later move and up events; a miss stores null.
                if (find != this.prevEventControl) {
                    this.Cursor = Cursors.Default;
                    this.prevEventControl = find;
                }

                if (find != null) {
                    find.FireMouseDown(new Point(point.X, relTop), buttons, parent);
                }
            }
        }

        /// <summary>
        /// With a button reported and a previous target, the move goes to that target even after
        /// the pointer leaves it, so a drag stays with one child; the offset is the sum of the
        /// heights of the children before it in the list. If it is no longer in the list, IndexOf
        /// gives -1 and the offset stays 0. Otherwise it hit-tests as FireMouseDown does.
        /// </summary>
        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (this.extended) {
                int absTop = point.Y - this.restHeight;
                int top = 0;

                if (buttons != MouseButtons.None && this.prevEventControl != null) {
                    int index = this.controls.IndexOf(this.prevEventControl);
                    for (int i = 0; i < index; i++) {
                        top += this.controls[i].Height;
                    }
                    this.prevEventControl.FireMouseMove(new Point(point.X, absTop - top), buttons, parent);
                } else {
                    PropertyEditControlCollection find = null;
                    for (int i = 0; i < this.controls.Count; i++) {
                        int bottom = top + this.controls[i].Height;

                        if (absTop > top && bottom > absTop && this.controls[i].FireMouseEvent) {
                            find = this.controls[i];
                            absTop -= top;

                            break;
                        }
                        top = bottom;
                    }

                    if (find != this.prevEventControl) {
                        this.Cursor = Cursors.Default;
                        this.prevEventControl = find;
                    }

                    if (find != null) {
                        find.FireMouseMove(new Point(point.X, absTop), buttons, parent);
                    }
                }
            }
        }

        /// <summary>
        /// Same routing as FireMouseMove: to the earlier target when buttons are reported and one
        /// is set, else by hit test.
        /// </summary>
        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (this.extended) {
                int absTop = point.Y - this.restHeight;
                int top = 0;

                if (buttons != MouseButtons.None && this.prevEventControl != null) {
                    int index = this.controls.IndexOf(this.prevEventControl);
                    for (int i = 0; i < index; i++) {
                        top += this.controls[i].Height;
                    }
                    this.prevEventControl.FireMouseUp(new Point(point.X, absTop - top), buttons, parent);
                } else {
                    PropertyEditControlCollection find = null;
                    for (int i = 0; i < this.controls.Count; i++) {
                        int bottom = top + this.controls[i].Height;

                        if (absTop > top && bottom > absTop && this.controls[i].FireMouseEvent) {
                            find = this.controls[i];
                            absTop -= top;

                            break;
                        }
                        top = bottom;
                    }

                    if (find != this.prevEventControl) {
                        this.Cursor = Cursors.Default;
                        this.prevEventControl = find;
                    }

                    if (find != null) {
                        find.FireMouseUp(new Point(point.X, absTop), buttons, parent);
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests as FireMouseDown does but leaves the cursor and the remembered target
        /// untouched.
        /// </summary>
        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (this.extended) {
                int relTop = point.Y - this.restHeight;
                int top = 0;
                PropertyEditControlCollection find = null;
                for (int i = 0; i < this.controls.Count; i++) {
                    int bottom = top + this.controls[i].Height;

                    if (relTop > top && bottom > relTop && this.controls[i].FireMouseEvent) {
                        find = this.controls[i];
                        relTop -= top;

                        break;
                    }
                    top = bottom;
                }

                if (find != null) {
                    find.FireMouseDoubleClick(new Point(point.X, relTop), buttons, parent);
                }
            }
        }

        #endregion

        #endregion

        #region ITurnChangeableControl メンバ

        public int Turn {
            get { return this.turn; }
            set { this.turn = value; }
        }

        /// <summary>
        /// Header height alone, whether or not the control is expanded.
        /// </summary>
        public int RestoreHeight {
            get { return this.restHeight; }
        }

        public bool Selected {
            get { return this.selected; }
            // A change repaints the header; setting false also clears the children's selection
            // every time, even when it was already false.
            set {
                if (this.selected != value) {
                    this.selected = value;
                    this.Invalidate(new Rectangle(0, 0, this.Width, this.restHeight));
                    this.Update();
                }
                if (!value) {
                    this.turnChangeablePanel1.RemoveSelectAll();
                }
            }
        }

        public event EventHandler TurnChanged;

        public event EventHandler HeightChanged;

        #endregion

        public event EventHandler<HistoryEventArgs> HistoryRequest;

        /// <summary>
        /// Saves each selected child's set through the manager and deep-copies it, so later edits
        /// to the live sets do not reach the copy. An empty selection yields an empty Property
        /// CopyData.
        /// </summary>
        public CopyData CopyProperty() {
            PropertyEditControlCollection[] property = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();

            object[] data = new object[property.Length];
            for (int i = 0; i < property.Length; i++) {
                data[i] = DataController.DeepCopy(this.manager.SavePropertySet(property[i].PropertySet.PropertyCode));
            }

            return new CopyData(data, ObjectType.Property);
        }

        /// <summary>
        /// For each selected child, saves a deep copy of its set and removes it at once through
        /// RemoveProperty, which also disposes the child. The codes are kept because the history
        /// needs them to remove the sets again.
        /// </summary>
        public CopyData CutProperty() {
            PropertyEditControlCollection[] property = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();

            object[] data = new object[property.Length];
            int[] codes = new int[property.Length];
            for (int i = 0; i < property.Length; i++) {
                codes[i] = property[i].PropertySet.PropertyCode;
                data[i] = DataController.DeepCopy(this.manager.SavePropertySet(codes[i]));

                // プロパティを削除
                this.RemoveProperty(property[i].PropertySet);
            }

            // The action that reloads saved data is paired with data and the one that removes by
            // code with codes; both wrap their work in the manager's StartLoad/EndLoad.
            Action<object[]> loadInUse = x => {
                this.manager.StartLoad();

                for (int i = 0; i < x.Length; i++) {
                    this.manager.LoadPropertySet(x[i]);
                }

                this.manager.EndLoad();
            };
            Action<int[]> removeInUse = x => {
                this.manager.StartLoad();

                for (int i = 0; i < x.Length; i++) {
                    this.manager.RemoveProperty(x[i]);
                }

                this.manager.EndLoad();
            };

            // 履歴を作成
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(loadInUse, removeInUse, new object[] { data }, new object[] { codes }),
                HistoryMessage.ChangeProperty
            ));

            // The same data array goes into the history and into the returned CopyData.
            return new CopyData(data, ObjectType.Property);
        }

        /// <summary>
        /// Throws InvalidCastException if data.Data is not an object array. All items load in one
        /// StartLoad/EndLoad bracket; a returned code of 0 counts as not loaded and is skipped.
        /// Each new set is saved again after loading, so replay restores it as it stands now.
        /// Unlike AddProperty, no child is created here and events are not suppressed.
        /// </summary>
        public void PasteProperty(CopyData data) {
            object[] datas = (object[]) data.Data;

            if (datas.Length > 0) {
                List<int> codes = new List<int>();
                List<object> data2 = new List<object>();

                this.manager.StartLoad();
                for (int i = 0; i < datas.Length; i++) {
                    int code = this.manager.LoadPropertySet(datas[i]);
                    if (code != 0) {
                        codes.Add(code);
                        data2.Add(this.manager.SavePropertySet(code));
                    }
                }
                this.manager.EndLoad();

                // No history when nothing loaded; otherwise removal by the new codes is paired
                // with reloading of the re-saved data.
                if (codes.Count > 0) {
                    Action<int[]> removeInUse = x => {
                        this.manager.StartLoad();

                        for (int i = 0; i < x.Length; i++) {
                            this.manager.RemoveProperty(x[i]);
                        }

                        this.manager.EndLoad();
                    };
                    Action<object[]> loadInUse = x => {
                        this.manager.StartLoad();

                        for (int i = 0; i < x.Length; i++) {
                            this.manager.LoadPropertySet(x[i]);
                        }

                        this.manager.EndLoad();
                    };

                    // 履歴を作成
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { codes.ToArray() }, new object[] { data2.ToArray() }),
                        HistoryMessage.ChangeProperty
                    ));
                }
            }
        }

        /// <summary>
        /// Duplicates the selection through the save/load path, so the history entry comes from
        /// PasteProperty; the clipboard is not touched.
        /// </summary>
        public void CloneProperty() {
            PasteProperty(CopyProperty());
        }

        /// <summary>
        /// Same as CutProperty except that the saved data is not deep-copied and nothing is
        /// returned.
        /// </summary>
        public void DeleteProperty() {
            PropertyEditControlCollection[] property = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();

            int[] codes = new int[property.Length];
            object[] datas = new object[property.Length];

            for (int i = 0; i < property.Length; i++) {
                codes[i] = property[i].PropertySet.PropertyCode;
                datas[i] = this.manager.SavePropertySet(codes[i]);

                // プロパティを削除
                this.RemoveProperty(property[i].PropertySet);
            }

            Action<object[]> loadInUse = x => {
                this.manager.StartLoad();

                for (int i = 0; i < x.Length; i++) {
                    this.manager.LoadPropertySet(x[i]);
                }

                this.manager.EndLoad();
            };
            Action<int[]> removeInUse = x => {
                this.manager.StartLoad();

                for (int i = 0; i < x.Length; i++) {
                    this.manager.RemoveProperty(x[i]);
                }

                this.manager.EndLoad();
            };

            // 履歴を作成
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(loadInUse, removeInUse, new object[] { datas }, new object[] { codes }),
                HistoryMessage.ChangeProperty
            ));
        }

        /// <summary>
        /// Syncs children with manager.GetPropertySet() by PropertyCode. difference starts as every
        /// known child; codes still present are removed from it and blanked in the array, leaving
        /// stale children in difference and only new sets in the array. Example: children 1, 2, 3
        /// and manager sets 2, 3, 4 → child 1 is disposed and a child for 4 is created. Existing
        /// children keep their instances and state.
        /// </summary>
        public void RefreshControl(bool fireRefreshRequest) {
            this.turnChangeablePanel1.SuspendLayout();

            PropertySetBase[] property = this.manager.GetPropertySet();

            Dictionary<int, PropertyEditControlCollection> difference = new Dictionary<int, PropertyEditControlCollection>(this.controlDictionary);

            for (int i = 0; i < property.Length; i++) {
                if (this.controlDictionary.ContainsKey(property[i].PropertyCode)) {
                    difference.Remove(property[i].PropertyCode);
                    property[i] = null;
                }
            }

            // Stale children are unhooked, taken off the panel and disposed.
            if (difference.Count > 0) {
                int[] codes = new int[difference.Count];

                difference.Keys.CopyTo(codes, 0);
                for (int i = 0; i < codes.Length; i++) {
                    PropertyEditControlCollection remove = this.controlDictionary[codes[i]];
                    this.controlDictionary.Remove(codes[i]);
                    this.RemoveControl(remove);
                    remove.Dispose();
                }
            }

            for (int i = 0; i < property.Length; i++) {
                if (property[i] != null) {
                    // New children take their Turn from the property set; existing children are
                    // not updated here.
                    int turn = property[i].Turn;
                    PropertyEditControlCollection create = this.CreateCollection(property[i]);
                    this.controlDictionary.Add(property[i].PropertyCode, create);
                    this.AddControl(create);
                    create.Turn = turn;
                }
            }

            this.turnChangeablePanel1.ResumeLayout();

            // Sorts by the manager's current turn, so that the y offsets computed by walking the
            // list follow turn order.
            this.controls.Sort((x, y) => {
                return this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode));
            });

            if (fireRefreshRequest) {
                // Asks the owner to repaint this control's full height.
                this.OnRefreshRequest(this, new Rectangle(0, 0, -1, this.Height));
            }
        }

        /// <summary>
        /// The manager add runs while this control is registered through AddSuppressFireEvent, and
        /// the child is then created and added here directly rather than through RefreshControl.
        /// Dictionary.Add throws if a child already has this PropertyCode.
        /// </summary>
        private void AddProperty(PropertySetBase property) {
            this.manager.AddSuppressFireEvent(this); // さっさと帰れ

            this.manager.AddProperty(property, true);

            this.manager.RemoveSuppressFireEvent(this);

            PropertyEditControlCollection control = this.CreateCollection(property);

            this.controlDictionary.Add(property.PropertyCode, control);
            this.AddControl(control);
        }

        /// <summary>
        /// Throws KeyNotFoundException if no child has this code. The child is detached and
        /// disposed before the manager removes the set, all while this control is registered for
        /// suppression.
        /// </summary>
        private void RemoveProperty(PropertySetBase property) {
            PropertyEditControlCollection control = this.controlDictionary[property.PropertyCode];

            this.manager.AddSuppressFireEvent(this); // さっさと帰れ

            this.controlDictionary.Remove(property.PropertyCode);
            this.RemoveControl(control);
            control.Dispose();

            this.manager.RemoveProperty(property);

            this.manager.RemoveSuppressFireEvent(this);
        }

        /// <summary>
        /// Links the child to this control: parent, splitter shifted by the panel's Left, every
        /// event handler, the shared context menu and a first ChangeProperty. It is appended to the
        /// list, whose order stays by append until RefreshControl sorts it; the height changes only
        /// while expanded. Every handler hooked here is unhooked in RemoveControl, so keep the two
        /// in step.
        /// </summary>
        private void AddControl(PropertyEditControlCollection control) {
            control.ParentControl = this;
            control.SplitterDistance = this.split - this.turnChangeablePanel1.Left;

            control.HistoryRequest += this.control_HistoryRequest;
            control.HeightChanged += this.control_HeightChanged;
            control.RefreshRequest += this.control_RefreshRequest;

            control.MouseDown += this.control_MouseDown;
            control.MouseMove += this.control_MouseMove;
            control.MouseUp += this.control_MouseUp;

            control.RealtimePropertyChange += this.control_RealtimePropertyChange;
            control.SelectPropertyChanged += this.control_SelectPropertyChanged;
            control.SelectKeyFrameChanged += this.control_SelectKeyFrame;

            control.ContextMenuStrip = this.menu;
            control.ChangeProperty();

            this.controls.Add(control);
            this.turnChangeablePanel1.AddControl(control);

            this.turnChangeablePanel1.ReLayout(true);
            if (this.extended) {
                this.Height = this.restHeight + this.turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// A control not in the list is ignored, so a second call does nothing. Unhooks what
        /// AddControl hooked and relayouts; the caller disposes the child.
        /// </summary>
        private void RemoveControl(PropertyEditControlCollection control) {
            if (this.controls.Contains(control)) {
                control.ParentControl = null;

                control.HistoryRequest -= this.control_HistoryRequest;
                control.HeightChanged -= this.control_HeightChanged;
                control.RefreshRequest -= this.control_RefreshRequest;

                control.MouseDown -= this.control_MouseDown;
                control.MouseMove -= this.control_MouseMove;
                control.MouseUp -= this.control_MouseUp;

                control.RealtimePropertyChange -= this.control_RealtimePropertyChange;
                control.SelectPropertyChanged -= this.control_SelectPropertyChanged;
                control.SelectKeyFrameChanged -= this.control_SelectKeyFrame;

                this.controls.Remove(control);
                this.turnChangeablePanel1.RemoveControl(control);
                this.turnChangeablePanel1.ReLayout(true);
                if (this.extended) {
                    this.Height = this.restHeight + this.turnChangeablePanel1.Height;
                    this.OnHeightChanged();
                }
            }
        }

        /// <summary>
        /// Binds each edit control of the set to the manager with the same PropertyName whose
        /// DefaultProperty type equals the type the control uses; with no match Array.Find returns
        /// null and the control stays unbound. The controls are then wrapped in a new child
        /// labelled with the set's name.
        /// </summary>
        private PropertyEditControlCollection CreateCollection(PropertySetBase property) {
            IPropertyManager[] prop = this.manager.GetPropertyManager(property);

            PropertyEditControlBase[] propertyControl = property.GetControl();
            for (int i = 0; i < propertyControl.Length; i++) {
                IPropertyManager item = Array.Find(prop,
                    x => x.PropertyName == propertyControl[i].PropertyName &&
                    x.DefaultProperty.GetType().Equals(propertyControl[i].UseProperetyType())
                );

                if (item != null) {
                    item.AddControl(propertyControl[i]);
                }
            }

            PropertyEditControlCollection collection = new PropertyEditControlCollection(this.su, this.last, propertyControl, this.layer);
            collection.LabelName = property.PropertyName;
            collection.PropertySet = property;

            return collection;
        }

        /// <summary>
        /// Paints the header: a dark fill left of the splitter when selected, the open or closed
        /// arrow at x = 4, the add button just right of the splitter, the clipped label, separators
        /// for each child in the left gutter and a bottom border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;

            if (this.selected) {
                g.FillRectangle(SystemBrushes.ControlDark, 0, 0, this.split, this.restHeight);
                if (this.extended) {
                    g.DrawImageUnscaled(ResourcesHelper.SelectedExtendOpen, 4, this.ArrowImageTop);
                } else {
                    g.DrawImageUnscaled(ResourcesHelper.SelectedExtendClose, 4, this.ArrowImageTop);
                }
            } else {
                if (this.extended) {
                    g.DrawImageUnscaled(ResourcesHelper.ExtendOpen, 4, this.ArrowImageTop);
                } else {
                    g.DrawImageUnscaled(ResourcesHelper.ExtendClose, 4, this.ArrowImageTop);
                }
            }
            // This button area matches the range OnMouseDown uses to open addMenu, split + 1 to
            // split + 17.
            g.DrawImageUnscaled(ResourcesHelper.ExtendClose, this.split + 4, this.ArrowImageTop);
            ControlRender.Draw3DRect(g, this.split + 1, this.PropertySwitchTop, 15, 15, true, false);

            // Width split - panel.Left + 2 makes the label end at the splitter: with Left 19 and
            // split 150, 17 + 133 = 150.
            g.DrawString(this.labelName, this.Font, SystemBrushes.ControlText, new RectangleF(17, 3, this.split - this.turnChangeablePanel1.Left + 2, this.restHeight - 3), this.format);

            g.DrawLine(SystemPens.ControlLightLight, 0, this.restHeight - 1, this.Width, this.restHeight - 1);

            for (int i = 0; i < this.controls.Count; i++) {
                // With the designer layout the panel starts at y 19, equal to restHeight, so Top +
                // restHeight - 1 is the row just above each child in this control's coordinates;
                // the width limit keeps these lines in the left gutter.
                this.controls[i].DrawSeparateControlLine(g, this.controls[i].Top + this.restHeight - 1, this.turnChangeablePanel1.Left);
                g.DrawLine(SystemPens.ControlLightLight, 0, this.controls[i].Top + this.restHeight - 1, this.turnChangeablePanel1.Left, this.controls[i].Top + this.restHeight - 1);
            }

            g.DrawLine(SystemPens.ControlLightLight, 0, this.Height - 1, this.Width, this.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            // Only left clicks within the header row, 0..restHeight inclusive, are handled.
            // Example with split 150: x 151..167 opens the add menu at the click point, x 0..19
            // toggles Extended, anything else goes to the base handler.
            if (e.Button == MouseButtons.Left && e.Y > -1 && e.Y <= this.restHeight) {
                if (e.X > this.split && e.X < this.split + 18) {
                    this.addMenu.Show(this, e.Location);
                } else if (e.X > -1 && e.X < 20) {
                    this.Extended = !this.extended;
                } else {
                    base.OnMouseDown(e);
                }
            } else {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Raises HistoryRequest with the given sender; callers build the replay actions.
        /// </summary>
        protected void OnHistoryRequest(object sender, HistoryEventArgs e) {
            if (this.HistoryRequest != null) {
                this.HistoryRequest(sender, e);
            }
        }

        protected void OnHeightChanged() {
            if (this.HeightChanged != null) {
                this.HeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wraps the rectangle in HaveValueEventArgs for RefreshRequest.
        /// </summary>
        private void OnRefreshRequest(object sender, Rectangle rect) {
            if (this.RefreshRequest != null) {
                this.RefreshRequest(sender, new HaveValueEventArgs<Rectangle>(rect));
            }
        }

        private void OnSelectKeyFrameChange() {
            if (this.SelectKeyFrameChanged != null) {
                this.SelectKeyFrameChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectPropertyChanged() {
            if (this.SelectPropertyChanged != null) {
                this.SelectPropertyChanged(this, EventArgs.Empty);
            }
        }

        private void OnRealtimePropertyChange() {
            if (this.RealtimePropertyChange != null) {
                this.RealtimePropertyChange(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A child's height change resizes this control only when expanded; when collapsed, the
        /// Extended setter recomputes the height on the next open.
        /// </summary>
        private void control_HeightChanged(object sender, EventArgs e) {
            if (this.extended) {
                this.turnChangeablePanel1.ReLayout();
                this.Height = this.restHeight + this.turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// Moves a child-relative rectangle into this control's coordinates by adding the header
        /// height and the child's Top: header 19, child Top 40, rect Y 5 → 64. Requests are dropped
        /// during a load, since EndLoadProperty refreshes everything afterwards; senders that
        /// aren't IUsePropertyControl are ignored.
        /// </summary>
        private void control_RefreshRequest(object sender, HaveValueEventArgs<Rectangle> e) {
            if (sender is IUsePropertyControl && !this.load) {
                IUsePropertyControl cast = (IUsePropertyControl) sender;
                Rectangle rect = e.Value;
                rect.Y += this.restHeight + cast.Top;
                this.OnRefreshRequest(this, rect);
            }
        }

        /// <summary>
        /// Forwards the child's history entry upward unchanged.
        /// </summary>
        private void control_HistoryRequest(object sender, HistoryEventArgs e) {
            this.OnHistoryRequest(this.selected, e);
        }

        /// <summary>
        /// Ends a drag begun in control_MouseDown: each child's turn is read again and compared
        /// with the snapshot in old; if any differ, one history step is made from the old map and
        /// the new map, each replayed through TurnChange on a whole map.
        /// </summary>
        private void control_MouseUp(object sender, MouseEventArgs e) {
            if (this.click) {
                this.click = false;

                bool change = false;
                var dic = new Dictionary<int, int>();
                for (int i = 0; i < this.controls.Count; i++) {
                    dic.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));

                    change |= old[this.controls[i].PropertySet.PropertyCode] != dic[this.controls[i].PropertySet.PropertyCode];
                }

                if (change) {
                    Action<ReadOnlyDictionary<int, int>> inUse = x => {
                        this.manager.StartLoad();
                        this.manager.TurnChange(x);
                        this.manager.EndLoad();
                    };

                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeSingle(inUse, new object[] { this.old }, new object[] { new ReadOnlyDictionary<int, int>(dic) }),
                        HistoryMessage.ChangeProperty
                    ));
                }

                // Relayout was suspended when the drag began; it resumes here, then children are
                // rebuilt and repainted.
                this.turnChangeablePanel1.SuppressReLayout = false;
                this.RefreshControl(true);
            }
        }

        /// <summary>
        /// Drag reordering. dif is the drag distance in whole header heights of the dragged child,
        /// by integer division: with 19, 25 pixels gives 1, 10 gives 0, -20 gives -1. Nothing
        /// happens until dif is nonzero and the dragged child is in the selection.
        /// </summary>
        private void control_MouseMove(object sender, MouseEventArgs e) {
            if (this.click) {
                PropertyEditControlCollection pc = (PropertyEditControlCollection) sender;
                PropertyEditControlCollection[] controls = turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();
                Array.Sort(controls, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                int ins = Array.FindIndex(controls, x => { return pc == x; });
                int dif = (e.Y - this.sy) / ((ITurnChangeableControl) sender).RestoreHeight;
                if (dif != 0 && ins > -1) {
                    // First the selection is packed around the dragged child: those before it get
                    // the turns just above, those after it the turns just below. Example: selected
                    // turns 1, 4 and 6, dragged child at 4 → turns 3 and 5 are requested.
                    this.manager.AddSuppressFireEvent(this);

                    // ソートされた状態から選択されているコントロールより前のものから後ろへ順に回していく
                    int p = ins - 1;
                    int tp = this.manager.GetTurn(pc.PropertySet.PropertyCode) - 1;
                    while (p > -1) {
                        this.manager.TurnChange(controls[p].PropertySet.PropertyCode, tp);
                        p--;
                        tp--;
                    }
                    int n = ins + 1;
                    int tn = this.manager.GetTurn(pc.PropertySet.PropertyCode) + 1;
                    while (n < controls.Length) {
                        this.manager.TurnChange(controls[n].PropertySet.PropertyCode, tn);
                        n++;
                        tn++;
                    }
                    // After re-sorting, the block moves one turn down if its last turn is below
                    // Count - 1, or one up if its first is above 0, so one move event shifts it by
                    // at most one whatever the size of dif. Moving down walks from the end, moving
                    // up from the start.
                    Array.Sort(controls, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                    if (dif > 0) {
                        if (this.manager.GetTurn(controls[controls.Length - 1].PropertySet.PropertyCode) < this.controls.Count - 1) {
                            for (int i = controls.Length - 1; i > -1; i--) {
                                this.manager.TurnChange(controls[i].PropertySet.PropertyCode, this.manager.GetTurn(controls[i].PropertySet.PropertyCode) + 1);
                            }
                        }
                    } else {
                        if (this.manager.GetTurn(controls[0].PropertySet.PropertyCode) > 0) {
                            for (int i = 0; i < controls.Length; i++) {
                                this.manager.TurnChange(controls[i].PropertySet.PropertyCode, this.manager.GetTurn(controls[i].PropertySet.PropertyCode) - 1);
                            }
                        }
                    }
                    // Rebuilds without a repaint request while this control is still registered
                    // for suppression.
                    this.RefreshControl(false);

                    this.manager.RemoveSuppressFireEvent(this);
                }
            }
        }

        /// <summary>
        /// A left press updates the panel selection with the Ctrl and Shift state. If the pressed
        /// child ends up selected, a turn snapshot, the start Y and the drag flag are set and panel
        /// relayout is suspended until mouse up.
        /// </summary>
        private void control_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                this.turnChangeablePanel1.SelectChange((ITurnChangeableControl) sender, KeyState.DownCtrl(), KeyState.DownShift());

                this.OnSelectPropertyChanged();
                if (((ITurnChangeableControl) sender).Selected) {
                    var dic = new Dictionary<int, int>();
                    for (int i = 0; i < this.controls.Count; i++) {
                        dic.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));
                    }
                    this.old = new ReadOnlyDictionary<int, int>(dic);
                    this.sy = e.Y;
                    this.click = true;
                    this.turnChangeablePanel1.SuppressReLayout = true;

                    // The tracker points at the pressed child; when it was deselected, at the
                    // child if the panel still has a last selection, else at this control's
                    // parent.
                    this.last.SelectProperty((IPropertyEditControl) sender);
                } else {
                    if (this.turnChangeablePanel1.LastSelect != null) {
                        this.last.SelectProperty((IPropertyEditControl) sender);
                    } else {
                        this.last.SelectProperty(this.parentControl);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the sender alone, with no modifiers, when it reports a selection change of its
        /// own.
        /// </summary>
        private void control_SelectPropertyChanged(object sender, EventArgs e) {
            this.turnChangeablePanel1.SelectChange((ITurnChangeableControl) sender, false, false);
            this.OnSelectPropertyChanged();
        }

        private void control_SelectKeyFrame(object sender, EventArgs e) {
            this.turnChangeablePanel1.SelectChange((ITurnChangeableControl) sender, false, false);
            this.OnSelectKeyFrameChange();
        }

        private void control_RealtimePropertyChange(object sender, EventArgs e) {
            this.OnRealtimePropertyChange();
        }

        private void propertyEditControl_StartLoadProperty(object sender, EventArgs e) {
            this.load = true;
        }

        /// <summary>
        /// One full refresh after loading stands in for the requests dropped during it.
        /// </summary>
        private void propertyEditControl_EndLoadProperty(object sender, EventArgs e) {
            this.load = false;
            this.RefreshControl(true);
        }

        /// <summary>
        /// A double click toggles only over the label, between the panel's left edge and the
        /// splitter.
        /// </summary>
        private void AddablePropertyEditControlCollection_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                if (e.X > this.turnChangeablePanel1.Left && e.X < this.split) {
                    this.Extended = !this.extended;
                }
            }
        }

        /// <summary>
        /// Keeps the panel 19 pixels narrower than this control, matching its designer x of 19, and
        /// every child as wide as the panel. The null check skips a size change that comes before
        /// the constructor has created the list.
        /// </summary>
        private void AddablePropertyEditControlCollection_SizeChanged(object sender, EventArgs e) {
            if (this.controls != null) {
                this.turnChangeablePanel1.Width = this.Width - 19;
                for (int i = 0; i < this.controls.Count; i++) {
                    this.controls[i].Control.Width = this.turnChangeablePanel1.Width;
                }
            }
        }

        /// <summary>
        /// Creates a new set of the Type in the menu item's Tag and adds it with its child. Both
        /// history actions get the same set object: one removes it and the other adds it back.
        /// </summary>
        private void propertyItem_Click(object sender, EventArgs e) {
            Type type = (Type) ((ToolStripMenuItem) sender).Tag;

            PropertySetBase property = this.addable.CreateProperty(type);

            this.AddProperty(property);

            Action<PropertySetBase> removeInUse = x => {
                this.manager.StartLoad();

                this.manager.RemoveProperty(x);

                this.manager.EndLoad();
            };
            Action<PropertySetBase> loadInUse = x => {
                this.manager.StartLoad();
                this.manager.AddProperty(x, true);
                this.manager.EndLoad();
            };

            // 履歴を作成
            this.OnHistoryRequest(this, new HistoryEventArgs(
                HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { property }, new object[] { property }),
                HistoryMessage.ChangeProperty
            ));
        }

        /// <summary>
        /// Adds every set of the named preset in one load bracket, without suppression and without
        /// creating children here; a null preset does nothing. The sets are saved after adding, so
        /// one history action removes the set objects and the other reloads the saved data.
        /// </summary>
        private void presetItem_Click(object sender, EventArgs e) {
            string name = (string) ((ToolStripMenuItem) sender).Tag;

            PropertySetBase[] properties = this.addable.GetPropertyPreset(name);

            if (properties != null) {
                this.manager.StartLoad();
                for (int i = 0; i < properties.Length; i++) {
                    this.manager.AddProperty(properties[i], false);
                }
                this.manager.EndLoad();

                object[] data = new object[properties.Length];
                for (int i = 0; i < properties.Length; i++) {
                    data[i] = this.manager.SavePropertySet(properties[i].PropertyCode);
                }

                Action<PropertySetBase[]> removeInUse = x => {
                    this.manager.StartLoad();
                    for (int i = 0; i < x.Length; i++) {
                        this.manager.RemoveProperty(x[i]);
                    }
                    this.manager.EndLoad();
                };
                Action<object[]> loadInUse = x => {
                    this.manager.StartLoad();

                    for (int i = 0; i < x.Length; i++) {
                        this.manager.LoadPropertySet(x[i]);
                    }

                    this.manager.EndLoad();
                };

                this.OnHistoryRequest(this, new HistoryEventArgs(
                    HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { properties }, new object[] { data }),
                    HistoryMessage.ChangeProperty
                ));
            }
        }

        /// <summary>
        /// Rebuilds and repaints on each layout change the manager reports.
        /// </summary>
        private void manager_PropertySetLayoutChanged(object sender, EventArgs e) {
            this.RefreshControl(true);
        }

        #region ContextMenu

        /// <summary>
        /// Finds the child whose control is SourceControl; if there is none, lastShowMenuControl
        /// stays null and every item handler except paste does nothing.
        /// </summary>
        private void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            this.lastShowMenuControl = null;
            Control control = this.menu.SourceControl;
            for (int i = 0; i < this.controls.Count; i++) {
                if (control == this.controls[i].Control) {
                    this.lastShowMenuControl = this.controls[i];
                    return;
                }
            }
        }

        /// <summary>
        /// If the clicked child is selected, the whole selection is cloned. Otherwise only this
        /// child is duplicated: save, load to get the new code, then save the new set again for
        /// replay; the history removes the new code on one side and reloads its data on the other.
        /// </summary>
        private void 複製DToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                if (this.lastShowMenuControl.Selected) {
                    this.CloneProperty();
                } else {
                    object data = this.manager.SavePropertySet(this.lastShowMenuControl.PropertySet.PropertyCode);
                    int code = this.manager.LoadPropertySet(data);
                    data = this.manager.SavePropertySet(code);

                    Action<int> removeInUse = x => {
                        this.manager.StartLoad();
                        this.manager.RemoveProperty(x);
                        this.manager.EndLoad();
                    };
                    Action<object> loadInUse = x => {
                        this.manager.StartLoad();
                        this.manager.LoadPropertySet(x);
                        this.manager.EndLoad();
                    };

                    // 履歴を作成
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { code }, new object[] { data }),
                        HistoryMessage.ChangeProperty
                    ));
                }
            }
        }

        /// <summary>
        /// Deletes the selection when the clicked child is in it, else only the clicked child,
        /// whose data is saved first so the history can reload it.
        /// </summary>
        private void 削除EToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                if (this.lastShowMenuControl.Selected) {
                    this.DeleteProperty();
                } else {
                    int code = this.lastShowMenuControl.PropertySet.PropertyCode;
                    object data = this.manager.SavePropertySet(code);

                    this.RemoveProperty(this.lastShowMenuControl.PropertySet);

                    Action<object> loadInUse = x => {
                        this.manager.StartLoad();
                        this.manager.LoadPropertySet(x);
                        this.manager.EndLoad();
                    };
                    Action<int> removeInUse = x => {
                        this.manager.StartLoad();
                        this.manager.RemoveProperty(x);
                        this.manager.EndLoad();
                    };

                    // 履歴を作成
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(loadInUse, removeInUse, new object[] { data }, new object[] { code }),
                        HistoryMessage.ChangeProperty
                    ));
                }
            }
        }

        /// <summary>
        /// Pastes any Property CopyData found on the clipboard in the Serializable format,
        /// whichever child opened the menu; other data is ignored.
        /// </summary>
        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e) {
            IDataObject obj = Clipboard.GetDataObject();
            if (obj != null) {
                object ins = obj.GetData(DataFormats.Serializable);
                if (ins != null && ins is CopyData) {
                    CopyData data = (CopyData) ins;
                    if (data.Type == ObjectType.Property) {
                        this.PasteProperty(data);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selection if the clicked child is selected, else a deep copy of the clicked
        /// child alone, and puts it on the clipboard.
        /// </summary>
        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                CopyData data = null;

                if (this.lastShowMenuControl.Selected) {
                    data = this.CopyProperty();
                } else {
                    data = new CopyData(new object[]{DataController.DeepCopy(this.manager.SavePropertySet(this.lastShowMenuControl.PropertySet.PropertyCode))}, ObjectType.Property);
                }

                Clipboard.SetData(DataFormats.Serializable, data);
            }
        }

        /// <summary>
        /// Like copy, but the sets are also removed. In the single-child branch the lambda named
        /// removeInUse reloads the saved copy and loadInUse removes by code, so MakeDual gets the
        /// same restore-then-remove pairing as in CutProperty.
        /// </summary>
        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                CopyData data = null;

                if (this.lastShowMenuControl.Selected) {
                    data = this.CutProperty();
                } else {
                    int code = this.lastShowMenuControl.PropertySet.PropertyCode;
                    object deep = DataController.DeepCopy(this.manager.SavePropertySet(code));
                    data = new CopyData(new object[]{deep}, ObjectType.Property);

                    // プロパティを削除
                    this.RemoveProperty(this.lastShowMenuControl.PropertySet);

                    Action<object> removeInUse = x => {
                        this.manager.StartLoad();
                        this.manager.LoadPropertySet(x);
                        this.manager.EndLoad();
                    };
                    Action<int> loadInUse = x => {
                        this.manager.StartLoad();
                        this.manager.RemoveProperty(x);
                        this.manager.EndLoad();
                    };

                    // 履歴を作成
                    this.OnHistoryRequest(this, new HistoryEventArgs(
                        HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { deep }, new object[] { code }),
                        HistoryMessage.ChangeProperty
                    ));
                }

                // クリップボードに登録
                Clipboard.SetData(DataFormats.Serializable, data);
            }
        }

        /// <summary>
        /// Moves down one turn with this control registered for suppression throughout. With the
        /// clicked child selected, the selection is packed around it as in control_MouseMove,
        /// shifted down one if its last turn is below Count - 1, rebuilt, and a history step made
        /// from the before and after turn maps when anything changed.
        /// </summary>
        private void 下に移動BToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                this.manager.AddSuppressFireEvent(this);

                if (this.lastShowMenuControl.Selected) {
                    PropertyEditControlCollection[] property = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();

                    var dic = new Dictionary<int, int>();
                    for (int i = 0; i < this.controls.Count; i++) {
                        dic.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));
                    }

                    Array.Sort(property, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                    int ins = Array.FindIndex(property, x => { return this.lastShowMenuControl == x; });
                    if (ins > -1) {
                        // ソートされた状態から選択されているコントロールより前のものから後ろへ順に回していく
                        int p = ins - 1;
                        int tp = this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) - 1;
                        while (p > -1) {
                            this.manager.TurnChange(property[p].PropertySet.PropertyCode, tp);
                            p--;
                            tp--;
                        }
                        int n = ins + 1;
                        int tn = this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) + 1;
                        while (n < property.Length) {
                            this.manager.TurnChange(property[n].PropertySet.PropertyCode, tn);
                            n++;
                            tn++;
                        }
                        Array.Sort(property, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                        if (this.manager.GetTurn(property[property.Length - 1].PropertySet.PropertyCode) < this.controls.Count - 1) {
                            for (int i = property.Length - 1; i > -1; i--) {
                                this.manager.TurnChange(property[i].PropertySet.PropertyCode, this.manager.GetTurn(property[i].PropertySet.PropertyCode) + 1);
                            }
                        }
                        this.RefreshControl(true);

                        var dic2 = new Dictionary<int, int>();
                        bool change = false;
                        for (int i = 0; i < this.controls.Count; i++) {
                            dic2.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));

                            change |= dic[this.controls[i].PropertySet.PropertyCode] != dic2[this.controls[i].PropertySet.PropertyCode];
                        }

                        if (change) {
                            Action<ReadOnlyDictionary<int, int>> inUse = x => {
                                this.manager.StartLoad();
                                this.manager.TurnChange(x);
                                this.manager.EndLoad();
                            };

                            this.OnHistoryRequest(this, new HistoryEventArgs(
                                HistoryFactory.MakeSingle(inUse, new object[] { new ReadOnlyDictionary<int, int>(dic) }, new object[] { new ReadOnlyDictionary<int, int>(dic2) }),
                                HistoryMessage.ChangeProperty
                            ));
                        }
                    }
                } else {
                    // 下へ移動
                    if (this.controls.Count > 1 && this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) < this.controls.Count - 1) {
                        // A single child moves from curTurn to curTurn + 1 unless already last;
                        // the history replays TurnChange with a (code, turn) pair for each side.
                        // Example: 3 children, turn 1 → 2; a child at turn 2 stays.
                        int code = this.lastShowMenuControl.PropertySet.PropertyCode;
                        int curTurn = this.manager.GetTurn(code);
                        if (curTurn < this.controls.Count - 1) {
                            this.manager.TurnChange(code, curTurn + 1);
                            this.RefreshControl(true);

                            Utils.Action<int, int> inUse = (c, t) => {
                                this.manager.StartLoad();
                                this.manager.TurnChange(c, t);
                                this.manager.EndLoad();
                            };

                            this.OnHistoryRequest(this, new HistoryEventArgs(
                                HistoryFactory.MakeSingle(inUse, new object[] { code, curTurn }, new object[] { code, curTurn+1 }),
                                HistoryMessage.ChangeProperty
                            ));
                        }
                    }
                }

                this.manager.RemoveSuppressFireEvent(this);
            }
        }

        /// <summary>
        /// Mirror of moving down: the packed selection shifts up one when its first turn is above
        /// 0, and a single child moves from curTurn to curTurn - 1 when above 0.
        /// </summary>
        private void 上に移動UToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                this.manager.AddSuppressFireEvent(this);

                if (this.lastShowMenuControl.Selected) {
                    PropertyEditControlCollection[] property = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();
                    var dic = new Dictionary<int, int>();
                    for (int i = 0; i < this.controls.Count; i++) {
                        dic.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));
                    }

                    Array.Sort(property, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                    int ins = Array.FindIndex(property, x => { return this.lastShowMenuControl == x; });
                    if (ins > -1) {
                        // ソートされた状態から選択されているコントロールより前のものから後ろへ順に回していく
                        int p = ins - 1;
                        int tp = this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) - 1;
                        while (p > -1) {
                            this.manager.TurnChange(property[p].PropertySet.PropertyCode, tp);
                            p--;
                            tp--;
                        }
                        int n = ins + 1;
                        int tn = this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) + 1;
                        while (n < property.Length) {
                            this.manager.TurnChange(property[n].PropertySet.PropertyCode, tn);
                            n++;
                            tn++;
                        }
                        Array.Sort(property, (x, y) => this.manager.GetTurn(x.PropertySet.PropertyCode).CompareTo(this.manager.GetTurn(y.PropertySet.PropertyCode)));
                        if (this.manager.GetTurn(property[0].PropertySet.PropertyCode) > 0) {
                            for (int i = 0; i < property.Length; i++) {
                                this.manager.TurnChange(property[i].PropertySet.PropertyCode, this.manager.GetTurn(property[i].PropertySet.PropertyCode) - 1);
                            }
                        }
                        this.RefreshControl(true);

                        bool change = false;
                        var dic2 = new Dictionary<int, int>();
                        for (int i = 0; i < this.controls.Count; i++) {
                            dic2.Add(this.controls[i].PropertySet.PropertyCode, this.manager.GetTurn(this.controls[i].PropertySet.PropertyCode));

                            change |= dic[this.controls[i].PropertySet.PropertyCode] != dic2[this.controls[i].PropertySet.PropertyCode];
                        }

                        if (change) {
                            Action<ReadOnlyDictionary<int, int>> inUse = x => {
                                this.manager.StartLoad();
                                this.manager.TurnChange(x);
                                this.manager.EndLoad();
                            };

                            this.OnHistoryRequest(this, new HistoryEventArgs(
                                HistoryFactory.MakeSingle(
                                    inUse,
                                    new object[] { new ReadOnlyDictionary<int, int>(dic) },
                                    new object[] { new ReadOnlyDictionary<int, int>(dic2) }
                                ),
                                HistoryMessage.ChangeProperty
                            ));
                        }
                    }
                } else {
                    if (this.controls.Count > 1 && this.manager.GetTurn(this.lastShowMenuControl.PropertySet.PropertyCode) > 0) {
                        int code = this.lastShowMenuControl.PropertySet.PropertyCode;
                        int curTurn = this.manager.GetTurn(code);
                        if (curTurn > 0) {
                            this.manager.TurnChange(code, curTurn - 1);
                            this.RefreshControl(true);

                            Utils.Action<int, int> inUse = (c, t) => {
                                this.manager.StartLoad();
                                this.manager.TurnChange(c, t);
                                this.manager.EndLoad();
                            };

                            this.OnHistoryRequest(this, new HistoryEventArgs(
                                HistoryFactory.MakeSingle(
                                    inUse,
                                    new object[] { code, curTurn },
                                    new object[] { code, curTurn - 1 }
                                ),
                                HistoryMessage.ChangeProperty
                            ));
                        }
                    }
                }

                this.manager.RemoveSuppressFireEvent(this);
            }
        }

        /// <summary>
        /// Writes the selection, or the clicked child alone, to a .nvpp preset file: deep copies of
        /// the saved sets serialized into a DataBox marked with the newest project data version,
        /// plus an identity made from the addable property and the distinct runtime types of the
        /// sets. The load handler checks these types before accepting a file.
        /// </summary>
        private void プリセットとして保存SToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.lastShowMenuControl != null) {
                using (SaveFileDialog f = new SaveFileDialog())
                {
                    f.Filter = "NiVE2 プロパティプリセット(*.nvpp)|*.nvpp";
                    if (f.ShowDialog() == DialogResult.OK) {
                        object[] props = null;
                        List<Type> types = new List<Type>();

                        if (this.lastShowMenuControl.Selected) {
                            PropertyEditControlCollection[] selected = this.turnChangeablePanel1.GetSelected<PropertyEditControlCollection>();

                            props = new object[selected.Length];
                            for (int i = 0; i < selected.Length; i++) {
                                props[i] = DataController.DeepCopy(this.manager.SavePropertySet(selected[i].PropertySet.PropertyCode));

                                if (!types.Contains(selected[i].PropertySet.GetType())) {
                                    types.Add(selected[i].PropertySet.GetType());
                                }
                            }
                        } else {
                            props = new object[] {DataController.DeepCopy(this.manager.SavePropertySet(this.lastShowMenuControl.PropertySet.PropertyCode))};

                            types.Add(this.lastShowMenuControl.PropertySet.GetType());
                        }

                        // 保存
                        DataBox db = new DataBox();
                        db.DataVersion = DataController.NewestProjectDataVersion;
                        db.SerializedData = DataController.SerializeObject(props);
                        DataController.SavePresetData(
                            new PresetData() {
                                Data = db,
                                Identity = new PropertyPresetIdentification(this.addable, types.ToArray()),
                                Type = PresetDataType.PropertyPreset
                            },
                            f.FileName
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Checks the file in order: readable, a property preset, carrying a
        /// PropertyPresetIdentification, and every recorded type among this addable property's
        /// PropertyTypes; any failure shows an error and loads nothing.
        /// </summary>
        private void プリセットを読み込みIToolStripMenuItem_Click(object sender, EventArgs e) {
            using (OpenFileDialog f = new OpenFileDialog()) {
                f.Filter = "NiVE2 プロパティプリセット(*.nvpp)|*.nvpp";
                if (f.ShowDialog() == DialogResult.OK) {
                    // 開く
                    PresetData p = DataController.LoadPresetData(f.FileName);
                    if (p == null) {
                        MessageBox.Show("プロパティプリセットの読み込みに失敗しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    } else if (p.Type != PresetDataType.PropertyPreset) {
                        MessageBox.Show("読み込まれたプリセットはプロパティプリセットではありません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    } else if (p.Identity == null || !(p.Identity is PropertyPresetIdentification)) {
                        MessageBox.Show("読み込まれたプリセットに型情報が含まれていません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    } else {
                        foreach (Type t in ((PropertyPresetIdentification) p.Identity).Type) {
                            if (!Array.Exists(this.addable.PropertyTypes, x => x.Equals(t))) {
                                MessageBox.Show("追加できない型のプロパティが含まれています", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }

                        // Data that does not deserialize to an object array is skipped without a
                        // message.
                        object[] data = DataController.DeserializeObject(p.Data.SerializedData) as object[];

                        if (data != null) {
                            List<int> ins = new List<int>();
                            List<object> revData = new List<object>();

                            // Sets returning code 0 are left out, their re-saved data is kept for
                            // replay, and history is made only when something loaded.
                            this.manager.StartLoad();
                            for (int i = 0; i < data.Length; i++) {
                                int code = this.manager.LoadPropertySet(data[i]);

                                if (code != 0) {
                                    ins.Add(code);
                                    revData.Add(this.manager.SavePropertySet(code));
                                }
                            }
                            this.manager.EndLoad();

                            if (ins.Count > 0) {
                                Action<int[]> removeInUse = x => {
                                    this.manager.StartLoad();
                                    for (int i = 0; i < x.Length; i++) {
                                        this.manager.RemoveProperty(x[i]);
                                    }
                                    this.manager.EndLoad();
                                };
                                Action<object[]> loadInUse = x => {
                                    this.manager.StartLoad();
                                    for (int i = 0; i < x.Length; i++) {
                                        this.manager.LoadPropertySet(x[i]);
                                    }
                                    this.manager.EndLoad();
                                };

                                this.OnHistoryRequest(this, new HistoryEventArgs(
                                    Utils.History.HistoryFactory.MakeDual(removeInUse, loadInUse, new object[] { ins.ToArray() }, new object[] { revData.ToArray() }),
                                    HistoryMessage.ChangeProperty
                                ));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region IUsePropertyControl メンバ

        /// <summary>
        /// These explicit interface events forward to the Control's own mouse events.
        /// </summary>
        event MouseEventHandler IUsePropertyControl.MouseClick {
            add { this.MouseClick += value; }
            remove { this.MouseClick -= value; }
        }

        event MouseEventHandler IUsePropertyControl.MouseDown {
            add { this.MouseDown += value; }
            remove { this.MouseDown -= value; }
        }

        event MouseEventHandler IUsePropertyControl.MouseMove {
            add { this.MouseMove += value; }
            remove { this.MouseMove -= value; }
        }

        event MouseEventHandler IUsePropertyControl.MouseUp {
            add { this.MouseUp += value; }
            remove { this.MouseUp -= value; }
        }

        #endregion

        #region ITurnChangeableControl メンバ

        /// <summary>
        /// These explicit members forward to the Control's own properties.
        /// </summary>
        int ITurnChangeableControl.Height {
            get { return this.Height; }
        }

        int ITurnChangeableControl.Top {
            get { return this.Top; }
        }

        bool ITurnChangeableControl.Enabled {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        bool ITurnChangeableControl.Visible {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        #endregion
    }
}
