/*
 * Checks PluginUtils conversions, the marshalled sizes of the Win32 interop structs, and
 * ImageInput. FrameIndex maps a project frame to a media frame by time. SeparationPoint splits a
 * frame rate into an integer and a decimal digit count. TrimAudio slices PCM into per-frame chunks
 * of whole blocks and pads past the end with silence. GetFormatData gives either a 44-byte WAVE
 * header or the raw format struct.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using syreMex.InOut;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class PluginUtilsTests
    {
        [Fact]
        public void FrameIndexGivesTheMediaFrameShownAtTheProjectFrame()
        {
            // The arguments are media rate, project rate and project frame, and the result is
            // truncated. At equal rates frame 3 stays 3. Project frame 30 at 30 fps is 1 s, which
            // is 29.97 media frames, so 29.
            Assert.Equal(3, PluginUtils.FrameIndex(29.97, 29.97, 3));
            Assert.Equal(29, PluginUtils.FrameIndex(29.97, 30, 30));
            // Frame 1 at 30 fps is 1/30 s, which is 0.8 frames at 24 fps, so 0. Frame 10 is 1/3 s,
            // which is 20 frames at 60 fps.
            Assert.Equal(0, PluginUtils.FrameIndex(24, 30, 1));
            Assert.Equal(20, PluginUtils.FrameIndex(60, 30, 10));
        }

        [Fact]
        public void SeparationPointSplitsTheRateIntoRateAndScale()
        {
            long rate; int digit;
            // 29.97 becomes 2997 with 2 digits, and a whole rate such as 30 needs 0 digits.
            PluginUtils.SeparationPoint(29.97, out rate, out digit);
            Assert.Equal(2997, rate); Assert.Equal(2, digit);
            PluginUtils.SeparationPoint(30, out rate, out digit);
            Assert.Equal(30, rate); Assert.Equal(0, digit);
            // 24000/1001 has no exact decimal form, so only an int-sized rate and agreement to six
            // places are required.
            PluginUtils.SeparationPoint(24000.0 / 1001, out rate, out digit);
            Assert.True(rate <= int.MaxValue);
            Assert.Equal(24000.0 / 1001, rate / Math.Pow(10, digit), 6);
        }

        [Fact]
        public void TrimAudioCutsWholeSamplesPerFrameAndPadsWithSilence()
        {
            WAVEFORMATEX f = ReferenceData.WaveFormat;
            byte[] data = new byte[f.nAvgBytesPerSec];
            // Each byte holds its block number (wrapping at 256), so a slice's first byte shows
            // which block it starts at.
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i / f.nBlockAlign);

            int total = 0;
            // Thirty frames at 29.97 fps last slightly more than the one second of data, so the
            // last slice runs past the end and is padded.
            for (int i = 0; i < 30; i++)
            {
                byte[] frame = PluginUtils.TrimAudio(data, i, f, 29.97);
                Assert.Equal(0, frame.Length % f.nBlockAlign);
                // The next slice must begin exactly where the previous ones ended, with no gap or
                // overlap.
                Assert.Equal(data[total], frame[0]);
                total += frame.Length;
            }
            Assert.InRange(total, data.Length, data.Length + 2 * 1472 * f.nBlockAlign);
            // Frame 40 at 30 fps starts at 1.33 s, past the data, so it is a full frame of
            // silence: 44100 / 30 = 1470 blocks of 4 bytes.
            byte[] after = PluginUtils.TrimAudio(data, 40, f, 30);
            Assert.Equal(1470 * 4, after.Length);
            Assert.All(after, b => Assert.Equal(0, b));
        }

        [Fact]
        public void FormatDataIsAWaveHeaderOrTheFormatItself()
        {
            WAVEFORMATEX f = ReferenceData.WaveFormat;
            byte[] header = PluginUtils.GetFormatData(f, IntPtr.Zero, 1000, false);
            Assert.Equal(44, header.Length);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(header, 0, 4));
            // The RIFF size is the file length minus 8: 1000 data bytes plus 44 - 8 = 1036.
            Assert.Equal(1036, BitConverter.ToInt32(header, 4));
            Assert.Equal("data", System.Text.Encoding.ASCII.GetString(header, 36, 4));
            Assert.Equal(1000, BitConverter.ToInt32(header, 40));

            byte[] format = PluginUtils.GetFormatData(f, IntPtr.Zero, 1000, true);
            Assert.Equal(Marshal.SizeOf(typeof(WAVEFORMATEX)), format.Length);
            WAVEFORMATEX read = (WAVEFORMATEX)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(format, 0), typeof(WAVEFORMATEX));
            // 176400 bytes per second is 44100 samples times the 4-byte block.
            Assert.Equal(176400u, read.nAvgBytesPerSec);
            Assert.Equal(4, read.nBlockAlign);
        }

        [Fact]
        public void Win32StructsHaveTheirWin32Sizes()
        {
            // These sizes must match the native Win32 layouts for the structs to marshal
            // correctly.
            Assert.Equal(18, Marshal.SizeOf(typeof(WAVEFORMATEX)));
            Assert.Equal(16, Marshal.SizeOf(typeof(PCMWAVEFORMAT)));
            Assert.Equal(40, Marshal.SizeOf(typeof(BITMAPINFOHEADER)));
            Assert.Equal(52 + 16 + 8 + 128, Marshal.SizeOf(typeof(AVISTREAMINFO)));
            Assert.Equal(44 + 128, Marshal.SizeOf(typeof(AVIFILEINFO)));
            Assert.Equal(Marshal.SizeOf(typeof(AVICOMPRESSOPTIONS)), Marshal.SizeOf(typeof(PAVICOMPRESSOPTIONS)));
        }

        [Fact]
        public void ImageInputGivesA32BitCopyOfTheFileAtItsPixelSize()
        {
            // A 3x2, 24-bit bitmap with one lime pixel, so the check can see both a format change
            // and pixel position.
            string file = Path.Combine(Path.GetTempPath(), "syreMexImage" + Guid.NewGuid().ToString("N") + ".bmp");
            using (Bitmap bmp = new Bitmap(3, 2, PixelFormat.Format24bppRgb))
            {
                bmp.SetPixel(2, 1, Color.Lime);
                bmp.Save(file, ImageFormat.Bmp);
            }
            ImageInput input = new ImageInput();
            Assert.True(input.LoadFile(file));
            // A failed load of a missing file returns false, and loading the real file again still
            // works afterwards.
            Assert.False(input.LoadFile(file + ".none"));
            Assert.True(input.LoadFile(file));
            using (Bitmap frame = input.GetFrame(0))
            {
                // The frame is 32-bit ARGB even though the file is 24-bit.
                Assert.Equal(PixelFormat.Format32bppArgb, frame.PixelFormat);
                Assert.Equal(new Size(3, 2), input.GetMediaInfo().Size);
                Assert.Equal(Color.Lime.ToArgb(), frame.GetPixel(2, 1).ToArgb());
                // Masking the type with VideoCoverable leaves exactly Image.
                Assert.Equal(MediaType.Image, input.GetMediaInfo().Type & MediaType.VideoCoverable);
            }
            File.Delete(file);
        }
    }
}
