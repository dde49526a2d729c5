using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// ListBox that uses a 'fake' indexing system to allow listing of objects along with numbers. Useful for trees.
    /// </summary>
    internal class CSSIListBox : ListBox
    {
        #region Members

        /// <summary>
        /// List of items.
        /// </summary>
        private List<string> m_lstItems = new List<string>();

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CSSIListBox()
        {
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Refresh the item at the specified index.
        /// </summary>
        /// <param name="index">Index of the item to refresh.</param>
        public new void RefreshItem(int index)
        {
            base.RefreshItem(index);
        }

        /// <summary>
        /// Adds an item to the list (add to the end).
        /// </summary>
        /// <param name="strItem">Item to add.</param>
        public void NumberedAddItem(string strItem)
        {
            this.NumberedInsertItem(this.Items.Count, strItem);
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void NumberedClear()
        {
            m_lstItems.Clear();
            this.Items.Clear();
        }

        /// <summary>
        /// Gets an item from the list.
        /// </summary>
        /// <param name="iIdx">Index of the item to retrieve.</param>
        public string NumberedGetItem(int iIdx)
        {
            // Returns the stored text without the number prefix shown in the control.
            return m_lstItems[iIdx];
        }

        /// <summary>
        /// Insert an item to the list.
        /// </summary>
        /// <param name="iIdx">Index of the item to insert.</param>
        /// <param name="strItem">Item to insert.</param>
        public void NumberedInsertItem(int iIdx, string strItem)
        {
            string strTemp = string.Empty;

            // Every row pads its number to the width of the item count, so when the count gains a
            // digit (9 to 10 items) all earlier rows need new padding, not just those after the
            // insert point.
            bool bReIndex = (this.Items.Count + 1).ToString().Length > this.Items.Count.ToString().Length;

            // Both lists get a placeholder at the same index so NumberedSetItem can index into
            // them; they must always stay the same length.
            this.Items.Insert(iIdx, "");
            this.m_lstItems.Insert(iIdx, "");

            this.NumberedSetItem(iIdx, strItem);

            //
            // Refresh the numbering system.
            //
            if(bReIndex)
            {
                this.RefreshItems(0);
            }
            else
            {
                // Only rows after the inserted one change number; earlier rows keep number and
                // padding.
                this.RefreshItems(iIdx + 1);
            }
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <param name="iIdx">Index of the item to remove.</param>
        public void NumberedRemoveItem(int iIdx)
        {
            //
            // The text is about to get shorter. A re-index is required.
            //
            bool bReIndex = (this.Items.Count - 1).ToString().Length < this.Items.Count.ToString().Length;

            this.Items.RemoveAt(iIdx);
            this.m_lstItems.RemoveAt(iIdx);

            //
            // Refresh the numbering system.
            //
            if(bReIndex)
            {
                this.RefreshItems(0);
            }
            else
            {
                // Rows from iIdx on have moved up one place and need their numbers lowered.
                this.RefreshItems(iIdx);
            }
        }

        /// <summary>
        /// Update the item at the specified index.
        /// </summary>
        /// <param name="iIdx">Index of the item to update.</param>
        /// <param name="strItem">Item to update.</param>
        public void NumberedSetItem(int iIdx, string strItem)
        {
            //
            // The 'update' function needs to 'null out' the old string (""), because the
            // new string does not necessarily consume the same space as the old string.
            //
            bool bSelected = this.GetSelected(iIdx);
            // Padding is two spaces per missing digit, so with 12 items row 3 becomes "3.   text"
            // and row 12 becomes "12. text".
            this.Items[iIdx] = "";  // 'null' out the old string.

            // 
            // Ordered, left justified 
            this.Items[iIdx] = (iIdx + 1).ToString() + ". " + new string(' ', (this.Items.Count.ToString().Length - (iIdx + 1).ToString().Length) * 2) + strItem;

            // Store the item away safely (in case it is refreshed, we need to put our 'faked' in).
            this.m_lstItems[iIdx] = strItem;

            // Not sure, but the selection seems to be getting cleared in .Net 3.5 for some reason.
            this.SetSelected(iIdx, bSelected);
        }

        /// <summary>
        /// Refresh the list indexes after the specified index.
        /// </summary>
        /// <param name="iStartIdx">First item index that should get a new index.</param>
        private void RefreshItems(int iStartIdx)
        {
            // Suppresses repainting while many rows are rewritten.
            this.BeginUpdate();

            // Rows are rebuilt from m_lstItems, never from Items, so numbers are not prefixed
            // twice.
            for(int i = iStartIdx; i < this.m_lstItems.Count; i++)
            {
                this.NumberedSetItem(i, this.m_lstItems[i]);
            }
            this.EndUpdate();
        }
    }
}
