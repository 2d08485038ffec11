/*
 * Builds an offscreen OpenGL target: a memory DC with a 32-bit DIB section selected into it, a
 * pixel format that draws to that bitmap, and a WGL context on that DC. Callers make it current
 * with SetCurrent and draw through gl. GetImage then reads a centred region back into a Bitmap,
 * making the context current for the read and releasing it afterwards. Dispose releases the
 * context, selects the original bitmap back, and deletes the DIB and the DC, doing nothing on a
 * second call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Utils;

namespace syreMex._3DUtils {
	/// <summary>
	/// 画面に出さずに描画する OpenGL のレンダリングコンテキストです。
	/// メモリ DC に選択した 32ビットの DIB セクションに描画します
	/// </summary>
	public class RenderingContext : IDisposable {
		/// <summary>
		/// Win32 PFD_ flag values, combined into dwFlags.
		/// </summary>
		const uint PFD_DRAW_TO_BITMAP = 0x8, PFD_SUPPORT_GDI = 0x10, PFD_SUPPORT_OPENGL = 0x20;

		/// <summary>
		/// oldBitmap is the object that SelectObject replaced, kept so Dispose can select it back
		/// before deleting the DIB.
		/// </summary>
		IntPtr dc, dib, oldBitmap, rc;
		Size size;

		/// <summary>
		/// 描画面の大きさを指定して作成します
		/// </summary>
		/// <param name="size">描画面の大きさ</param>
		public RenderingContext(Size size) {
			this.size = size;
			// IntPtr.Zero requests a memory DC compatible with the screen.
			dc = CreateCompatibleDC(IntPtr.Zero);
			BITMAPINFOHEADER header = new BITMAPINFOHEADER();
			// 40 is the byte size of BITMAPINFOHEADER; the positive height makes the DIB
			// bottom-up.
			header.biSize = 40;
			header.biWidth = size.Width;
			header.biHeight = size.Height;
			header.biPlanes = 1;
			header.biBitCount = 32;
			IntPtr bits;
			// Usage 0 is DIB_RGB_COLORS. The bits pointer is not kept; pixels are read back
			// through OpenGL instead.
			dib = CreateDIBSection(dc, ref header, 0, out bits, IntPtr.Zero, 0);
			oldBitmap = SelectObject(dc, dib);
			PIXELFORMATDESCRIPTOR pfd = new PIXELFORMATDESCRIPTOR();
			pfd.nSize = 40;
			pfd.nVersion = 1;
			// PFD_DRAW_TO_BITMAP is set because the target is the DIB, not a window.
			pfd.dwFlags = PFD_DRAW_TO_BITMAP | PFD_SUPPORT_OPENGL | PFD_SUPPORT_GDI;
			pfd.cColorBits = 32;
			pfd.cAlphaBits = 8;
			pfd.cDepthBits = 24;
			// ChoosePixelFormat returns the index of the closest supported format, and that index
			// is then applied to the DC.
			SetPixelFormat(dc, ChoosePixelFormat(dc, ref pfd), ref pfd);
			rc = wglCreateContext(dc);
		}

		/// <summary>
		/// 描画面の大きさを取得します
		/// </summary>
		public Size Size {
			get { return size; }
		}

		/// <summary>
		/// このコンテキストを呼び出し元のスレッドの現在のコンテキストにします
		/// </summary>
		public void SetCurrent() {
			wglMakeCurrent(dc, rc);
		}

		/// <summary>
		/// 現在のコンテキストを解除します
		/// </summary>
		public void SetNullCurrent() {
			wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// 描画面の中央から指定した大きさの画像を読み出します
		/// </summary>
		/// <param name="imageSize">画像の大きさ</param>
		/// <returns>描画された画像</returns>
		public Bitmap GetImage(Size imageSize) {
			Bitmap image = new Bitmap(imageSize.Width, imageSize.Height, PixelFormat.Format32bppArgb);
			BitmapData data = image.LockBits(new Rectangle(Point.Empty, imageSize), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			SetCurrent();
			// The offsets centre the read window. A 640×480 surface read at 320×240, for example,
			// starts at (160,120); odd differences round down through integer division.
			gl.ReadPixels((size.Width - imageSize.Width) / 2, (size.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height, GLFlags.Bgra, GLFlags.UnsignedByte, data.Scan0);
			SetNullCurrent();
			image.UnlockBits(data);
			// OpenGL は下の行から読み出す
			image.RotateFlip(RotateFlipType.RotateNoneFlipY);
			return image;
		}

		/// <summary>
		/// コンテキストと描画面を破棄します
		/// </summary>
		public void Dispose() {
			// rc also serves as the disposed marker, so a repeated Dispose skips the release
			// steps.
			if (rc != IntPtr.Zero) {
				wglDeleteContext(rc);
				// The original bitmap is selected back first so the DIB is no longer selected into
				// the DC when it is deleted.
				SelectObject(dc, oldBitmap);
				DeleteObject(dib);
				DeleteDC(dc);
				rc = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Win32 GDI and WGL imports used above; the wgl functions are exported by opengl32.dll.
		/// </summary>
		[DllImport("gdi32.dll")]
		static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFOHEADER bmi, uint usage, out IntPtr bits, IntPtr section, uint offset);

		[DllImport("gdi32.dll")]
		static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

		[DllImport("gdi32.dll")]
		static extern bool DeleteObject(IntPtr obj);

		[DllImport("gdi32.dll")]
		static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd);

		[DllImport("gdi32.dll")]
		static extern bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR pfd);

		[DllImport("opengl32.dll")]
		static extern IntPtr wglCreateContext(IntPtr hdc);

		[DllImport("opengl32.dll")]
		static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

		[DllImport("opengl32.dll")]
		static extern bool wglDeleteContext(IntPtr hglrc);
	}
}
