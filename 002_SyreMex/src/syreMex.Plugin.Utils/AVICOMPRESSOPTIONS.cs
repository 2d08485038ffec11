using System;
using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// AVI ストリームの圧縮設定 (Win32 の AVICOMPRESSOPTIONS)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AVICOMPRESSOPTIONS {
		/// <summary>ストリームの種類 (FOURCC)</summary>
		public uint fccType;
		/// <summary>圧縮ハンドラ (FOURCC)</summary>
		public uint fccHandler;
		/// <summary>キーフレームの間隔</summary>
		public uint dwKeyFrameEvery;
		/// <summary>品質</summary>
		public uint dwQuality;
		/// <summary>データレート</summary>
		public uint dwBytesPerSecond;
		/// <summary>フラグ</summary>
		public uint dwFlags;
		/// <summary>形式のデータ</summary>
		public IntPtr lpFormat;
		/// <summary>形式のデータのバイト数</summary>
		public uint cbFormat;
		/// <summary>圧縮ハンドラのパラメータ</summary>
		public IntPtr lpParms;
		/// <summary>パラメータのバイト数</summary>
		public uint cbParms;
		/// <summary>インターリーブの間隔</summary>
		public uint dwInterleaveEvery;
	}
}
