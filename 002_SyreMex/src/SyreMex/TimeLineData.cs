using System;

namespace syreMex{
	/// <summary>
	/// トラックの保存データ
	/// </summary>
	[Serializable]
	internal struct TimeLineData{
		/// <summary>
		/// マテリアル
		/// </summary>
		public MaterialData Material;
		/// <summary>
		/// エフェクト
		/// </summary>
		public EffectData[] Effects;
		/// <summary>
		/// フレームの補間方法
		/// </summary>
		public FrameInterpolation Interpolation;
		/// <summary>
		/// ファイル名
		/// </summary>
		public string Filename;
		/// <summary>
		/// プラグインネーム
		/// </summary>
		public string PluginName;
		/// <summary>
		/// トラック名
		/// </summary>
		public string TimelineName;
		/// <summary>
		/// メディアの位置
		/// </summary>
		public int MediaPosition;
		/// <summary>
		/// 開始位置
		/// </summary>
		public int StartPosition;
		/// <summary>
		/// 終了位置
		/// </summary>
		public int EndPosition;
		/// <summary>
		/// デュレーション
		/// </summary>
		public int Duration;
		/// <summary>
		/// 順番
		/// </summary>
		public int Turn;
		/// <summary>
		/// トラックコード
		/// </summary>
		public int TimelineCode;
		/// <summary>
		/// 有効・無効
		/// </summary>
		public bool Enable;
		/// <summary>
		/// 逆再生
		/// </summary>
		public bool Reverse;
	}
}
