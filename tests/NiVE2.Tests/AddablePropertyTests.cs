using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using NiVE2.Utils.History;
using Xunit;

namespace NiVE2.Tests
{
    /// <summary>
    /// The constructor installs the plug-ins and Dispose removes them. Tests in one xUnit
    /// collection never run in parallel, so no other class rebuilds the folder mid-test.
    /// </summary>
    [Collection("plugins")]
    public class AddablePropertyTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own preset file name. Dispose deletes it, and File.Delete
        /// does nothing when the file was never written.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "nive2-" + Guid.NewGuid().ToString("N") + ".nvpp");
        /// <summary>
        /// Every history entry the panel raises is collected here, and tests undo or redo the
        /// newest one.
        /// </summary>
        private readonly List<IHistory> history = new List<IHistory>();
        private readonly ICompositionProperty composition;
        private readonly TimelinePanel panel;
        private readonly AddablePropertyEditControlCollection row;
        private readonly IAddablePropertyManager manager;

        public AddablePropertyTests()
        {
            TestProject.InstallPlugins();

            var project = new Project();
            composition = TestProject.AddComposition(project, "comp").Composition;
            var red = new ColorImageInput(Color.Red, new Size(4, 2));
            red.Initialize();
            var layer = composition.AddLayer(red, "赤");
            var effect = layer.AddEffect(typeof(TestAddableEffect));

            panel = new TimelinePanel(composition);
            panel.HistoryRequest += (s, e) => history.Add(e.History);
            row = Rows<AddablePropertyEditControlCollection>(panel.Collection.FindLayer(layer.ItemCode).EffectCollection.FindEffect(effect.ItemCode).Control)[0];
            // Index 0 is taken to be the addable manager of TestAddableEffect; the cast throws if
            // the order of its managers changes.
            manager = (IAddablePropertyManager)effect.GetPropertyManager()[0];
        }

        public void Dispose()
        {
            panel.Dispose();
            TestProject.RemovePlugins();
            File.Delete(file);
        }

        /// <summary>
        /// The search is depth-first but does not look inside a match, so T controls nested under
        /// another T are not returned. This is why counting PropertyEditControlCollection under the
        /// row gives one per set.
        /// </summary>
        private static List<T> Rows<T>(Control control) where T : Control
        {
            var found = new List<T>();
            foreach (Control child in control.Controls)
            {
                if (child is T)
                    found.Add((T)child);
                else
                    found.AddRange(Rows<T>(child));
            }
            return found;
        }

        /// <summary>
        /// Every item with this text is clicked, not only the first; a text with no match clicks
        /// nothing and raises no error.
        /// </summary>
        private static void Click(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Text == text)
                    item.PerformClick();
            }
        }

        // 「点」を 1 組追加し、その位置に 0 秒で 0、2 秒で 20 のキーフレームを打つ
        private void AddPoint()
        {
            // addMenu is private, so it is read by reflection; if the field is renamed, GetField
            // returns null and GetValue throws.
            var menu = (ContextMenuStrip)typeof(AddablePropertyEditControlCollection).GetField("addMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row);
            Click(((ToolStripMenuItem)menu.Items[0]).DropDownItems, "点");
            var sets = manager.GetPropertySet();
            // The new set is assumed to be the last one GetPropertySet returns, with its position
            // as manager 0.
            var position = manager.GetPropertyManager(sets[sets.Length - 1])[0];
            // With linear keys of 0 at 0 s and 20 at 2 s, the point's X at 1 s is 10.
            position.Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(0, 0, 0)), PropertyInterpolationType.Linear));
            position.Add(new KeyFrame(2, new VertexProperty("位置", new Vertex(20, 0, 0)), PropertyInterpolationType.Linear));
        }

        // エフェクトが受け取った各点の X
        private float[] PointsAt(double time)
        {
            // The effect stores the points it receives in the static TestAddableEffect.Points, so
            // rendering is only needed for that and the image is disposed at once.
            composition.RenderingImage(time).Dispose();
            return Array.ConvertAll(TestAddableEffect.Points, p => ((TestPoint)p).Position.X);
        }

        // ファイルの選択ダイアログが開いたらファイル名を入れて決定する
        private void WithFile(ToolStripItemCollection items, string text)
        {
            // A Windows Forms timer only ticks while messages are pumped, which here is inside the
            // modal dialog that the click opens. It polls every 50 ms and acts on the first open
            // form that has an AcceptButton.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.AcceptButton == null)
                        continue;
                    timer.Stop();
                    foreach (Control c in form.Controls)
                    {
                        if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                            c.Text = file;
                    }
                    ((Button)form.AcceptButton).PerformClick();
                    break;
                }
            };
            timer.Start();
            // The click blocks until the dialog closes, so the timer has to be started before it.
            Click(items, text);
            timer.Dispose();
        }

        [Fact]
        public void SetsAddedFromTheRowsMenuReachTheEffectWithTheirValuesAndUndoRemovesOne()
        {
            Assert.Equal("点", row.LabelName);
            AddPoint();
            AddPoint();
            var second = manager.GetPropertyManager(manager.GetPropertySet()[1])[0];
            second.ClearKeyFrame();
            // The second set has no keys and a default X of 5, so at 1 s the effect gets 10 from
            // the first set and 5 from this one.
            second.DefaultProperty = new VertexProperty("位置", new Vertex(5, 0, 0));

            Assert.Equal(2, Rows<PropertyEditControlCollection>(row).Count);
            Assert.Equal(new[] { 10f, 5f }, PointsAt(1));

            // Undoing the newest entry has to take away the second set, so only the first set's 10
            // remains.
            history[history.Count - 1].Undo();
            Assert.Single(Rows<PropertyEditControlCollection>(row));
            Assert.Equal(new[] { 10f }, PointsAt(1));
        }

        [Fact]
        public void ANamedPresetsSetsComeBackInTheirOrderOnRedo()
        {
            var menu = (ContextMenuStrip)typeof(AddablePropertyEditControlCollection).GetField("addMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row);
            // Items[1] holds the named presets. The "横" preset adds two sets whose X at 1 s is 0
            // and 10, in that order.
            Click(((ToolStripMenuItem)menu.Items[1]).DropDownItems, "横");
            Assert.Equal(new[] { 0f, 10f }, PointsAt(1));

            history[history.Count - 1].Undo();
            // A single undo removes both sets of the preset, and the redo must bring them back in
            // their original order.
            Assert.Empty(manager.GetPropertySet());
            history[history.Count - 1].Redo();
            Assert.Equal(new[] { 0f, 10f }, PointsAt(1));
        }

        [Fact]
        public void APropertyPresetFileSavedFromASetLoadsItBackWithItsKeyFrames()
        {
            AddPoint();
            var set = Rows<PropertyEditControlCollection>(row)[0];
            // メニューを開いたセットの行 (Mono では Show だけでは SourceControl が付かない)
            typeof(AddablePropertyEditControlCollection).GetField("lastShowMenuControl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(row, set);

            // The save writes one set with its keys to the file, and the load adds it as a new
            // set, so both sets give 10 at 1 s.
            WithFile(set.ContextMenuStrip.Items, "プリセットとして保存(&S)");
            WithFile(row.ContextMenuStrip.Items, "プリセットを読み込み(&I)...");

            Assert.Equal(2, manager.GetPropertySet().Length);
            Assert.Equal(new[] { 10f, 10f }, PointsAt(1));
        }
    }
}
