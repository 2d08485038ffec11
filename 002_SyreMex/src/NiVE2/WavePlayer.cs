/*
 * Plays one block of audio through the winmm waveOut API, in the format given by
 * ReferenceData.WaveFormat. The first Load or LoadAndPlay opens the device, allocates an unmanaged
 * buffer and prepares one WAVEHDR. Later calls reuse these when the data has the same length and
 * rebuild them when the length differs. Play resubmits the loaded header, and Stop pauses and
 * resets the device. Any failed call sets error and shows a message box; after that, Load,
 * LoadAndPlay and Play do nothing for the object's lifetime. Dispose unprepares the header, frees
 * the buffer and closes the device.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NiVE2.Utils;

namespace NiVE2
{
	/// <summary>
	/// 音声の再生機能を提供するコンポーネントを表現します。
	/// </summary>
	class WavePlayer : IDisposable
	{
		#region Win32 API
		/// <summary>
		/// WAVE_MAPPER asks winmm to pick a suitable output device.
		/// </summary>
		private static readonly uint WAVE_MAPPER = 0xFFFFFFFF;
		/// <summary>
		/// 音声再生機能を開きます。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutOpen(ref IntPtr phwo, uint uDeviceID, ref WAVEFORMATEX pwfx, IntPtr dwCallback, IntPtr dwCallbackInstance, WaveOutFlags fdwOpen);

		/// <summary>
		/// WAVEデータの書き込み準備をします。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutPrepareHeader(IntPtr hwo, ref WAVEHDR pwh, uint cbwh);

		/// <summary>
		/// WAVEデータの書き込みをします。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutWrite(IntPtr hwo, ref WAVEHDR pwh, uint cbwh);

		/// <summary>
		/// 音声再生機能を一時停止します。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutPause(IntPtr hwo);

		/// <summary>
		/// 音声再生機能をリセットします。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutReset(IntPtr hwo);

		/// <summary>
		/// WAVEデータの書き込み準備を破棄します。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutUnprepareHeader(IntPtr hwo, ref WAVEHDR pwh, uint cbwh);

		/// <summary>
		/// 音声再生機能を破棄します。
		/// </summary>
		[DllImport("winmm.dll")]
		private static extern uint waveOutClose(IntPtr hwo);
		#endregion

		#region フィールド
		private IntPtr hwo = IntPtr.Zero;
		private IntPtr buffer = IntPtr.Zero;
		/// <summary>
		/// The single header for the whole buffer. A nonzero lpData marks that the device and
		/// buffer are set up; Load, LoadAndPlay and Dispose test it.
		/// </summary>
		private WAVEHDR phw = new WAVEHDR();
		/// <summary>
		/// Structure size passed to every header call.
		/// </summary>
		private uint cbwh = (uint)Marshal.SizeOf(typeof(WAVEHDR));

		/// <summary>
		/// Stays set once raised; nothing clears it.
		/// </summary>
		private bool error = false;
		/// <summary>
		/// Set only by Load and cleared by Close; LoadAndPlay leaves it unchanged.
		/// </summary>
		private bool loaded = false;

		#endregion

		/// <summary>
		/// Byte length of the current buffer, compared with new data to decide whether the buffer
		/// can be reused.
		/// </summary>
		private int audioLength;

		#region メソッド
		/// <summary>
		/// 指定したデータを読み込みます。
		/// </summary>
		/// <param name="data">読み込むデータ。</param>
		public void Load(byte[] data)
		{
			if (!this.error)
			{
				// The device is stopped first so it is not playing the buffer while it is
				// overwritten.
				this.Stop();
				if (this.phw.lpData == IntPtr.Zero)
				{
					this.Initialize(data.Length);
				}
				else if (this.audioLength != data.Length)
				{
					// A different length needs a new buffer and header. For example, a 44100-byte
					// buffer followed by 88200-byte data closes everything and reopens it at 88200
					// bytes.
					this.Dispose();
					this.Initialize(data.Length);
				}
				if (!this.error)
				{
					// Copies the managed bytes into the unmanaged buffer the header points at.
					Marshal.Copy(data, 0, this.buffer, data.Length);
					this.loaded = true;
				}
			}
		}

		/// <summary>
		/// 指定したデータを読み込んで再生を開始します。
		/// </summary>
		/// <param name="data">読み込むデータ。</param>
		public void LoadAndPlay(byte[] data)
		{
			if (!this.error)
			{
				this.Stop();
				if (this.phw.lpData == IntPtr.Zero)
				{
					this.Initialize(data.Length);
				}
				else if (this.audioLength != data.Length)
				{
					this.Close();
					this.Initialize(data.Length);
				}
				if (!this.error)
				{
					Marshal.Copy(data, 0, this.buffer, data.Length);
					// Submits the prepared header; any nonzero MMRESULT counts as failure.
					uint result = waveOutWrite(this.hwo, ref this.phw, this.cbwh);
					if (result != 0)
					{
						this.error = true;
						MessageBox.Show("再生時にエラーが発生しました。何らかの問題が発生したためオーディオを再生できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// 再生中データを先頭から先頭から再生を開始します。
		/// </summary>
		public void Play()
		{
			if (this.loaded)
			{
				if (!this.error)
				{
					// Resubmits the same header. Stop has reset the device, so playback starts
					// from the first byte.
					uint result = waveOutWrite(this.hwo, ref this.phw, this.cbwh);
					if (result != 0)
					{
						this.error = true;
						MessageBox.Show("再生時にエラーが発生しました。何らかの問題が発生したためオーディオを再生できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// 再生中データを停止します。
		/// </summary>
		public void Stop()
		{
			// waveOutReset stops output, returns queued buffers and sets the position back to
			// zero.
			waveOutPause(this.hwo);
			waveOutReset(this.hwo);
		}

		/// <summary>
		/// 音声再生機能（waveOut）を初期化します。
		/// </summary>
		/// <param name="length">音声データの長さ</param>
		/// <remarks>内部利用専用。失敗した場合は例外を発生させずに、error変数にフラグを立てます。</remarks>
		private void Initialize(int length)
		{
			WAVEFORMATEX wfx = ReferenceData.WaveFormat;

			// Open sound device.
			uint result = waveOutOpen(ref this.hwo, WAVE_MAPPER, ref wfx, IntPtr.Zero, IntPtr.Zero, WaveOutFlags.CALLBACK_NULL);
			// On failure nothing has been allocated yet, so only the flag and the message are
			// needed.
			if (result != 0)
			{
				this.error = true;
				MessageBox.Show("初期化時にエラーが発生しました。何らかの問題が発生したためオーディオを再生できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// 元データコピー先のバッファを確保
			this.buffer = Marshal.AllocHGlobal(length);
			if (this.buffer == IntPtr.Zero)
			{
				this.error = true;
				// The device opened above is closed, since no buffer could be attached to it.
				waveOutClose(this.hwo);
				MessageBox.Show("初期化時にエラーが発生しました。何らかの問題が発生したためオーディオを再生できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Fill WAVEHDR structure.
			this.phw = new WAVEHDR();
			// The whole buffer is one block, and each write plays it from start to end.
			this.phw.dwBufferLength = (uint)length;
			this.phw.lpData = this.buffer;
			this.phw.dwFlags = 0;
			this.phw.dwLoops = 1;

			this.audioLength = length;

			// Prepare WAVEHDR for playing.
			result = waveOutPrepareHeader(this.hwo, ref this.phw, this.cbwh);

			// Undoes setup in reverse order. lpData is reset to zero so Load and Dispose treat the
			// player as not initialized.
			if (result != 0)
			{
				this.error = true;
				Marshal.FreeHGlobal(this.buffer);
				this.buffer = IntPtr.Zero;
				this.phw.lpData = IntPtr.Zero;
				waveOutClose(this.hwo);
				MessageBox.Show("初期化時にエラーが発生しました。何らかの問題が発生したためオーディオを再生できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// コンポーネントが使用している音声再生機能（waveOut）を終了します。
		/// </summary>
		private void Close()
		{
			// The device has to be reset before waveOutUnprepareHeader; the header is unprepared
			// before its memory is freed, and the device is closed last.
			waveOutPause(this.hwo);
			waveOutReset(this.hwo);
			waveOutUnprepareHeader(this.hwo, ref this.phw, this.cbwh);
			Marshal.FreeHGlobal(this.buffer);
			waveOutClose(this.hwo);
			this.loaded = false;
			this.buffer = IntPtr.Zero;
			// A fresh header with lpData zero marks the player as closed, which Load, LoadAndPlay
			// and Dispose rely on.
			this.phw = new WAVEHDR();
		}
		#endregion
		#region IDisposable メンバー

		public void Dispose()
		{
			// Skips cleanup when nothing is set up, so Dispose before any load, or a second
			// Dispose, does nothing.
			if (this.phw.lpData != IntPtr.Zero)
			{
				this.Close();
			}
		}

		#endregion
	}
}
