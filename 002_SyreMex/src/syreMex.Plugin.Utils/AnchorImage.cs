using System;
using System.Drawing;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// 描画位置の基準点(アンカー)を持つ画像です
	/// </summary>
	public class AnchorImage : IDisposable {
		private Bitmap image;
		private PointF anchor;

		/// <summary>
		/// 画像と基準点を指定してAnchorImageを初期化します
		/// </summary>
		/// <param name="image">画像</param>
		/// <param name="anchorPoint">画像を描画する位置</param>
		public AnchorImage(Bitmap image, PointF anchorPoint) {
			this.image = image;
			this.anchor = anchorPoint;
		}

		/// <summary>
		/// 画像を取得します
		/// </summary>
		public Bitmap Image {
			get { return image; }
		}

		/// <summary>
		/// 画像を描画する位置を取得します
		/// </summary>
		public PointF AnchorPoint {
			get { return anchor; }
		}

		/// <summary>
		/// 画像を破棄します
		/// </summary>
		public void Dispose() {
			if (image != null) {
				image.Dispose();
				image = null;
			}
		}
	}
}
