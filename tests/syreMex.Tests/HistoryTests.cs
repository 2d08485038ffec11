/*
 * Tests HistoryFactory and IndexSortedList. MakeSingle calls one delegate with either the undo or
 * the redo argument array. MakeDual has separate undo and redo delegates, whose signatures may
 * differ, and can wrap other histories. Empty and disposed histories must do nothing.
 * IndexSortedList keeps its values in key order and raises RequestRefresh on a key collision, so
 * that its owner can renumber the keys.
 */
using System.Collections.Generic;
using System.Drawing;
using syreMex.History;
using Xunit;

namespace syreMex.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void MakeSingleCallsTheOneDelegateWithTheUndoOrRedoArguments()
        {
            List<string> calls = new List<string>();
            // Argument arrays map to the delegate's parameters by position: undo passes ("a",
            // false) and redo passes ("a", true).
            IHistory history = HistoryFactory.MakeSingle(
                new syreMex.History.Action<string, bool>((name, value) => calls.Add(name + "=" + value)),
                new object[] { "a", false }, new object[] { "a", true }, HistoryType.CheckBoxType).History;

            history.Undo();
            history.Redo();

            Assert.Equal(HistoryType.CheckBoxType, history.Type);
            Assert.Equal(new[] { "a=False", "a=True" }, calls.ToArray());
        }

        [Fact]
        public void MakeDualUndoesAndRedoesWithSeparateDelegatesAndWrapsOtherHistories()
        {
            // Form1 のプロジェクト設定の変更と同じ形: 戻すときは Action、やり直すときは Func
            Size size = new Size(640, 480);
            // The inner history sets size to 640x480 on undo and to 320x240 on redo.
            IHistory inner = HistoryFactory.MakeSingle(new System.Action<Size>(s => size = s),
                new object[] { new Size(640, 480) }, new object[] { new Size(320, 240) }).History;
            // The undo delegate takes four arguments and undoes the histories in its fourth one.
            // The redo delegate takes seven, sets the size directly and returns an empty array.
            IHistory history = HistoryFactory.MakeDual(
                new syreMex.History.Action<Size, double, int, IHistory[]>((s, rate, time, inners) => { foreach (IHistory h in inners) h.Undo(); }),
                new syreMex.History.Func<Size, double, int, string, string, bool, bool, IHistory[]>((s, rate, time, path, name, startup, unredo) => { size = s; return new IHistory[0]; }),
                new object[] { size, 30.0, 10, new IHistory[] { inner } },
                new object[] { new Size(320, 240), 30.0, 10, "", "", false, true }).History;

            history.Redo();
            Assert.Equal(new Size(320, 240), size);
            // The undo delegate never sets size itself, so 640x480 can only come from the inner
            // history's Undo.
            history.Undo();
            Assert.Equal(new Size(640, 480), size);

            // InputMaterial のように、別のヒストリを戻す・やり直すヒストリで包む
            HistoryRange range = HistoryFactory.MakeDual(new System.Action<IHistory>(h => h.Undo()), new System.Action<IHistory>(h => h.Redo()),
                new object[] { inner }, new object[] { inner }, HistoryType.TextMaterialData);
            // Redoing the range calls inner.Redo, which sets the size back to 320x240.
            range.History.Redo();
            Assert.Equal(new Size(320, 240), size);
            Assert.Same(range, range.History);
        }

        [Fact]
        public void AnEmptyOrDisposedHistoryDoesNothing()
        {
            int count = 0;
            // A history built from null has type NewOpen, and its Undo and Redo do nothing.
            IHistory open = HistoryFactory.MakeSingle(null).History;
            open.Undo();
            open.Redo();
            Assert.Equal(HistoryType.NewOpen, open.Type);

            IHistory history = HistoryFactory.MakeSingle(new System.Action<int>(n => count += n), new object[] { 1 }, new object[] { 1 });
            // Once disposed, Undo no longer calls the delegate, so count stays 0.
            history.Dispose();
            history.Undo();
            Assert.Equal(0, count);
        }

        [Fact]
        public void IndexSortedListKeepsValuesInKeyOrderAndAsksForNewKeysOnACollision()
        {
            IndexSortedList<int, string> list = new IndexSortedList<int, string>();
            list.Add(5, "e");
            list.Add(1, "a");
            list.Add(3, "c");
            Assert.Equal(new[] { "a", "c", "e" }, new List<string>(list.Values).ToArray());
            // "e" is both the first value added and the one under the largest key, 5, so this
            // check does not tell which of the two Oldest follows.
            Assert.Equal("e", list.Oldest);
            // The index is the position in key order, so "c" (key 3) is at 1.
            Assert.Equal(1, list.IndexOfValue("c"));

            // キー 3 が別の値に使われている: 持ち主がキーを振り直す
            list.RequestRefresh += (s, e) =>
            {
                // The handler renumbers the current values in order as 0, 10, 20.
                string[] values = new List<string>(list.Values).ToArray();
                list.Clear();
                for (int i = 0; i < values.Length; i++) list.Add(i * 10, values[i]);
            };
            // Key 3 belongs to "c", so the refresh first gives a=0, c=10, e=20, and "b" at key 3
            // then sorts between a and c.
            list.Add(3, "b");
            Assert.Equal(new[] { "a", "b", "c", "e" }, new List<string>(list.Values).ToArray());
            // After the renumbering "e" is under key 20, so removing 20 drops it, while key 99 was
            // never used.
            Assert.True(list.Remove(20));
            Assert.False(list.ContainsValue("e"));
            Assert.False(list.Remove(99));
        }
    }
}
