/*
 * Writes each rendered frame to its own numbered image file. Initialize derives a filename pattern
 * and a zero-padding width from the target path and the project length, and picks an image format
 * from the extension. AddFrameImage then saves each frame under the next number, starting at 1.
 * Audio is not accepted.
 */
using System;
using System.IO;

using System.Windows.Forms;
using System.Drawing;

using syreMex.Plugin.Interface;

namespace syreMex.InOut
{
    /// <summary>
    /// 主にシーケンシャル出力するための汎用開発類
    /// </summary>
    class SequentialImageOutput:IMediaOutput
    {
        /// <summary>
        /// Holds the next file number; only AddFrameImage advances it.
        /// </summary>
        int index=1;
        int digit;
        string f="";
        string baseName="";
        System.Drawing.Imaging.ImageFormat format;

        #region IOutput メンバ

        public string PluginName
        {
            get { return "連番イメージ書き出し"; }
        }

        public string FileName
        {
            get { return f; }
        }

        public string CorrespondingType
        {
            get { return "ビットマップ(*.bmp)|*.bmp|JPEG(*.jpg)|*.jpg|GIF(*.gif)|*.gif|PNG(*.png)|*.png|TIFF(*.tiff)|*.tiff"; }
        }

        public syreMex.Plugin.Utils.MediaType InputType
        {
            get { return syreMex.Plugin.Utils.MediaType.Image; }
        }

        public void Initialize(string filename,syreMex.Plugin.Interface.IHost host)
        {
            f = filename;
            // "shot.png" in a folder becomes "shot{0}.png" in the same folder, and the frame
            // number is later formatted into {0}.
            baseName = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "{0}" + Path.GetExtension(filename));
            // The pad width is the digit count of the project length: 1800 frames gives 4, so the
            // first file is shot0001.png.
            digit = host.ProjectLength.ToString().Length;

            // The match is exact and case-sensitive, so ".BMP", ".jpeg", ".tif" and any other
            // extension fall through to PNG.
            switch (Path.GetExtension(filename))
            {
                case ".bmp":
                    format = System.Drawing.Imaging.ImageFormat.Bmp;
                    break;
                case ".jpg":
                    format = System.Drawing.Imaging.ImageFormat.Jpeg;
                    break;
                case ".gif":
                    format = System.Drawing.Imaging.ImageFormat.Gif;
                    break;
                case ".tiff":
                    format = System.Drawing.Imaging.ImageFormat.Tiff;
                    break;
                default:
                    format = System.Drawing.Imaging.ImageFormat.Png;
                    break;
            }
        }

        public bool ShowSaveOption(IntPtr hwnd)
        {
            return true;
        }

        public void AddFrameImage(System.Drawing.Bitmap image)
        {
            image.Save(string.Format(baseName, index.ToString("d" + digit.ToString())), format);
            // The output takes ownership of the image and disposes it after saving.
            image.Dispose();
            index += 1;
        }

        public void AddFrameAudio(byte[] audio)
        {
            throw new NotImplementedException();
        }

        public void Close()
        {

        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {

        }

        #endregion
    }
}
