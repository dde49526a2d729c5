/*
 * Runs a logit estimation for a choice-based conjoint exercise, writes the estimated utilities to
 * disk and shows a spreadsheet report. ComputeClicked checks the included tasks and design file,
 * then builds respondent records, the variable count and the variable labels. It passes the object
 * itself to Logit.Estimate three times: as data provider, as settings and as progress sink. The
 * progress members route dialog updates onto the dialog's UI thread. The IReportGrid members fill
 * the results dialog's spreadsheet one cell at a time and hold per-sheet layout requests until a
 * sheet is left or writing finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using BRASATEC;
using BRASATEC.Analysis;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.IO;
using BRASATEC.Data.Legacy;

using FarPoint.Win;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using FarPoint.Excel;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Provides the logit analysis on top of CCbcAnalysis, using the Initialize state it inherits
	/// (m_oExercise, m_oExerciseAna, m_oAnalysisDlg). It also acts as the estimator's data,
	/// settings and progress interfaces and as a report grid for the results dialog.
	/// </summary>
	public class CCBCLogit : 
        CCbcAnalysis,
        ILogitDataProvider,
        ILogitSettings,
        ILogitProgress,
        BRASATEC.Analysis.IReportGrid
	{
        #region Private Data Members

        /// <summary>
        /// Filled by PrepareLogitSettings and read through GetRespondent and NumRespondents, so it
        /// is null until ComputeClicked has reached that step.
        /// </summary>
        private List<BuildRespondent> m_oBuildRespondents;
        /// <summary>
        /// A new results dialog is created on every compute run; the IReportGrid members write into
        /// its fpGrid.
        /// </summary>
        private dlgAnalysisResults m_oResults;

        /// <summary>
        /// Pending column widths for the active sheet, keyed by column index, each holding the
        /// largest preferred width seen so far; applied and cleared by AddTab and FinishedWriting.
        /// </summary>
        private readonly Dictionary<int, int> m_oAutoWidthColumns = new Dictionary<int, int>();
        /// <summary>
        /// Pending row heights for the active sheet, keyed by row index, each holding the largest
        /// preferred height seen so far.
        /// </summary>
        private readonly Dictionary<int, int> m_oAutoHeightRows = new Dictionary<int, int>();
        /// <summary>
        /// Rows of the active sheet to span across all columns once writing on that sheet ends; the
        /// same row may appear more than once.
        /// </summary>
        private readonly List<int> m_oMergedRows = new List<int>();

        #endregion

        /// <summary>
        /// Constant description handed to the CCbcAnalysis base.
        /// </summary>
        protected override string AnalysisType
        {
            get { return "logit analysis"; }
        }

        protected override string EstimationType
        {
            get { return "estimation"; }
        }

        /// <summary>
        /// Always true for this analysis, so the base is told to take respondent weights into
        /// account.
        /// </summary>
        protected override bool IncludeWeight
        {
            get { return true; }
        }

        /// <summary>
        /// Drives a whole run: initialize, create output folders, validate tasks, build
        /// respondents, estimate, write files, format and save the report, then show it modally.
        /// The cursor is restored in finally, so an early return or exception still clears the wait
        /// cursor.
        /// </summary>
        public override void ComputeClicked(
            IExercise      oExercise,
            IExerciseAna   oExerciseAna, 
            dlgAnalysis    oAnalysisDlg)
        {
            System.Windows.Forms.Cursor tempCursor = System.Windows.Forms.Cursor.Current;

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                Initialize(oExercise, oExerciseAna, oAnalysisDlg);

                // For an exercise named "Brand", every output file starts with "Brand_logit",
                // giving names such as "Brand_logit.csv" and "Brand_logit_report.xlsx".
                string strRootFileName = m_oExercise.Name + "_logit";

                // The folder is created for the same five file names that are written further
                // down, so any new output file should be added to this list too.
                var strOutputFolder = CreatePathFolders(m_oExercise.Name, "_logit", oAnalysisDlg,
                    new[]
                    {
                        strRootFileName + LegacyUtilityFileWriter.HbuFileExtension,
                        strRootFileName + ".csv",
                        strRootFileName + "_utility_layout.labels",
                        strRootFileName + "_report.xlsx",
                        strRootFileName + "_report.xls"
                    });

                m_oAnalysisDlg.ShowStatus = true;

                m_oAnalysisDlg.Status = "Verifying CBC Logit Settings...";

                List<IQuestion> oConjointTasks = GetIncludedConjointTasks();

                // The checks run before the design file is loaded, so a run with no tasks or with
                // fixed tasks stops before any respondent data is built.
                CheckForNoTasks(oConjointTasks);

                CheckForFixedTasks(oConjointTasks);

                CCBCDesignFile oDesignFile = CheckAndLoadDesignFile(oConjointTasks);

                // Must run before Estimate, because it sets m_oBuildRespondents, NumVariables and
                // VariableLabels, which the estimator reads through this object.
                PrepareLogitSettings(oConjointTasks, oDesignFile);

                // Initialize variables coming out of Run

                double[] adUtilities = null;
                // Both arrays are passed by ref and stay null unless Estimate fills them; the
                // later file writers expect adUtilities to hold one value per estimated variable.
                double[] adUtilitySEs = null;
                Dictionary<string, double> astrSummaries = new Dictionary<string, double>();
                String strError = "";

                m_oResults = new dlgAnalysisResults();
                m_oResults.Text = "CBC Logit Report";
                m_oResults.HelpContextId = "estimating_utilities_with_logi";

                m_oResults.OutputFolder = strOutputFolder;

                // Just to make sure.

                m_oMergedRows.Clear();
                m_oAutoHeightRows.Clear();
                m_oAutoWidthColumns.Clear();

                LogitResult eLogitResult = BRASATEC.Analysis.CBC.Logit.Estimate(this, this, this, ref adUtilities, ref adUtilitySEs, 
                    ref astrSummaries, ref strError);

                // Only FAILED is handled here; every other result goes on to write files and show
                // the report.
                switch (eLogitResult)
                {
                    case LogitResult.FAILED:
                    {
                        // The failure message is shown and the method returns before any output
                        // file is written; the finally block still restores the cursor.
                        MessageBox.Show(strError, "BRASATEC Web",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // The wait cursor is dropped before the file writes and the modal dialog.
                System.Windows.Forms.Cursor.Current = tempCursor;

                WriteHbuFile(Path.Combine(strOutputFolder, strRootFileName + LegacyUtilityFileWriter.HbuFileExtension), adUtilities);

                WriteCsvFile(Path.Combine(strOutputFolder, strRootFileName), adUtilities);

                var oSpread = new CFarPointSpread();
                oSpread.Spread = m_oResults.fpGrid;

                // Gives every report sheet the same frame: a 15.25-high first row, a narrow 2-wide
                // spacer first column, and 150-wide columns from 1 up to MaxCols.
                for (int i = 0; i < oSpread.SheetCount; i++)
                {
                    oSpread.Protect = false;
                    oSpread.Sheet = i;

                    oSpread.ClearHeaders();

                    oSpread.SetRowHeight(0, 15.25);

                    oSpread.SetColWidth(0, 2.0);

                    for (int j = 1; j <= oSpread.MaxCols; j++)
                    {
                        oSpread.SetColWidth(j, 150.0);
                    }
                }

                // Selects the first sheet before saving so that the saved workbooks and the dialog
                // both open on it.
                m_oResults.fpGrid.ActiveSheetIndex = 0;

                // The UseOOXMLFormat flag writes the .xlsx workbook; the second save leaves it
                // out, so the .xls copy uses the older binary Excel format.
                m_oResults.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strRootFileName + "_report.xlsx"),
                    FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat | FarPoint.Excel.ExcelSaveFlags.SaveAsViewed |
                    FarPoint.Excel.ExcelSaveFlags.SaveExpFormulas);

                m_oResults.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strRootFileName + "_report.xls"),
                    FarPoint.Excel.ExcelSaveFlags.SaveAsViewed |
                    FarPoint.Excel.ExcelSaveFlags.SaveExpFormulas);

                // Fixed starting size for the results window, which is shown modally over the
                // analysis dialog.
                m_oResults.Height = 500;
                m_oResults.Width = 500;
                m_oResults.ShowDialog(oAnalysisDlg);
            }

            finally
            {
                System.Windows.Forms.Cursor.Current = tempCursor;
            }
        }

        /// <summary>
        /// Disposes both dialogs; the null-conditional calls let this run even if ComputeClicked
        /// never got far enough to create them.
        /// </summary>
        public override void Dispose()
        {            
            m_oAnalysisDlg?.Dispose();
            m_oResults?.Dispose();
        }

        #region ILogitDataProvider Members

        public IAttributeInfo AttributeInfo
        {
            get { return m_oExerciseAna.AttributeInfo; }
        }

        /// <summary>
        /// idx runs from 0 to NumRespondents - 1; an index outside that range makes the list
        /// indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public BuildRespondent GetRespondent(int idx)
        {
            return m_oBuildRespondents[idx];
        }

        /// <summary>
        /// Maps the exercise's none setting onto the estimator's enum, with any value other than
        /// TRADITIONAL or DUAL_RESPONSE mapped to DO_NOT_INCLUDE. EstimateNoneIfPresent is not
        /// applied here and is exposed separately.
        /// </summary>
        public ChoiceTaskNoneOption NoneOption
        {
            get
            {
                switch (m_oExercise.NoneOption)
                {
                    case ENoneAlternative.Enum.TRADITIONAL:
                        return ChoiceTaskNoneOption.TRADITIONAL;

                    case ENoneAlternative.Enum.DUAL_RESPONSE:
                        return ChoiceTaskNoneOption.DUAL_RESPONSE;
                }

                return ChoiceTaskNoneOption.DO_NOT_INCLUDE;
            }
        }

        public int NumRespondents
        {
            get { return m_oBuildRespondents.Count; }
        }

        /// <summary>
        /// Set once in PrepareLogitSettings from the effects-coded parameter count.
        /// </summary>
        public int NumVariables { get; private set; }

        public IEnumerable<string> VariableLabels { get; private set; }

        /// <summary>
        /// Returns null rather than an empty sequence when constraints are disabled, so readers
        /// must check for null.
        /// </summary>
        public IEnumerable<Constraint> Constraints
        {
            get { return m_oExerciseAna.Constraints.Enabled ? m_oExerciseAna.Constraints.Constraints : null; }
        }

        #endregion

        #region ILogitSettings Members

        public double ConvergenceLimit
        {
            get { return m_oExerciseAna.LogitSettings.ConvergenceLimit; }
        }

        public bool EstimateNoneIfPresent
        {
            get { return m_oExerciseAna.LogitSettings.EstimateNoneIfPresent; }
        }

        public int MaxIterations
        {
            get { return m_oExerciseAna.LogitSettings.MaxIterations; }
        }

        public LogitReportDetail ReportDetail
        {
            get { return m_oExerciseAna.LogitSettings.ReportDetail; }
        }

        public double StepValue
        {
            get { return m_oExerciseAna.LogitSettings.StepValue; }
        }

        /// <summary>
        /// Weights are used whenever WeightField is anything other than the empty string.
        /// </summary>
        public bool UseRespondentWeights
        {
            get { return m_oExerciseAna.WeightField != ""; }
        }

        #endregion

        #region ILogitProgress Members
        
        /// <summary>
        /// The estimate may call this from a worker thread; Invoke re-enters the method on the
        /// dialog's UI thread and blocks until the status is set. For example, "Iterating" with
        /// 42.5 shows "Iterating (42.5%)", with the number formatted in the current culture.
        /// </summary>
        public void AddMessage(string strText, double dProgress)
        {
            if (m_oAnalysisDlg.InvokeRequired)
            {
                m_oAnalysisDlg.Invoke((Action) delegate { AddMessage(strText, dProgress); } );
            }
            else
            {
                m_oAnalysisDlg.Status = $"{strText} ({dProgress}%)";
            }
        }

        /// <summary>
        /// Always reports that no cancel was requested, so a run cannot be stopped from here.
        /// </summary>
        public bool CheckForCancel()
        {
            return false;
        }

        /// <summary>
        /// The final report text replaces the status line at 100%; bCompleted is not used.
        /// </summary>
        public void SetFinalReport(bool bCompleted, string strReport)
        {
            AddMessage(strReport, 100);
        }

        /// <summary>
        /// Uses the same thread hop as AddMessage, so the ShowStatus change always happens on the
        /// dialog's UI thread.
        /// </summary>
        public void ShowProgress()
        {
            if (m_oAnalysisDlg.InvokeRequired)
            {
                m_oAnalysisDlg.Invoke((Action) ShowProgress);
            }
            else
            {
                m_oAnalysisDlg.ShowStatus = true;
            }
        }

        public void HideProgress()
        {
            if (m_oAnalysisDlg.InvokeRequired)
            {
                m_oAnalysisDlg.Invoke((Action) HideProgress);
            }
            else
            {
                m_oAnalysisDlg.ShowStatus = false;
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Builds everything the estimator reads, in a fixed order: the included-respondent view,
        /// an answer check over it, base CBC respondents, and then the weighted build respondents.
        /// The variable count and labels follow, and both depend on whether the none alternative is
        /// estimated.
        /// </summary>
        private void PrepareLogitSettings(List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile)
        {
            Data.RespondentsDataView rdvIncludedRespondents = GetDataTable(
                EAnalysisSettings.Enum.CBC_LOGIT,
                oConjointTasks,
                oDesignFile,
                m_oExerciseAna.LogitSettings.BestWorstTaskType,
                m_oExerciseAna.LogitSettings.EstimateNoneIfPresent, true);

            CheckAnswers(rdvIncludedRespondents, oConjointTasks,
                m_oExerciseAna.LogitSettings.BestWorstTaskType,
                m_oExerciseAna.LogitSettings.EstimateNoneIfPresent);

            List<CBCRespondent> oBaseRespondentList = MakeRespondents(oConjointTasks, 
                rdvIncludedRespondents, oDesignFile,
                m_oExerciseAna.LogitSettings.EstimateNoneIfPresent, 
                m_oExerciseAna.LogitSettings.BestWorstTaskType);

            m_oBuildRespondents = MakeBuildRespondents(rdvIncludedRespondents, oBaseRespondentList,
                UseRespondentWeights,
                m_oExerciseAna.LogitSettings.EstimateNoneIfPresent,
                m_oExerciseAna.LogitSettings.BestWorstTaskType);

            // The none parameter is counted only when the exercise offers a none alternative and
            // the settings ask to estimate it.
            NumVariables = m_oExerciseAna.AttributeInfo.GetCodedParameterCount(
                VariableCodingMethod.EFFECTS, 
                false, m_oExercise.NoneOption != ENoneAlternative.Enum.DO_NOT_INCLUDE && m_oExerciseAna.LogitSettings.EstimateNoneIfPresent);

            // Same condition as the count above, written per enum value: a TRADITIONAL or
            // DUAL_RESPONSE exercise takes the setting, and any other value leaves the none labels
            // out.
            bool bIncludeNoneVars = false;
            switch (m_oExercise.NoneOption)
            {
                case ENoneAlternative.Enum.DUAL_RESPONSE:
                    {
                        bIncludeNoneVars = m_oExerciseAna.LogitSettings.EstimateNoneIfPresent;
                    }
                    break;

                case ENoneAlternative.Enum.TRADITIONAL:
                    {
                        bIncludeNoneVars = m_oExerciseAna.LogitSettings.EstimateNoneIfPresent;
                    }
                    break;

                case ENoneAlternative.Enum.DO_NOT_INCLUDE:
                    {
                    }
                    break;
            }

            VariableLabels = BRASATEC.Analysis.CBC.CBCEstimationHelpers.GetExpandedVariableLabels(
                m_oExerciseAna.AttributeInfo, bIncludeNoneVars, false);
        }

        /// <summary>
        /// Writes one utility file with a header describing attributes, levels, coding methods,
        /// interactions and the none option. It then writes a single record numbered 1 holding the
        /// whole utility vector, since the estimate is one set of utilities for all respondents.
        /// </summary>
        private void WriteHbuFile(string strHbuFileName, double[] adUtilities)
        {
            bool bIncludeNone = false;

            IAttributeInfo oAttributeInfo = m_oExerciseAna.AttributeInfo;

            ENoneAlternative.Enum eNoneOption = m_oExercise.NoneOption;

            switch (eNoneOption)
            {
                case ENoneAlternative.Enum.DUAL_RESPONSE:
                    {
                        bIncludeNone = m_oExerciseAna.LogitSettings.EstimateNoneIfPresent;
                    }
                    break;

                case ENoneAlternative.Enum.TRADITIONAL:
                    {
                        bIncludeNone = m_oExerciseAna.LogitSettings.EstimateNoneIfPresent;
                    }
                    break;

                case ENoneAlternative.Enum.DO_NOT_INCLUDE:
                    {
                    }
                    break;
            }

            using (var oHbWriter = LegacyUtilityFileWriter.Create(strHbuFileName))
            {
                // Level counts come from the exercise's attribute manager and coding methods from
                // the analysis attribute info; both are indexed by the same attribute position i.
                int iNumQuestions = m_oExercise.AttManager.Count;
                int[] aiLevels = new int[iNumQuestions];
                AttributeCodingMethod[] aeCodingMethods = new AttributeCodingMethod[iNumQuestions];
                for (int i = 0; i < iNumQuestions; i++)
                {
                    aiLevels[i] = m_oExercise.AttManager[i].LevelCount;
                    aeCodingMethods[i] = m_oExerciseAna.AttributeInfo.Attributes[i].CodingMethod;
                }

                int iNumInteractions = oAttributeInfo.InteractionCount;
                // Each interaction is stored as a two-element pair of attribute indices, for
                // example {0, 2} for an interaction between the first and third attributes.
                int[][] aanInteractions = new int[iNumInteractions][];
                for (int i = 0; i < iNumInteractions; i++)
                {
                    aanInteractions[i] = new int[2] { m_oExerciseAna.AttributeInfo.Interactions[i].Attribute1,
                                                      m_oExerciseAna.AttributeInfo.Interactions[i].Attribute2 };
                }

                // don't include the "none" alternative if we're not estimating the none utility
                bool bNoneIncluded = (m_oExerciseAna.LogitSettings.EstimateNoneIfPresent &&
                    (m_oExercise.NoneOption != ENoneAlternative.Enum.DO_NOT_INCLUDE));

                // The labels use bIncludeNone, which for the three listed enum values gives the
                // same answer as bNoneIncluded, so the header's none flag and label list agree.
                oHbWriter.WriteHeader(m_oExercise.AttManager.Count, aiLevels, aeCodingMethods,
                    aanInteractions, bNoneIncluded,
                    BRASATEC.Analysis.CBC.CBCEstimationHelpers.GetExpandedVariableLabels(
                    m_oExerciseAna.AttributeInfo, bIncludeNone, false).ToArray());

                // -1 for log likelihood tells us we didn't compute an LL value for these utilities, and we are not including the fit column contents.
                oHbWriter.WriteRespondent(1, -1, bNoneIncluded, adUtilities);
            }            
        }

        /// <summary>
        /// strBaseFileName has no extension; ".csv" and "_utility_layout.labels" are appended to it
        /// to get the two files written here.
        /// </summary>
        private void WriteCsvFile(string strBaseFileName, IEnumerable<double> adUtilities)
        {
            ChoiceTaskNoneOption eNoneOption = ChoiceTaskNoneOption.DO_NOT_INCLUDE;

            // The none column is labelled only if estimation of the none was requested and the
            // exercise actually has a none alternative.
            if (m_oExerciseAna.LogitSettings.EstimateNoneIfPresent)
            {
                switch (m_oExercise.NoneOption)
                {
                    case ENoneAlternative.Enum.TRADITIONAL:
                        eNoneOption = ChoiceTaskNoneOption.TRADITIONAL;
                        break;

                    case ENoneAlternative.Enum.DUAL_RESPONSE:
                        eNoneOption = ChoiceTaskNoneOption.DUAL_RESPONSE;
                        break;
                }
            }

            // The file is overwritten (append is false) and written as UTF-8. It holds a header
            // row of "Respondent" plus the variable labels, then one data row for respondent 1.
            using (var oCsvFile = new StreamWriter(strBaseFileName + ".csv", false, Encoding.UTF8))
            {
                var asHeaderFields = new List<string>();
                asHeaderFields.AddRange(new[] { "Respondent" });
                asHeaderFields.AddRange(BRASATEC.Analysis.CBC.CBCEstimationHelpers.GetExpandedVariableLabels(
                    m_oExerciseAna.AttributeInfo, eNoneOption != ChoiceTaskNoneOption.DO_NOT_INCLUDE, false));

                oCsvFile.WriteLine(CSVFile.FormatLine(asHeaderFields, CultureInfo.CurrentCulture, true));

                var asUtilityFields = new List<string>();
                asUtilityFields.AddRange(new[] { "1" });
                // Utilities are formatted in the current culture, so under a culture with a comma
                // decimal separator 0.25 is written as "0,25". The same culture is passed to
                // FormatLine.
                asUtilityFields.AddRange(adUtilities.Select(u => u.ToString(CultureInfo.CurrentCulture)));

                oCsvFile.WriteLine(CSVFile.FormatLine(asUtilityFields, CultureInfo.CurrentCulture, true));
            }

            // The last argument is true only when the none alternative is estimated; eNoneOption
            // can only differ from DO_NOT_INCLUDE when EstimateNoneIfPresent is already true.
            BRASATEC.Analysis.OnlineSimulatorLayoutFile.Create(strBaseFileName + "_utility_layout.labels", 
                "Logit", Path.GetFileNameWithoutExtension(m_oExercise.Name),
                "RespID",
                null, null,
                m_oExerciseAna.AttributeInfo,
                m_oExerciseAna.LogitSettings.EstimateNoneIfPresent && eNoneOption != ChoiceTaskNoneOption.DO_NOT_INCLUDE);
        }

        #endregion

        #region IReportGrid Members

        /// <summary>
        /// Before switching, the pending merges, widths and heights are applied to the sheet being
        /// left, because the buffered indices refer to that sheet. The check skips this when there
        /// is no active sheet yet.
        /// </summary>
        public void AddTab(string strTitle = "")
        {
            if ((object)m_oResults.fpGrid.ActiveSheet != null)
            {
                foreach (int iRow in m_oMergedRows)
                {
                    // The span covers the sheet's column count at the moment it is applied, so a
                    // merged row stretches across every column written on that sheet.
                    m_oResults.fpGrid.ActiveSheet.AddSpanCell(iRow, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);
                }

                foreach (int iCol in m_oAutoWidthColumns.Keys)
                {
                    m_oResults.fpGrid.ActiveSheet.Columns[iCol].Width = m_oAutoWidthColumns[iCol];
                }

                foreach (int iRow in m_oAutoHeightRows.Keys)
                {
                    m_oResults.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];
                }
            }

            // Each new sheet starts as a single cell with calculation and note updates turned off,
            // and becomes the target of all later writes.
            var oTab = new SheetView();
            oTab.SheetName = strTitle;

            oTab.DefaultStyle.VerticalAlignment = CellVerticalAlignment.Center;
            oTab.GrayAreaBackColor = System.Drawing.SystemColors.AppWorkspace;
            oTab.AutoUpdateNotes = false;
            oTab.AutoCalculation = false;
            oTab.Protect = false;
            
            m_oResults.fpGrid.Sheets.Add(oTab);

            m_oResults.fpGrid.ActiveSheet = oTab;

            // Starts at one row and one column; LineFeed and Write grow the sheet as the writing
            // cursor moves.
            m_oResults.fpGrid.ActiveSheet.RowCount = 1;
            m_oResults.fpGrid.ActiveSheet.ColumnCount = 1;

            m_oResults.fpGrid.ActiveSheet.ActiveRowIndex = 0;
            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;

            // We need to reset these after creating a new tab.

            m_oMergedRows.Clear();
            m_oAutoHeightRows.Clear();
            m_oAutoWidthColumns.Clear();
        }

        /// <summary>
        /// Removes every existing sheet and turns cell overflow off while writing; FinishedWriting
        /// turns it back on. With no title the first tab is named "Summary".
        /// </summary>
        public void BeginWriting(bool bAddTab, string strTitle = "")
        {
            m_oResults.fpGrid.AllowCellOverflow = false;

            m_oResults.fpGrid.Sheets.Clear();

            if (bAddTab)
            {
                AddTab(!string.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
            }
        }

        /// <summary>
        /// Removes the sheets only; the pending layout buffers are left as they are.
        /// </summary>
        public void Clear()
        {
            m_oResults.fpGrid.Sheets.Clear();
        }

        /// <summary>
        /// Applies the pending layout to the last sheet, which AddTab never handled because no
        /// later tab followed it, and then selects the first sheet.
        /// </summary>
        public void FinishedWriting()
        {
            foreach (int iRow in m_oMergedRows)
            {
                m_oResults.fpGrid.ActiveSheet.AddSpanCell(iRow, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);
            }

            foreach (int iCol in m_oAutoWidthColumns.Keys)
            {
                m_oResults.fpGrid.ActiveSheet.Columns[iCol].Width = m_oAutoWidthColumns[iCol];
            }

            foreach (int iRow in m_oAutoHeightRows.Keys)
            {
                m_oResults.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];
            }

            m_oResults.fpGrid.AllowCellOverflow = true;

            m_oResults.fpGrid.ActiveSheetIndex = 0;
        }

        /// <summary>
        /// Adds rows and moves the cursor down by the same amount, back to column 0. From row 3
        /// with iNumRows 2, the sheet gains two rows and writing resumes at row 5.
        /// </summary>
        public void LineFeed(int iNumRows = 1)
        {
            m_oResults.fpGrid.ActiveSheet.RowCount += iNumRows;
            m_oResults.fpGrid.ActiveSheet.ActiveRowIndex += iNumRows;
            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
        }

        /// <summary>
        /// Moves one cell right and adds a column only when the cursor is on the last column. With
        /// ColumnCount 1 and ActiveColumnIndex 0, ColumnCount becomes 2 and the index 1, so a write
        /// never runs past the sheet's edge.
        /// </summary>
        public void Write()
        {
            if (m_oResults.fpGrid.ActiveSheet.ColumnCount == m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex + 1)
            {
                m_oResults.fpGrid.ActiveSheet.ColumnCount++;
            }

            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex++;
        }

        /// <summary>
        /// Writes obj into the current cell, applies formatting and any buffered layout flags, then
        /// advances one column through Write(). Consecutive calls therefore fill a row left to
        /// right until LineFeed.
        /// </summary>
        public void Write(Object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.None)
        {
            FarPoint.Win.Spread.Cell oCell = m_oResults.fpGrid.ActiveSheet.ActiveCell;

            oCell.Value = obj;

            // Only boxed doubles get numeric formatting: Precision decimals, a leading zero, no
            // currency symbol and "." as separator. Negatives appear in parentheses, so -0.5 shows
            // as (0.50000).
            if (obj is System.Double)
            {
                var oNumberType = new FarPoint.Win.Spread.CellType.CurrencyCellType();
                oNumberType.DecimalPlaces = Precision;
                oNumberType.LeadingZero = FarPoint.Win.Spread.CellType.LeadingZero.Yes;

                oNumberType.Static = false;
                oNumberType.ReadOnly = false;
                oNumberType.EnableSubEditor = false;
                oNumberType.ShowCurrencySymbol = false;
                oNumberType.SpinButton = false;
                oNumberType.NegativeFormat = FarPoint.Win.Spread.CellType.CurrencyNegativeFormat.Parentheses;
                oNumberType.DecimalSeparator = ".";

                oCell.CellType = oNumberType;
            }

            int iActiveRow = m_oResults.fpGrid.ActiveSheet.ActiveRowIndex;
            int iActiveColumn = m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex;

            switch (alignment)
            {
                case StringAlignment.Near:
                    oCell.HorizontalAlignment = FarPoint.Win.Spread.CellHorizontalAlignment.Left;
                    break;
                case StringAlignment.Center:
                    oCell.HorizontalAlignment = FarPoint.Win.Spread.CellHorizontalAlignment.Center;
                    break;
                case StringAlignment.Far:
                    oCell.HorizontalAlignment = FarPoint.Win.Spread.CellHorizontalAlignment.Right;
                    break;
            }

            // A new Font is built for every cell from the grid's font family and size, so the
            // style never carries over from one cell to the next.
            oCell.Font = new Font(m_oResults.fpGrid.Font, fstyle);

            if (cstyle.HasFlag(ReportGridCellStyles.Merge))
            {
                m_oMergedRows.Add(iActiveRow);
            }

            // Keeps the largest preferred width per column across all AutoWidth writes on this
            // sheet. Widths 40, 65 and 50 in one column leave 65.
            if (cstyle.HasFlag(ReportGridCellStyles.AutoWidth))
            {
                Size oSize = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iActiveRow, iActiveColumn);

                if (m_oAutoWidthColumns.ContainsKey(iActiveColumn))
                {
                    m_oAutoWidthColumns[iActiveColumn] = Math.Max(m_oAutoWidthColumns[iActiveColumn], oSize.Width);
                }
                else
                {
                    m_oAutoWidthColumns[iActiveColumn] = oSize.Width;
                }
            }

            // Same running maximum as the widths, but per row and using the preferred height.
            if (cstyle.HasFlag(ReportGridCellStyles.AutoHeight))
            {
                Size oSize = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iActiveRow, iActiveColumn);


                if (m_oAutoHeightRows.ContainsKey(iActiveRow))
                {
                    m_oAutoHeightRows[iActiveRow] = Math.Max(m_oAutoHeightRows[iActiveRow], oSize.Height);
                }
                else
                {
                    m_oAutoHeightRows[iActiveRow] = oSize.Height;
                }
            }

            // A one-pixel black line border is set only when at least one of the two border flags
            // is present; otherwise the cell keeps its existing border.
            if (cstyle.HasFlag(ReportGridCellStyles.TopBorder) || cstyle.HasFlag(ReportGridCellStyles.BottomBorder))
            {
                m_oResults.fpGrid.ActiveSheet.ActiveCell.Border = new FarPoint.Win.LineBorder(Color.Black, 1, false, false,
                    cstyle.HasFlag(ReportGridCellStyles.TopBorder),
                    cstyle.HasFlag(ReportGridCellStyles.BottomBorder));
            }

            Write();
        }

        #endregion

        /// <summary>
        /// Number of decimal places used for every double written to the report.
        /// </summary>
        public int Precision
        {
            get { return 5; }
        }
    }
}
