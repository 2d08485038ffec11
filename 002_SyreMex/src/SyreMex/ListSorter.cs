/*
 * Compares two ListViewItem objects by the text of one fixed sub-item column, using string
 * CompareTo, for list view sorting. For descending order it swaps the operands instead of negating
 * the result. Items lacking that column index fail on the indexer.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace syreMex
{
	/// <summary>
	/// リストビューのソート処理です。
	/// </summary>
	internal class ListSorter:IComparer
	{
		private int c;
		private SortOrder o;

		/// <summary>
		/// クラスを初期化します。
		/// </summary>
		/// <param name="column">ソートするリストビューのカラムを指定します。</param>
		/// <param name="order">ソートの順序を指定します。</param>
		public ListSorter(int column,SortOrder order)
		{
			c=column;
			o=order;
		}

		/// <summary>
		/// ソートを行います。アプリケーションでは指定しないでください。
		/// </summary>
		public int Compare(object x,object y)
		{
			ListViewItem itemx=(ListViewItem)x;
			ListViewItem itemy=(ListViewItem)y;
			if (o==SortOrder.Ascending) return itemx.SubItems[c].Text.CompareTo(itemy.SubItems[c].Text);
			else return itemy.SubItems[c].Text.CompareTo(itemx.SubItems[c].Text);
		}
	}
}
