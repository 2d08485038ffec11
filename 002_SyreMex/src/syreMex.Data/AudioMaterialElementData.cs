using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data {
	/// <summary>
	/// 合成素材の音声要素の保存データ
	/// </summary>
	[Serializable]
	internal class AudioMaterialElementData {
		/// <summary>
		/// 右の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Right;
		/// <summary>
		/// 左の音量のキーフレーム
		/// </summary>
		public KeyFrame[] Left;
	}
}
