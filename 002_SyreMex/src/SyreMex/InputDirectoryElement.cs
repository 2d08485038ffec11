/*
 * Folder row in the item window: a header with an arrow, the type and the name, above a
 * TurnChangePanel that holds the children and resizes to fit them. Each child's Turn equals its
 * position; Insert shifts later turns and Remove renumbers them. Height is the header plus the
 * panel when expanded. A change raises HeightChanged, which the parent folder handles by relaying
 * out, so size changes climb the tree. An empty name marks the top folder, which has no header and
 * no indent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// アイテムウインドウのフォルダです。見出しの下に子のアイテムとフォルダを並べます。
	/// 名前が空のものはウインドウの一番上のフォルダで、見出しを持ちません
	/// </summary>
	class InputDirectoryElement : InputElementBase
	{
		const int Header = 17;
		TurnChangePanel panel;
		/// <summary>
		/// Single-line format for header strings; released in Dispose.
		/// </summary>
		StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
		bool extended = true;

		/// <summary>
		/// フォルダを初期化します
		/// </summary>
		/// <param name="name">フォルダ名</param>
		public InputDirectoryElement(string name)
			: base(name, true)
		{
			Type = "Folder";
			AllowDrop = true;
			panel = new TurnChangePanel();
			panel.AutoResize = true;
			panel.AllowDrop = true;
			// Named folders indent children by Header pixels and place them below the header; the
			// top folder uses 0 for both.
			panel.Bounds = new Rectangle(name.Length == 0 ? 0 : Header, RestoreHeight, Width, 0);
			// Panel events are forwarded, so dropping onto the child area acts like dropping onto
			// the folder.
			panel.HistoryRequest += (s, e) => OnHistoryRequest(e);
			panel.DragEnter += (s, e) => OnDragEnter(e);
			panel.DragDrop += (s, e) => OnDragDrop(e);
			Controls.Add(panel);
			UpdateHeight();
		}

		/// <summary>
		/// 見出しの高さです
		/// </summary>
		public override int RestoreHeight
		{
			// 17 for a named folder, 0 for the top folder.
			get { return ItemName.Length == 0 ? 0 : Header; }
		}

		/// <summary>
		/// 子を開いて表示しているかどうか
		/// </summary>
		public bool Extended
		{
			get { return extended; }
			set
			{
				extended = value;
				// With the panel hidden, UpdateHeight counts only the header.
				panel.Visible = value;
				UpdateHeight();
				Invalidate();
			}
		}

		/// <summary>
		/// 子を並んでいる順に返します
		/// </summary>
		public InputElementBase[] GetChildren()
		{
			return panel.GetItems<InputElementBase>();
		}

		/// <summary>
		/// 同じ名前の子のフォルダを返します。なければ null です
		/// </summary>
		public InputDirectoryElement FindDirectory(string name)
		{
			foreach (InputElementBase item in GetChildren())
			{
				if (item is InputDirectoryElement && item.ItemName.Equals(name)) return (InputDirectoryElement)item;
			}
			return null;
		}

		/// <summary>
		/// 子を指定の位置(負ならば最後)に入れます
		/// </summary>
		public void Insert(InputElementBase item, int turn)
		{
			InputElementBase[] items = GetChildren();
			// Out-of-range turns append; with 3 children, turn -1 or 5 becomes 3.
			if (turn < 0 || turn > items.Length) turn = items.Length;
			// Later children move down one: inserting at 1 among 3 renumbers the old turns 1 and 2
			// to 2 and 3.
			for (int i = turn; i < items.Length; i++) items[i].Turn = i + 1;
			item.Turn = turn;
			item.ParentDirectory = this;
			item.Width = panel.Width;
			// The subscription lets a child's height change resize this folder; Remove
			// unsubscribes.
			item.HeightChanged += child_HeightChanged;
			panel.Add(item);
			UpdateHeight();
		}

		/// <summary>
		/// 子を取り除きます (ParentDirectory は元に戻すときのために残します)
		/// </summary>
		public void Remove(InputElementBase item)
		{
			item.HeightChanged -= child_HeightChanged;
			panel.Remove(item);
			InputElementBase[] items = GetChildren();
			// Renumbers the remaining children 0..n-1, so turns stay contiguous.
			for (int i = 0; i < items.Length; i++) items[i].Turn = i;
			panel.ReLayout();
			UpdateHeight();
		}

		/// <summary>
		/// 子をすべて取り除きます
		/// </summary>
		public void Clear()
		{
			panel.Clear();
			UpdateHeight();
		}

		/// <summary>
		/// 子を並べ替えられるように、TurnChangePanel の選択に加えます
		/// </summary>
		public void SelectChild(InputElementBase item, bool add)
		{
			if (!add) panel.SelectedClear();
			panel.SelectedAdd(item.Turn, item);
		}

		public override bool Selected
		{
			get { return base.Selected; }
			set
			{
				base.Selected = value;
				Invalidate();
			}
		}

		public override void Rename(string name, bool rd)
		{
			base.Rename(name, rd);
			Invalidate();
		}

		void UpdateHeight()
		{
			// A named, expanded folder with a 60-pixel panel is 17 + 60 = 77 high; collapsed, it
			// is 17.
			int height = RestoreHeight + (extended ? panel.Height : 0);
			if (Height != height)
			{
				Height = height;
				// Raised only on an actual change, which stops the upward chain when nothing
				// moved.
				OnHeightChanged(EventArgs.Empty);
			}
		}

		void child_HeightChanged(object sender, EventArgs e)
		{
			panel.ReLayout();
			UpdateHeight();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// The override can run before panel has been created.
			if (panel == null) return;
			// The panel keeps its left indent and fills the remaining width.
			panel.Width = Width - panel.Left;
			foreach (InputElementBase item in GetChildren()) item.Width = panel.Width;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Only a left click on the header's arrow area, x below 17, toggles; a double-click
			// toggles anywhere.
			if (e.Button == MouseButtons.Left && e.X < Header && e.Y < RestoreHeight) Extended = !extended;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			Extended = !extended;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The top folder draws no header.
			if (RestoreHeight == 0) return;
			Graphics g = e.Graphics;
			g.FillRectangle(Selected ? SystemBrushes.ControlDark : SystemBrushes.Control, 0, 0, Width, Header);
			g.DrawString(extended ? "▼" : "▶", Font, SystemBrushes.ControlText, 2, 2);
			// The type goes left of SplitterDistance and the name right of it, each clipped to the
			// width available.
			g.DrawString(Type, Font, SystemBrushes.ControlText, new RectangleF(20, 2, Math.Max(SplitterDistance - 2, 0), Header), format);
			g.DrawString(ItemName, Font, SystemBrushes.ControlText,
				new RectangleF(SplitterDistance + 2 + 20, 2, Math.Max(Width - (SplitterDistance + 2 + 20), 0), Header), format);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) format.Dispose();
			base.Dispose(disposing);
		}
	}
}
