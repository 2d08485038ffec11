/*
 * Checks how a cache list counts the frames and bytes it holds in memory, that clearing spares
 * frames marked SuppressDelete unless the clear is forced, and that disposing the list releases
 * all of them.
 */
using NiVE2.Drawing;
using NiVE2.Utils.Cache;
using Xunit;

namespace NiVE2.Tests
{
    public class CacheTests
    {
        [Fact]
        public void ListCountsFramesOnMemoryAndClearKeepsSuppressedUnlessForced()
        {
            // RAM プレビューと同じ手順: 作成 → LockData → SuppressDelete → AddCache
            var list = new CacheDataList();
            var kept = new NBitmap(4, 2);
            var a = new CacheData(kept);
            a.LockData();
            a.SuppressDelete = true;
            list.AddCache(a);
            var dropped = new NBitmap(3, 3);
            var b = new CacheData(dropped);
            b.LockData();
            list.AddCache(b);

            Assert.Equal(2, list.Count);
            // At 4 bytes per pixel, the sizes are 4×2×4 = 32 plus 3×3×4 = 36, a total of 68.
            Assert.Equal(4 * 2 * 4 + 3 * 3 * 4, list.OnMemoryDataSize);
            Assert.Same(kept, list[0].Data);

            // An unforced clear drops only the unsuppressed frame and frees its bitmap data, so
            // the kept frame's 32 bytes remain.
            list.ClearCache(false);
            Assert.Equal(1, list.Count);
            Assert.Same(a, list[0]);
            Assert.Null(b.Data);
            Assert.Null(dropped.GetData());
            Assert.Equal(4 * 2 * 4, list.OnMemoryDataSize);

            // Forcing the clear also removes and frees the suppressed frame.
            list.ClearCache(true);
            Assert.Equal(0, list.Count);
            Assert.Null(kept.GetData());
            Assert.Equal(0, list.OnMemoryDataSize);
        }

        [Fact]
        public void DisposeReleasesEveryFrame()
        {
            var list = new CacheDataList();
            var frame = new NBitmap(2, 2);
            var data = new CacheData(frame);
            // This frame is suppressed and never locked, yet Dispose still frees it.
            data.SuppressDelete = true;
            list.AddCache(data);

            Assert.False(list.Disposed);
            list.Dispose();
            Assert.True(list.Disposed);
            Assert.Equal(0, list.Count);
            Assert.Null(frame.GetData());
        }
    }
}
