/*
 * Builds the Segments and Weights tab and keeps the segment and weight variables in the study's
 * data table, reached through the form's Data property. Selecting a name in lstSegments fills the
 * name box, the weight box and the category grid from that variable. Add and Change pass the
 * entered values to SaveSegment, which parses the grid, checks the name and the categories against
 * the filters, writes inside a transaction and then rechecks the categories against the data.
 * Delete removes the variable's column. The list is rebuilt from the data's variable names after
 * every change, and stays empty while the study has no data file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Segments and Weights tab: the segment and weight variables of the study's data (CSegmentVariable).
    /// Each category of a variable names a filter and the value a respondent passing that filter gets: a
    /// segment's category number, or a weight. Variables are checked with
    /// RespondentsDataTable.VerifySegmentVariable and CheckSegmentVariableCategories before they are kept;
    /// analyses then offer them as banners and weights.
    /// </summary>
    public partial class DataManagementForm
    {
        private ListBox lstSegments;
        private TextBox txtSegmentName;
        private CheckBox chkSegmentWeight;
        private DataGridView grdSegmentCategories;

        private TabPage CreateSegmentsTab()
        {
            var tabSegments = new TabPage("Segments and Weights");
            lstSegments = new ListBox { Dock = DockStyle.Fill };
            // The grid is cleared and refilled with one row per category. Values are formatted in
            // the current culture, so SaveSegment parses them back the same way.
            lstSegments.SelectedIndexChanged += (s, e) =>
            {
                CSegmentVariable oVar = SelectedSegment;
                if (oVar != null)
                {
                    txtSegmentName.Text = oVar.Name;
                    chkSegmentWeight.Checked = oVar.IsWeight;
                    grdSegmentCategories.Rows.Clear();
                    foreach (KeyValuePair<string, ValueType> oCategory in oVar.Categories)
                    {
                        grdSegmentCategories.Rows.Add(oCategory.Key, Convert.ToString(oCategory.Value, CultureInfo.CurrentCulture));
                    }
                }
            };
            txtSegmentName = new TextBox { Width = 360 };
            chkSegmentWeight = new CheckBox { Text = "Weight (the values are the respondents' weights)", AutoSize = true };
            // The first column holds a filter name and the second a value. The grid's blank new
            // row is skipped on save.
            grdSegmentCategories = new DataGridView { Width = 360, Height = 110, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            grdSegmentCategories.Columns.Add("Filter", "Filter");
            grdSegmentCategories.Columns.Add("Value", "Value");
            var oFields = NewFieldsPanel();
            AddField(oFields, "Name:", txtSegmentName);
            AddField(oFields, "", chkSegmentWeight);
            AddField(oFields, "Categories:", grdSegmentCategories);
            AddField(oFields, "", NewButtons(
                NewButton("Add", (s, e) => SaveSegment(null)),
                NewButton("Change", (s, e) => { if (SelectedSegment != null) SaveSegment(SelectedSegment); }),
                NewButton("Delete", (s, e) => DeleteSegment())));
            tabSegments.Controls.Add(lstSegments);
            tabSegments.Controls.Add(oFields);
            // Like the filter list, this is filled on the form's Load.
            Load += (s, e) => ShowSegments();
            return tabSegments;
        }

        private CSegmentVariable SelectedSegment
        {
            // Looks the variable up by its listed name with an exact, case-sensitive match.
            // Returns null when nothing is selected or no variable has that name.
            get { return lstSegments.SelectedItem == null ? null : Data.SegmentVariables.FirstOrDefault(v => v.Name == (string)lstSegments.SelectedItem); }
        }

        private void ShowSegments()
        {
            lstSegments.Items.Clear();
            // Without a data file the list stays empty and the Data property is never read.
            if (!File.Exists(RespondentsDataTable.GetDataTableFileName()))
            {
                return;
            }
            lstSegments.Items.AddRange(Data.SegmentVariableNames.Cast<object>().ToArray());
        }

        /// <summary>
        /// Adds a variable (oOld null) or changes oOld to the name, kind and categories entered. A segment's
        /// values are whole numbers, a weight's any number.
        /// </summary>
        private void SaveSegment(CSegmentVariable oOld)
        {
            // The variable is built from the form's controls alone. Only oOld's name and extended
            // properties are used further down.
            var oVar = new CSegmentVariable { Name = txtSegmentName.Text.Trim(), IsWeight = chkSegmentWeight.Checked };
            // Weights hold doubles and segments hold longs. A value of 1.5 is kept for a weight
            // but rejected below for a segment.
            oVar.DataType = oVar.IsWeight ? typeof(double) : typeof(long);
            foreach (DataGridViewRow oRow in grdSegmentCategories.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow))
            {
                string strValue = Convert.ToString(oRow.Cells[1].Value);
                long lValue = 0;
                double dValue = 0;
                // Weight values are parsed with float style in the current culture, and segment
                // values as integers. The first bad row stops the save and is reported by its
                // 1-based row number.
                if (oVar.IsWeight ? !Double.TryParse(strValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue) : !Int64.TryParse(strValue, out lValue))
                {
                    MessageBox.Show(this, "The value of category " + (oRow.Index + 1) + " must be " + (oVar.IsWeight ? "a number." : "a whole number."), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Filter names are trimmed and kept in grid order. Empty or repeated names are not
                // rejected at this point.
                oVar.Categories.Add(new KeyValuePair<string, ValueType>(Convert.ToString(oRow.Cells[0].Value).Trim(), oVar.IsWeight ? (ValueType)dValue : lValue));
            }

            string strError = null;
            // The checks stop at the first problem: an empty name, then a clash with a column
            // name, then the category check.
            if (oVar.Name.Length == 0)
            {
                strError = "Please enter a name for the variable.";
            }
            else if ((oOld == null || oOld.Name != oVar.Name) && Data.ColumnNames.Contains(oVar.Name, StringComparer.OrdinalIgnoreCase))
            {
                strError = "The name \"" + oVar.Name + "\" is already used by a data field.";
            }
            else
            {
                var oResults = new CVerifyResultCollection();
                // Uses the filter manager shown on the Filters tab. Only errors block the save.
                RespondentsDataTable.VerifySegmentVariable(oVar, Filters, oResults);
                if (oResults.ErrorCount > 0)
                {
                    strError = oResults.MessagesToString();
                }
            }
            if (strError != null)
            {
                MessageBox.Show(this, strError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The add or update runs in one transaction. A failure is reported through HasError
            // and LastError after Commit.
            Data.BeginTransaction();
            if (oOld == null)
            {
                Data.AddSegmentVariable(oVar);
            }
            else
            {
                // The categories are stored under the variable's column, which the old variable knows.
                foreach (KeyValuePair<string, object> oProperty in oOld.ExtendedProperties)
                {
                    oVar.ExtendedProperties[oProperty.Key] = oProperty.Value;
                }
                Data.UpdateSegmentVariable(oOld, oVar);
            }
            Data.Commit();
            if (Data.HasError)
            {
                MessageBox.Show(this, Data.LastError, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            // The list is refreshed even after an error, so it matches what the data now holds.
            ShowSegments();
            try
            {
                // Runs after the save is committed, so a problem found here is shown as a warning
                // and does not undo the save.
                Data.CheckSegmentVariableCategories(oVar);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void DeleteSegment()
        {
            CSegmentVariable oVar = SelectedSegment;
            if (oVar != null)
            {
                // Deleting a variable deletes its column by name. The commit follows at once, with
                // no confirmation.
                Data.DeleteColumns(new[] { oVar.Name });
                Data.Commit();
                ShowSegments();
            }
        }
    }
}
