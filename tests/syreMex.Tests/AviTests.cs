/*
 * Writes an 8x4, three-frame, 24-bit AVI with an audio stream through AviManager, then reads it
 * back with VFWInput. The file's rate and scale come from the host's frame rate, and every pixel
 * is computed by Pixel. Frames are written first, then the audio stream is created and filled, and
 * then the writer is disposed. After that, VFWInput checks the length, the size, each pixel and
 * the audio bytes. The input is disposed and the temp file deleted in a finally block.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using syreMex.InOut;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class AviTests
    {
        /// <summary>
        /// Minimal host whose properties return fixed values; the test only reads its size, frame
        /// rate and length.
        /// </summary>
        private class Host : IHost
        {
            public Size ProjectSize { get { return new Size(8, 4); } }
            public double ProjectFrameRate { get { return 29.97; } }
            public int ProjectLength { get { return 3; } }
            public string ProjectPath { get { return ""; } }
            public PresentState State { get { return PresentState.Ready; } }
            public bool MultiThread { get { return false; } }
            public ITimeline[] GetTimeline() { return new ITimeline[0]; }
            public event EventHandler StateChanged;
            public event EventHandler TimelineAddOrRemove;
        }

        /// <summary>
        /// Each channel depends on frame and position, so a swapped frame or pixel shows up; e.g.
        /// frame 2, x 7, y 3 gives R 212, G 180, B 50. The largest x, y and frame still keep every
        /// channel inside 0..255.
        /// </summary>
        private static Color Pixel(int frame, int x, int y)
        {
            return Color.FromArgb(255, 30 * x + frame, 60 * y, 250 - 100 * frame);
        }

        /// <summary>VFWOutput's calls on AviManager (24-bit frames, then the audio at Close), read back by VFWInput.</summary>
        [Fact]
        public void FramesAndAudioWrittenAsVFWOutputWritesThemAreReadBackByVFWInput()
        {
            Host host = new Host();
            // A GUID in the name keeps concurrent runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), "syreMexAvi" + Guid.NewGuid().ToString("N") + ".avi");
            // ReferenceData.WaveFormat has 4-byte blocks (asserted in PluginUtilsTests), so this
            // is 1470 sample blocks.
            byte[] audio = new byte[4 * 1470];
            // The byte cast wraps i * 7, giving a repeating pattern that exposes any shift or
            // truncation of the audio.
            for (int i = 0; i < audio.Length; i++) audio[i] = (byte)(i * 7);
            long rate;
            int digits;
            // For 29.97 this gives rate 2997 and digits 2, so the scale passed below is 10^2 =
            // 100.
            PluginUtils.SeparationPoint(host.ProjectFrameRate, out rate, out digits);

            AviManager writer = new AviManager(file, rate, Math.Pow(10, digits), host.ProjectSize, 24);
            Assert.True(writer.SaveOption(IntPtr.Zero));
            for (int f = 0; f < 3; f++)
            {
                Bitmap frame = new Bitmap(8, 4, PixelFormat.Format24bppRgb);
                for (int y = 0; y < 4; y++)
                    for (int x = 0; x < 8; x++) frame.SetPixel(x, y, Pixel(f, x, y));
                writer.AddFrameImage(frame);
            }
            // The true flag makes GetFormatData return the raw WAVEFORMATEX bytes rather than a
            // WAVE header, and their address is passed as the stream format.
            writer.CreateAudioStream(audio.Length, 16, Marshal.UnsafeAddrOfPinnedArrayElement(PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, audio.Length, true), 0));
            writer.AddAudioFrame(audio);
            writer.Dispose();

            VFWInput input = new VFWInput();
            input.Initialize(host);
            try
            {
                Assert.True(input.LoadFile(file));
                MediaInfo info = input.GetMediaInfo();
                Assert.Equal(3, input.GetLength());
                Assert.Equal(new Size(8, 4), info.Size);
                for (int f = 0; f < 3; f++)
                {
                    using (Bitmap frame = input.GetFrame(f))
                        for (int y = 0; y < 4; y++)
                            for (int x = 0; x < 8; x++) Assert.Equal(Pixel(f, x, y), frame.GetPixel(x, y));
                }
                byte[] wave = input.GetAudio();
                // GetAudio returns a whole WAVE file, and GetFormatData's header is 44 bytes, so
                // skipping 44 leaves exactly the written samples.
                Assert.Equal(audio, wave.Skip(44).ToArray());
            }
            finally
            {
                // The input is disposed before the delete so it no longer has the file open.
                input.Dispose();
                File.Delete(file);
            }
        }
    }
}
