/*
 * Windows Audio Compression Manager (msacm32.dll) entry points with managed copies of its
 * structures and callback types, used to pick audio formats and to convert buffers between
 * WAVEFORMATEX formats. A conversion follows the ACM order: open a stream, size the output,
 * prepare a header, convert, unprepare, then close. Every import returns an MMRESULT where zero
 * means success, so callers must test each return value.
 */
using System;
using System.Runtime.InteropServices;
using syreMex.Plugin.Utils;

namespace syreMex.InOut{
	/// <summary>
	/// 列挙用
	/// </summary>
	public delegate bool ACMFILTERENUMCBA(uint driverid, ACMFORMATDETAILS details_p, uint instance, uint support);

	/// <summary>
	/// ACM構造体
	/// </summary>
	public struct ACMFORMATCHOOSE {
		/// <summary>
		/// Must be set to the marshalled size of this struct before acmFormatChoose is called.
		/// </summary>
		public uint cbStruct;
		public uint fdwStyle;
		public System.IntPtr hwndOwner;
		/// <summary>
		/// Points to an unmanaged buffer of cbwfx bytes that receives the chosen format.
		/// </summary>
		public System.IntPtr pwfx;
		public uint cbwfx;
		/// <summary>
		/// Marshalled as an ANSI string pointer, matching the CharSet.Ansi imports below.
		/// </summary>
		[MarshalAs(UnmanagedType.LPStr)] 
		public string pszTitle;
		/// <summary>
		/// Fixed inline character arrays of 48 and 128 elements, marshalled in place rather than
		/// through pointers.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=48)] 
		public char[] szFormatTag;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=128)] 
		public char[] szFormat;
		[MarshalAs(UnmanagedType.LPStr)] 
		public string pszName;
		public uint cchName;
		public uint fdwEnum;
		public System.IntPtr pwfxEnum;
		public Int32 hInstance;
		[MarshalAs(UnmanagedType.LPStr)] 
        public string pszTemplateName;
		public System.IntPtr lCustData;
		/// <summary>
		/// The delegate is marshalled as a native callback pointer and must stay referenced for as
		/// long as native code may call it.
		/// </summary>
		[MarshalAs(UnmanagedType.FunctionPtr)] 
		public ACMFORMATCHOOSEHOOKPROCA pfnHook;
	}

	public delegate uint ACMFORMATCHOOSEHOOKPROCA(IntPtr hwnd, uint uMsg, IntPtr wParam, IntPtr lParam);

	/// <summary>
	/// Stream header for acmStreamPrepareHeader, acmStreamConvert and acmStreamUnprepareHeader.
	/// </summary>
	public struct ACMSTREAMHEADER {
		/// <summary>
		/// Must hold this struct's marshalled size before the header is prepared.
		/// </summary>
		public uint cbStruct;
		public uint fdwStatus;
		public System.IntPtr dwUser;
		/// <summary>
		/// The source and destination pointers must address unmanaged memory that stays valid from
		/// prepare until unprepare.
		/// </summary>
		public System.IntPtr pbSrc;
		public uint cbSrcLength;
		public uint cbSrcLengthUsed;
		public System.IntPtr dwSrcUser;
		public System.IntPtr pbDst;
		public uint cbDstLength;
		/// <summary>
		/// Filled by acmStreamConvert with the number of output bytes actually written.
		/// </summary>
		public uint cbDstLengthUsed;
		public System.IntPtr dwDstUser;
		/// <summary>
		/// Ten driver-reserved values marshalled inline.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
		public uint[] dwReservedDriver;
	}

	/// <summary>
	/// ACMを使用するためのインターフェース
	/// </summary>
	internal static class AcmMethods {
		/// <summary>
		/// フォーマットの選択
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmFormatChoose(ref ACMFORMATCHOOSE pafmtc);
		/// <summary>
		/// フォーマットの提案
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmFormatSuggest(Int32 had, ref WAVEFORMATEX pwfxSrc, ref WAVEFORMATEX pwfxDst, uint cbwfxDst, uint fdwSuggest);
		/// <summary>
		/// ストリームを開く
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamOpen(ref IntPtr phas, Int32 had, ref WAVEFORMATEX pwfxSrc, ref WAVEFORMATEX pwfxDst, Int32 pwfltr, Int32 dwCallback, Int32 dwInstance, uint fdwOpen);
		/// <summary>
		/// ストリームのサイズの取得
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamSize(IntPtr has, uint cbInput, ref uint pdwOutputBytes, uint fdwSize);
		/// <summary>
		/// ストリームの初期化
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamPrepareHeader(IntPtr has, ref ACMSTREAMHEADER pash, uint fdwPrepare);
		/// <summary>
		/// ストリームのコンバート
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamConvert(IntPtr has, ref ACMSTREAMHEADER pash, uint fdwPrepare);
		/// <summary>
		/// ストリームの開放
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamUnprepareHeader(IntPtr has, ref ACMSTREAMHEADER pash, uint fdwUnprepare);
		/// <summary>
		/// ストリームを閉じる
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmStreamClose(IntPtr has, uint fdwClose);
		/// <summary>
		/// フォーマットの列挙
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmFormatEnum(Int32 had, ACMFORMATDETAILS pafd, ACMFILTERENUMCBA fnCallback, uint dwInstance, uint fdwEnum);
		/// <summary>
		/// メトリックの取得
		/// </summary>
		[DllImport("msacm32.dll", CharSet=CharSet.Ansi)]
		internal static extern uint acmMetrics(Int32 hao, uint uMetric, ref uint pMetric);
	}
}
