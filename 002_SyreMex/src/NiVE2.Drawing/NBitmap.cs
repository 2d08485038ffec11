/*
 * Holds an image as one flat BGRA byte array of width*height*4 bytes, with rows stored top to
 * bottom and no padding between them. GetData returns that same array, so callers edit pixels in
 * place. Copy duplicates the array, and ToBitmap copies it row by row into a GDI+ bitmap. Dispose
 * drops the array, after which GetData returns null and Copy and ToBitmap throw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NiVE2.Drawing
{
    /// <summary>
    /// レンダラ・エフェクト・プレビューの間で受け渡す画像
    /// </summary>
    /// <remarks>
    /// 画素は左上から1行ずつ、1画素4バイト（B, G, R, A の順）で並びます。
    /// </remarks>
    public class NBitmap : IDisposable
    {
        private int width;
        private int height;
        private byte[] data;

        /// <summary>
        /// 透明な画像を作成します
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public NBitmap(int width, int height)
        {
            this.width = width;
            this.height = height;
            // A new array is zero-filled, so every pixel starts with alpha 0, which is fully
            // transparent.
            this.data = new byte[width * height * 4];
        }

        /// <summary>
        /// 幅
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// 画素データ（BGRA）を取得します。書き換えると画像に反映されます。
        /// </summary>
        public byte[] GetData()
        {
            return data;
        }

        /// <summary>
        /// 画像の複製を作成します
        /// </summary>
        public NBitmap Copy()
        {
            NBitmap copy = new NBitmap(width, height);
            // Both arrays have the same length because the copy is built with the same width and
            // height.
            Buffer.BlockCopy(data, 0, copy.data, 0, data.Length);
            return copy;
        }

        /// <summary>
        /// 32bitARGBのBitmapに変換します
        /// </summary>
        public Bitmap ToBitmap()
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            // On little-endian machines Format32bppArgb stores each pixel as B, G, R, A in memory,
            // which matches this array, so rows can be copied without conversion.
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    // Each row is copied on its own because Stride can be larger than width*4. For
                    // example, with width 10, row 3 starts at byte 120 of the array and at Scan0 +
                    // 3*Stride in the bitmap.
                    Marshal.Copy(data, y * width * 4, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), width * 4);
                }
            }
            finally
            {
                // Unlocking in finally releases the bitmap even if a row copy throws.
                bmp.UnlockBits(bd);
            }
            return bmp;
        }

        /// <summary>
        /// 画素データを解放します
        /// </summary>
        public void Dispose()
        {
            // Only the reference is dropped and the garbage collector frees the memory; Width and
            // Height keep their values.
            data = null;
        }
    }
}
