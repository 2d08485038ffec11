/*
 * Edits an expression's C# source in four parts (main body, methods and fields, namespaces,
 * references). Each part is kept in the parts array, and the combo box picks which one the single
 * text box shows. A part is committed when the text box loses focus or a snippet is inserted. A
 * change recompiles all parts into a generated class implementing IExpression and raises
 * HistoryRequest with ChangeCode as the undo and redo action. Expression then runs the compiled
 * instance against an item for one frame. Clicking the header toggles between a collapsed strip
 * and an expanded view, with the code area to the right of SplitterDistance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using syreMex.Expression;
using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex {
	/// <summary>
	/// エクスプレッションのコードを編集するコントロールです。
	/// 編集が確定するたびにコードをコンパイルしてエラーを表示し、コンパイルしたエクスプレッションでアイテムのプロパティを書き換えます
	/// </summary>
	internal class ExpressionEditControl : UserControl, IExtendEvent {
		/// <summary>
		/// Collapsed height; the expanded height adds CodeHeight, giving 17 + 100 = 117.
		/// </summary>
		private const int HeaderHeight = 17;
		private const int CodeHeight = 100;
		// コードの部分: メイン、メソッド・フィールド、名前空間、参照
		private const int Main = 0, Method = 1, UsingNamespace = 2, Reference = 3;

		private IHost host;
		private Label header;
		private ComboBox partBox;
		private Label errorLabel;
		private TextBox codeBox;
		/// <summary>
		/// Indexed by Main, Method, UsingNamespace and Reference; this order matches the combo box
		/// items, so SelectedIndex picks the right part.
		/// </summary>
		private string[] parts = new string[] { "", "", "", "" };
		/// <summary>
		/// Compiled instance. It is null when Main and Method are both blank, when compilation
		/// failed, or after a run threw, and then Expression does nothing.
		/// </summary>
		private IExpression expression;
		/// <summary>
		/// Width of the left column holding the header, combo box and error label; the code box
		/// takes the rest.
		/// </summary>
		private int split = 240;
		private bool extended = false;

		/// <summary>
		/// コードが変更され、ヒストリの追加を要求するときに発生します
		/// </summary>
		public event EventHandler<HistoryEventArgs> HistoryRequest;

		/// <summary>
		/// 表示が展開又は折りたたまれた時に発生します
		/// </summary>
		public event EventHandler ExtendMenu;

		/// <summary>
		/// ホストを指定してコントロールを初期化します
		/// </summary>
		/// <param name="host">エクスプレッションに渡すホスト</param>
		public ExpressionEditControl(IHost host) {
			this.host = host;
			SuspendLayout();
			header = new Label();
			header.TextAlign = ContentAlignment.MiddleLeft;
			header.Click += new EventHandler(header_Click);
			partBox = new ComboBox();
			partBox.DropDownStyle = ComboBoxStyle.DropDownList;
			partBox.Items.AddRange(new object[] { "メイン", "メソッド・フィールド", "名前空間(usingなし、改行区切り)", "参照(改行区切り)" });
			partBox.SelectedIndex = Main;
			partBox.SelectedIndexChanged += new EventHandler(partBox_SelectedIndexChanged);
			errorLabel = new Label();
			errorLabel.ForeColor = Color.Red;
			codeBox = new TextBox();
			codeBox.Multiline = true;
			codeBox.AcceptsTab = true;
			codeBox.ScrollBars = ScrollBars.Both;
			codeBox.WordWrap = false;
			codeBox.Font = new Font(FontFamily.GenericMonospace, 9f);
			codeBox.Leave += new EventHandler(codeBox_Leave);
			// Runs after codeBox exists because the method clears codeBox.ContextMenu; a null
			// result leaves the box without a snippet menu.
			codeBox.ContextMenuStrip = CreateSnippetMenu();
			Controls.Add(header);
			Controls.Add(partBox);
			Controls.Add(errorLabel);
			Controls.Add(codeBox);
			// Starts collapsed at header height; header_Click switches to the expanded height.
			Size = new Size(400, HeaderHeight);
			ShowHeader();
			ResumeLayout(false);
		}

		/// <summary>
		/// コード部分が始まる横位置を取得又は設定します
		/// </summary>
		public int SplitterDistance {
			get { return split; }
			set { split = value; PerformLayout(); }
		}

		/// <summary>
		/// エクスプレッションを実行し、アイテムのプロパティ配列を書き換えます
		/// </summary>
		/// <param name="track">タイムラインのトラック</param>
		/// <param name="item">エクスプレッションを持つアイテム</param>
		/// <param name="index">フレーム番号</param>
		/// <exception cref="ExpressionException">エクスプレッションの実行中に例外が発生したとき。以後このエクスプレッションはコードが変わるまで実行しません</exception>
		public void Expression(ITimeline[] track, IExpressionItem item, int index) {
			// Returns silently when nothing is compiled, so an empty or broken expression leaves
			// the item's properties as they are.
			if (expression == null) return;
			try {
				// A new ExpressionProperty is built on each call from the item, frame index,
				// tracks and host.
				expression.Initialize(new ExpressionProperty(item.ItemName, item.ItemCode, index, track, host, item.Properties, item));
				expression.Expression();
			} catch (Exception e) {
				// Dropping the instance stops later frames from running the failing code until a
				// commit or load recompiles it.
				expression = null;
				errorLabel.Text = e.Message;
				ShowHeader();
				throw new ExpressionException(e);
			}
		}

		/// <summary>
		/// 保存するコードを取得します
		/// </summary>
		public ExpressionData SaveExpression() {
			return new ExpressionData(parts[Main], parts[Method], parts[UsingNamespace], parts[Reference]);
		}

		/// <summary>
		/// 読み込んだコードを設定してコンパイルします
		/// </summary>
		/// <param name="data">コード</param>
		public void LoadExpression(ExpressionData data) {
			parts = new string[] { data.Main, data.Method, data.UsingNamespace, data.Reference };
			// Shows whichever part is selected now, not necessarily Main.
			codeBox.Text = parts[partBox.SelectedIndex];
			Compile();
		}

		/// <summary>
		/// メインのコードのカーソル位置にコードを挿入します
		/// </summary>
		/// <param name="code">挿入するコード</param>
		public void AddExpressionCode(string code) {
			// The selection change below replaces the box text with Main, so pending edits in
			// another part are committed first.
			if (partBox.SelectedIndex != Main) {
				CommitCode();
				partBox.SelectedIndex = Main;
			}
			// Replaces the current selection, or inserts at the caret when nothing is selected.
			codeBox.SelectedText = code;
			CommitCode();
		}

		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			// Clamps the split to 0..Width-20: split 240 gives 240 at Width 400, 180 at Width 200,
			// and 0 at Width 10.
			int left = Math.Max(0, Math.Min(split, Width - 20));
			header.SetBounds(0, 0, left, HeaderHeight);
			partBox.SetBounds(0, HeaderHeight, left, partBox.Height);
			errorLabel.SetBounds(0, partBox.Bottom, left, Math.Max(0, Height - partBox.Bottom));
			codeBox.SetBounds(left, 0, Width - left, Height);
		}

		// 表示中の部分のコードの編集を確定し、変わっていればコンパイルしてヒストリを要求する
		private void CommitCode() {
			int part = partBox.SelectedIndex;
			string old = parts[part];
			string code = codeBox.Text;
			// Unchanged text neither recompiles nor adds history.
			if (code == old) return;
			ChangeCode(part, code);
			if (HistoryRequest != null) {
				// Undo calls ChangeCode(part, old) and redo calls ChangeCode(part, code), so each
				// step recompiles and updates the box only if that part is displayed.
				HistoryRequest(this, HistoryFactory.MakeSingle(new syreMex.History.Action<int, string>(ChangeCode),
					new object[] { part, old }, new object[] { part, code }, HistoryType.ExpressionChange));
			}
		}

		// コードの部分を書き換えてコンパイルする
		private void ChangeCode(int part, string code) {
			parts[part] = code;
			// Only the displayed part is written to the box; other parts change in the array
			// alone.
			if (partBox.SelectedIndex == part) codeBox.Text = code;
			Compile();
		}

		// コードからIExpressionを実装したクラスを作ってコンパイルし、インスタンスを生成する
		private void Compile() {
			expression = null;
			errorLabel.Text = "";
			// Namespace and reference parts alone are not compiled; with no main or method code
			// the expression stays null and the error text is cleared.
			if (parts[Main].Trim().Length == 0 && parts[Method].Trim().Length == 0) {
				ShowHeader();
				return;
			}
			// The generated name is used both as the class name and as the DLL file name, and
			// GetObject receives it to create the instance.
			string name = CodeDom.GenerateName();
			StringBuilder source = new StringBuilder();
			source.AppendLine("using System;");
			source.AppendLine("using System.Collections.Generic;");
			source.AppendLine("using System.Drawing;");
			source.AppendLine("using syreMex.Expression;");
			source.AppendLine("using syreMex.Plugin.Interface;");
			source.AppendLine("using syreMex.Plugin.Property;");
			source.AppendLine("using syreMex.Plugin.Utils;");
			foreach (string line in Lines(parts[UsingNamespace])) source.AppendLine("using " + line + ";");
			source.AppendLine("public class " + name + " : IExpression {");
			source.AppendLine("private ExpressionProperty property;");
			source.AppendLine("private List<IEffectProperty> monitor = new List<IEffectProperty>();");
			source.AppendLine("public ExpressionProperty Property { get { return property; } }");
			source.AppendLine("public List<IEffectProperty> MonitorProperty { get { return monitor; } }");
			source.AppendLine("public void Initialize(ExpressionProperty property) { this.property = property; }");
			source.AppendLine("public void Expression() {");
			// Main code becomes the body of Expression(), while Method code sits at class level,
			// so methods and fields can be declared there.
			source.AppendLine(parts[Main]);
			source.AppendLine("}");
			source.AppendLine(parts[Method]);
			source.AppendLine("}");
			string[] given = Lines(parts[Reference]);
			// The three fixed references come first, then each non-blank line of the reference
			// part; two given lines make five entries.
			string[] references = new string[given.Length + 3];
			references[0] = "System.dll";
			references[1] = "System.Drawing.dll";
			references[2] = typeof(IExpression).Assembly.Location;
			given.CopyTo(references, 3);
			string dir = CodeDom.GetAssemblyPath();
			Directory.CreateDirectory(dir);
			ExpressionAssembly assembly = CodeDom.Compile(source.ToString(), Path.Combine(dir, name + ".dll"), references, true);
			if (CodeDom.ErrorCheck(assembly)) {
				errorLabel.Text = CodeDom.GetError(assembly);
			} else {
				expression = (IExpression)CodeDom.GetObject(assembly, name);
			}
			// Refreshes the header so its error marker matches errorLabel.
			ShowHeader();
		}

		// 改行区切りの空でない行
		private static string[] Lines(string text) {
			// Splits on CRLF or LF, then trims and drops blank lines, so " System.Xml \r\n  \nfoo"
			// yields "System.Xml" and "foo".
			string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			List<string> list = new List<string>();
			for (int i = 0; i < lines.Length; i++) {
				if (lines[i].Trim().Length > 0) list.Add(lines[i].Trim());
			}
			return list.ToArray();
		}

		// ホストのスニペットをカテゴリごとに並べたメニュー
		private ContextMenuStrip CreateSnippetMenu() {
			InternalIHost internalHost = host as InternalIHost;
			// Returns null when the host is not an InternalIHost or has no snippets.
			if (internalHost == null || internalHost.SnippetElements == null || internalHost.SnippetElements.Length == 0) return null;
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (SnippetElement snippet in internalHost.SnippetElements) {
				ToolStripItemCollection items = menu.Items;
				if (snippet.SnippetCategory.Length > 0) {
					// Categories are found by Name, which is set to the category text, so snippets
					// with the same category share one submenu; an empty category puts the snippet
					// at top level.
					ToolStripItem[] found = items.Find(snippet.SnippetCategory, false);
					ToolStripMenuItem category = found.Length > 0 ? (ToolStripMenuItem)found[0] : null;
					if (category == null) {
						category = new ToolStripMenuItem(snippet.SnippetCategory);
						category.Name = snippet.SnippetCategory;
						items.Add(category);
					}
					items = category.DropDownItems;
				}
				ToolStripMenuItem item = new ToolStripMenuItem(snippet.SnippetName);
				// The snippet code rides in Tag, and snippet_Click inserts it into Main.
				item.Tag = snippet.SnippetCode;
				item.Click += new EventHandler(snippet_Click);
				items.Add(item);
			}
			codeBox.ContextMenu = null; // Mono: TextBox が持つ既定の編集メニューは ContextMenuStrip より先に出るので外す
			return menu;
		}

		private void ShowHeader() {
			// The error marker depends on errorLabel.Text, so this must run after that text
			// changes.
			header.Text = (extended ? "▼ " : "▶ ") + "エクスプレッション" + (errorLabel.Text.Length > 0 ? " (エラー)" : "");
		}

		private void header_Click(object sender, EventArgs e) {
			extended = !extended;
			ShowHeader();
			Height = extended ? HeaderHeight + CodeHeight : HeaderHeight;
			// Raised after Height changes, so listeners see the new size.
			if (ExtendMenu != null) ExtendMenu(this, EventArgs.Empty);
		}

		private void partBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Switching parts only loads text; it does not commit what the box held.
			codeBox.Text = parts[partBox.SelectedIndex];
		}

		private void codeBox_Leave(object sender, EventArgs e) {
			CommitCode();
		}

		private void snippet_Click(object sender, EventArgs e) {
			AddExpressionCode((string)((ToolStripMenuItem)sender).Tag);
		}
	}
}
