/*
 * Draws one layer row of a timeline and handles its input. The row has a fixed-height header with
 * switches, name and parent cells that OnPaint draws on the control itself, plus a time bar that a
 * parent RenderablePanel draws through RenderControl and drives through the Fire* mouse methods.
 * When the row is extended, child editors are stacked below the header: input properties, the
 * effect collection, layer properties and the expression, chosen by the layer's SpecialItemType.
 * The code keeps their tops, widths, splitter positions and selection in step. Switch clicks and
 * bar drags end by raising events that carry the requested change, and a drag writes the layer
 * live only as a preview. The property setters apply a change and repaint only the affected header
 * cell. Height, history, refresh and selection events from the children are raised again from this
 * control, with positions converted into its own coordinates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.CodeDom.Expression;
using NiVE2.Data;
using NiVE2.Drawing;
using NiVE2.Plugin.Utils;

namespace NiVE2
{
    /// <summary>
    /// Children exist by layer type. None and Text get iProperty, effect, lProperty and expression.
    /// Empty and Shape get iProperty, lProperty and expression. Every other type gets only
    /// lProperty and expression. iProperty and effect stay null when absent, so every method here
    /// checks SpecialItemType with the same two groupings before touching them, and any new code
    /// that reaches them must do the same.
    /// </summary>
    class LayerControl : UserControl, IRenderableControl, ITurnChangeableControl, IManagedControl
    {
        private IContainer components = null;
        /// <summary>
        /// Width the layout was designed for. The constructor scales split by Width / InitialWidth,
        /// so a control that is still 430 wide gets a 100-pixel name column.
        /// </summary>
        private const int InitialWidth = 430;

        /// <summary>
        /// Backing delegates for the public events declared further down. Each is null until a
        /// handler is added, which is why every On... raiser near the end checks for null before
        /// invoking.
        /// </summary>
        private EventHandler RealtimePropertyChangeEvent;
        private EventHandler SelectLayerChangeEvent;
        private EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequestEvent;
        private EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequestEvent;
        private EventHandler TurnChangedEvent;
        private EventHandler HeightChangedEvent;
        private EventHandler<HistoryEventArgs> HistoryRequestEvent;
        private EventHandler EnableVideoChangeEvent;
        private EventHandler EnableAudioChangeEvent;
        private EventHandler EnableShyChangeEvent;
        private EventHandler EnableHighRenderingQualityChangeEvent;
        private EventHandler EnableEffectChangeEvent;
        private EventHandler FrameBlendModeChangeEvent;
        private EventHandler EnableMotionBlurChangeEvent;
        private EventHandler Enable3DChangeEvent;
        private EventHandler SelectPropertyChangeEvent;
        private EventHandler<HaveValueEventArgs<ILayerProperty>> ParentLayerChangeEvent;
        private EventHandler<HaveValueEventArgs<double>> MoveInPointEvent;
        private EventHandler<HaveValueEventArgs<double>> MoveOutPointEvent;
        private EventHandler<HaveValueEventArgs<double>> MovePositionEvent;
        private EventHandler<HaveValueEventArgs<double>> MoveSlipEvent;
        private EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequestEvent;

        /// <summary>
        /// Vertical offsets that centre the switch boxes, icons, the expand arrow and the colour
        /// square inside the header row. They are readonly, so they are computed once from
        /// restHeight at the very end of the constructor and never follow later size changes.
        /// </summary>
        private readonly int LayerSwitchTop;
        private readonly int EnableSwitchTop;
        private readonly int EnableSwitchImageTop;
        private readonly int LayerSwitchImageTop2;
        private readonly int LayerSwitchImageTop3;
        private readonly int ArrowImageTop;
        private readonly int RectangleTop;

        /// <summary>
        /// split is the width of the name column that starts at x 106, so every header cell to its
        /// right is drawn and hit-tested at a fixed offset plus split. bw is the rest of the width
        /// at construction. restHeight is the collapsed header height. The initial 100 is
        /// overwritten in the constructor.
        /// </summary>
        private int split = 100, bw, restHeight;

        /// <summary>
        /// extended means the child stack is shown below the header. layerName picks ItemName over
        /// BaseItemName for the layer and parent cells. selected adds a dark header fill and a
        /// shaded bar.
        /// </summary>
        private bool extended, layerName, selected;
        /// <summary>
        /// Switch support for this layer, read once from composition.GetSupport() in the
        /// constructor. These flags decide both whether the 3D, motion-blur and quality switches
        /// are drawn and whether clicks on them are acted on.
        /// </summary>
        private bool enable3D, enableMotionBlur, enableQuality;
        /// <summary>
        /// Drag mode set by a left press on the bar. iclick drags the in point handle, oclick the
        /// out point handle, pclick the body (layer position), and lclick the trimmed ends
        /// (MoveSlip). FireMouseDown sets at most one of them and FireMouseUp clears it.
        /// </summary>
        private bool iclick, oclick, pclick, lclick;
        /// <summary>
        /// oldValue is the press-time Position, InPoint or OutPoint that a drag is measured from
        /// and restored to on release. sx is the press x in scrolled coordinates (point.X +
        /// su.Position), so auto-scrolling during a drag does not distort the delta.
        /// </summary>
        private double oldValue, sx;
        /// <summary>
        /// The child editor that received the press. Later FireMouseMove and FireMouseUp calls go
        /// straight to it, even if the pointer leaves its area, until FireMouseUp or
        /// FireMouseDoubleClick clears it.
        /// </summary>
        private object clickObject;
        /// <summary>
        /// Colour category decided once in the constructor. RenderControl uses it for the bar and
        /// OnPaint for the small colour square.
        /// </summary>
        private ItemType type;
        private ICompositionProperty comp;
        private ILayerProperty layerProperty;
        private StringFormat format;
        /// <summary>
        /// Shared scroll and scale source. su.Position is the horizontal scroll in pixels, and
        /// su.FramePerSecond and su.FramePerPixel drive every time-to-pixel conversion in this
        /// file.
        /// </summary>
        private ScalableControlRenderer su;
        private LastSelectObject last;
        private LayerPropertyControl lProperty;
        private InputPropertyControl iProperty;
        private EffectCollection effect;
        private ExpressionControl expression;
        /// <summary>
        /// parentList is the pop-up of possible parent layers opened from the header's parent cell.
        /// menu is the right-click menu on the bar.
        /// </summary>
        private ContextMenuStrip parentList, menu;

        /// <summary>
        /// Sets the collapsed size to 430 by 19 with double buffering and attaches
        /// LayerControl_SizeChanged. The size is assigned before the handler is attached, so that
        /// first resize does not run it.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "LayerControl";
            this.Size = new Size(InitialWidth, 19);
            this.SizeChanged += new EventHandler(LayerControl_SizeChanged);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// レイヤーのコンストラクタ
        /// </summary>
        public LayerControl(ILayerProperty layer, ICompositionProperty composition, ScalableControlRenderer scRender, LastSelectObject lastSelect)
        {
            // layerProperty is assigned before InitializeComponent because
            // LayerControl_SizeChanged reads layerProperty.SpecialItemType without a null check,
            // and InitializeComponent attaches that handler.
            this.layerProperty = layer;
            InitializeComponent();

            // Read before any children exist, so restHeight is the collapsed header height, 19
            // unless auto-scaling changed it. It becomes the y of the first child and the Height
            // restored when the row collapses.
            restHeight = this.Height;
            // Scales the name column to the actual width. At width 430, size is 1.0, split is 100
            // and bw is 330. At width 860, split is 200 and bw is 660.
            double size = this.Width / (double)InitialWidth;
            split = (int)(100 * size);
            bw = this.Width - split;
            // NoWrap with LineLimit and character trimming makes the turn, name and parent cells
            // cut long text at a character instead of wrapping into a second line.
            format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            format.Trimming = StringTrimming.Character;
            comp = composition;
            su = scRender;
            last = lastSelect;

            // Right-click menu for the bar. Each item's handler turns menu.Tag, a step index under
            // the cursor that FireMouseDown stores just before showing the menu, into a move
            // event. The separator keeps the dialog-based move apart from the cursor-based ones.
            menu = new ContextMenuStrip();
            ToolStripMenuItem moveInItem = new ToolStripMenuItem("カーソルの位置に開始点を移動(&S)"),
                moveOutItem = new ToolStripMenuItem("カーソルの位置に終了点を移動(&E)"),
                movePositionItem = new ToolStripMenuItem("カーソルの位置に位置を移動(&P)"),
                moveToItem = new ToolStripMenuItem("指定位置に移動(&M)");
            moveInItem.Click += new EventHandler(カーソルの位置に開始点を移動SToolStripMenuItem_Click);
            moveOutItem.Click += new EventHandler(カーソルの位置に終了点を移動EToolStripMenuItem_Click);
            movePositionItem.Click += new EventHandler(カーソルの位置に位置を移動PToolStripMenuItem_Click);
            moveToItem.Click += new EventHandler(指定位置に移動MToolStripMenuItem_Click);
            menu.Items.AddRange(new ToolStripItem[] { moveInItem, moveOutItem, movePositionItem, new ToolStripSeparator(), moveToItem });
            
            // Item 0 is the fixed "none" entry and item 1 a separator. ShowParentList keeps these
            // two and rebuilds everything after them. Item 0 has no Tag, so clicking it leads
            // parentItem_Click to raise ParentLayerChange with null.
            parentList = new ContextMenuStrip();
            parentList.Items.Add(new ToolStripMenuItem("-1:なし"));
            parentList.Items.Add(new ToolStripSeparator());
            parentList.Items[0].Padding = new Padding(0);
            parentList.Items[1].Padding = new Padding(0);
            parentList.Items[0].Click += new EventHandler(parentItem_Click);

            // Every layer type gets lProperty. split + 106 - Left puts the child's splitter at the
            // same x as the right edge of the header's name column, which spans 106 to 106 +
            // split. With Left 0 and split 100, that is 206. The same formula is used for every
            // child here and in SplitterDistance.
            lProperty = new LayerPropertyControl(su, lastSelect, layer.GetLayerMaterialControl(), layer);
            lProperty.LayoutPadding = 54;
            lProperty.Width = this.Width - lProperty.Left;
            lProperty.SplitterDistance = split + 106 - lProperty.Left;

            // None and Text layers stack iProperty at restHeight, effect directly below it, then
            // lProperty below effect. The Top of each child is derived from the one above, and
            // LayerControl_HeightChanged later keeps the same chain.
            if (layerProperty.SpecialItemType == SpecialItemType.None ||
                layerProperty.SpecialItemType == SpecialItemType.Text)
            {
                iProperty = new InputPropertyControl(su, lastSelect, layer.GetInputMaterialControl(), layer, layer.InputMaterialExpression);
                effect = new EffectCollection(scRender, lastSelect, layer);
                iProperty.Location = new Point(0, restHeight);
                effect.Location = new Point(0, iProperty.Top + iProperty.Height);
                lProperty.Location = new Point(0, effect.Top + effect.Height);
                iProperty.LayoutPadding = 54;
                effect.LayoutPadding = 54;
                iProperty.Width = this.Width - iProperty.Left;
                effect.Width = this.Width - effect.Left;
                iProperty.SplitterDistance = split + 106 - iProperty.Left;
                effect.SplitterDistance = split + 106 - effect.Left;

                // The same handler set is attached to each child. HeightChanged restacks,
                // HistoryRequest and RefreshRequest are raised again from this control,
                // SizeChanged fixes widths, and the two selection events keep exactly one child
                // editor selected.
                iProperty.HeightChanged += new EventHandler(LayerControl_HeightChanged);
                effect.HeightChanged += new EventHandler(LayerControl_HeightChanged);
                iProperty.HistoryRequest += LayerControl_HistoryRequest;
                effect.HistoryRequest += LayerControl_HistoryRequest;
                iProperty.RefreshRequest += LayerControl_RefreshRequest;
                effect.RefreshRequest += LayerControl_RefreshRequest;
                iProperty.RealtimePropertyChange += new EventHandler(LayerControl_RealtimePropertyChange);
                effect.RealtimePropertyChange += new EventHandler(LayerControl_RealtimePropertyChange);
                iProperty.SizeChanged += new EventHandler(LayerControl_SizeChanged);
                effect.SizeChanged += new EventHandler(LayerControl_SizeChanged);
                iProperty.SelectKeyFrameChanged += new EventHandler(LayerControl_SelectKeyFrameChanged);
                effect.SelectKeyFrameChanged += new EventHandler(LayerControl_SelectKeyFrameChanged);
                iProperty.SelectPropertyChanged += new EventHandler(LayerControl_SelectPropertyChanged);
                effect.SelectPropertyChanged += new EventHandler(LayerControl_SelectPropertyChanged);
                this.Controls.Add(iProperty);
                this.Controls.Add(effect);
            }
            else if (layer.SpecialItemType == SpecialItemType.Empty ||
                     layer.SpecialItemType == SpecialItemType.Shape)
            {
                // Empty and Shape layers get an input editor but no effect collection, so effect
                // stays null for them.
                iProperty = new InputPropertyControl(su, lastSelect, layer.GetInputMaterialControl(), layer, layer.InputMaterialExpression);
                iProperty.Location = new Point(0, restHeight);
                lProperty.Location = new Point(0, iProperty.Top + iProperty.Height);
                iProperty.LayoutPadding = 54;
                iProperty.Width = this.Width - iProperty.Left;
                iProperty.SplitterDistance = split + 106 - iProperty.Left;
                iProperty.HeightChanged += new EventHandler(LayerControl_HeightChanged);
                iProperty.HistoryRequest += LayerControl_HistoryRequest;
                iProperty.RefreshRequest += LayerControl_RefreshRequest;
                iProperty.RealtimePropertyChange += new EventHandler(LayerControl_RealtimePropertyChange);
                iProperty.SizeChanged += new EventHandler(LayerControl_SizeChanged);
                iProperty.SelectKeyFrameChanged += new EventHandler(LayerControl_SelectKeyFrameChanged);
                iProperty.SelectPropertyChanged += new EventHandler(LayerControl_SelectPropertyChanged);
                this.Controls.Add(iProperty);
            }
            else
            {
                // Any other type has only layer properties directly under the header. iProperty
                // and effect are both null from here on.
                lProperty.Location = new Point(0, restHeight);
            }

            lProperty.HeightChanged += new EventHandler(LayerControl_HeightChanged);
            lProperty.HistoryRequest += LayerControl_HistoryRequest;
            lProperty.RefreshRequest += LayerControl_RefreshRequest;
            lProperty.RealtimePropertyChange += new EventHandler(LayerControl_RealtimePropertyChange);
            lProperty.SizeChanged += new EventHandler(LayerControl_SizeChanged);
            lProperty.SelectKeyFrameChanged += new EventHandler(LayerControl_SelectKeyFrameChanged);
            lProperty.SelectPropertyChanged += new EventHandler(LayerControl_SelectPropertyChanged);

            // The expression editor always exists but is shown only while EnableLayerExpression is
            // set, and it always sits directly under lProperty. Unlike the other children, it is
            // not wired to RealtimePropertyChange or the selection events.
            expression = new ExpressionControl(layer.LayerMaterialExpression, (IExpressionItem)layer, composition, scRender);
            expression.LayoutPadding = 54;
            expression.SplitterDistance = split + 106 - expression.Left;
            expression.Width = this.Width - expression.Left;
            expression.Visible = layer.EnableLayerExpression;
            expression.Location = new Point(0, lProperty.Top + lProperty.Height);
            expression.HeightChanged += new EventHandler(LayerControl_HeightChanged);
            expression.HistoryRequest += LayerControl_HistoryRequest;
            expression.RefreshRequest += LayerControl_RefreshRequest;
            expression.SizeChanged += new EventHandler(LayerControl_SizeChanged);

            this.Controls.Add(lProperty);
            this.Controls.Add(expression);

            //3D化対応と視覚効果対応で分類
            if (layerProperty.HaveVideo ||
                layerProperty.IsImage ||
                (layer.SpecialItemType != SpecialItemType.None &&
                 layer.SpecialItemType != SpecialItemType.Camera &&
                 layer.SpecialItemType != SpecialItemType.Shape))
            {
                // Only video layers, image layers, and special types other than None, Camera and
                // Shape query the composition. For anything else all three flags stay false, so
                // those switches are neither drawn nor clickable. Motion blur and quality
                // additionally need a non-special or Text layer, while 3D does not.
                LayerSwitch switches = composition.GetSupport();
                if (!layerProperty.IsSpecialItem || layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    enableMotionBlur = switches.MotionBlur;
                    enableQuality = switches.HighRenderingQuality;
                }
                enable3D = switches.Enable3D;
            }

            //アイテムの形態で分類
            if (layer.Input is CompositionInput)
            {
                // The checks run in order and the first match wins. A composition input is
                // Composition even if it also has video, and an input with both video and audio is
                // Video. Special is the fallback for anything that is not a camera.
                type = ItemType.Composition;
            }
            else if (layer.Input.HaveVideo)
            {
                type = ItemType.Video;
            }
            else if (layer.Input.HaveAudio)
            {
                type = ItemType.Audio;
            }
            else if (layer.Input.IsImage)
            {
                type = ItemType.Image;
            }
            else if (layer.SpecialItemType == SpecialItemType.Camera)
            {
                type = ItemType.Camera;
            }
            else
            {
                type = ItemType.Special;
            }

            // Sets the transform editors to 2D or 3D from the stored flag so the first display
            // matches the layer. This runs even when enable3D is false; only the Enable3D setter
            // is gated by support.
            ChangeLayerPropertyMode(layer.Enable3D);

            // Centring with the default 19-pixel header: LayerSwitchTop is (19 - 15) / 2 = 2,
            // EnableSwitchTop is (int)1.5 = 1, so the enable icons sit at 2, and RectangleTop is
            // (int)3.5 = 3. The icon tops add 1 where an icon is drawn one pixel inside its box.
            LayerSwitchTop = (int)((restHeight - 15) * 0.5);
            EnableSwitchTop = (int)((restHeight - 16) * 0.5);
            EnableSwitchImageTop = EnableSwitchTop + 1;
            LayerSwitchImageTop2 = LayerSwitchTop;
            LayerSwitchImageTop3 = LayerSwitchTop + 1;
            // Centres the expand arrow vertically from the height of the closed-arrow bitmap. The
            // open and selected variants are drawn at the same top, so they are taken to share
            // that height.
            ArrowImageTop = (int)((restHeight - ResourcesHelper.ExtendClose.Height) * 0.5);
            RectangleTop = (int)((restHeight - 12) * 0.5);
        }

        //*********************************************************
        // public

        public event EventHandler RealtimePropertyChange
        {
            // Each public event here and below stores handlers in its private delegate field and
            // adds or removes them while holding a lock on this control. The private On... methods
            // raise them.
            add
            {
                lock (this)
                {
                    RealtimePropertyChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    RealtimePropertyChangeEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised by FireMouseDown whenever a left press lands on one of the four bar zones, before
        /// any drag starts.
        /// </summary>
        public event EventHandler SelectLayerChange
        {
            add
            {
                lock (this)
                {
                    SelectLayerChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SelectLayerChangeEvent -= value;
                }
            }
        }

        public event EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequest
        {
            add
            {
                lock (this)
                {
                    PrecomposeRequestEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    PrecomposeRequestEvent -= value;
                }
            }
        }

        public event EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequest
        {
            add
            {
                lock (this)
                {
                    ItemChangeRequestEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    ItemChangeRequestEvent -= value;
                }
            }
        }

        /// <summary>
        /// アイテム番号を返します
        /// </summary>
        /// <value>アイテム番号を返します</value>
        public int ItemCode
        {
            // Passed straight through from the layer; this control keeps no copy.
            get { return layerProperty.ItemCode; }
        }

        /// <summary>
        /// This control does not hand out any sub-control by code; the lookup always yields null.
        /// </summary>
        public IManagedControl GetManagedControl(int code)
        {
            return null;
        }

        public bool ForceRendering
        {
            get { return false; }
        }

        public bool FireMouseEvent
        {
            get { return true; }
        }

        /// <summary>
        /// コントロールを描画します
        /// </summary>
        /// <param name="g">描画に使うグラフィックス</param>
        /// <param name="y">描画するY座標</param>
        /// <param name="parent">親コントロール</param>
        public void RenderControl(Graphics g, int y, RenderablePanel parent)
        {
            // Picks the bar colour from the settings by the type fixed in the constructor. The
            // default branch covers any ItemType value not listed.
            Color c = new Color();

            switch (type)
            {
                case ItemType.Video:
                    c = SettingManager.Manager.LayerVideoColor;
                    break;
                case ItemType.Audio:
                    c = SettingManager.Manager.LayerAudioColor;
                    break;
                case ItemType.Image:
                    c = SettingManager.Manager.LayerImageColor;
                    break;
                case ItemType.Camera:
                    c = SettingManager.Manager.LayerCameraColor;
                    break;
                case ItemType.Composition:
                    c = SettingManager.Manager.LayerCompositionColor;
                    break;
                case ItemType.Special:
                    c = SettingManager.Manager.LayerSpecialColor;
                    break;
                default:
                    c = SystemColors.ControlDarkDark;
                    break;
            }

            // The solid brush fills the part between the in and out points. The 128-alpha copy of
            // the same colour fills the trimmed ends, and the half-transparent white pen draws a
            // highlight along the bar's top edge.
            using (Brush brush = new SolidBrush(c))
            using (Brush btr = new SolidBrush(Color.FromArgb(128, c)))
            using (Pen bpen = new Pen(Color.FromArgb(128, 255, 255, 255)))
            {
                // Each time value is divided by su.FramePerSecond to get a step count and then
                // multiplied by su.FramePerPixel to get pixels. For example, Position 10 with
                // FramePerSecond 0.5 and FramePerPixel 4 gives 20 steps, which is 80 pixels.
                double pos = layerProperty.Position / su.FramePerSecond * su.FramePerPixel;
                double len = layerProperty.Duration / su.FramePerSecond * su.FramePerPixel;
                double ip = layerProperty.InPoint / su.FramePerSecond * su.FramePerPixel;
                // Here op is the trimmed tail length (full length minus the out point), not the
                // out point's x as in FireMouseDown.
                double op = len - (layerProperty.OutPoint / su.FramePerSecond * su.FramePerPixel);

                // Leaves len as the active middle. With len 200, ip 20 and an out point at 150
                // pixels, op is 50 and the middle is 200 - 70 = 130 pixels.
                len -= ip + op;

                // Each part starts at 8 - su.Position + pos: an 8-pixel margin, minus the scroll,
                // plus the layer's start. Every width is capped at 100,000,000 pixels before the
                // cast to float.
                g.FillRectangle(btr, (float)(8d - su.Position + pos), y + 1, (float)Math.Min(ip, 100000000), restHeight - 3);
                g.FillRectangle(brush, (float)(8d + ip - su.Position + pos), y + 1, (float)Math.Min(len, 100000000), restHeight - 3);
                g.FillRectangle(btr, (float)(8d + ip + len - su.Position + pos), y + 1, (float)Math.Min(op, 100000000), restHeight - 3);
                // The highlight line spans all three parts, from the bar's start to its end, with
                // its end x capped the same way.
                g.DrawLine(bpen, (float)(8d - su.Position + pos), y + 1, (float)Math.Min(8d - su.Position + ip + len + op + pos, 100000000), y + 1);

                // A selected layer gets a 40-alpha black wash across the whole panel width of the
                // header row, on top of the bar.
                if (selected)
                {
                    using (Brush sb = new SolidBrush(Color.FromArgb(40, Color.Black)))
                    {
                        g.FillRectangle(sb, 0, y, parent.Width, restHeight);
                    }
                }
            }

            // Separator under the header row, at restHeight - 1 relative to this row's y.
            g.DrawLine(SystemPens.ControlLightLight, 0, restHeight - 1 + y, parent.Width, restHeight - 1 + y);

            // Children are drawn only while extended, each at y plus its own Top. This follows the
            // same stacking order as the constructor and LayerControl_HeightChanged.
            if (extended)
            {
                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    iProperty.RenderControl(g, y + restHeight, parent);
                    effect.RenderControl(g, y + iProperty.Top + iProperty.Height, parent);
                    lProperty.RenderControl(g, y + effect.Top + effect.Height, parent);
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    iProperty.RenderControl(g, y + restHeight, parent);
                    lProperty.RenderControl(g, y + iProperty.Top + iProperty.Height, parent);
                }
                else
                {
                    lProperty.RenderControl(g, y + restHeight, parent);
                }

                if (expression.Visible)
                {
                    // The expression editor is drawn directly under lProperty and only while it is
                    // visible.
                    expression.RenderControl(g, y + lProperty.Top + lProperty.Height, parent);
                }
            }

            // Bottom separator at the full current Height. It coincides with the header separator
            // when the row is collapsed.
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1 + y, parent.Width, Height - 1 + y);
        }

        /// <summary>
        /// マウスのボタンが押されている間に発生するイベントを処理します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="parent">親コントロール</param>
        public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // The bar occupies the header rows strictly between y 1 and restHeight - 2. Other
            // points, including y 0 and 1, fall to the child routing below.
            if (point.Y > 1 && point.Y < restHeight - 2)
            {
                if (buttons == MouseButtons.Left)
                {
                    // Unlike RenderControl, ip and op here are absolute x positions: the in or out
                    // point plus the layer start.
                    float len = (float)(layerProperty.Duration / su.FramePerSecond * su.FramePerPixel);
                    float pos = (float)(layerProperty.Position / su.FramePerSecond * su.FramePerPixel);
                    float ip = (float)(layerProperty.InPoint / su.FramePerSecond * su.FramePerPixel) + pos;
                    float op = (float)(layerProperty.OutPoint / su.FramePerSecond * su.FramePerPixel) + pos;

                    // Press x in scrolled coordinates. Later deltas are (current x + current
                    // scroll) - sx, so a scroll during the drag does not shift the layer.
                    sx = point.X + su.Position;

                    // Zones for scroll 0, pos 80, len 200, in point at 20 pixels (ip 100) and out
                    // point at 150 pixels (op 230). The trimmed ends are 88 to 105 and 241 to 288
                    // (slip), the in handle is 105 to 111, the body is 111 to 235 (move), and the
                    // out handle is 235 to 241. Each handle is 6 pixels wide around 8 + point. All
                    // bounds are exclusive.
                    if (point.X > 8f - su.Position + pos && point.X < 5f - su.Position + ip || point.X > 11 - su.Position + op && point.X < 8f - su.Position + pos + len)
                    {
                        lclick = true;
                        // Slip and body drags both remember Position, while handle drags remember
                        // the edited point. That remembered value is what FireMouseUp restores
                        // before raising the move event.
                        oldValue = layerProperty.Position;
                        OnSelectLayerChange();
                    }
                    else if (point.X > 5f - su.Position + ip && point.X < 11 - su.Position + ip)
                    {
                        iclick = true;
                        oldValue = layerProperty.InPoint;
                        OnSelectLayerChange();
                    }
                    else if (point.X > 11f - su.Position + ip && point.X < 5 - su.Position + op)
                    {
                        pclick = true;
                        oldValue = layerProperty.Position;
                        OnSelectLayerChange();
                    }
                    else if (point.X > 5f - su.Position + op && point.X < 11 - su.Position + op)
                    {
                        oclick = true;
                        oldValue = layerProperty.OutPoint;
                        OnSelectLayerChange();
                    }
                }
                else if (buttons == MouseButtons.Right)
                {
                    // Stores the step index under the cursor for the menu handlers. With X 105,
                    // scroll 0 and FramePerPixel 4, that is (105 + 0 - 5) / 4 = 25.
                    menu.Tag = (int)((point.X + su.Position - 5) / su.FramePerPixel);
                    // point is local to this row, so adding Top converts it to the parent panel's
                    // coordinates where the menu is shown.
                    menu.Show(parent, point.X, point.Y + Top);
                }
            }
            else
            {
                // ivl is the y below the header. Each else-if subtracts the height of the child
                // above inside its condition, so a child receives a y relative to its own top.
                // With iProperty 40 and effect 60 high, a press at y 19 + 70 gives ivl 70, which
                // passes iProperty, becomes 30, and goes to effect.
                int ivl = point.Y - restHeight;

                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = iProperty;
                    }
                    else if (effect.Height > (ivl -= iProperty.Height))
                    {
                        effect.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = effect;
                    }
                    else if (lProperty.Height > (ivl -= effect.Height))
                    {
                        lProperty.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = lProperty;
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = expression;
                    }
                    else
                    {
                        // A press below every child still clears clickObject, so a stale capture
                        // cannot leak into the next move.
                        clickObject = null;
                    }
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = iProperty;
                    }
                    else if (lProperty.Height > (ivl -= iProperty.Height))
                    {
                        lProperty.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = lProperty;
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = expression;
                    }
                    else
                    {
                        clickObject = null;
                    }
                }
                else
                {
                    if (lProperty.Height > ivl)
                    {
                        lProperty.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = lProperty;
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDown(new Point(point.X, ivl), buttons, parent);
                        clickObject = expression;
                    }
                    else
                    {
                        clickObject = null;
                    }
                }
            }
        }

        /// <summary>
        /// マウスポインタが動いているときに発生するイベントを処理します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="parent">親コントロール</param>
        public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // A captured child gets every move, with y shifted by the header and the heights of
            // the children stacked above it. This repeats the layout the press used, so keep it in
            // step with the constructor's stacking.
            if (clickObject != null)
            {
                if (clickObject == iProperty)
                {
                    iProperty.FireMouseMove(new Point(point.X, point.Y - restHeight), buttons, parent);
                }
                else if (clickObject == effect)
                {
                    effect.FireMouseMove(new Point(point.X, point.Y - restHeight - iProperty.Height), buttons, parent);
                }
                else if (clickObject == lProperty)
                {
                    // Above lProperty sit the header, plus iProperty and effect for None and Text,
                    // or plus iProperty alone for Empty and Shape.
                    int ivl = point.Y - restHeight;

                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        ivl -= iProperty.Height + effect.Height;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        ivl -= iProperty.Height;
                    }

                    lProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                }
                else if (clickObject == expression)
                {
                    // Above expression sit lProperty and the same children as above lProperty.
                    int ivl = point.Y - restHeight - lProperty.Height;
                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        ivl -= iProperty.Height + effect.Height;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        ivl -= iProperty.Height;
                    }

                    expression.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                }
            }
            else
            {
                //ポインタの変更
                float pos = (float)(layerProperty.Position / su.FramePerSecond * su.FramePerPixel);
                float ip = (float)(layerProperty.InPoint / su.FramePerSecond * su.FramePerPixel) + pos;
                float op = (float)(layerProperty.OutPoint / su.FramePerSecond * su.FramePerPixel) + pos;

                // Shows the resize cursor during any handle drag, or when hovering within the
                // 6-pixel handle zones on the bar rows, even while not dragging.
                if (iclick ||
                    oclick ||
                    point.Y > 1 &&
                    point.Y < restHeight - 2 &&
                    (point.X > 5f - su.Position + ip && point.X < 11 - su.Position + ip ||
                    point.X > 5f - su.Position + op && point.X < 11 - su.Position + op))
                {
                    parent.Cursor = Cursors.SizeWE;
                }
                else
                {
                    parent.Cursor = Cursors.Default;
                }

                if (iclick || oclick || pclick || lclick)
                {
                    // The pointer delta is snapped to whole steps and converted back to time. With
                    // sx 100, current X 113, scroll 0, FramePerPixel 4 and FramePerSecond 0.5, the
                    // delta is 13 / 4 = 3.25, which rounds to 3, giving rx 1.5.
                    double rx = (int)Math.Round(((point.X + su.Position - sx) / su.FramePerPixel)) * su.FramePerSecond;
                    if (iclick)
                    {
                        // Live preview written to the layer. Rounding (oldValue + rx) to a
                        // multiple of FramePerSecond keeps the result on a step boundary even if
                        // oldValue was not on one.
                        layerProperty.InPoint = (int)Math.Round((oldValue + rx) / su.FramePerSecond) * su.FramePerSecond;
                    }
                    else if (oclick)
                    {
                        layerProperty.OutPoint = (int)Math.Round((oldValue + rx) / su.FramePerSecond) * su.FramePerSecond;
                    }
                    else if (pclick)
                    {
                        layerProperty.Position = (int)Math.Round((oldValue + rx) / su.FramePerSecond) * su.FramePerSecond;
                    }
                    else if (lclick)
                    {
                        // The first MoveSlip call passes the gap between the press-time position
                        // and the current one, so each step starts from the press state. The
                        // second applies the whole drag, truncated to whole steps, instead of
                        // adding to the previous preview.
                        layerProperty.MoveSlip(oldValue - layerProperty.Position);
                        layerProperty.MoveSlip((int)(rx / su.FramePerSecond) * su.FramePerSecond);

                        // A non-zero move means the layer did not land at oldValue + rx. point.X
                        // is then recomputed from the layer's actual position, so the auto-scroll
                        // below follows the layer and not the pointer.
                        double move = oldValue + rx - layerProperty.Position;
                        if (move != 0)
                        {
                            point.X = (int)((layerProperty.Position - oldValue) / su.FramePerSecond * su.FramePerPixel + sx) + 8 - su.Position;
                        }
                    }

                    // Auto-scroll while dragging outside the panel. X -10 moves the scroll by -18.
                    // X at parent.Width + 5 moves it by 22.
                    int oldScroll = su.Position;

                    if (point.X < 0)
                    {
                        su.Position += (point.X - 8);
                    }
                    else if (point.X > parent.Width)
                    {
                        su.Position += (point.X - parent.Width + 17);
                    }

                    // If the scroll did not change, only the header row is asked to refresh. When
                    // it did change, no refresh request is raised here.
                    if (oldScroll == su.Position)
                    {
                        OnRefreshRequest(this, new Rectangle(0, 0, -1, restHeight));
                    }
                }
                else if (point.Y >= restHeight)
                {
                    int ivl = point.Y - restHeight;

                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        if (iProperty.Height > ivl)
                        {
                            iProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (effect.Height > (ivl -= iProperty.Height))
                        {
                            effect.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (lProperty.Height > (ivl -= effect.Height))
                        {
                            lProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (expression.Height > (ivl -= lProperty.Height))
                        {
                            expression.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        if (iProperty.Height > ivl)
                        {
                            iProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (lProperty.Height > (ivl -= iProperty.Height))
                        {
                            lProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (expression.Height > (ivl -= lProperty.Height))
                        {
                            expression.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                    }
                    else
                    {
                        if (lProperty.Height > ivl)
                        {
                            lProperty.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                        else if (expression.Height > (ivl -= lProperty.Height))
                        {
                            expression.FireMouseMove(new Point(point.X, ivl), buttons, parent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// マウスのボタンが解放されたときに発生するイベントを処理します
        /// </summary>
        /// <param name="point">位置</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="parent">親コントロール</param>
        public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // Release goes to the captured child, with the same y offsets as FireMouseMove, and
            // then the capture is cleared.
            if (clickObject != null)
            {
                if (clickObject == iProperty)
                {
                    iProperty.FireMouseUp(new Point(point.X, point.Y - restHeight), buttons, parent);
                }
                else if (clickObject == effect)
                {
                    effect.FireMouseUp(new Point(point.X, point.Y - restHeight - iProperty.Height), buttons, parent);
                }
                else if (clickObject == lProperty)
                {
                    int ivl = point.Y - restHeight;

                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        ivl -= iProperty.Height + effect.Height;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        ivl -= iProperty.Height;
                    }

                    lProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                }
                else if (clickObject == expression)
                {
                    int ivl = point.Y - restHeight - lProperty.Height;
                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        ivl -= iProperty.Height + effect.Height;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        ivl -= iProperty.Height;
                    }

                    expression.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                }

                clickObject = null;
            }
            else if (iclick || oclick || pclick || lclick)
            {
                // Recomputes the snapped delta from the release point, the same way FireMouseMove
                // does.
                double rx = (int)Math.Round(((point.X + su.Position - sx) / su.FramePerPixel)) * su.FramePerSecond;
                if (iclick)
                {
                    // The preview is rolled back to the press value before the event is raised. A
                    // subscriber therefore sees the original state and receives the whole drag as
                    // one delta.
                    layerProperty.InPoint = oldValue;
                    OnMoveInPoint(rx);
                    iclick = false;
                }
                else if (oclick)
                {
                    layerProperty.OutPoint = oldValue;
                    OnMoveOutPoint(rx);
                    oclick = false;
                }
                else if (pclick)
                {
                    layerProperty.Position = oldValue;
                    OnMovePosition(rx);
                    // After a body move, lProperty.ChangeProperty() is also called; the other drag
                    // kinds do not call it.
                    lProperty.ChangeProperty();
                    pclick = false;
                }
                else if (lclick)
                {
                    // Undoes the slip preview against the press-time position, then raises the
                    // whole slip truncated to whole steps.
                    layerProperty.MoveSlip(oldValue - layerProperty.Position);
                    OnMoveSlip((int)(rx / su.FramePerSecond) * su.FramePerSecond);
                    lclick = false;
                }
            }
            else if (point.Y >= restHeight)
            {
                // A plain release below the header, with no capture, goes to the child under the
                // pointer.
                int ivl = point.Y - restHeight;

                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (effect.Height > (ivl -= iProperty.Height))
                    {
                        effect.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (lProperty.Height > (ivl -= effect.Height))
                    {
                        lProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (lProperty.Height > (ivl -= iProperty.Height))
                    {
                        lProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                }
                else
                {
                    if (lProperty.Height > ivl)
                    {
                        lProperty.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseUp(new Point(point.X, ivl), buttons, parent);
                    }
                }
            }
        }

        public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent)
        {
            // Only points strictly below restHeight are forwarded, walking children in the same
            // order as the other mouse methods.
            if (point.Y > restHeight)
            {
                int ivl = point.Y - restHeight;

                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (effect.Height > (ivl -= iProperty.Height))
                    {
                        effect.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (lProperty.Height > (ivl -= effect.Height))
                    {
                        lProperty.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    if (iProperty.Height > ivl)
                    {
                        iProperty.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (lProperty.Height > (ivl -= iProperty.Height))
                    {
                        lProperty.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                }
                else
                {
                    if (lProperty.Height > ivl)
                    {
                        lProperty.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                    else if (expression.Height > (ivl -= lProperty.Height))
                    {
                        expression.FireMouseDoubleClick(new Point(point.X, ivl), buttons, parent);
                    }
                }
            }

            // Double-click always ends any capture, whether or not a child received it.
            clickObject = null;
        }

        /// <summary>
        /// ターン番号を取得または設定します
        /// </summary>
        public int Turn
        {
            get { return layerProperty.Turn; }
            set
            {
                // Reordering goes through the composition, and TurnChanged is raised only when the
                // value actually differs.
                if (layerProperty.Turn != value)
                {
                    comp.TurnChange(layerProperty, value);
                    OnTurnChanged();
                }
            }
        }

        /// <summary>
        /// コントロールを無拡張表示時の高さを取得します
        /// </summary>
        public int RestoreHeight
        {
            // Collapsed header height, fixed at construction. Extended uses it when collapsing.
            get { return restHeight; }
        }

        /// <summary>
        /// 対象が選択されているかを指し示す値を取得または設定します
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                // A change repaints only the header row and updates it immediately.
                if (selected != value)
                {
                    selected = value;
                    this.Invalidate(new Rectangle(0, 0, Width, restHeight));
                    this.Update();
                }
                // Deselecting always cascades to every child editor that exists for this type,
                // even if the row was already unselected. Selecting does not select any child.
                if (!value)
                {
                    lProperty.Selected = false;
                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        iProperty.Selected = false;
                        effect.Selected = false;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        iProperty.Selected = false;
                    }
                }
            }
        }

        //***************************
        // レイヤーコントロールプロパティ

        public event EventHandler TurnChanged
        {
            // Raised by the Turn setter after the composition reorders the layer.
            add
            {
                lock (this)
                {
                    TurnChangedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    TurnChangedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised whenever this control's Height may have changed: on expand or collapse,
        /// expression toggle, or a child height change while extended.
        /// </summary>
        public event EventHandler HeightChanged
        {
            add
            {
                lock (this)
                {
                    HeightChangedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    HeightChangedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Every child's HistoryRequest is raised again here with this control as the sender and
        /// the child's arguments unchanged.
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest
        {
            add
            {
                lock (this)
                {
                    HistoryRequestEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    HistoryRequestEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised by a click in the video cell (x 2 to 17). The Enable... properties below do the
        /// change; this control only signals it.
        /// </summary>
        public event EventHandler EnableVideoChange
        {
            add
            {
                lock (this)
                {
                    EnableVideoChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableVideoChangeEvent -= value;
                }
            }
        }

        public event EventHandler EnableAudioChange
        {
            add
            {
                lock (this)
                {
                    EnableAudioChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableAudioChangeEvent -= value;
                }
            }
        }

        public event EventHandler EnableShyChange
        {
            add
            {
                lock (this)
                {
                    EnableShyChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableShyChangeEvent -= value;
                }
            }
        }

        public event EventHandler EnableHighRenderingQualityChange
        {
            add
            {
                lock (this)
                {
                    EnableHighRenderingQualityChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableHighRenderingQualityChangeEvent -= value;
                }
            }
        }

        public event EventHandler EnableEffectChange
        {
            add
            {
                lock (this)
                {
                    EnableEffectChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableEffectChangeEvent -= value;
                }
            }
        }

        public event EventHandler FrameBlendModeChange
        {
            add
            {
                lock (this)
                {
                    FrameBlendModeChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    FrameBlendModeChangeEvent -= value;
                }
            }
        }

        public event EventHandler EnableMotionBlurChange
        {
            add
            {
                lock (this)
                {
                    EnableMotionBlurChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    EnableMotionBlurChangeEvent -= value;
                }
            }
        }

        public event EventHandler Enable3DChange
        {
            add
            {
                lock (this)
                {
                    Enable3DChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    Enable3DChangeEvent -= value;
                }
            }
        }

        public event EventHandler SelectPropertyChange
        {
            add
            {
                lock (this)
                {
                    SelectPropertyChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    SelectPropertyChangeEvent -= value;
                }
            }
        }

        /// <summary>
        /// Carries the chosen parent from parentList, or null for the "none" item.
        /// </summary>
        public event EventHandler<HaveValueEventArgs<ILayerProperty>> ParentLayerChange
        {
            add
            {
                lock (this)
                {
                    ParentLayerChangeEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    ParentLayerChangeEvent -= value;
                }
            }
        }

        /// <summary>
        /// The value is a delta in time units from the layer's current in point, not an absolute
        /// time. MoveOutPoint, MovePosition and MoveSlip work the same way.
        /// </summary>
        public event EventHandler<HaveValueEventArgs<double>> MoveInPoint
        {
            add
            {
                lock (this)
                {
                    MoveInPointEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    MoveInPointEvent -= value;
                }
            }
        }

        public event EventHandler<HaveValueEventArgs<double>> MoveOutPoint
        {
            add
            {
                lock (this)
                {
                    MoveOutPointEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    MoveOutPointEvent -= value;
                }
            }
        }

        public event EventHandler<HaveValueEventArgs<double>> MovePosition
        {
            add
            {
                lock (this)
                {
                    MovePositionEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    MovePositionEvent -= value;
                }
            }
        }

        public event EventHandler<HaveValueEventArgs<double>> MoveSlip
        {
            add
            {
                lock (this)
                {
                    MoveSlipEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    MoveSlipEvent -= value;
                }
            }
        }

        /// <summary>
        /// Rectangles are in this control's coordinates, because LayerControl_RefreshRequest adds
        /// the sending child's Top.
        /// </summary>
        public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest
        {
            add
            {
                lock (this)
                {
                    RefreshRequestEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    RefreshRequestEvent -= value;
                }
            }
        }

        public int SplitterDistance
        {
            // Returns split + bw, so a set value is read back unchanged.
            get { return split + bw; }
            set
            {
                // Only split changes; bw stays as computed at construction. With bw 330, setting
                // 530 gives split 200, and every child splitter moves to 306 - Left.
                if (split != (value - bw))
                {
                    split = value - bw;

                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        iProperty.SplitterDistance = split + 106 - iProperty.Left;
                        effect.SplitterDistance = split + 106 - effect.Left;
                    }
                    else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                             layerProperty.SpecialItemType == SpecialItemType.Shape)
                    {
                        iProperty.SplitterDistance = split + 106 - iProperty.Left;
                    }

                    lProperty.SplitterDistance = split + 106 - lProperty.Left;
                    expression.SplitterDistance = split + 106 - expression.Left;

                    // Repaints from x 105, just left of the name column, to the right edge, since
                    // every cell to the right shifts with split.
                    this.Invalidate(new Rectangle(105, 0, Width - 105, restHeight));
                    this.Update();
                }
            }
        }

        public bool ShowLayerName
        {
            get { return layerName; }
            set
            {
                if (layerName != value)
                {
                    layerName = value;
                    // Repaints the name cell and the parent cell, both of which switch between
                    // ItemName and BaseItemName.
                    this.Invalidate(new Rectangle(106, 0, split, 20));
                    this.Invalidate(new Rectangle(212 + split, 0, Width - 182 - split, restHeight));
                    this.Update();

                    if (layerProperty.SpecialItemType == SpecialItemType.None ||
                        layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        // Only None and Text layers have an effect collection to update.
                        effect.ShowEffectName = value;
                    }
                }
            }
        }

        /// <summary>
        /// ビデオ再生フラグを反転・取得・設定します
        /// </summary>
        public bool EnableVideo
        {
            get { return layerProperty.EnableVideo; }
            set
            {
                // Uses the same condition under which OnPaint draws the video switch. Other layers
                // ignore the set.
                if (layerProperty.HaveVideo ||
                    layerProperty.IsImage ||
                    layerProperty.SpecialItemType != SpecialItemType.None)
                {
                    layerProperty.EnableVideo = value;
                    this.Invalidate(new Rectangle(1, 0, 16, restHeight));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// オーディオ再生フラグを反転・取得・設定します
        /// </summary>
        public bool EnableAudio
        {
            get { return layerProperty.EnableAudio; }
            set
            {
                // Ignored for layers without audio, matching when the audio switch is drawn.
                if (layerProperty.HaveAudio)
                {
                    layerProperty.EnableAudio = value;
                    this.Invalidate(new Rectangle(19, 0, 16, restHeight));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// シャイフラグを反転・取得・設定します
        /// </summary>
        public bool Shy
        {
            get { return layerProperty.Shy; }
            set
            {
                // Writes and repaints the shy cell only on an actual change.
                if (layerProperty.Shy != value)
                {
                    layerProperty.Shy = value;
                    this.Invalidate(new Rectangle(106 + split, 0, 16, restHeight));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// 高品質な再生フラグを取得・設定します
        /// </summary>
        public bool EnableHighRenderingQuality
        {
            get { return layerProperty.EnableHighRenderingQuality; }
            set
            {
                // No support or change check here, unlike EnableMotionBlur and Enable3D. Every set
                // is written and repaints the quality cell.
                layerProperty.EnableHighRenderingQuality = value;
                this.Invalidate(new Rectangle(123 + split, 0, 16, restHeight));
                this.Update();
            }
        }

        /// <summary>
        /// 視覚効果オンオフフラグを取得・設定します
        /// </summary>
        public bool EnableEffect
        {
            get { return layerProperty.EnableEffect; }
            set
            {
                layerProperty.EnableEffect = value;
                this.Invalidate(new Rectangle(140 + split, 0, 16, restHeight));
                this.Update();
            }
        }

        /// <summary>
        /// モーションブラーフラグを取得・設定します
        /// </summary>
        public bool EnableMotionBlur
        {
            get { return layerProperty.EnableMotionBlur; }
            set
            {
                // Ignored unless the composition reported motion-blur support for this layer in
                // the constructor.
                if (enableMotionBlur)
                {
                    layerProperty.EnableMotionBlur = value;
                    this.Invalidate(new Rectangle(174 + split, 0, 16, restHeight));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// 3D化フラグを反転・取得・設定します
        /// </summary>
        public bool Enable3D
        {
            get { return layerProperty.Enable3D; }
            set
            {
                // Ignored unless 3D is supported. When applied, it also switches the transform
                // editors between 2D and 3D.
                if (enable3D)
                {
                    layerProperty.Enable3D = value;
                    ChangeLayerPropertyMode(value);
                    this.Invalidate(new Rectangle(191 + split, 0, 16, restHeight));
                    this.Update();
                }
            }
        }

        public bool EnableLayerExpression
        {
            get { return layerProperty.EnableLayerExpression; }
            set
            {
                if (layerProperty.EnableLayerExpression != value)
                {
                    layerProperty.EnableLayerExpression = value;
                    expression.Visible = value;
                    // Height changes only when extended, to the bottom of expression or of
                    // lProperty. A collapsed row keeps restHeight and raises no HeightChanged.
                    if (extended)
                    {
                        if (layerProperty.EnableLayerExpression)
                        {
                            Height = expression.Top + expression.Height;
                        }
                        else
                        {
                            Height = lProperty.Top + lProperty.Height;
                        }
                        OnHeightChanged();
                    }
                }
            }
        }

        public bool EnableInputExpression
        {
            // iProperty exists only for None, Text, Empty and Shape layers. For other types this
            // reads false and sets are ignored.
            get { return iProperty != null && iProperty.EnableExpression; }
            set
            {
                if (iProperty != null)
                {
                    iProperty.EnableExpression = value;
                }
            }
        }

        public bool Extended
        {
            get { return extended; }
            set
            {
                if (extended != value)
                {
                    extended = value;
                    // Expanding sizes the row to the bottom of the last visible child. Collapsing
                    // returns it to restHeight. Both raise HeightChanged and repaint the whole
                    // control at once.
                    if (extended)
                    {
                        if (layerProperty.EnableLayerExpression)
                        {
                            Height = expression.Top + expression.Height;
                        }
                        else
                        {
                            Height = lProperty.Top + lProperty.Height;
                        }
                    }
                    else
                    {
                        Height = restHeight;
                    }
                    OnHeightChanged();
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// アイテムの名前を返します
        /// </summary>
        /// <value>アイテム名を返します</value>
        public string ItemName
        {
            get { return layerProperty.ItemName; }
        }

        /// <summary>
        /// フレームブレンドモードを取得または設定します
        /// </summary>
        public FrameBlendMode FrameBlendMode
        {
            get { return layerProperty.FrameBlendMode; }
            set
            {
                // For video layers the mode is stored as given. Audio-only layers store
                // SeamlessLoop in place of Undetected. Layers with neither ignore the set.
                if (layerProperty.HaveVideo)
                {
                    if (layerProperty.FrameBlendMode != value)
                    {
                        layerProperty.FrameBlendMode = value;
                        this.Invalidate(new Rectangle(157 + split, 0, 16, restHeight));
                        this.Update();
                    }
                }
                else if (layerProperty.HaveAudio)
                {
                    FrameBlendMode mode = value;
                    if (mode == FrameBlendMode.Undetected)
                    {
                        mode = FrameBlendMode.SeamlessLoop;
                    }
                    if (layerProperty.FrameBlendMode != mode)
                    {
                        layerProperty.FrameBlendMode = mode;
                        this.Invalidate(new Rectangle(157 + split, 0, 16, restHeight));
                        this.Update();
                    }
                }
            }
        }

        /// <summary>
        /// 親アイテムのILayerPropertyを取得または設定します
        /// </summary>
        public ILayerProperty ParentLayer
        {
            get { return layerProperty.Parent; }
            set
            {
                // Repaints only the parent cell, from 212 + split to the right edge.
                if (layerProperty.Parent != value)
                {
                    layerProperty.Parent = value;
                    this.Invalidate(new Rectangle(212 + split, 0, Width - 182 - split, restHeight));
                    this.Update();
                }
            }
        }

        /// <summary>
        /// レイヤーのILayerPropertyを取得します
        /// </summary>
        /// <value>レイヤーのILayerPropertyを返します</value>
        public ILayerProperty Layer
        {
            get { return layerProperty; }
        }

        /// <summary>
        /// レイヤーの拡大・縮小レンダラを取得または設定します
        /// </summary>
        public ScalableControlRenderer ScalableControlRenderer
        {
            // Replacing it changes the scroll and scale used by this control's bar drawing and
            // drag calculations.
            get { return su; }
            set { su = value; }
        }

        /// <summary>
        /// レイヤーが所持するプロパティを編集するコントロールを取得します
        /// </summary>
        public LayerPropertyControl LayerPropertyControl
        {
            get { return lProperty; }
        }

        /// <summary>
        /// エフェクトが所持するプロパティを編集するコントロールを取得します
        /// </summary>
        public EffectCollection EffectCollection
        {
            // Null unless the layer type is None or Text.
            get { return effect; }
        }

        //*********************************************************
        // protected

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws the header cells at fixed x positions. Cells right of the name column are
            // offset by split, and OnMouseDown hit-tests the same positions.
            Graphics g = e.Graphics;

            if (layerProperty != null)
            {
                if (selected)
                {
                    g.FillRectangle(SystemBrushes.ControlDark, 0, 0, this.Width, restHeight);
                }
                // The shy box is drawn for every layer, at 107 + split.
                ControlRender.Draw3DRect(g, 107 + split, LayerSwitchTop, 14, 14, true, selected);

                Bitmap img = null;

                // The video switch box is drawn for video, image or any special layer, and its
                // icon only when video is enabled.
                if (layerProperty.HaveVideo ||
                    layerProperty.IsImage ||
                    layerProperty.SpecialItemType != SpecialItemType.None)
                {
                    ControlRender.Draw3DRect(g, 2, EnableSwitchTop, 15, 15, true, selected);
                    if (layerProperty.EnableVideo)
                    {
                        g.DrawImageUnscaled(ResourcesHelper.EnableVideo, 4, EnableSwitchImageTop);
                    }
                }

                if (layerProperty.HaveAudio)
                {
                    ControlRender.Draw3DRect(g, 20, EnableSwitchTop, 15, 15, true, selected);
                    if (layerProperty.EnableAudio)
                    {
                        g.DrawImageUnscaled(ResourcesHelper.EnableAudio, 21, EnableSwitchImageTop);
                    }
                }

                // The arrow bitmap depends on both selection and extension: four variants drawn at
                // x 42.
                if (selected)
                {
                    if (extended)
                    {
                        img = ResourcesHelper.SelectedExtendOpen;
                    }
                    else
                    {
                        img = ResourcesHelper.SelectedExtendClose;
                    }
                }
                else if (extended)
                {
                    img = ResourcesHelper.ExtendOpen;
                }
                else
                {
                    img = ResourcesHelper.ExtendClose;
                }
                g.DrawImageUnscaled(img, 42, ArrowImageTop);

                // The colour square at x 56 to 68 uses the same per-type colours as the bar. The
                // brush is created and disposed here on each paint.
                Brush brush = null;
                switch (type)
                {
                    case ItemType.Video:
                        brush = new SolidBrush(SettingManager.Manager.LayerVideoColor);
                        break;
                    case ItemType.Audio:
                        brush = new SolidBrush(SettingManager.Manager.LayerAudioColor);
                        break;
                    case ItemType.Image:
                        brush = new SolidBrush(SettingManager.Manager.LayerImageColor);
                        break;
                    case ItemType.Camera:
                        brush = new SolidBrush(SettingManager.Manager.LayerCameraColor);
                        break;
                    case ItemType.Composition:
                        brush = new SolidBrush(SettingManager.Manager.LayerCompositionColor);
                        break;
                    case ItemType.Special:
                        brush = new SolidBrush(SettingManager.Manager.LayerSpecialColor);
                        break;
                    default:
                        brush = new SolidBrush(SystemColors.ControlDarkDark);
                        break;
                }

                g.FillRectangle(brush, 57, RectangleTop + 1, 11, 11);
                brush.Dispose();

                g.DrawRectangle(Pens.Black, 56, RectangleTop, 12, 12);

                // The turn number fills the cell from x 75, 29 pixels wide. The name cell follows
                // from x 106 with width split.
                g.DrawString(layerProperty.Turn.ToString(), this.Font, SystemBrushes.ControlText, new RectangleF(75, 3, 29, 17), format);
                
                if (layerName)
                {
                    g.DrawString(layerProperty.ItemName, this.Font, SystemBrushes.ControlText, new RectangleF(106, 3, split, 17), format);
                }
                else
                {
                    g.DrawString(layerProperty.BaseItemName, this.Font, SystemBrushes.ControlText, new RectangleF(106, 3, split, 17), format);
                }

                if (layerProperty.Shy)
                {
                    img = ResourcesHelper.ShyOn;
                }
                else
                {
                    img = ResourcesHelper.ShyOff;
                }
                g.DrawImageUnscaled(img, 108 + split, LayerSwitchImageTop2);

                // The quality, motion-blur and 3D boxes are drawn only for video, image, Light or
                // Empty layers, and then only when the matching support flag from the constructor
                // is set. Quality and motion blur also need a non-special or Text layer.
                if (layerProperty.HaveVideo ||
                    layerProperty.IsImage ||
                    layerProperty.SpecialItemType == SpecialItemType.Light ||
                    layerProperty.SpecialItemType == SpecialItemType.Empty)
                {
                    if (!layerProperty.IsSpecialItem || layerProperty.SpecialItemType == SpecialItemType.Text)
                    {
                        if (enableQuality)
                        {
                            ControlRender.Draw3DRect(g, 124 + split, LayerSwitchTop, 14, 14, true, selected);
                            if (layerProperty.EnableHighRenderingQuality)
                            {
                                img = ResourcesHelper.QualityHigh;
                            }
                            else
                            {
                                img = ResourcesHelper.QualityLow;
                            }
                            g.DrawImageUnscaled(img, 125 + split, LayerSwitchImageTop3);
                        }

                        if (enableMotionBlur)
                        {
                            ControlRender.Draw3DRect(g, 175 + split, LayerSwitchTop, 14, 14, true, selected);
                            if (layerProperty.EnableMotionBlur)
                            {
                                img = ResourcesHelper.EnableMotionBlur;
                                g.DrawImageUnscaled(img, 176 + split, LayerSwitchImageTop3);
                            }
                        }
                    }

                    if (enable3D)
                    {
                        ControlRender.Draw3DRect(g, 192 + split, LayerSwitchTop, 14, 14, true, selected);
                        if (layerProperty.Enable3D)
                        {
                            img = ResourcesHelper.Enable3D;
                            g.DrawImageUnscaled(img, 193 + split, LayerSwitchImageTop3);
                        }
                    }
                }

                // The effect switch is drawn for non-special and Text layers, matching which
                // layers have an effect collection.
                if (!layerProperty.IsSpecialItem || layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    ControlRender.Draw3DRect(g, 141 + split, LayerSwitchTop, 14, 14, true, selected);
                    if (layerProperty.EnableEffect)
                    {
                        img = ResourcesHelper.EnableEffect;
                        g.DrawImageUnscaled(img, 143 + split, LayerSwitchImageTop2);
                    }
                }

                // Only Normal and SeamlessLoop have icons. Any other mode leaves the box empty.
                if (layerProperty.HaveVideo ||
                    layerProperty.HaveAudio)
                {
                    ControlRender.Draw3DRect(g, 158 + split, LayerSwitchTop, 14, 14, true, selected);
                    switch (layerProperty.FrameBlendMode)
                    {
                        case FrameBlendMode.Normal:
                            img = ResourcesHelper.EnableFrameBlend;
                            g.DrawImageUnscaled(img, 159 + split, LayerSwitchImageTop3);
                            break;
                        case FrameBlendMode.SeamlessLoop:
                            img = ResourcesHelper.EnableSeamlessLoop;
                            g.DrawImageUnscaled(img, 159 + split, LayerSwitchImageTop3);
                            break;
                    }
                }

                if (layerProperty.Parent != null)
                {
                    if (layerName)
                    {
                        // The parent cell shows the parent's turn and name, from 213 + split to 3
                        // pixels short of the right edge.
                        g.DrawString(layerProperty.Parent.Turn.ToString() + ":" + layerProperty.Parent.ItemName, this.Font, SystemBrushes.ControlText, new RectangleF(213 + split, 3, Width - split - 216, restHeight - 3), format);
                    }
                    else
                    {
                        g.DrawString(layerProperty.Parent.Turn.ToString() + ":" + layerProperty.Parent.BaseItemName, this.Font, SystemBrushes.ControlText, new RectangleF(213 + split, 3, Width - split - 216, restHeight - 3), format);
                    }
                }
                else
                {
                    g.DrawString("-1:なし", this.Font, SystemBrushes.ControlText, new RectangleF(213 + split, 3, Width - split - 216, restHeight - 3), format);
                }
            }

            g.DrawLine(SystemPens.ControlLightLight, 0, restHeight - 1, this.Width, restHeight - 1);
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, this.Width, Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Left presses on the header row are mapped to cells by x. Unmatched points go to
            // base.OnMouseDown, except x of 1 or less on the header row, which reaches neither
            // branch.
            int clickX = e.X;

            if (e.Button == MouseButtons.Left)
            {
                if (e.Y > 1 && e.Y < restHeight - 2)
                {
                    if (clickX > 106)
                    {
                        if (clickX > 106 + split)
                        {
                            // Removing split maps switch x back to the design layout. With split
                            // 150, a press at x 345 becomes 195, which lands on the 3D switch (191
                            // to 207).
                            clickX -= split;
                            if (clickX > 213)//213
                            {
                                // Anything right of x 213, after subtracting split, opens the
                                // parent list.
                                ShowParentList();
                            }
                            else if (clickX > 191)//191
                            {
                                if (enable3D)
                                {
                                    if (clickX < 207)
                                    {
                                        OnEnable3DChange();
                                    }
                                    else
                                    {
                                        base.OnMouseDown(e);
                                    }
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else if (clickX > 174)//174
                            {
                                if (enableMotionBlur)
                                {
                                    if (clickX < 190)
                                    {
                                        OnEnableMotionBlurChange();
                                    }
                                    else
                                    {
                                        base.OnMouseDown(e);
                                    }
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else if ((!layerProperty.IsSpecialItem || layerProperty.SpecialItemType == SpecialItemType.Text) && !layerProperty.IsImage && clickX > 157)//157
                            {
                                // The frame-blend cell is hit-tested only for non-special or Text
                                // layers that are not images. Otherwise the press falls to the
                                // effect check, where x 157 and above is too far right and reaches
                                // base.
                                if (clickX < 173)
                                {
                                    OnFrameBlendModeChange();
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else if ((!layerProperty.IsSpecialItem || layerProperty.SpecialItemType == SpecialItemType.Text) && clickX > 140)//140
                            {
                                if (clickX < 156)
                                {
                                    OnEnableEffectChange();
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else if (clickX > 123 && enableQuality && (layerProperty.HaveVideo || layerProperty.IsImage))//123
                            {
                                // The quality cell needs support plus video or image. Otherwise x
                                // 123 to 139 falls through to the shy check, and any x from 122 up
                                // reaches base.
                                if (clickX < 139)
                                {
                                    OnEnableHighRenderingQualityChange();
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else if (clickX > 106)//106
                            {
                                if (clickX < 122)
                                {
                                    OnEnableShyChange();
                                }
                                else
                                {
                                    base.OnMouseDown(e);
                                }
                            }
                            else
                            {
                                base.OnMouseDown(e);
                            }
                        }
                        else
                        {
                            base.OnMouseDown(e);
                        }
                    }
                    else if (clickX > 39)//39
                    {
                        if (clickX < 55)
                        {
                            // The arrow cell (x 40 to 54) toggles Extended directly, unlike the
                            // switches, which only raise events.
                            Extended = !extended;
                        }
                        else
                        {
                            base.OnMouseDown(e);
                        }
                    }
                    else if (clickX > 19)//19
                    {
                        // The audio cell reacts only for layers with audio, matching where OnPaint
                        // draws the audio box.
                        if (layerProperty.HaveAudio && clickX < 36)
                        {
                            OnEnableAudioChange();
                        }
                        else
                        {
                            base.OnMouseDown(e);
                        }
                    }
                    else if (clickX > 1)//1
                    {
                        if ((layerProperty.HaveVideo || layerProperty.IsImage || layerProperty.IsSpecialItem) && clickX < 18)
                        {
                            OnEnableVideoChange();
                        }
                        else
                        {
                            base.OnMouseDown(e);
                        }
                    }
                }
                else
                {
                    base.OnMouseDown(e);
                }
            }
            else
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// コレクションに視覚効果を追加する場合に使用します
        /// </summary>
        /// <param name="plugin">アタッチする視覚効果プラグインのType</param>
        public void AddEffect(Type plugin)
        {
            // Only None and Text layers have an effect collection. For others the call does
            // nothing.
            if (layerProperty.SpecialItemType == SpecialItemType.None ||
                layerProperty.SpecialItemType == SpecialItemType.Text)
            {
                effect.AddEffect(plugin);
            }
        }

        /// <summary>
        /// プリセットを適用する場合に使用します
        /// </summary>
        /// <param name="file">プリセットファイルのパス</param>
        public void LoadEffectPreset(string file)
        {
            if (layerProperty.SpecialItemType == SpecialItemType.None ||
                layerProperty.SpecialItemType == SpecialItemType.Text)
            {
                effect.LoadEffectPreset(file);
            }
        }

        /// <summary>
        /// Applies only to layers that OnPaint treats as 3D-capable: video, image, Light or Empty.
        /// Other types keep their editors unchanged.
        /// </summary>
        private void ChangeLayerPropertyMode(bool mode3D)
        {
            if (layerProperty.HaveVideo ||
                layerProperty.IsImage ||
                layerProperty.SpecialItemType == SpecialItemType.Light ||
                layerProperty.SpecialItemType == SpecialItemType.Empty)
            {
                // Finds the transform collection by label and its containers by property name. If
                // any of these names is absent, Array.Find returns null and the next member access
                // throws.
                PropertyEditControlContainer[] containers = Array.Find<PropertyEditControlCollection>(lProperty.Collections, x => "トランスフォーム".Equals(x.LabelName)).GetContainer();
                if (mode3D)
                {
                    // In 3D mode the anchor, position and scale editors switch to 3D vertices, the
                    // X and Y rotation rows appear, and the Z rotation row keeps its Z-specific
                    // label.
                    PropertyEditControlContainer container = Array.Find(containers, x => "アンカーポイント".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._3D;
                    container = Array.Find(containers, x => "位置".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._3D;
                    container = Array.Find(containers, x => "スケール".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._3D;
                    container = Array.Find(containers, x => "X回転".Equals(x.PropertyName));
                    container.Visible = true;
                    container = Array.Find(containers, x => "Y回転".Equals(x.PropertyName));
                    container.Visible = true;
                    container = Array.Find(containers, x => "Z回転".Equals(x.PropertyName));
                    container.PropertyEditControl.LabelName = "Z回転";
                }
                else
                {
                    // 2D mode reverses each change: 2D vertices, hidden X and Y rotation, and the
                    // Z row relabelled as plain rotation.
                    PropertyEditControlContainer container = Array.Find(containers, x => "アンカーポイント".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._2D;
                    container = Array.Find(containers, x => "位置".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._2D;
                    container = Array.Find(containers, x => "スケール".Equals(x.PropertyName));
                    ((NiVE2.Plugin.Controls.VertexPropertyEditControl)container.PropertyEditControl).Type = NiVE2.Plugin.Controls.VertexPropertyEditControlType._2D;
                    container = Array.Find(containers, x => "X回転".Equals(x.PropertyName));
                    container.Visible = false;
                    container = Array.Find(containers, x => "Y回転".Equals(x.PropertyName));
                    container.Visible = false;
                    container = Array.Find(containers, x => "Z回転".Equals(x.PropertyName));
                    container.PropertyEditControl.LabelName = "回転";
                }
                // Re-lays out lProperty after rows were shown or hidden, since its height may
                // change.
                lProperty.ReLayout();
            }
        }

        private void ShowParentList()
        {
            // Rebuilds the list on each open so turns, names and eligibility reflect the current
            // composition.
            ILayerProperty[] layers = comp.GetLayerProperty();
            // Disposing a ToolStripItem removes it from its owner's Items, so this loop shrinks
            // the list until only the "none" item and the separator remain.
            while (parentList.Items.Count > 2)
            {
                parentList.Items[parentList.Items.Count - 1].Dispose();
            }
            ToolStripMenuItem layerItem = null;
            for (int i = 0; i < layers.Length; i++)
            {
                if (layerName)
                {
                    layerItem = new ToolStripMenuItem(layers[i].Turn + ":" + layers[i].ItemName);
                }
                else
                {
                    layerItem = new ToolStripMenuItem(layers[i].Turn + ":" + layers[i].BaseItemName);
                }
                layerItem.Padding = new Padding(0);
                layerItem.Tag = layers[i];
                // Each layer's CheckParent(layerProperty) decides whether it may be chosen as this
                // layer's parent. Layers that fail stay listed but disabled.
                layerItem.Enabled = layers[i].CheckParent(layerProperty);
                layerItem.Checked = layers[i] == layerProperty.Parent;
                layerItem.Click += new EventHandler(parentItem_Click);
                parentList.Items.Add(layerItem);
            }
            ((ToolStripMenuItem)parentList.Items[0]).Checked = layerProperty.Parent == null;
            parentList.Show(Cursor.Position);
        }

        private void OnHeightChanged()
        {
            if (HeightChangedEvent != null)
            {
                HeightChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnTurnChanged()
        {
            if (TurnChangedEvent != null)
            {
                TurnChangedEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableVideoChange()
        {
            if (EnableVideoChangeEvent != null)
            {
                EnableVideoChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableAudioChange()
        {
            if (EnableAudioChangeEvent != null)
            {
                EnableAudioChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableShyChange()
        {
            if (EnableShyChangeEvent != null)
            {
                EnableShyChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableHighRenderingQualityChange()
        {
            if (EnableHighRenderingQualityChangeEvent != null)
            {
                EnableHighRenderingQualityChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableEffectChange()
        {
            if (EnableEffectChangeEvent != null)
            {
                EnableEffectChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnFrameBlendModeChange()
        {
            if (FrameBlendModeChangeEvent != null)
            {
                FrameBlendModeChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnableMotionBlurChange()
        {
            if (EnableMotionBlurChangeEvent != null)
            {
                EnableMotionBlurChangeEvent(this, EventArgs.Empty);
            }
        }
        private void OnEnable3DChange()
        {
            if (Enable3DChangeEvent != null)
            {
                Enable3DChangeEvent(this, EventArgs.Empty);
            }
        }

        private void OnRealtimePropertyChange()
        {
            if (RealtimePropertyChangeEvent != null)
            {
                RealtimePropertyChangeEvent(this, EventArgs.Empty);
            }
        }

        private void OnSelectPropertyChange()
        {
            if (SelectPropertyChangeEvent != null)
            {
                SelectPropertyChangeEvent(this, EventArgs.Empty);
            }
        }

        private void OnSelectLayerChange()
        {
            if (SelectLayerChangeEvent != null)
            {
                SelectLayerChangeEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// parent may be null, which the "none" item produces.
        /// </summary>
        private void OnParentLayerChange(ILayerProperty parent)
        {
            if (ParentLayerChangeEvent != null)
            {
                ParentLayerChangeEvent(this, new HaveValueEventArgs<ILayerProperty>(parent));
            }
        }

        private void OnMoveInPoint(double move)
        {
            if (MoveInPointEvent != null)
            {
                MoveInPointEvent(this, new HaveValueEventArgs<double>(move));
            }
        }
        private void OnMoveOutPoint(double move)
        {
            if (MoveOutPointEvent != null)
            {
                MoveOutPointEvent(this, new HaveValueEventArgs<double>(move));
            }
        }
        private void OnMovePosition(double move)
        {
            if (MovePositionEvent != null)
            {
                MovePositionEvent(this, new HaveValueEventArgs<double>(move));
            }
        }
        private void OnMoveSlip(double move)
        {
            if (MoveSlipEvent != null)
            {
                MoveSlipEvent(this, new HaveValueEventArgs<double>(move));
            }
        }

        /// <summary>
        /// The sender is passed through. Callers here always pass this control, so listeners can
        /// compare it with their layer rows.
        /// </summary>
        private void OnRefreshRequest(object sender, Rectangle rect)
        {
            if (RefreshRequestEvent != null)
            {
                RefreshRequestEvent(sender, new HaveValueEventArgs<Rectangle>(rect));
            }
        }

        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (HistoryRequestEvent != null)
            {
                HistoryRequestEvent(sender, e);
            }
        }

        private void parentItem_Click(object sender, EventArgs e)
        {
            // The Tag is the ILayerProperty set in ShowParentList. The "none" item has no Tag, so
            // null is raised.
            OnParentLayerChange(((ToolStripMenuItem)sender).Tag as ILayerProperty);
        }

        private void カーソルの位置に位置を移動PToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Tag 25 with FramePerSecond 0.5 gives time 12.5. The event carries 12.5 minus the
            // current Position as a delta.
            double ox = (int)menu.Tag * su.FramePerSecond;
            OnMovePosition(ox - layerProperty.Position);
        }

        private void カーソルの位置に終了点を移動EToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The in and out points are measured from the layer's start. Tag 25, FramePerSecond
            // 0.5 and Position 10 give (25 - 20) * 0.5 = 2.5, so with OutPoint 5 the delta is
            // -2.5.
            double ox = ((int)menu.Tag - (int)Math.Round(layerProperty.Position / su.FramePerSecond)) * su.FramePerSecond;
            OnMoveOutPoint(ox - layerProperty.OutPoint);
        }

        private void カーソルの位置に開始点を移動SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same basis as the out point handler. The target time is relative to the layer's
            // rounded start, and the delta is taken against InPoint.
            double ox = ((int)menu.Tag - (int)Math.Round(layerProperty.Position / su.FramePerSecond)) * su.FramePerSecond;
            OnMoveInPoint(ox - layerProperty.InPoint);
        }

        private void 指定位置に移動MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts at the current position. Only OK raises MovePosition, with the
            // chosen time minus Position as the delta.
            using (MovePositionWindow form = new MovePositionWindow(comp, layerProperty.Position))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    OnMovePosition(form.Time - layerProperty.Position);
                }
            }
        }

        private void LayerControl_SizeChanged(object sender, EventArgs e)
        {
            // Also attached to each child's SizeChanged, so any resize re-fits every existing
            // child to span from its Left to this control's right edge. The null checks cover
            // calls made before the children exist.
            if (lProperty != null)
            {
                lProperty.Width = this.Width - lProperty.Left;
            }
            if (expression != null)
            {
                expression.Width = this.Width - expression.Left;
            }

            if (layerProperty.SpecialItemType == SpecialItemType.None ||
                layerProperty.SpecialItemType == SpecialItemType.Text)
            {
                if (iProperty != null)
                {
                    iProperty.Width = this.Width - iProperty.Left;
                }
                if (effect != null)
                {
                    effect.Width = this.Width - effect.Left;
                }
            }
            else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                     layerProperty.SpecialItemType == SpecialItemType.Shape)
            {
                if (iProperty != null)
                {
                    iProperty.Width = this.Width - iProperty.Left;
                }
            }
        }

        private void LayerControl_HistoryRequest(object sender, HistoryEventArgs e)
        {
            OnHistoryRequest(this, e);
        }

        /// <summary>
        /// Moves a child's refresh area into this control's space. A child at Top 19 asking for y 5
        /// produces a request at y 24.
        /// </summary>
        private void LayerControl_RefreshRequest(object sender, HaveValueEventArgs<Rectangle> e)
        {
            Rectangle rect = e.Value;
            OnRefreshRequest(this, new Rectangle(rect.X, rect.Y + ((IRenderableControl)sender).Top, rect.Width, rect.Height));
        }

        /// <summary>
        /// Restacks every child under the one above, whichever child's height changed. Only when
        /// extended does it resize this control and raise HeightChanged.
        /// </summary>
        private void LayerControl_HeightChanged(object sender, EventArgs e)
        {
            if (layerProperty.SpecialItemType == SpecialItemType.None ||
                layerProperty.SpecialItemType == SpecialItemType.Text)
            {
                effect.Top = iProperty.Top + iProperty.Height;
                lProperty.Top = effect.Top + effect.Height;
            }
            else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                     layerProperty.SpecialItemType == SpecialItemType.Shape)
            {
                lProperty.Top = iProperty.Top + iProperty.Height;
            }

            expression.Top = lProperty.Top + lProperty.Height;

            if (extended)
            {
                if (layerProperty.EnableLayerExpression)
                {
                    Height = expression.Top + expression.Height;
                }
                else
                {
                    Height = lProperty.Top + lProperty.Height;
                }
                OnHeightChanged();
            }
        }

        private void LayerControl_RealtimePropertyChange(object sender, EventArgs e)
        {
            OnRealtimePropertyChange();
        }

        /// <summary>
        /// Keeps one child editor selected: selecting in one clears the others. It also takes focus
        /// away from the expression editor before raising SelectPropertyChange.
        /// </summary>
        private void LayerControl_SelectPropertyChanged(object sender, EventArgs e)
        {
            if (sender == iProperty)
            {
                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    effect.Selected = false;
                }
                lProperty.Selected = false;
            }
            else if (sender == effect)
            {
                iProperty.Selected = false;
                lProperty.Selected = false;
            }
            else if (sender == lProperty)
            {
                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    iProperty.Selected = false;
                    effect.Selected = false;
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    iProperty.Selected = false;
                }
            }
            expression.Defocus();
            OnSelectPropertyChange();
        }

        /// <summary>
        /// A keyframe selection in one child clears the other children in the same way and raises
        /// SelectPropertyChange. No separate keyframe event exists on this control.
        /// </summary>
        private void LayerControl_SelectKeyFrameChanged(object sender, EventArgs e)
        {
            if (sender == iProperty)
            {
                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    effect.Selected = false;
                }
                lProperty.Selected = false;
            }
            else if (sender == effect)
            {
                iProperty.Selected = false;
                lProperty.Selected = false;
            }
            else if (sender == lProperty)
            {
                if (layerProperty.SpecialItemType == SpecialItemType.None ||
                    layerProperty.SpecialItemType == SpecialItemType.Text)
                {
                    iProperty.Selected = false;
                    effect.Selected = false;
                }
                else if (layerProperty.SpecialItemType == SpecialItemType.Empty ||
                         layerProperty.SpecialItemType == SpecialItemType.Shape)
                {
                    iProperty.Selected = false;
                }
            }
            expression.Defocus();
            OnSelectPropertyChange();
        }

        /// <summary>
        /// Disposes the string format and every parentList item, including the "none" item and the
        /// separator, before the list itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (format != null)
                {
                    format.Dispose();
                }
                if (parentList != null)
                {
                    for (int i = 0; i < parentList.Items.Count; i++)
                    {
                        parentList.Items[i].Dispose();
                    }
                    parentList.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit ITurnChangeableControl members that forward to the ordinary Control size,
        /// position, enabled and visible members.
        /// </summary>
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
    }
}
