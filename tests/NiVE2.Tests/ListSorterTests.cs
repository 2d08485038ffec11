/*
 * Checks that ListSorter orders two list items by the text of the chosen column and reverses the
 * sign of the result for descending order.
 */
using System.Windows.Forms;
using Xunit;

namespace NiVE2.Tests
{
    public class ListSorterTests
    {
        private static ListViewItem Item(string first, string second)
        {
            return new ListViewItem(new[] { first, second });
        }

        [Fact]
        public void ComparesTheChosenColumnInTheChosenOrder()
        {
            // The two items sort in opposite directions on the two columns, so each sign shows
            // which column was read.
            ListViewItem a = Item("b", "1"), b = Item("a", "2");

            Assert.True(new ListSorter(1, SortOrder.Ascending).Compare(a, b) < 0);
            Assert.True(new ListSorter(1, SortOrder.Descending).Compare(a, b) > 0);
            Assert.True(new ListSorter(0, SortOrder.Ascending).Compare(a, b) > 0);
        }
    }
}
