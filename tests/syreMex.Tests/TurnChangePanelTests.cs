/*
 * Tests that TurnChangePanel moves an item up one turn only after it is registered with
 * SelectedAdd. They also check that the history the panel hands out through HistoryRequest can
 * undo and redo that move.
 */
using System.Windows.Forms;
using syreMex.History;
using Xunit;

namespace syreMex.Tests
{
    public class TurnChangePanelTests
    {
        /// <summary>
        /// Minimal control for feeding the panel, with a fixed height of 20 and turn order set by
        /// the constructor.
        /// </summary>
        private class Row : Control, ITurnChangeable
        {
            public Row(string name, int turn) { ItemName = name; Turn = turn; Height = 20; }
            public int Turn { get; set; }
            public int RestoreHeight { get { return 20; } }
            public bool Selected { get; set; }
            public bool Shy { get { return false; } }
            public string ItemName { get; private set; }
        }

        [Fact]
        public void TurnUpMovesTheSelectedItemAndItsHistoryPutsItBack()
        {
            TurnChangePanel panel = new TurnChangePanel();
            Row a = new Row("a", 0), b = new Row("b", 1), c = new Row("c", 2);
            panel.AddRange(new ITurnChangeable[] { a, b, c });
            IHistory history = null;
            // The history object is only reachable through this event, so it must be captured
            // before TurnUp runs.
            panel.HistoryRequest += (s, e) => history = e.History;

            panel.SelectedAdd(c.Turn, c);
            panel.TurnUp(c);

            // c trades places with b, going from turn 2 to 1 while b goes from 1 to 2.
            Assert.Equal(new[] { 0, 2, 1 }, new[] { a.Turn, b.Turn, c.Turn });
            Assert.Same(c, panel[1]);
            history.Undo();
            Assert.Equal(new[] { 0, 1, 2 }, new[] { a.Turn, b.Turn, c.Turn });
            history.Redo();
            Assert.Equal(1, c.Turn);
        }

        [Fact]
        public void AnUnselectedItemDoesNotMove()
        {
            TurnChangePanel panel = new TurnChangePanel();
            Row a = new Row("a", 0), b = new Row("b", 1);
            panel.AddRange(new ITurnChangeable[] { a, b });

            // b was never passed to SelectedAdd, so TurnUp leaves its turn at 1.
            panel.TurnUp(b);

            Assert.Equal(1, b.Turn);
        }
    }
}
