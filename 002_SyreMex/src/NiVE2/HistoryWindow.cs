/*
 * Keeps a linear undo/redo list of IHistory entries, shown one per row in an owner-drawn list box,
 * with `now` marking the last entry whose effect is applied. AddHistory drops any undone entries
 * past `now` before appending the new one. Undo, Redo and row clicks all go through MoveTo, which
 * walks `now` one step at a time and calls Undo or Redo on each entry it passes. The `moving` flag
 * stops changes made during that walk from being recorded as new history, and DoHistory fires once
 * after the walk ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// 操作の履歴を一覧にして、元に戻す・やり直しを行うウィンドウ
    /// </summary>
    /// <remarks>
    /// 最初の履歴 (新規プロジェクト) より前には戻しません。項目をクリックするとその操作の直後の状態まで戻すかやり直します。
    /// </remarks>
    class HistoryWindow : MdiChildForm
    {
        private ListBox listBox1;

        /// <summary>
        /// histories and listBox1.Items are kept index-aligned: every add, trim and clear touches
        /// both, and the row text is only drawn from the list box.
        /// </summary>
        private List<IHistory> histories = new List<IHistory>();
        /// <summary>
        /// Index of the last applied entry, or -1 when empty. Entries after it are undone but kept
        /// until the next AddHistory discards them.
        /// </summary>
        private int now = -1;
        /// <summary>
        /// True only while MoveTo replays entries, so Undo/Redo side effects that call AddHistory
        /// do not rewrite the list mid-walk.
        /// </summary>
        private bool moving;

        /// <summary>
        /// 履歴で元に戻すかやり直したときに発生します
        /// </summary>
        public event EventHandler DoHistory;

        public HistoryWindow()
        {
            InitializeComponent();
            Size = new Size(210, 150);
            Initialize();
        }

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            this.listBox1.Dock = DockStyle.Fill;
            this.listBox1.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox1.IntegralHeight = false;
            this.listBox1.Name = "listBox1";
            this.listBox1.TabIndex = 0;
            this.listBox1.DrawItem += new DrawItemEventHandler(this.listBox1_DrawItem);
            this.listBox1.MouseClick += new MouseEventHandler(this.listBox1_MouseClick);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(194, 115);
            this.Controls.Add(this.listBox1);
            this.Name = "HistoryWindow";
            this.Text = "ヒストリー";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 履歴を追加します (元に戻していた履歴は捨てます)
        /// </summary>
        /// <param name="history">履歴</param>
        /// <param name="message">表示する操作名</param>
        public void AddHistory(IHistory history, string message)
        {
            if (moving)
            {
                return; // 元に戻す・やり直しの最中の変更は積まない
            }
            // Example: with 5 entries and now = 2 (two undone), indexes 4 and 3 are removed, so
            // the new entry lands at index 3 and the undone operations can no longer be redone.
            while (histories.Count > now + 1)
            {
                histories.RemoveAt(histories.Count - 1);
                listBox1.Items.RemoveAt(listBox1.Items.Count - 1);
            }
            histories.Add(history);
            listBox1.Items.Add(message);
            now = histories.Count - 1;
            // Scrolls so the new last row sits at the bottom of the view: if 9 rows fit and now =
            // 20, TopIndex becomes 12, showing rows 12 to 20.
            listBox1.TopIndex = Math.Max(0, now - listBox1.ClientSize.Height / listBox1.ItemHeight + 1);
            listBox1.Invalidate();
        }

        /// <summary>
        /// 一つ前の状態に戻します
        /// </summary>
        public void Undo()
        {
            // MoveTo rejects negative indexes, so undo stops at entry 0 and the first entry is
            // never undone.
            MoveTo(now - 1);
        }

        /// <summary>
        /// 元に戻した操作を一つやり直します
        /// </summary>
        public void Redo()
        {
            MoveTo(now + 1);
        }

        /// <summary>
        /// 履歴をすべて消します
        /// </summary>
        public void ClearHistory()
        {
            // No entry's Undo is called; the entries are only forgotten.
            histories.Clear();
            listBox1.Items.Clear();
            now = -1;
        }

        public override void DisableControl()
        {
            listBox1.Enabled = false;
        }

        public override void EnableControl()
        {
            listBox1.Enabled = true;
        }

        /// <summary>
        /// 指定した履歴の直後の状態まで元に戻すかやり直します
        /// </summary>
        private void MoveTo(int index)
        {
            // Out-of-range targets, such as -1 from IndexFromPoint when clicking below the last
            // row, and the current position are ignored without raising DoHistory.
            if (index < 0 || index >= histories.Count || index == now)
            {
                return;
            }
            moving = true;
            // Undo runs on the entry at now before stepping back, so the target entry itself stays
            // applied; redo steps forward first and then replays. Example: now = 4, index = 1
            // undoes 4, 3 and 2.
            while (now > index)
            {
                histories[now].Undo();
                now--;
            }
            while (now < index)
            {
                now++;
                histories[now].Redo();
            }
            moving = false;
            listBox1.Invalidate();
            if (DoHistory != null)
            {
                DoHistory(this, EventArgs.Empty);
            }
        }

        private HistoryElementStatus GetStatus(int index)
        {
            // Rows before now draw normally, the row at now is highlighted, and rows after now are
            // greyed as undone.
            return index < now ? HistoryElementStatus.Normal : index == now ? HistoryElementStatus.Now : HistoryElementStatus.Undid;
        }

        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can be raised with index -1, for example on an empty list.
            if (e.Index < 0)
            {
                return;
            }
            HistoryElementStatus status = GetStatus(e.Index);
            Color back = status == HistoryElementStatus.Now ? SystemColors.Highlight : listBox1.BackColor;
            Color fore = status == HistoryElementStatus.Now ? SystemColors.HighlightText :
                status == HistoryElementStatus.Undid ? SystemColors.GrayText : listBox1.ForeColor;
            using (Brush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, (string)listBox1.Items[e.Index], e.Font, e.Bounds, fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine); // Mono: SingleLine がないと折り返す
        }

        private void listBox1_MouseClick(object sender, MouseEventArgs e)
        {
            MoveTo(listBox1.IndexFromPoint(e.Location));
        }
    }
}
