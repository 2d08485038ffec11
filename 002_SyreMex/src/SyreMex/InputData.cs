using System;

namespace syreMex{
	/// <summary>
	/// 読み込んだアイテムの保存データ
	/// </summary>
	[Serializable]
	internal struct InputData{
		/// <summary>
		/// ファイル名
		/// </summary>
		public string Filename;
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName;
	}
}
