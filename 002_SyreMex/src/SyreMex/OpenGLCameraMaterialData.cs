using System;
using syreMex.Plugin.Utils;

namespace syreMex {
	/// <summary>
	/// OpenGL のカメラのマテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class OpenGLCameraMaterialData : MaterialData {
		/// <summary>
		/// 位置のキーフレーム
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// 注視点のキーフレーム
		/// </summary>
		public KeyFrame[] Target;
		/// <summary>
		/// 回転のキーフレーム
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// スケールのキーフレーム
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// オプションのキーフレーム
		/// </summary>
		public KeyFrame[] Option;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public OpenGLCameraMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
