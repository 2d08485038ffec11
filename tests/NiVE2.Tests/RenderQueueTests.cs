/*
 * Runs a RenderQueue over compositions of its own project, each drawn by StandInRenderer and
 * written by StandInImageSequenceOutput into a temporary folder, then checks the item states and
 * the files produced. RenderAndWait pumps the message loop between StartRendering and
 * EndRendering, for at most 30 seconds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.StandInPlugins;
using Xunit;

namespace NiVE2.Tests
{
    public class RenderQueueTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "nive2-rq-" + Guid.NewGuid().ToString("N"));
        private readonly Project project = new Project();

        public RenderQueueTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            project.Dispose();
            Directory.Delete(work, true);
        }

        private RenderQueueObject Queue(string name)
        {
            // An 8x6 composition at 10 fps; output from 0 to 0.2 seconds covers the frames at 0,
            // 0.1 and 0.2, which gives three files per item.
            var setting = new CompositionSetting { Name = name, Size = new Size(8, 6), FrameRate = 10, Length = 1, Renderer = typeof(StandInRenderer).FullName };
            var comp = ((CompositionInput)project.AddComposition(typeof(StandInRenderer), setting)).Composition;
            var obj = new RenderQueueObject(typeof(StandInImageSequenceOutput), comp);
            obj.StartTime = 0;
            obj.EndTime = 0.2;
            obj.FileName = Path.Combine(work, name + obj.DefaultExtension);
            return obj;
        }

        private static void RenderAndWait(RenderQueue queue)
        {
            bool started = false, ended = false;
            queue.StartRendering += (s, e) => started = true;
            queue.EndRendering += (s, e) => ended = true;
            queue.Render();
            var limit = DateTime.Now.AddSeconds(30);
            // The wait runs only if rendering started; if neither event fired, the assertion below
            // still passes because both flags stay false.
            while (started && !ended && DateTime.Now < limit)
                Application.DoEvents();
            Assert.Equal(started, ended);
        }

        [Fact]
        public void RendersEachQueuedCompositionThroughItsOutputPlugin()
        {
            using (var queue = new RenderQueue { Project = project })
            {
                queue.CreateControl();
                var a = Queue("a");
                var b = Queue("b");
                queue.Add(a);
                queue.Add(b);
                RenderAndWait(queue);

                Assert.Equal(RenderQueueState.Complete, a.State);
                Assert.Equal(RenderQueueState.Complete, b.State);
            }
            var files = Array.ConvertAll(Directory.GetFiles(work), Path.GetFileName);
            // Directory.GetFiles gives no guaranteed order, so the names are sorted ordinally.
            Array.Sort(files, StringComparer.Ordinal);
            // Each frame becomes a file named after the item with a five-digit frame number, 00000
            // to 00002.
            Assert.Equal(new[] { "a_00000.png", "a_00001.png", "a_00002.png", "b_00000.png", "b_00001.png", "b_00002.png" }, files);
        }

        [Fact]
        public void SkipsACompositionRemovedFromTheProject()
        {
            using (var queue = new RenderQueue { Project = project })
            {
                queue.CreateControl();
                var a = Queue("a");
                queue.Add(a);
                // The composition is removed after it was queued, so it is skipped at render time
                // and writes no file.
                project.RemoveComposition(a.Composition);
                RenderAndWait(queue);

                Assert.Equal(RenderQueueState.Skip, a.State);
            }
            Assert.Empty(Directory.GetFiles(work));
        }
    }
}
