/*
 * An MDI child window that keeps a project's input items in step across three tabs: an item tree
 * in itemPanel1, a composition list in listView1, and an effect search list in listView2. Loading
 * files, creating color images or compositions, precomposing and removing items each change the
 * same state: the inputChildren and removed lists, the input manager, the project's compositions
 * and the panel. Each of these operations then registers an undo/redo pair through
 * OnHistoryRequest. After a composition change, CheckComposition brings listView1 back in line
 * with the project. Effect searches run on a worker thread that hands each hit to the UI thread
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using NiVE2.Core;
using NiVE2.Core.Input;
using NiVE2.Utils;
using NiVE2.Utils.History;
using NiVE2.Plugin.Interface;
using NiVE2.Data.Project;
using NiVE2.Data.UI;

namespace NiVE2
{
	/// <summary>
	/// Most methods use proj and manager, so the Project property must hold a non-null project
	/// before they are called; the setter also enables the tabs.
	/// </summary>
	internal class ItemWindow : MdiChildForm
	{
		#region デザイナ
		/// <summary>
		/// Holds the context menu so that Dispose releases it together with the form.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;

		/// <summary>
		/// Raises the history, item operation, file load and recent file requests that the
		/// itemPanel1_* handlers below answer.
		/// </summary>
		private ItemPanel itemPanel1;

		private ListView listView1;
		private TabPage tabPage3;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.ListView listView2;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem コンポジションの作成PToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem カラーイメージの作成CToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 新しいフォルダFToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 読み込みOToolStripMenuItem;
		/// <summary>
		/// Its drop-down always ends with toolStripSeparator1 and 履歴のクリアCToolStripMenuItem;
		/// RefreshRecentInputFile counts on these being the last two entries.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem 最近開いたファイルRToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem 履歴のクリアCToolStripMenuItem;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose, not from a finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.itemPanel1 = new NiVE2.ItemPanel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.最近開いたファイルRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.履歴のクリアCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.コンポジションの作成PToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.カラーイメージの作成CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.新しいフォルダFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.読み込みOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.listView2 = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Enabled = false;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(194, 182);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.itemPanel1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(186, 156);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "アイテム";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// itemPanel1
			// 
			this.itemPanel1.BackColor = System.Drawing.SystemColors.Control;
			this.itemPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.itemPanel1.ContextMenuStrip = this.contextMenuStrip1;
			this.itemPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.itemPanel1.Location = new System.Drawing.Point(3, 3);
			this.itemPanel1.Name = "itemPanel1";
			this.itemPanel1.Size = new System.Drawing.Size(180, 150);
			this.itemPanel1.TabIndex = 0;
			this.itemPanel1.CategorySpliterDistance = 50;
			this.itemPanel1.DirectorySpliterDistance = 200;
			this.itemPanel1.NameSpliterDistance = 100;
			this.itemPanel1.HistoryRequest += new System.EventHandler<HistoryEventArgs>(this.itemPanel1_HistoryRequest);
			this.itemPanel1.ItemOperationRequest += new System.EventHandler<ItemOperationEventArgs>(this.itemPanel1_ItemOperationRequest);
			this.itemPanel1.LoadFileRequest += new System.EventHandler<LoadFileEventArgs>(this.itemPanel1_LoadFileRequest);
			this.itemPanel1.LoadRecentFileRequest += new System.EventHandler<LoadRecentFileEventArgs>(this.itemPanel1_LoadRecentFileRequest);
			this.itemPanel1.ClearRecentInputFileRequest += new System.EventHandler(this.itemPanel1_ClearRecentInputFileRequest);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.最近開いたファイルRToolStripMenuItem,
            this.コンポジションの作成PToolStripMenuItem,
            this.カラーイメージの作成CToolStripMenuItem,
            this.新しいフォルダFToolStripMenuItem,
            this.読み込みOToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(191, 114);
			// 
			// 最近開いたファイルRToolStripMenuItem
			// 
			this.最近開いたファイルRToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.履歴のクリアCToolStripMenuItem});
			this.最近開いたファイルRToolStripMenuItem.Name = "最近開いたファイルRToolStripMenuItem";
			this.最近開いたファイルRToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
			this.最近開いたファイルRToolStripMenuItem.Text = "最近開いたファイル(&R)";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(163, 6);
			// 
			// 履歴のクリアCToolStripMenuItem
			// 
			this.履歴のクリアCToolStripMenuItem.Name = "履歴のクリアCToolStripMenuItem";
			this.履歴のクリアCToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			this.履歴のクリアCToolStripMenuItem.Text = "履歴のクリア(&C)";
			this.履歴のクリアCToolStripMenuItem.Click += new System.EventHandler(this.履歴のクリアCToolStripMenuItem_Click);
			// 
			// コンポジションの作成PToolStripMenuItem
			// 
			this.コンポジションの作成PToolStripMenuItem.Name = "コンポジションの作成PToolStripMenuItem";
			this.コンポジションの作成PToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
			this.コンポジションの作成PToolStripMenuItem.Text = "コンポジションの作成(&P)...";
			this.コンポジションの作成PToolStripMenuItem.Click += new System.EventHandler(this.コンポジションの作成PToolStripMenuItem_Click);
			// 
			// カラーイメージの作成CToolStripMenuItem
			// 
			this.カラーイメージの作成CToolStripMenuItem.Name = "カラーイメージの作成CToolStripMenuItem";
			this.カラーイメージの作成CToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
			this.カラーイメージの作成CToolStripMenuItem.Text = "カラーイメージの作成(&C)...";
			this.カラーイメージの作成CToolStripMenuItem.Click += new System.EventHandler(this.カラーイメージの作成CToolStripMenuItem_Click);
			// 
			// 新しいフォルダFToolStripMenuItem
			// 
			this.新しいフォルダFToolStripMenuItem.Name = "新しいフォルダFToolStripMenuItem";
			this.新しいフォルダFToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
			this.新しいフォルダFToolStripMenuItem.Text = "新しいフォルダ(&F)...";
			this.新しいフォルダFToolStripMenuItem.Click += new System.EventHandler(this.新しいフォルダFToolStripMenuItem_Click);
			// 
			// 読み込みOToolStripMenuItem
			// 
			this.読み込みOToolStripMenuItem.Name = "読み込みOToolStripMenuItem";
			this.読み込みOToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
			this.読み込みOToolStripMenuItem.Text = "読み込み(&O)";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.listView1);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(186, 156);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "コンポジション";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(3, 3);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(180, 150);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "名前";
			this.columnHeader1.Width = 162;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.splitContainer1);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(186, 156);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "エフェクト";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.radioButton3);
			this.splitContainer1.Panel1.Controls.Add(this.radioButton2);
			this.splitContainer1.Panel1.Controls.Add(this.radioButton1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.textBox1);
			this.splitContainer1.Panel1MinSize = 47;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.listView2);
			this.splitContainer1.Size = new System.Drawing.Size(186, 156);
			this.splitContainer1.SplitterDistance = 47;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 0;
			// 
			// radioButton3
			// 
			this.radioButton3.AutoSize = true;
			this.radioButton3.Location = new System.Drawing.Point(116, 28);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(47, 16);
			this.radioButton3.TabIndex = 4;
			this.radioButton3.Text = "後方";
			this.radioButton3.UseVisualStyleBackColor = true;
			this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new System.Drawing.Point(63, 28);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(47, 16);
			this.radioButton2.TabIndex = 3;
			this.radioButton2.Text = "部分";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new System.Drawing.Point(10, 28);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(47, 16);
			this.radioButton1.TabIndex = 2;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "先頭";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(31, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "検索:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(45, 3);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(141, 19);
			this.textBox1.TabIndex = 0;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// listView2
			// 
			this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3});
			this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView2.FullRowSelect = true;
			this.listView2.Location = new System.Drawing.Point(0, 0);
			this.listView2.Name = "listView2";
			this.listView2.Size = new System.Drawing.Size(186, 108);
			this.listView2.TabIndex = 0;
			this.listView2.UseCompatibleStateImageBehavior = false;
			this.listView2.View = System.Windows.Forms.View.Details;
			this.listView2.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
			this.listView2.DoubleClick += new System.EventHandler(this.listView2_DoubleClick);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "名前";
			this.columnHeader2.Width = 98;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "カテゴリ";
			this.columnHeader3.Width = 72;
			// 
			// ItemWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(194, 182);
			this.Controls.Add(this.tabControl1);
			this.Name = "ItemWindow";
			this.RestoreSize = new System.Drawing.Size(210, 219);
			this.Text = "アイテム";
			this.WindowLocation = new System.Drawing.Point(15, 15);
			this.Shown += new System.EventHandler(this.ItemWindow_Shown);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region メンバ
		/// <summary>
		/// Keys of Project.EffectPlugin copied once in the constructor; every search walks this
		/// snapshot rather than the live dictionary.
		/// </summary>
		private string[] effect;

		/// <summary>
		/// The most recently started search thread; SearchEffect compares its own thread with this
		/// field so that only the current search adds rows.
		/// </summary>
		private Thread searchThread;

		/// <summary>
		/// proj and manager are always assigned together by the Project setter; manager is
		/// proj.Input.
		/// </summary>
		private Project proj;
		private IInputManager manager;

		/// <summary>
		/// Input children that currently appear as items; used for duplicate name and color checks,
		/// for saving, and to decide whether an InputBase is still referenced.
		/// </summary>
		private List<InputChild> inputChildren;
		/// <summary>
		/// Children kept outside the item tree; SaveUIData writes them to ItemUIData.Removed,
		/// LoadUIData restores them, and InputRemoveCheck tests membership by reference.
		/// </summary>
		private List<InputChild> removed;
		#endregion

		#region コンストラクタ
		public ItemWindow()
		{
			// ウィンドウ
			this.InitializeComponent();
			// Set after InitializeComponent, so it replaces the designer's ClientSize with the
			// outer window size.
			this.Size = new Size(210, 219);
			this.Initialize();

			// 入力
			inputChildren = new List<InputChild>();
			// Both lists start empty; LoadUIData or the Get* creators fill them.
			removed = new List<InputChild>();

			// プラグイン
			string[] input = new string[Project.InputPlugin.Count];
			// One menu entry per input plugin, labelled with its PluginName and tagged with the
			// plugin Type that inputMenu_Click passes to LoadFile.
			ToolStripItem[] io = new ToolStripItem[input.Length];
			Project.InputPlugin.Keys.CopyTo(input, 0);
			for (int i = 0; i < input.Length; i++)
			{
				io[i] = new ToolStripMenuItem(Project.InputInfo[input[i]].PluginName);
				io[i].Tag = Project.InputPlugin[input[i]];
				io[i].Click += new EventHandler(this.inputMenu_Click);
			}
			// Sorts entries by display text, so the menu order does not follow the dictionary's
			// key order.
			Array.Sort(io, (x, y) => x.Text.CompareTo(y.Text));
			this.読み込みOToolStripMenuItem.DropDownItems.AddRange(io);

			// Snapshot used by SearchEffect; the initial full listing starts from
			// ItemWindow_Shown.
			effect = new string[Project.EffectPlugin.Count];
			Project.EffectPlugin.Keys.CopyTo(effect, 0);
			// Starting from None makes the first header click in listView_ColumnClick sort
			// ascending.
			listView1.Sorting = SortOrder.None;
			listView2.Sorting = SortOrder.None;
			// At this point the recent-file drop-down holds only the separator and the clear item,
			// so there are no old entries to reuse.
			this.RefreshRecentInputFile();

			// Scales the designer splitter distance by the vertical DPI rate, truncating; for
			// example 47 at a rate of 1.25 gives 58.
			this.splitContainer1.SplitterDistance = (int)(this.splitContainer1.SplitterDistance * GeneralUtils.DpiYRate);
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// Each event is raised through its On* helper further down, which does nothing when nobody
		/// is subscribed.
		/// </summary>
		public event EventHandler<HaveValueEventArgs<ICompositionProperty>> RefreshControlRequest;
		public event EventHandler<HaveValueEventArgs<KeyValuePair<string, InputChild>[]>> AddLayer;
		public event EventHandler<HaveValueEventArgs<Type[]>> AddEffect;
		public event EventHandler<HaveValueEventArgs<ICompositionProperty>> AddTab;
		public event EventHandler<HaveValueEventArgs<ICompositionProperty[]>> RemoveTab;
		public event EventHandler ChangeRecentInputFile;
		#endregion

		#region プロパティ
		public Project Project
		{
			get
			{ return this.proj; }
			set
			{
				// A null project disables the whole tab control, so no item operation can run
				// without proj and manager.
				if (value != null)
				{
					this.proj = value;
					this.manager = value.Input;
					this.tabControl1.Enabled = true;
				}
				else
				{
					this.proj = null;
					this.manager = null;
					this.tabControl1.Enabled = false;
				}
			}
		}
		#endregion
		
		#region オーバーライドメソッド
		/// <summary>
		/// Only the tab control is toggled; the window itself stays active.
		/// </summary>
		public override void DisableControl()
		{
			tabControl1.Enabled = false;
		}
		
		public override void EnableControl()
		{
			tabControl1.Enabled = true;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Rebuilds the recent-file drop-down from SettingManager's list. Existing menu items whose
		/// Tag equals a recent pair are reused, new items are made for the rest, and leftovers are
		/// disposed.
		/// </summary>
		public void RefreshRecentInputFile()
		{
			KeyValuePair<string, string>[] recent = SettingManager.Manager.RecentInputFile.ToArray();
			// Everything before the last two entries is a recent-file item; with 5 drop-down
			// entries, old holds 3.
			ToolStripMenuItem[] old = new ToolStripMenuItem[最近開いたファイルRToolStripMenuItem.DropDownItems.Count - 2];
			for (int i = 0; i < old.Length; i++)
			{ old[i] = (ToolStripMenuItem)最近開いたファイルRToolStripMenuItem.DropDownItems[i]; }

			// The separator is taken out before Clear so that it can be appended again at the end.
			ToolStripItem sep = 最近開いたファイルRToolStripMenuItem.DropDownItems[最近開いたファイルRToolStripMenuItem.DropDownItems.Count - 2];
			最近開いたファイルRToolStripMenuItem.DropDownItems.Clear();

			for (int i = 0; i < recent.Length; i++)
			{
				KeyValuePair<string, string> value = recent[i];
				// Entries whose plugin is unknown or listed as obsolete get no menu item, but they
				// are left in the settings list.
				if (Project.InputInfo.ContainsKey(value.Value) && !Project.ObsoletePlugin.Contains(Project.InputPlugin[value.Value]))
				{
					// Boxed KeyValuePair equality compares both the path and the plugin name, so
					// an item is reused only for an identical pair.
					int index = Array.FindIndex(old, (x) => x != null && value.Equals(x.Tag));
					if (index > -1)
					{
						最近開いたファイルRToolStripMenuItem.DropDownItems.Add(old[index]);
						// Nulling the slot stops the same item from being reused twice and from
						// being disposed below.
						old[index] = null;
					}
					else
					{
						ToolStripMenuItem item = new ToolStripMenuItem(value.Key);
						item.Tag = value;
						item.Click += new EventHandler(recentInputFile_Click);
						最近開いたファイルRToolStripMenuItem.DropDownItems.Add(item);
					}
				}
			}
			// Whatever was not reused no longer matches any recent entry and is disposed.
			for (int i = 0; i < old.Length; i++)
			{
				if (old[i] != null) old[i].Dispose();
			}

			// Appending these two again restores the last-two-entries layout that the next call
			// relies on.
			最近開いたファイルRToolStripMenuItem.DropDownItems.Add(sep);
			最近開いたファイルRToolStripMenuItem.DropDownItems.Add(履歴のクリアCToolStripMenuItem);

			// The panel has its own recent-file list, and it is refreshed from the same settings.
			itemPanel1.RefreshRecentInputFile();
		}

		/// <summary>
		/// Clears only this window's view and caches; the manager's inputs and the project's
		/// compositions are left untouched.
		/// </summary>
		public void ClearItem()
		{
			this.itemPanel1.ClearItem();
			this.listView1.Items.Clear();
			this.inputChildren.Clear();
			this.removed.Clear();
		}

		/// <summary>
		/// The plugin is instantiated only to read CorrespondingType, which is used as the dialog
		/// filter; the instance is disposed when the block ends.
		/// </summary>
		public void LoadFile(Type plugin, ItemDirectoryElement dir)
		{
			using (InputBase temp = (InputBase)Activator.CreateInstance(plugin))
			using (OpenFileDialog f = new OpenFileDialog())
			{
				if (!String.IsNullOrEmpty(temp.CorrespondingType))
				{
					f.Filter = temp.CorrespondingType;
					f.AddExtension = true;
					f.CheckFileExists = true;
					f.CheckPathExists = true;
					f.Multiselect = true;
					if (f.ShowDialog() == DialogResult.OK)
					{
						// A recent entry is recorded only when at least one child was newly
						// loaded. Only FileName, the first selected file, is stored even when
						// several are picked.
						if (this.GetChildLoadFile(plugin, dir, f.FileNames).Length > 0)
						{
							SettingManager.Manager.AddRecentInputFile(f.FileName, plugin.FullName);
							this.OnChangeRecentInputFile();
							this.RefreshRecentInputFile();
						}
					}
				}
				else
				{ this.GetChildLoadFile(plugin, dir, new string[] { "" }); }
			}
		}

		/// <summary>
		/// The dialog is prefilled with the last-used size and color, and the defaults are updated
		/// whenever OK is pressed, even if the image is then rejected as a duplicate.
		/// </summary>
		public void NewColorImage(ItemDirectoryElement dir)
		{
			using (NewColorImageInputWindow f = new NewColorImageInputWindow())
			{
				f.ImageSize = SettingManager.Manager.DefaultColorImageSize;
				f.ImageColor = SettingManager.Manager.DefaultColorImageColor;

				if (f.ShowDialog() == DialogResult.OK)
				{
					Color col = f.ImageColor;
					Size size = f.ImageSize;
					SettingManager.Manager.DefaultColorImageSize = size;
					SettingManager.Manager.DefaultColorImageColor = col;
					// A color image counts as a duplicate when an existing ColorImageInput has the
					// same color and the same size.
					if (!this.inputChildren.Exists(x => x is ColorImageInput
						&& ((ColorImageInput)x).Color == col && ((ColorImageInput)x).Size == size))
					{
						this.GetChildNewColorImage(dir, col, size);
					}
					else
					{
						MessageBox.Show("既に同じ設定のカラーイメージが存在します", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		public void NewComposition(ItemDirectoryElement dir)
		{
			ICompositionProperty[] composition = this.proj.GetComposition();

			// Finds the first unused default name: if "Comp 1" and "Comp 2" exist, i ends at 3 and
			// the dialog proposes "Comp 3".
			int i = 1;
			string def = "Comp 1";
			while (Array.Exists(composition, x => def.Equals(x.ItemName)))
			{
				i++;
				def = "Comp " + i.ToString();
			}

			// A composition needs a renderer, so with no renderer plugin the method only shows an
			// error.
			if (Project.RendererPlugin.Count > 0)
			{
				using (CompositionSettingWindow csw = new CompositionSettingWindow("Comp " + i.ToString()))
				{
					if (csw.ShowDialog() == DialogResult.OK)
					{
						this.GetChildNewComposition(dir, csw.Setting);
					}
				}
			}
			else
			{
				MessageBox.Show("レンダラが存在しません", "エラー", MessageBoxButtons.OK);
			}
		}

		public void NewFolder(ItemDirectoryElement dir)
		{
			this.itemPanel1.NewFolder(dir);
		}
		
		/// <summary>
		/// Moves the given layers into a new composition and puts a single layer in their place
		/// that refers to it. The result is recorded as two history entries.
		/// </summary>
		public void Precompose(ILayerProperty[] layer, ICompositionProperty composition, ItemDirectoryElement dir)
		{
			CompositionSetting setting = null;
			string preCompName = composition.ItemName + " - Precompose";
			//デフォルト名が使われていたら名前を作って場合は、"Precompose"にナンバリングする
			if (this.inputChildren.Find(x => preCompName.Equals(x.MediaName)) != null)
			{
				int i = 1;
				string tempName;
				do
				{
					i++;
					tempName = preCompName + " " + i.ToString();
				} while (this.inputChildren.Find(x => tempName.Equals(x.MediaName)) != null);
				
				preCompName = tempName;
			}
			
			// The dialog starts from the source composition's own setting; Cancel leaves setting
			// null and nothing changes.
			using (CompositionSettingWindow f = new CompositionSettingWindow(preCompName, composition.Setting))
			{
				if (f.ShowDialog() == DialogResult.OK)
				{ setting = f.Setting; }
			}

			if (setting != null)
			{
				// Sorts the caller's array in place by Turn so that layer[0] is the topmost moved
				// layer, whose position the new layer takes below.
				Array.Sort(layer, (x, y) => x.Turn.CompareTo(y.Turn));
				// Registers the composition in the project and the manager, adds it to the panel
				// and list in the same way as GetChildNewComposition.
				InputBase inputBase = this.proj.AddComposition(Project.RendererPlugin[setting.Renderer], setting);
				InputChild ichild = this.manager.AddInput(inputBase)[0];
				ItemElementBase ie = this.itemPanel1.Add(ichild, dir);
				this.inputChildren.Add(ichild);
				this.CheckComposition();

				ICompositionProperty c = ((CompositionInput)inputBase).Composition;
				// The new composition receives copies built from each layer's saved data; the
				// originals are then removed from the source.
				c.PasteLayer(Array.ConvertAll(layer, x => x.SaveData()));

				// Each layer's child layers are captured before removal so that undo can set their
				// Parent back to the restored layer.
				ILayerProperty[][] array = new ILayerProperty[layer.Length][];
				for (int j = 0; j < layer.Length; j++)
				{
					array[j] = layer[j].GetChildren();
				}
				
				composition.RemoveLayerRange(layer);

				ILayerProperty temp = composition.AddLayer(ichild, ichild.MediaName);
				// Moves the replacement layer to the Turn the first moved layer had.
				composition.TurnChange(temp, layer[0].Turn);

				LayerCollection collection;
				// Only a composition whose layer collection is currently open gets its controls
				// refreshed here.
				if ((collection = LayerCollection.GetCollection(composition.ItemCode)) != null)
				{
					collection.RefreshControl();
				}

				NiVE2.Utils.Action<ILayerProperty[], ILayerProperty[][], ICompositionProperty> undo = (l, ch, comp) =>
				{
					comp.AddLayerRange(l);
					for (int i = 0; i < l.Length; i++)
					{
						foreach (ILayerProperty lp in ch[i])
							lp.Parent = l[i];
					}
					LayerCollection.RefreshCollection(comp.ItemCode);
				};
				NiVE2.Utils.Action<ILayerProperty[], ICompositionProperty> redo = (l, comp) =>
				{
					comp.RemoveLayerRange(l);
					LayerCollection.RefreshCollection(comp.ItemCode);
				};

				object[] undoValue = new object[] { layer, array, composition };
				// First history entry: it covers only the removal of the original layers from the
				// source composition.
				this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoValue,
						new object[] { layer, composition }), HistoryMessage.RemoveLayerForPrecompose));

				// Undo takes the replacement layer out, drops the composition from inputChildren,
				// the manager and the project, closes its tab and removes the item.
				NiVE2.Utils.Action<ILayerProperty, ICompositionProperty, InputChild, ItemElementBase> undoPrecompose = (added, comp, child, element) =>
				{
					comp.RemoveLayer(added);
					LayerCollection.RefreshCollection(comp.ItemCode);
					this.inputChildren.Remove(child);
					this.manager.RemoveInput(child);
					this.proj.RemoveComposition(((CompositionInput)child).Composition);
					this.OnRemoveTab(new HaveValueEventArgs<ICompositionProperty[]>(new ICompositionProperty[] { ((CompositionInput)child).Composition }));
					this.itemPanel1.Remove(element);
					this.CheckComposition();
				};
				// Redo adds the same objects again in the opposite order, with the replacement
				// layer restored last.
				NiVE2.Utils.Action<ILayerProperty, ICompositionProperty, InputChild, ItemElementBase, ItemDirectoryElement> redoPrecompose = (added, comp, child, element, directory) =>
				{
					this.inputChildren.Add(child);
					this.manager.AddInput(child.Parent);
					this.proj.AddComposition(((CompositionInput)child).Composition);
					this.itemPanel1.Add(element, directory);
					this.CheckComposition();
					comp.AddLayer(added);
					LayerCollection.RefreshCollection(comp.ItemCode);
				};

				object[] precomposeValue = new object[] { temp, composition, ichild, ie };
				// Second history entry, registered after the layer removal entry, for the new
				// composition and its replacement layer.
				this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undoPrecompose, redoPrecompose, precomposeValue, 
					new object[] { temp, composition, ichild, ie, dir }), HistoryMessage.Precompose));
			}
		}
		
		//入力とその展開されたチャイルドを新しく生成する
		public InputChild[] GetChildLoadFile(Type plugin, ItemDirectoryElement dir, string[] file)
		{
			// The three lists record only what this call added, so the history entry and the
			// return value cover only new inputs.
			List<ItemElementBase> addedElements = new List<ItemElementBase>();
			List<InputBase> addedInputs = new List<InputBase>();
			List<InputChild> addedChildren = new List<InputChild>();
			for (int i = 0; i < file.Length; i++)
			{
				// A file already registered with the manager under the same plugin is reported and
				// skipped rather than loaded again.
				InputBase ib = this.manager.FindInputBase(file[i], plugin);
				if (ib == null)
				{ //ファイルの登録がない
					// One file can expand into several children; each one becomes its own item in
					// dir, and they share one InputBase, recorded once through ichild[0].Parent.
					InputChild[] ichild = this.manager.AddInput(file[i], plugin);
					if (ichild != null && ichild.Length > 0)
					{
						addedInputs.Add(ichild[0].Parent);
						for (int j = 0; j < ichild.Length; j++)
						{
							addedElements.Add(this.itemPanel1.Add(ichild[j], dir));
						}
						this.inputChildren.AddRange(ichild);
						addedChildren.AddRange(ichild);
					}
					else
					{ //プラグイン側のIOエラー?
						// A null or empty result from the manager is reported as a failed load.
						MessageBox.Show(file[i] + "\r\nの読み込みに失敗しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{ //ファイルの登録があったら新しくつくらない
					MessageBox.Show(file[i] + "\r\nは既に読み込まれています", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			
			//一つでも読み込みに成功した場合
			//アンドゥ･リドゥ
			if (addedInputs.Count > 0)
			{
				// Undo removes the panel items and their children first, then the InputBases from
				// the manager; redo adds them back in the same order.
				NiVE2.Utils.Action<InputBase[], ItemElementBase[]> undo = (inputBase, elements) =>
				{
					for (int i = 0; i < elements.Length; i++)
					{
						this.itemPanel1.Remove(elements[i]);
						this.inputChildren.Remove(((ItemElement)elements[i]).Input);
					}
					for (int i = 0; i < inputBase.Length; i++)
					{
						this.manager.RemoveInput(inputBase[i]);
					}
				};
				NiVE2.Utils.Action<InputBase[], ItemElementBase[], ItemDirectoryElement> redo = (inputBase, elements, directory) =>
				{
					for (int i = 0; i < elements.Length; i++)
					{
						this.itemPanel1.Add(elements[i], dir);
						this.inputChildren.Add(((ItemElement)elements[i]).Input);
					}
					for (int i = 0; i < inputBase.Length; i++)
					{
						this.manager.AddInput(inputBase[i]);
					}
				};
				object[] undoValue = new object[] { addedInputs.ToArray(), addedElements.ToArray() };
				this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoValue,
						new object[] { addedInputs.ToArray(), addedElements.ToArray(), dir }), HistoryMessage.AddItem));
			}
			
			// An empty array means no file was newly loaded; LoadFile uses this to decide whether
			// to record a recent file.
			return addedChildren.ToArray();
		}
		
		//カラーイメージを新しく生成する
		public InputChild[] GetChildNewColorImage(ItemDirectoryElement dir, Color color, Size size)
		{
			ColorImageInput input = new ColorImageInput(color, size);
			// The color image is initialized before it is handed to the manager.
			input.Initialize();
			this.manager.AddInput(input);
			ItemElementBase ie = this.itemPanel1.Add(input, dir);
			this.inputChildren.Add(input);

			NiVE2.Utils.Action<InputBase, ItemElementBase> undo = (inputBase, element) =>
			{ this.itemPanel1.Remove(element); this.manager.RemoveInput(inputBase); this.inputChildren.Remove((InputChild)inputBase); };
			NiVE2.Utils.Action<InputBase, ItemElementBase, ItemDirectoryElement> redo = (inputBase, element, directory) =>
			{ this.itemPanel1.Add(element, directory); this.manager.AddInput(inputBase); this.inputChildren.Add((InputChild)inputBase); };
			object[] undoValue = new object[] { input, ie };
			this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoValue,
					new object[] { input, ie, dir }), HistoryMessage.AddItem));
			// Returns the children the image exposes, not the image itself.
			return input.GetChildInput();
		}
		
		//コンポジションを新しく生成する
		public InputChild[] GetChildNewComposition(ItemDirectoryElement dir, CompositionSetting setting)
		{
			// The renderer plugin is looked up by the name in the setting; an unknown name fails
			// at this lookup.
			InputBase compositionInput = this.proj.AddComposition(Project.RendererPlugin[setting.Renderer], setting);
			InputChild child = this.manager.AddInput(compositionInput)[0];
			ItemElementBase ie = this.itemPanel1.Add(child, dir);
			this.inputChildren.Add(child);
			// Adds the new composition to listView1 before the history entry is made.
			this.CheckComposition();
			
			NiVE2.Utils.Action<InputChild, ItemElementBase> undo = (ichild, element) =>
			{
				this.inputChildren.Remove(child);
				this.manager.RemoveInput(child);
				this.proj.RemoveComposition(((CompositionInput)child).Composition);
				// Undo closes the composition's tab explicitly before removing the item.
				this.OnRemoveTab(new HaveValueEventArgs<ICompositionProperty[]>(new ICompositionProperty[] { ((CompositionInput)child).Composition }));
				this.itemPanel1.Remove(element);
				this.CheckComposition();
			};
			NiVE2.Utils.Action<InputChild, ItemElementBase, ItemDirectoryElement> redo = (ichild, element, directory) =>
			{
				this.inputChildren.Add(child);
				this.manager.AddInput(child.Parent);
				this.proj.AddComposition(((CompositionInput)child).Composition);
				this.itemPanel1.Add(element, directory);
				this.CheckComposition();
			};
			object[] undoValue = new object[] { child, ie };
			this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoValue,
					new object[] { child, ie, dir }), HistoryMessage.NewComposition));
				
			// The new composition's tab is opened only after the history entry has been
			// registered.
			this.OnAddTab(new HaveValueEventArgs<ICompositionProperty>(((CompositionInput)compositionInput).Composition));
			return new InputChild[] { child };
		}
		#endregion
		
		//入力関連
		#region 入力分割
		public ItemDirectoryElement ParseDirectory(string path)
		{
			return this.itemPanel1.ParseDirectory(path);
		}
		
		public NiVE2.Utils.Tuple<string, InputChild>[] GetInputChildWithName()
		{
			// Pairs each item's display name with its input, skipping folders and items with a
			// null Input.
			return Array.ConvertAll(Array.FindAll(this.itemPanel1.GetAllItem(), x => x is ItemElement && ((ItemElement)x).Input != null),
				x => new NiVE2.Utils.Tuple<string, InputChild>(x.ItemName, ((ItemElement)x).Input));
		}

		public bool InputRemoveCheck(InputChild input)
		{
			// Membership is tested by reference.
			return removed.Exists(x => x == input);
		}
		#endregion

		#region メソッド/関数
		public void SelectAll()
		{
			itemPanel1.SelectAll();
		}

		public void RemoveSelectAll()
		{
			itemPanel1.RemoveSelectAll();
		}

		public void RemoveItem()
		{
			// Removes whatever is currently selected in the panel.
			this.RemoveItem(itemPanel1.GetSelectItem());
		}

		public void RemoveItem(ItemElementBase[] inputItem)
		{
			// An empty array does nothing and records no history.
			if (inputItem.Length > 0)
			{
				List<ItemElementBase> remove = new List<ItemElementBase>(inputItem);
				List<InputChild> addChild = new List<InputChild>();
				List<InputChild> removeChild = new List<InputChild>();
				List<InputBase> inputBase = new List<InputBase>();
				// Folders are replaced by the items GetAllItem returns for them; each non-folder
				// item leaves inputChildren and has its parent InputBase recorded once.
				while (remove.Count > 0) 
				{
					if (remove[0] is ItemDirectoryElement) 
					{
						ItemDirectoryElement dir = (ItemDirectoryElement)remove[0];
						remove.RemoveAt(0);
						remove.AddRange(dir.GetAllItem());
					}
					else 
					{
						ItemElement ie = (ItemElement)remove[0];
						this.inputChildren.Remove(ie.Input); 
						addChild.Add(ie.Input);
						if (!inputBase.Exists(x => x == ie.Input.Parent))	inputBase.Add(ie.Input.Parent);
						remove.RemoveAt(0); 
					}
				}

				// Any layer in any composition that uses a removed child is deleted, with its
				// child layers saved per layer for undo.
				ICompositionProperty[] comp = proj.GetComposition();
				Dictionary<ICompositionProperty, ILayerProperty[]> removeLayers = new Dictionary<ICompositionProperty, ILayerProperty[]>();
				Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>> removeChildren = new Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>>();
				for (int i = 0; i < comp.Length; i++)
				{
					List<ILayerProperty> temp = new List<ILayerProperty>();
					for (int j = 0; j < addChild.Count; j++)
					{
						temp.AddRange(comp[i].FindInput(addChild[j]));
					}
					if (temp.Count > 0)
					{
						removeLayers.Add(comp[i], temp.ToArray());

						Dictionary<ILayerProperty, ILayerProperty[]> temp1 = new Dictionary<ILayerProperty, ILayerProperty[]>();
						for (int j = 0; j < temp.Count; j++)
						{
							temp1.Add(temp[j], temp[j].GetChildren());
						}
						removeChildren.Add(comp[i], temp1);

						comp[i].RemoveLayerRange(temp.ToArray());
						// Asks the owner to refresh controls for each composition that lost
						// layers.
						this.OnRefreshControlRequest(comp[i]);
					}
				}
				// Layer removal gets its own history entry, registered before the item removal
				// entry and only when some layer was actually removed.
				if (removeLayers.Count > 0)
				{
					NiVE2.Utils.Action<Dictionary<ICompositionProperty, ILayerProperty[]>, Dictionary<ICompositionProperty, Dictionary<ILayerProperty, ILayerProperty[]>>> undoLayer = (l, c) =>
					{
						ICompositionProperty[] comps = new ICompositionProperty[l.Count];
						l.Keys.CopyTo(comps, 0);
						for (int i = 0; i < comps.Length; i++)
						{
							Dictionary<ILayerProperty, ILayerProperty[]> temp = c[comps[i]];
							// The children are looked up by the layers AddLayerRange returns,
							// which requires those to be the same instances stored as keys in the
							// removal dictionary.
							ILayerProperty[] ret = comps[i].AddLayerRange(l[comps[i]]);
							for (int j = 0; j < ret.Length; j++)
							{
								foreach (ILayerProperty lp in temp[ret[j]])
								{ lp.Parent = ret[j]; }
							}
							LayerCollection.RefreshCollection(comps[i].ItemCode);
						}
					};
					Action<Dictionary<ICompositionProperty, ILayerProperty[]>> redoLayer = (x) =>
					{
						ICompositionProperty[] comps = new ICompositionProperty[x.Count];
						x.Keys.CopyTo(comps, 0);
						for (int i = 0; i < comps.Length; i++)
						{
							comps[i].RemoveLayerRange(x[comps[i]]);
							LayerCollection.RefreshCollection(comps[i].ItemCode);
						}
					};
					object[] undoLayerValue = new object[] { removeLayers, removeChildren };
					this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undoLayer, redoLayer, undoLayerValue,
							new object[] { removeLayers }), HistoryMessage.RemoveLayerForItemRemove));
				}

				// An InputBase is removed from the manager only when no remaining item uses it;
				// for example, a file split into two children keeps its base if only one item is
				// deleted. Bases still in use are dropped from the list, and i-- keeps the next
				// entry from being skipped.
				for (int i = 0; i < inputBase.Count; i++)
				{
					if (this.inputChildren.Find(x => x.Parent == inputBase[i]) == null)
					{
						// Cached removed children of a base that is going away leave the removed
						// list too, and are kept for undo.
						if (removed.Find(x => x.Parent == inputBase[i]) != null)
						{
							removeChild.AddRange(removed.FindAll(x => x.Parent == inputBase[i]));
							removed.RemoveAll(x => x.Parent == inputBase[i]);
						}
						manager.RemoveInput(inputBase[i]);
						// A composition input also takes its composition out of the project.
						if (inputBase[i] is CompositionInput)
						{
							proj.RemoveComposition(((CompositionInput)inputBase[i]).Composition);
						}
					}
					else
					{
						inputBase.RemoveAt(i);
						i--;
					}
				}

				// Each top-level item's parent folder is recorded before it leaves the panel so
				// that undo can put it back in the same place.
				KeyValuePair<ItemElementBase, ItemDirectoryElement>[] itemArray = new KeyValuePair<ItemElementBase, ItemDirectoryElement>[inputItem.Length];
				for (int i = 0; i < itemArray.Length; i++)
				{
					itemArray[i] = new KeyValuePair<ItemElementBase, ItemDirectoryElement>(inputItem[i], inputItem[i].ParentDirectory);
					itemPanel1.Remove(inputItem[i]);
				}
				// Drops removed compositions from listView1 and raises RemoveTab for them.
				this.CheckComposition();

                //アンドゥ･リドゥ登録
                NiVE2.Utils.Action<InputChild[], InputChild[], InputBase[], KeyValuePair<ItemElementBase, ItemDirectoryElement>[]> undo = (child, removedChildren, input, item) =>
				{
					inputChildren.AddRange(child);
                    removed.AddRange(removedChildren);
                    for (int i = 0; i < input.Length; i++)
                    {
	                    manager.AddInput(input[i]);
	                    if (input[i] is CompositionInput)
	                    {
                            proj.AddComposition(((CompositionInput)input[i]).Composition);
	                    }
                    }
					for (int i = 0; i < item.Length; i++)
					{ itemPanel1.Add(item[i].Key, item[i].Value); }
					this.CheckComposition();
				};
                NiVE2.Utils.Action<InputChild[], InputChild[], InputBase[], KeyValuePair<ItemElementBase, ItemDirectoryElement>[]> redo = (child, removedChildren, input, item) =>
				{
					for (int i = 0; i < child.Length; i++)
					{ inputChildren.Remove(child[i]); }
                    for (int i = 0; i < removedChildren.Length; i++)
                    {	removed.Remove(removedChildren[i]); }
                    for (int i = 0; i < input.Length; i++)
                    {
                        manager.RemoveInput(input[i]);
	                    if (input[i] is CompositionInput)
	                    {
                            proj.RemoveComposition(((CompositionInput)input[i]).Composition);
	                    }
                    }
					for (int i = 0; i < item.Length; i++)
					{	itemPanel1.Remove(item[i].Key);	}
					
					this.CheckComposition();
				};
                object[] undoValue = new object[] { addChild.ToArray(), removeChild.ToArray(), inputBase.ToArray(), itemArray};
				this.OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeDual(undo, redo, undoValue,
						new object[] { addChild.ToArray(), removeChild.ToArray(), inputBase.ToArray(), itemArray }), HistoryMessage.RemoveItem));
				}
		}
		#endregion
		
		//セーブ関連
		#region セーブ
		public InputChild[] GetInputChild()
		{
			// Returns a copy, so callers cannot change the internal list.
			return inputChildren.ToArray();
		}

		public ItemUIData SaveUIData()
		{
			ItemUIData temp = new ItemUIData();

			ItemElementBase[] items = this.itemPanel1.GetAllItem();
			// Items are split into folders and everything else; every non-folder is assumed to be
			// an ItemElement.
			ItemDirectoryElement[] dir = Array.ConvertAll(Array.FindAll(items, (x) => x is ItemDirectoryElement), (x) => (ItemDirectoryElement)x);
			ItemElement[] ie = Array.ConvertAll(Array.FindAll(items, (x) => !(x is ItemDirectoryElement)), (x) => (ItemElement)x);

			ItemDirectoryUIData[] directoryData = new ItemDirectoryUIData[dir.Length];
			for (int i = 0; i < dir.Length; i++)
			{
				directoryData[i] = new ItemDirectoryUIData();
				directoryData[i].Name = dir[i].ItemName;
				directoryData[i].Path = dir[i].ItemDirectory;
				directoryData[i].Turn = dir[i].Turn;
			}
			// A shorter path sorts first and Turn breaks ties; for example "a" comes before "a/b"
			// whatever their Turns are.
			Array.Sort(directoryData, (x, y) =>
			{
				int a;
				if ((a = x.Path.Length.CompareTo(y.Path.Length)) != 0) { return a; }
				return x.Turn.CompareTo(y.Turn);
			});

			ItemElementUIData[] elementData = new ItemElementUIData[ie.Length];
			for (int i = 0; i < ie.Length; i++)
			{
				elementData[i] = new ItemElementUIData();
				elementData[i].ChildCode = ie[i].Input.ChildCode;
				elementData[i].Filename = ie[i].Input.Parent.FileName;
				elementData[i].HaveAudio = ie[i].Input.HaveAudio;
				elementData[i].HaveVideo = ie[i].Input.HaveVideo;
				elementData[i].IsImage = ie[i].Input.IsImage;
				elementData[i].ItemDirectory = ie[i].ItemDirectory;
				elementData[i].ItemName = ie[i].ItemName;
				elementData[i].Turn = ie[i].Turn;
				// An UnknownFileInput keeps the plugin type name it was loaded with, so that name
				// is saved instead of the placeholder's own type.
				if(ie[i].Input is UnknownFileInput)
				{
					elementData[i].InputPlugin = ((UnknownFileInput)ie[i].Input).PluginTypeName;
				}
				else
				{
					elementData[i].InputPlugin = ie[i].Input.Parent.GetType().FullName;
				}
			}

			// Removed children are saved without folder, name or Turn, since they have no item in
			// the tree.
			ItemElementUIData[] removeCache = new ItemElementUIData[this.removed.Count];
			for (int i = 0; i < removeCache.Length; i++)
			{
				removeCache[i] = new ItemElementUIData();
				removeCache[i].ChildCode = removed[i].ChildCode;
				removeCache[i].Filename = removed[i].Parent.FileName;
				removeCache[i].HaveAudio = removed[i].HaveAudio;
				removeCache[i].HaveVideo = removed[i].HaveVideo;
				removeCache[i].IsImage = removed[i].IsImage;
				if(removed[i] is UnknownFileInput)
				{
					removeCache[i].InputPlugin = ((UnknownFileInput)removed[i]).PluginTypeName;
				}
				else
				{
					removeCache[i].InputPlugin = removed[i].Parent.GetType().FullName;
				}
			}

			temp.Directories = directoryData;
			temp.Items = elementData;
			temp.Removed = removeCache;

			return temp;
		}

		public void LoadUIData(ItemUIData data)
		{
			// LoadStart and LoadEnd bracket the bulk rebuild of the panel.
			this.itemPanel1.LoadStart();

			ItemDirectoryUIData[] dir = data.Directories;
			// Sorted the same way as in SaveUIData, so folders with shorter paths are created
			// before those with longer paths are resolved.
			Array.Sort(dir, (x, y) =>
			{
				int a;
				if ((a = x.Path.Length.CompareTo(y.Path.Length)) != 0) { return a; }
				return x.Turn.CompareTo(y.Turn);
			});

			for (int i = 0; i < dir.Length; i++)
			{
				ItemDirectoryElement temp = itemPanel1.ParseDirectory(dir[i].Path);
				itemPanel1.LoadFolder(temp, dir[i].Name, dir[i].Turn);
			}

			ItemElementUIData[] item = data.Items;
			// Starts with every child the manager knows; each one matched by a saved item or
			// removed entry is nulled, so only unreferenced children remain afterwards.
			InputChild[] filter = manager.GetAllInputChild();
			for (int i = 0; i < item.Length; i++)
			{
				ItemDirectoryElement temp = this.itemPanel1.ParseDirectory(item[i].ItemDirectory);
				InputData input = new InputData();
				input.FileName = item[i].Filename;
				input.PluginName = item[i].InputPlugin;
				InputChild ic = this.proj.GetInput(input, item[i].ChildCode, item[i].HaveVideo, item[i].HaveAudio, item[i].IsImage);
				ItemElementBase ie = this.itemPanel1.Add(ic, temp);
				ie.ItemName = item[i].ItemName;
				ie.Turn = item[i].Turn;
				this.inputChildren.Add(ic);

				// A child matches when it has the same parent InputBase and the same ChildCode.
				int x = Array.FindIndex(filter, (y) => y != null && ic.Parent == y.Parent && ic.ChildCode == y.ChildCode);
				if (x > -1)
				{ filter[x] = null; }
			}

			item = data.Removed;
			for (int i = 0; i < item.Length; i++)
			{
				InputData input = new InputData();
				input.FileName = item[i].Filename;
				input.PluginName = item[i].InputPlugin;
				InputChild ic = this.proj.GetInput(input, item[i].ChildCode, item[i].HaveVideo, item[i].HaveAudio, item[i].IsImage);
				this.removed.Add(ic);

				int x = Array.FindIndex(filter, (y) => y != null && ic.Parent == y.Parent && ic.ChildCode == y.ChildCode);
				if (x > -1)
				{ filter[x] = null; }
			}

			itemPanel1.LoadEnd();

			// Children the saved data never mentions are added to the panel with a null folder
			// after LoadEnd; they are not added to inputChildren.
			for (int i = 0; i < filter.Length; i++)
			{
				if (filter[i] != null)
				{ itemPanel1.Add(filter[i], null); }
			}

			this.CheckComposition();
		}

		/// <summary>
		/// Only relabels the existing rows from their tagged compositions; it does not add or
		/// remove rows.
		/// </summary>
		public void CompositionNameRefresh()
		{
			foreach (ListViewItem lvi in this.listView1.Items)
			{
				lvi.Text = ((ICompositionProperty)lvi.Tag).ItemName;
			}
		}
		#endregion

		//エフェクト
		#region エフェクト
		private void SearchEffect(string text)
		{
			Thread caller = Thread.CurrentThread;
			// The check runs on the UI thread inside Invoke, so hits from a search that has since
			// been replaced are dropped.
			Action<string> add = (x) => { if (searchThread == caller) AddHitEffect(x); };
			// Empty text lists every effect; otherwise radioButton1 selects prefix, radioButton2
			// substring and radioButton3 suffix matching.
			if (!string.IsNullOrEmpty(textBox1.Text))
			{
				if (radioButton1.Checked)
				{
					for (int i = 0; i < effect.Length; i++)
					{
						if (Project.EffectInfo[effect[i]].PluginName.ToUpperInvariant().StartsWith(text))
						{
							// Invoke is synchronous, so the worker waits for each row to be added
							// before testing the next effect.
							Invoke(add, effect[i]);
						}
					}
				}
				else if (radioButton2.Checked)
				{
					for (int i = 0; i < effect.Length; i++)
					{
						if (Project.EffectInfo[effect[i]].PluginName.ToUpperInvariant().Contains(text))
						{
							Invoke(add, effect[i]);
						}
					}
				}
				else
				{
					for (int i = 0; i < effect.Length; i++)
					{
						if (Project.EffectInfo[effect[i]].PluginName.ToUpperInvariant().EndsWith(text))
						{
							Invoke(add, effect[i]);
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < effect.Length; i++)
				{
					Invoke(add, effect[i]);
				}
			}
		}

		private void AddHitEffect(string name)
		{
			// Shows the name and the category; the Tag holds the effect Type that
			// listView2_DoubleClick collects.
			ListViewItem item = new ListViewItem(new string[] { Project.EffectInfo[name].PluginName, Project.EffectInfo[name].Category });
			item.Tag = Project.EffectPlugin[name];
			listView2.Items.Add(item);
		}

		/// <summary>
		/// Makes listView1 match the project's compositions by reference: missing ones are added
		/// and stale rows are removed. For example, with rows {A, B} and project {B, C}, C is
		/// added, A is removed and RemoveTab is raised with [A].
		/// </summary>
		private void CheckComposition()
		{
			ICompositionProperty[] comp = this.proj.GetComposition();

			//Myリスト(ビューの方)確認用
			ListViewItem[] compViewItem = new ListViewItem[listView1.Items.Count];
			listView1.Items.CopyTo(compViewItem, 0);

			for (int i = 0; i < comp.Length; i++)
			{
				int index = Array.FindIndex(compViewItem, (x) => x != null && x.Tag == (object)comp[i]);
				if (index > -1)
				{
					// Nulling both entries marks the match, so the loop below sees only rows with
					// no composition.
					compViewItem[index] = null;
					comp[i] = null;	
				}
				else
				{
					ListViewItem item = new ListViewItem(comp[i].ItemName);
					item.Tag = comp[i];
					listView1.Items.Add(item);
				}
			}
			List<ICompositionProperty> temp = new List<ICompositionProperty>();
			for (int i = 0; i < compViewItem.Length; i++)
			{
				if (compViewItem[i] != null)
				{
					this.listView1.Items.Remove(compViewItem[i]);
					temp.Add((ICompositionProperty)compViewItem[i].Tag);
				}
			}
			if (temp.Count > 0)
			{
				// All stale compositions are reported in one RemoveTab event.
				this.OnRemoveTab(new HaveValueEventArgs<ICompositionProperty[]>(temp.ToArray()));
			}
		}
		#endregion

		#region IO
		private void OnRefreshControlRequest(ICompositionProperty composition)
		{
			if (RefreshControlRequest != null)
			{
				RefreshControlRequest(this, new HaveValueEventArgs<ICompositionProperty>(composition));
			}
		}
		private void OnAddLayer(HaveValueEventArgs<KeyValuePair<string, InputChild>[]> e)
		{
			if (AddLayer != null) AddLayer(this, e);
		}
		private void OnAddEffect(HaveValueEventArgs<Type[]> e)
		{
			if (AddEffect != null) AddEffect(this, e);
		}
		private void OnAddTab(HaveValueEventArgs<ICompositionProperty> e)
		{
			if (AddTab != null) AddTab(this, e);
		}
		private void OnRemoveTab(HaveValueEventArgs<ICompositionProperty[]> e)
		{
			if (RemoveTab != null) RemoveTab(this, e);
		}
		private void OnChangeRecentInputFile()
		{
			if (ChangeRecentInputFile != null) ChangeRecentInputFile(this, EventArgs.Empty);
		}
		#endregion

		#region イベントメソッド
		private void ItemWindow_Shown(object sender, EventArgs e)
		{
			// The first full listing is built off the UI thread once the window is shown.
			searchThread = new Thread(() => { SearchEffect(""); });
			searchThread.Start();
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Going back to the item tab lays out the panel again.
			if (this.tabControl1.SelectedIndex == 0)
			{
				this.itemPanel1.ReLayout();
			}
		}

		private void itemPanel1_LoadFileRequest(object sender, LoadFileEventArgs e)
		{
			// Color images and compositions are created through their dialogs; any other plugin
			// type loads from files.
			if (e.Plugin == typeof(ColorImageInput))
			{
				this.NewColorImage(e.Directory);
			}
			else if (e.Plugin == typeof(CompositionInput))
			{
				this.NewComposition(e.Directory);
			}
			else
			{
				this.LoadFile(e.Plugin, e.Directory);
			}
		}

		private void itemPanel1_ItemOperationRequest(object sender, ItemOperationEventArgs e)
		{
			switch (e.Operation)
			{
				case ItemOperation.AddTimeline:
					// Folders are flattened the same way as in RemoveItem; the owner receives name
					// and input pairs and is not notified when nothing is found.
					List<ItemElementBase> item = new List<ItemElementBase>(e.Items);
					List<KeyValuePair<string, InputChild>> input = new List<KeyValuePair<string, InputChild>>();
					while (item.Count > 0)
					{
						if (item[0] is ItemDirectoryElement)
						{
							ItemDirectoryElement dir = (ItemDirectoryElement)item[0];
							item.RemoveAt(0);
							item.AddRange(dir.GetAllItem());
						}
						else
						{
							ItemElement temp = (ItemElement)item[0];
							input.Add(new KeyValuePair<string, InputChild>(temp.ItemName, temp.Input));
							item.RemoveAt(0);
						}
					}
					if (input.Count > 0)
					{ this.OnAddLayer(new HaveValueEventArgs<KeyValuePair<string, InputChild>[]>(input.ToArray())); }
					break;
				case ItemOperation.RemoveItem:
					RemoveItem(e.Items);
					break;
			}
		}

		private void itemPanel1_HistoryRequest(object sender, HistoryEventArgs e)
		{
            // The panel's own history entries go to the same handler as this window's.
            OnHistoryRequest(sender, e);
		}
		
		private void itemPanel1_LoadRecentFileRequest(object sender, LoadRecentFileEventArgs e)
		{
			KeyValuePair<string, string> recent = e.Recent;
			// An unknown plugin or a missing file removes the entry from the settings. Unlike
			// LoadFile, the entry is added again whatever GetChildLoadFile returns.
			if (Project.InputInfo.ContainsKey(recent.Value))
			{
				if (File.Exists(recent.Key))
				{
					this.GetChildLoadFile(Project.InputPlugin[recent.Value], e.Directory, new string[] { recent.Key });
					SettingManager.Manager.AddRecentInputFile(recent.Key, recent.Value);
				}
				else
				{
					MessageBox.Show("ファイルが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					SettingManager.Manager.RecentInputFile.Remove(recent);
				}
			}
			else
			{
				MessageBox.Show("入力プラグインが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				SettingManager.Manager.RecentInputFile.Remove(recent);
			}
			// Both menus are rebuilt and the owner is notified on every path.
			this.RefreshRecentInputFile();
			this.OnChangeRecentInputFile();
		}

		private void itemPanel1_ClearRecentInputFileRequest(object sender, EventArgs e)
		{
			SettingManager.Manager.RecentInputFile.Clear();
			this.RefreshRecentInputFile();
			this.OnChangeRecentInputFile();
		}

		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListView lv = (ListView)sender;
			// None or Descending becomes Ascending and Ascending becomes Descending; the direction
			// is shared by all columns of the list.
			switch (lv.Sorting)
			{
				case SortOrder.Descending:
				case SortOrder.None:
					lv.Sorting = SortOrder.Ascending;
					break;
				default:
					lv.Sorting = SortOrder.Descending;
					break;
			}
			lv.ListViewItemSorter = new ListSorter(e.Column, lv.Sorting);
			lv.Sort();
		}

		private void listView1_DoubleClick(object sender, EventArgs e)
		{
			if (this.listView1.SelectedIndices != null && this.listView1.SelectedIndices.Count > 0)
			{
				// MultiSelect is off for listView1, so only the first selected index is used.
				this.OnAddTab(new HaveValueEventArgs<ICompositionProperty>((ICompositionProperty)this.listView1.Items[this.listView1.SelectedIndices[0]].Tag));
			}
		}

		private void listView2_DoubleClick(object sender, EventArgs e)
		{
			if (this.listView2.SelectedIndices != null && this.listView2.SelectedIndices.Count > 0)
			{
				// Every selected effect's Type is collected and sent in one AddEffect event.
				Type[] type = new Type[this.listView2.SelectedIndices.Count];
				for (int i = 0; i < type.Length; i++)
				{
					type[i] = (Type)this.listView2.Items[this.listView2.SelectedIndices[i]].Tag;
				}
				this.OnAddEffect(new HaveValueEventArgs<Type[]>(type));
			}
		}

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			// Aborts the running search, clears the list and starts a new one. The uppercased text
			// is captured on the UI thread; if the old thread still reaches Invoke, the caller
			// check in SearchEffect drops its hits.
			if (searchThread != null && searchThread.IsAlive)
			{
				searchThread.Abort();
			}
			listView2.Items.Clear();
			string text = textBox1.Text.ToUpperInvariant();
			searchThread = new Thread(() => { SearchEffect(text); });
			searchThread.Start();
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Fires both for the button being unchecked and the one being checked, so one switch
			// restarts the search twice; the second start replaces the first.
			if (searchThread != null && searchThread.IsAlive)
			{
				searchThread.Abort();
			}
			listView2.Items.Clear();
			string text = textBox1.Text.ToUpperInvariant();
			searchThread = new Thread(() => { SearchEffect(text); });
			searchThread.Start();
		}

		private void コンポジションの作成PToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Menu commands pass a null directory.
			this.NewComposition(null);
		}

		private void カラーイメージの作成CToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.NewColorImage(null);
		}

		private void 新しいフォルダFToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.NewFolder(null);
		}

		private void 履歴のクリアCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Does the same as itemPanel1_ClearRecentInputFileRequest.
			SettingManager.Manager.RecentInputFile.Clear();
			this.RefreshRecentInputFile();
			this.OnChangeRecentInputFile();
		}

		private void inputMenu_Click(object sender, EventArgs e)
		{
			// Tag holds the plugin Type set in the constructor.
			this.LoadFile((Type)((ToolStripMenuItem)sender).Tag, null);
		}

		private void recentInputFile_Click(object sender, EventArgs e)
		{
			// Tag is the path and plugin name pair set in RefreshRecentInputFile; the checks below
			// are the same as in itemPanel1_LoadRecentFileRequest, with a null directory.
			KeyValuePair<string, string> recent = (KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag;
			if (Project.InputInfo.ContainsKey(recent.Value))
			{
				if (File.Exists(recent.Key))
				{
					this.GetChildLoadFile(Project.InputPlugin[recent.Value], null, new string[] { recent.Key });
					SettingManager.Manager.AddRecentInputFile(recent.Key, recent.Value);
				}
				else
				{
					MessageBox.Show("ファイルが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					SettingManager.Manager.RecentInputFile.Remove(recent);
				}
			}
			else
			{
				MessageBox.Show("入力プラグインが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				SettingManager.Manager.RecentInputFile.Remove(recent);
			}
			this.RefreshRecentInputFile();
			this.OnChangeRecentInputFile();
		}
		#endregion
	}
}
