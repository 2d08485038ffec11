/*
 * Keeps a running byte total of cached data in memory, through one shared instance, and a list of
 * unpinned entries in the order they were added. Add counts an entry's Size and appends it. Lock
 * takes the entry off the list, but its bytes stay counted. Remove both uncounts and unlists it.
 * OverMemory frees the oldest unpinned entries by calling Delete until the total drops below the
 * limit or nothing unpinned is left. Every member works under the same lock.
 */
using System.Collections.Generic;

namespace NiVE2.Utils.Cache
{
    /// <summary>
    /// メモリ上にあるキャッシュデータの大きさを管理します
    /// </summary>
    /// <remarks>
    /// 固定されていないデータは、メモリが上限を超えたときに古いものから解放されます。
    /// </remarks>
    class CacheManager
    {
        /// <summary>
        /// キャッシュに使えるメモリの上限 (32bit プロセスの 2GB の空間に収まる大きさ)
        /// </summary>
        private const long MemoryLimit = 0x60000000L;

        /// <summary>
        /// Created once when the type is initialized; with the private constructor, this is the
        /// only instance.
        /// </summary>
        private static readonly CacheManager manager = new CacheManager();

        private readonly object sync = new object();
        private readonly List<CacheData> unlocked = new List<CacheData>();
        private long onMemoryDataSize = 0;

        private CacheManager()
        {
        }

        /// <summary>
        /// キャッシュマネージャ
        /// </summary>
        public static CacheManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// キャッシュがメモリの上限を超えているかどうか
        /// (超えている場合は、先に固定されていないデータを古い順に解放します)
        /// </summary>
        public bool OverMemory
        {
            get
            {
                lock (sync)
                {
                    // Index 0 is always the earliest entry still unpinned. A Remove called back
                    // from Delete on this thread can enter sync again, because a C# lock is
                    // re-entrant.
                    while (onMemoryDataSize >= MemoryLimit && unlocked.Count > 0)
                    {
                        unlocked[0].Delete();
                    }
                    // Still true after freeing only when pinned data alone reaches the limit.
                    return onMemoryDataSize >= MemoryLimit;
                }
            }
        }

        /// <summary>
        /// メモリ上に作成されたデータを登録します
        /// </summary>
        internal void Add(CacheData data)
        {
            lock (sync)
            {
                // Size is read here and again in Remove, so the total stays right only if Size
                // does not change in between.
                onMemoryDataSize += data.Size;
                unlocked.Add(data);
            }
        }

        /// <summary>
        /// データを固定し、解放の対象から外します
        /// </summary>
        internal void Lock(CacheData data)
        {
            lock (sync)
            {
                // Pinned data still counts toward the limit but is never chosen for freeing;
                // List.Remove does nothing if the entry is absent.
                unlocked.Remove(data);
            }
        }

        /// <summary>
        /// 解放されたデータの登録を外します
        /// </summary>
        internal void Remove(CacheData data)
        {
            lock (sync)
            {
                // Works for pinned and unpinned data alike, since List.Remove just returns false
                // when the entry is already off the list.
                onMemoryDataSize -= data.Size;
                unlocked.Remove(data);
            }
        }
    }
}
