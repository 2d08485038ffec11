using System.Collections.Generic;

namespace syreMex.History {
	/// <summary>
	/// ヒストリ一覧から外れた、復元に使うヒストリを捨てておくごみ箱
	/// </summary>
	public class TrashCan {
		private List<IHistory> histories = new List<IHistory>();

		/// <summary>
		/// ヒストリをごみ箱に捨てます
		/// </summary>
		/// <param name="history">ヒストリ</param>
		public void Dump(IHistory history) {
			histories.Add(history);
		}
	}
}
