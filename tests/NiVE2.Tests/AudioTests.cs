using System;
using System.Drawing;
using System.IO;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.StandInPlugins;
using Xunit;

namespace NiVE2.Tests
{
    /// <summary>
    /// Belongs to the plugins collection so that xUnit does not run it alongside tests that rebuild
    /// the plugins folder.
    /// </summary>
    [Collection("plugins")]
    public class AudioTests
    {
        [Fact]
        public void ACompositionWithAWaveLayerGivesTheFilesSamplesAtThePreviewTime()
        {
            // 44.1kHz 16bit ステレオ 1 秒: 左 = i, 右 = -i
            byte[] samples = new byte[44100 * 4];
            for (int i = 0; i < 44100; i++)
            {
                // Each frame is 4 bytes, with the left sample at i * 4 and the right at i * 4 + 2,
                // so every frame differs and a misplaced offset would show.
                BitConverter.GetBytes((short)i).CopyTo(samples, i * 4);
                BitConverter.GetBytes((short)-i).CopyTo(samples, i * 4 + 2);
            }
            string file = Path.Combine(Path.GetTempPath(), "nive2-audio-" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // The header sizes in order: RIFF size 36 + data bytes, then a 16-byte format
                // chunk (PCM 1, 2 channels, 44100 Hz, 176400 bytes/s, 4-byte blocks, 16 bits),
                // then the data chunk with its byte count.
                w.Write(0x46464952); w.Write(36 + samples.Length); w.Write(0x45564157);
                w.Write(0x20746D66); w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
                w.Write(0x61746164); w.Write(samples.Length); w.Write(samples);
            }

            using (var project = new Project())
            {
                var setting = new CompositionSetting { Name = "comp", Size = new Size(8, 6), FrameRate = 10, Length = 2, Renderer = typeof(StandInRenderer).FullName };
                var composition = ((CompositionInput)project.AddComposition(typeof(StandInRenderer), setting)).Composition;
                using (var panel = new TimelinePanel(composition))
                {
                    ICompositionControl timeline = panel.Collection;
                    timeline.AddLayer(project.Input.AddInput(file, typeof(StandInWaveInput))[0], "tone.wav");

                    // Ctrl を押したスクラブと同じく、その時間から 1 フレーム分
                    Assert.True(timeline.CheckAudio());
                    // One frame at rate 10 is 0.1 s, so starting at 0.5 s the expected audio is
                    // 4410 frames from frame 22050, which is 17640 bytes starting at byte 88200.
                    byte[] audio = timeline.RenderingAudio(0.5, 1 / composition.FrameRate);
                    Assert.Equal(new ArraySegment<byte>(samples, 22050 * 4, 4410 * 4), new ArraySegment<byte>(audio));
                    // レイヤーの終わった後は無音
                    Assert.All(timeline.RenderingAudio(1.5, 0.1), b => Assert.Equal(0, b));
                }
            }
            File.Delete(file);
        }
    }
}
