/*
 * Turns one track frame into an OpenGL texture, a column-major model matrix and an optional
 * camera, ready to be drawn on the current context. SetTexture must run while the target context
 * is current. It creates a texture name on its first call and overwrites that same texture on
 * later frames. Clear only drops the per-frame flag and camera, so the texture name survives until
 * the next SetTexture. IsSet, TextureSize, Camera and GetMatrix expose what the last SetTexture
 * produced.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using syreMex.Plugin.Utils;

namespace syreMex._3DUtils {
	/// <summary>
	/// OpenGL で描画する板1枚 (トラックの画像のテクスチャ、マテリアルによるモデルの行列、映すカメラ) です。
	/// 描画するコンテキストが現在のコンテキストのときに使います
	/// </summary>
	internal class ImagePanel : IDisposable {
		/// <summary>
		/// OpenGL texture name; 0 means none has been generated yet.
		/// </summary>
		uint texture;
		/// <summary>
		/// True from SetTexture until Clear or Dispose.
		/// </summary>
		bool set;
		Size textureSize;
		Camera camera;
		double[] matrix;

		/// <summary>
		/// 画像をテクスチャにし、マテリアル(とカメラ)から座標変換を求めます
		/// </summary>
		/// <param name="image">トラックの画像</param>
		/// <param name="material">トラックのマテリアル</param>
		/// <param name="cameraMaterial">カメラのマテリアル(なければ null)</param>
		/// <param name="index">フレーム番号</param>
		public void SetTexture(AnchorImage image, OpenGLMaterial material, OpenGLCameraMaterial cameraMaterial, int index) {
			Matrix4D m = new Matrix4D();
			// Reset first so that a frame without a camera material does not keep the previous
			// frame's camera.
			camera = null;
			if (cameraMaterial != null) {
				// The search result supplies both the limit passed to AppendTranslation and the
				// index of the camera taken from the camera material.
				ParentIndex n = material.Search(cameraMaterial);
				material.AppendTranslation(m, n.Material, 0);
				camera = cameraMaterial.GetCamera(n.Camera, 0);
			} else {
				// With no camera, int.MaxValue is passed as the limit in place of a searched one.
				material.AppendTranslation(m, int.MaxValue, 0);
			}
			matrix = m.GetMatrix();

			// テクスチャは下の行から
			textureSize = image.Image.Size;
			// 4 bytes per pixel, because the bitmap is locked as 32bpp ARGB; the rows in the
			// buffer are packed with no padding.
			int stride = textureSize.Width * 4;
			byte[] pixels = new byte[stride * textureSize.Height];
			BitmapData data = image.Image.LockBits(new Rectangle(Point.Empty, textureSize), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < textureSize.Height; y++) {
				// The locked bitmap is top-down and may have a padded stride, so each row y is
				// copied on its own into row Height−1−y. This puts the bottom row first, matching
				// OpenGL's bottom-left origin. With height 3, for example, row 0 lands at offset 2
				// × stride.
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)data.Stride * y), pixels, stride * (textureSize.Height - 1 - y), stride);
			}
			image.Image.UnlockBits(data);
			// A name is generated only once; later frames replace the image of the same texture.
			if (texture == 0) {
				uint[] names = new uint[1];
				gl.GenTextures(1, names);
				texture = names[0];
			}
			gl.BindTexture(GLFlags.Texture2D, texture);
			gl.TexParameter(GLFlags.Texture2D, GLFlags.TextureMinFilter, GLFlags.Linear);
			gl.TexParameter(GLFlags.Texture2D, GLFlags.TextureMagFilter, GLFlags.Linear);
			// Bgra matches the in-memory byte order of Format32bppArgb, so the bytes are passed
			// without reordering.
			gl.TexImage2D(GLFlags.Texture2D, 0, GLFlags.Rgba, textureSize.Width, textureSize.Height, 0, GLFlags.Bgra, GLFlags.UnsignedByte, pixels);
			set = true;
		}

		/// <summary>
		/// このフレームの画像が設定されているかどうかを返します
		/// </summary>
		public bool IsSet() {
			return set;
		}

		/// <summary>
		/// テクスチャの大きさを取得します
		/// </summary>
		public Size TextureSize {
			get { return textureSize; }
		}

		/// <summary>
		/// 映すカメラを取得します。既定のカメラで映すときは null です
		/// </summary>
		public Camera Camera {
			get { return camera; }
		}

		/// <summary>
		/// モデルの行列 (OpenGL に渡す列優先の16個の要素) を取得します
		/// </summary>
		public double[] GetMatrix() {
			return matrix;
		}

		/// <summary>
		/// テクスチャを描画に使います
		/// </summary>
		public void BindTexture() {
			gl.BindTexture(GLFlags.Texture2D, texture);
		}

		/// <summary>
		/// 画像の設定を外します。テクスチャは次のフレームに使います
		/// </summary>
		public void Clear() {
			// The texture name is kept so the next frame reuses it.
			set = false;
			camera = null;
		}

		/// <summary>
		/// テクスチャを手放します。テクスチャはコンテキストと一緒に破棄されます
		/// </summary>
		public void Dispose() {
			// The name is only forgotten, so the next SetTexture generates a fresh one.
			texture = 0;
			set = false;
		}
	}
}
