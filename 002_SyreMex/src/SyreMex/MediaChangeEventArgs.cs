using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex
{
	/// <summary>
	/// トラックのアイテムの入れ替えのイベントデータです。
	/// 受け取った側が入れ替え先のアイテムを設定します
	/// </summary>
	internal class MediaChangeEventArgs : EventArgs
	{
		private MediaType type;
		private string path;
		private IMediaInput input;
		private Type[] effects;

		/// <summary>
		/// 入れ替えるトラックのメディアの種類を指定して初期化します
		/// </summary>
		/// <param name="type">メディアの種類</param>
		public MediaChangeEventArgs(MediaType type)
		{
			this.type = type;
		}

		/// <summary>
		/// 入れ替えるトラックのメディアの種類を取得します
		/// </summary>
		public MediaType Type
		{
			get { return type; }
		}

		/// <summary>
		/// 入れ替え先のファイルのパスを取得又は設定します(選ばれなければ空のまま)
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		/// <summary>
		/// 入れ替え先のメディアを取得又は設定します
		/// </summary>
		public IMediaInput Input
		{
			get { return input; }
			set { input = value; }
		}

		/// <summary>
		/// エフェクトを読み込むためのエフェクトプラグインの型を取得又は設定します
		/// </summary>
		public Type[] Effects
		{
			get { return effects; }
			set { effects = value; }
		}
	}
}
