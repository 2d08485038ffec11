/*
 * Draws a list of IRenderableControl objects stacked top to bottom in Turn order, starting at the
 * scroll offset YPosition, on one double-buffered surface. Only visible controls take up space.
 * Each control's top is found by adding up the heights of the controls drawn before it. Mouse
 * events go to the control under the cursor, with Y made relative to that control's top. A control
 * hit on mouse down keeps receiving moves while a button is held, and also receives the next mouse
 * up. Controls ask for repaints through RefreshRequest, and the panel turns that rectangle into
 * panel coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// <see cref="IRenderableControl"/> を順番 (Turn) に縦へ並べて描画し、マウス操作を各コントロールへ渡すパネル
    /// </summary>
    /// <remarks>
    /// 各コントロールの描画位置は <see cref="YPosition"/> から見えているコントロールの高さを積み上げた位置で、
    /// マウスの座標はそのコントロールの上端からの座標にして渡します。
    /// </remarks>
    class RenderablePanel : UserControl
    {
        private List<IRenderableControl> controls = new List<IRenderableControl>();
        /// <summary>
        /// Stores the exact delegate each control was subscribed with, so RemoveControl can
        /// unsubscribe that same instance.
        /// </summary>
        private Dictionary<IRenderableControl, EventHandler<HaveValueEventArgs<Rectangle>>> handlers =
            new Dictionary<IRenderableControl, EventHandler<HaveValueEventArgs<Rectangle>>>();
        private int ypos;
        /// <summary>
        /// Control that received the last mouse down. It receives drags and the next mouse up even
        /// when the cursor leaves its band.
        /// </summary>
        private IRenderableControl capture;

        /// <summary>
        /// コントロールを描画する前に発生するイベント
        /// </summary>
        public event EventHandler<PaintEventArgs> PrePaint;

        public RenderablePanel()
        {
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// 先頭のコントロールを描画する縦軸 (スクロール位置)
        /// </summary>
        public int YPosition
        {
            get { return ypos; }
            set
            {
                if (ypos != value)
                {
                    ypos = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 描画するコントロールを追加する
        /// </summary>
        public void AddControl(IRenderableControl control)
        {
            if (controls.Contains(control))
            {
                return;
            }
            // Each control gets its own lambda that captures it, so its repaint rectangles are
            // placed at that control's top.
            EventHandler<HaveValueEventArgs<Rectangle>> handler = (sender, e) => RefreshControl(control, e.Value);
            handlers.Add(control, handler);
            control.RefreshRequest += handler;
            controls.Add(control);
            Invalidate();
        }

        /// <summary>
        /// 描画するコントロールを取り除く
        /// </summary>
        public void RemoveControl(IRenderableControl control)
        {
            if (controls.Remove(control))
            {
                control.RefreshRequest -= handlers[control];
                handlers.Remove(control);
                // The capture is dropped when its control is removed, so later mouse events are
                // not sent to it.
                if (capture == control)
                {
                    capture = null;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 指定したコントロールの描画範囲を無効にする
        /// </summary>
        public void Invalidate(IRenderableControl control)
        {
            int top = GetTop(control);
            if (top != int.MinValue)
            {
                Invalidate(new Rectangle(0, top, Width, control.Height));
            }
        }

        /// <summary>
        /// 描画順に並べた見えているコントロールを返す
        /// </summary>
        private List<IRenderableControl> GetOrdered()
        {
            // Hidden controls are left out, so they take no height. Visible controls are sorted by
            // ascending Turn.
            List<IRenderableControl> list = controls.FindAll(x => x.Visible);
            list.Sort((x, y) => x.Turn.CompareTo(y.Turn));
            return list;
        }

        /// <summary>
        /// コントロールの描画位置の上端を返す (見えていなければint.MinValue)
        /// </summary>
        private int GetTop(IRenderableControl control)
        {
            // Example: with ypos -20 and visible heights 30 and 40, the second control's top is
            // -20 + 30 = 10.
            int top = ypos;
            foreach (IRenderableControl c in GetOrdered())
            {
                if (c == control)
                {
                    return top;
                }
                top += c.Height;
            }
            // int.MinValue means the control is not visible or not in the list. Every caller
            // checks for it before using the result.
            return int.MinValue;
        }

        /// <summary>
        /// 指定した位置にあってマウスイベントを受け取るコントロールを返す
        /// </summary>
        private IRenderableControl HitTest(int y, out int top)
        {
            top = ypos;
            foreach (IRenderableControl c in GetOrdered())
            {
                // Controls with FireMouseEvent false are never hit, but their height still moves
                // later controls down.
                if (y >= top && y < top + c.Height && c.FireMouseEvent)
                {
                    return c;
                }
                top += c.Height;
            }
            return null;
        }

        private void RefreshControl(IRenderableControl control, Rectangle rect)
        {
            int top = GetTop(control);
            if (top == int.MinValue)
            {
                return;
            }
            // A negative width, such as the -1 that PropertyEditControlContainer sends, means the
            // full width of the panel.
            if (rect.Width < 0)
            {
                rect.X = 0;
                rect.Width = Width;
            }
            rect.Y += top;
            Invalidate(rect);
            // Update paints the invalidated area at once, so drags show immediately instead of
            // waiting for the next paint.
            Update();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (PrePaint != null)
            {
                PrePaint(this, e);
            }

            Rectangle clip = e.ClipRectangle;
            int top = ypos;
            foreach (IRenderableControl c in GetOrdered())
            {
                int bottom = top + c.Height;
                // Controls outside the clip rectangle are skipped unless they set ForceRendering.
                if (c.ForceRendering || (top < clip.Bottom && bottom > clip.Top))
                {
                    c.RenderControl(e.Graphics, top, this);
                }
                top = bottom;
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int top;
            capture = HitTest(e.Y, out top);
            if (capture != null)
            {
                capture.FireMouseDown(new Point(e.X, e.Y - top), e.Button, this);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int top;
            IRenderableControl target;
            // While a button is held, moves go to the captured control with its current top, even
            // outside its band. Otherwise they go to the control under the cursor.
            if (capture != null && e.Button != MouseButtons.None)
            {
                target = capture;
                top = GetTop(capture);
            }
            else
            {
                target = HitTest(e.Y, out top);
            }
            if (target != null && top != int.MinValue)
            {
                target.FireMouseMove(new Point(e.X, e.Y - top), e.Button, this);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (capture != null)
            {
                int top = GetTop(capture);
                IRenderableControl target = capture;
                // The capture is cleared before FireMouseUp, so it is released even if the
                // target's handler throws. The event is skipped if the control has become
                // invisible.
                capture = null;
                if (top != int.MinValue)
                {
                    target.FireMouseUp(new Point(e.X, e.Y - top), e.Button, this);
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            int top;
            IRenderableControl target = HitTest(e.Y, out top);
            if (target != null)
            {
                target.FireMouseDoubleClick(new Point(e.X, e.Y - top), e.Button, this);
            }
            base.OnMouseDoubleClick(e);
        }
    }
}
