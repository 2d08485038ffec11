using System;

namespace syreMex.Data {
	/// <summary>
	/// OpenGL 合成マテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class OpenGLCompositionMaterialData : MaterialData {
		/// <summary>
		/// OpenGL 要素の保存データ
		/// </summary>
		public OpenGLMaterialElementData OpenGLData;
		/// <summary>
		/// 音声要素の保存データ
		/// </summary>
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public OpenGLCompositionMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
