using System;

namespace syreMex{
	/// <summary>
	/// WaveOutの書式設定
	/// </summary>
	[Flags]
	internal enum WaveOutFlags{
		/// <summary>
		/// デフォルト
		/// </summary>
		CALLBACK_NULL=0x00000,
		/// <summary>
		/// ウィンドウハンドラ
		/// </summary>
		CALLBACK_WINDOW=0x10000,
		/// <summary>
		/// スレッド
		/// </summary>
		CALLBACK_THREAD=0x20000,
		/// <summary>
		/// ファンクション
		/// </summary>
		CALLBACK_FUNCTION=0x30000,
		/// <summary>
		/// イベント
		/// </summary>
		CALLBACK_EVENT=0x50000,
		/// <summary>
		/// サウンド信号フォーマットの同期化を許可
		/// </summary>
		WAVE_ALLOWSYNC=0x000002, 
		/// <summary>
		/// 直接はデジタルオーディオデバイスの指定
		/// </summary>
		WAVE_FORMAT_DIRECT=0x000008, 
		/// <summary>
		/// フォーマットに対応しているかの問い合わせ
		/// </summary>
		WAVE_FORMAT_QUERY=0x000001
	}
}
