/*
 * A UserControl for one effect in a track. A header row (expand arrow, enable checkbox and name
 * label with a context menu) sits above the effect's property edit controls and an expression
 * editor that stays hidden until enabled. ReLayout stacks these and sets Height, which is only the
 * header while collapsed, raising HeightChanged when it changes. The owner pushes timeline
 * settings down through write-only properties. For each frame it calls PreLoadProperty, then
 * Expression, then ProcessingImage or ProcessingAudio, all sharing expProp. User changes are
 * reported through HistoryRequest, and the load flag stops code-driven changes from reporting
 * history again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// トラックに追加したエフェクト1つです。
	/// 見出し(開閉・有効・エフェクト名)の下にエフェクトのプロパティ編集コントロールとエクスプレッションを並べます
	/// </summary>
	class EffectTimeline : UserControl, ICommonControl, IExpressionItem
	{
		/// <summary>
		/// Height of the header row in pixels, and the whole height while collapsed.
		/// </summary>
		const int HeaderHeight = 20;

		IEffect effect;
		int code, turn;
		IPropertyEditControl[] controls;
		IEffectProperty[] expProp = new IEffectProperty[0];
		ExpressionEditControl expression;
		/// <summary>
		/// The load flag is set while state changes come from code, such as undo, redo or
		/// LoadEffect, so the change handlers do not record new history. The extended flag means
		/// the control is expanded.
		/// </summary>
		bool enable = true, enableExpression, extended, selected, load;
		/// <summary>
		/// X position where the timeline area starts. ReLayout also uses it to size the name label.
		/// </summary>
		int split;

		Label expandLabel;
		CheckBox enableBox;
		Label nameLabel;
		ToolStripMenuItem expressionItem;
		ContextMenuStrip propertyMenu;

		/// <summary>
		/// ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 高さが変わったときに発生します
		/// </summary>
		public event EventHandler HeightChanged;

		/// <summary>
		/// 見出しがクリックされ、選択を求めるときに発生します
		/// </summary>
		public event EventHandler SelectRequest;

		/// <summary>
		/// 上に移動を求めるときに発生します
		/// </summary>
		public event EventHandler UpRequest;

		/// <summary>
		/// 下に移動を求めるときに発生します
		/// </summary>
		public event EventHandler DownRequest;

		/// <summary>
		/// 初期化したエフェクトとエフェクトコードを指定して初期化します
		/// </summary>
		/// <param name="effect">初期化済みのエフェクト</param>
		/// <param name="code">エフェクトコード</param>
		/// <param name="host">ホスト</param>
		public EffectTimeline(IEffect effect, int code, IHost host)
		{
			this.effect = effect;
			this.code = code;

			expandLabel = new Label();
			expandLabel.Text = "▶";
			expandLabel.SetBounds(0, 0, 16, HeaderHeight);
			expandLabel.Click += new EventHandler(expandLabel_Click);
			enableBox = new CheckBox();
			enableBox.Checked = true;
			enableBox.SetBounds(16, 0, 16, HeaderHeight);
			enableBox.CheckedChanged += new EventHandler(enableBox_CheckedChanged);
			nameLabel = new Label();
			nameLabel.Text = effect.PluginName;
			nameLabel.TextAlign = ContentAlignment.MiddleLeft;
			nameLabel.MouseDown += new MouseEventHandler(nameLabel_MouseDown);

			expressionItem = new ToolStripMenuItem("エクスプレッションを使用する(&X)");
			expressionItem.CheckOnClick = true;
			expressionItem.Click += new EventHandler(expressionItem_Click);
			ContextMenuStrip headerMenu = new ContextMenuStrip();
			// Moving is only requested. The owner decides whether and how to reorder.
			headerMenu.Items.Add(new ToolStripMenuItem("上に移動(&U)", null, delegate { if (UpRequest != null) UpRequest(this, EventArgs.Empty); }));
			headerMenu.Items.Add(new ToolStripMenuItem("下に移動(&D)", null, delegate { if (DownRequest != null) DownRequest(this, EventArgs.Empty); }));
			headerMenu.Items.Add(new ToolStripSeparator());
			headerMenu.Items.Add(expressionItem);
			nameLabel.ContextMenuStrip = headerMenu;
			propertyMenu = new ContextMenuStrip();
			// One menu is shared by all edit controls. copyToExpression_Click finds the clicked
			// control through SourceControl.
			propertyMenu.Items.Add(new ToolStripMenuItem("エクスプレッションにコピー(&P)", null, new EventHandler(copyToExpression_Click)));

			Controls.Add(expandLabel);
			Controls.Add(enableBox);
			Controls.Add(nameLabel);

			// 既定のプロパティは名前の同じ編集コントロールに設定する
			controls = effect.GetControls();
			IEffectProperty[] defaults = effect.GetDefaultProperty();
			for (int i = 0; i < controls.Length; i++)
			{
				for (int j = 0; j < defaults.Length; j++)
				{
					// Defaults are matched to controls by property name, not by position. A
					// control with no matching name gets no default, and if two defaults share a
					// name, the later one wins.
					if (defaults[j].PropertyName.Equals(controls[i].PropertyName))
						controls[i].SetDefaultProperty(defaults[j]);
				}
				controls[i].HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
				// Controls that can change their own height trigger a relayout through this event.
				if (controls[i] is IExtendEvent) ((IExtendEvent)controls[i]).ExtendMenu += new EventHandler(control_HeightChanged);
				((Control)controls[i]).ContextMenuStrip = propertyMenu;
				Controls.Add((Control)controls[i]);
			}

			expression = new ExpressionEditControl(host);
			expression.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
			expression.ExtendMenu += new EventHandler(control_HeightChanged);
			expression.Visible = false;
			Controls.Add(expression);
			// Starts at header height while collapsed, so the first ReLayout finds no change and
			// raises no HeightChanged.
			Height = HeaderHeight;
			ReLayout();
		}

		#region IExpressionItem メンバ

		/// <summary>
		/// エフェクト名を取得します
		/// </summary>
		public string ItemName
		{
			get { return effect.PluginName; }
		}

		/// <summary>
		/// エフェクトコードを取得します
		/// </summary>
		public int ItemCode
		{
			get { return code; }
		}

		/// <summary>
		/// トラックの中での順番を取得又は設定します
		/// </summary>
		public int Turn
		{
			get { return turn; }
			set { turn = value; }
		}

		/// <summary>
		/// PreLoadProperty で読み込み、エクスプレッションで書き換えたプロパティを取得します
		/// </summary>
		public IEffectProperty[] Properties
		{
			get { return expProp; }
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// エフェクトを取得します
		/// </summary>
		public IEffect Effect
		{
			get { return effect; }
		}

		/// <summary>
		/// エフェクトが有効かどうかを取得又は設定します
		/// </summary>
		public bool EnableEffect
		{
			get { return enable; }
			set
			{
				// Guarded by load, so setting the checkbox here records no history.
				load = true;
				enable = value;
				enableBox.Checked = value;
				load = false;
			}
		}

		/// <summary>
		/// 選択されているかどうかを取得又は設定します
		/// </summary>
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				nameLabel.BackColor = value ? SystemColors.Highlight : SystemColors.Control;
				nameLabel.ForeColor = value ? SystemColors.HighlightText : SystemColors.ControlText;
			}
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を設定します
		/// </summary>
		public int Length
		{
			// Forwarded to every edit control. Nothing is kept here.
			set { for (int i = 0; i < controls.Length; i++) controls[i].Length = value; }
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを設定します
		/// </summary>
		public int Position
		{
			set { for (int i = 0; i < controls.Length; i++) controls[i].Position = value; }
		}

		/// <summary>
		/// カーソルのあるフレームを設定します
		/// </summary>
		public int CursorPoint
		{
			set { for (int i = 0; i < controls.Length; i++) controls[i].CursorPoint = value; }
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を取得又は設定します
		/// </summary>
		public int SplitterDistance
		{
			get { return split; }
			set
			{
				split = value;
				for (int i = 0; i < controls.Length; i++) controls[i].SplitterDistance = value;
				expression.SplitterDistance = value;
				// Relayout is needed because the name label's width depends on split.
				ReLayout();
			}
		}

		/// <summary>
		/// タイムラインの1目盛りのフレーム数を設定します
		/// </summary>
		public int TimelineScale
		{
			set
			{
				for (int i = 0; i < controls.Length; i++)
				{
					// Only controls that support scaling receive the scale. The others ignore it.
					if (controls[i] is IScalingTimeline) ((IScalingTimeline)controls[i]).TimelineScale = value;
				}
			}
		}

		#endregion

		#region 処理

		/// <summary>
		/// 指定したフレームのプロパティを編集コントロールから読み込みます
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public void PreLoadProperty(int index)
		{
			// A new snapshot for the frame. Expression and the processing methods read and modify
			// this array.
			expProp = new IEffectProperty[controls.Length];
			for (int i = 0; i < controls.Length; i++) expProp[i] = controls[i].GetProperty(index);
		}

		/// <summary>
		/// エクスプレッションが有効なら評価してプロパティを書き換えます。
		/// 評価に失敗したときは、アイテムの名前とコードを例外に入れて投げ直します
		/// </summary>
		/// <param name="tracks">エクスプレッションから見えるトラック</param>
		/// <param name="index">フレーム番号</param>
		public void Expression(ITimeline[] tracks, int index)
		{
			// With expressions off, the values from PreLoadProperty are used unchanged.
			if (!enableExpression) return;
			try
			{
				expression.Expression(tracks, this, index);
			}
			catch (ExpressionException e)
			{
				e.ItemName = ItemName;
				e.ItemCode = code;
				// Plain throw keeps the original stack trace after the effect's name and code are
				// added.
				throw;
			}
		}

		/// <summary>
		/// 読み込んだプロパティで画像にエフェクトを適用します
		/// </summary>
		public Bitmap ProcessingImage(Bitmap image)
		{
			return effect.ProcessingImage(image, expProp);
		}

		/// <summary>
		/// 読み込んだプロパティで音声にエフェクトを適用します
		/// </summary>
		public byte[] ProcessingAudio(byte[] audio)
		{
			return effect.ProcessingAudio(audio, expProp);
		}

		/// <summary>
		/// トラックの移動にあわせてキーフレームを動かします
		/// </summary>
		/// <param name="moved">動かすフレーム数</param>
		public void SynchronizeKeyFrame(int moved)
		{
			for (int i = 0; i < controls.Length; i++)
			{
				ISynchronizeKeyFrame sync = controls[i] as ISynchronizeKeyFrame;
				// Only controls that implement the interface and have synchronisation turned on
				// move their keyframes.
				if (sync != null && sync.Synchronize) sync.SynchronizeKeyFrame(moved);
			}
		}

		#endregion

		#region 保存・読み込み

		/// <summary>
		/// エフェクトの保存データを作ります
		/// </summary>
		public EffectData SaveEffect()
		{
			EffectData data = new EffectData();
			data.EffectName = effect.GetType().FullName;
			data.Enable = enable;
			data.Propertys = new Dictionary<string, KeyFrame[]>();
			// Uses the indexer, so a repeated property name overwrites the earlier entry instead
			// of throwing.
			for (int i = 0; i < controls.Length; i++) data.Propertys[controls[i].PropertyName] = controls[i].GetKeyFrames();
			data.Turn = turn;
			data.EffectCode = code;
			data.Expression = expression.SaveExpression();
			data.EnableExpression = enableExpression;
			return data;
		}

		/// <summary>
		/// 保存データからキーフレーム、有効・無効、エクスプレッションを読み込みます
		/// </summary>
		/// <param name="data">保存データ</param>
		public void LoadEffect(EffectData data)
		{
			// Goes through the setter, so loading records no history.
			EnableEffect = data.Enable;
			if (data.Propertys != null)
			{
				for (int i = 0; i < controls.Length; i++)
				{
					KeyFrame[] frames;
					if (data.Propertys.TryGetValue(controls[i].PropertyName, out frames)) controls[i].SetKeyFrames(frames);
				}
			}
			// Save data with no expression keeps the current one.
			if (data.Expression != null) expression.LoadExpression(data.Expression);
			ChangeEnableExpression(data.EnableExpression);
		}

		#endregion

		#region レイアウト

		void ReLayout()
		{
			int w = ClientSize.Width;
			// The width is split, but at least 120, minus the 32 pixels for arrow and checkbox. A
			// split of 80 gives 88, and a split of 200 gives 168.
			nameLabel.SetBounds(32, 0, Math.Max(0, Math.Max(split, 120) - 32), HeaderHeight);
			int y = HeaderHeight;
			for (int i = 0; i < controls.Length; i++)
			{
				Control c = (Control)controls[i];
				// Controls are placed even when collapsed. They are just cut off by the control's
				// height.
				c.SetBounds(0, y, w, c.Height);
				y += c.Height;
			}
			expression.SetBounds(0, y, w, expression.Height);
			// The expression editor takes space only when it is enabled.
			if (enableExpression) y += expression.Height;
			int h = extended ? y : HeaderHeight;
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
			// ReLayout uses expression, which is null until the constructor creates it, so earlier
			// size changes are skipped.
			if (expression != null) ReLayout();
		}

		#endregion

		#region イベント

		void ChangeEnableExpression(bool en)
		{
			// Marked as load so the guarded handlers record no history for this change, which also
			// serves undo and redo.
			load = true;
			enableExpression = en;
			expressionItem.Checked = en;
			expression.Visible = en;
			load = false;
			ReLayout();
		}

		void OnHistoryRequest(object sender, HistoryEventArgs e)
		{
			if (HistoryRequest != null) HistoryRequest(sender, e);
		}

		// 編集コントロールのヒストリはエフェクトのプロパティの変更としてまとめる
		void control_HistoryRequest(object sender, HistoryEventArgs e)
		{
			// History from the expression editor is wrapped as an effect property change whose
			// undo and redo call the inner entry's Undo and Redo.
			if (e.History != null && e.History.Type == HistoryType.ExpressionItemType)
			{
				OnHistoryRequest(sender, HistoryFactory.MakeDual(
					new Action<IHistory>(delegate(IHistory h) { h.Undo(); }),
					new Action<IHistory>(delegate(IHistory h) { h.Redo(); }),
					new object[] { e.History }, new object[] { e.History }, HistoryType.EffectProperty));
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

		void enableBox_CheckedChanged(object sender, EventArgs e)
		{
			if (load) return;
			// The undo entry restores !enable through EnableEffect, which sets load and so avoids
			// re-recording.
			enable = enableBox.Checked;
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new Action<bool>(delegate(bool en) { EnableEffect = en; }),
				new object[] { !enable }, new object[] { enable }, HistoryType.EffectEnableChange));
		}

		void expressionItem_Click(object sender, EventArgs e)
		{
			if (load) return;
			// CheckOnClick has already toggled Checked before Click fires, so this is the new
			// state.
			bool en = expressionItem.Checked;
			ChangeEnableExpression(en);
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new Action<bool>(ChangeEnableExpression), new object[] { !en }, new object[] { en }, HistoryType.ExpressionEnableChange));
		}

		void copyToExpression_Click(object sender, EventArgs e)
		{
			// The sender belongs to propertyMenu. Its SourceControl is the edit control that was
			// right-clicked, and its name goes into the inserted code.
			Control source = ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).SourceControl;
			expression.AddExpressionCode("ExpressionUtils.GetProperty(Property.ThisProperty, \"" + ((IPropertyEditControl)source).PropertyName + "\");");
		}

		void nameLabel_MouseDown(object sender, MouseEventArgs e)
		{
			// Selection is only requested. The owner sets Selected.
			if (SelectRequest != null) SelectRequest(this, EventArgs.Empty);
		}

		/// <summary>
		/// エフェクトを解放します
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The effect is disposed together with this control, so it must not be shared with
			// another timeline.
			if (disposing) effect.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
