using System;
using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// ACM の形式の詳細 (Win32 の ACMFORMATDETAILSA)。
	/// クラスなので値で渡すとポインタになります
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class ACMFORMATDETAILS {
		/// <summary>この構造体のバイト数</summary>
		public uint cbStruct;
		/// <summary>形式の番号</summary>
		public uint dwFormatIndex;
		/// <summary>形式の種類</summary>
		public uint dwFormatTag;
		/// <summary>対応フラグ</summary>
		public uint fdwSupport;
		/// <summary>形式 (WAVEFORMATEX) のアドレス</summary>
		public IntPtr pwfx;
		/// <summary>形式のバイト数</summary>
		public uint cbwfx;
		/// <summary>形式の説明</summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string szFormat;
	}
}
