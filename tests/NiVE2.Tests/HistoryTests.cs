/*
 * Checks that HistoryFactory's entries call their delegates with the argument arrays given for
 * undo and for redo. It covers three forms: two delegates, one delegate, and a parameterless
 * delegate with null arguments.
 */
using System.Collections.Generic;
using NiVE2.Utils.History;
using NiVE2.Utils.Undo;
using Xunit;

namespace NiVE2.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void DualHistoryCallsEachDelegateWithItsOwnArguments()
        {
            // キーフレーム削除の履歴と同じ形: 元に戻す = 追加、やり直す = 削除
            var keys = new List<double> { 1.0, 2.0 };
            keys.Remove(2.0);
            System.Action<List<double>, double> add = (list, t) => list.Add(t);
            NiVE2.Utils.Action<List<double>, double> remove = (list, t) => list.Remove(t);

            // The first delegate with the first arguments undoes by re-adding 2.0, and the second
            // with the second arguments redoes by removing it; System.Action and
            // NiVE2.Utils.Action are both accepted.
            IUndoData data = HistoryFactory.MakeDual(add, remove, new object[] { keys, 2.0 }, new object[] { keys, 2.0 });
            var e = new HistoryEventArgs(data, HistoryMessage.RemoveKeyFrame);

            e.History.Undo();
            Assert.Equal(new[] { 1.0, 2.0 }, keys);
            e.History.Redo();
            Assert.Equal(new[] { 1.0 }, keys);
            e.History.Undo();
            Assert.Equal(new[] { 1.0, 2.0 }, keys);
        }

        [Fact]
        public void SingleHistoryCallsOneDelegateWithOldThenNewValues()
        {
            var rate = new double[] { 0.5 };
            NiVE2.Utils.Action<double[], double> set = (r, v) => r[0] = v;

            // A single delegate takes the first array on undo and the second on redo: 1.0 is the
            // old rate and 0.5 the current one.
            IHistory h = HistoryFactory.MakeSingle(set, new object[] { rate, 1.0 }, new object[] { rate, 0.5 });

            h.Undo();
            Assert.Equal(1.0, rate[0]);
            h.Redo();
            Assert.Equal(0.5, rate[0]);
        }

        [Fact]
        public void HistoryWithoutArgumentsCallsAParameterlessDelegate()
        {
            // Form1が「新規プロジェクト」の履歴に使う形
            int calls = 0;
            IHistory h = HistoryFactory.MakeSingle(new NiVE2.Utils.Action(() => calls++), null, null);

            h.Undo();
            h.Redo();
            // Each Undo and each Redo calls the delegate once.
            Assert.Equal(2, calls);
        }
    }
}
