/*
 * Dialog for the width, height and colour of a single-colour image. Two spinners hold the size. A
 * flat button shows the colour as a swatch and opens a colour picker when clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// カラーイメージ (単色の画像) の大きさと色を入力するダイアログ
    /// </summary>
    class NewColorImageInputWindow : Form
    {
        private Label label1;
        private Label label2;
        private Label label3;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private Button button1;
        private Button button2;
        private Button button3;

        /// <summary>
        /// Holds default(Color) until a caller sets ImageColor.
        /// </summary>
        private Color color;

        public NewColorImageInputWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.numericUpDown1 = new NumericUpDown();
            this.numericUpDown2 = new NumericUpDown();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Text = "幅(&W):";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 42);
            this.label2.Text = "高さ(&H):";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 69);
            this.label3.Text = "色(&C):";
            this.numericUpDown1.Location = new Point(80, 12);
            this.numericUpDown1.Maximum = 30000;
            this.numericUpDown1.Minimum = 1;
            this.numericUpDown1.Size = new Size(80, 19);
            this.numericUpDown2.Location = new Point(80, 39);
            this.numericUpDown2.Maximum = 30000;
            this.numericUpDown2.Minimum = 1;
            this.numericUpDown2.Size = new Size(80, 19);
            this.button3.FlatStyle = FlatStyle.Flat;
            this.button3.Location = new Point(80, 64);
            this.button3.Size = new Size(80, 23);
            this.button3.Click += new EventHandler(this.button3_Click);
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(24, 100);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(105, 100);
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "キャンセル";
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(192, 135);
            this.Controls.AddRange(new Control[] { this.label1, this.label2, this.label3, this.numericUpDown1, this.numericUpDown2, this.button3, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewColorImageInputWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "カラーイメージの作成";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 画像の大きさを取得または設定します
        /// </summary>
        public Size ImageSize
        {
            get { return new Size((int)numericUpDown1.Value, (int)numericUpDown2.Value); }
            set
            {
                // Values are clamped to the spinners' 1..30000 range so out-of-range sizes are
                // pulled in instead of rejected; a width of 0 becomes 1 and 40000 becomes 30000.
                numericUpDown1.Value = Math.Min(Math.Max(value.Width, 1), 30000);
                numericUpDown2.Value = Math.Min(Math.Max(value.Height, 1), 30000);
            }
        }

        /// <summary>
        /// 画像の色を取得または設定します
        /// </summary>
        public Color ImageColor
        {
            get { return color; }
            set
            {
                color = value;
                // The stored colour keeps its alpha, but the swatch is drawn fully opaque.
                button3.BackColor = Color.FromArgb(255, value);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = ImageColor;
                dialog.FullOpen = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Assigning through the ImageColor setter also repaints the swatch; cancelling
                    // the picker leaves the colour as it was.
                    ImageColor = dialog.Color;
                }
            }
        }
    }
}
