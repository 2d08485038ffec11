using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// 親を持つアイテム (IInputChild) の保存データ
	/// </summary>
	[Serializable]
	internal class InputChildData {
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName;
		/// <summary>
		/// メディアの種類
		/// </summary>
		public MediaType Type;
		/// <summary>
		/// 親の中でのコード
		/// </summary>
		public long InputCode;
	}
}
