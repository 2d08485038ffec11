using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Property {
	/// <summary>
	/// 項目から1つを選ぶプロパティ
	/// </summary>
	[Serializable]
	public class SelectableProperty : IEffectProperty {
		private string name;
		private string[] items;
		private int index;

		/// <summary>
		/// SelectablePropertyを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="items">項目</param>
		/// <param name="index">選んだ項目のインデックス</param>
		public SelectableProperty(string name, string[] items, int index) {
			this.name = name;
			this.items = items;
			this.index = index;
		}

		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// 選んだ項目のインデックスを取得します
		/// </summary>
		public int TypeSafeValue {
			get { return index; }
		}

		/// <summary>
		/// 項目を取得します
		/// </summary>
		public string[] Items {
			get { return items; }
		}

		/// <summary>
		/// 次のキーフレームまでこの値を保ちます
		/// </summary>
		public IEffectProperty Interpolate(IEffectProperty next, double rate) {
			return this;
		}
	}
}
