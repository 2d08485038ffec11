using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// プラグインから参照できるタイムラインのインターフェースです
	/// </summary>
	public interface ITimeline {
		/// <summary>
		/// デュレーションを取得します
		/// </summary>
		int Duration {
			get;
		}

		/// <summary>
		/// 開始位置を取得します
		/// </summary>
		int StartPoint {
			get;
		}

		/// <summary>
		/// 終了位置を取得します
		/// </summary>
		int EndPoint {
			get;
		}

		/// <summary>
		/// メディアの再生位置を取得します
		/// </summary>
		int MediaPosition {
			get;
		}

		/// <summary>
		/// タイムラインのコードを取得します
		/// </summary>
		int TimelineCode {
			get;
		}

		/// <summary>
		/// タイムラインの名前を取得します
		/// </summary>
		string TimelineName {
			get;
		}

		/// <summary>
		/// タイムラインのメディア情報を取得します
		/// </summary>
		MediaInfo Info {
			get;
		}

		/// <summary>
		/// 指定したフレームの画像を取得します
		/// </summary>
		/// <param name="frame">フレーム番号</param>
		/// <param name="effect">エフェクトを適用するかどうか</param>
		/// <returns>アンカー付きの画像</returns>
		AnchorImage GetImage(int frame, bool effect);

		/// <summary>
		/// 指定したフレームの音声を取得します
		/// </summary>
		/// <param name="frame">フレーム番号</param>
		/// <param name="effect">エフェクトを適用するかどうか</param>
		/// <returns>PCMデータ</returns>
		byte[] GetAudio(int frame, bool effect);
	}
}
