/*
 * A vertical stack holding one AnimatorTimeline per text animator, each contributing an edit
 * control and an expression control. View settings (length, position, cursor, splitter, scale) are
 * stored here and pushed to every child, and Insert applies them again to children added later.
 * Add, delete, cut, paste and load all go through the private Insert and Remove, which wire or
 * unwire child events and restack the controls. User edits raise a HistoryRequest entry holding
 * both an undo and a redo action. ProcessingText measures the string into per-character elements,
 * then passes the TextElement through the animators sorted by priority and then by list position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using syreMex.Data;
using syreMex.Expression;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex
{
	/// <summary>
	/// テキストマテリアルに追加したアニメータを並べるコントロールです。
	/// 文字列を1文字ずつ並べ、アニメータを処理順に適用したテキストを作ります
	/// </summary>
	internal class TextAnimatorCollection : UserControl, ICommonControl
	{
		/// <summary>
		/// Cast from IHost in the constructor, so a host that does not implement IExpressionHost
		/// throws there.
		/// </summary>
		private IExpressionHost host;
		private IExpressionTextMaterial material;
		private List<AnimatorTimeline> animators = new List<AnimatorTimeline>();
		/// <summary>
		/// scale starts at 1; the others stay 0 until the owner sets them.
		/// </summary>
		private int length, position, cursor, split, scale = 1, code;
		/// <summary>
		/// Static, so the same generator is shared by every collection. Codes are checked for
		/// uniqueness only against this collection's animators.
		/// </summary>
		private static readonly Random codeRandom = new Random();

		/// <summary>
		/// コントロールの高さが変わった時に発生します
		/// </summary>
		public event EventHandler HeightChanged;

		/// <summary>
		/// 履歴への追加を要求する時に発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// ホストとテキストマテリアルを指定して初期化します
		/// </summary>
		/// <param name="host">ホスト(IExpressionHost)</param>
		/// <param name="material">アニメータを持つテキストマテリアル</param>
		public TextAnimatorCollection(IHost host, IExpressionTextMaterial material)
		{
			this.host = (IExpressionHost)host;
			this.material = material;
			// Starts with no height. ReLayout grows it to the total height of the children.
			Height = 0;
		}

		#region 位置とか

		public int Length
		{
			get { return length; }
			// Each of these setters stores the value as well as pushing it to the children, so
			// that Insert can give the same value to animators added later.
			set { length = value; foreach (AnimatorTimeline a in animators) a.EditControl.Length = value; }
		}

		public int Position
		{
			get { return position; }
			set { position = value; foreach (AnimatorTimeline a in animators) a.EditControl.Position = value; }
		}

		public int CursorPoint
		{
			get { return cursor; }
			set { cursor = value; foreach (AnimatorTimeline a in animators) a.EditControl.CursorPoint = value; }
		}

		public int SplitterDistance
		{
			get { return split; }
			set
			{
				split = value;
				foreach (AnimatorTimeline a in animators)
				{
					a.EditControl.SplitterDistance = value;
					// Both controls of each animator receive the same split.
					a.ExpressionControl.SplitterDistance = value;
				}
			}
		}

		public int TimelineScale
		{
			get { return scale; }
			set { scale = value; foreach (AnimatorTimeline a in animators) a.EditControl.TimelineScale = value; }
		}

		public int TimelineCode
		{
			get { return code; }
			// Only stored here; it is not passed on to the children.
			set { code = value; }
		}

		/// <summary>
		/// 選択されたアニメータがあるかどうかを取得します
		/// </summary>
		public bool Selected
		{
			get
			{
				foreach (AnimatorTimeline a in animators)
				{
					if (a.Selected) return true;
				}
				return false;
			}
		}

		#endregion

		#region エクスプレッション

		/// <summary>
		/// アニメータを並んでいる順に取得します
		/// </summary>
		public IExpressionItem[] GetAnimator()
		{
			// Returns the animators in display order, not in processing order.
			return animators.ToArray();
		}

		/// <summary>
		/// 指定したフレームのアニメータのプロパティを読み込みます
		/// </summary>
		/// <param name="index">フレーム番号</param>
		public void PreLoadProperty(int index)
		{
			foreach (AnimatorTimeline a in animators) a.PreLoadProperty(index);
		}

		/// <summary>
		/// アニメータのエクスプレッションを実行します
		/// </summary>
		/// <param name="track">タイムラインのトラック</param>
		/// <param name="index">フレーム番号</param>
		public void Expression(ITimeline[] track, int index)
		{
			foreach (AnimatorTimeline a in animators) a.Expression(track, index);
		}

		/// <summary>
		/// Shifts every animator's keyframes by moved frames.
		/// </summary>
		public void SynchronizeKeyFrame(int moved)
		{
			foreach (AnimatorTimeline a in animators) a.EditControl.SynchronizeKeyFrame(moved);
		}

		#endregion

		/// <summary>
		/// 文字列を1文字ずつ行ごとに並べ、読み込んだプロパティでアニメータを処理順(AnimatorPriority順)に適用します
		/// </summary>
		/// <param name="source">文字列</param>
		/// <param name="font">フォント</param>
		/// <param name="color">文字の色</param>
		/// <param name="anchor">スケールと回転の中心の範囲 0:文字 1:行 2:全体</param>
		/// <returns>アニメータを適用したテキスト</returns>
		public TextElement ProcessingText(string source, Font font, Color color, int anchor)
		{
			List<CharacterElement> chars = new List<CharacterElement>();
			// The 1×1 bitmap exists only to provide a Graphics for measuring text.
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
			using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				// GenericTypographic removes the extra padding. MeasureTrailingSpaces makes a
				// space measure its real advance instead of zero width.
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				float height = font.GetHeight(g);
				// Splits on CRLF and LF. StringSplitOptions.None keeps empty lines, so a blank
				// line still moves the next line down. An empty source gives one empty line and no
				// characters.
				string[] lines = source.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
				for (int i = 0; i < lines.Length; i++)
				{
					float x = 0f;
					// Text elements keep surrogate pairs and combining sequences together as one
					// character.
					TextElementEnumerator e = StringInfo.GetTextElementEnumerator(lines[i]);
					while (e.MoveNext())
					{
						string c = e.GetTextElement();
						float width = g.MeasureString(c, font, PointF.Empty, format).Width;
						chars.Add(new CharacterElement(c, i, new PointF(x, i * height), new SizeF(width, height), color));
						x += width;
					}
				}
			}
			TextElement text = new TextElement(font, anchor, chars.ToArray());
			// A copy is sorted, so the display order in animators is not changed.
			List<AnimatorTimeline> order = new List<AnimatorTimeline>(animators);
			// 同じ処理順なら並んでいる順
			order.Sort(delegate(AnimatorTimeline x, AnimatorTimeline y)
			{
				int c = x.Animator.AnimatorPriority.CompareTo(y.Animator.AnimatorPriority);
				// Ties are broken by Turn, which ReLayout sets to the list index. This makes the
				// order deterministic, since List.Sort is not stable.
				return c != 0 ? c : x.Turn.CompareTo(y.Turn);
			});
			// Each animator receives the previous animator's output.
			foreach (AnimatorTimeline a in order) text = a.ProcessingText(text);
			return text;
		}

		#region 追加・削除・コピー

		/// <summary>
		/// アニメータを最後に追加します
		/// </summary>
		/// <param name="animator">アニメータ</param>
		public void Add(ITextAnimator animator)
		{
			// The animator is initialized with the host before it is wrapped.
			animator.Initialize(host);
			AnimatorTimeline[] added = new AnimatorTimeline[] { new AnimatorTimeline(animator, NewCode(), host, material) };
			Insert(added);
			// The first action undoes and the second redoes, both using the same array. Insert
			// always appends, so redo puts the animator back at the end.
			OnHistoryRequest(HistoryFactory.MakeDual(new Action<AnimatorTimeline[]>(Remove), new Action<AnimatorTimeline[]>(Insert),
				new object[] { added }, new object[] { added }, HistoryType.TextMaterialData));
		}

		/// <summary>
		/// 選択されたアニメータを削除します
		/// </summary>
		public void DeleteAnimator()
		{
			AnimatorTimeline[] removed = SelectedAnimators();
			// With nothing selected, nothing is removed and no history entry is made.
			if (removed.Length == 0) return;
			Remove(removed);
			OnHistoryRequest(HistoryFactory.MakeDual(new Action<AnimatorTimeline[]>(Insert), new Action<AnimatorTimeline[]>(Remove),
				new object[] { removed }, new object[] { removed }, HistoryType.TextMaterialData));
		}

		/// <summary>
		/// 選択されたアニメータをコピーして削除します
		/// </summary>
		public CopyData CutAnimator()
		{
			CopyData data = CopyAnimator();
			// Copying must happen first: after deletion the selected animators are no longer in
			// the list.
			DeleteAnimator();
			return data;
		}

		/// <summary>
		/// 選択されたアニメータをコピーします
		/// </summary>
		public CopyData CopyAnimator()
		{
			AnimatorTimeline[] selected = SelectedAnimators();
			CopyData data = new CopyData();
			// With no selection this returns a CopyData with no serialized data and no type.
			if (selected.Length == 0) return data;
			AnimatorCopyData[] copies = new AnimatorCopyData[selected.Length];
			for (int i = 0; i < selected.Length; i++)
			{
				copies[i] = new AnimatorCopyData();
				copies[i].Data = selected[i].SaveAnimator();
				copies[i].Interface = selected[i].Animator.GetType();
			}
			data.SerializedData = copies;
			// The first copy's type stands for the whole set.
			data.Interfase = copies[0].Interface;
			data.Host = host;
			return data;
		}

		/// <summary>
		/// コピーしたアニメータを最後に追加します
		/// </summary>
		/// <param name="data">CopyAnimator()又はCutAnimator()のデータ</param>
		public void PasteAnimator(CopyData data)
		{
			// Expects the AnimatorCopyData array made by CopyAnimator; any other array type fails
			// the cast.
			AnimatorCopyData[] copies = (AnimatorCopyData[])data.SerializedData;
			AnimatorTimeline[] added = new AnimatorTimeline[copies.Length];
			for (int i = 0; i < copies.Length; i++)
			{
				// Each animator is rebuilt from its saved type through its parameterless
				// constructor and gets a fresh code from NewCode.
				ITextAnimator animator = (ITextAnimator)Activator.CreateInstance(copies[i].Interface);
				animator.Initialize(host);
				added[i] = new AnimatorTimeline(animator, NewCode(), host, material);
				added[i].LoadAnimator(copies[i].Data);
			}
			Insert(added);
			OnHistoryRequest(HistoryFactory.MakeDual(new Action<AnimatorTimeline[]>(Remove), new Action<AnimatorTimeline[]>(Insert),
				new object[] { added }, new object[] { added }, HistoryType.TextMaterialData));
		}

		/// <summary>
		/// すべてのアニメータを選択します
		/// </summary>
		public void SelectAll()
		{
			foreach (AnimatorTimeline a in animators) a.Selected = true;
		}

		/// <summary>
		/// すべてのアニメータの選択を解除します
		/// </summary>
		public void Deactivate()
		{
			foreach (AnimatorTimeline a in animators) a.Selected = false;
		}

		#endregion

		#region 保存

		/// <summary>
		/// 保存するアニメータのデータを並んでいる順に取得します
		/// </summary>
		public TextAnimatorData[] SaveAnimator()
		{
			TextAnimatorData[] data = new TextAnimatorData[animators.Count];
			for (int i = 0; i < data.Length; i++) data[i] = animators[i].SaveAnimator();
			return data;
		}

		/// <summary>
		/// 保存したアニメータを読み込みます。今あるアニメータは削除されます
		/// </summary>
		/// <param name="data">SaveAnimator()のデータ</param>
		public void LoadAnimator(TextAnimatorData[] data)
		{
			// Existing animators are removed without any history entry. The loaded ones keep their
			// saved codes rather than getting new ones.
			Remove(animators.ToArray());
			AnimatorTimeline[] loaded = new AnimatorTimeline[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				// The saved AnimatorName must resolve through Type.GetType for an instance to be
				// created.
				ITextAnimator animator = (ITextAnimator)Activator.CreateInstance(Type.GetType(data[i].AnimatorName));
				animator.Initialize(host);
				loaded[i] = new AnimatorTimeline(animator, data[i].AnimatorCode, host, material);
				loaded[i].LoadAnimator(data[i]);
			}
			Insert(loaded);
		}

		#endregion

		// 重ならないアニメータのコード
		private int NewCode()
		{
			// Draws random codes until one is not used by any animator in this collection.
			while (true)
			{
				int c = codeRandom.Next();
				bool used = false;
				foreach (AnimatorTimeline a in animators) used |= a.ItemCode == c;
				if (!used) return c;
			}
		}

		private AnimatorTimeline[] SelectedAnimators()
		{
			List<AnimatorTimeline> list = new List<AnimatorTimeline>();
			foreach (AnimatorTimeline a in animators)
			{
				if (a.Selected) list.Add(a);
			}
			return list.ToArray();
		}

		// アニメータを最後に並べる
		private void Insert(AnimatorTimeline[] items)
		{
			foreach (AnimatorTimeline a in items)
			{
				// New animators start deselected and take the collection's current view settings,
				// so they line up with their siblings.
				a.Selected = false;
				a.EditControl.Length = length;
				a.EditControl.Position = position;
				a.EditControl.CursorPoint = cursor;
				a.EditControl.SplitterDistance = split;
				a.EditControl.TimelineScale = scale;
				a.ExpressionControl.SplitterDistance = split;
				// Remove unsubscribes with new delegates for the same methods. This works because
				// delegates compare equal when their target and method match.
				a.EditControl.HistoryRequest += new EventHandler<HistoryEventArgs>(child_HistoryRequest);
				a.ExpressionControl.HistoryRequest += new EventHandler<HistoryEventArgs>(child_HistoryRequest);
				a.EditControl.ExtendMenu += new EventHandler(child_ExtendMenu);
				a.ExpressionControl.ExtendMenu += new EventHandler(child_ExtendMenu);
				a.EditControl.Enter += new EventHandler(child_Enter);
				// Appended at the end; ReLayout then sets Turn to the new index.
				animators.Add(a);
				Controls.Add(a.EditControl);
				Controls.Add(a.ExpressionControl);
			}
			ReLayout();
		}

		private void Remove(AnimatorTimeline[] items)
		{
			foreach (AnimatorTimeline a in items)
			{
				a.EditControl.HistoryRequest -= new EventHandler<HistoryEventArgs>(child_HistoryRequest);
				a.ExpressionControl.HistoryRequest -= new EventHandler<HistoryEventArgs>(child_HistoryRequest);
				a.EditControl.ExtendMenu -= new EventHandler(child_ExtendMenu);
				a.ExpressionControl.ExtendMenu -= new EventHandler(child_ExtendMenu);
				a.EditControl.Enter -= new EventHandler(child_Enter);
				animators.Remove(a);
				Controls.Remove(a.EditControl);
				Controls.Remove(a.ExpressionControl);
			}
			ReLayout();
		}

		// アニメータのコントロールを縦に並べ、順番と高さを更新する
		private void ReLayout()
		{
			SuspendLayout();
			int top = 0;
			for (int i = 0; i < animators.Count; i++)
			{
				// Turn is kept equal to the list index and serves as the tie-break in
				// ProcessingText.
				animators[i].Turn = i;
				Control[] c = new Control[] { animators[i].EditControl, animators[i].ExpressionControl };
				for (int j = 0; j < c.Length; j++)
				{
					// Each control spans the full client width and is anchored left, top and
					// right, so its width follows later resizes.
					c[j].SetBounds(0, top, ClientSize.Width, c[j].Height);
					c[j].Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
					top += c[j].Height;
				}
			}
			ResumeLayout();
			// HeightChanged is raised only when the total height actually changes.
			if (Height != top)
			{
				Height = top;
				if (HeightChanged != null) HeightChanged(this, EventArgs.Empty);
			}
		}

		private void OnHistoryRequest(HistoryEventArgs e)
		{
			if (HistoryRequest != null) HistoryRequest(this, e);
		}

		private void child_HistoryRequest(object sender, HistoryEventArgs e)
		{
			// The child's sender is forwarded unchanged.
			if (HistoryRequest != null) HistoryRequest(sender, e);
		}

		private void child_ExtendMenu(object sender, EventArgs e)
		{
			// A child's ExtendMenu event triggers restacking, since child heights may have
			// changed.
			ReLayout();
		}

		// 編集し始めたアニメータだけを選択する
		private void child_Enter(object sender, EventArgs e)
		{
			// Entering one edit control makes that animator the only one selected.
			foreach (AnimatorTimeline a in animators) a.Selected = a.EditControl == sender;
		}
	}
}
