/*
 * Shows one effect collection in a scrollable panel below a two-column header labelled "エフェクト名"
 * and "値", and lets the user drag the divider between the columns. The constructor builds the
 * context menu from the effect plugins, grouped by category. Categories and the effects inside
 * them are sorted by text. Picking an effect passes its plugin Type to the shown collection's
 * AddEffect. SetCollection attaches a collection to panel1, subscribes to its events and gives it
 * the current width and splitter. The split field is shared by painting, mouse dragging, resizing
 * and the collection's SplitterDistance. CheckHeight enables the scroll bar only when the
 * collection is taller than the panel, and the scroll value moves the collection's Top. Copy, cut,
 * delete and clone act on properties when a property is selected, and on effects otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
	/// <summary>
	/// エフェクト編集ウィンドウ
	/// </summary>
	internal class EffectEditWindow : MdiChildForm
	{
		/// <summary>
		/// カラムの高さ
		/// </summary>
		private readonly int LabelHeight = 19;

		/// <summary>
		/// カラムラベル描画の基準の高さ
		/// </summary>
		private readonly int LabelDrawHeight = 19;
		/// <summary>
		/// Space kept to the right of the divider: split never goes past panel1.Width minus this
		/// value minus the scroll bar width.
		/// </summary>
		private readonly int NameMax = (int)(50F * GeneralUtils.DpiYRate);
		/// <summary>
		/// Lower bound for split, and also its starting value; at DpiYRate 1.0 it is 150 pixels.
		/// The clamps apply Math.Max last, so this bound wins when the panel is too narrow for
		/// both.
		/// </summary>
		private readonly int NameMin = (int)(150F * GeneralUtils.DpiYRate);

		#region 初期化、終了処理
		/// <summary>
		/// オブジェクトの初期化を行います。
		/// </summary>
		public EffectEditWindow()
		{
			this.InitializeComponent();

			this.split = this.NameMin;

			// エフェクトメニュー項目追加
			string[] EffectList = Project.EffectPlugin.GetKeyArray();
			// Holds one top-level menu item per category; each effect item goes into its
			// category's DropDownItems.
			List<ToolStripMenuItem> Items = new List<ToolStripMenuItem>();
			for (int i = 0; i < EffectList.Length; i++)
			{
				ToolStripMenuItem Item = new ToolStripMenuItem(Project.EffectInfo[EffectList[i]].PluginName.Replace("&", "&&")); // "&"が入っているとメニューに正しく表示されないため
				// effectMenu_Click casts this Tag back to Type and hands it to AddEffect.
				Item.Tag = Project.EffectPlugin[EffectList[i]];
				Item.Click += this.effectMenu_Click;
				bool Add = false;
				string CategoryName = Project.EffectInfo[EffectList[i]].Category;
				// Linear search of the categories found so far, matching on the item text; a match
				// takes the effect and ends the search.
				for (int j = 0; j < Items.Count; j++)
				{
					ToolStripMenuItem category = Items[j];
					if (CategoryName.Equals(category.Text))
					{
						category.DropDownItems.Add(Item);
						Add = true;
						break;
					}
				}
				// The first effect of an unseen category creates that category's item.
				if (!Add)
				{
					ToolStripMenuItem Category = new ToolStripMenuItem(CategoryName);
					Category.DropDownItems.Add(Item);
					Items.Add(Category);
				}
			}
			// Sorts categories with String.CompareTo, which compares by the current culture.
			Items.Sort
			(
				delegate(ToolStripMenuItem x, ToolStripMenuItem y)
				{
					return x.Text.CompareTo(y.Text);
				}
			);
			for (int l = 0; l < Items.Count; l++)
			{
				ToolStripItem[] itemArray = new ToolStripItem[Items[l].DropDownItems.Count];
				// ToolStripItemCollection has no Sort, so lists of two or more items are copied
				// out, cleared, sorted and re-added; a single item needs no sorting.
				if (itemArray.Length > 1)
				{
					Items[l].DropDownItems.CopyTo(itemArray, 0);
					Items[l].DropDownItems.Clear();
					Array.Sort
					(
						itemArray,
						delegate(ToolStripItem x, ToolStripItem y)
						{
							return x.Text.CompareTo(y.Text);
						}
					);
					Items[l].DropDownItems.AddRange(itemArray);
				}
			}
			// Clear also removes the separator and "delete all" item added by InitializeComponent;
			// they are re-added after the categories so they sit at the bottom.
			this.contextMenuStrip1.Items.Clear();
			this.contextMenuStrip1.Items.AddRange(Items.ToArray());
			this.contextMenuStrip1.Items.Add(this.toolStripSeparator1);
			this.contextMenuStrip1.Items.Add(this.すべて削除RToolStripMenuItem);

			// Measures the header font with a throwaway control so the header height follows the
			// font and DPI. For example, h = 12.3 gives LabelHeight 19 and LabelDrawHeight 18.
			float h = 0F;
			using (Control ctrl = new Control())
			{
				ctrl.CreateControl();
				using (Graphics g = ctrl.CreateGraphics())
				{
					h = g.MeasureString("エフェクト名", this.Font).Height;
				}
			}
			this.LabelHeight = (int)Math.Ceiling(h) + 6;
			this.LabelDrawHeight = (int)Math.Ceiling(h) + 5;
			// panel1 fills the client area below the header line.
			this.panel1.Height = this.ClientSize.Height - this.LabelHeight - 1;
		}
		#endregion

		#region 入力コントロール操作
		/// <summary>
		/// 子コントロールの入力を無効にします
		/// </summary>
		public override void DisableControl()
		{
			this.panel1.Enabled = false;
		}

		/// <summary>
		/// 子コントロールの入力を有効にします
		/// </summary>
		public override void EnableControl()
		{
			this.panel1.Enabled = true;
		}
		#endregion

		#region ホイール操作用
		/// <summary>
		/// ウィンドウプロシージャをフックして、ホイールでスクロールバーを操作できるようにします。
		/// </summary>
		/// <param name="m">WindowsメッセージWindowsメッセージ</param>
		/// <remarks>左右はサポートしません</remarks>
		protected override void WndProc(ref Message m)
		{
			// Wheel messages scroll only when CheckHeight has enabled the bar, which means the
			// collection is taller than the panel.
			if(((WindowMessage.WM)m.Msg == WindowMessage.WM.MOUSEWHEEL)
				&& (this.vScrollBar1.Enabled == true))
			{
				// マウスホイールの回転方向を取得、正の値なら上、負の値なら下
				short lines = unchecked((short)(((long)m.WParam >> 16) & 0xFFFF));
				// Each wheel message moves the bar by one LargeChange (19 from the designer),
				// whatever the size of the wheel delta. A positive delta scrolls up and stops at
				// 0.
				if(lines > 0)
				{
					// 可能な限り少なくスクロールする
					if((this.vScrollBar1.Value - this.vScrollBar1.LargeChange) < 0)
					{
						this.vScrollBar1.Value = 0;
					}
					else
					{
						this.vScrollBar1.Value -= this.vScrollBar1.LargeChange;
					}
				}
				else
				{
					// 可能な限り少なくスクロールする
					if((this.vScrollBar1.Value + this.vScrollBar1.LargeChange) > (this.vScrollBar1.Maximum - this.vScrollBar1.LargeChange))
					{
						// Maximum - LargeChange equals the overflow computed in CheckHeight. For
						// example, a 500-high collection in a 314-high panel gives an overflow of
						// 186, so scrolling down stops at 186.
						this.vScrollBar1.Value = this.vScrollBar1.Maximum - this.vScrollBar1.LargeChange;
					}
					else
					{
						this.vScrollBar1.Value += this.vScrollBar1.LargeChange;
					}
				}
			}
			// The message still reaches the base class after the scroll bar has been adjusted.
			base.WndProc(ref m);
		}
		#endregion

		#region 描画
		/// <summary>
		/// 描画イベント
		/// </summary>
		/// <param name="e">PaintイベントのPaintEventArgs</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// A dark line with a light line under it draws an etched rule below the header.
			g.DrawLine(SystemPens.ControlDark, 0, this.LabelDrawHeight, this.Width, this.LabelDrawHeight);
			g.DrawLine(SystemPens.ControlLightLight, 0, this.LabelDrawHeight + 1, this.Width, this.LabelDrawHeight + 1);

			// An etched vertical rule at split marks the column divider in the header only; below
			// the header the collection draws its own split.
			g.DrawLine(SystemPens.ControlDark, this.split - 1, 0, this.split - 1, this.LabelDrawHeight - 1);
			g.DrawLine(SystemPens.ControlLightLight, this.split, 0, this.split, this.LabelDrawHeight - 1);

			g.DrawString("エフェクト名", this.Font, SystemBrushes.ControlText, 3, 3);
			// The value label moves with the divider.
			g.DrawString("値", this.Font, SystemBrushes.ControlText, this.split + 3, 3);
		}
		#endregion

		#region プロパティ
		/// <summary>項目分割位置を取得するフィールド</summary>
		private int split;
		/// <summary>マウスクリックフラグを取得するフィールド</summary>
		private bool click;
		/// <summary>表示中のエフェクトコレクション</summary>
		private EffectCollection effectCollection;
		/// <summary>
		/// 表示中のエフェクトコレクションを設定します
		/// </summary>
		/// <param name="collection">表示するEffectCollection。null可</param>
		public void SetCollection(EffectCollection collection)
		{
			// The old collection is unhooked before Dispose, so disposing it does not run
			// effectCollection_Disposed on this window. The window disposes any collection it
			// replaces.
			if(this.effectCollection != null)
			{
				this.effectCollection.Disposed -= this.effectCollection_Disposed;
				this.effectCollection.HeightChanged -= this.effectCollection_HeightChanged;
				this.effectCollection.HistoryRequest -= this.effectCollection_HistoryRequest;
				this.panel1.Controls.Clear();
				this.effectCollection.Dispose();
			}
			this.effectCollection = collection;
			if(this.effectCollection != null)
			{
				this.effectCollection.Disposed += this.effectCollection_Disposed;
				this.effectCollection.HeightChanged += this.effectCollection_HeightChanged;
				this.effectCollection.HistoryRequest += this.effectCollection_HistoryRequest;
				this.effectCollection.Width = this.panel1.Width;
				this.effectCollection.LayoutPadding = 19;
				this.effectCollection.SplitterDistance = this.split;
				this.effectCollection.LayoutPadding = this.vScrollBar1.Width;
				// Expands every control in the new collection before it is shown.
				this.effectCollection.ExtendAllControl();
				this.effectCollection.Extended = true;
				this.panel1.Controls.Add(this.effectCollection);
				// The title shows the composition's item name and the layer's base item name.
				this.Text = "エフェクトコントロール - " + this.effectCollection.Layer.CompositionProperty.ItemName + " - " + this.effectCollection.Layer.BaseItemName;
			}
			else
			{
				this.Text = "エフェクトコントロール";
			}
			// The new collection's height may differ from the old one, so the scroll range is
			// recomputed.
			this.CheckHeight();
		}

		/// <summary>
		/// 現在の選択内容をコピーします
		/// </summary>
		/// <returns>TrackCollectionのコピー。（何もコピー出来るもの無し場合はnull）</returns>
		public CopyData Copy()
		{
			if(this.effectCollection != null)
			{
				// Property selection takes priority: effects are copied only when no property is
				// selected. The same rule applies to Cut, Delete and Clone.
				if(this.effectCollection.GetPropertySelected() == true)
				{
					return this.effectCollection.CopyProperty();
				}
				else
				{
					return this.effectCollection.CopyEffect();
				}
			}
			// With nothing shown there is nothing to copy, so the result is null.
			return null;
		}

		/// <summary>
		/// 現在の選択内容を切り取ります
		/// </summary>
		/// <returns>EffectCollection or TrackCollectionのコピー。（切り取りできるもの無し場合はnull）</returns>
		public CopyData Cut()
		{
			if(this.effectCollection != null)
			{
				if(this.effectCollection.GetPropertySelected() == true)
				{
					return this.effectCollection.CutProperty();
				}
				else
				{
					return this.effectCollection.CutEffect();
				}
			}
			return null;
		}

		/// <summary>
		/// 現在の選択内容を消去します
		/// </summary>
		public void Delete()
		{
			if(this.effectCollection != null)
			{
				if(this.effectCollection.GetPropertySelected() == true)
				{
					this.effectCollection.DeleteProperty();
				}
				else
				{
					this.effectCollection.DeleteEffect();
				}
			}
		}

		/// <summary>
		/// 現在の選択内容を複製します
		/// </summary>
		public void Clone()
		{
			if(this.effectCollection != null)
			{
				if(this.effectCollection.GetPropertySelected() == true)
				{
					this.effectCollection.CloneProperty();
				}
				else
				{
					this.effectCollection.CloneEffect();
				}
			}
		}

		/// <summary>
		/// 現在表示されているエフェクト全体を選択します。
		/// </summary>
		public void SelectAllEffect()
		{
			if(this.effectCollection != null)
			{
				this.effectCollection.SelectAllEffect();
			}
		}

		/// <summary>
		/// すべての選択を解除します。
		/// </summary>
		public void RemoveSelectAllEffect()
		{
			if(this.effectCollection != null)
			{
				this.effectCollection.RemoveSelectAllEffect();
			}
		}
		#endregion

		/// <summary>
		/// エフェクトの高さをチェックして、ホイールスクロールをオンオフします
		/// </summary>
		private void CheckHeight()
		{
			if(this.effectCollection != null)
			{
				// Max is how far the collection overflows the panel; zero or less means it fits.
				int Max = this.effectCollection.Height - this.panel1.Height;
				if(Max > 0)
				{
					this.vScrollBar1.Enabled = true;
					// Maximum is padded by LargeChange because the thumb stops about LargeChange
					// short of Maximum. The wheel handler clamps to Maximum - LargeChange, which
					// equals Max.
					this.vScrollBar1.Maximum = Max + this.vScrollBar1.LargeChange;
					// Pulls the value back into range when the collection has shrunk.
					this.vScrollBar1.Value = Math.Min(this.vScrollBar1.Value, Max);
				}
				else
				{
					// Once the collection fits, its Top is reset so no part stays scrolled out of
					// view.
					this.effectCollection.Top = 0;
					this.vScrollBar1.Enabled = false;
				}
			}
			else
			{
				this.vScrollBar1.Enabled = false;
			}
		}
		#region コントロールイベント
		/// <summary>
		/// サイズ変更イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void EffectEditWindow_SizeChanged(object sender, EventArgs e)
		{
			this.panel1.Height = this.ClientSize.Height - this.LabelDrawHeight - 1;
			// Re-clamps the divider to the new width. With a panel width of 275, NameMax 50 and a
			// scroll bar of 17, the upper bound is 208, so a split of 220 becomes 208. With a
			// panel width of 150, the upper bound would be 83, and NameMin (150) is used instead.
			this.split = Math.Max(this.NameMin, Math.Min(this.split, this.panel1.Width - this.NameMax - this.vScrollBar1.Width));
			if(this.effectCollection != null)
			{
				// The header is repainted right away only if the divider actually moved.
				if(this.effectCollection.SplitterDistance != this.split)
				{
					this.effectCollection.SplitterDistance = this.split;
					this.Invalidate(false);
					this.Update();
				}
				this.effectCollection.Width = this.panel1.Width;
				this.CheckHeight();
			}
		}


		/// <summary>
		/// マウスがダウンイベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void EffectEditWindow_MouseDown(object sender, MouseEventArgs e)
		{
			// トラック分割線のクリックした
			if(Math.Abs(e.X - this.split) < 3)
			{
				// A press within 2 pixels of the divider (|e.X - split| < 3) starts a drag. The
				// form gets these events only where no child control covers it, which is the
				// header strip.
				this.click = true;
			}
		}

		/// <summary>
		/// マウスが移動イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void EffectEditWindow_MouseMove(object sender, MouseEventArgs e)
		{
			// トラック分割線をクリックしていた
			if(this.click == true)
			{
				// Uses the same clamp as EffectEditWindow_SizeChanged, applied to the pointer
				// position.
				this.split = Math.Max(this.NameMin, Math.Min(e.X, this.panel1.Width - this.NameMax - this.vScrollBar1.Width));
				if(this.effectCollection != null)
				{
					this.effectCollection.SplitterDistance = this.split;
				}
				// Invalidate plus Update repaints the header at once, so the divider follows the
				// pointer during the drag.
				this.Invalidate(false);
				this.Update();
			}
			else // トラック分割線に触れている
			{
				// Outside a drag, the cursor changes to the resize arrow within the same 2-pixel
				// band.
				if(Math.Abs(e.X - this.split) < 3)
				{
					this.Cursor = Cursors.SizeWE;
				}
				else
				{
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// マウスがアップイベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void EffectEditWindow_MouseUp(object sender, MouseEventArgs e)
		{
			// トラック分割線をクリックしていた
			if(this.click == true)
			{
				// Ends the drag and sets the cursor from where the button was released.
				this.click = false;
				if(Math.Abs(e.X - this.split) < 3)
				{
					this.Cursor = Cursors.SizeWE;
				}
				else
				{
					this.Cursor = Cursors.Default;
				}
			}
		}
		#endregion
		#region エフェクトコントロールイベント
		/// <summary>編集状態復元に関するイベントを発生させます</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベントに応じた引数</param>
		private void effectCollection_HistoryRequest(object sender, HistoryEventArgs e)
		{
			// Passes the collection's history request on through this window's OnHistoryRequest,
			// keeping the original sender.
			this.OnHistoryRequest(sender, e);
		}

		/// <summary>
		/// Effect高さ変更イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void effectCollection_HeightChanged(object sender, EventArgs e)
		{
			this.CheckHeight();
		}

		/// <summary>
		/// エフェクト破棄イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void effectCollection_Disposed(object sender, EventArgs e)
		{
			// The collection was disposed without SetCollection, so the window drops its reference
			// and the panel's controls and restores the plain title.
			this.panel1.Controls.Clear();
			this.effectCollection = null;
			this.Text = "エフェクトコントロール";
		}
		#endregion

		#region その他イベント
		/// <summary>
		/// パネルクリックイベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void panel1_Click(object sender, EventArgs e)
		{
			if(this.effectCollection != null)
			{
				// A click on empty panel area clears the whole effect selection.
				this.effectCollection.RemoveSelectAllEffect();
			}
		}

		/// <summary>
		/// スクロールバー値変更イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void vScrollBar1_ValueChanged(object sender, EventArgs e)
		{
			if(this.effectCollection != null)
			{
				// Scrolling moves the collection upward inside panel1 by the scroll value.
				this.effectCollection.Top = -this.vScrollBar1.Value;
			}
		}
		#endregion

		#region メニューイベント
		/// <summary>
		/// エフェクトメニュー選択イベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void effectMenu_Click(object sender, EventArgs e)
		{
			if(this.effectCollection != null)
			{
				// The menu item's Tag holds the plugin Type set in the constructor.
				this.effectCollection.AddEffect((Type)((ToolStripMenuItem)sender).Tag);
			}
		}

		/// <summary>
		/// コンテキストメニュー、すべて削除を選択した際のイベント
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントデータを格納しているEventArgs</param>
		private void すべて削除RToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(this.effectCollection != null)
			{
				// "Delete all" selects every effect and then reuses DeleteEffect, which works on
				// the selection.
				this.effectCollection.SelectAllEffect();
				this.effectCollection.DeleteEffect();
			}
		}
		#endregion
		#region Dispose
		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds the designer-created context menu.
			if(disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region コンポーネント デザイナで生成されたコード
		

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem すべて削除RToolStripMenuItem;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.すべて削除RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar1.Enabled = false;
			this.vScrollBar1.LargeChange = 19;
			this.vScrollBar1.Location = new System.Drawing.Point(275, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(17, 335);
			this.vScrollBar1.TabIndex = 0;
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
			this.panel1.ContextMenuStrip = this.contextMenuStrip1;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 21);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(275, 314);
			this.panel1.TabIndex = 1;
			this.panel1.Click += new System.EventHandler(this.panel1_Click);
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripSeparator1,
			this.すべて削除RToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(155, 32);
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(151, 6);
			this.すべて削除RToolStripMenuItem.Name = "すべて削除RToolStripMenuItem";
			this.すべて削除RToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.すべて削除RToolStripMenuItem.Text = "すべて削除(&R)";
			this.すべて削除RToolStripMenuItem.Click += new System.EventHandler(this.すべて削除RToolStripMenuItem_Click);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 335);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.vScrollBar1);
			this.Name = "EffectEditWindow";
			this.RestoreSize = new System.Drawing.Size(308, 372);
			this.Text = "エフェクトコントロール";
			this.WindowLocation = new System.Drawing.Point(15, 15);
			this.SizeChanged += new System.EventHandler(this.EffectEditWindow_SizeChanged);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EffectEditWindow_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.EffectEditWindow_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.EffectEditWindow_MouseUp);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
