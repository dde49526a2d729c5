/*
 * Runs a MaxDiff latent class estimation and shows its report in a spreadsheet grid.
 * ComputeClicked loads respondents, codes each one into tasks and writes them through a data
 * provider's writer. It then runs LClass.Estimate inside a cancellable progress form, passing this
 * object, which supplies the ILClassSettings values and receives the report through IReportGrid.
 * Each IReportGrid method checks InvokeRequired and re-invokes itself on the grid's thread,
 * because the estimator runs from the progress form's action. Writing moves a cursor through the
 * active cell, and merges, widths and heights are buffered per sheet and applied when a tab is
 * added or writing finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FarPoint.Excel;
using FarPoint.Win;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using BRASATEC.ZaldeVia.Data;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.Application;
using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
  public class CMaxDiffLatentClass : CMaxDiffAnalysis, IReportGrid, ILClassSettings
  {
    /// <summary>
    /// Row indexes of the active sheet written with the Merged flag; they are spanned across the
    /// sheet's full ColumnCount only when the sheet is closed, because columns can still be added
    /// while writing.
    /// </summary>
    private List<int> m_oMergedRows;
    /// <summary>
    /// Largest preferred width seen so far for each column index of the active sheet; AddTab clears
    /// it along with the other two buffers.
    /// </summary>
    private Dictionary<int, int> m_oAutoWidthColumns;
    /// <summary>
    /// Largest preferred height seen so far for each row index of the active sheet.
    /// </summary>
    private Dictionary<int, int> m_oAutoHeightRows;
    private const int m_lNumDecimalPlaces = 5;
    /// <summary>
    /// Created in ComputeClicked just before estimation; every IReportGrid member dereferences its
    /// fpGrid, so those members work only after this is set.
    /// </summary>
    private dlgAnalysisResults oResultsDlg;
    private TextProgressForm m_oProgressForm;

    public CMaxDiffLatentClass()
    {
      m_oMergedRows = new List<int>();
      m_oAutoHeightRows = new Dictionary<int, int>();
      m_oAutoWidthColumns = new Dictionary<int, int>();
    }

    #region CMaxDiffAnalysis virtuals

    public override void ComputeClicked(IExercise oExercise,
      IExerciseAna oExerciseAna,
      dlgAnalysis oAnalysisDlg)
    {
      // The code below reads m_oExercise, m_oExerciseAna and m_oAnalysisDlg rather than the
      // parameters, so this call comes first.
      this.Initialize(oExercise, oExerciseAna, oAnalysisDlg, EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS);

      string file_name = oExercise.Name + "_scores_lclass";
      // The returned folder is where both Excel reports are saved below, under the same base name.
      string output_folder = CAnalyzer.CreatePathFolders(oExercise.Name, "_scores_lclass", oAnalysisDlg, new[] { file_name + ".csv", file_name + "_report.xlsx", file_name + "_report.xls"});

      oAnalysisDlg.ShowStatus = true;
      oAnalysisDlg.Status = "Preparing Respondent ";

      string strSurveyName = m_oExercise.Name;
      int exerciseID = m_oExercise.ExerciseId;
      long designID = m_oExercise.DesignParams.DesignId;
      int dbNumItemsInSet = m_oExercise.DesignParams.NumItemsPerSet;

      // includeBest is false only for WORST_ONLY and includeWorst only for BEST_ONLY; every other
      // setting keeps both kinds of response.
      bool includeBest = (m_oExerciseAna.ResponsesToInclude == EMaxdiffResponses.Enum.WORST_ONLY) != true;
      bool includeWorst = (m_oExerciseAna.ResponsesToInclude == EMaxdiffResponses.Enum.BEST_ONLY) != true;

      CPredefinedList oList;
      // oList comes back through the out parameter, and its labels later become the item names
      // handed to the coder and data provider.
      IList oItems = GetList(out oList);

      ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).GetNumSetsById(exerciseID);
      var design = GetDesignFile(designID);
      var designId = design.DesignId.ToString(CultureInfo.InvariantCulture);
      var designerVersion = design.DesignerVersion.ToString(CultureInfo.InvariantCulture);

      RespondentsDataView oTable = (RespondentsDataView)GetDataTable(EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS, strSurveyName, oItems, false);
      PrepDbAnchoredScalingDirectLogic();

      StringCollection rejects = new StringCollection();
      var configuration = new CMaxDiffSettings(dbNumItemsInSet) {IncludeBest = includeBest, IncludeWorst = includeWorst};

      // Besides returning the respondents, this fills rejects and the configuration, whose
      // TotalResps is tested right after.
      var respondents = GetRespondents(EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS, oItems, "Preparing Respondent ",
        design, designerVersion, designId, strSurveyName, oTable, rejects, configuration);

      oAnalysisDlg.ShowStatus = false;

      // With no respondents the method stops here, before any estimation or report dialog is
      // created.
      if (configuration.TotalResps == 0)
      {
        MessageBox.Show("No respondents or sets were included.  Please " +
            "check your Scores settings and/or data file.", "BRASATEC Web", MessageBoxButtons.OK,
            MessageBoxIcon.Exclamation);
        return;
      }

      var all_items = oList.Select(x => x.Label).ToArray();
      var anchor = GetAnchorMethod();
      var included = GetIncludedResponses();

      // The coder and the data provider are built from the same item count and anchor method, so
      // coded respondents match what the reader expects.
      var constructer = Build.Create(all_items.Length, anchor, included);
      var reader = DataProvider.Create(all_items, dbNumItemsInSet, anchor);

      // The writer is disposed at the end of this block, so all respondents are written before the
      // estimator reads from the same reader.
      using (var oRespWriter = reader.GetRespondentWriter())
      {
        foreach (var respondent in respondents)
        {
          var new_resp = constructer.Code(respondent);
          // Respondents whose coding yields null or zero tasks are left out of the estimation
          // data.
          if (new_resp.Tasks == null || new_resp.Tasks.Length <= 0)
            continue;

          oRespWriter.Add(new_resp);
        }
      }

      ILClassResults results = null;
      oResultsDlg = new dlgAnalysisResults
      {
          Text = "MaxDiff/Latent Class Scores Report",
          HelpContextId = "MaxDiff_Latent_Class",
          OutputFolder = output_folder
      };

      // The lambda captures and overwrites oRetVal; only a Canceled result skips the export and
      // report below.
      var oRetVal = LClassResult.Success;
      m_oProgressForm = new TextProgressForm
      {
        ProgressBarStyle = ProgressBarStyle.Continuous,
        CancelEnable = true,
        Action = () =>
        {
          m_oProgressForm.SendMessage("Estimating Latent Class Utilities");

          // this is passed twice because the class implements both ILClassSettings and
          // IReportGrid.
          oRetVal = LClass.Estimate(reader, this, m_oProgressForm, this, ref results);
        }
      };

      // ShowDialog blocks until the progress form closes, so oRetVal holds the estimator's result
      // by the next test.
      m_oProgressForm.ShowDialog(m_oAnalysisDlg);
      m_oProgressForm.Dispose();

      // Any result other than Canceled, including unsuccessful ones, still exports and shows
      // whatever the grid holds.
      if (oRetVal != LClassResult.Canceled)
      {
        var sprdWrapper = new CFarPointSpread { Spread = oResultsDlg.fpGrid };

        sprdWrapper.Sheet = 0;
        // Before export, every sheet gets a narrow row header, fixed header height, blank header
        // labels and protection turned off.
        for (int iTabIdx = 0; iTabIdx < sprdWrapper.SheetCount; iTabIdx++)
        {
          sprdWrapper.ActiveSheet = iTabIdx;
          oResultsDlg.fpGrid.ActiveSheet.RowHeader.Columns[0].Width = 2f;
          oResultsDlg.fpGrid.ActiveSheet.ColumnHeader.Rows[0].Height = 15.25f;
          oResultsDlg.fpGrid.ActiveSheet.RowHeader.AutoText = HeaderAutoText.Blank;
          oResultsDlg.fpGrid.ActiveSheet.ColumnHeader.AutoText = HeaderAutoText.Blank;
          oResultsDlg.fpGrid.Sheets[iTabIdx].Protect = false;
        }
        sprdWrapper.ActiveSheet = 0;
        // The same grid is saved twice: once as OOXML .xlsx and once in the older .xls format,
        // both as viewed and without formulas.
        oResultsDlg.fpGrid.SaveExcel(
            Path.Combine(output_folder, file_name + "_report.xlsx"), ExcelSaveFlags.NoFlagsSet | ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);
        oResultsDlg.fpGrid.SaveExcel(
            Path.Combine(output_folder, file_name + "_report.xls"), ExcelSaveFlags.NoFlagsSet | ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);

        oResultsDlg.ShowDialog(oAnalysisDlg);
        oResultsDlg.Dispose();
      }
    }

    public override void Dispose()
    {
      // oResultsDlg is not disposed here; ComputeClicked disposes it after showing the report.
      m_oProgressForm?.Dispose();
      m_oAnalysisDlg?.Dispose();
    }

    #endregion

    #region IReportGrid implementation

    /// <summary>
    /// The buffered merges and sizes belong to the sheet that is still active, so they are applied
    /// to it before the new sheet takes over; when no sheet is active, as right after BeginWriting
    /// clears the grid, that step is skipped.
    /// </summary>
    public void AddTab(string strTitle = "")
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)(() => AddTab(strTitle)));
        return;
      }

      if (oResultsDlg.fpGrid.ActiveSheet != null)
      {
        foreach (int iMergedRow in m_oMergedRows)
        {
          oResultsDlg.fpGrid.ActiveSheet.AddSpanCell(iMergedRow, 0, 1, oResultsDlg.fpGrid.ActiveSheet.ColumnCount);
        }
        foreach (int iColumn in m_oAutoWidthColumns.Keys)
        {
          oResultsDlg.fpGrid.ActiveSheet.Columns[iColumn].Width = m_oAutoWidthColumns[iColumn];
        }
        foreach (int iRow in m_oAutoHeightRows.Keys)
        {
          oResultsDlg.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];
        }
      }

      var worksheet = new SheetView
      {
        SheetName = strTitle,
        DefaultStyle = { VerticalAlignment = CellVerticalAlignment.Center },
        GrayAreaBackColor = SystemColors.AppWorkspace,
        AutoUpdateNotes = false,
        AutoCalculation = false,
        Protect = false
      };

      oResultsDlg.fpGrid.Sheets.Add(worksheet);
      oResultsDlg.fpGrid.ActiveSheet = worksheet;
      // A new sheet starts as a single cell with the cursor at row 0, column 0; LineFeed and Write
      // grow it as content arrives.
      oResultsDlg.fpGrid.ActiveSheet.RowCount = 1;
      oResultsDlg.fpGrid.ActiveSheet.ColumnCount = 1;
      oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex = 0;
      oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex = 0;

      m_oMergedRows.Clear();
      m_oAutoHeightRows.Clear();
      m_oAutoWidthColumns.Clear();

    }

    /// <summary>
    /// Cell overflow stays off while writing and is turned back on in FinishedWriting; all existing
    /// sheets are removed, and an empty title opens a first tab named "Summary".
    /// </summary>
    public void BeginWriting(bool bAddTab, string strTitle = "")
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)(() => BeginWriting(bAddTab, strTitle)));
        return;
      }

      oResultsDlg.fpGrid.AllowCellOverflow = false;
      oResultsDlg.fpGrid.Sheets.Clear();

      if (bAddTab)
      {
        AddTab(!String.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
      }
    }

    public void Clear()
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)Clear);
        return;
      }
      oResultsDlg.fpGrid.Sheets.Clear();
    }

    /// <summary>
    /// Flushes the buffers onto the last active sheet, which AddTab has not handled, blanks every
    /// sheet's header labels, moves the "Summary" sheet to the front, then restores overflow and
    /// selects the first sheet.
    /// </summary>
    public void FinishedWriting()
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)FinishedWriting);
        return;
      }

      foreach (int iMergedRow in m_oMergedRows)
      {
        oResultsDlg.fpGrid.ActiveSheet.AddSpanCell(iMergedRow, 0, 1, oResultsDlg.fpGrid.ActiveSheet.ColumnCount);
      }
      foreach (int iColumn in m_oAutoWidthColumns.Keys)
      {
        oResultsDlg.fpGrid.ActiveSheet.Columns[iColumn].Width = m_oAutoWidthColumns[iColumn];
      }
      foreach (int iRow in m_oAutoHeightRows.Keys)
      {
        oResultsDlg.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];
      }
      for (int i = 0; i < oResultsDlg.fpGrid.Sheets.Count; i++)
      {
        oResultsDlg.fpGrid.ActiveSheetIndex = i;
        oResultsDlg.fpGrid.ActiveSheet.RowHeader.AutoText = HeaderAutoText.Blank;
        oResultsDlg.fpGrid.ActiveSheet.ColumnHeader.AutoText = HeaderAutoText.Blank;
        if (oResultsDlg.fpGrid.ActiveSheet.SheetName == "Summary")
        {
          oResultsDlg.fpGrid.Sheets.Move(i, 0);
        }
      }

      oResultsDlg.fpGrid.AllowCellOverflow = true;
      oResultsDlg.fpGrid.ActiveSheetIndex = 0;
    }

    /// <summary>
    /// Adds rows and moves the cursor down by the same count, back to column 0. For example, with 4
    /// rows and the cursor on row 3, LineFeed(2) gives 6 rows with the cursor on row 5.
    /// </summary>
    public void LineFeed(int iNumRows = 1)
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)(() => LineFeed(iNumRows)));
        return;
      }

      oResultsDlg.fpGrid.ActiveSheet.RowCount += iNumRows;
      oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex += iNumRows;
      oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
    }

    /// <summary>
    /// Advances the cursor one column, adding a column first when the cursor is on the last one.
    /// For example, ColumnCount 3 with the cursor at index 2 becomes 4 columns with the cursor at
    /// 3.
    /// </summary>
    public void Write()
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)Write);
        return;
      }

      if (oResultsDlg.fpGrid.ActiveSheet.ColumnCount == oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex + 1)
      {
        oResultsDlg.fpGrid.ActiveSheet.ColumnCount++;
      }
      oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex++;
    }

    /// <summary>
    /// Fills the active cell, records the cell's layout flags in the buffers, and then advances the
    /// cursor by calling Write().
    /// </summary>
    public void Write(
      object obj,
      StringAlignment alignment = StringAlignment.Near,
      FontStyle fstyle = FontStyle.Regular,
      ReportGridCellStyles cstyle = ReportGridCellStyles.None)
    {
      if (oResultsDlg.fpGrid.InvokeRequired)
      {
        oResultsDlg.fpGrid.Invoke((MethodInvoker)(() => Write(obj, alignment, fstyle, cstyle)));
        return;
      }

      Cell cell = oResultsDlg.fpGrid.ActiveSheet.ActiveCell;
      cell.Value = obj;
      // Doubles get a currency cell type with no symbol, five decimal places and a '.' separator,
      // so they show as plain fixed-point numbers whatever the locale.
      if (obj is double)
      {
        var currencyCellType = new CurrencyCellType
        {
          DecimalPlaces = 5,
          LeadingZero = LeadingZero.Yes,
          Static = false,
          ReadOnly = false,
          EnableSubEditor = false,
          ShowCurrencySymbol = false,
          SpinButton = false,
          NegativeFormat = CurrencyNegativeFormat.MinusCurrencySign,
          DecimalSeparator = "."
        };
        cell.CellType = currencyCellType;
      }
      int iRow = oResultsDlg.fpGrid.ActiveSheet.ActiveRowIndex;
      int iColumn = oResultsDlg.fpGrid.ActiveSheet.ActiveColumnIndex;
      switch (alignment)
      {
        case StringAlignment.Near:
          cell.HorizontalAlignment = CellHorizontalAlignment.Left;
          break;
        case StringAlignment.Center:
          cell.HorizontalAlignment = CellHorizontalAlignment.Center;
          break;
        case StringAlignment.Far:
          cell.HorizontalAlignment = CellHorizontalAlignment.Right;
          break;
      }
      cell.Font = new Font(oResultsDlg.fpGrid.Font, fstyle);

      if (cstyle.HasFlag(ReportGridCellStyles.Merged))
      {
        m_oMergedRows.Add(iRow);
      }

      // Keeps the widest preferred width per column; for example, cells of widths 40 then 25 in
      // one column leave 40, which is applied when the sheet is closed.
      if (cstyle.HasFlag(ReportGridCellStyles.AutoWidth))
      {
        Size s = oResultsDlg.fpGrid.ActiveSheet.GetPreferredCellSize(iRow, iColumn);
        if (m_oAutoWidthColumns.ContainsKey(iColumn))
        {
          m_oAutoWidthColumns[iColumn] = Math.Max(m_oAutoWidthColumns[iColumn], s.Width);
        }
        else
        {
          m_oAutoWidthColumns[iColumn] = s.Width;
        }
      }

      if (cstyle.HasFlag(ReportGridCellStyles.AutoHeight))
      {
        Size s = oResultsDlg.fpGrid.ActiveSheet.GetPreferredCellSize(iRow, iColumn);
        if (m_oAutoHeightRows.ContainsKey(iRow))
        {
          m_oAutoHeightRows[iRow] = Math.Max(m_oAutoHeightRows[iRow], s.Height);
        }
        else
        {
          m_oAutoHeightRows[iRow] = s.Height;
        }
      }

      // One border carries both edges, so a cell flagged TopLine and BottomLine gets lines above
      // and below.
      if (cstyle.HasFlag(ReportGridCellStyles.TopLine) || cstyle.HasFlag(ReportGridCellStyles.BottomLine))
      {
        oResultsDlg.fpGrid.ActiveSheet.ActiveCell.Border = new LineBorder(Color.Black, 1, false, false, cstyle.HasFlag(ReportGridCellStyles.TopLine), cstyle.HasFlag(ReportGridCellStyles.BottomLine));
      }

      Write();
    }

    #endregion

    #region ILClassSettings implementation

    public int Precision
    {
      // Fixed at five, the same count of decimal places that Write gives double cells.
      get { return 5; }
    }

    public int MinGroups
    {
      // These settings getters read m_oExerciseAna on each access instead of caching values.
      get { return m_oExerciseAna.LatentClassSettings.MinGroups; }
    }

    public int MaxGroups
    {
      get { return m_oExerciseAna.LatentClassSettings.MaxGroups; }
    }

    public int NumReplications
    {
      get { return m_oExerciseAna.LatentClassSettings.NumReplications; }
    }

    public int MaxIterations
    {
      get { return m_oExerciseAna.LatentClassSettings.MaxIterations; }
    }

    public double ConvergenceLimit
    {
      get { return m_oExerciseAna.LatentClassSettings.ConvergenceLimit; }
    }

    public int[][] Constraints
    {
      get {
        // Each row of the stored constraints is read as a pair, column 0 as ItemA and column 1 as
        // ItemB, so every row needs at least two entries.
        var constraints = m_oExerciseAna.ScoresSettings.Constraints.To2DArray();
        var cons_list = new List<Constraint>();

        for (var i = 0; i < constraints.Length; i++)
        {
          var new_cons = new Constraint();
          new_cons.ItemA = constraints[i][0];
          new_cons.ItemB = constraints[i][1];

          cons_list.Add(new_cons);
        }

        // The pairs are coded with the item count and the same anchor method used to code
        // respondents.
        return ConstraintCoder.Code(cons_list, m_iNumItems, GetAnchorMethod());
      }
    }

    public bool UseScaleConstraints
    {
      get { return m_oExerciseAna.LatentClassSettings.UseScaleConstraints; }
    }

    public bool ReportStandardErrors
    {
      get { return m_oExerciseAna.LatentClassSettings.ReportStandardErrors; }
    }

    public bool TabulateSolutions
    {
      get { return m_oExerciseAna.LatentClassSettings.TabulateSolutions; }
    }

    public bool DisplayRescaledUtils
    {
      get { return m_oExerciseAna.LatentClassSettings.DisplayRescaledUtils; }
    }

    public int RandomSeed
    {
      get { return m_oExerciseAna.LatentClassSettings.RandomSeed; }
    }

    #endregion
  }
}
