using System;

namespace syreMex.History {
	/// <summary>
	/// ヒストリの追加を要求するイベントのデータ
	/// </summary>
	public class HistoryEventArgs : EventArgs {
		private IHistory history;

		/// <summary>
		/// 追加するヒストリを指定してHistoryEventArgsを初期化します
		/// </summary>
		/// <param name="history">ヒストリ</param>
		public HistoryEventArgs(IHistory history) {
			this.history = history;
		}

		/// <summary>
		/// 追加するヒストリを取得します
		/// </summary>
		public virtual IHistory History {
			get { return history; }
		}
	}
}
