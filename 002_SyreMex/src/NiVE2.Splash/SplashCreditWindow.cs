/*
 * A fixed-size dialog with a text label and an OK button; as AcceptButton with DialogResult OK,
 * the button closes it on a click or on Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2.Splash
{
    /// <summary>
    /// スプラッシュ画面の画像についての表示
    /// </summary>
    class SplashCreditWindow : Form
    {
        private Label label1;
        private Button button1;

        public SplashCreditWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.button1 = new Button();
            this.SuspendLayout();
            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(276, 60);
            this.label1.Text = "スプラッシュ画面と「NiVEについて」の画像\r\n\r\n作者: (画像なし)";
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(213, 80);
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "OK";
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 115);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashCreditWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "スプラッシュについて";
            this.ResumeLayout(false);
        }
    }
}
