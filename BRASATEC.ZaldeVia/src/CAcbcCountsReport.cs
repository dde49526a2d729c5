/*
 * Builds the ACBC counts report. Each respondent with usable ACBC data becomes one row, which
 * WriteReportField writes at the same time to a UTF-8 CSV file and to the Individual Results sheet
 * through the shared m_lRow/m_lCol cursor. ComputeClicked maps which attributes condition others,
 * runs CreateReport, removes an empty Excluded sheet, saves the grid as .xlsx and .xls and shows
 * it. CreateReport fills the Summed Price and Level Frequencies sheets in separate passes. It then
 * refills the shared per-attribute arrays for each respondent before writing the BYO, screener,
 * must-have, unacceptable and tournament sections. FinalizeResultsGrid reads those columns back in
 * the same section order to build the Summary sheet.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using RespondentRecord = BRASATEC.ZaldeVia.Data.RespondentRecord;
using RespondentsDataView = BRASATEC.ZaldeVia.Data.RespondentsDataView;
using JavaScriptSerializer = System.Web.Script.Serialization.JavaScriptSerializer;
using FarPoint.Excel;
using FarPoint.Win.Spread;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One instance runs one report through ComputeClicked. The fields below carry state between
    /// the helper calls, so the helpers are only meaningful when called in the order CreateReport
    /// uses.
    /// </summary>
    public class CAcbcCountsReport : CAnalyzer 
    {
        #region Fields

        /// <summary>
        /// Sheet positions in the results grid. PricesSheet is last so that setting the sheet count
        /// to SheetCount - 1 drops it when the exercise has no summed price attribute.
        /// ExcludedSheet is removed only after all writing is done, so these constants stay valid
        /// while the report is built.
        /// </summary>
        const int SummarySheet = 0;
        const int IndividualsSheet = 1;
        const int ExcludedSheet = 2;
        const int LevelCountsSheet = 3;
        const int PricesSheet = 4;
        const int SheetCount = 5;

        /// <summary>
        /// Layout of the Individual Results and Summary sheets. Column 0 is a narrow spacer, so the
        /// Summary sheet uses columns 1 to 4 for description, frequency, base and percent.
        /// </summary>
        const int NumHeaderRowsIndSheet = 1;
        const int NumHeaderColsFrozenIndSheet = 1;
        const int NumColsSummarySheet = 4;
        const int NumDecimalPlaces = 2;
        const int DescCol = 1;
        const int FreqCol = 2;
        const int BaseCol = 3;
        const int PctCol = 4;

        /// <summary>
        /// Per-respondent code for every attribute level: 0 for neutral or acceptable, 1 for
        /// must-have, -1 for unacceptable. A summed price attribute has a single slot. The array is
        /// rebuilt for each respondent by GetMustHavesUnacceptables.
        /// </summary>
        CLongArray[] m_aoMhUnacc;
        /// <summary>
        /// Per attribute, whether BYO columns carry real selections. It is taken from the ACBC
        /// attribute's IncludeInByo setting, and is true for every non-ACBC attribute.
        /// </summary>
        CBooleanArray m_oIncludeInByo;
        /// <summary>
        /// Per attribute, true when the current respondent was not shown the attribute at all,
        /// meaning its position in the shown list is -1.
        /// </summary>
        CBooleanArray m_oMissingAtts;
        /// <summary>
        /// Per attribute and level, true when the current respondent could not see that level. This
        /// covers levels of an unshown attribute and levels left out of a constructed level list.
        /// </summary>
        CBooleanArray[] m_aoMissingLevs;
        /// <summary>
        /// The CSV output. It receives exactly the same fields as the Individual Results sheet, in
        /// the same order.
        /// </summary>
        CoUtf8File m_filReport;
        /// <summary>
        /// Wrapper around the results dialog's grid. Most writes go to whichever sheet is currently
        /// selected, which is why the code keeps switching Sheet back and forth.
        /// </summary>
        CFarPointSpread m_fpResults;
        /// <summary>
        /// Number of columns in one attribute section of the Individual Results sheet.
        /// WriteReportHeaderAttributes resets and recounts it for each section, and every section
        /// covers the same attributes, so the last count applies to all of them.
        /// </summary>
        int m_lNumAttCols;
        /// <summary>
        /// Offset of the summed price column inside an attribute section, or -1 when there is none.
        /// PaintResultsAttTable adds it to the section start to find the price column.
        /// </summary>
        int m_lPriceColIdx;
        /// <summary>
        /// Current row and column of the write cursor on the Individual Results sheet. Row 1 is the
        /// header row and respondent rows start at row 2.
        /// </summary>
        int m_lRow;
        int m_lCol;

        #endregion

        #region Member Data

        private CAttributeManager m_oAttMgr;
        private CAcbcExercise m_oExercise;
        private CAcbcExerciseAna m_oExerciseAna;
        private dlgAnalysis m_oAnalysisDlg;
        private CListManager m_oListMgr;
        private CAcbcRespRecHelper m_oRespRecHelper;
        /// <summary>
        /// Parses the JSON arrays stored in respondent fields, such as shown-attribute lists,
        /// must-have triples and level counts.
        /// </summary>
        private readonly JavaScriptSerializer m_oSerializer = new JavaScriptSerializer();
        /// <summary>
        /// For the current respondent, maps each attribute in study order to its position in the
        /// respondent's shown order, or -1 if the attribute was not shown. It is rebuilt by every
        /// GetRespAttIdxs call.
        /// </summary>
        private CLongArray m_oRespAttIdxs;
        /// <summary>
        /// For each attribute index i, the set of other attributes whose AltSpecDesigns has key i.
        /// BuildAltSpecGraph turns these sets into trees that restrict must-have and unacceptable
        /// bases. Every attribute gets an entry, even if its set is empty.
        /// </summary>
        private readonly Dictionary<int, SortedSet<int>> m_oPrimaryAtts = new Dictionary<int, SortedSet<int>>();
        /// <summary>
        /// Maps a must-have or unacceptable header text to its column on the Individual Results
        /// sheet. CountRespondent uses it to locate a level's cell. When two headers have the same
        /// text, the later column wins.
        /// </summary>
        private readonly Dictionary<string, int> m_oAttLevsToColIdx = new Dictionary<string, int>();
        /// <summary>
        /// Index of the first summed price attribute. Every use compares it with -1, which means
        /// the exercise has no summed price.
        /// </summary>
        private int m_iSummedPriceIdx;
        private string m_strOutputFolder;
        /// <summary>
        /// Becomes true as soon as any attribute has an AltSpecDesigns entry. It gates the
        /// restricted base counts and the "among those who found" labels.
        /// </summary>
        private bool m_bAltSpecDesigns;
        /// <summary>
        /// One tree per attribute, in attribute order, built by BuildAltSpecGraph after all level
        /// counting is done.
        /// </summary>
        private List<AttributeTreeNode> m_oAltSpecGraph;

        private string m_strResultsDlgName = "";

        #endregion

        #region analysis workers

        /// <summary>
        /// Entry point of the report. It prepares the output folder and dialog, builds
        /// m_oPrimaryAtts, runs CreateReport, and then post-processes, saves and shows the grid.
        /// Any exception from CreateReport leaves the status hidden and propagates to the caller
        /// before anything is saved.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {

            // Show the dlgAnalysis window before beginning report.
            oAnalysisDlg.ShowStatus = true;
            oAnalysisDlg.Status = "Preparing respondent data...";
            m_oAnalysisDlg = oAnalysisDlg;

            // Base name shared by the CSV written in CreateReport and the two spreadsheets saved
            // below. For example, an exercise named Cars gives Cars_counts.csv and
            // Cars_counts_report.xlsx.
            string strFileName = oExercise.Name + "_counts";
            const string OutputFolderSuffix = "_counts";
            // The names of the three files this report produces, passed along when the output
            // folder is created.
            string[] outputFiles = new string[] {
                                   strFileName + "_report.xlsx",
                                   strFileName + "_report.xls",
                                   strFileName + ".csv"
                               };

            m_strOutputFolder = CreatePathFolders(oExercise.Name, OutputFolderSuffix, oAnalysisDlg, outputFiles);

            m_strResultsDlgName = "ACBC Counts Report";
            dlgAnalysisResults dlgResults = new dlgAnalysisResults();
            dlgResults.Text = m_strResultsDlgName;
            dlgResults.HelpContextId = "HID_ACBC_COUNTS";
            dlgResults.OutputFolder = m_strOutputFolder;

            // The grid wrapper is bound to the dialog's grid before any helper writes, because
            // every sheet operation below goes through m_fpResults.
            m_fpResults = new CFarPointSpread();
            m_fpResults.Spread = dlgResults.fpGrid;

            m_oExercise = (CAcbcExercise)oExercise;
            m_oExerciseAna = (CAcbcExerciseAna)oExerciseAna;

            // The result is compared with -1 throughout to mean that no summed price attribute
            // exists. The result controls the sheet count and whether RunAcbcPricesReport runs.
            m_iSummedPriceIdx = m_oExercise.AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE);

            // The dictionaries are readonly members that may survive an earlier run, so they are
            // emptied before being refilled.
            m_oPrimaryAtts.Clear();
            m_oAttLevsToColIdx.Clear();
            CAttributeArray atts = m_oExercise.AttributeListManager.Attributes;
            // Inverts each attribute's AltSpecDesigns keys into m_oPrimaryAtts. For example, if
            // attribute 2 has AltSpecDesigns {0: {1, 3}}, then m_oPrimaryAtts[0] becomes {2}.
            // Attribute 0's must-have and unacceptable base is then limited to respondents who
            // found level 1 or 3 of attribute 2 acceptable.
            for (int i = 0; i < atts.Count; i++)
            {
                SortedSet<int> altspecs = new SortedSet<int>();
                for (int j = 0; j < atts.Count; j++)
                {
                    // An attribute is never listed as conditioning itself, and only ACBC and
                    // summed price attributes are cast to CBaseAttribute to read AltSpecDesigns.
                    if (i != j)
                    {
                        EAttributeType.Enum type = atts[j].AttributeType;
                        if (type == EAttributeType.Enum.ACBC || type == EAttributeType.Enum.SUMMED_PRICE)
                        {
                            CBaseAttribute att = (CBaseAttribute)atts[j];
                            if (att.AltSpecDesigns.ContainsKey(i))
                            {
                                altspecs.Add(j);
                                m_bAltSpecDesigns = true;
                            }
                        }
                    }
                }
                // Added even when the set is empty, because BuildAltSpecAttText and
                // CountAltSpecAttSample index m_oPrimaryAtts for every attribute.
                m_oPrimaryAtts.Add(i, altspecs);
            }

            // Create the report, then run through it to create summary information.
            CreateReport();

            // Delete the excluded respondents sheet, if empty.
            m_fpResults.Sheet = ExcludedSheet;
            // The Excluded sheet starts with only its banner row, so a MaxRows of 1 means no
            // respondent was excluded. It is removed after all writing because the sheet constants
            // assume fixed positions.
            if (m_fpResults.MaxRows == 1)
                m_fpResults.Spread.Sheets.RemoveAt(ExcludedSheet);

            // Remove sheet protections
            m_fpResults.Sheet = SummarySheet;
            // Protection is cleared on each remaining sheet of the grid, including those whose
            // indexes shifted after the removal above.
            for (int i=0; i < m_fpResults.SheetCount; i++)
            {
                dlgResults.fpGrid.Sheets[i].Protect = false;
            }

            // Save the results grid to an Excel spreadsheet.
            oAnalysisDlg.Status = "Saving results...";
            // The same grid is saved twice, once in the OOXML format and once in the older binary
            // format, matching the first two names in outputFiles.
            dlgResults.fpGrid.SaveExcel(Path.Combine(m_strOutputFolder, strFileName + "_report.xlsx"), FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat |
                                                                                                       FarPoint.Excel.ExcelSaveFlags.SaveAsViewed |
                                                                                                       FarPoint.Excel.ExcelSaveFlags.NoFormulas);

            dlgResults.fpGrid.SaveExcel(Path.Combine(m_strOutputFolder, strFileName + "_report.xls"), FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);

            // Reset analysis status.
            oAnalysisDlg.ShowStatus = false;

            // Show the Counts Report results.
            dlgResults.ShowDialog(oAnalysisDlg);
            dlgResults.Dispose();

        } // public override void ComputeClicked

        public override void Dispose()
        {
            // This disposes the dialog passed into ComputeClicked, if it ran.
            m_oAnalysisDlg?.Dispose();

        } // public override void Dispose

        #endregion

        #region analysis helpers

        /// <summary>
        /// Writes the BYO columns for one respondent: one 0/1 column per level of each ACBC
        /// attribute, and one value column for the summed price. It relies on m_oRespAttIdxs and
        /// the missing arrays having been filled for this respondent.
        /// </summary>
        private void ByoReport(RespondentRecord oRespRec)
        {
            // When BYO is off, no fields are written. WriteReportHeader and PaintResultsByo skip
            // the section under the same setting, so the columns stay aligned.
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeByo) 
                return;

            // The system BYO field holds comma-separated values in the respondent's shown
            // attribute order. For example, "2,1,150" with m_oRespAttIdxs[i] = 1 gives attribute i
            // the value 1.
            string strSysByoKey = m_oRespRecHelper.GetSysByoKey();

            double[] alActualAtts = null;
            if (oRespRec.Schema.Columns.Contains(strSysByoKey) && oRespRec.NotEmpty(strSysByoKey))
                alActualAtts = oRespRec.GetString(strSysByoKey).Split(',').Select(s => GlobalMethods.StringToDouble(s, false)).ToArray();

            // The loop must write exactly as many fields per attribute as
            // WriteReportHeaderAttributes wrote headers.
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                string strByoKey = m_oRespRecHelper.GetByoKey(i);
                EAttributeType.Enum type = m_oExercise.AttributeListManager.Attributes[i].AttributeType;
                int iSelected;
                switch (type)
                {
                    case EAttributeType.Enum.ACBC:
                        // The value from the system BYO list is used first. The per-attribute BYO
                        // field is used only when that yields nothing, meaning the list is
                        // missing, the attribute was not shown, or the stored value is -1.
                        iSelected = -1;
                        if (alActualAtts != null && m_oRespAttIdxs[i] != -1)
                            iSelected = Convert.ToInt32(alActualAtts[m_oRespAttIdxs[i]]);

                        if (iSelected == -1 && !oRespRec.IsNull(strByoKey))
                            iSelected = oRespRec.GetInt32(strByoKey);

                        // Each level gets one field. Exclusion from BYO takes precedence and gives
                        // a blank, then the entirely-missing setting, then the partially-missing
                        // setting, and otherwise a real 0 or 1.
                        for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                        {
                            if (!m_oIncludeInByo[i])
                            {
                                WriteMissingCode(EAcbcReportMissingCode.Enum.MISSING);
                            }
                            else if (m_oMissingAtts[i])
                            {
                                WriteMissingCode(m_oExerciseAna.AcbcCountsReportSettings.ByoEntirelyMissingAtts);
                            }
                            else if (m_aoMissingLevs[i][j])
                            {
                                WriteMissingCode(m_oExerciseAna.AcbcCountsReportSettings.ByoPartiallyMissingLevs);
                            }
                            else
                            {
                                // Selections are 1-based level numbers. With three levels and a
                                // selection of 2, the fields written are 0, 1, 0.
                                WriteReportField((j + 1 == iSelected) ? "1" : "0", false, false);
                            }
                        }
                        break;
                    case EAttributeType.Enum.SUMMED_PRICE:
                        // A missing summed price value aborts the whole report. CreateReport's
                        // catch closes the CSV and rethrows.
                        if (oRespRec.IsNull(strByoKey))
                            throw new Exception("Internal Respondent Number '" + oRespRec.GetString("sys_RespNum") + "' does not have a value for the field '" + strByoKey + "'.  Please contact Contoso Research for help.");

                        double dSelected = oRespRec.GetDouble(strByoKey);

                       WriteReportField(DoubleExtensions.ToFloatingPointString(dSelected, 15), false, false);
                        break;
                }
            }
        } // private void ByoReport (RespondentDataRow oRespRec)

        // Creates the Counts Report output and writes it to the specified output file.
        private void CreateReport()
        {
            m_oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            m_oAttMgr = m_oExercise.AttributeListManager.CreateAttributeManager(m_oListMgr, false);

            // The CSV is created before the try block, so if creation fails there is no file to
            // close.
            string strReportFileName = Path.Combine(m_strOutputFolder, m_oExercise.Name + "_counts.csv");
            m_filReport = new CoUtf8File();
            m_filReport.Create(strReportFileName, false);

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                m_oAnalysisDlg.Status = "Initializing reports...";
                // Sheets are created and named before anything is written, because
                // WriteReportHeader writes into the Individual Results sheet.
                InitializePaintResults();
                m_fpResults.Sheet = IndividualsSheet;

                // Write header for Individuals worksheet of the counts report.
                m_oAnalysisDlg.Status = "Formatting report headers...";
                // The header must come first. It also fills m_oAttLevsToColIdx and m_lNumAttCols,
                // which FinalizeResultsGrid and CountRespondent depend on later.
                WriteReportHeader();

                // The helper supplies every respondent field name. It must exist before
                // GetDataTable, which asks it for BYO keys while validating attribute types.
                m_oRespRecHelper = new CAcbcRespRecHelper();
                m_oRespRecHelper.ExerciseName = m_oExercise.Name;

                // Load the Include In Byo array.
                InitializeIncludeInByoArray();
                // The per-respondent arrays are sized once from the attribute manager. Later calls
                // only reset and refill them.
                InitializeMustHavesUnacceptablesArray();
                InitializeMissingAttLevArrays();

                RespondentsDataView oDataTable = GetDataTable();

                // Print to Summary Statistics Sheet
                m_oAnalysisDlg.Status = "Reading respondent data...";
                // Only runs when a summed price attribute exists, because PricesSheet is created
                // only in that case.
                if (m_iSummedPriceIdx != -1)
                {
                    RunAcbcPricesReport(oDataTable);
                }
                RunLevelCounts(oDataTable);

                // Summarize ACBC results for the Summary Feasible Concepts Worksheet.
                m_oAltSpecGraph = BuildAltSpecGraph();
                // The two passes above left a different sheet selected. WriteReportField writes to
                // the current sheet, so Individual Results is selected again before respondent
                // rows are written.
                m_fpResults.Sheet = IndividualsSheet;

                int i = 1;
                // Respondents are visited in view order. Row order on the Individual Results sheet
                // follows this loop, and excluded respondents get no row there.
                foreach (RespondentRecord oRespRec in oDataTable)
                {
                    m_oAnalysisDlg.Status = String.Format("Running Counts Report for Respondent {0} of {1}",
                                                          i, oDataTable.Count);
                    i++;

                    // A respondent whose shown-attribute list has fewer than two entries gets no
                    // report row and is listed on the Excluded sheet instead.
                    if(RespHasValidAcbcData(oRespRec))
                    {
                        // The order of these calls matters. The first field starts a new CSV line
                        // and grid row. GetRespAttIdxs must run before the missing-level arrays
                        // are derived from it. Those arrays feed GetMustHavesUnacceptables. The
                        // five sections are written in the same order as the header sections.
                        string strRespNumber = oRespRec.RespondentNumberingValueString;
                        WriteReportField(strRespNumber, true, false);
                        GetRespAttIdxs(oRespRec);
                        GetMissingAttLevArrays(oRespRec);
                        ByoReport(oRespRec);
                        ScreenerReport(oRespRec);
                        double dPriceValue;
                        // dPriceValue is the summed price threshold taken from a price
                        // unacceptable answer, or 0 when there is none. Both the must-have and the
                        // unacceptable columns print it.
                        GetMustHavesUnacceptables(oRespRec, out dPriceValue);
                        MustHavesReport(dPriceValue);
                        UnacceptablesReport(dPriceValue);
                        TournamentReport(oRespRec);
                    }
                    else
                    {
                        // The excluded respondent's internal number is appended as a new row in
                        // column 1 of the Excluded sheet. The previous sheet is then restored so
                        // later WriteReportField calls land on Individual Results.
                        int previousSheet = m_fpResults.Sheet;
                        
                        m_fpResults.Sheet = ExcludedSheet;
                        m_fpResults.MaxRows++;
                        m_fpResults.SetLong(m_fpResults.MaxRows, DescCol, (int)oRespRec.InternalRespondentNumber);

                        m_fpResults.Sheet = previousSheet;
                    }
                } // foreach


                // Close the output file.
                m_filReport.Close();

                // Fill in other result worksheets.
                m_oAnalysisDlg.Status = "Computing Final Count Summaries...";
                // Runs only after the CSV is closed and every respondent row is on the grid,
                // because the summary is computed by reading the Individual Results columns back.
                FinalizeResultsGrid();
                m_oAnalysisDlg.Status = "Counts Report Finished.";

                Cursor.Current = Cursors.Default;
            }
            catch (Exception)
            {
                // On any failure the cursor and status display are restored and the CSV is closed.
                // The exception is rethrown, so ComputeClicked saves and shows nothing.
                Cursor.Current = Cursors.Default;
                if (m_filReport != null) m_filReport.Close();
                m_oAnalysisDlg.ShowStatus = false;
                throw;
            }

        } // private void CreateReport

        private void FinalizeResultsGrid()
        {
            // The Prices, Excluded and Individual Results sheets have their headers cleared only
            // when they exist. PricesSheet exists only with a summed price attribute.
            if (m_iSummedPriceIdx != -1)
            {
                // Delete the header row
                m_fpResults.Sheet = PricesSheet;
                m_fpResults.ClearHeaders();
            }

            // Delete the header row
            m_fpResults.Sheet = ExcludedSheet;
            m_fpResults.ClearHeaders();

            // Delete the header row
            m_fpResults.Sheet = IndividualsSheet;
            m_fpResults.ClearHeaders();

            // Setup headers/cell formatting
            m_fpResults.Sheet = SummarySheet;
            // Row 1 of the Summary sheet stays blank. Row 2 carries the title and rows 3 to 5 the
            // study, exercise and results-file lines. Each line is spanned across all four summary
            // columns.
            int iRow = 0;

            // Write the general header on the summary screen.    
            iRow = iRow + 1;
            m_fpResults.MaxRows = iRow;
            int lCol = DescCol;
            iRow = iRow + 1;
            m_fpResults.MaxRows = iRow;
            m_fpResults.SetHeader(iRow, lCol, m_strResultsDlgName + " Summary Results");
            m_fpResults.AddCellSpan(iRow, DescCol, 1, m_fpResults.MaxCols);

            lCol = DescCol;
            iRow = iRow + 1;
            m_fpResults.MaxRows = iRow;
            m_fpResults.SetText(iRow, lCol, "Study Name: " + CGlobalVariables.Singleton.Study.Name);
            m_fpResults.AddCellSpan(iRow, DescCol, 1, m_fpResults.MaxCols);
            iRow = iRow + 1;
            m_fpResults.MaxRows = iRow;
            m_fpResults.SetText(iRow, lCol, "Exercise Name: " + m_oExercise.Name);
            m_fpResults.AddCellSpan(iRow, DescCol, 1, m_fpResults.MaxCols);
            iRow = iRow + 1;
            m_fpResults.MaxRows = iRow;
            m_fpResults.SetText(iRow, lCol, "Results File:" + Path.Combine(m_strOutputFolder, m_oExercise.Name + "_counts.csv"));
            m_fpResults.AddCellSpan(iRow, DescCol, 1, m_fpResults.MaxCols);

            // Column 1 of Individual Results holds RespNum. Each Paint method advances this column
            // past the columns it reads, so the methods must run in the same section order that
            // WriteReportHeader used. A section switched off wrote no columns and reads none.
            int lIndSheetCol = DescCol;

            m_fpResults.Sheet = SummarySheet;

            // Each method appends its block below lRow and returns the last row used, so the
            // blocks stack down the Summary sheet.
            PaintResultsByo(ref lIndSheetCol, ref iRow);
            PaintResultsScreener(ref lIndSheetCol, ref iRow);
            PaintResultsMh(ref lIndSheetCol, ref iRow);
            PaintResultsUnacc(ref lIndSheetCol, ref iRow);
            PaintResultsTournament(ref lIndSheetCol, ref iRow);

            m_fpResults.ClearHeaders();
        }

        /// <summary>
        /// Checks that every attribute is ACBC or summed price, and only then loads respondent data
        /// through the base class with the exercise's numbering and filter. The error names the
        /// attribute's BYO column.
        /// </summary>
        private RespondentsDataView GetDataTable()
        {
            m_oAnalysisDlg.Status = "Retrieving respondent data from database";

            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                string byoKey = m_oRespRecHelper.GetByoKey(i);

                EAttributeType.Enum type = m_oExercise.AttributeListManager.Attributes[i].AttributeType;

                if (type != EAttributeType.Enum.ACBC && type != EAttributeType.Enum.SUMMED_PRICE)
                    throw new Exception("The attribute associated with the column " + byoKey + " is not a valid attribute type.  Please contact Contoso Research for assistance.");
            }

            // No extra read-only or categorical variables are requested. The view carries only
            // what the base class loads for these settings.
            return GetDataTable(
                m_oAnalysisDlg,
                m_oExerciseAna.RespNumbering,
                m_oExerciseAna.RespNumVar,
                new string[0], // selected read only vars
                new string[0], // selected catvar names
                m_oExerciseAna.RespFilter
                );
        }

        /// <summary>
        /// Returns one value per attribute in study order for a respondent's concept. A design id
        /// of 0 is the BYO concept, and higher ids are 1-based positions in the unpacked tournament
        /// concepts. Attributes that were not shown, or have no value, get 0. The method returns
        /// null when no concepts can be unpacked.
        /// </summary>
        private List<double> GetDesign(RespondentRecord oRespRec, int lDesignId)
        {
            if (lDesignId == 0)
            {
                // BYO Task
                GetRespAttIdxs(oRespRec);
                // The BYO values come from the comma-separated system BYO list indexed by shown
                // position. When that list is absent, each attribute's own BYO field is used
                // instead.
                double[] alActualAtts = null;

                string strSysByoKey = m_oRespRecHelper.GetSysByoKey();
                if (oRespRec.Schema.Columns.Contains(strSysByoKey) && oRespRec.NotEmpty(strSysByoKey))
                    alActualAtts = oRespRec.GetString(strSysByoKey).Split(',').Select(s => GlobalMethods.StringToDouble(s, false)).ToArray();

                List<double> listActualDesign = new List<double>();
                for (int i = 0; i < m_oRespAttIdxs.Count; i++)
                {
                    // For example, with system list values 3, 1 and 250 and shown positions [1,
                    // -1, 0], the result is [1, 0, 3].
                    if (alActualAtts != null)
                    {
                        listActualDesign.Add(m_oRespAttIdxs[i] != -1 ? alActualAtts[m_oRespAttIdxs[i]] : 0);
                    }
                    else
                    {
                        string strByoKey = m_oRespRecHelper.GetByoKey(i);

                        if (m_oRespAttIdxs[i] != -1 && oRespRec.Schema.Columns.Contains(strByoKey) && oRespRec.NotEmpty(strByoKey))
                            listActualDesign.Add(oRespRec.GetDouble(strByoKey));
                        else
                            listActualDesign.Add(0);
                    }
                } // for

                return listActualDesign;
            }   // if

            // Choice Tournament
            List<double[]> actualConcepts = m_oRespRecHelper.UnpackDesigns(oRespRec);

            // Each unpacked concept starts with its concept number, followed by attribute values
            // in shown order.
            if (actualConcepts != null)
            {
                // Get the winner
                double[] winner = actualConcepts[lDesignId - 1];

                GetRespAttIdxs(oRespRec);

                // The leading concept number is dropped, so shown position k is at actualAtts[k].
                double[] actualAtts = winner.Skip(1).ToArray();
                List<double> actualDesign = new List<double>();
                for (int i = 0; i < m_oRespAttIdxs.Count; i++)
                {
                    if (m_oRespAttIdxs[i] != -1)
                    {
                        int aId = m_oRespAttIdxs[i];
                        actualDesign.Add(actualAtts[aId]);
                    }
                    else
                    {
                        actualDesign.Add(0);
                    }
                }

                return actualDesign;
            }

            return null;
        }

        /// <summary>
        /// Refills m_oMissingAtts and m_aoMissingLevs for the current respondent from
        /// m_oRespAttIdxs. GetRespAttIdxs must therefore run first for the same respondent.
        /// </summary>
        private void GetMissingAttLevArrays(RespondentRecord oRespRec)
        {
            ResetMissingAttLevArrays();

            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                // A shown summed price attribute marks nothing. Only ACBC attributes with a
                // constructed level list can have partially missing levels.
                if (m_oRespAttIdxs[i] != -1)
                {
                    IAttribute oAtt = m_oExercise.AttributeListManager.Attributes[i];

                    if (oAtt.AttributeType == EAttributeType.Enum.ACBC)
                    {
                        IList oLevelList = m_oListMgr.GetListByName(oAtt.LevelListName);

                        // The respondent field named after the constructed list holds the 1-based
                        // level numbers that were available. An empty value aborts the report.
                        if (oLevelList.ListType == EListType.Enum.CONSTRUCTED)
                        {
                            if (oRespRec.IsEmpty(oLevelList.Name))
                            {
                                throw new Exception(String.Format("Internal Respondent Number '{0}' does not have a value for the field '{1}'.  Please contact Contoso Research for help.",
                                                                  oRespRec.GetString("sys_RespNum"), oLevelList.Name));
                            }

                            // For example, "1,3" for a four-level attribute marks level indexes 1
                            // and 3, which are levels 2 and 4, as missing. A non-numeric entry
                            // makes int.Parse throw.
                            HashSet<int> relevantLevs = new HashSet<int>(oRespRec.GetString(oLevelList.Name).Split(',').Select(int.Parse));
                            for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                            {
                                if (!relevantLevs.Contains(j + 1))
                                    m_aoMissingLevs[i][j] = true;
                            }
                        }
                    }
                }
                else
                {
                    // An attribute that was not shown is entirely missing, and every level slot is
                    // flagged too.
                    m_oMissingAtts[i] = true;

                    for (int j = 0; j < m_aoMissingLevs[i].Count; j++)
                    {
                        m_aoMissingLevs[i][j] = true;
                    }
                }
            } // for
        }

        /// <summary>
        /// Rebuilds m_aoMhUnacc for one respondent from the must-have and unacceptable answers. The
        /// steps are: apply the missing-level settings, mark levels ruled out by each answer as -1,
        /// keep unacceptables ordered by preference, and then mark implied must-haves as 1. The
        /// price threshold from a summed price unacceptable is returned through dPriceValue.
        /// </summary>
        private void GetMustHavesUnacceptables(RespondentRecord oRespRec, out double dPriceValue)
        {
            // Resetting first matters because the arrays are shared across respondents. The
            // missing-level settings are then applied, so missing levels may start out as -1.
            ResetMustHavesUnacceptablesArray();
            MissingAttLevArraysToMustHavesUnacceptablesArray();

            dPriceValue = 0;

            int iIdx;
            EAprioriRanking.Enum aPriority;
            IAttribute att;
            string strData;

            // Determine type of data stored in the Must Haves.
            string strMustHave = m_oRespRecHelper.GetMustHaveKey(0);
            // When the first must-have or the first unacceptable column is Int64, both kinds of
            // answer are read as a 1-based pick from a JSON list in the matching "_shown" column.
            // Otherwise they are read as literal comma-separated values.
            bool bIncludeJson = false;
            if (oRespRec.Schema.Columns.Contains(strMustHave) && oRespRec.Schema.Columns[strMustHave].DataType == typeof(Int64))
            {
                bIncludeJson = true;
            }

            // Determine type of data stored in the Unacceptables.
            string strUnacceptable = m_oRespRecHelper.GetUnacceptableKey(0);
            if (oRespRec.Schema.Columns.Contains(strUnacceptable) && oRespRec.Schema.Columns[strUnacceptable].DataType == typeof(Int64))
            {
                bIncludeJson = true;
            }

            // Empty must-have answers are skipped. Answers that do not decode to exactly three
            // numbers are ignored.
            for (int i = 0; i < m_oExercise.DesignParams.NumMustHaves; i++)
            {
                string strMhUnaccKey = m_oRespRecHelper.GetMustHaveKey(i);
                if (oRespRec.NotEmpty(strMhUnaccKey))
                {
                    int[] alMustHaves;
                    if (bIncludeJson)
                    {
                        Int64 lMustHave = oRespRec.GetInt32(strMhUnaccKey);
                        // A stored 0 yields a one-element array, which fails the length-3 check
                        // below, so the question contributes nothing.
                        if (lMustHave == 0)
                        {
                            alMustHaves = new int[1];
                        }
                        else
                        {
                            // For example, a stored 2 with a shown value of [[1,3,0],[2,1,1]]
                            // picks [2,1,1].
                            strData = oRespRec.GetString(strMhUnaccKey + "_shown");
                            int[][] jagged = m_oSerializer.Deserialize<int[][]>(strData);
                            alMustHaves = jagged[lMustHave - 1];
                        }
                    }
                    else
                    {
                        // The literal form is wrapped in brackets so it parses as a JSON array.
                        // For example, "2,1,1" becomes [2,1,1].
                        string strMH = "[" + oRespRec.GetString(strMhUnaccKey) + "]";
                        alMustHaves = m_oSerializer.Deserialize<int[]>(strMH);
                    }

                    // The triple holds a 1-based attribute number, a 1-based must-have level and a
                    // rule. The must-have level itself is not set to 1 here. Only the levels it
                    // rules out become -1, and later steps derive the 1.
                    if (alMustHaves.Length == 3)
                    {
                        int iAttIdx = alMustHaves[0] - 1;
                        ESequenceOrder.Enum seqOrder = ((CAcbcAttribute)m_oExercise.AttributeListManager.Attributes[iAttIdx]).SequenceOrder;
                        int iMhLevIdx = alMustHaves[1] - 1;
                        int lRule = alMustHaves[2];
                        
                        bool bMarkLowUnacc = false;
                        bool bMarkHighUnacc = false;
                        // Rule 0 rules out both sides of the level. Rules 1 and 2 rule out one
                        // side depending on the attribute's sequence order, and any other sequence
                        // order marks nothing. For example, with five levels, must-have level 3
                        // and rule 0, the slots become [-1, -1, 0, -1, -1].
                        switch (lRule)
                        {
                            case 0:
                                bMarkLowUnacc = true;
                                bMarkHighUnacc = true;
                                break;
                            case 1:
                                switch (seqOrder)
                                {
                                    case ESequenceOrder.Enum.LOW_TO_HIGH:
                                        bMarkLowUnacc = true;
                                        break;
                                    case ESequenceOrder.Enum.HIGH_TO_LOW:
                                        bMarkHighUnacc = true;
                                        break;
                                }
                                break;
                            case 2:
                                switch (seqOrder)
                                {
                                    case ESequenceOrder.Enum.LOW_TO_HIGH:
                                        bMarkHighUnacc = true;
                                        break;
                                    case ESequenceOrder.Enum.HIGH_TO_LOW:
                                        bMarkLowUnacc = true;
                                        break;
                                }
                                break;
                        } // switch

                        // Lower levels are index 0 up to, but not including, the must-have index.
                        if (bMarkLowUnacc)
                        {
                            for (int j = 0; j < iMhLevIdx; j++)
                            {
                                m_aoMhUnacc[iAttIdx][j] = -1;
                            }
                        }

                        // Higher levels run from just after the must-have index to the last slot.
                        if (bMarkHighUnacc)
                        {
                            for (int j = iMhLevIdx + 1; j < m_aoMhUnacc[iAttIdx].Count; j++)
                            {
                                m_aoMhUnacc[iAttIdx][j] = -1;
                            }
                        }
                    }
                } // if
            } // for

            // Each unacceptable answer is a pair: a 1-based attribute number and a level number or
            // price. Empty answers and answers that do not decode to exactly two values are
            // skipped.
            for (int i = 0; i < m_oExercise.DesignParams.NumUnacceptables; i++)
            {
                string strMhUnaccKey = m_oRespRecHelper.GetUnacceptableKey(i);
                if (oRespRec.NotEmpty(strMhUnaccKey))
                {
                    double[] alUnaccs;
                    if (bIncludeJson)
                    {
                        int iUnacceptable = oRespRec.GetInt32(strMhUnaccKey);
                        // As with must-haves, a stored 0 gives a one-element array, which is then
                        // ignored.
                        if (iUnacceptable == 0)
                        {
                            alUnaccs = new double[1];
                        }
                        else
                        {
                            strData = oRespRec.GetString(strMhUnaccKey + "_shown");
                            double[][] jagged = m_oSerializer.Deserialize<double[][]>(strData);
                            alUnaccs = jagged[iUnacceptable - 1];
                        }
                    }
                    else
                    {
                        string strUnacceptables = oRespRec.GetString(strMhUnaccKey);
                        // The literal form is "attribute,value". For example, "4,2" makes level 2
                        // of attribute 4 unacceptable.
                        alUnaccs = strUnacceptables.Split(',').Select(s => GlobalMethods.StringToDouble(s, false)).ToArray();
                    }

                    if (alUnaccs.Length == 2)
                    {
                        iIdx = Convert.ToInt32(alUnaccs[0]) - 1;
                        att = m_oExercise.AttributeListManager.Attributes[iIdx];
                        switch (att.AttributeType)
                        {
                            // The named level is marked unacceptable, along with every level worse
                            // than it by preference order. For example, four levels ordered
                            // worst-to-best with level 2 unacceptable become [-1, -1, 0, 0].
                            case EAttributeType.Enum.ACBC:
                                CAcbcAttribute a = (CAcbcAttribute)att;
                                int iUnaccLevIdx = Convert.ToInt32(alUnaccs[1]) - 1;
                                m_aoMhUnacc[iIdx][iUnaccLevIdx] = -1;

                                aPriority = a.PreferenceOrder;

                                switch (aPriority)
                                {
                                    case EAprioriRanking.Enum.WORST_TO_BEST:
                                        for (int k = 0; k < iUnaccLevIdx; k++)
                                        {
                                            m_aoMhUnacc[iIdx][k] = -1;
                                        }
                                        break;
                                    case EAprioriRanking.Enum.BEST_TO_WORST:
                                        for (int k = iUnaccLevIdx + 1; k < m_aoMhUnacc[iIdx].Count; k++)
                                        {
                                            m_aoMhUnacc[iIdx][k] = -1;
                                        }
                                        break;
                                }
                                break;
                            // For summed price, the second value is the price threshold. It
                            // overwrites dPriceValue, so if several price answers exist the last
                            // one counts.
                            case EAttributeType.Enum.SUMMED_PRICE:
                                dPriceValue = alUnaccs[1];

                                m_aoMhUnacc[iIdx][0] = -1;
                                break;
                        } // switch
                    }
                } // if
            } // for

            // Maintain order of Acceptables/Unacceptables
            for (int i = 0; i < m_aoMhUnacc.Length; i++)
            {
                // Once a level is acceptable, no better level may stay unacceptable, so every slot
                // on the better side of the first acceptable level is reset to 0. For example,
                // [-1, 0, -1, 0] ordered worst-to-best becomes [-1, 0, 0, 0].
                att = m_oExercise.AttributeListManager.Attributes[i];
                if (att.AttributeType == EAttributeType.Enum.ACBC)
                {
                    aPriority = ((CAcbcAttribute)att).PreferenceOrder;
                    switch (aPriority)
                    {
                        case EAprioriRanking.Enum.NONE:
                            break;
                        case EAprioriRanking.Enum.WORST_TO_BEST:
                            {
                                // In worst-to-best order, later indexes are better, so the first 0
                                // is the worst acceptable level and everything after it is
                                // cleared.
                                int lBestAcceptable = m_aoMhUnacc[i].Find(0);
                                if (lBestAcceptable > -1)
                                {
                                    for (int j = lBestAcceptable + 1; j < m_aoMhUnacc[i].Count; j++)
                                    {
                                        m_aoMhUnacc[i][j] = 0;
                                    }
                                }
                            }
                            break;
                        case EAprioriRanking.Enum.BEST_TO_WORST:
                            {
                                // In best-to-worst order, earlier indexes are better, so the last
                                // 0 is used and everything before it is cleared.
                                int lBestAcceptable = m_aoMhUnacc[i].ReverseFind(0);
                                if (lBestAcceptable > -1)
                                {
                                    for (int j = lBestAcceptable - 1; j >= 0; j--)
                                    {
                                        m_aoMhUnacc[i][j] = 0;
                                    }
                                }
                            }
                            break;
                    }
                } // if
            } // for

            // An ACBC attribute with no must-have and exactly one acceptable level left treats
            // that level as a must-have. For example, [-1, 0, -1] becomes [-1, 1, -1].
            for (int i = 0; i < m_aoMhUnacc.Length; i++)
            {
                att = m_oExercise.AttributeListManager.Attributes[i];
                if (att.AttributeType == EAttributeType.Enum.ACBC && m_aoMhUnacc[i].Find(1) == -1)
                {
                    int lFirstAcceptable = m_aoMhUnacc[i].Find(0);
                    if (lFirstAcceptable != -1)
                    {
                        int lLastAcceptable = m_aoMhUnacc[i].ReverseFind(0);
                        if (lFirstAcceptable == lLastAcceptable)
                        {
                            m_aoMhUnacc[i][lFirstAcceptable] = 1;
                        }
                    }
                } // if
            } // for

            // Bracket not in Must-Haves and Unacceptables
            for (int i = 0; i < m_aoMhUnacc.Length; i++)
            {
                // For ordered attributes, the acceptable level next to the last unacceptable one
                // is marked as a must-have threshold. Attributes with no ordering are left
                // unchanged.
                att = m_oExercise.AttributeListManager.Attributes[i];
                if (att.AttributeType == EAttributeType.Enum.ACBC)
                {
                    aPriority = ((CAcbcAttribute)att).PreferenceOrder;
                   
                    switch (aPriority)
                    {
                        case EAprioriRanking.Enum.NONE:
                            break;
                        case EAprioriRanking.Enum.WORST_TO_BEST:
                            {
                                // Worst-to-best example: [-1, -1, 0, 0] has its last -1 at index
                                // 1, so index 2 becomes 1. Nothing is marked when the last -1 is
                                // the final level.
                                iIdx = m_aoMhUnacc[i].ReverseFind(-1);
                                if (iIdx != -1 && iIdx < m_aoMhUnacc[i].Count - 1)
                                {
                                    m_aoMhUnacc[i][iIdx + 1] = 1;
                                }
                            }
                            break;
                        case EAprioriRanking.Enum.BEST_TO_WORST:
                            {
                                // Best-to-worst example: [0, 0, -1, -1] has its first -1 at index
                                // 2, so index 1 becomes 1. Nothing is marked when the first -1 is
                                // level 0.
                                iIdx = m_aoMhUnacc[i].Find(-1);
                                if (iIdx != -1 && iIdx > 0)
                                {
                                    m_aoMhUnacc[i][iIdx - 1] = 1;
                                }
                            }
                            break;
                    }
                } // if
            } // for
        } // private void GetMustHavesUnacceptables

        // Gets the index to the arrays for the attributes contained in oRespRec.
        //
        // Sets theArray[idx] = actualIndex  if the attribute was displayed.
        // Sets theArray[idx] = -1  if the attribute was not displayed.
        private void GetRespAttIdxs(RespondentRecord oRespRec)
        {
            // The system attribute field lists the 1-based attribute numbers in the order the
            // respondent saw them. An empty value aborts the report.
            string strSysAttKey = m_oRespRecHelper.GetSysAttsKey();

            if (oRespRec.IsEmpty(strSysAttKey))
                throw new Exception("Internal Respondent Number '" + oRespRec.GetString("sys_RespNum") + "' does not have a value for the field '" + strSysAttKey + "'.  Please contact Contoso Research for help.");

            string strAttribNums = oRespRec.GetString(strSysAttKey);

            // Wildcat prior to V4.1.0 didn't store [] for this variable.
            if (strAttribNums[0] != '[')
                strAttribNums = "[" + strAttribNums + "]";

            // For example, "[3,1]" with four attributes gives m_oRespAttIdxs = [1, -1, 0, -1]. A
            // number outside 1 to Count throws, and a repeated number keeps its later position.
            int[] alDataAttIdxs = m_oSerializer.Deserialize<int[]>(strAttribNums);

            // A new array is allocated on every call. Each caller therefore sees positions for the
            // respondent most recently passed in.
            m_oRespAttIdxs = new CLongArray();
            m_oRespAttIdxs.SetSize(m_oAttMgr.Count);

            for (int i = 0; i < m_oAttMgr.Count; i++)
                m_oRespAttIdxs[i] = -1;

            for (int i = 0; i < alDataAttIdxs.Length; i++)
                m_oRespAttIdxs[alDataAttIdxs[i] - 1] = i;
        }

        /// <summary>
        /// Summed price attributes are always treated as included in BYO. ACBC attributes take
        /// their own IncludeInByo setting.
        /// </summary>
        private void InitializeIncludeInByoArray()
        {
            m_oIncludeInByo = new CBooleanArray();
            m_oIncludeInByo.SetSize(m_oAttMgr.Count);

            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
                {
                    CAcbcAttribute att = (CAcbcAttribute)m_oExercise.AttributeListManager.Attributes[i];
                    m_oIncludeInByo[i] = att.IncludeInByo;
                }
                else
                {
                    m_oIncludeInByo[i] = true;
                }
            }
        }

        /// <summary>
        /// Sized to match m_aoMhUnacc: one slot for a summed price attribute and one per level
        /// otherwise. This lets the two arrays be walked together.
        /// </summary>
        private void InitializeMissingAttLevArrays()
        {
            m_oMissingAtts = new CBooleanArray();
            m_oMissingAtts.SetSize(m_oAttMgr.Count);

            m_aoMissingLevs = new CBooleanArray[m_oAttMgr.Count];
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                m_aoMissingLevs[i] = new CBooleanArray();
                m_aoMissingLevs[i].SetSize(
                    (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE) ?
                        1 : m_oAttMgr[i].LevelCount);
            }
        }

        /// <summary>
        /// Each slot starts at 0 from SetSize and is reset to 0 again for every respondent.
        /// </summary>
        private void InitializeMustHavesUnacceptablesArray()
        {
            m_aoMhUnacc = new CLongArray[m_oAttMgr.Count];
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                m_aoMhUnacc[i] = new CLongArray();
                m_aoMhUnacc[i].SetSize(
                    (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE) ?
                    1 : m_oAttMgr[i].LevelCount);
            }
        }

        /// <summary>
        /// Creates and formats all sheets before any data is written. The sheet count is one less
        /// when there is no summed price attribute, which drops PricesSheet because it is last.
        /// </summary>
        private void InitializePaintResults()
        {
            // This report has five worksheets.
            m_fpResults.SheetCount = (m_iSummedPriceIdx != -1) ? SheetCount : SheetCount - 1;

            // Remove sheet protections (The summary sheet is set to protected in SetupCountsReport)
            m_fpResults.Protect = false;

            //============================================================================
            //  Summary Feasible Concepts Worksheet
            //============================================================================
            m_fpResults.Sheet = SummarySheet;
            // The Summary sheet starts with no rows. FinalizeResultsGrid adds every row by raising
            // MaxRows.
            m_fpResults.SheetName = "Summary";
            m_fpResults.MaxRows = 0;
            m_fpResults.MaxCols = NumColsSummarySheet;
            m_fpResults.SetRowHeight(0, 15.25);
            m_fpResults.SetColWidth(0, 2.0);
            m_fpResults.SetColWidth(DescCol, 300);
            m_fpResults.SetColWidth(FreqCol, 150);
            m_fpResults.SetColWidth(BaseCol, 150);
            m_fpResults.SetColWidth(PctCol, 150);

            //============================================================================
            //  Individual Results Worksheet
            //============================================================================
            m_fpResults.Sheet = IndividualsSheet;
            m_fpResults.SheetName = "Individual Results";
            m_fpResults.MaxRows = 0;
            // Rows and columns start at zero and are grown by WriteReportField as fields arrive.
            m_fpResults.MaxCols = 0;
            m_fpResults.SetRowHeight(0, 15.25);
            m_fpResults.SetColWidth(0, 2.0);

            // Freeze the top header row and 1st column
            m_fpResults.ColsFrozen = NumHeaderColsFrozenIndSheet;
            // Freezing one row and one column keeps the header row and the RespNum column visible
            // while scrolling.
            m_fpResults.RowsFrozen = NumHeaderRowsIndSheet;

            //============================================================================
            //  Respondents Excluded Worksheet
            //============================================================================
            m_fpResults.Sheet = ExcludedSheet;
            m_fpResults.SheetName = "Excluded Respondents";
            // Row 1 is the banner. ComputeClicked later treats a MaxRows of 1 as "no excluded
            // respondents" and removes the sheet.
            m_fpResults.MaxRows = 1;
            m_fpResults.MaxCols = 1;
            m_fpResults.SetRowHeight(0, 15.25);
            m_fpResults.SetColWidth(0, 2.0);
            m_fpResults.SetColWidth(DescCol, 300);
            
            m_fpResults.SetBanner(1, 1, "The following respondents were not included in the report because ACBC data did not exist for the respondent:");
            m_fpResults.SetCellBorder(1, 1, 1, 1, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

            //============================================================================
            //  Attribute Level Frequency Sheet
            //============================================================================
            m_fpResults.Sheet = LevelCountsSheet;
            m_fpResults.SheetName = "Level Frequencies";

            m_fpResults.Protect = false; // Needs to be unprotected before these settings can be changed
            // Level Frequencies layout: row 1 is the banner, row 2 holds attribute names, row 3
            // holds level labels, and respondent rows start at row 4. Column 1 holds the
            // respondent number and column 2 the minimum count. RunLevelCounts adds one column per
            // level after these.
            m_fpResults.MaxCols = 2;
            m_fpResults.MaxRows = 3;
            m_fpResults.ClearHeaders();
            m_fpResults.SetRowHeight(0, 15.25);
            m_fpResults.SetRowHeight(3, 50);
            m_fpResults.SetColWidth(0, 2.0);
            m_fpResults.SetColWidth(DescCol, 80);

            m_fpResults.SetBanner(1, DescCol, "Number of times a given level was used across all concepts including replacement concepts.");
            m_fpResults.AddCellSpan(2, DescCol, 1, 2);
            m_fpResults.SetText(3, DescCol, "Respondent Number");
            m_fpResults.SetWordWrap(3, DescCol, true);
            m_fpResults.SetText(3, 2, "Minimum Times Any Level Used");
            m_fpResults.SetWordWrap(3, 2, true);

            m_fpResults.SetCellBorder(3, 1, 3, 1, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
            m_fpResults.SetCellBorder(2, 1, 2, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT , Color.Black, 1);
            m_fpResults.SetCellBorder(2, 2, m_fpResults.MaxRows, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
            m_fpResults.SetCellBorder(3, 2, 3, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT | EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
            m_fpResults.Spread.Sheets[LevelCountsSheet].Rows[1].HorizontalAlignment = CellHorizontalAlignment.Center;

            //============================================================================
            //  Summed Price Frequency Sheet
            //============================================================================
            if (m_iSummedPriceIdx != -1)
            {
                // Only present when a summed price attribute exists. RunAcbcPricesReport fills it.
                m_fpResults.Sheet = PricesSheet;
                m_fpResults.SheetName = "Summed Price Frequencies";
                m_fpResults.MaxRows = 0;
                m_fpResults.MaxCols = 2;
                m_fpResults.SetRowHeight(0, 15.25);
                m_fpResults.SetColWidth(0, 2.0);
                m_fpResults.SetColWidth(DescCol, 215);
                m_fpResults.SetColWidth(FreqCol, 215);
            }

        } // private void InitializePaintResults

        /// <summary>
        /// Turns the missing flags into unacceptable codes, but only where the report settings say
        /// missing data counts as unacceptable. Otherwise the slots stay 0, and the must-have and
        /// unacceptable writers print the missing code instead.
        /// </summary>
        private void MissingAttLevArraysToMustHavesUnacceptablesArray()
        {
            for (int i = 0; i < m_aoMhUnacc.Length; i++)
            {
                // An entirely missing attribute has every slot set to -1 only under the
                // UNACCEPTABLE setting for entirely missing attributes.
                if (m_oMissingAtts[i])
                {
                    if (m_oExerciseAna.AcbcCountsReportSettings.MhUnaccEntirelyMissingAtts == EAcbcReportMissingCode.Enum.UNACCEPTABLE)
                    {
                        for (int j = 0; j < m_aoMhUnacc[i].Count; j++)
                        {
                            m_aoMhUnacc[i][j] = -1;
                        }
                    }
                }
                else
                {
                    // Otherwise only the individually missing levels become -1, under the
                    // partially-missing setting.
                    for (int j = 0; j < m_aoMhUnacc[i].Count; j++)
                    {
                        if (m_aoMissingLevs[i][j] && m_oExerciseAna.AcbcCountsReportSettings.MhUnaccPartiallyMissingLevs == EAcbcReportMissingCode.Enum.UNACCEPTABLE)
                        {
                            m_aoMhUnacc[i][j] = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one field per ACBC level and one per summed price attribute. The field is 1 for a
        /// must-have, 0 for any other code, or a missing code for missing data that is still at 0.
        /// </summary>
        private void MustHavesReport(double dPriceValue)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc) 
                return;

            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
                {
                    for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                    {
                        // When the missing setting is UNACCEPTABLE or ACCEPTABLE, the field is
                        // printed as 0, because WriteMissingCode writes a field only for ZERO and
                        // MISSING.
                        if (m_oMissingAtts[i] && m_aoMhUnacc[i][j] == 0)
                        {
                            EAcbcReportMissingCode.Enum enumWrite = m_oExerciseAna.AcbcCountsReportSettings.MhUnaccEntirelyMissingAtts;
                            switch (enumWrite)
                            {
                                case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                                case EAcbcReportMissingCode.Enum.ACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                            }
                            WriteMissingCode(enumWrite);
                        }
                        else if (m_aoMissingLevs[i][j] && m_aoMhUnacc[i][j] == 0)
                        {
                            EAcbcReportMissingCode.Enum enumWrite = m_oExerciseAna.AcbcCountsReportSettings.MhUnaccPartiallyMissingLevs;
                            switch (enumWrite)
                            {
                                case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
                                case EAcbcReportMissingCode.Enum.ACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                            }
                            WriteMissingCode(enumWrite);
                        }
                        else
                        {
                            // Unacceptable levels (-1) print 0 here and are reported in the
                            // unacceptable section instead.
                            WriteReportField((m_aoMhUnacc[i][j] == 1) ? "1" : "0", false, false);
                        }
                    }
                }
                else
                {
                    // The summed price column shows the price threshold when its slot holds 1, and
                    // stays blank otherwise.
                    if (m_aoMhUnacc[i][0] == 1)
                    {
                        WriteReportField(DoubleExtensions.ToFloatingPointString(dPriceValue, 15), false, false);
                        continue;
                    }

                    WriteReportField("", false, false);
                }
            } // for
        } // private void MustHavesReport

        /// <summary>
        /// Builds one Summary block from one attribute section of Individual Results. The block has
        /// a sample size, then for each level the count of "1" cells, a base and a percent, plus
        /// optional price rows. On entry lIndSheetCol is the column just before the section. On
        /// return it is the section's last column.
        /// </summary>
        private void PaintResultsAttTable(string strDescription, ref int lIndSheetCol, ref int lRow,
            bool bPriceAsFreq, bool bReportAvgPrice, bool bRules)
        {
            double nPriceSum = 0.0;
            int lPriceBase = 0;
            int lFreqPriceAsFreq = 0;
            bool bSummedPricesFound = false;
 
            // The sample size uses CountRowsNot with an empty string over this section's columns,
            // from row 2 to the last respondent row.
            m_fpResults.Sheet = IndividualsSheet;

            // Count the number of respondents who saw at least one attribute
            int lIndRow = m_fpResults.CountRowsNot("", 2, m_fpResults.MaxRows,
                                                   lIndSheetCol + 1, lIndSheetCol + m_lNumAttCols);
            
            // Count the average price, if necessary

            if (bReportAvgPrice)
            {
                // The price column is the section's first column plus m_lPriceColIdx. For example,
                // with the section starting after column 1 and a price offset of 12, it is column
                // 14.
                int lPriceCol = lIndSheetCol + 1 + m_lPriceColIdx;
                lPriceBase = m_fpResults.CountRowsNot("", 2, m_fpResults.MaxRows,
                    lPriceCol, lPriceCol);
            }

            if (bPriceAsFreq)
            {
                // In price-as-frequency mode, the price row's base is the whole section sample
                // size.
                lFreqPriceAsFreq = lIndRow;
            }

            m_fpResults.Sheet = SummarySheet;

            // Each block takes a blank row, the header, a blank row, the column labels, a blank
            // row, and then the Sample Size row.
            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            int lCol = DescCol;
            m_fpResults.SetHeader(lRow, lCol, strDescription);
            m_fpResults.AddCellSpan(lRow, DescCol, 1, m_fpResults.MaxCols);

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            lCol = FreqCol;
            m_fpResults.SetText(lRow, lCol, "Frequency");
            lCol = BaseCol;
            m_fpResults.SetText(lRow, lCol, "Base");
            lCol = PctCol;
            m_fpResults.SetText(lRow, lCol, "Percent");

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            lCol = DescCol;
            m_fpResults.SetText(lRow, lCol, "Sample Size");
            lCol = FreqCol;
            m_fpResults.SetLong(lRow, lCol, lIndRow);
            lCol = BaseCol;
            m_fpResults.SetLong(lRow, lCol, lIndRow);

            // The sample size percent is 100 whenever the sample is not empty. Percent cells are
            // left blank for an empty sample to avoid dividing by zero.
            if (lIndRow > 0)
            {
                lCol = PctCol;
                m_fpResults.SetDouble(lRow, lCol, (double)lIndRow * 100 / lIndRow, NumDecimalPlaces);
            }

            for (int lIdx = 0; lIdx < m_oAttMgr.Count; lIdx++)
            {
                CAttribute oAtt = m_oAttMgr[lIdx];

                int lNumFeasible, lBaseFeasible;
                // An attribute with no levels in the manager is handled as the single summed price
                // column. Every other attribute gets a label row followed by one row per level.
                if (oAtt.LevelCount > 0)
                {
                    lRow = lRow + 2;
                    m_fpResults.MaxRows = lRow;
                    string strAttText = oAtt.Text;
                    lCol = DescCol;
                    // add "among those who found --" to the text
                    strAttText = BuildAltSpecAttText(bRules, lIdx, strAttText);
                    // In the must-have and unacceptable blocks, the label may carry an "[among
                    // those who found ... acceptable]" suffix for conditioned attributes.
                    m_fpResults.SetText(lRow, lCol, strAttText);

                    for (int lLevIdx = 0; lLevIdx < oAtt.LevelCount; lLevIdx++)
                    {
                        lRow = lRow + 1;
                        m_fpResults.MaxRows = lRow;
                        lCol = DescCol;
                        m_fpResults.SetText(lRow, lCol, oAtt.GetLevel(lLevIdx).Text);

                        // The column advances once per level, keeping the Individual Results
                        // column in step with the level being summarized.
                        lIndSheetCol = lIndSheetCol + 1;
                        m_fpResults.Sheet = IndividualsSheet;

                        // The frequency is the number of respondent rows whose cell holds exactly
                        // "1". Missing codes of 0 or blank are not counted.
                        lNumFeasible = m_fpResults.CountRows("1", 2, m_fpResults.MaxRows, lIndSheetCol);
                        m_fpResults.Sheet = SummarySheet;

                        lCol = FreqCol;
                        m_fpResults.SetLong(lRow, lCol, lNumFeasible);

                        m_fpResults.Sheet = IndividualsSheet;
                        // The base is either all respondents with a non-blank cell here, or, for
                        // conditioned attributes in must-have and unacceptable blocks, only those
                        // who pass CountRespondent.
                        lBaseFeasible = CountAltSpecAttSample(bRules, lIdx, lIndSheetCol);
                        m_fpResults.Sheet = SummarySheet;

                        lCol = BaseCol;
                        m_fpResults.SetLong(lRow, lCol, lBaseFeasible);

                        if (lBaseFeasible > 0)
                        {
                            lCol = PctCol;
                            // For example, 30 selections out of a base of 120 give 25.00.
                            m_fpResults.SetDouble(lRow, lCol, (double)lNumFeasible * 100 / lBaseFeasible, NumDecimalPlaces);
                        }
                    }
                }
                else
                {
                    // The summed price column is still stepped over in every block, so later
                    // sections stay aligned even when the block prints nothing for it.
                    bSummedPricesFound = true;
                    lIndSheetCol = lIndSheetCol + 1;

                    if (bPriceAsFreq)
                    {
                        lRow = lRow + 2;
                        m_fpResults.MaxRows = lRow;
                        lCol = DescCol;
                        m_fpResults.SetText(lRow, lCol, oAtt.Text);

                        m_fpResults.Sheet = IndividualsSheet;
                        // The frequency is the number of respondents with any price value in this
                        // column. It is shown against the full section sample as the base.
                        lNumFeasible = m_fpResults.CountRowsNot("", 2, m_fpResults.MaxRows,
                                                                lIndSheetCol, lIndSheetCol);
                        m_fpResults.Sheet = SummarySheet;

                        lCol = FreqCol;
                        m_fpResults.SetLong(lRow, lCol, lNumFeasible);

                        m_fpResults.Sheet = IndividualsSheet;
                        lBaseFeasible = lNumFeasible;
                        m_fpResults.Sheet = SummarySheet;

                        lCol = BaseCol;
                        m_fpResults.SetLong(lRow, lCol, lFreqPriceAsFreq);

                        if (lBaseFeasible > 0)
                        {
                            lCol = PctCol;
                            m_fpResults.SetDouble(lRow, lCol, (double)lNumFeasible * 100 / lFreqPriceAsFreq, NumDecimalPlaces);
                        }
                    }

                    if (bReportAvgPrice)
                    {
                        m_fpResults.Sheet = IndividualsSheet;
                        // The sum of the price column for the Average Price row. A later summed
                        // price column in the same section would overwrite it.
                        nPriceSum = m_fpResults.SumRows(2, m_fpResults.MaxRows, lIndSheetCol);
                        m_fpResults.Sheet = SummarySheet;
                    }
                }
            } // for

            // Average Price is the price sum divided by the number of non-blank price cells. For
            // example, a sum of 4500 over 30 respondents gives 150.00.
            if (bSummedPricesFound && bReportAvgPrice && lPriceBase > 0)
            {
                lRow = lRow + 2;
                m_fpResults.MaxRows = lRow;
                lCol = DescCol;
                m_fpResults.SetText(lRow, lCol, "Average Price");
                lCol = FreqCol;
                m_fpResults.SetDouble(lRow, lCol, nPriceSum / lPriceBase, NumDecimalPlaces);
                lRow = lRow + 1;
                m_fpResults.MaxRows = lRow;
                lCol = DescCol;
                m_fpResults.SetText(lRow, lCol, "Base for Average Price");
                lCol = FreqCol;
                m_fpResults.SetLong(lRow, lCol, lPriceBase);
            }
        }

        /// <summary>
        /// Adds the conditioning description only for must-have and unacceptable blocks, and only
        /// for attributes that other attributes condition.
        /// </summary>
        private string BuildAltSpecAttText(bool bRules, int currentAttIdx, string strAttText)
        {
            if (m_bAltSpecDesigns && bRules && m_oPrimaryAtts[currentAttIdx].Count > 0)
            {
                string strAltSpecText = "";
                MakeAltSpecLabel(m_oAltSpecGraph[currentAttIdx], ref strAltSpecText);
                strAttText += string.Format(" [among those who found {0} acceptable]", strAltSpecText);
                
            }
            return strAttText;
        }

        /// <summary>
        /// Recursively appends a readable description of a node's children. Each child adds "Att n
        /// - level or level". A child with its own children is followed by " and " and its
        /// sub-description. Siblings are joined with ") or (". When more than one sibling was
        /// written, the whole accumulated string is wrapped in parentheses.
        /// </summary>
        private void MakeAltSpecLabel(TreeNode node, ref string strAttText)
        {
            string prefix = "";
            bool parens = false;
            // Example: children for attribute indexes 2 and 4 with levels {L1, L2} and {L4} give
            // "(Att 3 - L1 or L2) or (Att 5 - L4)" when starting from an empty string.
            foreach (AttributeTreeNode childNode in node.Nodes)
            {
                parens = prefix.Length > 0;
                strAttText += prefix;
                prefix = ") or (";

                string levPrefix = "";
                // Attribute numbers are shown 1-based, while level indexes from AltSpecDesigns are
                // passed straight to GetLevel.
                strAttText += "Att " + (childNode.AttributeIndex + 1) + " - ";
                foreach (int levIdx in childNode.AltSpecDesigns)
                {
                    strAttText += levPrefix;
                    levPrefix = " or ";
                    strAttText += TrimLabel(m_oAttMgr[childNode.AttributeIndex].GetLevel(levIdx).Text);
                }
                if (childNode.Nodes.Count > 0) { strAttText += " and "; }
                MakeAltSpecLabel(childNode, ref strAttText);
            }
            if (parens)
                strAttText = "(" + strAttText + ")";
        }

        /// <summary>
        /// Shortens long labels to 20 characters. For example, a 25-character label becomes its
        /// first 17 characters plus "...".
        /// </summary>
        private static string TrimLabel(string text)
        {
            const int maxLength = 20;
            if (text.Length > maxLength)
                text = text.Substring(0, maxLength - 3) + "...";
            return text;
        }

        /// <summary>
        /// Counts the base for one level column and restores the caller's sheet. Conditioned
        /// attributes in rules blocks count only non-blank rows that pass CountRespondent. All
        /// other cases count non-blank rows from row 2; IndividualsSheet + 1 evaluates to 2.
        /// </summary>
        private int CountAltSpecAttSample(bool bRules, int currentAttIdx, int lIndSheetCol)
        {
            int previousSheet = m_fpResults.Sheet;
            m_fpResults.Sheet = IndividualsSheet;
            int tempCount = 0;
            if (m_bAltSpecDesigns && bRules && m_oPrimaryAtts[currentAttIdx].Count > 0)
            {
                for (int row = 2; row <= m_fpResults.MaxRows; row++)
                {
                    // Only respondents with a value in this column are tested. A blank cell means
                    // the level was not reported for them.
                    if (m_fpResults.GetText(row, lIndSheetCol) != "")
                    {
                        AttributeTreeNode node = m_oAltSpecGraph[currentAttIdx];
                        bool countRespondent = CountRespondent(row, node);
                        if (countRespondent)
                            tempCount++;
                    }
                }
            }
            else
            {
                tempCount = m_fpResults.CountRowsNot("", IndividualsSheet + 1, m_fpResults.MaxRows, lIndSheetCol, lIndSheetCol);
            }
            m_fpResults.Sheet = previousSheet;
            return tempCount;
        }

        /// <summary>
        /// Tells whether the respondent in this row satisfies any child branch of the node. A
        /// branch is satisfied when one of its listed levels is a must-have ("1" in the Must Have
        /// column) or is not unacceptable ("0" in the Unacceptable column). When the child has
        /// children of its own, its subtree must also be satisfied.
        /// </summary>
        private bool CountRespondent(int row, AttributeTreeNode node)
        {
            bool countRespondent = false;
            foreach (AttributeTreeNode childNode in node.Nodes)
            {
                bool hmFeasible = false;
                foreach (int levIdx in childNode.AltSpecDesigns)
                {
                    // The column is found by rebuilding the header text. MustHaveColPrefixKey must
                    // produce exactly the header WriteReportHeaderAttributes wrote, or the
                    // dictionary lookup throws.
                    string hmColKey = string.Format(MustHaveColPrefixKey, m_oAttMgr[childNode.AttributeIndex].Text, m_oAttMgr[childNode.AttributeIndex].GetLevel(levIdx).Text);
                    int hmColIdx = m_oAttLevsToColIdx[hmColKey];
                    if (m_fpResults.GetText(row, hmColIdx) == "1")
                    {
                        hmFeasible = true;
                        break;
                    }
                }
                if (!hmFeasible)
                {   // if witness didn't see 
                    // The branch stays unsatisfied unless some listed level reads "0" in the
                    // Unacceptable section. Blank and "1" cells do not satisfy it.
                    bool unFeasible = true;
                    foreach (int levIdx in childNode.AltSpecDesigns)
                    {
                        string unColKey = string.Format(UnacceptableColPrefixKey, m_oAttMgr[childNode.AttributeIndex].Text, m_oAttMgr[childNode.AttributeIndex].GetLevel(levIdx).Text);
                        int unColIdx = m_oAttLevsToColIdx[unColKey];
                        if (m_fpResults.GetText(row, unColIdx) == "0")
                        {
                            unFeasible = false;
                            break;
                        }
                    }
                    hmFeasible = !unFeasible;
                }
                // Nested conditions are combined with AND, and sibling branches with OR through
                // countRespondent.
                if (childNode.Nodes.Count > 0)
                    hmFeasible = hmFeasible && CountRespondent(row, childNode);

                countRespondent = countRespondent || hmFeasible;
            }
            return countRespondent;
        }

        private void PaintResultsByo(ref int lIndSheetCol, ref int lRow)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeByo) return;

            // The BYO block reports the average price, but not price as a frequency, and uses
            // unrestricted bases.
            const bool bPriceAsFreq = false, bReportAvgPrice = true, bRules = false;
            PaintResultsAttTable("Selections in BYO Section", ref lIndSheetCol, ref lRow, bPriceAsFreq, bReportAvgPrice, bRules);
        }

        private void PaintResultsMh(ref int lIndSheetCol, ref int lRow)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc) return;

            const bool bPriceAsFreq = false, bReportAvgPrice = false, bRules = true;
            PaintResultsAttTable("Must-Have Report from Screener Section", ref lIndSheetCol, ref lRow, bPriceAsFreq, bReportAvgPrice, bRules);

            // Adds a row with the number of must-have questions in the design below the block.
            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            int lCol = DescCol;
            m_fpResults.SetText(lRow, lCol, "Number of \"Must-Have\" questions in Screener Section");
            lCol = FreqCol;
            m_fpResults.SetLong(lRow, lCol, m_oExercise.DesignParams.NumMustHaves);
        }

        /// <summary>
        /// Summarizes the single screener column: a sample size and a distribution of how many
        /// concepts each respondent marked as a possibility. The distribution runs from 0 up to
        /// screeners times concepts per screening task.
        /// </summary>
        private void PaintResultsScreener(ref int lIndSheetCol, ref int lRow)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeScreeners) return;

            // For example, 3 screening tasks with 4 concepts each allow counts from 0 to 12,
            // giving 13 rows.
            int lMaxCandidates = m_oExercise.DesignParams.NumScreeners * m_oExercise.DesignParams.NumConceptsPerScreeningTask;

            // The screener section is one column, so the shared column moves exactly one step.
            lIndSheetCol = lIndSheetCol + 1;
            m_fpResults.Sheet = IndividualsSheet;

            int lIndRow = 0;
            // Tallies the cell text of each non-blank row, for example {"3": 10, "5": 4}. Keys are
            // strings, so the lookup below uses j.ToString().
            Hashtable oMultHash = new Hashtable();

            for (int lIndRec = 2; lIndRec <= m_fpResults.MaxRows; lIndRec++)
            {
                string strVal = m_fpResults.GetText(lIndRec, lIndSheetCol);
                if (strVal != "")
                {
                    lIndRow++;
                    if (oMultHash.ContainsKey(strVal))
                    {
                        int iRowCount = Convert.ToInt32(oMultHash[strVal]);
                        oMultHash[strVal] = iRowCount + 1;
                    }
                    else
                    {
                        oMultHash.Add(strVal, 1);
                    }
                }
            }
            m_fpResults.Sheet = SummarySheet;

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            int lCol = DescCol;
            m_fpResults.SetHeader(lRow, lCol, "Number of Concepts Marked \"A Possibility\" in Screener Section");
            m_fpResults.AddCellSpan(lRow, DescCol, 1, m_fpResults.MaxCols);

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            lCol = FreqCol;
            m_fpResults.SetText(lRow, lCol, "Frequency");
            lCol = BaseCol;
            m_fpResults.SetText(lRow, lCol, "Base");
            lCol = PctCol;
            m_fpResults.SetText(lRow, lCol, "Percent");

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            lCol = DescCol;
            m_fpResults.SetText(lRow, lCol, "Sample Size");
            lCol = FreqCol;
            m_fpResults.SetLong(lRow, lCol, lIndRow);
            lCol = BaseCol;
            m_fpResults.SetLong(lRow, lCol, lIndRow);

            // The distribution rows are only written when there is at least one respondent, which
            // also keeps the percent division away from zero.
            if (lIndRow > 0)
            {
                lCol = PctCol;
                m_fpResults.SetDouble(lRow, lCol, (double)lIndRow * 100 / lIndRow, NumDecimalPlaces);

                lRow = lRow + 1;
                m_fpResults.MaxRows = lRow;

                for (int j = 0; j <= lMaxCandidates; j++)
                {
                    lRow = lRow + 1;
                    m_fpResults.MaxRows = lRow;
                    lCol = DescCol;
                    m_fpResults.SetLong(lRow, lCol, j);
                    lCol = FreqCol;
                    // Counts outside 0 to lMaxCandidates are not shown in any row.
                    int lNumCandidates = oMultHash.ContainsKey(j.ToString()) ? Convert.ToInt32(oMultHash[j.ToString()]) : 0;
                    m_fpResults.SetLong(lRow, lCol, lNumCandidates);
                    lCol = PctCol;
                    // The percent is against the sample size. For example, 10 respondents with
                    // count 3 out of 40 give 25.00.
                    m_fpResults.SetDouble(lRow, lCol, (double) lNumCandidates * 100 / lIndRow, NumDecimalPlaces);
                }
            }
        }

        private void PaintResultsTournament(ref int lIndSheetCol, ref int lRow)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeTournament) return;

            const bool bPriceAsFreq = false, bReportAvgPrice = true, bRules = false;
            PaintResultsAttTable("Composition of \"Winning\" Concept from Choice Tournament Section", ref lIndSheetCol, ref lRow, bPriceAsFreq, bReportAvgPrice, bRules);
        }

        private void PaintResultsUnacc(ref int lIndSheetCol, ref int lRow)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc) return;

            // The unacceptable block reports the price column both as a frequency and as an
            // average, and uses restricted bases for conditioned attributes.
            const bool bPriceAsFreq = true, bReportAvgPrice = true, bRules = true;
            PaintResultsAttTable("Unacceptable Report from Screener Section", ref lIndSheetCol, ref lRow, bPriceAsFreq, bReportAvgPrice, bRules);

            lRow = lRow + 2;
            m_fpResults.MaxRows = lRow;
            int lCol = DescCol;
            m_fpResults.SetText(lRow, lCol, "Number of \"Unacceptable\" questions in Screener Section");
            lCol = FreqCol;
            m_fpResults.SetLong(lRow, lCol, m_oExercise.DesignParams.NumUnacceptables);
        }

        /// <summary>
        /// Clears every flag for the next respondent. GetMissingAttLevArrays calls this before
        /// setting any flag.
        /// </summary>
        private void ResetMissingAttLevArrays()
        {
            for (int i = 0; i < m_oMissingAtts.Count; i++)
            {
                m_oMissingAtts[i] = false;
                for (int j = 0; j < m_aoMissingLevs[i].Count; j++)
                {
                    m_aoMissingLevs[i][j] = false;
                }
            }
        } // private void ResetMissingAttLevsArrays

        private void ResetMustHavesUnacceptablesArray()
        {
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                for (int j = 0; j < m_aoMhUnacc[i].Count; j++)
                {
                    m_aoMhUnacc[i][j] = 0;
                }
            } // for
        } // private void ResetMustHavesUnacceptablesArray

        /// <summary>
        /// A respondent has usable ACBC data when the system attribute list exists and names more
        /// than one attribute. For example, "[2]" is excluded and "[2,1]" is kept. Both
        /// CreateReport and RunLevelCounts use this test.
        /// </summary>
        private bool RespHasValidAcbcData(RespondentRecord oRespRec)
        {
            string relevantSysVar = m_oRespRecHelper.GetSysAttsKey();
            if (oRespRec.NotEmpty(relevantSysVar))
            {
                string sysAttOrder = oRespRec.GetString(relevantSysVar);
                // The same bracket handling as in GetRespAttIdxs, so that values stored without
                // brackets still parse as JSON.
                if (sysAttOrder[0] != '[')
                    sysAttOrder = "[" + sysAttOrder + "]";
                int[] alDataAttIdxs = m_oSerializer.Deserialize<int[]>(sysAttOrder);
                return alDataAttIdxs.Length > 1;
            }
            return false;
        }
        /// <summary>
        /// Writes one field: the number of screener concepts marked as a possibility, or blank when
        /// the respondent has no screener answers at all.
        /// </summary>
        private void ScreenerReport(RespondentRecord oRespRec)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeScreeners) return;
            bool bScreenersSeen = false;
            int lCount = 0;
            for (int i = 0; i < m_oExercise.DesignParams.NumScreeners; i++)
            {
                string strScreenerSeenKey = m_oRespRecHelper.GetScreenersSeenKey(i);
                // A stored "seen" field for the task means its answers are read as booleans.
                bool bSeenScreening = oRespRec.Schema.Columns.Contains(strScreenerSeenKey) && oRespRec.NotEmpty(strScreenerSeenKey);

                for (int j = 0; j < m_oExercise.DesignParams.NumConceptsPerScreeningTask; j++)
                {
                    string strScreenerKey = m_oRespRecHelper.GetScreenerKey(i, j);

                    // Within a task, the first empty concept answer ends that task's loop, and the
                    // next task is checked.
                    if (oRespRec.NotEmpty(strScreenerKey))
                    {
                        bScreenersSeen = true;

                        // Answers are read as booleans when the task has a seen field or the
                        // column is boolean. Otherwise the answer is a comma list whose first
                        // value is 1 when the concept was marked. For example, "1,4" counts and
                        // "2,4" does not.
                        if (bSeenScreening || oRespRec.Schema.Columns[strScreenerKey].DataType == typeof(bool)) 
                        {
                            if (oRespRec.GetBoolean(strScreenerKey)) lCount++;
                        }
                        else
                        {
                            int lChecked = int.Parse(oRespRec.GetString(strScreenerKey).Split(',')[0]);
                            if (lChecked == 1)
                            {
                                lCount++;
                            }
                        }
                    }
                    else break;
                }
            }
            // A respondent with no answers writes a blank rather than 0, so they drop out of the
            // screener sample size.
            WriteReportField(bScreenersSeen ? lCount.ToString() : "", false, false);
        }
        /// <summary>
        /// Writes the tournament winner's composition: 0/1 per ACBC level and the price value for
        /// summed price. Missing-data settings override. When no winner is found, every column is
        /// blank but the same number of columns is still written.
        /// </summary>
        private void TournamentReport(RespondentRecord oRespRec)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeTournament) 
                return;
            // The winner id is a design id for GetDesign. An id of 0 would select the BYO concept.
            int lWinningIdx = GetTournamentWinner(oRespRec);

            if (lWinningIdx != -1)
            {
                List<double> alDesign = GetDesign(oRespRec, lWinningIdx);

                for (int i = 0; i < m_oAttMgr.Count; i++)
                {
                    if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
                    {
                        for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                        {
                            // The missing flags come from GetMissingAttLevArrays, which ran
                            // earlier for this respondent. GetDesign only recomputes the shown
                            // positions.
                            if (m_oMissingAtts[i])
                            {
                                WriteMissingCode(m_oExerciseAna.AcbcCountsReportSettings.TournamentEntirelyMissingAtts);
                            }
                            else if (m_aoMissingLevs[i][j])
                            {
                                WriteMissingCode(m_oExerciseAna.AcbcCountsReportSettings.TournamentPartiallyMissingLevs);
                            }
                            else
                            {
                                // Design values are 1-based levels. For example, a value of 2
                                // marks the second level with 1 and the others with 0.
                                if (j == Convert.ToInt32(alDesign[i]) - 1)
                                {
                                    WriteReportField("1", false, false);
                                }
                                else
                                {
                                    WriteReportField("0", false, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A summed price attribute that was not shown uses the entirely-missing
                        // setting. Otherwise its raw design value is written.
                        if (m_oMissingAtts[i])
                        {
                            WriteMissingCode(m_oExerciseAna.AcbcCountsReportSettings.TournamentEntirelyMissingAtts);
                        }
                        else
                        {
                            WriteReportField(DoubleExtensions.ToFloatingPointString(alDesign[i], 15), false, false);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_oAttMgr.Count; i++)
                {
                    if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
                    {
                        for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                        {
                            WriteReportField("", false, false);
                        }
                    }
                    else
                    {
                        WriteReportField("", false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the winning concept id. It reads the last non-empty tournament "seen" list and the
        /// displayed pick from the matching tournament field. If there is none, it falls back to
        /// the first value of the last non-empty choice-task field. The method returns -1 when
        /// neither source yields a winner.
        /// </summary>
        private int GetTournamentWinner(RespondentRecord oRespRec)
        {
            int lWinningIdx = -1;

            // Get the index of the tournament task.
            int lCnt = 0;
            // Scans seen keys 0, 1, 2, and so on while they exist and are non-empty, keeping the
            // last value. lCnt ends as the number of seen keys found.
            string strSeenKey = m_oRespRecHelper.GetTournamentSeenKey(lCnt);
            string strSeen = "";
            while (oRespRec.Schema.Columns.Contains(strSeenKey) && oRespRec.NotEmpty(strSeenKey))
            {
                strSeen = oRespRec.GetString(strSeenKey);
                lCnt++;
                strSeenKey = m_oRespRecHelper.GetTournamentSeenKey(lCnt);
            }

            string strDisplayKey;

            // Use saved Tournament seen values first.
            if (strSeen != "")
            {
                strDisplayKey = m_oRespRecHelper.GetTournamentKey(lCnt - 1);
                // The pick is a 1-based position in the seen list. For example, a seen list of
                // "4,7" with pick 2 gives winner 7.
                long lDisplayedIdx = oRespRec.GetInt64(strDisplayKey);
                int[] alSeen = strSeen.Split(',').Select(int.Parse).ToArray();
                lWinningIdx = alSeen[lDisplayedIdx - 1];
            }

            // Fall back to Choice task.
            if (lWinningIdx == -1)
            {
                // Choice-task keys are scanned starting from index lCnt + 1. With no seen keys
                // this is index 1.
                lCnt++;
                strDisplayKey = m_oRespRecHelper.GetChoiceTaskKey(lCnt);
                while (oRespRec.Schema.Columns.Contains(strDisplayKey) && oRespRec.NotEmpty(strDisplayKey))
                {
                    strSeen = oRespRec.GetString(strDisplayKey);
                    lCnt++;
                    strDisplayKey = m_oRespRecHelper.GetChoiceTaskKey(lCnt);
                }

                if (strSeen != "")
                {
                    // The winner is the first comma-separated value of the last non-empty
                    // choice-task field.
                    lWinningIdx = int.Parse(strSeen.Split(',')[0]);
                }
            }

            return lWinningIdx;
        }

        /// <summary>
        /// Mirrors MustHavesReport, but writes 1 for unacceptable (-1) slots and 0 for all others.
        /// Missing data that is still at 0 gets the configured missing code, with ACCEPTABLE and
        /// UNACCEPTABLE written as 0.
        /// </summary>
        private void UnacceptablesReport(double dPriceValue)
        {
            if (!m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc) return;

            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.ACBC)
                {
                    for (int j = 0; j < m_oAttMgr[i].LevelCount; j++)
                    {
                        if (m_oMissingAtts[i] && m_aoMhUnacc[i][j] == 0)
                        {
                            EAcbcReportMissingCode.Enum enumWrite = m_oExerciseAna.AcbcCountsReportSettings.MhUnaccEntirelyMissingAtts;
                            switch (enumWrite)
                            {
                                case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                                case EAcbcReportMissingCode.Enum.ACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                            }
                            WriteMissingCode(enumWrite);
                        }
                        else if (m_aoMissingLevs[i][j] && m_aoMhUnacc[i][j] == 0)
                        {
                            EAcbcReportMissingCode.Enum enumWrite = m_oExerciseAna.AcbcCountsReportSettings.MhUnaccPartiallyMissingLevs;
                            switch (enumWrite)
                            {
                                case EAcbcReportMissingCode.Enum.UNACCEPTABLE:
                                case EAcbcReportMissingCode.Enum.ACCEPTABLE:
                                    enumWrite = EAcbcReportMissingCode.Enum.ZERO;
                                    break;
                            }
                            WriteMissingCode(enumWrite);
                        }
                        else
                        {
                            WriteReportField((m_aoMhUnacc[i][j] == -1) ? "1" : "0", false, false);
                        }
                    }
                }
                else
                {
                    // The summed price column shows the price threshold when the price slot was
                    // marked unacceptable, and stays blank otherwise.
                    WriteReportField((m_aoMhUnacc[i][0] == -1) ? DoubleExtensions.ToFloatingPointString(dPriceValue, 15) : "", false, false);
                }
            } // for
        } // private void UnacceptablesReport

        /// <summary>
        /// Only ZERO and MISSING produce a field, so callers that may hold ACCEPTABLE or
        /// UNACCEPTABLE map them to ZERO first.
        /// </summary>
        private void WriteMissingCode(EAcbcReportMissingCode.Enum enumCode)
        {
            switch (enumCode)
            {
                case EAcbcReportMissingCode.Enum.ZERO:
                    WriteReportField("0", false, false);
                    break;
                case EAcbcReportMissingCode.Enum.MISSING:
                    WriteReportField("", false, false);
                    break;
            }
        }

        // Writes the header to the output file for the universal section of the file (screeners, must-haves, unacceptables, tournament).
        private void WriteReportHeader()
        {
            // Header cells are written with bHeaderRow set, so they go to grid row 1 and are
            // quoted in the CSV.
            const string strRespNumHeaderCaption = "RespNum";
            string strPrefix;

            // Sections follow in a fixed order: BYO, screeners, must-haves, unacceptables,
            // tournament. The respondent writers and the Paint methods depend on this same order.
            WriteReportField(strRespNumHeaderCaption, true, true);

            if(m_oExerciseAna.AcbcCountsReportSettings.IncludeByo)
            {
                strPrefix = "BYO ";
                WriteReportHeaderAttributes(strPrefix, false);
            }

            if (m_oExerciseAna.AcbcCountsReportSettings.IncludeScreeners)
            {
                const string strScreenersHeader = "Screeners: # Products a Possibility";
                WriteReportField(strScreenersHeader, false, true);
            }

            // Only the must-have and unacceptable sections pass bRules, so only their columns are
            // recorded in m_oAttLevsToColIdx. The "Must Have " and "Unacceptable " prefixes must
            // match the column name templates.
            if (m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc)
            {
                strPrefix = "Must Have ";
                WriteReportHeaderAttributes(strPrefix, true);
            }

            if (m_oExerciseAna.AcbcCountsReportSettings.IncludeMhUnacc)
            {
                strPrefix = "Unacceptable ";
                WriteReportHeaderAttributes(strPrefix, true);
            }

            if (m_oExerciseAna.AcbcCountsReportSettings.IncludeTournament)
            {
                strPrefix = "Tournament Winner ";
                WriteReportHeaderAttributes(strPrefix, false);
            }
        }

        /// <summary>
        /// Writes one header per column of an attribute section: "prefix + attribute" for summed
        /// price and "prefix + attribute: level" for each level. It also recounts m_lNumAttCols and
        /// m_lPriceColIdx for the section.
        /// </summary>
        private void WriteReportHeaderAttributes(string strPrefix, bool bRules)
        {
            m_lPriceColIdx = -1;
            m_lNumAttCols = 0;
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                string strWrite;

                if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE)
                {
                    strWrite = strPrefix + m_oAttMgr[i].Text;
                    WriteReportField(strWrite, false, true);
                    // After WriteReportField, m_lCol is the column just written, so the stored
                    // value is that header's own column.
                    if (bRules)
                        m_oAttLevsToColIdx[strWrite] = m_lCol;
                    // The price offset is the number of columns written before it in this section.
                    // For example, after two attributes with 3 and 4 levels it is 7.
                    m_lPriceColIdx = m_lNumAttCols;
                    m_lNumAttCols++;
                }
                else
                {
                    CAttribute oAtt = m_oAttMgr[i];
                    for (int j = 0; j < oAtt.LevelCount; j++)
                    {
                        strWrite = strPrefix + oAtt.Text + ": " + oAtt.GetLevel(j).Text;
                        WriteReportField(strWrite, false, true);
                        if (bRules)
                            m_oAttLevsToColIdx[strWrite] = m_lCol;
                        m_lNumAttCols++;
                    }
                }
            } // for
        }

        /// <summary>
        /// Appends one field to both outputs. A new record resets the column to 1 and either
        /// returns to row 1 for the header or moves to the next row. A new row also starts a new
        /// CSV line. Other fields are preceded by a comma, and the grid grows to fit the cursor.
        /// </summary>
        private void WriteReportField(string strField, bool bNewRecord, bool bHeaderRow)
        {
            if (bNewRecord)
            {
                m_lCol = 1;
                if (bHeaderRow)
                    m_lRow = 1;
                else
                {
                    // The CSV gets its line break before each data row rather than after each row,
                    // so the file does not end with an empty line.
                    m_lRow++;
                    m_filReport.WriteLine("");
                }

                m_fpResults.MaxRows = m_lRow;
            }
            else
            {
                m_filReport.Write(",");
                m_lCol++;
            }

            // Columns are added only as needed, so the Individual Results width ends up equal to
            // the header's field count.
            if (m_lCol > m_fpResults.MaxCols)
                m_fpResults.MaxCols = m_lCol;

            // Header text is quoted with inner quotes doubled, following CSV rules. For example,
            // Size "XL" is written as "Size ""XL""". Data fields are written as they are.
            if (bHeaderRow)
            {
                m_filReport.Write("\"");
                m_filReport.Write(strField.Replace("\"", "\"\""));
                m_filReport.Write("\"");
            }
            else
                m_filReport.Write(strField);

            m_fpResults.SetText(m_lRow, m_lCol, strField);

        } // private void WriteReportField

        /// <summary>
        /// Tallies every summed price value across every concept of every respondent into the
        /// Summed Price Frequencies sheet. The sheet lists each distinct price with its count,
        /// followed by the minimum and maximum prices.
        /// </summary>
        private void RunAcbcPricesReport(RespondentsDataView oDataTable)
        {
            // A SortedDictionary keeps prices in ascending order, so First and Last give the
            // minimum and maximum without a separate search.
            SortedDictionary<double, int> dictPositions = new SortedDictionary<double, int>();
           
            int i = 1;
            // Respondents are not filtered here with RespHasValidAcbcData. Respondents whose
            // designs cannot be unpacked are skipped.
            foreach (RespondentRecord oRespRec in oDataTable)
            {
                m_oAnalysisDlg.Status = String.Format("Writing Prices Report for Respondent {0} of {1}", i, oDataTable.Count);
                i++;

                List<double[]> oConcepts = m_oRespRecHelper.UnpackDesigns(oRespRec);
                if (oConcepts != null)
                {
                    foreach (double[] oConcept in oConcepts)
                    {
                        // Shown positions are needed to map each concept's values back to study
                        // attribute order. An empty shown-attribute field aborts the report.
                        GetRespAttIdxs(oRespRec);

                        // Remove the concept number at the beginning.
                        double[] alActualAtts = oConcept.Skip(1).ToArray();
                        List<double> alActualDesign = new List<double>();
                        for (int j = 0; j < m_oRespAttIdxs.Count; j++)
                        {
                            if (m_oRespAttIdxs[j] != -1)
                            {
                                int att = m_oRespAttIdxs[j];
                                alActualDesign.Add(alActualAtts[att]);
                            }
                            else
                            {
                                alActualDesign.Add(0);
                            }
                        }

                        if (alActualDesign.Count != m_oAttMgr.Count)
                            throw new Exception("At least one respondent's number of attributes shown does not match the current number of attributes in the study.");

                        // A price of -1 is left out of the tally.
                        if (alActualDesign[m_iSummedPriceIdx] != -1)
                        {
                            double dKey = alActualDesign[m_iSummedPriceIdx];
                            if (dictPositions.ContainsKey(dKey))
                                dictPositions[dKey]++;
                            else
                                dictPositions[dKey] = 1;
                        }
                    } // foreach
                }
            }

            m_fpResults.Sheet = PricesSheet;
            // For n distinct prices, rows 4 to 3+n list them, and the trailer uses rows 5+n to
            // 10+n (Price header, Min, Max, blank, two-row note), so n+10 rows fit exactly. For
            // example, 100 seen twice and 150 once give rows "100: 2" and "150: 1", with Min 100
            // and Max 150.
            m_fpResults.MaxRows = dictPositions.Count + 10;

            m_fpResults.SetHeader(1, 1, "Frequency Tabulation of Summed Prices Across Respondents.");
            m_fpResults.AddCellSpan(1, 1, 1, 2);
            m_fpResults.SetHeader(3, 1, "Summed Price");
            m_fpResults.SetHeader(3, 2, "Frequency");
            m_fpResults.SetCellBorder(1, 1, 1, 2, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

            int iRow = 4;
            foreach (var idx in dictPositions)
            {
                m_fpResults.SetDoubleLeft(iRow, 1, idx.Key, 2);
                m_fpResults.SetLong(iRow, 2, idx.Value);
                iRow++;
            }

            iRow++;
            m_fpResults.SetHeader(iRow, 2, "Price");
            m_fpResults.SetCellBorder(iRow, 2, iRow, 2, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

            iRow++;
            m_fpResults.SetText(iRow, 1, "Min Price");
            if (dictPositions.Count > 0)
                m_fpResults.SetDoubleLeft(iRow, 2, dictPositions.First().Key, 2);
            iRow++;
            m_fpResults.SetText(iRow, 1, "Max Price");
            if (dictPositions.Count > 0)
                m_fpResults.SetDoubleLeft(iRow, 2, dictPositions.Last().Key, 2);

            iRow+=2;
            m_fpResults.SetText(iRow, 1, "Note: Use this information for selecting appropriate breakpoints if using Piecewise coding for Summed Price.");
            m_fpResults.AddCellSpan(iRow, 1, 2, 2);
            m_fpResults.SetWordWrap(iRow, 1, true);
        }

        /// <summary>
        /// Fills the Level Frequencies sheet. It builds one header block per attribute (four
        /// price-range columns for summed price, one column per level otherwise). It then builds
        /// each valid respondent's counts row with the minimum count in column 2, and writes the
        /// rows sorted by that minimum. Respondents without usable level counts are listed below.
        /// </summary>
        private void RunLevelCounts(RespondentsDataView oDataTable)
        {
            m_fpResults.Sheet = LevelCountsSheet;

            CAttributeListManager oAttListMgr = m_oExercise.AttributeListManager;
            CPredefinedList oParentList = m_oListMgr.GetParentListByName(oAttListMgr.AttributeListName);

            // alDataStartIdx holds each attribute's first position in a row array, and
            // alFinalWidth holds its column count. Row array index k is written to grid column k +
            // 1.
            int[] alDataStartIdx = new int[m_oAttMgr.Count];
            int[] alFinalWidth = new int[m_oAttMgr.Count];

            // Row positions 0 and 1 hold the respondent number and the minimum, so attribute data
            // starts at position 2, which is grid column 3.
            const int DataStart = 2;

            int lCurCol = DataStart;
            m_oAnalysisDlg.Status = "Formatting Level Counts Report...";
            for (int i = 0; i < alDataStartIdx.Length; i++)
            {
                alDataStartIdx[i] = lCurCol;
                
                // Summed price always occupies four columns, matching the four range counts copied
                // later.
                if (oAttListMgr.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE)
                {
                    lCurCol = lCurCol + 4;
                    alFinalWidth[i] = 4;

                    bool bBelowIsTagged = false;
                    double dBelow = 0;
                    if (ScriptMethods.IsTaggedScript(oAttListMgr.SummedPricing.PriceVariationBelow))
                    {
                        bBelowIsTagged = true;
                    }
                    else
                    {
                        dBelow = GlobalMethods.StringToDouble(oAttListMgr.SummedPricing.PriceVariationBelow, false) / 100.0;
                    }

                    bool bAboveIsTagged = false;
                    double dAbove = 0;
                    if (ScriptMethods.IsTaggedScript(oAttListMgr.SummedPricing.PriceVariationAbove))
                    {
                        bAboveIsTagged = true;
                    }
                    else
                    {
                        dAbove = GlobalMethods.StringToDouble(oAttListMgr.SummedPricing.PriceVariationAbove, false) / 100.0;
                    }

                    // With numeric limits, the range from -below to +above is split into four
                    // equal steps. For example, 30 below and 30 above give -30% to -15%, -15% to
                    // 0%, 0% to 15%, and 15% to 30%.
                    if (!bBelowIsTagged && !bAboveIsTagged)
                    {
                        double dStep = (dAbove + dBelow) / 4;
                        double dStartingPoint = dBelow * -1;
                        for (int j = 0; j < 4; j++)
                        {
                            double dPctBelow = dStartingPoint;
                            double dPctAbove = dStartingPoint + dStep;
                            dStartingPoint = dStartingPoint + dStep;
                            m_fpResults.MaxCols++;
                            m_fpResults.SetText(3, m_fpResults.MaxCols, DoubleExtensions.ToFloatingPointString(dPctBelow * 100, 15) + "% to " +
                                DoubleExtensions.ToFloatingPointString(dPctAbove * 100, 15) + "%");
                            m_fpResults.SetWordWrap(3, m_fpResults.MaxCols, true);
                            m_fpResults.SetCellBorder(3, m_fpResults.MaxCols, 3, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                        }
                    }
                    else
                    {
                        // When either limit is a tagged script, the labels are built from the raw
                        // setting and base-price texts instead of computed numbers.
                        string[,] strRange = new string[4, 2];
                        strRange[0, 0] = oAttListMgr.SummedPricing.PriceVariationBelow;
                        strRange[0, 1] = oAttListMgr.SummedPricing.PriceVariationBelow + " / 2";
                        strRange[1, 0] = strRange[0, 1];
                        strRange[1, 1] = oAttListMgr.SummedPricing.BasePrice;
                        strRange[2, 0] = oAttListMgr.SummedPricing.BasePrice;
                        strRange[2, 1] = oAttListMgr.SummedPricing.PriceVariationAbove + " / 2";
                        strRange[3, 0] = strRange[2, 1];
                        strRange[3, 1] = oAttListMgr.SummedPricing.PriceVariationAbove;
                        for (int j = 0; j < 4; j++)
                        {
                            m_fpResults.MaxCols++;
                            m_fpResults.SetText(3, m_fpResults.MaxCols, strRange[j, 0] + "% to " + strRange[j, 1] + "%");
                            m_fpResults.SetWordWrap(3, m_fpResults.MaxCols, true);
                            m_fpResults.SetCellBorder(3, m_fpResults.MaxCols, 3, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                        }
                    }
                }
                else
                {
                    // Placeholder attributes abort the report with their 1-based attribute number.
                    if(oAttListMgr.Attributes[i].AttributeType == EAttributeType.Enum.PLACEHOLDER)
                        throw new Exception("Undefined attribute type for attribute " + (i+1));

                    CAcbcAttribute oAtt = (CAcbcAttribute)oAttListMgr.Attributes[i];
                    IList oLevList = m_oListMgr.GetListByName(oAtt.LevelListName);
                    CPredefinedList oLevelList = null;
                    // A constructed list is reported over its parent list's items with the
                    // exclusive items removed. Columns therefore match the parent's level
                    // numbering, which the relevant-level remapping below relies on.
                    if (oLevList.ListType == EListType.Enum.CONSTRUCTED)
                    {
                        oLevelList = m_oListMgr.GetParentListByName(oAtt.LevelListName).Clone();
                        oLevelList.ClearExclusiveItems();
                    }
                    else
                    {
                        oLevelList = (CPredefinedList)oLevList;
                    }
                    lCurCol = lCurCol + oLevelList.Count;
                    alFinalWidth[i] = oLevelList.Count;
                    foreach (CListItem item in oLevelList)
                    {
                        m_fpResults.MaxCols++;
                        m_fpResults.SetText(3, m_fpResults.MaxCols, item.Label);
                        m_fpResults.SetWordWrap(3, m_fpResults.MaxCols, true);
                        m_fpResults.SetCellBorder(3, m_fpResults.MaxCols, 3, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                    }
                }
                // The attribute's name comes from the parent of the attribute list and is spanned
                // over that attribute's columns in row 2.
                m_fpResults.SetHeader(2, alDataStartIdx[i] + 1, oParentList[i].Label);
                m_fpResults.AddCellSpan(2, alDataStartIdx[i] + 1, 1, alFinalWidth[i]);
                m_fpResults.SetWordWrap(2, alDataStartIdx[i] + 1, true);
                m_fpResults.SetCellBorder(2, m_fpResults.MaxCols, m_fpResults.MaxRows, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
                m_fpResults.SetCellBorder(2, alDataStartIdx[i] + 1, 2, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
                m_fpResults.SetCellBorder(3, m_fpResults.MaxCols, 3, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT | EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
            }

            RespondentRecord oRespRec;

            // One row array per respondent, including respondents later skipped. Skipped
            // respondents stay in the array but are filtered out by missingAcbc when writing.
            int[][] heapSort = new int[oDataTable.Count][];

            // Respondent level-count fields are named with this prefix followed by a number.
            string sg_strLevelCntPref = "sys_ACBC_" + m_oExercise.Name + "_levelCnt";
            HashSet<int> missingAcbc = new HashSet<int>();
            for (int i = 0; i < oDataTable.Count; i++)
            {                
                oRespRec = oDataTable[i];
                m_oAnalysisDlg.Status = String.Format("Writing Level Counts Report for Respondent {0} of {1}", i + 1, oDataTable.Count);

                // Sized after all header columns exist, so every data column has a slot.
                int[] oTempRow = new int[m_fpResults.MaxCols];
                heapSort[i] = oTempRow;
                oTempRow[0] = oRespRec.GetInt32("sys_RespNum");

                // Respondents failing the shown-attribute test are recorded as missing and get no
                // row.
                if (!RespHasValidAcbcData(oRespRec))
                {
                    missingAcbc.Add(oTempRow[0]);
                    continue;
                }

                // The latest level-count field is found by starting at must-haves plus
                // unacceptables plus one and stepping down to the highest field that exists, then
                // further down past empty ones. For example, with 4 must-haves and 3 unacceptables
                // it starts at 8. If only fields 1 to 5 exist and field 5 is empty, field 4 is
                // used.
                int lRelDesignIdx = m_oExercise.DesignParams.NumUnacceptables + m_oExercise.DesignParams.NumMustHaves + 1;
                string strSysRelDesignsKey = sg_strLevelCntPref + lRelDesignIdx;
                while (!oDataTable.Columns.Contains(strSysRelDesignsKey) && lRelDesignIdx > 0)
                {
                    lRelDesignIdx--;
                    strSysRelDesignsKey = sg_strLevelCntPref + lRelDesignIdx;
                }
                while (oDataTable.Columns.Contains(strSysRelDesignsKey) && oRespRec.IsEmpty(strSysRelDesignsKey))
                {
                    lRelDesignIdx--;
                    strSysRelDesignsKey = sg_strLevelCntPref + lRelDesignIdx;
                }

                // Reaching index 0 means the respondent has no level-count data, so they are
                // listed as missing.
                if(lRelDesignIdx == 0)
                {
                    missingAcbc.Add(oTempRow[0]);
                    continue;
                }

                // The grid grows one row per usable respondent. Rows are filled only after
                // sorting.
                m_fpResults.MaxRows++;

                // The value is a JSON array with one inner array per shown attribute position,
                // each holding per-level counts.
                string strRelDesigns = oRespRec.GetString(strSysRelDesignsKey);
                int[][] alRelevancy = m_oSerializer.Deserialize<int[][]>(strRelDesigns);
                GetRespAttIdxs(oRespRec);
                GetMissingAttLevArrays(oRespRec);

                for (int j = 0; j < m_oAttMgr.Count; j++)
                {
                    if (m_oRespAttIdxs[j] != -1)
                    {
                        int att = m_oRespAttIdxs[j];
                        IAttribute oAtt = m_oExercise.AttributeListManager.Attributes[j];
                        int[] alRel = alRelevancy[att];

                        // For constructed lists, the k-th count goes to the column of the k-th
                        // available level number. For example, available levels "2,5" with counts
                        // [3,1] put 3 in the level-2 column and 1 in the level-5 column, leaving
                        // the others at 0.
                        if (oAtt.AttributeType == EAttributeType.Enum.ACBC)
                        {
                            IList oLevelList = m_oListMgr.GetListByName(oAtt.LevelListName);
                            if (oLevelList.ListType == EListType.Enum.CONSTRUCTED)
                            {   // remap to the relevant organizer
                                string strRelLevs = oRespRec.GetString(oLevelList.Name);
                                int[] alRelevantLevs = m_oSerializer.Deserialize<int[]>("[" + strRelLevs + "]");
                                for (int k = 0; k < alRel.Length; k++)
                                {
                                    oTempRow[alDataStartIdx[j] + alRelevantLevs[k] - 1] = alRel[k];
                                }
                            }
                            else
                            {
                                // For predefined lists, the counts map one-to-one onto the
                                // attribute's columns.
                                Array.Copy(alRel, 0, oTempRow, alDataStartIdx[j], alRel.Length);
                            }
                        }
                        else if(alRel.Length == 4)
                        {
                            // Summed price counts are copied only when exactly four range counts
                            // are present.
                            Array.Copy(alRel, 0, oTempRow, alDataStartIdx[j], alRel.Length);
                        }
                    }
                }
                // The minimum covers every data column, including zeros from unshown attributes or
                // unavailable levels. For example, counts [3,0,2] give a minimum of 0.
                oTempRow[1] = oTempRow.Skip(DataStart).Min();
            }

            // Sorted rows are written from row 4, under the three header rows.
            int RespStart = 4;
            if (m_fpResults.MaxRows < RespStart) m_fpResults.MaxRows = RespStart;
            m_fpResults.SetCellBorder(RespStart, m_fpResults.MaxCols, m_fpResults.MaxRows, m_fpResults.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
            
            int ctr = 1;

            // Rows are ordered by ascending minimum count, so respondents whose least-used level
            // was shown least often come first. OrderBy is stable, so ties keep respondent order.
            foreach (var oRow in heapSort.OrderBy(rec => rec[1]))
            {
                m_oAnalysisDlg.Status = String.Format("Sorting Level Counts Report for Respondent {0} of {1}", ctr, oDataTable.Count);
                ctr++;

                if (missingAcbc.Contains(oRow[0])) continue;

                m_fpResults.SetLong(RespStart, 1, oRow[0]);
                for (int j = 1; j < oRow.Length; j++)
                {
                    m_fpResults.SetLong(RespStart, j + 1, oRow[j]);
                }

                foreach (int startPos in alDataStartIdx)
                {
                    m_fpResults.SetCellBorder(RespStart, startPos, RespStart, startPos, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
                }
                RespStart++;
            }

            // The banner spans the first two columns plus all data columns, up to a maximum of 10.
            m_fpResults.AddCellSpan(1, 1, 1, Math.Min(10, 2 + alFinalWidth.Sum()));
            // Every other attribute block, starting with the first, is shaded to separate
            // neighbouring attributes visually.
            for (int j = 0; j < alDataStartIdx.Length; j+=2)
            {
                m_fpResults.Spread.ActiveSheet.Cells[1, alDataStartIdx[j], m_fpResults.MaxRows - 1, alDataStartIdx[j] + alFinalWidth[j] - 1].BackColor = SystemColors.ButtonFace;
            }

            // Missing respondents are listed two rows below the sorted rows.
            if (missingAcbc.Count > 0)
            {
                m_fpResults.MaxRows += 3;
                RespStart += 2;
                // When every respondent is missing, only the banner is written and highlighted,
                // and the list is omitted.
                if (missingAcbc.Count == oDataTable.Count)
                {
                    m_fpResults.SetBanner(RespStart, 1, "All respondents were missing the acbc data.");
                    m_fpResults.AddCellSpan(RespStart, 1, 1, 8);
                    m_fpResults.Spread.ActiveSheet.Cells[RespStart - 1, 1].BackColor = Color.IndianRed;
                    return;
                }
                m_fpResults.SetBanner(RespStart, 1, "The following respondents were missing acbc data.");
                m_fpResults.SetCellBorder(RespStart, 1, RespStart, 5, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                m_fpResults.AddCellSpan(RespStart, 1, 1, 8);
                m_fpResults.MaxRows += missingAcbc.Count;
                RespStart++;

                foreach (int missingResp in missingAcbc)
                {
                    m_fpResults.SetText(RespStart, 1, missingResp.ToString());
                    RespStart++;
                }
            }

        }

        /// <summary>
        /// Builds one tree per attribute. Each node's children are the attributes that condition
        /// it, taken from m_oPrimaryAtts, and each child carries the levels that must be found
        /// acceptable. The trees are built recursively, so conditions on conditions are followed to
        /// any depth.
        /// </summary>
        private List<AttributeTreeNode> BuildAltSpecGraph()
        {
            List<AttributeTreeNode> graph = new List<AttributeTreeNode>();
            for (int node = 0; node < m_oAttMgr.Count; node++)
            {
                var rootNode = new AttributeTreeNode(node, null);
                graph.Add(rootNode);
                MakeGraph(rootNode, node);
            }
            return graph;
        }
        private void MakeGraph(TreeNode node, int attIdx)
        {
            CAttributeArray oAtts = m_oExercise.AttributeListManager.Attributes;
            foreach (int curIdx in m_oPrimaryAtts[attIdx])
            {
                CBaseAttribute att = (CBaseAttribute)oAtts[curIdx];
                // The child's level set comes from the child attribute's AltSpecDesigns, keyed by
                // the parent attribute index.
                AttributeTreeNode curNode = new AttributeTreeNode(curIdx, att.AltSpecDesigns[attIdx]);
                node.Nodes.Add(curNode);
                MakeGraph(curNode, curIdx);
            }
        }

        /// <summary>
        /// A WinForms TreeNode subclass that reuses the Nodes collection for children. Its text is
        /// the attribute index, and the level set is null only for roots.
        /// </summary>
        private class AttributeTreeNode : TreeNode
        {
            public int AttributeIndex { get; set; }
            public SortedSet<int> AltSpecDesigns { get; set; }
            public AttributeTreeNode(int attIdx, SortedSet<int> altspecdesigns)
                : base(attIdx.ToString())
            {
                AttributeIndex = attIdx;
                AltSpecDesigns = altspecdesigns;
            }
        }

        #endregion

        #region Column name templates
        /// <summary>
        /// These must produce exactly the header text written by WriteReportHeaderAttributes,
        /// "prefix + attribute: level", so CountRespondent can find columns in m_oAttLevsToColIdx.
        /// </summary>
        private const string MustHaveColPrefixKey = "Must Have {0}: {1}";
        private const string UnacceptableColPrefixKey = "Unacceptable {0}: {1}";
        #endregion

    }// class CAcbcCountsReport
}
