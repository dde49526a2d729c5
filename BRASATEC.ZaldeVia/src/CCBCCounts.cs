/*
 * Builds a choice-based conjoint counts report. For each configured level of analysis (main
 * effects, two-way or three-way) it sizes contingency tables per banner column, tallies every data
 * row's task choices into them by attribute level and banner category, and writes proportions and
 * chi-square statistics into a FarPoint spread. The spread is saved as .xlsx and .xls and shown in
 * a results dialog. ComputeClicked drives the order: sheet setup, header rows, then CreateReport
 * per level (PrepareTables, tally, WriteSheet), then the None section. m_oColumnDatas is rebuilt
 * per level and shared by the tally and writer methods, and row growth hits every sheet at once,
 * so the worst sheet is written with growth switched off.
 */
#pragma warning disable 1591
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using FarPoint.Excel;
    using BRASATEC.Analysis.CBC;
    using BRASATEC.ZaldeVia.Data;

    /// <summary>
    /// A CCbcAnalysis whose report is produced by ComputeClicked. Rows and columns are added to the
    /// spread before cells are written into them, and each writer returns the next free row so that
    /// sections stack down the sheet.
    /// </summary>
    public class CCBCCounts : CCbcAnalysis
    {
        //************************ Data Structures *************************

        private CFarPointSpread m_fpResults;
        /// <summary>
        /// Attribute list of the exercise, taken in ComputeClicked. Its order defines the order of
        /// main-effect tables and of the i&lt;j (and j&lt;k) attribute pairs and triples used by
        /// every two- and three-way method.
        /// </summary>
        private CAttributeManager m_oAttMgr;
        /// <summary>
        /// True when the exercise's response type is best-worst. It is set before PrepareReport
        /// because it decides whether a second sheet exists.
        /// </summary>
        private bool m_isBestWorst = false;
        /// <summary>
        /// One entry per banner column, rebuilt by PrepareTables for each report type. Entry 0 is
        /// always the synthetic Total column, which has an empty name and the single category
        /// Total. The tally and writer methods address its tables by the same indices.
        /// </summary>
        private List<CCBCCountsColumnData> m_oColumnDatas;

        /// <summary>
        /// Title given to the results dialog.
        /// </summary>
        private string m_strResultsDlgName = "";
        /// <summary>
        /// Decimal places from the counts report settings, passed to every SetDouble call.
        /// </summary>
        private int m_iDecPlaces;
        /// <summary>
        /// When true, AddRowsBW and AddColsBW do nothing. CreateReport sets it while writing the
        /// worst sheet because the best-sheet pass already grew both sheets.
        /// </summary>
        private bool m_bDontAddRows;
        /// <summary>
        /// Local filter set recreated by PrepareTables. It holds temp_{segvar}_{label} filters for
        /// banners built from value labels, and MatchesCategory looks here before the study's
        /// filters.
        /// </summary>
        private CFilterManager m_oFilterManager;

        /// <summary>
        /// Can be Main Effects, Two Way, or Three Way.
        /// </summary>
        public enum ReportType { MAIN_EFFECTS = 1, TWO_WAY = 2, THREE_WAY = 3 }

        /// <summary>
        /// This and EstimationType return the same label to the base class.
        /// </summary>
        protected override string AnalysisType
        {
            get { return "counts report"; }
        }

        protected override string EstimationType
        {
            get { return "counts report"; }
        }

        /// <summary>
        /// As overridden, always returns true.
        /// </summary>
        protected override bool IncludeWeight
        {
            get { return true; }
        }

        /// <summary>
        /// Entry point for the report. It sets up the spread and output paths, writes the header
        /// rows, loads tasks and data, builds one section per configured level and appends the None
        /// section. It then formats and saves both file formats and shows the dialog modally. The
        /// wait cursor is reset in finally even if a check or a report throws.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis  oAnalysisDlg)
        {
            // Runs before any read of m_oExercise or m_oExerciseAna below.
            Initialize(oExercise, oExerciseAna, oAnalysisDlg);

            m_iDecPlaces = m_oExerciseAna.CountsReportSettings.Precision;

            //Initialize the spread object:
            m_strResultsDlgName = "CBC Counts Report";
            // The spread wraps the dialog's grid, so everything written to m_fpResults is what the
            // dialog later displays and what SaveExcel exports.
            var oResults = new dlgAnalysisResults {Text = m_strResultsDlgName, HelpContextId = "HID_counting_analysis"};
            m_fpResults = new CFarPointSpread {Spread = oResults.fpGrid};
            m_oAttMgr = m_oExercise.AttManager;

            try
            {
                // Both exports share the exercise name and the folder returned by
                // CreatePathFolders. Only the .xlsx name is passed to it, and the .xls file is
                // placed in the same folder.
                var strExportFileNameXLSX = m_oExercise.Name + "_counts_report.xlsx";
                var strExportFileNameXLS = m_oExercise.Name + "_counts_report.xls";
                var strExportPath = CAnalyzer.CreatePathFolders(oExercise.Name, "_counts", oAnalysisDlg, new[] { strExportFileNameXLSX });
                var strExportFilePathXLSX = System.IO.Path.Combine(strExportPath, strExportFileNameXLSX);
                var strExportFilePathXLS = System.IO.Path.Combine(strExportPath, strExportFileNameXLS);

                oResults.OutputFolder = strExportPath;
                Cursor.Current = Cursors.WaitCursor;

                // Must be set before PrepareReport, which reads it to choose one or two sheets.
                m_isBestWorst = (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST);
                PrepareReport();
                // Sheet 0 is the working sheet; helpers that write to sheet 1 switch back to it
                // afterwards.
                m_fpResults.Sheet = 0;

                //The first row is left blank; everything will get shifted down one.
                AddRowsBW(3);

                // Fills rows 1 and 2 of the three rows just added, leaving row 0 blank.
                WriteTaskFilter();

                int iCurRow = 3;    //Where we're currently writing to

                // WriteWeightings and WriteFilters each return the row after what they wrote, or
                // the same row when they have nothing to write. With a weight field and two
                // filters the row goes 3, 4, 7, and the increment below leaves one more blank row,
                // giving 8.
                iCurRow = WriteWeightings(iCurRow);
                iCurRow = WriteFilters(iCurRow);
                ++iCurRow;

                // The included task list drives the checks and, in CreateReport, which task
                // answers are read from each row.
                List<IQuestion> oConjointTasks = GetIncludedConjointTasks();
                CheckForNoTasks(oConjointTasks);
                CheckForFixedTasks(oConjointTasks);

                // CreateReport looks up each row's design version in this file only when it is not
                // null.
                CCBCDesignFile oDesignFile = CheckAndLoadDesignFile(oConjointTasks);

                // The same data view, built for the counts setting with the selected best/worst
                // task type, is reused for every level of analysis.
                var oData = GetDataTable(EAnalysisSettings.Enum.CBC_COUNTS, oConjointTasks, oDesignFile, m_oExerciseAna.CountsReportSettings.BestWorstTaskType, true, false);
                CheckAnswers(oData, oConjointTasks, m_oExerciseAna.CountsReportSettings.BestWorstTaskType, true);

                // Each level stored in the settings is cast to ReportType (1 to 3) and written
                // below the previous one, since each call returns the row after its section.
                for (int iTypeIdx = 0; iTypeIdx < m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis.Count; ++iTypeIdx)
                {
                    iCurRow = CreateReport((ReportType)m_oExerciseAna.CountsReportSettings.LevelsOfAnalysis[iTypeIdx], iCurRow, oConjointTasks, oDesignFile, oData);
                }

                // The None section goes after all levels and writes only when the exercise uses a
                // traditional None alternative.
                WriteNoneOption(iCurRow);

                // Sizing is repeated for each sheet, selecting each in turn. Column 0 is made
                // narrow and column 1, which holds the row labels, is made wide.
                for (int iSheet = 0; iSheet < m_fpResults.SheetCount; iSheet++)
                {
                    m_fpResults.Sheet = iSheet;
                    m_fpResults.Protect = false;
                    m_fpResults.SetColWidth(1, 300.0);
                    m_fpResults.SetColWidth(0, 2.0);
                    m_fpResults.SetRowHeight(0, 15.25);
                }

                // Sheet 0 is reselected before both exports. Formulas are left out and the sheets
                // are saved as viewed: the first call uses OOXML for the .xlsx path, and the
                // second omits it for the .xls path.
                m_fpResults.Sheet = 0;
                m_fpResults.Spread.SaveExcel(strExportFilePathXLSX, ExcelSaveFlags.NoFormulas | ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.SaveAsViewed);
                m_fpResults.Spread.SaveExcel(strExportFilePathXLS, ExcelSaveFlags.NoFormulas | ExcelSaveFlags.SaveAsViewed);
                // The dialog is modal, so it is disposed only after the user closes it.
                oResults.ShowDialog(oAnalysisDlg);
                oResults.Dispose();
            }
            finally
            {
                // Runs on every exit, including exceptions from the checks or from GetNumTables.
                Cursor.Current = Cursors.Default;
            }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// When banners are configured, it returns only the banners whose names are columns of the
        /// active respondents table schema, using the schema's Contains as the filter. With no
        /// banners it defers to the base class.
        /// </summary>
        protected override List<string> GetExtraAnalyticalColumns()
        {
            if (m_oExerciseAna.CountsReportSettings.Banners.Count > 0)
            {
                return m_oExerciseAna.CountsReportSettings.Banners.Where(RespondentsDataTable.ActiveRespondentsDataTable.Schema.Columns.Contains).ToList();
            }

            return base.GetExtraAnalyticalColumns();
        }

        /// <param name="reportType">Can be MAIN_EFFECTS, TWO_WAY, or THREE_WAY.</param>
        /// <param name="fpIdx">The index (row number) of FarPoint that this operation should start writing to.</param>
        /// <param name="oConjointTasks">The included tasks.</param>
        /// <param name="oDesignFile">Schema information for interpreting the design qvq file, if present.</param>
        /// <param name="oData">The data to analyze.</param>
        /// <returns>The number of the last row written to (fpIdx is incremented the same way this is, if you're confused).</returns>
        private int CreateReport(ReportType reportType, int fpIdx, List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile, RespondentsDataView oData)
        {
            // Works in three phases. PrepareTables sizes empty tables, each row of oData is
            // tallied into them per banner category, and WriteSheet writes the best sheet. For
            // best-and-worst runs it then writes the worst sheet from the same starting row. The
            // symbol table installed here is cleared in finally whatever happens.
            try
            {
                // Task question names are the random or fixed prefix followed by a 1-based task
                // number; the prefixes' lengths are used below to cut that number out.
                var strRandomTaskPrefix = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);
                var strFixedTaskPrefix = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
                // A fresh analysis symbol table stays active for the whole report and is set back
                // to null in finally.
                CSymbolTables.ActiveSymbolTable = new CSymbolTables(CSymbolTables.SymbolTypes.ANALYSIS);
                // Rebuilds m_oColumnDatas and m_oFilterManager for this report type, so counts
                // from a previous level never carry over. It can throw when there are too few
                // attributes for the report type.
                PrepareTables(reportType);

                var oFilterMgr = CGlobalVariables.Singleton.Study.FilterManager;

                //Create the view used to find the respondents of each category
                RespondentsDataView oFilteredView = new RespondentsDataView();

                // Copies the data's numbering so that InternalRespondentNumber on the filtered
                // rows identifies the same respondents as in oData.
                oFilteredView.Numbering = oData.Numbering;
                oFilteredView.NumberingField = oData.NumberingField;

                // Precalculate the categories to which a respondent will belong 
                // Why precalc the mutually exclusive cats? Because rows do not always delegate rows to a single category.

                for (var x = 0; x < m_oColumnDatas.Count; ++x)
                {
                    // A column is marked not mutually exclusive when any respondent falls under
                    // two or more of its categories. With categories Female and Under 30, a
                    // 25-year-old woman is recorded under both, so bMutuallyExclusive becomes
                    // false. The writers then print a message instead of a between-group
                    // chi-square.
                    var oColData = m_oColumnDatas[x];

                    var lcats = oColData.segVar.Categories;
                    var dCatsPerRow = new CMultiDictionary<long, string>();

                    // the number of categories a row falls into.
                    foreach (var kv in lcats)
                    {
                        if (string.IsNullOrWhiteSpace(kv.Key))
                            continue;

                        // Only categories whose name is a study filter are checked. Categories
                        // backed only by temp filters in m_oFilterManager add nothing here, and a
                        // name with no filter is skipped.
                        var oSingleCategoryFilter = oFilterMgr.FilterByName(kv.Key);

                        if (oSingleCategoryFilter != null)
                        {
                            // The view is reset to hold only the rows passing this one filter
                            // before their respondent numbers are recorded.
                            oFilteredView.SetView(new List<string> {kv.Key}, RespondentsDataTable.ActiveRespondentsDataTable);

                            foreach (var oRow in oFilteredView)
                            {
                                dCatsPerRow.Add(oRow.InternalRespondentNumber, kv.Key);
                            }
                        }
                    }

                    // Any respondent number holding more than one category name means the
                    // categories overlap.
                    if (dCatsPerRow.Any(p => p.Value.Count > 1))
                    {
                        oColData.bMutuallyExclusive = false;
                    }
                }

                // Main tally. Every row is counted once in each category it matches, in every
                // banner column, and each of its answered tasks is added to that category's
                // tables.
                foreach (var oTaskRow in oData)
                {
                    int[] alVersion = null;

                    //This will be null for best worst style
                    if (oDesignFile != null)
                    {
                        // The stored version is 1-based. GetVersion fills alVersion with that
                        // version's design as one flat array of attribute levels, which AddCells
                        // reads later.
                        var lVersion = oTaskRow.GetInt64("sys_CBCVersion_" + m_oExercise.Name) - 1;
                        oDesignFile.GetVersion((int)lVersion, out alVersion);
                    }

                    for (var colDataIdx = 0; colDataIdx < m_oColumnDatas.Count; ++colDataIdx)
                    {
                        var colData = m_oColumnDatas[colDataIdx];
                        var segVar = colData.segVar;
                        var lCategories = segVar.Categories;

                        for (var catIdx = 0; catIdx < lCategories.Count; ++catIdx)
                        {
                            var pCategory = lCategories[catIdx];

                            // The Total column has an empty name, so every row counts in its one
                            // category. For named banners, a row is skipped when its banner value
                            // is empty or it fails the category's filter.
                            if (segVar.Name != "")
                            {
                                if (!oTaskRow.NotEmpty(segVar.Name))
                                    continue;
                                if (!MatchesCategory(oTaskRow, segVar.Name, pCategory.Key))
                                    continue;
                            }

                            // numRespondents counts rows even when a weight field is used;
                            // weighted totals are kept separately below.
                            ++colData.numRespondents[catIdx];
                            double respondentWeight = 1.0;
                            
                            // Without a weight field, respondentWeight stays 1.0 and is still
                            // passed to every table. With one, an empty weight gives 0, so the row
                            // still adds to numRespondents but contributes weight 0 everywhere
                            // else.
                            if (m_oExerciseAna.WeightField != "")
                            {
                                respondentWeight = oTaskRow.IsEmpty(m_oExerciseAna.WeightField) ? 0 : Convert.ToDouble(oTaskRow[m_oExerciseAna.WeightField]);
                                colData.numWeightedRespondents[catIdx] += respondentWeight;
                            }

                            foreach (var oTaskQuestion in oConjointTasks)
                            {
                                var bIsFixedTask = false;
                                var iTaskIdx = -1;
                                var iFixedTaskIdx = -1;

                                // When characters remain after the random prefix's length, they
                                // are parsed as the task number; the prefix followed by 3 gives
                                // iTaskIdx 2. Otherwise the text after the fixed prefix's length
                                // is parsed into iFixedTaskIdx and the task is treated as fixed.
                                if (!string.IsNullOrEmpty(oTaskQuestion.Name.Substring(strRandomTaskPrefix.Length)))
                                {
                                    iTaskIdx = int.Parse(oTaskQuestion.Name.Substring(strRandomTaskPrefix.Length)) - 1;
                                }
                                else
                                {
                                    bIsFixedTask = true;
                                    iFixedTaskIdx = int.Parse(oTaskQuestion.Name.Substring(strFixedTaskPrefix.Length)) - 1;
                                }

                                // -1 means no choice and never equals a concept index. Answers are
                                // 1-based, so the parsed values are shifted down by one.
                                long lChoice = -1, lChoiceWorst = -1;

                                // continue skips the whole task for this category. A
                                // discrete-choice task needs an answer, and a best-worst task
                                // needs both a best and a worst answer. Other response types fall
                                // through with both choices still at -1.
                                switch (m_oExercise.ResponseType)
                                {
                                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                        if (oTaskRow.IsEmpty(oTaskQuestion.Name))
                                            continue; //Skip non-chosen tasks.
                                        lChoice = oTaskRow.GetInt64(oTaskQuestion.Name) - 1;
                                        break;

                                    case ECbcResponseType.Enum.BEST_WORST:
                                        if (oTaskRow.IsEmpty(oTaskQuestion.Name + "_b") || oTaskRow.IsEmpty(oTaskQuestion.Name + "_w"))
                                            continue; //Skip non-chosen tasks.
                                        lChoice = oTaskRow.GetInt64(oTaskQuestion.Name + "_b") - 1;
                                        lChoiceWorst = oTaskRow.GetInt64(oTaskQuestion.Name + "_w") - 1;
                                        break;
                                }

                                // Fixed tasks take their concepts from the fixed-task design. Each
                                // concept gets 1 when it was chosen and 0 otherwise, separately
                                // for best and worst.
                                if (bIsFixedTask)
                                {
                                    var oTask = m_oExercise.FixedTaskDesignManager[iFixedTaskIdx];

                                    for (var iConceptIdx = 0; iConceptIdx < oTask.Count; ++iConceptIdx)
                                    {
                                        var oConcept = oTask[iConceptIdx];
                                        double dVal = iConceptIdx == lChoice ? 1 : 0;
                                        double dValWorst = iConceptIdx == lChoiceWorst ? 1 : 0;
                                        AddCellsFromFixed(oConcept, colDataIdx, catIdx, reportType, dVal, respondentWeight, dValWorst);
                                    }
                                }
                                else // Displayed Task
                                {
                                    // The flat version array is ordered by task, then concept,
                                    // then attribute. With 3 concepts per task and 4 attributes,
                                    // task index 2 starts at 2*3*4 = 24. AddCells reads 4 entries
                                    // per concept and returns the next offset, so the second
                                    // concept starts at 28.
                                    int iOffsetIdx = iTaskIdx * m_oExercise.CBCDesignParams.ConceptsPerTask * m_oExercise.AttManager.Count;

                                    for (int iConceptIdx = 0; iConceptIdx < m_oExercise.CBCDesignParams.ConceptsPerTask; ++iConceptIdx)
                                    {
                                        double dVal = iConceptIdx == lChoice ? 1 : 0;
                                        double dValWorst = iConceptIdx == lChoiceWorst ? 1 : 0;
                                        iOffsetIdx = AddCells(colDataIdx, catIdx, reportType, alVersion, iOffsetIdx, dVal, respondentWeight, dValWorst);
                                    }
                                }

                                // Handle the none option count
                                double val = 0;

                                // The None alternative is the choice one past the last concept.
                                // With 3 concepts, an answer of 4 gives lChoice 3, which equals
                                // ConceptsPerTask.
                                if (lChoice == m_oExercise.CBCDesignParams.ConceptsPerTask)// None Choice
                                    val = 1;

                                // Each task adds one cell to the None table: the row is the
                                // category, the single column is 0, and the value is 1 when None
                                // was picked.
                                colData.oBestNoneTable.BeginRespondent();
                                colData.oBestNoneTable.AddCell(catIdx, 0, val, respondentWeight);
                                colData.oBestNoneTable.EndRespondent(val, respondentWeight);

                                // Handle the worst none option count
                                val = 0;

                                // The worst None table is filled the same way from the worst
                                // choice. That choice stays -1 for discrete-choice exercises, so
                                // only zeros are added there.
                                if (lChoiceWorst == m_oExercise.CBCDesignParams.ConceptsPerTask)// None Choice
                                    val = 1;

                                colData.oWorstNoneTable.BeginRespondent();
                                colData.oWorstNoneTable.AddCell(catIdx, 0, val, respondentWeight);
                                colData.oWorstNoneTable.EndRespondent(val, respondentWeight);

                                var wasNone = false;
                                // End Handle the none option count 

                                // Handle the none option count
                                if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                                {
                                    // Count up the total tasks available for each respondents count
                                    if (m_oExerciseAna.WeightField != "")
                                        colData.numWeightedTotalChoiceTasks[catIdx] += respondentWeight;

                                    colData.numTotalChoiceTasks[catIdx]++;

                                    if (lChoice == m_oExercise.CBCDesignParams.ConceptsPerTask) // None Choice
                                    {
                                        if (m_oExerciseAna.WeightField != "")
                                            colData.numWeightedNones[catIdx] += respondentWeight;

                                        colData.numNones[catIdx]++;
                                        wasNone = true;
                                    }
                                }
                                // End Handle the none option count

                                // Handle Best Worst tasks that have a traditional none alternative.
                                if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                                {
                                    if (lChoice == m_oExercise.CBCDesignParams.ConceptsPerTask && !(wasNone))
                                    {
                                        if (m_oExerciseAna.WeightField != "")
                                            colData.numWeightedNones[catIdx] += respondentWeight;

                                        colData.numNones[catIdx]++;
                                        wasNone = true;
                                    }

                                    if (lChoiceWorst == m_oExercise.CBCDesignParams.ConceptsPerTask && !(wasNone))
                                    {
                                        if (m_oExerciseAna.WeightField != "")
                                            colData.numWeightedNones[catIdx] += respondentWeight;

                                        colData.numNones[catIdx]++;
                                        wasNone = true;
                                    }
                                }
                                // End Handle Best Worst tasks that have a traditional none alternative.
                            }
                        }
                    }
                }

                // Holds this section's starting row so that the worst sheet is written from the
                // same row as the best sheet.
                int numSheetsAffected = fpIdx;
                fpIdx = WriteSheet(reportType, 0, fpIdx);

                // Write out the second sheet worst data for best worst
                if (m_isBestWorst && (
                    m_oExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.BestOnly &&
                    m_oExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.WorstOnly)
                   )
                {
                    m_bDontAddRows = true;
                    fpIdx = WriteSheet(reportType, 1, numSheetsAffected);
                    m_bDontAddRows = false;
                }

                // The cursor is reset here and again in finally.
                m_fpResults.Sheet = 0;
                Cursor.Current = Cursors.Default;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                CSymbolTables.ActiveSymbolTable = null;
            }

            // The row where the next level, or the None section, starts.
            return fpIdx;
        }

        /// <summary>
        /// Use this in lieu of two functions, one for main effects and one for designed.
        /// </summary>
        private void AddCellsFromFixed(CConjointConcept oConcept, int colDataIdx, int catIdx, ReportType reportType, double dVal, double dWeight, double dValWorst)
        {
            // Counts tables in the same i<j (and j<k) order GetRows uses when building them. It
            // advances even for combinations with a missing level, so later combinations keep
            // their positions.
            int iTableIdx = 0;
            // Holds the concept's level for each attribute so that pairs and triples can be
            // combined.
            int[] alVersion = new int[m_oExercise.AttManager.Count];

            switch (reportType)
            {
                // For main effects, table i is attribute i: the concept's level picks the row and
                // the category picks the column. Each cell is added inside its own
                // BeginRespondent/EndRespondent pair, and the worst table is filled only for
                // best-worst exercises.
                case ReportType.MAIN_EFFECTS:
                    for (int i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        // A negative level leaves that attribute's table untouched for this
                        // concept.
                        int iVal = (int)oConcept[i];
                        if (iVal >= 0) //might be missing
                        {
                            m_oColumnDatas[colDataIdx].oBest[i].BeginRespondent();
                            m_oColumnDatas[colDataIdx].oBest[i].AddCell(iVal, catIdx, dVal, dWeight);
                            m_oColumnDatas[colDataIdx].oBest[i].EndRespondent(dVal, dWeight);

                            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                            {
                                m_oColumnDatas[colDataIdx].oWorst[i].BeginRespondent();
                                m_oColumnDatas[colDataIdx].oWorst[i].AddCell(iVal, catIdx, dValWorst, dWeight);
                                m_oColumnDatas[colDataIdx].oWorst[i].EndRespondent(dValWorst, dWeight);
                            }
                        }
                    }
                    break;
                // Two-way rows number each level pair as the first level times the second
                // attribute's level count, plus the second level. With 3 levels on attribute j,
                // levels (1, 2) land in row 1*3+2 = 5.
                case ReportType.TWO_WAY:
                    for (int i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        alVersion[i] = (int)oConcept[i];
                    }

                    for (int i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        for (int j = 0; j < m_oExercise.AttManager.Count; ++j)
                        {
                            if (i < j)
                            {
                                if (alVersion[i] == -1 || alVersion[j] == -1) //might be missing
                                {
                                    ++iTableIdx;
                                }
                                else
                                {
                                    int iOtherAttLevelCount = m_oAttMgr[j].LevelCount;
                                    m_oColumnDatas[colDataIdx].oBest[iTableIdx].BeginRespondent();
                                    m_oColumnDatas[colDataIdx].oBest[iTableIdx].AddCell(alVersion[i] * iOtherAttLevelCount + alVersion[j], catIdx, dVal, dWeight);
                                    m_oColumnDatas[colDataIdx].oBest[iTableIdx].EndRespondent(dVal, dWeight);

                                    if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                                    {
                                        m_oColumnDatas[colDataIdx].oWorst[iTableIdx].BeginRespondent();
                                        m_oColumnDatas[colDataIdx].oWorst[iTableIdx].AddCell(alVersion[i] * iOtherAttLevelCount + alVersion[j], catIdx, dValWorst, dWeight);
                                        m_oColumnDatas[colDataIdx].oWorst[iTableIdx].EndRespondent(dValWorst, dWeight);
                                    }

                                    ++iTableIdx;
                                }
                            }
                        }
                    }
                    break;
                // Three-way rows follow the same mixed-radix rule. With 2 levels on j and 3 on k,
                // levels (1, 0, 2) land in row 1*2*3 + 0*3 + 2 = 8, which is the order
                // WriteThreeWayReport reads.
                case ReportType.THREE_WAY:
                    for (int i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        alVersion[i] = (int)oConcept[i];
                    }

                    for (int i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        for (int j = 0; j < m_oExercise.AttManager.Count; ++j)
                        {
                            // Read for every j, including the ones the i<j<k check then skips.
                            int iOtherAttLevelCount = m_oAttMgr[j].LevelCount;

                            for (int k = 0; k < m_oExercise.AttManager.Count; ++k)
                            {
                                if (i < j && j < k)
                                {
                                    if (alVersion[i] == -1 || alVersion[j] == -1 || alVersion[k] == -1) //might be missing
                                    {
                                        ++iTableIdx;
                                    }
                                    else
                                    {
                                        int iMostOtherAttLevelCount = m_oAttMgr[k].LevelCount;

                                        m_oColumnDatas[colDataIdx].oBest[iTableIdx].BeginRespondent();
                                        m_oColumnDatas[colDataIdx].oBest[iTableIdx].AddCell(alVersion[i] * iOtherAttLevelCount * iMostOtherAttLevelCount + alVersion[j] * iMostOtherAttLevelCount + alVersion[k], catIdx, dVal, dWeight);
                                        m_oColumnDatas[colDataIdx].oBest[iTableIdx].EndRespondent(dVal, dWeight);

                                        if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                                        {
                                            m_oColumnDatas[colDataIdx].oWorst[iTableIdx].BeginRespondent();
                                            m_oColumnDatas[colDataIdx].oWorst[iTableIdx].AddCell(alVersion[i] * iOtherAttLevelCount * iMostOtherAttLevelCount + alVersion[j] * iMostOtherAttLevelCount + alVersion[k], catIdx, dValWorst, dWeight);
                                            m_oColumnDatas[colDataIdx].oWorst[iTableIdx].EndRespondent(dValWorst, dWeight);
                                        }

                                        ++iTableIdx;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns whether or not a given completed row matches a given filter for a given segment variable.
        /// </summary>
        private bool MatchesCategory(RespondentRecord oRow, string segvarName, string filterName)
        {
            // A temp filter built by PrepareTables for value-label banners takes precedence;
            // otherwise the study filter named after the category supplies the logic. The logic is
            // compiled by the active respondents table and run on the row each time this is
            // called.
            CFilter oTempFilter = m_oFilterManager.FilterByName("temp_" + segvarName + "_" + filterName);
            
            var oFilterMgr = CGlobalVariables.Singleton.Study.FilterManager;
            var strLogic = oTempFilter != null ? oTempFilter.Logic : oFilterMgr.FilterByName(filterName).Logic;
            
            return RespondentsDataTable.ActiveRespondentsDataTable.CompileFilter(strLogic).Invoke(oRow);
        }

        /// <summary>
        /// Tallies the same way as AddCellsFromFixed, but the concept's levels come from the flat
        /// design version starting at iOffsetIdx. Every report type consumes exactly one entry per
        /// attribute, and the advanced offset is returned so the caller's next concept starts right
        /// after this one.
        /// </summary>
        private int AddCells(int colDataIdx, int catIdx, ReportType reportType, int[] alVersion, int iOffsetIdx, double dVal, double dWeight, double dValWorst)
        {
            var attCount = m_oExercise.AttManager.Count;
            int tableIdx = 0;
            int[] nextAttLevel = new int[attCount];

            switch (reportType)
            {
                case ReportType.MAIN_EFFECTS:
                    for (var i = 0; i < m_oExercise.AttManager.Count; ++i)
                    {
                        int currentAttLevel = alVersion[iOffsetIdx++];

                        if (currentAttLevel != -1) //might be missing
                        {
                            m_oColumnDatas[colDataIdx].oBest[i].BeginRespondent();
                            m_oColumnDatas[colDataIdx].oBest[i].AddCell(currentAttLevel, catIdx, dVal, dWeight);
                            m_oColumnDatas[colDataIdx].oBest[i].EndRespondent(dVal, dWeight);

                            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                            {
                                m_oColumnDatas[colDataIdx].oWorst[i].BeginRespondent();
                                m_oColumnDatas[colDataIdx].oWorst[i].AddCell(currentAttLevel, catIdx, dValWorst, dWeight);
                                m_oColumnDatas[colDataIdx].oWorst[i].EndRespondent(dValWorst, dWeight);
                            }
                        }
                    }
                    break;
                // Levels are copied out first so that each pair can use both of its attributes'
                // levels. tableIdx also advances for skipped pairs, keeping positions aligned with
                // GetRows.
                case ReportType.TWO_WAY:
                    for (int i = 0; i < attCount; ++i)
                    {
                        nextAttLevel[i] = alVersion[iOffsetIdx++];
                    }
                    for (int i = 0; i < attCount; ++i)
                    {
                        for (int j = 0; j < attCount; ++j)
                        {
                            if (i < j)
                            {
                                if (nextAttLevel[i] == -1 || nextAttLevel[j] == -1) //might be missing
                                {
                                    ++tableIdx;
                                }
                                else
                                {
                                    int iOtherAttLevelCount = m_oAttMgr[j].LevelCount;
                                    m_oColumnDatas[colDataIdx].oBest[tableIdx].BeginRespondent();
                                    m_oColumnDatas[colDataIdx].oBest[tableIdx].AddCell(nextAttLevel[i] * iOtherAttLevelCount + nextAttLevel[j], catIdx, dVal, dWeight);
                                    m_oColumnDatas[colDataIdx].oBest[tableIdx].EndRespondent(dVal, dWeight);

                                    if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                                    {
                                        m_oColumnDatas[colDataIdx].oWorst[tableIdx].BeginRespondent();
                                        m_oColumnDatas[colDataIdx].oWorst[tableIdx].AddCell(nextAttLevel[i] * iOtherAttLevelCount + nextAttLevel[j], catIdx, dValWorst, dWeight);
                                        m_oColumnDatas[colDataIdx].oWorst[tableIdx].EndRespondent(dValWorst, dWeight);
                                    }

                                    ++tableIdx;
                                }
                            }
                        }
                    }
                    break;
                // Uses the same row indexing as AddCellsFromFixed: the first level is scaled by
                // the product of the other two level counts.
                case ReportType.THREE_WAY:
                    for (int i = 0; i < attCount; ++i)
                    {
                        nextAttLevel[i] = alVersion[iOffsetIdx++];
                    }
                    for (int i = 0; i < attCount; ++i)
                    {
                        for (int j = 0; j < attCount; ++j)
                        {
                            int iOtherAttLevelCount = m_oAttMgr[j].LevelCount;

                            for (int k = 0; k < attCount; ++k)
                            {
                                if (i < j && j < k)
                                {
                                    if (nextAttLevel[i] == -1 || nextAttLevel[j] == -1 || nextAttLevel[k] == -1) //might be missing
                                    {
                                        ++tableIdx;
                                    }
                                    else
                                    {
                                        int iMostOtherAttLevelCount = m_oAttMgr[k].LevelCount;

                                        m_oColumnDatas[colDataIdx].oBest[tableIdx].BeginRespondent();
                                        m_oColumnDatas[colDataIdx].oBest[tableIdx].AddCell(nextAttLevel[i] * iOtherAttLevelCount * iMostOtherAttLevelCount + nextAttLevel[j] * iMostOtherAttLevelCount + nextAttLevel[k], catIdx, dVal, dWeight);
                                        m_oColumnDatas[colDataIdx].oBest[tableIdx].EndRespondent(dVal, dWeight);

                                        if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                                        {
                                            m_oColumnDatas[colDataIdx].oWorst[tableIdx].BeginRespondent();
                                            m_oColumnDatas[colDataIdx].oWorst[tableIdx].AddCell(nextAttLevel[i] * iOtherAttLevelCount * iMostOtherAttLevelCount + nextAttLevel[j] * iMostOtherAttLevelCount + nextAttLevel[k], catIdx, dValWorst, dWeight);
                                            m_oColumnDatas[colDataIdx].oWorst[tableIdx].EndRespondent(dValWorst, dWeight);
                                        }

                                        ++tableIdx;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }

            return iOffsetIdx;
        }

        /// <summary>
        /// Compute the length of the cross product of each respective level set.
        /// </summary>
        /// <exception cref="Exception"></exception>
        private int GetNumTables(ReportType type)
        {
            // diff is the number of attributes left out of each combination. The result is the
            // product of the integers from max(diff, 1), taking count - diff of them. Four
            // attributes two-way: diff 2, product 2*3 = 6. Four attributes three-way: diff 1,
            // product 1*2*3 = 6. Main effects return the attribute count directly.
            int diff = 0;

            switch (type)
            {
                case ReportType.MAIN_EFFECTS:
                    return m_oAttMgr.Count;
                case ReportType.TWO_WAY:
                    // Throws before any table is built, so a two-way run with fewer than 2
                    // attributes ends the whole report. The exception passes through the finally
                    // blocks in CreateReport and ComputeClicked.
                    if (m_oAttMgr.Count < 2)
                        throw new Exception("The Two-Way Counts Report may not be run with less than 2 attributes.");
                    diff = m_oAttMgr.Count - 2;
                    break;
                case ReportType.THREE_WAY:
                    if (m_oAttMgr.Count < 3)
                        throw new Exception("The Three-Way Counts Report may not be run with less than 3 attributes.");
                    diff = m_oAttMgr.Count - 3;
                    break;
            }

            return (new List<int>(Enumerable.Range(Math.Max(diff, 1), m_oAttMgr.Count - diff))).Aggregate((a, b) => a * b);
        }

        /// <param name="tableNum">The current attribute being looked at.</param>
        /// <param name="colIdx">The current banner column we are dealing with.</param>
        private List<CCBCCountsMathTable> GetRows(ReportType reportType, int tableNum, int colIdx)
        {
            // Main effects build one table for attribute tableNum, sized levels by the categories
            // of banner colIdx. Two- and three-way build tables for attribute pairs or triples in
            // i<j (and j<k) order.
            var rows = new List<CCBCCountsMathTable>();

            switch (reportType)
            {
                case ReportType.MAIN_EFFECTS:
                    var singleAttribute = new CCBCCountsMathTable();
                    singleAttribute.InitTable(m_oAttMgr[tableNum].LevelCount, m_oColumnDatas[colIdx].segVar.Categories.Count);
                    rows.Add(singleAttribute);
                    break;

                case ReportType.TWO_WAY:
                    for (var i = 0; i < m_oAttMgr.Count; ++i)
                    {
                        var attLevelCount = m_oAttMgr[i].LevelCount;

                        for (var j = 0; j < m_oAttMgr.Count; ++j)
                        {
                            if (i < j)
                            {
                                var otherAttLevelCount = m_oAttMgr[j].LevelCount;

                                // A pair table has one row per level combination (Li*Lj), with the
                                // missing row and column enabled. AttLevels starts as that
                                // product, and WriteTwoWayReport later sets it to the first
                                // attribute's level count.
                                var twoWay = new CCBCCountsMathTable
                                {
                                    AttLevels = otherAttLevelCount * attLevelCount,
                                    IncludeMissingColumn = true,
                                    IncludeMissingRow = true
                                };
                                twoWay.InitTable(attLevelCount * otherAttLevelCount, m_oColumnDatas[colIdx].segVar.Categories.Count);
                                rows.Add(twoWay);
                            }
                        }
                    }

                    break;

                case ReportType.THREE_WAY:
                    for (var i = 0; i < m_oAttMgr.Count; ++i)
                    {
                        var attLevelCount = m_oAttMgr[i].LevelCount;

                        for (var j = 0; j < m_oAttMgr.Count; ++j)
                        {
                            var otherAttLevelCount = m_oAttMgr[j].LevelCount;

                            for (var k = 0; k < m_oAttMgr.Count; ++k)
                            {
                                if (i < j && j < k)
                                {
                                    var mostOtherAttLevelCount = m_oAttMgr[k].LevelCount;

                                    // A triple table has Li*Lj*Lk rows and AttLevels set to the
                                    // third attribute's level count.
                                    var threeWay = new CCBCCountsMathTable { AttLevels = mostOtherAttLevelCount };
                                    threeWay.InitTable(
                                        attLevelCount * otherAttLevelCount * mostOtherAttLevelCount,
                                        m_oColumnDatas[colIdx].segVar.Categories.Count);
                                    rows.Add(threeWay);
                                }
                            }
                        }
                    }

                    break;
            }
            return rows;
        }

        private void PrepareReport()
        {
            // Two sheets are used only for best-worst exercises run as best-and-worst; every other
            // case writes a single sheet.
            m_fpResults.SheetCount = m_isBestWorst && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst ? 2 : 1;
            m_fpResults.Protect = false;
            // double.MinValue is registered as the arithmetic-error value, and WriteNoneOption
            // writes exactly that value for a category with no counted tasks.
            m_fpResults.UseDoubleArithmeticError = true;
            m_fpResults.DoubleArithmeticError = double.MinValue;

            m_fpResults.Sheet = 0;
            // Best-worst exercises name the sheet Best Data, or Worst Data when worst-only; other
            // exercises name it CBC Counts.
            m_fpResults.SheetName = m_isBestWorst ? (m_oExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.WorstOnly ? "Best Data" : "Worst Data") : "CBC Counts";
            // Each sheet starts with no rows and two columns. Everything else comes from AddRowsBW
            // and AddColsBW as sections are written.
            m_fpResults.MaxRows = 0;
            m_fpResults.MaxCols = 2;
            m_fpResults.SetRowHeight(0, 15.25);
            m_fpResults.SetColWidth(0, 0.0);
            m_fpResults.ClearHeaders();

            // Only best-and-worst output has a second sheet, matching SheetCount above.
            if (m_isBestWorst && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst)
            {
                m_fpResults.Sheet = 1;
                m_fpResults.SheetName = "Worst Data";
                m_fpResults.MaxRows = 0;
                m_fpResults.MaxCols = 2;
                m_fpResults.SetRowHeight(0, 15.25);
                m_fpResults.SetColWidth(0, 0.0);
                m_fpResults.ClearHeaders();
            }
        }

        /// <summary>
        /// This function prepares each row contingency table of students per model segment 
        /// </summary>
        private void PrepareTables(ReportType reportType)
        {
            // A fresh column list and temp-filter manager are made for each report type, so
            // MatchesCategory and the tallies see only this level's banners.
            m_oColumnDatas = new List<CCBCCountsColumnData>();
            m_oFilterManager = new CFilterManager();

            List<CSegmentVariable> lSosToUse = new List<CSegmentVariable>();
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.ValueType>> lCategoryTotalToUse;
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.ValueType>> lCategories;
            CSegmentVariable oSegVarAll;

            // The first column is always a synthetic Total banner with an empty name and one
            // category named Total, which CreateReport counts without any filter.
            lCategoryTotalToUse = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.ValueType>>();
            lCategoryTotalToUse.Add(new System.Collections.Generic.KeyValuePair<string, System.ValueType>("Total", 0));

            oSegVarAll = new CSegmentVariable();
            oSegVarAll.Name = "";
            oSegVarAll.Categories.AddRange(lCategoryTotalToUse);
            lSosToUse.Add(oSegVarAll);

            // Banners that are segment variables of the active data table are added in the data
            // table's order, not the order of the settings.
            List<string> segsToShow = m_oExerciseAna.CountsReportSettings.Banners;
            var oDataTable = RespondentsDataTable.ActiveRespondentsDataTable;

            // First, identify segvars
            lSosToUse.AddRange(oDataTable.SegmentVariables.Where(v => segsToShow.Contains(v.Name)));

            // Check to see if we're missing any segment variables, it could be that it's a sysvar that has had a filter added to it
            if (lSosToUse.Count - 1 != segsToShow.Count)
            {
                List<string> segsStillUnknown = lSosToUse.Select(str => str.Name).ToList();
                List<string> unknownSegVars = segsToShow.Except(segsStillUnknown).ToList();

                System.Collections.Generic.Dictionary<string, CDataInfo> lPossibleSideVars = oDataTable.GetDataInfo(null, null);
                foreach (string segname in unknownSegVars)
                {
                    CDataInfo oSVDataInfo;
                    lPossibleSideVars.TryGetValue(segname, out oSVDataInfo);
                    List<CExportSymbol.SValueLabel> lLabels = oSVDataInfo.Owner.GetValueLabels(segname);

                    // The rebuilt banner is typed as long and gets one category per value label.
                    // Each category is backed by a temp filter of the form name = value, stored in
                    // m_oFilterManager.
                    CSegmentVariable oNewSV = new CSegmentVariable();
                    oNewSV.Name = segname;
                    oNewSV.DataType = typeof(long);

                    foreach (CExportSymbol.SValueLabel cat in lLabels)
                    {
                        try
                        {
                            // The filter is added before the value is converted. If
                            // Convert.ToInt64 throws, the category is still added, with the value
                            // cast to bool and stored as 1 or 0.
                            m_oFilterManager.Filters.Add(new CFilter(string.Format("temp_{0}_{1}", oNewSV.Name, cat.Label), string.Format("{0} = {1}", segname, cat.Value), ""));
                            oNewSV.Categories.Add(new KeyValuePair<string, ValueType>(cat.Label, Convert.ToInt64(cat.Value)));
                        }
                        catch (Exception)
                        {
                            oNewSV.Categories.Add(new KeyValuePair<string, ValueType>(cat.Label, (bool)cat.Value ? 1 : 0));
                        }
                    }

                    lSosToUse.Add(oNewSV);
                }
            }

            foreach (var sv in lSosToUse)
            {
                // Each column gets None tables with one row per category and a single column,
                // filled in CreateReport.
                m_oColumnDatas.Add(
                    new CCBCCountsColumnData{
                        segVar = sv,
                        oBestNoneTable = new CCBCCountsMathTable(),
                        oWorstNoneTable = new CCBCCountsMathTable()
                    }
                );

                m_oColumnDatas[m_oColumnDatas.Count - 1].oBestNoneTable.InitTable(sv.Categories.Count, 1);
                m_oColumnDatas[m_oColumnDatas.Count - 1].oWorstNoneTable.InitTable(sv.Categories.Count, 1);
            }

            // Attribute tables are added to every column in the same order, so a given table index
            // means the same attribute combination in all columns.
            var numCategoryColumns = m_oColumnDatas.Count;
            var numTables = GetNumTables(reportType);

            for (var i = 0; i < numTables; ++i)
            {
                for (var j = 0; j < numCategoryColumns; ++j)
                {
                    var curColumAttTables = GetRows(reportType, i, j);
                    m_oColumnDatas[j].AddRange(curColumAttTables);
                }
            }
        }

        /// <summary>
        /// Writes the main-effects section. WriteLeftColumnMainEffects first writes the label
        /// column and grows the sheet, then one spreadsheet column is written per banner category
        /// starting at column 2. The row steps here must mirror the left column's exactly, since
        /// both walk the same block per attribute. The returned row is the one the left column
        /// ended on.
        /// </summary>
        private int WriteMainEffectsReport(int fpIdx, int tabIdx)
        {
            // Worst tables are used on the second sheet and in worst-only runs.
            bool isBestOrWorst = tabIdx == 1 || m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.WorstOnly;
            int firstRow = fpIdx;

            int lastRow = WriteLeftColumnMainEffects(fpIdx);
            int curCol = 2;

            for (int i = 0; i < m_oColumnDatas.Count; ++i)
            {
                var colData = m_oColumnDatas[i];

                AddColsBW(colData.segVar.Categories.Count);

                //Each of the categories, i.e. gender = 1, 2 or awareness = 0, 1;
                for (int j = 0; j < colData.segVar.Categories.Count; ++j)
                {
                    // Each category column restarts at the section's first row and walks the same
                    // attribute blocks.
                    int curRow = firstRow;

                    //for each attribute, i.e. for each row of numbers
                    for (int k = 0; k < m_oAttMgr.Count; ++k)
                    {
                        CAttribute attr = m_oAttMgr[k];

                        ++curRow;

                        //add the header
                        if (j == 0 && i != 0)
                        {
                            AddCellSpanBW(curRow - 1, curCol, 1, colData.segVar.Categories.Count);
                            m_fpResults.SetHeader(curRow - 1, curCol, colData.segVar.Name);
                        }

                        var pCat = colData.segVar.Categories[j];
                        m_fpResults.SetTextRight(curRow, curCol, pCat.Key);
                        ++curRow;

                        // With a weight field, this row shows the weighted total and an extra row
                        // below holds the unweighted count, matching the Unweighted Total label.
                        if (m_oExerciseAna.WeightField == "")
                        {
                            m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);
                        }
                        else
                        {
                            m_fpResults.SetDouble(curRow, curCol, colData.numWeightedRespondents[j], m_iDecPlaces);
                        }

                        ++curRow;

                        if (m_oExerciseAna.WeightField != "")
                        {
                            m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);

                            ++curRow;
                        }

                        CCBCCountsMathTable mathTable = isBestOrWorst ? colData.oWorst[k] : colData.oBest[k];
                        mathTable.Interactions = 1;
                        mathTable.IncludeMissingRow = false;

                        //for each level
                        for (int x = 0; x < attr.LevelCount; ++x)
                        {
                            // The Total column shows row proportions of the table; banner
                            // categories show the proportion for their own column j.
                            double dPropRow = i == 0 ? mathTable.GetRowProportion(x) : mathTable.GetCellProportion(x, j);

                            m_fpResults.SetDouble(curRow, curCol, dPropRow, m_iDecPlaces);

                            ++curRow;
                        }

                        ++curRow;

                        int dof;
                        string sig;
                        bool warnSmall;

                        // The within-attribute chi-square for category j is written first, then
                        // its degrees of freedom and significance text.
                        double chi = mathTable.ComputeChiSquare(j, out warnSmall, out dof, out sig);

                        m_fpResults.SetDouble(curRow, curCol, chi, m_iDecPlaces);
                        ++curRow;
                        m_fpResults.SetLong(curRow, curCol, dof);
                        ++curRow;
                        m_fpResults.SetTextRight(curRow, curCol, sig);
                        ++curRow;

                        // The warning spans from the banner's first column (curCol - j) across all
                        // its categories, so any category that warns writes the same cell.
                        if (warnSmall)
                        {
                            AddCellSpanBW(curRow, curCol - j, 1, colData.segVar.Categories.Count);
                            m_fpResults.SetText(curRow, curCol - j, "Warning:  some cells have an expected value of less than five.");
                        }

                        // Between-group rows exist only when there are banners besides Total. A
                        // non-exclusive banner gets one spanning message, and an exclusive one
                        // gets a single between-group chi-square in its first category column.
                        // Every category advances 4 rows here, so blocks stay aligned.
                        if (m_oColumnDatas.Count > 1)
                        {
                            curRow += 2;

                            if (!colData.bMutuallyExclusive)
                            {
                                if (j == 0)
                                {
                                    AddCellSpanBW(curRow, curCol, 1, colData.segVar.Categories.Count);
                                    m_fpResults.SetText(curRow, curCol, "Between Group Chi-Square could not be computed because the banner is not mutually exclusive.");
                                }
                                curRow += 4;
                            }
                            else
                            {
                                if (j == 0 && i != 0)
                                {
                                    mathTable.IncludeMissingRow = false;
                                    mathTable.IncludeMissingColumn = false;

                                    chi = mathTable.ComputeBetweenGroupChiSquare(out warnSmall, out dof, out sig);

                                    m_fpResults.SetDouble(curRow, curCol, chi, m_iDecPlaces);
                                    ++curRow;
                                    m_fpResults.SetLong(curRow, curCol, dof);
                                    ++curRow;
                                    m_fpResults.SetTextRight(curRow, curCol, sig);
                                    ++curRow;

                                    if (warnSmall)
                                    {
                                        AddCellSpanBW(curRow, curCol, 1, colData.segVar.Categories.Count);
                                        m_fpResults.SetText(curRow, curCol, "Warning:  some cells have an expected value of less than five.");
                                    }
                                    ++curRow;
                                }
                                else
                                {
                                    curRow += 4;
                                }
                            }
                        }

                        // Two rows of spacing close the block, landing on the same row the left
                        // column reaches after its Significance row.
                        curRow += 2;
                    }

                    ++curCol;
                }
            }

            return lastRow;
        }

        /// <summary>
        /// Writes the label column for the main-effects section and adds the rows it needs. Each
        /// attribute's block has a header, a blank row, Total Respondents, an optional Unweighted
        /// Total and one row per level label. Then come a blank row and the three within-attribute
        /// chi-square rows, plus a gap and three between-group rows when banners exist, then
        /// spacing. Returns the row after the last block.
        /// </summary>
        private int WriteLeftColumnMainEffects(int fpIdx)
        {
            AddColsBW(m_oColumnDatas.Count);

            for (var i = 0; i < m_oAttMgr.Count; ++i)
            {
                var attr = m_oAttMgr[i];
                var fieldName = attr.Label;

                AddRowsBW(3);
                m_fpResults.SetHeader(fpIdx, 1, fieldName);
                ++fpIdx;

                AddRowsBW(2);
                ++fpIdx;

                m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");
                ++fpIdx;

                if (m_oExerciseAna.WeightField != "")
                {
                    m_fpResults.SetTextRight(fpIdx, 1, "Unweighted Total");
                    ++fpIdx;
                }

                // One row is added per level of this attribute before the level labels are
                // written.
                AddRowsBW(attr.LevelCount);
                for (int j = 0; j < attr.LevelCount; ++j)
                {
                    var pLevelLabelToString = attr.GetLevel(j).Label;

                    m_fpResults.SetTextRight(fpIdx, 1, pLevelLabelToString);
                    ++fpIdx;
                }

                ++fpIdx;

                AddRowsBW(3);
                m_fpResults.SetText(fpIdx, 1, "Within Att. Chi-Square");
                ++fpIdx;
                m_fpResults.SetText(fpIdx, 1, "D.F.");
                ++fpIdx;
                m_fpResults.SetText(fpIdx, 1, "Significance");

                if (m_oColumnDatas.Count > 1)
                {
                    AddRowsBW(6);
                    fpIdx += 3;

                    m_fpResults.SetText(fpIdx, 1, "Between Group Chi-Square");
                    ++fpIdx;
                    m_fpResults.SetText(fpIdx, 1, "D.F.");
                    ++fpIdx;
                    m_fpResults.SetText(fpIdx, 1, "Significance");
                    ++fpIdx;
                }

                // Every block but the last ends with three rows of spacing; the last advances two,
                // so the returned row lies just past the section.
                if (i != m_oAttMgr.Count - 1)
                {
                    AddRowsBW(3);
                    fpIdx += 3;
                }
                else
                {
                    fpIdx += 2;
                }
            }

            return fpIdx;
        }

        /// <summary>
        /// Adds the same span on every sheet and reselects the sheet that was current, so spans
        /// match across the best and worst sheets. Unlike the row and column helpers, it is not
        /// switched off by m_bDontAddRows.
        /// </summary>
        private void AddCellSpanBW(int rowIdx, int colIdx, int numRows, int numCols)
        {
            var curSheet = m_fpResults.Sheet;
            for (var i = 0; i < m_fpResults.SheetCount; ++i)
            {
                m_fpResults.Sheet = i;
                m_fpResults.AddCellSpan(rowIdx, colIdx, numRows, numCols);
            }

            m_fpResults.Sheet = curSheet;
        }

        /// <summary>
        /// Grows MaxRows by numRows on every sheet together to keep the sheet sizes in step. Two
        /// sheets at 10 rows have 13 each after AddRowsBW(3). Skipped while m_bDontAddRows is set.
        /// </summary>
        private void AddRowsBW(int numRows)
        {
            if (m_bDontAddRows)
                return;

            var curSheet = m_fpResults.Sheet;
            for (var i = 0; i < m_fpResults.SheetCount; ++i)
            {
                m_fpResults.Sheet = i;
                m_fpResults.MaxRows += numRows;
            }

            m_fpResults.Sheet = curSheet;
        }

        /// <summary>
        /// Same as AddRowsBW but for MaxCols.
        /// </summary>
        private void AddColsBW(int numCols)
        {
            if (m_bDontAddRows)
                return;

            var curSheet = m_fpResults.Sheet;
            for (var i = 0; i < m_fpResults.SheetCount; ++i)
            {
                m_fpResults.Sheet = i;
                m_fpResults.MaxCols += numCols;
            }

            m_fpResults.Sheet = curSheet;
        }

        /// <summary>
        /// Label column for the two-way section, with one block per attribute pair i&lt;j headed "A
        /// x B". Each block has a Total marker in column 3 and the respondent rows. It then has one
        /// row per level combination, with the first attribute's label in column 1 and the second's
        /// in column 2, first attribute outermost, matching row index y*Lother+z in
        /// WriteTwoWayReport. Interaction and optional between-group rows follow, then three rows
        /// of spacing.
        /// </summary>
        private int WriteLeftColumnTwoWay(int fpIdx)
        {
            AddColsBW(m_oColumnDatas.Count);

            for (var i = 0; i < m_oAttMgr.Count; ++i)
            {
                var attr = m_oAttMgr[i];
                var fieldName = attr.Label;

                for (var j = 0; j < m_oAttMgr.Count; ++j)
                {
                    if (i >= j) continue;
                    var otherAttr = m_oAttMgr[j];
                    var otherFieldName = otherAttr.Label;

                    AddRowsBW(3);
                    m_fpResults.SetHeader(fpIdx, 1, fieldName + " x " + otherFieldName);
                    ++fpIdx;

                    m_fpResults.SetTextRight(fpIdx, 3, "Total");
                    ++fpIdx;

                    AddRowsBW(2);
                    m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");
                    ++fpIdx;

                    if (m_oExerciseAna.WeightField != "")
                    {
                        m_fpResults.SetTextRight(fpIdx, 1, "Unweighted Total");
                        ++fpIdx;
                    }

                    for (var k = 0; k < attr.LevelCount; ++k)
                    {
                        var levelLabel = attr.GetLevel(k).Label;

                        for (var x = 0; x < otherAttr.LevelCount; ++x)
                        {
                            var otherLevelLabel = otherAttr.GetLevel(x).Label;

                            // One row is added per level combination as it is labelled.
                            AddRowsBW(1);
                            m_fpResults.SetTextRight(fpIdx, 1, levelLabel);
                            m_fpResults.SetTextRight(fpIdx, 2, otherLevelLabel);
                            ++fpIdx;
                        }
                    }

                    ++fpIdx;

                    AddRowsBW(3);
                    m_fpResults.SetText(fpIdx, 1, "Interaction Chi-Square");
                    ++fpIdx;
                    m_fpResults.SetText(fpIdx, 1, "D.F.");
                    ++fpIdx;
                    m_fpResults.SetText(fpIdx, 1, "Significance");

                    if (m_oColumnDatas.Count > 1)
                    {
                        AddRowsBW(6);
                        fpIdx += 3;

                        m_fpResults.SetText(fpIdx, 1, "Between Group Chi-Square");
                        ++fpIdx;
                        m_fpResults.SetText(fpIdx, 1, "D.F.");
                        ++fpIdx;
                        m_fpResults.SetText(fpIdx, 1, "Significance");
                        ++fpIdx;
                    }

                    AddRowsBW(3);
                    fpIdx += 3;
                }
            }

            return fpIdx;
        }

        /// <summary>
        /// Label column for three-way triples i&lt;j&lt;k. Each block has a header, a blank row and
        /// the respondent rows. It then has one row per level combination with labels in columns 1
        /// to 3, last attribute innermost. No chi-square rows are written for three-way, and each
        /// block ends with one blank row.
        /// </summary>
        private int WriteLeftColumnThreeWay(int fpIdx)
        {
            AddColsBW(m_oColumnDatas.Count);

            for (var i = 0; i < m_oAttMgr.Count; ++i)
            {
                var attr = m_oAttMgr[i];
                var fieldName = attr.Label;

                for (var j = 0; j < m_oAttMgr.Count; ++j)
                {
                    var otherAttr = m_oAttMgr[j];
                    var otherFieldName = otherAttr.Label;

                    for (var k = 0; k < m_oAttMgr.Count; ++k)
                    {
                        if (i >= j || j >= k) continue;
                        var mostOtherAttr = m_oAttMgr[k];
                        var mostOtherFieldName = mostOtherAttr.Label;

                        AddRowsBW(3);
                        m_fpResults.SetHeader(fpIdx, 1, fieldName + " x " + otherFieldName + " x " + mostOtherFieldName);
                        ++fpIdx;
                        ++fpIdx;

                        AddRowsBW(2);
                        m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");
                        ++fpIdx;

                        if (m_oExerciseAna.WeightField != "")
                        {
                            m_fpResults.SetTextRight(fpIdx, 1, "Unweighted Total");
                            ++fpIdx;
                        }

                        for (var x = 0; x < attr.LevelCount; ++x)
                        {
                            var levelLabel = attr.GetLevel(x).Label;

                            for (var y = 0; y < otherAttr.LevelCount; ++y)
                            {
                                var otherLevelLabel = otherAttr.GetLevel(y).Label;

                                for (var z = 0; z < mostOtherAttr.LevelCount; ++z)
                                {
                                    var mostOtherLevelLabel = mostOtherAttr.GetLevel(z).Label;

                                    AddRowsBW(1);
                                    m_fpResults.SetTextRight(fpIdx, 1, levelLabel);
                                    m_fpResults.SetTextRight(fpIdx, 2, otherLevelLabel);
                                    m_fpResults.SetTextRight(fpIdx, 3, mostOtherLevelLabel);
                                    ++fpIdx;
                                }
                            }
                        }

                        ++fpIdx;
                        AddRowsBW(2);
                    }
                }
            }

            return fpIdx;
        }

        /// <summary>
        /// Writes the None section after all levels, only for a traditional None alternative. Each
        /// category column shows its respondent totals and the share of tasks where None was
        /// chosen, or double.MinValue when the category counted no tasks. Exclusive banners get one
        /// between-group chi-square from the None table in their first column. For best-and-worst
        /// runs, the worst None table is written again on sheet 1, starting from the row fpIdx has
        /// reached.
        /// </summary>
        private void WriteNoneOption(int fpIdx)
        {
            int j;

            if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                AddRowsBW(2);
                ++fpIdx;

                m_fpResults.SetHeader(fpIdx, 1, "None");
                ++fpIdx;

                // Every category column restarts at firstRow, the row below the None header.
                int firstRow = fpIdx;

                AddRowsBW(1);
                int curCol = 2;

                ++fpIdx;

                m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");

                if (m_oExerciseAna.WeightField != "")
                {
                    ++fpIdx;
                    m_fpResults.SetTextRight(fpIdx, 1, "Unweighted Respondents");
                }

                bool isWorstOnly = m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.WorstOnly;

                for (j = 0; j < m_oColumnDatas.Count; ++j)
                {
                    var colData = m_oColumnDatas[j];
                    for (var k = 0; k < colData.segVar.Categories.Count; ++k)
                    {
                        // Worst-only runs show the worst None table; all others show the best one.
                        var mathTable = isWorstOnly ? colData.oWorstNoneTable : colData.oBestNoneTable;
                        fpIdx = firstRow;

                        if (k == 0 && j != 0)
                        {
                            AddCellSpanBW(fpIdx - 1, curCol, 1, colData.segVar.Categories.Count);
                            m_fpResults.SetHeader(fpIdx - 1, curCol, colData.segVar.Name);
                        }

                        var cat = colData.segVar.Categories[k];
                        m_fpResults.SetTextRight(fpIdx, curCol, cat.Key);
                        ++fpIdx;

                        if (m_oExerciseAna.WeightField == "")
                        {
                            m_fpResults.SetLong(fpIdx, curCol, colData.numRespondents[k]);
                        }
                        else
                        {
                            m_fpResults.SetDouble(fpIdx, curCol, colData.numWeightedRespondents[k], m_iDecPlaces);
                        }

                        ++fpIdx;

                        if (m_oExerciseAna.WeightField != "")
                        {
                            m_fpResults.SetLong(fpIdx, curCol, colData.numRespondents[k]);
                            ++fpIdx;
                        }
                        AddRowsBW(2);
                        m_fpResults.SetTextRight(fpIdx, 1, "None Chosen");
                        // The proportion is read from row k, column 0 of the None table; a
                        // category with no counted tasks gets the spread's error value instead.
                        m_fpResults.SetDouble(fpIdx, curCol, colData.numTotalChoiceTasks[k] == 0 ? double.MinValue : mathTable.GetCellProportion(k, 0), m_iDecPlaces);
                        ++fpIdx;
                        // A non-exclusive banner gets the message once, in its first column.
                        if (!colData.bMutuallyExclusive)
                        {
                            if (k == 0)
                            {
                                ++fpIdx;
                                AddCellSpanBW(fpIdx, curCol, 1, colData.segVar.Categories.Count);
                                m_fpResults.SetText(fpIdx, curCol, "Between Group Chi-Square could not be computed because the banner is not mutually exclusive.");
                            }

                            fpIdx += 3;
                        }
                        else
                        {
                            // The between-group chi-square runs once per exclusive banner, in its
                            // first category column, with column index 0 since the None table has
                            // a single column. The Total column gets none. The row labels go in
                            // column 1 on the same rows.
                            if (k == 0 && j != 0)
                            {
                                mathTable.IncludeMissingRow = false;
                                mathTable.IncludeMissingColumn = false;
                                mathTable.Interactions = 1;
                                bool warnSmall;
                                int dof;
                                string sig;
                                double chi = mathTable.ComputeChiSquare(0, out warnSmall, out dof, out sig);
                                ++fpIdx;
                                m_fpResults.SetText(fpIdx, 1, "Between Group Chi-Square");
                                m_fpResults.SetDouble(fpIdx, curCol, chi, m_iDecPlaces);
                                ++fpIdx;
                                m_fpResults.SetLong(fpIdx, curCol, dof);
                                m_fpResults.SetText(fpIdx, 1, "D.F.");
                                ++fpIdx;
                                m_fpResults.SetTextRight(fpIdx, curCol, sig);
                                m_fpResults.SetText(fpIdx, 1, "Significance");
                                ++fpIdx;
                                if (warnSmall)
                                {
                                    AddCellSpanBW(fpIdx, curCol, 1, colData.segVar.Categories.Count);
                                    m_fpResults.SetText(fpIdx, curCol, "Warning:  some cells have an expected value of less than five.");
                                }
                                ++fpIdx;
                            }
                        }
                        ++curCol;
                    }
                }

                // Handle worst task on a different sheet
                if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst)
                {
                    // Worst data goes to sheet 1 using the worst None table; rows are still grown
                    // on both sheets.
                    m_fpResults.Sheet = 1;
                    AddRowsBW(2);
                    m_fpResults.SetHeader(fpIdx, 1, "None");
                    ++fpIdx;

                    firstRow = fpIdx;

                    AddRowsBW(1);
                    curCol = 2;

                    ++fpIdx;

                    m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");

                    for (j = 0; j < m_oColumnDatas.Count; ++j)
                    {
                        var colData = m_oColumnDatas[j];
                        for (var k = 0; k < colData.segVar.Categories.Count; ++k)
                        {
                            var mathTable = colData.oWorstNoneTable;
                            fpIdx = firstRow;

                            if (k == 0 && j != 0)
                            {
                                AddCellSpanBW(fpIdx - 1, curCol, 1, colData.segVar.Categories.Count);
                                m_fpResults.SetHeader(fpIdx - 1, curCol, colData.segVar.Name);
                            }

                            var cat = colData.segVar.Categories[k];
                            m_fpResults.SetTextRight(fpIdx, curCol, cat.Key);
                            ++fpIdx;

                            // Here the unweighted count comes first, and with a weight field the
                            // weighted total follows on the next row.
                            m_fpResults.SetLong(fpIdx, curCol, colData.numRespondents[k]);
                            ++fpIdx;
                            if (m_oExerciseAna.WeightField != "")
                            {
                                AddRowsBW(2);
                                m_fpResults.SetTextRight(fpIdx, 1, "Total Respondents");
                                // The weighted count goes to curCol, like every value in the
                                // first block.
                                m_fpResults.SetDouble(fpIdx, curCol, colData.numWeightedRespondents[k], m_iDecPlaces);
                                ++fpIdx;
                            }
                            AddRowsBW(2);
                            m_fpResults.SetText(fpIdx, 1, "None Chosen:");
                            m_fpResults.SetDouble(fpIdx, curCol, colData.numTotalChoiceTasks[k] == 0 ? double.MinValue : colData.oWorstNoneTable.GetCellProportion(k, 0), m_iDecPlaces);
                            ++fpIdx;
                            if (!colData.bMutuallyExclusive)
                            {
                                if (k == 0)
                                {
                                    ++fpIdx;
                                    AddCellSpanBW(fpIdx, curCol, 1, colData.segVar.Categories.Count);
                                    m_fpResults.SetText(fpIdx, curCol, "Between Group Chi-Square could not be computed because the banner is not mutually exclusive.");
                                }

                                fpIdx += 3;
                            }
                            else
                            {
                                if (k == 0 && j != 0)
                                {
                                    mathTable.IncludeMissingRow = false;
                                    mathTable.IncludeMissingColumn = false;
                                    mathTable.Interactions = 1;
                                    bool warnSmall;
                                    int dof;
                                    string sig;
                                    double chi = mathTable.ComputeChiSquare(0, out warnSmall, out dof, out sig);
                                    ++fpIdx;
                                    m_fpResults.SetText(fpIdx, 1, "Between Group Chi-Square");
                                    m_fpResults.SetDouble(fpIdx, curCol, chi, m_iDecPlaces);
                                    ++fpIdx;
                                    m_fpResults.SetLong(fpIdx, curCol, dof);
                                    m_fpResults.SetText(fpIdx, 1, "D.F.");
                                    ++fpIdx;
                                    m_fpResults.SetTextRight(fpIdx, curCol, sig);
                                    m_fpResults.SetText(fpIdx, 1, "Significance");
                                    ++fpIdx;
                                    if (warnSmall)
                                    {
                                        AddCellSpanBW(fpIdx, curCol, 1, colData.segVar.Categories.Count);
                                        m_fpResults.SetText(fpIdx, curCol, "Warning:  some cells have an expected value of less than five.");
                                    }
                                    ++fpIdx;
                                }
                            }

                            ++curCol;
                        }
                    }
                }

                // Restore sheet
                m_fpResults.Sheet = 0;
            }
        }

        /// <summary>
        /// Workhorse medthod for writing data to sheet.
        /// </summary>
        /// <param name="reportType">The report's type.</param>
        /// <param name="tabIdx">The index of the sheet we're writing to.</param>
        /// <param name="fpIdx">The row at which we're starting to write.</param>
        /// <returns>The last row number that we wrote to in the current sheet.</returns>
        private int WriteSheet(ReportType reportType, int tabIdx, int fpIdx)
        {
            // Selects the sheet and sets tabIdx in one step. For best-only and worst-only runs
            // both are forced to 0; otherwise the requested sheet is used. In a worst-only run,
            // the writers still pick the worst tables on sheet 0 through their own worst-only
            // check.
            tabIdx = m_fpResults.Sheet = m_oExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.BestOnly && m_oExerciseAna.CountsReportSettings.BestWorstTaskType != BestWorstBuildOptions.WorstOnly ? tabIdx : 0;
            //If 0, select the first sheet; otherwise, select the second or worst data.

            switch (reportType)
            {
                case ReportType.MAIN_EFFECTS:
                    fpIdx = WriteMainEffectsReport(fpIdx, tabIdx);
                    break;
                case ReportType.TWO_WAY:
                    fpIdx = WriteTwoWayReport(fpIdx, tabIdx);
                    break;
                case ReportType.THREE_WAY:
                    fpIdx = WriteThreeWayReport(fpIdx, tabIdx);
                    break;
            }
            return fpIdx;
        }

        /// <summary>
        /// Writes the task summary in rows 1 and 2: the count text from GetFilterText beside the
        /// label, and the included task names below it, each in a span. For best-and-worst runs the
        /// same text goes on sheet 1, where AddCellSpanBW has already added the spans.
        /// </summary>
        private void WriteTaskFilter()
        {
            m_fpResults.SetText(1, 1, "Choice Tasks Included");
            string taskNames;
            string filterText = GetFilterText(out taskNames);
            AddCellSpanBW(1, 2, 1, 3);
            m_fpResults.SetText(1, 2, filterText);
            AddCellSpanBW(2, 2, 1, 4);
            m_fpResults.SetText(2, 2, taskNames);

            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst)
            {
                m_fpResults.Sheet = 1;
                m_fpResults.SetText(1, 1, "Choice Tasks Included");
                m_fpResults.SetText(1, 2, filterText);
                m_fpResults.SetText(2, 2, taskNames);
                m_fpResults.Sheet = 0;
            }
        }

        /// <summary>
        /// Writes the weight field's name in the given row and returns the next row; with no weight
        /// field nothing is written and the row is returned unchanged. Both sheets get the line in
        /// best-and-worst runs.
        /// </summary>
        private int WriteWeightings(int fpIdx)
        {
            if (m_oExerciseAna.WeightField == "")
                return fpIdx;

            AddRowsBW(2);
            m_fpResults.SetText(fpIdx, 1, "Weighting Field");
            m_fpResults.SetText(fpIdx, 2, m_oExerciseAna.WeightField);

            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst)
            {
                m_fpResults.Sheet = 1;
                m_fpResults.SetText(fpIdx, 1, "Weighting Field");
                m_fpResults.SetText(fpIdx, 2, m_oExerciseAna.WeightField);
                m_fpResults.Sheet = 0;
            }

            return fpIdx + 1;
        }

        /// <summary>
        /// Lists each filter in column 2, one per row, with the Filters label beside the first. It
        /// copies the list to sheet 1 for best-and-worst runs and returns the row after the list
        /// plus one blank row. Two filters starting at row 4 fill rows 4 and 5, and 7 is returned.
        /// With no filters the row is returned unchanged.
        /// </summary>
        private int WriteFilters(int fpIdx)
        {
            if (m_oExerciseAna.Filters.Count == 0)
                return fpIdx;

            AddRowsBW(m_oExerciseAna.Filters.Count);
            m_fpResults.SetText(fpIdx, 1, "Filters");
            int backupIdx = fpIdx;

            foreach (string strFilter in m_oExerciseAna.Filters)
            {
                m_fpResults.SetText(fpIdx++, 2, strFilter);
            }

            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST && m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.BestAndWorst)
            {
                m_fpResults.Sheet = 1;
                m_fpResults.SetText(backupIdx, 1, "Filters");
                // Restarting from the saved row rewrites the list on sheet 1 and leaves fpIdx
                // where the first pass ended.
                fpIdx = backupIdx;

                foreach (string strFilter in m_oExerciseAna.Filters)
                {
                    m_fpResults.SetText(fpIdx++, 2, strFilter);
                }
                m_fpResults.Sheet = 0;
            }

            return fpIdx + 1;
        }

        /// <summary>
        /// Summarises which choice tasks are included: study question names containing Random or
        /// Fixed, minus the names in TasksNotIncluded. Each included name is listed from the word
        /// Random (checked first) or Fixed onward, comma separated. The summary is All when every
        /// such name is included, None when none is, and otherwise the two counts.
        /// </summary>
        private string GetFilterText(out string taskNames)
        {
            int random = 0;
            int fixedInt = 0;
            taskNames = "";

            var names = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNames().Where(str => str.Contains("Random") || str.Contains("Fixed")).ToList();

            foreach (var taskName in names)
            {
                if (!m_oExerciseAna.TasksNotIncluded.Contains(taskName))
                {
                    int r = taskName.IndexOf("Random", StringComparison.Ordinal);
                    int s = taskName.IndexOf("Fixed", StringComparison.Ordinal);

                    if (r != -1)
                        ++random;

                    else if (s != -1)
                        ++fixedInt;

                    // Names Q_Random1, Q_Random2 and Q_Fixed1, with Q_Random2 excluded, give the
                    // list Random1, Fixed1 and the text 1 Random - 1 Fixed.
                    taskNames += (r != -1 ? taskName.Substring(r) : taskName.Substring(s)) + ", ";
                }
            }

            // Drops the trailing comma and space; an empty list stays empty.
            if (taskNames.Length > 0)
                taskNames = taskNames.Substring(0, taskNames.Length - 2);

            // With no task names at all, both counts and the name count are 0, so the result is
            // All rather than None.
            return random + fixedInt == names.Count ? "All" : random == 0 && fixedInt == 0 ? "None" : random + " Random - " + fixedInt + " Fixed";
        }

        /// <summary>
        /// Writes the three-way section after its label column, with one spreadsheet column per
        /// banner category starting at column 4, past the three label columns. For each triple it
        /// writes the category label, the respondent totals and one proportion per level
        /// combination; no chi-square is written.
        /// </summary>
        private int WriteThreeWayReport(int fpIdx, int tabIdx)
        {
            bool isBestOrWorst = tabIdx == 1 || m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.WorstOnly;
            int firstRow = fpIdx;

            int lastRow = WriteLeftColumnThreeWay(fpIdx);
            int curCol = 4;

            for (var i = 0; i < m_oColumnDatas.Count; ++i)
            {
                var colData = m_oColumnDatas[i];

                AddColsBW(colData.segVar.Categories.Count);

                //Each of the categories, i.e. gender = 1, 2 or awareness = 0, 1;
                for (int j = 0; j < colData.segVar.Categories.Count; ++j)
                {
                    int curRow = firstRow;

                    // tableIdx restarts for each category column and advances once per triple, in
                    // the same order the tables were built and tallied.
                    int tableIdx = 0;

                    for (int u = 0; u < m_oAttMgr.Count; ++u)
                    {
                        CAttribute oAttribute1 = m_oAttMgr[u];

                        for (int v = 0; v < m_oAttMgr.Count; ++v)
                        {
                            CAttribute oAttribute2 = m_oAttMgr[v];

                            for (int w = 0; w < m_oAttMgr.Count; ++w)
                            {
                                if (u >= v || v >= w) continue;

                                CAttribute oAttribute3 = m_oAttMgr[w];

                                //for each attribute, i.e. for each row of numbers

                                ++curRow;

                                //add the header
                                if (j == 0 && i != 0)
                                {
                                    AddCellSpanBW(curRow - 1, curCol, 1, colData.segVar.Categories.Count);
                                    m_fpResults.SetHeader(curRow - 1, curCol, colData.segVar.Name);
                                }

                                var cat = colData.segVar.Categories[j];

                                m_fpResults.SetTextRight(curRow, curCol, cat.Key);
                                ++curRow;

                                if (m_oExerciseAna.WeightField == "")
                                {
                                    m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);
                                }
                                else
                                {
                                    m_fpResults.SetDouble(curRow, curCol, colData.numWeightedRespondents[j], m_iDecPlaces);
                                }
                                ++curRow;

                                if (m_oExerciseAna.WeightField != "")
                                {
                                    m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);
                                    ++curRow;
                                }

                                // Interactions is set to 3 and the missing-row and missing-column
                                // flags are set before the proportions are read.
                                CCBCCountsMathTable mathTable = isBestOrWorst ? colData.oWorst[tableIdx] : colData.oBest[tableIdx];
                                mathTable.Interactions = 3;
                                mathTable.IncludeMissingRow = false;
                                mathTable.IncludeMissingColumn = true;

                                //all levels
                                for (int x = 0; x < oAttribute1.LevelCount; ++x)
                                {
                                    for (int y = 0; y < oAttribute2.LevelCount; ++y)
                                    {
                                        for (int z = 0; z < oAttribute3.LevelCount; ++z)
                                        {
                                            // Row index x*L2*L3 + y*L3 + z is the one AddCells
                                            // used for the triple. The Total column reads row
                                            // proportions, and banner categories read the cell in
                                            // their own column j.
                                            double dPropRow = i == 0 ? mathTable.GetRowProportion(x * oAttribute2.LevelCount * oAttribute3.LevelCount + y * oAttribute3.LevelCount + z) : mathTable.GetCellProportion(x * oAttribute2.LevelCount * oAttribute3.LevelCount + y * oAttribute3.LevelCount + z, j);

                                            m_fpResults.SetDouble(curRow, curCol, dPropRow, m_iDecPlaces);

                                            ++curRow;
                                        }
                                    }
                                }

                                ++tableIdx;

                                ++curRow;
                            }
                        }
                    }

                    ++curCol;
                }
            }

            return lastRow;
        }

        /// <summary>
        /// Writes the two-way section after WriteLeftColumnTwoWay, with one column per banner
        /// category starting at column 3, past the two level-label columns. Each pair block holds
        /// the respondent totals, one proportion per level combination and the interaction
        /// chi-square. When banners exist it also holds the between-group rows, using the same row
        /// steps as the left column.
        /// </summary>
        private int WriteTwoWayReport(int fpIdx, int tabIdx)
        {
            bool isBestOrWorst = tabIdx == 1 || m_oExerciseAna.CountsReportSettings.BestWorstTaskType == BestWorstBuildOptions.WorstOnly;
            int firstRow = fpIdx;

            int lastRow = WriteLeftColumnTwoWay(fpIdx);
            int curCol = 3;

            for (var i = 0; i < m_oColumnDatas.Count; ++i)
            {
                var colData = m_oColumnDatas[i];

                AddColsBW(colData.segVar.Categories.Count);

                //Each of the categories, i.e. gender = 1, 2 or awareness = 0, 1;
                for (int j = 0; j < colData.segVar.Categories.Count; ++j)
                {
                    int curRow = firstRow;

                    int tableIdx = 0;

                    //for each attribute, i.e. for each row of numbers
                    for (int k = 0; k < m_oAttMgr.Count; ++k)
                    {
                        CAttribute attr = m_oAttMgr[k];

                        for (int x = 0; x < m_oAttMgr.Count; ++x)
                        {
                            if (k >= x) continue;
                            CAttribute otherAttr = m_oAttMgr[x];

                            ++curRow;

                            //add the header
                            if (j == 0 && i != 0)
                            {
                                AddCellSpanBW(curRow - 1, curCol, 1, colData.segVar.Categories.Count);
                                m_fpResults.SetHeader(curRow - 1, curCol, colData.segVar.Name);
                            }

                            var cat = colData.segVar.Categories[j];

                            m_fpResults.SetTextRight(curRow, curCol, cat.Key);
                            ++curRow;

                            if (m_oExerciseAna.WeightField == "")
                            {
                                m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);
                            }
                            else
                            {
                                m_fpResults.SetDouble(curRow, curCol, colData.numWeightedRespondents[j], m_iDecPlaces);
                            }
                            ++curRow;

                            if (m_oExerciseAna.WeightField != "")
                            {
                                m_fpResults.SetLong(curRow, curCol, colData.numRespondents[j]);
                                ++curRow;
                            }

                            CCBCCountsMathTable mathTable = isBestOrWorst ? m_oColumnDatas[i].oWorst[tableIdx] : m_oColumnDatas[i].oBest[tableIdx];

                            ++tableIdx;

                            mathTable.Interactions = 2;
                            mathTable.IncludeMissingRow = false;
                            mathTable.IncludeMissingColumn = true;
                            // AttLevels is reset to the first attribute's level count before
                            // reading, replacing the product set when the table was built.
                            mathTable.AttLevels = attr.LevelCount;

                            //for each level
                            for (int y = 0; y < attr.LevelCount; ++y)
                            {
                                for (int z = 0; z < otherAttr.LevelCount; ++z)
                                {
                                    // Row y*Lother + z matches the index AddCells used for the
                                    // pair; levels (1, 2) with 3 levels on the second attribute
                                    // read row 5.
                                    double dPropRow = i == 0
                                        ? mathTable.GetRowProportion(y*otherAttr.LevelCount + z)
                                        : mathTable.GetCellProportion(y*otherAttr.LevelCount + z, j);

                                    m_fpResults.SetDouble(curRow, curCol, dPropRow, m_iDecPlaces);

                                    ++curRow;
                                }
                            }

                            ++curRow;

                            int dof;
                            string sig;
                            bool warnSmall;

                            // The Total column uses the table's overall chi-square; banner
                            // categories use the chi-square for their own column j.
                            double chi = i == 0 ? mathTable.ComputeChiSquare(out warnSmall, out dof, out sig) : mathTable.ComputeChiSquare(j, out warnSmall, out dof, out sig);

                            m_fpResults.SetDouble(curRow, curCol, chi, m_iDecPlaces);
                            ++curRow;
                            m_fpResults.SetLong(curRow, curCol, dof);
                            ++curRow;
                            m_fpResults.SetTextRight(curRow, curCol, sig);
                            ++curRow;

                            if (warnSmall)
                            {
                                AddCellSpanBW(curRow, curCol - j, 1, colData.segVar.Categories.Count);
                                m_fpResults.SetText(curRow, curCol - j, "Warning:  some cells have an expected value of less than five.");
                            }

                            // Between-group handling is the same as in the main-effects section,
                            // so the block keeps the same row count for every category.
                            if (m_oColumnDatas.Count > 1)
                            {
                                curRow += 2;

                                if (!colData.bMutuallyExclusive)
                                {
                                    if (j == 0)
                                    {
                                        AddCellSpanBW(curRow, curCol, 1, colData.segVar.Categories.Count);
                                        m_fpResults.SetText(curRow, curCol, "Between Group Chi-Square could not be computed because the banner is not mutually exclusive.");
                                    }
                                    curRow += 4;
                                }
                                else
                                {
                                    if (j == 0 && i != 0)
                                    {
                                        mathTable.IncludeMissingRow = false;
                                        mathTable.IncludeMissingColumn = false;

                                        chi = mathTable.ComputeBetweenGroupChiSquare(out warnSmall, out dof, out sig);

                                        m_fpResults.SetDouble(curRow, curCol, chi, m_iDecPlaces);
                                        ++curRow;
                                        m_fpResults.SetLong(curRow, curCol, dof);
                                        ++curRow;
                                        m_fpResults.SetTextRight(curRow, curCol, sig);
                                        ++curRow;

                                        if (warnSmall)
                                        {
                                            AddCellSpanBW(curRow, curCol, 1, colData.segVar.Categories.Count);
                                            m_fpResults.SetText(curRow, curCol, "Warning:  some cells have an expected value of less than five.");
                                        }
                                        ++curRow;
                                    }
                                    else
                                    {
                                        curRow += 4;
                                    }
                                }
                            }

                            curRow += 2;
                        }
                    }

                    ++curCol;
                }
            }

            return lastRow;
        }
    }
}
