using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Extends a predefined list control with additional items and editing behavior.
    /// </summary>
    public interface IPredefinedListCtrlExtender : IClipboardXml
    {
        /// <summary>Sets whether item text may be edited.</summary>
        bool AllowItemTextEdit { set; }

        /// <summary>Adds an item to the list.</summary>
        bool AddItem(int lInsertIndex, ArrayList colReadOnlyLists, ref DialogResult enumDialogResult, ref string strItemText, ref string strItemLabel);

        /// <summary>Changes the list size.</summary>
        void ChangeList(int lNewListSize);

        /// <summary>Deletes an item.</summary>
        void DeleteItem(int lIndex);

        /// <summary>Edits one or more items.</summary>
        bool EditItem(int[] alIndices, ArrayList colReadOnlyLists, ref DialogResult enumDialogResult, ref string strItemText, ref string strItemLabel);

        /// <summary>Returns whether editing is allowed.</summary>
        bool IsEditAllowed(bool bCtrlEnabled);

        /// <summary>Returns whether editing several items at once is allowed.</summary>
        bool IsMultiEditAllowed();

        /// <summary>Handles a click on list items.</summary>
        void ListClick(IEnumerable<int> colIndices);

        /// <summary>Moves an item down.</summary>
        void MoveDownItem(int lIndex);

        /// <summary>Moves an item up.</summary>
        void MoveUpItem(int lIndex);

        /// <summary>Creates a new, empty extender.</summary>
        IPredefinedListCtrlExtender New();

        /// <summary>Adds an extender item.</summary>
        void AddExtenderItem(IExtenderItem oExtenderItem);

        /// <summary>Gets an extender item.</summary>
        IExtenderItem GetExtenderItem(int lIndex);

        /// <summary>Inserts an extender item.</summary>
        void InsertExtenderItem(int lIndex, IExtenderItem oExtenderItem);

        /// <summary>Gets the number of extender items.</summary>
        int Count { get; }

        /// <summary>Removes all extender items.</summary>
        void Clear();
    }
}
