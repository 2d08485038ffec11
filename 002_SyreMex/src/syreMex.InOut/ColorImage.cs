/*
 * Turns a "[r,g,b],[width,height]" descriptor into a solid-color still image. LoadFile parses the
 * descriptor, stores the color and size, and fills a 32-bit ARGB bitmap; it must run before
 * GetFrame. FileName rebuilds the descriptor from the stored values.
 */
using System;
using syreMex.Plugin.Interface;
using System.Drawing;
using syreMex.Plugin.Utils;
using System.Drawing.Imaging;

namespace syreMex.InOut
{
    internal class ColorImage : IMediaInput
    {

        #region IMediaInput Member
        Bitmap image;
        Color c = new Color();
        Size s = new Size();
        public string PluginName
        {
            get { return "カラーイメージ"; }
        }

        public string FileName
        {
            get { return "[" + c.R + "," + c.G + "," + c.B + "],[" + s.Width + "," + s.Height + "]"; }
        }

        public string CorrespondingType
        {
            get { return ""; }
        }

        public void Initialize(IHost host)
        {
            
        }

        /// <summary>
        /// カラーイメージを生成します
        /// </summary>
        /// <param name="file">[r,g,b],[width,height]</param>
        public bool LoadFile(string file)
        {
            try
            {
                // Splits on each of the characters ']', ',' and '[', so "[255,0,0],[640,480]"
                // gives five tokens: "255", "0", "0", "640", "480".
                var vals = file.Split("],[".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // FromArgb throws for components outside 0-255, which the catch turns into false.
                c = Color.FromArgb(int.Parse(vals[0]), int.Parse(vals[1]), int.Parse(vals[2]));
                s = new Size(int.Parse(vals[3]), int.Parse(vals[4]));

                image = new Bitmap(s.Width, s.Height, PixelFormat.Format32bppArgb);
                var g = Graphics.FromImage(image);
                g.Clear(c);
                g.Dispose();
                
                return true;
            }
            catch
            {
                // Any parse, index or bitmap failure ends here, but c and s may already hold the
                // new values.
                return false;
            }
        }



        public MediaInfo GetMediaInfo()
        {
            return new MediaInfo(0, s, (MediaType)(1 << 8), 0.00);
        }

        public int GetLength()
        {
            return 500;
        }

        public Bitmap GetFrame(int index)
        {
            // Ignores index and returns a copy, so callers can dispose each frame without
            // affecting the stored bitmap.
            return (Bitmap)image.Clone();

        }

        public byte[] GetAudio()
        {
            throw new NotSupportedException();
        }

        public byte[] GetFrameAudio(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            if (image != null)
                image.Dispose();
        }

        #endregion
    }
}
