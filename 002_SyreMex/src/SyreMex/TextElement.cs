using System;
using System.Drawing;

namespace syreMex
{
	/// <summary>
	/// アニメータが加工するテキスト (文字ごとの要素とフォント)
	/// </summary>
	internal class TextElement
	{
		/// <summary>
		/// フォント
		/// </summary>
		public Font Font;

		/// <summary>
		/// アンカーポイントの範囲 (0:文字 1:行 2:全体)
		/// </summary>
		public int Anchor;

		/// <summary>
		/// 文字ごとの要素
		/// </summary>
		public CharacterElement[] Characters;

		/// <summary>
		/// 値を指定して初期化します
		/// </summary>
		/// <param name="font">フォント</param>
		/// <param name="anchor">アンカーポイントの範囲</param>
		/// <param name="characters">文字ごとの要素</param>
		public TextElement(Font font, int anchor, CharacterElement[] characters)
		{
			Font = font;
			Anchor = anchor;
			Characters = characters;
		}
	}
}
