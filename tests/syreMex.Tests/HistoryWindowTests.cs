/*
 * Drives a HistoryWindow with dual histories that append "u" or "r" plus a step number to the
 * calls list. Each test first adds an empty base entry and then three steps. It undoes and redoes
 * through the window's methods or by clicking entries, and compares the recorded order. The last
 * test checks the label a HistoryElement shows for a track move.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using syreMex.History;
using Xunit;

namespace syreMex.Tests
{
    public class HistoryWindowTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty list.
        /// </summary>
        private readonly List<string> calls = new List<string>();

        private IHistory Step(int n)
        {
            // The argument arrays are null because these delegates take no parameters.
            return HistoryFactory.MakeDual(new System.Action(() => calls.Add("u" + n)), new System.Action(() => calls.Add("r" + n)), null, null, HistoryType.MoveTimeline).History;
        }

        [Fact]
        public void UndoesAndRedoesInOrderAndANewStepDropsWhatCouldBeRedone()
        {
            using (HistoryWindow window = new HistoryWindow())
            {
                int done = 0;
                window.DoHistory += delegate { done++; };
                // Form1 starts every project with an empty 新規/開く entry
                window.AddHistory(HistoryFactory.MakeSingle(null).History);
                for (int i = 1; i <= 3; i++) window.AddHistory(Step(i));

                // Trace: from step 3, undo gives u3 and u2, and redo gives r2. Adding step 4 drops
                // step 3, so the next Redo has nothing to do. The four undos give u4, u2 and u1,
                // and the last one meets only the base entry. The eight calls give six recorded
                // steps and six DoHistory events.
                window.Undo();
                window.Undo();
                window.Redo();
                window.AddHistory(Step(4));
                window.Redo();
                for (int i = 0; i < 4; i++) window.Undo();

                Assert.Equal(new[] { "u3", "u2", "r2", "u4", "u2", "u1" }, calls.ToArray());
                Assert.Equal(6, done);
            }
        }

        [Fact]
        public void ClickingAnEntryUndoesOrRedoesUpToIt()
        {
            using (HistoryWindow window = new HistoryWindow())
            {
                window.AddHistory(HistoryFactory.MakeSingle(null).History);
                for (int i = 1; i <= 3; i++) window.AddHistory(Step(i));
                List<Control> entries = new List<Control>();
                // Inserting at index 0 reverses the child order, so entries[i] is the i-th entry
                // added, with the base entry at 0.
                foreach (Control c in window.Controls[0].Controls) entries.Insert(0, c);
                // OnClick is protected, so it is called through reflection to simulate a click.
                MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);

                // Clicking entry 1 from step 3 undoes 3 then 2; clicking entry 3 then redoes 2
                // then 3.
                click.Invoke(entries[1], new object[] { EventArgs.Empty });
                click.Invoke(entries[3], new object[] { EventArgs.Empty });

                Assert.Equal(new[] { "u3", "u2", "r2", "r3" }, calls.ToArray());
            }
        }

        [Fact]
        public void NamesTheTimelinesTrackEntries()
        {
            // TimelineTrackCollection の上に移動/下に移動/ドラッグは Timeline_TrackMove を積む
            using (HistoryElement element = new HistoryElement(HistoryFactory.MakeDual(new System.Action(() => { }), new System.Action(() => { }), null, null, HistoryType.Timeline_TrackMove).History, new TrashCan()))
            {
                // The element's first child shows the text for the history's type.
                Assert.Equal("トラックの順番の変更", element.Controls[0].Text);
            }
        }
    }
}
