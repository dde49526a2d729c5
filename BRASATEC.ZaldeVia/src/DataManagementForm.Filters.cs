/*
 * Builds the Filters tab of the partial DataManagementForm and edits the study's filter list in
 * place. Selecting a row in lvFilters copies that filter into the three text boxes. Add and Change
 * send those boxes through SaveFilter, which registers the name with the study's name manager
 * before writing the filter, and Delete removes both the filter and its name. After every change,
 * ShowFilters reloads the list and recompiles the segments of the open data, because segment
 * categories name filters. The small layout helpers at the end are shared with the form's other
 * tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Filters tab: the study's respondent filters (CStudy.FilterManager), each a name, its logic over the
    /// respondent data (e.g. "Age > 30") and a comment. Filters are added, changed and deleted here, and their
    /// logic is checked with CFilterManager.VerifyRespFilterLogic; analyses and exports then offer them.
    /// </summary>
    public partial class DataManagementForm
    {
        /// <summary>
        /// Rows are loaded from Filters.Filters in list order, and SelectedFilter relies on that
        /// order to map a selected row index back to a filter.
        /// </summary>
        private FiltersListView lvFilters;
        private TextBox txtFilterName;
        private TextBox txtFilterLogic;
        private TextBox txtFilterComment;

        private TabPage CreateFiltersTab()
        {
            var tabFilters = new TabPage("Filters");
            lvFilters = new FiltersListView { Dock = DockStyle.Fill, FullRowSelect = true, HideSelection = false, MultiSelect = false, CheckBoxes = false };
            // Only a selection fills the boxes. Clearing the selection leaves the boxes holding
            // whatever they held before.
            lvFilters.SelectedIndexChanged += (s, e) =>
            {
                CFilter oFilter = SelectedFilter;
                if (oFilter != null)
                {
                    txtFilterName.Text = oFilter.Name;
                    txtFilterLogic.Text = oFilter.Logic;
                    txtFilterComment.Text = oFilter.Comment;
                }
            };
            txtFilterName = new TextBox { Width = 360 };
            txtFilterLogic = new TextBox { Width = 360 };
            txtFilterComment = new TextBox { Width = 360 };
            var oFields = NewFieldsPanel();
            AddField(oFields, "Name:", txtFilterName);
            AddField(oFields, "Logic:", txtFilterLogic);
            AddField(oFields, "Comment:", txtFilterComment);
            // Change does nothing without a selection. Check verifies every filter's logic and
            // confirms when all pass, while Add and Change check only the filter just saved.
            AddField(oFields, "", NewButtons(
                NewButton("Add", (s, e) => SaveFilter(null)),
                NewButton("Change", (s, e) => { if (SelectedFilter != null) SaveFilter(SelectedFilter); }),
                NewButton("Delete", (s, e) => DeleteFilter()),
                NewButton("Check", (s, e) => CheckFilters(Filters.Filters.Select(f => f.Name).ToList(), true))));
            tabFilters.Controls.Add(lvFilters);
            tabFilters.Controls.Add(oFields);
            // The list is filled on the form's Load, not here, so it reads the filter manager of
            // the study current when the dialog opens.
            Load += (s, e) => lvFilters.LoadFilters(Filters.Filters);
            return tabFilters;
        }

        /// <summary>
        /// The global singleton is read on every access, so this always refers to the currently
        /// loaded study.
        /// </summary>
        private static CFilterManager Filters
        {
            get { return CGlobalVariables.Singleton.Study.FilterManager; }
        }

        private CFilter SelectedFilter
        {
            // Maps the first selected row to the filter at the same position, or returns null when
            // nothing is selected.
            get { return lvFilters.SelectedIndices.Count == 0 ? null : Filters.Filters[lvFilters.SelectedIndices[0]]; }
        }

        /// <summary>
        /// Lists the filters; the segments of the data opened are compiled anew from them.
        /// </summary>
        private void ShowFilters()
        {
            lvFilters.LoadFilters(Filters.Filters);
            if (RespondentsDataTable.ActiveRespondentsDataTable != null)
            {
                RespondentsDataTable.ActiveRespondentsDataTable.RefreshSegments();
            }
        }

        /// <summary>
        /// Adds a filter (oFilter null) or changes oFilter to the name, logic and comment entered; a new name
        /// must pass the name manager's checks. The filter's logic is checked afterwards.
        /// </summary>
        private void SaveFilter(CFilter oFilter)
        {
            // The name is trimmed. A changed name, compared ignoring case, goes through the name
            // manager; an unchanged one skips it, so renaming "AgeGroup" to "agegroup" needs no
            // new registration.
            string strName = txtFilterName.Text.Trim();
            if (oFilter == null || !String.Equals(oFilter.Name, strName, StringComparison.OrdinalIgnoreCase))
            {
                CNameManager oNames = CGlobalVariables.Singleton.Study.NameManager;
                string strError = "";
                // The new name is registered before anything else changes, so on failure the
                // filter and the list stay as they were.
                if (!oNames.AddNameIfVerified(strName, ENameType.Enum.FILTER, ref strError))
                {
                    MessageBox.Show(this, "The filter name '" + strName + "' is invalid for the following reason:\n\n" + strError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                if (oFilter != null)
                {
                    // The old name is released only after the new one is accepted, so a rename
                    // never leaves the filter without a registered name.
                    oNames.RemoveName(oFilter.Name);
                }
            }
            if (oFilter == null)
            {
                oFilter = new CFilter();
                // A new filter is appended to the list before its fields are set, so it appears as
                // the last row.
                Filters.Filters.Add(oFilter);
            }
            oFilter.Name = strName;
            oFilter.Logic = txtFilterLogic.Text.Trim();
            oFilter.Comment = txtFilterComment.Text.Trim();
            // Refreshing before the check lets the open data recompile its segments with the new
            // logic.
            ShowFilters();
            // Only this filter is checked, and nothing is shown on success. The filter stays saved
            // even when its logic has errors.
            CheckFilters(new List<string> { strName }, false);
        }

        private void DeleteFilter()
        {
            CFilter oFilter = SelectedFilter;
            if (oFilter != null)
            {
                // The filter leaves the list and its name is released, so a later Add can use the
                // name again.
                Filters.Filters.Remove(oFilter);
                CGlobalVariables.Singleton.Study.NameManager.RemoveName(oFilter.Name);
                ShowFilters();
            }
        }

        /// <summary>
        /// Shows VerifyRespFilterLogic's messages for the filters named; bConfirm also confirms filters
        /// without errors.
        /// </summary>
        private void CheckFilters(List<string> oFilterNames, bool bConfirm)
        {
            CVerifyResultCollection oResults;
            // VerifyRespFilterLogic returns false when the named filters have errors, and fills
            // oResults with the messages shown.
            if (!Filters.VerifyRespFilterLogic(oFilterNames, out oResults))
            {
                MessageBox.Show(this, oResults.MessagesToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (bConfirm)
            {
                MessageBox.Show(this, "The filters' logic is valid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static TableLayoutPanel NewFieldsPanel()
        {
            // The panel is docked at the bottom with two columns, so each AddField call fills one
            // row: a label on the left and a control on the right.
            return new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 2, Padding = new Padding(6) };
        }

        private static void AddField(TableLayoutPanel oPanel, string strLabel, Control oControl)
        {
            // An empty label text leaves the left cell blank, which the button rows use.
            oPanel.Controls.Add(new Label { Text = strLabel, AutoSize = true, Anchor = AnchorStyles.Left });
            oPanel.Controls.Add(oControl);
        }

        private static FlowLayoutPanel NewButtons(params Button[] aoButtons)
        {
            var oPanel = new FlowLayoutPanel { AutoSize = true };
            oPanel.Controls.AddRange(aoButtons);
            return oPanel;
        }

        private static Button NewButton(string strText, EventHandler fClick)
        {
            var cmdButton = new Button { Text = strText, AutoSize = true };
            cmdButton.Click += fClick;
            return cmdButton;
        }
    }
}
