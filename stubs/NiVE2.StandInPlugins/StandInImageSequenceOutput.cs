// Stand-in: a plain output plug-in for NiVE2 that writes each frame as a numbered PNG file (name_00000.png, name_00001.png, ...).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;

namespace NiVE2.StandInPlugins
{
    /// <summary>
    /// 連番 PNG の出力
    /// </summary>
    public class StandInImageSequenceOutput : OutputBase
    {
        private string baseName;
        private int frame;

        public override string PluginName
        {
            get { return "連番PNG"; }
        }

        public override string DefaultExtension
        {
            get { return ".png"; }
        }

        public override bool Open(string fileName, Size size, double frameRate)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(directory))
            {
                return false;
            }
            baseName = Path.Combine(directory, Path.GetFileNameWithoutExtension(fileName));
            frame = 0;
            return true;
        }

        public override void WriteFrame(NBitmap image)
        {
            using (Bitmap bitmap = image.ToBitmap())
            {
                bitmap.Save(baseName + "_" + frame.ToString("D5") + ".png", ImageFormat.Png);
            }
            frame++;
        }
    }
}
