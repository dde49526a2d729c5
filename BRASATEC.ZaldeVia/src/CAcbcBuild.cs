/*
 * Turns ACBC survey responses into estimation input and writes a readable report of the result.
 * The dialog overload of Build loads the respondent table and passes it to the main Build. For
 * each respondent, Build first checks the data, which also maps each attribute to its position
 * among the attributes that respondent saw. It then caches that respondent's designs and converts
 * the BYO, screener and tournament answers into tasks. Each finished respondent goes to one of
 * three places: a .cho export, a build file writer for HB or monotone regression, or the
 * Respondents list for the interaction search. The IReportGrid members write report text cell by
 * cell into the grid of a results dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.ZaldeVia.Data;
using UTF8File;

namespace BRASATEC.ZaldeVia
{
   /// <summary>
   /// Also serves as the IReportGrid target: after a successful HB or monotone regression build,
   /// EndBuild passes this instance to the build file writer's GetReport, and the report lands on
   /// the sheets of m_oResults.
   /// </summary>
   public class CAcbcBuild : IReportGrid
   {
      #region Constants and Fields

      /// <summary>
      /// Index in m_oCachedDesigns of the respondent's BYO design; CacheDesign adds that design
      /// before any other.
      /// </summary>
      private const int ByoDesignId = 0;

      /// <summary>
      /// Maps a row index to the largest preferred cell height among cells written with
      /// AutoHeightRow; the heights are applied when the sheet is flushed by AddTab or
      /// FinishedWriting.
      /// </summary>
      private readonly Dictionary<int, int> m_oAutoHeightRows = new Dictionary<int, int>();

      /// <summary>
      /// Maps a column index to the largest preferred cell width among cells written with
      /// AutoWidthColumn; applied at flush time like the row heights.
      /// </summary>
      private readonly Dictionary<int, int> m_oAutoWidthColumns = new Dictionary<int, int>();

      /// <summary>
      /// Designs for the current respondent only. Entry 0 is the BYO design, followed by each
      /// unpacked design in order. CacheDesign clears and refills the list for each respondent, and
      /// every screener, tournament, calibration and rejected-design pointer is an index into it.
      /// </summary>
      private readonly List<double[]> m_oCachedDesigns;

      /// <summary>
      /// Rows that were written with MergeRow; at flush time each one becomes a single cell
      /// spanning every column of the sheet.
      /// </summary>
      private readonly List<int> m_oMergedRows = new List<int>();

      /// <summary>
      /// Parses JSON arrays from the respondent table: attributes seen, available or seen level
      /// lists, and BYO price adjustments.
      /// </summary>
      private readonly JavaScriptSerializer m_oSerializer = new JavaScriptSerializer();

      /// <summary>
      /// Set by RespHasValidData for each respondent. It is true when the attributes-seen cell has
      /// no surrounding brackets, and it selects how calibration and tournament cells are read.
      /// </summary>
      private bool m_bDataFormatV2;

      /// <summary>
      /// True only for HB or monotone regression builds whose design has calibration concepts; it
      /// controls creation of the calibration file and every ExportCalibs call.
      /// </summary>
      private bool m_bExportCalibs;

      private EAnalysisSettings.Enum m_enumType;

      private int m_iNumVariables;

      /// <summary>
      /// Number of analysis attributes, set in Build before any helper that loops over attributes
      /// runs.
      /// </summary>
      private int m_lNumAtts;

      /// <summary>
      /// Filled by EndBuild from the report of the exporter or writer, not counted by the
      /// respondent loop.
      /// </summary>
      private int m_lNumRespsIncluded;

      private CoUtf8File m_oCalibStream;

      private ACBCBuildFileWriter m_oBuildFileWriter;

      private ChoiceFileExport m_oCoAcbcChoExport;

      /// <summary>
      /// Indices into m_oCachedDesigns of designs rejected by rules; PrepScreener appends each one
      /// as a single-concept screener task answered 0.
      /// </summary>
      private readonly CLongArray m_oDesignsRejectedByRules;

      private CAcbcExercise m_oExercise;

      private CAcbcExerciseAna m_oExerciseAna;

      private CListManager m_oListMgr;

      /// <summary>
      /// For each attribute, its position in the respondent's attributes-seen list, or -1 if
      /// unseen. RespHasValidData rebuilds it, and CacheDesign, PrepRespondent, PrepByo,
      /// ExportCalibs and PrepOverrideMissingToNone read it, so that check must run first for each
      /// respondent.
      /// </summary>
      private readonly CLongArray m_oRespAttIdxs;

      private CAcbcRespRecHelper m_oRespRecHelper;

      private CHBCovariateHelper m_oRespHbHelper;

      /// <summary>
      /// Collects one line per respondent left out, with the reason. Build clears it at the start
      /// and puts its text into the exception it throws when no respondent is accepted.
      /// </summary>
      private readonly StringBuilder m_strBuildReport;

      /// <summary>
      /// Results dialog whose grid sheets receive everything written through the IReportGrid
      /// members.
      /// </summary>
      private readonly dlgAnalysisResults m_oResults;

      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// Only sets up empty containers and the results dialog. The exercise, the list manager and
      /// the writers are bound later by Build.
      /// </summary>
      public CAcbcBuild()
      {
         CalibFile = "";
         BuildFile = "";
         BaseName = "";
         m_oCoAcbcChoExport = null;
         m_strBuildReport = new StringBuilder();
         m_oRespAttIdxs = new CLongArray();
         m_oCachedDesigns = new List<double[]>();
         m_oDesignsRejectedByRules = new CLongArray();
         m_oBuildFileWriter = null;
         m_oCalibStream = null;
         m_oListMgr = null;
         m_oResults = new dlgAnalysisResults();
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Used as the path prefix of the .cho file in CHO mode, and written as the temp-directory
      /// string into the engine settings blob.
      /// </summary>
      public string BaseName { private get; set; }

      public string BuildReport
      {
         get { return m_strBuildReport.ToString(); }
      }

      public int NumRespsIncluded
      {
         get { return m_lNumRespsIncluded; }
      }

      public int NumVariables
      {
         get { return m_iNumVariables; }
      }

      /// <summary>
      /// Valid only after Build has run: it reads through m_oExerciseAna, which stays null until
      /// then.
      /// </summary>
      public int NumCovariates
      {
         get { return m_oExerciseAna.AcbcHbSettings.CovariatesSettings.AlphaMatrixInfo.NumCodedCovariates; }
      }

      /// <summary>
      /// A new temp file for HB and monotone regression, or BaseName plus ".cho" for CHO; Build
      /// leaves it empty for the interaction search.
      /// </summary>
      public string BuildFile { get; private set; }

      /// <summary>
      /// Temp file path, assigned only when calibration export is on; otherwise it stays empty.
      /// </summary>
      public string CalibFile { get; private set; }

      /// <summary>
      /// The interaction search's input, filled by Build for ACBC_INTERACTION_SEARCH: the
      /// respondents, the attribute table (without the analysis's interactions), the omitted-level
      /// options and the summed price attribute (-1 when there is none).
      /// </summary>
      public List<Respondent> Respondents { get; } = new List<Respondent>();

      public AttributeTable SearchAttributeTable { get; private set; }

      public IEnumerable<OmittedLevelOption> SearchOmittedLevels { get; private set; }

      public int SearchSummedAttribute { get; private set; }

      /// <summary>
      /// Number of decimal places Write gives to double cells.
      /// </summary>
      public int Precision
      {
         get { return 5; }
      }

      #endregion

      #region Public Methods and Operators

      /// <summary>
      /// Before switching to the new sheet, applies the pending merges and the sizes gathered for
      /// the current sheet. This order matters because the three collections hold row and column
      /// numbers of the active sheet and are cleared below. The new sheet starts at 1 x 1 with the
      /// cursor at 0,0.
      /// </summary>
      public void AddTab(string strTitle = "")
      {
         if (m_oResults.fpGrid.ActiveSheet != null)
         {
            foreach (int merged_row in m_oMergedRows)
            {
               // The span width is the sheet's column count at flush time, so a merged row covers
               // every column written up to that point.
               m_oResults.fpGrid.ActiveSheet.AddSpanCell(merged_row, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);
            }
            foreach (int col in m_oAutoWidthColumns.Keys)
            {
               m_oResults.fpGrid.ActiveSheet.Columns[col].Width = m_oAutoWidthColumns[col];
            }
            foreach (int row in m_oAutoHeightRows.Keys)
            {
               m_oResults.fpGrid.ActiveSheet.Rows[row].Height = m_oAutoHeightRows[row];
            }
         }

         var newSheetView = new SheetView
                            {
                               SheetName = strTitle,
                               DefaultStyle = {
                                                 VerticalAlignment = CellVerticalAlignment.Center
                                              },
                               GrayAreaBackColor = SystemColors.AppWorkspace,
                               AutoUpdateNotes = false,
                               AutoCalculation = false,
                               Protect = false
                            };
         m_oResults.fpGrid.Sheets.Add(newSheetView);
         m_oResults.fpGrid.ActiveSheet = newSheetView;

         m_oResults.fpGrid.ActiveSheet.RowCount = 1;
         m_oResults.fpGrid.ActiveSheet.ColumnCount = 1;
         m_oResults.fpGrid.ActiveSheet.ActiveRowIndex = 0;
         m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;

         m_oMergedRows.Clear();
         m_oAutoHeightRows.Clear();
         m_oAutoWidthColumns.Clear();
      }

      /// <summary>
      /// The respondent data is fetched before the try, so the status line is not yet shown during
      /// that fetch. The finally hides the status line again even if the build throws.
      /// </summary>
      public void Build(EAnalysisSettings.Enum enumType, IExercise oExercise, IExerciseAna oExerciseAna,
                        CAnalyzer oAnalyzer, dlgAnalysis oAnalysisDlg)
      {
         RespondentsDataView oDt = GetDataTable((CAcbcExerciseAna)oExerciseAna, oAnalysisDlg);

         try
         {
            oAnalysisDlg.ShowStatus = true;
            oAnalysisDlg.Status = "Preparing respondent data...";
            Build(enumType, oExercise, oExerciseAna, oDt, oAnalysisDlg);
         }
         finally
         {
            oAnalysisDlg.ShowStatus = false;
         }
      }

      public void Clear()
      {
         m_oResults.fpGrid.Sheets.Clear();
      }

      /// <summary>
      /// Discards all sheets. Cell overflow stays off while writing and is turned back on by
      /// FinishedWriting; a blank title becomes "Summary".
      /// </summary>
      public void BeginWriting(bool bAddTab, string strTitle = "")
      {
         m_oResults.fpGrid.AllowCellOverflow = false;
         m_oResults.fpGrid.Sheets.Clear();
         if (bAddTab)
         {
            AddTab(!String.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
         }
      }

      /// <summary>
      /// Flushes the last sheet the same way AddTab flushes a sheet it leaves, because AddTab
      /// flushes only the sheet that is active when it is called. Then selects the first sheet.
      /// </summary>
      public void FinishedWriting()
      {
         foreach (int merged_row in m_oMergedRows)
         {
            m_oResults.fpGrid.ActiveSheet.AddSpanCell(merged_row, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);
         }
         foreach (int col in m_oAutoWidthColumns.Keys)
         {
            m_oResults.fpGrid.ActiveSheet.Columns[col].Width = m_oAutoWidthColumns[col];
         }
         foreach (int row in m_oAutoHeightRows.Keys)
         {
            m_oResults.fpGrid.ActiveSheet.Rows[row].Height = m_oAutoHeightRows[row];
         }
         m_oResults.fpGrid.AllowCellOverflow = true;
         m_oResults.fpGrid.ActiveSheetIndex = 0;
      }

      /// <summary>
      /// Adds iNumRows rows and moves the cursor down that far, back to column 0. For example, with
      /// 5 rows and the cursor on row 4, LineFeed(2) gives 7 rows and puts the cursor at row 6,
      /// column 0.
      /// </summary>
      public void LineFeed(int iNumRows = 1)
      {
         m_oResults.fpGrid.ActiveSheet.RowCount += iNumRows;
         m_oResults.fpGrid.ActiveSheet.ActiveRowIndex += iNumRows;
         m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
      }

      /// <summary>
      /// Moves the cursor one cell right, first adding a column when the cursor is in the last one.
      /// For example, with ColumnCount 3 and the cursor at column 2, there are then 4 columns and
      /// the cursor is at column 3.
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
      /// Puts obj in the active cell, styles that cell, records any merge or size requests, and
      /// then moves right through Write().
      /// </summary>
      public void Write(object obj, StringAlignment alignment = StringAlignment.Near,
                        FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.None)
      {
         Cell oCurrentCell = m_oResults.fpGrid.ActiveSheet.ActiveCell;
         oCurrentCell.Value = obj;

         // Only boxed doubles get this numeric cell type: Precision decimal places, no currency
         // symbol, "." as the separator, and parentheses instead of a minus sign. Other values are
         // stored unchanged.
         if (obj is double)
         {
            var dcel = new CurrencyCellType
                       {
                          Static = false,
                          ReadOnly = false,
                          EnableSubEditor = false,
                          ShowCurrencySymbol = false,
                          DecimalPlaces = Precision,
                          SpinButton = false,
                          NegativeFormat = CurrencyNegativeFormat.OptionalParenthesesNoMinusSymbol,
                          DecimalSeparator = ".",
                          LeadingZero = LeadingZero.Yes
                       };
            oCurrentCell.CellType = dcel;
         }
         int iCurRow = m_oResults.fpGrid.ActiveSheet.ActiveRowIndex;
         int iCurCol = m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex;
        
         switch (alignment)
         {
            case StringAlignment.Near:
               oCurrentCell.HorizontalAlignment = CellHorizontalAlignment.Left;
               break;
            case StringAlignment.Center:
               oCurrentCell.HorizontalAlignment = CellHorizontalAlignment.Center;
               break;
            case StringAlignment.Far:
               oCurrentCell.HorizontalAlignment = CellHorizontalAlignment.Right;
               break;
         }
         // Builds the cell font from the grid's own font with the requested style, so only the
         // style changes between cells.
         oCurrentCell.Font = new Font(m_oResults.fpGrid.Font, fstyle);

         if (cstyle.HasFlag(ReportGridCellStyles.MergeRow))
         {
            m_oMergedRows.Add(iCurRow);
         }
         // Keeps the widest preferred width seen for the column; a narrower cell written later
         // never shrinks it.
         if (cstyle.HasFlag(ReportGridCellStyles.AutoWidthColumn))
         {
            Size s = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iCurRow, iCurCol);
            if (m_oAutoWidthColumns.ContainsKey(iCurCol))
            {
               m_oAutoWidthColumns[iCurCol] = Math.Max(m_oAutoWidthColumns[iCurCol], s.Width);
            }
            else
            {
               m_oAutoWidthColumns[iCurCol] = s.Width;
            }
         }
         // Keeps the tallest preferred height seen for the row, the same way widths are kept per
         // column.
         if (cstyle.HasFlag(ReportGridCellStyles.AutoHeightRow))
         {
            Size s = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iCurRow, iCurCol);
            if (m_oAutoHeightRows.ContainsKey(iCurRow))
            {
               m_oAutoHeightRows[iCurRow] = Math.Max(m_oAutoHeightRows[iCurRow], s.Height);
            }
            else
            {
               m_oAutoHeightRows[iCurRow] = s.Height;
            }
         }
         // Only left and right borders can be requested; the top and bottom edges of the border
         // are always off.
         if (cstyle.HasFlag(ReportGridCellStyles.LeftBorder) || cstyle.HasFlag(ReportGridCellStyles.RightBorder))
         {
            m_oResults.fpGrid.ActiveSheet.ActiveCell.Border = new FarPoint.Win.LineBorder(
               Color.Black,
               1,
               false,
               false,
               cstyle.HasFlag(ReportGridCellStyles.LeftBorder),
               cstyle.HasFlag(ReportGridCellStyles.RightBorder));
         }
         Write();
      }

      #endregion

      #region Methods

      /// <summary>
      /// Main build. It binds the exercise objects, checks the settings, builds the shared
      /// attribute table and the writer for the mode, and then converts each respondent. The writer
      /// is always finished in the finally block. It throws if no respondent was accepted.
      /// </summary>
      public void Build(EAnalysisSettings.Enum enumType, IExercise oExercise, IExerciseAna oExerciseAna, RespondentsDataView oData,
                        IReporter oCallback)
      {
         m_oExercise = (CAcbcExercise)oExercise;
         m_oExerciseAna = (CAcbcExerciseAna)oExerciseAna;
         m_oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

         m_oRespRecHelper = new CAcbcRespRecHelper(){ExerciseName = m_oExercise.Name};

         m_enumType = enumType;

         // A piecewise-coded summed price attribute may not be part of any interaction. The scan
         // finds the first such attribute, and then every configured interaction pair is checked
         // against it.
         if (m_oExerciseAna.AttListAnaManager.UseInteractions)
         {
            bool piecewisePriceFound = false;
            int piecewisePriceAttIdx = -1;
            for (int attIdx = 0; !piecewisePriceFound && attIdx < m_oExerciseAna.AttListAnaManager.AttListMemberAna.Count; attIdx++)
            {
               CAttListMemberAna attAna = m_oExerciseAna.AttListAnaManager.AttListMemberAna[attIdx];
               if (m_oExercise.AttributeListManager.Attributes[attIdx].AttributeType == EAttributeType.Enum.SUMMED_PRICE &&
                   attAna.Coding == EUtilityCodingMethod.Enum.PIECEWISE)
               {
                  piecewisePriceFound = true;
                  piecewisePriceAttIdx = attIdx;
               }
            }

            if (piecewisePriceFound)
            {
               m_oExerciseAna.AttListAnaManager.Interactions.InitializeIterator();
               int interAttIdx1 = -1, interAttIdx2 = -1;
               while (m_oExerciseAna.AttListAnaManager.Interactions.GetNext(ref interAttIdx1, ref interAttIdx2))
               {
                  if (interAttIdx1 == piecewisePriceAttIdx || interAttIdx2 == piecewisePriceAttIdx)
                  {
                     throw new Exception("Interactions involving Piecewise Summed Price not allowed.");
                  }
               }
            }
         }

         EstimationMethod enumEstMethod;

         // CHO and interaction search fall to the default case and use HB, as the existing comment
         // notes for CHO.
         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_HB:
               enumEstMethod = EstimationMethod.HB;
               break;
            case EAnalysisSettings.Enum.ACBC_MONOREG:
               enumEstMethod = EstimationMethod.MonotoneRegression;
               break;
            default:
            {
               // ACBC_CHO
               enumEstMethod = EstimationMethod.HB; // Always export for HB mode so we have both options later.
            }
               break;
         }

         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_HB:
               AlphaMatrixInfo info = m_oExerciseAna.AcbcHbSettings.CovariatesSettings.AlphaMatrixInfo;
               // The covariate helper exists only for coded covariates with at least one included.
               // PrepRespondent tests the same condition before it calls GetDemographics.
               if (info.XmlType == AlphaMatrixType.Codings && info.NumIncludedCovariates > 0)
               {
                  m_oRespHbHelper = new CHBCovariateHelper(info);
                  m_oRespHbHelper.RecodeIncludedCovariates();
               }

               BuildFile = Path.GetTempFileName();
               break;
            case EAnalysisSettings.Enum.ACBC_MONOREG:
               BuildFile = Path.GetTempFileName();
               break;
            case EAnalysisSettings.Enum.ACBC_CHO:
               BuildFile = BaseName + ".cho";
               break;
         }

         // The attributes-seen column must exist in the table; RespHasValidData reads it for every
         // respondent.
         string sysAttsKey = m_oRespRecHelper.GetSysAttsKey();
         if (!oData.Columns.Contains(sysAttsKey))
         {
            throw new Exception("The column " + sysAttsKey + " does not exist in the data table.  It is a required column.");
         }
          
         m_strBuildReport.Length = 0;
         m_strBuildReport.AppendLine("** Data Summary **");
         m_strBuildReport.AppendLine();

         // If we are in ACBC_HB mode and up in Calibs, then we need to export the designs.
         m_lNumAtts = m_oExerciseAna.AttListAnaManager.AttListMemberAna.Count;
         // Calibration designs are exported only for HB or monotone regression, and only when the
         // design has calibration concepts.
         m_bExportCalibs = false;
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB || m_enumType == EAnalysisSettings.Enum.ACBC_MONOREG)
         {
            m_bExportCalibs = m_oExercise.DesignParams.NumCalibs > 0;
         }

         AttributeTable attTable = GetAttributeTable();
         // Blank level texts are replaced before the table reaches any writer or the interaction
         // search.
         AttributeTableExtensions.ReplaceBlankLevels(attTable);

         CAttributeListManager attListMgr = m_oExercise.AttributeListManager;
         CAttributeManager attMgr = attListMgr.CreateAttributeManager(null, false);

         // Must run after m_lNumAtts is set, because both helpers loop over that count.
         IEnumerable<OmittedLevelOption> omittedLevelOptions = GetOmittedLevelOptions(oData, attListMgr, attMgr);
         int summedPriceAttIdx = GetSummedPriceAttIdx();
         IEnumerable<int> excludedAtts = m_oExerciseAna.ByoExcludedAtts.ToList();

         // Passed as 1 to the HB and monotone regression writers and as 0 to the CHO export.
         var excludeSummedPriceFromBYO = 0.0;
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB || m_enumType == EAnalysisSettings.Enum.ACBC_MONOREG)
         {
            excludeSummedPriceFromBYO = 1;
         }

         // Have to add interactions before adding respondents since respondents call knownIncrementals()
         // The interaction search adds its own pairs, one at a time.
         if (m_enumType != EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH)
            AddInteractions(attTable);
         // Set in every mode, so these hold the data of the last build even when it was not an
         // interaction search.
         SearchAttributeTable = attTable;
         SearchOmittedLevels = omittedLevelOptions;
         SearchSummedAttribute = summedPriceAttIdx;

         bool byoIncluded = false, screenerIncluded = false, tournamentIncluded = false;
         // True as soon as any respondent has one non-empty, included screener cell.
         if (m_oExerciseAna.IncludeScreener)
         {
            screenerIncluded = oData.Any(HasIncludedScreenerData);
         }

         // BYO and tournament data are looked for only when Otter's method is on; otherwise both
         // flags stay false, and they are used only by the check below.
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB && m_oExerciseAna.AcbcHbSettings.OttersMethod.Value)
         {
            if (m_oExerciseAna.IncludeByo)
            {
               byoIncluded = oData.Any(HasIncludedByoData);
            }
            if (m_oExerciseAna.IncludeTournament)
            {
               tournamentIncluded = oData.Any(HasIncludedTournamentData);
            }
         }

         // Otter's method needs data in all three sections. The user may go on with it switched
         // off, or the build ends through CIgnoredException.
         bool disabledOtters = false;
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB && m_oExerciseAna.AcbcHbSettings.OttersMethod.Value)
         {
            if (!byoIncluded || !screenerIncluded || !tournamentIncluded)
            {
               DialogResult dr = MessageBox.Show("All three sections (BYO, Screener, and Choice Task Tournament) must" +
                                                 " be included in order to use Otter's Method.  Would you like to continue with Otter's Method disabled?",
                                                 "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

               if (dr == DialogResult.Yes)
               {
                  m_oExerciseAna.AcbcHbSettings.OttersMethod.Value = false;
                  disabledOtters = true;
               }
               else
               {
                  throw new CIgnoredException("Estimation Canceled");
               }
            }
         }

         // The engine blob is built while Otter's method is switched off, and the setting is then
         // restored. The blob thus omits the Otter block, but the saved setting stays unchanged.
         // The blob is null in every mode except HB.
         byte[] pEngineInfo = GetEngineSettings();
         if (disabledOtters)
         {
            m_oExerciseAna.AcbcHbSettings.OttersMethod.Value = true;
         }

         // The summed price rescale is passed only to the CHO export.
         var priceXX = m_oExerciseAna.SummedPriceRescale;

         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_HB:
            case EAnalysisSettings.Enum.ACBC_MONOREG:
               m_oBuildFileWriter = ACBCBuildFileWriter.Create(BuildFile, attTable, omittedLevelOptions, summedPriceAttIdx, excludedAtts,
                                                               excludeSummedPriceFromBYO, screenerIncluded, enumEstMethod, pEngineInfo);
               break;
            case EAnalysisSettings.Enum.ACBC_CHO:
               m_oCoAcbcChoExport = ChoiceFileExport.Create(BuildFile, attTable, omittedLevelOptions, summedPriceAttIdx, priceXX,
                                                            excludedAtts, excludeSummedPriceFromBYO, screenerIncluded);
               break;
         }

         // Becomes true once any respondent is accepted by the exporter or writer, or added to
         // Respondents.
         bool success = false;

         try
         {
            if (m_bExportCalibs)
            {
               CalibFile = Path.GetTempFileName();
               m_oCalibStream = new CoUtf8File();
               m_oCalibStream.Create(CalibFile, true);
            }

            // Progress is reported before the validity check, so respondents that are skipped
            // still advance the bar.
            int cnt = oData.Count;

            for (int i = 0; i < oData.Count; i++)
            {
               RespondentRecord rec = oData[i];

               oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, cnt));
               oCallback.SendMessage("Processing Respondent " + (i + 1) + " of " + cnt);

               // Must run first for each respondent: it rebuilds m_oRespAttIdxs and
               // m_bDataFormatV2, which every step below depends on.
               if (!RespHasValidData(rec, true))
               {
                  continue; // nothing to do for this respondent
               }

               // Fills the design cache that the BYO, screener, tournament and calibration steps
               // index into.
               CacheDesign(rec);

               long lRespNum = rec.RespondentNumberingValueInt64;
               double[][] prior;
               CBooleanArray abIncluded;
               double[] demographics;
               PrepRespondent(rec, out prior, out abIncluded, out demographics);

               var respondent = new Respondent {
                                                  ID = lRespNum.ToString(),
                                                  Demographics = demographics,
                                                  Priors = prior,
                                                  IncludedLevels = abIncluded.ToArray(),
                                                  Weight = 1.0
                                               };

               // This order decides the order of tasks in the respondent: the BYO task, then the
               // screeners with the rejected designs, then the tournament tasks.
               PrepByo(rec, respondent);
               PrepScreener(rec, respondent);
               PrepTournament(rec, respondent);

               string error = "";

               // A respondent that a writer rejects adds its error to the report but does not stop
               // the loop.
               switch (m_enumType)
               {
                  case EAnalysisSettings.Enum.ACBC_CHO:
                     if (!m_oCoAcbcChoExport.AddRespondent(respondent, ref error))
                     {
                        m_strBuildReport.AppendLine("Respondent " + respondent.ID + " - " + error);
                     }
                     else
                     {
                        success = true;
                     }
                     break;
                  case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                     Respondents.Add(respondent);
                     success = true;
                     break;
                  case EAnalysisSettings.Enum.ACBC_MONOREG:
                  case EAnalysisSettings.Enum.ACBC_HB:
                     if (!m_oBuildFileWriter.AddRespondent(respondent, ref error))
                     {
                        m_strBuildReport.AppendLine("Respondent " + respondent.ID + " - " + error);
                     }
                     else
                     {
                        success = true;
                     }
                     break;
               }

               // If we are making a build file that supports HB calibs, then we
               // need to export the designs too
               ExportCalibs(lRespNum, rec);
            }
         }
         catch
         {
            // The callback is marked as failed before the exception goes on to the caller.
            oCallback.Failed = true;
            throw;
         }
         finally
         {
            // Runs even on failure, so the exporter or writer is always finished and closed and
            // the calibration file is closed.
            EndBuild();
            if (m_bExportCalibs)
            {
               if (m_oCalibStream != null)
               {
                  m_oCalibStream.Close();
               }
            }
         }

         // Reached only when no respondent was accepted. The build report, if it has text,
         // explains why.
         if (!success)
         {
            oCallback.Failed = true;
            if (!String.IsNullOrWhiteSpace(m_strBuildReport.ToString()))
            {
               throw new Exception("No respondents were included for the following reasons:\n\n" + m_strBuildReport);
            }
            else
            {
               throw new Exception("No respondents were included.  Please check your settings and/or data table.");
            }
         }
      }

      /// <summary>
      /// Gives one omitted-level option per analysis attribute. CHO and HB use each attribute's own
      /// MissingLevels; monotone regression uses its single setting for all attributes; the
      /// interaction search leaves every attribute at UNDEFINED, which becomes None.
      /// </summary>
      private IEnumerable<OmittedLevelOption> GetOmittedLevelOptions(RespondentsDataView oData, CAttributeListManager oAttListMgr, CAttributeManager oAttMgr)
      {
         CLongArray alstUnavailableAtts = PrepOverrideMissingToNone(oAttListMgr, oAttMgr, oData);

         var levelOpts = new List<OmittedLevelOption>();
         for (int attIdx = 0; attIdx < m_lNumAtts; attIdx++)
         {
            CAttListMemberAna attAna = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIdx);
            EMissingLevels.Enum missingLevelsOption = EMissingLevels.Enum.UNDEFINED;
            switch (m_enumType)
            {
               case EAnalysisSettings.Enum.ACBC_CHO:
               case EAnalysisSettings.Enum.ACBC_HB:
                  // An attribute still in the list from PrepOverrideMissingToNone had every level
                  // seen by every valid respondent, so it gets UNDEFINED and then None.
                  missingLevelsOption = alstUnavailableAtts.Exists(attIdx) ? EMissingLevels.Enum.UNDEFINED : attAna.MissingLevels;
                  break;
               case EAnalysisSettings.Enum.ACBC_MONOREG:
                  missingLevelsOption = m_oExerciseAna.AcbcMonoRegSettings.MissingLevels;
                  break;
            }
            OmittedLevelOption omit;
            switch (missingLevelsOption)
            {
               case EMissingLevels.Enum.INFERIOR:
                  omit = OmittedLevelOption.Inferior;
                  break;
               case EMissingLevels.Enum.MISSING:
                  omit = OmittedLevelOption.Missing;
                  break;
               case EMissingLevels.Enum.UNAVAILABLE:
                  omit = OmittedLevelOption.CAN_NOT_HAPPEN;
                  break;
               default:
                  omit = OmittedLevelOption.None;
                  break;
            }
            levelOpts.Add(omit);
         }
         return levelOpts;
      }  

      /// <summary>
      /// Finds the first summed price attribute. It returns -1 if there is none or if that first
      /// one is coded EXCLUDED; a later summed price attribute is never returned.
      /// </summary>
      private int GetSummedPriceAttIdx()
      {
         for (int attIdx = 0; attIdx < m_lNumAtts; attIdx++)
         {
            if (m_oExercise.AttributeListManager.Attributes[attIdx].AttributeType == EAttributeType.Enum.SUMMED_PRICE)
            {
               if (m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIdx).Coding ==
                   EUtilityCodingMethod.Enum.EXCLUDED)
               {
                  break;
               }
               return attIdx;
            }
         }

         return -1;
      }

      private AttributeTable GetAttributeTable()
      {
         var oAttTable = new AttributeTable();
         AddAttributes(oAttTable);
         return oAttTable;
      }

      /// <summary>
      /// True if any screener concept cell for this respondent exists, is marked included, and is
      /// not empty.
      /// </summary>
      private bool HasIncludedScreenerData(RespondentRecord oRespRec)
      {
         int numScreeners = m_oExercise.DesignParams.NumScreeners;
         int numConPerTask = m_oExercise.DesignParams.NumConceptsPerScreeningTask;

         for (int j = 0; j < numScreeners; j++)
         {
            for (int k = 0; k < numConPerTask; k++)
            {
               string key = m_oRespRecHelper.GetScreenerKey(j, k);
               if (oRespRec.Schema.Columns.Contains(key) && IncludedColumn(oRespRec.Schema, key) && oRespRec.NotEmpty(key))
               {
                  return true;
               }
            }
         }
         return false;

      }

      /// <summary>
      /// True only if at least one attribute other than summed price is not BYO-excluded and at
      /// least one attribute, summed price included, has an included, non-empty BYO cell.
      /// </summary>
      private bool HasIncludedByoData(RespondentRecord oRespRec)
      {
         int numAtts = m_oExercise.AttributeListManager.Attributes.Count;
         int summedPriceAttIdx = m_oExercise.AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE);

         bool foundAttWithBYOData = false, allAttsExcluded = true;
         
         for (int attIdx = 0; attIdx < numAtts; attIdx++)
         {
            if (attIdx != summedPriceAttIdx && m_oExerciseAna.ByoExcludedAtts.Find(attIdx) == -1)
            {
               allAttsExcluded = false;
            }

            string attKey = m_oRespRecHelper.GetByoKey(attIdx);
            if (oRespRec.Schema.Columns.Contains(attKey) && IncludedColumn(oRespRec.Schema, attKey) &&
                oRespRec.NotEmpty(attKey))
            {
                  foundAttWithBYOData = true;
            }
         }

         return (!allAttsExcluded && foundAttWithBYOData);
      }

      /// <summary>
      /// Looks only at the first tournament column; any data there counts as tournament data.
      /// </summary>
      private bool HasIncludedTournamentData(RespondentRecord oRespRec)
      {
         string key = m_oRespRecHelper.GetTournamentKey(0);
         return oRespRec.Schema.Columns.Contains(key) && IncludedColumn(oRespRec.Schema, key) && oRespRec.NotEmpty(key);        
      }

      /// <summary>
      /// Adds one table attribute per analysis attribute, with its coding and rank order, and then
      /// one level per analysis value. A rank order or coding not matched by a case keeps the value
      /// from the attribute before it.
      /// </summary>
      private void AddAttributes(AttributeTable oAttTable)
      {
         AttributeRankOrder enumPref = AttributeRankOrder.Unranked;
         AttributeCodingMethod enumCoding = AttributeCodingMethod.PartWorth;
         CAttributeListManager attListMgr = m_oExercise.AttributeListManager;
         CAttributeManager attMgr = attListMgr.CreateAttributeManager(null, false);

         for (int attIdx = 0; attIdx < m_lNumAtts; attIdx++)
         {
            IAttribute attr = attListMgr.Attributes[attIdx];

            switch (attr.AttributeType)
            {
               case EAttributeType.Enum.ACBC:
                  switch (((CAcbcAttribute)attr).PreferenceOrder)
                  {
                     case EAprioriRanking.Enum.NONE:
                        enumPref = AttributeRankOrder.Unranked;
                        break;
                     case EAprioriRanking.Enum.BEST_TO_WORST:
                        enumPref = AttributeRankOrder.BestToWorst;
                        break;
                     case EAprioriRanking.Enum.WORST_TO_BEST:
                        enumPref = AttributeRankOrder.WorstToBest;
                        break;
                  }
                  break;
               case EAttributeType.Enum.SUMMED_PRICE:
                  enumPref = AttributeRankOrder.Unranked;
                  break;
            }

            CAttListMemberAna ana = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIdx);
            switch (ana.Coding)
            {
               case EUtilityCodingMethod.Enum.EXCLUDED:
                  enumCoding = AttributeCodingMethod.Excluded;
                  break;
               case EUtilityCodingMethod.Enum.LINEAR:
                  enumCoding = AttributeCodingMethod.Linear;
                  break;
               case EUtilityCodingMethod.Enum.LOG_LINEAR:
                  enumCoding = AttributeCodingMethod.LogLinear;
                  break;
               case EUtilityCodingMethod.Enum.PART_WORTH:
                  enumCoding = AttributeCodingMethod.PartWorth;
                  break;
               case EUtilityCodingMethod.Enum.PIECEWISE:
                  enumCoding = AttributeCodingMethod.Piecewise;
                  break;
               case EUtilityCodingMethod.Enum.USER_SPECIFY:
                  enumCoding = AttributeCodingMethod.PriorAndFixed;
                  break;
            }

            oAttTable.AddAttribute(attMgr[attIdx].Text, enumCoding, enumPref);

            EAttributeType.Enum enumAttType = attr.AttributeType;
            for (int nLevelIdx = 0; nLevelIdx < ana.Values.Count; nLevelIdx++)
            {
               double dValue = ana.Values[nLevelIdx];
               // Summed price levels are named by the attribute label, ": " and the numeric value
               // written with up to 15 digits; other levels use their own labels.
               string strLevelText =
                  enumAttType == EAttributeType.Enum.SUMMED_PRICE
                     ? attMgr[attIdx].Label + ": " + dValue.ToFloatingPointString(15)
                     : attMgr[attIdx].GetLevel(nLevelIdx).Label;

               oAttTable.AddAttributeLevel(attIdx, strLevelText, dValue);
            }
         }
      }

      /// <summary>
      /// Adds the configured interaction pairs only in HB mode with interactions on; every other
      /// mode gets none from here.
      /// </summary>
      private void AddInteractions(IAttributeInfo oAttInfo)
      {
         int attIdx = 0, attIdx2 = 0;
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB)
         {
            if (m_oExerciseAna.AttListAnaManager.UseInteractions)
            {
               m_oExerciseAna.AttListAnaManager.Interactions.InitializeIterator();
               while (m_oExerciseAna.AttListAnaManager.Interactions.GetNext(ref attIdx, ref attIdx2))
               {
                  oAttInfo.AddInteraction(attIdx, attIdx2);
               }
            }
         }
      }

      /// <summary>
      /// Rebuilds the design cache for one respondent. Every design is laid out per analysis
      /// attribute, with 0 for attributes the respondent did not see. Entry 0 is the BYO design,
      /// taken from the packed BYO column or else from the BYO columns of each attribute. The
      /// unpacked designs follow it.
      /// </summary>
      private void CacheDesign(RespondentRecord oRespRec)
      {
         m_oCachedDesigns.Clear();
         m_oDesignsRejectedByRules.RemoveAll();

         var adRespDesign = new double[m_oRespAttIdxs.Count];

         string sysByoKey = m_oRespRecHelper.GetSysByoKey();
         double[] data = null;

         // The packed BYO column holds a comma list of values in seen-attribute order, which
         // m_oRespAttIdxs maps back to attribute positions.
         if (oRespRec.Schema.Columns.Contains(sysByoKey) && oRespRec.NotEmpty(sysByoKey))
         {
            data = oRespRec.GetString(sysByoKey).Split(',').Select(s => s.StringToDouble(false)).ToArray();
         }

         for (int i = 0; i < m_oRespAttIdxs.Count; i++)
         {
            if (m_oRespAttIdxs[i] != -1)
            {
               if (data != null)
               {
                  // Example: with m_oRespAttIdxs [-1,0,-1,1,2] and packed data "4,2,350", the BYO
                  // design is [0,4,0,2,350].
                  adRespDesign[i] = data[m_oRespAttIdxs[i]];
               }
               else
               {
                  string attKey = m_oRespRecHelper.GetByoKey(i);
                  if (!oRespRec.Schema.Columns.Contains(attKey))
                  {
                     throw new Exception("The column " + attKey + " does not exist in the data table.  It is a required column.");
                  }
                  if (oRespRec.IsNull(attKey))
                  {
                     throw new Exception(string.Format("Respondent number {0} is missing data for required column {1}. Please contact Northwind Analytics for assistance.",
                                                       oRespRec.RespondentNumberingValueString, attKey));
                  }
                  // ACBC attributes store a level number read as an integer; summed price stores a
                  // price read as a double.
                  switch (m_oExercise.AttributeListManager.Attributes[i].AttributeType)
                  {
                     case EAttributeType.Enum.ACBC:
                        adRespDesign[i] = oRespRec.GetInt64(attKey);
                        break;
                     case EAttributeType.Enum.SUMMED_PRICE:
                        adRespDesign[i] = oRespRec.GetDouble(attKey);
                        break;
                     default:
                        throw new Exception("An unexpected error has occurred with attribute " + (i + 1) +
                                            ".  Please contact Northwind Analytics.");
                  }
               }
            }
            else
            {
               adRespDesign[i] = 0.0;
            }
         }
         m_oCachedDesigns.Add(adRespDesign);

         // With no unpacked designs, only the BYO design is cached, and the rejected-design list
         // stays empty.
         List<double[]> designs = m_oRespRecHelper.UnpackDesigns(oRespRec);
         if (designs == null)
         {
            return;
         }

         m_oDesignsRejectedByRules.Append(m_oRespRecHelper.UnpackRejectedDesigns(oRespRec));

         foreach (double[] doubles in designs)
         {
            adRespDesign = new double[m_oRespAttIdxs.Count];
            for (int i = 0; i < m_oRespAttIdxs.Count; i++)
            {
               if (m_oRespAttIdxs[i] != -1)
               {
                  var idx = m_oRespAttIdxs[i];
                  // Each packed design has one leading value before the attribute values, hence
                  // the +1. With m_oRespAttIdxs [-1,0,-1,1,2] and packed [d,3,1,4], the result is
                  // [0,3,0,1,4].
                  adRespDesign[i] = doubles[idx + 1];
               }
               else
               {
                  adRespDesign[i] = 0.0;
               }
            }
            m_oCachedDesigns.Add(adRespDesign);
         }
      }

      /// <summary>
      /// Finishes the active output and reads the respondent count back from it. The interaction
      /// search has nothing to finish here.
      /// </summary>
      private void EndBuild()
      {
         int lMinRespsNeeded = 0;
         string strError = "";

         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_CHO:
               m_oCoAcbcChoExport.WriteAttributeFile();
               m_oCoAcbcChoExport.GetReport(ref m_lNumRespsIncluded, ref lMinRespsNeeded, ref strError);
               m_oCoAcbcChoExport.Close();
               break;
            case EAnalysisSettings.Enum.ACBC_HB:
            case EAnalysisSettings.Enum.ACBC_MONOREG:
               ACBCBuildFileWriter.BuildResult result;
               // The report goes to this grid only when the writer reports Success; the writer is
               // closed whatever the result.
               if ((result = m_oBuildFileWriter.EndBuild(false, ref m_lNumRespsIncluded,
                  ref lMinRespsNeeded, ref m_iNumVariables, ref strError))
                  == ACBCBuildFileWriter.BuildResult.Success)
               {
                  m_oBuildFileWriter.GetReport(this);
               }
               m_oBuildFileWriter.Close();

               break;
         }
      }

      /// <summary>
      /// Writes one line per respondent: the respondent number, then for each calibration concept
      /// present, one field per attribute (empty if unseen) and a final field with the design
      /// pointer. Example: respondent 101 and seen design [0,3,0,2,7] with pointer 4 give
      /// "101,,3,,2,7,4".
      /// </summary>
      private void ExportCalibs(long lRespNum, RespondentRecord oRespRec)
      {
         if (!m_bExportCalibs)
         {
            return;
         }

         m_oCalibStream.Write(lRespNum.ToString());

         for (int i = 0; i < m_oExercise.DesignParams.NumCalibs; i++)
         {
            string key = m_oRespRecHelper.GetCalibKey(i);
            if (oRespRec.Schema.Columns.Contains(key) && IncludedColumn(oRespRec.Schema, key) && oRespRec.NotEmpty(key))
            {
               int ptrDesign, ptrSeen;
               // In the bracket-free format the pointer and the seen index are in separate integer
               // columns; otherwise one cell holds "pointer,seen".
               if (m_bDataFormatV2)
               {
                  ptrDesign = oRespRec.GetInt32(key);
                  ptrSeen = oRespRec.GetInt32(m_oRespRecHelper.GetCalibSeenKey(i));
               }
               else
               {
                  var cols = oRespRec.GetString(key).Split(',').Select(int.Parse).ToArray();
                  ptrDesign = cols[0];
                  ptrSeen = cols[1];
               }

               // The seen index selects a row of the design cache and must be below its count.
               if (ptrSeen >= m_oCachedDesigns.Count)
               {
                  throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\n" +
                                      string.Format("Design {0} is referenced but does not exist.",
                                          ptrSeen));
               }

               double[] design = m_oCachedDesigns[ptrSeen];
               for (int j = 0; j < design.Length; j++)
               {
                  m_oCalibStream.Write(",");
                  if (m_oRespAttIdxs[j] != -1)
                  {
                     m_oCalibStream.Write(design[j].ToFloatingPointString(15));
                  }
               }

               m_oCalibStream.Write("," + ptrDesign);
            }
         }
         // Ends the respondent's line, even when no calibration concept was written.
         m_oCalibStream.WriteBlankLines(1);
      }

      /// <summary>
      /// Builds the HB engine settings as bytes. The fields are written in a fixed binary order to
      /// a temp file, which is then read back whole and deleted. Its Custom alpha case throws when
      /// prior means or variances are missing.
      /// </summary>
      private void GetAcbcHbEngineInfoBlob(ref byte[] abytInfo)
      {
         bool bOpen = false;
         CAcbcHbSettings oHbSettings = m_oExerciseAna.AcbcHbSettings;
         CCovariatesSettings oCovarsSettings = oHbSettings.CovariatesSettings;
         
         // The record is written through a temp file so that CoBinaryFile's encoding of each field
         // can be reused and the whole result returned as one byte array.
         string tempFile = Path.GetTempFileName();
         // write contents of getHB_EngineInfo struct into file    
         var writer = new CoBinaryFile();
         writer.Create(tempFile);

         try
         {
            // bOpen follows whether the writer has a file open, so the finally block closes it
            // only when needed.
            bOpen = true;
            writer.WriteUInt32(3233857728); // engine id
            writer.WriteUInt32(65792); // engine version
            writer.WriteString("Northwind Analytics ACBC Analysis - HB"); //analysis name
            writer.WriteString(BaseName); // tmp dir
            writer.WriteInt(oHbSettings.NumBurnInIters); // number of burn-in iterations
            writer.WriteInt(oHbSettings.NumDraws); // numberOfUsableIterations
            // Writes the skip factor when random draws are saved, otherwise 1.
            writer.WriteInt(oHbSettings.SaveRandomDraws ? oHbSettings.SkipFactorDraws : 1); // writeAllIterationsFrequency
            writer.WriteInt(((Setting<int>)oHbSettings.SkipGraph).Value); // iterationsForEstimatingGrpMean
            writer.WriteInt(oHbSettings.SkipFactorLogFile); // writeSummaryToLogFile
            writer.WriteByte((byte)(oHbSettings.SaveRandomDraws ? 1 : 0)); // forVersion2: (do equal alphas)
            writer.WriteDouble(1);// termOnly      1
            writer.WriteDouble(m_oExerciseAna.AttListAnaManager.UnavailPartWorthValue); // termOnly      3
            writer.WriteInt(oCovarsSettings.PriorDegreesOfFreedom);
            writer.WriteDouble(oCovarsSettings.PriorVariance);
            // With a custom prior covariance: a flag of 1, the variable count n, then the full n x
            // n matrix row by row. Otherwise a flag of 0 alone.
            if (((Setting<bool>)oHbSettings.UseCustomPriorCovarianceMatrix))
            {
               writer.WriteByte(1);
               double[,] v = oHbSettings.PriorCovarianceMatrixInfo.GetPriorCovarianceMatrix();

               writer.WriteInt(oHbSettings.PriorCovarianceMatrixInfo.VariableCount);
               for (int i = 0; i < oHbSettings.PriorCovarianceMatrixInfo.VariableCount; i++)
               {
                  for (int j = 0; j < oHbSettings.PriorCovarianceMatrixInfo.VariableCount; j++)
                  {
                     writer.WriteDouble(v[i, j]);
                  }
               }
            }
            else
            {
               writer.WriteByte(0);
            }

            // When Otter's method is on, a flag of 1 is followed by six doubles; otherwise a flag
            // of 0 alone.
            if (((Setting<bool>)oHbSettings.OttersMethod))
            {
               writer.WriteByte(1);
               writer.WriteDouble(0); // Lower
               writer.WriteDouble(10000); // Upper
               writer.WriteDouble(0);
               writer.WriteDouble(0.0001);
               writer.WriteDouble(0);
               writer.WriteDouble(10000);
            }
            else
            {
               writer.WriteByte(0);
            }
            writer.WriteDouble(0.3); // out of bound percentage
            writer.WriteInt(oHbSettings.RandomStartingSeed);
            writer.WriteByte(1); // makeUniformAlphaMatrix
            writer.WriteByte(1); // writeHBayes
            writer.WriteByte(1); // writeUtilities 
            writer.WriteByte(1); // writeUtilitiesFlag
            writer.WriteByte(1); // writeRawFile
            writer.WriteByte(1); // writeBrowFile
            writer.WriteByte(1); // writeAlpha
            writer.WriteByte(1); // answer2Files
            writer.WriteByte(1); // writeRespFile1
            writer.WriteByte(1);
            writer.WriteByte(1);
            writer.WriteByte(1);
            writer.WriteUInt32(1033); // country (used in subdir to write log file) - for backward compatibility - us
            // The graph option is a short: 0 for population average, 1 for anything else.
            if (oHbSettings.GraphOption == EHbGraphOption.Enum.POP_AVG)
            {
               writer.WriteShort(0);
            }
            else
            {
               writer.WriteShort(1);
            }

            AlphaMatrixInfo xAlphaInfo = oCovarsSettings.AlphaMatrixInfo;
            switch (oCovarsSettings.AlphaMatrixInfo.XmlType)
            {
               case AlphaMatrixType.None:
                  {
                     writer.WriteByte(0);
                     writer.WriteByte(0);
                     break;
                  }
               case AlphaMatrixType.Codings:
                  {
                     // With coded covariates: flag 1, the coded count, "Intercept", then one label
                     // per coded column. A nominal covariate labelled Region with 3 categories
                     // gives "Region (1)" and "Region (2)"; any other type gives its bare label.
                     if (xAlphaInfo.NumIncludedCovariates > 0)
                     {
                        writer.WriteByte(1);
                        writer.WriteInt(xAlphaInfo.NumCodedCovariates);
                        writer.WriteString("Intercept");
                        foreach (CovariateVariableInfo xCov in xAlphaInfo.CovariateInfo)
                        {
                           if (xCov.Include)
                           {
                              for (int j = 0; j < (xCov.Type == CovariateType.Nominal ? xCov.NumCategories - 1 : 1); j++)
                              {
                                 writer.WriteString(xCov.Type == CovariateType.Nominal ? (xCov.Label + " (" + (j + 1) + ")") : xCov.Label);
                              }
                           }
                        }
                     }
                     else
                     {
                        writer.WriteByte(0);
                     }
                     writer.WriteByte(0);
                     break;
                  }
               // Custom alpha writes the mean count n, n means, then an n x n covariance matrix
               // sized by the means.
               case AlphaMatrixType.Custom:
                  {
                     writer.WriteByte(0); // alphaInfo.whichDemo
                     writer.WriteByte(1);

                     double[] dMeans = xAlphaInfo.CustomPriorAlphaMeans;
                     double[,] dCovar = xAlphaInfo.CustomPriorAlphaVariances;

                     if (dMeans == null)
                     {
                        throw new Exception("Please enter Prior Means when using Custom Prior Alpha.");
                     }
                     if (dCovar == null)
                     {
                        throw new Exception("Please enter Prior Variances when using Custom Prior Alpha.");
                     }

                     writer.WriteInt(dMeans.Length);
                     foreach (var dMean in dMeans)
                     {
                        writer.WriteDouble(dMean);
                     }
                     for (int i = 0; i < dMeans.Length; i++)
                     {
                        for (int j = 0; j < dMeans.Length; j++)
                        {
                           writer.WriteDouble(dCovar[i, j]);
                        }
                     }

                     break;
                  }
            }           
            // The writer is closed and reopened for reading so that every byte written is in the
            // file before its length is measured.
            writer.Close();
            bOpen = false;

            // After we have created the file, now read the whole file so we can
            // attach it to the end of the Exercise
            writer.OpenForRead(tempFile);
            bOpen = true;

            abytInfo = writer.ReadByteArray(Convert.ToInt32(new FileInfo(tempFile).Length));

            writer.Close();
            bOpen = false;
            File.Delete(tempFile);
         }
         finally
         {
            // Closes the writer only if an exception came while a file was open.
            if (bOpen)
            {
               writer.Close();
            }
         }
      }

      /// <summary>
      /// Builds the monotone regression engine settings with the same temp-file method as the HB
      /// blob, from the fit, extrapolation and unavailable-level settings plus fixed values.
      /// </summary>
      private void GetAcbcMonoRegEngineInfoBlob(ref byte[] abytInfo)
      {
         bool bOpen = false;

         CAcbcMonoRegSettings oMonoRegSettings = m_oExerciseAna.AcbcMonoRegSettings;

         string tempFile = Path.GetTempFileName();
         // write contents of getHB_EngineInfo struct into file
         var writer = new CoBinaryFile();

         writer.Create(tempFile);
         try
         {
            bOpen = true;

            writer.WriteInt(65536); // version number 1.0

            writer.WriteString("Northwind Analytics ACBC Analysis - Monotone Regression");
            writer.WriteString(BaseName); // tmp dir

            writer.WriteByte(0);
            // The setting is a percentage and is stored as a fraction: 25 becomes 0.25.
            writer.WriteDouble(oMonoRegSettings.InferiorExtrapolationPct / 100.0);

            writer.WriteDouble(oMonoRegSettings.UnavailPartWorthValue);

            if (oMonoRegSettings.FitCriterion == EMonoRegFitCriterion.Enum.QUADRATIC_THETA)
            {
               writer.WriteByte(1);
            }
            else
            {
               writer.WriteByte(0);
            }

            writer.WriteInt(5);
            writer.WriteInt(1000);
            writer.WriteInt(100);
            writer.WriteDouble(10.0);
            writer.WriteInt(1);

            writer.WriteByte(0);
            writer.WriteByte(1);
            writer.WriteByte(1);
            writer.WriteShort(
               0);

            writer.Close();
            bOpen = false;

            // After we have created the file, now read the whole file so we can
            // attach it to the end of the Exercise
            writer.OpenForRead(tempFile);
            bOpen = true;

            abytInfo = writer.ReadByteArray(Convert.ToInt32(new FileInfo(tempFile).Length));

            writer.Close();
            bOpen = false;
            File.Delete(tempFile);
         }
         finally
         {
            if (bOpen)
            {
               writer.Close();
            }
         }
      }

      /// <summary>
      /// Updates the dialog status, then loads the respondent table using the analysis's numbering,
      /// numbering variable and filter, with no extra columns.
      /// </summary>
      private static RespondentsDataView GetDataTable(CAcbcExerciseAna oExerciseAna, dlgAnalysis oParent)
      {
         oParent.Status = "Retrieving respondent data from database";
         return CAnalyzer.GetDataTable(oParent, oExerciseAna.RespNumbering, oExerciseAna.RespNumVar, new string[0], new string[0], oExerciseAna.RespFilter);
      }

      /// <summary>
      /// Adds the BYO task: one concept made from cached design 0, with no responses. When a summed
      /// price attribute exists, it first reads one JSON list of price adjustments per seen
      /// non-price attribute; a missing or empty list throws.
      /// </summary>
      private void PrepByo(RespondentRecord oRespRec, Respondent oRespondent)
      {
         var levAdjustments = new double[m_oRespAttIdxs.Count][];

         if (m_oExerciseAna.IncludeByo)
         {
            // Without a summed price attribute, every adjustment entry stays null.
            if (m_oExercise.AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
            {
               for (int k = 0; k < m_oRespAttIdxs.Count; k++)
               {
                  // It is better/easier to ignore any extra data in the respondent data table than to throw an exception here
                  // This is because of how specifying missing levels in CF was implemented.  This may also happen if a list is truncated
                  // without the others lists
                  // In the case where there are more levels in the table than expected, then the surplus levels are removed
                  if (m_oRespAttIdxs[k] != -1 && m_oExercise.AttributeListManager.Attributes[k].AttributeType !=
                      EAttributeType.Enum.SUMMED_PRICE)
                  {
                     string key = m_oRespRecHelper.GetByoPricesKey(k);
                     if (oRespRec.Schema.Columns.Contains(key) && oRespRec.NotEmpty(key))
                     {
                        var data = oRespRec.GetString(key);
                        var list = m_oSerializer.Deserialize<List<double>>(data);
                        // Adjustments beyond the analysis level count are dropped: a list of 6
                        // values for an attribute with 4 levels keeps the first 4.
                        var max = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(k).Values.Count;
                        if (list.Count > max)
                        {
                           for (int i = list.Count - 1; i >= max; i--)
                           {
                              list.RemoveAt(i);
                           }
                        }

                        levAdjustments[k] = list.ToArray();
                     }
                     else
                     {
                        throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString +
                                            "':\n\nThe required field " + key +
                                            " is missing or the field is empty.");
                     }
                  }
               }
            }

            // CacheDesign always adds the BYO design, so this only guards against an empty cache.
            if (m_oCachedDesigns.Count == 0)
            {
               throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\n" +
                                   string.Format("Design {0} is referenced but does not exist.",
                                       ByoDesignId));
            }

            var design = m_oCachedDesigns[ByoDesignId];
            var task = new Task() {
                                     Concepts = new double[1, design.Length],
                                     Responses = null,
                                     Type = TaskType.Byo
                                  };
            // BlockCopy counts bytes, hence the size of a double times the length, which copies
            // the design into the single concept row.
            Buffer.BlockCopy(design, 0, task.Concepts, 0, design.Length*sizeof (double));

            oRespondent.IncrementalLevelValues = levAdjustments;
            oRespondent.AddTask(task);
         }
      }

      /// <summary>
      /// Starts from every ACBC attribute whose level list is CONSTRUCTED. For each valid
      /// respondent, it drops an attribute as soon as one of its levels is missing from that
      /// respondent's list. It returns the attributes whose levels were all present for every valid
      /// respondent. Any mode other than CHO and HB returns an empty list.
      /// </summary>
      private CLongArray PrepOverrideMissingToNone(CAttributeListManager oAttListMgr, CAttributeManager oAttMgr, RespondentsDataView oData)
      {
         // This code is supposed to go through and see which atts have any missing levels
         // If they don't, remove them since they don't need to have their Unavailables listed in the Missing Section
         var atts = new CLongArray();

         if (m_enumType == EAnalysisSettings.Enum.ACBC_CHO || m_enumType == EAnalysisSettings.Enum.ACBC_HB)
         {
            atts = new CLongArray();
            int attIdx = 0;
            for (; attIdx < m_lNumAtts; attIdx++)
            {
               IAttribute attr = oAttListMgr.Attributes[attIdx];
               if (attr.AttributeType == EAttributeType.Enum.ACBC &&
                   m_oListMgr.GetListByName(attr.LevelListName).ListType ==
                   EListType.Enum.CONSTRUCTED)
               {
                  atts.Add(attIdx);
               }
            }

            // The scan stops early once no candidate attribute is left.
            for (int respIdx = 0; respIdx < oData.Count && atts.Count > 0; respIdx++)
            {
               // If respondent doesn't have valid data, it will never get looped through so no need to
               // throw an exception over a respondent that will be skipped anyway
               if (RespHasValidData(oData[respIdx], false))
               {
                  for (int seenLevelIdx = atts.Count - 1; seenLevelIdx >= 0; seenLevelIdx--)
                  {
                     attIdx = atts[seenLevelIdx];
                     // An attribute the respondent did not see says nothing about missing levels,
                     // so it stays a candidate.
                     if (m_oRespAttIdxs[attIdx] == -1)
                     {
                        continue;
                     }

                     string key = oAttListMgr.Attributes[attIdx].LevelListName;
                     if (oData.Columns.Contains(key) && oData[respIdx].NotEmpty(key))
                     {
                        // Pull out seen levels and store them into a hash so they can be easily removed
                        string seenLevels = oData[respIdx].GetString(key);
                        // The cell holds a 1-based comma list, for example "1,2,4". For an
                        // attribute with 4 levels, level 3 is missing, so the attribute is
                        // dropped.
                        var hashOfseenLevels =
                           new HashSet<int>(m_oSerializer.Deserialize<int[]>("[" + seenLevels + "]"));
                        for (int i = 0; i < oAttMgr[attIdx].LevelCount; i++)
                        {
                           if (!hashOfseenLevels.Contains(i + 1))
                           {
                              atts.Remove(seenLevelIdx);
                              break;
                           }
                        }
                     }
                     else
                     {
                        // Uses the numbering value when the numbering column is present, otherwise
                        // the first column, to name the respondent in the error.
                        string strRespNum;
                        if (oData.Columns.Contains(m_oExerciseAna.RespNumVar))
                        {
                           strRespNum = oData[respIdx].RespondentNumberingValueString;
                        }
                        else
                        {
                           strRespNum = oData[respIdx].GetString(0);
                        }

                        throw new Exception("Respondent Number '" + strRespNum + "':\n\nThe required field '" + key +
                                            "' is missing or the field is empty.");
                     }
                  }
               }
            }
         }

         return atts;
      }

      
      /// <summary>
      /// Builds one screener task per screening round, with one concept per answered cell and a
      /// response of 1 or 0 for each. If any round had data, every rejected design is then added as
      /// its own single-concept screener task answered 0.
      /// </summary>
      private void PrepScreener(RespondentRecord oRespRec, Respondent oRespondent)
      {
         if (m_oExerciseAna.IncludeScreener)
         {
            int numScreeners = m_oExercise.DesignParams.NumScreeners;
            int numConPerTask = m_oExercise.DesignParams.NumConceptsPerScreeningTask;
            var responses = new CDoubleArray();

            bool addedData = false;
            for (int i = 0; i < numScreeners; i++)
            {
               var concepts = new double[numConPerTask][];

               int numConcepts = 0;
               responses.RemoveAll();
               int[] seenIndexes = null;
               string seenKey = m_oRespRecHelper.GetScreenersSeenKey(i);
               // Either the seen column lists the design index of each concept and each cell holds
               // a boolean, or each cell holds "response,designIndex".
               if (oRespRec.Schema.Columns.Contains(seenKey) && oRespRec.NotEmpty(seenKey))
               {
                  seenIndexes = oRespRec.GetString(seenKey).Split(',').Select(int.Parse).ToArray();
               }

               for (int j = 0; j < numConPerTask; j++)
               {
                  string screenerKey = m_oRespRecHelper.GetScreenerKey(i, j);
                  // A round ends at the first missing or empty concept cell; later cells in that
                  // round are not read.
                  if (!oRespRec.Schema.Columns.Contains(screenerKey) || !oRespRec.NotEmpty(screenerKey))
                  {
                     break;
                  }

                  int designIdx, response;
                  if (seenIndexes != null)
                  {
                     designIdx = seenIndexes[j];
                     response = oRespRec.GetBoolean(screenerKey) ? 1 : 0;
                  }
                  else
                  {
                     var cols = oRespRec.GetString(screenerKey).Split(',');
                     designIdx = int.Parse(cols[1]);
                     response = int.Parse(cols[0]);
                  }

                  // Each design index must point into the cache built for this respondent.
                  if (designIdx >= m_oCachedDesigns.Count)
                  {
                     throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\n" +
                                         string.Format("Design {0} is referenced but does not exist.",
                                             designIdx));
                  }

                  double[] design = m_oCachedDesigns[designIdx];

                  concepts[j] = design;
                  responses.Add(response);
                  numConcepts++;
               }

               // Unanswered slots leave null rows, so the matrix is cut at the first null. With 4
               // slots and 3 answers, the task has 3 concept rows.
               if (numConcepts > 0)
               {
                  addedData = true;
                  
                  var cons2D = new double[concepts.RowCount(), concepts.ColumnCount()];
                  for (int row = 0; row < concepts.Length; row++)
                  {
                     var design = concepts[row];
                     if (design == null)
                     {
                        var a = new double[row, concepts.ColumnCount()];

                        for (int tr = 0; tr < row; tr++)
                        {
                           for (int k = 0; k < cons2D.GetLength(1); k++)
                           {
                              a[tr, k] = cons2D[tr, k];
                           }
                        }
                        cons2D = a;
                        break;
                     }

                     for (int col = 0; col < design.Length; col++)
                     {
                        cons2D[row, col] = design[col];
                     }
                  }

                  oRespondent.AddTask(new Task() {
                                                    Concepts = cons2D,
                                                    Responses = responses.ToArray(),
                                                    Type = TaskType.Screener
                                                 });
               }
            }

            if (addedData)
            {
               // Add the rejected designs at the end
               for (int i = 0; i < m_oDesignsRejectedByRules.Count; i++)
               {
                  int designIdx = m_oDesignsRejectedByRules[i];

                  if (designIdx >= m_oCachedDesigns.Count)
                  {
                     throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\n" +
                                         string.Format("Design {0} is referenced but does not exist.",
                                             designIdx));
                  }

                  var design = m_oCachedDesigns[designIdx];
                  responses.RemoveAll();
                  responses.Add(0.0);

                  var task = new Task() {
                                           Concepts = new double[1, design.Length],
                                           Responses = responses.ToArray(),
                                           Type = TaskType.Screener
                                        };
                  Buffer.BlockCopy(design, 0, task.Concepts, 0, design.Length*sizeof (double));

                  oRespondent.AddTask(task);
               }
            }
         }
      }

      /// <summary>
      /// Adds tournament tasks until the first tournament column that is missing or empty. Columns
      /// marked not included are skipped, but the index still advances past them.
      /// </summary>
      private void PrepTournament(RespondentRecord oRespRec, Respondent oRespondent)
      {
         if (m_oExerciseAna.IncludeTournament)
         {
            var responses = new CDoubleArray();
            int tourIdx = 0;
            string seenKey = m_oRespRecHelper.GetTournamentSeenKey(tourIdx);
            string tourKey = m_oRespRecHelper.GetTournamentKey(tourIdx);
            while (oRespRec.Schema.Columns.Contains(tourKey) && oRespRec.NotEmpty(tourKey))
            {
               if (IncludedColumn(oRespRec.Schema, tourKey))
               {
                  int[] ptrsDesigns;
                  int ptrBestDesign;
                  // In the bracket-free format, the seen column lists design pointers and the cell
                  // holds the 1-based winner. With "5,9,12" and 2, the responses are [0,1,0]. In
                  // the older format, the cell holds the pointers and the first concept is the
                  // winner.
                  if (m_bDataFormatV2)
                  {
                     ptrsDesigns = oRespRec.GetString(seenKey).Split(',').Select(int.Parse).ToArray();
                     ptrBestDesign = oRespRec.GetInt32(tourKey) - 1;
                  }
                  else
                  {
                     ptrsDesigns = oRespRec.GetString(tourKey).Split(',').Select(int.Parse).ToArray();
                     ptrBestDesign = 0;
                  }

                  var task = new Task() {
                                           Type = TaskType.ChoiceTASK,
                                           Concepts = new double[ptrsDesigns.Length, m_oCachedDesigns[0].Length]
                                        };

                  int numConcepts = 0;
                  responses.RemoveAll();

                  for (int j = 0; j < ptrsDesigns.Length; j++)
                  {
                     if (ptrsDesigns[j] >= m_oCachedDesigns.Count)
                     {
                        throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\n" +
                                            string.Format("Design {0} is referenced but does not exist.",
                                                ptrsDesigns[j]));
                     }

                     var design = m_oCachedDesigns[ptrsDesigns[j]];
                     // The byte offset of row j is j times the design length times the size of a
                     // double.
                     Buffer.BlockCopy(design, 0, task.Concepts, j*sizeof (double)*design.Length, design.Length*sizeof (double));
                     responses.Add(j == ptrBestDesign ? 1.0 : 0.0);
                     numConcepts++;
                  }

                  task.Responses = responses.ToArray();
                  oRespondent.AddTask(task);
               }
               tourIdx++;
               seenKey = m_oRespRecHelper.GetTournamentSeenKey(tourIdx);
               tourKey = m_oRespRecHelper.GetTournamentKey(tourIdx);
            }
         }
      }

      /// <summary>
      /// Builds the included-level flags, the prior rows and, for HB with coded covariates, the
      /// demographics. Flags and prior columns run over every level of every attribute in order.
      /// CHO gets a single empty prior row.
      /// </summary>
      private void PrepRespondent(RespondentRecord oRespRec, out double[][] adPriors, out CBooleanArray abIncludeLev, out double[] adDemographics)
      {
         adDemographics = null;
         double dVal = 0.0;
         abIncludeLev = new CBooleanArray();
         var adPrior = new List<List<double>>
                       {
                          new List<double>() // always have at least one prior.
                       };

         for (int attIdx = 0; attIdx < m_lNumAtts; attIdx++)
         {
            IAttribute attr = m_oExercise.AttributeListManager.Attributes[attIdx];
            CAttListMemberAna attAna = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIdx);
            bool bOwnListMissingLevels = false;
            bool bInclude = true;

            if (m_oRespAttIdxs[attIdx] != -1)
            {
               if (attr.AttributeType == EAttributeType.Enum.ACBC)
               {
                  IList list = m_oListMgr.GetListByName(attr.LevelListName);

                  // For seen ACBC attributes with a constructed list, only the levels in the
                  // respondent's 1-based list are included.
                  if (list.ListType == EListType.Enum.CONSTRUCTED)
                  {
                     if (!oRespRec.Schema.Columns.Contains(list.Name) || oRespRec.IsEmpty(list.Name))
                     {
                        throw new Exception("Respondent Number '" + oRespRec.RespondentNumberingValueString + "':\n\nThe required field '" +
                                            list.Name + "' is missing or the field is empty.");
                     }

                     bOwnListMissingLevels = true;

                     string ptrsAvailLevels = oRespRec.GetString(list.Name);
                     var hashOfavailableLevels = new HashSet<int>(m_oSerializer.Deserialize<int[]>("[" +
                           ptrsAvailLevels +
                           "]"));

                     // Example: the list "1,3" for an attribute with 4 levels gives
                     // [true,false,true,false].
                     for (int i = 0; i < attAna.Values.Count; i++)
                     {
                        abIncludeLev.Add(hashOfavailableLevels.Contains(i + 1));
                     }
                  }
               }
            }
            else
            {
               bInclude = false;
            }

            // Unseen attributes get false for all their levels; other seen attributes get true for
            // all.
            if (!bOwnListMissingLevels)
            {
               for (int i = 0; i < attAna.Values.Count; i++)
               {
                  abIncludeLev.Add(bInclude);
               }
            }

            // Priors are filled only in these three modes. Without constraints, every level gets 0
            // in the single row.
            if (m_enumType == EAnalysisSettings.Enum.ACBC_HB || m_enumType == EAnalysisSettings.Enum.ACBC_MONOREG || m_enumType == EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH)
            {
               if (!m_oExerciseAna.AttListAnaManager.UseConstraints)
               {
                  for (int i = 0; i < attAna.Values.Count; i++)
                  {
                     adPrior[0].Add(0.0); // all columns to have a prior of 0
                  }
               }
               else
               {
                  // Summed price takes one sign constraint: -1, 0 or 1. That value is added for
                  // every level in every row present.
                  if (attr.AttributeType == EAttributeType.Enum.SUMMED_PRICE)
                  {
                     // Summed price can only have a single constraint
                     EPriceConstraint.Enum enumVal = attAna.PriceConstraint;
                     switch (enumVal)
                     {
                        case EPriceConstraint.Enum.NONE:
                           dVal = 0.0;
                           break;
                        case EPriceConstraint.Enum.NEGATIVE:
                           dVal = -1;
                           break;
                        case EPriceConstraint.Enum.POSITIVE:
                           dVal = 1;
                           break;
                     }

                     for (int i = 0; i < attAna.Values.Count; i++)
                     {
                        for (int j = 0; j < adPrior.Count; j++)
                        {
                           adPrior[j].Add(dVal);
                        }
                     }
                  }
                  else
                  {
                     for (int i = 0; i < attAna.Values.Count; i++)
                     {
                        // An attribute with no constraint rows, or with only blank ones, adds 0 to
                        // every row.
                        if (attAna.LevelConstraints.Count == 0 || attAna.LevelConstraints.All(v => v.All(x => x == "")))
                        {
                           for (int j = 0; j < adPrior.Count; j++)
                           {
                              adPrior[j].Add(0.0);
                           }
                        }
                        else
                        {
                           // Added rows start as copies of row 0, so the columns of earlier
                           // attributes match in every row.
                           while (adPrior.Count < attAna.LevelConstraints.Count)
                           {
                              adPrior.Add(new List<double>(adPrior[0]));
                           }

                           for (int j = 0; j < adPrior.Count; j++)
                           {
                              // Rows beyond this attribute's constraint sets get 0; a numeric
                              // entry is used as written; a blank one becomes double.Epsilon. Any
                              // other entry names a column, whose value is used, or Epsilon when
                              // it is empty or null.
                              if (j >= attAna.LevelConstraints.Count)
                              {
                                 adPrior[j].Add(0.0);
                              }
                              else if (attAna.LevelConstraints[j][i].IsDouble(out dVal, false))
                              {
                                 adPrior[j].Add(dVal);
                              }
                              else
                              {
                                 string colName = attAna.LevelConstraints[j][i];

                                 if (colName == "")
                                 {
                                    // Have to do something, so default to Epsilon
                                    adPrior[j].Add(double.Epsilon);
                                 }
                                 else
                                 {
                                    if (!oRespRec.Schema.Columns.Contains(colName))
                                    {
                                       throw new Exception("The column " + colName +
                                                           " does not exist in the data table.  It is a required column.");
                                    }

                                    if (oRespRec.NotEmpty(colName))
                                    {
                                       double? data = oRespRec.GetNullableDouble(colName);
                                       if (data.HasValue)
                                       {
                                          adPrior[j].Add(data.Value);
                                       }
                                       else
                                       {
                                          adPrior[j].Add(double.Epsilon);
                                       }
                                    }
                                    else
                                    {
                                       adPrior[j].Add(double.Epsilon);
                                    }
                                 }
                              }
                           }
                        }
                     }
                  } // Else not price
               }
            }
         }
         
         // Now convert adPrior into an array of arrays
         adPriors = new double[adPrior.Count][];
         // Copies the nested lists into the jagged array the Respondent expects.
         for (int i = 0; i < adPrior.Count; i++)
         {
            var nested = adPrior[i];
            adPriors[i] = new double[nested.Count];
            for (int j = 0; j < nested.Count; j++)
            {
               adPriors[i][j] = nested[j];
            }
         }

         // Demographics come from the covariate helper, which Build created only under this same
         // HB and coded-covariate condition.
         AlphaMatrixInfo info = m_oExerciseAna.AcbcHbSettings.CovariatesSettings.AlphaMatrixInfo;
         if (m_enumType == EAnalysisSettings.Enum.ACBC_HB && 
             info.XmlType == AlphaMatrixType.Codings && info.NumIncludedCovariates > 0)
         {
            adDemographics = m_oRespHbHelper.GetDemographics(oRespRec);
         }
      }

      /// <summary>
      /// Decides whether a respondent can be built. It needs an attributes-seen list with at least
      /// two entries, every entry at most the attribute count, and data for at least one included
      /// section. As side effects it sets m_bDataFormatV2 and rebuilds m_oRespAttIdxs. Reasons for
      /// rejection go to the report only when bAddToBuildReport is set.
      /// </summary>
      private bool RespHasValidData(RespondentRecord oRespRec, bool bAddToBuildReport)
      {
         var results = false;
         string key = m_oRespRecHelper.GetSysAttsKey();
         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_CHO:
            case EAnalysisSettings.Enum.ACBC_HB:
            case EAnalysisSettings.Enum.ACBC_MONOREG:
            case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
               if (!oRespRec.Schema.Columns.Contains(key) || oRespRec.IsEmpty(key))
               {
                  if (bAddToBuildReport)
                  {
                     m_strBuildReport.Append(Environment.NewLine + "Respondent '" + oRespRec.RespondentNumberingValueString +
                                             "' was not included in the build because ACBC data does not exist for the respondent.");
                  }
                  return false;
               }

               string attsSeen = oRespRec.GetString(key);

               // In previous version of ACBC_HB, the SYS_ATTS_SEEN and SYS_BYO_DESIGN columns had the [] around the ids
               // This format is a little more strict so that a JSON array can be recognized by the serializer
               // For backwards compatibility newer v2 atts seen is actually the SYS_ATTS_SEEN-OLD col
               m_bDataFormatV2 = false;
               // A cell without a leading bracket marks the newer format; it is wrapped so that
               // the serializer can read it as a JSON array.
               if (attsSeen[0] != '[')
               {
                  attsSeen = "[" + attsSeen + "]";
                  m_bDataFormatV2 = true;
               }

               int[] colsSeen = m_oSerializer.Deserialize<int[]>(attsSeen);
               if (colsSeen.Length < 2)
               {
                  if (bAddToBuildReport)
                  {
                     m_strBuildReport.Append(Environment.NewLine + "Respondent '" + oRespRec.RespondentNumberingValueString + "' was not included in the build because fewer than two attributes were included in their exercise.");
                  }

                  return false;
               }

               // Maps 1-based attribute numbers to their positions. With 5 attributes and "2,4,5",
               // m_oRespAttIdxs becomes [-1,0,-1,1,2].
               m_oRespAttIdxs.SetSize(m_lNumAtts);
               for (int i = 0; i < m_lNumAtts; i++)
               {
                  m_oRespAttIdxs[i] = -1;
               }

               try
               {
                  // A number larger than the attribute count falls outside the array, and the
                  // respondent is rejected below.
                  for (int i = 0; i < colsSeen.Length; i++)
                  {
                     m_oRespAttIdxs[colsSeen[i] - 1] = i;
                  }
               }
               catch (Exception)
               {
                  if (bAddToBuildReport)
                  {
                     m_strBuildReport.Append(Environment.NewLine + "Respondent '" + oRespRec.RespondentNumberingValueString +
                                             "' was not included in the build because the number of attributes in the data was larger than the number specified in the exercise.");
                  }

                  results = false;
                  // Leaves the switch with results still false.
                  break;
               }

               // Partial data is allowed
               // At least one type of task needs to have data
               if (m_oExerciseAna.IncludeByo)
               {
                  // The packed BYO column alone is enough for the BYO section.
                  string cachevar = m_oRespRecHelper.GetSysByoKey();
                  if (oRespRec.Schema.Columns.Contains(cachevar) && oRespRec.NotEmpty(cachevar))
                  {
                     return true;
                  }

                  // Passes when every existing, included BYO column of a seen attribute is
                  // non-empty. With no such column at all, All over the empty set is true, so this
                  // check passes.
                  if (
                     colsSeen.Select(iAttIdx => m_oRespRecHelper.GetByoKey(iAttIdx - 1))
                             .Where(byokey => oRespRec.Schema.Columns.Contains(byokey) && IncludedColumn(oRespRec.Schema, byokey))
                             .All(byokey => !oRespRec.IsEmpty(byokey)))
                  {
                     return true;
                  }
               }
               
               if (m_oExerciseAna.IncludeScreener)
               {
                  string screenerkey = m_oRespRecHelper.GetScreenerKey(0, 0);
                  if (oRespRec.Schema.Columns.Contains(screenerkey) && IncludedColumn(oRespRec.Schema, screenerkey) && oRespRec.NotEmpty(screenerkey))
                  {
                     return true;
                  }
               }

               if (m_oExerciseAna.IncludeTournament)
               {
                  string tournamentkey = m_oRespRecHelper.GetTournamentKey(0);
                  if (oRespRec.Schema.Columns.Contains(tournamentkey) && IncludedColumn(oRespRec.Schema, tournamentkey) && oRespRec.NotEmpty(tournamentkey))
                  {
                     return true;
                  }
               }
               // Reached when no included section has data.
               if (bAddToBuildReport)
               {
                  m_strBuildReport.Append(Environment.NewLine + "Respondent '" + oRespRec.RespondentNumberingValueString +
                                          "' was not included in the build because of missing ACBC data.");
               }
               return false;
         }

         return results;
      }
       
      /// <summary>
      /// Only HB produces an engine blob; monotone regression and every other mode return null.
      /// </summary>
      private byte[] GetEngineSettings()
      {
         byte[] bytInfo = null;

         switch (m_enumType)
         {
            case EAnalysisSettings.Enum.ACBC_HB:
               GetAcbcHbEngineInfoBlob(ref bytInfo);
               break;
            case EAnalysisSettings.Enum.ACBC_MONOREG:
               break;
         }

         return bytInfo;
      }

      /// <summary>
      /// A column counts as included unless its "Included" extended property is present and false.
      /// </summary>
      private static bool IncludedColumn(DataTable oData, string strColumnName)
      {
         DataColumn col = oData.Columns[strColumnName];
         return !col.ExtendedProperties.ContainsKey("Included") || (bool)col.ExtendedProperties["Included"];
      }

      #endregion
   }
}
