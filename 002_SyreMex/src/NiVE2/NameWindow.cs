/*
 * Modal text-entry dialog whose title and prompt come from the caller. NameText reads and writes
 * the entered text. BaseText holds a value that the reset button copies back into the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NiVE2
{
    /// <summary>
    /// 名前を入力するダイアログ (リネーム)
    /// </summary>
    class NameWindow : Form
    {
        private Label label1;
        private TextBox textBox1;
        private Button resetButton;
        private Button okButton;
        private Button cancelButton;
        private string baseText = "";

        /// <summary>
        /// ダイアログを作成する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="label">入力欄の説明</param>
        public NameWindow(string title, string label)
        {
            InitializeComponent();
            this.Text = title;
            this.label1.Text = label;
        }

        /// <summary>
        /// 入力された名前
        /// </summary>
        public string NameText
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        /// <summary>
        /// 元の名前 (「元の名前」ボタンで入力欄に戻す名前)
        /// </summary>
        public string BaseText
        {
            get { return baseText; }
            set
            {
                // Null is stored as an empty string, and the reset button is enabled only for a
                // non-empty value, so it stays disabled until a caller sets one.
                baseText = value ?? "";
                resetButton.Enabled = baseText.Length > 0;
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.textBox1 = new TextBox();
            this.resetButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 12);
            this.textBox1.Location = new Point(12, 32);
            this.textBox1.Size = new Size(300, 19);
            this.resetButton.Location = new Point(12, 64);
            this.resetButton.Size = new Size(90, 23);
            this.resetButton.Text = "元の名前(&R)";
            this.resetButton.Enabled = false;
            this.resetButton.Click += (sender, e) => textBox1.Text = baseText;
            this.okButton.Location = new Point(156, 64);
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.cancelButton.Location = new Point(237, 64);
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(324, 99);
            this.Controls.AddRange(new Control[] { label1, textBox1, resetButton, okButton, cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
