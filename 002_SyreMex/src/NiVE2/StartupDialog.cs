/*
 * Shows the startup choice between a new project, opening a project, and a recent project path
 * listed from the settings. Each choice goes through Choose, which stores a string in openFile and
 * sets DialogResult to OK, which closes the modal dialog. The close button cancels and leaves
 * OpenFile empty. The caller reads OpenFile and ShowStartup afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 起動時に、新規プロジェクト・プロジェクトを開く・最近開いたプロジェクトのどれで始めるかを選ぶダイアログ
    /// </summary>
    class StartupDialog : Form
    {
        /// <summary><see cref="OpenFile"/> が新規プロジェクトを表す値</summary>
        public static readonly string NewProject = "<NewProject>";
        /// <summary><see cref="OpenFile"/> がファイルを選んでプロジェクトを開くことを表す値</summary>
        public static readonly string OpenProject = "<OpenProject>";

        private Button button1;
        private Button button2;
        private Button button3;
        private Button button4;
        private Label label1;
        private ListBox listBox1;
        private CheckBox checkBox1;

        /// <summary>
        /// This stays empty unless one of the three choices is made.
        /// </summary>
        private string openFile = "";

        public StartupDialog()
        {
            InitializeComponent();
            // The list is filled once, from the recent project setting at construction.
            listBox1.Items.AddRange(SettingManager.Manager.RecentProject.ToArray());
            // The open button stays disabled until a list item is selected.
            button3.Enabled = false;
        }

        /// <summary>
        /// Double-clicking the list reuses button3_Click, so it opens the selected project just as
        /// the open button does.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.button4 = new Button();
            this.label1 = new Label();
            this.listBox1 = new ListBox();
            this.checkBox1 = new CheckBox();
            this.SuspendLayout();
            this.button1.Location = new Point(12, 12);
            this.button1.Size = new Size(160, 28);
            this.button1.Text = "新規プロジェクト(&N)";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Location = new Point(180, 12);
            this.button2.Size = new Size(160, 28);
            this.button2.Text = "プロジェクトを開く(&O)...";
            this.button2.Click += new EventHandler(this.button2_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 50);
            this.label1.Text = "最近開いたプロジェクト(&R):";
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new Point(12, 66);
            this.listBox1.Size = new Size(328, 124);
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.DoubleClick += new EventHandler(this.button3_Click);
            this.button3.Location = new Point(184, 196);
            this.button3.Size = new Size(75, 23);
            this.button3.Text = "開く";
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button4.DialogResult = DialogResult.Cancel;
            this.button4.Location = new Point(265, 196);
            this.button4.Size = new Size(75, 23);
            this.button4.Text = "閉じる";
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(12, 200);
            this.checkBox1.Text = "起動時に表示する(&S)";
            this.AcceptButton = this.button3;
            this.CancelButton = this.button4;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(352, 231);
            this.Controls.AddRange(new Control[] { this.button1, this.button2, this.label1, this.listBox1, this.checkBox1, this.button3, this.button4 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartupDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "スタートアップ";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 起動時にこのダイアログを表示するかどうかを取得または設定します
        /// </summary>
        public bool ShowStartup
        {
            get { return checkBox1.Checked; }
            set { checkBox1.Checked = value; }
        }

        /// <summary>
        /// 選ばれたもの (<see cref="NewProject"/>、<see cref="OpenProject"/> またはプロジェクトファイルのパス) を取得します
        /// </summary>
        public string OpenFile
        {
            get { return openFile; }
        }

        private void Choose(string file)
        {
            openFile = file;
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Choose(NewProject);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Choose(OpenProject);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // A double-click on an empty part of the list arrives here with no selection and does
            // nothing.
            if (listBox1.SelectedItem != null)
            {
                Choose((string)listBox1.SelectedItem);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            button3.Enabled = listBox1.SelectedItem != null;
        }
    }
}
