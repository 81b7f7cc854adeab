/*
 * Orders the rows of the report list by the text of one column. The form sets SortColumn and Order
 * when a column header is clicked; Descending reverses the order, and None leaves the rows as they
 * were added.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace AstRepToXML
{
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn;
        public SortOrder Order;

        public ListViewColumnSorter()
        {
            SortColumn = 0;
            Order = SortOrder.None;
        }

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None) return 0;
            int result = String.Compare(((ListViewItem)x).SubItems[SortColumn].Text, ((ListViewItem)y).SubItems[SortColumn].Text, StringComparison.OrdinalIgnoreCase);
            return Order == SortOrder.Descending ? -result : result;
        }
    }
}
