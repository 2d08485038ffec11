/*
 * Base control for a track's material: a header with an expand toggle, a title with a media type
 * icon and a parent track combo box, followed by property edit controls that subclasses add and an
 * expression editor. Timeline settings (length, position, cursor, splitter and scale) are kept in
 * fields and pushed to each edit control, both when they are set and when a control is added.
 * Edits raised by the controls, parent changes and toggling expressions are reported through
 * HistoryRequest with undo and redo actions. ReLayout stacks the visible controls under the header
 * and raises HeightChanged whenever the resulting height changes; when collapsed, only the header
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Properties;

namespace syreMex
{
	/// <summary>
	/// トラックのメディアを画面や音声に配置するマテリアルの基底クラスです。
	/// 見出し(開閉・親トラックの選択)の下にプロパティ編集コントロールとエクスプレッションを並べます
	/// </summary>
	abstract class MaterialTimeline : UserControl, ICommonControl
	{
		const int HeaderHeight = 20;

		/// <summary>
		/// 親トラック(このトラックが追従するトラック)
		/// </summary>
		protected TimelineTrack parent;

		/// <summary>
		/// 親に選べるトラックのリスト
		/// </summary>
		protected List<TimelineTrack> parentTracks;

		ExpressionEditControl expression;
		List<Control> items = new List<Control>();
		/// <summary>
		/// load makes parentBox_SelectedIndexChanged and expressionItem_Click return early while
		/// the code itself changes the combo box or menu, so those changes record no history.
		/// </summary>
		bool enableExpression, extended, load;
		/// <summary>
		/// scale starts at 1 and the others at 0. AddItem copies all of them to each new control.
		/// </summary>
		int length, position, cursor, split, scale = 1;

		Label expandLabel;
		Label titleLabel;
		ComboBox parentBox;
		ContextMenuStrip headerMenu;
		ContextMenuStrip propertyMenu;
		ToolStripMenuItem expressionItem;

		/// <summary>
		/// ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 高さが変わったときに発生します
		/// </summary>
		public event EventHandler HeightChanged;

		/// <summary>
		/// ホストを指定して初期化します
		/// </summary>
		/// <param name="host">ホスト</param>
		protected MaterialTimeline(IHost host)
			: this(host, MediaType.Empty, false)
		{
		}

		/// <summary>
		/// ホスト、マテリアルが扱うメディアの種類、最初から開いておくかどうかを指定して初期化します
		/// </summary>
		/// <param name="host">ホスト</param>
		/// <param name="type">マテリアルが扱うメディアの種類(見出しのアイコンに使います)</param>
		/// <param name="extended">プロパティを開いた状態で始めるかどうか</param>
		protected MaterialTimeline(IHost host, MediaType type, bool extended)
		{
			this.extended = extended;

			expandLabel = new Label();
			expandLabel.SetBounds(0, 0, 16, HeaderHeight);
			expandLabel.Text = extended ? "▼" : "▶";
			expandLabel.Click += new EventHandler(expandLabel_Click);

			titleLabel = new Label();
			titleLabel.Text = "マテリアル";
			titleLabel.ImageAlign = ContentAlignment.MiddleLeft;
			titleLabel.TextAlign = ContentAlignment.MiddleRight;
			titleLabel.Image = TypeIcon(type);

			parentBox = new ComboBox();
			parentBox.DropDownStyle = ComboBoxStyle.DropDownList;
			parentBox.SelectedIndexChanged += new EventHandler(parentBox_SelectedIndexChanged);

			expressionItem = new ToolStripMenuItem("エクスプレッションを使用する(&X)");
			expressionItem.CheckOnClick = true;
			expressionItem.Click += new EventHandler(expressionItem_Click);
			headerMenu = new ContextMenuStrip();
			headerMenu.Items.Add(expressionItem);
			titleLabel.ContextMenuStrip = headerMenu;
			expandLabel.ContextMenuStrip = headerMenu;

			propertyMenu = new ContextMenuStrip();
			propertyMenu.Items.Add(new ToolStripMenuItem("エクスプレッションにコピー(&P)", null, new EventHandler(copyToExpression_Click)));

			expression = new ExpressionEditControl(host);
			expression.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
			expression.ExtendMenu += new EventHandler(control_HeightChanged);
			expression.Visible = false;

			Controls.Add(expandLabel);
			Controls.Add(titleLabel);
			Controls.Add(parentBox);
			Controls.Add(expression);
			Height = HeaderHeight;
			// With split still 0, ReLayout lays the header out at its minimum width of 120.
			ReLayout();
		}

		#region プロパティ

		/// <summary>
		/// 親トラックを取得します
		/// </summary>
		public TimelineTrack ParentTrack
		{
			get { return parent; }
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を設定します
		/// </summary>
		public int Length
		{
			get { return length; }
			set
			{
				length = value;
				// Every entry in items came through AddItem from an IPropertyEditControl, so the
				// cast holds.
				for (int i = 0; i < items.Count; i++) ((IPropertyEditControl)items[i]).Length = value;
			}
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを設定します
		/// </summary>
		public int Position
		{
			get { return position; }
			set
			{
				position = value;
				for (int i = 0; i < items.Count; i++) ((IPropertyEditControl)items[i]).Position = value;
			}
		}

		/// <summary>
		/// カーソルのあるフレームを設定します
		/// </summary>
		public int CursorPoint
		{
			get { return cursor; }
			set
			{
				cursor = value;
				for (int i = 0; i < items.Count; i++) ((IPropertyEditControl)items[i]).CursorPoint = value;
			}
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を設定します
		/// </summary>
		public int SplitterDistance
		{
			get { return split; }
			set
			{
				split = value;
				for (int i = 0; i < items.Count; i++) ((IPropertyEditControl)items[i]).SplitterDistance = value;
				expression.SplitterDistance = value;
				ReLayout();
			}
		}

		/// <summary>
		/// タイムラインの1目盛りのフレーム数を設定します
		/// </summary>
		public int TimelineScale
		{
			get { return scale; }
			set
			{
				scale = value;
				for (int i = 0; i < items.Count; i++)
				{
					// Only controls that implement IScalingTimeline receive the scale.
					if (items[i] is IScalingTimeline) ((IScalingTimeline)items[i]).TimelineScale = value;
				}
			}
		}

		#endregion

		#region 保存・読み込み

		/// <summary>
		/// マテリアルの保存データ(エクスプレッションと親トラック)を作ります
		/// </summary>
		public virtual MaterialData SaveMaterial()
		{
			MaterialData data = new MaterialData();
			data.EnableExpression = enableExpression;
			data.Expression = expression.SaveExpression();
			// -1 stands for no parent.
			data.Parent = parent != null ? parent.TimelineCode : -1;
			return data;
		}

		/// <summary>
		/// 保存データからエクスプレッションを読み込みます。親トラックは LoadParent で読み込みます
		/// </summary>
		/// <param name="data">保存データ</param>
		public virtual void LoadMaterial(MaterialData data)
		{
			if (data.Expression != null) expression.LoadExpression(data.Expression);
			// Runs even when no expression data was saved, so the flag, the menu check and the
			// editor's visibility follow the data.
			ChangeEnableExpression(data.EnableExpression);
		}

		/// <summary>
		/// トラックコードで指定したトラックを親にします
		/// </summary>
		/// <param name="code">親のトラックコード(-1 で親なし)</param>
		public void LoadParent(int code)
		{
			TimelineTrack track = null;
			for (int i = 0; i < parentTracks.Count; i++)
			{
				// A track whose material is this one is skipped, so a material cannot become its
				// own parent. If several tracks match, the last one wins, and no match leaves the
				// parent null.
				if (parentTracks[i].TimelineCode == code && parentTracks[i].GetMaterial() != this)
					track = parentTracks[i];
			}
			// SetParent also rebuilds the combo box.
			SetParent(track);
		}

		#endregion

		#region プロパティの評価

		/// <summary>
		/// 指定したフレームのプロパティを取得します
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public abstract IEffectProperty[] PreLoadProperty(int index);

		/// <summary>
		/// エクスプレッションを評価した後のプロパティを設定します。描画や音量にはこの値を使います
		/// </summary>
		/// <param name="property">プロパティ</param>
		public abstract void SetExpressionProperty(IEffectProperty[] property);

		/// <summary>
		/// エクスプレッションが有効なら評価し、item のプロパティを書き換えます。
		/// 評価に失敗したときは、アイテムの名前とコードを例外に入れて投げ直します
		/// </summary>
		/// <param name="tracks">エクスプレッションから見えるトラック</param>
		/// <param name="item">プロパティを書き換えるアイテム(トラック)</param>
		/// <param name="index">フレーム番号</param>
		public void Expression(ITimeline[] tracks, IExpressionItem item, int index)
		{
			// While expressions are disabled, the item's properties are left as they are.
			if (!enableExpression) return;
			try
			{
				expression.Expression(tracks, item, index);
			}
			catch (ExpressionException e)
			{
				e.ItemName = item.ItemName;
				e.ItemCode = item.ItemCode;
				// The bare throw rethrows the same exception object, now carrying the item's name
				// and code, with its stack trace kept.
				throw;
			}
		}

		/// <summary>
		/// トラックの移動にあわせてキーフレームを動かします
		/// </summary>
		/// <param name="moved">動かすフレーム数</param>
		public void SynchronizeKeyFrame(int moved)
		{
			for (int i = 0; i < items.Count; i++)
			{
				ISynchronizeKeyFrame sync = items[i] as ISynchronizeKeyFrame;
				// Only controls with synchronization switched on move their key frames.
				if (sync != null && sync.Synchronize) sync.SynchronizeKeyFrame(moved);
			}
		}

		#endregion

		#region 親トラック

		/// <summary>
		/// 親に選べるトラックの一覧を作り直します。
		/// 自分のトラックと、親をたどると自分に戻るトラックは選べません
		/// </summary>
		public void RefreshParentList()
		{
			// Set so that the SelectedIndex changes below do not reach
			// parentBox_SelectedIndexChanged and record history.
			load = true;
			parentBox.Items.Clear();
			parentBox.Items.Add("(親なし)");
			// Index 0 means no parent. It stays selected unless the current parent turns up among
			// the tracks that can be chosen.
			parentBox.SelectedIndex = 0;
			for (int i = 0; i < parentTracks.Count; i++)
			{
				TimelineTrack t = parentTracks[i];
				// Leaving out this track and every track whose parent chain leads back here keeps
				// parent chains free of cycles.
				if (!IsAncestor(t))
				{
					parentBox.Items.Add(new ParentItem(t));
					if (t == parent) parentBox.SelectedIndex = parentBox.Items.Count - 1;
				}
			}
			load = false;
		}

		/// <summary>
		/// 削除されたトラックが親なら親を外し、元に戻すヒストリを返します
		/// </summary>
		/// <param name="track">削除されたトラック</param>
		/// <returns>親を外したときはヒストリ、それ以外は null</returns>
		public IHistory DeleteCheck(TimelineTrack track)
		{
			// Only the removal of the current parent changes anything.
			if (parent == null || parent != track) return null;
			SetParent(null);
			// The history sets the track again on undo and null on redo.
			return HistoryFactory.MakeSingle(new Action<TimelineTrack>(SetParent), new object[] { track }, new object[] { null }, HistoryType.MaterialPropertyTrans);
		}

		/// <summary>
		/// このマテリアルとカメラの親をたどり、共通の親の手前までの段数を求めます。
		/// 共通の親がなければ両方とも最後までたどります
		/// </summary>
		/// <param name="camera">カメラのマテリアル</param>
		/// <returns>このマテリアルとカメラのたどる段数</returns>
		public ParentIndex Search(MaterialTimeline camera)
		{
			List<MaterialTimeline> own = Chain();
			List<MaterialTimeline> cam = camera.Chain();
			// Both chains start with the material itself, and the first entry of own found in cam
			// gives the step counts. For example, own = [A, B, C] and cam = [K, C] give (2, 1).
			for (int i = 0; i < own.Count; i++)
			{
				int j = cam.IndexOf(own[i]);
				if (j > -1) return new ParentIndex(i, j);
			}
			// When there is no common entry, both counts are int.MaxValue.
			return new ParentIndex(int.MaxValue, int.MaxValue);
		}

		// 座標変換でたどるマテリアルの列(自分から、有効な親を音声で止まるまで)
		List<MaterialTimeline> Chain()
		{
			List<MaterialTimeline> list = new List<MaterialTimeline>();
			MaterialTimeline m = this;
			// The Contains check ends the walk if a parent chain loops back.
			while (m != null && !list.Contains(m))
			{
				list.Add(m);
				// The walk stops at a missing parent or at one whose timeline is disabled. An
				// audio parent is not added, so a chain never passes through one.
				if (m.parent == null || !m.parent.EnableTimeline) break;
				m = m.parent.GetMaterial();
				if (m is AudioMaterial) break;
			}
			return list;
		}

		// track が自分のトラックか、track の親をたどると自分のトラックになる
		bool IsAncestor(TimelineTrack track)
		{
			// The counter limits the walk to parentTracks.Count + 1 steps, so a cycle among other
			// tracks cannot loop forever.
			for (int n = 0; track != null && n <= parentTracks.Count; n++)
			{
				MaterialTimeline m = track.GetMaterial();
				if (m == this) return true;
				track = m.parent;
			}
			return false;
		}

		void SetParent(TimelineTrack track)
		{
			parent = track;
			RefreshParentList();
		}

		#endregion

		#region 編集コントロールの追加

		/// <summary>
		/// プロパティ編集コントロールを追加します
		/// </summary>
		/// <param name="control">プロパティ編集コントロール</param>
		protected void AddEditControl(IPropertyEditControl control)
		{
			((Control)control).ContextMenuStrip = propertyMenu;
			AddItem(control);
		}

		/// <summary>
		/// 素材要素のコントロールを追加します。見出しのメニューにキーをアクセスキーにした表示・非表示の項目を作ります
		/// </summary>
		/// <param name="element">素材要素のコントロール</param>
		/// <param name="key">表示・非表示のアクセスキー</param>
		protected void AddEditControl(IPropertyEditControl element, Keys key)
		{
			AddItem(element);
			Control c = (Control)element;
			// Puts & before the key name so the key becomes the access key; for example, Keys.S
			// gives "Name(&S)".
			ToolStripMenuItem item = new ToolStripMenuItem(element.PropertyName + "(&" + key.ToString() + ")");
			item.Checked = true;
			item.CheckOnClick = true;
			// Unchecking hides the control and ReLayout closes the gap. No history is recorded for
			// this.
			item.Click += delegate
			{
				c.Visible = item.Checked;
				ReLayout();
			};
			headerMenu.Items.Add(item);
		}

		void AddItem(IPropertyEditControl control)
		{
			control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
			if (control is IExtendEvent) ((IExtendEvent)control).ExtendMenu += new EventHandler(control_HeightChanged);
			// The new control gets the current timeline settings here, since the setters only
			// update controls already in items.
			control.Length = length;
			control.Position = position;
			control.CursorPoint = cursor;
			control.SplitterDistance = split;
			if (control is IScalingTimeline) ((IScalingTimeline)control).TimelineScale = scale;
			items.Add((Control)control);
			Controls.Add((Control)control);
			ReLayout();
		}

		#endregion

		#region レイアウト

		// 見出しの下にコントロールとエクスプレッションを並べ、開いていれば高さを合わせる
		void ReLayout()
		{
			int w = ClientSize.Width;
			// The header is at least 120 pixels wide. The title takes the left half after the
			// 16-pixel expand label, and the combo box takes the right half. For example, split
			// 200 gives a title 84 wide and a combo box at x 100 that is 100 wide.
			int head = Math.Max(split, 120);
			titleLabel.SetBounds(16, 0, Math.Max(0, head / 2 - 16), HeaderHeight);
			parentBox.SetBounds(head / 2, 0, Math.Max(0, head - head / 2), HeaderHeight);
			int y = HeaderHeight;
			for (int i = 0; i < items.Count; i++)
			{
				if (!items[i].Visible) continue;
				items[i].SetBounds(0, y, w, items[i].Height);
				y += items[i].Height;
			}
			// The expression editor is always positioned, but its height only counts while
			// expressions are enabled.
			expression.SetBounds(0, y, w, expression.Height);
			if (enableExpression) y += expression.Height;
			// For example, two 30-pixel controls with expressions off give 80 when extended and 20
			// when collapsed.
			int h = extended ? y : HeaderHeight;
			// HeightChanged fires only on an actual change, so repeated layouts do not notify the
			// owner again.
			if (Height != h)
			{
				Height = h;
				if (HeightChanged != null) HeightChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 幅が変わったらコントロールの幅を合わせます
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// The check skips layout if the size changes before the constructor has created the
			// expression editor.
			if (expression != null) ReLayout();
		}

		static Image TypeIcon(MediaType type)
		{
			// Flags are tested in the order movie, image, audio, so a type with several flags gets
			// the first match's icon. With none of them, no icon is shown.
			if ((type & MediaType.Movie) == MediaType.Movie) return Resources.video;
			if ((type & MediaType.Image) == MediaType.Image) return Resources.image;
			if ((type & MediaType.Audio) == MediaType.Audio) return Resources.audio;
			return null;
		}

		#endregion

		#region エクスプレッション

		void ChangeEnableExpression(bool enable)
		{
			load = true;
			// ChangeEnableExpression serves both the menu and undo/redo, so the flag, the check
			// mark, the editor's visibility and the layout always change together.
			enableExpression = enable;
			expressionItem.Checked = enable;
			expression.Visible = enable;
			load = false;
			ReLayout();
		}

		void expressionItem_Click(object sender, EventArgs e)
		{
			if (load) return;
			// CheckOnClick has already flipped Checked, so it holds the new state. The history's
			// undo calls ChangeEnableExpression with the opposite value.
			bool enable = expressionItem.Checked;
			ChangeEnableExpression(enable);
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new Action<bool>(ChangeEnableExpression), new object[] { !enable }, new object[] { enable }, HistoryType.ExpressionEnableChange));
		}

		void copyToExpression_Click(object sender, EventArgs e)
		{
			// SourceControl is the edit control on which the property menu was opened.
			Control source = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
			// Appends a line that reads that property by name through ExpressionUtils.GetProperty.
			expression.AddExpressionCode("ExpressionUtils.GetProperty(Property.ThisProperty, \"" + ((IPropertyEditControl)source).PropertyName + "\");");
		}

		#endregion

		#region イベント

		void OnHistoryRequest(object sender, HistoryEventArgs e)
		{
			if (HistoryRequest != null) HistoryRequest(sender, e);
		}

		// 編集コントロールのヒストリはマテリアルのプロパティの変更としてまとめる
		void control_HistoryRequest(object sender, HistoryEventArgs e)
		{
			// ExpressionItemType histories are wrapped in a MaterialProperty history whose undo
			// and redo call the inner history's Undo and Redo. All others pass through unchanged.
			if (e.History != null && e.History.Type == HistoryType.ExpressionItemType)
			{
				OnHistoryRequest(sender, HistoryFactory.MakeDual(
					new Action<IHistory>(delegate(IHistory h) { h.Undo(); }),
					new Action<IHistory>(delegate(IHistory h) { h.Redo(); }),
					new object[] { e.History }, new object[] { e.History }, HistoryType.MaterialProperty));
			}
			else
			{
				OnHistoryRequest(sender, e);
			}
		}

		void control_HeightChanged(object sender, EventArgs e)
		{
			ReLayout();
		}

		void expandLabel_Click(object sender, EventArgs e)
		{
			extended = !extended;
			expandLabel.Text = extended ? "▼" : "▶";
			ReLayout();
		}

		void parentBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (load) return;
			ParentItem item = parentBox.SelectedItem as ParentItem;
			TimelineTrack old = parent;
			TimelineTrack track = item != null ? item.Track : null;
			// Reselecting the current parent records nothing.
			if (old == track) return;
			SetParent(track);
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new Action<TimelineTrack>(SetParent), new object[] { old }, new object[] { track }, HistoryType.MaterialProperty));
		}

		#endregion

		// 親の選択肢(トラック名を表示する)
		class ParentItem
		{
			public readonly TimelineTrack Track;

			public ParentItem(TimelineTrack track)
			{
				Track = track;
			}

			public override string ToString()
			{
				// The combo box shows this text for the entry.
				return Track.TimelineName;
			}
		}
	}
}
