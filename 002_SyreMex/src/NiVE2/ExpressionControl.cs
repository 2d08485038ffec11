/*
 * Provides a collapsible row for editing one expression's four code parts: main code, methods and
 * fields, namespaces and references. It also has a read-only view of monitored properties. The
 * header is painted in OnPaint. The expanded body is drawn by the parent panel through
 * RenderControl, which also forwards mouse input through the Fire methods. Clicking the body lays
 * a shared multi-line TextBox over the parent panel. Defocus later commits that text through
 * ChangeCode, which raises HistoryRequest with an undoable entry and recompiles through
 * ExecuteCompile. The type field decides which part every step reads or writes, and the menu and
 * file handlers load and save all four parts together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NiVE2.CodeDom.Expression;
using NiVE2.Core;
using NiVE2.Data;
using NiVE2.Data.Project;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;
using NiVE2.Utils.History;


namespace NiVE2
{
    partial class ExpressionControl:
        UserControl,
        IRenderableControl,
        ITurnChangeableControl
    {
        /// <summary>
        /// Smallest total height that the drag-resize in FireMouseMove allows, scaled by the
        /// vertical DPI ratio. At a ratio of 1.5 it is (int)(58 × 1.5) = 87 pixels.
        /// </summary>
        static readonly int MinExtendHeight = (int)( 58f * GeneralUtils.DpiYRate );
        /// <summary>
        /// Section markers for the plain text file format. The save handler writes each marker on
        /// its own line followed by that part's code. The load handler switches its read state when
        /// a line, after trailing spaces are trimmed, equals one of them exactly.
        /// </summary>
        static readonly string mainCodeBlock = "[MainCode]";
        static readonly string methodCodeBlock = "[MethodCode]";
        static readonly string usingNamespaceBlock = "[UsingNamespace]";
        static readonly string referenceBlock = "[Reference]";

        #region フィールド

        /// <summary>
        /// Vertical offset that centres the toggle and error icons in the collapsed header row. It
        /// is fixed once in the constructor from restHeight.
        /// </summary>
        readonly int ImageTop;
        /// <summary>
        /// Height added below the header when expanded. It starts at 81 and is overwritten by
        /// FireMouseDown drags, so collapsing and expanding again keeps the last dragged size.
        /// </summary>
        int extendHeight = 81;
        /// <summary>
        /// Backing value of Turn; this class only stores and returns it.
        /// </summary>
        int turn;

        /// <summary>
        /// Splitter position set through SplitterDistance. The header label width and the error
        /// icon position are measured from it.
        /// </summary>
        int split;
        /// <summary>
        /// Left indent applied to the toggle icon, the header labels and the hit areas tested in
        /// OnMouseDown.
        /// </summary>
        int padding;

        /// <summary>
        /// Collapsed height taken from the designer size in the constructor. Extended adds
        /// extendHeight to it, and RestoreHeight reports it.
        /// </summary>
        int restHeight;

        /// <summary>
        /// Index into parsedProperty of the monitored property, or -1 for none. Both renderers
        /// check it against parsedProperty.Length because a monitor refresh can replace the array
        /// underneath it.
        /// </summary>
        int selectedProperty = -1;

        /// <summary>
        /// Last mouse Y seen during a resize drag. Each move measures its delta from here and then
        /// overwrites it.
        /// </summary>
        int clickPoint;

        /// <summary>
        /// Whether the body is shown; Extended keeps the control height in step with it.
        /// </summary>
        bool extended;
        /// <summary>
        /// Re-entry guard for Defocus while a commit is running.
        /// </summary>
        bool load;
        /// <summary>
        /// True from a FireMouseDown in the bottom strip until FireMouseUp; while set, mouse moves
        /// resize the control.
        /// </summary>
        bool click;
        /// <summary>
        /// Latched execution error that shows the error icon. Only ChangeCode and a file load clear
        /// it.
        /// </summary>
        bool error;

        /// <summary>
        /// Renderer whose FrameCursorChanged event commits any open edit and checks for execution
        /// errors; Dispose removes that handler.
        /// </summary>
        ScalableControlRenderer su;

        IExpressionItem expItem;

        ICompositionProperty comp;

        /// <summary>
        /// View chosen through contextMenuStrip1. It decides which expression field RenderControl
        /// draws, FireMouseDown loads into the text box and ChangeCode writes back.
        /// </summary>
        ExpressionShowType type;

        Expression exp;

        /// <summary>
        /// Single-line, non-wrapping, character-trimmed layout used for the header labels in
        /// OnPaint.
        /// </summary>
        StringFormat format;

        /// <summary>
        /// Wrapping layout used for multi-line code drawn in the expanded body.
        /// </summary>
        StringFormat expressionFormat;

        /// <summary>
        /// Editor shared by all four code views. It lives on the parent panel while editing and is
        /// hidden otherwise.
        /// </summary>
        TextBox textBox;

        /// <summary>
        /// Property picker whose items are rebuilt from monitor each time it opens.
        /// </summary>
        ContextMenuStrip menu;

        /// <summary>
        /// Edit commands attached to the text box; each item forwards to the TextBox's own editing
        /// method.
        /// </summary>
        ContextMenuStrip editMenu;

        /// <summary>
        /// Permanent picker entry that clears the selection. It survives every rebuild of menu and
        /// is disposed only in Dispose.
        /// </summary>
        ToolStripMenuItem なしToolStripMenuItem;

        ToolStripSeparator separator;

        /// <summary>
        /// Flattened leaves of monitor in depth-first order; selectedProperty indexes into this
        /// array.
        /// </summary>
        PropertyBase[] parsedProperty;

        /// <summary>
        /// Property tree as last received from the expression, used to build the nested picker
        /// menu.
        /// </summary>
        PropertyBase[] monitor;

        #endregion フィールド

        #region コンストラクタ

        public ExpressionControl( Expression expression,
                                  IExpressionItem item,
                                  ICompositionProperty composition,
                                  ScalableControlRenderer sc )
        {
            // The designer components must exist before the fields below read this.Height and
            // attach menus.
            InitializeComponent();
            this.exp = expression;
            this.expItem = item;
            this.su = sc;
            this.comp = composition;
            // Both subscriptions point at external objects and are removed again in Dispose.
            expression.RefreshPropertyMonitor += expression_RefreshPropertyMonitor;
            su.FrameCursorChanged += su_FrameCursorChanged;

            // Captures the collapsed height from the designer size; ImageTop at the end of the
            // constructor depends on it.
            restHeight = this.Height;
            format = new StringFormat( StringFormatFlags.NoWrap | StringFormatFlags.LineLimit );
            format.Trimming = StringTrimming.Character;
            expressionFormat = new StringFormat( StringFormatFlags.LineLimit );
            textBox = new TextBox();
            textBox.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ( (byte)( 128 ) ) );
            textBox.Multiline = true;
            textBox.WordWrap = true;
            // Starts hidden and without a parent; FireMouseDown adds it to the parent panel on
            // demand.
            textBox.Hide();
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Leave += textBox_Leave;
            textBox.KeyDown += textBox_KeyDown;
            menu = new ContextMenuStrip();
            menu.Opening += menu_Opening;

            // The none item shares the click handler of the generated leaf items, which tells it
            // apart by reference.
            なしToolStripMenuItem = new ToolStripMenuItem( "なし" );
            なしToolStripMenuItem.Click += PropertyMonitorToolStripMenuItem_Click;
            separator = new ToolStripSeparator();

            // Empty arrays rather than null, so the renderers, ParseProperty and the picker all
            // work before the first monitor refresh.
            parsedProperty = new PropertyBase[0];
            monitor = new PropertyBase[0];

            editMenu = new ContextMenuStrip();
            var undoItem = new ToolStripMenuItem( "元に戻す(&U)" );
            var separator1 = new ToolStripSeparator();
            var cutItem = new ToolStripMenuItem( "切り取り(&T)" );
            var copyItem = new ToolStripMenuItem( "コピー(&C)" );
            var pasteItem = new ToolStripMenuItem( "貼り付け(&P)" );
            var deleteItem = new ToolStripMenuItem( "削除(&D)" );
            var separator2 = new ToolStripSeparator();
            var selectAllItem = new ToolStripMenuItem( "全て選択(&A)" );
            // Shortcut keys are shown on the items; while the menu is closed, the text box handles
            // these keys natively.
            undoItem.ShortcutKeys = Keys.Control | Keys.Z;
            cutItem.ShortcutKeys = Keys.Control | Keys.X;
            copyItem.ShortcutKeys = Keys.Control | Keys.C;
            pasteItem.ShortcutKeys = Keys.Control | Keys.V;
            deleteItem.ShortcutKeys = Keys.Delete;
            selectAllItem.ShortcutKeys = Keys.Control | Keys.A;
            undoItem.Click += 元に戻すUToolStripMenuItem_Click;
            cutItem.Click += 切り取りTToolStripMenuItem_Click;
            copyItem.Click += コピーCToolStripMenuItem_Click;
            pasteItem.Click += 貼り付けPToolStripMenuItem_Click;
            deleteItem.Click += 削除DToolStripMenuItem_Click;
            selectAllItem.Click += 全て選択AToolStripMenuItem_Click;
            editMenu.Items.AddRange( new ToolStripItem[] { 
                undoItem,
                separator1,
                cutItem,
                copyItem,
                pasteItem,
                deleteItem,
                separator2,
                selectAllItem
            } );
            textBox.ContextMenuStrip = editMenu;

            // Centres the icon in the collapsed row. With a height of 19 and an icon 15 pixels
            // tall this gives (19 − 15) / 2 = 2.
            ImageTop = ( restHeight - ResourcesHelper.ExtendClose.Height ) / 2;
        }


        #endregion コンストラクタ

        #region プロパティ

        public int SplitterDistance
        {
            get { return split; }
            set
            {
                // Repaints only on a real change, since OnPaint lays out every header label from
                // split.
                if ( split != value ) {
                    split = value;
                    this.Refresh();
                }
            }
        }

        public int LayoutPadding
        {
            get { return padding; }
            set
            {
                // Stores the indent without repainting; a caller that changes it needs to refresh
                // the control itself.
                padding = value;
            }
        }

        public bool Extended
        {
            get { return extended; }
            set
            {
                // Setting the current value does nothing. Otherwise the height switches between
                // restHeight and restHeight + extendHeight, for example 19 + 81 = 100 with the
                // defaults. HeightChanged is then raised so the owner can relayout.
                if ( value != extended ) {
                    extended = value;

                    if ( extended ) {
                        this.Height = restHeight + extendHeight;
                    } else {
                        this.Height = restHeight;
                    }
                    OnHeightChanged();
                }
            }
        }

        public bool ForceRendering
        {
            // Fixed answer to the rendering interface: this control never asks to be forced to
            // render.
            get { return false; }
        }

        public bool FireMouseEvent
        {
            // Mouse input over the body always reaches the Fire methods.
            get { return true; }
        }

        #endregion プロパティ

        #region イベント

        /// <summary>
        /// Raised by OnRefreshRequest to ask the owner to redraw the area this control covers.
        /// </summary>
        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest;

        #endregion イベント

        #region メソッド

        /// <summary>
        /// コントロールを描画します
        /// </summary>
        /// <param name="g">GDI+ Graphics オブジェクト</param>
        /// <param name="y">描画のためのレイアウト開始位置</param>
        public void RenderControl( Graphics g, int y, RenderablePanel parent )
        {
            // Draws the expanded body onto the parent panel's Graphics at vertical offset y; while
            // collapsed, only the bottom line is drawn. The fill covers the full control height
            // starting at y.
            if ( extended ) {
                g.FillRectangle( SystemBrushes.Control, new Rectangle( 0, y, parent.Width, this.Height ) );

                // Main and Method draw their code across the full width. Using and Reference split
                // the width in half, with the built-in defaults on the left and the expression's
                // own list on the right, and a frame around each half.
                switch ( type ) {
                case ExpressionShowType.Main:
                    g.DrawString( exp.MainCode, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 0, y + 3, parent.Width, Height - 5 ), expressionFormat );
                    break;
                case ExpressionShowType.Method:
                    g.DrawString( exp.Method, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 0, y + 3, parent.Width, Height - 5 ), expressionFormat );
                    break;
                case ExpressionShowType.Using:
                    g.DrawString( "デフォルト\r\n" + Expression.BaseUseNamespace, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 3, y + 5, parent.Width * .5f - 7, Height - 9 ), expressionFormat );
                    g.DrawString( "名前空間(usingなし、改行区切り)\r\n" + exp.UseNamespace, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( parent.Width * .5f, y + 5, parent.Width * .5f - 11, Height - 9 ), expressionFormat );
                    // With a parent width of 300, parent.Width >> 1 is 150. The left frame then
                    // spans x 1 to 143 and the right frame x 146 to 287.
                    g.DrawRectangle( SystemPens.ControlDark, new Rectangle( 1, y + 1, ( parent.Width >> 1 ) - 8, this.Height - 6 ) );
                    g.DrawRectangle( SystemPens.ControlDark, new Rectangle( ( parent.Width >> 1 ) - 4, y + 1, ( parent.Width >> 1 ) - 9, this.Height - 6 ) );
                    break;
                case ExpressionShowType.Reference:
                    g.DrawString( "デフォルト\r\n" + Expression.BaseReferenceAssembly, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 3, y + 5, parent.Width * .5f - 7, Height - 9 ), expressionFormat );
                    g.DrawString( "参照(改行区切り)\r\n" + exp.ReferenceAssembly, this.Font, SystemBrushes.ControlText,
                                  new RectangleF( parent.Width * .5f, y + 5, parent.Width * .5f - 11, Height - 9 ), expressionFormat );
                    g.DrawRectangle( SystemPens.ControlDark, new Rectangle( 1, y + 1, ( parent.Width >> 1 ) - 8, this.Height - 6 ) );
                    g.DrawRectangle( SystemPens.ControlDark, new Rectangle( ( parent.Width >> 1 ) - 4, y + 1, ( parent.Width >> 1 ) - 9, this.Height - 6 ) );
                    break;
                case ExpressionShowType.Property:
                    // The bounds check keeps a stale index harmless after parsedProperty is
                    // replaced; an index out of range shows the prompt instead.
                    if ( selectedProperty > -1 && parsedProperty.Length > selectedProperty ) {
                        StringBuilder sb = new StringBuilder();
                        // Shows the property's name, its runtime type name, whether that type is
                        // public, and its ToString text.
                        sb.AppendLine( "プロパティ名: " + parsedProperty[ selectedProperty ].PropertyName );
                        sb.AppendLine( "型: " + parsedProperty[ selectedProperty ].GetType().Name );
                        sb.AppendLine( "IsPublic: " + ( parsedProperty[ selectedProperty ].GetType().IsPublic ).ToString() );
                        sb.AppendLine( "プロパティ: " + "\r\n" + parsedProperty[ selectedProperty ].ToString() );
                        g.DrawString( sb.ToString(), this.Font, SystemBrushes.ControlText,
                                      new RectangleF( 0, y + 3, parent.Width, Height - 5 ), expressionFormat );
                    } else {
                        g.DrawString( "表示するプロパティを選択してください", this.Font, SystemBrushes.ControlText,
                                      new RectangleF( 0, y + 3, parent.Width, Height - 5 ), expressionFormat );
                    }
                    break;
                }

                // Bevel line just above the bottom edge, inside the 3-pixel strip that
                // FireMouseDown treats as the resize handle.
                ControlRender.Draw3DRect( g, 0, y + Height - 3, parent.Width, 1, true, false );
            }

            // Bottom separator line, drawn whether or not the body is expanded.
            g.DrawLine( SystemPens.ControlLightLight, 0, y + this.Height - 1, parent.Width, y + this.Height - 1 );
        }

        /// <summary>
        /// 対象のコントロール内で、マウスダウンイベントを送信します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">押されているボタン</param>
        /// <param name="parent">親</param>
        public void FireMouseDown( Point point, MouseButtons buttons, RenderablePanel parent )
        {
            // Ignored while collapsed; the header toggle is handled by OnMouseDown instead.
            if ( extended ) {
                // Points above the last three pixels open the editor, and the bottom strip starts
                // a resize. With a height of 100, Y 0 to 96 edits and Y 97 or more begins a drag.
                if ( point.Y < ( Height - 3 ) ) {
                    // The property view is read-only, so clicks there open no editor.
                    if ( type != ExpressionShowType.Property ) {
                        switch ( type ) {
                        case ExpressionShowType.Main:
                            textBox.Text = exp.MainCode;
                            break;
                        case ExpressionShowType.Method:
                            textBox.Text = exp.Method;
                            break;
                        case ExpressionShowType.Using:
                            textBox.Text = exp.UseNamespace;
                            break;
                        case ExpressionShowType.Reference:
                            textBox.Text = exp.ReferenceAssembly;
                            break;
                        }

                        // The text box covers the whole parent panel from its origin. Defocus
                        // commits and hides it, which happens on Leave, on Escape, on a frame
                        // cursor change or on a view switch.
                        textBox.Size = parent.Size;
                        textBox.Location = new Point( 0, 0 );
                        parent.Controls.Add( textBox );
                        textBox.Show();
                        textBox.Focus();
                    }
                } else {
                    // Start of a resize drag. The Y position is recorded so FireMouseMove can
                    // apply incremental deltas.
                    Cursor.Current = Cursors.SizeNS;
                    clickPoint = point.Y;
                    click = true;
                }
            }
        }

        /// <summary>
        /// 対象のコントロール内で、マウスムーブイベントを送信します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">押されているボタン</param>
        /// <param name="parent">親</param>
        public void FireMouseMove( Point point, MouseButtons buttons, RenderablePanel parent )
        {
            if ( extended ) {
                // Shows the resize cursor during a drag or while hovering over the bottom strip.
                if ( click || point.Y > ( Height - 3 ) ) {
                    Cursor.Current = Cursors.SizeNS;
                } else {
                    Cursor.Current = Cursors.Default;
                }

                if ( click ) {
                    Cursor.Current = Cursors.SizeNS;
                    // Resizes by the movement since the last event. For example, Height 100,
                    // clickPoint 97 and point.Y 110 give 113, and extendHeight becomes 113 − 19 =
                    // 94 with the designer height. The height never goes below MinExtendHeight.
                    int rem = this.Height + point.Y - clickPoint;
                    if ( rem < MinExtendHeight )
                        rem = MinExtendHeight;
                    this.Height = rem;
                    extendHeight = rem - restHeight;
                    // Moving the anchor makes the next event measure only its own delta.
                    clickPoint = point.Y;

                    OnHeightChanged();
                }
            }
        }

        /// <summary>
        /// 対象のコントロール内で、マウスアップイベントを送信します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">押されているボタン</param>
        /// <param name="parent">親</param>
        public void FireMouseUp( Point point, MouseButtons buttons, RenderablePanel parent )
        {
            // Raises HeightChanged once more at the end of a drag, then clears the flag so later
            // moves stop resizing.
            if ( click ) {
                OnHeightChanged();
                click = false;
            }
        }

        /// <summary>
        /// 対象のコントロール内で、マウスダブルクリックイベントを送信します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">押されているボタン</param>
        /// <param name="parent">親</param>
        public void FireMouseDoubleClick( Point point, MouseButtons buttons, RenderablePanel parent )
        {
        }

        #endregion メソッド

        #region ITurnChangeableControl メンバ

        int ITurnChangeableControl.Height
        {
            get { return this.Height; }
        }

        int ITurnChangeableControl.Top
        {
            get { return this.Top; }
        }

        public int Turn
        {
            get { return turn; }
            set { turn = value; }
        }

        public int RestoreHeight
        {
            get { return restHeight; }
        }

        /// <summary>
        /// 常にfalseを返します
        /// </summary>
        public bool Selected
        {
            get { return false; }
            set { }
        }

        bool ITurnChangeableControl.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        bool ITurnChangeableControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        public event EventHandler TurnChanged;

        public event EventHandler HeightChanged;

        #endregion ITurnChangeableControl メンバ

        #region イベント

        public event EventHandler<HistoryEventArgs> HistoryRequest;

        #endregion イベント

        #region メソッド

        /// <summary>
        /// コンパイルを実行します
        /// </summary>
        /// <param name="expression">対象のエクスプレッション</param>
        /// <param name="item">対象のエクスプレッションアイテム</param>
        /// <param name="compositionCode">コンポジションコード</param>
        static void ExecuteCompile( Expression expression, IExpressionItem item, int compositionCode )
        {
            // Static because history actions call it with their stored arguments as well. It
            // compiles the current code, and a message appears only for CompileException or
            // TypeRefuseException; any other exception leaves Error set without a dialog.
            expression.Compile();

            if ( expression.Error ) {
                if ( expression.Exception is CompileException ) {
                    MessageBox.Show(
                        "コンパイルエラーが発生したため、このエクスプレッションは無視されます。" + "\r\n" +
                        "アイテム:" + item.ItemName + "\r\n" +
                        "アイテムコード:" + item.ItemCode.ToString() + "\r\n" +
                        expression.Exception.Message,
                        "エラー",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error );
                } else if ( expression.Exception is TypeRefuseException ) {
                    TypeRefuseException t = (TypeRefuseException)expression.Exception;
                    // For InconsistentInheritance the message omits the detected type and method.
                    // Every other refusal cause adds t.Type.Type.FullName and t.Type.Method.Name.
                    if ( t.Type.Cause == RefuseCause.InconsistentInheritance ) {
                        MessageBox.Show(
                            expression.Exception.Message + "\r\n" +
                            "アイテム:" + item.ItemName + "\r\n" +
                            "アイテムコード:" + item.ItemCode.ToString(),
                            "エラー",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error );
                    } else {
                        MessageBox.Show(
                            expression.Exception.Message + "\r\n" +
                            "アイテム:" + item.ItemName + "\r\n" +
                            "アイテムコード:" + item.ItemCode.ToString() + "\r\n" +
                            "検出された型:" + t.Type.Type.FullName + "\r\n" +
                            "検出された場所:" + t.Type.Method.Name,
                            "エラー",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error );
                    }
                }
            }

            // Whatever the outcome, the composition's layer collection, if one exists for this
            // code, refreshes its controls.
            LayerCollection l = LayerCollection.GetCollection( compositionCode );
            if ( l != null )
                l.RefreshControl();
        }

        /// <summary>
        /// コントロールと次のコントロールの境界を描画します
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="y">位置</param>
        /// <param name="width">幅</param>
        public void DrawSeparateControlLine( Graphics g, int y, int width )
        {
            // Same light line that RenderControl draws at the bottom, but at a position the owner
            // chooses.
            g.DrawLine( SystemPens.ControlLightLight, 0, y, width, y );
        }

        /// <summary>
        /// フォーカスアウトで即時変更表示を更新します
        /// </summary>
        public void Defocus()
        {
            // Does nothing when no edit is open, so the calls from frame changes and view switches
            // are cheap. The load flag makes nested calls return at once, for example when
            // ChangeCode or Hide ends up raising the text box's Leave.
            if ( !load && textBox.Visible ) {
                load = true;

                // Writes into the field chosen by the current type, so this commit has to happen
                // before type changes.
                ChangeCode( textBox.Text );

                textBox.Hide();
                load = false;
            }
        }

        /// <summary>
        /// コントロールの状態を表すアイコンの表示を変更します
        /// </summary>
        public void CheckExecuteError()
        {
            // Once an error is latched, later calls do nothing until ChangeCode or a file load
            // clears it, so the dialog appears once per failure rather than on every frame change.
            // Any error sets the icon, but only ExpressionException shows a message.
            if ( !error ) {
                error = exp.Error;
                if ( exp.Error && exp.Exception is ExpressionException ) {
                    MessageBox.Show(
                        "エクスプレッション評価中にエラーが発生しました。このエクスプレッションを除いて評価します。" + "\r\n" +
                        "アイテム:" + expItem.ItemName + "\r\n" +
                        "アイテムコード:" + expItem.ItemCode.ToString() + "\r\n" +
                        exp.Exception.Message,
                        "エラー",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error );
                }
            }
        }

        #endregion メソッド

        protected override void OnPaint( PaintEventArgs e )
        {
            // Paints the header inside the control itself. It draws the toggle icon, the title and
            // the error icon left of the splitter. When expanded it adds the current view name in
            // a sunken box, plus a property selector box for the property view.
            Graphics g = e.Graphics;
            if ( extended )
                g.DrawImageUnscaled( ResourcesHelper.ExtendOpen, 4 + padding, ImageTop );
            else
                g.DrawImageUnscaled( ResourcesHelper.ExtendClose, 4 + padding, ImageTop );

            // The label width is split − padding − 34. With split 200 and padding 10, the title
            // gets 156 pixels from x 27, leaving room for the error icon at split − 17.
            g.DrawString( "エクスプレッション", this.Font, SystemBrushes.ControlText,
                          new RectangleF( 17f + padding, 3, split - padding - 34f, restHeight - 3 ),
                          format );
            if ( error ) {
                g.DrawImageUnscaled( ResourcesHelper.Error, split - 17, ImageTop );
            }

            if ( extended ) {
                switch ( type ) {
                case ExpressionShowType.Main:
                    g.DrawString( "表示: メイン", this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 17f + padding, 24, split - padding - 34f, restHeight - 3 ),
                                  format );
                    break;
                case ExpressionShowType.Method:
                    g.DrawString( "表示: メソッド・フィールド", this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 17f + padding, 24, split - padding - 34f, restHeight - 3 ),
                                  format );
                    break;
                case ExpressionShowType.Using:
                    g.DrawString( "表示: 名前空間", this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 17f + padding, 24, split - padding - 34f, restHeight - 3 ),
                                  format );
                    break;
                case ExpressionShowType.Reference:
                    g.DrawString( "表示: 参照", this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 17f + padding, 24, split - padding - 34f, restHeight - 3 ),
                                  format );
                    break;
                case ExpressionShowType.Property:
                    g.DrawString( "表示: プロパティ", this.Font, SystemBrushes.ControlText,
                                  new RectangleF( 17f + padding, 24, split - padding - 34f, restHeight - 3 ),
                                  format );
                    ControlRender.Draw3DRect( g, 17f + padding, 24 + restHeight - 4, split - padding - 18, restHeight - 3, true, false );
                    // The selected name is drawn at y 42. The fallback なし uses 24 + restHeight −
                    // 1, which is also 42 with the designer height of 19.
                    if ( selectedProperty > -1 && parsedProperty.Length > selectedProperty ) {
                        g.DrawString( parsedProperty[ selectedProperty ].PropertyName, this.Font, SystemBrushes.ControlText,
                                      new RectangleF( 17f + padding, 42, split - padding - 34f, restHeight - 3 ),
                                      format );
                    } else {
                        g.DrawString( "なし", this.Font, SystemBrushes.ControlText,
                                      new RectangleF( 17f + padding, 24 + restHeight - 1, split - padding - 34f, restHeight - 3 ),
                                      format );
                    }
                    break;
                }
                ControlRender.Draw3DRect( g, 17f + padding, 21, split - padding - 18, restHeight - 3, true, false );
            }

            // Bottom edge line inside the control, matching the one RenderControl draws on the
            // panel.
            g.DrawLine( SystemPens.ControlLightLight, 0, this.Height - 1, this.Width, this.Height - 1 );
        }

        protected override void OnMouseDown( MouseEventArgs e )
        {
            // The toggle hit area runs from padding to padding + 19 across and 0 to 19 down. With
            // padding 10, a click at x 15, y 5 flips Extended and is not passed on.
            if ( e.X > padding - 1 && e.X < padding + 20 && e.Y > -1 && e.Y < 20 ) {
                Extended = !extended;
                return;
            } else if ( extended && e.Button == MouseButtons.Left ) {
                // Left clicks on the view-name row (y 20 to 19 + restHeight, between the toggle
                // and the splitter) open the view menu. In the property view, the next row down
                // opens the property picker.
                if ( e.X > padding + 17 && e.X < split && e.Y > 19 && e.Y < ( 20 + restHeight ) ) {
                    contextMenuStrip1.Show( this, e.Location );
                    return;
                } else if ( type == ExpressionShowType.Property && e.X > padding + 17 && e.X < split && e.Y > ( 20 + restHeight ) && e.Y < ( 20 + restHeight + restHeight ) ) {
                    menu.Show( this, e.Location );
                    return;
                }
            }
            // Every other click goes to the base handler so the normal mouse events still fire.
            base.OnMouseDown( e );
        }

        private PropertyBase[] ParseProperty( PropertyBase[] property )
        {
            // Flattens the tree depth-first: containers add their children recursively and only
            // leaves are kept. A set holding A and B followed by leaf C gives [A, B, C], the order
            // selectedProperty refers to. Null entries match neither container test and are added
            // as leaves.
            List<PropertyBase> list = new List<PropertyBase>();
            for ( int i = 0; i < property.Length; i++ ) {
                if ( property[ i ] is AddablePropertyBase ) {
                    list.AddRange( ParseProperty( ( (AddablePropertyBase)property[ i ] ).Properties ) );
                } else if ( property[ i ] is PropertySetBase ) {
                    list.AddRange( ParseProperty( ( (PropertySetBase)property[ i ] ).Properties ) );
                } else {
                    list.Add( property[ i ] );
                }
            }
            return list.ToArray();
        }

        private ToolStripMenuItem[] CreatePropertyMenuItem( PropertyBase[] property )
        {
            // Mirrors the same tree as nested menu items and skips nulls. Containers become
            // submenus without a click handler. Each leaf keeps its property in Tag so the click
            // handler can find it in parsedProperty by reference.
            List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();
            for ( int i = 0; i < property.Length; i++ ) {
                if ( property[ i ] != null ) {
                    ToolStripMenuItem item = new ToolStripMenuItem( property[ i ].PropertyName );
                    item.Tag = property[ i ];
                    if ( property[ i ] is PropertySetBase ) {
                        item.DropDownItems.AddRange( CreatePropertyMenuItem( ( (PropertySetBase)property[ i ] ).Properties ) );
                    } else if ( property[ i ] is AddablePropertyBase ) {
                        item.DropDownItems.AddRange( CreatePropertyMenuItem( ( (AddablePropertyBase)property[ i ] ).Properties ) );
                    } else {
                        item.Click += PropertyMonitorToolStripMenuItem_Click;
                    }
                    items.Add( item );
                }
            }
            return items.ToArray();
        }

        private void ChangeCode( string text )
        {
            // Writes the text into the field chosen by type, and only when it differs from the
            // current value builds one undo entry holding the old and new code. A type with no
            // case here, such as the property view, changes nothing.
            string prev = "";

            IHistory h = null;

            switch ( type ) {
            case ExpressionShowType.Main:
                if ( !text.Equals( exp.MainCode ) ) {
                    prev = exp.MainCode;
                    exp.MainCode = text;
                    // The action takes every input as an argument. History replays it with the
                    // previous text in one direction and the new text in the other, and each
                    // replay reassigns the field and recompiles.
                    NiVE2.Utils.Action<Expression, IExpressionItem, int, string> mainChanger = ( expression, item, compositionCode, code ) => {
                        expression.MainCode = code;
                        ExecuteCompile( expression, item, compositionCode );
                    };
                    h = HistoryFactory.MakeSingle( mainChanger,
                                                   new object[] { exp, expItem, comp.ItemCode, prev },
                                                   new object[] { exp, expItem, comp.ItemCode, text } );
                }
                break;
            case ExpressionShowType.Method:
                if ( !text.Equals( exp.Method ) ) {
                    prev = exp.Method;
                    exp.Method = text;
                    NiVE2.Utils.Action<Expression, IExpressionItem, int, string> methodChanger = ( expression, item, compositionCode, code ) => {
                        expression.Method = code;
                        ExecuteCompile( expression, item, compositionCode );
                    };
                    h = HistoryFactory.MakeSingle( methodChanger,
                                                   new object[] { exp, expItem, comp.ItemCode, prev },
                                                   new object[] { exp, expItem, comp.ItemCode, text } );
                }
                break;
            case ExpressionShowType.Using:
                if ( !text.Equals( exp.UseNamespace ) ) {
                    prev = exp.UseNamespace;
                    exp.UseNamespace = text;
                    NiVE2.Utils.Action<Expression, IExpressionItem, int, string> usingChanger = ( expression, item, compositionCode, code ) => {
                        expression.UseNamespace = code;
                        ExecuteCompile( expression, item, compositionCode );
                    };
                    h = HistoryFactory.MakeSingle( usingChanger,
                                                   new object[] { exp, expItem, comp.ItemCode, prev },
                                                   new object[] { exp, expItem, comp.ItemCode, text } );
                }
                break;
            case ExpressionShowType.Reference:
                if ( !text.Equals( exp.ReferenceAssembly ) ) {
                    prev = exp.ReferenceAssembly;
                    exp.ReferenceAssembly = text;
                    NiVE2.Utils.Action<Expression, IExpressionItem, int, string> referenceChanger = ( expression, item, compositionCode, code ) => {
                        expression.ReferenceAssembly = code;
                        ExecuteCompile( expression, item, compositionCode );
                    };
                    h = HistoryFactory.MakeSingle( referenceChanger,
                                                   new object[] { exp, expItem, comp.ItemCode, prev },
                                                   new object[] { exp, expItem, comp.ItemCode, text } );
                }
                break;
            }

            // Unchanged text produces no history and no compile. On a change, the latched error is
            // cleared first so CheckExecuteError can report failures of the new code; then the
            // entry goes to the owner and the code is compiled at once.
            if ( h != null ) {
                error = false;
                OnHistoryRequest( new HistoryEventArgs( h, HistoryMessage.ChangeExpressionCode ) );
                ExecuteCompile( exp, expItem, comp.ItemCode );
            }
        }

        /// <summary>
        /// リフレッシュ要求イベントを発行します
        /// </summary>
        private void OnRefreshRequest()
        {
            // Passes a rectangle from the origin with width −1 and the current height; how the
            // owner reads these values is up to the owner.
            if ( RefreshRequest != null )
                RefreshRequest( this, new HaveValueEventArgs<Rectangle>( new Rectangle( 0, 0, -1, Height ) ) );
        }

        private void OnHeightChanged()
        {
            if ( HeightChanged != null ) {
                HeightChanged( this, EventArgs.Empty );
            }
        }

        private void OnHistoryRequest( HistoryEventArgs e )
        {
            if ( HistoryRequest != null ) {
                HistoryRequest( this, e );
            }
        }

        /// <summary>
        /// Keeps the raw tree for the picker and the flattened leaves for indexing, then requests a
        /// redraw. selectedProperty stays a plain number, so after a refresh it may point at
        /// another leaf or fall out of range.
        /// </summary>
        private void expression_RefreshPropertyMonitor( object sender, PropertyMonitorEventArgs e )
        {
            monitor = e.Properties;
            parsedProperty = ParseProperty( e.Properties );
            OnRefreshRequest();
        }

        private void PropertyMonitorToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // なし clears the selection. Otherwise the index is found by reference in the current
            // parsedProperty, which gives −1 if the monitor was refreshed after the menu was
            // built. Refresh repaints the header, and OnRefreshRequest the body.
            if ( sender == なしToolStripMenuItem ) {
                selectedProperty = -1;
            } else {
                PropertyBase p = (PropertyBase)( (ToolStripMenuItem)sender ).Tag;
                selectedProperty = Array.FindIndex<PropertyBase>( parsedProperty, x => ReferenceEquals( x, p ) );
            }
            this.Refresh();
            OnRefreshRequest();
        }

        private void menu_Opening( object sender, CancelEventArgs e )
        {
            // The permanent なし item and separator are detached first so that disposing the
            // generated items leaves them intact. The items are copied out before Clear so they
            // can still be disposed afterwards. The tree is then rebuilt from the latest monitor.
            menu.Items.Remove( なしToolStripMenuItem );
            menu.Items.Remove( separator );
            var a = new ToolStripItem[ menu.Items.Count ];
            menu.Items.CopyTo( a, 0 );
            menu.Items.Clear();
            for ( int i = 0 ; i < a.Length ; i++ )
                a[ i ].Dispose();
            menu.Items.Add( なしToolStripMenuItem );
            menu.Items.Add( separator );
            menu.Items.AddRange( CreatePropertyMenuItem( monitor ) );
        }

        private void su_FrameCursorChanged( object sender, EventArgs e )
        {
            // Moving the frame commits any open edit first, then reports an error from the last
            // evaluation.
            Defocus();
            CheckExecuteError();
        }

        private void 全て選択AToolStripMenuItem_Click( object sender, EventArgs e )
        {
            textBox.SelectAll();
        }

        private void 削除DToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // An empty selection is widened to the one character after the caret before window
            // message 771 is sent to the text box's native handle.
            if ( textBox.SelectionLength < 1 )
                textBox.SelectionLength = 1;
            GeneralUtils.SendMessage( new System.Runtime.InteropServices.HandleRef( textBox, textBox.Handle ), 771, 0, 0 );
        }

        private void 貼り付けPToolStripMenuItem_Click( object sender, EventArgs e )
        {
            textBox.Paste();
        }

        private void コピーCToolStripMenuItem_Click( object sender, EventArgs e )
        {
            textBox.Copy();
        }

        private void 切り取りTToolStripMenuItem_Click( object sender, EventArgs e )
        {
            textBox.Cut();
        }

        private void 元に戻すUToolStripMenuItem_Click( object sender, EventArgs e )
        {
            textBox.Undo();
        }

        private void 表示ToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // Clicking the view that is already checked does nothing. Otherwise the open edit is
            // committed under the old type, and all items are unchecked before the chosen one is
            // checked, so exactly one view stays checked.
            if ( !( (ToolStripMenuItem)sender ).Checked ) {

                Defocus();

                // The loop casts every item to ToolStripMenuItem, so contextMenuStrip1 must not
                // hold separators or other item types.
                foreach ( ToolStripMenuItem c in contextMenuStrip1.Items )
                    c.Checked = false;

                if ( sender == メインToolStripMenuItem ) {
                    type = ExpressionShowType.Main;
                    メインToolStripMenuItem.Checked = true;
                } else if ( sender == メソッドフィールドToolStripMenuItem ) {
                    type = ExpressionShowType.Method;
                    メソッドフィールドToolStripMenuItem.Checked = true;
                } else if ( sender == 名前空間ToolStripMenuItem ) {
                    type = ExpressionShowType.Using;
                    名前空間ToolStripMenuItem.Checked = true;
                } else if ( sender == 参照ToolStripMenuItem ) {
                    type = ExpressionShowType.Reference;
                    参照ToolStripMenuItem.Checked = true;
                } else {
                    type = ExpressionShowType.Property;
                    プロパティToolStripMenuItem.Checked = true;
                    Refresh();
                }

                this.Refresh();
                OnRefreshRequest();
            }
        }

        private void エクスプレッションの読み込みLToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // A chosen name ending in exactly ".nvec" (the comparison is case-sensitive) is read
            // as preset data; every other file is parsed as the bracketed text format.
            using ( var o = new OpenFileDialog() ) {
                o.Filter = "エクスプレッションを記述したファイル(*.nvec,*.txt)|*.nvec;*.txt" +
                    "|NiVE Expression Code|*.nvec|テキストファイル(*.txt)|*.txt";
                if ( o.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                    string main = "";
                    string method = "";
                    string u = "";
                    string r = "";

                    if ( Path.GetExtension( o.FileName ).Equals( ".nvec" ) ) {
                        PresetData p = DataController.LoadPresetData( o.FileName );
                        // Rejects a preset that failed to load, one written with a newer data
                        // version than this program handles, or one of another preset type. Each
                        // case shows a message and leaves the expression untouched.
                        if ( p == null ) {
                            MessageBox.Show( "エクスプレッションコードの読み込みに失敗しました",
                                             "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
                            return;
                        } else if ( p.Data.DataVersion > DataController.NewestProjectDataVersion ) {
                            MessageBox.Show( "エクスプレッションコードの読み込みに失敗しました。本体のバージョンが古い可能性があります。",
                                             "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
                            return;
                        } else if ( p.Type != PresetDataType.Expression ) {
                            MessageBox.Show( "読み込まれたプリセットはエクスプレッションコードではありません",
                                             "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
                            return;
                        } else {
                            var c = DataController.Deserialize( p.Data.SerializedData ) as ExpressionData;
                            if ( c != null ) {
                                main = c.MainCode;
                                method = c.Method;
                                u = c.UseNamespace;
                                r = c.ReferenceAssembly;
                            } else {
                                MessageBox.Show( "エクスプレッションコードの読み込みに失敗しました",
                                                 "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
                                return;
                            }
                        }
                    } else {
                        using ( var f = new StreamReader( o.FileName ) ) {
                            string line = "";

                            // Text before the first marker is dropped because state starts as
                            // None. Lines [MainCode], a, [Reference], b give main "a" plus CRLF, r
                            // "b" plus CRLF, and empty method and namespace parts.
                            var state = AutomationCodeReadState.None;
                            while ( ( line = f.ReadLine() ) != null ) {
                                // Trailing spaces are trimmed from code lines as well as markers,
                                // and every kept line gets CRLF appended.
                                line = line.TrimEnd( new char[] { ' ' } );
                                if ( mainCodeBlock.Equals( line ) ) {
                                    state = AutomationCodeReadState.MainCode;
                                } else if ( methodCodeBlock.Equals( line ) ) {
                                    state = AutomationCodeReadState.MethodCode;
                                } else if ( usingNamespaceBlock.Equals( line ) ) {
                                    state = AutomationCodeReadState.UsingNamespace;
                                } else if ( referenceBlock.Equals( line ) ) {
                                    state = AutomationCodeReadState.Reference;
                                } else {
                                    switch ( state ) {
                                    case AutomationCodeReadState.MainCode: main += line + "\r\n"; continue;
                                    case AutomationCodeReadState.MethodCode: method += line + "\r\n"; continue;
                                    case AutomationCodeReadState.UsingNamespace: u += line + "\r\n"; continue;
                                    case AutomationCodeReadState.Reference: r += line + "\r\n"; continue;
                                    }
                                }
                            }
                        }
                    }

                    // Parts missing from the file stay empty strings, so a load replaces all four
                    // parts. Nothing happens, and no history is added, if all four already match.
                    if ( !main.Equals( exp.MainCode ) || !method.Equals( exp.Method ) ||
                         !u.Equals( exp.UseNamespace ) || !r.Equals( exp.ReferenceAssembly ) ) {
                        // The snapshot is taken before the assignments, so the old side of the
                        // history restores all four parts in one step.
                        ExpressionData pd = exp.SaveData();

                        exp.MainCode = main;
                        exp.Method = method;
                        exp.UseNamespace = u;
                        exp.ReferenceAssembly = r;

                        // Clears the latched error so failures of the loaded code are reported
                        // again.
                        error = false;

                        // Undo and redo reload a whole ExpressionData snapshot into this control's
                        // expression and recompile; the new side is a snapshot taken after the
                        // assignments.
                        NiVE2.Utils.Action<Expression, IExpressionItem, int, ExpressionData> loader = ( expression, item, compositionCode, code ) => {
                            exp.LoadData( code, false );
                            ExecuteCompile( expression, item, compositionCode );
                        };

                        OnHistoryRequest( new HistoryEventArgs(
                            HistoryFactory.MakeSingle( loader,
                                                       new object[] { exp, expItem, comp.ItemCode, pd },
                                                       new object[] { exp, expItem, comp.ItemCode, exp.SaveData() } ),
                            HistoryMessage.ChangeExpressionCode ) );

                        // Compiles the loaded code right away, as ChangeCode does for a single
                        // part.
                        ExecuteCompile( exp, expItem, comp.ItemCode );
                    }
                }
            }
        }

        private void エクスプレッションの保存SToolStripMenuItem_Click( object sender, EventArgs e )
        {
            using ( SaveFileDialog s = new SaveFileDialog() ) {
                s.Filter = "NiVE Expression Code|*.nvec|テキストファイル(*.txt)|*.txt";
                if ( s.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {

                    // .nvec wraps the serialized expression in an Expression preset stamped with
                    // the newest data version, the value the load path compares against.
                    if ( Path.GetExtension( s.FileName ).Equals( ".nvec" ) ) {
                        var d = new DataBox();
                        d.DataVersion = DataController.NewestProjectDataVersion;
                        d.SerializedData = DataController.Serialize( exp.SaveData(), DataController.NewestProjectDataVersion );

                        DataController.SavePresetData( new PresetData() { Data = d, Type = PresetDataType.Expression }, s.FileName );
                    } else {
                        // Every other name gets the text format: each marker is followed by its
                        // code, in the order the load handler recognises.
                        using ( var f = new StreamWriter( s.FileName ) ) {
                            f.WriteLine( mainCodeBlock );
                            f.WriteLine( exp.MainCode );
                            f.WriteLine( methodCodeBlock );
                            f.WriteLine( exp.Method );
                            f.WriteLine( usingNamespaceBlock );
                            f.WriteLine( exp.UseNamespace );
                            f.WriteLine( referenceBlock );
                            f.WriteLine( exp.ReferenceAssembly );
                        }
                    }
                }
            }
        }

        private void textBox_Leave( object sender, EventArgs e )
        {
            // Losing focus commits the edit through the same path as a frame change.
            Defocus();
        }

        private void textBox_KeyDown( object sender, KeyEventArgs e )
        {
            // Escape commits the text as well; it does not discard the edit.
            if ( e.KeyCode == Keys.Escape )
                Defocus();
        }

        protected override void Dispose( bool disposing )
        {
            // First detaches from the expression and renderer events so they stop calling into
            // this control. Then it disposes the menus, text box, string formats and designer
            // components it created. The なし item and separator are disposed directly because
            // before the picker first opens they belong to no menu.
            if ( disposing ) {
                su.FrameCursorChanged -= su_FrameCursorChanged;
                exp.RefreshPropertyMonitor -= expression_RefreshPropertyMonitor;
                if ( menu != null )
                    menu.Dispose();
                if ( editMenu != null )
                    editMenu.Dispose();
                if ( なしToolStripMenuItem != null )
                    なしToolStripMenuItem.Dispose();
                if ( separator != null )
                    separator.Dispose();
                if ( textBox != null )
                    textBox.Dispose();
                if ( format != null )
                    format.Dispose();
                if ( expressionFormat != null )
                    expressionFormat.Dispose();
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
