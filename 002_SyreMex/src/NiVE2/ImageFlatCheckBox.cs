/*
 * A flat, image-only toggle button whose Checked state flips on each mouse release made inside the
 * control. Three flags drive painting: the hover flag, the pressed flag and the checked value. The
 * mouse overrides set the first two, and a release inside the bounds flips the third through the
 * Checked setter. OnPaint reads all three to draw the image and pick a frame style, so any state
 * change must be followed by a repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 画像を用いたチェックボックスです。
    /// </summary>
    internal class ImageFlatCheckBox : ButtonBase
    {
        #region Properties

        /// <summary>
        /// Set on mouse enter and cleared on leave; used only to draw the frame while hovered and
        /// neither pressed nor checked.
        /// </summary>
        private bool onMouse;
        /// <summary>
        /// True between mouse down and mouse up; while set, the control draws the same frame as
        /// when checked.
        /// </summary>
        private bool downButton;

        #endregion

        #region Property Properties

        private bool check;

        public event EventHandler CheckedChanged;
        public bool Checked
        {
            get { return this.check; }
            set
            {
                // Assigning the current value does nothing, so CheckedChanged is raised only on a
                // real change, and before the repaint.
                if (this.check != value)
                {
                    this.check = value;
                    this.OnCheckedChanged();
                    this.Refresh();
                }
            }
        }

        #endregion

        #region Methods
        #region Renderer

        protected override void OnPaint(PaintEventArgs pevent)
        {
            var g = pevent.Graphics;

            g.Clear(this.BackColor);

            if (this.Image != null)
            {
                var ip = new Point(0, 0);

                switch (this.ImageAlign)
                {
                    case ContentAlignment.BottomCenter:
                        ip = new Point((this.Width - this.Image.Width) / 2, this.Height - this.Image.Height);
                        break;
                    case ContentAlignment.BottomLeft:
                        ip = new Point(0, this.Height - this.Image.Height);
                        break;
                    case ContentAlignment.BottomRight:
                        ip = new Point(this.Width - this.Image.Width, this.Height - this.Image.Height);
                        break;
                    case ContentAlignment.MiddleCenter:
                        // Integer division floors the offset, e.g. Width 31 and image width 16
                        // give x = 7; an image larger than the control gets a negative offset and
                        // is clipped.
                        ip = new Point((this.Width - this.Image.Width) / 2, (this.Height - this.Image.Height) / 2);
                        break;
                    case ContentAlignment.MiddleLeft:
                        ip = new Point(0, (this.Height - this.Image.Height) / 2);
                        break;
                    case ContentAlignment.MiddleRight:
                        ip = new Point(this.Width - this.Image.Width, (this.Height - this.Image.Height) / 2);
                        break;
                    case ContentAlignment.TopCenter:
                        ip = new Point((this.Width - this.Image.Width) / 2, 0);
                        break;
                    // Leaves ip at (0, 0), which is also the position for any alignment not
                    // listed.
                    case ContentAlignment.TopLeft:
                        // default
                        break;
                    case ContentAlignment.TopRight:
                        ip = new Point(this.Width - this.Image.Width, 0);
                        break;
                }

                // Drawn at its own size, so the image is never scaled to fit the control.
                g.DrawImageUnscaled(this.Image, ip);
            }

            // Pressed or checked takes precedence over hover; both calls pass the same full-size
            // rectangle and differ only in the first flag.
            if (this.downButton || this.check) ControlRender.Draw3DRect(g, 0, 0, this.Width - 1, this.Height - 1, true, true);
            else if (this.onMouse) ControlRender.Draw3DRect(g, 0, 0, this.Width - 1, this.Height - 1, false, true);
        }

        #endregion

        private void OnCheckedChanged()
        {
            // Copies nothing; raises with an empty argument and the control as sender.
            if (this.CheckedChanged != null) this.CheckedChanged(this, EventArgs.Empty);
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            this.onMouse = true;

            base.OnMouseEnter(eventargs);
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            this.onMouse = false;

            base.OnMouseLeave(eventargs);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            this.downButton = true;

            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Cleared before anything else so that whichever repaint follows no longer shows the
            // pressed frame.
            this.downButton = false;
            base.OnMouseUp(mevent);

            // 可能なら反転する
            if (mevent.X > -1 && mevent.X < this.Width && mevent.Y > -1 && mevent.Y < this.Height)
            {
                // Coordinates are client-relative, so a release dragged outside, e.g. X = 20 on a
                // 20-pixel-wide control, cancels the toggle and only repaints.
                this.Checked = !this.check;
            }

            // リフレッシュ
            else this.Refresh();
        }

        #endregion
    }
}
