/*
 * Composites images in software. It copies a bitmap's pixels into an int array at construction and
 * draws source images into that array by mapping each destination pixel back through the inverse
 * matrix. Each pixel is sampled bilinearly or by nearest neighbour and combined using one of many
 * blend modes, and the array is written back to the bitmap only when Flush is called. Draw finds
 * the destination rectangle covered by the transformed source corners. It then renders that
 * rectangle on the calling thread or splits its rows into non-overlapping bands, each drawn by its
 * own thread through one shared DrawJob. Draws do not appear in the target bitmap until Flush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace syreMex._2DUtils {
	/// <summary>
	/// 行列による変形、補間、ブレンドモードを指定して画像を合成する描画面です。
	/// 描画結果は Flush で元の画像に書き込まれます
	/// </summary>
	public class ExGraphics {
		private Bitmap target;
		private int width;
		private int height;
		/// <summary>
		/// Destination pixels in row-major order, width × height ints in 32bpp ARGB layout; every
		/// draw reads and writes here.
		/// </summary>
		private int[] pixels;
		private bool interpolation = true;
		/// <summary>
		/// The mode number is read by Compose. Mode 1 replaces, 20 to 23 go through NonSeparable
		/// and the rest through Separable, whose default treats 0 and any unlisted number as
		/// normal.
		/// </summary>
		private int blendMethod;
		private Matrix3D transform = new Matrix3D();

		/// <summary>
		/// 描画先の画像を指定して初期化します
		/// </summary>
		/// <param name="image">描画先の画像</param>
		public ExGraphics(Bitmap image) {
			target = image;
			width = image.Width;
			height = image.Height;
			pixels = ReadPixels(image);
		}

		/// <summary>
		/// バイリニア補間するかどうかを取得又は設定します (false で最近傍)
		/// </summary>
		public bool Interpolation {
			get { return interpolation; }
			set { interpolation = value; }
		}

		/// <summary>
		/// ブレンドモードを取得又は設定します
		/// (0:通常 1:置換 2:加算 3:減算 4:乗算 5:スクリーン 6:オーバーレイ 7:ハードライト 8:ソフトライト 9:ビビッドライト
		/// 10:リニアライト 11:ピンライト 12:覆い焼き(カラー) 13:覆い焼き(リニア) 14:焼き込み(カラー) 15:焼き込み(リニア)
		/// 16:比較(暗) 17:比較(明) 18:差の絶対値 19:除外 20:色相 21:彩度 22:カラー 23:明度)
		/// </summary>
		public int BlendMethod {
			get { return blendMethod; }
			set { blendMethod = value; }
		}

		/// <summary>
		/// 描画する画像に適用する変換を取得又は設定します
		/// </summary>
		public Matrix3D Transform {
			get { return transform; }
			set { transform = value; }
		}

		/// <summary>
		/// 画像を描画します
		/// </summary>
		/// <param name="image">描画する画像</param>
		/// <param name="point">変換前の座標での画像の左上の位置</param>
		public void DrawImage(Bitmap image, PointF point) {
			Draw(image, point, 1);
		}

		/// <summary>
		/// 描画先を行で分け、複数のスレッドで画像を描画します
		/// </summary>
		/// <param name="image">描画する画像</param>
		/// <param name="point">変換前の座標での画像の左上の位置</param>
		public void DrawImageMT(Bitmap image, PointF point) {
			// Uses the processor count as the thread count; Draw still caps it at the number of
			// rows covered.
			Draw(image, point, Environment.ProcessorCount);
		}

		/// <summary>
		/// 描画結果を描画先の画像に書き込みます
		/// </summary>
		public void Flush() {
			// The lock uses the size captured at construction and copies the whole array back,
			// overwriting the target's pixels.
			BitmapData data = target.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			target.UnlockBits(data);
		}

		/// <summary>
		/// 描画面を指定した色で塗りつぶします
		/// </summary>
		/// <param name="color">色</param>
		public void Clear(Color color) {
			int argb = color.ToArgb();
			// Ignores the blend mode and transform: every pixel is overwritten, alpha included.
			for (int i = 0; i < pixels.Length; i++) {
				pixels[i] = argb;
			}
		}

		private static int[] ReadPixels(Bitmap image) {
			int[] result = new int[image.Width * image.Height];
			// Requesting Format32bppArgb has GDI+ convert any source format. A 32bpp row takes
			// exactly width × 4 bytes, so a single contiguous copy fills the array.
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(data.Scan0, result, 0, result.Length);
			image.UnlockBits(data);
			return result;
		}

		private void Draw(Bitmap image, PointF point, int threads) {
			// Mapping runs from destination pixel back to source point, so a transform with no
			// inverse, such as a zero scale, draws nothing.
			Matrix3D inverse = transform.Inverse();
			if (inverse == null || image.Width == 0 || image.Height == 0) {
				return;
			}
			DrawJob job = new DrawJob(this, ReadPixels(image), image.Width, image.Height, point, inverse);

			// 画像の四隅を変換した範囲だけを描く
			float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
			// Pairing both xs with both ys gives all four corners, and only the bounding box of
			// their transformed positions is scanned.
			float[] xs = { point.X, point.X + image.Width };
			float[] ys = { point.Y, point.Y + image.Height };
			foreach (float x in xs) {
				foreach (float y in ys) {
					PointF p = transform.TransformPoint(x, y);
					left = Math.Min(left, p.X);
					top = Math.Min(top, p.Y);
					right = Math.Max(right, p.X);
					bottom = Math.Max(bottom, p.Y);
				}
			}
			// Clamped to the target, with Right exclusive: a box from −3.2 to 10.5 on an
			// 8-pixel-wide target gives Left 0 and Right 8.
			job.Left = (int)Math.Max(0, Math.Floor(left));
			job.Right = (int)Math.Min(width, Math.Ceiling(right));
			int y0 = (int)Math.Max(0, Math.Floor(top));
			int y1 = (int)Math.Min(height, Math.Ceiling(bottom));
			if (job.Left >= job.Right || y0 >= y1) {
				return;
			}

			// At most one band per row: 3 covered rows with 8 threads gives 3 bands.
			int bands = Math.Max(1, Math.Min(threads, y1 - y0));
			if (bands == 1) {
				job.DrawRows(y0, y1);
				return;
			}
			Thread[] workers = new Thread[bands];
			for (int i = 0; i < bands; i++) {
				// Integer division spreads the rows evenly: rows 0 to 10 in 3 bands become 0–3,
				// 3–6 and 6–10, with no gaps or overlap.
				int from = y0 + (y1 - y0) * i / bands;
				int to = y0 + (y1 - y0) * (i + 1) / bands;
				// from and to are declared inside the loop, so each delegate captures its own pair
				// rather than the values of the last iteration.
				workers[i] = new Thread(delegate() { job.DrawRows(from, to); });
				workers[i].Start();
			}
			for (int i = 0; i < bands; i++) {
				// Waits for every band so that all pixels are composed before Draw returns.
				workers[i].Join();
			}
		}

		/// <summary>
		/// 1回の描画で使う値をまとめたものです
		/// </summary>
		private class DrawJob {
			private ExGraphics g;
			private int[] src;
			private int sw;
			private int sh;
			private PointF origin;
			private Matrix3D inverse;
			public int Left;
			public int Right;

			public DrawJob(ExGraphics g, int[] src, int sw, int sh, PointF origin, Matrix3D inverse) {
				this.g = g;
				this.src = src;
				this.sw = sw;
				this.sh = sh;
				this.origin = origin;
				this.inverse = inverse;
			}

			public void DrawRows(int from, int to) {
				// Each DrawRows call allocates its own scratch buffer, so concurrent bands never
				// share one.
				double[] s = new double[4];
				for (int y = from; y < to; y++) {
					for (int x = Left; x < Right; x++) {
						// ピクセルの中心を元の画像の座標に戻す
						PointF p = inverse.TransformPoint(x + 0.5, y + 0.5);
						double sx = p.X - origin.X, sy = p.Y - origin.Y;
						// Points outside the source leave the destination pixel untouched. The
						// negated comparison also skips NaN coordinates.
						if (!(sx >= 0 && sy >= 0 && sx < sw && sy < sh)) {
							continue;
						}
						if (g.interpolation) {
							// Bilinear places sample centres at integer coordinates, so the
							// half-pixel offset added above is removed here.
							Bilinear(sx - 0.5, sy - 0.5, s);
						} else {
							Unpack(src[(int)sy * sw + (int)sx], s);
						}
						int i = y * g.width + x;
						// Each read-compose-write touches only index i, which lies in this band's
						// rows.
						g.pixels[i] = Compose(g.blendMethod, g.pixels[i], s);
					}
				}
			}

			private void Bilinear(double fx, double fy, double[] s) {
				int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
				double tx = fx - x0, ty = fy - y0;
				double a = 0, r = 0, gr = 0, b = 0;
				for (int j = 0; j < 2; j++) {
					for (int k = 0; k < 2; k++) {
						int x = x0 + k, y = y0 + j;
						// Neighbours outside the source add nothing, so edges fade to transparent
						// instead of repeating the border pixel.
						if (x < 0 || y < 0 || x >= sw || y >= sh) {
							continue;
						}
						double w = (k == 0 ? 1 - tx : tx) * (j == 0 ? 1 - ty : ty);
						int c = src[y * sw + x];
						double ca = ((c >> 24) & 0xFF) / 255.0 * w;
						// アルファを掛けた値で補間して色のにじみを防ぐ
						a += ca;
						r += ((c >> 16) & 0xFF) / 255.0 * ca;
						gr += ((c >> 8) & 0xFF) / 255.0 * ca;
						b += (c & 0xFF) / 255.0 * ca;
					}
				}
				s[0] = a;
				// Dividing by the summed alpha undoes the weighting. For example, opaque red and a
				// transparent pixel at equal weight give a = 0.5 and r = 1, not 0.5.
				s[1] = a > 0 ? r / a : 0;
				s[2] = a > 0 ? gr / a : 0;
				s[3] = a > 0 ? b / a : 0;
			}
		}

		private static void Unpack(int c, double[] v) {
			v[0] = ((c >> 24) & 0xFF) / 255.0;
			v[1] = ((c >> 16) & 0xFF) / 255.0;
			v[2] = ((c >> 8) & 0xFF) / 255.0;
			v[3] = (c & 0xFF) / 255.0;
		}

		private static int Pack(double a, double r, double g, double b) {
			return (ToByte(a) << 24) | (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b);
		}

		private static int ToByte(double v) {
			// Clamps to 0..1 before scaling, so out-of-range blend results saturate. For example,
			// 0.5 gives 127.5, which rounds away from zero to 128.
			return (int)Math.Round(Math.Min(1.0, Math.Max(0.0, v)) * 255.0, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 描画先の色に元の色をブレンドモードで合成します (W3C Compositing and Blending の式)
		/// </summary>
		private static int Compose(int mode, int backdrop, double[] s) {
			// Replace writes the source exactly, including its alpha, and ignores the backdrop.
			if (mode == 1) {
				// 置換
				return Pack(s[0], s[1], s[2], s[3]);
			}
			double[] d = new double[4];
			Unpack(backdrop, d);
			double sa = s[0], da = d[0];
			// In every other mode a fully transparent source leaves the backdrop unchanged.
			if (sa <= 0) {
				return backdrop;
			}
			double[] cs = { s[1], s[2], s[3] };
			double[] cb = { d[1], d[2], d[3] };
			double[] mixed = new double[3];
			if (mode >= 20 && mode <= 23) {
				NonSeparable(mode, cb, cs, mixed);
			} else {
				for (int i = 0; i < 3; i++) {
					mixed[i] = Separable(mode, cb[i], cs[i]);
				}
			}
			// Source-over alpha. Since sa > 0 here, oa is at least sa, so the division below never
			// divides by zero.
			double oa = sa + da * (1 - sa);
			double[] o = new double[3];
			for (int i = 0; i < 3; i++) {
				// The blended colour applies only where both layers are present (sa·da), and each
				// layer alone shows its own colour. For example, da = 0 makes o equal cs in every
				// mode.
				o[i] = (sa * (1 - da) * cs[i] + sa * da * mixed[i] + (1 - sa) * da * cb[i]) / oa;
			}
			return Pack(oa, o[0], o[1], o[2]);
		}

		private static double Separable(int mode, double cb, double cs) {
			switch (mode) {
				case 2: // 加算
				case 13: // 覆い焼き(リニア)
					return Math.Min(1, cb + cs);
				case 3: // 減算
					return Math.Max(0, cb - cs);
				case 4: // 乗算
					return cb * cs;
				case 5: // スクリーン
					return cb + cs - cb * cs;
				case 6: // オーバーレイ
					// Overlay is hard light with the backdrop and source swapped.
					return HardLight(cs, cb);
				case 7: // ハードライト
					return HardLight(cb, cs);
				case 8: // ソフトライト
					if (cs <= 0.5) {
						return cb - (1 - 2 * cs) * cb * (1 - cb);
					} else {
						// For a source above 0.5, dark backdrops use the cubic curve and the rest
						// use the square root.
						double dd = cb <= 0.25 ? ((16 * cb - 12) * cb + 4) * cb : Math.Sqrt(cb);
						return cb + (2 * cs - 1) * (dd - cb);
					}
				case 9: // ビビッドライト
					return cs <= 0.5 ? ColorBurn(cb, 2 * cs) : ColorDodge(cb, 2 * cs - 1);
				case 10: // リニアライト
					return Math.Min(1, Math.Max(0, cb + 2 * cs - 1));
				case 11: // ピンライト
					return cs <= 0.5 ? Math.Min(cb, 2 * cs) : Math.Max(cb, 2 * cs - 1);
				case 12: // 覆い焼き(カラー)
					return ColorDodge(cb, cs);
				case 14: // 焼き込み(カラー)
					return ColorBurn(cb, cs);
				case 15: // 焼き込み(リニア)
					return Math.Max(0, cb + cs - 1);
				case 16: // 比較(暗)
					return Math.Min(cb, cs);
				case 17: // 比較(明)
					return Math.Max(cb, cs);
				case 18: // 差の絶対値
					return Math.Abs(cb - cs);
				case 19: // 除外
					return cb + cs - 2 * cb * cs;
				default: // 通常
					return cs;
			}
		}

		private static double HardLight(double cb, double cs) {
			return cs <= 0.5 ? cb * 2 * cs : 1 - (1 - cb) * (1 - (2 * cs - 1));
		}

		private static double ColorDodge(double cb, double cs) {
			// Checked first so that a black backdrop stays 0 even when cs is 1.
			if (cb <= 0) {
				return 0;
			}
			return cs >= 1 ? 1 : Math.Min(1, cb / (1 - cs));
		}

		private static double ColorBurn(double cb, double cs) {
			// Checked first so that a white backdrop stays 1 even when cs is 0.
			if (cb >= 1) {
				return 1;
			}
			return cs <= 0 ? 0 : 1 - Math.Min(1, (1 - cb) / cs);
		}

		private static void NonSeparable(int mode, double[] cb, double[] cs, double[] result) {
			switch (mode) {
				case 20: // 色相
					SetLum(SetSat(cs, Sat(cb)), Lum(cb), result);
					break;
				case 21: // 彩度
					SetLum(SetSat(cb, Sat(cs)), Lum(cb), result);
					break;
				case 22: // カラー
					SetLum(cs, Lum(cb), result);
					break;
				// Compose calls this only for modes 20 to 23, so the default case handles 23.
				default: // 明度
					SetLum(cb, Lum(cs), result);
					break;
			}
		}

		private static double Lum(double[] c) {
			// Weighted luminance; the three weights sum to 1, so white gives 1 and black gives 0.
			return 0.3 * c[0] + 0.59 * c[1] + 0.11 * c[2];
		}

		private static double Sat(double[] c) {
			return Math.Max(c[0], Math.Max(c[1], c[2])) - Math.Min(c[0], Math.Min(c[1], c[2]));
		}

		private static void SetLum(double[] c, double l, double[] result) {
			double d = l - Lum(c);
			for (int i = 0; i < 3; i++) {
				result[i] = c[i] + d;
			}
			// 範囲外になった色を明度を保って収める
			double lum = Lum(result);
			// When shifting pushes a channel below 0 or above 1, the channels are scaled toward
			// lum, which keeps luminance and puts the extreme channel on the bound.
			double n = Math.Min(result[0], Math.Min(result[1], result[2]));
			double x = Math.Max(result[0], Math.Max(result[1], result[2]));
			for (int i = 0; i < 3; i++) {
				if (n < 0) {
					result[i] = lum + (result[i] - lum) * lum / (lum - n);
				} else if (x > 1) {
					result[i] = lum + (result[i] - lum) * (1 - lum) / (x - lum);
				}
			}
		}

		private static double[] SetSat(double[] c, double s) {
			double[] result = new double[3];
			int max = 0, min = 0;
			for (int i = 1; i < 3; i++) {
				if (c[i] > c[max]) max = i;
				if (c[i] < c[min]) min = i;
			}
			// A grey input has all channels equal and no hue, so every channel becomes 0.
			if (max == min) {
				return result;
			}
			int mid = 3 - max - min;
			// The middle channel keeps its relative place and the minimum stays 0 from the array's
			// initial value. For example, (0.2, 0.6, 1.0) with s = 0.5 gives (0, 0.25, 0.5).
			result[mid] = (c[mid] - c[min]) * s / (c[max] - c[min]);
			result[max] = s;
			return result;
		}
	}
}
