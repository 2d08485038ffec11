/*
 * Base row for editing one effect property over time: a name label, an editor panel that the
 * subclass fills, a key-frame toggle button and a painted timeline. Values live either in a single
 * constant or in a list of key frames sorted by frame, and GetProperty reads them, interpolating
 * between frames. Subclasses display values in ShowValue and report edits through SetValue.
 * SetValue and the key-frame button both snapshot the old state, change it, then call Changed,
 * which refreshes the display and raises HistoryRequest with Restore and the old and new
 * snapshots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Controls {
	/// <summary>
	/// プロパティ編集コントロールの共通部分です。
	/// プロパティ名のラベル、カーソル位置の値のエディタ、キーフレームのボタン、タイムライン上のキーフレームの印を並べ、
	/// キーフレームを持ち、指定したフレームのプロパティを(キーフレームの間は補間して)返します
	/// </summary>
	public abstract class PropertyEditSkeleton : UserControl, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		// タイムラインの1目盛り(scaleフレーム)の幅
		private const int CellWidth = 10;
		/// <summary>
		/// Widest the name label gets; it shrinks when the splitter leaves less room.
		/// </summary>
		private const int NameWidth = 80;
		private const int KeyButtonWidth = 20;

		private string name;
		private Label nameLabel;
		private FlowLayoutPanel editPanel;
		private CheckBox keyFrameBox;

		/// <summary>
		/// Held apart from constant so subclasses can still read ranges and items from it after
		/// edits replace the constant.
		/// </summary>
		private IEffectProperty defaultProperty;
		// キーフレームがないときの値
		private IEffectProperty constant;
		// フレーム順のキーフレーム
		private List<KeyFrame> keyFrames = new List<KeyFrame>();
		/// <summary>
		/// split is the x where the timeline starts, scale the frames per cell, position the first
		/// shown frame and cursor the frame being edited.
		/// </summary>
		private int length, position, cursor, split = 240, scale = 1;
		// エディタに値を表示している間は編集として扱わない
		private bool showing = false;

		/// <summary>
		/// ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// プロパティ名を指定してコントロールを初期化します
		/// </summary>
		/// <param name="name">プロパティ名</param>
		protected PropertyEditSkeleton(string name) {
			this.name = name;
			SuspendLayout();
			nameLabel = new Label();
			nameLabel.Text = name;
			nameLabel.TextAlign = ContentAlignment.MiddleLeft;
			nameLabel.AutoEllipsis = true;
			editPanel = new FlowLayoutPanel();
			editPanel.WrapContents = false;
			editPanel.Margin = Padding.Empty;
			// Stays disabled until SetDefaultProperty supplies a value to edit.
			editPanel.Enabled = false;
			keyFrameBox = new CheckBox();
			keyFrameBox.Appearance = Appearance.Button;
			keyFrameBox.Text = "◇";
			keyFrameBox.TextAlign = ContentAlignment.MiddleCenter;
			keyFrameBox.Padding = Padding.Empty;
			// Click rather than CheckedChanged, so setting Checked in ShowCurrentValue does not
			// toggle a key frame.
			keyFrameBox.Click += new EventHandler(keyFrameBox_Click);
			Controls.Add(nameLabel);
			Controls.Add(editPanel);
			Controls.Add(keyFrameBox);
			DoubleBuffered = true;
			Size = new Size(400, 22);
			ResumeLayout(false);
		}

		#region IPropertyEditControl メンバ

		/// <summary>
		/// 編集するプロパティの名前を取得します
		/// </summary>
		public string PropertyName {
			get { return name; }
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を取得又は設定します
		/// </summary>
		public int Length {
			get { return length; }
			set { length = value; Invalidate(); }
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを取得又は設定します
		/// </summary>
		public int Position {
			get { return position; }
			set { position = value; Invalidate(); }
		}

		/// <summary>
		/// カーソルのあるフレームを取得又は設定します。エディタはこのフレームの値を表示します
		/// </summary>
		public int CursorPoint {
			get { return cursor; }
			// Moving the cursor refreshes the editor to the value at the new frame.
			set { cursor = value; ShowCurrentValue(); Invalidate(); }
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を取得又は設定します
		/// </summary>
		public int SplitterDistance {
			get { return split; }
			// The splitter sets the widths in OnLayout, so layout is redone as well as the paint.
			set { split = value; PerformLayout(); Invalidate(); }
		}

		/// <summary>
		/// 初期値のプロパティを設定します。キーフレームがないときの値になります
		/// </summary>
		/// <param name="property">プロパティ</param>
		public virtual void SetDefaultProperty(IEffectProperty property) {
			defaultProperty = property;
			// Also replaces the constant: existing key frames stay, but the value used when there
			// are none resets.
			constant = property;
			editPanel.Enabled = true;
			ShowCurrentValue();
		}

		/// <summary>
		/// 指定したフレームでのプロパティを取得します。
		/// キーフレームがなければ一定の値を、最初のキーフレームより前は最初の、最後より後は最後のキーフレームの値を、
		/// キーフレームの間は前後のキーフレームから補間した値を返します
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public virtual IEffectProperty GetProperty(int index) {
			// The loop relies on keyFrames being sorted by frame. With frames 10 (A) and 20 (B),
			// index 5 gives A, index 15 gives A interpolated toward B at (15-10)/(20-10) = 0.5,
			// and index 25 gives B. With no key frames and nothing set yet, the result is null.
			if (keyFrames.Count == 0) return constant;
			if (index <= keyFrames[0].Frame) return keyFrames[0].Property;
			for (int i = 1; i < keyFrames.Count; i++) {
				KeyFrame next = keyFrames[i];
				if (index < next.Frame) {
					KeyFrame prev = keyFrames[i - 1];
					return prev.Property.Interpolate(next.Property, (double)(index - prev.Frame) / (next.Frame - prev.Frame));
				}
			}
			return keyFrames[keyFrames.Count - 1].Property;
		}

		/// <summary>
		/// 保存するキーフレームを取得します。キーフレームがないときは一定の値を0フレームのキーフレーム1つで返します
		/// </summary>
		public KeyFrame[] GetKeyFrames() {
			if (keyFrames.Count > 0) return keyFrames.ToArray();
			if (constant == null) return new KeyFrame[0];
			// A constant is saved as one key frame at frame 0, and SetKeyFrames turns a single
			// frame back into the constant, so the value round-trips.
			return new KeyFrame[] { new KeyFrame(0, constant) };
		}

		/// <summary>
		/// 読み込んだキーフレームを設定します。キーフレームが1つだけのときは、その値を一定の値にします
		/// </summary>
		/// <param name="frames">キーフレーム</param>
		public void SetKeyFrames(KeyFrame[] frames) {
			keyFrames.Clear();
			// A single loaded frame becomes the constant and leaves no key frames; null or an
			// empty array clears the key frames and keeps the current constant.
			if (frames != null && frames.Length == 1) {
				constant = frames[0].Property;
			} else if (frames != null) {
				keyFrames.AddRange(frames);
				// Sorted because GetProperty and SetValue expect ascending frames.
				keyFrames.Sort(CompareFrame);
			}
			ShowCurrentValue();
			Invalidate();
		}

		#endregion

		#region IScalingTimeline メンバ

		/// <summary>
		/// タイムラインの1目盛りのフレーム数を取得又は設定します
		/// </summary>
		public int TimelineScale {
			get { return scale; }
			set { scale = value; Invalidate(); }
		}

		#endregion

		#region ISynchronizeKeyFrame メンバ

		/// <summary>
		/// トラックの移動にあわせて動かすキーフレームがあるかどうかを取得します
		/// </summary>
		public bool Synchronize {
			// Only key frames carry frame numbers; the constant needs no moving.
			get { return keyFrames.Count > 0; }
		}

		/// <summary>
		/// すべてのキーフレームを指定したフレーム数だけ動かします
		/// </summary>
		/// <param name="moved">動かすフレーム数</param>
		public void SynchronizeKeyFrame(int moved) {
			for (int i = 0; i < keyFrames.Count; i++) {
				// With moved = -5, a frame at 12 goes to 7. Every frame shifts by the same amount,
				// so the order stays sorted.
				keyFrames[i] = new KeyFrame(keyFrames[i].Frame + moved, keyFrames[i].Property);
			}
			ShowCurrentValue();
			Invalidate();
		}

		#endregion

		/// <summary>
		/// 初期値のプロパティを取得します(範囲や項目の参照用)
		/// </summary>
		protected IEffectProperty DefaultProperty {
			get { return defaultProperty; }
		}

		/// <summary>
		/// エディタを並べるパネルを取得します
		/// </summary>
		protected FlowLayoutPanel EditPanel {
			get { return editPanel; }
		}

		/// <summary>
		/// エディタにプロパティの値を表示します
		/// </summary>
		/// <param name="property">カーソル位置のプロパティ</param>
		protected abstract void ShowValue(IEffectProperty property);

		/// <summary>
		/// エディタで編集した値をカーソル位置に設定します。
		/// キーフレームがあればカーソル位置のキーフレームを変更(なければ追加)し、なければ一定の値を変更して、
		/// 元に戻せるヒストリを要求します
		/// </summary>
		/// <param name="property">編集後のプロパティ</param>
		protected void SetValue(IEffectProperty property) {
			// Editors raise change events when ShowValue sets them; those arrive here while
			// showing is true and are dropped.
			if (showing) return;
			IEffectProperty oldConstant = constant;
			// Copy taken before the change, for the old-state side of the history.
			KeyFrame[] oldFrames = keyFrames.ToArray();
			// Without key frames an edit replaces the constant, whatever frame the cursor is on.
			if (keyFrames.Count == 0) {
				constant = property;
			} else {
				// With key frames, an edit at a frame that has one overwrites it; on any other
				// frame it adds a new key frame at the cursor and re-sorts.
				int index = IndexOfFrame(cursor);
				if (index > -1) {
					keyFrames[index] = new KeyFrame(cursor, property);
				} else {
					keyFrames.Add(new KeyFrame(cursor, property));
					keyFrames.Sort(CompareFrame);
				}
			}
			Changed(oldConstant, oldFrames);
		}

		/// <summary>
		/// NumericUpDownを作り、ラベルと一緒にエディタのパネルへ追加します
		/// </summary>
		/// <param name="label">ラベル(空なら付けない)</param>
		/// <param name="decimalPlaces">小数点以下の桁数</param>
		/// <returns>追加したNumericUpDown</returns>
		protected NumericUpDown AddNumber(string label, int decimalPlaces) {
			// label must not be null; an empty string adds no caption.
			if (label.Length > 0) {
				Label l = new Label();
				l.Text = label;
				l.AutoSize = true;
				l.Margin = new Padding(2, 4, 0, 0);
				editPanel.Controls.Add(l);
			}
			NumericUpDown number = new NumericUpDown();
			number.DecimalPlaces = decimalPlaces;
			number.Width = 60;
			number.Margin = new Padding(1, 0, 1, 0);
			editPanel.Controls.Add(number);
			return number;
		}

		/// <summary>
		/// NumericUpDownにプロパティの範囲を設定し、範囲内に収めた値を表示します
		/// </summary>
		protected static void ShowNumber(NumericUpDown number, double value, double max, double min) {
			number.Minimum = ToDecimal(min);
			number.Maximum = ToDecimal(max);
			ShowNumber(number, value);
		}

		/// <summary>
		/// NumericUpDownに範囲内に収めた値を表示します
		/// </summary>
		protected static void ShowNumber(NumericUpDown number, double value) {
			// NumericUpDown.Value throws outside Minimum..Maximum, so the value is clamped first
			// and then rounded to the shown places. With 2 places 3.14159 becomes 3.14, and 500
			// with a maximum of 360 becomes 360.
			decimal d = ToDecimal(value);
			if (d > number.Maximum) d = number.Maximum;
			if (d < number.Minimum) d = number.Minimum;
			number.Value = Math.Round(d, number.DecimalPlaces);
		}

		/// <summary>
		/// レイアウト: プロパティ名、エディタ、キーフレームのボタン、タイムライン
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e) {
			int h = ClientSize.Height;
			// With split 240 the name gets 80, the editor 240-20-80 = 140 and the key button spans
			// 220 to 240. With split 50 the name shrinks to 30, the editor to 0, and the button
			// starts at 30.
			int nameWidth = Math.Min(NameWidth, Math.Max(0, split - KeyButtonWidth));
			nameLabel.SetBounds(0, 0, nameWidth, h);
			editPanel.SetBounds(nameWidth, 0, Math.Max(0, split - KeyButtonWidth - nameWidth), h);
			keyFrameBox.SetBounds(Math.Max(0, split - KeyButtonWidth), 0, KeyButtonWidth, h);
			base.OnLayout(e);
		}

		/// <summary>
		/// タイムライン部分にメディアの範囲、キーフレームの印、カーソルを描きます
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int h = ClientSize.Height;
			// Drawing is clipped to the area right of the splitter, so frames scrolled before
			// position do not paint over the editors.
			g.SetClip(new Rectangle(split, 0, Math.Max(0, ClientSize.Width - split), h));
			int start = FrameToX(0), end = FrameToX(length);
			g.FillRectangle(SystemBrushes.ControlLight, start, 0, end - start, h);
			for (int i = 0; i < keyFrames.Count; i++) {
				// Moving half a cell to the right puts the diamond in the middle of its frame's
				// cell.
				int x = FrameToX(keyFrames[i].Frame) + CellWidth / 2;
				Point[] diamond = { new Point(x, h / 2 - 5), new Point(x + 5, h / 2), new Point(x, h / 2 + 5), new Point(x - 5, h / 2) };
				g.FillPolygon(Brushes.Gold, diamond);
				g.DrawPolygon(Pens.Black, diamond);
			}
			using (Brush cursorBrush = new SolidBrush(Color.FromArgb(127, 255, 64, 127))) {
				// The cursor is one cell plus a pixel wide and semi-transparent, so key frames
				// under it stay visible.
				g.FillRectangle(cursorBrush, FrameToX(cursor), 0, CellWidth + 1, h);
			}
		}

		private int FrameToX(int frame) {
			// Frame and position are both reduced to whole cells first. With split 240, scale 5
			// and position 10, frame 23 lands at 240 + (4 - 2) * 10 = 260, and frames 20 to 24
			// share that cell.
			return split + (frame / scale - position / scale) * CellWidth;
		}

		private int IndexOfFrame(int frame) {
			for (int i = 0; i < keyFrames.Count; i++) {
				if (keyFrames[i].Frame == frame) return i;
			}
			return -1;
		}

		private static int CompareFrame(KeyFrame x, KeyFrame y) {
			return x.Frame.CompareTo(y.Frame);
		}

		private static decimal ToDecimal(double value) {
			// Casting a double outside decimal's range throws OverflowException, so values are
			// first limited to ±7.9e27.
			const double limit = 7.9e27;
			if (value > limit) return (decimal)limit;
			if (value < -limit) return (decimal)(-limit);
			return (decimal)value;
		}

		// カーソル位置の値をエディタに表示し、キーフレームのボタンの状態を合わせる
		private void ShowCurrentValue() {
			IEffectProperty property = GetProperty(cursor);
			// showing is reset in finally, so an exception in ShowValue does not leave later edits
			// ignored.
			showing = true;
			try {
				// The value is null until SetDefaultProperty or SetKeyFrames supplies one; until
				// then the editors are left as they are.
				if (property != null) ShowValue(property);
				// The toggle shows pressed only when a key frame sits exactly on the cursor frame.
				keyFrameBox.Checked = IndexOfFrame(cursor) > -1;
			} finally {
				showing = false;
			}
		}

		// カーソル位置のキーフレームを追加又は削除する
		private void keyFrameBox_Click(object sender, EventArgs e) {
			// Nothing can be keyed before any value exists.
			if (showing || (constant == null && keyFrames.Count == 0)) return;
			IEffectProperty oldConstant = constant;
			KeyFrame[] oldFrames = keyFrames.ToArray();
			int index = IndexOfFrame(cursor);
			if (index > -1) {
				// 最後のキーフレームを消したら、その値を一定の値にする
				if (keyFrames.Count == 1) constant = keyFrames[0].Property;
				keyFrames.RemoveAt(index);
			} else {
				// The new key frame takes the value shown at the cursor, whether interpolated or
				// the constant, so adding it changes nothing visible until it is edited.
				keyFrames.Add(new KeyFrame(cursor, GetProperty(cursor)));
				keyFrames.Sort(CompareFrame);
			}
			Changed(oldConstant, oldFrames);
		}

		// 変更を表示し、変更前と変更後の状態に戻すヒストリを要求する
		private void Changed(IEffectProperty oldConstant, KeyFrame[] oldFrames) {
			ShowCurrentValue();
			Invalidate();
			if (HistoryRequest != null) {
				// Restore serves both directions, with the state captured before the change and a
				// fresh copy of the current one, so later edits to the list alter neither
				// snapshot.
				HistoryRequest(this, HistoryFactory.MakeSingle(new syreMex.History.Action<IEffectProperty, KeyFrame[]>(Restore),
					new object[] { oldConstant, oldFrames }, new object[] { constant, keyFrames.ToArray() }, HistoryType.ExpressionItemType));
			}
		}

		// ヒストリから状態を戻す
		private void Restore(IEffectProperty constant, KeyFrame[] frames) {
			// Applies a snapshot without raising HistoryRequest, so undoing records no new
			// history. The frames are expected to be in sorted order, as snapshots of the sorted
			// list are.
			this.constant = constant;
			keyFrames.Clear();
			keyFrames.AddRange(frames);
			ShowCurrentValue();
			Invalidate();
		}
	}
}
