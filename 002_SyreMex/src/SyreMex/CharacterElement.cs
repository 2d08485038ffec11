using System.Drawing;

namespace syreMex
{
	/// <summary>
	/// テキストの1文字です。
	/// 文字と並べた位置を持ち、アニメータが色・線幅・字送り・位置・スケール・回転を書き換えます
	/// </summary>
	internal class CharacterElement
	{
		/// <summary>
		/// 文字
		/// </summary>
		public string Character;
		/// <summary>
		/// 何行目か(0から)
		/// </summary>
		public int Line;
		/// <summary>
		/// 並べた位置(文字の左上)
		/// </summary>
		public PointF Origin;
		/// <summary>
		/// 文字の大きさ(送り幅と行の高さ)
		/// </summary>
		public SizeF Size;
		/// <summary>
		/// 文字色
		/// </summary>
		public Color BrushColor;
		/// <summary>
		/// 線の色
		/// </summary>
		public Color PenColor;
		/// <summary>
		/// 線幅(0で線なし)
		/// </summary>
		public float Width;
		/// <summary>
		/// 字送り(この文字より後ろの同じ行の文字をずらす量)
		/// </summary>
		public float Margin;
		/// <summary>
		/// 並べた位置からの移動量
		/// </summary>
		public PointF Location;
		/// <summary>
		/// スケール(1で等倍)
		/// </summary>
		public SizeF Scale = new SizeF(1f, 1f);
		/// <summary>
		/// 回転角度(度)
		/// </summary>
		public float Angle;

		/// <summary>
		/// 文字と並べた位置、色を指定して初期化します
		/// </summary>
		/// <param name="character">文字</param>
		/// <param name="line">何行目か</param>
		/// <param name="origin">並べた位置</param>
		/// <param name="size">文字の大きさ</param>
		/// <param name="color">文字と線の色</param>
		public CharacterElement(string character, int line, PointF origin, SizeF size, Color color)
		{
			Character = character;
			Line = line;
			Origin = origin;
			Size = size;
			BrushColor = color;
			PenColor = color;
		}
	}
}
