using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// AVI のストリーム情報 (Win32 の AVISTREAMINFOW)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AVISTREAMINFO {
		/// <summary>ストリームの種類 (FOURCC)</summary>
		public int fccType;
		/// <summary>圧縮ハンドラ (FOURCC)</summary>
		public int fccHandler;
		/// <summary>フラグ</summary>
		public int dwFlags;
		/// <summary>機能フラグ</summary>
		public int dwCaps;
		/// <summary>優先度</summary>
		public short wPriority;
		/// <summary>言語</summary>
		public short wLanguage;
		/// <summary>時間の単位 (dwRate / dwScale がレート)</summary>
		public int dwScale;
		/// <summary>レート</summary>
		public int dwRate;
		/// <summary>開始位置</summary>
		public int dwStart;
		/// <summary>長さ (dwScale 単位)</summary>
		public int dwLength;
		/// <summary>先行するフレーム数</summary>
		public int dwInitialFrames;
		/// <summary>推奨バッファサイズ</summary>
		public int dwSuggestedBufferSize;
		/// <summary>品質 (-1 で既定)</summary>
		public int dwQuality;
		/// <summary>1サンプルのバイト数</summary>
		public int dwSampleSize;
		/// <summary>表示する矩形</summary>
		public RECT rcFrame;
		/// <summary>編集回数</summary>
		public int dwEditCount;
		/// <summary>形式の変更回数</summary>
		public int dwFormatChangeCount;
		/// <summary>ストリーム名 (WCHAR[64])</summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public short[] szName;
	}
}
