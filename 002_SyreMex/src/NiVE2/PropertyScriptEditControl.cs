/*
 * Shows and edits the property script of a property: the control paints a header with a label and
 * an error icon, while RenderControl paints the script text inside a RenderablePanel. A mouse
 * press in the panel body overlays a multiline TextBox filled with the current script, and a press
 * on the bottom 3-pixel strip starts a drag that resizes the control. When the TextBox is left or
 * Escape is pressed, Defocus writes the text back through ChangeCode, which compiles the script
 * and posts an undo record holding the old and new text. The error flag is rechecked after edits,
 * at the end of property loading and when the frame cursor moves, and a message box describes a
 * newly reported error.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NiVE2.CodeDom.PropertyScript;
using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2 {
    internal class PropertyScriptEditControl : UserControl, IRenderableControl, ITurnChangeableControl, ICommonControl {
        /// <summary>
        /// Offsets that centre the error image in a 19-pixel square, scaled by the DPI ratios.
        /// </summary>
        private static readonly int ErrorX = (int)((19 - ResourcesHelper.Error.Width) * 0.5 * GeneralUtils.DpiXRate);
        private static readonly int ErrorY = (int)((19 - ResourcesHelper.Error.Height) * 0.5 * GeneralUtils.DpiYRate);
        /// <summary>
        /// Smallest height allowed while resizing, 30 pixels scaled to the vertical DPI; it also
        /// bounds the height of the header label.
        /// </summary>
        private static readonly int MinExtendHeight = (int)(30 * GeneralUtils.DpiYRate);
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Y position of the previous mouse event during a resize drag; click is true while that
        /// drag runs.
        /// </summary>
        private int clickPoint;
        /// <summary>
        /// Splitter position relative to this control's Left, never negative.
        /// </summary>
        private int split;
        private bool click;
        /// <summary>
        /// Set while Defocus commits the text, so a second call made during the commit does
        /// nothing.
        /// </summary>
        private bool load;
        /// <summary>
        /// Last known script error state, shown as the error icon in OnPaint.
        /// </summary>
        private bool error;
        private IPropertyManager m;
        private StringFormat format;
        private StringFormat scriptFormat;
        private TextBox textBox;
        private ContextMenuStrip editMenu;
        private ScalableControlRenderer sc;

        #region 初期化
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // PropertyScriptEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "PropertyScriptEditControl";
            this.ResumeLayout(false);
        }
        #endregion
        #region コンストクラタ
        public PropertyScriptEditControl(PropertyEditControlBase control, ScalableControlRenderer scRender) {
            this.InitializeComponent();
            // The manager is taken from the owning property control and is used for every read and
            // write of the script.
            m = control.Manager;

            textBox = new TextBox();
            textBox.Font = new Font("ＭＳ ゴシック", 9, FontStyle.Regular, GraphicsUnit.Point, 0x80);
            textBox.Multiline = true;
            textBox.WordWrap = true;
            textBox.Hide();
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Leave += new EventHandler(textBox_Leave);
            textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);

            // Single-line, trimmed format for the header label; scriptFormat below allows wrapping
            // for the script text.
            format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            format.Trimming = StringTrimming.Character;

            scriptFormat = new StringFormat(StringFormatFlags.LineLimit);

            editMenu = new ContextMenuStrip();
            ToolStripMenuItem しUToolStripMenuItem = new ToolStripMenuItem("元に戻す(&U)");
            ToolStripMenuItem しTToolStripMenuItem = new ToolStripMenuItem("切り取り(&T)");
            ToolStripMenuItem し2SToolStripMenuItem = new ToolStripMenuItem("コピー(&C)");
            ToolStripMenuItem しPToolStripMenuItem = new ToolStripMenuItem("貼り付け(&P)");
            ToolStripMenuItem しDToolStripMenuItem = new ToolStripMenuItem("削除(&D)");
            ToolStripMenuItem しAToolStripMenuItem = new ToolStripMenuItem("全て選択(&A)");

            しUToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.Z)));
            しTToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.X)));
            し2SToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.C)));
            しPToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.V)));
            しDToolStripMenuItem.ShortcutKeys = Keys.Delete;
            しAToolStripMenuItem.ShortcutKeys = ((Keys)((Keys.Control | Keys.A)));

            しUToolStripMenuItem.Click += new EventHandler(元に戻すUToolStripMenuItem_Click);
            しTToolStripMenuItem.Click += new EventHandler(切り取りTToolStripMenuItem_Click);
            し2SToolStripMenuItem.Click += new EventHandler(コピーCToolStripMenuItem_Click);
            しPToolStripMenuItem.Click += new EventHandler(貼り付けPToolStripMenuItem_Click);
            しDToolStripMenuItem.Click += new EventHandler(削除DToolStripMenuItem_Click);
            しAToolStripMenuItem.Click += new EventHandler(全て選択AToolStripMenuItem_Click);

            editMenu.Items.AddRange(new ToolStripItem[] {
                しUToolStripMenuItem, 
                new ToolStripSeparator(), 
                しTToolStripMenuItem,
                し2SToolStripMenuItem,
                しPToolStripMenuItem,
                しDToolStripMenuItem,
                new ToolStripSeparator(),
                しAToolStripMenuItem,
            });

            // The menu items carry their own shortcut keys and forward to the TextBox's edit
            // operations.
            textBox.ContextMenuStrip = editMenu;

            control.EndLoadProperty += new EventHandler(control_EndLoadProperty);

            // 読み込み時に先に書式が終わっていたらエラーが出るようにしておく
            if (m.ScriptManager != null) {
                // Takes the error state already present at construction so the icon shows without
                // waiting for a reload.
                error = m.ScriptManager.Error;
            }

            sc = scRender;
            // Frame cursor changes can change the script's error state, so each change triggers a
            // recheck.
            sc.FrameCursorChanged += new EventHandler(sc_FrameCursorChanged);
        }
        #endregion

        #region プロパティ
        public bool Drag {
            get { return click; }
        }

        // プロパティにおけるスプリット座標
        public int SplitterDistance {
            get { return split + Left; }
            set {
                // Stored relative to Left and clamped at zero: with Left 10, setting 120 stores
                // 110 and the getter returns 120 again, while setting 5 stores 0.
                split = Math.Max(value - Left, 0);
                Refresh();
            }
        }

        /// <summary>
        /// Fixed answers for the renderable-panel contract: rendering is not forced, and mouse
        /// events are forwarded through the Fire methods.
        /// </summary>
        public bool ForceRendering {
            get { return false; }
        }

        public bool FireMouseEvent {
            get { return true; }
        }
        #endregion

        #region イベント
        /// <summary>
        /// Events are kept in private delegate fields with explicit accessors so the private On
        /// methods can raise them.
        /// </summary>
        private EventHandler<HaveValueEventArgs<Rectangle>> refreshRequest;
        private EventHandler turnChanged;
        private EventHandler heightChanged;
        private EventHandler<HistoryEventArgs> historyRequest;

        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest {
            add { refreshRequest += value; }
            remove { refreshRequest -= value; }
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// Fills the row, draws the script from 3 pixels down within Height - 5, then draws the
        /// border lines whose bottom 3 pixels form the resize grip tested in FireMouseDown.
        /// </summary>
        public void RenderControl(Graphics g, int y, RenderablePanel parent) {
            // コントロールを描画
            g.FillRectangle(SystemBrushes.Control, new Rectangle(0, y, parent.Width, Height));
            g.DrawString(m.GetScript(), Font, SystemBrushes.ControlText, new RectangleF(0, y + 3, parent.Width, Height - 5), scriptFormat);
            ControlRender.Draw3DRect(g, 0, y + Height - 3, parent.Width, 1, true, false);
            g.DrawLine(SystemPens.ControlLightLight, 0, y + Height - 1, parent.Width, y + Height - 1);
        }

        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent) {
            // Above the grip strip the press opens the editor: the TextBox covers the whole panel
            // from its origin and is refilled from the manager each time.
            if (point.Y < Height - 3) {
                textBox.Size = parent.Size;
                textBox.Location = new Point(0, 0);
                parent.Controls.Add(textBox);
                textBox.Text = m.GetScript();
                textBox.Show();
                textBox.Focus();
            }
            else {
                // On the grip, records the start Y and begins a resize drag that FireMouseUp ends.
                Cursor.Current = Cursors.SizeNS;
                clickPoint = point.Y;
                click = true;
            }
        }

        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (click || point.Y > Height - 3) {
                Cursor.Current = Cursors.SizeNS;
            }
            else {
                Cursor.Current = Cursors.Default;
            }
            // コントロールの大きさを変更
            if (click) {
                Cursor.Current = Cursors.SizeNS;
                // The height changes by the distance moved since the last event; with Height 60,
                // clickPoint 100 and the mouse at 90 the new height is 50, raised to
                // MinExtendHeight if below it, and clickPoint then becomes 90 so the next move is
                // measured from there.
                int h = Height + (point.Y - clickPoint);
                if (h < MinExtendHeight) {
                    h = MinExtendHeight;
                }
                Height = h;
                clickPoint = point.Y;
                // HeightChanged is raised on every move so listeners can relayout while dragging.
                OnHeightChanged();
            }
        }

        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent) {
            if (click) {
                // Raised once more on release before the drag ends.
                OnHeightChanged();
                click = false;
            }
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent) {
        }
        #endregion

        #region CommonControlに対応したもの
        /// <summary>
        /// This control keeps no turn, restore height or selection; these members return fixed
        /// values and ignore assignments.
        /// </summary>
        public int Turn {
            get { return 0; }
            set { }
        }

        public int RestoreHeight {
            get { return 0; }
        }

        public bool Selected {
            get { return false; }
            set { }
        }

        public event EventHandler TurnChanged {
            add { turnChanged += value; }
            remove { turnChanged -= value; }
        }

        public event EventHandler HeightChanged {
            add { heightChanged += value; }
            remove { heightChanged -= value; }
        }

        public event EventHandler<HistoryEventArgs> HistoryRequest {
            add { historyRequest += value; }
            remove { historyRequest -= value; }
        }
        #endregion

        #region プライベートメソッド
        public void Defocus() {
            // Commits only when the editor is open and no commit is running; hiding the TextBox
            // afterwards closes the editor.
            if (load == false && textBox.Visible == true) {
                load = true;
                ChangeCode(textBox.Text);
                textBox.Hide();
                load = false;
            }
        }

        /// <summary>
        /// Static and given the manager explicitly so the history record can call it for undo and
        /// redo with either the old or the new text. It writes only when the text differs, wraps
        /// the write and compile in StartLoad and EndLoad, and compiles only when a ScriptManager
        /// exists.
        /// </summary>
        private static void ChangeCode(string text, IPropertyManager manager) {
            string o = manager.GetScript();
            if (string.Equals(text, o) == false) {
                manager.StartLoad();
                manager.SetScript(text);
                if (manager.ScriptManager != null) {
                    manager.ScriptManager.Compile();
                }
                manager.EndLoad();
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // The label is clipped to the splitter width and to MinExtendHeight; the error icon is
            // drawn just right of the splitter.
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, Width, Height - 1);
            g.DrawString("プロパティスクリプト", Font, SystemBrushes.ControlText, 
                new RectangleF(0, 3, split, MinExtendHeight), format);

            if (error == true) {
                g.DrawImageUnscaled(ResourcesHelper.Error, split + ErrorX, ErrorX);
            }
        }
        
        private void ChangeCode(string text) {
            string o = m.GetScript();
            // Unchanged text adds no history and leaves the error state alone.
            if (string.Equals(o, text) == false) {
                ChangeCode(text, m);

                // The history entry reuses the static ChangeCode with the old text as one argument
                // set and the new text as the other, so undoing restores the previous script
                // through the same compile path.
                NiVE2.Utils.Action<string, IPropertyManager> act = ChangeCode;
                OnHistoryRequest(new HistoryEventArgs(HistoryFactory.MakeSingle(act, new object[] {
                    o, m
                }, new object[]{
                    text, m
                }), HistoryMessage.ChangePropertyScriptCode));

                // The flag and message change here only when the manager reports an error the
                // control had not yet recorded.
                if (m.ScriptManager != null && error != m.ScriptManager.Error && m.ScriptManager.Error) {
                    error = m.ScriptManager.Error;
                    ShowError(m.ScriptManager.LastError);
                    Refresh();
                }
            }
        }

        private void ShowError(Exception ex) {
            // For script errors the line and column of the token are appended when known, and a
            // runtime error with an inner exception also shows that inner message.
            if (ex is ScriptException) {
                ScriptException se = (ScriptException)ex;
                string errorText = "";
                if (se.Token != null) {
                    errorText = "\r\n行: " + se.Token.Line.ToString() + " 列: " + se.Token.Column.ToString();
                }
                if (se is RuntimeException && se.InnerException != null) {
                    MessageBox.Show("プロパティスクリプトでエラーが発生しました:\r\n" + se.Message + "\r\n" + se.InnerException.Message + 
                        errorText, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else {
                    MessageBox.Show("プロパティスクリプトでエラーが発生しました:\r\n" + se.Message + 
                        errorText, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else {
                MessageBox.Show("プロパティスクリプトでエラーが発生しました:\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Eventの関連するメソッド
        private void OnRefreshRequest(Rectangle r) {
            if (refreshRequest != null) {
                refreshRequest(this, new HaveValueEventArgs<Rectangle>(r));
            }
        }

        private void OnHistoryRequest(HistoryEventArgs e) {
            if (historyRequest != null) {
                historyRequest(this, e);
            }
        }

        private void OnHeightChanged() {
            if (heightChanged != null) {
                heightChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Eventを受け取るメソッド
        private void textBox_Leave(object sender, EventArgs e) {
            Defocus();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                Defocus();
            }
        }

        private void 全て選択AToolStripMenuItem_Click(object sender, EventArgs e) {
            textBox.SelectAll();
        }

        private void 削除DToolStripMenuItem_Click(object sender, EventArgs e) {
            if (textBox.SelectionLength < 1) {
                // With nothing selected, one character after the caret is selected so WM_CLEAR
                // deletes it the way the Delete key does.
                textBox.SelectionLength = 1;
            }
            const int WM_CLEAR = 0x0303;
            GeneralUtils.SendMessage(new HandleRef(textBox, textBox.Handle), WM_CLEAR, 0, 0);
        }

        private void 貼り付けPToolStripMenuItem_Click(object sender, EventArgs e) {
            textBox.Paste();
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e) {
            textBox.Copy();
        }

        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e) {
            textBox.Cut();
        }

        private void 元に戻すUToolStripMenuItem_Click(object sender, EventArgs e) {
            textBox.Undo();
        }
        #endregion

        #region フレーム関係
        void control_EndLoadProperty(object sender, EventArgs e) {
            // Runs only while visible; the error flag is recomputed in both directions here, a
            // message appears whenever an error is present, and the panel is asked to refresh this
            // control's rows.
            if (Visible == true) {
                error = m.ScriptManager != null && m.ScriptManager.Error;
                if (m.ScriptManager != null && m.ScriptManager.Error) {
                    ShowError(m.ScriptManager.LastError);
                }
                Refresh();
                OnRefreshRequest(new Rectangle(0, 0, -1, Height));
            }
        }

        void sc_FrameCursorChanged(object sender, EventArgs e) {
            // Same one-way check as in ChangeCode: only a newly reported error updates the flag
            // and shows a message.
            if (m.ScriptManager != null && error != m.ScriptManager.Error && m.ScriptManager.Error) {
                error = m.ScriptManager.Error;
                ShowError(m.ScriptManager.LastError);
                Refresh();
            }
        }
        #endregion

        #region 破棄
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Releases the script format, the editor TextBox and the designer components when
                // disposed explicitly.
                if (scriptFormat != null) {
                    scriptFormat.Dispose();
                }
                if (textBox != null) {
                    textBox.Dispose();
                }
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region CommonControl.ReplaceClassに対応したもの
        /// <summary>
        /// Explicit interface members forward to the inherited Control properties so the interface
        /// sees this control's real size, position and state.
        /// </summary>
        int ITurnChangeableControl.Height {
            get { return Height; }
        }

        int ITurnChangeableControl.Top {
            get { return Top; }
        }

        bool ITurnChangeableControl.Enabled {
            get { return Enabled; }
            set { Enabled = value; }
        }

        bool ITurnChangeableControl.Visible {
            get { return Visible; }
            set { Visible = value; }
        }
        #endregion
    }
}
