/*
 * Keeps the list box in step with Study.ListManager by index: FillLists rebuilds the box, and
 * ShowList resolves the selected index back to the list object and shows the matching editor. Add,
 * rename, delete and parent changes are each first put as a query to the event manager and only
 * carried out, through an action message, if no listener cancels. Two flags coordinate the event
 * handlers. m_bFilling silences handlers while code fills controls, and m_bCheckShownList marks
 * that the shown constructed list was edited and must be verified before selection moves, a new
 * list is added, or OK closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Compose | Lists: the study's lists. A list is added (predefined or constructed) under the name
    /// typed below the lists, renamed to it or deleted, each through the study's listeners (NEW_LIST,
    /// RENAME_LIST, DELETE_LISTS), so the names and the questions follow. A predefined list's members are
    /// edited in a PredefinedListCtrl; a constructed list gets its parent list and its instructions, which
    /// are checked as Check for Errors checks them (CConstructedList.StudyVerify, ending in
    /// CConstructedListChecker) when the user leaves the list or clicks OK. The lists are edited in place;
    /// the caller saves the study.
    /// </summary>
    public class ListsForm : Form
    {
        private readonly ListBox lstLists;
        private readonly TextBox txtListName;
        private readonly Button cmdAddPredefined;
        private readonly Button cmdAddConstructed;
        private readonly Button cmdRename;
        private readonly Button cmdDelete;
        private readonly PredefinedListCtrl ctrlPredefinedList;
        private readonly Panel pnlConstructed;
        private readonly ComboBox cboParent;
        private readonly TextBox txtInstructions;
        private readonly Button cmdOK;
        /// <summary>
        /// The list currently shown in the editor; null when nothing is selected.
        /// </summary>
        private IList m_oShownList;
        /// <summary>
        /// Set while code fills lstLists, cboParent or txtInstructions, so their change handlers do
        /// not treat those fills as user edits.
        /// </summary>
        private bool m_bFilling;
        /// <summary>
        /// Set by a parent or instruction edit and cleared by CheckShownList or DeleteList, so each
        /// edit is checked at most once.
        /// </summary>
        private bool m_bCheckShownList;

        public ListsForm()
        {
            Text = "Lists";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(640, 400);

            lstLists = new ListBox { Name = "lstLists", IntegralHeight = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 8), Size = new Size(220, 240) };
            txtListName = new TextBox { Name = "txtListName", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 256), Size = new Size(220, 20) };
            cmdAddPredefined = new Button { Name = "cmdAddPredefined", Text = "Add Predefined", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 284), Size = new Size(108, 25) };
            cmdAddConstructed = new Button { Name = "cmdAddConstructed", Text = "Add Constructed", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(120, 284), Size = new Size(108, 25) };
            cmdRename = new Button { Name = "cmdRename", Text = "Rename", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 314), Size = new Size(108, 25) };
            cmdDelete = new Button { Name = "cmdDelete", Text = "Delete", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(120, 314), Size = new Size(108, 25) };
            ctrlPredefinedList = new PredefinedListCtrl { Name = "ctrlPredefinedList", Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(240, 8), Size = new Size(390, 340), Visible = false };
            pnlConstructed = new Panel { Name = "pnlConstructed", Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(240, 8), Size = new Size(390, 340), Visible = false };
            cboParent = new ComboBox { Name = "cboParent", DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(100, 0), Size = new Size(290, 21) };
            txtInstructions = new TextBox { Name = "txtInstructions", Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(0, 52), Size = new Size(390, 288) };
            pnlConstructed.Controls.AddRange(new Control[] {
                new Label { Text = "Parent List:", AutoSize = true, Location = new Point(0, 3) }, cboParent,
                new Label { Text = "List Instructions:", AutoSize = true, Location = new Point(0, 32) }, txtInstructions });
            cmdOK = new Button { Name = "cmdOK", Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(550, 366), Size = new Size(80, 25) };
            Controls.AddRange(new Control[] { lstLists, txtListName, cmdAddPredefined, cmdAddConstructed, cmdRename, cmdDelete, ctrlPredefinedList, pnlConstructed, cmdOK });

            // Selects the first list, or nothing when the study has none, because FillLists clamps
            // the index.
            Load += (sender, e) => FillLists(0);
            lstLists.SelectedIndexChanged += (sender, e) =>
            {
                if (!m_bFilling)
                {
                    // The previous list is checked before the new one is shown. A failed check
                    // only warns; it does not undo the new selection.
                    CheckShownList();
                    ShowList();
                }
            };
            cmdAddPredefined.Click += (sender, e) => AddList(new CPredefinedList());
            cmdAddConstructed.Click += (sender, e) => AddList(new CConstructedList());
            cmdRename.Click += (sender, e) => RenameList();
            cmdDelete.Click += (sender, e) => DeleteList();
            cboParent.SelectedIndexChanged += (sender, e) => ChangeParentList();
            txtInstructions.TextChanged += (sender, e) =>
            {
                if (!m_bFilling)
                {
                    ((CConstructedList)m_oShownList).Script = txtInstructions.Text;
                    m_bCheckShownList = true;
                }
            };
            cmdOK.Click += (sender, e) =>
            {
                // A failed check keeps the screen open once, so the instructions can be mended.
                if (CheckShownList())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public CStudy Study { get; set; }

        /// <summary>
        /// Puts a list message to the study's listeners, telling the user why one refuses it.
        /// Returns whether the change may go ahead.
        /// </summary>
        internal static bool QueryListMessage(IWin32Window owner, EEventMessage.Enum enumMessage, params object[] varArgs)
        {
            bool bCancel = false;
            string strError = "";
            CGlobalVariables.Singleton.EventManager.InitiateQueryMessage(enumMessage, ref bCancel, ref strError, varArgs);
            // A listener can cancel without giving a reason; the refusal is then silent.
            if (bCancel && strError != "")
            {
                MessageBox.Show(owner, strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return !bCancel;
        }

        private void AddList(IList oList)
        {
            string strName = txtListName.Text.Trim();
            // The shown list's pending check runs first so its findings appear. Its result does
            // not stop the add.
            CheckShownList();
            if (QueryListMessage(this, EEventMessage.Enum.NEW_LIST, strName))
            {
                // The name is set only after the listeners accept it; then the list is appended,
                // the action message sent, and the new last entry selected.
                oList.Name = strName;
                Study.ListManager.Add(oList);
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_LIST, strName);
                FillLists(Study.ListManager.Count - 1);
            }
        }

        private void RenameList()
        {
            string strName = txtListName.Text.Trim();
            // Renaming to the current name does nothing. The form never assigns the name itself;
            // after the action message, FillLists rereads the names from the list manager.
            if (m_oShownList != null && strName != m_oShownList.Name &&
                QueryListMessage(this, EEventMessage.Enum.RENAME_LIST, m_oShownList.Name, strName))
            {
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_LIST, m_oShownList.Name, strName);
                FillLists(lstLists.SelectedIndex);
            }
        }

        private void DeleteList()
        {
            // Built before the null test so the same list object is passed to both the query and
            // the action message.
            var oNames = new List<string> { m_oShownList == null ? "" : m_oShownList.Name };
            if (m_oShownList != null && QueryListMessage(this, EEventMessage.Enum.DELETE_LISTS, oNames))
            {
                // The list manager removes the list itself on the message.
                m_bCheckShownList = false;
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_LISTS, oNames);
                // Keeps the selection at the same position, clamped to the new end. For example,
                // deleting the third of three lists selects the new second entry, index 1.
                FillLists(Math.Min(lstLists.SelectedIndex, Study.ListManager.Count - 1));
            }
        }

        /// <summary>
        /// The parent chosen for the shown constructed list, put to the listeners first (questions
        /// using the list are named); a refused change shows the old parent again.
        /// </summary>
        private void ChangeParentList()
        {
            var oList = m_oShownList as CConstructedList;
            string strParent = (string)cboParent.SelectedItem;
            // Choosing the parent already set, or a change made while filling, is ignored.
            if (m_bFilling || oList == null || strParent == oList.Parent)
            {
                return;
            }
            if (QueryListMessage(this, EEventMessage.Enum.CHANGE_PARENT_LIST, oList.Name, oList.Parent, strParent))
            {
                // The old parent is captured before assignment because the action message reports
                // both the old and the new parent.
                string strOldParent = oList.Parent;
                oList.Parent = strParent;
                m_bCheckShownList = true;
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.CHANGE_PARENT_LIST, oList.Name, strOldParent, strParent);
            }
            else
            {
                // The old parent is restored under m_bFilling so this handler does not run again
                // for the restore.
                m_bFilling = true;
                cboParent.SelectedItem = oList.Parent;
                m_bFilling = false;
            }
        }

        /// <summary>
        /// Checks the shown constructed list after its parent or instructions were changed, showing
        /// what the check found. Returns whether it passed (or had nothing to check).
        /// </summary>
        private bool CheckShownList()
        {
            var oList = m_oShownList as CConstructedList;
            if (oList == null || !m_bCheckShownList)
            {
                return true;
            }
            // Cleared before verifying, so a failed check warns only once. For example, OK after a
            // bad edit keeps the form open; a second OK closes it without checking again.
            m_bCheckShownList = false;
            var oResults = new CVerifyResultCollection();
            // A fresh authoring symbol table and an empty name set are passed, so the check sees
            // the study as it now stands.
            oList.StudyVerify(Study, new CSymbolTables(CSymbolTables.SymbolTypes.AUTHORING), oResults, new HashSet<string>());
            if (oResults.Count == 0)
            {
                return true;
            }
            MessageBox.Show(this, String.Join("\n", oResults.Select(r => r.ErrorMessage)), GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private void FillLists(int lSelectedIndex)
        {
            m_bFilling = true;
            lstLists.Items.Clear();
            lstLists.Items.AddRange(Study.ListManager.Select(l => (object)(l.Name + (l.ListType == EListType.Enum.CONSTRUCTED ? " (Constructed)" : ""))).ToArray());
            // With no lists this gives Math.Min(n, -1) = -1, which clears the selection, and
            // ShowList then hides both editors.
            lstLists.SelectedIndex = Math.Min(lSelectedIndex, lstLists.Items.Count - 1);
            m_bFilling = false;
            ShowList();
        }

        private void ShowList()
        {
            // Box positions equal ListManager positions because FillLists adds one entry per list,
            // in order.
            m_oShownList = lstLists.SelectedIndex < 0 ? null : Study.ListManager[lstLists.SelectedIndex];
            txtListName.Text = m_oShownList == null ? "" : m_oShownList.Name;
            var oPredefined = m_oShownList as CPredefinedList;
            var oConstructed = m_oShownList as CConstructedList;
            ctrlPredefinedList.Visible = oPredefined != null;
            pnlConstructed.Visible = oConstructed != null;
            if (oPredefined != null)
            {
                ctrlPredefinedList.List = oPredefined;
            }
            if (oConstructed != null)
            {
                m_bFilling = true;
                cboParent.Items.Clear();
                // A constructed list cannot pick itself as parent; every other list, of either
                // type, is offered.
                cboParent.Items.AddRange(Study.ListManager.Where(l => l != oConstructed).Select(l => (object)l.Name).ToArray());
                cboParent.SelectedItem = oConstructed.Parent;
                // Filled under m_bFilling so loading the script does not write it back or mark the
                // list for checking.
                txtInstructions.Text = oConstructed.Script;
                m_bFilling = false;
            }
        }
    }
}
