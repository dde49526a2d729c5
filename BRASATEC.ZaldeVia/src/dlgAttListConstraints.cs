/*
 * Shows one attribute at a time from the list on the left. The right side switches between a
 * price-sign drop-down and a level-constraint grid that occupy the same space. Callers supply
 * AttNames, AttListIndex, Exercise and ExerciseAna before Load. AttListIndex maps each list row to
 * an attribute-list index, which finds both the attribute and its analysis member. m_lCurRow
 * remembers which attribute the controls show, and SaveAttribute writes the controls back into
 * that attribute's member whenever the selection moves away, and again on OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the utility constraints of an ACBC analysis, attribute by attribute (in the settings
    /// grid's row order). The summed-price attribute takes one sign constraint (none, positive or
    /// negative). Any other attribute takes rows of level constraints, one cell a level: a number
    /// that gives the level's place in the order, the name of a data column that holds it per
    /// respondent, or empty. The dialog edits ExerciseAna (the caller's clone); OK writes the edits
    /// into it, Cancel leaves it as it was given.
    /// </summary>
    public class dlgAttListConstraints : Form
    {
        private readonly ListBox lstAttributes;
        private readonly Label lblPriceConstraint;
        private readonly ComboBox cboPriceConstraint;
        private readonly DataGridView dgvLevelConstraints;
        private readonly Button cmdAddRow;
        private readonly Button cmdRemoveRow;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        /// <summary>
        /// Indexes line up with the price drop-down items (0 NONE, 1 POSITIVE, 2 NEGATIVE), so the
        /// same array converts in both directions.
        /// </summary>
        private static readonly EPriceConstraint.Enum[] m_aenumPriceOptions =
            { EPriceConstraint.Enum.NONE, EPriceConstraint.Enum.POSITIVE, EPriceConstraint.Enum.NEGATIVE };

        /// <summary>
        /// The list row whose constraints the controls currently show, or -1 while none is;
        /// SaveAttribute does nothing at -1.
        /// </summary>
        private int m_lCurRow = -1;

        /// <summary>Attribute names in the settings grid's row order.</summary>
        public List<string> AttNames { get; set; }

        /// <summary>Attribute-list index of each row.</summary>
        public CLongArray AttListIndex { get; set; }

        public CAcbcExercise Exercise { get; set; }

        public CAcbcExerciseAna ExerciseAna { get; set; }

        public dlgAttListConstraints()
        {
            Text = "Utility Constraints";
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 380);
            MinimumSize = new Size(520, 300);

            Label lblAttributes = new Label { Text = "Attributes", AutoSize = true, Location = new Point(12, 12) };
            lstAttributes = new ListBox { Location = new Point(12, 32), Size = new Size(180, 296), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left, IntegralHeight = false };
            lblPriceConstraint = new Label { Text = "Price utilities must be", AutoSize = true, Location = new Point(204, 36) };
            cboPriceConstraint = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(340, 32), Width = 160 };
            cboPriceConstraint.Items.AddRange(new object[] { "Unconstrained", "Positive (higher price, higher utility)", "Negative (higher price, lower utility)" });
            dgvLevelConstraints = new DataGridView
            {
                Location = new Point(204, 32),
                Size = new Size(424, 262),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 70,
                SelectionMode = DataGridViewSelectionMode.CellSelect
            };
            cmdAddRow = new Button { Text = "Add Row", Location = new Point(204, 302), Width = 90, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            cmdRemoveRow = new Button { Text = "Remove Row", Location = new Point(300, 302), Width = 90, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            cmdOK = new Button { Text = "OK", Location = new Point(472, 345), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(553, 345), Width = 75, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

            Controls.AddRange(new Control[] { lblAttributes, lstAttributes, lblPriceConstraint, cboPriceConstraint, dgvLevelConstraints, cmdAddRow, cmdRemoveRow, cmdOK, cmdCancel });
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;

            Load += dlgAttListConstraints_Load;
            lstAttributes.SelectedIndexChanged += lstAttributes_SelectedIndexChanged;
            cmdAddRow.Click += (sender, e) => AddConstraintRow(null);
            cmdRemoveRow.Click += cmdRemoveRow_Click;
            cmdOK.Click += cmdOK_Click;
        }

        private void dlgAttListConstraints_Load(object sender, EventArgs e)
        {
            lstAttributes.Items.AddRange(AttNames.ToArray());
            if (lstAttributes.Items.Count > 0)
            {
                // Selecting raises SelectedIndexChanged, which saves nothing (m_lCurRow is still
                // -1) and then shows the first attribute.
                lstAttributes.SelectedIndex = 0;
            }
            else
            {
                // With no attributes, -1 hides the price and level controls alike.
                ShowAttribute(-1);
            }
        }

        private void lstAttributes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The save must come first: it writes the controls for the attribute being left before
            // ShowAttribute clears them and moves m_lCurRow.
            SaveAttribute();
            ShowAttribute(lstAttributes.SelectedIndex);
        }

        private void cmdRemoveRow_Click(object sender, EventArgs e)
        {
            if (dgvLevelConstraints.CurrentCell != null)
            {
                // Removes the row holding the current cell; renumbering then closes the gap, e.g.
                // removing Row 2 of 3 turns the old Row 3 into Row 2.
                dgvLevelConstraints.Rows.RemoveAt(dgvLevelConstraints.CurrentCell.RowIndex);
                NumberRows();
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited so that its typed text is in the cell value
            // SaveAttribute reads.
            dgvLevelConstraints.EndEdit();
            SaveAttribute();
            DialogResult = DialogResult.OK;
            Close();
        }

        private bool IsSummedPrice(int lAttListIdx)
        {
            return Exercise.AttributeListManager.Attributes[lAttListIdx].AttributeType == EAttributeType.Enum.SUMMED_PRICE;
        }

        /// <summary>
        /// Shows the constraints of the attribute in the given row (-1 for none).
        /// </summary>
        private void ShowAttribute(int lRow)
        {
            m_lCurRow = lRow;
            dgvLevelConstraints.Rows.Clear();
            dgvLevelConstraints.Columns.Clear();

            // An attribute with no analysis member leaves both bPrice and bLevels false, which
            // hides every editor.
            CAttListMemberAna oMem = lRow >= 0 ? ExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(AttListIndex[lRow]) : null;
            bool bPrice = oMem != null && IsSummedPrice(AttListIndex[lRow]);
            bool bLevels = oMem != null && !bPrice;

            lblPriceConstraint.Visible = cboPriceConstraint.Visible = bPrice;
            dgvLevelConstraints.Visible = cmdAddRow.Visible = cmdRemoveRow.Visible = bLevels;

            if (bPrice)
            {
                // A stored constraint missing from m_aenumPriceOptions gives -1 and is shown as
                // Unconstrained.
                int lOption = Array.IndexOf(m_aenumPriceOptions, oMem.PriceConstraint);
                cboPriceConstraint.SelectedIndex = lOption < 0 ? 0 : lOption;
            }
            else if (bLevels)
            {
                // One column per level counted in the member's Values; the columns are not
                // sortable, so header clicks cannot reorder the constraint rows.
                List<string> oLabels = LevelLabels(AttListIndex[lRow], oMem.Values.Count);
                for (int i = 0; i < oLabels.Count; i++)
                {
                    dgvLevelConstraints.Columns.Add("Level" + i, oLabels[i]);
                    dgvLevelConstraints.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                foreach (List<string> oConstraint in oMem.LevelConstraints)
                {
                    AddConstraintRow(oConstraint);
                }
            }
        }

        private void AddConstraintRow(List<string> oValues)
        {
            // Without level columns there is nothing to fill, so the call does nothing.
            if (dgvLevelConstraints.ColumnCount == 0)
            {
                return;
            }
            object[] aoCells = new object[dgvLevelConstraints.ColumnCount];
            for (int i = 0; i < aoCells.Length; i++)
            {
                // Missing values are padded with empty strings and extra ones are dropped; e.g.
                // three levels with stored ["1","2"] give the row "1", "2", "".
                aoCells[i] = (oValues != null && i < oValues.Count) ? oValues[i] : "";
            }
            dgvLevelConstraints.Rows.Add(aoCells);
            NumberRows();
        }

        private void NumberRows()
        {
            for (int r = 0; r < dgvLevelConstraints.Rows.Count; r++)
            {
                dgvLevelConstraints.Rows[r].HeaderCell.Value = "Row " + (r + 1);
            }
        }

        /// <summary>
        /// Writes what the dialog shows for the current attribute into ExerciseAna.
        /// </summary>
        private void SaveAttribute()
        {
            if (m_lCurRow < 0)
            {
                return;
            }
            CAttListMemberAna oMem = ExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(AttListIndex[m_lCurRow]);
            if (oMem == null)
            {
                return;
            }
            if (IsSummedPrice(AttListIndex[m_lCurRow]))
            {
                // A drop-down with no selection (-1) is read as index 0, NONE.
                oMem.PriceConstraint = m_aenumPriceOptions[Math.Max(cboPriceConstraint.SelectedIndex, 0)];
                return;
            }
            // The grid's rows replace the stored rows wholesale; each cell becomes trimmed text,
            // and a cell whose value is null becomes an empty string.
            oMem.LevelConstraints = dgvLevelConstraints.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value).Trim()).ToList())
                .ToList();
        }

        /// <summary>
        /// The level texts of the attribute's level list, or "Level n" where the list does not give
        /// one for each of the lNumLevels levels.
        /// </summary>
        private List<string> LevelLabels(int lAttListIdx, int lNumLevels)
        {
            List<string> oLabels = new List<string>();
            // The list manager is fetched from the event manager by name; if it or the level list
            // is missing, every label falls back to "Level n".
            CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            CPredefinedList oList = oListManager == null ? null : oListManager.GetParentListByName(Exercise.AttributeListManager.Attributes[lAttListIdx].LevelListName);
            List<CListItem> oItems = oList == null ? new List<CListItem>() : oList.ToList();
            for (int i = 0; i < lNumLevels; i++)
            {
                // Labels have their markup stripped; e.g. four levels with a three-item list give
                // the three list labels and then "Level 4".
                oLabels.Add(i < oItems.Count ? GlobalMethods.StripHtml(oItems[i].Label) : "Level " + (i + 1));
            }
            return oLabels;
        }
    }
}
