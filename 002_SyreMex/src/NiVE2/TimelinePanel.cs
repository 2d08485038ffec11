/*
 * Draws one composition's timeline. The header holds the current time, three composition switches,
 * a toggle between name columns and a ruler; the layer list sits below, and the zoom slider and
 * scroll bar run along the bottom. The single renderer su is shared with the layer list and
 * converts frames to pixels. Its four change events all go to su_Changed, which resyncs the scroll
 * bar and zoom slider and repaints the header. User moves of those two controls write back into
 * su, and the scrolling flag keeps su_Changed's own updates from being written back. Events from
 * the layer list are raised again from the panel. Switch changes go through the static SetSwitch
 * so that history can replay them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// コンポジション1つのタイムライン: 時間の目盛りと現在時間のカーソル、コンポジションのスイッチ、その下のレイヤーの一覧
    /// </summary>
    /// <remarks>
    /// 目盛りは <see cref="LayerCollection"/> のレイヤーのバーと同じ座標で描き (時間と画素の対応は共有する
    /// <see cref="ScalableControlRenderer"/> が持ちます)、目盛りをクリック・ドラッグするとその位置のフレームに
    /// 現在時間を移します。下のスクロールバーで表示位置を、スライダー (目盛りの上ではホイール) で拡大率を変えます。
    /// コンポジションの番号で <see cref="ControlManager"/> に登録され、<see cref="GetPanel"/> で探せます。
    /// </remarks>
    class TimelinePanel : UserControl, IManagedControl
    {
        /// <summary>
        /// Height of the header strip; the layer list starts right below it.
        /// </summary>
        private const int HeaderHeight = 24;
        /// <summary>
        /// Height of the bottom row. RulerWidth also reserves this width at the right edge.
        /// </summary>
        private const int BarHeight = 17;
        /// <summary>
        /// Pixel offset of frame 0 from the ruler's left edge.
        /// </summary>
        private const int TimelineLeft = 8;
        /// <summary>
        /// Starting splitter position. The first su width is 900 - 430 - 1 = 469, until
        /// ArrangeControls sets the real RulerWidth.
        /// </summary>
        private const int InitialSplit = 430;

        // レイヤー名の列の見出し: クリックでソース名とレイヤー名の表示を切り替える
        private static readonly Rectangle NameHeader = new Rectangle(106, 4, 64, 16);
        /// <summary>
        /// The order sets the switch index: 0 shy, 1 frame blend, 2 motion blur, matching GetSwitch
        /// and SetSwitch. The header shows only the first character.
        /// </summary>
        private static readonly string[] SwitchNames = new string[] { "シャイ", "フレームブレンド", "モーションブラー" };

        private ICompositionProperty composition;
        private ScalableControlRenderer su;
        private LastSelectObject last;
        private LayerCollection collection;
        private HScrollBar hScrollBar;
        private TrackBar zoomBar;
        private ToolTip toolTip;
        /// <summary>
        /// True from a left press on the ruler until the mouse is released; while it is true, mouse
        /// moves drag the frame cursor.
        /// </summary>
        private bool dragCursor;
        /// <summary>
        /// Guard set while code updates the scroll bar or zoom slider, so their ValueChanged
        /// handlers do not feed the value back into su.
        /// </summary>
        private bool scrolling;

        /// <summary>
        /// コンポジションのタイムラインを作成する
        /// </summary>
        /// <param name="composition">表示するコンポジション</param>
        public TimelinePanel(ICompositionProperty composition)
        {
            this.composition = composition;
            this.DoubleBuffered = true;
            this.Size = new Size(900, 200);

            // Uses the starting width; ArrangeControls resizes su once the layout is known.
            su = new ScalableControlRenderer(Width - InitialSplit - 1, composition.Length, composition.FrameRate);
            last = new LastSelectObject(this);

            collection = new LayerCollection();
            collection.ScalableControlRenderer = su;
            collection.LastSelectObject = last;
            collection.Composition = composition;
            collection.SplitterDistance = InitialSplit;
            // The layer list's events are raised again with the original sender, so listeners see
            // the layer or control that changed, not the panel.
            collection.RealtimePropertyChange += (sender, e) => Fire(RealtimePropertyChange, sender);
            collection.SelectLayerChange += (sender, e) => Fire(SelectLayerChange, sender);
            collection.HeightChanged += (sender, e) => Fire(HeightChanged, sender);
            collection.HistoryRequest += (sender, e) => OnHistoryRequest(sender, e);
            collection.PrecomposeRequest += (sender, e) => { if (PrecomposeRequest != null) PrecomposeRequest(sender, e); };
            collection.ItemChangeRequest += (sender, e) => { if (ItemChangeRequest != null) ItemChangeRequest(sender, e); };

            hScrollBar = new HScrollBar();
            hScrollBar.ValueChanged += hScrollBar_ValueChanged;
            zoomBar = new TrackBar();
            // With AutoSize off, the slider can be squeezed to BarHeight by SetBounds.
            zoomBar.AutoSize = false;
            zoomBar.TickStyle = TickStyle.None;
            zoomBar.Minimum = 0;
            zoomBar.Maximum = 100;
            // At 0 the ratio is MinimumRatio to the power 0, which is 1.
            zoomBar.Value = 0;
            zoomBar.ValueChanged += zoomBar_ValueChanged;
            toolTip = new ToolTip();
            toolTip.SetToolTip(zoomBar, "拡大率");

            Controls.Add(collection);
            Controls.Add(hScrollBar);
            Controls.Add(zoomBar);

            // One handler serves all four su events. Dispose removes them again.
            su.FrameCursorChanged += su_Changed;
            su.FrameCursorChangedFromPreviewPlaying += su_Changed;
            su.PositionChanged += su_Changed;
            su.RatioChanged += su_Changed;

            // Layout runs before RefreshControl so su already has the ruler's width.
            ArrangeControls();
            collection.RefreshControl();
            collection.Shy = composition.EnableShy;
            // Registers the panel in ControlManager, where GetPanel finds it by composition code.
            ControlManager.Manager.AddControl(this);
        }

        #region プロパティ

        /// <summary>
        /// レイヤーの一覧
        /// </summary>
        public LayerCollection Collection
        {
            get { return collection; }
        }

        /// <summary>
        /// 表示しているコンポジション
        /// </summary>
        public ICompositionProperty Composition
        {
            get { return composition; }
        }

        /// <summary>
        /// 時間と画素の対応 (レイヤーのバーと共有)
        /// </summary>
        public ScalableControlRenderer ScalableControlRenderer
        {
            get { return su; }
        }

        public int ItemCode
        {
            get { return composition.ItemCode; }
        }

        /// <summary>
        /// シャイのレイヤーを隠すか
        /// </summary>
        public bool EnableShy
        {
            get { return composition.EnableShy; }
            set
            {
                // Updates both the stored setting and the layer list's shy filter. Unlike the
                // other two switches, it does not raise RealtimePropertyChange.
                composition.EnableShy = value;
                collection.Shy = value;
                InvalidateHeader();
            }
        }

        /// <summary>
        /// フレームブレンドを有効にするか
        /// </summary>
        public bool EnableFrameBlend
        {
            get { return composition.EnableFrameBlend; }
            set
            {
                composition.EnableFrameBlend = value;
                InvalidateHeader();
                Fire(RealtimePropertyChange, this);
            }
        }

        /// <summary>
        /// モーションブラーを有効にするか
        /// </summary>
        public bool EnableMotionBlur
        {
            get { return composition.EnableMotionBlur; }
            set
            {
                composition.EnableMotionBlur = value;
                InvalidateHeader();
                Fire(RealtimePropertyChange, this);
            }
        }

        private int RulerLeft
        {
            // The ruler starts one pixel right of the splitter.
            get { return collection.SplitterDistance + 1; }
        }

        private int RulerWidth
        {
            // With Width 900 and splitter 430, RulerLeft is 431 and the width is 900 - 431 - 17 =
            // 452. It never drops below 1.
            get { return Math.Max(Width - RulerLeft - BarHeight, 1); }
        }

        #endregion

        #region イベント

        public event EventHandler RealtimePropertyChange;
        public event EventHandler SelectLayerChange;
        public event EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequest;
        public event EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequest;
        public event EventHandler HeightChanged;
        public event EventHandler<HistoryEventArgs> HistoryRequest;

        #endregion

        #region メソッド

        /// <summary>
        /// コンポジションの番号からタイムラインを探す
        /// </summary>
        /// <param name="code">コンポジションの番号</param>
        /// <returns>開いているタイムライン (なければnull)</returns>
        public static TimelinePanel GetPanel(int code)
        {
            // Returns null when nothing is registered for the code or the control found is not a
            // TimelinePanel.
            return ControlManager.Manager.GetCompositionControl(code) as TimelinePanel;
        }

        public IManagedControl GetManagedControl(int code)
        {
            return collection.GetManagedControl(code);
        }

        /// <summary>
        /// 目盛りの横座標 (このコントロールの座標) のフレームの時間を返す
        /// </summary>
        private double XToTime(int x)
        {
            // Subtracts the ruler origin, adds the scroll Position, divides by FramePerPixel and
            // rounds, so a click snaps to the nearest frame. With RulerLeft 431, Position 0 and
            // FramePerPixel 4, x = 459 gives (459 - 439) / 4 = 5, and the result is 5 *
            // FramePerSecond.
            double frame = Math.Round((x - RulerLeft - TimelineLeft + su.Position) / su.FramePerPixel);
            return frame * su.FramePerSecond;
        }

        /// <summary>
        /// フレーム番号の目盛り上の横座標を返す
        /// </summary>
        private int FrameToX(int frame)
        {
            // The inverse of XToTime, except that the pixel offset is truncated. With the same
            // numbers, frame 5 gives 431 + 8 + 20 - 0 = 459.
            return RulerLeft + TimelineLeft + (int)(su.FramePerPixel * frame) - su.Position;
        }

        private void ArrangeControls()
        {
            int split = collection.SplitterDistance;
            // The layer list fills the space between header and bottom row; its height is clamped
            // at 0 for very small panels. The slider sits under the name columns and the scroll
            // bar under the ruler.
            collection.SetBounds(0, HeaderHeight, Width, Math.Max(Height - HeaderHeight - BarHeight, 0));
            zoomBar.SetBounds(0, Height - BarHeight, split, BarHeight);
            hScrollBar.SetBounds(RulerLeft, Height - BarHeight, RulerWidth, BarHeight);
            // Keeps su's width equal to the ruler, so the ruler and the layer bars share one pixel
            // scale.
            if (su.Width != RulerWidth)
            {
                su.Width = RulerWidth;
            }
            RefreshScrollBar();
        }

        private void RefreshScrollBar()
        {
            scrolling = true;
            hScrollBar.Minimum = 0;
            hScrollBar.LargeChange = Math.Max(RulerWidth / 2, 1);
            // A WinForms scroll bar can reach at most Maximum - LargeChange + 1, so this range
            // covers exactly 0 to MaxPosition. With RulerWidth 452, LargeChange is 226; with
            // MaxPosition 1000, Maximum is 1225 and the top value is 1225 - 226 + 1 = 1000.
            hScrollBar.Maximum = Math.Max(su.MaxPosition, 0) + hScrollBar.LargeChange - 1;
            hScrollBar.Value = Math.Max(0, Math.Min(su.Position, su.MaxPosition));
            // The scroll bar is disabled when there is nowhere to scroll.
            hScrollBar.Enabled = su.MaxPosition > 0;
            scrolling = false;
        }

        private void InvalidateHeader()
        {
            Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
        }

        private Rectangle GetSwitchRectangle(int index)
        {
            // The boxes are aligned to the right against the splitter, 20 pixels apart. With
            // splitter 430, indexes 0, 1 and 2 start at 370, 390 and 410, and the last ends 4
            // pixels before the splitter.
            return new Rectangle(collection.SplitterDistance - 20 * (3 - index), 4, 16, 16);
        }

        private bool GetSwitch(int index)
        {
            return index == 0 ? EnableShy : index == 1 ? EnableFrameBlend : EnableMotionBlur;
        }

        /// <summary>
        /// Static, with the code and composition passed in, so a history entry can call it without
        /// a panel instance. If a panel for the code is open, its properties are set so the view
        /// repaints and events fire; otherwise only the composition is written.
        /// </summary>
        private static void SetSwitch(int code, ICompositionProperty comp, int index, bool value)
        {
            TimelinePanel panel = GetPanel(code);
            if (panel != null)
            {
                if (index == 0) panel.EnableShy = value;
                else if (index == 1) panel.EnableFrameBlend = value;
                else panel.EnableMotionBlur = value;
            }
            else if (index == 0) comp.EnableShy = value;
            else if (index == 1) comp.EnableFrameBlend = value;
            else comp.EnableMotionBlur = value;
        }

        /// <summary>
        /// コンポジションのスイッチを切り替えて履歴に積む
        /// </summary>
        private void ToggleSwitch(int index)
        {
            // Applies the new value first, then records undo arguments with !value and redo
            // arguments with value. Shy gets its own history message; the other two share the
            // composition-setting message.
            bool value = !GetSwitch(index);
            SetSwitch(ItemCode, composition, index, value);
            OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(
                new NiVE2.Utils.Action<int, ICompositionProperty, int, bool>(SetSwitch),
                new object[] { ItemCode, composition, index, !value }, new object[] { ItemCode, composition, index, value }),
                index == 0 ? HistoryMessage.ChangeEnableShy : HistoryMessage.ChangeCompositionSetting));
        }

        #endregion

        #region 描画とマウス

        protected override void OnPaint(PaintEventArgs e)
        {
            // コンポジションの設定が変わっていたら目盛りを合わせる
            if (su.Length != composition.Length || su.FrameRate != composition.FrameRate)
            {
                su.FrameRate = composition.FrameRate;
                su.Length = composition.Length;
            }

            Graphics g = e.Graphics;
            int rulerLeft = RulerLeft;

            // Current time, drawn at the top left.
            g.DrawString(TimeUtils.GetTimeText(su.FrameCursor, composition.FrameRate), Font, SystemBrushes.ControlText, 4, 6);
            for (int i = 0; i < 3; i++)
            {
                Rectangle r = GetSwitchRectangle(i);
                bool on = GetSwitch(i);
                if (on)
                {
                    // A switch that is on is filled dark and drawn pressed.
                    g.FillRectangle(SystemBrushes.ControlDark, r);
                }
                ControlRender.Draw3DRect(g, r.X, r.Y, r.Width, r.Height, on, false);
                g.DrawString(SwitchNames[i].Substring(0, 1), Font, SystemBrushes.ControlText, r.X + 2, r.Y + 2);
            }

            ControlRender.Draw3DRect(g, NameHeader.X, NameHeader.Y, NameHeader.Width, NameHeader.Height, false, false);
            g.DrawString(collection.ShowLayerName ? "レイヤー名" : "ソース名", Font, SystemBrushes.ControlText, NameHeader.X + 2, NameHeader.Y + 2);

            // The clip is saved so the ruler can be clipped to its strip, then restored at the end
            // so the bottom line spans the full width.
            Region clip = g.Clip;
            g.SetClip(new Rectangle(rulerLeft, 0, RulerWidth, HeaderHeight));
            g.FillRectangle(SystemBrushes.ControlLight, rulerLeft, 0, RulerWidth, HeaderHeight);

            // 目盛り: 5画素以上空くフレーム間隔ごとに短い線、80画素以上空くところに時間
            int[] steps = new int[] { 1, 2, 5, 10, 15, 30, 60, 150, 300, 600, 1800, 3600 };
            // Array.Find returns 0 when no step is large enough, which the next two lines replace
            // with 3600. With FramePerPixel 2, minor is 5 (5 * 2 = 10) and major is 60 (60 * 2 =
            // 120).
            int minor = Array.Find(steps, s => s * su.FramePerPixel >= 5);
            int major = Array.Find(steps, s => s * su.FramePerPixel >= 80);
            if (minor == 0) minor = steps[steps.Length - 1];
            if (major == 0) major = steps[steps.Length - 1];
            // The first visible frame, rounded down to a multiple of minor so the ticks line up.
            // With Position 100 and FramePerPixel 2, (100 - 8) / 2 = 46 becomes 45.
            int first = Math.Max(0, (int)((su.Position - TimelineLeft) / su.FramePerPixel) / minor * minor);
            // Stops at the composition's last frame or once a tick passes the right edge of the
            // ruler.
            for (int f = first; f <= su.MaxFrame; f += minor)
            {
                int x = FrameToX(f);
                if (x > rulerLeft + RulerWidth)
                {
                    break;
                }
                bool isMajor = f % major == 0;
                g.DrawLine(SystemPens.ControlDarkDark, x, isMajor ? 10 : HeaderHeight - 5, x, HeaderHeight);
                if (isMajor)
                {
                    g.DrawString(TimeUtils.GetTimeText(f * su.FramePerSecond, composition.FrameRate), Font, SystemBrushes.ControlText, x + 2, 0);
                }
            }

            // Red triangle and line at the frame cursor, drawn inside the ruler clip.
            int cx = FrameToX(su.IntFrameCursor);
            g.FillPolygon(Brushes.Red, new Point[] { new Point(cx - 5, HeaderHeight - 8), new Point(cx + 5, HeaderHeight - 8), new Point(cx, HeaderHeight - 1) });
            g.DrawLine(Pens.Red, cx, HeaderHeight - 8, cx, HeaderHeight);
            g.Clip = clip;
            g.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
            // The base is called last, so Paint handlers draw on top of the header.
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only left presses inside the header are handled here.
            if (e.Button == MouseButtons.Left && e.Y < HeaderHeight)
            {
                if (e.X >= RulerLeft)
                {
                    dragCursor = true;
                    // Capture keeps mouse moves coming while the drag leaves the control.
                    Capture = true;
                    su.FrameCursor = XToTime(e.X);
                }
                else if (NameHeader.Contains(e.Location))
                {
                    collection.ShowLayerName = !collection.ShowLayerName;
                    InvalidateHeader();
                }
                else
                {
                    // The boxes do not overlap, so at most one switch toggles per click.
                    for (int i = 0; i < 3; i++)
                    {
                        if (GetSwitchRectangle(i).Contains(e.Location))
                        {
                            ToggleSwitch(i);
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragCursor)
            {
                su.FrameCursor = XToTime(e.X);
            }
            else if (e.Y < HeaderHeight && e.X < RulerLeft)
            {
                // The tooltip tracks whichever switch is under the pointer and is set only when
                // its text changes.
                int index = Array.FindIndex(new int[] { 0, 1, 2 }, i => GetSwitchRectangle(i).Contains(e.Location));
                string text = index < 0 ? "" : SwitchNames[index];
                if (toolTip.GetToolTip(this) != text)
                {
                    toolTip.SetToolTip(this, text);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release ends a cursor drag.
            dragCursor = false;
            Capture = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Y < HeaderHeight && e.X >= RulerLeft)
            {
                // Wheel up multiplies Ratio by 0.8 and wheel down divides by 0.8, so one notch
                // each way returns to the same value. The slider follows through su_Changed.
                su.Ratio = e.Delta > 0 ? su.Ratio * 0.8 : su.Ratio / 0.8;
            }
            base.OnMouseWheel(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Setting Size in the constructor raises this before collection exists, so the null
            // check skips layout then.
            if (collection != null)
            {
                ArrangeControls();
            }
        }

        #endregion

        #region イベント処理

        private void su_Changed(object sender, EventArgs e)
        {
            // The scroll bar is refreshed on every su change, including cursor moves.
            RefreshScrollBar();
            if (!scrolling)
            {
                scrolling = true;
                double min = su.MinimumRatio;
                // Inverse of zoomBar_ValueChanged. With MinimumRatio 0.01 and Ratio 0.1, 100 * ln
                // 0.1 / ln 0.01 gives 50. When min is 1 or more, the value is forced to 0, which
                // avoids dividing by ln 1 = 0.
                zoomBar.Value = min >= 1 ? 0 : Math.Max(0, Math.Min(100, (int)Math.Round(100 * Math.Log(su.Ratio) / Math.Log(min))));
                scrolling = false;
            }
            InvalidateHeader();
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (!scrolling)
            {
                // Only user scrolling reaches su; values set by RefreshScrollBar are ignored.
                su.Position = hScrollBar.Value;
            }
        }

        private void zoomBar_ValueChanged(object sender, EventArgs e)
        {
            // With MinimumRatio 0.01 and a slider value of 50, the ratio is 0.01 to the power 0.5,
            // which is 0.1.
            if (!scrolling)
            {
                // 0で全体を表示、100で最大の拡大
                su.Ratio = Math.Pow(su.MinimumRatio, zoomBar.Value / 100.0);
            }
        }

        /// <summary>
        /// Raises a plain event when it has listeners, passing the given sender through.
        /// </summary>
        private void Fire(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        private void OnHistoryRequest(object sender, HistoryEventArgs e)
        {
            if (HistoryRequest != null)
            {
                HistoryRequest(sender, e);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the four handlers the constructor added to su and disposes the tooltip.
                su.FrameCursorChanged -= su_Changed;
                su.FrameCursorChangedFromPreviewPlaying -= su_Changed;
                su.PositionChanged -= su_Changed;
                su.RatioChanged -= su_Changed;
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
