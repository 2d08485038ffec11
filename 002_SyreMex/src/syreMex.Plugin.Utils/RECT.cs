using System.Runtime.InteropServices;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// 矩形 (Win32 の RECT)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT {
		/// <summary>左端</summary>
		public uint left;
		/// <summary>上端</summary>
		public uint top;
		/// <summary>右端</summary>
		public uint right;
		/// <summary>下端</summary>
		public uint bottom;
	}
}
