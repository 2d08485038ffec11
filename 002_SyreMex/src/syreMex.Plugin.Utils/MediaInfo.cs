using System.Drawing;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// メディアの情報を表します
	/// </summary>
	public class MediaInfo {
		private int length;
		private Size size;
		private MediaType type;
		private double rate;

		/// <summary>
		/// メディアの情報を初期化します
		/// </summary>
		/// <param name="length">長さ</param>
		/// <param name="size">画像サイズ</param>
		/// <param name="type">メディアの種類</param>
		/// <param name="rate">フレームレート</param>
		public MediaInfo(int length, Size size, MediaType type, double rate) {
			this.length = length;
			this.size = size;
			this.type = type;
			this.rate = rate;
		}

		/// <summary>
		/// 長さを取得します
		/// </summary>
		public int Length {
			get { return length; }
		}

		/// <summary>
		/// 画像サイズを取得します
		/// </summary>
		public Size Size {
			get { return size; }
		}

		/// <summary>
		/// メディアの種類を取得します
		/// </summary>
		public MediaType Type {
			get { return type; }
		}

		/// <summary>
		/// フレームレートを取得します
		/// </summary>
		public double Rate {
			get { return rate; }
		}
	}
}
