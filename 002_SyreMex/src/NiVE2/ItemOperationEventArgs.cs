/*
 * Event data pairing an array of list-view elements with the ItemOperation applied to them. The
 * constructor stores the caller's array directly, so later changes to that array show through
 * Items.
 */
using System;

namespace NiVE2
{
	/// <summary>リストビューエレメントの追加、削除イベント引数</summary>
	internal class ItemOperationEventArgs : EventArgs
	{
		#region フィールド
		private ItemElementBase[] it;
		private ItemOperation op;
		#endregion
		#region メソッド
		/// <summary>リストビューエレメントの追加、削除イベント引数</summary>
		/// <param name="items">リストビューエレメント</param>
		/// <param name="operation">操作内容</param>
		public ItemOperationEventArgs(ItemElementBase[] items, ItemOperation operation)
		{
			this.it = items;
			this.op = operation;
		}
		#endregion
		#region プロパティ
		/// <summary>リストビューエレメント</summary>
		public ItemElementBase[] Items
		{
			get { return this.it; }
		}

		/// <summary>操作（追加 or 削除）</summary>
		public ItemOperation Operation
		{
			get { return this.op; }
		}
		#endregion
	}
}
