namespace syreMex.Plugin.Interface {
	/// <summary>
	/// タイムラインの表示倍率を変えられる編集コントロールのインターフェースです
	/// </summary>
	public interface IScalingTimeline {
		/// <summary>
		/// タイムラインの1目盛りのフレーム数を取得又は設定します
		/// </summary>
		int TimelineScale {
			get;
			set;
		}
	}
}
