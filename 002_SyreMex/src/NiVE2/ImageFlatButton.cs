/*
 * A flat button control that draws its Image unscaled, placed according to ImageAlign, and draws a
 * 3D frame through ControlRender.Draw3DRect while the mouse hovers or is pressed. The mouse
 * overrides set two flags and call Refresh, and OnPaint reads those flags to choose the frame.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NiVE2 {
	/// <summary>
	/// ボタンとして動作する、画像を描画できるコントロール。
	/// 主にRadioButtonのようなことをしたい場合に。
	/// </summary>
	class ImageFlatButton : ButtonBase, IButtonControl {
		/// <summary>
		/// onMouse is set on enter and cleared on leave; downButton is set on mouse down and
		/// cleared on mouse up. Both only affect painting.
		/// </summary>
		private bool onMouse, downButton;

		private DialogResult result;

		#region IButtonControl メンバ

		public DialogResult DialogResult {
			get {
				return result;
			}
			set {
				result = value;
			}
		}

		public void NotifyDefault(bool value) {
			if ( this.IsDefault != value ) {
				this.IsDefault = value;
			}
		}

		/// <summary>
		/// ボタンをクリックする
		/// </summary>
		public void PerformClick() {
			// No Click is raised while CanSelect is false.
			if ( this.CanSelect ) {
				this.OnClick(EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// 画像を描画する
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent) {
			var g = pevent.Graphics;
			g.Clear(this.BackColor);

			if ( Image != null ) {
				// image align
				var p = new Point();
				// TopLeft and any value not listed leave p at (0,0). Example: a 100x40 control
				// with a 32x32 MiddleCenter image gives (34,4). An image larger than the control
				// gets a negative offset and is cropped.
				switch ( this.ImageAlign ) {
				case ContentAlignment.MiddleCenter:
					p = new Point((Width - Image.Width) / 2, (Height - Image.Height) / 2);
					break;
				case ContentAlignment.MiddleLeft:
					p = new Point(0, (Height - Image.Height) / 2);
					break;
				case ContentAlignment.TopCenter:
					p = new Point((Width - Image.Width) / 2, 0);
					break;
				case ContentAlignment.TopRight:
					p = new Point(Width - Image.Width, 0);
					break;
				case ContentAlignment.BottomCenter:
					p = new Point((Width - Image.Width) / 2, Height - Image.Height);
					break;
				case ContentAlignment.BottomLeft:
					p = new Point(0, Height - Image.Height);
					break;
				case ContentAlignment.BottomRight:
					p = new Point(Width - Image.Width, Height - Image.Height);
					break;
				case ContentAlignment.MiddleRight:
					p = new Point(Width - Image.Width, (Height - Image.Height) / 2);
					break;
				}

				// draw
				g.DrawImageUnscaled(Image, p);
			}


			// The pressed check comes first, so it wins over hover. Width-1 and Height-1 keep the
			// frame's right and bottom edges inside the control.
			if ( downButton ) {
				ControlRender.Draw3DRect(g, 0, 0, Width - 1, Height - 1, true, true);
			}
			else if ( onMouse ) {
				ControlRender.Draw3DRect(g, 0, 0, Width - 1, Height - 1, false, true);
			}
		}
		protected override void OnMouseEnter(EventArgs eventargs) {
			onMouse = true;

			base.OnMouseEnter(eventargs);

			// Refresh repaints at once, so the frame follows the new flag.
			Refresh();
		}
		protected override void OnMouseLeave(EventArgs eventargs) {
			onMouse = false;

			base.OnMouseLeave(eventargs);

			Refresh();
		}
		protected override void OnMouseDown(MouseEventArgs mevent) {
			downButton = true;

			base.OnMouseDown(mevent);

			Refresh();
		}
		protected override void OnMouseUp(MouseEventArgs mevent) {
			downButton = false;

			base.OnMouseUp(mevent);

			Refresh();
		}



	}
}
