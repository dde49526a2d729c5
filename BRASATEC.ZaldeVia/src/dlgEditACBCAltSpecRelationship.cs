/*
 * Lets the user tick, for each level of one primary attribute, which conditional attributes a
 * concept with that level shows, and writes the ticks back into that attribute. The caller sets
 * AttributeListManager, ListManager, PrimaryAttributeIdx and ConditionalAttributeIdxs before
 * showing the dialog, because Load reads all four to build the grid. Grid column c always stands
 * for ConditionalAttributeIdxs[c], and grid row r stands for level r of the primary attribute. OK
 * rebuilds AltSpecDesigns from the grid and keeps the entries for attributes that have no column
 * here; Cancel leaves the attribute untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Sets, for each level of the primary attribute, which conditional attributes a concept with
    /// that level shows: a check in the row of a level and the column of an attribute. Every
    /// conditional attribute must show with at least one level. After OK the primary attribute's
    /// AltSpecDesigns (conditional attribute -> its levels) in AttributeListManager hold the checks.
    /// </summary>
    public class dlgEditACBCAltSpecRelationship : Form
    {
        private readonly Label lblInstructions;
        private readonly DataGridView dgvLevels;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public dlgEditACBCAltSpecRelationship()
        {
            lblInstructions = new Label
            {
                AutoSize = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(584, 32)
            };
            dgvLevels = new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 44),
                Size = new Size(584, 300),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 220,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(426, 352), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(512, 352), Size = new Size(80, 25) };

            Text = "Edit Alternative-Specific Relationship";
            ClientSize = new Size(600, 385);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, dgvLevels, cmdOK, cmdCancel });

            // Starts as an empty list, so a caller that sets no conditional attributes gets a grid
            // with no columns instead of a null reference in Load.
            ConditionalAttributeIdxs = new List<int>();
            Load += dlgEditACBCAltSpecRelationship_Load;
            cmdOK.Click += cmdOK_Click;
        }

        public CAttributeListManager AttributeListManager { get; set; }

        public CListManager ListManager { get; set; }

        public int PrimaryAttributeIdx { get; set; }

        public List<int> ConditionalAttributeIdxs { get; set; }

        /// <summary>
        /// Looks up the attribute again on each use, so Load and OK both read and write the object
        /// stored at PrimaryAttributeIdx.
        /// </summary>
        private CBaseAttribute Primary
        {
            get { return (CBaseAttribute)AttributeListManager.Attributes[PrimaryAttributeIdx]; }
        }

        private void dlgEditACBCAltSpecRelationship_Load(object sender, EventArgs e)
        {
            CPredefinedList oAttList = ListManager.GetParentListByName(AttributeListManager.AttributeListName);
            // Gives the label at index i in the attribute list, or a 1-based fallback such as
            // "Attribute 4" for i = 3 when the list is missing or shorter than i.
            Func<int, string> fnLabel = i => oAttList != null && i < oAttList.Count ? oAttList[i].Label : "Attribute " + (i + 1);
            lblInstructions.Text = "Check the attributes a concept shows with each level of attribute " + (PrimaryAttributeIdx + 1) + " (" + fnLabel(PrimaryAttributeIdx) + ").";

            foreach (int lCond in ConditionalAttributeIdxs)
            {
                // Columns are added in the order of ConditionalAttributeIdxs, which is what lets
                // the cell loops below and in OK map column c back to ConditionalAttributeIdxs[c].
                dgvLevels.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = (lCond + 1) + ". " + fnLabel(lCond), Width = 110, SortMode = DataGridViewColumnSortMode.NotSortable });
            }

            CPredefinedList oLevels = ListManager.GetParentListByName(Primary.LevelListName);
            // When the level list is not found the grid gets no rows, so the loop below never
            // indexes a null list.
            int lNumLevels = oLevels == null ? 0 : oLevels.Count;
            for (int l = 0; l < lNumLevels; l++)
            {
                int lRow = dgvLevels.Rows.Add();
                dgvLevels.Rows[lRow].HeaderCell.Value = (l + 1) + ". " + oLevels[l].Label;
                for (int c = 0; c < ConditionalAttributeIdxs.Count; c++)
                {
                    SortedSet<int> oLevelSet;
                    // A cell is checked only when the attribute already has a level set that
                    // contains level l; an attribute with no entry yet shows all its cells
                    // unchecked.
                    dgvLevels[c, lRow].Value = Primary.AltSpecDesigns.TryGetValue(ConditionalAttributeIdxs[c], out oLevelSet) && oLevelSet.Contains(l);
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Commits the check box the user is still editing, so a click on OK right after
            // ticking a cell is counted.
            dgvLevels.EndEdit();
            var oDesigns = new SortedDictionary<int, SortedSet<int>>();
            for (int c = 0; c < ConditionalAttributeIdxs.Count; c++)
            {
                var oLevelSet = new SortedSet<int>();
                for (int lRow = 0; lRow < dgvLevels.RowCount; lRow++)
                {
                    // Row index equals level index because Load adds one row per level in level
                    // order, so lRow is stored directly as the level number.
                    if (dgvLevels[c, lRow].Value is bool bChecked && bChecked)
                    {
                        oLevelSet.Add(lRow);
                    }
                }
                // The first conditional attribute with no ticks stops OK before anything is
                // written, so Primary.AltSpecDesigns keeps its old value.
                if (oLevelSet.Count == 0)
                {
                    MessageBox.Show(this, "Attribute " + (ConditionalAttributeIdxs[c] + 1) + " is not shown with any level.  Please check at least one level for it.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                oDesigns[ConditionalAttributeIdxs[c]] = oLevelSet;
            }

            // Relationships with other conditional attributes, not edited here, are kept.
            foreach (var kvp in Primary.AltSpecDesigns.Where(kvp => !ConditionalAttributeIdxs.Contains(kvp.Key)))
            {
                oDesigns[kvp.Key] = kvp.Value;
            }
            Primary.AltSpecDesigns = oDesigns;
            DialogResult = DialogResult.OK;
        }
    }
}
