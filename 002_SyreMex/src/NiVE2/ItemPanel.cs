/*
 * Shows items and folders as a scrollable three-column tree: a hidden root folder inside `body`
 * holds everything and is shifted up and left by one row so its own row and indent stay out of
 * view. The panel paints the column headers itself, sorting on header clicks and resizing when a
 * header edge is dragged. RefreshLevel and RefreshScrollBar keep column offsets and the scroll
 * range in step as folders open, close or change height. Element mouse, key and menu events are
 * wired back to the panel, which turns them into requests raised as events for its owner to carry
 * out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Utils.History;

namespace NiVE2
{
    /// <summary>
    /// アイテム (素材とフォルダ) をカテゴリ・名前・参照の列で一覧するパネル
    /// </summary>
    /// <remarks>
    /// 見えないルートのフォルダ (名前は空) の下に要素を並べ、フォルダの場所は「フォルダ\フォルダ」のパスで表します
    /// (ルートの直下は空のパス)。クリックで選択、ダブルクリック・Enterでタイムラインへの追加、Deleteで削除を要求し、
    /// 右クリックのメニューからは、クリックしたフォルダへの読み込み・作成を要求します。
    /// </remarks>
    class ItemPanel : UserControl
    {
        /// <summary>
        /// Height of the header strip painted in OnPaint; body and the scroll bar start below it.
        /// </summary>
        private const int HeaderHeight = 18;
        /// <summary>
        /// Used both as the height of one row and as the indent per folder depth.
        /// </summary>
        private const int RowHeight = 17;

        private Panel body;
        private VScrollBar vScrollBar;
        private ItemDirectoryElement root;
        private ContextMenuStrip menu;
        private ToolStripMenuItem recentItem;
        /// <summary>
        /// Target folder for load and new-folder commands, recomputed each time the menu opens;
        /// null stands for the root.
        /// </summary>
        private ItemDirectoryElement menuDirectory;
        /// <summary>
        /// Column whose right edge is being dragged (0 to 2), or -1 when no header drag is in
        /// progress.
        /// </summary>
        private int dragColumn = -1;
        /// <summary>
        /// One sort state per column; OnMouseDown resets all three, so at most the last-clicked
        /// column is non-None.
        /// </summary>
        private SortOrder[] order = new SortOrder[] { SortOrder.None, SortOrder.None, SortOrder.None };

        public ItemPanel()
        {
            this.DoubleBuffered = true;

            body = new Panel();
            // A left click on empty space below the rows clears the selection.
            body.MouseDown += (sender, e) => { if (e.Button == MouseButtons.Left) RemoveSelectAll(); };
            vScrollBar = new VScrollBar();
            // -RowHeight hides the root's own row above the top edge, and the scroll value shifts
            // the content further up.
            vScrollBar.ValueChanged += (sender, e) => root.Top = -RowHeight - vScrollBar.Value;

            root = new ItemDirectoryElement("");
            root.Depth = 0;
            // ExtendLevel 1 is the minimum; RefreshLevel raises it as deeper folders open.
            root.ExtendLevel = 1;
            root.Extended = true;
            root.ItemSelected += root_ItemSelected;
            root.ExtendChanged += (sender, e) => RefreshLevel();
            root.HeightChanged += (sender, e) => RefreshScrollBar();
            root.HistoryRequest += (sender, e) => { if (HistoryRequest != null) HistoryRequest(sender, e); };
            body.Controls.Add(root);
            Controls.Add(body);
            Controls.Add(vScrollBar);

            menu = new ContextMenuStrip();
            menu.Opening += menu_Opening;
            recentItem = new ToolStripMenuItem("最近開いたファイル(&R)");
            // Built once here; menu_Opening puts recentItem into the menu on each opening.
            RefreshRecentInputFile();

            // These setters forward to root, so they run only after root exists.
            CategorySpliterDistance = 50;
            NameSpliterDistance = 100;
            DirectorySpliterDistance = 200;
            ArrangeControls();
        }

        #region プロパティ

        public int CategorySpliterDistance
        {
            get { return root.CategorySpliterDistance; }
            set { root.CategorySpliterDistance = value; Invalidate(); }
        }

        public int NameSpliterDistance
        {
            get { return root.NameSpliterDistance; }
            set { root.NameSpliterDistance = value; Invalidate(); }
        }

        public int DirectorySpliterDistance
        {
            get { return root.DirectorySpliterDistance; }
            set { root.DirectorySpliterDistance = value; Invalidate(); }
        }

        #endregion

        #region イベント

        public event EventHandler<HistoryEventArgs> HistoryRequest;
        public event EventHandler<ItemOperationEventArgs> ItemOperationRequest;
        public event EventHandler<LoadFileEventArgs> LoadFileRequest;
        public event EventHandler<LoadRecentFileEventArgs> LoadRecentFileRequest;
        public event EventHandler ClearRecentInputFileRequest;

        #endregion

        #region 要素の操作

        /// <summary>
        /// 素材の要素を作成してフォルダに加える
        /// </summary>
        /// <param name="input">素材</param>
        /// <param name="dir">加えるフォルダ (nullならルート)</param>
        public ItemElementBase Add(InputChild input, ItemDirectoryElement dir)
        {
            // Wiring before adding gives the new row the shared context menu and key forwarding
            // from the start.
            ItemElement element = new ItemElement(input);
            Wire(element);
            Add(element, dir);
            return element;
        }

        /// <summary>
        /// 要素をフォルダに加える (取り除いた要素を戻すときにも使う)
        /// </summary>
        public void Add(ItemElementBase item, ItemDirectoryElement dir)
        {
            (dir ?? root).Add(item);
            RefreshLevel();
        }

        /// <summary>
        /// 要素を親のフォルダから取り除く
        /// </summary>
        public void Remove(ItemElementBase item)
        {
            // An item with no parent folder is already detached, so nothing happens.
            if (item.ParentDirectory != null)
            {
                // Deselecting first keeps a removed element out of GetSelectItem results.
                item.Selected = false;
                item.ParentDirectory.Remove(item);
                RefreshLevel();
            }
        }

        /// <summary>
        /// 全ての要素を取り除く
        /// </summary>
        public void ClearItem()
        {
            // Each removed element is also disposed, so unlike Remove the elements cannot be put
            // back later.
            foreach (ItemElementBase item in root.GetAllItem())
            {
                root.Remove(item);
                item.Dispose();
            }
            RefreshLevel();
        }

        /// <summary>
        /// 名前を入力してフォルダを作成する
        /// </summary>
        /// <param name="dir">作成する場所 (nullならルート)</param>
        public void NewFolder(ItemDirectoryElement dir)
        {
            ItemDirectoryElement parent = dir ?? root;
            string name = "新しいフォルダ";
            // Picks the first free default name: 新しいフォルダ, then 新しいフォルダ 2, 新しいフォルダ 3 and so on.
            for (int i = 2; parent.ContainsDirectoryName(name); i++)
            {
                name = "新しいフォルダ " + i.ToString();
            }
            using (NameWindow window = new NameWindow("新しいフォルダ", "フォルダの名前"))
            {
                window.NameText = name;
                // Cancel, an empty name or a name already used in the same folder abandon creation
                // silently, with no history request.
                if (window.ShowDialog() != DialogResult.OK || window.NameText.Length == 0 || parent.ContainsDirectoryName(window.NameText))
                {
                    return;
                }
                name = window.NameText;
            }
            ItemDirectoryElement folder = CreateFolder(name);
            Add(folder, parent);
            // The history carries Remove with the folder and Add with the folder and its parent;
            // because Remove does not dispose, the same folder object can be taken out and put
            // back.
            if (HistoryRequest != null)
            {
                HistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(
                    new Action<ItemElementBase>(Remove),
                    new Action<ItemElementBase, ItemDirectoryElement>(Add),
                    new object[] { folder }, new object[] { folder, parent }), HistoryMessage.AddItem));
            }
        }

        /// <summary>
        /// 保存されていたフォルダを作成する
        /// </summary>
        public void LoadFolder(ItemDirectoryElement parent, string name, int turn)
        {
            // No name check, layout refresh or history here; LoadEnd calls ReLayout, which
            // refreshes the layout afterwards.
            ItemDirectoryElement folder = CreateFolder(name);
            (parent ?? root).Add(folder);
            folder.Turn = turn;
        }

        /// <summary>
        /// パスからフォルダを探す (見つからない部分は、見つかったところまでのフォルダを返す)
        /// </summary>
        public ItemDirectoryElement ParseDirectory(string path)
        {
            // A null or empty path means the root.
            if (string.IsNullOrEmpty(path))
            {
                return root;
            }
            string rest = path;
            // If FindDirectory returns null the root is used, so this never returns null.
            return root.FindDirectory(ref rest) ?? root;
        }

        /// <summary>
        /// 全ての要素 (フォルダの中も含む) を返す
        /// </summary>
        public ItemElementBase[] GetAllItem()
        {
            List<ItemElementBase> list = new List<ItemElementBase>();
            // Depth-first: each folder is listed just before its contents.
            CollectItems(root, list);
            return list.ToArray();
        }

        private static void CollectItems(ItemDirectoryElement dir, List<ItemElementBase> list)
        {
            foreach (ItemElementBase item in dir.GetAllItem())
            {
                list.Add(item);
                if (item is ItemDirectoryElement)
                {
                    CollectItems((ItemDirectoryElement)item, list);
                }
            }
        }

        /// <summary>
        /// 選択している要素を返す
        /// </summary>
        public ItemElementBase[] GetSelectItem()
        {
            return root.GetSelectedAll();
        }

        public void SelectAll()
        {
            root.SelectAll();
        }

        public void RemoveSelectAll()
        {
            root.RemoveSelectAll();
        }

        public void LoadStart()
        {
            root.LoadStart();
        }

        public void LoadEnd()
        {
            root.LoadEnd();
            ReLayout();
        }

        public void ReLayout()
        {
            root.ReLayout();
            RefreshLevel();
        }

        /// <summary>
        /// 右クリックのメニューの「最近開いたファイル」を作り直す
        /// </summary>
        public void RefreshRecentInputFile()
        {
            // Items are copied to a list first so disposing them does not alter the collection
            // being enumerated.
            foreach (ToolStripItem old in new List<ToolStripItem>(GetItems(recentItem.DropDownItems)))
            {
                old.Dispose();
            }
            recentItem.DropDownItems.Clear();
            foreach (KeyValuePair<string, string> recent in SettingManager.Manager.RecentInputFile)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(recent.Key);
                // The whole pair is kept in Tag for the click handler; menuDirectory is read at
                // click time, so the target is the folder of the last menu opening.
                item.Tag = recent;
                item.Click += (sender, e) =>
                {
                    if (LoadRecentFileRequest != null)
                    {
                        LoadRecentFileRequest(this, new LoadRecentFileEventArgs((KeyValuePair<string, string>)((ToolStripItem)sender).Tag, menuDirectory));
                    }
                };
                recentItem.DropDownItems.Add(item);
            }
            // The separator and clear entry are added even when there are no recent files.
            recentItem.DropDownItems.Add(new ToolStripSeparator());
            recentItem.DropDownItems.Add(new ToolStripMenuItem("履歴のクリア(&C)", null, (sender, e) =>
            {
                if (ClearRecentInputFileRequest != null)
                {
                    ClearRecentInputFileRequest(this, EventArgs.Empty);
                }
            }));
        }

        private static IEnumerable<ToolStripItem> GetItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
            }
        }

        private ItemDirectoryElement CreateFolder(string name)
        {
            ItemDirectoryElement folder = new ItemDirectoryElement(name);
            Wire(folder);
            return folder;
        }

        /// <summary>
        /// 要素のマウス・キー・メニューをパネルにつなぐ
        /// </summary>
        private void Wire(ItemElementBase item)
        {
            item.ContextMenuStrip = menu;
            item.MouseDoubleClick += (sender, e) =>
            {
                // Only a file row starts a timeline add on double click, not a folder; the request
                // then covers every selected item, not just the clicked one.
                if (e.Button == MouseButtons.Left && sender is ItemElement)
                {
                    RequestOperation(ItemOperation.AddTimeline);
                }
            };
            // Keys pressed while an element has focus reach the panel's Delete, Enter and Ctrl+A
            // handling.
            item.KeyDown += (sender, e) => OnKeyDown(e);
        }

        private void RequestOperation(ItemOperation operation)
        {
            ItemElementBase[] items = GetSelectItem();
            // With nothing selected, or no listener, no request is raised.
            if (items.Length > 0 && ItemOperationRequest != null)
            {
                ItemOperationRequest(this, new ItemOperationEventArgs(items, operation));
            }
        }

        /// <summary>
        /// 開いているフォルダの深さに合わせて列をそろえる
        /// </summary>
        private void RefreshLevel()
        {
            // Example: if the deepest open folder is at depth 2, ExtendLevel becomes 3 and every
            // column edge moves to start 3 × RowHeight = 51 pixels in.
            ItemDirectoryElement deepest = root.ProbeExtendDirectory();
            root.ExtendLevel = Math.Max(1, deepest.Depth + 1);
            RefreshScrollBar();
            Invalidate();
        }

        private void RefreshScrollBar()
        {
            // The root's height includes its hidden row, so one row is subtracted to get the
            // scrollable content.
            int content = root.Height - RowHeight;
            int view = Math.Max(body.Height, 1);
            vScrollBar.LargeChange = view;
            vScrollBar.Maximum = Math.Max(content, 0);
            // Example: content 340 and view 200 give Maximum 340 and LargeChange 200; a value
            // above 140, such as after folders collapse, is pulled back to 140.
            vScrollBar.Enabled = content > view;
            if (!vScrollBar.Enabled)
            {
                vScrollBar.Value = 0;
            }
            else if (vScrollBar.Value > content - view)
            {
                vScrollBar.Value = content - view;
            }
            // Assigning an unchanged Value raises no ValueChanged, so root.Top is set here
            // directly as well.
            root.Top = -RowHeight - vScrollBar.Value;
        }

        private void ArrangeControls()
        {
            int bar = vScrollBar.Width;
            body.SetBounds(0, HeaderHeight, Math.Max(ClientSize.Width - bar, 0), Math.Max(ClientSize.Height - HeaderHeight, 0));
            vScrollBar.SetBounds(ClientSize.Width - bar, HeaderHeight, bar, Math.Max(ClientSize.Height - HeaderHeight, 0));
            // Hides the root's indent column to the left of the visible area.
            root.Left = -RowHeight;
            RefreshScrollBar();
        }

        #endregion

        #region 見出し

        /// <summary>
        /// 列の右端の座標 (0:カテゴリ, 1:名前, 2:参照)
        /// </summary>
        private int GetColumnRight(int column)
        {
            // Example: ExtendLevel 2 with the default widths 50, 100 and 200 puts the right edges
            // at 84, 184 and 384.
            int x = RowHeight * root.ExtendLevel + CategorySpliterDistance;
            if (column > 0) x += NameSpliterDistance;
            if (column > 1) x += DirectorySpliterDistance;
            return x;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            string[] names = new string[] { "カテゴリ", "名前", "参照" };
            int left = 0;
            // The first header cell starts at 0, so it also spans the indentation area left of the
            // category column.
            for (int i = 0; i < 3; i++)
            {
                int right = GetColumnRight(i);
                ControlRender.Draw3DRect(g, left, 0, right - left - 1, HeaderHeight - 1, false, false);
                string text = names[i] + (order[i] == SortOrder.Ascending ? " ▲" : order[i] == SortOrder.Descending ? " ▼" : "");
                g.DrawString(text, Font, SystemBrushes.ControlText, new RectangleF(left + 3, 3, Math.Max(right - left - 6, 0), HeaderHeight - 3));
                left = right;
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Y < HeaderHeight)
            {
                // A press within 3 pixels of a column's right edge starts resizing that column;
                // anywhere else in the header sorts.
                dragColumn = Array.FindIndex(new int[] { 0, 1, 2 }, i => Math.Abs(GetColumnRight(i) - e.X) <= 3);
                if (dragColumn < 0)
                {
                    int column = e.X < GetColumnRight(0) ? 0 : e.X < GetColumnRight(1) ? 1 : 2;
                    // Clicking the sorted column flips its direction; clicking another column
                    // sorts it ascending and clears the other arrows.
                    SortOrder next = order[column] == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
                    order = new SortOrder[] { SortOrder.None, SortOrder.None, SortOrder.None };
                    order[column] = next;
                    root.Sort((SortColumn)column, next);
                    Invalidate();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragColumn >= 0)
            {
                // Width is measured from the column's left edge and kept at least 10 pixels.
                // Example: dragging column 1 to x = 150 while column 0 ends at 84 sets
                // NameSpliterDistance to 66.
                int width = Math.Max(e.X - (dragColumn == 0 ? RowHeight * root.ExtendLevel : GetColumnRight(dragColumn - 1)), 10);
                if (dragColumn == 0) CategorySpliterDistance = width;
                else if (dragColumn == 1) NameSpliterDistance = width;
                else DirectorySpliterDistance = width;
            }
            else
            {
                // Without a drag, the split cursor appears only over a header column edge.
                Cursor = e.Y < HeaderHeight && Array.Exists(new int[] { 0, 1, 2 }, i => Math.Abs(GetColumnRight(i) - e.X) <= 3) ? Cursors.VSplit : Cursors.Default;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing any button ends a resize.
            dragColumn = -1;
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RequestOperation(ItemOperation.RemoveItem);
            }
            else if (e.KeyCode == Keys.Enter)
            {
                RequestOperation(ItemOperation.AddTimeline);
            }
            else if (e.KeyCode == Keys.A && e.Control)
            {
                SelectAll();
            }
            base.OnKeyDown(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Skips calls that arrive before the constructor has created root.
            if (root != null)
            {
                ArrangeControls();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // 表示される前に並べた要素は高さ0で並んでいるので並べ直す
            if (Visible)
            {
                ReLayout();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (vScrollBar.Enabled)
            {
                int max = vScrollBar.Maximum - vScrollBar.LargeChange;
                // Each wheel notch of 120 scrolls three rows, so Delta -120 moves down 51 pixels;
                // deltas under 120 truncate to zero through integer division.
                vScrollBar.Value = Math.Max(0, Math.Min(max, vScrollBar.Value - e.Delta / 120 * RowHeight * 3));
            }
            base.OnMouseWheel(e);
        }

        #endregion

        #region イベント処理

        private void root_ItemSelected(object sender, EventArgs e)
        {
            ItemElementBase item = (ItemElementBase)sender;
            root.SelectChange(item, KeyState.DownCtrl(), KeyState.DownShift(), item.Selected);
            // Focusing the clicked element lets its KeyDown, forwarded by Wire, reach OnKeyDown.
            item.Focus();
        }

        /// <summary>
        /// 右クリックした要素のフォルダ (フォルダならそのもの) を読み込み先にしてメニューを作る
        /// </summary>
        private void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ItemElementBase source = menu.SourceControl as ItemElementBase;
            // A right-clicked folder is the target itself, a file targets its parent, and empty
            // space targets nothing; the root is turned into null so requests use null for the top
            // level.
            menuDirectory = source is ItemDirectoryElement ? (ItemDirectoryElement)source : source != null ? source.ParentDirectory : null;
            if (menuDirectory == root)
            {
                menuDirectory = null;
            }

            ToolStripMenuItem load = new ToolStripMenuItem("読み込み(&O)");
            // plugin is a fresh local per iteration, so each menu entry's handler loads its own
            // plugin type.
            foreach (string key in Project.InputPlugin.GetKeyArray())
            {
                Type plugin = Project.InputPlugin[key];
                load.DropDownItems.Add(new ToolStripMenuItem(Project.InputInfo[key].PluginName, null, (s, a) => RequestLoad(plugin)));
            }

            List<ToolStripItem> items = new List<ToolStripItem>();
            items.Add(new ToolStripMenuItem("タイムラインに追加(&A)", null, (s, a) => RequestOperation(ItemOperation.AddTimeline)));
            items.Add(new ToolStripMenuItem("削除(&D)", null, (s, a) => RequestOperation(ItemOperation.RemoveItem)));
            items.Add(new ToolStripSeparator());
            items.Add(recentItem);
            items.Add(new ToolStripMenuItem("コンポジションの作成(&P)...", null, (s, a) => RequestLoad(typeof(CompositionInput))));
            items.Add(new ToolStripMenuItem("カラーイメージの作成(&C)...", null, (s, a) => RequestLoad(typeof(ColorImageInput))));
            items.Add(new ToolStripMenuItem("新しいフォルダ(&F)...", null, (s, a) => NewFolder(menuDirectory)));
            items.Add(load);

            // recentItem is taken out before the old entries are disposed so the shared submenu
            // survives and can be added again.
            menu.Items.Remove(recentItem);
            foreach (ToolStripItem old in new List<ToolStripItem>(GetItems(menu.Items)))
            {
                old.Dispose();
            }
            menu.Items.Clear();
            menu.Items.AddRange(items.ToArray());
            // The menu is rebuilt on every opening, so it reflects the current plugin list and
            // target folder.
            e.Cancel = false;
        }

        private void RequestLoad(Type plugin)
        {
            if (LoadFileRequest != null)
            {
                LoadFileRequest(this, new LoadFileEventArgs(plugin, menuDirectory));
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The context menu and recent-files item are not in Controls, so they are released
                // explicitly here.
                menu.Dispose();
                recentItem.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
