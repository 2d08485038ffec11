using System;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// タイムラインを使用するエフェクトであることを表します。
	/// エフェクトメニューでは名前に「T」が付きます
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class UseTimelineAttribute : Attribute {
	}
}
