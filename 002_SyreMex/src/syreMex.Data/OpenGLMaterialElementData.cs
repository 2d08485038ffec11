using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// 合成素材の OpenGL 要素の保存データ
	/// </summary>
	[Serializable]
	internal class OpenGLMaterialElementData {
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
	}
}
