namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 旧来の定義に従い、画像の大きさを変えることがあるエフェクトを表します。
	/// エフェクトメニューでは名前に「*」が付きます
	/// </summary>
	public interface IViolateImageEffect {
	}
}
