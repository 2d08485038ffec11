using System;
using syreMex.Plugin.Utils;

namespace syreMex {
	/// <summary>
	/// OpenGL のマテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class OpenGLMaterialData : MaterialData {
		/// <summary>
		/// アンカーポイントのキーフレーム
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 位置のキーフレーム
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// スケールのキーフレーム
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転のキーフレーム
		/// </summary>
		public KeyFrame[] Radian;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public OpenGLMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
