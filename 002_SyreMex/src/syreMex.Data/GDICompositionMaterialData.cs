using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// GDICompositionMaterial の保存データ
	/// </summary>
	[Serializable]
	internal class GDICompositionMaterialData : MaterialData {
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
		/// アンカーポイントのキーフレーム
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 右の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Right;
		/// <summary>
		/// 左の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Left;

		/// <summary>
		/// MaterialTimeline の保存データ(エクスプレッションと親)を引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public GDICompositionMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
