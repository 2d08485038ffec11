/*
 * Runs export and project creation against real windows. The host is fixed at 32x24, 10 fps and 10
 * frames. Each test instance creates its own temp folder in the constructor and deletes it
 * recursively in Dispose. Wave writes one second of constant stereo PCM and loads it through
 * WaveInput. The tests mix two such files through a TimelineWindow into WaveOutput, with a
 * ProgressWindow driving each frame. They also check ProgressWindow cancellation, and create a new
 * project through Form1's menu and ProjectWindow.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using syreMex.InOut;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class ProjectAndExportTests : IDisposable
    {
        /// <summary>
        /// Its events have empty accessors, so any subscription is simply dropped.
        /// </summary>
        private class Host : IHost
        {
            public Size ProjectSize { get { return new Size(32, 24); } }
            public double ProjectFrameRate { get { return 10; } }
            public int ProjectLength { get { return 10; } }
            public string ProjectPath { get { return ""; } }
            public PresentState State { get { return PresentState.Ready; } }
            public bool MultiThread { get { return false; } }
            public ITimeline[] GetTimeline() { return new ITimeline[0]; }
            public event EventHandler StateChanged { add { } remove { } }
            public event EventHandler TimelineAddOrRemove { add { } remove { } }
        }

        private readonly Host host = new Host();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "syreMexExport" + Guid.NewGuid().ToString("N"));

        public ProjectAndExportTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>One second of 16-bit stereo 44100 Hz PCM holding the same left and right sample throughout.</summary>
        private IMediaInput Wave(string name, short left, short right)
        {
            string path = Path.Combine(dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The header declares 44100 * 4 bytes, which is one second of 4-byte stereo
                // blocks.
                w.Write(PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, 44100 * 4, false));
                // Samples are interleaved, left then right, in each block.
                for (int i = 0; i < 44100; i++) { w.Write(left); w.Write(right); }
            }
            WaveInput input = new WaveInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            return input;
        }

        [Fact]
        public void WaveOutputWritesTheMixOfTheAudioTracksFrameByFrame()
        {
            using (TimelineWindow timeline = new TimelineWindow())
            {
                // The host, renderer and length are set before any items are added.
                timeline.IHost = host;
                timeline.SetRenderer(SelectedRenderer.GDI);
                timeline.MaxLength = host.ProjectLength;
                timeline.AddItem(Wave("a.wav", 1000, -2000));
                timeline.AddItem(Wave("b.wav", 300, 500));
                Assert.True(timeline.CheckAudioTrack());

                // as Form1.SaveMedia does for a sound output
                string path = Path.Combine(dir, "mix.wav");
                IMediaOutput output = new WaveOutput();
                Assert.Equal(MediaType.Sound, output.InputType);
                output.Initialize(path, host);
                Assert.True(output.ShowSaveOption(IntPtr.Zero));
                // The arguments are the length and the first and last frames, here 0..9. At 10 fps
                // that is one second, matching the waves.
                using (ProgressWindow progress = new ProgressWindow(host.ProjectLength, 0, host.ProjectLength - 1))
                {
                    // Each frame index gets the timeline's mixed audio for that frame, appended to
                    // the output.
                    progress.SetMethod(i => output.AddFrameAudio(timeline.GetAudio(i, true)));
                    progress.ShowDialog();
                    Assert.False(progress.Cancel);
                }
                // Close runs after the dialog returns and before the file is read back.
                output.Close();

                byte[] file = File.ReadAllBytes(path);
                byte[] header = PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, 44100 * 4, false);
                // The file must be exactly a header plus one second of samples, so no frame was
                // dropped or padded.
                Assert.Equal(header.Length + 44100 * 4, file.Length);
                // The header must match the one GetFormatData builds for one second of data.
                Assert.Equal(Encoding.ASCII.GetString(header), Encoding.ASCII.GetString(file, 0, header.Length));
                short[] samples = new short[44100 * 2];
                Buffer.BlockCopy(file, header.Length, samples, 0, 44100 * 4);
                for (int i = 0; i < samples.Length; i += 2)
                {
                    // The mix is the sum of the tracks: 1000 + 300 = 1300 on the left and -2000 +
                    // 500 = -1500 on the right.
                    Assert.Equal(1300, samples[i]);
                    Assert.Equal(-1500, samples[i + 1]);
                }
            }
        }

        [Fact]
        public void CancellingTheProgressWindowStopsTheExportAfterTheFrameInHand()
        {
            System.Collections.Generic.List<int> frames = new System.Collections.Generic.List<int>();
            // Frames 3..9 are scheduled, and the cancel is clicked while frame 5 runs.
            using (ProgressWindow progress = new ProgressWindow(10, 3, 9))
            {
                progress.SetMethod(i =>
                {
                    frames.Add(i);
                    if (i == 5) progress.CancelButton.PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, progress.ShowDialog());
                Assert.True(progress.Cancel);
            }
            // Frame 5 still finishes, but no later frame is started.
            Assert.Equal(new[] { 3, 4, 5 }, frames.ToArray());
        }

        [Fact]
        public void ANewProjectFromTheProjectWindowGivesTheTimelineItsSizeAndFrameRate()
        {
            Form1 form = new Form1();
            try
            {
                form.Show();
                // A timer polls the open forms for the ProjectWindow that the menu click opens,
                // fills it in and accepts it. The assertions after the click expect the window to
                // be gone by then.
                Timer timer = new Timer();
                timer.Interval = 10;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        ProjectWindow pw = f as ProjectWindow;
                        if (pw == null) continue;
                        // The timer is stopped first, so a later tick cannot fill in or accept the
                        // window a second time.
                        timer.Stop();
                        pw.ProjectName = "test";
                        pw.Path = dir;
                        pw.ProjectSize = new Size(320, 240);
                        pw.FrameRate = 24;
                        pw.Time = 2;
                        ((Button)pw.AcceptButton).PerformClick();
                        return;
                    }
                };
                timer.Start();
                ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[0].PerformClick();

                Assert.Equal(new Size(320, 240), form.ProjectSize);
                Assert.Equal(24.0, form.ProjectFrameRate);
                // 24 fps times 2 seconds is 48 frames.
                Assert.Equal(48, form.ProjectLength);
                TimelineWindow timeline = null;
                // If there are several MDI children, the last TimelineWindow found is kept.
                foreach (Form child in form.MdiChildren) timeline = child as TimelineWindow ?? timeline;
                Assert.Equal(48, timeline.MaxLength);
                // Frame 0 is rendered at the project size set in the window.
                using (Bitmap frame = timeline.GetImage(0, false)) Assert.Equal(new Size(320, 240), frame.Size);
            }
            finally
            {
                // The form is disposed even if an assertion fails.
                form.Dispose();
            }
        }
    }
}
