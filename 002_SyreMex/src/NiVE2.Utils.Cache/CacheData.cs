/*
 * Wraps one cached image for the shared cache manager: construction registers it, LockData asks
 * the manager to pin it, and Delete disposes the image once and unregisters it. Size keeps its
 * value after deletion, so OnMemory tells whether the entry still counts.
 */
using NiVE2.Drawing;

namespace NiVE2.Utils.Cache
{
    /// <summary>
    /// キャッシュする1フレームの画像
    /// </summary>
    class CacheData
    {
        private NBitmap data;
        private long size;
        private bool suppressDelete = false;

        /// <summary>
        /// 画像をキャッシュします
        /// </summary>
        /// <param name="data">キャッシュする画像</param>
        public CacheData(NBitmap data)
        {
            this.data = data;
            // Four bytes per pixel, computed in long so that large frames can't overflow int; 1920
            // x 1080 gives 8,294,400.
            this.size = (long)data.Width * data.Height * 4;
            CacheManager.Manager.Add(this);
        }

        /// <summary>
        /// キャッシュしている画像 (解放されている場合は null)
        /// </summary>
        public object Data
        {
            get { return data; }
        }

        /// <summary>
        /// キャッシュを消すときに、強制しない限り残すかどうか
        /// </summary>
        public bool SuppressDelete
        {
            get { return suppressDelete; }
            set { suppressDelete = value; }
        }

        /// <summary>
        /// データの大きさ (バイト)
        /// </summary>
        internal long Size
        {
            get { return size; }
        }

        /// <summary>
        /// データがメモリ上にあるかどうか
        /// </summary>
        internal bool OnMemory
        {
            get { return data != null; }
        }

        /// <summary>
        /// データを固定し、メモリが足りなくなっても解放されないようにします
        /// </summary>
        public void LockData()
        {
            CacheManager.Manager.Lock(this);
        }

        /// <summary>
        /// データを解放します
        /// </summary>
        internal void Delete()
        {
            // Repeated calls do nothing after the first, so the manager's Remove runs at most once
            // per entry.
            if (data != null)
            {
                data.Dispose();
                data = null;
                CacheManager.Manager.Remove(this);
            }
        }
    }
}
