/*
 * Sorts ListView rows by the text of one column, ascending or descending; Windows Forms calls
 * Compare on pairs of items once an instance is set as the list's item sorter.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Windows.Forms;

namespace NiVE2
{
	/// <summary>
	/// ListViewのアイテムをクリックされたコラムでソートするクラス
	/// このクラスのインスタンスをListViewのListViewItemSorterプロパティに代入する
	/// </summary>
	internal class ListSorter : IComparer
	{
		//which column to sort on
		private int c;

		//which order to sort in
		private SortOrder o;

		public ListSorter(int column, SortOrder order)
		{
			c = column;
			o = order;
		}

		public int Compare(Object x, Object y)
		{
			ListViewItem item_x = (ListViewItem)x;
			ListViewItem item_y = (ListViewItem)y;

			if (o == SortOrder.Ascending)
			{
				// Every row needs a subitem at index c or the indexer throws; values compare as
				// culture-aware text, so "10" sorts before "9".
				return item_x.SubItems[c].Text.CompareTo(item_y.SubItems[c].Text);
			}
			else
			{
				// Swapping the operands gives the descending order.
				return item_y.SubItems[c].Text.CompareTo(item_x.SubItems[c].Text);
			}
		}
	}
}
