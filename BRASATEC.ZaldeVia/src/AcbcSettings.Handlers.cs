#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    ///  The designer UI for the ACBC Settings tab in BRASATEC Web.
    /// </summary>
    public partial class AcbcSettings : UserControl, IQuickPrint
    {
        /// <summary>
        /// This event happens when the user clicks on the Edit button in the Conditional Display
        /// tab page, to edit a conditional display.
        /// </summary>
        private void cmdCondDisplayEditTable_Click(object sender, EventArgs e)
        {
            // Selection changed event will take care of on/off for the Edit button

            // Must have a single row selected
            if (lvCondDisplay.SelectedIndices.Count != 1)
                return;

            // Save settings on attribute tab in case attribute order changed
            Save();

            // Load Attributes tab to convert Design Settings tab attributes settings to 5.0 saved settings and attribute manager
            LoadAttributesTab();

            // Create attribute manager from UI to get current information
            CAttributeManager AttMgr = CreateAttributeManagerFromUI();

            // Make a copy of the selected CondRel
            ICondRel CondRel = Exercise.AttributeListManager.CondRelManager[lvCondDisplay.SelectedIndices[0]].Clone();

            // Validate attribute selections, i.e. need at least one level selected
            // Keep in mind that summed pricing attribute may have been deleted in the attributes tab
            for (int i = 0; i < CondRel.AttributeCount; i++)
            {
                // Get attribute
                int nAttIdx = CondRel.GetAttributeIndex(i);

                // Validate attribute selection
                if (AttMgr[nAttIdx].LevelCount == 0)
                {
                    // A zero level count also covers the Summed Pricing Attribute, which this
                    // dialog cannot use, so editing stops at the first such attribute.
                    System.Windows.Forms.MessageBox.Show("Attribute \"" + AttMgr[nAttIdx].Text + "\" does not have any levels defined or is the Summed Pricing Attribute.  Please define levels for this attribute before editing the conditional display.  The Summed Pricing Attribute may not be used in conditional display.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // Create dlgCondRelTable
            dlgCondRelTable DlgCondRelTable = new dlgCondRelTable();

            // Make a copy of the CondRel
            DlgCondRelTable.CondRel = CondRel;

            // Update AttMgr in the UI
            DlgCondRelTable.AttMgr = AttMgr;
            // The attribute manager is rebuilt from the UI after Save and LoadAttributesTab, so
            // reordered or deleted attributes are reflected before the level check.
            DlgCondRelTable.Text = "Edit Conditional Display Table"; ;

            // Add the attributeListManager
            DlgCondRelTable.AttributeListManager = Exercise.AttributeListManager;
            DlgCondRelTable.Exercise = Exercise;

            // Get any changes from the dialog form
            using (DlgCondRelTable)
            {
                // The dialog works on a clone. The manager entry is replaced only on OK, so a
                // cancel leaves the stored condition untouched.
                if (DlgCondRelTable.ShowDialog(this) == DialogResult.OK)
                {
                    // Update the m_oCondRelManager with the CondRel
                    Exercise.AttributeListManager.CondRelManager[lvCondDisplay.SelectedIndices[0]] =
                        DlgCondRelTable.CondRel;
                }
            }
        }
        /// <summary>
        /// This event happens when the user clicks on the Move Down button in the Conditional Display
        /// tab to move condition display(s) in the list of conditions.
        /// </summary>
        private void cmdCondDisplayMoveDown_Click(object sender, EventArgs e)
        {
            // If no items selected, beep and return
            if (lvCondDisplay.SelectedIndices.Count == 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // If last item in list is selected, return
            if (lvCondDisplay.Items[lvCondDisplay.Items.Count - 1].Selected)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // Perform bubble sort on specified items
            int[] SelIndices = new int[lvCondDisplay.SelectedIndices.Count];
            lvCondDisplay.SelectedIndices.CopyTo(SelIndices, 0);
            // Rows are handled from the bottom up, so a moved row never lands on a selected row
            // that has not been moved yet. Moving down is refused while the last row is selected,
            // which keeps index+1 in range.
            for (int i = SelIndices.Length - 1; i >= 0; i--)
            {
                // MoveDown selected cond display
                Exercise.AttributeListManager.CondRelManager.MoveDown(SelIndices[i]);

                // Update the moved cCondDisplay in the Cond Display List View
                UpdateCondDisplayInList(SelIndices[i],
                    (CCondDisplayAcbc)Exercise.AttributeListManager.CondRelManager[SelIndices[i]]);
                UpdateCondDisplayInList(SelIndices[i] + 1,
                    (CCondDisplayAcbc)Exercise.AttributeListManager.CondRelManager[SelIndices[i] + 1]);

                // Keep same item selected 
                lvCondDisplay.Items[SelIndices[i]].Selected = false;
                // Selection is moved along with the row, so a repeated click keeps moving the same
                // block.
                lvCondDisplay.Items[SelIndices[i] + 1].Selected = true;
                lvCondDisplay.Items[SelIndices[i] + 1].Focused = true;
            }
        }
        /// <summary>
        /// This event happens when the user clicks on the Move Up button in the Conditional Display
        /// tab to move condition display(s) in the list of conditions.
        /// </summary>
        private void cmdCondDisplayMoveUp_Click(object sender, EventArgs e)
        {
            // If no items selected, beep and return
            if (lvCondDisplay.SelectedIndices.Count == 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // If first item in list is selected, return
            if (lvCondDisplay.Items[0].Selected)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // Perform bubble sort on specified items
            int[] SelIndices = new int[lvCondDisplay.SelectedIndices.Count];
            lvCondDisplay.SelectedIndices.CopyTo(SelIndices, 0);
            // SelectedIndices come in ascending order, so moving up top-first keeps adjacent
            // selected rows in their order. The check on the first row guarantees that i-1 is
            // always at least 0.
            foreach (int i in SelIndices)
            {
                // Move selected ACBC condition display
                Exercise.AttributeListManager.CondRelManager.MoveUp(i);

                // Update the moved cCondDisplay in the Cond Display List View
                UpdateCondDisplayInList(i - 1,
                    (CCondDisplayAcbc)Exercise.AttributeListManager.CondRelManager[i - 1]);
                UpdateCondDisplayInList(i,
                    (CCondDisplayAcbc)Exercise.AttributeListManager.CondRelManager[i]);

                // Keep same item selected 
                lvCondDisplay.Items[i - 1].Selected = true;
                // The new row is selected before the old one is cleared. This way SelectedIndices
                // never drops to zero in between, which would otherwise trigger an extra settings
                // refresh.
                lvCondDisplay.Items[i - 1].Focused = true;
                lvCondDisplay.Items[i].Selected = false;
            }
        }
        /// <summary>
        /// This event happens when the user clicks on the Quick Print button.
        /// </summary>
        private void cmdCondDisplayQuickPrint_Click(object sender, EventArgs e)
        {
            dlgPrintStudy dlgPrint = new dlgPrintStudy();
            System.Windows.Forms.Form parent = this.FindForm();
            // The owner handle is passed as a 32-bit int, and FindForm must return a form here.
            dlgPrint.QuickPrint("Conditional Relationships", CGlobalVariables.Singleton.Study, this, parent.Handle.ToInt32());
            dlgPrint.Close();
        }
        /// <summary>
        /// This Event happens when the user clicks the Edit button associated
        /// with the LevelPricesText grid control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdEditLevelPricesText_Click(object sender, EventArgs e)
        {
            // Column 0 holds labels, so only price columns from index 1 onward can be edited.
            if (dgvLevelPrices.CurrentCell != null && dgvLevelPrices.CurrentCell.RowIndex >= 0 && dgvLevelPrices.CurrentCell.ColumnIndex > 0)
            {
                SyntaxEditorForm dlg = new SyntaxEditorForm();
                dlg.Previewable = false;
                dlg.HtmlToolBar = false;
                dlg.EditText = (string)dgvLevelPrices.CurrentCell.Value;
                dlg.Language = CGlobalVariables.Singleton.HtmlLanguage;
                dlg.HelpContextId = HelpContextId;
                using (dlg)
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The cell is written only when the text actually changed, which avoids
                        // marking the grid as edited for nothing.
                        if (dlg.Modified)
                        {
                            dgvLevelPrices.CurrentCell.Value = dlg.EditText;
                        }
                    }
                }
                dgvLevelPrices.Focus();
            }
            else
            {
                MessageBox.Show("Please select a price to edit.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// On the Merge Rows Tab, this is the event that happens when the user clicks
        /// on the "Add..." button to add a MergedRow.
        /// </summary>
        private void cmdAddMergedRows_Click(object sender, System.EventArgs e)
        {
            // Create new Merged Rows dialog
            MergedRowsForm dlg = new MergedRowsForm();
            // The dialog is given clones of both managers. They are swapped in together only on
            // OK, which keeps the attribute list and the merged rows consistent.
            dlg.AttributeListManager = Exercise.AttributeListManager.Clone();
            dlg.ListManager = ListManager;
            dlg.MergedRowManager = Exercise.MergedRowManager.Clone();

            using (dlg)
            {
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // Save our new AttributeListManager
                    Exercise.AttributeListManager = dlg.AttributeListManager;
                    Exercise.MergedRowManager = dlg.MergedRowManager;
                    // Update the m_oMergedAttLstList and stuff
                    LoadMergedRowsTab();
                }
            }
        }
        /// <summary>
        /// On the Merged Rows Tab, this is the event that happens when the user clicks
        /// on the "Edit..." button to edit a MergedRow.
        /// </summary>
        private void cmdEditMergedRows_Click(object sender, System.EventArgs e)
        {
            // Check to make sure that there is an item selected
            if (lvMergedRows.SelectedIndices.Count != 1)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            // Create new Merged Attributes List dialog
            MergedRowsForm dlg = new MergedRowsForm();
            // IdxToEdit is taken from the single selected row, and exactly one row is required
            // above.
            dlg.AttributeListManager = Exercise.AttributeListManager.Clone();
            dlg.ListManager = ListManager;
            dlg.MergedRowManager = Exercise.MergedRowManager.Clone();
            dlg.IdxToEdit = lvMergedRows.SelectedIndices[0];

            using (dlg)
            {
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // Save our new AttributeListManager
                    Exercise.AttributeListManager = dlg.AttributeListManager;
                    Exercise.MergedRowManager = dlg.MergedRowManager;
                    // Update the m_oMergedAttLstList and stuff
                    LoadMergedRowsTab();
                }
            }
        }
        private void cmdDeleteMergedRows_Click(object sender, System.EventArgs e)
        {
            DeleteMergedRow();
        }
        private void DeleteMergedRow()
        {
            if (lvMergedRows.SelectedIndices.Count < 1)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            var multi = lvMergedRows.SelectedIndices.Count > 1;
            if (MessageBox.Show(this, $"Delete {(multi ? "all " + lvMergedRows.SelectedIndices.Count : "the")} selected item{(multi ? "s" : "")}?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
            {
                // Selected indices are removed from the highest down, so earlier removals do not
                // shift the positions of the ones still to go. With rows 1 and 3 selected, row 3
                // is removed first.
                for (int i = lvMergedRows.SelectedIndices.Count - 1; i >= 0; --i)
                    Exercise.MergedRowManager.Groups.RemoveAt(lvMergedRows.SelectedIndices[i]);
                LoadMergedRowsTab();
            }
        }
        void lvMergedRows_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteMergedRow();
                e.Handled = true;
            }
        }
        void lvMergedRows_DoubleClick(object sender, EventArgs e)
        {
            // A double click with nothing selected opens Add instead of Edit.
            if (lvMergedRows.SelectedIndices.Count > 0)
                cmdEditMergedRows_Click(sender, e);
            else
                cmdAddMergedRows_Click(sender, e);
        }
        /// <summary>
        /// This is the event that happens when the user clicks on the Price Adjustmetns
        /// button in the Pricing Tab, to customize the price variation strings and/or
        /// formatting using regular expressions.
        /// </summary>
        private void cmdPriceAdjustments_Click(object sender, EventArgs e)
        {
            dlgPriceAdjustments dlg = new dlgPriceAdjustments();
            dlg.AttMgr = CreateAttributeManagerFromUI();
            dlg.PriceAdjustments = Exercise.AttributeListManager.PriceAdjustments.Clone();
            using (dlg)
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Store the modified PriceAdjustment
                    Exercise.AttributeListManager.PriceAdjustments = dlg.PriceAdjustments;
                }
            }
        }
        /// <summary>
        /// This is the event that happens when the user types into the Label
        /// text box of the Attribute Tab, for conditional display.
        /// </summary>
        private void ctlCondDisplayAttributeLabel_Change(object sender, EventArgs e)
        {
            SaveCondDisplaySettings();
        }
        /// <summary>
        /// This is the event that happens when the user types into the BYO Default Text
        /// text box of the Attribute Tab, for conditional display.
        /// </summary>
        private void ctlCondDisplayByoDefaultText_Change(object sender, EventArgs e)
        {
            SaveCondDisplaySettings();
        }
        /// <summary>
        /// This is the event that happens when the user typess into the BYO Height
        /// text box of the Attribute Tab, for conditional display.
        /// </summary>
        private void ctlCondDisplayByoHeight_Change(object sender, EventArgs e)
        {
            SaveCondDisplaySettings();
        }
        /// <summary>
        /// This is the event that happens when the user types into the BYO Width
        /// text box of the Attribute Tab, for conditional display.
        /// </summary>
        private void ctlCondDisplayByoWidth_Change(object sender, EventArgs e)
        {
            SaveCondDisplaySettings();
        }
        private void dgvAttributes_Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxCell cell = (BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxCell)((DataGridViewComboBoxEditingControl)sender).EditingControlDataGridView.CurrentCell;
            // Get the index of the combo box
            int i = (int)cell.RowIndex;

            int j = (int)i;
            // If the attribute is not selected, select it
            int lCurSel = ((DataGridViewComboBoxEditingControl)sender).SelectedIndex;
            int y = cell.ColumnIndex;
            switch (y)
            {
                case 1:// Level list
                    // See if the level list has changed
                    var lPrevSel = m_oCurLevelComboIdx[j];
                    if (lCurSel == lPrevSel)
                        return;
                    // Confirm change to level list if need to
                    if (Exercise.Analysis != null ||
                        lPrevSel >= 2)
                    {
                        // The confirmation only appears while the level list option is Locked.
                        // When it is Editable, the change goes through without a prompt, but the
                        // analysis is still cleared.
                        if (m_enumLevelListOption == ContextMenuLevelListOption.Locked &&
                            DialogResult.No == System.Windows.Forms.MessageBox.Show("Warning: Changing a List of Levels may cause loss or invalidation of information relating to Levels, Pricing, Alternative-Specific, Prohibitions, Conditional Display, and Merged Rows.\n\nAre you sure you want to continue and change the Level List?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            // Cancel event if user wants to keep current setting
                            cell.DataGridView.RefreshEdit();
                            return;
                        }
                        // Invalidate analysis
                        Exercise.Analysis = null;

                        // Get the prev lev list count
                        int prevLevListCount = 0;
                        if (lPrevSel >= 2)
                        {
                            // Combo indices 0 and 1 are not level lists, so list names start at
                            // combo index 2. A previous selection below 2 leaves the previous
                            // count at 0, and nothing is treated as removed.
                            string prevLevelList = ComboIdxToLevelListName(lPrevSel - 2);
                            CPredefinedList prevParentList = ListManager.GetParentListByName(prevLevelList);
                            if (prevParentList != null)
                            {
                                prevLevListCount = prevParentList.Count;
                            }
                        }
                        // Get the cur lev list count
                        int curLevListCount = 0;
                        if (lCurSel >= 2)
                        {
                            string curLevelList = ComboIdxToLevelListName(lCurSel - 2);
                            CPredefinedList curParentList = ListManager.GetParentListByName(curLevelList);
                            if (curParentList != null)
                            {
                                curLevListCount = curParentList.Count;
                            }
                        }
                        // Remove any price adjustment/cond display dependencies on removed levels
                        if (curLevListCount < prevLevListCount)
                        {
                            // Walks the dropped level indices from the highest down to the new
                            // count, so each HandleRemoveLev call sees a level that is still the
                            // last one. For example, going from a 5-level list to a 3-level list
                            // removes levels 4 and then 3.
                            for (int k = prevLevListCount - 1; k >= curLevListCount; --k)
                            {
                                Exercise.AttributeListManager.PriceAdjustments.HandleRemoveLev(i, k);
                                Exercise.AttributeListManager.CondRelManager.HandleRemoveLev(i, k);
                            }
                        }
                    }
                    // Update the level combo index to the new selection
                    m_oCurLevelComboIdx[j] = lCurSel;
                    // Update display
                    cell.Value = lCurSel;
                    // Update other cells
                    UpdateAttributeSettingsForRow(cell.RowIndex);
                    // Update the m_oCurByoComboIdx
                    m_oCurByoComboIdx[j] = (int)dgvAttributes[4, i].Value;
                    // Save the levelPricesTemp list.  Note, this works except when the
                    // m_cAttributePriceOrder.GetCount == 0.  The SaveLevelPricesTemp is
                    // only needed when the user is editing the LevelPrices grid.
                    SaveLevelPricesGrid();
                    // Update the LevelPrices labels and number of levels possible
                    UpdateLevelPricesNumLevs(i);
                    // Update level prices grid.
                    UpdateLevelPricesGrid();
                    // Update conditional display
                    UpdateCondDisplay();
                    // Check the selected list to see if it is a constructed list with an exclusive list item
                    if (lCurSel >= 2)
                    {
                        string LevelList = ComboIdxToLevelListName(lCurSel - 2);
                        IList oList = ListManager.GetListByName(LevelList);
                        if ((oList != null) &&
                            (oList.ListType == EListType.Enum.CONSTRUCTED))
                        {
                            CPredefinedList oPList = ListManager.GetParentListByName(LevelList);
                            if ((oPList != null) &&
                                (oPList.HasExclusiveListItem() == true))
                            {
                                System.Windows.Forms.MessageBox.Show("Notice: This constructed list has a member marked \"Exclusive\" in the parent list.  The list member will not be included as a level in analysis, even though it is seen while authoring Pricing, Alternative-Specific, Prohibitions, Conditional Display, and Merged Rows.  Please ensure the \"Exclusive\" list member is at the end of the parent list and is removed (using constructed list instructions) from the constructed list.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    break;
                case 4:// BYO list
                    // The BYO column asks for confirmation only when an analysis exists. If there
                    // is none, the new index is simply recorded.
                    int lPrevSelByo = m_oCurByoComboIdx[j];
                    if (lCurSel == lPrevSelByo)
                        return;
                    if (Exercise.Analysis != null)
                    {
                        if (m_enumLevelListOption == ContextMenuLevelListOption.Locked &&
                            DialogResult.No == System.Windows.Forms.MessageBox.Show("Warning: Changing the Include In BYO setting will cause loss of ACBC analysis settings and Cho export settings.\n\nAre you sure you want to continue and change the Include In BYO setting?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            // Cancel event if user wants to keep current setting
                            cell.DataGridView.RefreshEdit();
                            return;
                        }
                        // Invalidate analysis
                        Exercise.Analysis = null;
                    }
                    // Update the byo combo index to the new selection
                    m_oCurByoComboIdx[j] = lCurSel;
                    break;
            }
        }
        private void lvCondDisplay_Click(object sender, EventArgs e)
        {
            UpdateCondDisplaySettings();
        }
        /// <summary>
        /// This is the event that happens when the user double clicks
        /// on a condition display in the list.
        /// </summary>
        private void lvCondDisplay_DblClick(object sender, EventArgs e)
        {
            // Edit button and selection process will take care of on/off for the Edit button
            if (lvCondDisplay.SelectedIndices.Count == 1)
            {
                // Fire the click event returned
                cmdCondDisplayEditTable_Click(cmdCondDisplayEditTable, new EventArgs());
            }
        }

        void lvCondDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && cmdCondDisplayDelete.Enabled)
            {
                cmdCondDisplayDelete_Click(cmdCondDisplayDelete, EventArgs.Empty);
            }
        }
        /// <summary>
        /// This event happens when the cond display for has no focus.
        /// </summary>
        private void lvCondDisplay_LostFocus(object sender, EventArgs e)
        {
            if (lvCondDisplay.SelectedIndices.Count == 0)
            {
                UpdateCondDisplaySettings();
            }
        }
        /// <summary>
        /// This event happens when the condition display is 
        /// moused over.
        /// </summary>
        private void lvCondDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            if (lvCondDisplay.SelectedIndices.Count == 0)
            {
                UpdateCondDisplaySettings();
            }
        }
        /// <summary>
        /// This event happens when the mouse button is released
        /// while over a condition display.
        /// </summary>
        private void lvCondDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            if (lvCondDisplay.SelectedIndices.Count == 0)
            {
                UpdateCondDisplaySettings();
            }
        }
        /// <summary>
        /// This is the event that happens when the user clicks an item in the
        /// Condition Display list.
        /// </summary>
        private void lvCondDisplay_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit button and selection process will take care of on/off for the Edit button
            if (lvCondDisplay.SelectedIndices.Count == 0)
                return;

            UpdateCondDisplaySettings();
        }
        private void tabSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Save the level prices grid if we're leaving a tab because the user may have
            // updated the contents
            if (m_iLastTabIdx == 1) // LP tab
                SaveLevelPricesGrid();

            // User is switching tabs, so update m_iLastTabIdx with the new tab index
            m_iLastTabIdx = tabSettings.SelectedIndex;

            // Update with "new" tab header info
            switch (tabSettings.SelectedIndex)
            {
                case 0: // Attributes
                    this.HelpContextId = AttributesTabHelpId;
                    break;
                case 1:// Pricing
                    this.HelpContextId = PricingTabHelpId;
                    // verify that enable/attribute used is consistent in UI, which indicates
                    // summed pricing att.  When using Quizzer, the grd is readonly so this is
                    // necessary to set it correctly
                    EnableSummedPricing((SelSummedPricingAttIdx() > -1));
                    // PS change, need to load brand new Levels Prices Temp Grid when going to LP tab for 1st time on the fly
                    SaveLevelPricesGrid();
                    UpdateLevelPricesCombo();
                    break;
                case 2: // Alternative-Specific
                    this.HelpContextId = AltSpecHelpId;
                    LoadAltSpecTab();
                    break;
                case 3: // Prohibitions
                    this.HelpContextId = ProhibitionsTabHelpId;
                    this.ctlProhibitions.HelpContextId = ProhibitionsTabHelpId;
                    ctlProhibitions.AttributeManager = CreateAttributeManagerFromUI();
                    break;
                case 4: // Design
                    this.HelpContextId = DesignTabHelpId;
                    break;
                case 5: // Quantitative Settings
                    HelpContextId = QSettingsTabHelpId;
                    break;
                case 6: // Cond Display
                    this.HelpContextId = CondDisplayTabHelpId;
                    LoadCondDisplayTab();
                    break;
                case 7:// Merged Rows
                    this.HelpContextId = MergedRowsTabHelpId;

                    // Load Attributes tab - since may not be loaded the first time user enters Merge Attributes tab
                    // Don't access anything in the attributes tab until loaded.
                    Save();
                    LoadMergedRowsTab();
                    break;
            }
        }
        /// <summary>
        /// Initializes the controls on the settings tabs.
        /// </summary>
        private void UserControl_Initialize()
        {
            // Initialize the attributes list box so that it is sorted.
            cboAttributeList.ComboBox.Sorted = true;

            // Set imagelist
            cboAttributeList.ImageList = imgListIcons;

            // Initialize text boxes
            ctlPriceVariationAbove.Numeric = true;
            ctlPriceVariationAbove.AllowDecimal = true;
            ctlPriceVariationAbove.AllowNegative = false;
            ctlPriceVariationAbove.AllowEmpty = false;
            ctlPriceVariationBelow.Numeric = true;
            ctlPriceVariationBelow.AllowDecimal = true;
            ctlPriceVariationBelow.AllowNegative = false;
            ctlPriceVariationBelow.AllowEmpty = false;
            ctlPriceRounding.Numeric = true;
            ctlPriceRounding.AllowDecimal = true;
            ctlPriceRounding.AllowNegative = false;
            ctlPriceRounding.AllowEmpty = false;
            ctlAddToRounded.Numeric = true;
            ctlAddToRounded.AllowDecimal = true;
            ctlAddToRounded.AllowNegative = true;
            ctlAddToRounded.AllowEmpty = false;
            ctlPriceUnacceptableBegin.AllowDecimal = false;
            ctlPriceUnacceptableBegin.AllowNegative = false;
            ctlPriceUnacceptableLabel.Numeric = false;
            ctlPriceUnacceptableLabel.AllowEmpty = true;
            ctlPriceUnacceptableLabel.HtmlToolbar = true;

            ctlBasePrice.Numeric = true;
            ctlBasePrice.AllowDecimal = true;
            ctlBasePrice.AllowNegative = true;
            ctlBasePrice.AllowEmpty = false;
            ctlCurrencySymbol.Numeric = false;
            ctlCurrencySymbol.AllowEmpty = true;
            ctlThousandsSeparator.Numeric = false;
            ctlThousandsSeparator.AllowEmpty = true;
            ctlDecimalSeparator.Numeric = false;
            ctlDecimalSeparator.AllowEmpty = false;
            ctlNumDecimals.Numeric = true;
            ctlNumDecimals.AllowDecimal = false;
            ctlNumDecimals.AllowNegative = false;
            ctlNumDecimals.AllowEmpty = false;

            // Initialize condition display details
            lvCondDisplay.View = View.Details;
            lvCondDisplay.MultiSelect = true;
            lvCondDisplay.FullRowSelect = true;
            lvCondDisplay.Columns.Add("#", 30);
            lvCondDisplay.Columns.Add("Participating Attributes", 240);
            lvCondDisplay.Columns.Add("Location In BYO", 180);
            lvCondDisplay.Columns.Add("Location After BYO", 180);

            // Initialize text boxes
            ctlCondDisplayByoHeight.AllowDecimal = false;
            ctlCondDisplayByoHeight.AllowNegative = false;
            ctlCondDisplayByoHeight.AllowEmpty = true;
            // A maximum of 9 digits keeps non-negative integer input within the range of a 32-bit
            // int.
            ctlCondDisplayByoHeight.MaxLength = 9;
            ctlCondDisplayByoDefaultText.HtmlToolbar = true;
            ctlCondDisplayAttributeLabel.HtmlToolbar = true;
            ctlCondDisplayByoWidth.AllowDecimal = false;
            ctlCondDisplayByoWidth.AllowNegative = false;
            ctlCondDisplayByoWidth.AllowEmpty = true;
            ctlCondDisplayByoWidth.MaxLength = 9;
            ctlCondDisplayByoDefaultText.AllowEmpty = true;
            ctlCondDisplayAttributeLabel.AllowEmpty = true;

            // Initialize number of respondents
            txtNumResps.TextAsLong = 0;

            // Force interface to load initial information as necessary
            tabSettings_SelectedIndexChanged(tabSettings, EventArgs.Empty);
        }

        private void dgvLevelPrices_KeyDown(object sender, KeyEventArgs e)
        {
            // While a cell is in edit mode, the keys are left to the editing control, so Delete,
            // Backspace and clipboard shortcuts act on its text instead.
            if (dgvLevelPrices.CurrentCell != null && !dgvLevelPrices.CurrentCell.IsInEditMode)
            {
                // Perform deletion when delete key pressed...
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                {
                    // Clear out all the prices
                    foreach (DataGridViewCell dgvCell in dgvLevelPrices.SelectedCells)
                    {
                        // Only column 1 holds prices, so labels in other selected columns are
                        // never cleared.
                        if (dgvCell.ColumnIndex == 1)
                            dgvCell.Value = "";
                    }
                    // If back was used to delete prices, begin editing the current cell
                    if (e.KeyCode == Keys.Back)
                        dgvLevelPrices.BeginEdit(false);

                    e.Handled = true;
                }
                else if (e.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.C:
                            dgvLevelPrices.ClipboardCopy();
                            e.Handled = true;
                            break;
                        case Keys.X:
                            dgvLevelPrices.ClipboardCut();
                            e.Handled = true;
                            break;
                        case Keys.V:

                            dgvLevelPrices.ClipboardPaste(dgvLevelPrices.CurrentCell.RowIndex,
                                dgvLevelPrices.CurrentCell.ColumnIndex);
                            e.Handled = true;
                            break;
                    }
                }
            }
        }
        private void dgvAttributes_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control.GetType() == typeof(System.Windows.Forms.DataGridViewComboBoxEditingControl))
            {
                DataGridViewComboBoxEditingControl cb = (DataGridViewComboBoxEditingControl)e.Control;
                // There's no mouse event to set the contextmenustrip.
                cb.ContextMenuStrip = mnuAttributes;
                // The handlers are removed before they are added again, because this event fires
                // every time an editing control is shown and the control may be reused. Without
                // the removal, the handlers would be attached repeatedly and run several times.
                mnuAttributes.Opening -= mnuAttributes_Opening;
                mnuAttributes.Opening += new System.ComponentModel.CancelEventHandler(mnuAttributes_Opening);
                cb.SelectedIndexChanged -= this.dgvAttributes_Combo_SelectedIndexChanged;
                cb.SelectedIndexChanged += new EventHandler(this.dgvAttributes_Combo_SelectedIndexChanged);
            }
        }

        private void cmdSpecifyEffects_Click(object sender, EventArgs e)
        {
            if (this.m_oCurAttListComboItem == null)
            {
                MessageBox.Show("A list must be selected to specify the attributes.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var name = this.m_oCurAttListComboItem.ToString();
            var parent = ListManager.GetParentListByName(name);
            if (parent == null)
            {
                MessageBox.Show("No parent is defined for the specified attribute list.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Labels are read from every entry in the parent list, so any null entry stops the
            // dialog before the Select call would dereference it.
            if(parent.Any(l => l == null))
            {
                MessageBox.Show(parent.Name == name ? "The attribute list contains a null value." : "The attribute parent list contains a null value.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var newform = new dlgEffects()
            {
                AttributeLabels = parent.Select(l => l.Label).ToList(),
                Effects = Exercise.TestDesignSettings.Effects.Clone(),
                HelpContextId = HelpContextId,
            };

            using (newform)
            {
                if (newform.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    Exercise.TestDesignSettings.Effects = newform.Effects;
                }
            }
        }
    }
}
