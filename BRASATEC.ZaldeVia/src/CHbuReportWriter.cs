/*
 * Reads a file of per-respondent utility estimates and lays the results out in a four-sheet
 * spreadsheet: a summary, zero-centered differences, raw utilities and importances. Callers set
 * the properties first, then call WriteResults, which runs Prep, RespLoop and Finalize in that
 * order. Prep opens the file, reads its header, fills in missing attribute info and writes the
 * column headers of the detail sheets. RespLoop streams each respondent into one row of each
 * detail sheet while feeding a running summary. Finalize writes the summary sheet from those
 * totals and closes the file.
 */
using System;
using System.Windows.Forms;
using CoLClassEngineLib;
using CoLegacyFileLib;
using CoCBCHBEngineLib;

namespace BRASATEC.ZaldeVia
{
    public class CHbuReportWriter
    {
        /// <summary>
        /// Text properties start empty rather than null, so the summary rows that concatenate them
        /// show just their prefixes. AttributeInfo starts as an empty table, which Prep fills from
        /// the file header.
        /// </summary>
        public CHbuReportWriter()
        {
            Title = "";
            ExerciseName = "";
            StudyName = "";
            HbuFilename = "";
            FitDescription = "";
            AttributeInfo = new BRASATEC.Data.Conjoint.AttributeTable();
        }
        /// <summary>
        /// Indexed by attribute position; Text is used for column headers and Label for the
        /// summary's importance rows.
        /// </summary>
        public CAttributeManager AttMgr { private get; set; }
        public BRASATEC.Data.Conjoint.IAttributeInfo AttributeInfo { get; set; }
        /// <summary>
        /// The target spreadsheet; every write first selects a sheet through Sheet, so the order of
        /// property sets matters.
        /// </summary>
        public CFarPointSpread FarPointSpread { private get; set; }
        public string FitDescription { private get; set; }
        public string HbuFilename { private get; set; }
        public string StudyName { private get; set; }
        public string ExerciseName { private get; set; }
        public string Title { private get; set; }

        /// <summary>
        /// Sheet indexes; the summary sheet is index 0 but is written last, after all respondents
        /// have been read.
        /// </summary>
        const int m_lSummarySheet = 0;
        const int m_lDiffUtilSheet = 1;
        const int m_lRawUtilSheet = 2;
        const int m_lImpSheet = 3;
        const int m_lSheetCount = 4;

        /// <summary>
        /// Summary columns: label, average and standard deviation.
        /// </summary>
        const int m_lNumColsSummarySheet = 3;
        /// <summary>
        /// Decimal places for utilities and importances; the estimation error is written with 3.
        /// </summary>
        const int m_lNumDecimalPlaces = 5;

        /// <summary>
        /// Headers sit in row 1, so respondent rows start at row 2.
        /// </summary>
        const int m_lHeaderRow = 1;
        /// <summary>
        /// Utility sheets lead with Respondent, fit and Num Parameters, so utility i goes in column
        /// 4 + i.
        /// </summary>
        const int m_lNumHeaderColsUtilSheet = 3;
        const int m_lNumHeaderColsFrozen = 1;

        /// <summary>
        /// Labels read from the file header, plus a trailing "None" when the file has a none
        /// option; their count sets the width of the utility sheets and the number of utility rows
        /// in the summary.
        /// </summary>
        string[] m_astrLabels;
        int m_lNumResps;

        /// <summary>
        /// Indexes of attributes coded Excluded; they get no importance column or summary row.
        /// </summary>
        CLongArray m_oExcludedAtts;
        BRASATEC.Analysis.UtilityConvert m_oUtilSummary;

        /// <summary>
        /// Opened in Prep, read in RespLoop and closed in Finalize, so these must run in that
        /// order.
        /// </summary>
        CoLegacyFileLib.CoUtilityFile m_oHbuFile;
        bool bNoneOption = false;

        /// <summary>
        /// The order is required: RespLoop reads from the file Prep opens, and Finalize needs the
        /// totals RespLoop accumulates.
        /// </summary>
        public void WriteResults()
        {
            Prep();
            RespLoop();
            Finalize();
        }

        void Prep()
        {
            int[] alOrigAtts = null;
            CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING[] aeCodings = null;
            int[] alAttReversals = null;
            bNoneOption = false;

            int lTotalAttributes = 0;
            int lNumberOfVariables = 0;
            int lVersion = 0;

            m_oHbuFile = new CoLegacyFileLib.CoUtilityFileClass();
            m_oHbuFile.OpenRead(HbuFilename);
            // The header fills the attribute count, per-attribute values in alOrigAtts (used below
            // as level counts), codings, labels and the none flag, all through ref parameters.
            m_oHbuFile.ReadHeader(ref lTotalAttributes, ref alOrigAtts, ref aeCodings, ref alAttReversals, ref m_astrLabels, ref bNoneOption, ref lNumberOfVariables, ref lVersion);

            if (bNoneOption == true)
            {
                // Resizing to upper bound + 2 adds one slot; for example, 10 labels become 11 with
                // "None" last.
                Array.Resize(ref m_astrLabels, m_astrLabels.GetUpperBound(0) + 2);
                m_astrLabels[m_astrLabels.GetUpperBound(0)] = "None";
            }

            FarPointSpread.SheetCount = m_lSheetCount;
            FarPointSpread.Protect = false;

            m_oExcludedAtts = new CLongArray();
            for (int i = 0; i < lTotalAttributes; i++)
            {
                // An attribute the attribute info lacks (the default info is empty) is taken from
                // the file header: its coding and its number of levels.
                if (i >= AttributeInfo.AttributeCount)
                {
                    // The name comes from the attribute manager at the same index, with no rank
                    // order.
                    AttributeInfo.AddAttribute(AttMgr[i].Text, LegacyAttCodingToAttCodingMethod(aeCodings[i]), BRASATEC.Data.Conjoint.AttributeRankOrder.None);
                    for (int l = 0; l < alOrigAtts[i]; l++)
                    {
                        // Levels are added with empty names and 1-based values, one per entry in
                        // alOrigAtts[i].
                        AttributeInfo.AddAttributeLevel(i, "", l + 1);
                    }
                }
                // Exclusion is checked for every attribute, whether its info was supplied or built
                // from the header.
                if (AttributeInfo.GetAttributeCodingMethod(i) == BRASATEC.Data.Conjoint.AttributeCodingMethod.Excluded)
                {
                    m_oExcludedAtts.Add(i);
                }
            }
            
            // Created only after AttributeInfo is complete, since the summary takes that info.
            m_oUtilSummary = BRASATEC.Analysis.UtilityConvert.Create(AttributeInfo, bNoneOption);
            m_lNumResps = 0;
            PrepUtilSheet(m_lDiffUtilSheet, "Individual Utilities (ZC Diffs)");
            PrepUtilSheet(m_lRawUtilSheet, "Individual Utilities (Raw)");
            PrepImpSheet();
        }

        /// <summary>
        /// Maps the file's coding enum to the attribute coding enum; any other value throws and
        /// aborts Prep.
        /// </summary>
        BRASATEC.Data.Conjoint.AttributeCodingMethod LegacyAttCodingToAttCodingMethod(CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING oldCoding)
        {
            switch (oldCoding)
            {
                case CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING.EFAC_SIMPLE:
                    return BRASATEC.Data.Conjoint.AttributeCodingMethod.Simple;
                case CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING.EFAC_LINEAR:
                    return BRASATEC.Data.Conjoint.AttributeCodingMethod.Linear;
                case CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING.EFAC_PIECEWISE:
                    return BRASATEC.Data.Conjoint.AttributeCodingMethod.Piecewise;
                case CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING.EFAC_EXCLUDED:
                    return BRASATEC.Data.Conjoint.AttributeCodingMethod.Excluded;
                default:
                    throw new Exception("Invalid Attribute Coding Method");
            }
        }

        /// <summary>
        /// Header row only: Respondent in column 1, then one column per attribute that is not
        /// excluded. MaxCols grows by one before each header, so each header lands in the new last
        /// column. For example, with 4 attributes and attribute 2 excluded, attributes 0, 1 and 3
        /// go to columns 2, 3 and 4.
        /// </summary>
        void PrepImpSheet()
        {
            FarPointSpread.Sheet = m_lImpSheet;
            FarPointSpread.SheetName = "Individual Importances";
            FarPointSpread.MaxRows = m_lHeaderRow;
            FarPointSpread.MaxCols = 1;
            FarPointSpread.SetRowHeight(0, 15.25);
            FarPointSpread.SetColWidth(0, 2);

            FarPointSpread.SetText(m_lHeaderRow, 1, "Respondent");
            for (int i = 0; i <= AttMgr.Count - 1; i++)
            {
                if (!m_oExcludedAtts.Exists(i))
                {
                    FarPointSpread.MaxCols += 1;
                    FarPointSpread.SetText(m_lHeaderRow, FarPointSpread.MaxCols, AttMgr[i].Text);
                }
            }
        }

        /// <summary>
        /// Width is 3 + label count; for example, 12 labels give 15 columns, with label i in column
        /// 4 + i. The FitDescription column is later filled with each respondent's estimation
        /// error.
        /// </summary>
        void PrepUtilSheet(int lSheet, string strSheetName)
        {
            FarPointSpread.Sheet = lSheet;
            FarPointSpread.SheetName = strSheetName;
            FarPointSpread.MaxRows = m_lHeaderRow;
            FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + m_astrLabels.GetUpperBound(0) + 1;
            FarPointSpread.SetRowHeight(0, 15.25);
            FarPointSpread.SetColWidth(0, 2);

            FarPointSpread.SetText(m_lHeaderRow, 1, "Respondent");
            FarPointSpread.SetText(m_lHeaderRow, 2, FitDescription);
            FarPointSpread.SetText(m_lHeaderRow, 3, "Num Parameters");
            for (int i = 0; i <= m_astrLabels.GetUpperBound(0); i++)
            {
                FarPointSpread.SetText(m_lHeaderRow, m_lNumHeaderColsUtilSheet + i + 1, m_astrLabels[i]);
            }
        }

        /// <summary>
        /// lRow starts at the header row and is incremented before each respondent, so the first
        /// respondent lands in row 2. Each respondent writes one row on the importance, raw and
        /// diff sheets in turn, and each sheet's MaxRows is raised before the write.
        /// </summary>
        void RespLoop()
        {
            int lStatus = 0;
            int lRespNum = 0;
            bool bEstError = false;
            double dEstError = 0;
            double[] adRawUtilities = null;
            double[] adReScaleUtilities = null;

            int lRow = 1;
            
            // Returns false once no respondent is left; the ref arrays are refilled on each call.
            while (m_oHbuFile.ReadNextRespondent(ref lRespNum, ref bEstError, ref dEstError, ref lStatus,
                                                        ref adRawUtilities, ref adReScaleUtilities))
            {
                // The summary receives the rescaled utilities as read, before the Rescale call
                // below replaces the array, so this call must stay ahead of it.
                m_oUtilSummary.AddCase(adReScaleUtilities);
                m_lNumResps = m_lNumResps + 1;

                lRow = lRow + 1;

                    FarPointSpread.Sheet = m_lImpSheet;
                    FarPointSpread.MaxRows = lRow;

                    // Importances are indexed by attribute and written as percentages, multiplied
                    // by 100.
                    double[] adImportances = BRASATEC.Analysis.UtilityConvert.GetImportances(AttributeInfo, adReScaleUtilities);

                    int lCol = 1;
                    FarPointSpread.SetLong(lRow, lCol, lRespNum);
                    // The column advances only for attributes that are not excluded, keeping
                    // values aligned with the headers from PrepImpSheet.
                    for (int i = 0; i < AttMgr.Count; i++)
                    {
                        if (!m_oExcludedAtts.Exists(i))
                        {
                            lCol = lCol + 1;
                            FarPointSpread.SetDouble(lRow, lCol, adImportances[i] * 100, m_lNumDecimalPlaces);
                        }
                    }

                    FarPointSpread.Sheet = m_lRawUtilSheet;
                    FarPointSpread.MaxRows = lRow;
                    // Widens the sheet when a respondent has more parameters than there are
                    // labels, and never narrows it; for example, 3 + 14 = 17 > 15 sets MaxCols to
                    // 17.
                    if (m_lNumHeaderColsUtilSheet + (adRawUtilities.GetUpperBound(0) + 1) > FarPointSpread.MaxCols)
                    {
                        FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + (adRawUtilities.GetUpperBound(0) + 1);
                    }

                    FarPointSpread.SetLong(lRow, 1, lRespNum);
                    // The estimation error cell is left empty when the file reports no error for
                    // this respondent.
                    if (bEstError)
                    {
                        FarPointSpread.SetDouble(lRow, 2, dEstError, 3);
                    }
                    // Column 3 holds the parameter count, which is the array length.
                    FarPointSpread.SetLong(lRow, 3, adRawUtilities.GetUpperBound(0) + 1);
                    for (int i = 0; i <= adRawUtilities.GetUpperBound(0); i++)
                    {
                        FarPointSpread.SetDouble(lRow, m_lNumHeaderColsUtilSheet + i + 1, adRawUtilities[i],
                            m_lNumDecimalPlaces);
                    }

                    FarPointSpread.Sheet = m_lDiffUtilSheet;
                    FarPointSpread.MaxRows = lRow;
                    // The diff sheet shows the utilities converted by the repeat-range-by-level
                    // conversion; the array is replaced here, and the next read refills it.
                    adReScaleUtilities = BRASATEC.Analysis.UtilityConvert.Rescale(BRASATEC.Analysis.UtilityConversionType.TypeRepeatRangeByAttributeLevel, AttributeInfo, bNoneOption, adReScaleUtilities);

                    if (m_lNumHeaderColsUtilSheet + (adReScaleUtilities.GetUpperBound(0) + 1) > FarPointSpread.MaxCols)
                    {
                        FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + (adReScaleUtilities.GetUpperBound(0) + 1);
                    }

                    FarPointSpread.SetLong(lRow, 1, lRespNum);
                    if (bEstError)
                    {
                        FarPointSpread.SetDouble(lRow, 2, dEstError, 3);
                    }

                    FarPointSpread.SetLong(lRow, 3, adReScaleUtilities.GetUpperBound(0) + 1);

                    for (int i = 0; i <= adReScaleUtilities.GetUpperBound(0); i++)
                    {
                        FarPointSpread.SetDouble(lRow, m_lNumHeaderColsUtilSheet + i + 1, adReScaleUtilities[i],
                            m_lNumDecimalPlaces);
                    }
            }


            // Sheets 1 to 3 only, leaving the summary sheet out; each gets its first column and
            // header row frozen, even when no respondent was read.
            for (int i = 1; i <= (m_lSheetCount - 1); i++)
            {
                FarPointSpread.Sheet = i;

                FarPointSpread.ClearHeaders();
                FarPointSpread.ColsFrozen = m_lNumHeaderColsFrozen;
                FarPointSpread.RowsFrozen = m_lHeaderRow;
            }
        }

        /// <summary>
        /// The summary is written before the file is closed.
        /// </summary>
        void Finalize()
        {
            WriteSummaryTab();

            m_oHbuFile.Close();
        }

        /// <summary>
        /// Rows are added one at a time, with MaxRows raised before each write. The layout is a
        /// blank row, the title in row 2, the study, exercise and file in rows 3 to 5, a blank row,
        /// the respondent count in row 7, a blank row, utility headers in row 9, one row per label,
        /// a blank row, the importance headers, and then one row per attribute that is not
        /// excluded. For example, 12 labels fill rows 10 to 21, and the importances start at row
        /// 24.
        /// </summary>
        void WriteSummaryTab()
        {
            int lRow = 0;
            int lCol;

            double[] adExpectedValue = null;
            double[] adStdDev = null;
            double[] adImportances = null;
            double[] adImpStdDevs = null;

            // Averages over every AddCase call, indexed like the labels, using the same conversion
            // type as the diff sheet.
            m_oUtilSummary.GetAverageUtilities(BRASATEC.Analysis.UtilityConversionType.TypeRepeatRangeByAttributeLevel, out adExpectedValue, out adStdDev);
            m_oUtilSummary.GetAverageImportances(out adImportances, out adImpStdDevs);

            FarPointSpread.Sheet = m_lSummarySheet;
            FarPointSpread.SheetName = "Summary";
            // Reset to 0 so the rows below are appended from the top.
            FarPointSpread.MaxRows = 0;
            FarPointSpread.MaxCols = m_lNumColsSummarySheet;

            FarPointSpread.SetRowHeight(0, 15.25);
            FarPointSpread.SetColWidth(0, 2);
            FarPointSpread.SetColWidth(1, 320);
            FarPointSpread.SetColWidth(2, 170);
            FarPointSpread.SetColWidth(3, 170);

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, Title + " Summary Results");
            // Spans the title across all summary columns; the next three rows do the same.
            FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);

            lCol = 1;

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            FarPointSpread.SetText(lRow, lCol, "Study Name: " + StudyName);
            FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            FarPointSpread.SetText(lRow, lCol, "Exercise Name: " + ExerciseName);
            FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            FarPointSpread.SetText(lRow, lCol, "Results File: " + HbuFilename);
            FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Number of Respondents");
            lCol = 2;
            FarPointSpread.SetLong(lRow, lCol, m_lNumResps);

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Average Utilities (Zero-Centered Diffs)");
            lCol = 2;
            FarPointSpread.SetHeader(lRow, lCol, "Average Utilities");
            lCol = 3;
            FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");

            for (int i = 0; i <= m_astrLabels.GetUpperBound(0); i++)
            {
                lRow = lRow + 1;
                FarPointSpread.MaxRows = lRow;
                lCol = 1;
                FarPointSpread.SetText(lRow, lCol, m_astrLabels[i]);
                lCol = 2;
                FarPointSpread.SetDouble(lRow, lCol, adExpectedValue[i], m_lNumDecimalPlaces);
                lCol = 3;
                FarPointSpread.SetDouble(lRow, lCol, adStdDev[i], m_lNumDecimalPlaces);
            }

            //Importances
            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;

            lRow = lRow + 1;
            FarPointSpread.MaxRows = lRow;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
            lCol = 2;
            FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
            lCol = 3;
            FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");

            // Rows follow attribute order and skip excluded attributes; importances and their
            // deviations are shown as percentages.
            for (int i = 0; i <= AttMgr.Count - 1; i++)
            {
                if (!m_oExcludedAtts.Exists(i))
                {
                    lRow = lRow + 1;
                    FarPointSpread.MaxRows = lRow;
                    lCol = 1;
                    FarPointSpread.SetText(lRow, lCol, AttMgr[i].Label);
                    lCol = 2;
                    FarPointSpread.SetDouble(lRow, lCol, adImportances[i] * 100, m_lNumDecimalPlaces);
                    lCol = 3;
                    FarPointSpread.SetDouble(lRow, lCol, adImpStdDevs[i] * 100, m_lNumDecimalPlaces);
                }
            }

            FarPointSpread.ClearHeaders();
        }
    }
}
