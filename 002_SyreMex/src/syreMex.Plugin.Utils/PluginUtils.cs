using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// プラグインとホストで使う補助機能です
	/// </summary>
	public static class PluginUtils {
		/// <summary>
		/// 透明な画像を作成します
		/// </summary>
		/// <param name="size">画像サイズ</param>
		/// <returns>32bitARGBの透明な画像</returns>
		public static Bitmap NullImage(Size size) {
			return NullImage(size.Width, size.Height);
		}

		/// <summary>
		/// 透明な画像を作成します
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		/// <returns>32bitARGBの透明な画像</returns>
		public static Bitmap NullImage(int width, int height) {
			return new Bitmap(width, height, PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// 画像を同じピクセル数の32bitARGBの画像に変換します。元の画像は破棄されます
		/// </summary>
		/// <param name="image">変換する画像</param>
		/// <returns>変換した画像</returns>
		public static Bitmap ConvertBitmap(Bitmap image) {
			Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result)) {
				g.CompositingMode = CompositingMode.SourceCopy;
				g.InterpolationMode = InterpolationMode.NearestNeighbor;
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
			}
			image.Dispose();
			return result;
		}

		/// <summary>
		/// プロジェクトのフレーム番号を、その時刻に表示されるメディアのフレーム番号に変換します
		/// </summary>
		/// <param name="mediaRate">メディアのフレームレート</param>
		/// <param name="projectRate">プロジェクトのフレームレート</param>
		/// <param name="index">プロジェクトのフレーム番号</param>
		/// <returns>メディアのフレーム番号</returns>
		public static int FrameIndex(double mediaRate, double projectRate, int index) {
			// 29.97 などで出る誤差で1つ前のフレームにならないよう丸めてから切り捨てる
			return (int)Math.Floor(Math.Round(index * mediaRate / projectRate, 6));
		}

		/// <summary>
		/// 小数を整数と10の累乗に分けます (value = integer / 10^digit)
		/// </summary>
		/// <param name="value">分ける値 (フレームレート)</param>
		/// <param name="integer">小数点を除いた整数 (Int32 に収まる桁まで)</param>
		/// <param name="digit">小数点以下の桁数</param>
		public static void SeparationPoint(double value, out long integer, out int digit) {
			decimal d = (decimal)value;
			digit = 0;
			while (d != decimal.Truncate(d) && d * 10 <= int.MaxValue) {
				d *= 10;
				digit++;
			}
			integer = (long)decimal.Round(d, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 音声の形式を表すバイト列を作成します
		/// </summary>
		/// <param name="format">音声の形式</param>
		/// <param name="extraData">形式の追加情報 (cbSize バイト) のアドレス (ない場合は IntPtr.Zero)</param>
		/// <param name="dataSize">続く音声データのバイト数</param>
		/// <param name="formatOnly">true なら WAVEFORMATEX (と追加情報) だけ、false なら WAVE ファイルの先頭 (data チャンクのヘッダまで)</param>
		/// <returns>バイト列</returns>
		public static byte[] GetFormatData(WAVEFORMATEX format, IntPtr extraData, int dataSize, bool formatOnly) {
			byte[] extra = new byte[format.cbSize];
			if (extra.Length > 0 && extraData != IntPtr.Zero) {
				Marshal.Copy(extraData, extra, 0, extra.Length);
			}
			// WAVE ファイルの fmt チャンクは、追加情報のない PCM なら cbSize を含まない16バイト
			int formatSize = (!formatOnly && format.wFormatTag == 1 && format.cbSize == 0) ? 16 : 18 + extra.Length;
			int padding = formatSize % 2;

			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms)) {
				if (!formatOnly) {
					w.Write(Encoding.ASCII.GetBytes("RIFF"));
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
				if (formatSize > 16) {
					w.Write(format.cbSize);
					w.Write(extra);
				}
				if (!formatOnly) {
					if (padding > 0) {
						w.Write((byte)0);
					}
					w.Write(Encoding.ASCII.GetBytes("data"));
					w.Write(dataSize);
				}
				w.Flush();
				return ms.ToArray();
			}
		}

		/// <summary>
		/// PCMデータから指定したフレームで再生される部分を切り出します
		/// </summary>
		/// <param name="data">PCMデータ (ヘッダなし)</param>
		/// <param name="index">プロジェクトのフレーム番号</param>
		/// <param name="format">PCMデータの形式</param>
		/// <param name="frameRate">プロジェクトのフレームレート</param>
		/// <returns>そのフレームの長さのPCMデータ。データの終わりより後は無音</returns>
		public static byte[] TrimAudio(byte[] data, int index, WAVEFORMATEX format, double frameRate) {
			double samples = (double)(format.nAvgBytesPerSec / format.nBlockAlign) / frameRate;
			long start = (long)Math.Round(samples * index, MidpointRounding.AwayFromZero) * format.nBlockAlign;
			long end = (long)Math.Round(samples * (index + 1), MidpointRounding.AwayFromZero) * format.nBlockAlign;
			byte[] result = new byte[end - start];
			if (start < data.Length) {
				Buffer.BlockCopy(data, (int)start, result, 0, (int)(Math.Min(end, data.Length) - start));
			}
			return result;
		}
	}
}
