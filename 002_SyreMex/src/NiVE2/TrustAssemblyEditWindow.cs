/*
 * Edits a private copy of AssemblyGenerator.TrustAssemblies and writes it back only when the OK
 * button is clicked, so cancelling or closing leaves the shared list untouched. The Add and Remove
 * buttons change only the copy, and each change redraws the ListView through RefreshList.
 * RefreshList adds rows in list order, so a row index always equals its index in the copy, and the
 * remove handler depends on that. Adding reads the identity of the chosen assembly file and skips
 * entries already present.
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
    /// エクスプレッションとオートメーションのコードが型を使ってよいアセンブリ (信頼済みアセンブリ) の一覧を編集するダイアログ
    /// </summary>
    /// <remarks>
    /// OK で閉じたときに <see cref="AssemblyGenerator.TrustAssemblies"/> を書き換えます。
    /// </remarks>
    class TrustAssemblyEditWindow : Form
    {
        private ListView listView1;
        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;

        /// <summary>
        /// Working copy of the trusted assemblies. Row i of listView1 shows list[i].
        /// </summary>
        private List<TrustAssembly> list;

        public TrustAssemblyEditWindow()
        {
            InitializeComponent();
            // A copy, so edits stay invisible to AssemblyGenerator until OK.
            list = new List<TrustAssembly>(AssemblyGenerator.TrustAssemblies);
            RefreshList();
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.SuspendLayout();
            this.listView1.Columns.Add("アセンブリ", 180);
            this.listView1.Columns.Add("バージョン", 80);
            this.listView1.Columns.Add("カルチャ", 60);
            this.listView1.Columns.Add("公開キートークン", 120);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(12, 12);
            this.listView1.Size = new Size(460, 200);
            this.listView1.View = View.Details;
            this.button3.Location = new Point(12, 220);
            this.button3.Size = new Size(75, 23);
            this.button3.Text = "追加(&A)...";
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button4.Location = new Point(93, 220);
            this.button4.Size = new Size(75, 23);
            this.button4.Text = "削除(&D)";
            this.button4.Click += new EventHandler(this.button4_Click);
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(316, 220);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(397, 220);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(484, 255);
            this.Controls.AddRange(new Control[] { this.listView1, this.button3, this.button4, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrustAssemblyEditWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "信頼済みアセンブリリストの編集";
            this.ResumeLayout(false);
        }

        private void RefreshList()
        {
            // Rebuilds every row from scratch, which keeps row indices equal to list indices after
            // adds and removes.
            listView1.Items.Clear();
            foreach (TrustAssembly a in list)
            {
                listView1.Items.Add(new ListViewItem(new string[] { a.AssemblyName, a.Version, a.Culture, a.PublicKeyToken }));
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "アセンブリ(*.dll;*.exe)|*.dll;*.exe";
                // Cancelling the file dialog changes nothing.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                TrustAssembly added;
                // Any failure while reading the file's assembly name, such as a file that is not
                // an assembly, shows the message and leaves the list unchanged.
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(dialog.FileName);
                    byte[] token = name.GetPublicKeyToken();
                    // An empty culture is stored as "neutral" and a missing token as "null".
                    // Tokens are lower-case hex with no separators: bytes AB 01 give "AB-01" from
                    // BitConverter, then "ab01".
                    added = new TrustAssembly(name.Name, name.Version.ToString(),
                        string.IsNullOrEmpty(name.CultureName) ? "neutral" : name.CultureName,
                        token == null || token.Length == 0 ? "null" : BitConverter.ToString(token).Replace("-", "").ToLowerInvariant());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("アセンブリを読み込めません\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // A duplicate, as judged by StrictEquals, is dropped silently without a redraw.
                if (!list.Exists(x => x.StrictEquals(added)))
                {
                    list.Add(added);
                    RefreshList();
                }
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Walks the selection from the last index back, so removing a row does not shift the
            // indices still to be removed.
            for (int i = listView1.SelectedIndices.Count - 1; i >= 0; i--)
            {
                list.RemoveAt(listView1.SelectedIndices[i]);
            }
            RefreshList();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Replaces the contents in place rather than assigning a new list, so other holders of
            // the same list object see the change. The button's DialogResult then closes the
            // dialog.
            AssemblyGenerator.TrustAssemblies.Clear();
            AssemblyGenerator.TrustAssemblies.AddRange(list);
        }
    }
}
