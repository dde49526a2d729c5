using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Chooses and edits the list a question uses (its response options): any list of the list
    /// manager, or the question's own new predefined list named QuestionName + ListSuffix, which
    /// Save adds to the list manager. Items of a predefined list can be added and removed here;
    /// a constructed list shows its parent list's items. ListChange is raised when another list
    /// is chosen.
    /// </summary>
    public class QuestionListManager : UserControl
    {
        public delegate void ListChangeHandler(object Sender, ListChangeEventArgs e);

        public class ListChangeEventArgs : EventArgs
        {
            public EListType.Enum enumNewListType;
            public int lNewListSize;
            public string strNewListName;
        }

        public event ListChangeHandler ListChange;

        private readonly Label lblList;
        private readonly ComboBox cboList;
        private readonly ListBox lstItems;
        private readonly TextBox txtItem;
        private readonly Button cmdAddItem;
        private readonly Button cmdRemoveItem;
        private IList m_oList;
        private CPredefinedList m_oNewList;
        private bool m_bFilling;

        public QuestionListManager()
        {
            lblList = new Label { Text = "List:", AutoSize = true, Location = new Point(4, 7) };
            cboList = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(40, 4), Size = new Size(360, 21) };
            lstItems = new ListBox { IntegralHeight = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(4, 32), Size = new Size(396, 380) };
            txtItem = new TextBox { Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(4, 420), Size = new Size(224, 20) };
            cmdAddItem = new Button { Text = "Add", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(234, 418), Size = new Size(80, 25) };
            cmdRemoveItem = new Button { Text = "Remove", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(320, 418), Size = new Size(80, 25) };
            Size = new Size(404, 450);
            Controls.AddRange(new Control[] { lblList, cboList, lstItems, txtItem, cmdAddItem, cmdRemoveItem });
            ListSuffix = "";
            QuestionName = "";

            cboList.SelectedIndexChanged += (sender, e) =>
            {
                if (!m_bFilling && cboList.SelectedIndex >= 0)
                {
                    SelectList((string)cboList.SelectedItem);
                }
            };
            cmdAddItem.Click += (sender, e) =>
            {
                var oList = m_oList as CPredefinedList;
                if (oList != null && txtItem.Text.Trim() != "")
                {
                    oList.Add(new CListItem { Text = txtItem.Text });
                    txtItem.Text = "";
                    ShowItems();
                }
            };
            cmdRemoveItem.Click += (sender, e) =>
            {
                var oList = m_oList as CPredefinedList;
                if (oList != null && lstItems.SelectedIndex >= 0)
                {
                    oList.Remove(lstItems.SelectedIndex);
                    ShowItems();
                }
            };
        }

        public string HelpContextId { get; set; }

        public CListManager ListManager { get; set; }

        /// <summary>The question that uses the list.</summary>
        public string QuestionName { get; set; }

        /// <summary>Appended to the question name to name the question's own new list.</summary>
        public string ListSuffix { get; set; }

        /// <summary>
        /// The name of the chosen list. Setting it shows that list; an empty or unknown name gives
        /// the question's own new list.
        /// </summary>
        public string ListName
        {
            get { return m_oList.Name; }
            set
            {
                m_oList = String.IsNullOrEmpty(value) ? null : ListManager.GetListByName(value);
                if (m_oList == null)
                {
                    m_oList = GetNewList();
                }
                FillLists();
            }
        }

        /// <summary>The chosen list.</summary>
        public IList List
        {
            get { return m_oList; }
        }

        /// <summary>
        /// Adds the question's own new list to the list manager when it is the chosen one.
        /// </summary>
        public void Save()
        {
            if (m_oList == m_oNewList && ListManager.GetListByName(m_oNewList.Name) == null)
            {
                ListManager.Add(m_oNewList);
            }
        }

        /// <summary>
        /// The chosen list must have items (for a constructed list, its parent list).
        /// </summary>
        public bool Verify()
        {
            if (GetItemsList() == null || GetItemsList().Count == 0)
            {
                MessageBox.Show("Please specify the response options of " + QuestionName + ".", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cboList.Focus();
                return false;
            }
            return true;
        }

        private CPredefinedList GetNewList()
        {
            if (m_oNewList == null)
            {
                string strName = QuestionName + ListSuffix;
                for (int i = 2; ListManager.GetListByName(strName) != null; i++)
                {
                    strName = QuestionName + ListSuffix + i;
                }
                m_oNewList = new CPredefinedList(strName);
            }
            return m_oNewList;
        }

        private CPredefinedList GetItemsList()
        {
            return m_oList.ListType == EListType.Enum.CONSTRUCTED ? ListManager.GetParentListByName(m_oList.Name) : (CPredefinedList)m_oList;
        }

        private void FillLists()
        {
            m_bFilling = true;
            cboList.Items.Clear();
            cboList.Items.AddRange(ListManager.Select(l => (object)l.Name).ToArray());
            if (m_oNewList != null && !cboList.Items.Contains(m_oNewList.Name))
            {
                cboList.Items.Add(m_oNewList.Name);
            }
            cboList.SelectedItem = m_oList.Name;
            m_bFilling = false;
            ShowItems();
        }

        private void SelectList(string strName)
        {
            m_oList = ListManager.GetListByName(strName) ?? GetNewList();
            ShowItems();
            CPredefinedList oItems = GetItemsList();
            ListChange?.Invoke(this, new ListChangeEventArgs
            {
                enumNewListType = m_oList.ListType,
                lNewListSize = oItems == null ? 0 : oItems.Count,
                strNewListName = m_oList.Name
            });
        }

        private void ShowItems()
        {
            lstItems.Items.Clear();
            CPredefinedList oItems = GetItemsList();
            if (oItems != null)
            {
                lstItems.Items.AddRange(oItems.Select(i => (object)i.Text).ToArray());
            }
            bool bEditable = m_oList.ListType == EListType.Enum.PREDEFINED;
            txtItem.Enabled = bEditable;
            cmdAddItem.Enabled = bEditable;
            cmdRemoveItem.Enabled = bEditable;
        }
    }
}
