/*
 * Lists every registered input, output, effect and renderer plugin in a details view. Each row
 * shows the plugin's kind, display name, full type name and assembly version, read from Project's
 * static registries when the dialog is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Utils;

namespace NiVE2
{
    /// <summary>
    /// 読み込んだプラグインの一覧を表示するダイアログ
    /// </summary>
    class PluginAboutDialog : Form
    {
        private ListView listView1;
        private Button button1;

        public PluginAboutDialog()
        {
            InitializeComponent();
            AddPlugin("入力", Project.InputPlugin, Project.InputInfo);
            AddPlugin("出力", Project.OutputPlugin, Project.OutputInfo);
            AddPlugin("エフェクト", Project.EffectPlugin, Project.EffectInfo);
            AddPlugin("レンダラ", Project.RendererPlugin, Project.RendererInfo);
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.button1 = new Button();
            this.SuspendLayout();
            this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView1.Columns.Add("種類", 70);
            this.listView1.Columns.Add("名前", 140);
            this.listView1.Columns.Add("クラス", 200);
            this.listView1.Columns.Add("バージョン", 80);
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new Point(12, 12);
            this.listView1.Size = new Size(520, 260);
            this.listView1.View = View.Details;
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(457, 280);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 315);
            this.Controls.AddRange(new Control[] { this.listView1, this.button1 });
            this.MinimizeBox = false;
            this.Name = "PluginAboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "プラグインについて";
            this.ResumeLayout(false);
        }

        private void AddPlugin<T>(string kind, ReadOnlyDictionary<string, Type> plugins, ReadOnlyDictionary<string, T> info) where T : PluginInfoData
        {
            foreach (KeyValuePair<string, Type> pair in plugins)
            {
                // The display name is looked up in info under the same full-name key as the type,
                // so every key in plugins must also exist in info.
                ListViewItem item = new ListViewItem(new string[] {
                    kind, info[pair.Key].PluginName, pair.Key, pair.Value.Assembly.GetName().Version.ToString() });
                listView1.Items.Add(item);
            }
        }
    }
}
