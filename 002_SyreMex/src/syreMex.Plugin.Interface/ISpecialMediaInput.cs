namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 専用のマテリアルをトラックに持たせる入力プラグインのインターフェースです
	/// </summary>
	internal interface ISpecialMediaInput : IMediaInput {
		/// <summary>
		/// トラックに使うマテリアルを作成します
		/// </summary>
		/// <param name="host">ホスト</param>
		/// <param name="parent">マテリアルを持つトラック</param>
		/// <returns>マテリアル</returns>
		InputMaterial GetMaterial(IHost host, TimelineTrack parent);

		/// <summary>
		/// トラックが使っているマテリアルを設定します
		/// </summary>
		/// <param name="material">マテリアル</param>
		void SetMaterial(InputMaterial material);
	}
}
