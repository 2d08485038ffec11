using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// DIB の情報ヘッダ (Win32 の BITMAPINFOHEADER、40バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFOHEADER {
		/// <summary>この構造体のバイト数</summary>
		public uint biSize;
		/// <summary>幅</summary>
		public int biWidth;
		/// <summary>高さ (正なら下から上)</summary>
		public int biHeight;
		/// <summary>プレーン数 (常に1)</summary>
		public ushort biPlanes;
		/// <summary>1ピクセルのビット数</summary>
		public ushort biBitCount;
		/// <summary>圧縮形式</summary>
		public uint biCompression;
		/// <summary>画像データのバイト数</summary>
		public uint biSizeImage;
		/// <summary>水平解像度</summary>
		public int biXPelsPerMeter;
		/// <summary>垂直解像度</summary>
		public int biYPelsPerMeter;
		/// <summary>使用する色数</summary>
		public uint biClrUsed;
		/// <summary>重要な色数</summary>
		public uint biClrImportant;
	}
}
