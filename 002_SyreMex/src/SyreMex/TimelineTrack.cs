/*
 * A UserControl for one media track: a header with expand, enable and shy toggles, the name and a
 * range bar, with the material control and the effect controls stacked below when expanded. Its
 * range is mediaPosition, start, end (exclusive) and duration, all in timeline frames. Dragging
 * the bar edits them live and records history on mouse up. Frame rendering loads properties with
 * PreLoadProperty, lets Expression change them, and SetExpressionProperty copies the evaluated
 * values into the exp fields, which are what CheckIndex and MediaIndex read. Effects apply in list
 * order, and RenumberEffects keeps each effect's Turn equal to its index so undo and redo can put
 * them back in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// タイムラインに置いたメディア1つ分のトラックです。
	/// 見出し(開閉・有効・シャイ・トラック名・メディアの範囲のバー)の下に、マテリアルとエフェクトを並べます。
	/// フレームごとの画像と音声にマテリアルとエフェクトを適用して返します
	/// </summary>
	class TimelineTrack : UserControl, ITimeline, IExpressionTrack
	{
		/// <summary>
		/// Height of the header row in pixels, which is also the height of a collapsed track.
		/// </summary>
		const int HeaderHeight = 20;
		/// <summary>
		/// Pixels per scale step on the bar.
		/// </summary>
		const int CellWidth = 10;
		/// <summary>
		/// Pixels on each side of a range edge that count as grabbing that edge.
		/// </summary>
		const int EdgeWidth = 3;

		string name;
		int code;
		IMediaInput input;
		IHost host;
		List<TimelineTrack> tracks;
		SelectedRenderer renderType;
		MediaInfo info;
		MaterialTimeline material;
		List<EffectTimeline> effects = new List<EffectTimeline>();
		/// <summary>
		/// Shared by every track. Effect codes are checked only against this track's effects.
		/// </summary>
		static readonly Random codeRandom = new Random();

		// 編集した値(タイムライン上のフレーム。終了位置は含まない)
		int duration, start, end, mediaPosition;
		// エクスプレッションを評価した後の値
		int expDuration, expStart, expEnd, expPosition;
		/// <summary>
		/// Empty until the first PreLoadProperty, so Properties never returns null.
		/// </summary>
		IEffectProperty[] expProp = new IEffectProperty[0];
		/// <summary>
		/// Snapshot of this track and its effects taken in PreLoadProperty. Other tracks'
		/// expressions read it instead of the live track.
		/// </summary>
		DummyExpressionTimelineTrack dummy;
		/// <summary>
		/// Frame loaded by the last PreLoadProperty. CheckIndex and FrameAudio work on this frame.
		/// </summary>
		int index;
		/// <summary>
		/// Frame rate that the range values are counted in. ChangeProject uses it to get the ratio
		/// to the new rate.
		/// </summary>
		double rate;
		FrameInterpolation interpolation;
		bool reverse;

		/// <summary>
		/// load is true while the enable and shy setters change the check boxes, so their
		/// CheckedChanged handlers do nothing and raise no events.
		/// </summary>
		bool enable = true, shy, shyOn, selected, extended, ctrl, load;
		int turn, max, position, cursor, split = 241, scale = 1;

		// バーのドラッグ(0:なし 1:移動 2:開始位置 3:終了位置)
		int dragMode, dragFrame;
		/// <summary>
		/// Snapshot of mediaPosition, start, end and duration taken on mouse down. Moves are
		/// computed from it, and it serves as the undo value.
		/// </summary>
		int[] dragOld;

		Label expandLabel;
		CheckBox enableBox;
		CheckBox shyBox;
		Label nameLabel;
		Label barLabel;

		#region イベント

		/// <summary>
		/// バーのドラッグ中にマウスがタイムラインの端に来たときに発生します。Range はスクロールする目盛りの数です
		/// </summary>
		public event EventHandler<OverMouseEventArgs> OverMouse;

		/// <summary>
		/// ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// トラックの高さが変わったときに発生します
		/// </summary>
		public event EventHandler TrackHeightChanged;

		/// <summary>
		/// ほかのトラックの親の一覧の更新が必要なときに発生します
		/// </summary>
		public event EventHandler RefreshParentRequest;

		/// <summary>
		/// 有効・無効のチェックが変えられたときに発生します
		/// </summary>
		public event EventHandler TimelineEnableChanged;

		/// <summary>
		/// シャイのスイッチが変えられたときに発生します
		/// </summary>
		public event EventHandler ShyChanged;

		#endregion

		#region 初期化

		/// <summary>
		/// トラックを作ります。マテリアルはメディアの種類とレンダラーで決めます
		/// </summary>
		/// <param name="name">トラック名</param>
		/// <param name="code">トラックコード</param>
		/// <param name="input">メディア</param>
		/// <param name="host">ホスト</param>
		/// <param name="tracks">タイムラインのトラックのリスト(親の選択肢)</param>
		/// <param name="renderType">レンダラー</param>
		public TimelineTrack(string name, int code, IMediaInput input, IHost host, List<TimelineTrack> tracks, SelectedRenderer renderType)
		{
			this.name = name;
			this.code = code;
			this.input = input;
			this.host = host;
			this.tracks = tracks;
			this.renderType = renderType;
			info = input.GetMediaInfo();
			rate = host.ProjectFrameRate;
			// The range starts by covering the whole media: position 0, start 0, end = duration.
			duration = input.GetLength();
			end = duration;

			SuspendLayout();
			expandLabel = new Label();
			expandLabel.Text = "▶";
			expandLabel.Click += new EventHandler(expandLabel_Click);
			enableBox = new CheckBox();
			enableBox.Checked = true;
			enableBox.CheckedChanged += new EventHandler(enableBox_CheckedChanged);
			shyBox = new CheckBox();
			shyBox.CheckedChanged += new EventHandler(shyBox_CheckedChanged);
			ToolTip tip = new ToolTip();
			tip.SetToolTip(enableBox, "有効");
			tip.SetToolTip(shyBox, "シャイ");
			nameLabel = new Label();
			nameLabel.Text = name;
			nameLabel.TextAlign = ContentAlignment.MiddleLeft;
			nameLabel.AutoEllipsis = true;
			nameLabel.MouseDown += new MouseEventHandler(nameLabel_MouseDown);
			nameLabel.MouseMove += new MouseEventHandler(nameLabel_MouseMove);
			nameLabel.MouseUp += new MouseEventHandler(nameLabel_MouseUp);
			// Mono: ドラッグ中の並べ替えでトラックが付け直されると X のポインタグラブが切れてキャプチャが外れ、MouseUp が届かない。ボタンを押したままならキャプチャし直す
			nameLabel.MouseCaptureChanged += delegate { if (MouseButtons == MouseButtons.Left && !nameLabel.Capture) nameLabel.Capture = true; };
			// 切れた通知は後から来て、トラックや親にも届くとラベルはキャプチャしたままとされ、次の付け直しで切れても通知が来ない。ドラッグ中なら付け直されたときにつかみ直す
			ParentChanged += delegate { if (Parent != null && nameLabel.Capture && MouseButtons == MouseButtons.Left) { nameLabel.Capture = false; nameLabel.Capture = true; } };
			barLabel = new Label();
			barLabel.BackColor = Color.White;
			barLabel.Paint += new PaintEventHandler(barLabel_Paint);
			barLabel.MouseDown += new MouseEventHandler(barLabel_MouseDown);
			barLabel.MouseMove += new MouseEventHandler(barLabel_MouseMove);
			barLabel.MouseUp += new MouseEventHandler(barLabel_MouseUp);

			// This needs info and renderType, which are assigned above.
			material = CreateMaterial();
			material.HistoryRequest += new EventHandler<HistoryEventArgs>(child_HistoryRequest);
			material.HeightChanged += new EventHandler(child_HeightChanged);
			material.Enter += new EventHandler(child_Enter);

			Controls.Add(expandLabel);
			Controls.Add(enableBox);
			Controls.Add(shyBox);
			Controls.Add(nameLabel);
			Controls.Add(barLabel);
			Controls.Add(material);
			// Tracks start collapsed, at header height only.
			Height = HeaderHeight;
			ResumeLayout(false);
			ReLayout();
		}

		// メディアの種類とレンダラーに合ったマテリアルを作る
		MaterialTimeline CreateMaterial()
		{
			// The Audio flag is checked first. A camera under any renderer other than OpenGL then
			// gets the GDI camera material, and that includes Ex2D.
			if ((info.Type & MediaType.Audio) == MediaType.Audio)
				return new AudioMaterial(tracks, host);
			if (info.Type == MediaType.Camera && renderType != SelectedRenderer.OpenGL)
				return new GDICameraMaterial(tracks, host);
			switch (renderType)
			{
				case SelectedRenderer.GDI:
					if ((info.Type & MediaType.AVMix) == MediaType.AVMix)
						return new GDICompositionMaterial(info.Size, tracks, host);
					return new GDIMaterial(info.Size, tracks, host);
				case SelectedRenderer.Ex2D:
					return new Ex2DMaterial(info.Size, tracks, host);
				// The default branch handles OpenGL and any other renderer value.
				default:
					if (info.Type == MediaType.Camera)
						return new OpenGLCameraMaterial(tracks, host);
					return new OpenGLMaterial(tracks, host);
			}
		}

		#endregion

		#region ITimeline メンバ

		/// <summary>
		/// メディアの長さ(フレーム数)を取得します
		/// </summary>
		public int Duration
		{
			get { return duration; }
		}

		/// <summary>
		/// 表示を始めるタイムライン上のフレームを取得します
		/// </summary>
		public int StartPoint
		{
			get { return start; }
		}

		/// <summary>
		/// 表示を終えるタイムライン上のフレーム(このフレームは含まない)を取得します
		/// </summary>
		public int EndPoint
		{
			get { return end; }
		}

		/// <summary>
		/// メディアの最初のフレームを置いたタイムライン上のフレームを取得します
		/// </summary>
		public int MediaPosition
		{
			get { return mediaPosition; }
		}

		/// <summary>
		/// トラックコードを取得又は設定します
		/// </summary>
		public int TimelineCode
		{
			get { return code; }
			set { code = value; }
		}

		/// <summary>
		/// トラック名を取得又は設定します。設定するとリネームのヒストリを要求します
		/// </summary>
		public string TimelineName
		{
			get { return name; }
			set
			{
				string old = name;
				// Setting the same name records no history.
				if (old == value) return;
				Rename(value);
				// Undo calls Rename with the old name and redo calls it with the new one.
				OnHistoryRequest(this, HistoryFactory.MakeSingle(new Action<string>(Rename), new object[] { old }, new object[] { value }, HistoryType.TimelineRename));
			}
		}

		/// <summary>
		/// メディアの情報を取得します
		/// </summary>
		public MediaInfo Info
		{
			get { return info; }
		}

		/// <summary>
		/// 指定したフレームの画像を取得します。トラックの範囲外では null を返します
		/// </summary>
		/// <param name="frame">フレーム番号</param>
		/// <param name="effect">エフェクトを適用するかどうか</param>
		public AnchorImage GetImage(int frame, bool effect)
		{
			// Properties are reloaded, and the evaluated range is applied before the range check.
			// Outside the range the result is null.
			PreLoadProperty(frame);
			SetExpressionProperty();
			if (!CheckIndex()) return null;
			if (effect) return GetProcessedImage(frame);
			// Without effects, the raw media frame at the mapped index is returned with a zero
			// offset.
			return new AnchorImage(input.GetFrame(MediaIndex(frame)), new PointF());
		}

		/// <summary>
		/// 指定したフレームの音声を取得します。トラックの範囲外では無音を返します
		/// </summary>
		/// <param name="frame">フレーム番号</param>
		/// <param name="effect">エフェクトを適用するかどうか</param>
		public byte[] GetAudio(int frame, bool effect)
		{
			PreLoadProperty(frame);
			SetExpressionProperty();
			// Unlike GetImage, this never returns null outside the range, because FrameAudio gives
			// silence there.
			if (effect) return GetProcessedAudio();
			return FrameAudio();
		}

		#endregion

		#region IExpressionTrack メンバ

		/// <summary>
		/// トラック名を取得します
		/// </summary>
		public string ItemName
		{
			get { return name; }
		}

		/// <summary>
		/// トラックコードを取得します
		/// </summary>
		public int ItemCode
		{
			get { return code; }
		}

		/// <summary>
		/// タイムラインでの順番を取得又は設定します
		/// </summary>
		public int Turn
		{
			get { return turn; }
			set { turn = value; }
		}

		/// <summary>
		/// PreLoadProperty で読み込んだトラックとマテリアルのプロパティ
		/// (デュレーション、開始位置、終了位置、ポジションとマテリアルのもの)を取得します
		/// </summary>
		public IEffectProperty[] Properties
		{
			// The four track values come first, followed by the material's properties.
			get { return expProp; }
		}

		/// <summary>
		/// エフェクトを取得します
		/// </summary>
		public IExpressionItem[] GetEffect()
		{
			return effects.ToArray();
		}

		/// <summary>
		/// 親トラックを取得します
		/// </summary>
		public IExpressionTrack ParentTrack
		{
			get { return material.ParentTrack; }
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// メディアを取得します
		/// </summary>
		public IMediaInput Input
		{
			get { return input; }
		}

		/// <summary>
		/// トラックが有効かどうかを取得又は設定します
		/// </summary>
		public bool EnableTimeline
		{
			get { return enable; }
			set
			{
				// The load flag keeps enableBox_CheckedChanged from raising TimelineEnableChanged
				// for this change made in code.
				load = true;
				enable = value;
				enableBox.Checked = value;
				load = false;
				barLabel.Invalidate();
			}
		}

		/// <summary>
		/// シャイ(シャイ表示のときに隠す)かどうかを取得又は設定します
		/// </summary>
		public bool Shy
		{
			get { return shy; }
			set
			{
				load = true;
				shy = value;
				shyBox.Checked = value;
				load = false;
			}
		}

		/// <summary>
		/// タイムラインがシャイ表示かどうかを設定します
		/// </summary>
		public bool ShyOn
		{
			set { shyOn = value; }
		}

		/// <summary>
		/// トラックが選択されているかどうかを設定します。選択が外れるとエフェクトの選択も外れます
		/// </summary>
		public bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				nameLabel.BackColor = value ? SystemColors.Highlight : SystemColors.Control;
				nameLabel.ForeColor = value ? SystemColors.HighlightText : SystemColors.ControlText;
				// SelectEffect(null, false) clears every effect, since no effect equals null.
				if (!value) SelectEffect(null, false);
			}
		}

		/// <summary>
		/// エフェクトが選択されているかどうかを取得します
		/// </summary>
		public bool EffectSelected
		{
			get
			{
				for (int i = 0; i < effects.Count; i++)
				{
					if (effects[i].Selected) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Ctrl キーが押されているかどうかを設定します。押されている間はエフェクトを複数選択できます
		/// </summary>
		public bool DownCtrl
		{
			// effect_SelectRequest reads this flag to decide between toggling an effect and making
			// it the only selection.
			set { ctrl = value; }
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を設定します
		/// </summary>
		public int Maximum
		{
			set
			{
				max = value;
				// Each view setter stores the value so effects made later by NewEffect get it,
				// pushes it to the material and every effect, and repaints the bar.
				material.Length = value;
				for (int i = 0; i < effects.Count; i++) effects[i].Length = value;
				barLabel.Invalidate();
			}
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを設定します
		/// </summary>
		public int Position
		{
			set
			{
				position = value;
				material.Position = value;
				for (int i = 0; i < effects.Count; i++) effects[i].Position = value;
				barLabel.Invalidate();
			}
		}

		/// <summary>
		/// カーソルのあるフレームを設定します
		/// </summary>
		public int CursorPoint
		{
			set
			{
				cursor = value;
				material.CursorPoint = value;
				for (int i = 0; i < effects.Count; i++) effects[i].CursorPoint = value;
				barLabel.Invalidate();
			}
		}

		/// <summary>
		/// タイムラインの1目盛りのフレーム数を設定します
		/// </summary>
		public int TimelineScale
		{
			set
			{
				scale = value;
				material.TimelineScale = value;
				for (int i = 0; i < effects.Count; i++) effects[i].TimelineScale = value;
				barLabel.Invalidate();
			}
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を設定します
		/// </summary>
		public int SplitterDistance
		{
			set
			{
				split = value;
				material.SplitterDistance = value;
				for (int i = 0; i < effects.Count; i++) effects[i].SplitterDistance = value;
				// The split also moves the header's name label and bar, so a full ReLayout is
				// needed rather than a repaint.
				ReLayout();
			}
		}

		/// <summary>
		/// 閉じたときの高さ(見出しの高さ)を取得します
		/// </summary>
		public int RestoreHeight
		{
			get { return HeaderHeight; }
		}

		/// <summary>
		/// マテリアルを取得します
		/// </summary>
		public MaterialTimeline GetMaterial()
		{
			return material;
		}

		#endregion

		#region エフェクト

		/// <summary>
		/// エフェクトを初期化して最後に追加します
		/// </summary>
		/// <param name="effect">追加するエフェクト</param>
		public void AddEffect(IEffect effect)
		{
			effect.Initialize(host, info);
			EffectTimeline e = NewEffect(effect, NewEffectCode());
			// A Turn equal to the count makes InsertEffects place the new effect at the end.
			e.Turn = effects.Count;
			InsertEffects(new EffectTimeline[] { e });
			// RemoveEffects undoes and InsertEffects redoes. The Turn kept on each effect tells
			// InsertEffects where to put it back.
			OnHistoryRequest(this, HistoryFactory.MakeDual(new Action<EffectTimeline[]>(RemoveEffects), new Action<EffectTimeline[]>(InsertEffects),
				new object[] { new EffectTimeline[] { e } }, new object[] { new EffectTimeline[] { e } }, HistoryType.AddEffect));
		}

		/// <summary>
		/// 選択されているエフェクトを削除します
		/// </summary>
		public void Delete()
		{
			EffectTimeline[] list = SelectedEffects();
			RemoveEffects(list);
			OnHistoryRequest(this, HistoryFactory.MakeDual(new Action<EffectTimeline[]>(InsertEffects), new Action<EffectTimeline[]>(RemoveEffects),
				new object[] { list }, new object[] { list }, HistoryType.RemoveEffect));
		}

		/// <summary>
		/// 選択されているエフェクトをコピーして削除します
		/// </summary>
		/// <returns>エフェクトのコピーデータ</returns>
		public CopyData Cut()
		{
			CopyData data = Copy();
			// The same selection that Copy used is removed.
			EffectTimeline[] list = SelectedEffects();
			RemoveEffects(list);
			OnHistoryRequest(this, HistoryFactory.MakeDual(new Action<EffectTimeline[]>(InsertEffects), new Action<EffectTimeline[]>(RemoveEffects),
				new object[] { list }, new object[] { list }, HistoryType.EffectCut));
			return data;
		}

		/// <summary>
		/// 選択されているエフェクトをコピーします
		/// </summary>
		/// <returns>エフェクトのコピーデータ(EffectCopyData の配列)</returns>
		public CopyData Copy()
		{
			EffectTimeline[] list = SelectedEffects();
			EffectCopyData[] array = new EffectCopyData[list.Length];
			for (int i = 0; i < list.Length; i++)
			{
				array[i] = new EffectCopyData();
				array[i].Data = list[i].SaveEffect();
				array[i].Interface = list[i].Effect.GetType();
			}
			CopyData data = new CopyData();
			data.SerializedData = array;
			// Interfase is null when nothing is selected.
			data.Interfase = list.Length > 0 ? array[0].Interface : null;
			// The renderer is recorded with the copied effects.
			data.Renderer = renderType;
			return data;
		}

		/// <summary>
		/// コピーしたエフェクトのうち、このメディアに対応するものを最後に追加します
		/// </summary>
		/// <param name="data">エフェクトのコピーデータ</param>
		public void Paste(CopyData data)
		{
			EffectCopyData[] array = (EffectCopyData[])data.SerializedData;
			List<EffectTimeline> list = new List<EffectTimeline>();
			for (int i = 0; i < array.Length; i++)
			{
				IEffect effect = (IEffect)Activator.CreateInstance(array[i].Interface);
				// An effect whose CorrespondingType shares no flag with this media's type is
				// disposed and skipped.
				if ((effect.CorrespondingType & info.Type) == 0)
				{
					effect.Dispose();
					continue;
				}
				effect.Initialize(host, info);
				EffectTimeline e = NewEffect(effect, NewEffectCode());
				e.LoadEffect(array[i].Data);
				// Turns continue after the existing effects and the ones already accepted, so
				// pasted effects land at the end in copy order.
				e.Turn = effects.Count + list.Count;
				list.Add(e);
			}
			// If no copied effect fits this media, nothing changes and no history entry is made.
			if (list.Count == 0) return;
			InsertEffects(list.ToArray());
			OnHistoryRequest(this, HistoryFactory.MakeDual(new Action<EffectTimeline[]>(RemoveEffects), new Action<EffectTimeline[]>(InsertEffects),
				new object[] { list.ToArray() }, new object[] { list.ToArray() }, HistoryType.EffectPaste));
		}

		EffectTimeline NewEffect(IEffect effect, int effectCode)
		{
			EffectTimeline e = new EffectTimeline(effect, effectCode, host);
			// A new effect gets the track's current view state, so it lines up with its siblings.
			e.Length = max;
			e.Position = position;
			e.CursorPoint = cursor;
			e.SplitterDistance = split;
			e.TimelineScale = scale;
			e.HistoryRequest += new EventHandler<HistoryEventArgs>(child_HistoryRequest);
			e.HeightChanged += new EventHandler(child_HeightChanged);
			e.Enter += new EventHandler(child_Enter);
			e.SelectRequest += new EventHandler(effect_SelectRequest);
			e.UpRequest += new EventHandler(effect_UpRequest);
			e.DownRequest += new EventHandler(effect_DownRequest);
			return e;
		}

		int NewEffectCode()
		{
			while (true)
			{
				int c = codeRandom.Next();
				bool used = false;
				for (int i = 0; i < effects.Count; i++) used |= effects[i].ItemCode == c;
				if (!used) return c;
			}
		}

		EffectTimeline[] SelectedEffects()
		{
			List<EffectTimeline> list = new List<EffectTimeline>();
			for (int i = 0; i < effects.Count; i++)
			{
				if (effects[i].Selected) list.Add(effects[i]);
			}
			return list.ToArray();
		}

		// 順番(Turn)の位置に小さい順に入れる
		void InsertEffects(EffectTimeline[] list)
		{
			for (int i = 0; i < list.Length; i++)
			{
				// The list must be in ascending Turn order. With A, B, C, D and removed A (Turn 0)
				// and C (Turn 2), inserting A at 0 gives A, B, D and then C at 2 gives A, B, C, D.
				// Inserting in descending order would give A, B, D, C. Math.Min clamps a Turn past
				// the end to an append.
				effects.Insert(Math.Min(list[i].Turn, effects.Count), list[i]);
				Controls.Add(list[i]);
				RenumberEffects();
			}
			ReLayout();
		}

		// 順番の大きいものから取り除き、取り除いたものの順番を元に戻せる値のまま残す
		void RemoveEffects(EffectTimeline[] list)
		{
			// Removing from the last element backward keeps each removed effect's original Turn.
			// With A, B, C, D, removing C first renumbers the rest to A 0, B 1, D 2, and A still
			// holds 0 when it is removed. A forward pass would renumber C to 1 before it was
			// removed.
			for (int i = list.Length - 1; i > -1; i--)
			{
				// Removed effects are deselected, so they come back unselected on undo.
				list[i].Selected = false;
				effects.Remove(list[i]);
				Controls.Remove(list[i]);
				RenumberEffects();
			}
			ReLayout();
		}

		/// <summary>
		/// Uses the same remove-then-insert approach. Undo calls it again with the old index.
		/// </summary>
		void MoveEffect(EffectTimeline e, int t)
		{
			effects.Remove(e);
			effects.Insert(t, e);
			RenumberEffects();
			ReLayout();
		}

		void RenumberEffects()
		{
			for (int i = 0; i < effects.Count; i++) effects[i].Turn = i;
		}

		void SelectEffect(EffectTimeline e, bool add)
		{
			if (add && e != null)
			{
				e.Selected = !e.Selected;
				return;
			}
			// Without add, exactly one effect is left selected, or none when e is null. With add,
			// only e's own state is toggled.
			for (int i = 0; i < effects.Count; i++) effects[i].Selected = effects[i] == e;
		}

		#endregion

		#region 保存・読み込み

		/// <summary>
		/// トラックの保存データを作ります
		/// </summary>
		public TimeLineData SaveTimeline()
		{
			TimeLineData data = new TimeLineData();
			data.Material = material.SaveMaterial();
			data.Effects = new EffectData[effects.Count];
			for (int i = 0; i < effects.Count; i++) data.Effects[i] = effects[i].SaveEffect();
			data.Interpolation = interpolation;
			data.Filename = input.FileName;
			data.PluginName = input.GetType().FullName;
			data.TimelineName = name;
			data.MediaPosition = mediaPosition;
			data.StartPosition = start;
			data.EndPosition = end;
			data.Duration = duration;
			data.Turn = turn;
			data.TimelineCode = code;
			data.Enable = enable;
			data.Reverse = reverse;
			return data;
		}

		/// <summary>
		/// 保存データからトラックの範囲、名前、順番とエフェクトを読み込みます。
		/// エフェクトはエフェクト名と同じ名前の型をプラグインから探して作ります
		/// </summary>
		/// <param name="data">保存データ</param>
		/// <param name="effectPlugins">エフェクトプラグインの型</param>
		/// <param name="host">ホスト</param>
		public void LoadTimeline(TimeLineData data, Type[] effectPlugins, IHost host)
		{
			interpolation = data.Interpolation;
			Rename(data.TimelineName);
			// SetRange applies the whole saved range at once and repaints the bar.
			SetRange(data.MediaPosition, data.StartPosition, data.EndPosition, data.Duration);
			turn = data.Turn;
			EnableTimeline = data.Enable;
			reverse = data.Reverse;
			// When there are no saved effects, the method stops here and nothing is inserted.
			if (data.Effects == null) return;
			List<EffectData> list = new List<EffectData>(data.Effects);
			// Saved effects are sorted by their saved Turn so they are rebuilt in order.
			list.Sort(delegate(EffectData x, EffectData y) { return x.Turn - y.Turn; });
			List<EffectTimeline> loaded = new List<EffectTimeline>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = 0; j < effectPlugins.Length; j++)
				{
					// The saved EffectName must equal a plugin type's full name. Effects that
					// match no plugin are skipped, and the ones after them get consecutive Turns,
					// so no gaps appear.
					if (!effectPlugins[j].FullName.Equals(list[i].EffectName)) continue;
					IEffect effect = (IEffect)Activator.CreateInstance(effectPlugins[j]);
					effect.Initialize(host, info);
					EffectTimeline e = NewEffect(effect, list[i].EffectCode);
					e.LoadEffect(list[i]);
					e.Turn = effects.Count + loaded.Count;
					loaded.Add(e);
					break;
				}
			}
			InsertEffects(loaded.ToArray());
		}

		/// <summary>
		/// マテリアルの保存データを読み込みます
		/// </summary>
		public void LoadMaterial(MaterialData data)
		{
			material.LoadMaterial(data);
		}

		/// <summary>
		/// トラックコードで指定したトラックを親にします
		/// </summary>
		/// <param name="parentCode">親のトラックコード</param>
		public void LoadParent(int parentCode)
		{
			material.LoadParent(parentCode);
		}

		/// <summary>
		/// 親に選べるトラックの一覧を作り直します
		/// </summary>
		public void RefreshParentList()
		{
			material.RefreshParentList();
		}

		/// <summary>
		/// 削除されたトラックを親にしていれば外し、元に戻すヒストリを返します
		/// </summary>
		public IHistory DeleteCheck(TimelineTrack track)
		{
			return material.DeleteCheck(track);
		}

		/// <summary>
		/// プロジェクトのフレームレートが変わったとき、トラックの範囲を新しいフレームレートに合わせます。
		/// 静止画のデュレーションは比で、それ以外はメディアから求め直します
		/// </summary>
		/// <param name="unredo">アンドゥ・リドゥの中から呼ばれたかどうか</param>
		/// <returns>元に戻すヒストリ(アンドゥ・リドゥの中では null)</returns>
		public IHistory ChangeProject(bool unredo)
		{
			int[] old = new int[] { mediaPosition, start, end, duration };
			// For example, going from 30 to 60 fps gives r = 2. mediaPosition 15 → 30, start 20 →
			// 40, end 50 → 100, and a still image's duration 100 → 200. Start is then held at or
			// after the new position, and end is held between start + 1 and the media end p + d:
			// max(41, min(100, 230)) = 100.
			double r = host.ProjectFrameRate / rate;
			rate = host.ProjectFrameRate;
			// Only still images scale their duration. Movies and audio take their length from the
			// media again.
			int d = IsStill() ? ScaleFrame(duration, r) : input.GetLength();
			int p = ScaleFrame(mediaPosition, r);
			int s = Math.Max(p, ScaleFrame(start, r));
			SetRange(p, s, Math.Max(s + 1, Math.Min(ScaleFrame(end, r), p + d)), d);
			// Inside undo or redo, no new history entry is made.
			if (unredo) return null;
			return HistoryFactory.MakeSingle(new History.Action<int, int, int, int>(SetRange), new object[] { old[0], old[1], old[2], old[3] },
				new object[] { mediaPosition, start, end, duration }, HistoryType.PropertyTrans);
		}

		static int ScaleFrame(int frame, double r)
		{
			// Banker's rounding: frame 5 at r = 0.5 gives 2.5, which rounds to 2, while 3.5 would
			// round to 4.
			return (int)Math.Round(frame * r, 0, MidpointRounding.ToEven);
		}

		void Rename(string value)
		{
			name = value;
			nameLabel.Text = value;
			// A new name makes the other tracks rebuild their lists of parent choices.
			if (RefreshParentRequest != null) RefreshParentRequest(this, EventArgs.Empty);
		}

		void SetRange(int mediaPosition, int start, int end, int duration)
		{
			this.mediaPosition = mediaPosition;
			this.start = start;
			this.end = end;
			this.duration = duration;
			barLabel.Invalidate();
		}

		// トラックを動かし、キーフレームもあわせて動かす
		void MoveTrack(int moved)
		{
			// Shifts all three positions but not duration, and shifts the keyframes with them.
			// Undo and redo of a bar move call this with −moved and +moved.
			SetRange(mediaPosition + moved, start + moved, end + moved, duration);
			material.SynchronizeKeyFrame(moved);
			for (int i = 0; i < effects.Count; i++) effects[i].SynchronizeKeyFrame(moved);
		}

		bool IsStill()
		{
			// A still is media with neither the Movie nor the Audio flag.
			return (info.Type & (MediaType.Movie | MediaType.Audio)) == 0;
		}

		#endregion

		#region フレームの処理

		/// <summary>
		/// 指定したフレームのトラック、マテリアル、エフェクトのプロパティを読み込みます
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public void PreLoadProperty(int index)
		{
			this.index = index;
			List<IEffectProperty> list = new List<IEffectProperty>();
			// The four track values are exposed under the names that SetExpressionProperty later
			// reads back.
			list.Add(new Int32Property("デュレーション", duration, int.MaxValue, 1));
			list.Add(new Int32Property("開始位置", start, int.MaxValue, int.MinValue));
			list.Add(new Int32Property("終了位置", end, int.MaxValue, int.MinValue));
			list.Add(new Int32Property("ポジション", mediaPosition, int.MaxValue, int.MinValue));
			list.AddRange(material.PreLoadProperty(index));
			expProp = list.ToArray();
			DummyExpressionEffectTimeline[] dummies = new DummyExpressionEffectTimeline[effects.Count];
			for (int i = 0; i < effects.Count; i++)
			{
				effects[i].PreLoadProperty(index);
				// Each dummy holds copies of the property arrays as they were loaded here.
				dummies[i] = new DummyExpressionEffectTimeline((IEffectProperty[])effects[i].Properties.Clone(), effects[i]);
			}
			dummy = new DummyExpressionTimelineTrack((IEffectProperty[])expProp.Clone(), dummies, this);
		}

		/// <summary>
		/// マテリアルとエフェクトのエクスプレッションを評価します。
		/// エクスプレッションには、ほかのトラックを読み込んだときの値で見せます
		/// </summary>
		/// <param name="tracks">タイムラインのトラック</param>
		/// <param name="index">フレーム番号</param>
		public void Expression(TimelineTrack[] tracks, int index)
		{
			ITimeline[] timelines = new ITimeline[tracks.Length];
			for (int i = 0; i < tracks.Length; i++)
			{
				// A track that has not been loaded yet is passed as itself rather than as a dummy.
				timelines[i] = tracks[i].dummy != null ? (ITimeline)tracks[i].dummy : tracks[i];
			}
			try
			{
				material.Expression(timelines, this, index);
				for (int i = 0; i < effects.Count; i++) effects[i].Expression(timelines, index);
			}
			catch (ExpressionException e)
			{
				// The exception is tagged with this track's name and code, and the bare throw
				// keeps its original stack trace.
				e.TrackName = name;
				e.TrackCode = code;
				throw;
			}
		}

		/// <summary>
		/// エクスプレッションを評価した後のプロパティを、トラックの範囲とマテリアルに設定します
		/// </summary>
		public void SetExpressionProperty()
		{
			// A property that is missing, or is not an Int32Property, falls back to the edited
			// value.
			expDuration = IntProperty("デュレーション", duration);
			expStart = IntProperty("開始位置", start);
			expEnd = IntProperty("終了位置", end);
			expPosition = IntProperty("ポジション", mediaPosition);
			material.SetExpressionProperty(expProp);
		}

		int IntProperty(string propertyName, int value)
		{
			Int32Property p = ExpressionUtils.GetProperty(expProp, propertyName) as Int32Property;
			return p != null ? p.TypeSafeValue : value;
		}

		/// <summary>
		/// 読み込んだフレームがトラックの範囲(開始位置から終了位置の手前まで)にあるかどうかを調べます
		/// </summary>
		public bool CheckIndex()
		{
			// The end is exclusive: with start 10 and end 20, frames 10 to 19 are in range.
			return expStart <= index && index < expEnd;
		}

		/// <summary>
		/// 指定したフレームのメディアの画像に、有効なエフェクトを順に適用して返します
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public AnchorImage GetProcessedImage(int index)
		{
			// No range check here; callers check with CheckIndex first.
			Bitmap image = input.GetFrame(MediaIndex(index));
			for (int i = 0; i < effects.Count; i++)
			{
				if (!effects[i].EnableEffect) continue;
				Bitmap processed = effects[i].ProcessingImage(image);
				// When an effect returns a new bitmap, the previous one is disposed. The final
				// bitmap is handed to the caller.
				if (processed != image) image.Dispose();
				image = processed;
			}
			return new AnchorImage(image, new PointF());
		}

		/// <summary>
		/// 読み込んだフレームの音声に、有効なエフェクトを順に適用して返します
		/// </summary>
		public byte[] GetProcessedAudio()
		{
			byte[] audio = FrameAudio();
			for (int i = 0; i < effects.Count; i++)
			{
				if (effects[i].EnableEffect) audio = effects[i].ProcessingAudio(audio);
			}
			return audio;
		}

		// 読み込んだフレームの音声(範囲外は1フレーム分の無音)
		byte[] FrameAudio()
		{
			byte[] audio = CheckIndex() ? input.GetFrameAudio(MediaIndex(index)) : null;
			// Outside the range, or when the media has no audio for this frame, TrimAudio pads an
			// empty array to one frame of silence.
			if (audio == null) audio = PluginUtils.TrimAudio(new byte[0], index, ReferenceData.WaveFormat, host.ProjectFrameRate);
			return audio;
		}

		// タイムライン上のフレームをメディアのフレームにする
		int MediaIndex(int frame)
		{
			// For example, with position 100, frame 130 maps to media frame 30. With reverse on
			// and duration 50, it maps to 50 − 1 − 30 = 19.
			int m = frame - expPosition;
			return reverse ? expDuration - 1 - m : m;
		}

		#endregion

		#region レイアウト

		void ReLayout()
		{
			int w = ClientSize.Width;
			// The header is at least 64 px wide, which leaves the name label at least 16 px after
			// the three 16 px toggles.
			int head = Math.Max(split, 64);
			expandLabel.SetBounds(0, 0, 16, HeaderHeight);
			enableBox.SetBounds(16, 0, 16, HeaderHeight);
			shyBox.SetBounds(32, 0, 16, HeaderHeight);
			nameLabel.SetBounds(48, 0, head - 48, HeaderHeight);
			barLabel.SetBounds(head, 0, Math.Max(0, w - head), HeaderHeight);
			int y = HeaderHeight;
			material.SetBounds(0, y, w, material.Height);
			y += material.Height;
			for (int i = 0; i < effects.Count; i++)
			{
				effects[i].SetBounds(0, y, w, effects[i].Height);
				y += effects[i].Height;
			}
			// A collapsed track shows only its header, though its children are still laid out.
			int h = extended ? y : HeaderHeight;
			if (Height != h)
			{
				Height = h;
				if (TrackHeightChanged != null) TrackHeightChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 幅が変わったら中のコントロールの幅を合わせます
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// Skips relayout when this runs before the constructor has created the material.
			if (material != null) ReLayout();
		}

		int FrameToX(int frame)
		{
			// Both frame and position are divided by scale before subtracting. With scale 5 and
			// position 10, frame 23 gives (4 − 2) × 10 = 20.
			return (frame / scale - position / scale) * CellWidth;
		}

		int XToFrame(int x)
		{
			// Snaps to a multiple of scale. With scale 5 and position 10, x = 25 gives floor(2.5 +
			// 2) = 4, so the frame is 20.
			return (int)Math.Floor((double)x / CellWidth + position / scale) * scale;
		}

		#endregion

		#region イベント

		void OnHistoryRequest(object sender, HistoryEventArgs e)
		{
			if (HistoryRequest != null) HistoryRequest(sender, e);
		}

		void child_HistoryRequest(object sender, HistoryEventArgs e)
		{
			OnHistoryRequest(sender, e);
		}

		void child_HeightChanged(object sender, EventArgs e)
		{
			ReLayout();
		}

		// 中のコントロールに入ったらこのトラックだけを選択させる
		void child_Enter(object sender, EventArgs e)
		{
			OnEnter(new SelectEnterEventArgs());
		}

		void effect_SelectRequest(object sender, EventArgs e)
		{
			// With Ctrl held, the clicked effect toggles; otherwise it becomes the only selected
			// effect.
			SelectEffect((EffectTimeline)sender, ctrl);
			OnEnter(new SelectEnterEventArgs());
		}

		void effect_UpRequest(object sender, EventArgs e)
		{
			EffectTimeline et = (EffectTimeline)sender;
			// The first effect cannot move up, and the last cannot move down.
			if (et.Turn > 0) TurnEffect(et, et.Turn - 1);
		}

		void effect_DownRequest(object sender, EventArgs e)
		{
			EffectTimeline et = (EffectTimeline)sender;
			if (et.Turn < effects.Count - 1) TurnEffect(et, et.Turn + 1);
		}

		void TurnEffect(EffectTimeline e, int t)
		{
			int old = e.Turn;
			MoveEffect(e, t);
			// Undo moves the effect back to its old index, and redo moves it to t.
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new History.Action<EffectTimeline, int>(MoveEffect), new object[] { e, old }, new object[] { e, t }, HistoryType.EffectTurnChange));
		}

		void expandLabel_Click(object sender, EventArgs e)
		{
			extended = !extended;
			expandLabel.Text = extended ? "▼" : "▶";
			ReLayout();
		}

		void enableBox_CheckedChanged(object sender, EventArgs e)
		{
			// Changes made through EnableTimeline in code are ignored here, so no event is raised.
			if (load) return;
			enable = enableBox.Checked;
			barLabel.Invalidate();
			if (TimelineEnableChanged != null) TimelineEnableChanged(this, EventArgs.Empty);
		}

		void shyBox_CheckedChanged(object sender, EventArgs e)
		{
			if (load) return;
			shy = shyBox.Checked;
			if (ShyChanged != null) ShyChanged(this, EventArgs.Empty);
		}

		// 見出しのクリックはトラックの選択とドラッグによる並べ替えにする
		void nameLabel_MouseDown(object sender, MouseEventArgs e)
		{
			// A header click clears the effect selection, raises Enter, and passes the press to
			// the track in its own coordinates, so handlers on the track see it.
			SelectEffect(null, false);
			OnEnter(EventArgs.Empty);
			OnMouseDown(ToTrack(e));
		}

		void nameLabel_MouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(ToTrack(e));
		}

		void nameLabel_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(ToTrack(e));
			// The context menu opens at the click point, in track coordinates.
			if (e.Button == MouseButtons.Right && ContextMenuStrip != null) ContextMenuStrip.Show(this, ToTrack(e).Location);
		}

		MouseEventArgs ToTrack(MouseEventArgs e)
		{
			return new MouseEventArgs(e.Button, e.Clicks, e.X + nameLabel.Left, e.Y + nameLabel.Top, e.Delta);
		}

		void barLabel_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int h = barLabel.Height;
			int m1 = FrameToX(mediaPosition), m2 = FrameToX(mediaPosition + duration);
			int s1 = FrameToX(start), s2 = FrameToX(end);
			// A light band shows the media's full extent, the used range is drawn blue (grey when
			// disabled), and a translucent cell marks the cursor.
			g.FillRectangle(Brushes.Gainsboro, m1, 4, m2 - m1, h - 8);
			g.FillRectangle(enable ? Brushes.SteelBlue : Brushes.DarkGray, s1, 2, s2 - s1, h - 4);
			g.DrawRectangle(Pens.Black, s1, 2, s2 - s1 - 1, h - 5);
			using (Brush cursorBrush = new SolidBrush(Color.FromArgb(127, 255, 64, 127)))
			{
				g.FillRectangle(cursorBrush, FrameToX(cursor), 0, CellWidth + 1, h);
			}
		}

		void barLabel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			int x1 = FrameToX(start), x2 = FrameToX(end);
			// Edges are tested before the body. When both edges are within 3 px of the click, the
			// start edge wins.
			if (Math.Abs(e.X - x1) <= EdgeWidth) dragMode = 2;
			else if (Math.Abs(e.X - x2) <= EdgeWidth) dragMode = 3;
			else if (x1 < e.X && e.X < x2) dragMode = 1;
			else return;
			// The drag frame and snapshot taken here let each move be computed from the start of
			// the drag, not added up step by step.
			dragFrame = XToFrame(e.X);
			dragOld = new int[] { mediaPosition, start, end, duration };
		}

		void barLabel_MouseMove(object sender, MouseEventArgs e)
		{
			if (dragMode == 0)
			{
				int x1 = FrameToX(start), x2 = FrameToX(end);
				barLabel.Cursor = Math.Abs(e.X - x1) <= EdgeWidth || Math.Abs(e.X - x2) <= EdgeWidth ? Cursors.SizeWE : Cursors.Default;
				return;
			}
			if (OverMouse != null)
			{
				// Within one cell of either side of the bar, OverMouse is raised with +1 or −1.
				if (e.X > barLabel.Width - CellWidth) OverMouse(this, new OverMouseEventArgs(1));
				else if (e.X < CellWidth) OverMouse(this, new OverMouseEventArgs(-1));
			}
			int moved = XToFrame(e.X) - dragFrame;
			int p = dragOld[0], s = dragOld[1], en = dragOld[2], d = dragOld[3];
			switch (dragMode)
			{
				case 1:
					// The range cannot move before frame 0: with start 5, a move of −8 is clamped
					// to −5.
					moved = Math.Max(moved, -s);
					SetRange(p + moved, s + moved, en + moved, d);
					break;
				case 2:
					// The new start is kept between the media position and end − 1.
					SetRange(p, Math.Min(Math.Max(s + moved, p), en - 1), en, d);
					break;
				case 3:
					int newEnd = Math.Max(en + moved, s + 1);
					// A still image can be stretched: with p 0 and d 100, dragging the end to 150
					// makes the duration 150. Other media stop at p + d.
					if (IsStill()) SetRange(p, s, newEnd, Math.Max(d, newEnd - p));
					else SetRange(p, s, Math.Min(newEnd, p + d), d);
					break;
			}
		}

		void barLabel_MouseUp(object sender, MouseEventArgs e)
		{
			int mode = dragMode;
			dragMode = 0;
			if (mode == 0) return;
			int[] now = new int[] { mediaPosition, start, end, duration };
			if (mode == 1)
			{
				// Keyframes are shifted once here, by the total move, not on every mouse move.
				int moved = now[0] - dragOld[0];
				if (moved == 0) return;
				material.SynchronizeKeyFrame(moved);
				for (int i = 0; i < effects.Count; i++) effects[i].SynchronizeKeyFrame(moved);
				// Undo calls MoveTrack(−moved) and redo calls MoveTrack(moved), so keyframes move
				// together with the range.
				OnHistoryRequest(this, HistoryFactory.MakeDual(new Action<int>(MoveTrack), new Action<int>(MoveTrack),
					new object[] { -moved }, new object[] { moved }, HistoryType.MoveTimeline));
				return;
			}
			// If neither start nor end changed, no history entry is made.
			if (now[1] == dragOld[1] && now[2] == dragOld[2]) return;
			// The start handle records StartChange. An end drag records DurationChanged when it
			// also grew a still's duration, and EndChange otherwise.
			HistoryType type = mode == 2 ? HistoryType.StartChange : now[3] != dragOld[3] ? HistoryType.DurationChanged : HistoryType.EndChange;
			OnHistoryRequest(this, HistoryFactory.MakeSingle(new History.Action<int, int, int, int>(SetRange),
				new object[] { dragOld[0], dragOld[1], dragOld[2], dragOld[3] }, new object[] { now[0], now[1], now[2], now[3] }, type));
		}

		#endregion
	}
}
