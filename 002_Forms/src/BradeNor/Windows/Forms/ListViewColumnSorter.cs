using System;
using System.Collections;
using System.Windows.Forms;

namespace BradeNor.Windows.Forms
{
    /// <summary>
    /// Provides sorting capabilities to ListView and ListViewItem objects.
    /// </summary>
    public sealed class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Column index to be sorted.
        /// </summary>
        private int colIndex = 0;
        /// <summary>
        /// Sort order.
        /// </summary>
        private bool sortAsc = true;

        /// <summary>
        /// Default class constructor, sorts column zero in ascending order.
        /// </summary>
        public ListViewColumnSorter()
        {
            colIndex = 0;
            sortAsc = true;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="column">Column from which sort is derived.</param>
        public ListViewColumnSorter(int column)
        {
            colIndex = column;
            sortAsc = true;
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="column">Column from which sort is derived.</param>
        /// <param name="asc">True for ascending sort.</param>
        public ListViewColumnSorter(int column, bool asc)
        {
            colIndex = column;
            sortAsc = asc;
        }

        /// <summary>
        /// Return a 1, 0, or a -1 value based on comparison of leftItem against rightItem.
        /// </summary>
        /// <param name="leftItem"></param>
        /// <param name="rightItem"></param>
        /// <returns></returns>
        public int Compare(object leftItem, object rightItem)
        {
            // Implements the non-generic IComparer, as expected by ListView.ListViewItemSorter.
            // Both arguments must be ListViewItem or null; any other type throws at the cast.
            ListViewItem itemX = null;
            ListViewItem itemY = null;
            string strX = string.Empty;
            string strY = string.Empty;
            int intCompareValue = 0;

            itemX = (ListViewItem)leftItem;
            itemY = (ListViewItem)rightItem;

            // A null item, or one with fewer sub-items than the column index, compares as an empty
            // string, so such rows sort before rows that have text in the column.
            if (itemX != null && itemX.SubItems.Count > colIndex)
                strX = itemX.SubItems[colIndex].Text;

            if (itemY != null && itemY.SubItems.Count > colIndex)
                strY = itemY.SubItems[colIndex].Text;

            // string.CompareTo uses the current culture and compares text only, so "10" sorts
            // before "9".
            intCompareValue = strX.CompareTo(strY);

            // Descending order negates the result, so ties stay at 0 and the ordering is reversed
            // exactly.
            if (!sortAsc)
                intCompareValue *= -1;

            strX = null;
            strY = null;

            return intCompareValue;
        }
    }
}
