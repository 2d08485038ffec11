using System;
using syreMex.Plugin.Interface;

namespace syreMex{
	/// <summary>
	/// コピーデータ構造体
	/// </summary>
	[Serializable]
	internal struct CopyData{
		/// <summary>
		/// シリアライズされたデータ
		/// </summary>
		public object SerializedData;
		/// <summary>
		/// インターフェース
		/// </summary>
		public Type Interfase;
		/// <summary>
		/// 使用中のレンダラー
		/// </summary>
		public SelectedRenderer Renderer;
		/// <summary>
		/// ホスト
		/// </summary>
		public IHost Host;
	}
}
