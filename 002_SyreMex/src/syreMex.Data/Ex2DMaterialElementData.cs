using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// 合成素材の拡張2D要素の保存データ
	/// </summary>
	[Serializable]
	internal class Ex2DMaterialElementData {
		/// <summary>
		/// ブレンドモードのキーフレーム
		/// </summary>
		public KeyFrame[] Blend;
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
		/// 補間のキーフレーム
		/// </summary>
		public KeyFrame[] Interpolation;
	}
}
