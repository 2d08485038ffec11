/*
 * Draws one row of an item list as a user control, painting a category, a name and a reference
 * path in three columns whose widths come from the three splitter distances. Setting any splitter
 * recomputes the control width and repaints. The nesting level and Depth shift the name and path
 * columns right in steps of 17 pixels and widen the category column. All drawing and hit testing
 * stay within the height captured at construction, so a taller control keeps the row at its top. A
 * mouse press right of the leftmost 17 pixels raises ItemSelected, and ItemDirectory walks the
 * ParentDirectory chain to build a backslash-separated path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using NiVE2.Plugin.Controls;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;
using NiVE2.Utils.History;

namespace NiVE2 {
    /// <summary>
    /// <para>オブジェクトの一要素です</para>
    /// </summary>
    internal class ItemElementBase : UserControl, ITurnChangeableControl, ICommonControl {
        private IContainer components;
        private int turn;
        private int categorySpliterDistance;
        private int nameSpliterDistance;
        private int dirSpliterDistance;
        /// <summary>
        /// Row height captured in the constructor from the size set by InitializeComponent (17 at
        /// design size); painting, invalidation and the click test all use it instead of the
        /// current Height.
        /// </summary>
        private int restHeight;
        /// <summary>
        /// OnPaint uses level - Depth as the indent count, so with both at 1 nothing is indented.
        /// </summary>
        private int level = 1;
        private int depth = 1;
        private bool select;
        /// <summary>
        /// Shared single-line format: NoWrap with character trimming, used for all three columns.
        /// </summary>
        private StringFormat format;
        private string category = "";
        private string itemName = "";
        private string baseName = "";
        private string dir = "";
        /// <summary>
        /// Parent folder row; null for a top-level item, which makes ItemDirectory empty.
        /// </summary>
        private ItemDirectoryElement parent;

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // ItemElementBase
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DoubleBuffered = true;
            this.Name = "ItemElementBase";
            this.Size = new System.Drawing.Size(220, 17);

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(ItemElementBase_MouseDown);
            this.ResumeLayout(false);
        }
        #region コンストラクタ
        /// <summary>
        /// <para>オブジェクトの一要素のインスタンスを初期化します</para>
        /// </summary>
        public ItemElementBase() {
            // InitializeComponent must run first so Height already holds the design height when
            // restHeight is read below.
            InitializeComponent();

            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            format.Trimming = StringTrimming.Character;
            restHeight = Height;
        }

        /// <summary>
        /// <para>名前を指定して、オブジェクトの一要素のインスタンスを初期化します</para>
        /// </summary>
        /// <param name="name">名前</param>
        public ItemElementBase(string name) {
            InitializeComponent();

            this.format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
            format.Trimming = StringTrimming.Character;
            restHeight = Height;

            // baseName is set only here, so BaseName keeps the name passed in even after ItemName
            // is changed later.
            baseName = name;
            ItemName = name;
        }
        #endregion

        #region プロパティ
        public int Turn {
            get { return turn; }
            set {
                // TurnChanged is raised only when the value actually changes; assigning the same
                // turn again does nothing.
                if (turn != value) {
                    turn = value;
                    OnTurnChanged();
                }
            }
        }
        #endregion
        #region プロパティ（定義のみ)

        #region 数値系
        /// <summary>
        /// 元の高さを取得します
        /// </summary>
        public int RestoreHeight {
            get { return restHeight; }
        }

        /// <summary>
        /// <para>入れ子のレベルを取得または設定します</para>
        /// </summary>
        public virtual int ExtendLevel {
            get { return level; }
            set { 
                // Repaints only on change, limited to the row area of height restHeight.
                if (level != value) {
                    level = value;
                    Invalidate(new Rectangle(0, 0, Width, restHeight));
                    Update();
                }
            }
        }

        /// <summary>
        /// <para>表示最小レベルに対する深さを取得または設定します</para>
        /// </summary>
        public virtual int Depth {
            get { return depth; }
            // Setting Depth does not repaint; the new value shows on the next paint, for example
            // after ExtendLevel or a splitter changes.
            set { depth = value; }
        }

        /// <summary>
        /// <para>オブジェクトの一要素のカテゴリ区切り位置を取得または設定します</para>
        /// </summary>
        /// <remarks>この値が小さすぎるとカテゴリ名を描画しません</remarks>
        public virtual int CategorySpliterDistance {
            get { return categorySpliterDistance; }
            set {
                categorySpliterDistance = value;
                // Width is the sum of all three columns plus 17 pixels at the left and 6 at the
                // right; with category 50, name 100 and directory 80 the width becomes 17 + 50 +
                // 100 + 80 + 6 = 253.
                Width = 17 + value + nameSpliterDistance + dirSpliterDistance + 6;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// <para>オブジェクトの一要素の名前区切り位置を取得または設定します</para>
        /// </summary>
        /// <remarks>この値が小さすぎると名前を描画しません</remarks>
        public virtual int NameSpliterDistance {
            get { return nameSpliterDistance; }
            set {
                nameSpliterDistance = value;
                Width = 17 + categorySpliterDistance + value + dirSpliterDistance + 6;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// <para>オブジェクトの一要素の参照パス区切り位置を取得または設定します</para>
        /// </summary>
        /// <remarks>この値が小さすぎると参照パスを描画しません</remarks>
        public virtual int DirectorySpliterDistance {
            get { return dirSpliterDistance; }
            set {
                dirSpliterDistance = value;
                Width = 17 + nameSpliterDistance + categorySpliterDistance + value + 6;
                // Same width formula as the other splitters; this setter invalidates without
                // calling Update, so the repaint happens when the next paint message is processed.
                Invalidate(new Rectangle(0, 0, Width, restHeight));
            }
        }
        #endregion
        #region 文字列系
        /// <summary>
        /// 選択状態を取得または設定します
        /// </summary>
        public bool Selected {
            get { return select; }
            set { 
                // Every assignment repaints, even when the value is unchanged.
                select = value;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// 名前を取得または設定します
        /// </summary>
        public string ItemName {
            get { return itemName; }
            set {
                itemName = value;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// 名前を取得します
        /// </summary>
        public string BaseName {
            get { return baseName; }
        }

        /// <summary>
        /// カテゴリを取得または設定します
        /// </summary>
        public string Category {
            get { return category; }
            set {
                category = value;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// 参照するパスを取得または設定します
        /// </summary>
        public string Directory {
            get { return dir; }
            set {
                dir = value;
                Invalidate(new Rectangle(0, 0, Width, restHeight));
                Update();
            }
        }

        /// <summary>
        /// 親パスを取得します
        /// </summary>
        public string ItemDirectory {
            get {
                if (parent != null) {
                    // Builds the path from the parent's own path and name; if the parent's path is
                    // "a" and its name is "b" the result is "a\b", and for a top-level parent the
                    // leading backslash of "\b" is trimmed to give "b".
                    return (string.Format(@"{0}\{1}", parent.ItemDirectory, parent.ItemName)).TrimStart('\\');
                }
                else {
                    return "";
                }
            }
        }
        #endregion
        #region その他
        /// <summary>
        /// 親ディレクトリを取得または設定します
        /// </summary>
        public ItemDirectoryElement ParentDirectory {
            get { return parent; }
            set { parent = value; }
        }
        #endregion
        #endregion
        #region イベント
        /// <summary>
        /// ターンが変わった時に呼び出されます
        /// </summary>
        public event EventHandler TurnChanged;
        /// <summary>
        /// 高さが変わった時に呼び出されます
        /// </summary>
        public event EventHandler HeightChanged;
        /// <summary>
        /// 履歴を追加するときに呼び出されます
        /// </summary>
        public event EventHandler<HistoryEventArgs> HistoryRequest;
        #endregion
        #region デリゲート
        /// <summary>
        /// アイテムが選択された時に呼び出されます
        /// </summary>
        public event EventHandler ItemSelected;

        /// <summary>
        /// 拡張の状態が変わった時に呼び出されます
        /// </summary>
        public event EventHandler ExtendChanged;
        #endregion

        #region 自機イベントの呼び出し
        /// <summary>
        /// The caller supplies the sender, which is passed on to the handlers unchanged.
        /// </summary>
        protected void OnItemSelected(object sender, EventArgs e) {
            if (ItemSelected != null) {
                ItemSelected(sender, e);
            }
        }

        protected void OnExtendChanged(object sender, EventArgs e) {
            if (ExtendChanged != null) {
                ExtendChanged(sender, e);
            }
        }
        #endregion
        #region virtual
        /// <summary>
        /// ターンが変わった時に呼び出されます
        /// </summary>
        protected void OnTurnChanged() {
            if (TurnChanged != null) {
                TurnChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 高さが変わった時に呼び出されます
        /// </summary>
        protected void OnHeightChanged() {
            if (HeightChanged != null) {
                HeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 履歴を追加したいときに呼び出されます
        /// </summary>
        protected void OnHistoryRequest(object sender, HistoryEventArgs e) {
            if (HistoryRequest != null) {
                HistoryRequest(sender, e);
            }
        }
        #endregion
        #region メソッド--protected
        /// <summary>
        /// The selection background is painted first so the text of the three columns is drawn over
        /// it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // 選択状態を描画する
            if (select) {
                g.FillRectangle(SystemBrushes.ControlDark, new Rectangle(0, 0, Width, restHeight));
            }

            // カテゴリ
            float w = (categorySpliterDistance + (level - Depth) * restHeight - 2f);

            // The category width is categorySpliterDistance + (level - Depth) * restHeight - 2;
            // with category 50, level 3, Depth 1 and height 17 that is 50 + 34 - 2 = 82 pixels,
            // and a width of zero or less skips the column.
            if (w > 0) {
                SizeF wh = g.MeasureString(category, Font, new SizeF(w, restHeight), format);
                wh.Width = Math.Min(wh.Width, w); // Mono: MeasureString ignores the layout width with NoWrap
                // Text is drawn from x = 19 and centred vertically by offsetting half of the
                // unused height.
                g.DrawString(category, Font, SystemBrushes.ControlText, new RectangleF(new PointF(19, (restHeight - wh.Height) * 0.5f), wh), format);
            }
            // The name and path columns use their splitter widths minus 2 with no level term; each
            // is skipped when that width is zero or less.
            w = nameSpliterDistance - 2;
            // 名前
            if (w > 0) {
                SizeF base_size = g.MeasureString(itemName, Font, new SizeF(w, restHeight), format);
                base_size.Width = Math.Min(base_size.Width, w); // Mono: MeasureString ignores the layout width with NoWrap
                // The name starts after the indent; with level 3, Depth 1 and category 50 its left
                // edge is (3 + 1 - 1) * 17 + 50 + 2 = 103.
                g.DrawString(itemName, Font, SystemBrushes.ControlText, new RectangleF(new PointF((level + 1 - Depth) *
                    17 + categorySpliterDistance + 2, (restHeight - base_size.Height) * 0.5f), base_size), format);
            }

            w = dirSpliterDistance - 2;
            // ディレクトリ
            if (w > 0) {
                SizeF wh = g.MeasureString(dir, Font, new SizeF(w, restHeight), format);
                wh.Width = Math.Min(wh.Width, w); // Mono: MeasureString ignores the layout width with NoWrap

                // The path column starts right after the name column, at the same indent plus
                // nameSpliterDistance.
                g.DrawString(dir, Font, SystemBrushes.ControlText, new RectangleF(new PointF((level + 1 - Depth) *
                    17 + categorySpliterDistance + nameSpliterDistance + 2, (restHeight - wh.Height) * 0.5f), wh), format);
            }
        }
        #endregion

        #region イベントメソッド
        private void ItemElementBase_MouseDown(object sender, MouseEventArgs e) {
            // Presses in the leftmost 17 pixels or below the row height are ignored; the event
            // passes this row as sender.
            if (e.X > 17 && e.Y > -1 && e.Y < restHeight) {
                OnItemSelected(this, EventArgs.Empty);
            }
        }
        #endregion

        #region 破棄
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (format != null) {
                    // The StringFormat belongs to this control and is released only on explicit
                    // disposal.
                    format.Dispose();
                }
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region CommonControl.ReplaceClassに対応したもの
        /// <summary>
        /// Explicit interface members forward to the inherited Control properties so callers
        /// working through ITurnChangeableControl see this control's real size, position and state.
        /// </summary>
        int ITurnChangeableControl.Height {
            get { return Height; }
        }

        int ITurnChangeableControl.Top {
            get { return Top; }
        }

        bool ITurnChangeableControl.Enabled {
            get { return Enabled; }
            set { Enabled = value; }
        }

        bool ITurnChangeableControl.Visible {
            get { return Visible; }
            set { Visible = value; }
        }
        #endregion
    }
}
