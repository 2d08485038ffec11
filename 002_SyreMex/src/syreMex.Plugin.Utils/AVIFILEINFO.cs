using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// AVI ファイルの情報 (Win32 の AVIFILEINFOW)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AVIFILEINFO {
		/// <summary>1秒あたりの最大バイト数</summary>
		public int dwMaxBytesPerSec;
		/// <summary>フラグ</summary>
		public int dwFlags;
		/// <summary>機能フラグ</summary>
		public int dwCaps;
		/// <summary>ストリーム数</summary>
		public int dwStreams;
		/// <summary>推奨バッファサイズ</summary>
		public int dwSuggestedBufferSize;
		/// <summary>画像の幅</summary>
		public int dwWidth;
		/// <summary>画像の高さ</summary>
		public int dwHeight;
		/// <summary>時間の単位</summary>
		public int dwScale;
		/// <summary>レート</summary>
		public int dwRate;
		/// <summary>長さ</summary>
		public int dwLength;
		/// <summary>編集回数</summary>
		public int dwEditCount;
		/// <summary>ファイルの種類の説明 (WCHAR[64])</summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public short[] szFileType;
	}
}
