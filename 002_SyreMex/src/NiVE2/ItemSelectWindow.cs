/*
 * Shows a modal picker over an array of name/input pairs, where list index equals array index so a
 * selection maps straight back to its pair. OK is enabled only while a row is selected, and a
 * double-click on a selected row also closes with OK. The Selected properties read the pair at the
 * chosen index and return null when nothing is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// レイヤーのソースと入れ替えるアイテムを選ぶダイアログ
    /// </summary>
    class ItemSelectWindow : Form
    {
        private ListBox listBox1;
        private Button button1;
        private Button button2;

        private NiVE2.Utils.Tuple<string, InputChild>[] items;

        /// <summary>
        /// 選べるアイテムを指定して作成します
        /// </summary>
        /// <param name="items">アイテムの名前と素材の組</param>
        public ItemSelectWindow(NiVE2.Utils.Tuple<string, InputChild>[] items)
        {
            InitializeComponent();
            this.items = items;
            for (int i = 0; i < items.Length; i++)
            {
                listBox1.Items.Add(items[i].Value1);
            }
            // OK starts disabled since no row is selected yet; SelectedIndexChanged enables it.
            button1.Enabled = false;
        }

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            this.listBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBox1.IntegralHeight = false;
            this.listBox1.Location = new Point(12, 12);
            this.listBox1.Size = new Size(240, 200);
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.DoubleClick += new EventHandler(this.listBox1_DoubleClick);
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(96, 220);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(177, 220);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(264, 255);
            this.Controls.AddRange(new Control[] { this.listBox1, this.button1, this.button2 });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ItemSelectWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "アイテムの入れ替え";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 選んだアイテムの素材を取得します
        /// </summary>
        public InputChild SelectedInput
        {
            // Relies on the list and items staying the same length and order, as set in the
            // constructor.
            get { return listBox1.SelectedIndex < 0 ? null : items[listBox1.SelectedIndex].Value2; }
        }

        /// <summary>
        /// 選んだアイテムの名前を取得します
        /// </summary>
        public string SelectedItemName
        {
            get { return listBox1.SelectedIndex < 0 ? null : items[listBox1.SelectedIndex].Value1; }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            button1.Enabled = listBox1.SelectedIndex >= 0;
        }

        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex >= 0)
            {
                // Setting DialogResult closes the modal dialog just as the OK button does.
                DialogResult = DialogResult.OK;
            }
        }
    }
}
