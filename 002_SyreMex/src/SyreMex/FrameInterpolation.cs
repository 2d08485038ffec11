using System;

namespace syreMex{
	/// <summary>
	/// フレームの補間方法
	/// </summary>
	[Serializable]
	[Flags]
	internal enum FrameInterpolation{
		/// <summary>
		/// 補間なし
		/// </summary>
		None=0,
		/// <summary>
		/// ミックス
		/// </summary>
		Mix=1,
		/// <summary>
		/// シームレス
		/// </summary>
		Seamless=2
	}
}
