using syreMex.Properties;
using System;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Interface;

namespace syreMex{
	/// <summary>
	/// 使用可能なレンダラー
	/// </summary>
	[Flags]
	[Serializable]
	internal enum SelectedRenderer{
		/// <summary>
		/// GDI32
		/// </summary>
		GDI=0,
		/// <summary>
		/// OpenGL
		/// </summary>
		OpenGL=1,
		/// <summary>
		/// 2Dゴリゴリ
		/// </summary>
		Ex2D=2
	}
}
