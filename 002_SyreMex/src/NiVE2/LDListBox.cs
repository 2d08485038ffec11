/*
 * Owner-draws each row as a colored square followed by the item text, and moves an item when the
 * left button is pressed on one row and released on another. The square's color comes from a
 * LabelManager keyed by the item object itself, with a fixed fallback for items without a label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 項目ごとにラベルの色を付けて描画し、ドラッグで項目を並べ替えられるリストボックス
    /// </summary>
    class LDListBox : ListBox
    {
        private LabelManager labels = new LabelManager();
        /// <summary>
        /// Row under the last left-button press, or -1 when no drag is in progress.
        /// </summary>
        private int dragIndex = -1;

        public LDListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// 項目のラベル
        /// </summary>
        public LabelManager Labels
        {
            get { return labels; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                // The square is the row height minus 4, inset 2 pixels: a 13-pixel row gives a 9
                // by 9 square.
                Rectangle chip = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Height - 4, e.Bounds.Height - 4);
                using (Brush brush = new SolidBrush(labels.GetLabel(item)))
                {
                    e.Graphics.FillRectangle(brush, chip);
                }
                e.Graphics.DrawRectangle(Pens.Black, chip);
                using (Brush text = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(GetItemText(item), e.Font, text, chip.Right + 3, e.Bounds.Y + 1);
                }
            }
            e.DrawFocusRectangle();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            dragIndex = e.Button == MouseButtons.Left ? IndexFromPoint(e.Location) : -1;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            int drop = IndexFromPoint(e.Location);
            // Example: pressing row 1 and releasing on row 4 removes item 1, shifting rows 2 to 4
            // up, then inserts it at 4, so it takes the drop row's place and the rows between move
            // up one.
            if (dragIndex >= 0 && drop >= 0 && drop != dragIndex)
            {
                object item = Items[dragIndex];
                Items.RemoveAt(dragIndex);
                Items.Insert(drop, item);
                SelectedIndex = drop;
            }
            dragIndex = -1;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// 項目に付けるラベル (色) を管理する
        /// </summary>
        public class LabelManager
        {
            /// <summary>
            /// Keyed by the item object's equality, so equal items share one color, and an entry
            /// stays until RemoveLabel even after its item leaves the list.
            /// </summary>
            private Dictionary<object, Color> labels = new Dictionary<object, Color>();

            /// <summary>
            /// ラベルを付けていない項目の色
            /// </summary>
            public static readonly Color NoLabel = SystemColors.ControlDark;

            public void SetLabel(object item, Color color)
            {
                labels[item] = color;
            }

            public Color GetLabel(object item)
            {
                Color color;
                // A null item gets NoLabel without a lookup, since Dictionary rejects null keys.
                return item != null && labels.TryGetValue(item, out color) ? color : NoLabel;
            }

            public void RemoveLabel(object item)
            {
                labels.Remove(item);
            }
        }
    }
}
