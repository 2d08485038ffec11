/*
 * Reads AVI video and its audio through an AviManager for the host's plugin interface, converting
 * frame counts and indices from the source frame rate to the host's project frame rate. Initialize
 * must run before GetLength or GetFrame, and LoadFile must succeed before the methods that read
 * the manager.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace syreMex.InOut {
	/// <summary>
	/// 動画を読み込みます。
	/// </summary>
	internal class VFWInput:Plugin.Interface.IMediaInput, IDisposable {
		public string PluginName {
			get {
				return "VFWInput";
			}
		}

		public string FileName {
			get {
				return path;
			}
		}

		public string CorrespondingType {
			get {
				return "AVIファイル(*.avi)|*.avi";
			}
		}

		private Plugin.Interface.IHost ho;
		private AviManager manager;
		private string path = "";
		
		public void Initialize(Plugin.Interface.IHost host) {
			ho = host;
		}

		public bool LoadFile(string file) {
			System.IO.FileInfo fi = new System.IO.FileInfo(file);
			// 2147483648 bytes is 2^31, the 2 GB limit named in the warning.
			if(fi.Length >= 2147483648) {
				DialogResult result = MessageBox.Show("ファイルサイズが2GBを超えているため、途中までしかファイルを読み込むことは出来ません。それでも読み込みますか?", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if(result != DialogResult.Yes)
					return false;
			}
			
			try {
				manager = new AviManager(file);
			
				if(manager.Loaded == true) {
					// Decoding frame 0 checks that frames are readable; a throw returns false.
					Bitmap buf = manager.GetFrameImage(0);
					buf.Dispose();
				}
				else
					return false;
			}
			catch {
				return false;
			}
			// The path is set only after a successful load.
			path = file;
			return true;
		}

		public Plugin.Utils.MediaInfo GetMediaInfo() {
			return new Plugin.Utils.MediaInfo(manager.Length, manager.Size, Plugin.Utils.MediaType.Video, manager.FrameRate);
		}

		public int GetLength() {
			// Example: 300 frames at 30 fps with a 60 fps project gives 600.
			return (int)Math.Round((manager.Length / manager.FrameRate * ho.ProjectFrameRate), 0, MidpointRounding.AwayFromZero);
		}

		public Bitmap GetFrame(int index) {
			try {
				return manager.GetFrameImage(Plugin.Utils.PluginUtils.FrameIndex(manager.FrameRate, ho.ProjectFrameRate, index));
			}
			catch {
				// A decode failure yields a NullImage of the source size instead of throwing.
				return Plugin.Utils.PluginUtils.NullImage(manager.Size);
			}
		}

		public byte[] GetAudio() {
			try {
				AudioManager am = new AudioManager();
				return am.GetAudio(manager.AudioStream, manager.AudioStreamInfo);
			}
			catch {
				// Any audio failure returns null.
				return null;
			}
		}

		public byte[] GetFrameAudio(int index) {
			return null;
		}

		public void Dispose() {
			if(manager != null)
				manager.Dispose();
		}
	}
}
