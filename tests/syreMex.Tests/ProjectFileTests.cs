/*
 * Tests syreMex's project file round trip through the item window and timeline controls.
 * SaveProject builds a one-track project with a positioned red image and an opacity-fading effect,
 * and saves it. The tests then reload it into fresh controls, import it as media through
 * ProjectInput, or move items between folders and reload them. Host supplies fixed project facts
 * (40×20, 30 fps, 300 frames) and a project code, which ProjectInput compares so that a project
 * can't import itself. Each test writes into its own temporary folder, which Dispose deletes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using syreMex.Effect;
using syreMex.Expression;
using syreMex.History;
using syreMex.InOut;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using Xunit;

namespace syreMex.Tests
{
    public class ProjectFileTests : IDisposable
    {
        private class Host : InternalIHost
        {
            /// <summary>
            /// The code is settable so that one test can act as the saved project's own host.
            /// </summary>
            public Host(string path, long code) { ProjectPath = path; ProjectCode = code; }
            public string ProjectName { get { return "test"; } }
            public long ProjectCode { get; private set; }
            public SnippetElement[] SnippetElements { get { return null; } }
            public Size ProjectSize { get { return new Size(40, 20); } }
            public double ProjectFrameRate { get { return 30; } }
            public int ProjectLength { get { return 300; } }
            public string ProjectPath { get; private set; }
            public PresentState State { get { return PresentState.Ready; } }
            public bool MultiThread { get { return false; } }
            public ITimeline[] GetTimeline() { return new ITimeline[0]; }
            public event EventHandler StateChanged;
            public event EventHandler TimelineAddOrRemove;
        }

        /// <summary>
        /// The plugin types LoadInputs may use to recreate the saved items.
        /// </summary>
        private static readonly Type[] InputPlugins = { typeof(AudioWrapper), typeof(ColorImage), typeof(NullObject), typeof(CameraInput), typeof(ImageInput), typeof(ProjectInput) };
        private readonly string dir = Path.Combine(Path.GetTempPath(), "syreMexProject" + Guid.NewGuid().ToString("N"));
        private readonly Host host;

        public ProjectFileTests()
        {
            Directory.CreateDirectory(dir);
            host = new Host(dir, 1);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private IMediaInput Image(string name, Color color)
        {
            // Writes an 8×8 solid PNG into the test folder and loads it, so each item refers to a
            // real file.
            string path = Path.Combine(dir, name + ".png");
            using (Bitmap b = new Bitmap(8, 8, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(b)) g.Clear(color);
                b.Save(path, ImageFormat.Png);
            }
            ImageInput input = new ImageInput();
            input.Initialize(host);
            Assert.True(input.LoadFile(path));
            return input;
        }

        private static T Find<T>(Control parent, string propertyName) where T : class, IPropertyEditControl
        {
            // Searches only direct children; the first editor with that property name wins, and a
            // missing one throws with the name.
            foreach (Control c in parent.Controls)
            {
                T control = c as T;
                if (control != null && control.PropertyName == propertyName) return control;
            }
            throw new ArgumentException(propertyName);
        }

        private static InputDirectoryElement Root(ItemWindow window)
        {
            // The root folder element is the first child of the window's first control.
            return (InputDirectoryElement)window.Controls[0].Controls[0];
        }

        /// <summary>Saves the way Form1.SaveProject does: a red image track at (14,8) with a fading DefaultTransform.</summary>
        private string SaveProject(ItemWindow items, TimelineTrackCollection timeline, long code)
        {
            items.IHost = host;
            items.AddItem(Image("red", Color.Red));
            timeline.IHost = host;
            timeline.SetRenderer(SelectedRenderer.GDI);
            timeline.MaxLength = host.ProjectLength;
            timeline.AddItem(items.GetInputs()[0]);
            TimelineTrack track = (TimelineTrack)timeline.GetTimeline()[0];
            track.TimelineName = "red track";
            // A single key fixes the track's position at (14,8).
            Find<SizeFOrPointFEditControl>(track.GetMaterial(), "位置").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new PointFProperty("位置", new PointF(14, 8), 1000f, -1000f, 1000f, -1000f)) });
            // Adds a DefaultTransform effect to the track; its EffectTimeline is then found among
            // the track's controls.
            timeline.AddEffect(typeof(DefaultTransform), true);
            EffectTimeline effect = null;
            foreach (Control c in track.Controls) if (c is EffectTimeline) effect = (EffectTimeline)c;
            // Opacity falls from 100 at frame 0 to 50 at frame 10.
            Find<SingleEditControl>(effect, "不透明度").SetKeyFrames(new KeyFrame[] {
                new KeyFrame(0, new SingleProperty("不透明度", 100f, 100f, 0f)),
                new KeyFrame(10, new SingleProperty("不透明度", 50f, 100f, 0f)) });

            ProjectData data = new ProjectData();
            // ProjectPath is the test folder, which the reload later passes back as the base for
            // item paths; ProjectCode is whatever code the caller chooses.
            data.ProjectSetting = new ProjectSetting { Renderer = SelectedRenderer.GDI, FrameRate = 30, ProjectName = "test", ProjectPath = dir,
                ProjectSize = host.ProjectSize, Time = 10, ProjectCode = code, RendererSetting = timeline.GetRendererSetting() };
            data.Inputs = items.SaveInputs();
            data.Timelines = timeline.SaveTimelines();
            string path = Path.Combine(dir, "project.nvp");
            data.Save(path);
            return path;
        }

        [Fact]
        public void ASavedProjectLoadsBackItsItemsTracksKeyFramesAndEffects()
        {
            string path;
            using (ItemWindow items = new ItemWindow())
            using (TimelineTrackCollection timeline = new TimelineTrackCollection())
            {
                path = SaveProject(items, timeline, 7);
            }

            ProjectData data = new ProjectData();
            // Load also restores the renderer's own setting object, which here is the GDI one.
            Assert.True(data.Load(path));
            Assert.Equal(7L, data.ProjectSetting.ProjectCode);
            Assert.IsType<GDIRendererSetting>(data.ProjectSetting.RendererSetting);
            using (ItemWindow items = new ItemWindow())
            using (TimelineTrackCollection timeline = new TimelineTrackCollection())
            {
                items.IHost = host;
                // Items are recreated with the given plugin types, and their paths are resolved
                // against the saved project folder.
                items.LoadInputs(data.Inputs, InputPlugins, data.ProjectSetting.ProjectPath);
                IMediaInput[] inputs = items.GetInputs();
                Assert.Single(inputs);
                Assert.Equal(Path.Combine(dir, "red.png"), inputs[0].FileName);

                timeline.IHost = host;
                timeline.SetRenderer(data.ProjectSetting.Renderer);
                timeline.LoadTimelines(data.Timelines, inputs, new Type[] { typeof(DefaultTransform) }, host, data.ProjectSetting.ProjectPath);
                TimelineTrack track = (TimelineTrack)Assert.Single(timeline.GetTimeline());
                Assert.Equal("red track", track.TimelineName);
                // Frame 5 is halfway between the opacity keys, so 100 and 50 interpolate to 75,
                // while the position has one key and stays at (14,8).
                track.PreLoadProperty(5);
                Assert.Equal(new PointF(14, 8), ((PointFProperty)ExpressionUtils.GetProperty(track.Properties, "位置")).TypeSafeValue);
                IExpressionItem effect = Assert.Single(track.GetEffect());
                Assert.Equal(75f, ((SingleProperty)ExpressionUtils.GetProperty(effect.Properties, "不透明度")).TypeSafeValue, 3);
            }
            // A PNG isn't formatter output, so Load returns false.
            Assert.False(new ProjectData().Load(Path.Combine(dir, "red.png")));
            // a project whose data holds a type that no project holds is refused
            new ProjectData { ProjectSetting = new ProjectSetting { RendererSetting = new System.Text.StringBuilder("x") } }.Save(path);
            Assert.False(new ProjectData().Load(path));
        }

        [Fact]
        public void AProjectImportedThroughProjectInputGivesTheFrameItsTracksRender()
        {
            string path;
            using (ItemWindow items = new ItemWindow())
            using (TimelineTrackCollection timeline = new TimelineTrackCollection())
            {
                path = SaveProject(items, timeline, 7);
            }

            ProjectInput input = new ProjectInput();
            input.Initialize(host);
            // The imported project reports the host's 40×20 size and 300-frame length, and it has
            // no audio.
            Assert.True(input.LoadFile(path));
            MediaInfo info = input.GetMediaInfo();
            Assert.Equal(new Size(40, 20), info.Size);
            Assert.Equal(300, info.Length);
            Assert.Equal(300, input.GetLength());
            Assert.Null(input.GetAudio());
            // Frame 10 is where the opacity key reaches 50.
            using (Bitmap frame = input.GetFrame(10))
            {
                // the image's top-left is at (10,4), faded to half by the effect at frame 10
                Assert.Equal(0, frame.GetPixel(9, 6).A);
                Color c = frame.GetPixel(11, 6);
                // Half of 255 is 127.5, so the alpha may round either way; the range 126 to 129
                // allows for that.
                Assert.InRange(c.A, 126, 129);
                // The image is red, so green stays 0.
                Assert.Equal(0, c.G);
            }
            input.Dispose();

            // a project can't import itself
            ProjectInput self = new ProjectInput();
            // Host code 7 equals the saved ProjectCode of 7, so ProjectInput refuses the file as
            // the project itself.
            self.Initialize(new Host(dir, 7));
            Assert.False(self.LoadFile(path));
        }

        [Fact]
        public void ItemsMovedBetweenFoldersStayThereAfterSaveAndLoad()
        {
            InputData[] saved;
            using (ItemWindow items = new ItemWindow())
            {
                IHistory history = null;
                items.HistoryRequest += (s, e) => history = e.History;
                items.IHost = host;
                items.AddItem(Image("a", Color.Red));
                items.AddItem(Image("b", Color.Blue));
                // The third context menu item adds a new folder, which becomes the root's third
                // child after the two images.
                items.Controls[0].ContextMenuStrip.Items[2].PerformClick();
                InputDirectoryElement root = Root(items);
                InputElementBase[] children = root.GetChildren();
                InputDirectoryElement folder = (InputDirectoryElement)children[2];
                Assert.Equal("新しいフォルダ", folder.ItemName);

                // Moving a into the folder sets its parent directory and gives it the folder's
                // name as its directory.
                items.MoveTo(new DragInput(new[] { children[0] }, ""), folder, null);
                Assert.Same(folder, children[0].ParentDirectory);
                Assert.Equal("新しいフォルダ", children[0].ItemDirectory);
                // Undo puts a back at the top of the root. Redo repeats the move, so the state
                // that gets saved has a inside the folder.
                history.Undo();
                Assert.Same(children[0], root.GetChildren()[0]);
                history.Redo();
                // a folder can't go into itself
                items.MoveTo(new DragInput(new InputElementBase[] { folder }, ""), folder, null);
                Assert.Same(root, folder.ParentDirectory);
                // Saved after the redo, with a in the folder and b and the folder at the root.
                saved = items.SaveInputs();
            }

            using (ItemWindow items = new ItemWindow())
            {
                items.IHost = host;
                items.LoadInputs(saved, InputPlugins, dir);
                InputElementBase[] children = Root(items).GetChildren();
                // After the reload the root holds b and the folder; a is the folder's only child
                // and still points at its PNG, and both images count as inputs.
                Assert.Equal(2, children.Length);
                Assert.Equal("b", children[0].ItemName);
                InputElementBase moved = Assert.Single(((InputDirectoryElement)children[1]).GetChildren());
                Assert.Equal(Path.Combine(dir, "a.png"), moved.Input.FileName);
                Assert.Equal(2, items.GetInputs().Length);
            }
        }
    }
}
