namespace syreMex.Plugin.Interface {
	/// <summary>
	/// エフェクトやマテリアルのプロパティのインターフェースです
	/// </summary>
	public interface IEffectProperty {
		/// <summary>
		/// プロパティ名を取得します
		/// </summary>
		string PropertyName {
			get;
		}

		/// <summary>
		/// このプロパティから次のキーフレームのプロパティまでを補間した値を取得します
		/// </summary>
		/// <param name="next">次のキーフレームのプロパティ(同じ型)</param>
		/// <param name="rate">次のキーフレームまでの割合(0以上1未満)</param>
		/// <returns>補間したプロパティ</returns>
		IEffectProperty Interpolate(IEffectProperty next, double rate);
	}
}
