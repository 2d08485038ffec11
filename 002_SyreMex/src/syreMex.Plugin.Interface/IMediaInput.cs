using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// メディアを読み込む入力プラグインのインターフェースです
	/// </summary>
	public interface IMediaInput : IDisposable {
		/// <summary>
		/// プラグイン名を取得します
		/// </summary>
		string PluginName {
			get;
		}

		/// <summary>
		/// 読み込んだファイルのパスを取得します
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
		/// ホストを設定して初期化します
		/// </summary>
		/// <param name="host">ホスト</param>
		void Initialize(IHost host);

		/// <summary>
		/// ファイルを読み込みます
		/// </summary>
		/// <param name="file">ファイルのパス</param>
		/// <returns>読み込めたかどうか</returns>
		bool LoadFile(string file);

		/// <summary>
		/// メディアの情報を取得します
		/// </summary>
		/// <returns>メディアの情報</returns>
		MediaInfo GetMediaInfo();

		/// <summary>
		/// プロジェクトのフレームレートでのメディアの長さを取得します
		/// </summary>
		/// <returns>フレーム数</returns>
		int GetLength();

		/// <summary>
		/// 指定したフレームの画像を取得します
		/// </summary>
		/// <param name="index">プロジェクトのフレーム番号</param>
		/// <returns>画像</returns>
		Bitmap GetFrame(int index);

		/// <summary>
		/// メディアの音声全体を取得します
		/// </summary>
		/// <returns>音声データ</returns>
		byte[] GetAudio();

		/// <summary>
		/// 指定したフレームで再生される音声を取得します
		/// </summary>
		/// <param name="index">プロジェクトのフレーム番号</param>
		/// <returns>PCMデータ</returns>
		byte[] GetFrameAudio(int index);
	}
}
