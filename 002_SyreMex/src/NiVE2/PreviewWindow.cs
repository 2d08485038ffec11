/*
 * Hosts the preview pane for one composition: it renders the frame at the current time, steps and
 * plays through frames, and lets the mouse move, rotate and scale layers or move the camera.
 * Normal playback runs PlayLoop on the UI thread. It advances time by frame intervals measured
 * with the performance counter and pumps messages so the buttons keep working. RAM preview first
 * runs CacheRam, which is posted with BeginInvoke and watched by timer2, to render frames into a
 * memory cache. Then button3's handler calls Play, which reads the cached duration through
 * EndInvoke and starts RamPlayLoop to replay the cache with its audio. The flags play, ram,
 * cacheComplete and abort are shared by these loops and handlers and decide which branch each
 * takes; Stop ends playback and releases the cache and audio.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Media;
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin;
using NiVE2.Plugin.Utils;
using NiVE2.Utils;
using NiVE2.Utils.Cache;
using NiVE2.Utils.History;

namespace NiVE2
{
	/// <summary>
	/// MDI child form whose rendering, seeking and transforms go through the composition field.
	/// </summary>
	internal class PreviewWindow : MdiChildForm
	{
		//イベント
		public event EventHandler FrameCursorChanged;
		/// <summary>
		/// Raised by button6's handler when a RAM preview starts filling its cache.
		/// </summary>
		public event EventHandler StartCacheRam;
		/// <summary>
		/// Raised by button3's handler when caching is done and RAM playback begins.
		/// </summary>
		public event EventHandler EndCacheRam;

		/// <summary>
		/// Windows message for a vertical wheel turn; WndProc handles it to step the zoom.
		/// </summary>
		const int WM_MOUSEWHEEL = 0x20A;

		#region フィールド

		/// <summary>
		/// Zoom presets, largest first: 32, 16, 8 and so on down to 0.0625, each half the one
		/// before; filled by the static constructor.
		/// </summary>
		private static readonly float[] scale;
		/// <summary>
		/// Index into scale for the current zoom; the wheel moves it one preset at a time. It may
		/// equal scale.Length when the zoom is below the smallest preset.
		/// </summary>
		private int sIndex;

		/// <summary>
		/// Display updates made since the last timer1 tick; reset each second after being shown in
		/// label2.
		/// </summary>
		private int count;
		/// <summary>
		/// During RAM playback, the frames advanced since the last tick, skipped ones included, so
		/// label2 can show it next to count.
		/// </summary>
		private int rcount;

		//マウスの位置
		private int sx;
		/// <summary>
		/// sx and sy hold the press point of the current drag; Shift-constrained moves measure from
		/// here.
		/// </summary>
		private int sy;

		/// <summary>
		/// Last pointer position seen during a drag; unconstrained moves send the step from here,
		/// and it is updated on each move.
		/// </summary>
		private int nx;
		private int ny;

		/// <summary>
		/// True from a press on the image until release, while a realtime layer or camera transform
		/// is open on the composition.
		/// </summary>
		private bool click;

		/// <summary>
		/// play means a playback loop is running and ram means a RAM preview is caching or playing;
		/// the loops poll play to know when to exit.
		/// </summary>
		private bool play;
		private bool ram;

		/// <summary>
		/// Set when caching should stop or has finished; pressing play during caching sets it
		/// early, which ends CacheRam's loop with what is already cached.
		/// </summary>
		private bool cacheComplete;

		/// <summary>
		/// Set by Abort while caching; CacheRam then clears the cache and returns 0, so Play calls
		/// Stop instead of playing.
		/// </summary>
		private bool abort;

		/// <summary>
		/// Performance-counter ticks per frame, e.g. a frequency of 10,000,000 at 30 fps gives
		/// 333,333.
		/// </summary>
		private long interval;

		/// <summary>
		/// Current preview time in seconds; the Time and InternalTime setters keep it and label1 in
		/// step.
		/// </summary>
		private double time;

		/// <summary>
		/// Seconds per frame, 1 / FrameRate, recomputed by CacheRam and by both loops.
		/// </summary>
		private double addTime;

		/// <summary>
		/// Chooses WavePlayer over SoundPlayer; it is read from settings before audio is loaded, so
		/// stopping uses the same player that started.
		/// </summary>
		private bool useWave;

		private bool forceRefresh;

		/// <summary>
		/// Two audio back ends; useWave picks which one is loaded and played. The SoundPlayer's
		/// MemoryStream is disposed when its audio is stopped.
		/// </summary>
		private SoundPlayer sp;
		private WavePlayer wp;

		/// <summary>
		/// Frames rendered by CacheRam for RAM preview; disposed in Stop when RAM playback ends.
		/// </summary>
		private CacheDataList cache;

		/// <summary>
		/// Handle of the posted CacheRam call; Play passes it to EndInvoke to get the cached
		/// duration, and timer2 polls IsCompleted.
		/// </summary>
		private IAsyncResult async;

		private ICompositionControl composition;

		/// <summary>
		/// Frame captured by imageFlatButton1 for comparison; shown while imageFlatButton2 is held
		/// down.
		/// </summary>
		private NBitmap snapshot;

		/// <summary>
		/// Passed to Invoke inside the loops so pending clicks, timer ticks and paints are
		/// processed between frames; without it nothing could clear play or set the caching flags.
		/// </summary>
		private readonly MethodInvoker DoEvents = Application.DoEvents;

		#endregion

		#region プロパティ

		/// <summary>
		/// Seeks: stops playback, rounds and clamps the value to a valid frame time, hands it to
		/// the composition and redraws.
		/// </summary>
		public double Time
		{
			get
			{
				return time;
			}
			set
			{
				if (ram && !play)
				{
					//RAMプレビュー中に再生済みバッファ内で再び指定された場合は再生する
					button3.PerformClick();
					return;
				}

				// Stopping first ends any running loop so it cannot overwrite the new time.
				Stop();

				if (composition != null)
				{
					// Rounds half to even at ReferenceData.MinimumTimeDigit places. Values below 0
					// become 0, and values at or past the last frame's start become Length minus
					// one frame; e.g. Length 10 s at 30 fps clamps to about 9.9667.
					double t = Math.Round(value, ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
					if (t < 0)
					{
						t = 0;
					}
					else if (t >= composition.Length - (1 / composition.FrameRate))
					{
						t = Math.Round(composition.Length - (1 / composition.FrameRate), ReferenceData.MinimumTimeDigit, MidpointRounding.ToEven);
					}
					time = t;

					label1.Text = TimeUtils.GetTimeText(time, composition.FrameRate);

					//コンポジションに投げる
					if (composition != null)
					{
						composition.FrameCursor = t;
						// Read back so time matches the value the composition actually took.
						time = composition.FrameCursor;

						// Holding Alt skips the redraw unless ForceRefresh is set; the bounding
						// box is drawn over the rendered frame.
						if (!KeyState.DownAlt() || forceRefresh)
						{
							previewPanel1.BitmapImage = composition.RenderingBoundingBox(composition.RenderingImage(time), time);
						}

						// With Ctrl held the seek also scrubs audio: one frame's worth of sound at
						// the new time is rendered and played.
						if (KeyState.DownCtrl() && composition.CheckAudio())
						{
							byte[] audio = composition.RenderingAudio(time, 1 / composition.FrameRate);
							if (audio != null)
							{
								// Stops whichever player was last used, disposing the
								// SoundPlayer's stream, before the setting is read again.
								if (useWave)
								{
									wp.Stop();
								}
								else
								{
									sp.Stop();
									if (sp.Stream != null)
									{
										sp.Stream.Dispose();
										sp.Stream = null;
									}
								}
								useWave = SettingManager.Manager.UseWavePlayer;

								LoadAudio(audio);

								if (useWave)
								{
									wp.Play();
								}
								else
								{
									sp.Play();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Time setter used by the play loops: no rounding or clamping. It wraps to 0 at the
		/// composition length, and in RAM mode it leaves drawing to the loop that shows cached
		/// frames.
		/// </summary>
		private double InternalTime
		{
			get
			{
				return time;
			}
			set
			{
				time = value;
				if (time >= composition.Length)
				{
					time = 0;
				}
				label1.Text = TimeUtils.GetTimeText(time, composition.FrameRate);

				if (!ram)
				{
					previewPanel1.BitmapImage = composition.RenderingImage(time);
				}

				// Reports the position back to the composition without going through the seek path
				// that Time uses.
				composition.SetFrameCursorFromPreview(time);
			}
		}

		/// <summary>
		/// マウス操作のプレビューの有効を取得、または設定します。
		/// </summary>
		public bool EnableMovePreview
		{
			get
			{
				return previewPanel1.EnableMovePreview;
			}
			set
			{
				previewPanel1.EnableMovePreview = value;
			}
		}

		/// <summary>
		/// BoundingBoxを毎回再描画するかどうかを取得、または設定します。
		/// </summary>
		public bool ForceRefresh
		{
			get
			{
				return forceRefresh;
			}
			set
			{
				forceRefresh = value;
			}
		}

		/// <summary>
		/// プレビューに表示するNBitmapを取得、または設定します。
		/// </summary>
		public NBitmap BitmapImage
		{
			get
			{
				return previewPanel1.BitmapImage;
			}
			set
			{
				previewPanel1.BitmapImage = value;
			}
		}

		/// <summary>
		/// Switching compositions closes any open drag transform on the old one, unsubscribes from
		/// it and stops playback. It then subscribes to the new one and seeks to its frame cursor,
		/// which renders the first image. Null disables the controls and clears the image.
		/// </summary>
		public ICompositionControl Composition
		{
			get
			{
				return composition;
			}
			set
			{
				if (composition != value)
				{
					if (composition != null)
					{
						if (click)
						{
							click = false;
							if (selectableRadioButton5.Checked)
							{
								composition.EndCameraRealtimeTransform();
							}
							else
							{
								composition.EndLayerRealtimeTransform();
							}
						}

						composition.FrameCursorChanged -= composition_FrameCursorChanged;

						Stop();
					}

					composition = value;

					if (composition != null)
					{
						ChangeEnableButton(true, false);
						ChangeEnableTool(true);

						composition.FrameCursorChanged += composition_FrameCursorChanged;
						Time = composition.FrameCursor;
					}
					else
					{
						ChangeEnableButton(false, false);
						ChangeEnableTool(false);
					}
				}
			}
		}

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Builds scale as 32 / 2^i for i = 0 to 9, e.g. scale[5] = 1 and scale[9] = 0.0625.
		/// </summary>
		static PreviewWindow()
		{
			scale = new float[10];
			float tScale = 1;
			for (int i = 0; i < scale.Length; i++)
			{
				scale[i] = 32 / tScale;
				tScale *= 2;
			}
		}

		public PreviewWindow()
		{
			InitializeComponent();

			Size = new Size(711, 372);

			Initialize();

			sp = new SoundPlayer();
			wp = new WavePlayer();

			previewPanel1.ImageScale = 1;
			previewPanel1.BackColor = SettingManager.Manager.ImageBackColor;
			imageFlatButton4.BackColor = SettingManager.Manager.ImageBackColor;

			// Index 5 is the 1.0 preset, which matches the ImageScale set above.
			sIndex = 5;

			// One shared group makes the five tool buttons exclusive. The items added below are
			// the sub-tools each button cycles through, in the index order that MouseDown and
			// MouseMove switch on.
			RadioButtonGroup radioButtonGroup = new RadioButtonGroup();
			selectableRadioButton1.Group = radioButtonGroup;
			selectableRadioButton2.Group = radioButtonGroup;
			selectableRadioButton3.Group = radioButtonGroup;
			selectableRadioButton4.Group = radioButtonGroup;
			selectableRadioButton5.Group = radioButtonGroup;

			selectableRadioButton1.AddItem("選択・プレビュー移動ツール", Properties.Resources.PreviewCursor);
			selectableRadioButton2.AddItem("移動ツール", Properties.Resources.SelectCursor);

			selectableRadioButton3.AddItem("回転ツール", Properties.Resources.RotateCursor);
			selectableRadioButton3.AddItem("X回転ツール", Properties.Resources.RotateXCursor);
			selectableRadioButton3.AddItem("Y回転ツール", Properties.Resources.RotateYCursor);
			selectableRadioButton3.AddItem("Z回転ツール", Properties.Resources.RotateZCursor);

			selectableRadioButton4.AddItem("拡大縮小ツール", Properties.Resources.ScaleCursor);
			selectableRadioButton4.AddItem("幅拡大縮小ツール", Properties.Resources.WidthScaleCursor);
			selectableRadioButton4.AddItem("高さ拡大縮小ツール", Properties.Resources.HeightScaleCursor);

			selectableRadioButton5.AddItem("カメラ軌道ツール", Properties.Resources.CameraOrbitCursor);
			selectableRadioButton5.AddItem("カメラXYツール", Properties.Resources.CameraXYCursor);
			selectableRadioButton5.AddItem("カメラZツール", Properties.Resources.CameraZCursor);

			// Scales the fixed bottom panels by the vertical DPI ratio so their controls fit at
			// high DPI.
			splitContainer1.Panel2MinSize = (int)(splitContainer1.Panel2MinSize * GeneralUtils.DpiYRate);
			splitContainer2.Panel2MinSize = (int)(splitContainer2.Panel2MinSize * GeneralUtils.DpiYRate);
		}

		#endregion

		#region メソッド

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_MOUSEWHEEL:
				{
					// The wheel delta is the signed high word of WParam. A positive value (wheel
					// turned forward) moves to a larger preset, zooming in.
					short delta = (short)((int)m.WParam.ToInt64() >> 16 & ushort.MaxValue);

					if (delta > 0)
					{
						if (sIndex > 0)
						{
							sIndex--;
							previewPanel1.ImageScale = scale[sIndex];
						}
					}
					else
					{
						if (sIndex < scale.Length - 1)
						{
							sIndex++;
							previewPanel1.ImageScale = scale[sIndex];
						}
					}
				}
				break;
			}

			// The message still goes to the base procedure after the zoom step.
			base.WndProc(ref m);
		}

		/// <summary>
		/// Starts playback from time. In normal mode it posts PlayLoop. In RAM mode it first waits
		/// for CacheRam through EndInvoke and renders the audio for the cached span, then posts
		/// RamPlayLoop, or stops if nothing was cached.
		/// </summary>
		public void Play()
		{
			if (composition != null)
			{
				play = true;

				ChangeEnableTool(false);

				count = 0;
				rcount = 0;

				//ボタンの背景を変更
				Point tp = Cursor.Position;
				// PointToClient of the screen origin gives the negative of the button's screen
				// position, so adding it turns the cursor's screen position into button
				// coordinates for the hover check.
				Point bp = button3.PointToClient(new Point());
				tp.X += bp.X;
				tp.Y += bp.Y;

				previewPanel1.ShowGrid = false;
				if (tp.X > 0 && tp.X < button3.Width && tp.Y > 0 && tp.Y < button3.Height)
				{
					button3.BackgroundImage = Properties.Resources.StopOnMouse;
				}
				else
				{
					button3.BackgroundImage = Properties.Resources.Stop;
				}

				if (ram)
				{
					//RAMプレビューの再生
					if (cache.Count > 0)
					{
						// Blocks until CacheRam has returned; the result is the cached duration in
						// seconds. The local time shadows the field, so this.time below is the
						// start position.
						object result = this.EndInvoke(async);
						double time = 0;
						byte[] audio = null;

						if (result != null)
						{
							time = (double)result;
						}

						if (time > 0)
						{
							if (composition.CheckAudio())
							{
								audio = composition.RenderingAudio(this.time, time);
							}

							timer1.Start();
							// Posted rather than called, so Play returns and the click handler
							// finishes before the loop starts.
							this.BeginInvoke(new System.Action<byte[]>(RamPlayLoop), audio);
						}
						else
						{
							Stop();
						}
					}
				}
				else
				{
					//通常の再生
					timer1.Start();
					this.BeginInvoke(new MethodInvoker(PlayLoop));
				}
			}
		}

		/// <summary>
		/// Goes through button3 so the RAM-preview states are handled the same as a click.
		/// </summary>
		public void PlayOrStop()
		{
			button3.PerformClick();
		}

		public void RamPreview()
		{
			// Does nothing while button6 is disabled, which is when there is no composition or a
			// RAM preview is in progress.
			if (button6.Enabled)
			{
				button6.PerformClick();
			}
		}

		/// <summary>
		/// Does nothing unless playing. Resets the button image and the rate display, tears down a
		/// RAM preview's cache and audio, and writes the reached time back to the composition with
		/// a change notification.
		/// </summary>
		public void Stop()
		{
			if (play)
			{
				play = false;

				ChangeEnableTool(true);

				timer1.Stop();
				label2.Text = "";

				//ボタンの背景を変更
				Point tp = Cursor.Position;
				Point bp = button3.PointToClient(new Point());
				tp.X += bp.X;
				tp.Y += bp.Y;

				if (tp.X > 0 && tp.X < button3.Width && tp.Y > 0 && tp.Y < button3.Height)
				{
					button3.BackgroundImage = Properties.Resources.PlayOnMouse;
				}
				else
				{
					button3.BackgroundImage = Properties.Resources.Play;
				}

				if (ram)
				{
					button6.Enabled = true;
					ram = false;

					//キャッシュから取得しているBitmapを解放されないようにする
					previewPanel1.BitmapImage = previewPanel1.BitmapImage.Copy();
					// Clearing and then disposing the cache frees the locked frames; the copy
					// above keeps the displayed frame alive.
					cache.ClearCache(true);
					cache.Dispose();

					if (useWave)
					{
						wp.Stop();
					}
					else
					{
						sp.Stop();
						if (sp.Stream != null)
						{
							sp.Stream.Dispose();
							sp.Stream = null;
						}
					}
				}

				if (composition != null)
				{
					// The loops only reported time through SetFrameCursorFromPreview; this commits
					// it and raises the composition's event.
					composition.FrameCursor = time;
					composition.FireFrameCursorChanged();
				}

				previewPanel1.ShowGrid = imageCheckBox1.Checked;
			}
		}

		public void NextFrame()
		{
			// The frame buttons are disabled during a RAM preview, so these methods do nothing
			// then.
			if (button4.Enabled)
			{
				button4.PerformClick();
			}
		}

		public void PreviousFrame()
		{
			if (button2.Enabled)
			{
				button2.PerformClick();
			}
		}

		public void GotoFirstFrame()
		{
			if (button1.Enabled)
			{
				button1.PerformClick();
			}
		}

		public void GotoLastFrame()
		{
			if (button5.Enabled)
			{
				button5.PerformClick();
			}
		}

		public void Abort()
		{
			// While caching (ram set but not playing), the flag lets CacheRam end at its next loop
			// check instead of stopping at once.
			if (play)
			{
				Stop();
			}
			else if (ram)
			{
				//モーダルでキャンセルしない場合
				abort = true;
			}
		}

		/// <summary>
		/// After the panel fits the image, sIndex is set to the first preset not larger than the
		/// new scale; e.g. 0.3 gives index 7 (0.25), so the wheel continues from the nearest
		/// preset. Below 0.0625 nothing matches and sIndex becomes scale.Length, so one step in
		/// lands on the last entry.
		/// </summary>
		public void FitImage()
		{
			previewPanel1.FitImage();

			sIndex = Array.FindIndex(scale, (float x) =>
			{
				return x <= previewPanel1.ImageScale;
			});

			if (sIndex < 0)
			{
				if (previewPanel1.ImageScale > 32)
				{
					sIndex = 0;
				}
				else
				{
					sIndex = scale.Length;
				}
			}
		}

		/// <summary>
		/// プレビュー表示のための初期バウンディングボックスデータをコンポジットします。
		/// </summary>
		public void RefreshBoundingBox()
		{
			// Reassigning Time re-renders the frame and its bounding box; skipped during playback
			// because the setter would stop it.
			if(!play)
			{
				Time = time;
			}
		}

		public void ClearSnapshot()
		{
			if (snapshot != null)
			{
				snapshot.Dispose();
				snapshot = null;
			}
		}

		/// <summary>
		/// Runs on the UI thread after button6's handler posts it, and pumps messages each frame.
		/// It renders from time forward until cacheComplete or abort is set, the composition ends,
		/// the cache manager reports memory pressure, or the cache reaches the RamPreviewCache
		/// budget. Returns the cached span in seconds, or 0 after an abort.
		/// </summary>
		private double CacheRam()
		{
			try
			{
				cache = new CacheDataList();

				double startTime = time;
				double length = time;
				addTime = 1 / composition.FrameRate;

				long ramCache = SettingManager.Manager.RamPreviewCache;

				while (!cacheComplete
					&& !abort
					&& length < composition.Length
					&& !CacheManager.Manager.OverMemory
					&& cache.OnMemoryDataSize < ramCache)
				{
					CacheData cacheData = new CacheData(composition.RenderingImage(length));
					// Locked and protected from deletion so the frames stay in memory for
					// playback.
					cacheData.LockData();
					cacheData.SuppressDelete = true;
					cache.AddCache(cacheData);
					if (composition.CheckAudio())
					{
						// Each frame's audio is charged against the budget; e.g. 44,100 samples/s
						// at 30 fps with 4-byte blocks reserves ceil(1470) * 4 = 5,880 bytes per
						// frame.
						ramCache -= (long)Math.Ceiling(ReferenceData.WaveFormat.nSamplesPerSec * addTime) * ReferenceData.WaveFormat.nBlockAlign;
					}

					// Lets timer2 update the cached count and lets play or Abort set the flags
					// this loop checks.
					this.Invoke(DoEvents);

					length += addTime;
				}

				if (abort)
				{
					cache.ClearCache(true);
				}
				else
				{
					// Marks caching as done so the next button3 click plays instead of ending the
					// cache.
					cacheComplete = true;

					return length - startTime;
				}
				return 0;
			}
			catch
			{
				throw;
			}
		}

		#endregion

		#region バックグラウンド処理

		/// <summary>
		/// Disabling also clears the image; with changeImage set, enabling re-renders the current
		/// frame.
		/// </summary>
		private void ChangeEnableButton(bool enable, bool changeImage)
		{
			button1.Enabled = button2.Enabled = button3.Enabled = button4.Enabled = button5.Enabled = button6.Enabled = previewPanel1.Enabled = enable;

			if (!enable)
			{
				previewPanel1.BitmapImage = null;
			}
			else if (changeImage)
			{
				previewPanel1.BitmapImage = composition.RenderingImage(time);
			}
		}

		/// <summary>
		/// Grid, snapshot, channel and background tools are switched off during playback and
		/// caching.
		/// </summary>
		private void ChangeEnableTool(bool enable)
		{
			imageCheckBox1.Enabled = imageCheckBox2.Enabled = imageFlatButton1.Enabled = imageFlatButton2.Enabled = imageFlatButton3.Enabled = imageFlatButton4.Enabled = enable;
		}

		/// <summary>
		/// Advances one frame each time the elapsed ticks exceed interval, rendering through
		/// InternalTime, until Stop clears play. It moves at most one frame per pass, so slow
		/// rendering slows playback instead of skipping frames.
		/// </summary>
		private void PlayLoop()
		{
			addTime = 1 / composition.FrameRate;
			interval = (long)(Stopwatch.Frequency * addTime);
			long restTimer = 0;

			long bTime = 0;
			TimeUtils.QueryPerformanceCounter(out bTime);
			while (play)
			{
				long cTime = 0;
				TimeUtils.QueryPerformanceCounter(out cTime);
				long subTimer = cTime - bTime + restTimer;

				if (subTimer > interval)
				{
					// The remainder carries into the next measure so rounding does not build up;
					// e.g. with interval 333,333 and 350,000 elapsed, 16,667 is kept.
					restTimer = subTimer % interval;
					bTime = cTime;

					InternalTime += addTime;
					count++;
				}

				this.Invoke(DoEvents);
			}
		}

		/// <summary>
		/// Replays the cached frames from startTime until play is cleared, restarting the audio on
		/// each pass. When several intervals have gone by, it jumps ahead by that many frames to
		/// keep real-time pace.
		/// </summary>
		private void RamPlayLoop(byte[] audio)
		{
			addTime = 1 / composition.FrameRate;
			interval = (long)(Stopwatch.Frequency * addTime);
			long restTimer = 0;

			double startTime = time;

			useWave = SettingManager.Manager.UseWavePlayer;
			if (audio != null)
			{
				LoadAudio(audio);
			}

			while (play)
			{
				// Local index into cache; it shadows the zoom field of the same name.
				long sIndex = 0;

				InternalTime = startTime;

				BitmapImage = (NBitmap)cache[0].Data;

				this.Invoke(DoEvents);

				long bTime = 0;
				TimeUtils.QueryPerformanceCounter(out bTime);

				if (audio != null)
				{
					if (useWave)
					{
						wp.Play();
					}
					else
					{
						sp.Play();
					}
				}

				while (play && sIndex < cache.Count)
				{
					long cTime = 0;
					TimeUtils.QueryPerformanceCounter(out cTime);
					long subTimer = cTime - bTime + restTimer;

					if (subTimer > interval)
					{
						//コマ落ち(生じると思われる)
						int ss = (int)(subTimer / interval);

						// E.g. interval 333,333 and 1,000,000 elapsed gives ss = 3 frames, and the
						// 1 tick left over carries on.
						restTimer = subTimer % interval;
						bTime = cTime;

						sIndex += ss;

						if (sIndex < cache.Count)
						{
							BitmapImage = (NBitmap)cache[(int)sIndex].Data;
						}

						// count rises once per displayed update and rcount by the frames advanced,
						// so a gap between them in label2 shows dropped frames.
						count++;
						rcount += ss;

						InternalTime += ss * addTime;
					}

					this.Invoke(DoEvents);
				}

				// Audio stops at the end of each pass and restarts with the next one.
				if (audio != null)
				{
					if (useWave)
					{
						wp.Stop();
					}
					else
					{
						sp.Stop();
					}
				}
			}
		}

		/// <summary>
		/// SoundPlayer needs a complete stream, so a format header for ReferenceData.WaveFormat,
		/// sized to the data, is written before the samples and the stream is rewound; WavePlayer
		/// takes the raw bytes.
		/// </summary>
		private void LoadAudio(byte[] audio)
		{
			if (useWave)
			{
				wp.Load(audio);
			}
			else
			{
				MemoryStream ms = new MemoryStream();
				byte[] head = PluginUtils.GetFormatData(ReferenceData.WaveFormat, IntPtr.Zero, audio.Length, false);
				ms.Write(head, 0, head.Length);
				ms.Write(audio, 0, audio.Length);
				ms.Position = 0;
				sp.Stream = ms;
				sp.Load();
			}
		}

		#endregion

		#region イベントハンドラ

		private void OnFrameCursorChanged()
		{
			if (FrameCursorChanged != null)
			{
				FrameCursorChanged(this, EventArgs.Empty);
			}
		}

		private void OnStartCacheRam()
		{
			if (StartCacheRam != null)
			{
				StartCacheRam(this, EventArgs.Empty);
			}
		}

		private void OnEndCacheRam()
		{
			if (EndCacheRam != null)
			{
				EndCacheRam(this, EventArgs.Empty);
			}
		}

		private void PreviewWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview is set, so these keys reach the form from its child controls. Pressing
			// the key of a tool that is already checked cycles its sub-tools; e.g. W on the Z
			// rotate tool (item 3 of 4) wraps to item 0.
			if (e.KeyData == Keys.H)
			{
				//選択・プレビュー移動ツール

				selectableRadioButton1.Checked = true;
			}
			else if (e.KeyData == Keys.V)
			{
				//移動ツール

				selectableRadioButton2.Checked = true;
			}
			else if (e.KeyData == Keys.W)
			{
				//回転ツール

				if (selectableRadioButton3.Checked)
				{
					selectableRadioButton3.SelectedItem = (selectableRadioButton3.SelectedItem + 1) % selectableRadioButton3.Count;
				}
				else
				{
					selectableRadioButton3.Checked = true;
				}
			}
			else if (e.KeyData == Keys.S)
			{
				//スケールツール

				if (selectableRadioButton4.Checked)
				{
					selectableRadioButton4.SelectedItem = (selectableRadioButton4.SelectedItem + 1) % selectableRadioButton4.Count;
				}
				else
				{
					selectableRadioButton4.Checked = true;
				}
			}
			else if (e.KeyData == Keys.C)
			{
				//カメラツール

				if (selectableRadioButton5.Checked)
				{
					selectableRadioButton5.SelectedItem = (selectableRadioButton5.SelectedItem + 1) % selectableRadioButton5.Count;
				}
				else
				{
					selectableRadioButton5.Checked = true;
				}
			}
		}

		//表示しているコンポジションのFrameCursorが変更された場合
		private void composition_FrameCursorChanged(object sender, EventArgs e)
		{
			// Follows frame cursor changes made elsewhere by seeking, which also stops playback.
			Time = composition.FrameCursor;
		}

		private void button_MouseEnter(object sender, EventArgs e)
		{
			// Any sender other than buttons 1 to 5 is treated as button6; the play/stop image
			// depends on play.
			if (button1 == (Button)sender)
			{
				button1.BackgroundImage = Properties.Resources.GotoStartFrameOnMouse;
			}
			else if (button2 == (Button)sender)
			{
				button2.BackgroundImage = Properties.Resources.PreviousFrameOnMouse;
			}
			else if (button3 == (Button)sender)
			{
				if (!play)
				{
					button3.BackgroundImage = Properties.Resources.PlayOnMouse;
				}
				else
				{
					button3.BackgroundImage = Properties.Resources.StopOnMouse;
				}
			}
			else if (button4 == (Button)sender)
			{
				button4.BackgroundImage = Properties.Resources.NextFrameOnMouse;
			}
			else if (button5 == (Button)sender)
			{
				button5.BackgroundImage = Properties.Resources.GotoEndFrameOnMouse;
			}
			else
			{
				button6.BackgroundImage = Properties.Resources.RamPreviewOnMouse;
			}
		}

		private void button_MouseLeave(object sender, EventArgs e)
		{
			if (button1 == (Button)sender)
			{
				button1.BackgroundImage = Properties.Resources.GotoStartFrame;
			}
			else if (button2 == (Button)sender)
			{
				button2.BackgroundImage = Properties.Resources.PreviousFrame;
			}
			else if (button3 == (Button)sender)
			{
				if (!play)
				{
					button3.BackgroundImage = Properties.Resources.Play;
				}
				else
				{
					button3.BackgroundImage = Properties.Resources.Stop;
				}
			}
			else if (button4 == (Button)sender)
			{
				button4.BackgroundImage = Properties.Resources.NextFrame;
			}
			else if (button5 == (Button)sender)
			{
				button5.BackgroundImage = Properties.Resources.GotoEndFrame;
			}
			else
			{
				button6.BackgroundImage = Properties.Resources.RamPreview;
			}
		}

		/// <summary>
		/// プレビューの最初のフレームに移動します。
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Time = 0;
		}

		/// <summary>
		/// プレビューの直前のフレームに移動します。
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			Time = time - (1 / composition.FrameRate);
		}

		/// <summary>
		/// プレビューに映像を表示します。
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			// One button with four roles. During caching it ends caching early. Once caching is
			// done it starts RAM playback, stopping timer2 and re-enabling the frame buttons.
			// During playback it stops, and otherwise it starts normal playback.
			if (ram)
			{
				//RAMプレビューの場合
				if (!cacheComplete)
				{
					cacheComplete = true;
				}
				else if (!play)
				{
					timer2.Stop();
					Play();
					OnEndCacheRam();
					button1.Enabled = button2.Enabled = button4.Enabled = button5.Enabled = true;
				}
				else
				{
					Stop();
				}
			}
			else
			{

				//通常のプレビューの場合
				if (play)
				{
					Stop();
				}
				else
				{
					Play();
				}
			}
		}

		/// <summary>
		/// プレビューの直後のフレームに移動します。
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			Time = time + (1 / composition.FrameRate);
		}

		/// <summary>
		/// プレビューの最後のフレームに移動します。
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			Time = composition.Length - (1 / composition.FrameRate);
		}

		private void button6_Click(object sender, EventArgs e)
		{
			// Starts a RAM preview: it resets the flags, disables navigation and tools, then posts
			// CacheRam and starts timer2 to watch it. The BeginInvoke result is kept for Play's
			// EndInvoke.
			if (play)
			{
				Stop();
			}

			if (composition != null)
			{
				abort = false;
				ram = true;
				cacheComplete = false;

				button1.Enabled = button2.Enabled = button4.Enabled = button5.Enabled = button6.Enabled = false;

				ChangeEnableTool(false);

				OnStartCacheRam();

				timer2.Start();
				async = this.BeginInvoke(new NiVE2.Utils.Func<double>(CacheRam));
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Runs each second during playback, so the counts read as frames per second next to
			// the composition rate; in RAM mode "30 (24) / 30.000" means 30 frames advanced and 24
			// drawn.
			if (ram)
			{
				//RAMプレビューの場合
				label2.Text = rcount.ToString() + " (" + count.ToString() + ") / " + composition.FrameRate.ToString("f3") + " フレーム";
			}
			else
			{
				//通常プレビューの場合
				label2.Text = count.ToString() + " / " + composition.FrameRate.ToString("f3") + " フレーム";
			}
			count = 0;
			rcount = 0;
		}

		//CacheRam中
		private void timer2_Tick(object sender, EventArgs e)
		{
			// Runs every 10 ms while caching and shows the cached frames and seconds; e.g. 45
			// frames at 30 fps shows 1.500s. Once CacheRam has returned, it clicks button3 to
			// start RAM playback.
			if (async != null)
			{
				if (async.IsCompleted)
				{
					//キャッシュ完了
					label2.Text = "";
					button3.PerformClick();
				}
				else
				{
					label2.Text = "キャッシュ済み: " + cache.Count.ToString() + "フレーム (" + (cache.Count / composition.FrameRate).ToString("f3") + "s)";
				}
			}
		}

		private void imageCheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			previewPanel1.ShowGrid = imageCheckBox1.Checked;
		}

		private void imageCheckBox2_CheckedChanged(object sender, EventArgs e)
		{
			previewPanel1.ShowTransparentGrid = imageCheckBox2.Checked;
		}

		private void imageFlatButton1_Click(object sender, EventArgs e)
		{
			if (composition != null)
			{
				// A new capture replaces and disposes the previous snapshot.
				ClearSnapshot();

				snapshot = composition.RenderingImage(time);
			}
		}

		private void imageFlatButton2_MouseDown(object sender, MouseEventArgs e)
		{
			if (snapshot != null)
			{
				previewPanel1.BitmapImage = snapshot;
			}
		}

		private void imageFlatButton2_MouseUp(object sender, MouseEventArgs e)
		{
			if (snapshot != null)
			{
				// On release it re-seeks to the current time, which redraws the live frame.
				Time = time;
			}
		}

		private void imageFlatButton3_Click(object sender, EventArgs e)
		{
			contextMenuStrip2.Show(imageFlatButton3, new Point(0, imageFlatButton3.Height));
		}

		private void imageFlatButton4_Click(object sender, EventArgs e)
		{
			// The chosen color applies to the panel and the button swatch and is saved to
			// settings.
			using (ColorDialog colorDialog = new ColorDialog())
			{
				colorDialog.Color = previewPanel1.BackColor;

				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					previewPanel1.BackColor = colorDialog.Color;
					imageFlatButton4.BackColor = colorDialog.Color;
					SettingManager.Manager.ImageBackColor = colorDialog.Color;
				}
			}
		}

		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			// Checks the quality item that matches the composition's ResolutionRate; any other
			// rate shows as full. Also clears the zoom text box.
			if (composition != null)
			{
				foreach (ToolStripMenuItem item in 画質RToolStripMenuItem.DropDownItems)
				{
					item.Checked = false;
				}

				if (composition.ResolutionRate == GeneralUtils.HalfResolution)
				{
					画質HToolStripMenuItem.Checked = true;
				}
				else if (composition.ResolutionRate == GeneralUtils.ThirdResolution)
				{
					画質TToolStripMenuItem.Checked = true;
				}
				else if (composition.ResolutionRate == GeneralUtils.QuarterResolution)
				{
					画質QToolStripMenuItem.Checked = true;
				}
				else if (composition.ResolutionRate == GeneralUtils.OctetResolution)
				{
					画質OToolStripMenuItem.Checked = true;
				}
				else
				{
					画質FToolStripMenuItem.Checked = true;
				}

				toolStripTextBox1.Text = "";
			}
		}

		private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
		{
			// Clears every check, then marks the panel's current ColorMode.
			for (int i = 0; i < contextMenuStrip2.Items.Count; i++)
			{
				if (contextMenuStrip2.Items[i] is ToolStripMenuItem)
				{
					((ToolStripMenuItem)contextMenuStrip2.Items[i]).Checked = false;
				}
			}

			switch (previewPanel1.ColorMode)
			{
				case PreviewColorMode.ARGB:
					フルカラーFToolStripMenuItem.Checked = true;
					break;
				case PreviewColorMode.R:
					赤RToolStripMenuItem.Checked = true;
					break;
				case PreviewColorMode.G:
					緑GToolStripMenuItem.Checked = true;
					break;
				case PreviewColorMode.B:
					青BToolStripMenuItem.Checked = true;
					break;
				case PreviewColorMode.A:
					アルファAToolStripMenuItem.Checked = true;
					break;
			}
		}

		private void contextMenuStrip2Item_Click(object sender, EventArgs e)
		{
			// Any item not matched earlier sets alpha.
			if (フルカラーFToolStripMenuItem == sender)
			{
				previewPanel1.ColorMode = PreviewColorMode.ARGB;
				imageFlatButton3.Image = Properties.Resources.ShowARGB;
			}
			else if (赤RToolStripMenuItem == sender)
			{
				previewPanel1.ColorMode = PreviewColorMode.R;
				imageFlatButton3.Image = Properties.Resources.ShowR;
			}
			else if (緑GToolStripMenuItem == sender)
			{
				previewPanel1.ColorMode = PreviewColorMode.G;
				imageFlatButton3.Image = Properties.Resources.ShowG;
			}
			else if (青BToolStripMenuItem == sender)
			{
				previewPanel1.ColorMode = PreviewColorMode.B;
				imageFlatButton3.Image = Properties.Resources.ShowB;
			}
			else
			{
				previewPanel1.ColorMode = PreviewColorMode.A;
				imageFlatButton3.Image = Properties.Resources.ShowA;
			}
		}

		private void イメージを中心に表示CToolStripMenuItem_Click(object sender, EventArgs e)
		{
			previewPanel1.ResetPosition();
		}

		private void 画面にスケールを合わせるSToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FitImage();
		}

		private void 背景色CToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Same as imageFlatButton4's handler.
			using (ColorDialog colorDialog = new ColorDialog())
			{
				colorDialog.Color = previewPanel1.BackColor;

				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					previewPanel1.BackColor = colorDialog.Color;
					imageFlatButton4.BackColor = colorDialog.Color;
					SettingManager.Manager.ImageBackColor = colorDialog.Color;
				}
			}
		}

		private void 画質RToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (composition != null)
			{
				// Applies the chosen rate. Only when it changed does it record an undo step, whose
				// action sets ResolutionRate on the composition to the old or the new rate.
				double oRate = composition.ResolutionRate;

				if (画質FToolStripMenuItem == sender)
				{
					composition.ResolutionRate = GeneralUtils.FullResolution;
				}
				if (画質HToolStripMenuItem == sender)
				{
					composition.ResolutionRate = GeneralUtils.HalfResolution;
				}
				if (画質TToolStripMenuItem == sender)
				{
					composition.ResolutionRate = GeneralUtils.ThirdResolution;
				}
				if (画質QToolStripMenuItem == sender)
				{
					composition.ResolutionRate = GeneralUtils.QuarterResolution;
				}
				if (画質OToolStripMenuItem == sender)
				{
					composition.ResolutionRate = GeneralUtils.OctetResolution;
				}

				if (composition.ResolutionRate != oRate)
				{
					NiVE2.Utils.Action<ICompositionProperty, double> action = (ICompositionProperty c, double rate) =>
					{
						c.ResolutionRate = rate;
					};
					OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(action, new object[] { composition.Composition, oRate }, new object[] { composition.Composition, composition.ResolutionRate }), HistoryMessage.ChangeResolutionRate));
				}
			}
		}

		private void 拡大率SToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Any sender not listed sets 4, the 400% item; sIndex is then resynced as in FitImage.
			if (拡大率125toolStripMenuItem == sender)
			{
				previewPanel1.ImageScale = 0.125f;
			}
			else if (拡大率25toolStripMenuItem == sender)
			{
				previewPanel1.ImageScale = 0.25f;
			}
			else if (拡大率50toolStripMenuItem == sender)
			{
				previewPanel1.ImageScale = 0.5f;
			}
			else if (拡大率100toolStripMenuItem == sender)
			{
				previewPanel1.ImageScale = 1;
			}
			else if (拡大率200toolStripMenuItem == sender)
			{
				previewPanel1.ImageScale = 2;
			}
			else
			{
				previewPanel1.ImageScale = 4;
			}

			sIndex = Array.FindIndex(scale, (float x) =>
			{
				return x <= previewPanel1.ImageScale;
			});

			if (sIndex < 0)
			{
				if (previewPanel1.ImageScale > 32)
				{
					sIndex = 0;
				}
				else
				{
					sIndex = scale.Length;
				}
			}
		}

		private void コンポジションの設定CToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (composition != null)
			{
				// The dialog edits a clone. The setting is replaced and an undo step recorded only
				// if the result differs by Equals.
				CompositionSetting oSetting = composition.Composition.Setting;

				using (CompositionSettingWindow compositionSettingWindow = new CompositionSettingWindow())
				{
					compositionSettingWindow.Setting = (CompositionSetting)oSetting.Clone();

					if (compositionSettingWindow.ShowDialog() == DialogResult.OK)
					{
						if (!oSetting.Equals(compositionSettingWindow.Setting))
						{
							composition.Composition.Setting = compositionSettingWindow.Setting;

							NiVE2.Utils.Action<ICompositionProperty, CompositionSetting> action = (ICompositionProperty c, CompositionSetting s) =>
							{
								c.Setting = s;
							};
							OnHistoryRequest(this, new HistoryEventArgs(HistoryFactory.MakeSingle(action, new object[] { composition.Composition, oSetting }, new object[] { composition.Composition, compositionSettingWindow.Setting }), HistoryMessage.ChangeCompositionSetting));
						}
					}
				}
			}
			else
			{
				MessageBox.Show("コンポジションが選択されていません", "エラー", MessageBoxButtons.OK);
			}
		}

		private void toolStripTextBox1_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter applies a percentage: "150" gives 1.5. Results above 32 become 32, and zero or
			// negative values keep the current scale. Text that does not parse leaves the scale as
			// it is, and the menu closes either way.
			if (e.KeyCode == Keys.Return)
			{
				float scale = 0;
				if (float.TryParse(toolStripTextBox1.Text, out scale))
				{
					scale *= 0.01f;
					if (scale > 32)
					{
						scale = 32;
					}
					else if (scale <= 0)
					{
						scale = previewPanel1.ImageScale;
					}

					previewPanel1.ImageScale = scale;

					sIndex = Array.FindIndex(PreviewWindow.scale, (float x) =>
					{
						return x <= previewPanel1.ImageScale;
					});

					if (sIndex < 0)
					{
						if (previewPanel1.ImageScale > 32)
						{
							sIndex = 0;
						}
						else
						{
							sIndex = PreviewWindow.scale.Length;
						}
					}
				}

				contextMenuStrip1.Close();
			}
		}

		private void previewPanel1_MouseDown(object sender, MouseEventArgs e)
		{
			// Begins a drag when the move-preview tool is off and nothing is playing or caching.
			// The hit test covers the composition's area at the current scale and offset, less
			// half a pixel; a press outside deselects all layers.
			if (composition != null && !previewPanel1.EnableMovePreview && !ram && !play)
			{
				PointF p = previewPanel1.PreviewPosition;
				Size s = composition.Composition.Size;
				if (p.X <= e.X && p.X + (s.Width - 0.5f) * previewPanel1.ImageScale > e.X && p.Y <= e.Y && p.Y + (s.Height - 0.5f) * previewPanel1.ImageScale > e.Y)
				{
					// A drag that was never ended is closed first so transforms do not nest.
					if (click)
					{
						if (selectableRadioButton5.Checked)
						{
							composition.EndCameraRealtimeTransform();
						}
						else
						{
							composition.EndLayerRealtimeTransform();
						}
					}

					click = true;

					sx = e.X;
					sy = e.Y;

					nx = e.X;
					ny = e.Y;

					// Picking converts the point to composition pixels and passes whether Ctrl or
					// Shift is held; the selection and camera tools do not pick.
					if (!selectableRadioButton1.Checked && !selectableRadioButton5.Checked)
					{
						composition.PickLayer((nx - previewPanel1.PreviewPosition.X) / previewPanel1.ImageScale, (ny - previewPanel1.PreviewPosition.Y) / previewPanel1.ImageScale, KeyState.DownCtrl() | KeyState.DownShift());
					}

					if (selectableRadioButton2.Checked)
					{
						composition.StartLayerRealtimeTransform(new string[] { "位置" });
					}
					else if (selectableRadioButton3.Checked)
					{
						// Sub-tool index: 0 all axes, 1 X, 2 Y, 3 Z.
						switch (selectableRadioButton3.SelectedItem)
						{
							case 1:
								composition.StartLayerRealtimeTransform(new string[] { "X回転" });
								break;
							case 2:
								composition.StartLayerRealtimeTransform(new string[] { "Y回転" });
								break;
							case 3:
								composition.StartLayerRealtimeTransform(new string[] { "Z回転" });
								break;
							default:
								composition.StartLayerRealtimeTransform(new string[] { "X回転", "Y回転", "Z回転" });
								break;
						}
					}
					else if (selectableRadioButton4.Checked)
					{
						composition.StartLayerRealtimeTransform(new string[] { "スケール" });
					}
					else if (selectableRadioButton5.Checked)
					{
						// Sub-tool 0 (orbit) changes position; 1 (XY) and 2 (Z) change position
						// and target together.
						switch (selectableRadioButton5.SelectedItem)
						{
							case 1:
							case 2:
								composition.StartCameraRealtimeTransform(new string[] { "位置", "目標点" });
								break;
							default:
								composition.StartCameraRealtimeTransform(new string[] { "位置" });
								break;
						}
					}
				}
				else
				{
					composition.RemoveSelectAll();
				}
			}
		}

		private void previewPanel1_MouseMove(object sender, MouseEventArgs e)
		{
			// During a drag, mouse offsets are divided by ImageScale to give composition pixels;
			// e.g. 10 screen pixels at 50% zoom is 20. Plain moves send the step since the last
			// event with Current, and Shift sends the total offset from the press point along the
			// larger axis with Begin.
			if (click)
			{
				if (selectableRadioButton2.Checked)
				{
					if (KeyState.DownShift())
					{
						if (Math.Abs(e.X - sx) > Math.Abs(e.Y - sy))
						{
							composition.MoveLayer((e.X - sx) / previewPanel1.ImageScale, 0, PropertyChangeMode.Begin);
						}
						else
						{
							composition.MoveLayer(0, (e.Y - sy) / previewPanel1.ImageScale, PropertyChangeMode.Begin);
						}
					}
					else
					{
						composition.MoveLayer((e.X - nx) / previewPanel1.ImageScale, (e.Y - ny) / previewPanel1.ImageScale, PropertyChangeMode.Current);
					}
				}
				else if (selectableRadioButton3.Checked)
				{
					if (selectableRadioButton3.SelectedItem == 3)
					{
						composition.RotateZLayer((e.X - nx) / previewPanel1.ImageScale, (e.Y - ny) / previewPanel1.ImageScale, PropertyChangeMode.Current);
					}
					else if (KeyState.DownShift())
					{
						if (Math.Abs(e.X - sx) > Math.Abs(e.Y - sy))
						{
							composition.RotateLayer((e.X - sx) / previewPanel1.ImageScale, 0, PropertyChangeMode.Begin);
						}
						else
						{
							composition.RotateLayer(0, (e.Y - sy) / previewPanel1.ImageScale, PropertyChangeMode.Begin);
						}
					}
					else
					{
						composition.RotateLayer((e.X - nx) / previewPanel1.ImageScale, (e.Y - ny) / previewPanel1.ImageScale, PropertyChangeMode.Current);
					}
				}
				else if (selectableRadioButton4.Checked)
				{
					switch (selectableRadioButton4.SelectedItem)
					{
						case 1:

							// Scale and orbit offsets are halved: 10 pixels at 100% gives 5.
							composition.ScaleLayer((e.X - nx) / previewPanel1.ImageScale * 0.5f, 0, PropertyChangeMode.Current);
							break;
						case 2:

							composition.ScaleLayer(0, (e.Y - ny) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Current);
							break;
						default:

							if (KeyState.DownShift())
							{
								if (Math.Abs(e.X - sx) > Math.Abs(e.Y - sy))
								{
									composition.ScaleLayer((e.X - sx) / previewPanel1.ImageScale * 0.5f, (e.X - sx) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Begin);
								}
								else
								{
									composition.ScaleLayer((e.Y - sy) / previewPanel1.ImageScale * 0.5f, (e.Y - sy) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Begin);
								}
							}
							else
							{
								composition.ScaleLayer((e.X - nx) / previewPanel1.ImageScale * 0.5f, (e.Y - ny) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Current);
							}
							break;
					}
				}
				else if (selectableRadioButton5.Checked)
				{
					switch (selectableRadioButton5.SelectedItem)
					{
						case 1:
							if (KeyState.DownShift())
							{
								if (Math.Abs(e.X - sx) > Math.Abs(e.Y - sy))
								{
									composition.MoveCameraXY((e.X - sx) / previewPanel1.ImageScale, 0, PropertyChangeMode.Begin);
								}
								else
								{
									composition.MoveCameraXY(0, (e.Y - sy) / previewPanel1.ImageScale, PropertyChangeMode.Begin);
								}
							}
							else
							{
								composition.MoveCameraXY((e.X - nx) / previewPanel1.ImageScale, (e.Y - ny) / previewPanel1.ImageScale, PropertyChangeMode.Current);
							}
							break;
						case 2:
							// Camera Z uses the vertical offset from the press point with Begin,
							// Shift or not.
							composition.MoveCameraZ(0, (e.Y - sy) / previewPanel1.ImageScale, PropertyChangeMode.Begin);
							break;
						default:

							if (KeyState.DownShift())
							{
								if (Math.Abs(e.X - sx) > Math.Abs(e.Y - sy))
								{
									composition.MoveCameraOrbit((e.X - sx) / previewPanel1.ImageScale * 0.5f, 0, PropertyChangeMode.Begin);
								}
								else
								{
									composition.MoveCameraOrbit(0, (e.Y - sy) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Begin);
								}
							}
							else
							{
								composition.MoveCameraOrbit((e.X - nx) / previewPanel1.ImageScale * 0.5f, (e.Y - ny) / previewPanel1.ImageScale * 0.5f, PropertyChangeMode.Current);
							}
							break;
					}
				}

				// Updated after every transform so the next Current step is relative to this
				// event.
				nx = e.X;
				ny = e.Y;
				return;
			}

			// Without a drag, shows the color of the pixel under the cursor.
			if (previewPanel1.BitmapImage != null)
			{
				int tx = (int)Math.Round((e.X - previewPanel1.PreviewPosition.X) / previewPanel1.ImageScale);
				int ty = (int)Math.Round((e.Y - previewPanel1.PreviewPosition.Y) / previewPanel1.ImageScale);
				if (tx > -1 && tx < previewPanel1.BitmapImage.Width && ty > -1 && ty < previewPanel1.BitmapImage.Height)
				{
					byte[] data = previewPanel1.BitmapImage.GetData();
					// Pixels are four bytes in B, G, R, A order, row by row; x 3, y 2 in a
					// 100-wide image starts at (2 * 100 + 3) * 4 = 812.
					int sIndex = (ty * previewPanel1.BitmapImage.Width + tx) * 4;

					pictureBox1.BackColor = Color.FromArgb(data[sIndex + 2], data[sIndex + 1], data[sIndex]);
					label5.Text = "R = " + data[sIndex + 2].ToString() + ", G = " + data[sIndex + 1].ToString() + ", B = " + data[sIndex].ToString() + ", A = " + data[sIndex + 3].ToString();
				}
				else
				{
					// Outside the image, the background color is shown instead.
					pictureBox1.BackColor = previewPanel1.BackColor;
					label5.Text = "R = " + previewPanel1.BackColor.R.ToString() + ", G = " + previewPanel1.BackColor.G.ToString() + ", B = " + previewPanel1.BackColor.B.ToString() + ", A = " + previewPanel1.BackColor.A.ToString();
				}
			}
		}

		private void previewPanel1_MouseUp(object sender, MouseEventArgs e)
		{
			// The current tool decides whether a camera or a layer transform is closed.
			if (click)
			{
				click = false;
				if (selectableRadioButton5.Checked)
				{
					composition.EndCameraRealtimeTransform();
				}
				else
				{
					composition.EndLayerRealtimeTransform();
				}
			}
		}

		//RadioButtonの選択状態が変更されたとき(EnableMovePreviewの状態により動かさない場合)
		private void selectableRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Only the first tool lets the mouse drag the preview; the others give the mouse to
			// the transforms.
			previewPanel1.EnableMovePreview = selectableRadioButton1.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Stop may already have disposed the cache, hence the Disposed check.
				if (cache != null && !cache.Disposed)
				{
					cache.Dispose();
				}
				if (sp != null)
				{
					sp.Dispose();
				}
				if (wp != null)
				{
					wp.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.previewPanel1 = new NiVE2.PreviewPanel();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.イメージを中心に表示CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率125toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率25toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率50toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率100toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率200toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.拡大率400toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.画面にスケールを合わせるSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.背景色CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質HToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質QToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.画質OToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.コンポジションの設定CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.selectableRadioButton5 = new NiVE2.SelectableRadioButton();
			this.selectableRadioButton4 = new NiVE2.SelectableRadioButton();
			this.selectableRadioButton3 = new NiVE2.SelectableRadioButton();
			this.selectableRadioButton2 = new NiVE2.SelectableRadioButton();
			this.selectableRadioButton1 = new NiVE2.SelectableRadioButton();
			this.imageFlatButton4 = new NiVE2.ImageFlatButton();
			this.imageFlatButton3 = new NiVE2.ImageFlatButton();
			this.imageFlatButton2 = new NiVE2.ImageFlatButton();
			this.imageFlatButton1 = new NiVE2.ImageFlatButton();
			this.imageCheckBox2 = new NiVE2.ImageFlatCheckBox();
			this.imageCheckBox1 = new NiVE2.ImageFlatCheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.button6 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.フルカラーFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.赤RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.緑GToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.青BToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.アルファAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.previewPanel1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.contextMenuStrip2.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel1MinSize = 1;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.label2);
			this.splitContainer1.Panel2.Controls.Add(this.label1);
			this.splitContainer1.Panel2.Controls.Add(this.button6);
			this.splitContainer1.Panel2.Controls.Add(this.button5);
			this.splitContainer1.Panel2.Controls.Add(this.button4);
			this.splitContainer1.Panel2.Controls.Add(this.button3);
			this.splitContainer1.Panel2.Controls.Add(this.button2);
			this.splitContainer1.Panel2.Controls.Add(this.button1);
			this.splitContainer1.Panel2MinSize = 40;
			this.splitContainer1.Size = new System.Drawing.Size(695, 335);
			this.splitContainer1.SplitterDistance = 294;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 0;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.IsSplitterFixed = true;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.previewPanel1);
			this.splitContainer2.Panel1MinSize = 1;
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.label5);
			this.splitContainer2.Panel2.Controls.Add(this.pictureBox1);
			this.splitContainer2.Panel2.Controls.Add(this.label4);
			this.splitContainer2.Panel2.Controls.Add(this.selectableRadioButton5);
			this.splitContainer2.Panel2.Controls.Add(this.selectableRadioButton4);
			this.splitContainer2.Panel2.Controls.Add(this.selectableRadioButton3);
			this.splitContainer2.Panel2.Controls.Add(this.selectableRadioButton2);
			this.splitContainer2.Panel2.Controls.Add(this.selectableRadioButton1);
			this.splitContainer2.Panel2.Controls.Add(this.imageFlatButton4);
			this.splitContainer2.Panel2.Controls.Add(this.imageFlatButton3);
			this.splitContainer2.Panel2.Controls.Add(this.imageFlatButton2);
			this.splitContainer2.Panel2.Controls.Add(this.imageFlatButton1);
			this.splitContainer2.Panel2.Controls.Add(this.imageCheckBox2);
			this.splitContainer2.Panel2.Controls.Add(this.imageCheckBox1);
			this.splitContainer2.Panel2.Controls.Add(this.label3);
			this.splitContainer2.Panel2MinSize = 21;
			this.splitContainer2.Size = new System.Drawing.Size(695, 294);
			this.splitContainer2.SplitterDistance = 272;
			this.splitContainer2.SplitterWidth = 1;
			this.splitContainer2.TabIndex = 1;
			// 
			// previewPanel1
			// 
			this.previewPanel1.BackColor = System.Drawing.Color.Black;
			this.previewPanel1.BitmapImage = null;
			this.previewPanel1.ColorMode = NiVE2.PreviewColorMode.ARGB;
			this.previewPanel1.ContextMenuStrip = this.contextMenuStrip1;
			this.previewPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewPanel1.EnableMovePreview = true;
			this.previewPanel1.ImageScale = 1F;
			this.previewPanel1.Location = new System.Drawing.Point(0, 0);
			this.previewPanel1.Name = "previewPanel1";
			this.previewPanel1.ShowGrid = false;
			this.previewPanel1.ShowTransparentGrid = false;
			this.previewPanel1.Size = new System.Drawing.Size(695, 272);
			this.previewPanel1.TabIndex = 0;
			this.previewPanel1.TabStop = false;
			this.previewPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.previewPanel1_MouseDown);
			this.previewPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.previewPanel1_MouseMove);
			this.previewPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.previewPanel1_MouseUp);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.イメージを中心に表示CToolStripMenuItem,
            this.拡大率SToolStripMenuItem,
            this.toolStripSeparator1,
            this.背景色CToolStripMenuItem,
            this.画質RToolStripMenuItem,
            this.toolStripSeparator3,
            this.コンポジションの設定CToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(189, 126);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// イメージを中心に表示CToolStripMenuItem
			// 
			this.イメージを中心に表示CToolStripMenuItem.Name = "イメージを中心に表示CToolStripMenuItem";
			this.イメージを中心に表示CToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.イメージを中心に表示CToolStripMenuItem.Text = "イメージを中心に表示(&P)";
			this.イメージを中心に表示CToolStripMenuItem.Click += new System.EventHandler(this.イメージを中心に表示CToolStripMenuItem_Click);
			// 
			// 拡大率SToolStripMenuItem
			// 
			this.拡大率SToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.拡大率125toolStripMenuItem,
            this.拡大率25toolStripMenuItem,
            this.拡大率50toolStripMenuItem,
            this.拡大率100toolStripMenuItem,
            this.拡大率200toolStripMenuItem,
            this.拡大率400toolStripMenuItem,
            this.toolStripSeparator2,
            this.画面にスケールを合わせるSToolStripMenuItem,
            this.toolStripTextBox1});
			this.拡大率SToolStripMenuItem.Name = "拡大率SToolStripMenuItem";
			this.拡大率SToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.拡大率SToolStripMenuItem.Text = "拡大率(&S)";
			// 
			// 拡大率125toolStripMenuItem
			// 
			this.拡大率125toolStripMenuItem.Name = "拡大率125toolStripMenuItem";
			this.拡大率125toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率125toolStripMenuItem.Text = "12.5%";
			this.拡大率125toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// 拡大率25toolStripMenuItem
			// 
			this.拡大率25toolStripMenuItem.Name = "拡大率25toolStripMenuItem";
			this.拡大率25toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率25toolStripMenuItem.Text = "25%";
			this.拡大率25toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// 拡大率50toolStripMenuItem
			// 
			this.拡大率50toolStripMenuItem.Name = "拡大率50toolStripMenuItem";
			this.拡大率50toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率50toolStripMenuItem.Text = "50%";
			this.拡大率50toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// 拡大率100toolStripMenuItem
			// 
			this.拡大率100toolStripMenuItem.Name = "拡大率100toolStripMenuItem";
			this.拡大率100toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率100toolStripMenuItem.Text = "100%";
			this.拡大率100toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// 拡大率200toolStripMenuItem
			// 
			this.拡大率200toolStripMenuItem.Name = "拡大率200toolStripMenuItem";
			this.拡大率200toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率200toolStripMenuItem.Text = "200%";
			this.拡大率200toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// 拡大率400toolStripMenuItem
			// 
			this.拡大率400toolStripMenuItem.Name = "拡大率400toolStripMenuItem";
			this.拡大率400toolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.拡大率400toolStripMenuItem.Text = "400%";
			this.拡大率400toolStripMenuItem.Click += new System.EventHandler(this.拡大率SToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(235, 6);
			// 
			// 画面にスケールを合わせるSToolStripMenuItem
			// 
			this.画面にスケールを合わせるSToolStripMenuItem.Name = "画面にスケールを合わせるSToolStripMenuItem";
			this.画面にスケールを合わせるSToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.画面にスケールを合わせるSToolStripMenuItem.Text = "画面にスケールを合わせる(&S)";
			this.画面にスケールを合わせるSToolStripMenuItem.Click += new System.EventHandler(this.画面にスケールを合わせるSToolStripMenuItem_Click);
			// 
			// toolStripTextBox1
			// 
			this.toolStripTextBox1.Name = "toolStripTextBox1";
			this.toolStripTextBox1.Size = new System.Drawing.Size(100, 25);
			this.toolStripTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripTextBox1_KeyDown);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(185, 6);
			// 
			// 背景色CToolStripMenuItem
			// 
			this.背景色CToolStripMenuItem.Name = "背景色CToolStripMenuItem";
			this.背景色CToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.背景色CToolStripMenuItem.Text = "背景色(&B)...";
			this.背景色CToolStripMenuItem.Click += new System.EventHandler(this.背景色CToolStripMenuItem_Click);
			// 
			// 画質RToolStripMenuItem
			// 
			this.画質RToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.画質FToolStripMenuItem,
            this.画質HToolStripMenuItem,
            this.画質TToolStripMenuItem,
            this.画質QToolStripMenuItem,
            this.画質OToolStripMenuItem});
			this.画質RToolStripMenuItem.Name = "画質RToolStripMenuItem";
			this.画質RToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.画質RToolStripMenuItem.Text = "画質(&R)";
			// 
			// 画質FToolStripMenuItem
			// 
			this.画質FToolStripMenuItem.Name = "画質FToolStripMenuItem";
			this.画質FToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.画質FToolStripMenuItem.Text = "フル画質(&F)";
			this.画質FToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質HToolStripMenuItem
			// 
			this.画質HToolStripMenuItem.Name = "画質HToolStripMenuItem";
			this.画質HToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.画質HToolStripMenuItem.Text = "1/2画質(&H)";
			this.画質HToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質TToolStripMenuItem
			// 
			this.画質TToolStripMenuItem.Name = "画質TToolStripMenuItem";
			this.画質TToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.画質TToolStripMenuItem.Text = "1/3画質(&T)";
			this.画質TToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質QToolStripMenuItem
			// 
			this.画質QToolStripMenuItem.Name = "画質QToolStripMenuItem";
			this.画質QToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.画質QToolStripMenuItem.Text = "1/4画質(&Q)";
			this.画質QToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// 画質OToolStripMenuItem
			// 
			this.画質OToolStripMenuItem.Name = "画質OToolStripMenuItem";
			this.画質OToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.画質OToolStripMenuItem.Text = "1/8画質(&O)";
			this.画質OToolStripMenuItem.Click += new System.EventHandler(this.画質RToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(185, 6);
			// 
			// コンポジションの設定CToolStripMenuItem
			// 
			this.コンポジションの設定CToolStripMenuItem.Name = "コンポジションの設定CToolStripMenuItem";
			this.コンポジションの設定CToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.コンポジションの設定CToolStripMenuItem.Text = "コンポジションの設定(&C)...";
			this.コンポジションの設定CToolStripMenuItem.Click += new System.EventHandler(this.コンポジションの設定CToolStripMenuItem_Click);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(297, 4);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(0, 12);
			this.label5.TabIndex = 10;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Black;
			this.pictureBox1.Location = new System.Drawing.Point(174, 1);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(17, 17);
			this.pictureBox1.TabIndex = 9;
			this.pictureBox1.TabStop = false;
			// 
			// label4
			// 
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.Location = new System.Drawing.Point(151, 2);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(2, 17);
			this.label4.TabIndex = 8;
			// 
			// selectableRadioButton5
			// 
			this.selectableRadioButton5.ChangeChecked = false;
			this.selectableRadioButton5.Checked = false;
			this.selectableRadioButton5.Group = null;
			this.selectableRadioButton5.Location = new System.Drawing.Point(251, 1);
			this.selectableRadioButton5.Name = "selectableRadioButton5";
			this.selectableRadioButton5.SelectedItem = -1;
			this.selectableRadioButton5.Size = new System.Drawing.Size(17, 17);
			this.selectableRadioButton5.TabIndex = 3;
			this.selectableRadioButton5.Text = "selectableRadioButton5";
			this.selectableRadioButton5.UseVisualStyleBackColor = true;
			this.selectableRadioButton5.CheckedChanged += new System.EventHandler(this.selectableRadioButton_CheckedChanged);
			// 
			// selectableRadioButton4
			// 
			this.selectableRadioButton4.ChangeChecked = false;
			this.selectableRadioButton4.Checked = false;
			this.selectableRadioButton4.Group = null;
			this.selectableRadioButton4.Location = new System.Drawing.Point(228, 1);
			this.selectableRadioButton4.Name = "selectableRadioButton4";
			this.selectableRadioButton4.SelectedItem = -1;
			this.selectableRadioButton4.Size = new System.Drawing.Size(17, 17);
			this.selectableRadioButton4.TabIndex = 3;
			this.selectableRadioButton4.Text = "selectableRadioButton4";
			this.selectableRadioButton4.UseVisualStyleBackColor = true;
			this.selectableRadioButton4.CheckedChanged += new System.EventHandler(this.selectableRadioButton_CheckedChanged);
			// 
			// selectableRadioButton3
			// 
			this.selectableRadioButton3.ChangeChecked = false;
			this.selectableRadioButton3.Checked = false;
			this.selectableRadioButton3.Group = null;
			this.selectableRadioButton3.Location = new System.Drawing.Point(205, 1);
			this.selectableRadioButton3.Name = "selectableRadioButton3";
			this.selectableRadioButton3.SelectedItem = -1;
			this.selectableRadioButton3.Size = new System.Drawing.Size(17, 17);
			this.selectableRadioButton3.TabIndex = 3;
			this.selectableRadioButton3.Text = "selectableRadioButton3";
			this.selectableRadioButton3.UseVisualStyleBackColor = true;
			this.selectableRadioButton3.CheckedChanged += new System.EventHandler(this.selectableRadioButton_CheckedChanged);
			// 
			// selectableRadioButton2
			// 
			this.selectableRadioButton2.ChangeChecked = false;
			this.selectableRadioButton2.Checked = false;
			this.selectableRadioButton2.Group = null;
			this.selectableRadioButton2.Location = new System.Drawing.Point(182, 1);
			this.selectableRadioButton2.Name = "selectableRadioButton2";
			this.selectableRadioButton2.SelectedItem = -1;
			this.selectableRadioButton2.Size = new System.Drawing.Size(17, 17);
			this.selectableRadioButton2.TabIndex = 3;
			this.selectableRadioButton2.Text = "selectableRadioButton2";
			this.selectableRadioButton2.UseVisualStyleBackColor = true;
			this.selectableRadioButton2.CheckedChanged += new System.EventHandler(this.selectableRadioButton_CheckedChanged);
			// 
			// selectableRadioButton1
			// 
			this.selectableRadioButton1.ChangeChecked = true;
			this.selectableRadioButton1.Checked = true;
			this.selectableRadioButton1.Group = null;
			this.selectableRadioButton1.Location = new System.Drawing.Point(159, 1);
			this.selectableRadioButton1.Name = "selectableRadioButton1";
			this.selectableRadioButton1.SelectedItem = -1;
			this.selectableRadioButton1.Size = new System.Drawing.Size(17, 17);
			this.selectableRadioButton1.TabIndex = 3;
			this.selectableRadioButton1.Text = "selectableRadioButton1";
			this.selectableRadioButton1.UseVisualStyleBackColor = true;
			this.selectableRadioButton1.CheckedChanged += new System.EventHandler(this.selectableRadioButton_CheckedChanged);
			// 
			// imageFlatButton4
			// 
			this.imageFlatButton4.DialogResult = System.Windows.Forms.DialogResult.None;
			this.imageFlatButton4.Enabled = false;
			this.imageFlatButton4.Location = new System.Drawing.Point(128, 1);
			this.imageFlatButton4.Name = "imageFlatButton4";
			this.imageFlatButton4.Size = new System.Drawing.Size(17, 17);
			this.imageFlatButton4.TabIndex = 2;
			this.imageFlatButton4.Text = "imageFlatButton1";
			this.imageFlatButton4.UseVisualStyleBackColor = false;
			this.imageFlatButton4.Click += new System.EventHandler(this.imageFlatButton4_Click);
			// 
			// imageFlatButton3
			// 
			this.imageFlatButton3.DialogResult = System.Windows.Forms.DialogResult.None;
			this.imageFlatButton3.Enabled = false;
			this.imageFlatButton3.Image = global::NiVE2.Properties.Resources.ShowARGB;
			this.imageFlatButton3.Location = new System.Drawing.Point(105, 1);
			this.imageFlatButton3.Name = "imageFlatButton3";
			this.imageFlatButton3.Size = new System.Drawing.Size(17, 17);
			this.imageFlatButton3.TabIndex = 2;
			this.imageFlatButton3.Text = "imageFlatButton1";
			this.imageFlatButton3.UseVisualStyleBackColor = true;
			this.imageFlatButton3.Click += new System.EventHandler(this.imageFlatButton3_Click);
			// 
			// imageFlatButton2
			// 
			this.imageFlatButton2.DialogResult = System.Windows.Forms.DialogResult.None;
			this.imageFlatButton2.Enabled = false;
			this.imageFlatButton2.Image = global::NiVE2.Properties.Resources.ShowSnapshot;
			this.imageFlatButton2.Location = new System.Drawing.Point(81, 1);
			this.imageFlatButton2.Name = "imageFlatButton2";
			this.imageFlatButton2.Size = new System.Drawing.Size(17, 17);
			this.imageFlatButton2.TabIndex = 2;
			this.imageFlatButton2.Text = "imageFlatButton1";
			this.imageFlatButton2.UseVisualStyleBackColor = true;
			this.imageFlatButton2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imageFlatButton2_MouseDown);
			this.imageFlatButton2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.imageFlatButton2_MouseUp);
			// 
			// imageFlatButton1
			// 
			this.imageFlatButton1.DialogResult = System.Windows.Forms.DialogResult.None;
			this.imageFlatButton1.Enabled = false;
			this.imageFlatButton1.Image = global::NiVE2.Properties.Resources.GetSnapshot;
			this.imageFlatButton1.Location = new System.Drawing.Point(58, 1);
			this.imageFlatButton1.Name = "imageFlatButton1";
			this.imageFlatButton1.Size = new System.Drawing.Size(17, 17);
			this.imageFlatButton1.TabIndex = 2;
			this.imageFlatButton1.Text = "imageFlatButton1";
			this.imageFlatButton1.UseVisualStyleBackColor = true;
			this.imageFlatButton1.Click += new System.EventHandler(this.imageFlatButton1_Click);
			// 
			// imageCheckBox2
			// 
			this.imageCheckBox2.Checked = false;
			this.imageCheckBox2.Enabled = false;
			this.imageCheckBox2.Image = global::NiVE2.Properties.Resources.ShowTransparentGrid;
			this.imageCheckBox2.Location = new System.Drawing.Point(35, 1);
			this.imageCheckBox2.Name = "imageCheckBox2";
			this.imageCheckBox2.Size = new System.Drawing.Size(17, 17);
			this.imageCheckBox2.TabIndex = 1;
			this.imageCheckBox2.Text = "imageCheckBox1";
			this.imageCheckBox2.UseVisualStyleBackColor = true;
			this.imageCheckBox2.CheckedChanged += new System.EventHandler(this.imageCheckBox2_CheckedChanged);
			// 
			// imageCheckBox1
			// 
			this.imageCheckBox1.Checked = false;
			this.imageCheckBox1.Enabled = false;
			this.imageCheckBox1.Image = global::NiVE2.Properties.Resources.ShowGrid;
			this.imageCheckBox1.Location = new System.Drawing.Point(12, 1);
			this.imageCheckBox1.Name = "imageCheckBox1";
			this.imageCheckBox1.Size = new System.Drawing.Size(17, 17);
			this.imageCheckBox1.TabIndex = 1;
			this.imageCheckBox1.Text = "imageCheckBox1";
			this.imageCheckBox1.UseVisualStyleBackColor = true;
			this.imageCheckBox1.CheckedChanged += new System.EventHandler(this.imageCheckBox1_CheckedChanged);
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.label3.Location = new System.Drawing.Point(0, 19);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(695, 2);
			this.label3.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(245, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(0, 12);
			this.label2.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(186, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 12);
			this.label1.TabIndex = 6;
			this.label1.Text = "0:00:00:00";
			// 
			// button6
			// 
			this.button6.BackgroundImage = global::NiVE2.Properties.Resources.RamPreview;
			this.button6.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button6.Enabled = false;
			this.button6.Location = new System.Drawing.Point(157, 9);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(23, 23);
			this.button6.TabIndex = 5;
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			this.button6.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button6.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// button5
			// 
			this.button5.BackgroundImage = global::NiVE2.Properties.Resources.GotoEndFrame;
			this.button5.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button5.Enabled = false;
			this.button5.Location = new System.Drawing.Point(128, 9);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(23, 23);
			this.button5.TabIndex = 4;
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			this.button5.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button5.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// button4
			// 
			this.button4.BackgroundImage = global::NiVE2.Properties.Resources.NextFrame;
			this.button4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button4.Enabled = false;
			this.button4.Location = new System.Drawing.Point(99, 9);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(23, 23);
			this.button4.TabIndex = 3;
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			this.button4.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button4.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// button3
			// 
			this.button3.BackgroundImage = global::NiVE2.Properties.Resources.Play;
			this.button3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button3.Enabled = false;
			this.button3.Location = new System.Drawing.Point(70, 9);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(23, 23);
			this.button3.TabIndex = 2;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			this.button3.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button3.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// button2
			// 
			this.button2.BackgroundImage = global::NiVE2.Properties.Resources.PreviousFrame;
			this.button2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button2.Enabled = false;
			this.button2.Location = new System.Drawing.Point(41, 9);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(23, 23);
			this.button2.TabIndex = 1;
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			this.button2.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button2.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// button1
			// 
			this.button1.BackgroundImage = global::NiVE2.Properties.Resources.GotoStartFrame;
			this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button1.Enabled = false;
			this.button1.Location = new System.Drawing.Point(12, 9);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(23, 23);
			this.button1.TabIndex = 0;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			this.button1.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			this.button1.MouseLeave += new System.EventHandler(this.button_MouseLeave);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Interval = 10;
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.フルカラーFToolStripMenuItem,
            this.toolStripSeparator4,
            this.赤RToolStripMenuItem,
            this.緑GToolStripMenuItem,
            this.青BToolStripMenuItem,
            this.アルファAToolStripMenuItem});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(131, 120);
			this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip2_Opening);
			// 
			// フルカラーFToolStripMenuItem
			// 
			this.フルカラーFToolStripMenuItem.Name = "フルカラーFToolStripMenuItem";
			this.フルカラーFToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
			this.フルカラーFToolStripMenuItem.Text = "フルカラー(&F)";
			this.フルカラーFToolStripMenuItem.Click += new System.EventHandler(this.contextMenuStrip2Item_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(127, 6);
			// 
			// 赤RToolStripMenuItem
			// 
			this.赤RToolStripMenuItem.Name = "赤RToolStripMenuItem";
			this.赤RToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
			this.赤RToolStripMenuItem.Text = "赤(&R)";
			this.赤RToolStripMenuItem.Click += new System.EventHandler(this.contextMenuStrip2Item_Click);
			// 
			// 緑GToolStripMenuItem
			// 
			this.緑GToolStripMenuItem.Name = "緑GToolStripMenuItem";
			this.緑GToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
			this.緑GToolStripMenuItem.Text = "緑(&G)";
			this.緑GToolStripMenuItem.Click += new System.EventHandler(this.contextMenuStrip2Item_Click);
			// 
			// 青BToolStripMenuItem
			// 
			this.青BToolStripMenuItem.Name = "青BToolStripMenuItem";
			this.青BToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
			this.青BToolStripMenuItem.Text = "青(&B)";
			this.青BToolStripMenuItem.Click += new System.EventHandler(this.contextMenuStrip2Item_Click);
			// 
			// アルファAToolStripMenuItem
			// 
			this.アルファAToolStripMenuItem.Name = "アルファAToolStripMenuItem";
			this.アルファAToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
			this.アルファAToolStripMenuItem.Text = "アルファ(&A)";
			this.アルファAToolStripMenuItem.Click += new System.EventHandler(this.contextMenuStrip2Item_Click);
			// 
			// PreviewWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(695, 335);
			this.Controls.Add(this.splitContainer1);
			this.KeyPreview = true;
			this.Name = "PreviewWindow";
			this.RestoreSize = new System.Drawing.Size(711, 372);
			this.Text = "プレビュー";
			this.WindowLocation = new System.Drawing.Point(15, 15);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PreviewWindow_KeyDown);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.Panel2.PerformLayout();
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.previewPanel1)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.contextMenuStrip2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Starts a RAM preview; disabled while one is running.
		/// </summary>
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button4;
		/// <summary>
		/// Play/stop button, also used to step through the RAM preview states.
		/// </summary>
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem イメージを中心に表示CToolStripMenuItem;
		/// <summary>
		/// Shows the current time formatted for the frame rate.
		/// </summary>
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 1 s interval; drives the frame rate readout during playback.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolStripMenuItem 背景色CToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		/// <summary>
		/// Frame rate or caching progress; cleared when playback stops.
		/// </summary>
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// 10 ms interval; polls the posted CacheRam call.
		/// </summary>
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.ToolStripMenuItem 画質RToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 画質FToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 画質HToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 画質TToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 画質QToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 画質OToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率SToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率125toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率25toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率50toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率100toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率200toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 拡大率400toolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		/// <summary>
		/// Zoom percentage entry, applied on Enter.
		/// </summary>
		private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
		private System.Windows.Forms.ToolStripMenuItem 画面にスケールを合わせるSToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem コンポジションの設定CToolStripMenuItem;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Label label3;
		private ImageFlatCheckBox imageCheckBox1;
		private ImageFlatCheckBox imageCheckBox2;
		private ImageFlatButton imageFlatButton3;
		private ImageFlatButton imageFlatButton2;
		private ImageFlatButton imageFlatButton1;
		private ImageFlatButton imageFlatButton4;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem フルカラーFToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem 赤RToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 緑GToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 青BToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem アルファAToolStripMenuItem;
		/// <summary>
		/// Draws the frame; its ImageScale and PreviewPosition are used to map mouse points to
		/// composition pixels.
		/// </summary>
		private PreviewPanel previewPanel1;
		private SelectableRadioButton selectableRadioButton3;
		private SelectableRadioButton selectableRadioButton2;
		/// <summary>
		/// Selection/move-preview tool, checked at start, which lets the mouse pan the preview.
		/// </summary>
		private SelectableRadioButton selectableRadioButton1;
		private System.Windows.Forms.Label label4;
		private SelectableRadioButton selectableRadioButton4;
		private SelectableRadioButton selectableRadioButton5;
		/// <summary>
		/// Text readout of the pixel under the cursor.
		/// </summary>
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Color swatch of the pixel under the cursor.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;

		#endregion

		#endregion
	}
}
