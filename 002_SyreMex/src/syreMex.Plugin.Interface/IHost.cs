using System;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// プラグインにプロジェクトの情報を提供するホストのインターフェースです
	/// </summary>
	public interface IHost {
		/// <summary>
		/// プロジェクトの画面サイズを取得します
		/// </summary>
		Size ProjectSize {
			get;
		}

		/// <summary>
		/// プロジェクトのフレームレートを取得します
		/// </summary>
		double ProjectFrameRate {
			get;
		}

		/// <summary>
		/// プロジェクトの長さ(フレーム数)を取得します
		/// </summary>
		int ProjectLength {
			get;
		}

		/// <summary>
		/// プロジェクトファイルのパスを取得します
		/// </summary>
		string ProjectPath {
			get;
		}

		/// <summary>
		/// ホストの現在の状態を取得します
		/// </summary>
		PresentState State {
			get;
		}

		/// <summary>
		/// マルチスレッドで処理するかどうかを取得します
		/// </summary>
		bool MultiThread {
			get;
		}

		/// <summary>
		/// タイムラインの配列を取得します
		/// </summary>
		/// <returns>タイムラインの配列</returns>
		ITimeline[] GetTimeline();

		/// <summary>
		/// ホストの状態が変わった時に発生します
		/// </summary>
		event EventHandler StateChanged;

		/// <summary>
		/// タイムラインが追加又は削除された時に発生します
		/// </summary>
		event EventHandler TimelineAddOrRemove;
	}
}
