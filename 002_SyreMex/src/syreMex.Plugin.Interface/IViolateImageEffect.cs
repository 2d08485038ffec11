namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 旧来の定義 (画像に違反するエフェクト) を使うエフェクトであることを表します。
	/// エフェクトメニューでは名前に「*」が付きます
	/// </summary>
	public interface IViolateImageEffect {
	}
}
