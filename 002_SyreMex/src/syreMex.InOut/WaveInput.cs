/*
 * Input plugin that supplies audio only from a WAV file and no frames. Initialize must run before
 * GetLength and GetFrameAudio, which read the host frame rate, and LoadFile before any method that
 * reads the decoded data.
 */
using System;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.InOut
{
	class WaveInput : IMediaInput
	{
		string path = "";
		AudioManager manager;

		IHost ho;
		public string PluginName
		{
			get { return "WaveInput"; }
		}
		public string FileName
		{
			get { return path; }
		}
		public string CorrespondingType
		{
			get { return "WAVファイル(*.wav)|*.wav"; }
		}
		public void Initialize(IHost host)
		{
			ho = host;
		}
		public bool LoadFile(string file)
		{
			// The path and decoder are replaced even when decoding fails.
			path = file;
			manager = new AudioManager(file);
			if (manager.DecodedData != null)
			{
				return true;
			}
			return false;
		}

		public MediaInfo GetMediaInfo()
		{
			return new MediaInfo(manager.DecodedData.Length, new Size(), MediaType.Audio, 0);
		}
		public int GetLength()
		{
			// Bytes over bytes per second gives seconds, times frame rate gives frames, rounded
			// half away from zero: 441000 bytes at 176400 bytes per second is 2.5 s, or 75 frames
			// at 30 fps.
			return (int)Math.Round((double)manager.DecodedData.Length / ReferenceData.WaveFormat.nAvgBytesPerSec * ho.ProjectFrameRate, 0, MidpointRounding.AwayFromZero);
		}
		public Bitmap GetFrame(int index)
		{
			return null;
		}
		public byte[] GetAudio()
		{
			return null;
		}
		public byte[] GetFrameAudio(int index)
		{
			return PluginUtils.TrimAudio(manager.DecodedData, index, ReferenceData.WaveFormat, ho.ProjectFrameRate);
		}
		#region IDisposable メンバ

		public void Dispose()
		{

		}

		#endregion
	}
}
