/*
 * Presents a fixed audio byte buffer as an audio-only media input tied to another input, whose
 * file name, length and rate it reports. LoadFile does no work because the data comes from the
 * constructor. GetFrameAudio cuts the buffer into per-frame slices using the host's frame rate, so
 * Initialize must run before it.
 */
using System;
using syreMex.Plugin.Interface;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    internal class AudioWrapper : IMediaInput
    {
        private IMediaInput mediaInput;
        private IHost ho;
        private byte[] audio;

        public AudioWrapper(byte[] data,IMediaInput input)
        {
            mediaInput = input;
            audio = data;
        }

        public string PluginName
        {
            get { return "AudioWrapper";}
        }

        public string FileName
        {
            get { return mediaInput.FileName;}
        }

        public string CorrespondingType
        {
            get { return "";}
        }

        public void Initialize(IHost host)
        {
            ho = host;
        }

        public bool LoadFile(string file)
        {
            return true;
        }

        public MediaInfo GetMediaInfo()
        {
            MediaInfo inf = mediaInput.GetMediaInfo();
            return new MediaInfo(inf.Length, new System.Drawing.Size(),MediaType.Audio,inf.Rate);
        }

        public int GetLength()
        {
            return mediaInput.GetLength();
        }

        public Bitmap GetFrame(int index)
        {
            throw new NotSupportedException();
        }

        public byte[] GetAudio()
        {
            return audio;
        }

        public byte[] GetFrameAudio(int index)
        {
            if (audio != null)
            {
                WAVEFORMATEX w = ReferenceData.WaveFormat;
                // Bytes per channel for one frame. Example: 176400 bytes per second, 2 channels
                // and 30 fps give f = 2940, so frame 10 starts at 44 + 29400 × 2 = 58844 and spans
                // 5880 bytes.
                double f = (w.nAvgBytesPerSec / w.nChannels) / ho.ProjectFrameRate;
                // Skips the 44-byte header at the start of the buffer.
                int headersize = 44;
                int i = headersize + (int)Math.Round(f * index, 0, MidpointRounding.ToEven) * w.nChannels;
                byte[] b = new byte[(int)Math.Round(f * (index + 1) - f * index, 0, MidpointRounding.ToEven) * w.nChannels];
                // A new array is zero-filled, so a frame running past the end of the buffer is
                // padded with zero bytes, and a frame starting past the end is all zeros.
                int l = audio.Length - i;
                if (l > b.Length)
                {
                    System.Buffer.BlockCopy(audio, i, b, 0, b.Length);
                }
                else if (l > 0)
                {
                    System.Buffer.BlockCopy(audio, i, b, 0, l);
                }
                return b;
            }
            else
            {
                return null;
            }
        }

        public void Dispose()
        {
            // Only drops the reference; the wrapped input is not disposed here.
            mediaInput = null;
        }
    }
}
