/*
 * Event data pairing an IHistory entry with a message, both fixed at construction.
 * EffectEditWindow forwards these from its collection's HistoryRequest event.
 */
using System;
using NiVE2.Utils.History;

namespace NiVE2
{
	/// <summary>履歴関係のイベント引数</summary>
	internal class HistoryEventArgs : EventArgs
	{
		#region フィールド
		private IHistory hist;
		private string mes = "";
		#endregion
		#region メソッド
		/// <summary>作成時にメッセージを指定する場合に使用</summary>
		/// <param name="history">履歴情報</param>
		/// <param name="message">メッセージ</param>
		public HistoryEventArgs(IHistory history, string message)
		{
			this.hist = history;
			// Overwrites the "" initial value, so a null message argument makes Message null.
			this.mes = message;
		}
		#endregion
		#region プロパティ
		/// <summary>メッセージ</summary>
		public string Message
		{
			get { return this.mes; }
		}

		/// <summary>履歴情報</summary>
		public IHistory History
		{
			get { return this.hist; }
		}
		#endregion
	}
}
