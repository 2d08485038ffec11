using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 文字列のプロパティ
	/// </summary>
	[Serializable]
	public class StringProperty : IEffectProperty {
		private string name;
		private string value;

		/// <summary>
		/// StringPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">文字列</param>
		public StringProperty(string name, string value) {
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 文字列を取得します
		/// </summary>
		public string TypeSafeValue {
			get { return value; }
		}

		/// <summary>
		/// 次のキーフレームまでこの値を保ちます
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			return this;
		}
	}
}
