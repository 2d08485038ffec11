/*
 * Streams mixed audio straight into a WAVE file. Initialize creates the file and writes a header
 * for zero data bytes. AddFrameAudio appends PCM bytes and adds their count to size. Close
 * rewinds, writes the header again with the final count over the first one, and closes the stream.
 */
using System;
using System.Drawing;
using System.IO;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    /// <summary>
    /// ミックスされた音声を WAVE ファイル(ReferenceData.WaveFormat の PCM)に書き出します
    /// </summary>
    class WaveOutput : IMediaOutput
    {
        string file = "";
        FileStream stream;
        /// <summary>
        /// Running total of data bytes written, used as the data length in the final header.
        /// </summary>
        int size;

        #region IMediaOutput メンバ

        public string PluginName
        {
            get { return "WAVE書き出し"; }
        }

        public string FileName
        {
            get { return file; }
        }

        public string CorrespondingType
        {
            get { return "WAVEファイル(*.wav)|*.wav"; }
        }

        public MediaType InputType
        {
            get { return MediaType.Sound; }
        }

        public void Initialize(string filename, IHost host)
        {
            file = filename;
            stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            WriteHeader();
        }

        public bool ShowSaveOption(IntPtr hwnd)
        {
            return true;
        }

        public void AddFrameImage(Bitmap image)
        {
            // Images play no part in this output, so each one is released as soon as it arrives.
            image.Dispose();
        }

        public void AddFrameAudio(byte[] audio)
        {
            stream.Write(audio, 0, audio.Length);
            size += audio.Length;
        }

        public void Close()
        {
            // Rewrites the header at offset 0 over the placeholder header, so the file's stated
            // length matches the data written.
            stream.Seek(0, SeekOrigin.Begin);
            WriteHeader();
            Dispose();
        }

        #endregion

        void WriteHeader()
        {
            byte[] header = PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, size, false);
            stream.Write(header, 0, header.Length);
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        #endregion
    }
}
