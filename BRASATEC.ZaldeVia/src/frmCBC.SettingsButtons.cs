/*
 * Opens modal editors from the CBC exercise screen and writes their results into `Exercise` only
 * when the user confirms with OK. The error text and the selected concept label go through the
 * HTML syntax editor. Concept labels are turned into multi-line text for editing and back into
 * single-line text for the grid. The fixed-task and shelf-facing dialogs are built in code each
 * time they open. They turn the exercise's stored values into grid cells and, after OK, turn the
 * cells back into stored values. The fixed-task grid has one row per concept, in task-then-concept
 * order, and its read-back loop walks the grid in that same order to pair each row with its
 * concept.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The CBC exercise screen's Advanced (task error text), Fixed Task Designs, shelf-facing
    /// display settings and concept label editing buttons.
    /// </summary>
    public partial class frmCBC
    {
        #region Advanced and Concept Labels

        /// <summary>
        /// Edits the error text shown when a choice task is left unanswered; the task template
        /// takes it on OK.
        /// </summary>
        private void cmdAdvanced_Click(object sender, EventArgs e)
        {
            // The editor is disposed when the block ends. `ErrorString` is only assigned on OK, so
            // Cancel leaves the template as it was.
            using (SyntaxEditorForm formHtml = new SyntaxEditorForm())
            {
                formHtml.Text = "Error Text";
                formHtml.Previewable = false;
                formHtml.EditText = Exercise.CBCTaskTemplate.ErrorString;
                formHtml.Language = CGlobalVariables.Singleton.HtmlLanguage;
                if (formHtml.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.CBCTaskTemplate.ErrorString = formHtml.EditText;
                }
            }
        }

        /// <summary>
        /// Edits the selected concept label (the first when none is selected) in the HTML editor.
        /// The grid holds single-line text, as SaveConceptLabelsDgv reads it.
        /// </summary>
        private void cmdEditTableRow_Click(object sender, EventArgs e)
        {
            // Without this guard, the fallback to `dgvConceptLabels[0, 0]` below would index into
            // an empty grid.
            if (dgvConceptLabels.RowCount == 0 || dgvConceptLabels.ColumnCount == 0)
            {
                return;
            }
            // `CurrentCell` is null when no cell is selected, so the top-left cell is used
            // instead.
            DataGridViewCell oCell = dgvConceptLabels.CurrentCell ?? dgvConceptLabels[0, 0];
            using (SyntaxEditorForm formHtml = new SyntaxEditorForm())
            {
                formHtml.Text = dgvConceptLabels.Columns[oCell.ColumnIndex].HeaderText + " Label";
                formHtml.Previewable = false;
                formHtml.EditText = GlobalMethods.SingleToMultiLine((string)oCell.Value ?? "");
                formHtml.Language = CGlobalVariables.Singleton.HtmlLanguage;
                if (formHtml.ShowDialog(this) == DialogResult.OK)
                {
                    oCell.Value = GlobalMethods.MultiToSingleLine(formHtml.EditText);
                }
            }
        }

        #endregion

        #region Fixed Task Designs

        /// <summary>
        /// These are stored level values: -2 means "(not set)" and -1 means "(not shown)". Both are
        /// negative, so they never collide with real level indices, which run from 0 to `LevelCount
        /// - 1`.
        /// </summary>
        private const int FixedLevelUninitialized = -2;
        private const int FixedLevelHidden = -1;

        /// <summary>
        /// Specifies the level of each attribute in each concept of the fixed tasks, one grid row a
        /// concept. The manager is first sized to the screen's fixed task and concept counts (as
        /// Save does); a partial profile design also offers "(not shown)". The tasks take the
        /// choices on OK.
        /// </summary>
        private void cmdFixedSettings_Click(object sender, EventArgs e)
        {
            // Both counts are checked before the manager is resized, so invalid screen values
            // never reach it.
            if (!VerifyNumFTasks() || !VerifyConceptsPerTask())
            {
                return;
            }
            CFixedTaskDesignManager oManager = Exercise.FixedTaskDesignManager;
            // The manager is resized in the same order `Save` uses: tasks, then concepts (which
            // also takes the attribute count), then design type. `Count` is read only after this.
            oManager.SetNumConjointTasks(ctlNumFTasks.TextAsLong);
            oManager.SetNumConjointConcepts(ctlConceptsPerTask.TextAsLong, Exercise.AttManager.Count);
            oManager.SetDesignType(ControlToDesignType());
            if (oManager.Count == 0)
            {
                MessageBox.Show(this, "There are no fixed tasks. Set the number of fixed choice tasks first.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // In a partial profile design, the extra "(not shown)" item pushes every level item
            // down one place in each drop-down list.
            bool bPartialProfile = ControlToDesignType() == ECbcDesignType.Enum.PARTIAL_PROFILE;

            using (var frmFixed = new Form())
            {
                // `EditOnEnter` puts a cell into edit mode as soon as it gets focus, so a
                // drop-down list opens without an extra click.
                var grdDesign = new DataGridView
                {
                    Location = new Point(8, 8),
                    Size = new Size(624, 360),
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    AllowUserToResizeRows = false,
                    RowHeadersWidth = 140,
                    EditMode = DataGridViewEditMode.EditOnEnter
                };
                for (int iAtt = 0; iAtt < Exercise.AttManager.Count; iAtt++)
                {
                    CAttribute oAttribute = Exercise.AttManager[iAtt];
                    var colAtt = new DataGridViewComboBoxColumn
                    {
                        HeaderText = GlobalMethods.MultiToSingleLine(oAttribute.Label),
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                        DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                        Width = 120
                    };
                    // Item 0 is always "(not set)". Item 1 is "(not shown)" only in a partial
                    // profile design. The levels follow, numbered from 1 in their text.
                    colAtt.Items.Add("(not set)");
                    if (bPartialProfile)
                    {
                        colAtt.Items.Add("(not shown)");
                    }
                    for (int iLev = 0; iLev < oAttribute.LevelCount; iLev++)
                    {
                        colAtt.Items.Add((iLev + 1) + ": " + GlobalMethods.MultiToSingleLine(oAttribute.GetLevel(iLev).Label));
                    }
                    grdDesign.Columns.Add(colAtt);
                }
                // This is the list index of level 0. For example, level index 2 becomes item 4
                // ("3: …") in a partial profile design and item 3 otherwise.
                int iFirstLevelItem = bPartialProfile ? 2 : 1;
                for (int iTask = 0; iTask < oManager.Count; iTask++)
                {
                    CConjointTask oTask = oManager[iTask];
                    for (int iConcept = 0; iConcept < oTask.Count; iConcept++)
                    {
                        int iRow = grdDesign.Rows.Add();
                        grdDesign.Rows[iRow].HeaderCell.Value = "Task " + (iTask + 1) + ", Concept " + (iConcept + 1);
                        CConjointConcept oConcept = oTask[iConcept];
                        // The loop is limited by both the column count and the concept's own
                        // attribute count, so a concept sized differently from the attribute list
                        // is never indexed past its end.
                        for (int iAtt = 0; iAtt < grdDesign.ColumnCount && iAtt < oConcept.Count; iAtt++)
                        {
                            var colAtt = (DataGridViewComboBoxColumn)grdDesign.Columns[iAtt];
                            int iValue = oConcept[iAtt];
                            // -1 shows as "(not shown)" in a partial profile design and as "(not
                            // set)" otherwise. A level that fits the list is shifted by
                            // `iFirstLevelItem`. Anything else, such as -2 or an index past the
                            // attribute's levels, shows as "(not set)". For example, without
                            // partial profile, value 5 on a 3-level attribute gives 6, which is
                            // not below 4 items, so item 0 is used.
                            int iItem = iValue == FixedLevelHidden ? (bPartialProfile ? 1 : 0)
                                : iValue >= 0 && iValue + iFirstLevelItem < colAtt.Items.Count ? iValue + iFirstLevelItem
                                : 0;
                            // The cell is given the item object itself, so its value always
                            // matches an entry in the column's list.
                            grdDesign.Rows[iRow].Cells[iAtt].Value = colAtt.Items[iItem];
                        }
                    }
                }

                // These buttons close the dialog through their `DialogResult`. The anchors keep
                // them at the bottom right when the form is resized.
                var cmdFixedOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(466, 376), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                var cmdFixedCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(552, 376), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                frmFixed.Text = "Fixed Task Designs - " + Exercise.Name;
                frmFixed.ClientSize = new Size(640, 409);
                frmFixed.MinimizeBox = false;
                frmFixed.ShowInTaskbar = false;
                frmFixed.StartPosition = FormStartPosition.CenterParent;
                frmFixed.AcceptButton = cmdFixedOK;
                frmFixed.CancelButton = cmdFixedCancel;
                frmFixed.Controls.AddRange(new Control[] { grdDesign, cmdFixedOK, cmdFixedCancel });
                // On Cancel, no concept is changed.
                if (frmFixed.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // This commits the cell still being edited, so its last choice is what gets read
                // back.
                grdDesign.EndEdit();

                // `iGridRow` advances once per concept, in the same task-then-concept order the
                // rows were added, which keeps each grid row paired with its concept.
                int iGridRow = 0;
                for (int iTask = 0; iTask < oManager.Count; iTask++)
                {
                    CConjointTask oTask = oManager[iTask];
                    for (int iConcept = 0; iConcept < oTask.Count; iConcept++, iGridRow++)
                    {
                        CConjointConcept oConcept = oTask[iConcept];
                        for (int iAtt = 0; iAtt < grdDesign.ColumnCount && iAtt < oConcept.Count; iAtt++)
                        {
                            var colAtt = (DataGridViewComboBoxColumn)grdDesign.Columns[iAtt];
                            // `IndexOf` returns -1 for a value not in the list, such as a null
                            // cell, and that case is stored as not set.
                            int iItem = colAtt.Items.IndexOf(grdDesign.Rows[iGridRow].Cells[iAtt].Value);
                            // This reverses the mapping used to fill the grid. For example, in a
                            // partial profile design, item 4 becomes level 2 and item 1 becomes
                            // -1; without partial profile, item 1 becomes level 0.
                            oConcept[iAtt] = iItem <= 0 ? FixedLevelUninitialized
                                : bPartialProfile && iItem == 1 ? FixedLevelHidden
                                : iItem - iFirstLevelItem;
                        }
                    }
                }
            }
        }

        #endregion

        #region Shelf-Facing Display

        /// <summary>
        /// Edits the shelf-facing display: the number of rows (shelves) and the concepts on each,
        /// the separation between shelves with its top and bottom separators, and the colours of
        /// the top and remaining rows. Verify checks that the rows add up to the concepts per task.
        /// </summary>
        private void cmdDisplayTypeSettings_Click(object sender, EventArgs e)
        {
            // The dialog is built in code each time. The exercise is written only after OK has
            // checked every row's count.
            using (var frmShelf = new Form())
            {
                var lblRows = new Label { Text = "Number of Rows (Shelves)", AutoSize = true, Location = new Point(8, 12) };
                // The row count can range from 1 to 99.
                var updRows = new NumericUpDown { Minimum = 1, Maximum = 99, Location = new Point(200, 8), Size = new Size(60, 20) };
                var grdRows = new DataGridView
                {
                    Location = new Point(8, 36),
                    Size = new Size(252, 150),
                    AllowUserToAddRows = false,
                    AllowUserToDeleteRows = false,
                    AllowUserToResizeRows = false,
                    RowHeadersWidth = 80
                };
                // The grid has a single column, and each grid row is one shelf.
                grdRows.Columns.Add("NumConcepts", "Number of Concepts on Row");
                grdRows.Columns[0].Width = 160;
                grdRows.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                var chkSeparation = new CheckBox { Text = "Separation Between Shelves", AutoSize = true, Location = new Point(276, 8), Checked = Exercise.DSFSeparationBetweenShelves };
                var lblTop = new Label { Text = "Shelf Top Separator (HTML)", AutoSize = true, Location = new Point(276, 36) };
                var txtTop = new TextBox { Text = Exercise.DSFShelfTopSeparator ?? "", Location = new Point(276, 52), Size = new Size(240, 20) };
                var lblBottom = new Label { Text = "Shelf Bottom Separator (HTML)", AutoSize = true, Location = new Point(276, 80) };
                var txtBottom = new TextBox { Text = Exercise.DSFShelfBottomSeparator ?? "", Location = new Point(276, 96), Size = new Size(240, 20) };
                var ctlTopColor = new ColorPicker { Location = new Point(276, 124), Width = 240, Caption = "Top Row Color", Color = Exercise.DSFTopRowColor ?? "" };
                var ctlRemainingColor = new ColorPicker { Location = new Point(276, 124 + ctlTopColor.Height + 4), Width = 240, Caption = "Remaining Rows Color", Color = Exercise.DSFRemainingRowsColor ?? "" };
                // The separator text boxes are usable only while separation is checked. The next
                // line sets their starting state, because `Checked` was set before this handler
                // was attached.
                chkSeparation.CheckedChanged += (o, args) => { txtTop.Enabled = txtBottom.Enabled = chkSeparation.Checked; };
                txtTop.Enabled = txtBottom.Enabled = chkSeparation.Checked;

                // Rows added keep the counts already shown; rows removed drop theirs.
                updRows.ValueChanged += (o, args) =>
                {
                    while (grdRows.RowCount > (int)updRows.Value)
                    {
                        grdRows.Rows.RemoveAt(grdRows.RowCount - 1);
                    }
                    while (grdRows.RowCount < (int)updRows.Value)
                    {
                        // New rows start at 0, which the OK check rejects, so the user must enter
                        // a count for each added row.
                        int iRow = grdRows.Rows.Add(new object[] { 0 });
                        grdRows.Rows[iRow].HeaderCell.Value = "Row " + (iRow + 1);
                    }
                };
                // At least one row is shown. When the exercise has no rows, that single row starts
                // with the screen's concepts per task.
                int iNumRows = Math.Max(Exercise.NumRows, 1);
                for (int i = 0; i < iNumRows; i++)
                {
                    int iRow = grdRows.Rows.Add(new object[] { i < Exercise.NumRows ? Exercise.GetNumConceptsPerRow(i) : ctlConceptsPerTask.TextAsLong });
                    grdRows.Rows[iRow].HeaderCell.Value = "Row " + (iRow + 1);
                }
                // The grid already holds `iNumRows` rows, so the handler adds nothing here. If the
                // exercise has more than 99 rows, the value is capped at 99 and the handler
                // removes the rows past 99.
                updRows.Value = Math.Min(iNumRows, (int)updRows.Maximum);

                // The buttons go 12 pixels below whichever is lower, the grid or the colour
                // pickers.
                int iButtonTop = Math.Max(grdRows.Bottom, ctlRemainingColor.Bottom) + 12;
                // OK has no `DialogResult` of its own. Its `Click` handler sets the form's result
                // only after every row passes the check, and that is what closes the form.
                var cmdShelfOK = new Button { Text = "OK", Location = new Point(350, iButtonTop), Size = new Size(80, 25) };
                var cmdShelfCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(436, iButtonTop), Size = new Size(80, 25) };
                // This array is filled by the OK handler and read after the dialog returns. It
                // stays empty unless OK succeeded.
                var aiConcepts = new int[0];
                cmdShelfOK.Click += (o, args) =>
                {
                    grdRows.EndEdit();
                    aiConcepts = new int[grdRows.RowCount];
                    for (int i = 0; i < grdRows.RowCount; i++)
                    {
                        int iConcepts;
                        // `Convert.ToString` handles both typed text and the boxed numbers the
                        // rows were filled with. Text that isn't a whole number, or a value below
                        // 1, is rejected, the bad cell is selected, and the form stays open.
                        if (!int.TryParse(Convert.ToString(grdRows[0, i].Value), out iConcepts) || iConcepts < 1)
                        {
                            MessageBox.Show(frmShelf, string.Format("The \"Number of Concepts on Row\" for Row {0} must be a whole number of at least 1.", i + 1), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            grdRows.CurrentCell = grdRows[0, i];
                            return;
                        }
                        aiConcepts[i] = iConcepts;
                    }
                    frmShelf.DialogResult = DialogResult.OK;
                };
                frmShelf.Text = "Shelf-Facing Display Settings";
                // The extra 33 pixels below `iButtonTop` hold the 25-pixel buttons plus a margin.
                frmShelf.ClientSize = new Size(528, iButtonTop + 33);
                frmShelf.FormBorderStyle = FormBorderStyle.FixedDialog;
                frmShelf.MinimizeBox = false;
                frmShelf.MaximizeBox = false;
                frmShelf.ShowInTaskbar = false;
                frmShelf.StartPosition = FormStartPosition.CenterParent;
                frmShelf.AcceptButton = cmdShelfOK;
                frmShelf.CancelButton = cmdShelfCancel;
                frmShelf.Controls.AddRange(new Control[] { lblRows, updRows, grdRows, chkSeparation, lblTop, txtTop, lblBottom, txtBottom, ctlTopColor, ctlRemainingColor, cmdShelfOK, cmdShelfCancel });
                if (frmShelf.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // A changed row count resets the per-row counts, which are all set again below.
                Exercise.NumRows = aiConcepts.Length;
                // Each row's count is stored at its index, after `NumRows` has been set to the
                // array length.
                for (int i = 0; i < aiConcepts.Length; i++)
                {
                    Exercise.SetNumConceptsPerRow(i, aiConcepts[i]);
                }
                // Separator text and colours are stored exactly as entered, and empty values are
                // allowed.
                Exercise.DSFSeparationBetweenShelves = chkSeparation.Checked;
                Exercise.DSFShelfTopSeparator = txtTop.Text;
                Exercise.DSFShelfBottomSeparator = txtBottom.Text;
                Exercise.DSFTopRowColor = ctlTopColor.Color;
                Exercise.DSFRemainingRowsColor = ctlRemainingColor.Color;
            }
        }

        #endregion
    }
}
