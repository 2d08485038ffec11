/*
 * Drives a TimelineTrackCollection as the application does, with tracks made from image, wave and
 * camera inputs under the GDI, Ex2D and OpenGL renderers. The tests cover DefaultTransform
 * effects, material expressions, the host's snippets, undo and redo, saving and loading, parent
 * links and audio mixing. Every timeline comes from NewTimeline, which records it so that Dispose
 * can clear and dispose it. Dispose then deletes the temp directory and empties the CodeDom
 * assembly directory if it exists. Every HistoryRequest is appended to history in order, and the
 * tests read the last entry. The "CodeDom" collection keeps these tests from running in parallel
 * with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using syreMex.Effect;
using syreMex.Expression;
using syreMex.History;
using syreMex.InOut;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex._3DUtils;
using Xunit;

namespace syreMex.Tests
{
    /// <summary>Tracks on a TimelineTrackCollection, driven as syreMex.Form1 drives its timeline.</summary>
    [Collection("CodeDom")]
    public class TimelineTrackTests : IDisposable
    {
        /// <summary>
        /// Stub host with a 40x20 frame, 30 fps and 300 frames. Its one snippet, in category "位置"
        /// named "中央", sets the position to (ProjectSize.Width / 2, 10), which is (20,10) here.
        /// </summary>
        private class Host : InternalIHost
        {
            public const string Snippet = "ExpressionUtils.SetProperty(Property.ThisProperty, new PointProperty(\"位置\", new Point(Property.Host.ProjectSize.Width / 2, 10), 1000f, -1000f, 1000f, -1000f));";
            public string ProjectName { get { return ""; } }
            public long ProjectCode { get { return 0; } }
            public SnippetElement[] SnippetElements { get { return new SnippetElement[] { new SnippetElement { SnippetCategory = "位置", SnippetName = "中央", SnippetCode = Snippet } }; } }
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

        /// <summary>
        /// Bounds for every VertexProperty that SetVertex creates.
        /// </summary>
        private static readonly Vertex Max = new Vertex(1000, 1000, 1000), Min = new Vertex(-1000, -1000, -1000);
        private readonly Host host = new Host();
        private readonly List<TimelineTrackCollection> timelines = new List<TimelineTrackCollection>();
        private readonly List<HistoryEventArgs> history = new List<HistoryEventArgs>();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "syreMexTrack" + Guid.NewGuid().ToString("N"));

        public TimelineTrackTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            foreach (TimelineTrackCollection t in timelines)
            {
                t.ClearTimeline();
                t.Dispose();
            }
            Directory.Delete(dir, true);
            if (Directory.Exists(CodeDom.GetAssemblyPath())) CodeDom.DirectoryClear(CodeDom.GetAssemblyPath());
        }

        /// <summary>
        /// Binds the host, collects history, picks the renderer and sets the length, in the same
        /// steps the project tests use, then registers the timeline so Dispose cleans it up.
        /// </summary>
        private TimelineTrackCollection NewTimeline(SelectedRenderer renderer)
        {
            TimelineTrackCollection timeline = new TimelineTrackCollection();
            timeline.IHost = host;
            timeline.HistoryRequest += delegate(object sender, HistoryEventArgs e) { history.Add(e); };
            timeline.SetRenderer(renderer);
            timeline.MaxLength = host.ProjectLength;
            timelines.Add(timeline);
            return timeline;
        }

        /// <summary>The tracks of the timeline, top to bottom.</summary>
        private static List<TimelineTrack> Tracks(Control parent)
        {
            List<TimelineTrack> tracks = new List<TimelineTrack>();
            foreach (Control c in parent.Controls)
            {
                if (c is TimelineTrack) tracks.Add((TimelineTrack)c);
                else tracks.AddRange(Tracks(c));
            }
            return tracks;
        }

        /// <summary>Adds the item at the bottom of the timeline (Form1's "add to timeline") and returns its track.</summary>
        private static TimelineTrack Add(TimelineTrackCollection timeline, IMediaInput input)
        {
            // Assumes the newly added track is the last one found in the tree.
            timeline.AddItem(input);
            List<TimelineTrack> tracks = Tracks(timeline);
            return tracks[tracks.Count - 1];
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

        /// <summary>
        /// Returns null when the track has no effect row, which the undo check below relies on.
        /// </summary>
        private static EffectTimeline EffectRow(TimelineTrack track)
        {
            foreach (Control c in track.Controls)
            {
                if (c is EffectTimeline) return (EffectTimeline)c;
            }
            return null;
        }

        /// <summary>
        /// A single key frame at frame 0 makes the point a constant.
        /// </summary>
        private static void SetPoint(Control material, string name, float x, float y)
        {
            Find<SizeFOrPointFEditControl>(material, name).SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty(name, new PointF(x, y), 1000f, -1000f, 1000f, -1000f)) });
        }

        private static void SetVertex(Control material, string name, double x, double y, double z)
        {
            Find<VertexEditControl>(material, name).SetKeyFrames(new KeyFrame[] { new KeyFrame(0, new VertexProperty(name, new Vertex(x, y, z), Max, Min)) });
        }

        private ImageInput Image(string name, Color color, int size)
        {
            string path = Path.Combine(dir, name);
            using (Bitmap image = new Bitmap(size, size, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(image)) g.Clear(color);
                image.Save(path, ImageFormat.Png);
            }
            ImageInput input = new ImageInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            return input;
        }

        /// <summary>
        /// Writes a 44-byte PCM WAV header before the samples. The RIFF size is 36 plus the data
        /// length, the fmt chunk is 16 bytes with format 1, byte rate = rate * channels * bits / 8
        /// and block align = channels * bits / 8. The file is then loaded through WaveInput.
        /// </summary>
        private WaveInput Wave(string name, short channels, int rate, short bits, byte[] data)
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
            WaveInput input = new WaveInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            return input;
        }

        /// <summary>
        /// Reinterprets the PCM bytes as 16-bit samples in machine byte order.
        /// </summary>
        private static short[] Samples(byte[] pcm)
        {
            short[] s = new short[pcm.Length / 2];
            Buffer.BlockCopy(pcm, 0, s, 0, pcm.Length);
            return s;
        }

        [Fact]
        public void ImageTrackIsMovedAndFadedByDefaultTransformKeyFrames()
        {
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            TimelineTrack track = Add(timeline, Image("red.png", Color.Red, 8));
            Assert.IsType<GDIMaterial>(track.GetMaterial());

            // the material puts the image's centre (anchor 4,4) at (14,8): its top-left goes to (10,4)
            SetPoint(track.GetMaterial(), "位置", 14, 8);
            // Adding an effect records a history of type AddEffect.
            timeline.AddEffect(typeof(DefaultTransform));
            EffectTimeline effect = EffectRow(track);
            Assert.Equal(HistoryType.AddEffect, history[history.Count - 1].History.Type);
            // The effect's own position moves from 0 to 4 over frames 0..10, on top of the
            // material's position.
            Find<SizeFOrPointFEditControl>(effect, "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(0, 0), 1000f, -1000f, 1000f, -1000f)),
                new KeyFrame(10, new PointFProperty("位置", new PointF(4, 0), 1000f, -1000f, 1000f, -1000f)) });
            Find<SingleEditControl>(effect, "不透明度").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new SingleProperty("不透明度", 100f, 100f, 0f)),
                new KeyFrame(10, new SingleProperty("不透明度", 50f, 100f, 0f)) });

            // At frame 0 the red square covers x 10..17 and y 4..11, so x 9 and x 19 are empty
            // while (11,6) and (16,9) are red.
            Bitmap first = timeline.GetImage(0, true);
            Assert.Equal(0, first.GetPixel(9, 6).A);
            Assert.Equal(Color.Red.ToArgb(), first.GetPixel(11, 6).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), first.GetPixel(16, 9).ToArgb());
            Assert.Equal(0, first.GetPixel(19, 6).A);

            // at frame 10 the effect moved the image 4 pixels right inside its frame and faded it to half
            Bitmap last = timeline.GetImage(10, true);
            Assert.Equal(0, last.GetPixel(11, 6).A);
            Color c = last.GetPixel(16, 9);
            Assert.InRange(c.A, 126, 129);
            Assert.InRange(c.R, 250, 255);
            Assert.Equal(0, c.G);
        }

        [Fact]
        public void AMaterialExpressionMovesTheImageFrameByFrame()
        {
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            TimelineTrack track = Add(timeline, Image("dot.png", Color.Red, 2));
            // The saved material data is changed and loaded back, which is how an expression is
            // switched on here. Property.Index makes x = 10 + frame, so frame 0 draws at (10,10)
            // and frame 5 at (15,10).
            MaterialData data = track.GetMaterial().SaveMaterial();
            data.EnableExpression = true;
            data.Expression = new ExpressionData("ExpressionUtils.SetProperty(Property.ThisProperty, new PointProperty(\"位置\", new Point(10 + Property.Index, 10), 1000f, -1000f, 1000f, -1000f));", "", "", "");
            track.LoadMaterial(data);

            Assert.Equal(255, timeline.GetImage(0, true).GetPixel(10, 10).R);
            Bitmap moved = timeline.GetImage(5, true);
            Assert.Equal(0, moved.GetPixel(10, 10).A);
            Assert.Equal(255, moved.GetPixel(15, 10).R);
        }

        [Fact]
        public void TheExpressionEditorOfATrackOffersTheHostsSnippetsAndInsertsOne()
        {
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            TimelineTrack track = Add(timeline, Image("dot.png", Color.Red, 2));
            MaterialData data = track.GetMaterial().SaveMaterial();
            data.EnableExpression = true;
            // With the expression enabled but no code, the material shows an
            // ExpressionEditControl; the last one found is used.
            track.LoadMaterial(data);
            ExpressionEditControl editor = null;
            foreach (Control c in track.GetMaterial().Controls) editor = c as ExpressionEditControl ?? editor;
            TextBox code = null;
            // The last TextBox in the editor is taken as the code box whose context menu lists the
            // snippets.
            foreach (Control c in editor.Controls) code = c as TextBox ?? code;

            ToolStripMenuItem category = (ToolStripMenuItem)code.ContextMenuStrip.Items[0];
            Assert.Equal("位置", category.Text);
            Assert.Equal("中央", category.DropDownItems[0].Text);
            // Clicking the snippet puts its code into the expression's main text.
            category.DropDownItems[0].PerformClick();
            Assert.Equal(Host.Snippet, editor.SaveExpression().Main);
            // Property.Host is the host: the dot goes to half its width
            Assert.Equal(255, timeline.GetImage(0, true).GetPixel(20, 10).R);
        }

        [Fact]
        public void TheTracksSurviveSaveAndLoadWithTheirEffectsAndParent()
        {
            // Both tracks share one input; the second is made a child of the first through the
            // parent's TimelineCode.
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.Ex2D);
            ImageInput input = Image("blue.png", Color.Blue, 4);
            TimelineTrack parent = Add(timeline, input);
            TimelineTrack track = Add(timeline, input);
            Assert.IsType<Ex2DMaterial>(track.GetMaterial());
            track.LoadParent(parent.TimelineCode);

            timeline.AddEffect(typeof(DefaultTransform));
            // Undo removes the effect row and Redo brings it back before key frames are set on it.
            history[history.Count - 1].History.Undo();
            Assert.Null(EffectRow(track));
            history[history.Count - 1].History.Redo();
            Find<SingleEditControl>(EffectRow(track), "不透明度").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(3, new SingleProperty("不透明度", 20f, 100f, 0f)),
                new KeyFrame(9, new SingleProperty("不透明度", 80f, 100f, 0f)) });
            track.TimelineName = "renamed";
            Assert.Equal(HistoryType.TimelineRename, history[history.Count - 1].History.Type);

            // deleting the parent track drops the parent, and undoing puts it back
            IHistory drop = track.DeleteCheck(parent);
            Assert.Null(track.GetMaterial().ParentTrack);
            drop.Undo();
            Assert.Same(parent, track.GetMaterial().ParentTrack);

            TimelineTrackCollection loaded = NewTimeline(SelectedRenderer.Ex2D);
            // Loading with the same input rebuilds both tracks, and the parent link is reconnected
            // to the loaded copy of the first track.
            loaded.LoadTimelines(timeline.SaveTimelines(), new IMediaInput[] { input }, new Type[] { typeof(DefaultTransform) }, host, "");
            List<TimelineTrack> copies = Tracks(loaded);
            Assert.Equal(2, copies.Count);
            Assert.Equal("renamed", copies[1].TimelineName);
            Assert.Same(copies[0], copies[1].GetMaterial().ParentTrack);
            copies[1].PreLoadProperty(6);
            Assert.Equal(50f, ((SingleProperty)copies[1].GetEffect()[0].Properties[0]).TypeSafeValue, 3);
        }

        [Fact]
        public void TwoAudioTracksAreMixedWithTheirGainsAndTheParents()
        {
            // 8-bit mono at 22050 Hz, converted to 16-bit stereo at 44100 Hz: +16384 in frame 0, -16384 after
            byte[] data = new byte[22050];
            // At 22050 Hz and 30 fps a frame is 735 samples, so only frame 0 gets 192 and the rest
            // 64, on either side of the 8-bit midpoint 128.
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i < 735 ? 192 : 64);
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            TimelineTrack a = Add(timeline, Wave("a.wav", 1, 22050, 8, data));
            Assert.IsType<AudioMaterial>(a.GetMaterial());
            // One second of 16-bit stereo with every sample at 4000.
            short[] b4000 = new short[44100 * 2];
            for (int i = 0; i < b4000.Length; i++) b4000[i] = 4000;
            byte[] pcm = new byte[b4000.Length * 2];
            Buffer.BlockCopy(b4000, 0, pcm, 0, pcm.Length);
            TimelineTrack b = Add(timeline, Wave("b.wav", 2, 44100, 16, pcm));
            Assert.True(timeline.CheckAudioTrack());

            // Track a gets right 50 and left 100; track b gets right 100 and left 50.
            AudioMaterialData gains = new AudioMaterialData(new MaterialData());
            gains.Right = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:右", 50f, 100f, 0f)) };
            gains.Left = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:左", 100f, 100f, 0f)) };
            a.LoadMaterial(gains);
            gains.Right = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:右", 100f, 100f, 0f)) };
            gains.Left = new KeyFrame[] { new KeyFrame(0, new SingleProperty("ボリューム:左", 50f, 100f, 0f)) };
            b.LoadMaterial(gains);
            b.LoadParent(a.TimelineCode);

            // left = a * 1 + b * 0.5 * 1, right = a * 0.5 + b * 1 * 0.5
            short[] frame0 = Samples(timeline.GetAudio(0, true));
            // 44100 / 30 = 1470 stereo pairs per frame. Even indices are left, odd ones right.
            Assert.Equal(1470 * 2, frame0.Length);
            // Left is 16384 * 1 from a plus 4000 * 0.5 * 1 from b; right is 16384 * 0.5 from a
            // plus 4000 * 1 * 0.5 from b.
            Assert.Equal(16384 + 2000, frame0[100]);
            Assert.Equal(8192 + 2000, frame0[101]);
            short[] frame1 = Samples(timeline.GetAudio(1, true));
            Assert.Equal(-16384 + 2000, frame1[100]);
            Assert.Equal(-8192 + 2000, frame1[101]);

            // a disabled track is left out, and no longer scales its child
            a.EnableTimeline = false;
            short[] alone = Samples(timeline.GetAudio(1, true));
            // Left is 4000 * 0.5 = 2000 and right is the full 4000, with no factor from a.
            Assert.Equal(2000, alone[100]);
            Assert.Equal(4000, alone[101]);
        }

        [Fact]
        public void TheCameraTrackShiftsTheViewAgainstItsPosition()
        {
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            TimelineTrack image = Add(timeline, Image("dot.png", Color.Red, 2));
            SetPoint(image.GetMaterial(), "位置", 20, 10);
            CameraInput cameraInput = new CameraInput();
            cameraInput.Initialize(host);
            TimelineTrack camera = Add(timeline, cameraInput);
            // A camera input under the GDI renderer gets a GDICameraMaterial.
            Assert.IsType<GDICameraMaterial>(camera.GetMaterial());
            // the camera looks at (25,10) instead of the centre (20,10): the dot at (20,10) is seen 5 to the left
            SetPoint(camera.GetMaterial(), "位置", 25, 10);

            Bitmap frame = timeline.GetImage(0, true);
            Assert.Equal(255, frame.GetPixel(15, 10).R);
            Assert.Equal(0, frame.GetPixel(20, 10).A);
        }

        [Fact]
        public void TheOpenGLRendererDrawsTheTrackWhereItsMaterialAndTheCameraPutIt()
        {
            // the 8x8 image is a quad 0.4 wide at the origin; seen from (0,0,2) with 61.5 degrees, 1.0 is about 16.8 pixels
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.OpenGL);
            TimelineTrack track = Add(timeline, Image("red.png", Color.Red, 8));
            Assert.IsType<OpenGLMaterial>(track.GetMaterial());
            Bitmap centred = timeline.GetImage(0, true);
            // The output has the host's 40x20 size.
            Assert.Equal(new Size(40, 20), centred.Size);
            Assert.Equal(Color.Red.ToArgb(), centred.GetPixel(20, 10).ToArgb());
            // The quad is about 0.4 * 16.8, or 7 pixels, wide around x 20, so x 26 falls outside
            // it.
            Assert.Equal(0, centred.GetPixel(26, 10).A);

            // moved by (0.5, 0.3, 0): about 8 pixels right and 5 up
            SetVertex(track.GetMaterial(), "位置", 0.5, 0.3, 0);
            Bitmap moved = timeline.GetImage(0, true);
            Assert.Equal(0, moved.GetPixel(20, 10).A);
            // 0.5 * 16.8 is about 8 pixels right and 0.3 * 16.8 about 5 up, which lands on (28,5).
            Assert.Equal(Color.Red.ToArgb(), moved.GetPixel(28, 5).ToArgb());

            // a camera at (1,0,2) looking at (1,0,0) sees the image 8 pixels left of the centre
            CameraInput cameraInput = new CameraInput();
            cameraInput.Initialize(host);
            TimelineTrack camera = Add(timeline, cameraInput);
            Assert.IsType<OpenGLCameraMaterial>(camera.GetMaterial());
            SetVertex(camera.GetMaterial(), "位置", 1, 0, 2);
            SetVertex(camera.GetMaterial(), "注視点", 1, 0, 0);
            Bitmap seen = timeline.GetImage(0, true);
            Assert.Equal(0, seen.GetPixel(28, 5).A);
            // The camera's X offset of 1 moves the image from +0.5 to -0.5 in view, so it shows at
            // x 12 instead of 28.
            Assert.Equal(Color.Red.ToArgb(), seen.GetPixel(12, 5).ToArgb());
        }

        [Fact]
        public void SwitchingTheRendererKeepsTheTracks()
        {
            TimelineTrackCollection timeline = NewTimeline(SelectedRenderer.GDI);
            ImageInput input = Image("green.png", Color.Lime, 4);
            TimelineTrack gdi = Add(timeline, input);
            // SetRenderer only affects tracks added afterwards; existing tracks keep the material
            // type they were created with.
            timeline.SetRenderer(SelectedRenderer.Ex2D);
            TimelineTrack ex2d = Add(timeline, input);
            timeline.SetRenderer(SelectedRenderer.OpenGL);
            TimelineTrack opengl = Add(timeline, input);

            Assert.Equal(new ITimeline[] { gdi, ex2d, opengl }, timeline.GetTimeline());
            Assert.IsType<GDIMaterial>(gdi.GetMaterial());
            Assert.IsType<Ex2DMaterial>(ex2d.GetMaterial());
            Assert.IsType<OpenGLMaterial>(opengl.GetMaterial());
            // The renderer setting follows the renderer chosen last.
            Assert.IsType<OpenGLRendererSetting>(timeline.GetRendererSetting());
        }
    }
}
