/*
 * Media input that loads nothing. LoadFile always succeeds, the length is fixed at 600, every
 * frame is a 1x1 blank image from PluginUtils.NullImage, and GetAudio returns null. Initialize and
 * Dispose do nothing, so it holds no resources.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using Plugin = syreMex.Plugin.Utils.PluginUtils;

namespace syreMex.InOut
{
    class NullObject : IMediaInput
    {

        #region IMediaPlugin メンバ

        public string PluginName
        {
            get { return "NullObject"; }
        }

        public string FileName
        {
            get { return "nullオブジェクト"; }
        }

        public string CorrespondingType
        {
            get { return ""; }
        }

        public void Initialize(IHost host)
        {
            
        }

        public bool LoadFile(string file)
        {
            return true;
        }

        public MediaInfo GetMediaInfo()
        {
            // The 600 here matches GetLength, and the 1x1 size matches the images GetFrame
            // returns.
            return new MediaInfo(600, new Size(1, 1), MediaType.IMAGE, 30);
        }

        public int GetLength()
        {
            return 600;
        }

        public Bitmap GetFrame(int index)
        {
            return PluginUtils.NullImage(1, 1);
        }

        public byte[] GetAudio()
        {
            // There is no audio, so callers receive null rather than an empty array.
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
    }
}
