/*
 * Builds the Export tab, whose editors read and write the current study's CExportManager directly.
 * The job list's checks mirror SelectedJobs by job name; choosing a job fills the job editors and
 * its export list, and choosing an export fills the export editors through ShowExportKind. Add and
 * Change write the editors back and redraw the lists. During Export the form acts as the exports'
 * reporter and progress meter: it keeps each export's last message for the log, moves the progress
 * bar from any thread, and answers CheckForCancel from a flag that a close attempt sets.
 * m_bExporting and m_bCancelExport link FormClosing to the running export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Export tab: the study's export jobs (CStudy.ExportManager's ExportJobs; the checked ones are its
    /// SelectedJobs). A job has a respondent numbering field, respondent filters and its exports: standard
    /// data files (CSV, tab, SPSS, Excel), open-ends, loops, and the CBC, ACBC, ACA and MaxDiff exercise files.
    /// Export runs each export of the checked jobs (CExportType.DoExport) over the job's respondents, into
    /// the study folder's JOB\EXPORT folder; the dialog is the exports' progress display.
    /// </summary>
    public partial class DataManagementForm : IReporter, BRASATEC.Application.IProgressMeter
    {
        private CheckedListBox clbJobs;
        private TextBox txtJobName;
        private ComboBox cboJobNumbering;
        private FiltersListView lvJobFilters;
        private ListBox lstExports;
        private ComboBox cboExportKind;
        private TextBox txtExportName;
        private ComboBox cboExportExercise;
        private CheckedListBox clbExportFormats;
        private CheckedListBox clbExportFields;
        private TextBox txtExportLog;
        private ProgressBar prgExport;
        /// <summary>
        /// The last message the running export sent; it is cleared before each export and logged
        /// after it.
        /// </summary>
        private string m_strExportMessage;
        /// <summary>
        /// True only while ExportSelectedJobs runs, and the finally block clears it even if an
        /// export throws.
        /// </summary>
        private bool m_bExporting;
        /// <summary>
        /// Set when the window is closed during an export; jobs not yet started are skipped and
        /// CheckForCancel returns it.
        /// </summary>
        private bool m_bCancelExport;

        private TabPage CreateExportTab()
        {
            var tabExport = new TabPage("Export");
            // Without CheckOnClick, clicking a job to edit it does not also change whether it
            // runs.
            clbJobs = new CheckedListBox { Width = 360, Height = 60, CheckOnClick = false };
            clbJobs.ItemCheck += (s, e) =>
            {
                // e.Index is an ExportJobs index because ShowJobs lists the jobs in that order;
                // SelectedJobs holds names, so a rename has to update it too.
                string strJob = Jobs.ExportJobs[e.Index].JobName;
                if (e.NewValue == CheckState.Checked)
                {
                    Jobs.SelectedJobs.Add(strJob);
                }
                else
                {
                    Jobs.SelectedJobs.Remove(strJob);
                }
            };
            // Choosing a job loads it into the editors.
            clbJobs.SelectedIndexChanged += (s, e) => ShowJob();
            txtJobName = new TextBox { Width = 360 };
            cboJobNumbering = new ComboBox { Width = 360, DropDownStyle = ComboBoxStyle.DropDownList };
            lvJobFilters = new FiltersListView { Width = 360, Height = 60 };
            lstExports = new ListBox { Width = 360, Height = 48 };
            lstExports.SelectedIndexChanged += (s, e) => ShowExport();
            cboExportKind = new ComboBox { Width = 360, DropDownStyle = ComboBoxStyle.DropDownList };
            cboExportKind.Items.AddRange(new object[] { "Data (CSV, tab, SPSS, Excel)", "Open-ends", "Loop", "CBC", "ACBC (.cho)", "ACA (.acd)", "MaxDiff (.cho)" });
            // A change of kind refreshes the exercise and file-type choices with nothing
            // preselected.
            cboExportKind.SelectedIndexChanged += (s, e) => ShowExportKind(null);
            txtExportName = new TextBox { Width = 360 };
            cboExportExercise = new ComboBox { Width = 360, DropDownStyle = ComboBoxStyle.DropDownList };
            clbExportFormats = new CheckedListBox { Width = 360, Height = 48, CheckOnClick = true };
            clbExportFields = new CheckedListBox { Width = 360, Height = 80, CheckOnClick = true };

            var oFields = NewFieldsPanel();
            oFields.Dock = DockStyle.Fill;
            oFields.AutoScroll = true;
            AddField(oFields, "Jobs:", clbJobs);
            AddField(oFields, "Job name:", txtJobName);
            AddField(oFields, "Respondent numbering:", cboJobNumbering);
            AddField(oFields, "Respondent filter:", lvJobFilters);
            AddField(oFields, "", NewButtons(
                NewButton("Add Job", (s, e) => SaveJob(null)),
                NewButton("Change Job", (s, e) => { if (SelectedJob != null) SaveJob(SelectedJob); }),
                NewButton("Delete Job", (s, e) => DeleteJob())));
            AddField(oFields, "Exports:", lstExports);
            AddField(oFields, "Kind:", cboExportKind);
            AddField(oFields, "Export name:", txtExportName);
            AddField(oFields, "Exercise or loop:", cboExportExercise);
            AddField(oFields, "File types:", clbExportFormats);
            AddField(oFields, "Fields:", clbExportFields);
            AddField(oFields, "", NewButtons(
                NewButton("Add Export", (s, e) => SaveExport(null)),
                NewButton("Change Export", (s, e) => { if (SelectedExport != null) SaveExport(SelectedExport); }),
                NewButton("Remove Export", (s, e) => RemoveExport()),
                NewButton("Export", (s, e) => ExportSelectedJobs())));
            txtExportLog = new TextBox { Dock = DockStyle.Bottom, Height = 72, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            prgExport = new ProgressBar { Dock = DockStyle.Bottom, Height = 14 };
            tabExport.Controls.Add(oFields);
            tabExport.Controls.Add(prgExport);
            tabExport.Controls.Add(txtExportLog);

            Load += (s, e) =>
            {
                ShowJobs();
                // Setting the kind also fills the exercise and format lists for it.
                cboExportKind.SelectedIndex = 0;
            };
            tabMain.SelectedIndexChanged += (s, e) =>
            {
                // Each visit to the tab reloads the job view, picking up data columns and filters
                // that changed on other tabs.
                if (tabMain.SelectedTab == tabExport)
                {
                    ShowJob();
                }
            };
            FormClosing += (s, e) =>
            {
                // Closing the window while exporting asks the export to stop instead.
                m_bCancelExport = m_bExporting;
                // Once m_bExporting is false, a close goes ahead as usual.
                e.Cancel = m_bExporting;
            };
            return tabExport;
        }

        /// <summary>
        /// Read from the current study on every use, never kept, so it always follows the open
        /// study.
        /// </summary>
        private static CExportManager Jobs
        {
            get { return CGlobalVariables.Singleton.Study.ExportManager; }
        }

        private CExportJob SelectedJob
        {
            // The list position and the ExportJobs index match.
            get { return clbJobs.SelectedIndex < 0 ? null : Jobs.ExportJobs[clbJobs.SelectedIndex]; }
        }

        private CExportType SelectedExport
        {
            // Null when no job or no export is chosen, which is how the Change and Remove buttons
            // do nothing.
            get { return SelectedJob == null || lstExports.SelectedIndex < 0 ? null : SelectedJob.ExportTypes[lstExports.SelectedIndex]; }
        }

        private void ShowJobs()
        {
            clbJobs.Items.Clear();
            foreach (CExportJob oJob in Jobs.ExportJobs)
            {
                clbJobs.Items.Add(oJob.JobName, Jobs.SelectedJobs.Contains(oJob.JobName));
            }
        }

        /// <summary>
        /// Shows the chosen job, with the study's current data fields and filters to choose from.
        /// </summary>
        private void ShowJob()
        {
            // With no job chosen, a blank job numbered by sys_RespNum resets the editors for
            // adding; it is not added to the study.
            CExportJob oJob = SelectedJob ?? new CExportJob { RespondentNumbering = "sys_RespNum" };
            // Without the data file there are no columns to offer, so only sys_SequentialRespNum
            // can be chosen for numbering.
            List<string> oColumns = System.IO.File.Exists(RespondentsDataTable.GetDataTableFileName()) ? Data.ColumnNames.ToList() : new List<string>();
            cboJobNumbering.Items.Clear();
            cboJobNumbering.Items.AddRange(oColumns.Concat(new[] { "sys_SequentialRespNum" }).Cast<object>().ToArray());
            // A numbering field not in the list leaves nothing selected, and SaveJob then asks for
            // one.
            cboJobNumbering.SelectedItem = oJob.RespondentNumbering;
            clbExportFields.Items.Clear();
            clbExportFields.Items.AddRange(oColumns.Cast<object>().ToArray());
            txtJobName.Text = oJob.JobName;
            lvJobFilters.LoadFilters(Filters.Filters);
            lvJobFilters.CheckFilters(oJob.RespFilter);
            lstExports.Items.Clear();
            // The label is looked up by the kind's number, so the order of the items in
            // cboExportKind must match the EExportJobType values that SaveExport builds from:
            // RAWDATA, OPENEND, LOOP, CBC, ACBC, ACA, MXD.
            lstExports.Items.AddRange(oJob.ExportTypes.Select(t => (object)(cboExportKind.Items[(int)t.Type] + ": " + t.ExportName)).ToArray());
        }

        private void SaveJob(CExportJob oJob)
        {
            string strName = txtJobName.Text.Trim();
            // The name must be non-empty and unused by any other job, ignoring case ("Main" and
            // "main" clash), and a numbering field must be chosen.
            if (strName.Length == 0 || cboJobNumbering.SelectedItem == null || Jobs.ExportJobs.Any(j => j != oJob && String.Equals(j.JobName, strName, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show(this, "Please enter a job name that no other job has, and choose the respondent numbering field.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (oJob == null)
            {
                oJob = new CExportJob();
                Jobs.ExportJobs.Add(oJob);
                Jobs.SelectedJobs.Add(strName);
            }
            else if (Jobs.SelectedJobs.Remove(oJob.JobName))
            {
                Jobs.SelectedJobs.Add(strName);
            }
            oJob.JobName = strName;
            oJob.RespondentNumbering = (string)cboJobNumbering.SelectedItem;
            oJob.RespFilter = lvJobFilters.CheckedFilters();
            ShowJobs();
            // Reselecting the saved job redraws its editors through ShowJob.
            clbJobs.SelectedIndex = Jobs.ExportJobs.IndexOf(oJob);
        }

        private void DeleteJob()
        {
            CExportJob oJob = SelectedJob;
            if (oJob != null)
            {
                Jobs.ExportJobs.Remove(oJob);
                // Removing the name from SelectedJobs keeps it from checking a later job of the
                // same name.
                Jobs.SelectedJobs.Remove(oJob.JobName);
                ShowJobs();
                ShowJob();
            }
        }

        private void ShowExport()
        {
            CExportType oExport = SelectedExport;
            if (oExport != null)
            {
                // If the index changes, this already calls ShowExportKind(null); the call below
                // repeats it with the export so its exercise and formats are selected.
                cboExportKind.SelectedIndex = (int)oExport.Type;
                ShowExportKind(oExport);
                txtExportName.Text = oExport.ExportName;
                // Fields are matched by name against the current columns; saved fields that are
                // not columns now are not shown.
                for (int i = 0; i < clbExportFields.Items.Count; i++)
                {
                    clbExportFields.SetItemChecked(i, oExport.ExportFields.Contains((string)clbExportFields.Items[i]));
                }
            }
        }

        /// <summary>
        /// Offers the exercises (or loops) and file types of the chosen kind of export, with oExport's chosen.
        /// </summary>
        private void ShowExportKind(CExportType oExport)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            var enumKind = (EExportJobType.Enum)cboExportKind.SelectedIndex;
            // Only CBC, ACBC, ACA and MaxDiff kinds list exercises; Loop lists the questionnaire's
            // loops, and other kinds list nothing.
            IExerciseManager oExercises = enumKind == EExportJobType.Enum.CBC ? oStudy.CBCManager : enumKind == EExportJobType.Enum.ACBC ? oStudy.AcbcManager
                : enumKind == EExportJobType.Enum.ACA ? oStudy.ACAManager : enumKind == EExportJobType.Enum.MXD ? (IExerciseManager)oStudy.MaxDiffManager : null;
            cboExportExercise.Items.Clear();
            cboExportExercise.Items.AddRange(oExercises != null ? Enumerable.Range(0, oExercises.Count).Select(i => (object)oExercises.GetExercise(i).Name).ToArray()
                : enumKind == EExportJobType.Enum.LOOP ? oStudy.QuestionManager.Loops.Select(l => (object)l.Name).ToArray() : new object[0]);
            // With no export, or an exercise no longer present, SelectedItem stays empty and the
            // first entry is chosen.
            cboExportExercise.SelectedItem = ExportExercise(oExport);
            if (cboExportExercise.SelectedIndex < 0 && cboExportExercise.Items.Count > 0)
            {
                cboExportExercise.SelectedIndex = 0;
            }

            // The standard names must be EMaskedExportFileTypes member names, since they are
            // parsed with Enum.Parse; kinds other than these three offer no file type.
            string[] astrFormats = enumKind == EExportJobType.Enum.RAWDATA ? new[] { "CSV", "TAB", "SPSS", "EXCEL", "EXCEL2007" }
                : enumKind == EExportJobType.Enum.CBC ? Enum.GetNames(typeof(CCbcExport.FileType))
                : enumKind == EExportJobType.Enum.LOOP ? new[] { "ALL_ONE_LINE", "ONE_LINE_PER_LOOP" } : new string[0];
            clbExportFormats.Items.Clear();
            foreach (string strFormat in astrFormats)
            {
                clbExportFormats.Items.Add(strFormat, oExport != null && HasFormat(oExport, strFormat));
            }
        }

        private static string ExportExercise(CExportType oExport)
        {
            // The exercise or loop the export refers to, or null for standard and open-end
            // exports.
            return oExport is CCbcExport ? ((CCbcExport)oExport).ExerciseName : oExport is CAcbcChoExport ? ((CAcbcChoExport)oExport).ExerciseName
                : oExport is CAcaAcdExport ? ((CAcaAcdExport)oExport).ExerciseName : oExport is CMaxDiffChoExport ? ((CMaxDiffChoExport)oExport).ExerciseName
                : oExport is CExportLoop ? ((CExportLoop)oExport).Loop : null;
        }

        private static bool HasFormat(CExportType oExport, string strFormat)
        {
            // Standard exports can hold several formats, so a flag is tested; CBC and loop exports
            // hold one, so names are compared.
            return oExport is CExportStandard oStandard ? oStandard.ExportFileTypes.HasFlag((EMaskedExportFileTypes.Enum)Enum.Parse(typeof(EMaskedExportFileTypes.Enum), strFormat))
                : oExport is CCbcExport oCbc ? oCbc.CBCFileType.ToString() == strFormat
                : oExport is CExportLoop oLoop && oLoop.LoopExportFileFormat.ToString() == strFormat;
        }

        /// <summary>
        /// Adds an export of the chosen kind to the chosen job (oExport null) or changes oExport to the
        /// name, exercise, file types and fields chosen.
        /// </summary>
        private void SaveExport(CExportType oExport)
        {
            CExportJob oJob = SelectedJob;
            var enumKind = (EExportJobType.Enum)cboExportKind.SelectedIndex;
            string strExercise = (string)cboExportExercise.SelectedItem;
            // CBC and loop exports use only the first checked format; standard exports use all of
            // them.
            string strFormat = clbExportFormats.CheckedItems.Cast<string>().FirstOrDefault();
            // An exercise is required only when the kind offers some, and a file type only when
            // there are types to check.
            if (oJob == null || txtExportName.Text.Trim().Length == 0 || (cboExportExercise.Items.Count > 0 && strExercise == null) || (clbExportFormats.Items.Count > 0 && strFormat == null))
            {
                MessageBox.Show(this, "Please choose a job, enter the export's name and choose its exercise or loop and file type.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // A new object is made when adding or when the kind changed; a changed export is
            // replaced at the same position, so it keeps its place but loses the old kind's
            // settings.
            if (oExport == null || oExport.Type != enumKind)
            {
                CExportType oNew = enumKind == EExportJobType.Enum.RAWDATA ? new CExportStandard() : enumKind == EExportJobType.Enum.OPENEND ? new CExportOpenEnd()
                    : enumKind == EExportJobType.Enum.LOOP ? new CExportLoop() : enumKind == EExportJobType.Enum.CBC ? new CCbcExport()
                    : enumKind == EExportJobType.Enum.ACBC ? new CAcbcChoExport() : enumKind == EExportJobType.Enum.ACA ? new CAcaAcdExport() : (CExportType)new CMaxDiffChoExport();
                if (oExport == null)
                {
                    oJob.ExportTypes.Add(oNew);
                }
                else
                {
                    oJob.ExportTypes[oJob.ExportTypes.IndexOf(oExport)] = oNew;
                }
                oExport = oNew;
            }
            oExport.ExportName = txtExportName.Text.Trim();
            oExport.ExportFields = clbExportFields.CheckedItems.Cast<string>().ToList();
            if (oExport is CExportStandard)
            {
                ((CExportStandard)oExport).ExportFileTypes = clbExportFormats.CheckedItems.Cast<string>()
                    .Aggregate(EMaskedExportFileTypes.Enum.NONE, (t, s) => t | (EMaskedExportFileTypes.Enum)Enum.Parse(typeof(EMaskedExportFileTypes.Enum), s));
            }
            else if (oExport is CCbcExport)
            {
                ((CCbcExport)oExport).ExerciseName = strExercise;
                ((CCbcExport)oExport).CBCFileType = (CCbcExport.FileType)Enum.Parse(typeof(CCbcExport.FileType), strFormat);
            }
            else if (oExport is CExportLoop)
            {
                ((CExportLoop)oExport).Loop = strExercise;
                ((CExportLoop)oExport).LoopExportFileFormat = (ELoopExportFileType.Enum)Enum.Parse(typeof(ELoopExportFileType.Enum), strFormat);
            }
            else if (oExport is CAcbcChoExport)
            {
                ((CAcbcChoExport)oExport).ExerciseName = strExercise;
            }
            else if (oExport is CAcaAcdExport)
            {
                ((CAcaAcdExport)oExport).ExerciseName = strExercise;
            }
            else if (oExport is CMaxDiffChoExport)
            {
                ((CMaxDiffChoExport)oExport).ExerciseName = strExercise;
            }
            // The index is taken before ShowJob rebuilds the list, so the saved export can be
            // reselected.
            int lIdx = oJob.ExportTypes.IndexOf(oExport);
            ShowJob();
            lstExports.SelectedIndex = lIdx;
        }

        private void RemoveExport()
        {
            CExportType oExport = SelectedExport;
            if (oExport != null)
            {
                SelectedJob.ExportTypes.Remove(oExport);
                ShowJob();
            }
        }

        /// <summary>
        /// Runs every export of the checked jobs over the job's respondents (its filters and numbering) and
        /// logs each export's closing message. Whether files already there are overwritten is asked once a run.
        /// </summary>
        private void ExportSelectedJobs()
        {
            var oLog = new List<string>();
            m_bExporting = true;
            m_bCancelExport = false;
            // Cleared so that an overwrite answer from an earlier run is not reused.
            Jobs.Overwrite = DialogResult.None;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The Where is evaluated as the loop goes, so cancelling stops jobs not yet
                // started; the exports of the current job still run, each able to poll
                // CheckForCancel.
                foreach (CExportJob oJob in Jobs.ExportJobs.Where(j => Jobs.SelectedJobs.Contains(j.JobName) && !m_bCancelExport))
                {
                    RespondentsDataView oView;
                    try
                    {
                        // A job whose data view cannot be built is logged and skipped, and the
                        // other jobs still run.
                        oView = CAnalyzer.GetDataTable(this, ERespondentNumbering.Enum.OTHER, oJob.RespondentNumbering, new string[0], new string[0], new List<string>(oJob.RespFilter));
                    }
                    catch (Exception ex)
                    {
                        oLog.Add(oJob.JobName + ": " + ex.Message);
                        continue;
                    }
                    foreach (CExportType oExport in oJob.ExportTypes)
                    {
                        // Reset before each export so one export's failure or message is not
                        // carried into the next log line.
                        Failed = false;
                        m_strExportMessage = "";
                        Begin();
                        oExport.DoExport(oJob, oView, this);
                        End();
                        // Paired line breaks become spaces to keep each result on one log line:
                        // "Done.\r\n\r\n3 files" logs as "Done. 3 files".
                        oLog.Add(oJob.JobName + " / " + oExport.ExportName + ": " + m_strExportMessage.Replace("\r\n\r\n", " "));
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
                m_bExporting = false;
            }
            // The log is replaced only when the run finishes; an exception escaping DoExport
            // passes up after the cleanup above, and no log is shown.
            txtExportLog.Lines = oLog.ToArray();
        }

        #region IReporter

        /// <summary>
        /// Cleared before each export; exports set it through the reporter.
        /// </summary>
        public bool Failed { get; set; }

        public void SendTitleMessage(string strTitle)
        {
            // Titles share the single message slot, so a later message replaces them.
            SendMessage(strTitle);
        }

        /// <summary>
        /// The last message of an export is its result, which the log shows.
        /// </summary>
        public void SendMessage(string strMsg)
        {
            m_strExportMessage = strMsg;
        }

        /// <summary>
        /// The symbol managers report from worker threads while this thread waits for them.
        /// </summary>
        public void SendProgress(int iProgress)
        {
            // Clamped to the bar's 0 to 100 range, so 120 shows as 100. BeginInvoke does not
            // block, so a worker thread cannot deadlock against the UI thread that is waiting for
            // it.
            Action fShow = () => prgExport.Value = Math.Max(0, Math.Min(100, iProgress));
            if (InvokeRequired)
            {
                BeginInvoke(fShow);
            }
            else
            {
                fShow();
            }
        }

        public void SetPosition(int iPercent, string strText)
        {
            // Only the percentage is shown; the text is not displayed.
            SendProgress(iPercent);
        }

        /// <summary>
        /// True once the user has closed the window while exporting.
        /// </summary>
        public bool CheckForCancel()
        {
            return m_bCancelExport;
        }

        public void Begin()
        {
            // Begin and End bracket each export, moving the bar to 0 and then to 100.
            SendProgress(0);
        }

        public void End()
        {
            SendProgress(100);
        }

        #endregion
    }
}
