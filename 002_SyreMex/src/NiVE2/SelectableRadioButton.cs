/*
 * A toolbar-style radio button that holds a list of name and image pairs and paints one of them. A
 * left click checks it, and a right click (or a left click on the bottom-right corner) opens a
 * menu of the items when there are two or more. Checking through Checked first calls the group's
 * Select with this button, then goes through ChangeChecked. ChangeChecked stores the flag,
 * repaints and raises CheckedChanged only when the value really changes. SelectedItem turns any
 * out-of-range index into -1 and keeps the tooltip set to the shown item's name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 複数の項目 (画像つき) から1つを選んで表示するツールボタン型のラジオボタン
    /// </summary>
    /// <remarks>
    /// 左クリックで選択状態になり、<see cref="Group"/> のほかのボタンの選択を外します。
    /// 項目が2つ以上あるときは、右クリックか右下の三角のクリックで項目の一覧を出し、選んだ項目を表示して選択状態にします。
    /// </remarks>
    class SelectableRadioButton : ButtonBase, IRadioButton
    {
        /// <summary>
        /// Name and image pairs in the order they were added. The image is null when the object
        /// given to AddItem was not an Image.
        /// </summary>
        private List<KeyValuePair<string, Image>> items = new List<KeyValuePair<string, Image>>();
        /// <summary>
        /// -1 means no item is shown. It becomes 0 on the first AddItem.
        /// </summary>
        private int selectedItem = -1;
        private bool check;
        private RadioButtonGroup group;
        private ToolTip toolTip = new ToolTip();

        /// <summary>
        /// 選択状態が変更された時に発生するイベント
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// 項目を加える
        /// </summary>
        /// <param name="name">項目の名前</param>
        /// <param name="image">項目の画像</param>
        public void AddItem(string name, object image)
        {
            // The `as` cast gives null for any object that is not an Image, and OnPaint then draws
            // no picture for that item.
            items.Add(new KeyValuePair<string, Image>(name, image as Image));
            // Only the first item added is selected automatically; later additions keep the
            // current index.
            if (selectedItem < 0)
            {
                SelectedItem = 0;
            }
        }

        /// <summary>
        /// 項目の数
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// 表示している項目の番号
        /// </summary>
        public int SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // With 3 items, setting 5 or -2 stores -1 and clears the tooltip, so OnPaint and
                // the tooltip never index outside the list.
                selectedItem = value >= 0 && value < items.Count ? value : -1;
                toolTip.SetToolTip(this, selectedItem < 0 ? "" : items[selectedItem].Key);
                Invalidate();
            }
        }

        /// <summary>
        /// まとまりのほかのボタンに知らせずに選択状態を変更する
        /// </summary>
        public bool ChangeChecked
        {
            get { return check; }
            set
            {
                // Setting the same value again neither repaints nor raises CheckedChanged.
                if (check != value)
                {
                    check = value;
                    Invalidate();
                    if (CheckedChanged != null)
                    {
                        CheckedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 選択されているか (選択するとまとまりのほかのボタンの選択を外す)
        /// </summary>
        public bool Checked
        {
            get { return check; }
            set
            {
                // Only checking involves the group; unchecking just changes this button's own
                // flag. The group is called before the flag is stored.
                if (value && group != null)
                {
                    group.Select(this);
                }
                ChangeChecked = value;
            }
        }

        /// <summary>
        /// 同時に1つだけ選択できるまとまり
        /// </summary>
        public RadioButtonGroup Group
        {
            get { return group; }
            set
            {
                // The button leaves its old group before joining the new one. Assigning the same
                // group removes it and then adds it again.
                if (group != null)
                {
                    group.Remove(this);
                }
                group = value;
                if (group != null)
                {
                    group.Add(this);
                }
            }
        }

        private bool HitArrow(Point p)
        {
            // This is true only with more than one item and a point in the 6 by 6 pixel corner at
            // the bottom right, slightly larger than the triangle OnPaint draws there.
            return items.Count > 1 && p.X >= Width - 6 && p.Y >= Height - 6;
        }

        private void ShowItems()
        {
            // A new menu is built on every open, with the current item ticked.
            ContextMenuStrip menu = new ContextMenuStrip();
            for (int i = 0; i < items.Count; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(items[i].Key, items[i].Value);
                item.Checked = i == selectedItem;
                // The item's index is kept in Tag, so the shared click handler knows which item
                // was picked.
                item.Tag = i;
                item.Click += (sender, e) =>
                {
                    // The picked item is shown first and the button is checked afterwards, so the
                    // group is told about the change as well.
                    SelectedItem = (int)((ToolStripMenuItem)sender).Tag;
                    Checked = true;
                };
                menu.Items.Add(item);
            }
            // Dispose is queued with BeginInvoke rather than run inside Closed, so the menu
            // finishes its own close handling before it is disposed.
            menu.Closed += (sender, e) => BeginInvoke(new MethodInvoker(menu.Dispose));
            menu.Show(this, new Point(0, Height));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // && binds tighter than ||. A right click with one item does nothing, and a left click
            // on the arrow opens the menu without checking the button.
            if (e.Button == MouseButtons.Right && items.Count > 1 || e.Button == MouseButtons.Left && HitArrow(e.Location))
            {
                ShowItems();
            }
            else if (e.Button == MouseButtons.Left)
            {
                Checked = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // A checked button gets the ControlLight background and a 3D frame drawn over the
            // image.
            g.Clear(check ? SystemColors.ControlLight : BackColor);
            if (selectedItem >= 0 && items[selectedItem].Value != null)
            {
                Image img = items[selectedItem].Value;
                // The image is centred at its own size; one larger than the button gets negative
                // offsets and is cut at the edges.
                g.DrawImage(img, (Width - img.Width) / 2, (Height - img.Height) / 2, img.Width, img.Height);
            }
            if (check)
            {
                ControlRender.Draw3DRect(g, 0, 0, Width - 1, Height - 1, true, false);
            }
            // The small triangle in the corner is drawn only when there is a list to open.
            if (items.Count > 1)
            {
                g.FillPolygon(SystemBrushes.ControlText, new Point[] {
                    new Point(Width - 1, Height - 5), new Point(Width - 1, Height - 1), new Point(Width - 5, Height - 1) });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Group removes the button from its group before it is disposed.
                Group = null;
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
