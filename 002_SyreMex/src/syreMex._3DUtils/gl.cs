/*
 * Declares the OpenGL 1.1 entry points from opengl32.dll that the offscreen renderer calls, each
 * without its gl prefix and taking GLFlags values for enum arguments. They act on whichever
 * context is current on the calling thread. Callers such as ImagePanel and
 * RenderingContext.GetImage therefore call them only after RenderingContext.SetCurrent has made a
 * context current.
 */
using System;
using System.Runtime.InteropServices;

namespace syreMex._3DUtils {
	/// <summary>
	/// opengl32.dll の OpenGL 1.1 の関数です
	/// </summary>
	public static class gl {
		/// <summary>
		/// Every import below loads from this DLL.
		/// </summary>
		const string Dll = "opengl32.dll";

		[DllImport(Dll, EntryPoint = "glEnable")]
		public static extern void Enable(GLFlags cap);

		[DllImport(Dll, EntryPoint = "glDisable")]
		public static extern void Disable(GLFlags cap);

		[DllImport(Dll, EntryPoint = "glDepthFunc")]
		public static extern void DepthFunc(GLFlags func);

		[DllImport(Dll, EntryPoint = "glAlphaFunc")]
		public static extern void AlphaFunc(GLFlags func, float reference);

		[DllImport(Dll, EntryPoint = "glBlendFunc")]
		public static extern void BlendFunc(GLFlags sfactor, GLFlags dfactor);

		[DllImport(Dll, EntryPoint = "glMatrixMode")]
		public static extern void MatrixMode(GLFlags mode);

		[DllImport(Dll, EntryPoint = "glLoadIdentity")]
		public static extern void LoadIdentity();

		/// <summary>
		/// [Out] copies the array back after the call, so the caller must size it for the queried
		/// value, for example 16 for a matrix.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glGetDoublev")]
		public static extern void GetDouble(GLFlags pname, [Out] double[] parameters);

		[DllImport(Dll, EntryPoint = "glHint")]
		public static extern void Hint(GLFlags target, GLFlags mode);

		/// <summary>
		/// LoadMatrix and MultMatrix take 16 column-major doubles, the layout that
		/// Matrix4D.GetMatrix returns.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glLoadMatrixd")]
		public static extern void LoadMatrix(double[] m);

		[DllImport(Dll, EntryPoint = "glMultMatrixd")]
		public static extern void MultMatrix(double[] m);

		/// <summary>
		/// Begin and End enclose the TexCoord and Vertex3d calls; each TexCoord applies to the
		/// vertices that follow it.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glBegin")]
		public static extern void Begin(GLFlags mode);

		[DllImport(Dll, EntryPoint = "glTexCoord2d")]
		public static extern void TexCoord(double s, double t);

		[DllImport(Dll, EntryPoint = "glVertex3d")]
		public static extern void Vertex3d(double x, double y, double z);

		[DllImport(Dll, EntryPoint = "glEnd")]
		public static extern void End();

		[DllImport(Dll, EntryPoint = "glFlush")]
		public static extern void Flush();

		[DllImport(Dll, EntryPoint = "glClear")]
		public static extern void Clear(GLFlags mask);

		[DllImport(Dll, EntryPoint = "glClearColor")]
		public static extern void ClearColor(float red, float green, float blue, float alpha);

		/// <summary>
		/// The array must hold at least n elements; the generated names come back through [Out].
		/// </summary>
		[DllImport(Dll, EntryPoint = "glGenTextures")]
		public static extern void GenTextures(int n, [Out] uint[] textures);

		[DllImport(Dll, EntryPoint = "glBindTexture")]
		public static extern void BindTexture(GLFlags target, uint texture);

		/// <summary>
		/// Maps to the integer variant glTexParameteri, so param passes the GLFlags value itself.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glTexParameteri")]
		public static extern void TexParameter(GLFlags target, GLFlags pname, GLFlags param);

		/// <summary>
		/// pixels must cover width × height × 4 bytes for Bgra with UnsignedByte, laid out with the
		/// bottom row first.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glTexImage2D")]
		public static extern void TexImage2D(GLFlags target, int level, GLFlags internalFormat, int width, int height, int border, GLFlags format, GLFlags type, byte[] pixels);

		/// <summary>
		/// pixels is a raw pointer, such as a locked bitmap's Scan0. OpenGL writes width × height
		/// pixels into it starting from the bottom row.
		/// </summary>
		[DllImport(Dll, EntryPoint = "glReadPixels")]
		public static extern void ReadPixels(int x, int y, int width, int height, GLFlags format, GLFlags type, IntPtr pixels);
	}
}
