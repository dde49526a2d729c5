using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Respondents tab: the study's data, a respondent a row, read from and written to the
    /// RespondentsDataTable as its grid model (GetValue; SetValue, which stores the edited respondent with
    /// UpdateRespondent). Fields the table marks read-only (system, segment and weight fields) are not
    /// edited; Delete removes the selected respondents (DeleteRespondents).
    /// </summary>
    public partial class DataManagementForm
    {
        private DataGridView grdRespondents;

        private TabPage CreateRespondentsTab()
        {
            var tabRespondents = new TabPage("Respondents");
            grdRespondents = new DataGridView { Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
            // Mono parses an edit with the converter of the cell's value: a number shown as text takes any entry, a blank too.
            grdRespondents.CellValueNeeded += (s, e) => { object oValue = Data.GetValue(e.RowIndex, e.ColumnIndex); e.Value = oValue is bool ? oValue : Convert.ToString(oValue); };
            // Typed text is taken as the column's type: what is no such value is refused as the grid's DataError.
            grdRespondents.CellValuePushed += (s, e) => Data.SetValue(e.RowIndex, e.ColumnIndex, e.Value is string strText && strText != "" ? TypeDescriptor.GetConverter(Data.Schema.Columns[e.ColumnIndex].DataType).ConvertFrom(strText) : e.Value);
            var oButtons = NewButtons(NewButton("Delete", (s, e) => DeleteRespondents()));
            oButtons.Dock = DockStyle.Bottom;
            tabRespondents.Controls.Add(grdRespondents);
            tabRespondents.Controls.Add(oButtons);
            tabMain.SelectedIndexChanged += (s, e) =>
            {
                if (tabMain.SelectedTab == tabRespondents)
                {
                    ShowRespondents();
                }
            };
            return tabRespondents;
        }

        private void ShowRespondents()
        {
            grdRespondents.Rows.Clear();
            grdRespondents.Columns.Clear();
            if (!File.Exists(RespondentsDataTable.GetDataTableFileName()))
            {
                return;
            }
            foreach (DataColumn oColumn in Data.Schema.Columns)
            {
                grdRespondents.Columns.Add(new DataGridViewTextBoxColumn { Name = oColumn.ColumnName, HeaderText = oColumn.ColumnName, ReadOnly = oColumn.ReadOnly });
            }
            grdRespondents.RowCount = Data.RowCount;
        }

        private void DeleteRespondents()
        {
            if (grdRespondents.SelectedRows.Count == 0)
            {
                return;
            }
            int lRespNum = Data.Schema.Columns["sys_RespNum"].Ordinal;
            long[] alRespNums = grdRespondents.SelectedRows.Cast<DataGridViewRow>().Select(r => Convert.ToInt64(Data.GetValue(r.Index, lRespNum))).ToArray();
            Data.DeleteRespondents(alRespNums);
            Data.Commit();
            Data.FireAllDataUpdate();
            ShowRespondents();
        }
    }
}
