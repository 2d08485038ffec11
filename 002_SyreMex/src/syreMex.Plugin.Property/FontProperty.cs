/*
 * Keeps a font as its family name, size, style, unit and GDI character set instead of holding a
 * Font. The property can therefore be serialized, and the caller may dispose the font it passed
 * in. Every read of TypeSafeValue builds a separate Font, and the caller owns and must dispose it.
 * Interpolate returns the same instance, so the font stays unchanged until the next keyframe.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// フォントのプロパティ。フォントの指定を保持し、値を取得するたびに新しいFontを作ります
	/// </summary>
	[Serializable]
	public class FontProperty : IEffectProperty {
		private string name;
		private string familyName;
		private float size;
		private FontStyle style;
		private GraphicsUnit unit;
		private byte gdiCharSet;

		/// <summary>
		/// FontPropertyを初期化します。渡したフォントは破棄しても構いません
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="font">フォント</param>
		public FontProperty(string name, Font font) {
			this.name = name;
			familyName = font.FontFamily.Name;
			size = font.Size;
			style = font.Style;
			unit = font.Unit;
			gdiCharSet = font.GdiCharSet;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 新しいFontを取得します(使い終わったら破棄してください)
		/// </summary>
		public Font TypeSafeValue {
			// Two reads give two separate Font objects, and each one must be disposed.
			get { return new Font(familyName, size, style, unit, gdiCharSet); }
		}

		/// <summary>
		/// 次のキーフレームまでこの値を保ちます
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			return this;
		}
	}
}
