namespace syreMex.Plugin.Utils {
	/// <summary>
	/// ホストの状態を表します
	/// </summary>
	public enum PresentState {
		/// <summary>
		/// 初期化中
		/// </summary>
		Initialize,
		/// <summary>
		/// 待機中
		/// </summary>
		Ready,
		/// <summary>
		/// 処理中(出力中)
		/// </summary>
		WorkingNow,
		/// <summary>
		/// 終了中
		/// </summary>
		Closing
	}
}
