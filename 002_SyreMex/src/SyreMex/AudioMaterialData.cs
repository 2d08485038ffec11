using System;
using syreMex.Plugin.Utils;

namespace syreMex {
	/// <summary>
	/// 音声マテリアルの保存データ
	/// </summary>
	[Serializable]
	internal class AudioMaterialData : MaterialData {
		/// <summary>
		/// 右の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Right;
		/// <summary>
		/// 左の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Left;

		/// <summary>
		/// 共通の保存データを引き継いで初期化します
		/// </summary>
		/// <param name="data">MaterialTimeline の保存データ</param>
		public AudioMaterialData(MaterialData data) {
			EnableExpression = data.EnableExpression;
			Expression = data.Expression;
			Parent = data.Parent;
		}
	}
}
