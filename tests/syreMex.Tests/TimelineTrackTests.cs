using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using syreMex.Effect;
using syreMex.History;
using syreMex.InOut;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class TimelineTrackTests : IDisposable
    {
        private class Host : IHost
        {
            public Size ProjectSize { get { return new Size(40, 20); } }
            public double ProjectFrameRate { get { return 30; } }
            public int ProjectLength { get { return 300; } }
            public string ProjectPath { get { return ""; } }
            public PresentState State { get { return PresentState.Ready; } }
            public bool MultiThread { get { return false; } }
            public ITimeline[] GetTimeline() { return new ITimeline[0]; }
            public event EventHandler StateChanged;
            public event EventHandler TimelineAddOrRemove;
        }

        private readonly Host host = new Host();
        private readonly List<TimelineTrack> tracks = new List<TimelineTrack>();
        private readonly List<HistoryEventArgs> history = new List<HistoryEventArgs>();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "syreMexTrack" + Guid.NewGuid().ToString("N"));

        public TimelineTrackTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            for (int i = 0; i < tracks.Count; i++) tracks[i].Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>Adds a track the way TimelineTrackCollection.AddItem does.</summary>
        private TimelineTrack AddTrack(IMediaInput input, SelectedRenderer renderer)
        {
            TimelineTrack track = new TimelineTrack(Path.GetFileNameWithoutExtension(input.FileName), tracks.Count + 1, input, host, tracks, renderer);
            track.Turn = tracks.Count;
            track.HistoryRequest += delegate(object sender, HistoryEventArgs e) { history.Add(e); };
            tracks.Add(track);
            for (int i = 0; i < tracks.Count; i++) tracks[i].RefreshParentList();
            return track;
        }

        private static T Find<T>(Control parent, string propertyName) where T : class, IPropertyEditControl
        {
            foreach (Control c in parent.Controls)
            {
                T control = c as T;
                if (control != null && control.PropertyName == propertyName) return control;
            }
            throw new ArgumentException(propertyName);
        }

        private static EffectTimeline EffectRow(TimelineTrack track)
        {
            foreach (Control c in track.Controls)
            {
                if (c is EffectTimeline) return (EffectTimeline)c;
            }
            return null;
        }

        /// <summary>Renders one frame of the track as TimelineTrackCollection.GetImage does.</summary>
        private static Bitmap Render(IRenderer renderer, TimelineTrack track, int frame)
        {
            renderer.ClearImage();
            track.PreLoadProperty(frame);
            track.Expression(new TimelineTrack[] { track }, frame);
            track.SetExpressionProperty();
            if (track.ChackIndex()) renderer.RenderingImage(track.GetProcessedImage(frame), track.GetMaterial(), frame);
            return renderer.GetImage();
        }

        private string WriteWave(string name, short channels, int rate, short bits, byte[] data)
        {
            string path = Path.Combine(dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                w.Write(36 + data.Length);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write(channels);
                w.Write(rate);
                w.Write(rate * channels * bits / 8);
                w.Write((short)(channels * bits / 8));
                w.Write(bits);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(data.Length);
                w.Write(data);
            }
            return path;
        }

        private static short[] Samples(byte[] pcm)
        {
            short[] s = new short[pcm.Length / 2];
            Buffer.BlockCopy(pcm, 0, s, 0, pcm.Length);
            return s;
        }

        [Fact]
        public void ImageTrackIsMovedAndFadedByDefaultTransformKeyFrames()
        {
            string path = Path.Combine(dir, "red.png");
            using (Bitmap red = new Bitmap(8, 8, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                red.Save(path, ImageFormat.Png);
            }
            ImageInput input = new ImageInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            TimelineTrack track = AddTrack(input, SelectedRenderer.GDI);
            Assert.IsType<GDIMaterial>(track.GetMaterial());

            // the material puts the image's centre (anchor 4,4) at (14,8): its top-left goes to (10,4)
            Find<SizeFOrPointFEditControl>(track.GetMaterial(), "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(14, 8), 1000f, -1000f, 1000f, -1000f)) });
            track.AddEffect(new DefaultTransform());
            EffectTimeline effect = EffectRow(track);
            Assert.Equal(HistoryType.AddEffect, history[history.Count - 1].History.Type);
            Find<SizeFOrPointFEditControl>(effect, "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(0, 0), 1000f, -1000f, 1000f, -1000f)),
                new KeyFrame(10, new PointFProperty("位置", new PointF(4, 0), 1000f, -1000f, 1000f, -1000f)) });
            Find<SingleEditControl>(effect, "不透明度").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new SingleProperty("不透明度", 100f, 100f, 0f)),
                new KeyFrame(10, new SingleProperty("不透明度", 50f, 100f, 0f)) });

            using (GDIRenderer renderer = new GDIRenderer(host.ProjectSize))
            {
                Bitmap first = Render(renderer, track, 0);
                Assert.Equal(0, first.GetPixel(9, 6).A);
                Assert.Equal(Color.Red.ToArgb(), first.GetPixel(11, 6).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), first.GetPixel(16, 9).ToArgb());
                Assert.Equal(0, first.GetPixel(19, 6).A);

                // at frame 10 the effect moved the image 4 pixels right inside its frame and faded it to half
                Bitmap last = Render(renderer, track, 10);
                Assert.Equal(0, last.GetPixel(11, 6).A);
                Color c = last.GetPixel(16, 9);
                Assert.InRange(c.A, 126, 129);
                Assert.InRange(c.R, 250, 255);
                Assert.Equal(0, c.G);
            }
        }

        [Fact]
        public void EffectEditsUndoAndTheTrackSurvivesSaveAndLoad()
        {
            string path = Path.Combine(dir, "blue.png");
            using (Bitmap blue = new Bitmap(4, 4)) blue.Save(path, ImageFormat.Png);
            ImageInput input = new ImageInput();
            input.Initialize(host);
            input.LoadFile(path);
            TimelineTrack parent = AddTrack(input, SelectedRenderer.Ex2D);
            TimelineTrack track = AddTrack(input, SelectedRenderer.Ex2D);
            Assert.IsType<Ex2DMaterial>(track.GetMaterial());
            track.LoadParent(parent.TimelineCode);

            track.AddEffect(new DefaultTransform());
            history[history.Count - 1].History.Undo();
            Assert.Null(EffectRow(track));
            history[history.Count - 1].History.Redo();
            EffectTimeline effect = EffectRow(track);
            Assert.NotNull(effect);
            Find<SingleEditControl>(effect, "不透明度").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(3, new SingleProperty("不透明度", 20f, 100f, 0f)),
                new KeyFrame(9, new SingleProperty("不透明度", 80f, 100f, 0f)) });
            track.TimelineName = "renamed";
            Assert.Equal(HistoryType.TimelineRename, history[history.Count - 1].History.Type);

            // deleting the parent track drops the parent, and undoing puts it back
            IHistory drop = track.DeleteCheck(parent);
            Assert.Null(track.GetMaterial().ParentTrack);
            drop.Undo();
            Assert.Same(parent, track.GetMaterial().ParentTrack);

            TimeLineData data = track.SaveTimeline();
            Assert.Equal("renamed", data.TimelineName);
            Assert.Equal(parent.TimelineCode, data.Material.Parent);
            TimelineTrack copy = AddTrack(input, SelectedRenderer.Ex2D);
            copy.LoadTimeline(data, new Type[] { typeof(DefaultTransform) }, host);
            copy.LoadMaterial(data.Material);
            copy.LoadParent(data.Material.Parent);
            Assert.Equal("renamed", copy.TimelineName);
            Assert.Same(parent, copy.GetMaterial().ParentTrack);
            copy.PreLoadProperty(6);
            IEffectProperty opacity = copy.GetEffect()[0].Properties[0];
            Assert.Equal(50f, ((SingleProperty)opacity).TypeSafeValue, 3);
        }

        [Fact]
        public void AudioTrackGivesItsFramePcmAndGainsFollowTheParent()
        {
            // 8-bit mono at 22050 Hz: converted to 16-bit stereo at 44100 Hz, 1470 samples a frame at 30 fps
            byte[] data = new byte[22050];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i < 735 ? 192 : 64);
            WaveInput wave = new WaveInput();
            wave.Initialize(host);
            Assert.True(wave.LoadFile(WriteWave("a.wav", 1, 22050, 8, data)));
            Assert.Equal(30, wave.GetLength());
            TimelineTrack a = AddTrack(wave, SelectedRenderer.GDI);
            Assert.IsType<AudioMaterial>(a.GetMaterial());

            short[] frame0 = Samples(a.GetAudio(0, true));
            Assert.Equal(1470 * 2, frame0.Length);
            Assert.Equal(16384, frame0[100]);
            Assert.Equal(16384, frame0[101]);
            short[] frame1 = Samples(a.GetAudio(1, true));
            Assert.Equal(-16384, frame1[100]);

            // outside the track's range the track is silent
            short[] after = Samples(a.GetAudio(30, true));
            Assert.Equal(1470 * 2, after.Length);
            Assert.Equal(0, after[100]);

            WaveInput second = new WaveInput();
            second.Initialize(host);
            Assert.True(second.LoadFile(WriteWave("b.wav", 2, 44100, 16, new byte[44100 * 4])));
            TimelineTrack b = AddTrack(second, SelectedRenderer.GDI);
            AudioMaterialData gains = new AudioMaterialData(new MaterialData());
            gains.Right = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:右", 50f, 100f, 0f)) };
            gains.Left = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:左", 100f, 100f, 0f)), new KeyFrame(10, new SingleProperty("ボリューム:左", 0f, 100f, 0f)) };
            a.LoadMaterial(gains);
            b.LoadMaterial(gains);
            b.LoadParent(a.TimelineCode);

            AudioMaterial ma = (AudioMaterial)a.GetMaterial(), mb = (AudioMaterial)b.GetMaterial();
            foreach (TimelineTrack t in tracks) t.PreLoadProperty(5);
            foreach (TimelineTrack t in tracks) t.SetExpressionProperty();
            Assert.Equal(0.5f, ma.GetRightGain(), 3);
            Assert.Equal(0.5f, ma.GetLeftGain(), 3);
            Assert.Equal(0.25f, mb.GetRightGain(), 3);
            Assert.Equal(0.25f, mb.GetLeftGain(), 3);

            // a disabled parent no longer scales its child
            a.EnableTimeline = false;
            Assert.Equal(0.5f, mb.GetRightGain(), 3);
        }
            [Fact]
        public void TheCameraTrackShiftsTheViewAgainstItsPosition()
        {
            string path = Path.Combine(dir, "dot.png");
            using (Bitmap dot = new Bitmap(2, 2, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(dot)) g.Clear(Color.Red);
                dot.Save(path, ImageFormat.Png);
            }
            ImageInput input = new ImageInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            TimelineTrack image = AddTrack(input, SelectedRenderer.GDI);
            Find<SizeFOrPointFEditControl>(image.GetMaterial(), "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(20, 10), 1000f, -1000f, 1000f, -1000f)) });
            CameraInput cameraInput = new CameraInput();
            cameraInput.Initialize(host);
            TimelineTrack camera = AddTrack(cameraInput, SelectedRenderer.GDI);
            Assert.IsType<GDICameraMaterial>(camera.GetMaterial());
            // the camera looks at (25,10) instead of the centre (20,10): the dot at (20,10) is seen 5 to the left
            Find<SizeFOrPointFEditControl>(camera.GetMaterial(), "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(25, 10), 1000f, -1000f, 1000f, -1000f)) });

            using (GDIRenderer renderer = new GDIRenderer(host.ProjectSize))
            {
                camera.PreLoadProperty(0);
                camera.Expression(new TimelineTrack[] { camera }, 0);
                camera.SetExpressionProperty();
                renderer.SetCamera(camera.GetMaterial());
                using (Bitmap frame = Render(renderer, image, 0))
                {
                    Assert.Equal(255, frame.GetPixel(15, 10).R);
                    Assert.Equal(0, frame.GetPixel(20, 10).A);
                }
            }
        }
    }
}
