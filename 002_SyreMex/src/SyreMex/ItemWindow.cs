/*
 * Keeps the loaded media inputs in a tree of folder elements under a nameless root, shown in a
 * scrolling panel, and turns user actions into events for the timeline and the undo history. Every
 * element is created through Processing, which wires its mouse, drag and context menu handlers
 * back to this form. Selection, drag moves, renames and deletes therefore all go through the
 * shared selected list. Each change is applied first and then reported through HistoryRequest with
 * undo and redo delegates that capture the parent folder and position. SaveInputs flattens the
 * tree into a list with folder marker entries, and LoadInputs rebuilds the tree from such a list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex
{
	/// <summary>
	/// 読み込んだアイテムをフォルダに分けて並べるウインドウです
	/// </summary>
	class ItemWindow : Form
	{
		/// <summary>
		/// アイテムをタイムラインに加えるときに呼び出されます
		/// </summary>
		public event EventHandler<ItemOperationEventArgs> ItemAdd;
		/// <summary>
		/// アイテムを削除したときに呼び出されます
		/// </summary>
		public event EventHandler<ItemOperationEventArgs> ItemRemove;
		/// <summary>
		/// 履歴を追加するときに呼び出されます
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 保存データの中でフォルダを表す InputData の PluginName です。
		/// Filename がフォルダのパスで、続くアイテムはそのフォルダに入ります
		/// </summary>
		static readonly string DirectoryMarker = typeof(InputDirectoryElement).FullName;
		/// <summary>
		/// Value given to every element's SplitterDistance in Processing.
		/// </summary>
		const int Split = 60;

		IHost host;
		Panel panel;
		InputDirectoryElement root;
		/// <summary>
		/// Selection in click order, and CurrentDirectory uses its last entry. RemoveElement and
		/// ClearSelect take entries out, so elements that have been removed do not stay selected.
		/// </summary>
		List<InputElementBase> selected = new List<InputElementBase>();
		ToolStripMenuItem readMenu;
		readonly Size referenceSize = new Size(300, 250);

		/// <summary>
		/// ウインドウを初期化します
		/// </summary>
		public ItemWindow()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			readMenu = new ToolStripMenuItem("読み込み(&I)");
			menu.Items.Add(readMenu);
			menu.Items.Add("タイムラインに追加(&A)", null, (s, e) => AddToTimeline());
			menu.Items.Add("新しいフォルダ(&N)", null, (s, e) => NewDirectory());
			menu.Items.Add("名前の変更(&R)", null, (s, e) => RenameDirectory());
			menu.Items.Add("削除(&D)", null, (s, e) => Delete());

			panel = new Panel();
			panel.AutoScroll = true;
			panel.Dock = DockStyle.Fill;
			panel.AllowDrop = true;
			panel.ContextMenuStrip = menu;
			// Dropping on empty panel space targets the root folder.
			panel.DragEnter += (s, e) => element_DragEnter(root, e);
			panel.DragDrop += (s, e) => element_DragDrop(root, e);
			// A click on empty panel space clears the selection. Clicks on elements are handled in
			// element_MouseDown.
			panel.MouseDown += (s, e) => ClearSelect();
			// Keeps the root element as wide as the visible panel area. The handler reads the root
			// field when it runs, after the assignment below.
			panel.Resize += (s, e) => root.Width = panel.ClientSize.Width;
			// The root has an empty name, so PathOf maps it to an empty path. It goes through
			// Processing like any folder so that drops onto it and its history requests are
			// handled.
			root = (InputDirectoryElement)Processing(new InputDirectoryElement(""));
			panel.Controls.Add(root);
			Controls.Add(panel);
			Text = "アイテム";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Size = referenceSize;
		}

		/// <summary>
		/// ホストを設定します
		/// </summary>
		public IHost IHost
		{
			set { host = value; }
		}

		/// <summary>
		/// ウインドウの初期サイズです
		/// </summary>
		public Size ReferenceSize
		{
			get { return referenceSize; }
		}

		/// <summary>
		/// 閉じるボタンでは隠すだけにします(ウインドウメニューからまた表示します)
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only closes started by the user are turned into hiding. Closes for other reasons,
			// such as application exit, go through.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		#region アイテム

		/// <summary>
		/// 読み込みメニューの項目をウインドウのメニューに移します
		/// </summary>
		public void SetReadItem(ToolStripMenuItem item)
		{
			if (item.Owner != null) item.Owner.Items.Remove(item); // Mono の Add は元のメニューから外さないので
			readMenu.DropDownItems.Add(item);
		}

		/// <summary>
		/// 読み込んだアイテムを選択しているフォルダに加えます
		/// </summary>
		public void AddItem(IMediaInput input)
		{
			// Index -1 appends at the end of the folder.
			InputDirectoryElement dir = CurrentDirectory();
			InputElementBase element = NewElement(input);
			dir.Insert(element, -1);
			// The position is read after insertion, so the redo delegate puts the element back
			// into the captured folder at the same index after an undo has removed it.
			int turn = element.Turn;
			OnHistoryRequest(HistoryFactory.MakeDual(
				new System.Action<InputElementBase>(x => RemoveElement(x)),
				new System.Action<InputElementBase>(x => dir.Insert(x, turn)),
				new object[] { element }, new object[] { element }, HistoryType.InputItem));
		}

		/// <summary>
		/// すでに読み込まれているファイルかどうか
		/// </summary>
		public bool Contains(string path)
		{
			foreach (IMediaInput input in GetInputs())
			{
				// Exact, case-sensitive comparison of the stored file names.
				if (input.FileName.Equals(path)) return true;
			}
			return false;
		}

		/// <summary>
		/// すべてのアイテムを返します
		/// </summary>
		public IMediaInput[] GetInputs()
		{
			List<IMediaInput> inputs = new List<IMediaInput>();
			// GetElements flattens folders depth-first in GetChildren order, so the array follows
			// the order of the tree.
			foreach (InputElement element in GetElements(root)) inputs.Add(element.Input);
			return inputs.ToArray();
		}

		/// <summary>
		/// 選択しているアイテムとフォルダを削除します。削除したアイテムごとに ItemRemove を呼び出します
		/// </summary>
		public void Delete()
		{
			List<InputElementBase> items = new List<InputElementBase>();
			foreach (InputElementBase item in selected)
			{
				// Skips items whose folder or an ancestor folder is also selected, because
				// removing that folder already takes them along. For example, selecting folder A
				// and the file A\x removes only A.
				if (!InSelected(item.ParentDirectory)) items.Add(item);
			}
			if (items.Count == 0) return;
			// Sorting by position lets restore reinsert in ascending order, so each saved index is
			// valid when it is used. For example, items at 1 and 3 are put back at 1, then at 3.
			items.Sort((x, y) => x.Turn - y.Turn);
			KeyValuePair<InputDirectoryElement, int>[] places = new KeyValuePair<InputDirectoryElement, int>[items.Count];
			// Parent and index are captured before removal, since RemoveElement detaches each
			// element from its folder.
			for (int i = 0; i < items.Count; i++) places[i] = new KeyValuePair<InputDirectoryElement, int>(items[i].ParentDirectory, items[i].Turn);
			ClearSelect();
			System.Action remove = () => { foreach (InputElementBase item in items) RemoveElement(item); };
			System.Action restore = () => { for (int i = 0; i < items.Count; i++) places[i].Key.Insert(items[i], places[i].Value); };
			remove();
			foreach (InputElementBase item in items)
			{
				// ItemRemove is raised once per input, including inputs inside removed folders.
				// The remove delegate replayed later raises no events.
				foreach (InputElement element in GetElements(item)) OnItemRemove(new ItemOperationEventArgs(element.Input));
			}
			// restore is passed in the undo slot and remove in the redo slot, in the same order
			// MoveTo uses for its undo and redo.
			OnHistoryRequest(HistoryFactory.MakeDual(restore, remove, null, null, HistoryType.RemoveItem));
		}

		/// <summary>
		/// すべてのアイテムとフォルダを取り除き、アイテムを解放します
		/// </summary>
		public void ClearItem()
		{
			// Inputs are gathered from the tree and disposed before the tree is emptied.
			foreach (IMediaInput input in GetInputs()) input.Dispose();
			// Children are copied out before Clear so they can still be disposed after they leave
			// the root.
			InputElementBase[] items = root.GetChildren();
			selected.Clear();
			root.Clear();
			foreach (InputElementBase item in items) item.Dispose();
		}

		#endregion

		#region 保存・読み込み

		/// <summary>
		/// アイテムの保存データを並び順に返します。フォルダとその中へ戻ることは DirectoryMarker のデータで表し、
		/// AudioWrapper は元のアイテムの後に読み込むように最後に置きます
		/// </summary>
		public InputData[] SaveInputs()
		{
			List<InputData> data = new List<InputData>();
			// Audio wrappers are collected separately and written after everything else, so on
			// load the inputs they wrap come first.
			List<InputElement> wrappers = new List<InputElement>();
			// Tracks the folder of the last entry written, so SaveElement adds a marker only when
			// the folder changes.
			string dir = "";
			SaveDirectory(root, data, wrappers, ref dir);
			foreach (InputElement element in wrappers) SaveElement(element, data, ref dir);
			return data.ToArray();
		}

		/// <summary>
		/// 保存データからアイテムとフォルダを読み込みます
		/// </summary>
		/// <param name="data">保存データ</param>
		/// <param name="plugins">入力プラグインの型</param>
		/// <param name="basePath">保存したときのプロジェクトのパス</param>
		public void LoadInputs(InputData[] data, Type[] plugins, string basePath)
		{
			// The loop below pairs the returned inputs with the data entries in order. k advances
			// only when both the plugin type name and the file name match, so an entry with no
			// matching input is skipped.
			IMediaInput[] inputs = InputLoad.Load(data, plugins, host, basePath);
			InputDirectoryElement dir = root;
			int k = 0;
			foreach (InputData d in data)
			{
				if (d.PluginName.Equals(DirectoryMarker))
				{
					// A marker switches the target folder, and FindDirectory creates any missing
					// folders on the way.
					dir = FindDirectory(d.Filename);
				}
				else if (k < inputs.Length && d.PluginName.Equals(inputs[k].GetType().FullName)
					&& Path.GetFileName(d.Filename).Equals(Path.GetFileName(inputs[k].FileName)))
				{
					dir.Insert(NewElement(inputs[k++]), -1);
				}
			}
			// Inputs left unmatched are appended to the root folder rather than dropped.
			for (; k < inputs.Length; k++) root.Insert(NewElement(inputs[k]), -1);
		}

		/// <summary>
		/// Depth-first walk in which each subfolder writes a marker with its full path before its
		/// contents. After the recursion returns, current still names the subfolder, so the next
		/// file in the parent makes SaveElement write a marker for the parent again.
		/// </summary>
		void SaveDirectory(InputDirectoryElement dir, List<InputData> data, List<InputElement> wrappers, ref string current)
		{
			foreach (InputElementBase item in dir.GetChildren())
			{
				if (item is InputDirectoryElement)
				{
					current = PathOf((InputDirectoryElement)item);
					data.Add(new InputData { Filename = current, PluginName = DirectoryMarker });
					SaveDirectory((InputDirectoryElement)item, data, wrappers, ref current);
				}
				else if (item.Input is InOut.AudioWrapper) wrappers.Add((InputElement)item);
				else SaveElement((InputElement)item, data, ref current);
			}
		}

		void SaveElement(InputElement element, List<InputData> data, ref string current)
		{
			string dir = PathOf(element.ParentDirectory);
			// For example, two files in A\B produce one marker followed by two entries.
			if (!dir.Equals(current))
			{
				current = dir;
				data.Add(new InputData { Filename = dir, PluginName = DirectoryMarker });
			}
			data.Add(new InputData { Filename = element.Input.FileName, PluginName = element.Input.GetType().FullName });
		}

		/// <summary>
		/// パスのフォルダを返します。なければ作ります
		/// </summary>
		InputDirectoryElement FindDirectory(string path)
		{
			InputDirectoryElement dir = root;
			// Splits on backslashes and ignores empty parts, so an empty path returns the root and
			// "A\B" walks to, or creates, A and then B.
			foreach (string name in path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				InputDirectoryElement child = dir.FindDirectory(name);
				if (child == null)
				{
					child = (InputDirectoryElement)Processing(new InputDirectoryElement(name));
					dir.Insert(child, -1);
				}
				dir = child;
			}
			return dir;
		}

		#endregion

		#region フォルダ

		/// <summary>
		/// 選択しているフォルダ(アイテムならばそのフォルダ)に新しいフォルダを作ります
		/// </summary>
		void NewDirectory()
		{
			InputDirectoryElement dir = CurrentDirectory();
			string name = "新しいフォルダ";
			// Tries the base name first, then the suffixes (2), (3) and so on until no folder in
			// dir has that name.
			for (int i = 2; dir.FindDirectory(name) != null; i++) name = "新しいフォルダ (" + i + ")";
			InputDirectoryElement child = (InputDirectoryElement)Processing(new InputDirectoryElement(name));
			dir.Insert(child, -1);
			int turn = child.Turn;
			OnHistoryRequest(HistoryFactory.MakeDual(
				new System.Action<InputElementBase>(x => RemoveElement(x)),
				new System.Action<InputElementBase>(x => dir.Insert(x, turn)),
				new object[] { child }, new object[] { child }));
		}

		/// <summary>
		/// 選択しているフォルダの名前を変えます
		/// </summary>
		void RenameDirectory()
		{
			// Only a single selected folder can be renamed. Selecting a file or several elements
			// does nothing.
			InputDirectoryElement dir = selected.Count == 1 ? selected[0] as InputDirectoryElement : null;
			if (dir == null) return;
			string name = AskName(dir.ItemName);
			// null means the dialog was cancelled; AskName has already trimmed the name.
			if (name == null || name.Equals(dir.ItemName)) return;
			// Rejects empty names, names containing a backslash (the separator used by PathOf and
			// FindDirectory), and names already used by a folder in the same parent.
			if (name.Length == 0 || name.IndexOf('\\') >= 0 || dir.ParentDirectory.FindDirectory(name) != null)
			{
				MessageBox.Show("この名前は使えません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			string old = dir.ItemName;
			dir.Rename(name);
			// The same Rename action is recorded with the old name and the new name as its two
			// argument sets.
			OnHistoryRequest(HistoryFactory.MakeSingle(new System.Action<string>(x => dir.Rename(x)), new object[] { old }, new object[] { name }));
		}

		/// <summary>
		/// ドラッグされたアイテムを移します
		/// </summary>
		/// <param name="data">ドラッグされたアイテム</param>
		/// <param name="to">移す先のフォルダ</param>
		/// <param name="before">同じフォルダの中で並べ替えるときの、この前に入れるアイテム</param>
		internal void MoveTo(DragInput data, InputDirectoryElement to, InputElementBase before)
		{
			List<InputElementBase> items = new List<InputElementBase>();
			foreach (InputElementBase item in data.Items)
			{
				// With a target item, only items from the target's folder other than the target
				// itself are reordered. Without one, CanMove decides which items may go into the
				// folder.
				if (before != null ? item != before && item.ParentDirectory == to : CanMove(item, to)) items.Add(item);
			}
			if (items.Count == 0) return;
			items.Sort((x, y) => x.Turn - y.Turn);
			// element_MouseMove only packs items that share one folder, so the first item's folder
			// is the source for all of them.
			InputDirectoryElement from = items[0].ParentDirectory;
			// Original indices are kept in ascending order, and undo reinserts in that order so
			// each index is still valid.
			int[] turns = items.ConvertAll(x => x.Turn).ToArray();
			System.Action redo = () =>
			{
				foreach (InputElementBase item in items) from.Remove(item);
				// before.Turn is read after the items are removed, and turn increases so the moved
				// items keep their order in front of the target, while -1 appends. For example,
				// moving items at 0 and 1 before the item at 4 inserts them at 2 and 3.
				int turn = before != null ? before.Turn : -1;
				foreach (InputElementBase item in items) to.Insert(item, turn < 0 ? -1 : turn++);
			};
			System.Action undo = () =>
			{
				foreach (InputElementBase item in items) to.Remove(item);
				for (int i = 0; i < items.Count; i++) from.Insert(items[i], turns[i]);
			};
			redo();
			OnHistoryRequest(HistoryFactory.MakeDual(undo, redo, null, null));
		}

		/// <summary>
		/// 別のフォルダに移せるかどうか。フォルダは自分の中や、同じ名前のフォルダがある所には移せません
		/// </summary>
		bool CanMove(InputElementBase item, InputDirectoryElement to)
		{
			if (item.ParentDirectory == to) return false;
			if (!(item is InputDirectoryElement)) return true;
			// Walks up from the destination. Meeting the dragged folder means the destination is
			// that folder or lies inside it.
			for (InputDirectoryElement d = to; d != null; d = d.ParentDirectory)
			{
				if (d == item) return false;
			}
			// A folder cannot go next to a folder of the same name in the destination.
			return to.FindDirectory(item.ItemName) == null;
		}

		#endregion

		#region 手続き

		InputElementBase NewElement(IMediaInput input)
		{
			// Elements show the file name without its extension.
			return Processing(new InputElement(Path.GetFileNameWithoutExtension(input.FileName), input));
		}

		InputElementBase Processing(InputElementBase element)
		{
			element.SplitterDistance = Split;
			// Every element shares the panel's context menu, so its commands act on the selection
			// whichever element was clicked.
			element.ContextMenuStrip = panel.ContextMenuStrip;
			element.MouseDown += element_MouseDown;
			element.MouseMove += element_MouseMove;
			// DragDrop is wired for every element, but DragEnter only for folders. A drop onto a
			// file reorders within its folder in element_DragDrop.
			element.DragDrop += (s, e) => element_DragDrop(element, e);
			if (element is InputDirectoryElement)
			{
				element.DragEnter += (s, e) => element_DragEnter((InputDirectoryElement)element, e);
				// Folder elements raise their own history requests, which are forwarded unchanged.
				element.HistoryRequest += (s, e) => OnHistoryRequest(e);
			}
			else
			{
				// Double-clicking a file adds it to the timeline.
				element.DoubleClick += (s, e) => OnItemAdd(new ItemOperationEventArgs(element.Input));
			}
			return element;
		}

		void RemoveElement(InputElementBase element)
		{
			// Removing the element from selected keeps removed or undone elements out of later
			// commands.
			selected.Remove(element);
			element.Selected = false;
			element.ParentDirectory.Remove(element);
		}

		/// <summary>
		/// フォルダの中のアイテムを並び順に返します
		/// </summary>
		static List<InputElement> GetElements(InputElementBase item)
		{
			List<InputElement> list = new List<InputElement>();
			if (item is InputElement) list.Add((InputElement)item);
			else foreach (InputElementBase child in ((InputDirectoryElement)item).GetChildren()) list.AddRange(GetElements(child));
			return list;
		}

		/// <summary>
		/// フォルダか、それを含むフォルダが選択されているかどうか
		/// </summary>
		bool InSelected(InputDirectoryElement dir)
		{
			for (; dir != null; dir = dir.ParentDirectory)
			{
				if (selected.Contains(dir)) return true;
			}
			return false;
		}

		string PathOf(InputDirectoryElement dir)
		{
			// Joins the parent path and the name with a backslash, and TrimStart drops the leading
			// separator when ItemDirectory is empty. For example, a folder B whose ItemDirectory
			// is "A" gives "A\B", and the root gives "".
			return dir == root ? "" : (dir.ItemDirectory + "\\" + dir.ItemName).TrimStart('\\');
		}

		/// <summary>
		/// 選択しているフォルダ、アイテムならばそのフォルダ、選択がなければ一番上のフォルダ
		/// </summary>
		InputDirectoryElement CurrentDirectory()
		{
			if (selected.Count == 0) return root;
			InputElementBase last = selected[selected.Count - 1];
			return last is InputDirectoryElement ? (InputDirectoryElement)last : last.ParentDirectory;
		}

		void AddToTimeline()
		{
			// Iterates over a copy, so ItemAdd handlers that change the selection do not disturb
			// the loop.
			foreach (InputElementBase item in selected.ToArray())
			{
				if (item is InputElement) OnItemAdd(new ItemOperationEventArgs(item.Input));
			}
		}

		void Select(InputElementBase element, bool add)
		{
			// Without add, the selection is replaced. In add mode, an element that is already
			// selected stays selected.
			if (!add) ClearSelect();
			if (selected.Contains(element)) return;
			selected.Add(element);
			element.Selected = true;
			// The parent folder is told as well, with the same add flag.
			element.ParentDirectory.SelectChild(element, add);
		}

		void ClearSelect()
		{
			foreach (InputElementBase item in selected) item.Selected = false;
			selected.Clear();
		}

		static string AskName(string name)
		{
			using (Form f = new Form())
			{
				TextBox box = new TextBox();
				box.Text = name;
				box.SetBounds(12, 12, 260, 20);
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(116, 44, 75, 23);
				Button cancel = new Button();
				cancel.Text = "キャンセル";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(197, 44, 75, 23);
				f.Controls.AddRange(new Control[] { box, ok, cancel });
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				f.Text = "名前の変更";
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.MaximizeBox = f.MinimizeBox = f.ShowInTaskbar = false;
				f.StartPosition = FormStartPosition.CenterParent;
				f.ClientSize = new Size(284, 79);
				// Returns the trimmed text on OK, and null on cancel or close.
				return f.ShowDialog() == DialogResult.OK ? box.Text.Trim() : null;
			}
		}

		void OnHistoryRequest(HistoryEventArgs e)
		{
			if (HistoryRequest != null) HistoryRequest(this, e);
		}

		void OnItemAdd(ItemOperationEventArgs e)
		{
			if (ItemAdd != null) ItemAdd(this, e);
		}

		void OnItemRemove(ItemOperationEventArgs e)
		{
			if (ItemRemove != null) ItemRemove(this, e);
		}

		#endregion

		#region イベント

		void element_MouseDown(object sender, MouseEventArgs e)
		{
			InputElementBase element = (InputElementBase)sender;
			// The root is never selected, so CurrentDirectory and Delete never see it among the
			// selected elements.
			if (element == root) return;
			// A right-click on an element already in the selection keeps that selection, so the
			// context menu acts on all selected items. A left click, or a right-click on an
			// unselected element, selects it, adding to the selection while Ctrl is held.
			if (e.Button == MouseButtons.Left || !selected.Contains(element))
				Select(element, (ModifierKeys & Keys.Control) == Keys.Control);
		}

		/// <summary>
		/// フォルダの中の並べ替えは TurnChangePanel がします。フォルダの外までドラッグしたら、選択しているアイテムをドラッグします
		/// </summary>
		void element_MouseMove(object sender, MouseEventArgs e)
		{
			InputElementBase element = (InputElementBase)sender;
			Control list = element.Parent;
			if (e.Button != MouseButtons.Left || !selected.Contains(element) || list == null) return;
			// A drag starts only once the pointer leaves the bounds of the element's parent
			// control. Movement inside it is left to reordering within the folder.
			if (list.ClientRectangle.Contains(list.PointToClient(element.PointToScreen(e.Location)))) return;
			List<InputElementBase> items = new List<InputElementBase>();
			// Only selected items from the same folder as the dragged element are carried.
			foreach (InputElementBase item in selected)
			{
				if (item.ParentDirectory == element.ParentDirectory) items.Add(item);
			}
			DataObject data = new DataObject();
			data.SetData("syreMex.DragInput", new DragInput(items.ToArray(), element.ItemDirectory));
			DoDragDrop(data, DragDropEffects.Move);
		}

		void element_DragEnter(InputDirectoryElement dir, DragEventArgs e)
		{
			// Shows the move cursor if at least one dragged item can go into this folder.
			e.Effect = DragDropEffects.None;
			if (!e.Data.GetDataPresent("syreMex.DragInput")) return;
			foreach (InputElementBase item in ((DragInput)e.Data.GetData("syreMex.DragInput")).Items)
			{
				if (CanMove(item, dir)) e.Effect = DragDropEffects.Move;
			}
		}

		/// <summary>
		/// フォルダに落とせばその中に移し、同じフォルダのアイテムに落とせばその前に並べ替えます
		/// </summary>
		void element_DragDrop(InputElementBase target, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent("syreMex.DragInput")) return;
			DragInput data = (DragInput)e.Data.GetData("syreMex.DragInput");
			if (target is InputDirectoryElement) MoveTo(data, (InputDirectoryElement)target, null);
			else MoveTo(data, target.ParentDirectory, target);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Disposing the window also disposes every loaded input.
			if (disposing) ClearItem();
			base.Dispose(disposing);
		}
	}
}
