/*
 * Orders ListView items by their Text with a natural string comparison, using one shared comparer
 * instance.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    class CListViewItemSorter : IComparer
    {
        private static readonly CNaturalStringComparer Sorter = new CNaturalStringComparer();

        public int Compare(object x, object y)
        {
            ListViewItem iX = x as ListViewItem;
            ListViewItem iY = y as ListViewItem;

            // Both arguments must be ListViewItem; any other type becomes null through as, and
            // reading Text then throws.
            return Sorter.Compare(iX.Text, iY.Text);
        }
    }
}
