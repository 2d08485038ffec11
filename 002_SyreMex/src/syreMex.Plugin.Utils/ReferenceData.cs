/*
 * Builds one fixed PCM audio format in the static field initializer and returns the stored value
 * through a read-only property.
 */
namespace syreMex.Plugin.Utils {
	/// <summary>
	/// ホストとプラグインが共通で参照する値です
	/// </summary>
	public static class ReferenceData {
		private static WAVEFORMATEX waveFormat = MakeWaveFormat();

		/// <summary>
		/// プレビュー・書き出しで扱う音声の形式 (44.1kHz 16bit ステレオの PCM) を取得します
		/// </summary>
		public static WAVEFORMATEX WaveFormat {
			get { return waveFormat; }
		}

		private static WAVEFORMATEX MakeWaveFormat() {
			WAVEFORMATEX format = new WAVEFORMATEX();
			format.wFormatTag = 1;
			format.nChannels = 2;
			format.nSamplesPerSec = 44100;
			format.wBitsPerSample = 16;
			// Block align is the bytes per sample frame: 2 channels × 16 bits / 8 = 4, so the next
			// line sets nAvgBytesPerSec to 44100 × 4 = 176400.
			format.nBlockAlign = (ushort)(format.nChannels * format.wBitsPerSample / 8);
			format.nAvgBytesPerSec = format.nSamplesPerSec * format.nBlockAlign;
			format.cbSize = 0;
			return format;
		}
	}
}
