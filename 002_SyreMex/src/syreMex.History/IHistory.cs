using System;

namespace syreMex.History {
	/// <summary>
	/// 元に戻す・やり直しのできるヒストリの要素を表します
	/// </summary>
	public interface IHistory : IDisposable {
		/// <summary>
		/// ヒストリの種類を取得します
		/// </summary>
		HistoryType Type { get; }

		/// <summary>
		/// 変更を元に戻します
		/// </summary>
		void Undo();

		/// <summary>
		/// 元に戻した変更をやり直します
		/// </summary>
		void Redo();
	}
}
