using System;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 合成素材を構成する素材要素のインターフェースです
	/// </summary>
	internal interface ICompositionMaterialElement {
		/// <summary>
		/// プロパティをエクスプレッションにコピーする要求があった時に発生します
		/// </summary>
		event EventHandler<MaterialElementExpressionEventArgs> AddExpressionCode;

		/// <summary>
		/// プロパティをクリップボードに厳密コピーする要求があった時に発生します
		/// </summary>
		event EventHandler<MaterialElementExpressionEventArgs> CopyExpressionCode;
	}
}
