/*
 * Implements a WinForms timeline control that lists layer rows in a TurnChangeablePanel on the
 * left and draws the frame cursor line in a RenderablePanel on the right. The constructor
 * registers the control as an item of its own renderable panel and builds a context menu whose
 * effect submenu groups plugins by category and sorts them by name. SplitterDistance keeps the
 * left panel, every row and the right panel widths consistent. The Composition setter refreshes
 * the layer switch, and the ScalableControlRenderer setter moves the timeline event subscriptions
 * from the old renderer to the new one. Events are stored in private delegate fields through
 * explicit add/remove accessors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Data.Project;
using NiVE2.Plugin.Utils;
using KeyFrame = NiVE2.Plugin.Utils.KeyFrame;
using Drawing = System.Drawing;
using DrawingText = System.Drawing.Text;
using NiVE2.Plugin;
using NiVE2.Plugin.Interface;
using NiVE2.Utils;
using NiVE2.Properties;

namespace NiVE2 {
	internal partial class LayerCollection : UserControl, IRenderableControl, ITurnChangeableControl, IManagedControl, ICommonControl {
		private EventHandler realtimePropertyChange;
		private EventHandler selectLayerChange;
		private EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> precomposeRequest;
		private EventHandler<HaveValueEventArgs<ILayerProperty[]>> itemChangeRequest;
		private EventHandler<HaveValueEventArgs<Rectangle>> refreshRequest;
		private EventHandler turnChanged;
		private EventHandler heightChanged;
		private EventHandler<HistoryEventArgs> historyRequest;
		/// <summary>
		/// Horizontal offset, in pixels, that RenderControl passes when drawing the frame cursor
		/// line.
		/// </summary>
		private const int timelineLeftPadding = 8;

		#region プロパティフィールド
		private int sy = 0;
		private bool shy = false;
		private bool layerName = false;
		private int split = 100;
		private bool click = false;
		private bool change = false;
		private ScalableControlRenderer su = null;
		private LastSelectObject last = null;
		private LayerSwitch tswitch = null;
		private ICompositionProperty composition;
		#endregion

		/// <summary>
		/// Maps each layer of the composition to its row control; ShowLayerName looks up every
		/// layer here, so each layer needs an entry.
		/// </summary>
		private Dictionary<ILayerProperty, LayerControl> controls;
		private Dictionary<ILayerProperty, int> old;
		private Dictionary<ILayerProperty, Dictionary<string, PropertyBase>> trProperty;
		private Dictionary<ILayerProperty, Dictionary<string, KeyFrame>> trKeyFrame;
		private string[] trPropertyName = new string[0];
		private LayerControl lastShowMenuControl;
		private ContextMenuStrip menu;

		private System.ComponentModel.IContainer components;
		private TurnChangeablePanel turnChangeablePanel1;
		private VScrollBar vScrollBar1;
		private RenderablePanel renderablePanel1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem 新規NToolStripMenuItem;
		private ToolStripMenuItem カメラCToolStripMenuItem;
		private ToolStripMenuItem テキストTToolStripMenuItem;
		private ToolStripMenuItem nullオブジェクトNToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem 画質RToolStripMenuItem;
		private ToolStripMenuItem 画質FToolStripMenuItem;
		private ToolStripMenuItem 画質HToolStripMenuItem;
		private ToolStripMenuItem 画質TToolStripMenuItem;
		private ToolStripMenuItem 画質QToolStripMenuItem;
		private ToolStripMenuItem 画質OToolStripMenuItem;
		private ToolStripMenuItem コンポジションの設定CToolStripMenuItem;
		private ToolStripMenuItem シェイプSToolStripMenuItem;
		private ToolStripMenuItem ライトLToolStripMenuItem;

		public LayerCollection() {
			InitializeComponent();
			// Adds this control to its own right-hand panel as a renderable item, so that panel
			// can call RenderControl to draw the cursor line.
			renderablePanel1.AddControl(this);
			// Set on the field, not through the property, so no renderer event handlers are
			// attached here.
			su = new ScalableControlRenderer(482, 10d, 30d);
			controls = new Dictionary<ILayerProperty, LayerControl>();

			// This menu is built in code and is separate from the designer's contextMenuStrip1.
			menu = new ContextMenuStrip();
			ToolStripMenuItem cutItem = new ToolStripMenuItem("切り取り(&T)");
			ToolStripMenuItem copyItem = new ToolStripMenuItem("コピー(&C)");
			ToolStripMenuItem pasteItem = new ToolStripMenuItem("貼り付け(&P)");
			ToolStripMenuItem deleteItem = new ToolStripMenuItem("削除(&E)");
			ToolStripMenuItem duplicateItem = new ToolStripMenuItem("複製(&D)");
			ToolStripMenuItem splitItem = new ToolStripMenuItem("分割(&S)");
			ToolStripMenuItem swapItem = new ToolStripMenuItem("アイテムの入れ替え(&I)...");
			ToolStripMenuItem editItem = new ToolStripMenuItem("編集(&E)");
			ToolStripMenuItem cameraItem = new ToolStripMenuItem("カメラ(&C)");
			ToolStripMenuItem textItem = new ToolStripMenuItem("テキスト(&T)");
			ToolStripMenuItem shapeItem = new ToolStripMenuItem("シェイプ(&S)");
			ToolStripMenuItem nullItem = new ToolStripMenuItem("Nullオブジェクト(&N)");
			ToolStripMenuItem lightItem = new ToolStripMenuItem("ライト(&L)");
			ToolStripMenuItem newItem = new ToolStripMenuItem("新規(&N)");
			ToolStripMenuItem effectItem = new ToolStripMenuItem("エフェクト");
			ToolStripMenuItem presetItem = new ToolStripMenuItem("エフェクトプリセットの読み込み(&L)...");
			ToolStripMenuItem upItem = new ToolStripMenuItem("上に移動(&U)");
			ToolStripMenuItem downItem = new ToolStripMenuItem("下に移動(&D)");
			ToolStripMenuItem durationItem = new ToolStripMenuItem("デュレーションの変更(&F)...");
			ToolStripMenuItem renameItem = new ToolStripMenuItem("レイヤーのリネーム(&R)...");
			ToolStripMenuItem precomposeItem = new ToolStripMenuItem("プリコンポーズ(&P)...");
			ToolStripMenuItem expressionItem = new ToolStripMenuItem("エクスプレッションを使用する(&X)");
			// The item flips its own checked state on each click before its Click handler runs.
			expressionItem.CheckOnClick = true;

			menu.Opening += new System.ComponentModel.CancelEventHandler(menu_Opening);
			cutItem.Click += new EventHandler(切り取りTToolStripMenuItem_Click);
			copyItem.Click += new EventHandler(コピーCToolStripMenuItem_Click);
			pasteItem.Click += new EventHandler(貼り付けPToolStripMenuItem_Click);
			deleteItem.Click += new EventHandler(削除EToolStripMenuItem_Click);
			duplicateItem.Click += new EventHandler(複製DToolStripMenuItem_Click);
			splitItem.Click += new EventHandler(分割SToolStripMenuItem_Click);
			swapItem.Click += new EventHandler(アイテムの入れ替えIToolStripMenuItem_Click);
			cameraItem.Click += new EventHandler(カメラCToolStripMenuItem_Click);
			textItem.Click += new EventHandler(テキストTToolStripMenuItem_Click);
			shapeItem.Click += new EventHandler(シェイプSToolStripMenuItem_Click);
			nullItem.Click += new EventHandler(NullオブジェクトNToolStripMenuItem_Click);
			lightItem.Click += new EventHandler(ライトLToolStripMenuItem_Click);
			presetItem.Click += new EventHandler(エフェクトプリセットの読み込みLToolStripMenuItem_Click);
			upItem.Click += new EventHandler(上に移動UToolStripMenuItem_Click);
			downItem.Click += new EventHandler(下に移動DToolStripMenuItem_Click);
			durationItem.Click += new EventHandler(デュレーションの変更FToolStripMenuItem_Click);
			renameItem.Click += new EventHandler(レイヤーのリネームNToolStripMenuItem_Click);
			precomposeItem.Click += new EventHandler(プリコンポーズPToolStripMenuItem_Click);
			expressionItem.Click += new EventHandler(エクスプレッションを使用するXToolStripMenuItem_Click);

			editItem.DropDownItems.AddRange(new ToolStripItem[] { cutItem, copyItem, pasteItem, deleteItem, new ToolStripSeparator(), duplicateItem, splitItem });
			newItem.DropDownItems.AddRange(new ToolStripItem[] { cameraItem, textItem, shapeItem, nullItem, lightItem });

			// エフェクトをカテゴリごとにまとめる
			string[] keys = Project.EffectPlugin.GetKeyArray();
			List<ToolStripMenuItem> categoryItems = new List<ToolStripMenuItem>();
			for (int i = 0; i < keys.Length; i++) {
				// WinForms reads a single '&' as a mnemonic marker, so it is doubled to show a
				// plugin name such as "A&B" literally. The Tag keeps the plugin object for
				// effectMenu_Click.
				ToolStripMenuItem effectMenu = new ToolStripMenuItem(Project.EffectInfo[keys[i]].PluginName.Replace("&", "&&"));
				effectMenu.Tag = Project.EffectPlugin[keys[i]];
				effectMenu.Click += new EventHandler(effectMenu_Click);

				bool found = false;
				string category = Project.EffectInfo[keys[i]].Category;
				// Finds the category item by a linear search on its Text. For example, effects A
				// in "Blur", B in "Color" and C in "Blur" produce two category items, with Blur
				// holding A and C.
				foreach (ToolStripMenuItem categoryItem in categoryItems) {
					if (category.Equals(categoryItem.Text)) {
						categoryItem.DropDownItems.Add(effectMenu);
						found = true;
						break;
					}
				}
				if (!found) {
					ToolStripMenuItem categoryItem = new ToolStripMenuItem(category);
					categoryItem.DropDownItems.Add(effectMenu);
					categoryItems.Add(categoryItem);
				}
			}
			// Categories are ordered by their display text. The comparison is culture-sensitive
			// string comparison.
			categoryItems.Sort((x, y) => x.Text.CompareTo(y.Text));
			for (int i = 0; i < categoryItems.Count; i++) {
				ToolStripItem[] items = new ToolStripItem[categoryItems[i].DropDownItems.Count];
				// ToolStripItemCollection has no sort method, so the items are copied out,
				// cleared, sorted by Text and added back. Categories with a single item are left
				// as they are.
				if (items.Length > 1) {
					categoryItems[i].DropDownItems.CopyTo(items, 0);
					categoryItems[i].DropDownItems.Clear();
					// Effect names are compared after the '&' doubling, so they sort by their
					// displayed text.
					Array.Sort(items, (x, y) => x.Text.CompareTo(y.Text));
					categoryItems[i].DropDownItems.AddRange(items);
				}
			}
			effectItem.DropDownItems.AddRange(categoryItems.ToArray());

			menu.Items.AddRange(new ToolStripItem[] {
				editItem, newItem, effectItem, presetItem,
				new ToolStripSeparator(),
				swapItem,
				new ToolStripSeparator(),
				upItem, downItem,
				new ToolStripSeparator(),
				durationItem, renameItem, precomposeItem, expressionItem
			});
		}

		#region プロパティ

		public int SplitterDistance {
			get { return split; }
			set {
				// Only a changed value triggers relayout. For example, with Width 600, split 150
				// and a 17-pixel scrollbar, the right panel becomes 600 - 150 - 17 - 1 = 432
				// pixels wide.
				if (split != value) {
					split = value;

					// Layout is suspended so the panel and all row widths change in one pass,
					// without a relayout after each row.
					TurnChangeablePanel.SuspendLayout();
					TurnChangeablePanel.Width = split;
					for (int i = 0; i < TurnChangeablePanel.Controls.Count; i++) {
						// The cast assumes every child of the left panel is a LayerControl; any
						// other control type would throw InvalidCastException.
						LayerControl lc = (LayerControl)TurnChangeablePanel.Controls[i];
						lc.Width = split;
						lc.SplitterDistance = split;
					}
					TurnChangeablePanel.ResumeLayout();

					RenderablePanel.Width = Width - split - vScrollBar1.Width - 1;
				}
			}
		}
		public bool Shy {
			get { return shy; }
			set {
				// Unlike the other setters, ApplyShy runs even when the value does not change.
				shy = value;
				ApplyShy();
			}
		}
		public bool ShowLayerName {
			get { return layerName; }
			set {
				if (layerName != value) {
					layerName = value;
					// Requires a non-null composition and a row control for every one of its
					// layers. A missing entry throws KeyNotFoundException.
					ILayerProperty[] array = composition.GetLayerProperty();
					for (int i = 0; i < array.Length; i++) {
						controls[array[i]].ShowLayerName = value;
					}
				}
			}
		}
		public ScalableControlRenderer ScalableControlRenderer {
			get { return su; }
			set {
				// The old renderer's four handlers are detached only when it is a different
				// instance from the incoming one.
				if (ReferenceEquals(su, value) == false) {
					if (su != null) {
						su.FrameCursorChangedFromPreviewPlaying -= new EventHandler(su_FrameCursorChangedFromPreviewPlaying);
						su.FrameCursorChanged -= new EventHandler(su_FrameCursorChanged);
						su.PositionChanged -= new EventHandler(su_PositionChanged);
						su.RatioChanged -= new EventHandler(su_RatioChanged);
					}
				}

				su = value;

				// A null value leaves the control with no renderer, and RenderControl then skips
				// drawing the cursor line.
				if (su != null) {
					su.FrameCursorChangedFromPreviewPlaying += new EventHandler(su_FrameCursorChangedFromPreviewPlaying);
					su.FrameCursorChanged += new EventHandler(su_FrameCursorChanged);
					su.PositionChanged += new EventHandler(su_PositionChanged);
					su.RatioChanged += new EventHandler(su_RatioChanged);
				}
			}
		}
		public LastSelectObject LastSelectObject {
			get { return last; }
			set { last = value; }
		}
		public ICompositionProperty Composition {
			get {
				return composition;
			}
			set {
				composition = value;
				if (composition != null) {
					// The layer switch comes from the composition itself. Clearing the composition
					// falls back to a default LayerSwitch, so tswitch is never left null by this
					// setter.
					tswitch = composition.GetSupport();
				} else {
					tswitch = new LayerSwitch();
				}
			}
		}
		private TurnChangeablePanel TurnChangeablePanel {
			get { return turnChangeablePanel1; }
		}
		private RenderablePanel RenderablePanel {
			get { return renderablePanel1; }
		}
		public int ItemCode {
			// Reads straight from the composition, so it throws while Composition is null.
			get { return composition.ItemCode; }
		}

		/// <summary>
		/// PropertyManagerの値が有効範囲内で編集中に変化したときに発生します。
		/// </summary>
		public event EventHandler RealtimePropertyChange {
			// Handlers are combined into the private field rather than a field-like event; the
			// class raises the event by invoking that field.
			add { realtimePropertyChange = (EventHandler)Delegate.Combine(realtimePropertyChange, value); }
			remove { realtimePropertyChange = (EventHandler)Delegate.Remove(realtimePropertyChange, value); }
		}

		/// <summary>
		/// 選択するレイヤーが切り替わったときに発生します。
		/// </summary>
		public event EventHandler SelectLayerChange {
			add { selectLayerChange = (EventHandler)Delegate.Combine(selectLayerChange, value); }
			remove { selectLayerChange = (EventHandler)Delegate.Remove(selectLayerChange, value); }
		}

		/// <summary>
		/// プリコンポーズの依頼が発生したときに発生します。
		/// </summary>
		public event EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>> PrecomposeRequest {
			add { precomposeRequest = (EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>>)Delegate.Combine(precomposeRequest, value); }
			remove { precomposeRequest = (EventHandler<HaveValueEventArgs<KeyValuePair<ILayerProperty[], ICompositionProperty>>>)Delegate.Remove(precomposeRequest, value); }
		}

		public event EventHandler<HaveValueEventArgs<ILayerProperty[]>> ItemChangeRequest {
			add { itemChangeRequest = (EventHandler<HaveValueEventArgs<ILayerProperty[]>>)Delegate.Combine(itemChangeRequest, value); }
			remove { itemChangeRequest = (EventHandler<HaveValueEventArgs<ILayerProperty[]>>)Delegate.Remove(itemChangeRequest, value); }
		}
		#endregion

		#region IManagedControl プロパティ
		/// <summary>
		/// 管理されているコントロールを取得します。
		/// </summary>
		public IManagedControl GetManagedControl(int code) {
			// Returns whatever FindLayer yields for the given item code.
			return FindLayer(code);
		}
		#endregion
		#region IRenderableControl プロパティ
		public bool ForceRendering {
			// Always true, and the value does not depend on any state.
			get { return true; }
		}
		public bool FireMouseEvent {
			// Always false, which matches the empty mouse handlers below.
			get { return false; }
		}
		public event EventHandler<HaveValueEventArgs<Rectangle>> RefreshRequest {
			add { refreshRequest = (EventHandler<HaveValueEventArgs<Rectangle>>)Delegate.Combine(refreshRequest, value); }
			remove { refreshRequest = (EventHandler<HaveValueEventArgs<Rectangle>>)Delegate.Remove(refreshRequest, value); }
		}
		/// <summary>
		/// The y argument is ignored. The line is drawn at timelineLeftPadding and spans from the
		/// top of the parent panel to its full height.
		/// </summary>
		public void RenderControl(Graphics g, int y, RenderablePanel parent) {
			if (su != null) {
				su.RenderFrameCursorLine(g, timelineLeftPadding, 0, parent.Height);
			}
		}
		/// <summary>
		/// Empty: this control does not react to mouse input on the renderable panel.
		/// </summary>
		public void FireMouseDown(Point point, MouseButtons buttons, RenderablePanel parent) { }
		public void FireMouseMove(Point point, MouseButtons buttons, RenderablePanel parent) { }
		public void FireMouseUp(Point point, MouseButtons buttons, RenderablePanel parent) { }
		public void FireMouseDoubleClick(Point point, MouseButtons buttons, RenderablePanel parent) { }
		#endregion
		#region ITurnChangeableControl プロパティ
		public int Turn {
			// Always reports int.MaxValue and ignores assignments, so this item's turn cannot be
			// changed from outside.
			get { return int.MaxValue; }
			set { }
		}
		public int RestoreHeight {
			// Reports the current height as the height to restore.
			get { return Height; }
		}
		public bool Selected {
			// This control never reports itself as selected, and assignments to Selected are
			// ignored.
			get { return false; }
			set { }
		}
		public event EventHandler TurnChanged {
			// Stored like the other events. Nothing in this part of the class raises it.
			add { turnChanged = (EventHandler)Delegate.Combine(turnChanged, value); }
			remove { turnChanged = (EventHandler)Delegate.Remove(turnChanged, value); }
		}
		public event EventHandler HeightChanged {
			add { heightChanged = (EventHandler)Delegate.Combine(heightChanged, value); }
			remove { heightChanged = (EventHandler)Delegate.Remove(heightChanged, value); }
		}
		#endregion
	}
}
