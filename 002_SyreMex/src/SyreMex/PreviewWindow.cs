/*
 * Shows one frame at a time and keeps rendered bitmaps in a dictionary keyed by frame number, up
 * to an estimated 512 MiB. Setting Frame either shows a cached bitmap or raises ChangeFrame with
 * its second argument true, and the handler is expected to assign FrameImage, which caches and
 * shows the image. Playback is a timer that advances Frame by one each tick and wraps to 0. While
 * playing with sound enabled, each tick also raises AudioRequest for one frame of audio and writes
 * the returned bytes to a WaveOutPlayer. ShowImage and ResetBuffer dispose bitmaps only when they
 * are neither cached nor on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// 現在のフレームの画像を表示し、再生するウインドウです。描いたフレームはRAMに取っておきます
	/// </summary>
	class PreviewWindow : Form
	{
		/// <summary>
		/// フレームが変わったときに呼び出されます。RequireImage が true なら FrameImage に画像を設定して下さい
		/// </summary>
		public event EventHandler<FrameChangeEventArgs> ChangeFrame;
		/// <summary>
		/// 再生中、フレームの音声が要るときに呼び出されます
		/// </summary>
		public event EventHandler<AudioRequestEventArgs> AudioRequest;

		/// <summary>
		/// 512 × 1024 × 1024 = 536,870,912 bytes. Images that would push the total past this are
		/// still shown, but they are not cached.
		/// </summary>
		const long BufferLimit = 512L * 1024 * 1024;

		PictureBox picture;
		Button playButton;
		Label frameLabel;
		Timer timer;
		IHost host;
		Dictionary<int, Bitmap> buffer = new Dictionary<int, Bitmap>();
		/// <summary>
		/// Running total of the 4-bytes-per-pixel estimates of the cached bitmaps. ResetBuffer sets
		/// it back to zero.
		/// </summary>
		long bufferBytes;
		/// <summary>
		/// The bitmap now in the PictureBox. It is tracked so that ShowImage and ResetBuffer never
		/// dispose an image that is still displayed.
		/// </summary>
		Bitmap shown;
		int frame;
		bool wave;
		WaveOutPlayer player;
		readonly Size referenceSize = new Size(455, 370);

		/// <summary>
		/// ウインドウを初期化します
		/// </summary>
		public PreviewWindow()
		{
			picture = new PictureBox();
			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.BackColor = Color.DimGray;
			Panel bar = new Panel();
			bar.Dock = DockStyle.Bottom;
			bar.Height = 28;
			playButton = new Button();
			playButton.Text = "再生";
			playButton.SetBounds(3, 2, 60, 23);
			playButton.Click += new EventHandler(playButton_Click);
			frameLabel = new Label();
			frameLabel.SetBounds(70, 7, 200, 18);
			bar.Controls.AddRange(new Control[] { playButton, frameLabel });
			timer = new Timer();
			timer.Tick += new EventHandler(timer_Tick);

			Controls.AddRange(new Control[] { picture, bar });
			Text = "プレビュー";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Size = referenceSize;
		}

		/// <summary>
		/// ウインドウの初期サイズです
		/// </summary>
		public Size ReferenceSize
		{
			get { return referenceSize; }
		}

		/// <summary>
		/// プロジェクトの情報を与えるホスト
		/// </summary>
		public IHost IHost
		{
			get { return host; }
			set { host = value; }
		}

		/// <summary>
		/// 再生中に音声を鳴らすかどうか
		/// </summary>
		public bool WavePlayer
		{
			get { return wave; }
			set { wave = value; }
		}

		/// <summary>
		/// 表示中のフレームです。設定すると、取っておいた画像か新しく描いた画像を表示します
		/// </summary>
		public int Frame
		{
			get { return frame; }
			set
			{
				// Without a host, or for a value outside 0 to ProjectLength − 1, the call is
				// ignored and the current frame stays as it was.
				if (host == null || value < 0 || value >= host.ProjectLength) return;
				frame = value;
				// Shows the last valid index: for a 100-frame project this reads "0 / 99".
				frameLabel.Text = string.Format("{0} / {1}", value, host.ProjectLength - 1);
				if (CheckBuffer(value))
				{
					ShowImage(buffer[value]);
					OnChangeFrame(new FrameChangeEventArgs(value, false));
				}
				else OnChangeFrame(new FrameChangeEventArgs(value, true));
			}
		}

		/// <summary>
		/// 表示中のフレームの画像を設定し、RAMに取っておきます
		/// </summary>
		public Bitmap FrameImage
		{
			set
			{
				// Estimate of 4 bytes per pixel. A 1920×1080 frame is 8,294,400 bytes, so about 64
				// such frames fit under the limit.
				long bytes = 4L * value.Width * value.Height;
				// A frame that is already cached keeps its first bitmap. The new one is only
				// shown, and ShowImage disposes it later because it is not in the buffer.
				if (!buffer.ContainsKey(frame) && bufferBytes + bytes <= BufferLimit)
				{
					buffer[frame] = value;
					bufferBytes += bytes;
				}
				ShowImage(value);
			}
		}

		/// <summary>
		/// フレームの画像がRAMにあるかどうかを返します
		/// </summary>
		public bool CheckBuffer(int index)
		{
			return buffer.ContainsKey(index);
		}

		/// <summary>
		/// RAMに取っておいた画像を捨てます(プロジェクトが変わったとき)
		/// </summary>
		public void ResetBuffer()
		{
			foreach (Bitmap image in buffer.Values)
			{
				// The shown bitmap survives because the PictureBox still draws it. Once the buffer
				// is cleared it is no longer cached, so the next ShowImage disposes it.
				if (image != shown) image.Dispose();
			}
			buffer.Clear();
			bufferBytes = 0;
		}

		/// <summary>
		/// 表示中の画像とフレーム番号を消します(別のプロジェクトにしたとき)
		/// </summary>
		public void ClearImage()
		{
			ShowImage(null);
			frameLabel.Text = "";
		}

		/// <summary>
		/// 再生中なら止め、止まっていれば再生します
		/// </summary>
		public void PlayAndStop()
		{
			if (timer.Enabled)
			{
				Stop();
				return;
			}
			if (host == null || host.ProjectLength < 1) return;
			// Interval from the frame rate: at 30 fps, 1000 / 30 = 33.3, which truncates to 33 ms.
			// Math.Max keeps the interval at least 1 ms.
			timer.Interval = Math.Max(1, (int)(1000 / host.ProjectFrameRate));
			// A new player is made for each start of playback. Stop disposes it and sets it back
			// to null.
			if (wave) player = new WaveOutPlayer();
			playButton.Text = "停止";
			timer.Start();
		}

		/// <summary>
		/// 再生を止めます
		/// </summary>
		public void Stop()
		{
			timer.Stop();
			playButton.Text = "再生";
			if (player != null)
			{
				player.Dispose();
				player = null;
			}
		}

		void ShowImage(Bitmap image)
		{
			Bitmap old = shown;
			shown = image;
			picture.Image = image;
			// The previous image is disposed only if it is not the new one and is not held in the
			// cache.
			if (old != null && old != image && !buffer.ContainsValue(old)) old.Dispose();
		}

		void timer_Tick(object sender, EventArgs e)
		{
			// After the last frame, playback wraps back to frame 0.
			int next = frame + 1 < host.ProjectLength ? frame + 1 : 0;
			Frame = next;
			if (player != null && AudioRequest != null)
			{
				WAVEFORMATEX format = ReferenceData.WaveFormat;
				// Bytes for one frame, rounded down to a whole number of sample blocks. For
				// example, 176,400 bytes/s at 30 fps gives 5,880, which with a block align of 4
				// stays 5,880.
				int length = (int)(format.nAvgBytesPerSec / host.ProjectFrameRate) / format.nBlockAlign * format.nBlockAlign;
				AudioRequestEventArgs args = new AudioRequestEventArgs(next, length);
				AudioRequest(this, args);
				if (args.Data != null) player.Write(args.Data);
			}
		}

		void playButton_Click(object sender, EventArgs e)
		{
			PlayAndStop();
		}

		void OnChangeFrame(FrameChangeEventArgs e)
		{
			if (ChangeFrame != null) ChangeFrame(this, e);
		}

		/// <summary>
		/// 閉じるボタンでは隠すだけにします(ウインドウメニューからまた表示します)
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close by the user is turned into hiding. Other reasons, such as the
			// application exiting, close the form normally.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				timer.Dispose();
				// Cached bitmaps are disposed here, except the one still shown.
				ResetBuffer();
			}
			base.Dispose(disposing);
		}
	}
}
