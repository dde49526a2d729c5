/*
 * Runs a MaxDiff hierarchical Bayes scoring analysis from start to finish and presents the
 * results. ComputeClicked gathers and codes respondents, shows a build report the user may cancel,
 * and estimates utilities through MaxDiffHB. It then paints a multi-sheet FarPoint grid of
 * per-respondent scores and summary tables and exports that grid as CSV, XLSX and XLS. The class
 * also acts as the IHBSettings source the estimator reads its parameters from, and as the
 * IReportGrid the build coder writes its report into through a row/column cursor. Anchored mode is
 * fixed once per run and adds an anchor column, an extra interval-scale sheet and a different
 * rescaling.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using BRASATEC.Analysis;
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.Data;
using BRASATEC.Data.HB;
using BuildRespondent = BRASATEC.Data.Conjoint.BuildRespondent;
using BRASATEC.ZaldeVia.Data;
using BRASATEC.Application;
using FarPoint.Excel;
using FarPoint.Win.Spread.CellType;
using FarPoint.Win.Spread;
using System.Linq.Expressions;
using System.Drawing;
using FarPoint.Win;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The class is passed as `this` both to the build coder, which writes its report through the
    /// IReportGrid members, and to MaxDiffHB.Estimate, which reads its parameters through the
    /// IHBSettings members.
    /// </summary>
    public class CMaxDiffScoresHB : CMaxDiffAnalysis, IHBSettings, IReportGrid
    {
        /// <summary>
        /// Decimal places for every score and confidence cell; the estimation summary shows two
        /// fewer, which is 3.
        /// </summary>
        private const int NumDecimalPlaces = 5;
        /// <summary>
        /// Dialog that hosts the build report grid; the IReportGrid members write into its
        /// ReportFPGrid, so it must exist before BeginWriting is called.
        /// </summary>
        private BuildReport m_oBuildReport;
        /// <summary>
        /// Rows of the active report sheet that Write flagged with MergeRow; they are spanned
        /// across the full column count when the tab is finished.
        /// </summary>
        private readonly List<int> m_oMergedRows;
        /// <summary>
        /// Maps a report column index to the widest preferred cell width seen in it so far; the
        /// widths are applied when the tab is finished.
        /// </summary>
        private readonly Dictionary<int, int> m_oAutoWidthColumns;
        /// <summary>
        /// Maps a report row index to the tallest preferred cell height seen in it so far; the
        /// heights are applied when the tab is finished.
        /// </summary>
        private readonly Dictionary<int, int> m_oAutoHeightRows;
        /// <summary>
        /// True when indirect scaling is on in both the exercise and the analysis, or when direct
        /// logic is used; it adds an "Anchor" item to every score table and a Zero-Anchored
        /// Interval Scale sheet.
        /// </summary>
        private bool m_bAnchored;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CMaxDiffScoresHB()
        {
            // The three report-grid collections are created once here and cleared per tab by
            // AddTab, so they are never null.
            m_oMergedRows = new List<int>();
            m_oAutoHeightRows = new Dictionary<int, int>();
            m_oAutoWidthColumns = new Dictionary<int, int>();
        }

        /// <summary>
        /// Really, really does the analysis.
        /// This method is Web-compatible.
        /// </summary>
        /// <param name="oExercise">Current Exercise.</param>
        /// <param name="oExerciseAna">Current Exercise's settings.</param>
        /// <param name="oAnalysisDlg">Analysis dialog to output progress.</param>
        public override void ComputeClicked(IExercise oExercise,IExerciseAna oExerciseAna,dlgAnalysis oAnalysisDlg)
        {
            // Initialize must run first because every later step reads m_oExercise and
            // m_oExerciseAna, which it sets.
            Initialize(oExercise, oExerciseAna, oAnalysisDlg, EAnalysisSettings.Enum.MAXDIFF_HB);

            // Computed before any painting, since PaintResults, PaintAverageScores and the CSV
            // sheet choice all branch on it.
            m_bAnchored = (m_oExercise.UseIndirectScaling && m_oExerciseAna.UseIndirectInAnalysis) ||
                          m_oExerciseAna.UseDirectLogicInAnalysis;

            // Base name shared by the CSV and the two Excel files; the same three names are passed
            // to CreatePathFolders below.
            string strInitFileName = oExercise.Name + "_scores_hb";

            // select output folder
            string strOutputFolder = CAnalyzer.CreatePathFolders(oExercise.Name,
                                                                 "_scores_hb",
                                                                 oAnalysisDlg,
                                                                 new[]{strInitFileName + ".csv", strInitFileName + "_report.xlsx", strInitFileName + "_report.xls"});

            oAnalysisDlg.ShowStatus = true;
            oAnalysisDlg.Status = "Preparing Respondent ";

            string strExerciseName = m_oExercise.Name;
            int lExerciseId = m_oExercise.ExerciseId;
            long lDesignId = m_oExercise.DesignParams.DesignId;
            int lNumSetsPerRespondent = m_oExercise.DesignParams.NumItemsPerSet;

            // Best responses are kept unless only worst is chosen, and worst unless only best is
            // chosen, so any other setting keeps both.
            bool bIncludeBest = m_oExerciseAna.ResponsesToInclude != EMaxdiffResponses.Enum.WORST_ONLY;
            bool bIncludeWorst = m_oExerciseAna.ResponsesToInclude != EMaxdiffResponses.Enum.BEST_ONLY;

            CPredefinedList oPList;
            IList oList = GetList(out oPList);
            // Total number of sets in the exercise; the settings summary compares the included
            // sets against it, for example "8 / 10".
            int lNumSets = ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).GetNumSetsById(lExerciseId);
            CMaxDiffDesignFile oDesignFile = GetDesignFile(lDesignId);
            string strDesignerId = oDesignFile.DesignId.ToString(CultureInfo.InvariantCulture);
            string strDesignVersion = oDesignFile.DesignerVersion.ToString(CultureInfo.InvariantCulture);

            // The data view is loaded before the anchored scaling / direct logic preparation and
            // before the respondents are built from it.
            RespondentsDataView oDataTable = GetDataTable(EAnalysisSettings.Enum.MAXDIFF_HB, strExerciseName, oList, false);
            PrepDbAnchoredScalingDirectLogic();

            // Filled by GetRespondents with one number per respondent; PaintResults later reads it
            // by row position to label each respondent row.
            var oRespNums = new StringCollection();

            // Created fresh here and filled by GetRespondents with the respondent totals and
            // best/worst counts that the zero check and the data summary read.
            var oSettings = new CMaxDiffSettings(lNumSetsPerRespondent);
            oSettings.IncludeBest = bIncludeBest;
            oSettings.IncludeWorst = bIncludeWorst;

            var lstRespondents = GetRespondents(EAnalysisSettings.Enum.MAXDIFF_HB,
             oList,
             "Preparing Respondent ",
             oDesignFile,
             strDesignVersion,
             strDesignerId,
             strExerciseName,
             oDataTable,
             oRespNums,
             oSettings);
            
            // The status line is hidden before any message box, so a stale "Preparing Respondent"
            // text is not left behind.
            oAnalysisDlg.ShowStatus = false;

            // Stops the run before coding or estimation when nothing survived the filters; this
            // also keeps PaintDataSummary from dividing by a zero total.
            if (oSettings.TotalResps == 0)
            {
                MessageBox.Show(@"No respondents or sets were included.  Please check your Scores settings and/or data file.", @"BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Covariates were requested but none is marked Include; if the user proceeds, the
            // Covariates property yields only "Intercept".
            if (m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType == AlphaMatrixType.Covariates && !m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates.Any(v => v.Include))
            {
                if (MessageBox.Show(@"""Use Covariates"" was checked,  but no variables have been specified.  If you proceed, no Covariates will be used in the estimation.  Are you sure you want to proceed?"
                                    , @"BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    return;
                }
            }

            // The item labels come from the predefined list; their count sizes both the coder and
            // the data provider.
            var labels = oPList.Select(x => x.Label).ToArray();
            var m_oAnchorMethod = GetAnchorMethod();
            var m_oIncludedResponses = GetIncludedResponses();
            // The same anchor method is given to the coder, the data provider and the Constraints
            // property, so the coded tasks, the stored data and the constraint coding agree on
            // whether an anchor item exists.
            var oBuildCoder = Build.Create(labels.Length, m_oAnchorMethod, m_oIncludedResponses);
            var oDataProvider = DataProvider.Create(labels, lNumSetsPerRespondent, m_oAnchorMethod);
            // The respondent writer is scoped by `using`, so it is disposed before the estimator
            // reads the data provider.
            using (var oResponseWriter = oDataProvider.GetRespondentWriter())
            {
                foreach (Respondent oResponse in lstRespondents)
                {
                    BuildRespondent oBuildResp = oBuildCoder.Code(oResponse);
                    // Respondents whose coded task array is null or empty are left out, so they
                    // never reach estimation.
                    if (oBuildResp.Tasks != null && oBuildResp.Tasks.Length != 0)
                    {
                        oResponseWriter.Add(oBuildResp);
                    }
                }
            }

            // build report
            m_oBuildReport = new BuildReport();
            // No tab is added here; the coder's GetBuildReport call writes into the grid through
            // AddTab, Write and LineFeed, and FinishedWriting applies the pending spans and sizes
            // afterwards.
            BeginWriting(false, "Build Report");
            oBuildCoder.GetBuildReport(this, GetDualAnchorText());
            FinishedWriting();
            // Cancelling the build report ends the run before the potentially long estimation
            // starts.
            if (m_oBuildReport.ShowDialog() == DialogResult.Cancel)
            {
                m_oBuildReport.Dispose();
                return;
            }
            m_oBuildReport.Dispose();

            // These locals are outputs of Estimate, filled through ref parameters: the fitted
            // utilities, iteration count, overall fit, speed and any messages.
            IHBUtilities oUtils = null;
            string strMessages = "";
            int iTotalIters = 0;
            double fitOverall = 0.0, iterPerSec = 0.0;

            // A COM utility graph is created and wrapped, then passed to the estimator together
            // with this object as the settings source.
            var utilityGraph = UtilityGraphAdapter.Create((CoUtilGraphLib.IUtilityGraph3)new CoUtilGraphLib.UtilityGraphClass(), null);
            EstimationResult oResult = MaxDiffHB.Estimate(oDataProvider, this, utilityGraph,
                ref oUtils, ref iTotalIters, ref fitOverall, ref iterPerSec, ref strMessages);

            // Only OK produces output and Error throws; any other result leaves the method without
            // a report or files.
            if (oResult == EstimationResult.OK)
            {
                var oResForm = new dlgAnalysisResults();
                oResForm.Text = @"MaxDiff/HB Scores Report";
                oResForm.HelpContextId = "HID_WEB_MaxDiffScores";
                oResForm.OutputFolder = strOutputFolder;

                // The results grid is wrapped by CFarPointSpread; row 0 and column 0 are sized as
                // thin spacers, and the painting code writes from row 1 and column 1 onward.
                var fpResults = new CFarPointSpread { Spread = oResForm.fpGrid };
                fpResults.SetRowHeight(0, 15.25);
                fpResults.SetColWidth(0, 2);

                // Painting must finish before the CSV export, because the export reads its text
                // back from the painted Raw Scores sheet.
                PaintResults(oUtils, m_oExerciseAna, oPList, oRespNums, fpResults, oSettings, lNumSets, iTotalIters, fitOverall, iterPerSec);

                // The index equals the last sheet that PaintResults creates, which is Raw Scores
                // in both modes (3 when anchored, 2 otherwise).
                int skipCount = m_bAnchored ? 3 : 2; // skip probability and interval scores, or just prob
                fpResults.Sheet = skipCount;

                // Writes the Raw Scores sheet as CSV, one line per grid row from row 1 to MaxRows,
                // skipping spacer row 0 and column 0.
                using (var oStream = new StreamWriter(Path.Combine(strOutputFolder, strInitFileName + ".csv")))
                {
                    for (int row = 1; row <= fpResults.MaxRows; row++)
                    {
                        var strLine = "";
                        // strLine starts empty and becomes "," after the first cell, so only cells
                        // after the first are prefixed with a separator.
                        for (int col = 1; col <= fpResults.MaxCols; col++)
                        {
                            string strValue = fpResults.GetText(row, col);
                            // Numeric text is written as is, and anything else, such as labels and
                            // respondent IDs, is formatted as a CSV string.
                            if (GlobalMethods.IsDouble(strValue))
                            {
                                oStream.Write(strLine + strValue);
                            }
                            else
                            {
                                oStream.Write(strLine + GlobalMethods.FormatCsvString(strValue));
                            }
                            strLine = ",";
                        }
                        oStream.WriteLine();
                    }
                }
                // Switching back to the Summary sheet before saving means the results dialog opens
                // on the summary and the workbook is saved as viewed.
                fpResults.Sheet = 0;

                // All sheets are unprotected before both Excel saves.
                for (int sheet = 0; sheet < fpResults.SheetCount; sheet++)
                {
                    oResForm.fpGrid.Sheets[sheet].Protect = false;
                }

                // Both files contain data only, in the same sheet layout as viewed: one in the
                // OOXML (.xlsx) format, the other in the legacy .xls format.
                oResForm.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strInitFileName + "_report.xlsx"), ExcelSaveFlags.DataOnly | ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.UseOOXMLFormat);
                oResForm.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strInitFileName + "_report.xls"), ExcelSaveFlags.DataOnly | ExcelSaveFlags.SaveAsViewed);
                // Modal over the analysis dialog; the form is disposed once the user closes it.
                oResForm.ShowDialog(oAnalysisDlg);
                oResForm.Dispose();
            }
            else if (oResult == EstimationResult.Error)
            {
                // The estimator's accumulated messages become the exception text.
                throw new Exception(strMessages);
            }
        }

        /// <summary>
        /// Clean up object dependecies.
        /// </summary>
        public override void Dispose()
        {
            // The build report is disposed here as well, because Dispose can run after
            // ComputeClicked has stored it in the field.
            m_oAnalysisDlg?.Dispose();
            if (m_oBuildReport != null)
            {
                m_oBuildReport.Dispose();
            }
        }

        /// <summary>
        /// Paints a table of average scores with their confidence bounds in the given grid.
        /// </summary>
        /// <param name="fpResults">Grid to paint the scores to.</param>
        /// <param name="oPList">List to get the labels of the items.</param>
        /// <param name="oAvgScoreCalc">Summary holding averages and confidences.</param>
        /// <param name="bEnforceConfidenceBounds">Whether to clamp confidences to [dMin, dMax].</param>
        /// <param name="dMin">Lower bound for confidences.</param>
        /// <param name="dMax">Upper bound for confidences.</param>
        private void PaintAverageScores(CFarPointSpread fpResults,
                                        CPredefinedList oPList,
                                        ScoresSummary oAvgScoreCalc,
                                        bool bEnforceConfidenceBounds,
                                        double dMin = 0.0, double dMax = 0.0)
        {
            // The table is appended after the current MaxRows, so the header painted just before
            // it stays above the rows.
            int iLabels = oPList.Count;
            // iLabels + 1 rows are reserved: in anchored mode the extra row holds the Anchor,
            // otherwise it is left blank.
            int iRow = fpResults.MaxRows;

            // create a new row for each package
            fpResults.MaxRows = iRow + iLabels + 1;
            // The previous arithmetic-error settings are saved so they can be restored at the end;
            // in between, double.MinValue is the error marker, which is what the Anchor's
            // confidence cells are set to.
            bool bUseDoubleArithError = fpResults.UseDoubleArithmeticError;
            double m_dDoubleArithError = fpResults.DoubleArithmeticError;
            fpResults.UseDoubleArithmeticError = true;
            fpResults.DoubleArithmeticError = double.MinValue;

            // get averages
            double[] arrfpAverages = oAvgScoreCalc.Averages;
            // Confidences holds one row per item, with column 0 as the lower 95% bound and column
            // 1 as the upper one.
            double[,] arrfConfidences = oAvgScoreCalc.Confidences;

            // Clamping edits the array in place and skips entries equal to the double.MinValue
            // marker, so a missing bound is not pulled up to dMin; with bounds [0, 100], -3.2
            // becomes 0 and 104.7 becomes 100.
            if (bEnforceConfidenceBounds)
            {
                for (int iPack = 0; iPack < iLabels; iPack++)
                {
                    // The lower and upper bounds are clamped independently and in the same way.
                    if (arrfConfidences[iPack, 0] != double.MinValue)
                    {
                        if (arrfConfidences[iPack, 0] < dMin)
                        {
                            arrfConfidences[iPack, 0] = dMin;
                        }
                        if (arrfConfidences[iPack, 0] > dMax)
                        {
                            arrfConfidences[iPack, 0] = dMax;
                        }
                    }
                    if (arrfConfidences[iPack, 1] != double.MinValue)
                    {
                        if (arrfConfidences[iPack, 1] < dMin)
                        {
                            arrfConfidences[iPack, 1] = dMin;
                        }
                        if (arrfConfidences[iPack, 1] > dMax)
                        {
                            arrfConfidences[iPack, 1] = dMax;
                        }
                    }

                }
            }

            // Anchored runs one extra pass, so with 5 labels iPack goes 0..5 and the sixth row is
            // the Anchor; unanchored it goes 0..4.
            for (int iPack = 0; iPack <= iLabels - (m_bAnchored ? 0 : 1); iPack++)
            {
                iRow++;
                // Only the last pass in anchored mode is labelled "Anchor"; every other row takes
                // the item label at the same index.
                fpResults.SetText(iRow, 1, (iPack == (iLabels - (m_bAnchored ? 0 : 1)) && m_bAnchored) ? "Anchor" : oPList[iPack].Label);
                fpResults.SetLong(iRow, 2, iPack + 1);
                // Column 4 is never written, so it stays empty between Average and the bounds,
                // matching the banner layout.
                fpResults.SetDouble(iRow, 3, arrfpAverages[iPack], NumDecimalPlaces);
                if (m_bAnchored)
                {
                    // Inside this branch the condition reduces to iPack == iLabels, the Anchor
                    // row.
                    if (iPack == (iLabels - (m_bAnchored ? 0 : 1)))
                    {
                        // do not put confidence intervals on anchored values
                        fpResults.SetDouble(iRow, 5, double.MinValue, NumDecimalPlaces);
                        fpResults.SetDouble(iRow, 6, double.MinValue, NumDecimalPlaces);
                        continue;
                    }
                }
                // Columns 5 and 6 hold the lower and upper bounds, matching the "95% Lower" and
                // "95% Upper" banners.
                fpResults.SetDouble(iRow, 5, arrfConfidences[iPack, 0], NumDecimalPlaces);
                fpResults.SetDouble(iRow, 6, arrfConfidences[iPack, 1], NumDecimalPlaces);
            }

            // The saved settings are restored so later tables format their numbers as before.
            fpResults.UseDoubleArithmeticError = bUseDoubleArithError;
            fpResults.DoubleArithmeticError = m_dDoubleArithError;
        }

        /// <summary>
        /// Paints average score headers in the grid.
        /// </summary>
        private void PaintAverageScoresHeader(CFarPointSpread fpResults, string strHeader)
        {
            // The header takes two new rows: a title spanning columns 1 to 6, then the column
            // banner row.
            int iRow = fpResults.MaxRows;

            fpResults.MaxRows = iRow + 2;
            iRow++;

            // The span covers the six columns the summary sheet is sized to.
            fpResults.SetHeader(iRow, 1, strHeader);
            fpResults.AddCellSpan(iRow, 1, 1, 6);
            iRow++;

            // No banner is set in column 4, which PaintAverageScores also leaves empty.
            fpResults.SetBanner(iRow, 1, "Label");
            fpResults.SetBanner(iRow, 2, "Item Number");
            fpResults.SetBanner(iRow, 3, "Average");
            fpResults.SetBanner(iRow, 5, "95% Lower");
            fpResults.SetBanner(iRow, 6, "95% Upper");
        }

        /// <summary>
        /// Paints the data summary in fgGrid.
        /// </summary>
        /// <param name="fpResults">FarPoint grid</param>
        /// <param name="oSettings">Counts of respondents, choices and responses by position.</param>
        internal static void PaintDataSummary(CFarPointSpread fpResults,
                                      CMaxDiffSettings oSettings)
        {
            // Rows are added only for the response types that were included, so a best-only run
            // shows no worst rows.
            bool bIncludeWorst = oSettings.IncludeWorst;
            bool bIncludeBest = oSettings.IncludeBest;
            // Each row is added by raising MaxRows by one before writing it, so the table always
            // follows whatever was painted before.
            int iRow = fpResults.MaxRows;

            // make some room
            fpResults.MaxRows = iRow + 2;
            iRow++;

            // The title spans the six summary columns.
            fpResults.SetHeader(iRow, 1, "Data Summary");
            fpResults.AddCellSpan(iRow, 1, 1, 6);
            iRow++;

            // TotalResps is placed in column 2, left aligned.
            fpResults.SetText(iRow, 1, "Total Respondents");
            fpResults.SetLongLeft(iRow, 2, oSettings.TotalResps);

            // The totals rows for Best and Worst come first, then the averages, each guarded by
            // the same include flags.
            if (bIncludeBest)
            {
                fpResults.MaxRows = iRow + 1;
                iRow++;

                fpResults.SetText(iRow, 1, "Total 'Best' Choices");
                fpResults.SetLongLeft(iRow, 2, oSettings.TotalBestSets);
            }

            if (bIncludeWorst)
            {
                fpResults.MaxRows = iRow + 1;
                iRow++;

                fpResults.SetText(iRow, 1, "Total 'Worst' Choices");
                fpResults.SetLongLeft(iRow, 2, oSettings.TotalWorstSets);
            }

            // The average is the choice total divided by the respondent total in double
            // arithmetic; for example, 240 best choices over 20 respondents gives 12.00.
            if (bIncludeBest)
            {
                fpResults.MaxRows = iRow + 1;
                iRow++;

                fpResults.SetText(iRow, 1, "Average 'Best' Choices per Respondent");
                // ComputeClicked returns before painting when TotalResps is 0, so this division
                // always has a non-zero divisor on that path.
                fpResults.SetDoubleLeft(iRow, 2, (oSettings.TotalBestSets / (double)oSettings.TotalResps), 2);
            }

            if (bIncludeWorst)
            {
                fpResults.MaxRows = iRow + 1;
                iRow++;

                fpResults.SetText(iRow, 1, "Average 'Worst' Choices per Respondent");
                fpResults.SetDoubleLeft(iRow, 2, (oSettings.TotalWorstSets / (double)oSettings.TotalResps), 2);
            }


            // Two rows are added so a blank row separates the position table from the rows above
            // it.
            if (bIncludeBest)
            {
                fpResults.MaxRows = iRow + 2;
                iRow++;
                iRow++;

                fpResults.SetText(iRow, 1, "'Best' Responses by Position");

                // One row per position within a set, numbered from 1.
                for (int lCounter = 0; lCounter < oSettings.NumItemsPerSet; lCounter++)
                {
                    fpResults.MaxRows = iRow + 1;
                    iRow++;
                    fpResults.SetLong(iRow, 1, lCounter + 1);
                    // Share of best choices made at this position; for example, 60 of 240 gives
                    // 0.25, shown as a percent with 2 decimals.
                    double dValue = oSettings.BestByPos[lCounter] / (double)oSettings.TotalBestSets;
                    fpResults.SetPercent(iRow, 2, dValue, 2);
                }
            }

            // Mirrors the best-position table, using the worst counts and total.
            if (bIncludeWorst)
            {
                fpResults.MaxRows = iRow + 2;
                iRow++;
                iRow++;

                fpResults.SetText(iRow, 1, "'Worst' Responses by Position");

                for (int lCounter = 0; lCounter < oSettings.NumItemsPerSet; lCounter++)
                {
                    fpResults.MaxRows = iRow + 1;
                    iRow++;
                    fpResults.SetLong(iRow, 1, lCounter + 1);
                    double dValue = oSettings.WorstByPos[lCounter] / (double)oSettings.TotalWorstSets;
                    fpResults.SetPercent(iRow, 2, dValue, 2);
                }
            }
        }

        /// <summary>
        /// Paints the individual scores of each respondent and the summary tables in the grid.
        /// </summary>
        private void PaintResults(IHBUtilities oUtils, CMaxDiffExerciseAna oExerciseAna,
                                  CPredefinedList oPList,
                                  StringCollection colRespNums, CFarPointSpread fpResults,
                                  CMaxDiffSettings oSettings,
                                  int lNumSets,
                                  int iTotalIters, double dFitOverall, double dItersPerSec)
        {
            // Index of the last score sheet, which is Raw Scores: 3 when anchored (sheets 1
            // Probability, 2 Interval, 3 Raw) and 2 otherwise (1 Rescaled, 2 Raw).
            int sheets = m_bAnchored ? 3 : 2;
            // One more sheet than the score sheets, for the Summary on sheet 0.
            int totalSheets = m_bAnchored ? 4 : 3;
            int iRow = 0;
            int iCol;
            double width;
            string strText;
            double dVal = 0.0;
            int iLabels = oPList.Count;

            // Setting SheetCount creates all sheets up front, because the respondent loop switches
            // among them for every row.
            fpResults.SheetCount = totalSheets;
            fpResults.Protect = false;

            // Both summaries get an extra slot for the Anchor when anchored, matching the extra
            // score that the rescalers and the zero-appending produce.
            ScoresSummary oRawScoreCalc = ScoresSummary.Create(m_bAnchored ? iLabels + 1 : iLabels);
            ScoresSummary oProbScoreCalc = ScoresSummary.Create(m_bAnchored ? iLabels + 1 : iLabels);

            // First pass: name each score sheet and paint its header row; respondents are filled
            // in a second pass.
            for (int iSheet = 1; iSheet <= sheets; iSheet++)
            {
                fpResults.Sheet = iSheet;
                if (iSheet == 1)
                {
                    // Sheet 1 is named Probability Scale when anchored and Rescaled Scores
                    // otherwise; when anchored, sheet 2 is the interval sheet and sheet 3 is Raw
                    // Scores.
                    fpResults.SheetName = m_bAnchored ? "Probability Scale" : "Rescaled Scores";
                }
                else if (iSheet == sheets)
                {
                    fpResults.SheetName = "Raw Scores";
                }
                else if (iSheet == 2)
                {
                    fpResults.SheetName = "Zero-Anchored Interval Scale";
                }

                // One header row plus one row per respondent number; columns are the ID, the fit
                // statistic and one per item, with the Anchor column added below.
                fpResults.MaxRows = colRespNums.Count + 1;
                fpResults.MaxCols = iLabels + 2;

                fpResults.SetRowHeight(0, 15.25);
                fpResults.SetColWidth(0, 2);
                fpResults.ClearHeaders();
                // The ID and fit columns and the header row are frozen so they stay visible while
                // scrolling.
                fpResults.ColsFrozen = 2;
                fpResults.RowsFrozen = 1;

                iRow = 0;
                iCol = 0;

                // The ID column header is the numbering method's description, or the variable name
                // when the numbering is OTHER.
                strText = (oExerciseAna.RespNumbering != ERespondentNumbering.Enum.OTHER) ?
                          EnumerationExtensions.ToDescription<ERespondentNumbering.Enum>(oExerciseAna.RespNumbering) :
                          oExerciseAna.RespNumVar;
                // The header goes in row 1, and iRow ends this pass at 1, which the respondent
                // loop relies on.
                iRow++;
                iCol++;
                fpResults.SetText(iRow, iCol, strText);

                iCol++;
                fpResults.SetText(iRow, iCol, @"Fit Statistic");

                // Item labels start in column 3, after the ID and the fit statistic.
                for (int lCounter = 0; lCounter < iLabels; lCounter++)
                {
                    iCol++;
                    fpResults.SetText(iRow, iCol, oPList[lCounter].Label);
                }
                // MaxCols grows by one here so the Anchor header fits, since it was sized to
                // iLabels + 2.
                if (m_bAnchored)
                {
                    iCol++;
                    fpResults.MaxCols++;
                    fpResults.SetText(iRow, iCol, "Anchor");
                }
            }

            // Second pass: each respondent fills one row on every score sheet, and the summaries
            // collect its scores for the averages table.
            for (int iResp = 0; iResp < oUtils.RespondentCount; iResp++)
            {
                // The ID column gets width 135, and the fit and score columns later get 90.
                width = 135;
                iCol = 1;
                iRow++;

                // iRow starts at 2 for the first respondent, so iRow - 2 equals iResp and picks
                // the matching entry from colRespNums.
                fpResults.Sheet = sheets;
                // set respondent #
                fpResults.SetText(iRow, iCol, colRespNums[iRow - 2]);
                fpResults.SetColWidth(iCol, width);

                fpResults.Sheet = 1;
                // set respondent #
                fpResults.SetText(iRow, iCol, colRespNums[iRow - 2]);
                fpResults.SetColWidth(iCol, width);

                if (m_bAnchored)
                {
                    fpResults.Sheet = 2;
                    // set respondent #
                    fpResults.SetText(iRow, iCol, colRespNums[iRow - 2]);
                    fpResults.SetColWidth(iCol, width);
                }

                // get utilities
                double[] arrfValues = null;
                // Fetches the respondent's fit statistic into dVal and its raw utilities into
                // arrfValues.
                oUtils.GetUtilities(iResp, ref dVal, ref arrfValues);
                var surrogateList = arrfValues.ToList();

                // When anchored, a 0.0 is appended for the Anchor, so the Raw Scores sheet shows
                // raw utilities relative to it; otherwise the raw utilities are zero-centered
                // before display.
                if (m_bAnchored)
                {
                    surrogateList.Add(0.0);
                }
                else
                {
                    surrogateList = ScoreRescaler.ToZeroCenteredScores(surrogateList, true).ToList();
                }


                // set resp fit statistic
                width = 90;
                // The fit statistic goes in column 2 on every score sheet.
                iCol++;

                fpResults.Sheet = sheets;
                fpResults.SetDouble(iRow, iCol, dVal, NumDecimalPlaces);
                fpResults.SetColWidth(iCol, width);

                fpResults.Sheet = 1;
                fpResults.SetDouble(iRow, iCol, dVal, NumDecimalPlaces);
                fpResults.SetColWidth(iCol, width);

                if (m_bAnchored)
                {
                    fpResults.Sheet = 2;
                    fpResults.SetDouble(iRow, iCol, dVal, NumDecimalPlaces);
                    fpResults.SetColWidth(iCol, width);
                }

                // set raw scores
                fpResults.Sheet = sheets;
                // Column counters restart at 2 so the first score lands in column 3, under the
                // first item label.
                iCol = 2;
                foreach (double d in surrogateList)
                {
                    iCol++;
                    fpResults.SetDouble(iRow, iCol, d, NumDecimalPlaces);
                    fpResults.SetColWidth(iCol, width);
                }

                // set prob scores
                List<double> probabilityScaledScores = m_bAnchored
                                                       ? AnchoredScoreRescaler.ToProbabilityScaledScores(arrfValues, m_oExercise.DesignParams.NumItemsPerSet, true).ToList()
                                                       : ScoreRescaler.ToProbabilityScaledScores(arrfValues, m_oExercise.DesignParams.NumItemsPerSet, true).ToList();
                // Probability-scaled scores from the anchored or the plain rescaler feed the
                // averages of the first summary table.
                oProbScoreCalc.AddScores(probabilityScaledScores);
                fpResults.Sheet = 1;
                iCol = 2;
                foreach (double dProb in probabilityScaledScores)
                {
                    iCol++;
                    fpResults.SetDouble(iRow, iCol, dProb, NumDecimalPlaces);
                    fpResults.SetColWidth(iCol, width);
                }

                if (m_bAnchored)
                {
                    // set interval scores
                    List<double> intervalScaledScores = AnchoredScoreRescaler.ToAnchoredIntervalScores(arrfValues, true).ToList();
                    // Despite its name, oRawScoreCalc collects the anchored interval scores, which
                    // feed the second summary table.
                    oRawScoreCalc.AddScores(intervalScaledScores);
                    fpResults.Sheet = 2;
                    iCol = 2;
                    foreach (double dInt in intervalScaledScores)
                    {
                        iCol++;
                        fpResults.SetDouble(iRow, iCol, dInt, NumDecimalPlaces);
                        fpResults.SetColWidth(iCol, width);
                    }
                }
            }

            // The summary sheet is rebuilt from zero rows and six columns, and each table grows
            // MaxRows as it paints.
            fpResults.Sheet = 0;
            fpResults.SheetName = "Summary";
            fpResults.MaxRows = 0;
            fpResults.MaxCols = 6;

            // set column formats
            width = 100;
            // Row 0 and column 0 are the same thin spacers as on the score sheets; column 1 is
            // widened for the labels.
            fpResults.SetRowHeight(0, 15.25);
            fpResults.SetColWidth(0, 2);
            fpResults.SetColWidth(1, 240);
            fpResults.SetColWidth(2, width);
            fpResults.SetColWidth(3, width);
            fpResults.SetColWidth(4, width);
            fpResults.SetColWidth(5, width);
            fpResults.SetColWidth(6, width);
            
            // paint first table of average scores
            iRow = 0;
            // The title states the scaling used by the first table.
            strText = (m_bAnchored? 
                   "Probability Scale (Anchor = 100)" :
                   "Rescaled Scores (0 to 100 scaling)");
                    
            PaintAverageScoresHeader(fpResults, strText);
            // Anchored probability scores are not clamped, while unanchored rescaled scores have
            // their confidence bounds clamped to [0, 100].
            if (m_bAnchored)
            {
                PaintAverageScores(fpResults, oPList, oProbScoreCalc, false);
            }
            else
            {
                // enforce bounds
                PaintAverageScores(fpResults, oPList, oProbScoreCalc, true, 0.0, 100.0);
            }
           

            // Raising MaxRows by one before each table leaves a blank separator row.
            if (m_bAnchored)
            {
                // anchored requires a second table of interval average scores
                fpResults.MaxRows++;
                // The interval table is painted from the interval summary, without clamping.
                iRow++;
                strText = "Zero-Anchored Interval Scale";
                PaintAverageScoresHeader(fpResults, strText);
                PaintAverageScores(fpResults, oPList, oRawScoreCalc, false);
            

            }

            // paint data summary table
            fpResults.MaxRows++;
            iRow++;
            // Data, settings and estimation summaries follow in this order, each appending after
            // the current MaxRows.
            PaintDataSummary(fpResults, oSettings);

            // paint settings summary table
            fpResults.MaxRows++;
            iRow++;
            // The settings table appears only when at least one setting differs from its default.
            PaintSettingsSummary(fpResults, oExerciseAna, lNumSets);

            // paint estimation summary
            fpResults.MaxRows++;
            iRow++;
            PaintEstimationSummary(fpResults, iTotalIters, dFitOverall, dItersPerSec);

            // Header cells are cleared on the summary sheet as well, as they were on each score
            // sheet.
            fpResults.ClearHeaders();
        }
        
        /// <summary>
        /// Paints the grid header for the estimation summary.
        /// </summary>
        /// <param name="dFitStatistic">Fit statistic - [0,1].</param>
        /// <param name="lTotalIterations">Total iterations.</param>
        private static void PaintEstimationSummary(CFarPointSpread fpResults,
                                                   int lTotalIterations, double dFitStatistic, double dItersPerSec)
        {
            // Each of the four rows is added by moving MaxRows to the next row before writing it.
            int iRow = fpResults.MaxRows + 1;

            fpResults.MaxRows = iRow;
            fpResults.SetHeader(iRow, 1, "Estimation Summary");
            fpResults.AddCellSpan(iRow, 1, 1, 6);

            iRow = fpResults.MaxRows + 1;
            fpResults.MaxRows = iRow;
            fpResults.SetText(iRow, 1, "Total Iterations");
            fpResults.SetLongLeft(iRow, 2, lTotalIterations);

            iRow = fpResults.MaxRows + 1;
            fpResults.MaxRows = iRow;
            fpResults.SetText(iRow, 1, "Fit Statistic (Root Likelihood)");
            // The fit and speed values are shown with NumDecimalPlaces - 2, which is 3 decimals.
            fpResults.SetDoubleLeft(iRow, 2, dFitStatistic, NumDecimalPlaces - 2);

            iRow = fpResults.MaxRows + 1;
            fpResults.MaxRows = iRow;
            fpResults.SetText(iRow, 1, "Iterations per Second");
            fpResults.SetDoubleLeft(iRow, 2, dItersPerSec, NumDecimalPlaces - 2);
        }

        /// <summary>
        /// Paints tables of settings that were changed by user.
        /// </summary>
        private void PaintSettingsSummary(CFarPointSpread fpResults, CMaxDiffExerciseAna oExerciseAna, int lNumSets)
        {
            string strText;

            // build a "default" exercise analysis to compare
            var oDefExAna = new CMaxDiffExerciseAna();

            // A freshly constructed CMaxDiffExerciseAna provides the defaults; only settings that
            // differ from them get a row.
            CMaxDiffScoresSettings oSettings = oExerciseAna.ScoresSettings;
            // Shared through ref with PaintSettingsSummaryText, so the header is painted once,
            // before the first differing setting, and not at all when nothing differs.
            bool bOpenedNewGroup = false;

            // When the numbering is OTHER, the numbering variable is appended in parentheses.
            if (oExerciseAna.RespNumbering != oDefExAna.RespNumbering)
            {
                strText = EnumerationExtensions.ToDescription<ERespondentNumbering.Enum>(oExerciseAna.RespNumbering);
                if (oExerciseAna.RespNumbering == ERespondentNumbering.Enum.OTHER)
                {
                    strText += " (" + oExerciseAna.RespNumVar + ")";
                }
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, "Respondent Numbering"
                                         , strText);
            }

            // Each HB setting below is compared with its default and, when different, shown with
            // its current value.
            if (oSettings.NumBurnInIters != oDefExAna.ScoresSettings.NumBurnInIters)
            {
                strText = "Number of Iterations before using results";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.NumBurnInIters.ToString());
            }

            // Constraints are compared by count only, so a changed list of the same length adds no
            // row.
            if (oSettings.Constraints.Count != oDefExAna.ScoresSettings.Constraints.Count)
            {
                strText = "Number of Constraints";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.Constraints.Count.ToString());
            }

            if (oSettings.NumDraws != oDefExAna.ScoresSettings.NumDraws)
            {
                strText = "Number of Draws to be used for each Respondent";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.NumDraws.ToString());
            }

            if (oSettings.PriorDegreesOfFreedom != oDefExAna.ScoresSettings.PriorDegreesOfFreedom)
            {
                strText = "Prior Degrees of Freedom";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.PriorDegreesOfFreedom.ToString());
            }

            // The prior variance is formatted by ToFloatingPointString with the argument 15.
            if (oSettings.PriorVariance != oDefExAna.ScoresSettings.PriorVariance)
            {
                strText = "Prior Variance";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.PriorVariance.ToFloatingPointString(15));
            }

            if (oSettings.RandomStartingSeed != oDefExAna.ScoresSettings.RandomStartingSeed)
            {
                strText = "Random starting Seed";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oSettings.RandomStartingSeed.ToString());
            }

            // The included sets are compared with the exercise's total set count rather than with
            // a default; for example, "8 / 10".
            if (oExerciseAna.SetsIncluded.Count != lNumSets)
            {
                strText = "Sets to Include";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText,
                                         oExerciseAna.SetsIncluded.Count + " / " + lNumSets);
            }

            // The respondent filter is shown through the filter manager's description.
            if (oExerciseAna.RespFilter != oDefExAna.RespFilter)
            {
                strText = "Respondents to Include";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText
                                         , CFilterManager.GetRespFilterDescription(oExerciseAna.RespFilter));
            }

            if (oExerciseAna.ResponsesToInclude != oDefExAna.ResponsesToInclude)
            {
                strText = "Responses to Include";
                PaintSettingsSummaryText(fpResults, ref bOpenedNewGroup, strText
                                         , EMaxdiffResponses.EnumToString(oExerciseAna.ResponsesToInclude));
            }
        }

        /// <summary>
        /// Paints Settings Summary table's header.  Must be called only once.
        /// </summary>
        private void PaintSettingsSummaryHeader(CFarPointSpread fpResults)
        {
            // The header takes one new row after the current last row, spanning the six summary
            // columns.
            int iRow = fpResults.MaxRows + 1;

            fpResults.MaxRows = iRow;
            fpResults.SetHeader(iRow, 1, "Settings Summary");
            fpResults.AddCellSpan(iRow, 1, 1, 6);
        }

        /// <summary>
        /// Paints strText in spreadsheet cell in a new cell's.  Also, if bShownTitle is
        /// false, it displays a Settings Summary table's header.
        /// </summary>
        private void PaintSettingsSummaryText(CFarPointSpread fpResults, ref bool bShownTitle
                                              , string strText, string strValue)
        {
            // The first call paints the header and flips the shared flag, so later calls only add
            // rows.
            if (!bShownTitle)
            {
                PaintSettingsSummaryHeader(fpResults);
                bShownTitle = true;
            }

            // Each setting gets its own new row after the current last row.
            int iRow = fpResults.MaxRows + 1;

            // expand rows dynamically
            fpResults.MaxRows = iRow;
            fpResults.SetText(iRow, 1, strText);
            fpResults.SetText(iRow, 2, strValue);
            // The value cell is spanned through AddCellSpanMaxCols starting at column 2, so long
            // values are not cut at the narrow column width.
            fpResults.AddCellSpanMaxCols(iRow, 2);
        }

        #region IReportGrid Members

        /// <summary>
        /// Finishes the current tab, if any, by applying its pending merges and sizes, then creates
        /// and activates a new 1x1 sheet with the cursor at (0, 0).
        /// </summary>
        public void AddTab(string strTitle = "")
        {
            SheetView sheet;
            // This guard covers the case of no active sheet yet, for example right after
            // BeginWriting has cleared all sheets.
            if (m_oBuildReport.ReportFPGrid.ActiveSheet != null)
            {
                foreach (int mergedRow in m_oMergedRows)
                {
                    m_oBuildReport.ReportFPGrid.ActiveSheet.AddSpanCell(mergedRow, 0, 1, m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnCount);
                }
                foreach (int autoWidthColumn in m_oAutoWidthColumns.Keys)
                {
                    m_oBuildReport.ReportFPGrid.ActiveSheet.Columns[autoWidthColumn].Width = (float)m_oAutoWidthColumns[autoWidthColumn];
                }
                foreach (int autoHeightRow in m_oAutoHeightRows.Keys)
                {
                    m_oBuildReport.ReportFPGrid.ActiveSheet.Rows[autoHeightRow].Height = (float)m_oAutoHeightRows[autoHeightRow];
                }
            }
            // The new sheet has no auto calculation and no note updates, is unprotected and
            // centres cell text vertically.
            sheet = new SheetView
                       {
                           SheetName = strTitle,
                           DefaultStyle =
                               {
                                   VerticalAlignment = CellVerticalAlignment.Center
                               },
                           GrayAreaBackColor = SystemColors.AppWorkspace,
                           AutoUpdateNotes = false,
                           AutoCalculation = false,
                           Protect = false
                       };
            // The sheet must be added to the grid before it can become the active sheet.
            m_oBuildReport.ReportFPGrid.Sheets.Add(sheet);
            m_oBuildReport.ReportFPGrid.ActiveSheet = sheet;
            m_oBuildReport.ReportFPGrid.ActiveSheet.RowCount = 1;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnCount = 1;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveRowIndex = 0;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveColumnIndex = 0;
            // Pending merges and sizes belong to the previous tab, so they are cleared for the new
            // one.
            m_oMergedRows.Clear();
            m_oAutoHeightRows.Clear();
            m_oAutoWidthColumns.Clear();
        }

        /// <summary>
        /// Starts a report by clearing every sheet; overflow stays off while writing and is turned
        /// back on by FinishedWriting.
        /// </summary>
        public void BeginWriting(bool bAddTab, string strTitle = "")
        {
            // With overflow off, preferred cell sizes measured by Write for auto-fit reflect each
            // cell alone.
            m_oBuildReport.ReportFPGrid.AllowCellOverflow = false;
            m_oBuildReport.ReportFPGrid.Sheets.Clear();
            // A tab is added only when asked; an empty title falls back to "Summary".
            if (bAddTab)
            {
                this.AddTab(!string.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
            }
        }

        /// <summary>
        /// Removes every sheet from the report grid; the pending merge and size collections are
        /// left as they are.
        /// </summary>
        public void Clear()
        {
            m_oBuildReport.ReportFPGrid.Sheets.Clear();
        }

        /// <summary>
        /// Applies pending merges and sizes to the active sheet, which is the last tab written,
        /// then formats sheet 0 for display; it must follow the last Write.
        /// </summary>
        public void FinishedWriting()
        {
            // Each merged row spans from column 0 across the column count the sheet has now, so
            // merges cover every column written.
            foreach (int mergedRow in m_oMergedRows)
            {
                m_oBuildReport.ReportFPGrid.ActiveSheet.AddSpanCell(mergedRow, 0, 1, m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnCount);
            }
            foreach (int autoWidthColumn in m_oAutoWidthColumns.Keys)
            {
                m_oBuildReport.ReportFPGrid.ActiveSheet.Columns[autoWidthColumn].Width = (float)m_oAutoWidthColumns[autoWidthColumn];
            }
            foreach (int autoHeightRow in m_oAutoHeightRows.Keys)
            {
                m_oBuildReport.ReportFPGrid.ActiveSheet.Rows[autoHeightRow].Height = (float)m_oAutoHeightRows[autoHeightRow];
            }
            // Overflow is restored only after the sizes have been applied.
            m_oBuildReport.ReportFPGrid.AllowCellOverflow = true;
            // The first tab is selected, so the following header formatting applies to sheet 0
            // only.
            m_oBuildReport.ReportFPGrid.ActiveSheetIndex = 0;
            // Row and column headers become the same thin blank strips used on the results grid.
            m_oBuildReport.ReportFPGrid.ActiveSheet.RowHeader.Columns[0].Width = (float)2;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnHeader.Rows[0].Height = (float)15.25;
            m_oBuildReport.ReportFPGrid.ActiveSheet.RowHeader.AutoText = HeaderAutoText.Blank;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnHeader.AutoText = HeaderAutoText.Blank;
        }

        /// <summary>
        /// Moves the cursor down by iNumRows, growing the row count to match, and returns it to
        /// column 0.
        /// </summary>
        public void LineFeed(int iNumRows = 1)
        {
            // The row count is raised before the active row moves, so the cursor never points past
            // the sheet.
            m_oBuildReport.ReportFPGrid.ActiveSheet.RowCount += iNumRows;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveRowIndex += iNumRows;
            m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveColumnIndex = 0;
        }

        /// <summary>
        /// Advances the cursor one column and leaves the current cell empty.
        /// </summary>
        public void Write()
        {
            // When the cursor is on the last column, one column is added first; for example, with
            // 3 columns and the cursor at index 2, the count becomes 4 and the cursor moves to 3.
            if (m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnCount == m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveColumnIndex + 1)
            {
                m_oBuildReport.ReportFPGrid.ActiveSheet.ColumnCount++;
            }
            // The cursor moves one column to the right.
            m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveColumnIndex++;
        }

        /// <summary>
        /// Writes obj into the current cell with the given alignment, font style and cell styles,
        /// records any merge or auto-fit request, then advances the cursor.
        /// </summary>
        public void Write(object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = default(ReportGridCellStyles))
        {
            // All formatting below is applied to this active cell before the cursor advances.
            Cell oCell = m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveCell;
            oCell.Value = obj;
            // Only boxed doubles get a numeric cell type; other values keep the default type.
            if (obj is double)
            {
                // Five decimals with no currency symbol, and negatives in parentheses, so -1.5
                // displays as (1.50000).
                var cellType = new CurrencyCellType
                {
                    DecimalPlaces = 5,
                    LeadingZero = LeadingZero.Yes,
                    Static = false,
                    ReadOnly = false,
                    EnableSubEditor = false,
                    ShowCurrencySymbol = false,
                    SpinButton = false,
                    NegativeFormat = CurrencyNegativeFormat.ParenthesisSymbolBefore,
                    DecimalSeparator = "."
                };
                oCell.CellType = cellType;
            }
            int iRow = m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveRowIndex;
            int iColumn = m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveColumnIndex;
            // Near, Center and Far map to left, centre and right; any other value leaves the
            // cell's alignment unchanged.
            switch (alignment)
            {
                case StringAlignment.Near:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Left;
                    break;
                case StringAlignment.Center:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Center;
                    break;
                case StringAlignment.Far:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Right;
                    break;
                default:
                    break;
            }
            // The font family and size come from the grid's font, with only the style changed.
            oCell.Font = new Font(m_oBuildReport.ReportFPGrid.Font, fstyle);
            // The row is only recorded here and merged when the tab is finished; writing a row
            // twice records it twice.
            if (cstyle.HasFlag(ReportGridCellStyles.MergeRow))
            {
                m_oMergedRows.Add(iRow);
            }
            // Keeps the largest preferred width per column; for example, cells measuring 80 and
            // then 120 leave 120, and a later 90 does not shrink it.
            if (cstyle.HasFlag(ReportGridCellStyles.AutoFitWidth))
            {
                // The size is measured after the value and font have been set, so it reflects the
                // rendered content.
                Size size = m_oBuildReport.ReportFPGrid.ActiveSheet.GetPreferredCellSize(iRow, iColumn);
                if (m_oAutoWidthColumns.ContainsKey(iColumn))
                {
                    m_oAutoWidthColumns[iColumn] = Math.Max(m_oAutoWidthColumns[iColumn], size.Width);
                }
                else
                {
                    m_oAutoWidthColumns[iColumn] = size.Width;
                }
            }
            // Row heights keep their maximum in the same way as the column widths.
            if (cstyle.HasFlag(ReportGridCellStyles.AutoFitHeight))
            {
                Size size = m_oBuildReport.ReportFPGrid.ActiveSheet.GetPreferredCellSize(iRow, iColumn);
                if (m_oAutoHeightRows.ContainsKey(iRow))
                {
                    m_oAutoHeightRows[iRow] = Math.Max(m_oAutoHeightRows[iRow], size.Height);
                }
                else
                {
                    m_oAutoHeightRows[iRow] = size.Height;
                }
            }
            // Top and bottom borders are one-pixel black lines; left and right borders are never
            // drawn.
            if (cstyle.HasFlag(ReportGridCellStyles.TopBorder) || cstyle.HasFlag(ReportGridCellStyles.BottomBorder))
            {
                m_oBuildReport.ReportFPGrid.ActiveSheet.ActiveCell.Border = new LineBorder(
                    Color.Black,
                    1,
                    false,
                    false,
                    cstyle.HasFlag(ReportGridCellStyles.TopBorder),
                    cstyle.HasFlag(ReportGridCellStyles.BottomBorder));
            }
            // Every styled write ends by moving the cursor one column right.
            Write();
        }
        #endregion

        #region IHBSettings Members

        /// <summary>
        /// Fixed decimal precision handed to the estimator, matching NumDecimalPlaces.
        /// </summary>
        public int Precision
        {
            get { return 5; }
        }

        /// <summary>
        /// Burn-in iterations and saved draws come straight from the scores settings that the
        /// settings summary also reports.
        /// </summary>
        public int BurnInIterations
        {
            get { return m_oExerciseAna.ScoresSettings.NumBurnInIters; }
        }

        public int NumDrawsToSave
        {
            get { return m_oExerciseAna.ScoresSettings.NumDraws; }
        }

        /// <summary>
        /// SkipDraws and SkipGraph are fixed at 1.
        /// </summary>
        public int SkipDraws
        {
            get { return 1; }
        }

        public int SkipGraph
        {
            get { return 1; }
        }

        /// <summary>
        /// Each user constraint row is a pair whose first entry becomes ItemA and second ItemB; the
        /// pairs are then coded against the item count and the anchor method used elsewhere in the
        /// run.
        /// </summary>
        public int[][] Constraints
        {
            get
            {
                // The constraints are converted to a jagged array, each row read by its first two
                // entries.
                var constraints = m_oExerciseAna.ScoresSettings.Constraints.To2DArray();
                var rawConstraints = new List<Constraint>();

                for (int row = 0; row < constraints.Length; row++)
                {
                    var rawConstraint = new Constraint
                                            {
                                                ItemA = constraints[row][0],
                                                ItemB = constraints[row][1]
                                            };
                    rawConstraints.Add(rawConstraint);
                }

                // The same anchor method as the coder and data provider keeps the constraint
                // indexing consistent with the coded tasks.
                return ConstraintCoder.Code(rawConstraints, m_iNumItems, GetAnchorMethod());          
            }
        }

        public int PriorDegreesOfFreedom
        {
            get { return m_oExerciseAna.ScoresSettings.PriorDegreesOfFreedom; }
        }

        public double PriorVariance
        {
            get { return m_oExerciseAna.ScoresSettings.PriorVariance; }
        }

        /// <summary>
        /// Fixed acceptance-rate target given to the estimator.
        /// </summary>
        public double TargetAcceptance
        {
            get { return 0.30; }
        }

        public int RandomSeed
        {
            get { return m_oExerciseAna.ScoresSettings.RandomStartingSeed; }
        }

        public GraphData GraphData
        {
            get { return GraphData.AverageImportances; }
        }

        /// <summary>
        /// True whenever the alpha matrix type is Covariates, even if no covariate is marked
        /// Include.
        /// </summary>
        public bool UseCovariates
        {
            get { return m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType == AlphaMatrixType.Covariates; }
        }

        /// <summary>
        /// Lists the covariate column names in order: "Intercept" first, then the included
        /// variables.
        /// </summary>
        public string[] Covariates
        {
            get
            {
                // "Intercept" is always present, so the array is never empty.
                var covariates = new List<string> { "Intercept" };
                foreach (CovariateVariableInfo ci in m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates)
                {
                    if (ci.Include)
                    {
                        // A binary covariate with k categories gives k - 1 columns and any other
                        // type gives one; for example, "Region" with 3 categories gives "Region
                        // (1)" and "Region (2)".
                        for (int row = 0; row < (ci.Type == CovariateType.Binary ? ci.NumCategories - 1 : 1); row++)
                        {
                            covariates.Add(ci.Type == CovariateType.Binary ? string.Format("{0} ({1})", ci.Label, row + 1) : ci.Label);
                        }
                    }
                }
                return covariates.ToArray();
            }
        }
        #endregion
    }
}
