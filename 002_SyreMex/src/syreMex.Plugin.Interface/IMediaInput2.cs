namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 1つのファイルから複数のメディア(子)を読み込む入力プラグインのインターフェースです
	/// </summary>
	public interface IMediaInput2 : IMediaInput {
		/// <summary>
		/// ファイルに含まれるメディアを取得します
		/// </summary>
		/// <returns>子のメディアの配列 (それぞれ IInputChild を実装します)</returns>
		IMediaInput[] GetInputs();
	}
}
