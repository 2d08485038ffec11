namespace syreMex.Plugin.Interface {
	/// <summary>
	/// トラックの移動にあわせてキーフレームを動かせる編集コントロールのインターフェースです
	/// </summary>
	public interface ISynchronizeKeyFrame {
		/// <summary>
		/// トラックの移動にあわせて動かすかどうかを取得します
		/// </summary>
		bool Synchronize {
			get;
		}

		/// <summary>
		/// すべてのキーフレームを指定したフレーム数だけ動かします
		/// </summary>
		/// <param name="moved">動かすフレーム数</param>
		void SynchronizeKeyFrame(int moved);
	}
}
