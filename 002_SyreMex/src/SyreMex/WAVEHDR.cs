using System;
using System.Runtime.InteropServices;

namespace syreMex{
	/// <summary>
	/// WaveOutput用のハンドラー
	/// </summary>
	[StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct WAVEHDR
	{
		/// <summary>
		/// ポインタ
		/// </summary>
		public System.IntPtr lpData;
		/// <summary>
		/// バッファのサイズ
		/// </summary>
		public uint dwBufferLength;
		/// <summary>
		/// 記録されたバイト数
		/// </summary>
		public uint dwBytesRecorded;
		/// <summary>
		/// ユーザー値
		/// </summary>
		public System.IntPtr dwUser;
		/// <summary>
		/// フラグ
		/// </summary>
		public uint dwFlags;
		/// <summary>
		/// ループ回数
		/// </summary>
		public uint dwLoops;
		/// <summary>
		/// ポインタ
		/// </summary>
		public System.IntPtr lpNext;
		/// <summary>
		/// 予約済み
		/// </summary>
		public System.IntPtr reserved;
	}
}
