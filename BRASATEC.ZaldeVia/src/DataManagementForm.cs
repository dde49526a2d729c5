/*
 * Builds the Data Management dialog, its tabs and the accumulation workflow. The constructor lays
 * out every tab, including those built in the other partial files, and applies SelectedTab and
 * AccumulateMethod on Load, so a caller can set them after construction. Accumulate picks a reader
 * for the chosen source and reads every file into memory on the progress window's worker thread.
 * It then hands each file's headers and records to Merge, which adds missing columns, replaces
 * respondents that share a number and bulk-inserts the records. The Data property opens the study
 * table only when none is active, and CloseData disposes only a table that this form opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Field > Data Management: gets respondent data into the study's data file. The Get Data tab accumulates
    /// data from the web server's admin module, from CAPI data files, from CSV files or from paper-and-pencil
    /// CSV files (AccumulateMethod 0 to 3); the Summary tab shows how many respondents the study holds.
    /// Respondents already there under the same respondent number are replaced. The Filters tab
    /// (DataManagementForm.Filters.cs) defines the study's respondent filters, the Segments and Weights tab
    /// (DataManagementForm.Segments.cs) segment and weight variables built from them; the Export tab
    /// (DataManagementForm.Export.cs) runs the study's export jobs, and the Respondents tab
    /// (DataManagementForm.Respondents.cs) shows, edits and deletes respondents.
    /// </summary>
    public partial class DataManagementForm : Form
    {
        private readonly TabControl tabMain;
        /// <summary>
        /// The array is ordered like the AccumulateMethod numbers, so an index into it is a method
        /// number, and ChosenMethod reads that index back.
        /// </summary>
        private readonly RadioButton[] m_aoMethods;
        private readonly TextBox txtLog;
        private readonly ComboBox cboMaxDiffAnswers;
        private readonly ComboBox cboCvaAnswers;
        private readonly Label lblSummary;
        /// <summary>
        /// Set only when this form opened the table itself. CloseData disposes only this table, so
        /// a table opened elsewhere is left alone.
        /// </summary>
        private RespondentsDataTable m_oOpenedData;

        public DataManagementForm()
        {
            Text = "Data Management";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(640, 480);

            tabMain = new TabControl { Dock = DockStyle.Fill };
            var tabGetData = new TabPage("Get Data");
            var tabSummary = new TabPage("Summary");

            var oMethods = new FlowLayoutPanel { Dock = DockStyle.Top, FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(6) };
            m_aoMethods = new[]
            {
                new RadioButton { Text = "From the web server (admin module)", AutoSize = true, Checked = true },
                new RadioButton { Text = "From CAPI data files", AutoSize = true },
                new RadioButton { Text = "From CSV files", AutoSize = true },
                new RadioButton { Text = "From paper-and-pencil CSV files", AutoSize = true },
            };
            oMethods.Controls.AddRange(m_aoMethods);
            // How the paper-and-pencil answers were written down (CAccumulatePnpData's answer types).
            cboMaxDiffAnswers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, Items = { "MaxDiff answers: positions in the set", "MaxDiff answers: item numbers" }, SelectedIndex = 0 };
            cboCvaAnswers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320, Items = { "CVA answers: ratings", "CVA answers: card numbers" }, SelectedIndex = 0 };
            oMethods.Controls.AddRange(new Control[] { cboMaxDiffAnswers, cboCvaAnswers });
            var cmdAccumulate = new Button { Text = "Get Data...", AutoSize = true };
            cmdAccumulate.Click += (s, e) => Accumulate();
            oMethods.Controls.Add(cmdAccumulate);
            txtLog = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            tabGetData.Controls.Add(txtLog);
            tabGetData.Controls.Add(oMethods);

            lblSummary = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
            tabSummary.Controls.Add(lblSummary);
            tabMain.TabPages.Add(tabGetData);
            tabMain.TabPages.Add(tabSummary);
            tabMain.TabPages.Add(CreateFiltersTab());
            tabMain.TabPages.Add(CreateSegmentsTab());
            tabMain.TabPages.Add(CreateExportTab());
            tabMain.TabPages.Add(CreateRespondentsTab());
            // Switching to any tab recounts the respondents, so the Summary tab reflects a merge
            // just done on Get Data.
            tabMain.SelectedIndexChanged += (s, e) => ShowSummary();

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdClose = new Button { Text = "Close", DialogResult = DialogResult.OK };
            oButtons.Controls.Add(cmdClose);
            Controls.Add(tabMain);
            Controls.Add(oButtons);
            CancelButton = cmdClose;

            // Both properties default to -1 before the caller sets them. Load ignores values out
            // of range, such as SelectedTab 7 with six tabs.
            SelectedTab = -1;
            AccumulateMethod = -1;
            // Both events call CloseData. The second call finds m_oOpenedData null and does
            // nothing.
            FormClosed += (s, e) => CloseData();
            Disposed += (s, e) => CloseData();
            Load += (s, e) =>
            {
                // These are applied on Load rather than in the constructor, so values set after
                // construction take effect.
                if (AccumulateMethod >= 0 && AccumulateMethod < m_aoMethods.Length)
                {
                    m_aoMethods[AccumulateMethod].Checked = true;
                }
                if (SelectedTab >= 0 && SelectedTab < tabMain.TabCount)
                {
                    tabMain.SelectedIndex = SelectedTab;
                }
                ShowSummary();
            };
        }

        /// <summary>
        /// The tab shown first (0 Get Data, 1 Summary, 2 Filters, 3 Segments and Weights, 4 Export, 5 Respondents); -1 keeps the first.
        /// </summary>
        public int SelectedTab { get; set; }

        /// <summary>
        /// The accumulation method chosen first (0 web server, 1 CAPI, 2 CSV, 3 paper-and-pencil); -1 keeps the first.
        /// </summary>
        public int AccumulateMethod { get; set; }

        /// <summary>
        /// The study's data, opened as RespondentsDataTable.ActiveRespondentsDataTable (as the analysis dialog
        /// opens it) when no table is active; closed again when the dialog closes.
        /// </summary>
        private RespondentsDataTable Data
        {
            get
            {
                // A table that is already active is shared, not reopened. A table opened here
                // becomes the active one for the other tabs until CloseData runs.
                if (RespondentsDataTable.ActiveRespondentsDataTable == null)
                {
                    m_oOpenedData = RespondentsDataTable.GetRespondentsDataTable();
                    RespondentsDataTable.ActiveRespondentsDataTable = m_oOpenedData;
                }
                return RespondentsDataTable.ActiveRespondentsDataTable;
            }
        }

        private void CloseData()
        {
            if (m_oOpenedData != null)
            {
                // The active table is unset before disposal, so ActiveRespondentsDataTable never
                // refers to the disposed table.
                RespondentsDataTable.ActiveRespondentsDataTable = null;
                m_oOpenedData.Dispose();
                m_oOpenedData = null;
            }
        }

        private int ChosenMethod
        {
            // Returns the index of the checked radio button, or -1 if none is checked.
            get { return Array.FindIndex(m_aoMethods, o => o.Checked); }
        }

        private void ShowSummary()
        {
            try
            {
                // The file is tested first, so a study without data shows a message rather than an
                // error. A failure while reading is shown in the label.
                lblSummary.Text = File.Exists(RespondentsDataTable.GetDataTableFileName())
                    ? "Respondents in the study's data: " + RespondentsDataTable.GetRespondentRowCount()
                    : "The study holds no data yet.";
            }
            catch (Exception ex)
            {
                lblSummary.Text = "The study's data could not be read: " + ex.Message;
            }
        }

        private void Accumulate()
        {
            int lMethod = ChosenMethod;
            IAccumulate oReader;
            string[] astrFiles = new string[0];
            // The web server needs no file choice, so astrFiles stays empty and the reader is
            // given the admin module URL with DownloadFromServer set.
            if (lMethod == 0)
            {
                string strUrl = CGlobalVariables.Singleton.Study.DownloadData.AdminModuleURL;
                if (String.IsNullOrEmpty(strUrl))
                {
                    MessageBox.Show(this, "Please set the admin module's URL first (Field > Admin Module).", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                oReader = new CAccumulateCsvFiles { DownloadFromServer = true, AdminModuleUrl = strUrl };
            }
            else
            {
                using (var dlgOpen = new OpenFileDialog { Multiselect = true, InitialDirectory = CGlobalVariables.Singleton.Study.Path })
                {
                    // Method 1 offers CAPI data files, and methods 2 and 3 offer CSV files.
                    dlgOpen.Filter = lMethod == 1 ? "CAPI Data Files (*.sqlite;*.dat)|*.sqlite;*.dat|All Files (*.*)|*.*" : "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                    if (dlgOpen.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    astrFiles = dlgOpen.FileNames;
                }
                // A CAPI station's survey stores its answers in admin\STUDY.sqlite; older stations wrote .dat files.
                oReader = lMethod == 1 ? (astrFiles[0].EndsWith(".dat", StringComparison.OrdinalIgnoreCase) ? new CAccumulateDatFiles() : (IAccumulate)new CAccumulateSqliteFiles())
                    : lMethod == 3 ? new CAccumulatePnpData { MaxDiffAnswerType = (EMaxdiffPaperAndPencilAnswerType.Enum)(cboMaxDiffAnswers.SelectedIndex + 1), CvaAnswerType = (ECvaPaperAndPencilAnswerType.Enum)(cboCvaAnswers.SelectedIndex + 1) }
                    : new CAccumulateCsvFiles();
            }

            // The files are read on the progress window's worker thread; their records go into the
            // study's data afterwards, on this thread.
            var oLog = new List<string>();
            // Each tuple holds a file path, that file's field headers and its records. The worker
            // thread fills the list, and it is read only after ShowDialog returns.
            var oRead = new List<Tuple<string, string[], List<string[]>>>();
            // Set only when every file has been read. Otherwise nothing read is merged, so a
            // stopped read never merges just some of the files.
            bool bRead = false;
            using (var oProgress = new TextProgressForm { Text = Text, CancelEnable = true, ProgressBarStyle = ProgressBarStyle.Continuous })
            {
                // The action disposes oReader however it ends, so each reader serves one
                // accumulation only.
                oProgress.Action = () =>
                {
                    using (oReader)
                    {
                        // The reader's Parent carries the chosen files and the progress window as
                        // its callback. The loop below takes the files from Parent.FileNames after
                        // PrepAccumulate, not from astrFiles.
                        oReader.Parent = new CAccumulate { FileNames = astrFiles, Callback = oProgress };
                        oProgress.SendTitleMessage(oReader.AccumulateFeature);
                        // A false return ends the action with bRead still false, which is logged
                        // below as stopped or failed.
                        if (!oReader.PrepAccumulate())
                        {
                            return;
                        }
                        try
                        {
                            foreach (string strFile in oReader.Parent.FileNames)
                            {
                                oProgress.SendMessage("Reading " + Path.GetFileName(strFile));
                                oReader.Open(strFile);
                                // ToList reads all of a file's records into memory before the next
                                // file is opened.
                                oRead.Add(Tuple.Create(strFile, oReader.GetFieldHeaders(), oReader.ToList()));
                            }
                            bRead = true;
                        }
                        finally
                        {
                            // Runs even when reading throws, so the reader's clean-up always
                            // happens before it is disposed.
                            oReader.CleanUpAccumulate();
                        }
                    }
                };
                DialogResult enumResult = oProgress.ShowDialog(this);
                if (!bRead)
                {
                    // DialogResult.Abort is logged as a failure, and any other result, such as
                    // Cancel, as a stop.
                    oLog.Add(enumResult == DialogResult.Abort ? "Getting the data failed." : "Getting the data was stopped.");
                    oRead.Clear();
                }
            }
            try
            {
                // Files are merged in the order they were read. An exception stops the remaining
                // files, but files already merged stay committed, because each Merge commits on
                // its own.
                foreach (var oFile in oRead)
                {
                    oLog.Add(String.Format("{0}: {1} respondent(s)", Path.GetFileName(oFile.Item1), Merge(oFile.Item2, oFile.Item3)));
                }
            }
            catch (Exception ex)
            {
                oLog.Add("Getting the data failed: " + ex.Message);
            }
            // The log replaces any earlier text with one line per file, such as "wave1.csv: 120
            // respondent(s)".
            txtLog.Lines = oLog.ToArray();
        }

        /// <summary>
        /// Puts the records (fields named by astrHeaders, among them sys_RespNum) into the study's data: new
        /// variables become columns typed as the study's upload symbols and a respondent already there is replaced. Returns the number of records.
        /// </summary>
        private static int Merge(string[] astrHeaders, IEnumerable<string[]> oRecords)
        {
            // The respondent number field is found ignoring case. Without it, the exception is
            // thrown before the data is opened.
            int lRespNum = Array.FindIndex(astrHeaders, s => String.Equals(s, "sys_RespNum", StringComparison.OrdinalIgnoreCase));
            if (lRespNum < 0)
            {
                throw new Exception("The data has no sys_RespNum field.");
            }
            List<string[]> oRows = oRecords.ToList();

            RespondentsDataTable oActive = RespondentsDataTable.ActiveRespondentsDataTable;
            // Uses the active table when there is one. Otherwise a table is opened just for this
            // merge and disposed in finally.
            RespondentsDataTable oData = oActive ?? RespondentsDataTable.GetRespondentsDataTable();
            try
            {
                var oColumns = new HashSet<string>(oData.ColumnNames, StringComparer.OrdinalIgnoreCase);
                // A new column takes the type of the study's upload symbol of that name (int, double, bool or text).
                var dictTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // A later symbol with the same name overwrites an earlier one in dictTypes.
                foreach (CUploadSymbol oSymbol in new CExportSymbolManager().LoadUploadSymbols(new CoReportProgress(), ESymbolUse.Enum.ACCUMULATE))
                {
                    dictTypes[oSymbol.Name] = oSymbol.UploadType;
                }
                foreach (string strHeader in astrHeaders.Where(s => !oColumns.Contains(s)))
                {
                    string strType;
                    dictTypes.TryGetValue(strHeader, out strType);
                    // "double" gives a double column, and "int" or "bool" a long column. Any other
                    // type, or a header with no upload symbol, gives a text column.
                    Type oType = strType == "double" ? typeof(double) : strType == "int" || strType == "bool" ? typeof(long) : typeof(string);
                    // Headers starting with "sys_" (case-sensitive) become automatic fields, and
                    // all others collected fields.
                    oData.AddColumn(new DataColumn(strHeader, oType), strHeader.StartsWith("sys_") ? RespondentsDataTable.VariableType.AutoField : RespondentsDataTable.VariableType.Collected);
                }
                // If a header appears twice, its last position wins.
                var dictIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < astrHeaders.Length; i++)
                {
                    dictIndex[astrHeaders[i]] = i;
                }

                // Convert.ToInt64 throws on a number that is not numeric, before any respondent is
                // deleted, though the new columns above are already added.
                long[] alRespNums = oRows.Select(r => Convert.ToInt64(r[lRespNum])).ToArray();
                var oExisting = new HashSet<long>(oData.RespondentNumbers);
                // Respondents with these numbers are deleted first, so each one is replaced rather
                // than duplicated. For example, a re-read record for respondent 17 replaces the
                // stored respondent 17.
                oData.DeleteRespondents(alRespNums.Where(oExisting.Contains).ToArray());
                oData.BeginBulkInsertRespondent();
                for (int r = 0; r < oRows.Count; r++)
                {
                    // Values are placed by each column's data_index, not by schema order. Columns
                    // the file lacks, and fields missing from a short record, get an empty string.
                    string[] astrValues = new string[oData.ColumnCount];
                    foreach (DataColumn oColumn in oData.Schema.Columns)
                    {
                        int lField;
                        astrValues[Convert.ToInt32(oColumn.ExtendedProperties["data_index"])] = dictIndex.TryGetValue(oColumn.ColumnName, out lField) && lField < oRows[r].Length ? oRows[r][lField] : "";
                    }
                    oData.AddRespondent(alRespNums[r], astrValues);
                }
                oData.EndBulkInsertRespondent();
                // Only an active table is told of the change, so its other users can refresh. A
                // table opened just for this merge needs no notice.
                oData.Commit();
                if (oActive != null)
                {
                    oActive.FireAllDataUpdate();
                }
            }
            finally
            {
                if (oActive == null)
                {
                    oData.Dispose();
                }
            }
            // The count includes records that replaced existing respondents.
            return oRows.Count;
        }
    }
}
