/*
 * A flat-looking WinForms button that draws itself. Each paint clears the background, then draws a
 * dotted focus rectangle when focused, a 3D frame while pressed or a black border while hovered,
 * and finally single-line text. The four mouse overrides set two flags and call Refresh, so
 * OnPaint reads the state they leave. The string format, text brush and dotted pen are created
 * once, kept in step by the ForeColor and TextAlign setters, and released in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NiVE2 {
    class FlatButton : ButtonBase, IButtonControl {
        /// <summary>
        /// True from MouseEnter until MouseLeave; selects the hover border.
        /// </summary>
        bool onMouse;
        /// <summary>
        /// True from MouseDown until MouseUp for any mouse button, since the button pressed is not
        /// checked.
        /// </summary>
        bool downButton;

        DialogResult result;
        /// <summary>
        /// Reused on every paint rather than being rebuilt each time.
        /// </summary>
        StringFormat format;
        SolidBrush brush;
        Pen dash;

        public FlatButton() {
            // NoWrap with LineLimit keeps the text to one line, and the ellipsis trimming shows
            // "..." when it is too wide.
            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            this.format.Alignment = StringAlignment.Center;
            this.format.LineAlignment = StringAlignment.Center;
            this.format.Trimming = StringTrimming.EllipsisCharacter;

            // Starts from the inherited colour; the ForeColor setter keeps it in step afterwards.
            this.brush = new SolidBrush(ForeColor);

            this.dash = new Pen(Color.Black);
            this.dash.DashStyle = DashStyle.Dot;
        }

        #region IButtonControl メンバ

        public DialogResult DialogResult {
            get {
                return this.result;
            }
            set {
                this.result = value;
            }
        }

        public void NotifyDefault(bool value) {
            // Writes IsDefault only when the value actually changes.
            if (this.IsDefault != value) {
                this.IsDefault = value;
            }
        }

        public void PerformClick() {
            // A button that cannot be selected, such as a disabled or hidden one, ignores
            // programmatic clicks.
            if (this.CanSelect) {
                this.OnClick(EventArgs.Empty);
            }
        }

        #endregion

        #region overrides

        public override Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                base.ForeColor = value;
                // OnPaint draws text with this brush, not with ForeColor, so the two must change
                // together.
                this.brush.Color = value;
            }
        }

        public override ContentAlignment TextAlign {
            get {
                return base.TextAlign;
            }
            set {
                base.TextAlign = value;
                // Alignment is horizontal and LineAlignment is vertical, with Near meaning left or
                // top and Far meaning right or bottom; for example, BottomLeft becomes Near and
                // Far. Values outside these nine leave the format unchanged.
                switch (value) {
                    case ContentAlignment.BottomCenter:
                        this.format.Alignment = StringAlignment.Center;
                        this.format.LineAlignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.BottomLeft:
                        this.format.Alignment = StringAlignment.Near;
                        this.format.LineAlignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.BottomRight:
                        this.format.Alignment = StringAlignment.Far;
                        this.format.LineAlignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.MiddleCenter:
                        this.format.Alignment = StringAlignment.Center;
                        this.format.LineAlignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.MiddleLeft:
                        this.format.Alignment = StringAlignment.Near;
                        this.format.LineAlignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.MiddleRight:
                        this.format.Alignment = StringAlignment.Far;
                        this.format.LineAlignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.TopCenter:
                        this.format.Alignment = StringAlignment.Center;
                        this.format.LineAlignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.TopLeft:
                        this.format.Alignment = StringAlignment.Near;
                        this.format.LineAlignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.TopRight:
                        this.format.Alignment = StringAlignment.Far;
                        this.format.LineAlignment = StringAlignment.Near;
                        break;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pevent) {
            Graphics g = pevent.Graphics;

            g.Clear(this.BackColor);

            if (this.Focused) {
                // The rectangle spans x = 2 to Width - 3, for example 2 to 72 on a 75-pixel
                // button, which leaves a two-pixel margin on both sides.
                g.DrawRectangle(this.dash, 2, 2, this.Width - 5, this.Height - 5);
            }
            // The pressed look wins over hover when both flags are set.
            if (this.downButton) {
                ControlRender.Draw3DRect(g, 0, 0, this.Width - 1, this.Height - 1, true, true);
            } else if(this.onMouse) {
                // DrawRectangle covers x through x + width, so Width - 1 puts the border on the
                // last pixel column.
                g.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
            }
            // The text area is inset 4 pixels on every side, so a 75x23 button lays text out in
            // 67x15.
            g.DrawString(this.Text, this.Font, this.brush, new RectangleF(4, 4, this.Width - 8, this.Height - 8), this.format);
        }

        protected override void OnMouseEnter(EventArgs eventargs) {
            this.onMouse = true;
            base.OnMouseEnter(eventargs);
            // Refresh repaints at once, so the border follows the cursor without waiting for a
            // later paint.
            Refresh();
        }

        protected override void OnMouseLeave(EventArgs eventargs) {
            this.onMouse = false;
            base.OnMouseLeave(eventargs);
            Refresh();
        }

        protected override void OnMouseDown(MouseEventArgs mevent) {
            this.downButton = true;
            base.OnMouseDown(mevent);
            Refresh();
        }

        protected override void OnMouseUp(MouseEventArgs mevent) {
            // The pressed look clears on release even if the cursor has left the button.
            this.downButton = false;
            base.OnMouseUp(mevent);
            Refresh();
        }

        protected override void Dispose(bool disposing) {
            // Frees the GDI objects created in the constructor before the base control is
            // disposed.
            if (this.format != null) {
                this.format.Dispose();
            }
            if (this.brush != null) {
                this.brush.Dispose();
            }
            if (this.dash != null) {
                this.dash.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
