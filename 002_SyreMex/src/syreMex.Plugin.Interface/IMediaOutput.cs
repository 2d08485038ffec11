using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// プロジェクトを書き出す出力プラグインのインターフェースです
	/// </summary>
	public interface IMediaOutput : IDisposable {
		/// <summary>
		/// プラグイン名を取得します
		/// </summary>
		string PluginName {
			get;
		}

		/// <summary>
		/// 書き出すファイルのパスを取得します
		/// </summary>
		string FileName {
			get;
		}

		/// <summary>
		/// 対応するファイルの種類(ファイルダイアログのフィルタ)を取得します
		/// </summary>
		string CorrespondingType {
			get;
		}

		/// <summary>
		/// 書き出しに必要なデータの種類を取得します
		/// </summary>
		MediaType InputType {
			get;
		}

		/// <summary>
		/// 書き出すファイルとホストを設定して初期化します
		/// </summary>
		/// <param name="filename">書き出すファイルのパス</param>
		/// <param name="host">ホスト</param>
		void Initialize(string filename, IHost host);

		/// <summary>
		/// 書き出しの設定を表示します
		/// </summary>
		/// <param name="hwnd">親ウインドウのハンドル</param>
		/// <returns>書き出しを続けるかどうか</returns>
		bool ShowSaveOption(IntPtr hwnd);

		/// <summary>
		/// 1フレームの画像を追加します
		/// </summary>
		/// <param name="image">画像</param>
		void AddFrameImage(Bitmap image);

		/// <summary>
		/// 1フレームの音声を追加します
		/// </summary>
		/// <param name="audio">PCMデータ</param>
		void AddFrameAudio(byte[] audio);

		/// <summary>
		/// 書き出しを終了します
		/// </summary>
		void Close();
	}
}
