/*
 * Keeps an ordered list of cache entries, sums the bytes still in memory and deletes entries in
 * bulk. Dispose is ClearCache with force set, after which Disposed reports true.
 */
using System;
using System.Collections.Generic;

namespace NiVE2.Utils.Cache
{
    /// <summary>
    /// キャッシュした画像の並び (RAM プレビューのフレーム)
    /// </summary>
    class CacheDataList : IDisposable
    {
        private List<CacheData> list = new List<CacheData>();
        private bool disposed = false;

        /// <summary>
        /// 指定した位置のキャッシュ
        /// </summary>
        public CacheData this[int index]
        {
            get { return list[index]; }
        }

        /// <summary>
        /// キャッシュの数
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// メモリ上にあるデータの大きさの合計 (バイト)
        /// </summary>
        public long OnMemoryDataSize
        {
            get
            {
                long size = 0;
                // Entries already deleted report OnMemory as false and add nothing, so the total
                // drops as images are freed even while such entries stay in the list.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].OnMemory)
                    {
                        size += list[i].Size;
                    }
                }
                return size;
            }
        }

        /// <summary>
        /// 破棄されているかどうか
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// キャッシュを末尾に追加します
        /// </summary>
        public void AddCache(CacheData data)
        {
            // No duplicate check is made: an entry added twice is counted twice in
            // OnMemoryDataSize, while calling Delete on it a second time does nothing.
            list.Add(data);
        }

        /// <summary>
        /// キャッシュを消し、データを解放します
        /// </summary>
        /// <param name="force">SuppressDelete が設定されたキャッシュも消すかどうか</param>
        public void ClearCache(bool force)
        {
            // Kept entries are copied in order into a new list that replaces the old one, so
            // indices shift. With three entries and only the middle one suppressed, a clear
            // without force leaves Count 1, with that entry at index 0.
            List<CacheData> rest = new List<CacheData>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].SuppressDelete && !force)
                {
                    rest.Add(list[i]);
                }
                else
                {
                    list[i].Delete();
                }
            }
            list = rest;
        }

        /// <summary>
        /// すべてのキャッシュを消して破棄します
        /// </summary>
        public void Dispose()
        {
            ClearCache(true);
            disposed = true;
        }
    }
}
