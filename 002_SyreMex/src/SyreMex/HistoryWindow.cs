/*
 * Tool window listing history entries as HistoryElement controls, with current as the index of the
 * last applied entry. Adding an entry drops every entry after current. Undo and Redo move current
 * one step and call the entry's Undo or Redo. Clicking an entry steps repeatedly to it, and each
 * step refreshes the statuses and raises DoHistory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.History;

namespace syreMex
{
	/// <summary>
	/// 操作の履歴を並べ、元に戻す・やり直すウインドウです
	/// </summary>
	class HistoryWindow : Form
	{
		/// <summary>
		/// 元に戻す・やり直すをしたときに呼び出されます
		/// </summary>
		public event EventHandler DoHistory;

		Panel panel;
		List<HistoryElement> elements = new List<HistoryElement>();
		TrashCan trash = new TrashCan();
		/// <summary>
		/// Index of the last applied entry; -1 when the list is empty.
		/// </summary>
		int current = -1;
		readonly Size referenceSize = new Size(300, 116);

		/// <summary>
		/// ウインドウを初期化します
		/// </summary>
		public HistoryWindow()
		{
			panel = new Panel();
			panel.AutoScroll = true;
			panel.Dock = DockStyle.Fill;
			Controls.Add(panel);
			Text = "ヒストリー";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Size = referenceSize;
		}

		/// <summary>
		/// 閉じるボタンでは隠すだけにします(ウインドウメニューからまた表示します)
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a user close is turned into hiding; closes for other reasons proceed.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// ウインドウの初期サイズです
		/// </summary>
		public Size ReferenceSize
		{
			get { return referenceSize; }
		}

		/// <summary>
		/// 履歴を追加します。やり直せる履歴は捨てられます
		/// </summary>
		/// <param name="history">追加する履歴</param>
		public void AddHistory(IHistory history)
		{
			while (elements.Count > current + 1) RemoveLast();
			// Entries after current were removed above, so the new entry becomes both the last and
			// the current one.
			HistoryElement element = new HistoryElement(history, trash);
			element.Dock = DockStyle.Top;
			element.Click += new EventHandler(element_Click);
			panel.Controls.Add(element);
			panel.Controls.SetChildIndex(element, 0);
			elements.Add(element);
			current = elements.Count - 1;
			ShowStatus();
			panel.ScrollControlIntoView(element);
		}

		/// <summary>
		/// 履歴をすべて捨てます
		/// </summary>
		public void ClearHistory()
		{
			while (elements.Count > 0) RemoveLast();
			current = -1;
		}

		/// <summary>
		/// 最後の操作を元に戻します
		/// </summary>
		public void Undo()
		{
			// The entry at index 0 is never undone: from current 1, one Undo reaches 0 and later
			// calls return.
			if (current < 1) return;
			elements[current].History.Undo();
			current--;
			ShowStatus();
			OnDoHistory(EventArgs.Empty);
		}

		/// <summary>
		/// 元に戻した操作をやり直します
		/// </summary>
		public void Redo()
		{
			// Nothing to redo when current is already the last entry.
			if (current >= elements.Count - 1) return;
			current++;
			elements[current].History.Redo();
			ShowStatus();
			OnDoHistory(EventArgs.Empty);
		}

		void RemoveLast()
		{
			HistoryElement element = elements[elements.Count - 1];
			elements.RemoveAt(elements.Count - 1);
			panel.Controls.Remove(element);
			element.Dispose();
		}

		void ShowStatus()
		{
			for (int i = 0; i < elements.Count; i++)
			{
				// Status 1 marks the current entry, 0 the entries before it and 2 those after it.
				elements[i].Status = i == current ? 1 : (i < current ? 0 : 2);
			}
		}

		void element_Click(object sender, EventArgs e)
		{
			// With four entries and current 3, clicking entry 1 runs Undo twice; clicking entry 3
			// from current 1 runs Redo twice.
			int index = elements.IndexOf((HistoryElement)sender);
			while (current > index) Undo();
			while (current < index) Redo();
		}

		void OnDoHistory(EventArgs e)
		{
			if (DoHistory != null) DoHistory(this, e);
		}
	}
}
