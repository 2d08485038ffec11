/*
 * Collects every rendered frame bitmap and all audio bytes in memory, then on Close shows them in
 * a modal window that loops the frames at the project frame rate. Initialize only records the
 * host, and AddFrameImage and AddFrameAudio only accumulate. Close does all the playback, then
 * releases the bitmaps, timer, player and window through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
    /// <summary>
    /// 書き出したフレームを RAM に集め、書き出しの後にフレームレートどおりの速さで(音声とともに)繰り返し再生します。ファイルには何も書きません
    /// </summary>
    class RealTimePreviewOutput : IMediaOutput
    {
        string file = "";
        IHost host;
        /// <summary>
        /// Bitmaps are kept as passed in, not copied, and are disposed in Dispose once playback
        /// ends.
        /// </summary>
        List<Bitmap> images = new List<Bitmap>();
        List<byte> audio = new List<byte>();
        Form window;
        PictureBox picture;
        Timer timer;
        WaveOutPlayer player;
        int frame;

        #region IMediaOutput メンバ

        public string PluginName
        {
            get { return "リアルタイムプレビュー"; }
        }

        public string FileName
        {
            get { return file; }
        }

        public string CorrespondingType
        {
            get { return "すべてのファイル(*.*)|*.*"; }
        }

        public MediaType InputType
        {
            get { return MediaType.Movie; }
        }

        public void Initialize(string filename, IHost host)
        {
            file = filename;
            this.host = host;
        }

        public bool ShowSaveOption(IntPtr hwnd)
        {
            return true;
        }

        public void AddFrameImage(Bitmap image)
        {
            images.Add(image);
        }

        public void AddFrameAudio(byte[] audio)
        {
            this.audio.AddRange(audio);
        }

        public void Close()
        {
            // With no frames the window is never shown and nothing is released.
            if (images.Count == 0) return;
            picture = new PictureBox();
            picture.Dock = DockStyle.Fill;
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.BackColor = Color.DimGray;
            window = new Form();
            window.Text = PluginName;
            window.ClientSize = host.ProjectSize;
            window.StartPosition = FormStartPosition.CenterScreen;
            window.Controls.Add(picture);
            timer = new Timer();
            // Integer milliseconds per frame: for 30 fps, 1000 / 30 gives 33. The floor of 1 keeps
            // the interval valid for rates above 1000, where the quotient would be 0.
            timer.Interval = Math.Max(1, (int)(1000 / host.ProjectFrameRate));
            timer.Tick += new EventHandler(timer_Tick);
            // Starting one before the first frame lets the direct tick below wrap to frame 0, so
            // frame 0 is visible and its audio starts before the timer first fires.
            frame = images.Count - 1;
            timer_Tick(null, EventArgs.Empty);
            timer.Start();
            // Blocks until the user closes the window; only then are resources released.
            window.ShowDialog();
            Dispose();
        }

        #endregion

        void timer_Tick(object sender, EventArgs e)
        {
            // Wraps after the last frame: with 3 frames the order is 0, 1, 2, 0, 1 and so on.
            frame = (frame + 1) % images.Count;
            picture.Image = images[frame];
            // Each wrap to frame 0 discards the previous player and replays the whole collected
            // audio from its start, so sound restarts with the loop.
            if (frame == 0 && audio.Count > 0)
            {
                if (player != null) player.Dispose();
                player = new WaveOutPlayer();
                player.Write(audio.ToArray());
            }
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            if (timer != null) timer.Dispose();
            if (player != null) player.Dispose();
            if (window != null) window.Dispose();
            timer = null;
            player = null;
            window = null;
            for (int i = 0; i < images.Count; i++) images[i].Dispose();
            images.Clear();
        }

        #endregion
    }
}
