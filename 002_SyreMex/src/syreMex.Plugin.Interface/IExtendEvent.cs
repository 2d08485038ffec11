using System;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 表示を展開・折りたたみできる編集コントロールのインターフェースです
	/// </summary>
	public interface IExtendEvent {
		/// <summary>
		/// 表示が展開又は折りたたまれた時に発生します
		/// </summary>
		event EventHandler ExtendMenu;
	}
}
