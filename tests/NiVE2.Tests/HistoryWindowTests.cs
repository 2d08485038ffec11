/*
 * Feeds history entries that log their calls to a HistoryWindow. It checks which undo and redo
 * calls reach the entries, in what order, and how many times DoHistory fires.
 */
using System.Collections.Generic;
using NiVE2.Utils.History;
using Xunit;

namespace NiVE2.Tests
{
    public class HistoryWindowTests
    {
        private static IHistory Step(List<string> log, string name)
        {
            System.Action<string> action = s => log.Add(s);
            // One delegate logs "undo name" on undo and "redo name" on redo.
            return HistoryFactory.MakeSingle(action, new object[] { "undo " + name }, new object[] { "redo " + name });
        }

        [Fact]
        public void UndoesBackToTheFirstEntryAndRedoesInOrder()
        {
            var log = new List<string>();
            int done = 0;
            using (var history = new HistoryWindow())
            {
                history.DoHistory += (s, e) => done++;
                history.AddHistory(Step(log, "new"), HistoryMessage.NewProject);
                history.AddHistory(Step(log, "a"), HistoryMessage.AddLayer);
                history.AddHistory(Step(log, "b"), HistoryMessage.AddEffect);

                history.Undo();
                history.Undo();
                // The third Undo stops at the new-project entry without undoing it, and the third
                // Redo finds nothing left to redo.
                history.Undo();
                history.Redo();
                history.Redo();
                history.Redo();
            }
            Assert.Equal(new[] { "undo b", "undo a", "redo a", "redo b" }, log);
            // DoHistory fires once for each step actually applied, not for the two calls that did
            // nothing.
            Assert.Equal(4, done);
        }

        [Fact]
        public void AddingAfterUndoDropsTheUndoneEntries()
        {
            var log = new List<string>();
            using (var history = new HistoryWindow())
            {
                history.AddHistory(Step(log, "new"), HistoryMessage.NewProject);
                history.AddHistory(Step(log, "a"), HistoryMessage.AddLayer);
                history.Undo();
                // Adding c after undoing a discards a. The following Redo therefore does nothing,
                // the next Undo undoes c, and the last one stops at the first entry.
                history.AddHistory(Step(log, "c"), HistoryMessage.AddItem);
                history.Redo();
                history.Undo();
                history.Undo();
            }
            Assert.Equal(new[] { "undo a", "undo c" }, log);
        }
    }
}
