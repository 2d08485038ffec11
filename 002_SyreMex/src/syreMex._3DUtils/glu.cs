/*
 * Declares gluPerspective from glu32.dll, which multiplies the current matrix by a perspective
 * projection whose vertical field of view, fovy, is in degrees.
 */
using System.Runtime.InteropServices;

namespace syreMex._3DUtils {
	/// <summary>
	/// glu32.dll の関数です
	/// </summary>
	public static class glu {
		[DllImport("glu32.dll", EntryPoint = "gluPerspective")]
		public static extern void Perspective(double fovy, double aspect, double zNear, double zFar);
	}
}
