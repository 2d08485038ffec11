/*
 * Renderer that draws each image onto one ARGB bitmap through a GDI+ Graphics. The draw transform
 * comes from the material's parent chain and, when a camera is set, the camera's inverse
 * placement. The background color is the only setting. Changing it through the dialog clears the
 * canvas and raises HistoryRequest, so undo and redo go through SetSetting. SetProjectSize creates
 * the bitmap and Graphics, so it must run before drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// GDI+ で描くレンダラーです。
	/// マテリアルのアンカーポイント・回転・スケール・位置(と親、カメラ)の座標変換で画像を重ねます
	/// </summary>
	internal class GDIRenderer : IRenderer
	{
		Bitmap img;
		Graphics g;
		/// <summary>
		/// Null unless SetCamera received a GDICameraMaterial; other camera types mean no camera
		/// transform.
		/// </summary>
		GDICameraMaterial camera;
		Color backColor = Color.Transparent;

		/// <summary>
		/// 描画する大きさを指定して初期化します
		/// </summary>
		/// <param name="size">プロジェクトの大きさ</param>
		public GDIRenderer(Size size)
		{
			SetProjectSize(size);
		}

		#region IRenderer メンバ

		/// <summary>
		/// ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 画像をマテリアルの座標変換で描きます。GDI のマテリアルでなければ左上に描きます
		/// </summary>
		/// <param name="image">描く画像</param>
		/// <param name="material">トラックのマテリアル</param>
		/// <param name="index">フレーム番号</param>
		public void RenderingImage(AnchorImage image, MaterialTimeline material, int index)
		{
			using (Matrix m = new Matrix())
			{
				// Other materials keep the identity matrix and draw at the image's anchor point.
				if (material is GDIMaterial || material is GDICompositionMaterial)
				{
					if (camera != null)
					{
						// Search yields one depth for the material's chain and one for the
						// camera's chain.
						ParentIndex n = material.Search(camera);
						AppendTranslate(material, m, n.Material);
						// The camera's inverse is appended after the material's transform, so it
						// acts on scene coordinates.
						camera.AppendTranslate(m, n.Camera, 0);
					}
					else
					{
						// Without a camera, the whole parent chain is applied.
						AppendTranslate(material, m, int.MaxValue);
					}
				}
				g.Transform = m;
				// The anchor point is the image's top-left before the transform.
				g.DrawImage(image.Image, new RectangleF(image.AnchorPoint, image.Image.Size));
				// Resetting keeps this transform from carrying into the next draw.
				g.ResetTransform();
			}
		}

		/// <summary>
		/// 描いた画像の複製を取得します
		/// </summary>
		public Bitmap GetImage()
		{
			g.Flush();
			// Returns a copy, so later drawing does not change the caller's bitmap.
			return (Bitmap)img.Clone();
		}

		/// <summary>
		/// 背景色で塗りつぶします
		/// </summary>
		public void ClearImage()
		{
			g.Clear(backColor);
		}

		/// <summary>
		/// 描画する大きさを変えます
		/// </summary>
		/// <param name="size">プロジェクトの大きさ</param>
		public void SetProjectSize(Size size)
		{
			// Frees the previous bitmap and Graphics before creating new ones at the new size.
			Dispose();
			img = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			g = Graphics.FromImage(img);
		}

		/// <summary>
		/// カメラを設定します。GDI のカメラでなければカメラなしにします
		/// </summary>
		/// <param name="cam">カメラのマテリアル</param>
		public void SetCamera(MaterialTimeline cam)
		{
			camera = cam as GDICameraMaterial;
		}

		/// <summary>
		/// 設定のダイアログで背景色を変え、元に戻すヒストリを要求します
		/// </summary>
		public void Setting()
		{
			using (GDISettingWindow setting = new GDISettingWindow())
			{
				setting.Color = backColor;
				// Cancel leaves the color and the history unchanged.
				if (setting.ShowDialog() != DialogResult.OK) return;
				Color old = backColor;
				backColor = setting.Color;
				ClearImage();
				if (HistoryRequest != null)
				{
					// Undo restores the old color and redo the new one, both through SetSetting,
					// and each clears the canvas.
					HistoryRequest(this, HistoryFactory.MakeSingle(new Action<object>(SetSetting),
						new object[] { new GDIRendererSetting(old) }, new object[] { new GDIRendererSetting(backColor) }));
				}
			}
		}

		/// <summary>
		/// 設定(背景色)を取得します
		/// </summary>
		public object GetSetting()
		{
			return new GDIRendererSetting(backColor);
		}

		/// <summary>
		/// 設定(背景色)を復元します
		/// </summary>
		/// <param name="setting">GDIRendererSetting</param>
		public void SetSetting(object setting)
		{
			GDIRendererSetting gdi = setting as GDIRendererSetting;
			// Settings of other types are ignored.
			if (gdi == null) return;
			backColor = gdi.BackColor;
			ClearImage();
		}

		#endregion

		static void AppendTranslate(MaterialTimeline material, Matrix m, int depth)
		{
			// Any material that is not a GDIMaterial is cast to GDICompositionMaterial; callers
			// pass only these two.
			if (material is GDIMaterial) ((GDIMaterial)material).AppendTranslate(m, depth, 0);
			else ((GDICompositionMaterial)material).AppendTranslate(m, depth, 0);
		}

		/// <summary>
		/// 描画用の画像を解放します
		/// </summary>
		public void Dispose()
		{
			if (g != null) g.Dispose();
			if (img != null) img.Dispose();
			// Nulling the fields makes a second Dispose do nothing.
			g = null;
			img = null;
		}
	}
}
