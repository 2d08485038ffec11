using System;

namespace syreMex.Data {
	/// <summary>
	/// コンポジションの設定
	/// </summary>
	[Serializable]
	internal class CompositionSetting {
		/// <summary>
		/// コンポジション名
		/// </summary>
		public string CompositionName = "";
		/// <summary>
		/// コンポジションコード
		/// </summary>
		public long CompositionCode;
	}
}
