/*
 * Brings audio into the format given by ReferenceData.WaveFormat. The path constructor reads the
 * whole file, and DecodeWave walks its RIFF chunks to find a fmt chunk and then a data chunk.
 * GetAudio reads the format and samples of an AVI stream through AviMethods. Both paths end in
 * Convert. Convert copies the bytes unchanged when the source already matches the target;
 * otherwise it decodes each frame to floats with Sample, maps channels, resamples by linear
 * interpolation and emits 16-bit samples. Only GetAudio puts a WAVE header in front of the result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using syreMex.InOut;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// WAVE ファイルや AVI の音声ストリームの音声を、プログラムの音声形式(ReferenceData.WaveFormat の PCM)にします。
	/// 読めるのは整数の PCM(8/16/24/32 ビット)と 32 ビット浮動小数点です。チャンネル数とサンプリング周波数は変換します
	/// </summary>
	class AudioManager
	{
		const ushort FormatPcm = 1;
		const ushort FormatFloat = 3;
		const ushort FormatExtensible = 0xFFFE;

		/// <summary>
		/// Null when the file could not be read or decoded, and always null for an instance made
		/// with the parameterless constructor.
		/// </summary>
		byte[] decoded;

		/// <summary>
		/// AVI の音声ストリームを読むために初期化します
		/// </summary>
		public AudioManager()
		{
		}

		/// <summary>
		/// WAVE ファイルを読み込んで変換します。読めないときは DecodedData が null になります
		/// </summary>
		/// <param name="path">WAVE ファイルのパス</param>
		public AudioManager(string path)
		{
			// Only IOException and UnauthorizedAccessException become null. Any other exception
			// reaches the caller.
			try
			{
				decoded = DecodeWave(File.ReadAllBytes(path));
			}
			catch (IOException)
			{
				decoded = null;
			}
			catch (UnauthorizedAccessException)
			{
				decoded = null;
			}
		}

		/// <summary>
		/// 変換した音声(ヘッダのない PCM)を取得します
		/// </summary>
		public byte[] DecodedData
		{
			get { return decoded; }
		}

		/// <summary>
		/// AVI の音声ストリームを読み、プログラムの音声形式の WAVE データ(44 バイトのヘッダと PCM)にします
		/// </summary>
		/// <param name="aviStream">音声ストリーム</param>
		/// <param name="info">音声ストリームの情報(開始位置と長さを使います)</param>
		/// <returns>WAVE データ。ストリームがないか、読めない形式のときは null</returns>
		public byte[] GetAudio(IntPtr aviStream, AVISTREAMINFO info)
		{
			if (aviStream == IntPtr.Zero) return null;
			WAVEFORMATEX format = new WAVEFORMATEX();
			int formatSize = Marshal.SizeOf(typeof(WAVEFORMATEX));
			AviMethods.AVIStreamReadFormat(aviStream, info.dwStart, ref format, ref formatSize);
			int bytes = 0, samples = 0;
			// The first call passes no buffer and only returns the byte and sample counts for the
			// range. The second call reads into a buffer of that size.
			AviMethods.AVIStreamRead(aviStream, info.dwStart, info.dwLength, IntPtr.Zero, 0, ref bytes, ref samples);
			byte[] raw = new byte[bytes];
			// The array is pinned so the native read can write into it without the garbage
			// collector moving it.
			GCHandle handle = GCHandle.Alloc(raw, GCHandleType.Pinned);
			try
			{
				AviMethods.AVIStreamRead(aviStream, info.dwStart, info.dwLength, handle.AddrOfPinnedObject(), bytes, ref bytes, ref samples);
			}
			finally
			{
				handle.Free();
			}
			byte[] pcm = Convert(format.wFormatTag, format.nChannels, (int)format.nSamplesPerSec, format.wBitsPerSample, format.nBlockAlign, raw, 0, bytes);
			if (pcm == null) return null;
			byte[] header = PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, pcm.Length, false);
			byte[] wave = new byte[header.Length + pcm.Length];
			Buffer.BlockCopy(header, 0, wave, 0, header.Length);
			Buffer.BlockCopy(pcm, 0, wave, header.Length, pcm.Length);
			return wave;
		}

		// RIFF の fmt チャンクと data チャンクを探して変換する
		static byte[] DecodeWave(byte[] file)
		{
			// A RIFF file needs at least 12 bytes: "RIFF", a size, then "WAVE". Chunks start at
			// offset 12.
			if (file.Length < 12 || Tag(file, 0) != "RIFF" || Tag(file, 8) != "WAVE") return null;
			ushort tag = 0, channels = 0, bits = 0, blockAlign = 0;
			int rate = 0;
			bool hasFormat = false;
			for (int pos = 12; pos + 8 <= file.Length; )
			{
				string id = Tag(file, pos);
				int size = BitConverter.ToInt32(file, pos + 4);
				int body = pos + 8;
				// A negative chunk size, or one past the end, is clamped to the rest of the file.
				// In a 100-byte file, a chunk at 36 that claims 1000 bytes is read as 56 bytes
				// from offset 44.
				if (size < 0 || body + size > file.Length) size = file.Length - body;
				// Needs 16 bytes for tag, channels, rate, byte rate (skipped, at +8), block align
				// and bits.
				if (id == "fmt " && size >= 16)
				{
					tag = BitConverter.ToUInt16(file, body);
					channels = BitConverter.ToUInt16(file, body + 2);
					rate = BitConverter.ToInt32(file, body + 4);
					blockAlign = BitConverter.ToUInt16(file, body + 12);
					bits = BitConverter.ToUInt16(file, body + 14);
					// WAVE_FORMAT_EXTENSIBLE はサブフォーマットの GUID の先頭が形式
					if (tag == FormatExtensible && size >= 26) tag = BitConverter.ToUInt16(file, body + 24);
					hasFormat = true;
				}
				else if (id == "data" && hasFormat)
				{
					return Convert(tag, channels, rate, bits, blockAlign, file, body, size);
				}
				// Odd-sized chunks are followed by a pad byte. A body at 20 with size 7 puts the
				// next chunk at 28.
				pos = body + size + (size & 1);
			}
			return null;
		}

		static string Tag(byte[] data, int pos)
		{
			return System.Text.Encoding.ASCII.GetString(data, pos, 4);
		}

		// 音声をプログラムの形式(チャンネル数、周波数、16 ビット)にする。読めない形式は null
		static byte[] Convert(ushort tag, int channels, int rate, int bits, int blockAlign, byte[] data, int offset, int length)
		{
			WAVEFORMATEX target = ReferenceData.WaveFormat;
			// The block must hold one sample per channel. Stereo 16-bit needs a blockAlign of at
			// least 4.
			if (channels <= 0 || rate <= 0 || blockAlign < channels * bits / 8) return null;
			if (!(tag == FormatPcm && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) && !(tag == FormatFloat && bits == 32)) return null;
			// A trailing partial frame is dropped: 10 bytes with blockAlign 4 give 2 frames.
			int frames = length / blockAlign;
			if (tag == FormatPcm && bits == target.wBitsPerSample && channels == target.nChannels && rate == target.nSamplesPerSec && blockAlign == target.nBlockAlign)
			{
				byte[] same = new byte[frames * blockAlign];
				Buffer.BlockCopy(data, offset, same, 0, same.Length);
				return same;
			}

			// -1 から 1 のサンプルにして、チャンネルを合わせる(モノラルは両方へ、多いときは先頭から)
			int outChannels = target.nChannels;
			float[][] samples = new float[outChannels][];
			for (int c = 0; c < outChannels; c++) samples[c] = new float[frames];
			int bytesPerSample = bits / 8;
			for (int f = 0; f < frames; f++)
			{
				for (int c = 0; c < outChannels; c++)
				{
					// A mono source feeds every output channel (c=1 gives min(1,0)=0). A source
					// with more channels contributes only its first ones.
					int src = Math.Min(c, channels - 1);
					samples[c][f] = Sample(tag, bits, data, offset + f * blockAlign + src * bytesPerSample);
				}
			}

			// 直線補間で周波数を変える
			int outFrames = (int)Math.Round((double)frames * target.nSamplesPerSec / rate, MidpointRounding.AwayFromZero);
			short[] pcm = new short[outFrames * outChannels];
			// Source frames advanced per output frame. An output frame f sits at source position
			// f*ratio.
			double ratio = (double)rate / target.nSamplesPerSec;
			for (int f = 0; f < outFrames; f++)
			{
				double p = f * ratio;
				int i = (int)p;
				double t = p - i;
				for (int c = 0; c < outChannels; c++)
				{
					// Positions past the last source frame read as silence, and the final frame is
					// held instead of being mixed with nothing.
					float a = i < frames ? samples[c][i] : 0f;
					float b = i + 1 < frames ? samples[c][i + 1] : a;
					double v = (a + (b - a) * t) * 32768.0;
					// Clamped because a full-scale +1.0 would give 32768, which does not fit in a
					// short. It becomes 32767.
					pcm[f * outChannels + c] = (short)Math.Max(-32768, Math.Min(32767, Math.Round(v)));
				}
			}
			byte[] result = new byte[pcm.Length * 2];
			// The shorts are copied out in the platform's byte order.
			Buffer.BlockCopy(pcm, 0, result, 0, result.Length);
			return result;
		}

		static float Sample(ushort tag, int bits, byte[] data, int pos)
		{
			if (tag == FormatFloat) return BitConverter.ToSingle(data, pos);
			switch (bits)
			{
				case 8:
					// 8-bit PCM is unsigned with 128 as silence.
					return (data[pos] - 128) / 128f;
				case 16:
					return BitConverter.ToInt16(data, pos) / 32768f;
				case 24:
					// The three bytes are placed in the top of an int, then an arithmetic shift by
					// 8 sign-extends them. The result is divided by 2^23.
					return ((data[pos] << 8 | data[pos + 1] << 16 | data[pos + 2] << 24) >> 8) / 8388608f;
				default:
					// Reached only for 32-bit integer PCM, because Convert rejects every other bit
					// depth.
					return BitConverter.ToInt32(data, pos) / 2147483648f;
			}
		}
	}
}
