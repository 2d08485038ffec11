using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// PCM の音声の形式 (Win32 の PCMWAVEFORMAT、WAVEFORMAT に wBitsPerSample を加えた16バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PCMWAVEFORMAT {
		/// <summary>形式の種類 (1 = PCM)</summary>
		public ushort wFormatTag;
		/// <summary>チャンネル数</summary>
		public ushort nChannels;
		/// <summary>サンプリング周波数</summary>
		public uint nSamplesPerSec;
		/// <summary>1秒あたりのバイト数</summary>
		public uint nAvgBytesPerSec;
		/// <summary>1サンプル(全チャンネル)のバイト数</summary>
		public ushort nBlockAlign;
		/// <summary>1サンプルのビット数</summary>
		public ushort wBitsPerSample;
	}
}
