/*
 * Dialog for a composition's name, size, frame rate, length and renderer. Both shorter
 * constructors pass an empty name and a null base setting to the full one. The full constructor
 * lists the renderer plugins, clones the base setting or builds one from the default preset, and
 * loads it through the Setting setter. OK checks the input and builds a new setting from the
 * controls before closing; Cancel leaves Setting as loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;

namespace NiVE2
{
    /// <summary>
    /// コンポジションの設定 (名前・大きさ・フレームレート・長さ・レンダラ) を入力するダイアログ
    /// </summary>
    class CompositionSettingWindow : Form
    {
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox textBox1;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private ComboBox comboBox1;
        private Button button1;
        private Button button2;

        private string[] renderers;
        private CompositionSetting setting;

        /// <summary>
        /// 既定の設定で作成します
        /// </summary>
        public CompositionSettingWindow()
            : this("")
        {
        }

        /// <summary>
        /// 名前と既定の設定で作成します
        /// </summary>
        /// <param name="name">コンポジションの名前</param>
        public CompositionSettingWindow(string name)
            : this(name, null)
        {
        }

        /// <summary>
        /// 名前と元にする設定で作成します
        /// </summary>
        /// <param name="name">コンポジションの名前</param>
        /// <param name="baseSetting">元にする設定 (null の場合は既定の設定)</param>
        public CompositionSettingWindow(string name, CompositionSetting baseSetting)
        {
            InitializeComponent();
            // The combo's index i stands for renderers[i]; the setter and the OK handler both rely
            // on this order.
            renderers = Project.RendererPlugin.GetKeyArray();
            for (int i = 0; i < renderers.Length; i++)
            {
                comboBox1.Items.Add(Project.RendererInfo[renderers[i]].PluginName);
            }
            CompositionSetting s;
            if (baseSetting != null)
            {
                // Cloned because s.Name is overwritten below, which keeps the caller's object
                // unchanged.
                s = (CompositionSetting)baseSetting.Clone();
            }
            else
            {
                CompositionPresetSetting preset = SettingManager.Manager.DefaultCompositionSetting;
                s = new CompositionSetting();
                s.Size = preset.Size;
                s.FrameRate = preset.FrameRate;
                s.Length = preset.Length;
                s.Renderer = preset.Renderer;
            }
            // The name argument always replaces the base or preset name, even when it is "".
            s.Name = name;
            Setting = s;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.textBox1 = new TextBox();
            this.numericUpDown1 = new NumericUpDown();
            this.numericUpDown2 = new NumericUpDown();
            this.numericUpDown3 = new NumericUpDown();
            this.numericUpDown4 = new NumericUpDown();
            this.comboBox1 = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            Label[] labels = { label1, label2, label3, label4, label5, label6 };
            string[] texts = { "名前(&N):", "幅(&W):", "高さ(&H):", "フレームレート(&F):", "長さ (秒)(&L):", "レンダラ(&R):" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new Point(12, 15 + i * 27);
                labels[i].Text = texts[i];
            }
            this.textBox1.Location = new Point(120, 12);
            this.textBox1.Size = new Size(180, 19);
            NumericUpDown[] numbers = { numericUpDown1, numericUpDown2, numericUpDown3, numericUpDown4 };
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i].Location = new Point(120, 39 + i * 27);
                numbers[i].Size = new Size(100, 19);
                numbers[i].Minimum = 1;
                numbers[i].Maximum = 30000;
            }
            this.numericUpDown3.DecimalPlaces = 3;
            this.numericUpDown3.Minimum = 0.001M;
            this.numericUpDown3.Maximum = 1000;
            this.numericUpDown4.DecimalPlaces = 3;
            this.numericUpDown4.Minimum = 0.001M;
            this.numericUpDown4.Maximum = 86400;
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new Point(120, 147);
            this.comboBox1.Size = new Size(180, 20);
            this.button1.Location = new Point(144, 180);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(225, 180);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(312, 215);
            this.Controls.AddRange(labels);
            this.Controls.AddRange(new Control[] { this.textBox1, this.numericUpDown1, this.numericUpDown2, this.numericUpDown3, this.numericUpDown4, this.comboBox1, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompositionSettingWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "コンポジションの設定";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 設定を取得または設定します (OK で閉じたときは入力した設定)
        /// </summary>
        public CompositionSetting Setting
        {
            get { return setting; }
            set
            {
                setting = value;
                textBox1.Text = value.Name;
                // Assigning a Value outside Minimum..Maximum throws, so values are clamped first;
                // a width of 40000 shows as 30000, and 0 shows as 1.
                numericUpDown1.Value = Clamp(numericUpDown1, value.Size.Width);
                numericUpDown2.Value = Clamp(numericUpDown2, value.Size.Height);
                numericUpDown3.Value = Clamp(numericUpDown3, (decimal)value.FrameRate);
                numericUpDown4.Value = Clamp(numericUpDown4, (decimal)value.Length);
                // An unknown renderer gives IndexOf −1, which Max lifts to 0, the first renderer;
                // with no renderers it stays −1 and nothing is selected.
                comboBox1.SelectedIndex = Math.Max(Array.IndexOf(renderers, value.Renderer), renderers.Length > 0 ? 0 : -1);
            }
        }

        /// <summary>
        /// Example: 0.0005 against the frame-rate box gives max(0.0005, 0.001) = 0.001, then
        /// min(0.001, 1000) = 0.001.
        /// </summary>
        private static decimal Clamp(NumericUpDown control, decimal value)
        {
            return Math.Min(Math.Max(value, control.Minimum), control.Maximum);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A name of only spaces is rejected, but the stored name is the untrimmed text.
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show("名前を入力してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // With a drop-down list that is filled, the setter always selects an entry, so this
            // case arises when there are no renderers.
            if (comboBox1.SelectedIndex < 0)
            {
                MessageBox.Show("レンダラが存在しません", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // A new object is filled here, so only these five values are set, not anything else
            // held by the earlier setting.
            CompositionSetting s = new CompositionSetting();
            s.Name = textBox1.Text;
            // Width and height boxes have no decimal places, so the int casts take whole numbers.
            s.Size = new Size((int)numericUpDown1.Value, (int)numericUpDown2.Value);
            s.FrameRate = (double)numericUpDown3.Value;
            s.Length = (double)numericUpDown4.Value;
            s.Renderer = renderers[comboBox1.SelectedIndex];
            setting = s;
            DialogResult = DialogResult.OK;
        }
    }
}
