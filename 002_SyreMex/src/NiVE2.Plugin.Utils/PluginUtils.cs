/*
 * Serializes a WAVEFORMATEX plus any trailing extra bytes read from unmanaged memory. The result
 * is either the format alone or the format wrapped in a RIFF/WAVE header that stops after the data
 * chunk's size, so the caller appends the samples itself.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NiVE2.Utils;

namespace NiVE2.Plugin.Utils
{
    /// <summary>
    /// プラグインとホストで使う補助機能
    /// </summary>
    static class PluginUtils
    {
        /// <summary>
        /// 音声の形式を表すバイト列を作成します
        /// </summary>
        /// <param name="format">音声の形式</param>
        /// <param name="extraData">形式の追加情報 (cbSize バイト) の位置 (ない場合は IntPtr.Zero)</param>
        /// <param name="dataSize">続く音声データのバイト数</param>
        /// <param name="formatOnly">true なら WAVEFORMATEX (と追加情報) だけ、false なら WAVE ファイルの先頭 (data チャンクのヘッダーまで)</param>
        public static byte[] GetFormatData(WAVEFORMATEX format, IntPtr extraData, int dataSize, bool formatOnly)
        {
            // The extra buffer is always cbSize bytes long. When extraData is IntPtr.Zero it stays
            // zero-filled but is still written.
            byte[] extra = new byte[format.cbSize];
            if (format.cbSize > 0 && extraData != IntPtr.Zero)
            {
                Marshal.Copy(extraData, extra, 0, extra.Length);
            }

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // fmt チャンクは PCM で追加情報がなければ cbSize を含まない 16 バイト
                int formatSize = (!formatOnly && format.wFormatTag == 1 && format.cbSize == 0) ? 16 : 18 + extra.Length;
                // A RIFF chunk body of odd length is followed by one pad byte. For example, cbSize
                // 1 gives formatSize 19 and padding 1.
                int padding = formatSize % 2;

                if (!formatOnly)
                {
                    w.Write(Encoding.ASCII.GetBytes("RIFF"));
                    // The RIFF size counts everything after this field. For PCM with no extra
                    // bytes it is 4 + 8 + 16 + 0 + 8 + dataSize = 36 + dataSize, which makes a
                    // 44-byte header.
                    w.Write(4 + 8 + formatSize + padding + 8 + dataSize);
                    w.Write(Encoding.ASCII.GetBytes("WAVE"));
                    w.Write(Encoding.ASCII.GetBytes("fmt "));
                    w.Write(formatSize);
                }

                w.Write(format.wFormatTag);
                w.Write(format.nChannels);
                w.Write(format.nSamplesPerSec);
                w.Write(format.nAvgBytesPerSec);
                w.Write(format.nBlockAlign);
                w.Write(format.wBitsPerSample);
                // Only the 16-byte file case leaves out cbSize, so formatOnly output is always at
                // least 18 bytes.
                if (formatSize > 16)
                {
                    w.Write(format.cbSize);
                    w.Write(extra);
                }

                if (!formatOnly)
                {
                    if (padding > 0)
                    {
                        w.Write((byte)0);
                    }
                    w.Write(Encoding.ASCII.GetBytes("data"));
                    w.Write(dataSize);
                }

                w.Flush();
                return ms.ToArray();
            }
        }
    }
}
