using System;
using syreMex.History;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// 高さを変え、履歴を要求するパネル内のコントロールのインターフェースです
	/// </summary>
	public interface ICommonControl {
		/// <summary>
		/// コントロールの高さが変わった時に発生します
		/// </summary>
		event EventHandler HeightChanged;

		/// <summary>
		/// 履歴への追加を要求する時に発生します
		/// </summary>
		event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 名前とタイムラインの境界の位置を取得又は設定します
		/// </summary>
		int SplitterDistance {
			get;
			set;
		}
	}
}
