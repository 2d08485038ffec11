using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// GDI マテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class GDIMaterialData : MaterialData {
		/// <summary>
		/// 位置のキーフレーム
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズのキーフレーム
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転のキーフレーム
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// アンカーポイントのキーフレーム
		/// </summary>
		public KeyFrame[] Anchor;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public GDIMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
