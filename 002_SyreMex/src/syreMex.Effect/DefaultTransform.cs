/*
 * Renders one video frame moved, resized, rotated about its centre, optionally flipped and faded.
 * Initialize must run before GetDefaultProperty or ProcessingImage, because the stored media info
 * gives the default size and the size of the blank frames returned. GetControls and
 * GetDefaultProperty use the same six property names, and ProcessingImage finds each value by
 * matching those name strings in the array it receives.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Utils;

namespace syreMex.Effect
{
    internal class DefaultTransform : IEffect
    {
		/// <summary>
		/// Host and media info saved by Initialize; only the media info is read later, for its
		/// frame size.
		/// </summary>
		private IHost ho;
        private MediaInfo inf;

		#region IEffect メンバ

		public string PluginName
		{
			get { return "トランスフォーム"; }
        }

        public string Category
        {
            get { return "変形"; }
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.VideoCoverable; }
        }

		public void Initialize(IHost host, MediaInfo info)
		{
			ho = host;
            inf = info;
		}

		public IPropertyEditControl[] GetControls()
		{
			return new IPropertyEditControl[] {
                new SingleEditControl("不透明度")
                , new SizeFOrPointFEditControl("位置", SoPEditType.LocationOnly)
                , new SizeFOrPointFEditControl("サイズ", SoPEditType.SizeOnly)
                , new RadianFEditControl("回転")
                , new SelectableEditControl("補間方法")
                , new ReverseEditControl("上下反転")
			};
		}

		public IEffectProperty[] GetDefaultProperty()
		{
			return new IEffectProperty[] {
                new SingleProperty("不透明度", 100.0f, 100.0f, 0.0f)
                , new PointFProperty("位置", new PointF(0.0f, 0.0f), 2147483648.0f, -2147483648.0f, 2147483648.0f, -2147483648.0f)
                , new SizeFProperty("サイズ", (SizeF)this.inf.Size, 2147483648.0f, 0.0f, 2147483648.0f, 0.0f)
                , new RadianFProperty("回転", 0, 0.0f)
                , new SelectableProperty("補間方法", Enum.GetNames(typeof(InterpolationMode)), 0)
                , new BooleanProperty("上下反転", false)
			};
		}

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Property names that match no case are ignored. The rotation and interpolation entries
        /// must be present, because their objects are read without a null check.
        /// </summary>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
            PointF location = new PointF();
            SizeF size = new SizeF();
            float opacity = 0.0f;
            RadianFProperty rad = null;
            bool reverse = false;
            SelectableProperty ipm = null;

            for (int i = 0; i < property.Length; i++)
            {
                switch (property[i].PropertyName)
                {
                    case "不透明度":
                        opacity = ((SingleProperty)property[i]).TypeSafeValue;
                        break;
                    case "位置":
                        location = ((PointFProperty)property[i]).TypeSafeValue;
                        break;
                    case "サイズ":
                        size = ((SizeFProperty)property[i]).TypeSafeValue;
                        break;
                    case "回転":
                        rad = (RadianFProperty)property[i];
                        break;
                    case "上下反転":
                        reverse = ((BooleanProperty)property[i]).TypeSafeValue;
                        break;
                    case "補間方法":
                        ipm = (SelectableProperty)property[i];
                        break;
                }
            }
            // Rotating 180 degrees and then mirroring horizontally gives a vertical flip.
            // RotateFlip changes the caller's bitmap in place.
            if (reverse) image.RotateFlip(RotateFlipType.Rotate180FlipX);
            // An opacity of zero skips all drawing and returns a blank frame of the media size.
            if (opacity != 0)
            {
                // A blank frame is returned only when both width and height are zero or less; if
                // only one is, drawing goes ahead.
                if (size.Height <= 0 && size.Width <= 0) return PluginUtils.NullImage(this.inf.Size);
                else if (size.Equals(this.inf.Size) && location.Equals(new PointF()) && rad.Angle == 0) return image;
                else
                {
                    // The output keeps the input's pixel size and starts fully transparent, so
                    // anything drawn outside it is cut off.
                    Bitmap ret = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(ret))
                    {
                        if (rad.Angle != 0)
                        {
                            // These three steps rotate about the image centre. For a 640x480
                            // frame, points shift by (-320,-240), rotate, then shift back by
                            // (320,240). The destination rectangle turns about this centre, not
                            // its own.
                            g.TranslateTransform(-1 * image.Width / 2f, -1 * image.Height / 2f, MatrixOrder.Prepend);
                            g.RotateTransform(rad.Angle, MatrixOrder.Append);
                            g.TranslateTransform(image.Width / 2f, image.Height / 2f, MatrixOrder.Append);
                        }
                        // The selected index picks a name from the InterpolationMode names list,
                        // and that name is parsed back to the enum value.
                        InterpolationMode ipmode =
                            (InterpolationMode)Enum.Parse(typeof(InterpolationMode), ipm.Items[ipm.TypeSafeValue]);
                        // Invalid is replaced because Graphics does not accept it as an
                        // interpolation mode.
                        if (ipmode == InterpolationMode.Invalid) ipmode = InterpolationMode.Default;
                        g.InterpolationMode = ipmode;
                        // The whole source image is stretched into the rectangle at the chosen
                        // location and size.
                        g.DrawImage(image, new RectangleF(location, size), new RectangleF(new PointF(), image.Size), GraphicsUnit.Pixel);
                    }
                    if (opacity != 100)
                    {
                        BitmapData bmpdt = ret.LockBits(new Rectangle(new Point(), ret.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        // Rows are packed with no padding because each 32bpp row is already a
                        // multiple of four bytes, so width*height*4 covers the locked data.
                        byte[] bmpBin = new byte[ret.Width * ret.Height * 4];
                        System.Runtime.InteropServices.Marshal.Copy(bmpdt.Scan0, bmpBin, 0, bmpBin.Length);
                        // Every fourth byte from index 3 is alpha. Alpha 255 at opacity 50 gives
                        // 127.5, which rounds to even as 128. Fully transparent pixels are left as
                        // they are.
                        for (int i = 3; i < bmpBin.Length; i += 4) if (bmpBin[i] != 0) bmpBin[i] = (byte)Math.Round(bmpBin[i] / 100.0 * opacity, 0, MidpointRounding.ToEven);
                        System.Runtime.InteropServices.Marshal.Copy(bmpBin, 0, bmpdt.Scan0, bmpBin.Length);
                        ret.UnlockBits(bmpdt);
                    }
                    return ret;
                }
            }
            else return PluginUtils.NullImage(this.inf.Size);
		}

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException();
        }

		#endregion

		#region IDisposable メンバ

		/// <summary>
		/// No unmanaged resources are held, so there is nothing to release.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
    }
}
