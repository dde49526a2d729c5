/*
 * Runs an aggregate MaxDiff logit estimation for one exercise and shows the results in a
 * spreadsheet dialog that is also saved as Excel files. ComputeClicked gathers design, respondent
 * and settings data, codes each respondent into tasks, writes them to a data provider, and passes
 * this object to Logit.Estimate in place of its settings, progress and report arguments. The grid
 * methods work on a cursor in the active sheet: BeginWriting clears all sheets, Write fills the
 * active cell and moves right, LineFeed moves to column 0 of a later row, and AddTab opens a new
 * sheet. Column spans and fitted sizes are collected per sheet and applied only when AddTab or
 * FinishedWriting closes that sheet. Every grid method reads oResultsDlg, so none can run before
 * ComputeClicked creates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using FarPoint.Excel;

using BRASATEC.Analysis;
using BRASATEC.Analysis.MaxDiff;
using Newtonsoft.Json;

namespace BRASATEC.ZaldeVia
{
	public class CMaxDiffScoresLogit : CMaxDiffAnalysis, IReportGrid, ILogitSettings, ILogitProgress
    {
		/// <summary>
		/// Rows whose first cell must span every column of the active sheet; spans are applied when
		/// the sheet is closed, once its final column count is known.
		/// </summary>
		List<int> m_oMergedRows;
		/// <summary>
		/// Column index mapped to the largest preferred width among FitWidth cells written in that
		/// column on the current sheet.
		/// </summary>
		Dictionary<int, int> m_oAutoWidthColumns;
		/// <summary>
		/// Row index mapped to the largest preferred height among FitHeight cells written in that
		/// row on the current sheet.
		/// </summary>
		Dictionary<int, int> m_oAutoHeightRows;

		const int m_lNumDecimalPlaces = 5;
        /// <summary>
        /// Created in ComputeClicked just before estimation; the grid methods all dereference it.
        /// </summary>
        dlgAnalysisResults oResultsDlg;

		public CMaxDiffScoresLogit()
		{
			m_oMergedRows = new List<int>();
			m_oAutoHeightRows = new Dictionary<int, int>();
			m_oAutoWidthColumns = new Dictionary<int, int>();
		}

		public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
		{
			Initialize(oExercise,oExerciseAna,oAnalysisDlg,EAnalysisSettings.Enum.MAXDIFF_LOGIT);
			// File stem shared by the CSV and both report files; for an exercise named "Brand" the
			// reports become "Brand_scores_logit_report.xlsx" and ".xls".
			string examplesPath = oExercise.Name+"_scores_logit";
			string exerciseFolderPath = CAnalyzer.CreatePathFolders(oExercise.Name,"_scores_logit",oAnalysisDlg,
					examplesPath+".csv",
					examplesPath+"_report.xlsx",
					examplesPath+"_report.xls");
			oAnalysisDlg.ShowStatus = true;
			oAnalysisDlg.Status = "Preparing Respondent ";
			string strExerciseId = ((CMaxDiffExercise)oExercise).Name;

			int lExerciseId = ((CMaxDiffExercise)oExercise).ExerciseId;
			long lDesignId = ((CMaxDiffExercise)oExercise).DesignParams.DesignId;
			int iSetSize = ((CMaxDiffExercise)oExercise).DesignParams.NumItemsPerSet;
            // WORST_ONLY drops best answers and BEST_ONLY drops worst answers; any other setting
            // keeps both.
            bool includeBest = (m_oExerciseAna.ResponsesToInclude != EMaxdiffResponses.Enum.WORST_ONLY);
            bool includeWorst = (m_oExerciseAna.ResponsesToInclude != EMaxdiffResponses.Enum.BEST_ONLY);

            CPredefinedList oDesignList;
            IList oDesignItems = GetList(out oDesignList);

			((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).GetNumSetsById(lExerciseId);
            CMaxDiffDesignFile oMaxDiffDesignFile = GetDesignFile(lDesignId);

			string strDesignId = oMaxDiffDesignFile.DesignId.ToString(CultureInfo.InvariantCulture);
			string sDesignerVersion = oMaxDiffDesignFile.DesignerVersion.ToString(CultureInfo.InvariantCulture);
			ZaldeVia.Data.RespondentsDataView oUnCodedDataTable = GetDataTable(EAnalysisSettings.Enum.MAXDIFF_LOGIT, strExerciseId, oDesignItems, false);
            PrepDbAnchoredScalingDirectLogic();
            StringCollection rejectedRespondentList = new StringCollection();
            var settings = new CMaxDiffSettings(iSetSize)
            {
                IncludeBest = includeBest,
                IncludeWorst = includeWorst,
            };
            List<BRASATEC.Analysis.MaxDiff.Respondent> respondents = GetRespondents(EAnalysisSettings.Enum.MAXDIFF_LOGIT, oDesignItems, "Preparing Respondent ", oMaxDiffDesignFile,
                sDesignerVersion, strDesignId, strExerciseId, oUnCodedDataTable, rejectedRespondentList, settings);
            oAnalysisDlg.ShowStatus = false;

            // With no respondents counted, a warning is shown and nothing is estimated, saved or
            // displayed.
            if (settings.TotalResps == 0)
            {
                MessageBox.Show("No respondents or sets were included.  Please check your Scores settings and/or data file.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Item labels in design-list order; their count is the number of items given to
            // Build.Create.
            var labels = oDesignList.Select(x => x.Label).ToArray();

            AnchorMethod anchorMethod = GetAnchorMethod();
            var includedResponses = GetIncludedResponses();

            var build = Build.Create(labels.Length, anchorMethod, includedResponses);
            var provider = DataProvider.Create(labels, iSetSize, anchorMethod);

            // The writer is disposed at the end of this block, before estimation reads from the
            // same provider.
            using (var writer = provider.GetRespondentWriter())
            {
                foreach (var respondent in respondents)
                {
                    var buildRespondent = build.Code(respondent);

                    // Respondents whose coding yields no tasks are left out of the provider.
                    if (buildRespondent.Tasks == null || buildRespondent.Tasks.Length == 0)
                        continue;

                    writer.Add(buildRespondent);
                }
            }

            // Filled by reference by the estimator.
            double[] beta = null, covar = null;
            double[] anchorValues = null;
            string otmpls = "";

            oResultsDlg = new dlgAnalysisResults();
            oResultsDlg.Text = "MaxDiff/Logit Scores Report";
            oResultsDlg.HelpContextId = "MaxDiff_Aggregate_Logit_Analysis";
            oResultsDlg.OutputFolder = exerciseFolderPath;

            var result = Logit.Estimate(provider, this, this, this, ref beta, ref covar, ref anchorValues, ref otmpls);
            
            // A Stopped result skips export and display.
            if (result != LogitResult.Stopped)
            {
                CFarPointSpread oFarPointSpread = new CFarPointSpread();
                oFarPointSpread.Spread = oResultsDlg.fpGrid;
                oFarPointSpread.Sheet = 0;

                // Every sheet is unprotected before export.
                for (int i = 0; i < oFarPointSpread.SheetCount; i++)
                {
                    oResultsDlg.fpGrid.Sheets[i].Protect = false;
                }

                // save these results to xlsx as well as xls
                oResultsDlg.fpGrid.SaveExcel(System.IO.Path.Combine(exerciseFolderPath, examplesPath + "_report.xlsx"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.NoFormulas);
                // Without the OOXML flag the same grid is written in the legacy .xls format.
                oResultsDlg.fpGrid.SaveExcel(System.IO.Path.Combine(exerciseFolderPath, examplesPath + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);

                // Modal; the dialog is disposed once the user closes it.
                oResultsDlg.ShowDialog(oAnalysisDlg);
                oResultsDlg.Dispose();
            }
        }

        /// <summary>
        /// Releases only the analysis dialog, and does nothing when it is null.
        /// </summary>
        public override void Dispose()
        {
            m_oAnalysisDlg?.Dispose();
        }

        /// <summary>
        /// Closes the current sheet by applying its pending spans, widths and heights, then adds a
        /// new 1×1 sheet, makes it active with the cursor at (0,0), and empties the pending
        /// collections so they collect for the new sheet only.
        /// </summary>
        public void AddTab(string strTitle = "")
        {
            // add span cells here for before they're no longer accessible from the report grid
            if (oResultsDlg.fpGrid.ActiveSheet != null)
            {
                foreach (int row in m_oMergedRows)
                {
                    // Span starts at column 0 and covers the full current width of the sheet.
                    oResultsDlg.fpGrid.ActiveSheet.AddSpanCell(row, 0, 1, oResultsDlg.fpGrid.ActiveSheet.ColumnCount);
                }

                foreach (int col in m_oAutoWidthColumns.Keys)
                {
                    oResultsDlg.fpGrid.ActiveSheet.Columns[col].Width = (float)(m_oAutoWidthColumns[col]);
                }

                foreach (int row in m_oAutoHeightRows.Keys)
                {
                    oResultsDlg.fpGrid.ActiveSheet.Rows[row].Height = (float)(m_oAutoHeightRows[row]);
                }
            }

            SheetView sheetView = new SheetView()
            {
                SheetName = strTitle,
                DefaultStyle = { VerticalAlignment = CellVerticalAlignment.Center },
                GrayAreaBackColor = SystemColors.AppWorkspace,
                AutoUpdateNotes = false,
                AutoCalculation = false,
                Protect = false
            };

            oResultsDlg.fpGrid.Sheets.Add(sheetView);
            oResultsDlg.fpGrid.ActiveSheet = sheetView;
            oResultsDlg.fpGrid.ActiveSheet.RowCount = 1;
            oResultsDlg.fpGrid.ActiveSheet.ColumnCount = 1;
            oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex = 0;
            oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
            // Cleared only after the previous sheet has been finalized; clearing earlier would
            // lose its formatting.
            m_oMergedRows.Clear();
            m_oAutoHeightRows.Clear();
            m_oAutoWidthColumns.Clear();
        }

        /// <summary>
        /// Removes all sheets and turns cell overflow off while writing; with bAddTab it opens the
        /// first sheet, named "Summary" when no title is given.
        /// </summary>
        public void BeginWriting(bool bAddTab, string strTitle = "")
        {
            oResultsDlg.fpGrid.AllowCellOverflow = false;
            oResultsDlg.fpGrid.Sheets.Clear();

            if (bAddTab)
            {
                AddTab(!string.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
            }
        }

        /// <summary>
        /// Removes sheets but leaves the pending span and size collections untouched.
        /// </summary>
        public void Clear()
        {
            oResultsDlg.fpGrid.Sheets.Clear();
        }

        /// <summary>
        /// Applies the pending formatting of the last sheet, which must be active, then sets
        /// headers on every sheet, turns overflow back on and returns to the first sheet.
        /// </summary>
        public void FinishedWriting()
        {
            // This runs before the loop below because that loop changes the active sheet.
            foreach (int row in m_oMergedRows)
            {
                oResultsDlg.fpGrid.ActiveSheet.AddSpanCell(row, 0, 1, oResultsDlg.fpGrid.ActiveSheet.ColumnCount);
            }

            foreach (int col in m_oAutoWidthColumns.Keys)
            {
                oResultsDlg.fpGrid.ActiveSheet.Columns[col].Width = (float)(m_oAutoWidthColumns[col]);
            }

            foreach (int row in m_oAutoHeightRows.Keys)
            {
                oResultsDlg.fpGrid.ActiveSheet.Rows[row].Height = (float)(m_oAutoHeightRows[row]);
            }

            for (int i = 0; i < oResultsDlg.fpGrid.Sheets.Count; i++)
            {
                oResultsDlg.fpGrid.ActiveSheetIndex = i;
                oResultsDlg.fpGrid.ActiveSheet.RowHeaderVisible = oResultsDlg.fpGrid.ActiveSheet.ColumnHeaderVisible = true;
                oResultsDlg.fpGrid.ActiveSheet.RowHeader.AutoText = HeaderAutoText.Blank;
                oResultsDlg.fpGrid.ActiveSheet.ColumnHeader.AutoText = HeaderAutoText.Blank;
                // Row header shrunk to width 2 and its text blanked, so the headers barely show.
                oResultsDlg.fpGrid.ActiveSheet.RowHeader.Columns[0].Width = 2;
                oResultsDlg.fpGrid.ActiveSheet.ColumnHeader.Rows[0].Height = 15.25f;
            }

            oResultsDlg.fpGrid.AllowCellOverflow = true;
            oResultsDlg.fpGrid.ActiveSheetIndex = 0;
        }

        /// <summary>
        /// Grows the sheet by iNumRows and moves the cursor down by the same amount to column 0;
        /// from row 3, LineFeed(2) lands on row 5 with two more rows.
        /// </summary>
        public void LineFeed(int iNumRows = 1)
        {
            oResultsDlg.fpGrid.ActiveSheet.RowCount += iNumRows;
            oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex += iNumRows;
            oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
        }

        /// <summary>
        /// Advances one column, adding a column first when the cursor is on the last one; with
        /// ColumnCount 1 and index 0 the sheet grows to 2 columns and the cursor moves to 1, so the
        /// cursor always sits on an existing column.
        /// </summary>
        public void Write()
        {
            if (oResultsDlg.fpGrid.ActiveSheet.ColumnCount == oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex + 1)
            {
                oResultsDlg.fpGrid.ActiveSheet.ColumnCount += 1;
            }

            oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex += 1;
        }

        /// <summary>
        /// Sets the active cell's value and formatting, records any span or fit request for later,
        /// then advances the cursor via Write().
        /// </summary>
        public void Write(object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.Normal)
        {
            Cell oCell = oResultsDlg.fpGrid.ActiveSheet.ActiveCell;

            oCell.Value = obj;

            // Only a boxed double gets the numeric format; ints and strings keep the default cell
            // type.
            if (obj is double)
            {
                // Numeric display without a currency symbol, five decimals and a point separator,
                // whatever the current culture.
                CurrencyCellType oCurrencyCellType = new CurrencyCellType()
                {
                    DecimalPlaces = m_lNumDecimalPlaces,
                    LeadingZero = LeadingZero.Yes,
                    Static = false,
                    ReadOnly = false,
                    EnableSubEditor = false,
                    ShowCurrencySymbol = false,
                    SpinButton = false,
                    NegativeFormat = CurrencyNegativeFormat.CurrencySymbolBeforeNoSpace,
                    DecimalSeparator = "."
                };

                oCell.CellType = oCurrencyCellType;
            }

            int row = oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex;
            int col = oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex;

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
            }

            // Keeps the grid's font family and size and changes only the style.
            oCell.Font = new Font(oResultsDlg.fpGrid.Font, fstyle);

            if (cstyle.HasFlag(ReportGridCellStyles.SpanColumns))
            {
                m_oMergedRows.Add(row);
            }

            if (cstyle.HasFlag(ReportGridCellStyles.FitWidth))
            {
                // Measured after value and font are set, so the preferred size reflects the
                // written content.
                var size = oResultsDlg.fpGrid.ActiveSheet.GetPreferredCellSize(row, col);
                if (m_oAutoWidthColumns.ContainsKey(col))
                {
                    // Keeps the maximum, so the widest cell in the column decides its final width.
                    m_oAutoWidthColumns[col] = Math.Max(m_oAutoWidthColumns[col], size.Width);
                }
                else
                {
                    m_oAutoWidthColumns[col] = size.Width;
                }
            }
            if (cstyle.HasFlag(ReportGridCellStyles.FitHeight))
            {
                var size = oResultsDlg.fpGrid.ActiveSheet.GetPreferredCellSize(row, col);
                if (m_oAutoHeightRows.ContainsKey(row))
                {
                    m_oAutoHeightRows[row] = Math.Max(m_oAutoHeightRows[row], size.Height);
                }
                else
                {
                    m_oAutoHeightRows[row] = size.Height;
                }
            }

            if (cstyle.HasFlag(ReportGridCellStyles.TopBorder) || cstyle.HasFlag(ReportGridCellStyles.BottomBorder))
            {
                // Left and right sides stay off; top and bottom follow their flags.
                oResultsDlg.fpGrid.ActiveSheet.ActiveCell.Border = new FarPoint.Win.LineBorder(Color.Black, 1, false, false, cstyle.HasFlag(ReportGridCellStyles.TopBorder), cstyle.HasFlag(ReportGridCellStyles.BottomBorder));
            }

            // Moves to the next column so consecutive writes fill a row left to right.
            Write();
        }

        // ILogitSettings
        public int Precision => 5;
        /// <summary>
        /// Read from the exercise's logit settings on every access.
        /// </summary>
        public double StepValue => (double)m_oExerciseAna.LogitSettings.StepValue;
        public int MaxIterations => (int)m_oExerciseAna.LogitSettings.MaxIterations;
        public double ConvergenceLimit => (double)m_oExerciseAna.LogitSettings.ConvergenceLimit;

        /// <summary>
        /// Rebuilt on every read: each row of the stored constraints gives ItemA from its first
        /// entry and ItemB from its second, and the list is coded for the exercise's item count and
        /// current anchor method.
        /// </summary>
        public int[][] Constraints
        {
            get
            {
                var constraintsFromString = m_oExerciseAna.ScoresSettings.Constraints.To2DArray();
                List<BRASATEC.Analysis.MaxDiff.Constraint> constraints = new List<BRASATEC.Analysis.MaxDiff.Constraint>();

                for (int i = 0; i < constraintsFromString.Length; i++)
                {
                    var constraint = new BRASATEC.Analysis.MaxDiff.Constraint();
                    constraint.ItemA = constraintsFromString[i][0];
                    constraint.ItemB = constraintsFromString[i][1];
                    constraints.Add(constraint);
                }

                AnchorMethod method = GetAnchorMethod();

                return ConstraintCoder.Code(constraints, m_iNumItems, method);
            }
        }

        public bool DisplayCovarianceMatrix => m_oExerciseAna.ShowCovarianceMatrix;

        // ILogitProgress
        public void AddMessage(string strText, double dProgress)
        {
            // When called from a worker thread, the call is re-run on the dialog's thread and the
            // current one returns.
            if (m_oAnalysisDlg.InvokeRequired)
            {
                m_oAnalysisDlg.Invoke(new Action(() => AddMessage(strText, dProgress)));
                return;
            }

            // Status reads like "text (42.5%)"; the double is formatted with the current culture.
            m_oAnalysisDlg.Status = strText + " (" + dProgress + "%)";
        }

        public bool CheckForCancel()
        {
            // Never requests cancellation.
            return false;
        }

        /// <summary>
        /// Does nothing, so the status line stays visible after estimation.
        /// </summary>
        public void HideProgress() { }

        /// <summary>
        /// Shows the final report at 100%; bCompleted is not used.
        /// </summary>
        public void SetFinalReport(bool bCompleted, string strReport)
        {
            AddMessage(strReport, 100);
        }

        public void ShowProgress()
        {
            // Same thread marshalling as AddMessage.
            if (m_oAnalysisDlg.InvokeRequired)
            {
                m_oAnalysisDlg.Invoke(new Action(this.ShowProgress));
                return;
            }

            m_oAnalysisDlg.ShowStatus = true;
        }
	}
}
