/*
 * Mirrors the Win32 PIXELFORMATDESCRIPTOR layout field by field so it can be passed by ref to
 * ChoosePixelFormat and SetPixelFormat. Sequential layout keeps the field order. The fields add up
 * to 2+2+4+20+12 = 40 bytes, the value RenderingContext writes into nSize.
 */
using System.Runtime.InteropServices;

namespace syreMex._3DUtils {
	/// <summary>
	/// 描画面のピクセル形式 (Win32 の PIXELFORMATDESCRIPTOR、40バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PIXELFORMATDESCRIPTOR {
		/// <summary>
		/// The caller must set nSize, because a default struct leaves it 0.
		/// </summary>
		public ushort nSize;
		public ushort nVersion;
		public uint dwFlags;
		public byte iPixelType;
		public byte cColorBits;
		public byte cRedBits;
		public byte cRedShift;
		public byte cGreenBits;
		public byte cGreenShift;
		public byte cBlueBits;
		public byte cBlueShift;
		public byte cAlphaBits;
		public byte cAlphaShift;
		public byte cAccumBits;
		public byte cAccumRedBits;
		public byte cAccumGreenBits;
		public byte cAccumBlueBits;
		public byte cAccumAlphaBits;
		public byte cDepthBits;
		public byte cStencilBits;
		public byte cAuxBuffers;
		public byte iLayerType;
		public byte bReserved;
		public uint dwLayerMask;
		public uint dwVisibleMask;
		public uint dwDamageMask;
	}
}
