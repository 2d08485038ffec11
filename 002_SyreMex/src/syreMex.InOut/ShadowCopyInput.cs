/*
 * Supplies frames copied from another timeline track, cropped or padded to a fixed size. LoadFile
 * parses that size from a name string shaped like FileName. The host engine gets a
 * ShadowCopyMaterial from GetMaterial and hands it back through SetMaterial, and GetFrame then
 * evaluates that material at each index to find the source track. Until a material is set, or when
 * no usable track is found, frames are blank images of the stored size.
 */
using System;
using System.Drawing;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    /// <summary>
    /// 動画版シャドウコピーみたいな？
    /// </summary>
    class ShadowCopyInput : ISpecialMediaInput
    {
        IHost ho;
        ShadowCopyMaterial mat;
        /// <summary>
        /// The output frame size stays 0×0 until LoadFile succeeds.
        /// </summary>
        Size s = new Size();

        #region IInput メンバ

        public string PluginName
        {
            get { return "ShadowCopyInput"; }
        }

        public string FileName
        {
            // Produces the same bracketed form that LoadFile parses.
            get { return "シャドウコピー [" + s.Width.ToString() + "," + s.Height.ToString() + "]"; }
        }

        public string CorrespondingType
        {
            get { return ""; }
        }

        public void Initialize(syreMex.Plugin.Interface.IHost host)
        {
            ho = host;
        }
        public bool LoadFile(string file)
        {
            try
            {
                // Splitting on '[', ',' and ']' with empty entries removed turns "シャドウコピー
                // [640,480]" into the label, "640" and "480", which are read as width and height.
                // Any parse error or missing part returns false and keeps the previous size.
                string[] args = file.Split("],[".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                s = new Size(int.Parse(args[1]), int.Parse(args[2]));

                return true;
            }
            catch
            {
                return false;
            }
        }

        public MediaInfo GetMediaInfo()
        {
           return new MediaInfo(ho.ProjectLength,s,MediaType.Image|MediaType.MultiImage|MediaType.Video|MediaType.Audio,ho.ProjectFrameRate);
        }

        public int GetLength()
        {
            return ho.ProjectLength;
        }

        public Bitmap GetFrame(int index)
        {
            if (mat != null)
            {
                // The material is evaluated for this frame with no extra timelines before its
                // property is read.
                mat.Expression(new ITimeline[0], index);
                var t = mat.GetProperty().Timeline as TimelineTrack;
                if (t != null)
                {
                    var info = t.Info;
                    // A track whose type mask equals this input's own mask is not copied, and a
                    // blank frame is returned instead.
                    if (info.Type != (MediaType.Image|MediaType.MultiImage|MediaType.Video|MediaType.Audio))
                    {
                        // The local s is the shadow copy and hides the size field, hence this.s.
                        // The using block disposes the copy, so each branch returns a new bitmap.
                        using (var s = t.GetShadowCopy(this))
                        {
                            // A copy at least as large as the output is cropped from its top-left
                            // corner. A smaller one is drawn unscaled at the origin of a new
                            // bitmap of the full size.
                            if (s.Image.Width >= this.s.Width && s.Image.Height >= this.s.Height)
                            {
                                return s.Image.Clone(new Rectangle(0, 0, this.s.Width, this.s.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            }
                            else
                            {
                                Bitmap bmp = new Bitmap(this.s.Width, this.s.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                using (Graphics g = Graphics.FromImage(bmp))
                                {
                                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                                    g.DrawImageUnscaled(s.Image, new Point());
                                }
                                return bmp;
                            }
                        }
                    }
                }
                return PluginUtils.NullImage(this.s);
            }
            else
            {
                return PluginUtils.NullImage(this.s);
            }
        }

        public byte[] GetAudio()
        {
            return null;
        }

        public byte[] GetFrameAudio(int index)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion


        #region ISpecialMediaInput メンバ

        public InputMaterial GetMaterial(IHost host, TimelineTrack parent)
        {
            return new ShadowCopyMaterial(host, parent);
        }

        public void SetMaterial(InputMaterial material)
        {
            // Throws InvalidCastException for any other material type.
            mat = (ShadowCopyMaterial)material;
        }

        #endregion
    }
}
