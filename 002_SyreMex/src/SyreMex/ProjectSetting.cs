using System;
using System.Drawing;

namespace syreMex{
	/// <summary>
	/// プロジェクトの設定
	/// </summary>
	[Serializable]
	internal struct ProjectSetting{
		/// <summary>
		/// 使用するレンダラー
		/// </summary>
		public SelectedRenderer Renderer;
		/// <summary>
		/// プロジェクトサイズ
		/// </summary>
		public Size ProjectSize;
		/// <summary>
		/// プロジェクト名
		/// </summary>
		public string ProjectName;
		/// <summary>
		/// プロジェクトのパス
		/// </summary>
		public string ProjectPath;
		/// <summary>
		/// 時間
		/// </summary>
		public int Time;
		/// <summary>
		/// プロジェクトコード
		/// </summary>
		public long ProjectCode;
		/// <summary>
		/// フレームレート
		/// </summary>
		public double FrameRate;
		/// <summary>
		/// レンダラー設定
		/// </summary>
		public object RendererSetting;
	}
}
