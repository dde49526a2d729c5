/*
 * Builds a multi-sheet spreadsheet report for a conjoint exercise's test respondents. The sheets
 * cover level counts per respondent, aggregate logit standard errors, design warnings, errors,
 * per-respondent D-efficiency and the raw test data. One pass over the attributes lays out the
 * level columns and fills an AttributeTable, level-value arrays and per-level flags. Those feed
 * GetRespondent, EstimateLogit and the D-efficiency coding. Sheets are filled one after another by
 * switching spread.Sheet, and SheetCount grows for each optional sheet. A second, prohibition-free
 * exercise, when given, is built alongside and estimated on a parallel task so both sets of
 * standard errors can be compared.
 */
namespace BRASATEC.ZaldeVia
{
    using ActiproSoftware.SyntaxEditor;
    using BRASATEC.Analysis;
    using BRASATEC.Analysis.ACBC;
    using BRASATEC.Analysis.HB;
    using BRASATEC.Data;
    using BRASATEC.Data.Conjoint;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Policy;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using System.Xml.Xsl;
    using FarPoint.Win;
    using FarPoint.Win.Spread;
    using FarPoint.Win.Spread.CellType;
    using HtmlDocument = HtmlAgilityPack.HtmlDocument;

    public partial class AcbcSettings : UserControl, IQuickPrint
    {
        /// <summary>
        /// Fills spread from the test data table, reporting progress through oCallback; oNoProhibEx
        /// may be null, which drops the comparison columns. Rows of result are indexed by
        /// respondent position up to TestDesignSettings.Respondents - 1, so the table must hold at
        /// least that many rows. A cancel during the D-efficiency pass returns at once, leaving the
        /// Individual-Data sheet unbuilt and the last sheet active.
        /// </summary>
        private void ComputeAndRecordTestResults(TextProgressForm oCallback, CFarPointSpread spread, CTestManager testManager, CAcbcExercise oExercise, CAcbcExercise oNoProhibEx)
        {
            DataTable result = testManager.GetTestData(CGlobalVariables.Singleton.Study.Name);
            string studyPath = testManager.StudyPath;

            DataRow row;
            oCallback.SendTitleMessage("Preparing Design Report");
            oCallback.SendMessage("Computing one way counts");
            oCallback.SendProgress(0);
            // Sheet 0 layout is 1-based in the wrapper: rows 1-3 hold the explanation, row 4 the
            // attribute headers, row 5 the level labels, and respondent rows start at 6, hence 5
            // extra rows.
            spread.SheetCount = 2;
            spread.Sheet = 0;
            spread.SheetName = "Level Counts";
            spread.Protect = false;
            spread.MaxCols = 2;
            spread.MaxRows = 5 + oExercise.TestDesignSettings.Respondents;
            spread.ClearHeaders();
            spread.SetRowHeight(0, 15.25);
            spread.SetRowHeight(5, 50.0);
            spread.SetColWidth(0, 2.0);
            spread.SetColWidth(1, 80.0);
            spread.SetText(1, 1, "This report tabulates how many times each level appeared within each test respondent’s core set of near-neighbor cards (prior to any additional replacement cards).\r\nBYO-selected levels are oversampled.  In general, we recommend each respondent see each level a minimum of 2 times and preferably 3 times (depending on how much precision you require at the individual level).\r\nTest respondents are sorted from those having the lowest minimum counts on any level to those who have the highest minimum counts.  Frequencies level is color-coded in red when less than 2 and yellow if 2.");
            // Spread.ActiveSheet.Cells is 0-based, so Cells[0, 0] is the wrapper's cell (1, 1)
            // holding the explanation text.
            spread.Spread.ActiveSheet.Cells[0, 0].CellType = new TextCellType { Multiline = true, EnableSubEditor = false, Static = true, WordWrap = true };
            spread.Spread.ActiveSheet.Cells[0, 0].VerticalAlignment = CellVerticalAlignment.Top;
            spread.Spread.ActiveSheet.Cells[0, 0].CellPadding = new CellPadding(5, 5, 0, 0);
            // Merges the explanation over 3 rows and 15 columns so the long text wraps in one
            // block.
            spread.AddCellSpan(1, 1, 3, 15);
            // Merges row 4 over the respondent and minimum columns, above their row-5 headers.
            spread.AddCellSpan(4, 1, 1, 2);

            spread.SetText(5, 1, "Respondent Number");
            spread.SetWordWrap(5, 1, true);
            spread.SetText(5, 2, "Minimum Times Any Level Shown");
            spread.SetWordWrap(5, 2, true);
            spread.SetCellBorder(5, 1, 5, 1, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
            spread.SetCellBorder(4, 1, 4, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
            spread.SetCellBorder(4, 2, spread.MaxRows, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
            spread.SetCellBorder(5, 2, 5, 2, EFarPointCellBorderStyleIndex.Enum.RIGHT | EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);


            var oParentManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            var exParentAttList = oParentManager.GetParentListByName(oExercise.AttributeListManager.AttributeListName);
            int numAtts = exParentAttList.Count;
            CPredefinedList oAttList = ListManager.GetParentListByName(oExercise.AttributeListManager.AttributeListName);
            var startColForAttribute = new int[numAtts];
            var numLevelsForAttribute = new int[numAtts];
            // Stays -1 when no attribute is a summed price. Otherwise it holds the index of the
            // last summed-price attribute seen and is excluded from the per-level scenarios later.
            var iSummedPriceIdx = -1;
            var attTable = new AttributeTable();
            ((IAttributeInfo)attTable).AvailableCodingMethods = new[] { AttributeCodingMethod.PartWorth, AttributeCodingMethod.LogitEffectsCoding };
            var oByoExcludedAtts = new List<int>();
            // One flag per coded level in attribute order: two for a summed price (Low and High),
            // and one per level elsewhere, taken from the attribute's IncludeInByo setting.
            var isPartOfCore = new List<bool>();
            // One None entry per attribute, shared by EstimateLogit and the parameter-label
            // builder so both read the same omission choices.
            var omittedLevels = new List<OmittedLevelOption>();
            // Per attribute, the values given to each level: 1..n for ordinary attributes, and the
            // two analysis values (or two zeros) for a summed price.
            var attributeLevelValues = new double[numAtts][];

            // Running 0-based column where the next attribute starts; level columns begin after
            // the respondent and minimum columns.
            int totalCols = 2;

            
            bool hasRestrictedSummedPricing = false;
            spread.Spread.Sheets[0].Rows[3].HorizontalAlignment = CellHorizontalAlignment.Center;

            
            // numAtts shifted left by 3 (numAtts * 8), passed unchanged into each GetRespondent
            // call.
            int prices = numAtts << 3;

            for (int att = 0; att < startColForAttribute.Length; att++)
            {
                omittedLevels.Add(OmittedLevelOption.None);
                // The start column is recorded before totalCols grows, so it marks this
                // attribute's first level column in 0-based terms (1-based header column is start
                // + 1).
                startColForAttribute[att] = totalCols;

                if (Exercise.AttributeListManager.Attributes[att].AttributeType == EAttributeType.Enum.SUMMED_PRICE)
                {
                    var anaForAtt = (CAcbcExerciseAna)oExercise.CreateExerciseAna();
                    // A summed price always contributes two coded levels, Low and High, whatever
                    // the number of report columns below.
                    isPartOfCore.AddRange(new[] { true, true });
                    ((IAttributeInfo)attTable).AddAttribute(oAttList[att].Label, AttributeCodingMethod.LogitEffectsCoding, AttributeRankOrder.Ascending);

                    // With no analysis values both levels are coded as 0; otherwise the first two
                    // values become Low and High.
                    if (anaForAtt.AttListAnaManager.AttListMemberAna[att].Values.Count == 0)
                    {
                        attributeLevelValues[att] = new double[2];
                        attTable.Attributes[att].AddLevel(new AttributeLevel { Value = 0, Label = "Low" });
                        attTable.Attributes[att].AddLevel(new AttributeLevel { Value = 0, Label = "High" });
                    }
                    else
                    {
                        attributeLevelValues[att] = new[] { anaForAtt.AttListAnaManager.AttListMemberAna[att].Values[0], anaForAtt.AttListAnaManager.AttListMemberAna[att].Values[1] };
                        attTable.Attributes[att].AddLevel(new AttributeLevel { Value = anaForAtt.AttListAnaManager.AttListMemberAna[att].Values[0], Label = "Low" });
                        attTable.Attributes[att].AddLevel(new AttributeLevel { Value = anaForAtt.AttListAnaManager.AttListMemberAna[att].Values[1], Label = "High" });
                    }

                    // Variation settings are percentages stored as strings; dividing by 100 gives
                    // fractions, e.g. "20" becomes 0.2.
                    var pctBelow = GlobalMethods.StringToDouble(Exercise.AttributeListManager.SummedPricing.PriceVariationBelow, false) / 100.0;
                    var pctAbove = GlobalMethods.StringToDouble(Exercise.AttributeListManager.SummedPricing.PriceVariationAbove, false) / 100.0;
                    iSummedPriceIdx = att;


                    // With no variation either way the price gets a single "0% to 0%" column and
                    // is treated as restricted, which later leaves its level at 0 in the
                    // D-efficiency scenarios.
                    if (pctBelow == 0 && pctAbove == 0)
                    {
                        hasRestrictedSummedPricing = true;
                        totalCols += 1;
                        numLevelsForAttribute[att] = 1;

                        spread.MaxCols++;
                        spread.SetText(5, spread.MaxCols, "0% to 0%");
                        spread.SetWordWrap(5, spread.MaxCols, true);
                        spread.SetCellBorder(5, spread.MaxCols, 5, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                    }
                    else
                    {
                        // Splits the range from -below to +above into four equal bins. Example:
                        // below 20 and above 30 give interval 0.125 and labels -20% to -7.5%,
                        // -7.5% to 5%, 5% to 17.5%, 17.5% to 30%.
                        var interval = (pctAbove + pctBelow) / 4;
                        var counter = pctBelow * -1;

                        totalCols += 4;
                        numLevelsForAttribute[att] = 4;

                        for (var i = 0; i < 4; i++)
                        {
                            var oldcounter = counter;
                            var newcounter = counter + interval;
                            counter += interval;

                            spread.MaxCols++;

                            spread.SetText(5, spread.MaxCols, ((oldcounter * 100).ToFloatingPointString(15) + "% to " + (newcounter * 100).ToFloatingPointString(15) + "%"));
                            spread.SetWordWrap(5, spread.MaxCols, true);
                            spread.SetCellBorder(5, spread.MaxCols, 5, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                        }
                    }

                }
                else
                {
                    CAcbcAttribute acbcAtt = (CAcbcAttribute)Exercise.AttributeListManager.Attributes[att];
                    AttributeRankOrder rankOrder = AttributeRankOrder.None;
                    // WORST_TO_BEST maps to Ascending and BEST_TO_WORST to Descending; any other
                    // setting leaves the attribute unordered (None).
                    switch (acbcAtt.PreferenceOrder)
                    {
                        case EAprioriRanking.Enum.WORST_TO_BEST:
                            rankOrder = AttributeRankOrder.Ascending;
                            break;
                        case EAprioriRanking.Enum.BEST_TO_WORST:
                            rankOrder = AttributeRankOrder.Descending;
                            break;
                    }
                    ((IAttributeInfo)attTable).AddAttribute(oAttList[att].Label, AttributeCodingMethod.PartWorth, rankOrder);
                    // Attributes outside BYO are collected so the logit estimation can treat them
                    // separately.
                    if (!acbcAtt.IncludeInByo)
                    {
                        oByoExcludedAtts.Add(att);
                    }

                    CPredefinedList oLevelList = oParentManager.GetParentListByName(oExercise.AttributeListManager.Attributes[att].LevelListName);
                    // The level count comes from the event manager's list manager, while the
                    // labels below come from ListManager's copy of the same named list.
                    int numLevels = oLevelList.Count;
                    oLevelList = ListManager.GetParentListByName(oExercise.AttributeListManager.Attributes[att].LevelListName);

                    totalCols += numLevels;
                    numLevelsForAttribute[att] = numLevels;
                    attributeLevelValues[att] = new double[numLevels];

                    for (var lvl = 0; lvl < numLevels; lvl++)
                    {
                        // Ordinary levels are coded 1..n, the same numbering used in the design
                        // rows and the D-efficiency combos.
                        attributeLevelValues[att][lvl] = lvl + 1;
                        isPartOfCore.Add(acbcAtt.IncludeInByo);

                        CListItem item = oLevelList[lvl];
                        spread.MaxCols++;
                        spread.SetText(5, spread.MaxCols, item.Label);
                        spread.SetWordWrap(5, spread.MaxCols, true);
                        spread.SetCellBorder(5, spread.MaxCols, 5, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

                        attTable[att].AddLevel(new AttributeLevel { Label = item.Label, Value = lvl + 1 });
                    }
                }

                spread.SetHeader(4, startColForAttribute[att] + 1, oAttList[att].Label);
                // The attribute header spans exactly the columns added for it: 1 for a restricted
                // price, 4 for a varied price, or the level count.
                spread.AddCellSpan(4, startColForAttribute[att] + 1, 1, numLevelsForAttribute[att]);
                spread.SetWordWrap(4, startColForAttribute[att] + 1, true);
                spread.SetCellBorder(4, spread.MaxCols, spread.MaxRows, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
                spread.SetCellBorder(4, startColForAttribute[att] + 1, 4, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT, Color.Black, 1);
                spread.SetCellBorder(5, spread.MaxCols, 5, spread.MaxCols, EFarPointCellBorderStyleIndex.Enum.RIGHT | EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

                // Even-indexed attributes get a ButtonFace background over their columns, from
                // 0-based row 3 (header row 4) to the last data row, to band adjacent attributes.
                if ((att & 1) == 0)
                {
                    spread.Spread.Sheets[0].Cells[3, startColForAttribute[att], spread.MaxRows - 1, startColForAttribute[att] + numLevelsForAttribute[att] - 1].BackColor = SystemColors.ButtonFace;
                }
            }

            // Pairs whose two sides are equal are skipped; every other pair is added to the table
            // as an interaction.
            foreach (var pair in oExercise.TestDesignSettings.Effects.Where(pair => pair.Key != pair.Value))
            {
                attTable.AddInteraction(pair.Key, pair.Value);
            }

            var respondents = new List<Respondent>();
            var levelCounts = new int[Exercise.TestDesignSettings.Respondents][];
            JavaScriptSerializer oSerializer = new JavaScriptSerializer();
            var recHelper = new CAcbcRespRecHelper();
            recHelper.ExerciseName = oExercise.Name;
            List<Respondent> oIdealRespondents = null;
            CAcbcRespRecHelper oIdealRecHelper = null;
            // The ideal list and helper exist only when a prohibition-free exercise is given, and
            // stay null otherwise.
            if (oNoProhibEx != null)
            {
                oIdealRespondents = new List<Respondent>();
                oIdealRecHelper = new CAcbcRespRecHelper();
                oIdealRecHelper.ExerciseName = oNoProhibEx.Name;
            }

            for (int r = 0; r < Exercise.TestDesignSettings.Respondents; r++)
            {
                // The respondent pass reports the first half of the progress bar; the writing pass
                // below adds its share on top of 50.
                oCallback.SendProgress(GlobalMethods.ToPercentage(r + 1, Exercise.TestDesignSettings.Respondents, 50));

                //Toss out any test respondents missing required data.
                Respondent oResp = this.GetRespondent(result.Rows[r], isPartOfCore, attributeLevelValues, numAtts, oExercise, recHelper, oSerializer, prices);
                if (oResp != null)
                {
                    respondents.Add(oResp);

                    // The ideal respondent is built only for rows kept above, so both lists have
                    // one entry per kept respondent in the same order.
                    if (oNoProhibEx != null)
                    {
                        oResp = this.GetRespondent(result.Rows[r], isPartOfCore, attributeLevelValues, numAtts, oNoProhibEx, oIdealRecHelper, oSerializer, prices);
                        oIdealRespondents.Add(oResp);
                    }


                    // Sized to the final column count, e.g. attributes of 3 and 4 levels give 2 +
                    // 7 = 9: [respondent, minimum, three counts, four counts].
                    var rowData = new int[spread.MaxCols];
                    rowData[0] = (int)result.Rows[r].Field<long>("sys_RespNum");

                    var key = "sys_ACBC_" + oExercise.Name + "_levelCnt1";

                    // Without a stored count, every count and the minimum stay 0, so the
                    // respondent sorts first.
                    if (result.Rows[r].NotEmpty(key))
                    {
                        var serialized = result.Rows[r].Field<string>("sys_ACBC_" + oExercise.Name + "_levelCnt1");
                        var levelCnt = oSerializer.Deserialize<int[][]>(serialized);

                        for (var i = 0; i < numAtts; i++)
                        {
                            // Each attribute's counts land at its 0-based start column, matching
                            // the header written at start + 1 in 1-based terms.
                            Array.Copy(levelCnt[i], 0, rowData, startColForAttribute[i], levelCnt[i].Length);
                        }

                        // The minimum skips the respondent number and the minimum slot itself, so
                        // it covers level counts only.
                        rowData[1] = rowData.Skip(2).Min();
                    }

                    // Dropped respondents leave a null entry here; both the sort below and the
                    // D-efficiency pass skip such entries.
                    levelCounts[r] = rowData;
                }
            }

            var curRow = 6;

            // Rows are written in ascending order of their minimum count, so the least-covered
            // respondents come first.
            foreach (var rowData in levelCounts.Where(rec => rec != null).OrderBy(rec => rec[1]))
            {
                oCallback.SendProgress(50 + GlobalMethods.ToPercentage(curRow - 5, respondents.Count, 50));

                //write the respondent number
                spread.SetLong(curRow, 1, rowData[0]);

                // Writes from index 1 so the minimum column is written and colour-coded as well as
                // each level count.
                for (var col = 1; col < rowData.Length; col++)
                {
                    spread.SetLong(curRow, col + 1, rowData[col]);

                    if (rowData[col] < 2)
                    {
                        // curRow - 1 converts the 1-based row to the 0-based Cells index; col is
                        // already the 0-based form of column col + 1.
                        spread.Spread.ActiveSheet.Cells[curRow - 1, col].BackColor = Color.Red;
                    }
                    else if (rowData[col] == 2)
                    {
                        spread.Spread.ActiveSheet.Cells[curRow - 1, col].BackColor = Color.Yellow;
                    }
                }

                curRow++;
            }

            oCallback.SendMessage("Computing aggregate logit standard errors");

            spread.Sheet = 1;
            spread.SheetName = "Standard Errors";
            spread.Protect = false;
            spread.MaxCols = 2;
            spread.MaxRows = 1;
            spread.ClearHeaders();
            spread.SetRowHeight(0, 15.25);
            spread.SetColWidth(0, 2.0);
            spread.SetHeader(1, 1, "Attribute Level");
            spread.SetColWidth(1, 170.0);
            spread.SetCellBorder(1, 1, 1, 2, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
            spread.SetHeader(1, 2, "Standard Errors");
            spread.SetColWidth(2, 170.0);

            // In comparison mode, column 2 holds the design as specified, column 3 the version
            // without prohibitions, and column 4 their relative efficiency.
            if (oNoProhibEx != null)
            {
                spread.MaxCols += 2;
                spread.SetHeader(1, 2, "Standard Errors: Design as specified");
                spread.SetHeader(1, 3, "Standard Errors: Without prohibitions");
                spread.SetHeader(1, 4, "Relative Efficiency: Design as specified vs. Without Prohibitions");
                spread.SetCellBorder(1, 1, 1, 4, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);
                // Columns here are 0-based, so 1-3 are the wrapper's columns 2-4, sized to fit
                // their header text.
                spread.Spread.ActiveSheet.Columns[1].Width = (float)"Standard Errors: Design as specified".GetPreferredWidth();
                spread.Spread.ActiveSheet.Columns[2].Width = (float)"Standard Errors: Without prohibitions".GetPreferredWidth();
                spread.Spread.ActiveSheet.Columns[3].Width = (float)"Relative Efficiency: Design as specified vs. Without Prohibitions".GetPreferredWidth();
            }

            Task<double[]> stdErrTask = null;

            if (oNoProhibEx != null)
            {
                // The prohibition-free estimate runs on a task with its own progress object, so
                // only the main estimate drives oCallback.
                stdErrTask = Task<double[]>.Factory.StartNew(() =>
                    {
                        var newCallback = new CoReportProgress();
                        // The screener flag is true when any test row has screener data for that
                        // exercise.
                        return this.EstimateLogit(attTable, omittedLevels, iSummedPriceIdx, oByoExcludedAtts, result.AsEnumerable().Any(r => HasScreenerData(r, oNoProhibEx)), oIdealRespondents, newCallback);
                    });
            }

            // Runs on the calling thread while the task runs; both read the same attTable,
            // omittedLevels and excluded-attribute list.
            double[] stdErrs = this.EstimateLogit(attTable, omittedLevels, iSummedPriceIdx, oByoExcludedAtts, result.AsEnumerable().Any(r => HasScreenerData(r, oExercise)), respondents, oCallback);
            double[] stdErrsProhib = null;

            // Labels come from the same table and omission list as the estimates, one label per
            // estimated parameter.
            List<string> descriptions = Build.GetPartiallyExpandedParameterLabels(attTable, omittedLevels, true).ToList();

            spread.MaxRows += descriptions.Count;

            curRow = 2;

            if (stdErrTask != null)
            {
                // Blocks until the parallel estimate finishes, so both result sets are ready
                // before rows are written.
                stdErrTask.Wait();
                stdErrsProhib = stdErrTask.Result;
            }

            for (int i = 0; i < descriptions.Count; i++)
            {
                spread.SetText(curRow, 1, descriptions[i]);

                // Labels past the end of stdErrs get a row with no numbers.
                if (i < stdErrs.Length)
                {
                    spread.SetDouble(curRow, 2, stdErrs[i], 4);

                    if (stdErrsProhib != null)
                    {
                        spread.SetDouble(curRow, 3, stdErrsProhib[i], 4);
                        // Ratio of variances: e.g. 0.08 without prohibitions and 0.10 as specified
                        // give 0.0064 / 0.01 = 64%.
                        spread.SetPercent(curRow, 4, (stdErrsProhib[i] * stdErrsProhib[i]) / (stdErrs[i] * stdErrs[i]), 4);
                    }
                }

                curRow++;

            }

            var arDatabase = testManager.GetDesignLogData(CGlobalVariables.Singleton.Study.Name);
            // An error log file under the study's admin folder, read into the Errors sheet below.
            var arFilename = Path.Combine(studyPath, "admin", "error_log.cgi");

            //write the design warnings to a sheet of their own if there are any
            if (arDatabase.Rows.Count > 0)
            {
                spread.SheetCount++;
                spread.Sheet = spread.SheetCount - 1;
                // One column per log-table column with banner names, but the row loop writes the
                // first eight columns by position with fixed types (long, two strings, long, four
                // strings).
                spread.MaxCols = arDatabase.Columns.Count;
                spread.MaxRows = 1;
                spread.ClearHeaders();
                spread.SetColWidth(0, 2.0);
                spread.SetRowHeight(0, 15.25);
                spread.SheetName = "Warnings";

                for (var col = 0; col < arDatabase.Columns.Count; col++)
                {
                    spread.SetBanner(1, col + 1, arDatabase.Columns[col].ColumnName);
                    spread.Spread.ActiveSheet.Columns[col].Width = (float)arDatabase.Columns[col].ColumnName.GetPreferredWidth();
                }

                // The last column is widened to five times its header width to leave room for
                // longer text.
                spread.Spread.ActiveSheet.Columns[arDatabase.Columns.Count - 1].Width = spread.Spread.ActiveSheet.Columns[arDatabase.Columns.Count - 1].Width * 5;

                spread.MaxRows += arDatabase.Rows.Count;

                curRow = 2;

                foreach (DataRow dataRow in arDatabase.Rows)
                {
                    spread.SetLong(curRow, 1, (int)dataRow.Field<long>(0));
                    spread.SetText(curRow, 2, dataRow.Field<string>(1));
                    spread.SetText(curRow, 3, dataRow.Field<string>(2));
                    spread.SetLong(curRow, 4, (int)dataRow.Field<long>(3));
                    spread.SetText(curRow, 5, dataRow.Field<string>(4));
                    spread.SetText(curRow, 6, dataRow.Field<string>(5));
                    spread.SetText(curRow, 7, dataRow.Field<string>(6));
                    spread.SetText(curRow, 8, dataRow.Field<string>(7));
                    curRow++;
                }
            }

            // The Errors sheet is added when the log file exists or the manager holds error text;
            // it starts with no rows and grows by one per line.
            if (File.Exists(arFilename) || !string.IsNullOrEmpty(testManager.Errors))
            {
                spread.SheetCount++;
                spread.Sheet = spread.SheetCount - 1;
                spread.SheetName = "Errors";
                spread.MaxCols = 1;
                spread.MaxRows = 0;
                spread.ClearHeaders();
                spread.SetColWidth(0, 2.0);
                spread.SetRowHeight(0, 15.25);
                spread.SetColWidth(1, 900.0);

                if (testManager.Errors.Length > 0)
                {
                    // Manager error lines are written first, one row each, then the log file lines
                    // follow.
                    using (var reader = new StringReader(testManager.Errors))
                    {
                        var line = reader.ReadLine();

                        while (line != null)
                        {
                            spread.MaxRows++;
                            spread.SetText(spread.MaxRows, 1, line);
                            line = reader.ReadLine();
                        }
                    }
                }

                if (File.Exists(arFilename))
                {
                    // FileShare.ReadWrite lets the file be read even while another process holds
                    // it open for writing.
                    using (StreamReader reader = new StreamReader(File.Open(arFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
                    {
                        var line = reader.ReadLine();

                        while (line != null)
                        {
                            spread.MaxRows++;
                            spread.SetText(spread.MaxRows, 1, line);
                            line = reader.ReadLine();
                        }
                    }
                }
            }

            spread.SheetCount++;
            spread.Sheet = spread.SheetCount - 1;
            spread.SheetName = "D-Efficiency";
            spread.MaxCols = 3;
            // One header row plus one row per configured respondent, although only kept
            // respondents are written.
            spread.MaxRows = 1 + Exercise.TestDesignSettings.Respondents;
            spread.ClearHeaders();
            spread.SetRowHeight(0, 15.25);
            spread.SetColWidth(0, 2.0);
            spread.SetHeader(1, 1, "Respondent Number");
            spread.SetColWidth(1, 170.0);
            spread.SetHeader(1, 2, "D-Efficiency w/BYO");
            spread.SetColWidth(2, 170.0);
            spread.SetHeader(1, 3, "D-Efficiency w/o BYO");
            spread.SetColWidth(3, 170.0);
            spread.SetCellBorder(1, 1, 1, 3, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

            var combosWithByo = new List<double[]>();
            curRow = 2;

            // Index 0 stays 0 and indices 1..numAtts take the BYO values; this one array is reused
            // and overwritten for every respondent.
            var zeroValues = new double[numAtts + 1];

            var combosWithoutByo = new List<int[]>();
            // Every kept row must hold a value under this key, as it is split on commas without a
            // check.
            var byoKey = recHelper.GetSysByoKey();
            var rspTally = 0;

            for (var r = 0; r < Exercise.TestDesignSettings.Respondents; r++)
            {
                if (oCallback.CheckForCancel())
                {
                    return;
                }

                if (levelCounts[r] == null)
                {
                    continue;
                }
                rspTally++;

                row = result.Rows[r];

                oCallback.SendMessage("Computing D-Efficiency for respondent " + levelCounts[r][0]);
                oCallback.SendProgress(GlobalMethods.ToPercentage(rspTally, respondents.Count, 100));

                combosWithByo.Clear();

                var tmpDataStr = row.Field<string>(byoKey).Split(',');

                double[] tmpDataDbl = tmpDataStr.Select(s => GlobalMethods.StringToDouble(s, false)).ToArray();

                Array.Copy(tmpDataDbl, 0, zeroValues, 1, tmpDataDbl.Length);
                // The BYO row is always element 0, so design rows start at index 1 in the
                // conversion loop below.
                combosWithByo.Add(zeroValues);

                if (row.NotEmpty(recHelper.GetDesignKey(1)))
                {
                    combosWithByo.AddRange(oSerializer.Deserialize<double[][]>(row.Field<string>(recHelper.GetDesignKey(1))));
                }

                List<int> priceLevels = new List<int>();
                // Price levels are read only for an unrestricted summed price. Design rows then
                // give a 1-based price index in element 0, which must fall within this list.
                if (iSummedPriceIdx != -1 && !hasRestrictedSummedPricing && row.NotEmpty(recHelper.GetPriceLevelsKey(1)))
                {
                    priceLevels.AddRange(oSerializer.Deserialize<int[]>(row.Field<string>(recHelper.GetPriceLevelsKey(1))));
                }


                combosWithoutByo.Clear();

                // Core scenarios have one row per level of each non-price attribute, with all
                // other attributes 0. For example, 3- and 2-level attributes give [1,0], [2,0],
                // [3,0], [0,1], [0,2].
                for (int att = 0; att < numAtts; att++)
                {
                    if (att != iSummedPriceIdx)
                    {
                        //Each respondent will have a random order of att levels, but since there are equal repetitions of each, any ordering will suffice.
                        for (int lvl = 0; lvl < numLevelsForAttribute[att]; lvl++)
                        {
                            int[] oLevelNums = new int[numAtts];
                            oLevelNums[att] = lvl + 1;
                            combosWithoutByo.Add(oLevelNums);
                        }
                    }
                }

                // Marks where the core scenarios end, so the design rows alone can be taken with
                // Skip.
                var coreScenarioCount = combosWithoutByo.Count;
                for (int i = 1; i < combosWithByo.Count; i++)
                {
                    int[] oLevelNums = new int[numAtts];
                    for (int att = 0; att < numAtts; att++)
                    {
                        // A restricted summed price stays 0 here, since it has only one column.
                        if (att == iSummedPriceIdx)
                        {
                            if (!hasRestrictedSummedPricing)
                            {
                                oLevelNums[att] = priceLevels[(int)combosWithByo[i][0] - 1];
                            }
                        }
                        else
                        {
                            // Design rows hold attribute values from index 1, one past the
                            // attribute index.
                            oLevelNums[att] = (int)combosWithByo[i][att + 1];
                        }
                    }

                    combosWithoutByo.Add(oLevelNums);
                }

                spread.SetText(curRow, 1, row["sys_RespNum"].ToString());

                // The w/o BYO column uses the design rows alone, skipping the core per-level
                // scenarios.
                double[,] oArray = GetAcbcOrthogonalCoding(combosWithoutByo.Skip(coreScenarioCount).ToList(), numLevelsForAttribute);
                var rows = oArray.GetLength(0);
                var efficiency = ComputeEfficiency(oArray);
                spread.SetDouble(curRow, 3, efficiency, 10);

                // The w/BYO column codes core scenarios plus design rows. A non-positive
                // determinant of X'X gives 0, and otherwise the efficiency uses the row count of
                // the design-only matrix.
                oArray = GetAcbcOrthogonalCoding(combosWithoutByo, numLevelsForAttribute);
                var det = MatrixMath.Determinant(ComputeXpX(oArray, oArray.GetLength(0), oArray.GetLength(1)));
                if (det <= 0)
                {
                    efficiency = 0;
                }
                else
                {
                    efficiency = ComputeEfficiency(det, rows, oArray.GetLength(1));
                }
                spread.SetDouble(curRow, 2, efficiency, 10);

                curRow++;
            }

            spread.SheetCount++;
            spread.Sheet = spread.SheetCount - 1;
            spread.SheetName = "Individual-Data";
            spread.MaxCols = result.Columns.Count;
            spread.MaxRows = 1 + Exercise.TestDesignSettings.Respondents;
            spread.ClearHeaders();
            spread.SetRowHeight(0, 15.25);
            spread.SetColWidth(0, 2.0);
            spread.SetCellBorder(1, 1, 1, result.Columns.Count, EFarPointCellBorderStyleIndex.Enum.BOTTOM, Color.Black, 1);

            // Every column of the test table is copied with its name as header, in table order,
            // from column 1.
            for (var c = 1; c <= result.Columns.Count; c++)
            {
                oCallback.SendMessage("Loading individual data " + result.Columns[c - 1].ColumnName);
                oCallback.SendProgress(GlobalMethods.ToPercentage(c, result.Columns.Count, 100));
                spread.SetHeader(1, c, result.Columns[c - 1].ColumnName);
                spread.SetColWidth(c, 170.0);
            }

            // Picks the writer by column data type; long, ulong and uint values are cast to int,
            // and bool becomes 1 or 0. A column whose type is not in this map has no writer, so
            // the lookup below throws for it.
            var writers = new Dictionary<Type, Action<int, int, DataRow>>
                          {
                              {typeof(float), (r, c, rec) => spread.SetDouble(r, c, rec.Field<float>(c - 1), 5)},
                              {typeof(double), (r, c, rec) => spread.SetDouble(r, c, rec.Field<double>(c - 1), 5)},
                              {typeof(ulong), (r, c, rec) => spread.SetLong(r, c, (int)rec.Field<ulong>(c - 1))},
                              {typeof(long), (r, c, rec) => spread.SetLong(r, c, (int)rec.Field<long>(c - 1))},
                              {typeof(uint), (r, c, rec) => spread.SetLong(r, c, (int)rec.Field<uint>(c - 1))},
                              {typeof(int), (r, c, rec) => spread.SetLong(r, c, rec.Field<int>(c - 1))},
                              {typeof(ushort), (r, c, rec) => spread.SetLong(r, c, rec.Field<ushort>(c - 1))},
                              {typeof(short), (r, c, rec) => spread.SetLong(r, c, rec.Field<short>(c - 1))},
                              {typeof(bool), (r, c, rec) => spread.SetLong(r, c, rec.Field<bool>(c - 1) ? 1 : 0)},
                              {typeof(string), (r, c, rec) => spread.SetText(r, c, rec.Field<string>(c - 1))}
                          };

            curRow = 2;

            // Unlike the earlier sheets, this loop writes every configured respondent row,
            // including ones dropped for missing data.
            for (var r = 0; r < Exercise.TestDesignSettings.Respondents; r++)
            {
                oCallback.SendMessage("Loading individual data for respondent " + result.Rows[r]["sys_RespNum"]);
                oCallback.SendProgress(GlobalMethods.ToPercentage(r + 1, Exercise.TestDesignSettings.Respondents, 100));

                for (var c = 0; c < result.Columns.Count; c++)
                {
                    // Empty cells are skipped, leaving the sheet cell blank instead of calling a
                    // typed writer.
                    if (result.Rows[r].NotEmpty(c))
                    {
                        writers[result.Columns[c].DataType].Invoke(curRow, c + 1, result.Rows[r]);
                    }
                }

                curRow++;
            }

            // Selects the Level Counts sheet again so it is the active sheet once the report is
            // complete.
            spread.Sheet = 0;
        }
    }
}
