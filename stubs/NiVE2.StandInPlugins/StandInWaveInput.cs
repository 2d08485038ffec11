// Stand-in: a plain input plug-in for NiVE2 that reads PCM WAVE files (RIFF, fmt + data chunks; 8/16/24/32 bit, any rate
// and channel count) and gives their audio as NiVE2 asks for it: 44.1kHz 16bit stereo PCM.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using NiVE2.Core;
using NiVE2.Drawing;

namespace NiVE2.StandInPlugins
{
    /// <summary>
    /// WAVE ファイルの入力
    /// </summary>
    public class StandInWaveInput : InputChild
    {
        private const int Rate = 44100;

        private byte[] data;
        private int channels;
        private int sampleRate;
        private int bytesPerSample;

        public override string PluginName
        {
            get { return "WAVE ファイル"; }
        }

        public override string CorrespondingType
        {
            get { return "WAVE ファイル (*.wav)|*.wav"; }
        }

        public override string MediaName
        {
            get { return Path.GetFileName(FileName); }
        }

        public override bool HaveVideo
        {
            get { return false; }
        }

        public override bool HaveAudio
        {
            get { return data != null; }
        }

        public override bool IsImage
        {
            get { return false; }
        }

        public override Size Size
        {
            get { return Size.Empty; }
        }

        public override double FrameRate
        {
            get { return 0; }
        }

        public override double Length
        {
            get { return data == null ? 0 : (double)Frames / sampleRate; }
        }

        private int Frames
        {
            get { return data.Length / (channels * bytesPerSample); }
        }

        public override NBitmap GetFrame(double time)
        {
            return null;
        }

        /// <summary>
        /// 指定した範囲の音声を 44.1kHz 16bit ステレオに変換して返します (ファイルの範囲外は無音)
        /// </summary>
        public override byte[] GetAudio(double time, double length)
        {
            if (data == null)
            {
                return null;
            }
            int samples = (int)Math.Round(length * Rate);
            long first = (long)Math.Round(time * Rate);
            byte[] result = new byte[samples * 4];
            for (int i = 0; i < samples; i++)
            {
                long frame = (first + i) * sampleRate / Rate;
                if (frame < 0 || frame >= Frames)
                {
                    continue;
                }
                for (int c = 0; c < 2; c++)
                {
                    int p = (int)(frame * channels + Math.Min(c, channels - 1)) * bytesPerSample;
                    // 上位 16bit を取り出す (8bit は符号なし)
                    short value = bytesPerSample == 1 ? (short)((data[p] - 128) << 8) : BitConverter.ToInt16(data, p + bytesPerSample - 2);
                    result[i * 4 + c * 2] = (byte)value;
                    result[i * 4 + c * 2 + 1] = (byte)(value >> 8);
                }
            }
            return result;
        }

        /// <summary>
        /// RIFF WAVE の fmt チャンク (PCM) と data チャンクを読み込みます
        /// </summary>
        protected override bool Load(string fileName)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
            {
                if (r.BaseStream.Length < 12 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF")
                {
                    return false;
                }
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
                {
                    return false;
                }
                int format = 0;
                while (r.BaseStream.Length - r.BaseStream.Position >= 8)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadUInt16();
                        channels = r.ReadUInt16();
                        sampleRate = r.ReadInt32();
                        r.ReadInt32();
                        r.ReadUInt16();
                        bytesPerSample = (r.ReadUInt16() + 7) / 8;
                    }
                    else if (id == "data")
                    {
                        // WAVE_FORMAT_PCM か WAVE_FORMAT_EXTENSIBLE (PCM)
                        if ((format != 1 && format != 0xFFFE) || channels == 0 || sampleRate == 0 || bytesPerSample == 0 || bytesPerSample > 4)
                        {
                            return false;
                        }
                        data = r.ReadBytes(size);
                        return true;
                    }
                    r.BaseStream.Position = next;
                }
                return false;
            }
        }

        public override void Dispose()
        {
            data = null;
        }
    }
}
