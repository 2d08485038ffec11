using System;

namespace syreMex.Data {
	/// <summary>
	/// コンポジションの保存データ
	/// </summary>
	[Serializable]
	internal class CompositionData {
		/// <summary>
		/// コンポジションの設定
		/// </summary>
		public CompositionSetting Setting;
	}
}
