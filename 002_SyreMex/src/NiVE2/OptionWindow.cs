/*
 * Preferences dialog that copies values from SettingManager.Manager into its controls when
 * constructed. It writes them all back only when OK is clicked, and Cancel closes without writing
 * anything. Controls are built in code by small helpers that place one row every 26 pixels on each
 * tab page. The seven colour settings are edited in a local array, so picking a colour changes
 * nothing until OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 環境設定のダイアログ: OK で閉じたときに <see cref="SettingManager"/> へ書き込みます
    /// </summary>
    class OptionWindow : Form
    {
        private TabControl tabControl1;
        private CheckBox showStartUp;
        private CheckBox childOutOfMainWindow;
        private CheckBox realTimePreview;
        private CheckBox useWavePlayer;
        private NumericUpDown useProcessorCount;
        private NumericUpDown ramPreviewCache;
        private CheckBox autoBackup;
        private NumericUpDown autoBackupInterval;
        private NumericUpDown backupRetentionPeriod;
        private CheckBox enableExpression;
        private CheckBox skipAssemblyCheck;
        private Button[] colorButtons;
        private Button button1;
        private Button button2;

        /// <summary>
        /// This order must match the order of the colors array and the indices 0..6 that
        /// button1_Click writes back; change all three together.
        /// </summary>
        private static readonly string[] colorNames = { "プレビューの背景", "映像レイヤー", "音声レイヤー", "画像レイヤー", "カメラレイヤー", "コンポジションレイヤー", "特殊レイヤー" };
        private Color[] colors;

        public OptionWindow()
        {
            InitializeComponent();
            SettingManager m = SettingManager.Manager;
            showStartUp.Checked = m.ShowStartUp;
            childOutOfMainWindow.Checked = m.ChildOutOfMainWindow;
            realTimePreview.Checked = m.RealTimePreview;
            useWavePlayer.Checked = m.UseWavePlayer;
            // Maximum is narrowed to this machine's processor count before Value is assigned, so
            // the stored count is set against a range of 0 to that count.
            useProcessorCount.Maximum = Environment.ProcessorCount;
            useProcessorCount.Value = m.UseProcessorCount;
            // Stored bytes are shown in MB and clamped to the spinner's 16..65536 range; 268435456
            // bytes shows as 256, and a stored 1 MB is raised to 16.
            ramPreviewCache.Value = Math.Max(Math.Min(m.RamPreviewCache / (1024 * 1024), (long)ramPreviewCache.Maximum), (long)ramPreviewCache.Minimum);
            autoBackup.Checked = m.AutoBackup;
            // These clamps repeat the ranges passed to AddNumber, so keep both in step when
            // changing a limit.
            autoBackupInterval.Value = Math.Min(Math.Max(m.AutoBackupInterval, 1), 1440);
            backupRetentionPeriod.Value = Math.Min(Math.Max(m.BackupRetentionPeriod, 1), 3650);
            enableExpression.Checked = m.EnableExpression;
            skipAssemblyCheck.Checked = m.SkipAssemblyCheck;
            colors = new Color[] { m.ImageBackColor, m.LayerVideoColor, m.LayerAudioColor, m.LayerImageColor, m.LayerCameraColor, m.LayerCompositionColor, m.LayerSpecialColor };
            for (int i = 0; i < colors.Length; i++)
            {
                colorButtons[i].BackColor = Color.FromArgb(255, colors[i]);
            }
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            TabPage general = AddPage("全般");
            this.showStartUp = AddCheck(general, 0, "起動時にスタートアップを表示する");
            this.childOutOfMainWindow = AddCheck(general, 1, "作業ウィンドウをメインウィンドウの外に出す");
            this.realTimePreview = AddCheck(general, 2, "プロパティの変更中もプレビューを更新する");
            this.useWavePlayer = AddCheck(general, 3, "音声の再生にWavePlayerを使う");
            this.useProcessorCount = AddNumber(general, 4, "使用するプロセッサの数 (0: すべて)", 0, 64);
            this.ramPreviewCache = AddNumber(general, 5, "RAMプレビューの容量 (MB)", 16, 65536);
            TabPage backup = AddPage("バックアップ");
            this.autoBackup = AddCheck(backup, 0, "自動バックアップを行う");
            this.autoBackupInterval = AddNumber(backup, 1, "バックアップの間隔 (分)", 1, 1440);
            this.backupRetentionPeriod = AddNumber(backup, 2, "バックアップの保存期間 (日)", 1, 3650);
            TabPage expression = AddPage("エクスプレッション");
            this.enableExpression = AddCheck(expression, 0, "エクスプレッションを使用する");
            this.skipAssemblyCheck = AddCheck(expression, 1, "アセンブリの確認を省略する");
            TabPage color = AddPage("色");
            this.colorButtons = new Button[colorNames.Length];
            for (int i = 0; i < colorNames.Length; i++)
            {
                AddLabel(color, i, colorNames[i]);
                this.colorButtons[i] = new Button();
                this.colorButtons[i].FlatStyle = FlatStyle.Flat;
                this.colorButtons[i].Location = new Point(220, 8 + i * 26);
                this.colorButtons[i].Size = new Size(60, 22);
                this.colorButtons[i].Tag = i;
                this.colorButtons[i].Click += new EventHandler(this.colorButton_Click);
                color.Controls.Add(this.colorButtons[i]);
            }
            this.tabControl1.Location = new Point(12, 12);
            this.tabControl1.Size = new Size(340, 222);
            this.button1.Location = new Point(196, 242);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(277, 242);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(364, 277);
            this.Controls.AddRange(new Control[] { this.tabControl1, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "環境設定";
            this.ResumeLayout(false);
        }

        private TabPage AddPage(string text)
        {
            TabPage page = new TabPage(text);
            page.UseVisualStyleBackColor = true;
            tabControl1.TabPages.Add(page);
            return page;
        }

        private static CheckBox AddCheck(TabPage page, int row, string text)
        {
            CheckBox check = new CheckBox();
            check.AutoSize = true;
            // Row n sits at y = 10 + 26n, so row 2 is at y 62.
            check.Location = new Point(8, 10 + row * 26);
            check.Text = text;
            page.Controls.Add(check);
            return check;
        }

        private static void AddLabel(TabPage page, int row, string text)
        {
            Label label = new Label();
            label.AutoSize = true;
            // Labels sit 3 pixels lower than the check box or spinner in the same row, at 13 +
            // 26n.
            label.Location = new Point(8, 13 + row * 26);
            label.Text = text;
            page.Controls.Add(label);
        }

        private static NumericUpDown AddNumber(TabPage page, int row, string text, int min, int max)
        {
            AddLabel(page, row, text);
            NumericUpDown number = new NumericUpDown();
            number.Location = new Point(220, 10 + row * 26);
            number.Size = new Size(80, 19);
            number.Minimum = min;
            number.Maximum = max;
            page.Controls.Add(number);
            return number;
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            // The Tag set when the buttons were built maps the clicked button back to its slot in
            // colors.
            int index = (int)((Button)sender).Tag;
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = colors[index];
                dialog.FullOpen = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Only the local array and swatch change here; SettingManager is written in
                    // button1_Click.
                    colors[index] = dialog.Color;
                    colorButtons[index].BackColor = dialog.Color;
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SettingManager m = SettingManager.Manager;
            m.ShowStartUp = showStartUp.Checked;
            m.ChildOutOfMainWindow = childOutOfMainWindow.Checked;
            m.RealTimePreview = realTimePreview.Checked;
            m.UseWavePlayer = useWavePlayer.Checked;
            m.UseProcessorCount = (int)useProcessorCount.Value;
            // MB is converted back to bytes in long arithmetic, so the 65536 MB maximum
            // (68719476736 bytes) fits.
            m.RamPreviewCache = (long)ramPreviewCache.Value * 1024 * 1024;
            m.AutoBackup = autoBackup.Checked;
            m.AutoBackupInterval = (int)autoBackupInterval.Value;
            m.BackupRetentionPeriod = (int)backupRetentionPeriod.Value;
            m.EnableExpression = enableExpression.Checked;
            m.SkipAssemblyCheck = skipAssemblyCheck.Checked;
            m.ImageBackColor = colors[0];
            m.LayerVideoColor = colors[1];
            m.LayerAudioColor = colors[2];
            m.LayerImageColor = colors[3];
            m.LayerCameraColor = colors[4];
            m.LayerCompositionColor = colors[5];
            m.LayerSpecialColor = colors[6];
            // button1 has no DialogResult of its own, so setting it here, after every setting is
            // written, is what closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
