/*
 * Shows an NBitmap centred in the control at a zoom factor and a drag offset, optionally over a
 * checkerboard, with a grid, and with one channel shown as grey. Setters that change the view call
 * Refresh, and OnPaint rebuilds the whole picture from the current fields on every paint.
 * Left-button dragging adds mouse movement to the offset x, y; ResetPosition and FitImage set it
 * back to zero, and FitImage also picks the scale. The panel creates its pens and ImageAttributes
 * in the constructor and frees them in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using NiVE2.Drawing;

namespace NiVE2
{
	internal class PreviewPanel : PictureBox
	{
		#region Fields
		/// <summary>
		/// click is true from a left press, when moving is enabled, until release; sx, sy hold the
		/// last mouse position.
		/// </summary>
		bool click = false;
		bool fill = false;
		bool showGrid = false;
		bool showTransparentGrid = false;
		bool enableMovePreview = true;

		int sx = 0;
		int sy = 0;
		/// <summary>
		/// Offset of the image centre from the control centre, in control pixels.
		/// </summary>
		int x = 0;
		int y = 0;

		/// <summary>
		/// Screen pixels per image pixel; 1 draws the image at actual size.
		/// </summary>
		float scale = 1F;

		PreviewColorMode colorMode = PreviewColorMode.None;

		Pen gridPen = null;
		Pen colorPen = null;

		ImageAttributes ia = null;

		NBitmap image = null;
		#endregion

		#region Constructor
		public PreviewPanel()
		{
			this.DoubleBuffered = true;

			this.MouseDown += new MouseEventHandler(PreviewPanel_MouseDown);
			this.MouseMove += new MouseEventHandler(PreviewPanel_MouseMove);
			this.MouseUp += new MouseEventHandler(PreviewPanel_MouseUp);
			this.Resize += new EventHandler(PreviewPanel_Resize);

			ia = new ImageAttributes();

			gridPen = new Pen(Color.Green, 1);
			colorPen = new Pen(Color.White, 2);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Only checked on mouse down, so turning it off doesn't stop a drag already under way.
		/// </summary>
		public bool EnableMovePreview
		{
			get { return this.enableMovePreview; }
			set { this.enableMovePreview = value; }
		}

		public bool ShowGrid
		{
			get { return showGrid; }
			set
			{
				showGrid = value;
				this.Refresh();
			}
		}

		public bool ShowTransparentGrid
		{
			get { return showTransparentGrid; }
			set
			{
				showTransparentGrid = value;
				this.Refresh();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public float ImageScale
		{
			get { return scale; }
			set
			{
				scale = value;
				this.Refresh();
			}
		}

		public PointF PreviewPosition
		{
			// Uses the same translate, scale, translate order as OnPaint to find where the image's
			// top-left corner lands. For example, a 400×300 image at scale 1 in an 800×600 panel
			// with no offset gives (200, 150). Without an image it returns the centre plus the
			// offset.
			get
			{
				if (image != null)
				{
					Matrix3D mat = new Matrix3D();
					mat.Translate(-image.Width / 2F, -image.Height / 2F);
					mat.Scale(scale, scale);
					mat.Translate(this.Width / 2F + x, this.Height / 2F + y);

					return mat.GetPoint(0, 0);
				}
				else
				{
					return new PointF(this.Width / 2F + x, this.Height / 2F + y);
				}
			}
		}

		public PreviewColorMode ColorMode
		{
			get { return colorMode; }
			set
			{
				colorMode = value;
				this.Refresh();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public NBitmap BitmapImage
		{
			get { return image; }
			set
			{
				image = value;
				this.Refresh();
			}
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Only records whether the colour has any opacity; OnPaint then fills the image
				// area with black, not this colour, and only when the checkerboard is off.
				fill = value.A != 0;
			}
		}
		#endregion

		#region Methods
		public void ResetPosition()
		{
			x = 0;
			y = 0;
			this.Refresh();
		}

		public void FitImage()
		{
			x = 0;
			y = 0;

			// With no image only the offset is cleared, and nothing is repainted.
			if (image != null)
			{
				// Fits the longer side first and falls back to the other side if it overflows. For
				// example, 1920×1080 in 800×600 gives 800/1920 ≈ 0.417, and 1080 × 0.417 = 450
				// fits, so that scale stays.
				if (image.Width > image.Height)
				{
					scale = (float)(this.Width) / image.Width;
					if (image.Height * scale > this.Height)
						scale = (float)(this.Height) / image.Height;
				}
				else
				{
					scale = (float)(this.Height) / image.Height;
					if (image.Width * scale > this.Width)
						scale = (float)(this.Width) / image.Width;
				}

				this.Refresh();
			}
		}
		#endregion

		#region Events
		protected override void OnPaint(PaintEventArgs e)
		{
			if (image != null)
			{
				Graphics g = e.Graphics;

				using (Matrix mat = new Matrix())
				{
					// Appended in order: move the image centre to the origin, zoom, then move to
					// the control centre plus the offset, so zooming pivots on the image centre.
					mat.Translate(-image.Width / 2F, -image.Height / 2F, MatrixOrder.Append);
					mat.Scale(scale, scale, MatrixOrder.Append);
					mat.Translate(this.Width / 2F + x, this.Height / 2F + y, MatrixOrder.Append);

					g.Transform = mat;

					g.SmoothingMode = SmoothingMode.None;
					g.PixelOffsetMode = PixelOffsetMode.None;
					// Nearest-neighbour keeps pixels as sharp blocks when enlarging, and bilinear
					// smooths when reducing.
					if (scale >= 1F)
					{
						//拡大
						g.InterpolationMode = InterpolationMode.NearestNeighbor;
					}
					else
					{
						//縮小
						g.InterpolationMode = InterpolationMode.HighQualityBilinear;
					}

					// The bitmap from ToBitmap is disposed at the end of this block on each paint.
					using (Bitmap bmp = image.ToBitmap())
					{
						if (showTransparentGrid)
						{
							using (HatchBrush shb = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.White))
							{
								g.FillRectangle(shb, 0, 0, image.Width - 0.5F, image.Height - 0.5F);
							}
						}
						else if (fill)
						{
							g.FillRectangle(Brushes.Black, 0, 0, bmp.Width - 0.5F, bmp.Height - 0.5F);
						}

						// Cleared so only the matrix picked below applies.
						ia.ClearColorMatrix();

						if (colorMode != PreviewColorMode.None)
						{
							switch (colorMode)
							{
								case PreviewColorMode.A:
									// The alpha row feeds R, G and B, so transparency shows as
									// grey levels; the last row adds a constant to alpha so the
									// view is drawn opaque.
									ia.SetColorMatrix(new ColorMatrix(new float[][]
									{
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 1F, 1F, 1F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 255F, 1F },
									}));
									break;
								case PreviewColorMode.R:
									// Red is copied into all three colour outputs, giving a grey
									// image of that channel with alpha unchanged; the G and B
									// cases do the same with their own row.
									ia.SetColorMatrix(new ColorMatrix(new float[][]
									{
										new float[] { 1F, 1F, 1F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 1F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 1F },
									}));
									break;
								case PreviewColorMode.G:
									ia.SetColorMatrix(new ColorMatrix(new float[][]
									{
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 1F, 1F, 1F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 1F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 1F },
									}));
									break;
								case PreviewColorMode.B:
									ia.SetColorMatrix(new ColorMatrix(new float[][]
									{
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 0F },
										new float[] { 1F, 1F, 1F, 0F, 0F },
										new float[] { 0F, 0F, 0F, 1F, 0F },
										new float[] { 0F, 0F, 0F, 0F, 1F },
									}));
									break;
							}
							g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);
						}
						else
						{
							g.DrawImage(bmp, 0, 0);
						}
					}

					if (showGrid)
					{
						// Lines fall every 10 image pixels, widening in steps of 10 as zoom drops:
						// at scale 0.25, (int)4 × 10 = 40. The pen width is in image units under
						// the transform, so at scale 2 it becomes 0.5 and stays one screen pixel.
						int gridSize = ((int)(Math.Max(1 / scale, 1))) * 10;

						gridPen.Width = Math.Min(1 / scale, 1);

						for (int j = 0; j < image.Height; j += gridSize)
							g.DrawLine(gridPen, 0, j, image.Width - 0.5F, j);

						for (int i = 0; i < image.Width; i += gridSize)
							g.DrawLine(gridPen, i, 0, i, image.Height - 0.5F);
					}

					if (colorMode != PreviewColorMode.None)
					{
						// Drops the image transform so the channel-coloured bars run along the
						// control's top and bottom edges whatever the zoom or offset.
						g.ResetTransform();

						switch (colorMode)
						{
							case PreviewColorMode.A:
								colorPen.Color = Color.White;
								break;
							case PreviewColorMode.R:
								colorPen.Color = Color.Red;
								break;
							case PreviewColorMode.G:
								colorPen.Color = Color.FromArgb(0, 255, 0);
								break;
							case PreviewColorMode.B:
								colorPen.Color = Color.Blue;
								break;
						}

						g.DrawLine(colorPen, 0, 1, this.Width, 1);
						g.DrawLine(colorPen, 0, this.Height - 1, this.Width, this.Height - 1);
					}
				}
			}
		}

		private void PreviewPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (enableMovePreview && e.Button == MouseButtons.Left)
			{
				sx = e.X;
				sy = e.Y;
				click = true;
			}
		}

		private void PreviewPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (click)
			{
				// Each move adds only the change since the last event and then moves the anchor,
				// so the offset builds up step by step.
				x += (e.X - sx);
				y += (e.Y - sy);
				sx = e.X;
				sy = e.Y;

				this.Refresh();
			}
		}

		private void PreviewPanel_MouseUp(object sender, MouseEventArgs e)
		{
			if (click)
			{
				click = false;
				// The release applies the last movement before ending the drag.
				x += (e.X - sx);
				y += (e.Y - sy);
				sx = e.X;
				sy = e.Y;

				this.Refresh();
			}
		}

		private void PreviewPanel_Resize(object sender, EventArgs e)
		{
			// Repaints because the image centre depends on Width and Height.
			this.Refresh();
		}

		/// <summary>
		/// Frees only what the constructor created; the NBitmap set through BitmapImage is not
		/// disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			//マネージド・アンマネージドを解放
			if (disposing)
			{
				ia?.Dispose();
				gridPen?.Dispose();
				colorPen?.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
