using System;
using syreMex.Plugin.Utils;

namespace syreMex {
	/// <summary>
	/// 拡張2Dマテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class Ex2DMaterialData : MaterialData {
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

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public Ex2DMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
