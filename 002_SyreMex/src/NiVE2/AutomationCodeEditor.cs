/*
 * Dialog that edits automation code in four tabs and compiles it. SetCode fills the text boxes and
 * GetCode reads them back. The run button splices the text into the template's marker comments,
 * compiles it against fixed references plus the user's lines, and checks the types unless that
 * check is turned off. It then stores the assembly and type name and closes with OK. If any step
 * throws, the message is shown and the dialog stays open, so callers should read Assembly and
 * AssemblyName only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NiVE2.CodeDom;

namespace NiVE2
{
    /// <summary>
    /// オートメーションのコードを編集し、OK でコンパイルするダイアログ
    /// </summary>
    /// <remarks>
    /// コードは <see cref="AutomationCode.AutomationTemplate"/> に埋め込んでコンパイルします。
    /// コンパイルエラーか信頼済みでない型があるときは、そのメッセージを表示して閉じません。
    /// </remarks>
    class AutomationCodeEditor : Form
    {
        private TabControl tabControl1;
        private TextBox mainCode;
        private TextBox methodCode;
        private TextBox usingNamespace;
        private TextBox reference;
        private TextBox errorBox;
        private Button button1;
        private Button button2;

        /// <summary>
        /// Both stay null until a compile succeeds; a later failed attempt leaves the earlier
        /// values as they were.
        /// </summary>
        private Assembly assembly;
        private string assemblyName;

        public AutomationCodeEditor()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.errorBox = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            this.mainCode = AddPage("メイン");
            this.methodCode = AddPage("メソッド・フィールド");
            this.usingNamespace = AddPage("名前空間");
            this.reference = AddPage("参照アセンブリ");
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Location = new Point(12, 12);
            this.tabControl1.Size = new Size(520, 280);
            this.errorBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.errorBox.ForeColor = System.Drawing.Color.Red;
            this.errorBox.Location = new Point(12, 296);
            this.errorBox.Multiline = true;
            this.errorBox.Name = "errorBox";
            this.errorBox.ReadOnly = true;
            this.errorBox.ScrollBars = ScrollBars.Vertical;
            this.errorBox.Size = new Size(520, 48);
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.Location = new Point(376, 350);
            this.button1.Size = new Size(75, 23);
            this.button1.Name = "button1";
            this.button1.Text = "実行";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(457, 350);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 385);
            this.Controls.AddRange(new Control[] { this.tabControl1, this.errorBox, this.button1, this.button2 });
            this.MinimizeBox = false;
            this.Name = "AutomationCodeEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "オートメーション";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each page holds one text box filling the page. AcceptsTab makes Tab insert a tab
        /// character instead of moving focus. The order of the AddPage calls sets the tab order.
        /// </summary>
        private TextBox AddPage(string text)
        {
            TabPage page = new TabPage(text);
            TextBox box = new TextBox();
            box.AcceptsReturn = true;
            box.AcceptsTab = true;
            box.Dock = DockStyle.Fill;
            box.Font = new Font(FontFamily.GenericMonospace, 9F);
            box.Multiline = true;
            box.ScrollBars = ScrollBars.Both;
            box.WordWrap = false;
            page.Controls.Add(box);
            tabControl1.TabPages.Add(page);
            return box;
        }

        /// <summary>
        /// コンパイルしたアセンブリを取得します
        /// </summary>
        public Assembly Assembly
        {
            get { return assembly; }
        }

        /// <summary>
        /// コンパイルしたアセンブリの、オートメーションのクラスの名前を取得します
        /// </summary>
        public string AssemblyName
        {
            get { return assemblyName; }
        }

        /// <summary>
        /// 編集するコードを設定します
        /// </summary>
        /// <param name="code">コード (null の場合は空)</param>
        public void SetCode(AutomationCode code)
        {
            // A null code is replaced by a new AutomationCode, so the boxes show its default
            // texts.
            if (code == null)
            {
                code = new AutomationCode();
            }
            mainCode.Text = code.MainCode;
            methodCode.Text = code.MethodCode;
            usingNamespace.Text = code.UsingNamespace;
            reference.Text = code.Reference;
        }

        /// <summary>
        /// 編集したコードを取得します
        /// </summary>
        public AutomationCode GetCode()
        {
            AutomationCode code = new AutomationCode();
            code.MainCode = mainCode.Text;
            code.MethodCode = methodCode.Text;
            code.UsingNamespace = usingNamespace.Text;
            code.Reference = reference.Text;
            return code;
        }

        /// <summary>
        /// Splits on CR and LF and drops empty entries, so "A\r\n\r\nB" yields just "A" and "B";
        /// lines of only spaces are kept.
        /// </summary>
        private static string[] Lines(string text)
        {
            return text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The same ns goes into the source and into assemblyName, so the type name looked up
            // later matches the compiled namespace.
            string ns = AssemblyGenerator.GenerateName();
            string usings = "";
            foreach (string line in Lines(usingNamespace.Text))
            {
                // The line " System.IO; " becomes "System.IO" after Trim and TrimEnd, and is
                // written as "using System.IO;".
                usings += "using " + line.Trim().TrimEnd(';') + ";\r\n";
            }
            // Replace swaps every occurrence of each marker; the main and method code go in
            // exactly as typed.
            string source = AutomationCode.AutomationTemplate
                .Replace("/*Area:Using*/", usings)
                .Replace("/*Area:Namespace*/", ns)
                .Replace("/*Area:MainMethod*/", mainCode.Text)
                .Replace("/*Area:Method,Field*/", methodCode.Text);
            // This program's own assembly path is referenced so automation code can use its types.
            List<string> references = new List<string>(new string[] {
                "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", typeof(AutomationCodeEditor).Assembly.Location });
            // User reference lines are added as typed, without trimming.
            references.AddRange(Lines(reference.Text));
            try
            {
                Assembly compiled = AssemblyGenerator.Compile(source, references.ToArray());
                // The type check is skipped entirely while Project.SkipAssemblyCheck is true.
                if (!Project.SkipAssemblyCheck)
                {
                    AssemblyGenerator.CheckType(compiled);
                }
                assembly = compiled;
                // Full type name built from the ns placed in the source, e.g.
                // "NiVE2.<ns>.AutomationTemplate".
                assemblyName = "NiVE2." + ns + ".AutomationTemplate";
                // Setting DialogResult closes a modal dialog with OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Shows the compile or check message in red; the dialog stays open for correction.
                errorBox.Text = ex.Message;
            }
        }
    }
}
