/*
 * Supports text animators: TrimText turns the 開始, 終了 and オフセット percentages into a 0 to 1 weight
 * for each character, and RenderingImage draws characters whose scale, angle, location and colours
 * have already been set. Rendering shifts each character by the margins before it on its line. It
 * then turns the character around a centre that Anchor takes from the character, its line or the
 * whole text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using syreMex.Data;
using syreMex.Expression;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// テキストアニメータが使うメソッド集です
	/// </summary>
	internal static class TextUtils
	{
		/// <summary>
		/// アニメータを適用する範囲の文字と、その文字に適用する割合(0～1)を取得します。
		/// 範囲は「開始」「終了」「オフセット」のプロパティ(全体に対する%)で表します
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="property">アニメータのプロパティ</param>
		/// <param name="random">文字の順番をランダムにするかどうか</param>
		/// <param name="seed">ランダムのシード値</param>
		/// <param name="type">範囲の単位 type=0:文字 type=1:行 type=2:比例(文字の幅)</param>
		/// <returns>テキストのすべての文字と適用する割合の組(範囲外の文字は0)</returns>
		public static KeyValuePair<CharacterElement, float>[] TrimText(TextElement text, IEffectProperty[] property, bool random, int seed, int type)
		{
			float start = Percent(property, "開始", 0f);
			float end = Percent(property, "終了", 100f);
			// Either order is accepted; the offset then moves both ends, so the range may leave 0
			// to 100 and units outside it get weight 0.
			if (start > end)
			{
				float t = start;
				start = end;
				end = t;
			}
			float offset = Percent(property, "オフセット", 0f);
			start += offset;
			end += offset;

			// 範囲の単位ごとに文字をまとめる
			CharacterElement[] chars = text.Characters;
			List<List<CharacterElement>> units = new List<List<CharacterElement>>();
			for (int i = 0; i < chars.Length; i++)
			{
				// A new unit starts at every character unless type is 1, where consecutive
				// characters with the same Line share one unit.
				if (type != 1 || units.Count == 0 || units[units.Count - 1][0].Line != chars[i].Line)
					units.Add(new List<CharacterElement>());
				units[units.Count - 1].Add(chars[i]);
			}
			int[] order = new int[units.Count];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			if (random)
			{
				Random r = new Random(seed);
				// Seeded shuffle, so a given seed always gives the same order; it decides which
				// units fall where in 0 to 100, not the order of the result.
				for (int i = order.Length - 1; i > 0; i--)
				{
					int j = r.Next(i + 1);
					int t = order[i];
					order[i] = order[j];
					order[j] = t;
				}
			}

			// 単位が全体に占める幅(比例では文字の幅、それ以外は同じ幅)
			float[] widths = new float[units.Count];
			float total = 0f;
			for (int i = 0; i < units.Count; i++)
			{
				widths[i] = type == 2 ? units[i][0].Size.Width : 1f;
				total += widths[i];
			}

			Dictionary<CharacterElement, float> weight = new Dictionary<CharacterElement, float>();
			float position = 0f;
			for (int i = 0; i < order.Length; i++)
			{
				int u = order[i];
				float a = position / total * 100f;
				position += widths[u];
				float b = position / total * 100f;
				// Weight is the share of the unit's span a to b that lies inside start to end.
				// With four equal units and a range of 30 to 75, unit 1 covers 25 to 50 and gets
				// (50-30)/25 = 0.8, unit 2 gets 1, and units 0 and 3 get 0.
				float w = b > a ? (Math.Min(b, end) - Math.Max(a, start)) / (b - a) : 0f;
				w = Math.Max(0f, Math.Min(1f, w));
				for (int j = 0; j < units[u].Count; j++) weight[units[u][j]] = w;
			}

			KeyValuePair<CharacterElement, float>[] result = new KeyValuePair<CharacterElement, float>[chars.Length];
			for (int i = 0; i < chars.Length; i++)
				result[i] = new KeyValuePair<CharacterElement, float>(chars[i], weight[chars[i]]);
			return result;
		}

		/// <summary>
		/// テキストを画像に描画します。
		/// 各文字を字送りでずらし、アンカーポイントを中心にスケール・回転して移動量だけ動かし、線と文字色で描きます
		/// </summary>
		/// <param name="text">テキスト</param>
		/// <param name="size">画像の大きさ</param>
		/// <returns>32bitARGBの画像</returns>
		public static Bitmap RenderingImage(TextElement text, Size size)
		{
			Bitmap image = PluginUtils.NullImage(size);
			CharacterElement[] chars = text.Characters;
			if (chars.Length == 0) return image;

			// 字送りをした位置
			PointF[] origins = new PointF[chars.Length];
			float margin = 0f;
			for (int i = 0; i < chars.Length; i++)
			{
				// Margins add up along a line and restart at each new Line; with margins 2 and 3,
				// the third character on a line moves right by 5.
				if (i > 0 && chars[i].Line != chars[i - 1].Line) margin = 0f;
				origins[i] = new PointF(chars[i].Origin.X + margin, chars[i].Origin.Y);
				margin += chars[i].Margin;
			}

			using (Graphics g = Graphics.FromImage(image))
			using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				// Converts the font's point size to pixels at the image DPI; 12 pt at 96 dpi gives
				// 16.
				float emSize = g.DpiY * text.Font.SizeInPoints / 72f;
				for (int i = 0; i < chars.Length; i++)
				{
					CharacterElement c = chars[i];
					PointF anchor = Anchor(chars, origins, i, text.Anchor);
					using (GraphicsPath path = new GraphicsPath())
					using (Matrix m = new Matrix())
					{
						path.AddString(c.Character, text.Font.FontFamily, (int)text.Font.Style, emSize, origins[i], format);
						// In this appended order the anchor moves to the origin, the path is
						// scaled and rotated there, then moved back plus the character's location.
						m.Translate(-anchor.X, -anchor.Y, MatrixOrder.Append);
						m.Scale(c.Scale.Width, c.Scale.Height, MatrixOrder.Append);
						m.Rotate(c.Angle, MatrixOrder.Append);
						m.Translate(anchor.X + c.Location.X, anchor.Y + c.Location.Y, MatrixOrder.Append);
						path.Transform(m);
						// The outline is drawn before the fill, so the fill covers the inner half
						// of the stroke; a zero width or a fully transparent pen colour skips it.
						if (c.Width > 0f && c.PenColor.A > 0)
						{
							using (Pen pen = new Pen(c.PenColor, c.Width))
							{
								pen.LineJoin = LineJoin.Round;
								g.DrawPath(pen, path);
							}
						}
						using (Brush brush = new SolidBrush(c.BrushColor))
						{
							g.FillPath(brush, path);
						}
					}
				}
			}
			return image;
		}

		// 範囲のプロパティの値(%)。なければ既定値
		private static float Percent(IEffectProperty[] property, string name, float value)
		{
			SingleProperty p = ExpressionUtils.GetProperty(property, name) as SingleProperty;
			return p != null ? p.TypeSafeValue : value;
		}

		// スケールと回転の中心。type=0:文字 type=1:行 type=2:全体 の範囲の中心
		private static PointF Anchor(CharacterElement[] chars, PointF[] origins, int index, int type)
		{
			RectangleF bounds = RectangleF.Empty;
			for (int i = 0; i < chars.Length; i++)
			{
				if (type == 0 ? i == index : type == 1 ? chars[i].Line == chars[index].Line : true)
				{
					RectangleF r = new RectangleF(origins[i], chars[i].Size);
					bounds = bounds.IsEmpty ? r : RectangleF.Union(bounds, r);
				}
			}
			return new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
		}
	}
}
