/*
 * Defines a folder row in an item tree as a user control. The control has a header strip
 * RestoreHeight tall and a hidden TurnChangeablePanel below it that holds the child item controls.
 * Expanding shows the panel and grows the control by the panel's height; collapsing hides it
 * again. Depth, extend level and splitter widths flow down to every child, while selection,
 * height, expand and history events from children are relayed upward. Dropping dragged items moves
 * them into this folder and raises a history request that can move them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2 {
    /// <summary>
    /// ディレクトリアイテムコントロールクラスです。
    /// </summary>
    class ItemDirectoryElement : ItemElementBase {
        /// <summary>
        /// ▼の座標を取得します。
        /// </summary>
        readonly
        int ArrowPosition;
        
        /// <summary>
        /// Mouse-down position reported by a child item, in that child's coordinates;
        /// item_MouseMove compares against it to decide when a drag begins.
        /// </summary>
        int sx;
        int sy;
        /// <summary>
        /// 展開状態を表す値を取得/設定します。
        /// </summary>
        bool extended;

        /// <summary>
        /// 子アイテムをリストとして取得します。
        /// </summary>
        List<ItemElementBase> items;
        
        /// <summary>
        /// This constructor leaves the readonly ArrowPosition at its default of 0, so the arrow
        /// image is drawn at the header's top-left corner.
        /// </summary>
        public ItemDirectoryElement()
        {
            this.InitializeComponent();
            this.items = new List<ItemElementBase>();
            this.Category = "Folder";
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="name">アイテムの名前。</param>
        public ItemDirectoryElement(string name)
            : base(name)
        {
            this.InitializeComponent();
            this.items = new List<ItemElementBase>();
            this.Category = "Folder";

            // Centers the square arrow image in the header square; for instance, a header height
            // of 17 and an image width of 9 give (17 - 9) * 0.5 = 4, the offset used for both x
            // and y.
            this.ArrowPosition = (int)((RestoreHeight - ResourcesHelper.ExtendClose.Width) * 0.5f);
        }

        /// <summary>
        /// 子要素の展開状態を表す値を取得/設定します。
        /// </summary>
        public bool Extended {
            get {
                return extended;
            }
            set {
                // Setting the current value again does nothing, so no resize or events are raised
                // for a repeated assignment.
                if(this.extended != value){
                    this.extended = value;
                    if(extended){
                        // The panel is shown and laid out before its height is read, so the new
                        // control height includes the children's current positions.
                        this.turnChangeablePanel1.Visible = true;
                        this.turnChangeablePanel1.ReLayout();
                        this.Height = RestoreHeight + turnChangeablePanel1.Height;
                    }else{
                        this.Height = RestoreHeight;
                        this.turnChangeablePanel1.Visible = false;
                    }
                    // Only the header strip is repainted because the arrow image lives there;
                    // Update paints it at once rather than waiting for the message loop.
                    this.Invalidate(new Rectangle(0, 0, this.Width, RestoreHeight));
                    this.Update();
                    // HeightChanged is raised before ExtendChanged so a parent has already resized
                    // when expand listeners run.
                    this.OnHeightChanged();
                    this.OnExtendChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 項目拡張レベルを取得/設定します。
        /// </summary>
        public override int ExtendLevel {
            get {
                return base.ExtendLevel;
            }
            set {
                // Children are updated before this control, so one assignment on a folder sets the
                // same level through the whole subtree.
                if(base.ExtendLevel != value){
                    for(int i=0; i < items.Count; ++i){
                        items[i].ExtendLevel = value;
                    }
                    base.ExtendLevel = value;
                    // Each level past this folder's depth adds 17 pixels of indent; e.g.
                    // ExtendLevel 3, Depth 1 and splitters 100, 150, 200 give (3+1-1)*17 + 450 + 6
                    // = 507. The panel gets one indent step less (490), matching its 17-pixel left
                    // offset.
                    this.Width = (value + 1 - Depth) * 17 + this.CategorySpliterDistance + NameSpliterDistance + DirectorySpliterDistance + 6;
                    turnChangeablePanel1.Width = (value - Depth) * 17 + CategorySpliterDistance + NameSpliterDistance + DirectorySpliterDistance + 6;
                }
            }
        }
        
        /// <summary>
        /// 深さを取得/設定します。
        /// </summary>
        public override int Depth {
            get {
                return base.Depth;
            }
            set {
                // Each child is placed one level deeper, and that child in turn pushes its own
                // depth plus one further down; unlike ExtendLevel, there is no change check and
                // the widths are not recomputed here.
                for(int i=0; i < items.Count; ++i){
                    items[i].Depth = value + 1;
                }
                base.Depth = value;
            }
        }

        /// <summary>
        /// カテゴリの分割幅を取得/設定します。
        /// </summary>
        public override int CategorySpliterDistance {
            get {
                return base.CategorySpliterDistance;
            }
            set {
                // The splitter value is pushed to every descendant first, then both widths are
                // recomputed with the same indent formula used by ExtendLevel; the other two
                // splitter setters follow the same pattern.
                for(int i=0; i < items.Count; ++i){
                    items[i].CategorySpliterDistance = value;
                }
                base.CategorySpliterDistance = value;
                this.Width = (ExtendLevel + 1 - Depth) * 17 + value + NameSpliterDistance + DirectorySpliterDistance + 6;
                turnChangeablePanel1.Width = (ExtendLevel - Depth) * 17 + value + NameSpliterDistance + DirectorySpliterDistance + 6;
            }
        }

        /// <summary>
        /// 名前の分割幅を取得/設定します。
        /// </summary>
        public override int NameSpliterDistance {
            get {
                return base.NameSpliterDistance;
            }
            set {
                for(int i=0; i < items.Count; ++i){
                    items[i].NameSpliterDistance = value;
                }
                base.NameSpliterDistance = value;
                this.Width = (ExtendLevel + 1 - Depth) * 17 + CategorySpliterDistance + value + DirectorySpliterDistance + 6;
                turnChangeablePanel1.Width = (ExtendLevel - Depth) * 17 + CategorySpliterDistance + value + DirectorySpliterDistance + 6;
            }
        }

        /// <summary>
        /// ディレクトリの分割幅を取得/設定します。
        /// </summary>
        public override int DirectorySpliterDistance {
            get {
                return base.DirectorySpliterDistance;
            }
            set {
                for(int i=0; i < items.Count; ++i){
                    items[i].DirectorySpliterDistance = value;
                }
                base.DirectorySpliterDistance = value;
                this.Width = (ExtendLevel + 1 - Depth) * 17 + CategorySpliterDistance + NameSpliterDistance + value + 6;
                turnChangeablePanel1.Width = (ExtendLevel - Depth) * 17 + CategorySpliterDistance + NameSpliterDistance + value + 6;
            }
        }

        /// <summary>
        /// アイテムを追加します。
        /// </summary>
        /// <param name="item">追加するアイテム。</param>
        public void Add(ItemElementBase item){
            // Child events are wired to this folder so selection, expand, height and history
            // notices bubble up, and mouse events let a drag start from a child.
            item.ItemSelected += new EventHandler(item_ItemSelected);
            item.ExtendChanged += new EventHandler(item_ExtendChanged);
            
            item.MouseDown += new MouseEventHandler(item_MouseDown);
            item.MouseMove += new MouseEventHandler(item_MouseMove);

            item.HeightChanged += new EventHandler(item_HeightChanged);

            item.HistoryRequest += new EventHandler<HistoryEventArgs>(item_HistoryRequest);

            // Depth is set before the splitter widths and the extend level so the width formulas
            // run in those setters use the child's new depth.
            item.Depth = this.Depth + 1;

            item.ParentDirectory = this;

            item.CategorySpliterDistance = this.CategorySpliterDistance;
            item.NameSpliterDistance = this.NameSpliterDistance;
            item.DirectorySpliterDistance = this.DirectorySpliterDistance;

            item.ExtendLevel = ExtendLevel;

            // The control goes to the panel's end and the item to the end of the list; the list
            // order is what Sort and LoadEnd reorder.
            turnChangeablePanel1.AddControl(item);
            items.Add(item);
        }

        /// <summary>
        /// アイテムを挿入します。
        /// </summary>
        /// <param name="item">挿入するアイテム。</param>
        public void Insert(ItemElementBase item) {
            // Same wiring as Add; the only difference is that the panel receives the control
            // through InsertControl, while the list still gets the item appended at its end.
            item.ItemSelected += new EventHandler(item_ItemSelected);
            item.ExtendChanged += new EventHandler(item_ExtendChanged);
            
            item.MouseDown += new MouseEventHandler(item_MouseDown);
            item.MouseMove += new MouseEventHandler(item_MouseMove);

            item.HeightChanged += new EventHandler(item_HeightChanged);

            item.HistoryRequest += new EventHandler<HistoryEventArgs>(item_HistoryRequest);

            item.Depth = this.Depth + 1;

            item.ParentDirectory = this;

            item.CategorySpliterDistance = this.CategorySpliterDistance;
            item.NameSpliterDistance = this.NameSpliterDistance;
            item.DirectorySpliterDistance = this.DirectorySpliterDistance;

            item.ExtendLevel = ExtendLevel;

            turnChangeablePanel1.InsertControl(item);
            items.Add(item);
        }

        /// <summary>
        /// アイテムを削除します。
        /// </summary>
        /// <param name="item">削除するアイテム。</param>
        public void Remove(ItemElementBase item) {
            // Fresh delegates unsubscribe correctly because delegate equality compares target and
            // method. ParentDirectory and Depth are left as they were; ChangeDirectory's following
            // Add overwrites them.
            item.ItemSelected -= new EventHandler(item_ItemSelected);
            item.ExtendChanged -= new EventHandler(item_ExtendChanged);
            
            item.MouseDown -= new MouseEventHandler(item_MouseDown);
            item.MouseMove -= new MouseEventHandler(item_MouseMove);

            item.HeightChanged -= new EventHandler(item_HeightChanged);

            item.HistoryRequest -= new EventHandler<HistoryEventArgs>(item_HistoryRequest);

            turnChangeablePanel1.RemoveControl(item);
            this.items.Remove(item);
        }

        /// <summary>
        /// ディレクトリを移動させます。
        /// </summary>
        /// <param name="item">移動するディレクトリ。</param>
        public void ChangeDirectory(ItemElementBase item){
            // The item's current parent must not be null. If that parent is this folder, the item
            // is removed and re-added at the end.
            item.ParentDirectory.Remove(item);
            this.Add(item);
        }

        /// <summary>
        /// 子要素をソートします。
        /// </summary>
        /// <param name="column">ソートする列を表す値。</param>
        /// <param name="order">ソート順を表す値。</param>
        public void Sort(SortColumn column, SortOrder order){
            // Descending orders negate the comparison result. A column value not listed here
            // leaves the order unchanged, but the loop below still renumbers and recurses.
            switch(column) {
                case SortColumn.Category:
                    if(order == SortOrder.Ascending) {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return x.Category.CompareTo(y.Category);
                        });
                    } else {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return -x.Category.CompareTo(y.Category);
                        });
                    }
                    break;
                case SortColumn.Name:
                    if(order == SortOrder.Ascending) {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return x.ItemName.CompareTo(y.ItemName);
                        });
                    } else {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return -x.ItemName.CompareTo(y.ItemName);
                        });
                    }
                    break;
                case SortColumn.Directory:
                    if(order == SortOrder.Ascending) {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return x.Directory.CompareTo(y.Directory);
                        });
                    } else {
                        BubbleSort((ItemElementBase x, ItemElementBase y) => {
                            return -x.Directory.CompareTo(y.Directory);
                        });
                    }
                    break;
            }

            // Each child's Turn becomes its new list index, the same key LoadEnd sorts by.
            // Subfolders are sorted depth-first before this panel is laid out again.
            for(int i=0; i < items.Count; ++i){
                items[i].Turn = i;
                if(items[i] is ItemDirectoryElement){
                    ((ItemDirectoryElement)items[i]).Sort(column, order);
                }
            }

            this.turnChangeablePanel1.ReLayout();
        }

        /// <summary>
        /// 選択状態を変更します。
        /// </summary>
        /// <param name="item">選択状態の変更を開始した要素。</param>
        /// <param name="ctrl">コントロールキーが押されていたかどうかを表す値。</param>
        /// <param name="shift">シフトキーが押されていたかどうかを表す値。</param>
        /// <param name="selected">選択されていたかどうかを表す値。</param>
        public void SelectChange(ItemElementBase item, bool ctrl, bool shift, bool selected){
            // Called across the tree with the item the user acted on. The folder that owns it lets
            // its panel apply the Ctrl/Shift rules. Other folders clear their selection unless
            // Ctrl was held, and only when Shift was held or the item was not already selected.
            if(items.Contains(item)){
                this.turnChangeablePanel1.SelectChange(item, ctrl, shift);
            } else if(ctrl == false) {
                if(shift || selected==false){
                    this.turnChangeablePanel1.RemoveSelectAll();
                }
            }
            
            for(int i=0; i < items.Count; ++i){
                if(items[i] is ItemDirectoryElement){
                    (items[i] as ItemDirectoryElement).SelectChange(item, ctrl, shift, selected);
                }
            }
        }

        /// <summary>
        /// すべてのアイテムを選択します。
        /// </summary>
        public void SelectAll(){
            // Clearing first makes the result independent of what was selected before; subfolders
            // then repeat the same steps recursively.
            turnChangeablePanel1.RemoveSelectAll();
            turnChangeablePanel1.SelectAll();
            for(int i = 0; i < items.Count; ++i) {
                if(items[i] is ItemDirectoryElement) {
                    (items[i] as ItemDirectoryElement).SelectAll();
                }
            }
        }

        /// <summary>
        /// すべてのアイテムの選択状態を解除します。
        /// </summary>
        public void RemoveSelectAll() {
            turnChangeablePanel1.RemoveSelectAll();
            for(int i=0; i < items.Count; ++i) {
                if(items[i] is ItemDirectoryElement) {
                    (items[i] as ItemDirectoryElement).RemoveSelectAll();
                }
            }
        }

        /// <summary>
        /// 子要素の並び直しを行います。
        /// </summary>
        public void ReLayout(){
            // This panel is arranged first, then each subfolder recursively, and finally this
            // control's height is refreshed when expanded so parents see the final size.
            this.turnChangeablePanel1.ReLayout();
            for(int i=0; i < items.Count; ++i) {
                if(items[i] is ItemDirectoryElement) {
                    ((ItemDirectoryElement)items[i]).ReLayout();
                }
            }

            if(extended) {
                this.Height = RestoreHeight + turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// 子要素の読み込みを開始する際の工程を実行します。
        /// </summary>
        public void LoadStart(){
            // Must be paired with LoadEnd; while this flag is set, the panel skips re-arranging as
            // each child is added during a bulk load.
            turnChangeablePanel1.SuppressReLayout = true;
        }

        /// <summary>
        /// 子要素の読み込みが完了した際の工程を実行します。
        /// </summary>
        public void LoadEnd(){
            // Restores the list to the stored Turn order once all children are loaded. No ReLayout
            // is called here, so the caller arranges the panel afterwards.
            items.Sort((ItemElementBase x, ItemElementBase y) => {
                return x.Turn.CompareTo(y.Turn);
            });
            turnChangeablePanel1.SuppressReLayout = false;
        }

        /// <summary>
        /// Returns true when a direct child that is a folder has exactly this name, using
        /// case-sensitive ordinal Equals; deeper folders and plain items are not checked.
        /// </summary>
        public bool ContainsDirectoryName(string directory) {
            for(int i=0; i < items.Count; ++i){
                if(items[i] is ItemDirectoryElement && items[i].ItemName.Equals(directory)){
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 特定の名称のディレクトリ要素を検索します。
        /// </summary>
        /// <param name="directory">検索するディレクトリ名。</param>
        /// <returns>検索結果。</returns>
        public ItemDirectoryElement FindDirectory(ref string directory) {
            // Compares this folder's name against an equally long start of the path. For example,
            // with name "A" and path "A\B\C", "A" matches and the path becomes "B\C" once leading
            // backslashes are trimmed.
            string probestring = directory;
            if(ItemName.Length < directory.Length) {
                probestring = directory.Substring(0, ItemName.Length);
            }
            if(ItemName.Equals(probestring)) {
                if(ItemName.Length != directory.Length) {
                    directory = directory.Substring(ItemName.Length, directory.Length - ItemName.Length).TrimStart(new char[] { '\\' });
                    ItemDirectoryElement ret = null;
                    // Children are tried longest name first, so a folder "BB" is tested before "B"
                    // for the remaining path "BB\C". The first child that matches returns the
                    // deepest folder it can resolve, and the ref path is left holding whatever
                    // part below that folder is unresolved.
                    ItemElementBase[] childs = items.ToArray();
                    Array.Sort(childs, (ItemElementBase x, ItemElementBase y) => y.ItemName.Length.CompareTo(x.ItemName.Length));
                    for(int i = 0; i < childs.Length; i++) {
                        if(childs[i] is ItemDirectoryElement) {
                            if((ret = ((ItemDirectoryElement)childs[i]).FindDirectory(ref directory)) != null) {
                                return ret;
                            }
                        }
                    }
                }
                // Reached when the whole path equals this name, or when no child folder matches
                // the rest; in that second case the ref string keeps the unmatched remainder.
                return this;
            } else {
                return null;
            }
        }

        /// <summary>
        /// 展開されているディレクトリを探索します。
        /// </summary>
        public ItemDirectoryElement ProbeExtendDirectory() {
            // A child qualifies only while it is deeper than the current result. After the first
            // expanded child is followed, its result is at least one level deeper than any later
            // sibling, so the search follows the first expanded child at each level down to the
            // deepest expanded folder.
            ItemDirectoryElement item = this;
            for(int i=0; i < items.Count; ++i){
                if(items[i] is ItemDirectoryElement) {
                    if(((ItemDirectoryElement)items[i]).Extended && item.Depth < ((ItemDirectoryElement)items[i]).Depth){
                        item = ((ItemDirectoryElement)items[i]).ProbeExtendDirectory();
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// 選択されているアイテムを取得します。
        /// </summary>
        /// <returns>選択されているアイテム。</returns>
        public ItemElementBase[] GetSelected(){
            // Only this folder's direct children selected in its own panel; GetSelectedAll gathers
            // the whole subtree.
            return turnChangeablePanel1.GetSelected<ItemElementBase>();
        }

        /// <summary>
        /// 深さによらずすべての選択されているアイテムを取得します。
        /// </summary>
        /// <returns>深さによらずすべての選択されているアイテム。</returns>
        public ItemElementBase[] GetSelectedAll(){
            // Subfolders are visited first, so descendants' selections come before this level's
            // selections in the returned array.
            List<ItemElementBase> ret = new List<ItemElementBase>();
            for(int i=0; i < items.Count; ++i){
                if(items[i] is ItemDirectoryElement){
                    ret.AddRange(((ItemDirectoryElement)items[i]).GetSelectedAll());
                }
            }
            ret.AddRange(GetSelected());
            return ret.ToArray();
        }

        /// <summary>
        /// 子要素を配列として取得します。
        /// </summary>
        /// <returns>子要素。</returns>
        public ItemElementBase[] GetAllItem() {
            return this.items.ToArray();
        }

        /// <summary>
        /// ソートを行います。
        /// </summary>
        /// <param name="comparer">比較を行うメソッド。</param>
        void BubbleSort(Comparison<ItemElementBase> comparer){
            // Each pass moves the largest remaining element to the end and shrinks the range by
            // one. Swapping only when the comparison is strictly negative keeps equal elements in
            // their current order. Only the list changes here; Sort updates Turn and re-lays out
            // the panel afterwards.
            for(int i=0; i < items.Count; ++i){
                for(int j = items.Count - i, k = 1; k < j; ++k) {
                    if(comparer(items[k], items[k - 1]) < 0) {
                        ItemElementBase item = items[k];
                        items[k] = items[k - 1];
                        items[k - 1] = item;
                    }
                }
            }
        }

        /// <summary>
        /// 描画を行います。
        /// </summary>
        /// <param name="e">描画を行うグラフィックと描画を行う領域の情報。</param>
        protected override void OnPaint(PaintEventArgs e) {
            // One of four arrow images is chosen by whether the row is selected and whether it is
            // expanded, all at the same centered offset.
            base.OnPaint(e);
            if(Selected) {
                if(extended) {
                    e.Graphics.DrawImageUnscaled(ResourcesHelper.SelectedExtendOpen, ArrowPosition, ArrowPosition);
                } else {
                    e.Graphics.DrawImageUnscaled(ResourcesHelper.SelectedExtendClose, ArrowPosition, ArrowPosition);
                }
            } else {
                if(extended) {
                    e.Graphics.DrawImageUnscaled(ResourcesHelper.ExtendOpen, ArrowPosition, ArrowPosition);
                } else {
                    e.Graphics.DrawImageUnscaled(ResourcesHelper.ExtendClose, ArrowPosition, ArrowPosition);
                }
            }
        }

        /// <summary>
        /// マウスボタンがクリックされた際に実行するプロシージャです。
        /// </summary>
        void ItemDirectoryElement_MouseClick(object sender, MouseEventArgs e) {
            // Any click inside the header's left square, from 0 to RestoreHeight - 1 on both axes,
            // toggles expansion.
            if(e.X > -1 && e.X < RestoreHeight && e.Y > -1 && e.Y < RestoreHeight) {
                Extended = !Extended;
            }
        }

        /// <summary>
        /// マウスボタンがダブルクリックされた際に実行するプロシージャです。
        /// </summary>
        void ItemDirectoryElement_MouseDoubleClick(object sender, MouseEventArgs e) {
            if(e.Button == MouseButtons.Left) {
                // A left double-click on the header row to the right of the 17-pixel arrow column
                // toggles expansion; clicks on the arrow are already handled one at a time by the
                // click handler.
                if(e.Y > -1 && e.Y < RestoreHeight && e.X > 17) {
                    Extended = !Extended;
                }
            }
        }

        /// <summary>
        /// 他のコントロールのドラッグ＆ドロップで、カーソルがコントロールの領域上に入った際に実行するプロシージャです。
        /// </summary>
        void ItemDirectoryElement_DragEnter(object sender, DragEventArgs e) {
            // Only drags carrying the "NiVE2.DragItemData" format are accepted, and only as a
            // move.
            if(e.Data.GetDataPresent("NiVE2.DragItemData")) {
                e.Effect = DragDropEffects.Move;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 他のコントロールのドラッグ＆ドロップで、カーソルがコントロールの領域上で離された際に実行するプロシージャです。
        /// </summary>
        void ItemDirectoryElement_DragDrop(object sender, DragEventArgs e) {
            if(e.Data.GetDataPresent("NiVE2.DragItemData")) {
                DragItemData data = (DragItemData)e.Data.GetData("NiVE2.DragItemData");

                ItemElementBase[] items = data.ToArray();
                List<KeyValuePair<ItemElementBase, ItemDirectoryElement>> movedir = new List<KeyValuePair<ItemElementBase, ItemDirectoryElement>>();
                for(int i = 0; i < items.Length; ++i) {
                    // The folder itself and items already directly inside it are skipped.
                    if(items[i] != this && items[i].ParentDirectory!=this) {
                        bool valid = false;
                        if(items[i] is ItemDirectoryElement) {
                            valid = true;
                            // 移動元ディレクトリが親パス上に存在しないかを探索
                            for(ItemDirectoryElement d=ParentDirectory; d!=null; d=d.ParentDirectory) {
                                if(d == items[i]) {
                                    valid = false;
                                    break;
                                }
                            }

                            // 移動元と同様の名称の要素が存在していないかを探索
                            if(valid) {
                                if(ContainsDirectoryName(items[i].ItemName)) {
                                    valid = false;
                                }
                            }
                        } else {
                            // Non-folder items move only when their Depth is greater than zero.
                            if(items[i].Depth > 0) {
                                valid = true;
                            }
                        }

                        if(valid) {
                            // The old parent is recorded before ChangeDirectory overwrites
                            // ParentDirectory, so the history entry can send the item back there.
                            movedir.Add(new KeyValuePair<ItemElementBase, ItemDirectoryElement>(items[i], items[i].ParentDirectory));
                            ChangeDirectory(items[i]);
                            
                        }
                    }
                }

                if(movedir.Count > 0) {
                    // This delegate returns each recorded item to the folder it came from.
                    System.Action<KeyValuePair<ItemElementBase, ItemDirectoryElement>[]> action = (x) => {
                        for(int i = 0; i < x.Length; i++) {
                            x[i].Value.ChangeDirectory(x[i].Key);
                        }
                    };
                    // This delegate moves every recorded item into the folder passed as d, which
                    // is this folder in the arguments below.
                    Utils.Action<KeyValuePair<ItemElementBase, ItemDirectoryElement>[], ItemDirectoryElement> rollBackAction = (x, d) => {
                        for(int i = 0; i < x.Length; i++) {
                            d.ChangeDirectory(x[i].Key);
                        }
                    };
                    // The move has already happened; this request hands both delegates and their
                    // argument arrays to HistoryFactory.MakeDual and relays the result upward, and
                    // nothing is raised when no item was moved.
                    OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(action, rollBackAction, new object[] { movedir.ToArray() }, new object[] { movedir.ToArray(), this }), HistoryMessage.MoveItemDirectory));
                }
            }
        }

        /// <summary>
        /// 子要素のサイズが変更された際に実行するプロシージャです。
        /// </summary>
        void turnChangeablePanel1_HeightChanged(object sender, EventArgs e) {
            // The panel's height changes only matter while it is shown; a collapsed folder keeps
            // its header-only height.
            if(extended) {
                this.Height = RestoreHeight + turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// 他のアイテムのExtendedプロパティが変更された際に実行するプロシージャです。
        /// </summary>
        void item_ExtendChanged(object sender, EventArgs e) {
            // HeightChanged is raised even when collapsed, and ExtendChanged is forwarded with the
            // original sender, so the notice travels up to the root.
            if(extended) {
                this.Height = RestoreHeight + turnChangeablePanel1.Height;
            }
            this.OnHeightChanged();
            this.OnExtendChanged(sender, e);
        }
        
        /// <summary>
        /// 子要素が選択された際に実行されるプロシージャです。
        /// </summary>
        void item_ItemSelected(object sender, EventArgs e) {
            // Forwarded with the original sender so listeners higher up see which item was
            // selected.
            OnItemSelected(sender, e);
        }

        /// <summary>
        /// 子要素のマウスボタンが押された際に実行するプロシージャです。
        /// </summary>
        void item_MouseDown(object sender, MouseEventArgs e) {
            sx = e.X;
            sy = e.Y;
        }

        /// <summary>
        /// 子要素のマウスカーソルが移動した際に実行するプロシージャです。
        /// </summary>
        void item_MouseMove(object sender, MouseEventArgs e) {
            // A drag starts only if the press was right of the 17-pixel arrow column, the left
            // button is held and the pointer moved more than 2 pixels on either axis; e.g. a press
            // at (20, 5) and a move to (23, 5) give max(3, 0) = 3. All items selected in this
            // panel are dragged, not just the one under the cursor.
            if(sx > 17 && e.Button == MouseButtons.Left && Math.Max(Math.Abs(e.X - sx), Math.Abs(e.Y - sy)) > 2) {
                this.DoDragDrop(new DragItemData(turnChangeablePanel1.GetSelected<ItemElementBase>()), DragDropEffects.Move);
            }
        }
        
        /// <summary>
        /// 子要素のサイズの変更が行われた際に実行されるプロシージャです。
        /// </summary>
        void item_HeightChanged(object sender, EventArgs e) {
            // Keeps this control tall enough for the panel when a child resizes, then tells this
            // folder's own parent to follow.
            if(extended) {
                this.Height = RestoreHeight + turnChangeablePanel1.Height;
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// 子要素で何らかの履歴実装が必要である場合に呼び出されます。
        /// </summary>
        void item_HistoryRequest(object sender, HistoryEventArgs e) {
            // The request is passed on unchanged, keeping the original sender, so it reaches
            // whoever records history at the top of the tree.
            this.OnHistoryRequest(sender, e);
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定します。</param>
        protected override void Dispose(bool disposing) {
            // Designer-created components are disposed only on an explicit dispose; the base class
            // handles the child controls.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// コンポーネントの生成が終わるまで必要なプロパティを格納してください。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Container for the child item controls, placed at (17, 17) under the header and indent,
        /// and hidden until the folder is expanded.
        /// </summary>
        private NiVE2.TurnChangeablePanel turnChangeablePanel1;

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.turnChangeablePanel1 = new NiVE2.TurnChangeablePanel();
            this.SuspendLayout();
            // 
            // turnChangeablePanel1
            // 
            this.turnChangeablePanel1.Location = new System.Drawing.Point(17, 17);
            this.turnChangeablePanel1.Name = "turnChangeablePanel1";
            this.turnChangeablePanel1.Size = new System.Drawing.Size(203, 0);
            this.turnChangeablePanel1.TabIndex = 1;
            this.turnChangeablePanel1.Visible = false;
            this.turnChangeablePanel1.HeightChanged += new System.EventHandler(this.turnChangeablePanel1_HeightChanged);
            // 
            // ItemDirectoryElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.turnChangeablePanel1);
            this.Name = "ItemDirectoryElement";
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ItemDirectoryElement_MouseDoubleClick);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ItemDirectoryElement_DragDrop);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ItemDirectoryElement_MouseClick);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ItemDirectoryElement_DragEnter);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
