/*
 * Drives a TimelinePanel for a composition holding one red 4x2 layer with a TestEffect, and checks
 * the ruler, keyframe double-clicks, effect renaming from the context menu, history entries and
 * the name column header. Mouse input is sent by invoking the protected Control handlers through
 * reflection. Every HistoryRequest from the panel is collected in history, so a test can undo and
 * redo the latest entry. The plugins collection keeps these tests apart from ProjectTests, which
 * change the same plugins folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Plugin.Property;
using NiVE2.Utils.History;
using Xunit;

namespace NiVE2.Tests
{
    [Collection("plugins")]
    public class TimelineControlTests : IDisposable
    {
        private readonly List<IHistory> history = new List<IHistory>();
        private readonly ICompositionProperty composition;
        private readonly ILayerProperty layer;
        private readonly TimelinePanel panel;

        public TimelineControlTests()
        {
            // TestRenderer and TestEffect must be registered before the composition and the effect
            // are created.
            TestProject.InstallPlugins();

            var project = new Project();
            var input = TestProject.AddComposition(project, "comp");
            composition = input.Composition;
            var red = new ColorImageInput(Color.Red, new Size(4, 2));
            red.Initialize();
            layer = composition.AddLayer(red, "赤");
            layer.AddEffect(typeof(TestEffect));

            panel = new TimelinePanel(composition);
            panel.HistoryRequest += (s, e) => history.Add(e.History);
        }

        public void Dispose()
        {
            panel.Dispose();
            TestProject.RemovePlugins();
        }

        private static void Fire(Control control, string method, MouseButtons button, int x, int y)
        {
            // The handlers are protected, so they are called directly with a single-click event at
            // the given point.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        // 目盛りの x の位置: 目盛りの左端 (レイヤー一覧の区切りの右) + 余白8 + フレーム × 1フレームの画素数
        private int RulerX(int frame)
        {
            var su = panel.ScalableControlRenderer;
            return panel.Collection.SplitterDistance + 1 + 8 + (int)Math.Round(su.FramePerPixel * frame) - su.Position;
        }

        [Fact]
        public void ClickingAndDraggingOnTheRulerMovesTheCurrentTimeToTheFrameUnderTheMouse()
        {
            // Each panel can be found again by its composition's ItemCode.
            Assert.Same(panel, TimelinePanel.GetPanel(composition.ItemCode));
            var su = panel.ScalableControlRenderer;

            // One pixel right of frame 12 still selects that frame; at 10 fps its time is 12 / 10
            // = 1.2.
            Fire(panel, "OnMouseDown", MouseButtons.Left, RulerX(12) + 1, 5);
            Assert.Equal(1.2, su.FrameCursor, 4);
            // While the button is held, moving even below the ruler (y 60) keeps setting the time:
            // frame 30 gives 3.0.
            Fire(panel, "OnMouseMove", MouseButtons.Left, RulerX(30), 60);
            Assert.Equal(3.0, su.FrameCursor, 4);
            Fire(panel, "OnMouseUp", MouseButtons.Left, RulerX(30), 60);

            // 離したあとの移動では動かず、左の列 (スイッチの並び) のクリックでも動かない
            Fire(panel, "OnMouseMove", MouseButtons.None, RulerX(5), 5);
            Fire(panel, "OnMouseDown", MouseButtons.Left, 3, 5);
            Assert.Equal(3.0, su.FrameCursor, 4);

            // コンポジションの終わりより後ろは最後のフレーム
            Fire(panel, "OnMouseDown", MouseButtons.Left, panel.Width - 18, 5);
            Assert.Equal(3.9, su.FrameCursor, 4);
        }

        [Fact]
        public void DoubleClickingAPropertyRowAddsAKeyFrameAtThatFrameAndItsHistoryRemovesIt()
        {
            // The position row is taken from the layer's first property collection.
            var transform = panel.Collection.FindLayer(layer.ItemCode).LayerPropertyControl.Collections[0];
            var position = Array.Find(transform.GetContainer(), c => c.PropertyName == "位置");
            // Row coordinates start right of the splitter, so SplitterDistance + 1 is subtracted
            // from the ruler position.
            int x = RulerX(15) - panel.Collection.SplitterDistance - 1;

            position.FireMouseDoubleClick(new Point(x, 5), MouseButtons.Left, null);
            Assert.Equal(1, position.PropertyEditControl.Manager.Count);
            // Key times are relative to the layer's Position, so frame 15, at time 1.5, becomes
            // 1.5 - Position.
            Assert.Equal(1.5 - layer.Position, position.PropertyEditControl.Manager[0].Time, 4);

            // Undo and Redo of the latest history entry remove the key and then restore it.
            history[history.Count - 1].Undo();
            Assert.Equal(0, position.PropertyEditControl.Manager.Count);
            history[history.Count - 1].Redo();
            Assert.Equal(1, position.PropertyEditControl.Manager.Count);

            // キーフレームの上のダブルクリックは削除
            position.FireMouseDoubleClick(new Point(x, 5), MouseButtons.Left, null);
            Assert.Equal(0, position.PropertyEditControl.Manager.Count);
        }

        [Fact]
        public void RenamingAnEffectFromItsMenuChangesTheNameAndTheHistoryRestoresIt()
        {
            var effect = layer.GetEffectProperty()[0];
            var effects = panel.Collection.FindLayer(layer.ItemCode).EffectCollection;
            var effectControl = effects.FindEffect(effect.ItemCode);
            var menu = effectControl.Control.ContextMenuStrip;
            // メニューを右クリックで開いたエフェクト (Mono では Show だけでは SourceControl が付かない)
            typeof(EffectCollection).GetField("lastShowMenuControl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(effects, effectControl);

            // 名前の入力ダイアログが開いたら、名前を入れて OK で閉じる
            string opened = null;
            // The rename dialog is modal, so a timer polls the open forms while PerformClick
            // waits; the timer still ticks because the modal dialog pumps messages.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                NameWindow window = null;
                foreach (Form form in Application.OpenForms)
                    window = window ?? form as NameWindow;
                if (window != null)
                {
                    // The timer is stopped first so a later tick cannot touch another dialog.
                    timer.Stop();
                    opened = window.NameText;
                    window.NameText = "ぼかし";
                    // Setting DialogResult closes the modal dialog and lets PerformClick return.
                    window.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            foreach (ToolStripItem item in menu.Items)
            {
                if (item.Text == "エフェクトのリネーム(&N)...")
                    item.PerformClick();
            }
            timer.Dispose();

            // The dialog opened with the effect's current name, which is its plug-in name.
            Assert.Equal("テスト", opened);
            Assert.Equal("ぼかし", effect.ItemName);
            history[history.Count - 1].Undo();
            Assert.Equal("テスト", effect.ItemName);
            history[history.Count - 1].Redo();
            // Redo also updates the name shown by the effect's control.
            Assert.Equal("ぼかし", effectControl.ItemName);
        }

        [Fact]
        public void OneEditInTheEffectControlWindowGivesOneEntryAndMovingBackRestoresTheValueAddingNone()
        {
            var effect = layer.GetEffectProperty()[0];
            using (var historyWindow = new HistoryWindow())
            using (var effectWindow = new EffectEditWindow())
            {
                // Form1 と同じく、タイムラインとエフェクトコントロールの履歴をヒストリーに積む
                EventHandler<HistoryEventArgs> add = (s, e) => historyWindow.AddHistory(e.History, e.Message);
                panel.HistoryRequest += add;
                effectWindow.HistoryRequest += add;
                // A first no-op entry stands for the new project, so a single edit brings the list
                // to two entries.
                historyWindow.AddHistory(HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => { }), null, null), HistoryMessage.NewProject);
                var linked = panel.Collection.FindLayer(layer.ItemCode).EffectCollection.GetLinkedCollection();
                effectWindow.SetCollection(linked);
                var entries = ((ListBox)historyWindow.Controls[0]).Items;

                // This is the first property of TestEffect; its X box is typed into below.
                var gain = ((PropertyEditControlCollection)linked.FindEffect(effect.ItemCode).Control).GetContainer()[0].PropertyEditControl;
                PropertyEditControlTests.Type((TextBox)gain.Controls[0], "7");
                Assert.Equal(2, entries.Count);

                historyWindow.Undo();
                Assert.Equal(0, ((VertexProperty)effect.GetPropertyManager()[0].DefaultProperty).VertexValue.X);
                // Undo only moves back through the list and adds no entry of its own.
                Assert.Equal(2, entries.Count);
                historyWindow.Redo();
                Assert.Equal(7, ((VertexProperty)effect.GetPropertyManager()[0].DefaultProperty).VertexValue.X);
            }
        }

        // レイヤーのコントロールが描く画素
        private static string Pixels(Control control)
        {
            // Draws the control into a bitmap and joins every pixel's ARGB value, so two drawings
            // can be compared as strings.
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                var pixels = new System.Text.StringBuilder();
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        pixels.Append(bitmap.GetPixel(x, y).ToArgb()).Append(',');
                return pixels.ToString();
            }
        }

        [Fact]
        public void ARenamedLayerIsShownOnceTheNameColumnHeaderSwitchesToLayerNamesAndItsSourceNameAfterTheNextClick()
        {
            var control = panel.Collection.FindLayer(layer.ItemCode);
            string source = Pixels(control);
            layer.ItemName = "青い四角";
            // Renaming changes nothing visible while the column shows source names.
            Assert.Equal(source, Pixels(control));

            // 見出し「ソース名」をクリックするとレイヤー名、もう一度でソース名
            Fire(panel, "OnMouseDown", MouseButtons.Left, 110, 8);
            Assert.NotEqual(source, Pixels(control));
            Fire(panel, "OnMouseDown", MouseButtons.Left, 110, 8);
            Assert.Equal(source, Pixels(control));
        }
    }
}
