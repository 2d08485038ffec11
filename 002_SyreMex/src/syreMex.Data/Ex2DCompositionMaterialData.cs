using System;

namespace syreMex.Data {
	/// <summary>
	/// 拡張2D合成マテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class Ex2DCompositionMaterialData : MaterialData {
		/// <summary>
		/// 拡張2D要素の保存データ
		/// </summary>
		public Ex2DMaterialElementData Ex2DData;
		/// <summary>
		/// 音声要素の保存データ
		/// </summary>
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public Ex2DCompositionMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
