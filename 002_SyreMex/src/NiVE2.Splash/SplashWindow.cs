/*
 * A borderless startup window with a fixed title; SetText changes the lower label and repaints it
 * at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2.Splash
{
    /// <summary>
    /// 起動中に初期化の進み具合を表示するスプラッシュウィンドウ
    /// </summary>
    class SplashWindow : Form
    {
        private Label label1;
        private Label label2;

        public SplashWindow()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.SuspendLayout();
            this.label1.Font = new Font(SystemFonts.DefaultFont.FontFamily, 20F, FontStyle.Bold);
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(16, 40);
            this.label1.Size = new Size(368, 48);
            this.label1.Text = "PeldariaVisualEffects";
            this.label2.ForeColor = Color.White;
            this.label2.Location = new Point(16, 160);
            this.label2.Size = new Size(368, 64);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(40, 48, 72);
            this.ClientSize = new Size(400, 240);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PeldariaVisualEffects";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 表示する進み具合の文字列を設定して、すぐに描画します
        /// </summary>
        /// <param name="text">表示する文字列</param>
        public void SetText(string text)
        {
            label2.Text = text;
            // Refresh paints synchronously, so the text appears even while the UI thread is busy
            // and not processing messages.
            label2.Refresh();
        }
    }
}
