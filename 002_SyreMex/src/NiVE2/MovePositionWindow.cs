/*
 * Dialog that picks a target frame for a layer and reports it as seconds. The spinner's range and
 * starting value come from the composition's length and frame rate. Every spinner change refreshes
 * a label that shows the same point as time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NiVE2.Core;
using NiVE2.Utils;

namespace NiVE2
{
    /// <summary>
    /// レイヤーを移動する時間 (フレーム) を指定するダイアログ
    /// </summary>
    class MovePositionWindow : Form
    {
        private Label label1;
        private NumericUpDown frameUpDown;
        private Label timeLabel;
        private Button okButton;
        private Button cancelButton;
        private double frameRate;

        /// <summary>
        /// ダイアログを作成する
        /// </summary>
        /// <param name="composition">レイヤーのあるコンポジション</param>
        /// <param name="position">今のレイヤーの位置 (秒)</param>
        public MovePositionWindow(ICompositionProperty composition, double position)
        {
            InitializeComponent();
            // frameRate must be set before the spinner's range and value, because setting Value
            // raises ValueChanged, whose handler calls ShowTime, which divides by frameRate.
            frameRate = composition.FrameRate;
            // For example, 10.01 s at 30 fps gives 300.3 frames, rounded up to 301, so the spinner
            // accepts -301 to 301.
            decimal frames = (decimal)Math.Ceiling(composition.Length * frameRate);
            frameUpDown.Minimum = -frames;
            frameUpDown.Maximum = frames;
            frameUpDown.Value = Math.Max(-frames, Math.Min(frames, (decimal)Math.Round(position * frameRate)));
            // This explicit call fills the label when Value stays at its default 0 and
            // ValueChanged never fires.
            ShowTime();
        }

        /// <summary>
        /// 指定された時間 (秒)
        /// </summary>
        public double Time
        {
            // Frames are converted back to seconds with banker's rounding to
            // ReferenceData.MinimumTimeDigit places.
            get { return Math.Round((double)frameUpDown.Value / frameRate, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven); }
        }

        private void ShowTime()
        {
            double time = Time;
            // The sign is prefixed separately because GetTimeText is given the absolute value.
            timeLabel.Text = (time < 0 ? "-" : "") + TimeUtils.GetTimeText(Math.Abs(time), frameRate);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.frameUpDown = new NumericUpDown();
            this.timeLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 14);
            this.label1.Text = "移動先のフレーム:";
            this.frameUpDown.Location = new Point(120, 12);
            this.frameUpDown.Size = new Size(90, 19);
            this.frameUpDown.ValueChanged += (sender, e) => ShowTime();
            this.timeLabel.AutoSize = true;
            this.timeLabel.Location = new Point(218, 14);
            this.okButton.Location = new Point(120, 44);
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.cancelButton.Location = new Point(201, 44);
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(288, 79);
            this.Controls.AddRange(new Control[] { label1, frameUpDown, timeLabel, okButton, cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "指定位置に移動";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
