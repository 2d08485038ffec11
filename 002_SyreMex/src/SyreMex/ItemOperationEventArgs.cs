using System;
using syreMex.Plugin.Interface;

namespace syreMex
{
	/// <summary>
	/// アイテムをタイムラインに加える・アイテムを削除するときのイベントデータです
	/// </summary>
	class ItemOperationEventArgs : EventArgs
	{
		IMediaInput item;

		/// <summary>
		/// 対象のアイテムで初期化します
		/// </summary>
		public ItemOperationEventArgs(IMediaInput item)
		{
			this.item = item;
		}

		/// <summary>
		/// 対象のアイテム
		/// </summary>
		public IMediaInput Item
		{
			get { return item; }
		}
	}
}
