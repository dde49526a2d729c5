/*
 * Turns one CVA exercise's design file and respondent records into a plain-text build file in the
 * temp folder, then records what it did. The constructor leaves both result strings empty. Build
 * sets BuildFile to the target path before any writing, and sets BuildReport only after at least
 * one respondent was written, so callers read these properties after Build returns. Each
 * respondent's task lines are gathered in memory and written only when every included task has a
 * rating. If no respondent qualifies, Build throws after the file is closed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Writes the input of the CVA engines (OLS and monotone regression) from the respondents'
    /// ratings: the build file holds the attributes, the analysis settings and, respondent by
    /// respondent, each included task's concepts (from the design version the respondent saw) and
    /// rating. BuildReport describes the build and lists the respondents left out.
    /// </summary>
    public class CCvaBuild
    {
        public CCvaBuild()
        {
            BuildFile = "";
            BuildReport = "";
        }

        /// <summary>The build file written by Build.</summary>
        public string BuildFile { get; private set; }

        /// <summary>The report of the last build.</summary>
        public string BuildReport { get; private set; }

        public void Build(EAnalysisSettings.Enum enumType, CCvaExercise oExercise, IExerciseAna oExerciseAna, CAnalyzer oAnalyzer, dlgAnalysis oAnalysisDlg)
        {
            var oAna = (CCvaExerciseAna)oExerciseAna;
            var oReport = new StringBuilder();
            CAttributeManager oAtts = oExercise.AttManager;

            var oDesign = new CCVADesignFile();
            oDesign.ReadDesignFile(Path.Combine(CGlobalVariables.Singleton.Study.Path, CGlobalVariables.Singleton.Study.Name + oExercise.DesignFileNameSuffix));
            // A SINGLE task shows one concept and any other task type counts as two, so with 4
            // attributes each task line carries 4 or 8 level numbers before the rating.
            int lConcepts = oDesign.TaskType == ECvaWebTaskType.Enum.SINGLE ? 1 : 2;
            // Yields zero-based task indexes, which both the column name (lTask + 1) and the
            // design offset below assume.
            CLongArray oTasks = oAna.GetTasksIncluded(oDesign.NumTasks);

            oAnalysisDlg.Status = "Retrieving respondent data from database";
            RespondentsDataView oData = CAnalyzer.GetDataTable(oAnalysisDlg, oAna.RespNumbering, oAna.RespNumVar, new string[0], new string[0], oAna.RespFilter);

            // Assigned before writing starts, so even when Build throws later it names the temp
            // file that was written. A later build for the same exercise and setting overwrites
            // it.
            BuildFile = Path.Combine(Path.GetTempPath(), oExercise.Name + "_" + EAnalysisSettings.EnumToString(enumType) + ".cvb");
            int lNumBuilt = 0;
            oAnalysisDlg.ShowStatus = true;
            try
            {
                using (var oFile = new StreamWriter(BuildFile, false, Encoding.UTF8))
                {
                    // Header line: attribute count, total task count, concepts per task and
                    // included task count, for example "4 12 2 10".
                    oFile.WriteLine(string.Join(" ", oAtts.Count, oDesign.NumTasks, lConcepts, oTasks.Count));
                    for (int a = 0; a < oAtts.Count; a++)
                    {
                        // Writes one line per attribute, with the label last so that any spaces
                        // inside it come after all the numeric fields.
                        oFile.WriteLine(oAtts[a].LevelCount + " " + (int)oAtts[a].APrioriRanking + " " + oAtts[a].Label);
                    }
                    // The invariant culture keeps '.' as the decimal separator whatever the
                    // machine's locale.
                    oFile.WriteLine(string.Join(" ", (int)oAna.ResponseCoding, oAna.ScaleMin.ToString(CultureInfo.InvariantCulture), oAna.ScaleMax.ToString(CultureInfo.InvariantCulture)));

                    string strVersionCol = ZaldeViaConstants.RESP_REC_CVA_VERSION_SEEN_PREFIX + oExercise.Name;
                    foreach (RespondentRecord oRec in oData)
                    {
                        // The counter is respondents already written plus one, so it does not
                        // advance over skipped respondents.
                        oAnalysisDlg.Status = "Preparing respondent data... " + (lNumBuilt + 1);
                        string strRespondent = oRec.RespondentNumberingValueString;
                        // A missing column or an empty value becomes 0, which the range check
                        // below rejects. A non-numeric value makes Convert.ToInt32 throw.
                        int lVersion = oRec.Schema.Columns.Contains(strVersionCol) && oRec.NotEmpty(strVersionCol) ? Convert.ToInt32(oRec[strVersionCol]) : 0;
                        if (lVersion < 1 || lVersion > oDesign.NumVersions)
                        {
                            oReport.Append("\r\nRespondent '" + strRespondent + "' was not included in the build because his design version is unknown.");
                            continue;
                        }
                        int[] alVersion = null;
                        // Versions are one-based in the data but indexed from zero in the design.
                        oDesign.GetVersion(lVersion - 1, ref alVersion);

                        // Task lines are buffered so that a respondent dropped for a missing
                        // rating leaves nothing in the file.
                        var oLines = new StringBuilder();
                        bool bComplete = true;
                        foreach (int lTask in oTasks)
                        {
                            // Task index 0 reads the column "<exercise>_1".
                            string strCol = oExercise.Name + "_" + (lTask + 1);
                            if (!oRec.Schema.Columns.Contains(strCol) || oRec.IsEmpty(strCol))
                            {
                                bComplete = false;
                                break;
                            }
                            var oConcepts = new string[lConcepts * oAtts.Count];
                            for (int i = 0; i < oConcepts.Length; i++)
                            {
                                // Worked offset: with 3 attributes and 2 concepts, task index 4
                                // reads the 6 values at positions 24 to 29 of the version array.
                                oConcepts[i] = alVersion[lTask * lConcepts * oAtts.Count + i].ToString();
                            }
                            oLines.AppendLine(string.Join(" ", oConcepts) + " " + Convert.ToDouble(oRec[strCol]).ToString(CultureInfo.InvariantCulture));
                        }
                        if (!bComplete)
                        {
                            oReport.Append("\r\nRespondent '" + strRespondent + "' was not included in the build because of missing ratings.");
                            continue;
                        }
                        // Respondent header: numbering value and design version, followed by that
                        // respondent's task lines.
                        oFile.WriteLine(oRec.RespondentNumberingValueInt64 + " " + lVersion);
                        oFile.Write(oLines.ToString());
                        lNumBuilt++;
                    }
                }
            }
            finally
            {
                // Runs even when writing throws, so the status area is hidden on every path.
                oAnalysisDlg.ShowStatus = false;
            }

            // Checked after the file is closed. The file stays on disk with only its header lines,
            // and BuildReport keeps its earlier value.
            if (lNumBuilt == 0)
            {
                throw new Exception("No respondent of the exercise " + oExercise.Name + " has complete CVA data.");
            }
            // Each exclusion note starts with a line break, so each one lands on its own line
            // after the respondent count.
            BuildReport = "Exercise: " + oExercise.Name + "\r\n"
                + "Attributes: " + oAtts.Count + ", levels: " + oAtts.LevelCount + "\r\n"
                + "Tasks included: " + oTasks.Count + " of " + oDesign.NumTasks + " (" + ECvaWebTaskType.EnumToString(oDesign.TaskType) + ")\r\n"
                + "Respondents included: " + lNumBuilt + "\r\n"
                + oReport;
        }
    }
}
