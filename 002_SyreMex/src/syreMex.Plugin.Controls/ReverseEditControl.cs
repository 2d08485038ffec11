namespace syreMex.Plugin.Controls {
	/// <summary>
	/// 反転するかどうか(BooleanProperty)を編集するコントロール
	/// </summary>
	public class ReverseEditControl : BooleanEditControl {
		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		public ReverseEditControl(string name)
			: base(name, "反転する") {
		}
	}
}
