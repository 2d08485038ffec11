using System;

namespace syreMex._3DUtils {
	/// <summary>
	/// OpenGL の定数 (GLenum と GLbitfield) です
	/// </summary>
	[Flags]
	public enum GLFlags : uint {
		/// <summary>GL_QUADS</summary>
		Quads = 0x0007,
		/// <summary>GL_DEPTH_BUFFER_BIT</summary>
		DepthBufferBit = 0x0100,
		/// <summary>GL_LEQUAL</summary>
		LessOrEqual = 0x0203,
		/// <summary>GL_GREATER</summary>
		Greater = 0x0204,
		/// <summary>GL_SRC_ALPHA</summary>
		SrcAlpha = 0x0302,
		/// <summary>GL_ONE_MINUS_SRC_ALPHA</summary>
		OneMinusSrcAlpha = 0x0303,
		/// <summary>GL_POLYGON_SMOOTH</summary>
		PolygonSmooth = 0x0B41,
		/// <summary>GL_DEPTH_TEST</summary>
		DepthTest = 0x0B71,
		/// <summary>GL_PROJECTION_MATRIX</summary>
		ProjectionMatrix = 0x0BA7,
		/// <summary>GL_ALPHA_TEST</summary>
		AlphaTest = 0x0BC0,
		/// <summary>GL_BLEND</summary>
		Blend = 0x0BE2,
		/// <summary>GL_PERSPECTIVE_CORRECTION_HINT</summary>
		PerspectiveCorrectionHint = 0x0C50,
		/// <summary>GL_POLYGON_SMOOTH_HINT</summary>
		PolygonSmoothHint = 0x0C53,
		/// <summary>GL_TEXTURE_2D</summary>
		Texture2D = 0x0DE1,
		/// <summary>GL_NICEST</summary>
		Nicest = 0x1102,
		/// <summary>GL_UNSIGNED_BYTE</summary>
		UnsignedByte = 0x1401,
		/// <summary>GL_MODELVIEW</summary>
		ModelView = 0x1700,
		/// <summary>GL_PROJECTION</summary>
		Projection = 0x1701,
		/// <summary>GL_RGBA</summary>
		Rgba = 0x1908,
		/// <summary>GL_LINEAR</summary>
		Linear = 0x2601,
		/// <summary>GL_TEXTURE_MAG_FILTER</summary>
		TextureMagFilter = 0x2800,
		/// <summary>GL_TEXTURE_MIN_FILTER</summary>
		TextureMinFilter = 0x2801,
		/// <summary>GL_COLOR_BUFFER_BIT</summary>
		ColorBufferBit = 0x4000,
		/// <summary>GL_BGRA_EXT</summary>
		Bgra = 0x80E1
	}
}
