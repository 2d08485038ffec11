/*
 * Holds values shared across the program: the time precision, where four decimal digits match the
 * 0.0001-second unit, the settings folder, which is the executable's folder, and one audio format
 * built once when the type is initialized.
 */
using System.Windows.Forms;

namespace NiVE2.Utils
{
    /// <summary>
    /// プログラム全体で参照する値
    /// </summary>
    static class ReferenceData
    {
        private static WAVEFORMATEX waveFormat = MakeWaveFormat();

        /// <summary>
        /// 時間を丸める小数点以下の桁数
        /// </summary>
        public const int MinimumTimeDigit = 4;

        /// <summary>
        /// 時間の最小単位（秒）
        /// </summary>
        public const double MinimumTime = 0.0001;

        /// <summary>
        /// 設定ファイルを置くフォルダ
        /// </summary>
        public static string SettingPath
        {
            get { return Application.StartupPath; }
        }

        /// <summary>
        /// プレビュー・書き出しで扱う音声の形式（44.1kHz 16bit ステレオのPCM）
        /// </summary>
        public static WAVEFORMATEX WaveFormat
        {
            get { return waveFormat; }
        }

        private static WAVEFORMATEX MakeWaveFormat()
        {
            WAVEFORMATEX format = new WAVEFORMATEX();
            // Format tag 1 is WAVE_FORMAT_PCM.
            format.wFormatTag = 1;
            format.nChannels = 2;
            format.nSamplesPerSec = 44100;
            format.wBitsPerSample = 16;
            // Bytes per sample frame over all channels: 2 × 16 / 8 = 4.
            format.nBlockAlign = (ushort)(format.nChannels * format.wBitsPerSample / 8);
            // 44100 frames per second × 4 bytes = 176400 bytes per second.
            format.nAvgBytesPerSec = format.nSamplesPerSec * format.nBlockAlign;
            // Zero extra format bytes, since plain PCM needs none.
            format.cbSize = 0;
            return format;
        }
    }
}
