using System;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin.Utils {
	/// <summary>
	/// プロパティのキーフレーム(あるフレームでのプロパティの値)
	/// </summary>
	[Serializable]
	public class KeyFrame {
		private int frame;
		private IEffectProperty property;

		/// <summary>
		/// フレーム番号とその時点のプロパティを指定してKeyFrameを初期化します
		/// </summary>
		/// <param name="frame">フレーム番号</param>
		/// <param name="property">プロパティ</param>
		public KeyFrame(int frame, IEffectProperty property) {
			this.frame = frame;
			this.property = property;
		}

		/// <summary>
		/// フレーム番号を取得します
		/// </summary>
		public int Frame {
			get { return frame; }
		}

		/// <summary>
		/// このフレームでのプロパティを取得します
		/// </summary>
		public IEffectProperty Property {
			get { return property; }
		}
	}
}
