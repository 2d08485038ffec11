/*
 * Lists each command with its shortcut, lets the user record a key by pressing it in a read-only
 * box, clear it or reset everything to defaults, and changes only the in-memory setting. OK checks
 * that no two commands share a key before writing to the file given at construction, and closes
 * the dialog only if both steps succeed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// メニューのショートカットキーを設定するダイアログ: OK で閉じたときに設定ファイルへ保存します
    /// </summary>
    class ShortcutKeySettingWindow : Form
    {
        private ListView listView1;
        private Label label1;
        private TextBox textBox1;
        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;

        /// <summary>
        /// Turns Keys values into display text; KeyText shows None with its own label instead.
        /// </summary>
        private static readonly TypeConverter converter = TypeDescriptor.GetConverter(typeof(Keys));
        private string path;
        private ShortcutKeySetting setting;

        /// <summary>
        /// 設定ファイルを指定して作成します
        /// </summary>
        /// <param name="path">ショートカットキーの設定ファイル (ない場合は初期値から始めます)</param>
        public ShortcutKeySettingWindow(string path)
        {
            InitializeComponent();
            this.path = path;
            // A missing file starts from defaults; the file is only written when OK saves.
            setting = File.Exists(path) ? ShortcutKeySetting.LoadSetting(path) : new ShortcutKeySetting();
            RefreshList();
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.label1 = new Label();
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.SuspendLayout();
            this.listView1.Columns.Add("コマンド", 200);
            this.listView1.Columns.Add("キー", 140);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(12, 12);
            this.listView1.MultiSelect = false;
            this.listView1.Size = new Size(370, 260);
            this.listView1.View = View.Details;
            this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 283);
            this.label1.Text = "キー(&K):";
            this.textBox1.Location = new Point(70, 280);
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(150, 19);
            this.textBox1.KeyDown += new KeyEventHandler(this.textBox1_KeyDown);
            this.button3.Location = new Point(226, 278);
            this.button3.Size = new Size(60, 23);
            this.button3.Text = "なし(&N)";
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button4.Location = new Point(292, 278);
            this.button4.Size = new Size(90, 23);
            this.button4.Text = "初期値に戻す(&D)";
            this.button4.Click += new EventHandler(this.button4_Click);
            this.button1.Location = new Point(226, 314);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(307, 314);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(394, 349);
            this.Controls.AddRange(new Control[] { this.listView1, this.label1, this.textBox1, this.button3, this.button4, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShortcutKeySettingWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ショートカットキーの設定";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static string KeyText(Keys keys)
        {
            return keys == Keys.None ? "なし" : converter.ConvertToString(keys);
        }

        private void RefreshList()
        {
            listView1.Items.Clear();
            foreach (KeyValuePair<string, Keys> pair in setting.ShortcutKeys)
            {
                // The first column holds the command name, which SetKey uses as the dictionary
                // key.
                listView1.Items.Add(new ListViewItem(new string[] { pair.Key, KeyText(pair.Value) }));
            }
            textBox1.Text = "";
        }

        private void SetKey(Keys keys)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                ListViewItem item = listView1.SelectedItems[0];
                // The row's first-column text is the command name, so the entry is updated by
                // name, and the row and box get the same text.
                setting.ShortcutKeys[item.Text] = keys;
                item.SubItems[1].Text = textBox1.Text = KeyText(keys);
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBox1.Text = listView1.SelectedItems.Count > 0 ? listView1.SelectedItems[0].SubItems[1].Text : "";
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Suppressing the key keeps it out of the box; keys that are not valid menu shortcuts
            // are ignored and leave the current key.
            e.SuppressKeyPress = true;
            if (ToolStripManager.IsValidShortcut(e.KeyData))
            {
                SetKey(e.KeyData);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            SetKey(Keys.None);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Replaces the whole setting with defaults; the file is untouched until OK.
            setting = new ShortcutKeySetting();
            RefreshList();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Maps each key already seen to its command; None is skipped, so many commands may
            // have no key. If two commands share a key, the second one found triggers the message
            // naming both, and nothing is saved.
            Dictionary<Keys, string> used = new Dictionary<Keys, string>();
            foreach (KeyValuePair<string, Keys> pair in setting.ShortcutKeys)
            {
                if (pair.Value == Keys.None)
                {
                    continue;
                }
                if (used.ContainsKey(pair.Value))
                {
                    MessageBox.Show("「" + used[pair.Value] + "」と「" + pair.Key + "」に同じキーが設定されています", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                used.Add(pair.Value, pair.Key);
            }
            try
            {
                setting.SaveSetting(path);
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show("設定の保存に失敗しました\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Setting DialogResult closes the modal dialog as OK, reached only after the checks
            // and the save succeed.
            DialogResult = DialogResult.OK;
        }
    }
}
