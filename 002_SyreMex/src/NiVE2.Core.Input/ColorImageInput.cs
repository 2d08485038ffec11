/*
 * Provides an image item filled with a single color and needs no file. FileName holds the color
 * and size as "AARRGGBB,width,height", and Load parses that text back. The filled bitmap is built
 * by Initialize, either eagerly in Load or on the first GetFrame call, and kept until Dispose.
 */
using System;
using System.Drawing;
using System.Globalization;
using NiVE2.Drawing;

namespace NiVE2.Core.Input
{
    /// <summary>
    /// 指定した色で塗りつぶした画像 (カラーイメージ)
    /// </summary>
    /// <remarks>
    /// ファイルを使わないので、色と大きさを表す名前 ("AARRGGBB,幅,高さ") を <see cref="FileName"/> にして保存・識別します。
    /// </remarks>
    class ColorImageInput : InputChild
    {
        private Color color;
        private Size size;
        /// <summary>
        /// The filled bitmap is cached; it stays null until Initialize runs, and Dispose sets it
        /// back to null.
        /// </summary>
        private NBitmap image;

        /// <summary>
        /// 保存した名前から読み込むカラーイメージを作成します
        /// </summary>
        public ColorImageInput()
        {
        }

        /// <summary>
        /// カラーイメージを作成します
        /// </summary>
        /// <param name="color">色</param>
        /// <param name="size">大きさ</param>
        public ColorImageInput(Color color, Size size)
        {
            this.color = color;
            this.size = size;
        }

        /// <summary>
        /// 色を取得します
        /// </summary>
        public Color Color
        {
            get { return color; }
        }

        /// <summary>
        /// 塗りつぶした画像を作成します
        /// </summary>
        public void Initialize()
        {
            image = new NBitmap(size.Width, size.Height);
            byte[] data = image.GetData();
            // The loop writes one pixel per 4 bytes in B, G, R, A order; opaque red becomes 00 00
            // FF FF.
            for (int i = 0; i < data.Length; i += 4)
            {
                data[i] = color.B;
                data[i + 1] = color.G;
                data[i + 2] = color.R;
                data[i + 3] = color.A;
            }
        }

        public override string PluginName
        {
            get { return "カラーイメージ"; }
        }

        public override string CorrespondingType
        {
            get { return null; }
        }

        public override string FileName
        {
            get
            {
                // Opaque red at 640x480 gives "FFFF0000,640,480"; the invariant culture keeps the
                // numbers free of locale formatting.
                return color.ToArgb().ToString("X8") + "," + size.Width.ToString(CultureInfo.InvariantCulture) + "," +
                    size.Height.ToString(CultureInfo.InvariantCulture);
            }
        }

        public override string MediaName
        {
            get { return "カラーイメージ"; }
        }

        public override bool HaveVideo
        {
            get { return false; }
        }

        public override bool HaveAudio
        {
            get { return false; }
        }

        public override bool IsImage
        {
            get { return true; }
        }

        public override Size Size
        {
            get { return size; }
        }

        public override double FrameRate
        {
            get { return 0; }
        }

        public override double Length
        {
            get { return 0; }
        }

        public override NBitmap GetFrame(double time)
        {
            // An instance made with the (color, size) constructor has no bitmap yet, so the first
            // frame request builds one.
            if (image == null)
            {
                Initialize();
            }
            // A copy is returned rather than the cached bitmap.
            return image.Copy();
        }

        public override byte[] GetAudio(double time, double length)
        {
            return null;
        }

        /// <summary>
        /// 色と大きさを表す名前を読み込みます
        /// </summary>
        protected override bool Load(string fileName)
        {
            // A null name is treated as "", which splits into one part and fails the three-part
            // check.
            string[] parts = (fileName ?? "").Split(',');
            int argb, width, height;
            // HexNumber parsing reads "FFFF0000" as the negative int that ToArgb produced, so the
            // FileName round trip restores the same color.
            if (parts.Length != 3 ||
                !int.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb) ||
                !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out width) ||
                !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out height))
            {
                return false;
            }
            color = Color.FromArgb(argb);
            size = new Size(width, height);
            Initialize();
            return true;
        }

        public override void Dispose()
        {
            if (image != null)
            {
                image.Dispose();
                // Clearing the field lets a later GetFrame rebuild the bitmap.
                image = null;
            }
        }
    }
}
