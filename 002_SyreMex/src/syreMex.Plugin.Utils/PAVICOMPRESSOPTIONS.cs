using System;
using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// AVICOMPRESSOPTIONS へのポインタとして渡す圧縮設定です。
	/// クラスなので ref で渡すと AVISaveOptions の LPAVICOMPRESSOPTIONS* (1ストリーム分) になります
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class PAVICOMPRESSOPTIONS {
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

		/// <summary>
		/// 同じ内容の AVICOMPRESSOPTIONS を返します
		/// </summary>
		/// <returns>圧縮設定</returns>
		public AVICOMPRESSOPTIONS ToStruct() {
			AVICOMPRESSOPTIONS options = new AVICOMPRESSOPTIONS();
			options.fccType = fccType;
			options.fccHandler = fccHandler;
			options.dwKeyFrameEvery = dwKeyFrameEvery;
			options.dwQuality = dwQuality;
			options.dwBytesPerSecond = dwBytesPerSecond;
			options.dwFlags = dwFlags;
			options.lpFormat = lpFormat;
			options.cbFormat = cbFormat;
			options.lpParms = lpParms;
			options.cbParms = cbParms;
			options.dwInterleaveEvery = dwInterleaveEvery;
			return options;
		}
	}
}
