using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 真偽値のプロパティ
	/// </summary>
	[Serializable]
	public class BooleanProperty : IEffectProperty {
		private string name;
		private bool value;

		/// <summary>
		/// BooleanPropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="value">値</param>
		public BooleanProperty(string name, bool value) {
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
		/// 値を取得します
		/// </summary>
		public bool TypeSafeValue {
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
