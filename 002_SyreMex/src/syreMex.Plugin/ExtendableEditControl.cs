/*
 * Groups property edit controls under a clickable header label. Clicking the header switches the
 * height between the header alone and the header plus the summed heights of the children. Timeline
 * settings are stored here and pushed to every child each time they are set, and AddControl copies
 * the current values into a new child so that later additions start in sync. History requests from
 * children are raised again by this control, and ExtendMenu tells the owner that the height
 * changed after a toggle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex.Plugin {
	/// <summary>
	/// 複数のプロパティ編集コントロールをまとめ、見出しのクリックで開閉するコントロールです。
	/// タイムラインの位置などはまとめたコントロールすべてに伝え、それらのヒストリの要求を中継します
	/// </summary>
	public class ExtendableEditControl : UserControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
		/// <summary>
		/// Header height in pixels. It is also the top offset of the first child and the height of
		/// the control while collapsed.
		/// </summary>
		private const int HeaderHeight = 20;

		private Label header;
		private List<IPropertyEditControl> controls = new List<IPropertyEditControl>();
		private string name = "";
		private bool extended = false;
		/// <summary>
		/// scale starts at 1 and the others start at 0. AddControl hands these stored values to
		/// each child added later.
		/// </summary>
		private int length, position, cursor, split, scale = 1;

		/// <summary>
		/// まとめたコントロールがヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 開閉して高さが変わったときに発生します
		/// </summary>
		public event EventHandler ExtendMenu;

		/// <summary>
		/// ExtendableEditControlを初期化します
		/// </summary>
		public ExtendableEditControl() {
			header = new Label();
			header.Dock = DockStyle.Top;
			header.Height = HeaderHeight;
			header.TextAlign = ContentAlignment.MiddleLeft;
			header.Click += new EventHandler(header_Click);
			Controls.Add(header);
			Height = HeaderHeight;
			ShowHeader();
		}

		/// <summary>
		/// 見出しに表示する名前を取得又は設定します
		/// </summary>
		public string PropertyName {
			get { return name; }
			set { name = value; ShowHeader(); }
		}

		/// <summary>
		/// タイムラインの長さ(フレーム数)を取得又は設定します
		/// </summary>
		public int Length {
			get { return length; }
			set { length = value; for (int i = 0; i < controls.Count; i++) controls[i].Length = value; }
		}

		/// <summary>
		/// タイムラインの表示を始めるフレームを取得又は設定します
		/// </summary>
		public int Position {
			get { return position; }
			set { position = value; for (int i = 0; i < controls.Count; i++) controls[i].Position = value; }
		}

		/// <summary>
		/// カーソルのあるフレームを取得又は設定します
		/// </summary>
		public int CursorPoint {
			get { return cursor; }
			set { cursor = value; for (int i = 0; i < controls.Count; i++) controls[i].CursorPoint = value; }
		}

		/// <summary>
		/// タイムライン部分が始まる横位置を取得又は設定します
		/// </summary>
		public int SplitterDistance {
			get { return split; }
			set { split = value; for (int i = 0; i < controls.Count; i++) controls[i].SplitterDistance = value; }
		}

		/// <summary>
		/// タイムラインの1目盛りのフレーム数を取得又は設定します
		/// </summary>
		public int TimelineScale {
			get { return scale; }
			set {
				scale = value;
				for (int i = 0; i < controls.Count; i++) {
					// Only children that implement IScalingTimeline receive the scale; the others
					// are skipped.
					if (controls[i] is IScalingTimeline) ((IScalingTimeline)controls[i]).TimelineScale = value;
				}
			}
		}

		/// <summary>
		/// トラックの移動にあわせて動かすキーフレームを持つコントロールがあるかどうかを取得します
		/// </summary>
		public bool Synchronize {
			get {
				for (int i = 0; i < controls.Count; i++) {
					// Returns true as soon as one child both implements the interface and reports
					// Synchronize. With no children it returns false.
					if (controls[i] is ISynchronizeKeyFrame && ((ISynchronizeKeyFrame)controls[i]).Synchronize) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// まとめたコントロールのキーフレームを指定したフレーム数だけ動かします
		/// </summary>
		/// <param name="moved">動かすフレーム数</param>
		public void SynchronizeKeyFrame(int moved) {
			for (int i = 0; i < controls.Count; i++) {
				ISynchronizeKeyFrame sync = controls[i] as ISynchronizeKeyFrame;
				// Children that report Synchronize as false are not moved, which matches the check
				// in Synchronize.
				if (sync != null && sync.Synchronize) sync.SynchronizeKeyFrame(moved);
			}
		}

		/// <summary>
		/// プロパティ編集コントロールを見出しの下に追加します
		/// </summary>
		/// <param name="control">プロパティ編集コントロール</param>
		public virtual void AddControl(IPropertyEditControl control) {
			control.HistoryRequest += new EventHandler<HistoryEventArgs>(control_HistoryRequest);
			control.Length = length;
			control.Position = position;
			control.CursorPoint = cursor;
			control.SplitterDistance = split;
			if (control is IScalingTimeline) ((IScalingTimeline)control).TimelineScale = scale;
			Control c = (Control)control;
			// Stacks the new child directly below the existing ones. ContentHeight is read before
			// the child joins the list, so with children of 30 and 40 pixels the new one is placed
			// at y = 20 + 70 = 90.
			c.SetBounds(0, HeaderHeight + ContentHeight, ClientSize.Width, c.Height);
			c.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			controls.Add(control);
			Controls.Add(c);
			// While collapsed, the height stays at HeaderHeight, so the new child lies outside the
			// visible height until the control is expanded.
			if (extended) Height = HeaderHeight + ContentHeight;
		}

		// まとめたコントロールの高さの合計
		private int ContentHeight {
			get {
				int height = 0;
				// Heights are read each time, so a child resized after it was added changes the
				// expanded height at the next toggle or AddControl.
				for (int i = 0; i < controls.Count; i++) height += ((Control)controls[i]).Height;
				return height;
			}
		}

		private void ShowHeader() {
			header.Text = (extended ? "▼ " : "▶ ") + name;
		}

		private void header_Click(object sender, EventArgs e) {
			extended = !extended;
			ShowHeader();
			// Recomputes the height on every toggle instead of caching it, which picks up children
			// added or resized while collapsed.
			Height = extended ? HeaderHeight + ContentHeight : HeaderHeight;
			if (ExtendMenu != null) ExtendMenu(this, EventArgs.Empty);
		}

		private void control_HistoryRequest(object sender, HistoryEventArgs e) {
			// Passes the original child as sender rather than this control, so handlers can tell
			// which child raised the request.
			if (HistoryRequest != null) HistoryRequest(sender, e);
		}
	}
}
