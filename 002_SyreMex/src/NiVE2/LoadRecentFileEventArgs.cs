/*
 * Event data for reopening an entry chosen from the recent-file list, together with the directory
 * element that receives it. Both values are set once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;

namespace NiVE2
{
	/// <summary>動画ファイルの読み込みに関する引数</summary>
	internal class LoadRecentFileEventArgs : EventArgs
	{
		#region フィールド
		private ItemDirectoryElement d;
		/// <summary>
		/// KeyValuePair is a struct, so Recent returns a copy of the stored pair.
		/// </summary>
		private KeyValuePair<string, string> r;
		#endregion
		#region メソッド
		/// <summary>動画ファイルの読み込みに関する引数</summary>
		/// <param name="recent">選択されたレコード</param>
		/// <param name="dir">ファイルとして出す場合の読み込み先のディレクトリ</param>
		public LoadRecentFileEventArgs(KeyValuePair<string, string> recent, ItemDirectoryElement dir)
		{
			this.r = recent;
			this.d = dir;
		}
		#endregion
		#region プロパティ
		/// <summary>選択されたレコード</summary>
		/// <remarks>
		/// Keys	：ファイル名
		/// Values	：プラグイン
		/// </remarks>
		public KeyValuePair<string, string> Recent
		{
			get { return this.r; }
		}

		/// <summary>ファイルとして出す場合の読み込み先のディレクトリ</summary>
		public ItemDirectoryElement Directory
		{
			get { return this.d; }
		}
		#endregion
	}
}
