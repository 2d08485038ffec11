/*
 * Event data for loading a file, naming the plugin Type to use and the directory element that
 * receives the result. Both values are read-only after construction.
 */
using System;

namespace NiVE2
{
	/// <summary>動画ファイルの読み込み予約イベント引数</summary>
	internal class LoadFileEventArgs : EventArgs
	{
		#region フィールド
		private Type p;
		private ItemDirectoryElement d;
		#endregion
		#region メソッド
		/// <summary>動画ファイルの読み込み予約イベント引数</summary>
		/// <param name="plugin">指定するプラグイン</param>
		/// <param name="dir">読み込み先のディレクトリ</param>
		public LoadFileEventArgs(Type plugin, ItemDirectoryElement dir)
		{
			this.p = plugin;
			this.d = dir;
		}
		#endregion
		#region プロパティ
		/// <summary>指定するプラグイン</summary>
		public Type Plugin
		{
			get { return this.p; }
		}

		/// <summary>読み込み先のディレクトリ</summary>
		public ItemDirectoryElement Directory
		{
			get { return this.d; }
		}
		#endregion
	}
}
