/*
 * Plays raw audio through the winmm waveOut API without a callback. Each Write copies a block to
 * unmanaged memory and queues it, and finished blocks are found by polling each header's done
 * flag. The header list is the only state, and a block's memory stays allocated until the device
 * marks it done or Dispose resets the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// winmm の waveOut で、プロジェクトの音声形式(ReferenceData.WaveFormat)のデータを順に鳴らします
	/// </summary>
	class WaveOutPlayer : IDisposable
	{
		const uint WAVE_MAPPER = 0xFFFFFFFF;
		const uint WHDR_DONE = 0x00000001;

		[DllImport("winmm.dll")]
		static extern uint waveOutOpen(out IntPtr phwo, uint uDeviceID, ref WAVEFORMATEX pwfx, IntPtr dwCallback, IntPtr dwCallbackInstance, WaveOutFlags fdwOpen);
		[DllImport("winmm.dll")]
		static extern uint waveOutPrepareHeader(IntPtr hwo, IntPtr pwh, uint cbwh);
		[DllImport("winmm.dll")]
		static extern uint waveOutWrite(IntPtr hwo, IntPtr pwh, uint cbwh);
		[DllImport("winmm.dll")]
		static extern uint waveOutUnprepareHeader(IntPtr hwo, IntPtr pwh, uint cbwh);
		[DllImport("winmm.dll")]
		static extern uint waveOutReset(IntPtr hwo);
		[DllImport("winmm.dll")]
		static extern uint waveOutClose(IntPtr hwo);

		static readonly uint headerSize = (uint)Marshal.SizeOf(typeof(WAVEHDR));
		IntPtr handle;
		List<IntPtr> headers = new List<IntPtr>();

		/// <summary>
		/// 既定の出力デバイスを開きます
		/// </summary>
		public WaveOutPlayer()
		{
			WAVEFORMATEX format = ReferenceData.WaveFormat;
			waveOutOpen(out handle, WAVE_MAPPER, ref format, IntPtr.Zero, IntPtr.Zero, WaveOutFlags.CALLBACK_NULL);
		}

		/// <summary>
		/// データを再生の列に加えます
		/// </summary>
		public void Write(byte[] data)
		{
			FreeDone(false);
			WAVEHDR header = new WAVEHDR();
			// The data is copied, so the caller may reuse its array right after Write returns.
			header.lpData = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, header.lpData, data.Length);
			header.dwBufferLength = (uint)data.Length;
			// The header lives in unmanaged memory because the driver updates its flags there
			// while playing; FreeDone reads them back with PtrToStructure.
			IntPtr p = Marshal.AllocHGlobal((int)headerSize);
			Marshal.StructureToPtr(header, p, false);
			waveOutPrepareHeader(handle, p, headerSize);
			waveOutWrite(handle, p, headerSize);
			headers.Add(p);
		}

		/// <summary>
		/// 鳴らし終えたデータを(all なら全て)片付けます
		/// </summary>
		void FreeDone(bool all)
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for (int i = headers.Count - 1; i > -1; i--)
			{
				WAVEHDR header = (WAVEHDR)Marshal.PtrToStructure(headers[i], typeof(WAVEHDR));
				if (all || (header.dwFlags & WHDR_DONE) != 0)
				{
					waveOutUnprepareHeader(handle, headers[i], headerSize);
					Marshal.FreeHGlobal(header.lpData);
					Marshal.FreeHGlobal(headers[i]);
					headers.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// 再生を止めてデバイスを閉じます
		/// </summary>
		public void Dispose()
		{
			// Reset must come first: it stops playback and returns every queued buffer, so freeing
			// all of them afterwards releases no memory the device still uses.
			waveOutReset(handle);
			FreeDone(true);
			waveOutClose(handle);
		}
	}
}
