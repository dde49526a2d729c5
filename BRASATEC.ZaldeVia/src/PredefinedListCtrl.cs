/*
 * User control that lists a predefined list's member texts and changes them through buttons and a
 * text box; it also serves as the list editor through the IPredefinedListCtrlExtender members.
 * Add, Delete and the moves first ask the listeners through QueryItems and stop if refused. They
 * then change m_oList, announce the change with SendItems and redraw with ShowItems. Selecting a
 * member copies its text into the box through ListClick, so the box holds the text that Add or
 * Edit will use. Count and the buttons read m_oList, so List must be set before they are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the members of a predefined list: add a member with the text typed below the list, give the
    /// selected member that text (Edit), delete it or move it up or down. Each change is first put to the
    /// study's listeners as a list item query (they name the questions using the list and may refuse it),
    /// then made, then sent to them as an action.
    /// </summary>
    public class PredefinedListCtrl : UserControl, IPredefinedListCtrlExtender
    {
        private readonly ListBox lstItems;
        private readonly TextBox txtItem;
        private readonly Button cmdAdd;
        private readonly Button cmdEdit;
        private readonly Button cmdDelete;
        private readonly Button cmdMoveUp;
        private readonly Button cmdMoveDown;
        /// <summary>
        /// Set through List; ShowItems copes with null, but Count and the item methods need a list.
        /// </summary>
        private CPredefinedList m_oList;

        public PredefinedListCtrl()
        {
            lstItems = new ListBox { Name = "lstItems", IntegralHeight = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(0, 0), Size = new Size(300, 270) };
            txtItem = new TextBox { Name = "txtItem", Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(0, 278), Size = new Size(300, 20) };
            cmdAdd = CreateButton("cmdAdd", "Add", 0);
            cmdEdit = CreateButton("cmdEdit", "Edit", 1);
            cmdDelete = CreateButton("cmdDelete", "Delete", 2);
            cmdMoveUp = CreateButton("cmdMoveUp", "Move Up", 3);
            cmdMoveDown = CreateButton("cmdMoveDown", "Move Down", 4);
            Size = new Size(390, 300);
            Controls.AddRange(new Control[] { lstItems, txtItem, cmdAdd, cmdEdit, cmdDelete, cmdMoveUp, cmdMoveDown });

            lstItems.SelectedIndexChanged += (sender, e) => ListClick(lstItems.SelectedIndices.Cast<int>());
            cmdAdd.Click += (sender, e) =>
            {
                DialogResult enumResult = DialogResult.None;
                string strText = txtItem.Text.Trim();
                string strLabel = "";
                // The query carries the insert position (the current Count) and the number added
                // (1). For example, with 4 members the listeners see position 4; after the insert,
                // the action names index 4 as Count - 1, the new last member.
                if (strText != "" && QueryItems(EEventMessage.Enum.ADD_LIST_ITEMS, Count, 1) &&
                    AddItem(Count, null, ref enumResult, ref strText, ref strLabel) && enumResult == DialogResult.OK)
                {
                    SendItems(EEventMessage.Enum.ADD_LIST_ITEMS, Count - 1, 1);
                    ShowItems(Count - 1);
                    // Cleared after ShowItems because selecting the new member copies its text
                    // back into the box through ListClick.
                    txtItem.Text = "";
                }
            };
            cmdEdit.Click += (sender, e) =>
            {
                int lIdx = lstItems.SelectedIndex;
                DialogResult enumResult = DialogResult.None;
                string strText = txtItem.Text.Trim();
                // The selected member's own LiteralLabel is passed back to EditItem, so Edit
                // changes the text and keeps the label.
                string strLabel = lIdx < 0 ? "" : m_oList[lIdx].LiteralLabel;
                if (lIdx >= 0 && strText != "" && EditItem(new[] { lIdx }, null, ref enumResult, ref strText, ref strLabel))
                {
                    ShowItems(lIdx);
                }
            };
            cmdDelete.Click += (sender, e) =>
            {
                int lIdx = lstItems.SelectedIndex;
                if (lIdx >= 0 && QueryItems(EEventMessage.Enum.DELETE_LIST_ITEMS, new List<int> { lIdx }))
                {
                    DeleteItem(lIdx);
                    SendItems(EEventMessage.Enum.DELETE_LIST_ITEMS, new List<int> { lIdx });
                    // The same position stays selected, or the new last one when the last member
                    // was deleted; deleting the only member gives Count - 1 = -1, which clears the
                    // selection.
                    ShowItems(Math.Min(lIdx, Count - 1));
                }
            };
            cmdMoveUp.Click += (sender, e) =>
            {
                int lIdx = lstItems.SelectedIndex;
                // The top member (index 0) cannot move up.
                if (lIdx > 0 && QueryItems(EEventMessage.Enum.MOVE_LIST_ITEMS_UP, new List<int> { lIdx }))
                {
                    MoveUpItem(lIdx);
                    SendItems(EEventMessage.Enum.MOVE_LIST_ITEMS_UP, new List<int> { lIdx });
                    ShowItems(lIdx - 1);
                }
            };
            cmdMoveDown.Click += (sender, e) =>
            {
                int lIdx = lstItems.SelectedIndex;
                // The last member (index Count - 1) cannot move down.
                if (lIdx >= 0 && lIdx < Count - 1 && QueryItems(EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN, new List<int> { lIdx }))
                {
                    MoveDownItem(lIdx);
                    SendItems(EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN, new List<int> { lIdx });
                    ShowItems(lIdx + 1);
                }
            };
        }

        /// <summary>
        /// The list whose members are shown and edited.
        /// </summary>
        public CPredefinedList List
        {
            get { return m_oList; }
            set
            {
                m_oList = value;
                txtItem.Text = "";
                ShowItems(-1);
            }
        }

        #region IPredefinedListCtrlExtender Members

        /// <summary>
        /// Whether the members' text may be changed (Edit).
        /// </summary>
        public bool AllowItemTextEdit
        {
            // The Edit button's enabled state is the switch itself; IsEditAllowed reads it back.
            set { cmdEdit.Enabled = value; }
        }

        public int Count
        {
            get { return m_oList.Count; }
        }

        /// <summary>
        /// Inserts a member with the given text and label at lInsertIndex.
        /// </summary>
        public bool AddItem(int lInsertIndex, ArrayList colReadOnlyLists, ref DialogResult enumDialogResult, ref string strItemText, ref string strItemLabel)
        {
            // Never asks the user: the text and label given are used as they are and the result is
            // always OK, so cmdAdd's check of enumResult always passes.
            InsertExtenderItem(lInsertIndex, new CListItem { Text = strItemText, LiteralLabel = strItemLabel });
            enumDialogResult = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Gives the members at alIndices the text and label.
        /// </summary>
        public bool EditItem(int[] alIndices, ArrayList colReadOnlyLists, ref DialogResult enumDialogResult, ref string strItemText, ref string strItemLabel)
        {
            // Every index gets the same text and label; cmdEdit passes just one.
            foreach (int lIdx in alIndices)
            {
                m_oList[lIdx].Text = strItemText;
                m_oList[lIdx].LiteralLabel = strItemLabel;
            }
            enumDialogResult = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Shortens the list from its end, or lengthens it with empty members.
        /// </summary>
        public void ChangeList(int lNewListSize)
        {
            // Members are removed from the end, so earlier members keep their positions; growing
            // appends empty CListItem members through AddExtenderItem(null).
            while (Count > lNewListSize)
            {
                DeleteItem(Count - 1);
            }
            while (Count < lNewListSize)
            {
                AddExtenderItem(null);
            }
        }

        public void DeleteItem(int lIndex)
        {
            m_oList.Remove(lIndex);
        }

        public bool IsEditAllowed(bool bCtrlEnabled)
        {
            return bCtrlEnabled && cmdEdit.Enabled;
        }

        public bool IsMultiEditAllowed()
        {
            return false;
        }

        /// <summary>
        /// Puts the text of the first clicked member in the text box, ready to be edited.
        /// </summary>
        public void ListClick(IEnumerable<int> colIndices)
        {
            // Only the first index is used; with no selection the box keeps its text.
            foreach (int lIdx in colIndices)
            {
                txtItem.Text = m_oList[lIdx].Text;
                break;
            }
        }

        public void MoveDownItem(int lIndex)
        {
            // After the removal the next member sits at lIndex, so inserting at lIndex + 1 puts
            // this one after it: [A, B, C] with lIndex 0 becomes [B, A, C].
            CListItem oItem = m_oList[lIndex];
            m_oList.Remove(lIndex);
            m_oList.Insert(oItem, lIndex + 1);
        }

        public void MoveUpItem(int lIndex)
        {
            // Moving the member above down one place swaps the same pair: lIndex 2 in [A, B, C]
            // gives [A, C, B].
            MoveDownItem(lIndex - 1);
        }

        public IPredefinedListCtrlExtender New()
        {
            // A separate control with its own empty list, so nothing is shared with this one.
            return new PredefinedListCtrl { List = new CPredefinedList() };
        }

        public void AddExtenderItem(IExtenderItem oExtenderItem)
        {
            InsertExtenderItem(Count, oExtenderItem);
        }

        public IExtenderItem GetExtenderItem(int lIndex)
        {
            return m_oList[lIndex];
        }

        /// <summary>
        /// Inserts the member, or an empty one when none is given.
        /// </summary>
        public void InsertExtenderItem(int lIndex, IExtenderItem oExtenderItem)
        {
            // The item given must be a CListItem; null becomes a new empty member.
            m_oList.Insert((CListItem)oExtenderItem ?? new CListItem(), lIndex);
        }

        public void Clear()
        {
            m_oList.RemoveAll();
        }

        public string ElementName
        {
            get { return CPredefinedList.ClipboardXmlElementName; }
        }

        public XElement GetElement()
        {
            return m_oList.GetElement();
        }

        public void SetElement(XElement xml)
        {
            m_oList.SetElement(xml);
            // Redrawn with no selection after the members are replaced from the XML.
            ShowItems(-1);
        }

        #endregion

        /// <summary>
        /// Puts a change to this list's members to the listeners: the arguments follow the list name.
        /// </summary>
        private bool QueryItems(EEventMessage.Enum enumMessage, params object[] varArgs)
        {
            // An empty string and the list name go ahead of the arguments, so deleting member 2
            // sends {"", name, [2]}; the result decides whether the caller goes ahead.
            return ListsForm.QueryListMessage(this, enumMessage, new object[] { "", m_oList.Name }.Concat(varArgs).ToArray());
        }

        private void SendItems(EEventMessage.Enum enumMessage, params object[] varArgs)
        {
            // Uses the same argument order as QueryItems, so listeners get matching arguments for
            // the query and the action.
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(enumMessage, new object[] { "", m_oList.Name }.Concat(varArgs).ToArray());
        }

        private void ShowItems(int lSelectedIndex)
        {
            lstItems.Items.Clear();
            if (m_oList != null)
            {
                // Rows are the members' Text in list order, so row i is member i, as the button
                // handlers assume.
                lstItems.Items.AddRange(m_oList.Select(i => (object)i.Text).ToArray());
            }
            // Setting the selection raises SelectedIndexChanged, which runs ListClick and refills
            // the text box from the selected member.
            lstItems.SelectedIndex = lSelectedIndex;
        }

        private Button CreateButton(string strName, string strText, int lRow)
        {
            // The buttons stack in one column 30 pixels apart by lRow and are anchored to the
            // right edge.
            return new Button { Name = strName, Text = strText, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(308, lRow * 30), Size = new Size(80, 25) };
        }
    }
}
