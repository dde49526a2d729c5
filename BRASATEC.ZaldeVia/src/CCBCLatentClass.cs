/*
 * Runs a CBC latent class estimation and turns its results into output files and an on-screen
 * report. ComputeClicked checks the tasks and design file, writes a build file to a temporary
 * path, and runs the COM engine inside a progress form. The engine receives this object as both
 * its progress and its grid callback, so during estimation it calls back into SetStatus,
 * CheckCancel and AppendLog, and it builds the report through AddTab, the Write methods and
 * LineFeed. When Estimate succeeds, the same engine is read as ILClassResults and the CSV, lcu,
 * id, pxx and log files are written. The report grid is then saved to Excel and shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;

using BRASATEC.Data;
using BRASATEC.Data.IO;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.CBC;
using BRASATEC.Application;
using BRASATEC.Application.Licensing;
using BRASATEC.Analysis;
using BRASATEC.Analysis.CBC;

using WellaDex;
using CoLClassEngineLib;
using CoLegacyFileLib;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using FarPoint.Excel;
using FarPoint.Win;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Estimation subclass of CCbcAnalysis. It also serves as the engine's progress sink and report
    /// writer, so its fields hold state across the callbacks of one ComputeClicked run.
    /// </summary>
    public class CCBCLatentClass : CCbcAnalysis, ILClassProgress, ILClassGrid
    {
        /// <summary>
        /// Temporary path that the build file goes to. The engine reads it, and
        /// CompileEngineSettings also writes it into the settings blob, both whole and without its
        /// extension.
        /// </summary>
        private string m_strBuildFile;
        /// <summary>
        /// Created in Estimate before the engine runs, because CheckCancel and SetStatus call into
        /// it with no null check.
        /// </summary>
        private TextProgressForm m_oProgressForm;
        /// <summary>
        /// Gathers the build file text first and then the engine's AppendLog text; RunEstimation
        /// writes it out as the .log file.
        /// </summary>
        private StringBuilder m_oReportLog;
        /// <summary>
        /// Report dialog whose grid the ILClassGrid callbacks fill. Its OutputFolder also sets
        /// where RunEstimation writes its files.
        /// </summary>
        private dlgAnalysisResults m_oResults;

        protected override string AnalysisType { get { return "latent class analysis"; } }
        protected override string EstimationType { get { return "estimation"; } }
        protected override bool IncludeWeight { get { return true; } }

        /// <summary>
        /// Runs the whole analysis in order: validate, choose the output folder, build, estimate,
        /// then format, save and show the report. It returns early without a report when building
        /// or estimating fails. The previous cursor is saved first so the finally block restores it
        /// on every exit path, thrown exceptions included.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            var oCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Must run before anything else here, because the m_oExercise, m_oExerciseAna and
                // m_oAnalysisDlg members used below come from this call.
                Initialize(oExercise, oExerciseAna, oAnalysisDlg);

                m_strBuildFile = Path.GetTempFileName();
                m_oReportLog = new StringBuilder();

                m_oResults = new dlgAnalysisResults
                {
                    Text = "CBC Latent Class Report",
                    HelpContextId = "estimating_utilities_with_late"
                };
                // The merge, width and height lists belong to the object, so entries left by an
                // earlier run on this instance are cleared before the engine starts adding to
                // them.
                m_oMergedRows.Clear();
                m_oAutoHeightRows.Clear();
                m_oAutoWidthColumns.Clear();

                m_oAnalysisDlg.ShowStatus = true;
                m_oAnalysisDlg.Status = "Verifying CBC Latent Class Settings...";

                // Task and design checks run before any folder or file is created, so a bad setup
                // stops the run before it touches the disk.
                List<IQuestion> oConjointTasks = GetIncludedConjointTasks();
                CheckForNoTasks(oConjointTasks);
                CheckForFixedTasks(oConjointTasks);

                //make sure the design file is valid
                CCBCDesignFile oDesignFile = CheckAndLoadDesignFile(oConjointTasks);

                // Base name shared by the folder and by all output files. For an exercise named
                // "Shoes" it gives names like "Shoes_latentclass_solutions.csv".
                string strLabel = m_oExercise.Name + "_latentclass";
                // Receives the folder name and the list of output file names the run writes. The
                // folder it returns becomes the report's output location.
                string strFolder = CAnalyzer.CreatePathFolders(m_oExercise.Name, "_latentclass", oAnalysisDlg,
                    strLabel + "_solutions.csv", strLabel + "_segment_membership.csv", strLabel + "_utility_layout.labels",
                    strLabel + "_2_groups_individual_utilities.csv", strLabel + "_3_groups_individual_utilities.csv",
                    strLabel + "_4_groups_individual_utilities.csv", strLabel + "_5_groups_individual_utilities.csv",
                    strLabel + "_6_groups_individual_utilities.csv", strLabel + "_7_groups_individual_utilities.csv",
                    strLabel + "_8_groups_individual_utilities.csv", strLabel + "_9_groups_individual_utilities.csv",
                    strLabel + "_10_groups_individual_utilities.csv", strLabel + ".p02", strLabel + ".p03",
                    strLabel + ".p04", strLabel + ".p05", strLabel + ".p06", strLabel + ".p07",
                    strLabel + ".p08", strLabel + ".p09", strLabel + ".p10", strLabel + ".lcu",
                    strLabel + ".id", strLabel + ".log", strLabel + "_report.xlsx", strLabel + "_report.xls");

                // RunEstimation builds its file paths from this folder, so it has to be set before
                // Estimate runs.
                m_oResults.OutputFolder = strFolder;

                //write build file
                if (!MakeLatentClassBuildFile(oConjointTasks, oDesignFile))
                    return;

                //run estimation
                if (!Estimate())
                    return;

                // Moves the second-to-last sheet the engine added to the first position, so it
                // comes before the others in the grid and in the saved workbook.
                m_oResults.fpGrid.Sheets.Move(m_oResults.fpGrid.Sheets.Count - 2, 0);

                // Wraps the grid so each sheet can be reformatted by index below.
                var oSheet = new CFarPointSpread { Spread = m_oResults.fpGrid };

                // Runs after the engine has finished writing, so these settings replace what was
                // set during writing. Column 0 narrows to a 2-wide gutter, and each column from 1
                // to MaxCols gets width 150, overriding any auto width AddTab or FinishedWriting
                // applied.
                for (int iSheet = 0; iSheet < oSheet.SheetCount; iSheet++)
                {
                    oSheet.Sheet = iSheet;

                    oSheet.ClearHeaders();
                    oSheet.SetRowHeight(0, 15.25);
                    oSheet.SetColWidth(0, 2);
                    oSheet.Protect = false;

                    for (int iCol = 1; iCol <= oSheet.MaxCols; iCol++)
                        oSheet.SetColWidth(iCol, 150);
                }

                // Makes the sheet just moved to the front the one shown first.
                m_oResults.fpGrid.ActiveSheetIndex = 0;

                m_oResults.Height = 500;
                m_oResults.Width = 500;

                // The report is saved both as .xlsx (OOXML flag) and as .xls before the dialog
                // opens, so the files exist even if the user closes the dialog right away.
                m_oResults.fpGrid.SaveExcel(Path.Combine(strFolder, strLabel + "_report.xlsx"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.DocumentCaching | ExcelSaveFlags.UseOOXMLFormat);
                m_oResults.fpGrid.SaveExcel(Path.Combine(strFolder, strLabel + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.DocumentCaching);
                m_oResults.ShowDialog(oAnalysisDlg);
            }
            finally
            {
                Cursor.Current = oCursor;
            }
        }

        /// <summary>
        /// Disposes the progress form, the analysis dialog and the report dialog. The
        /// null-conditional calls cover a run that stopped before one of them was created.
        /// </summary>
        public override void Dispose()
        {
            m_oProgressForm?.Dispose();
            m_oAnalysisDlg?.Dispose();
            m_oResults?.Dispose();
        }

        /// <summary>
        /// Writes the latent class build file to m_strBuildFile through the shared MakeBuildFile,
        /// passing the latent class settings and the binary settings blob. When it succeeds, the
        /// text it returns opens the report log. A false result stops ComputeClicked.
        /// </summary>
        private bool MakeLatentClassBuildFile(List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile)
        {
            int iTasks;
            string strBuild;
            if (!MakeBuildFile(EAnalysisSettings.Enum.CBC_LATENTCLASS, oConjointTasks, oDesignFile, m_oExerciseAna.LatentClassSettings.BestWorstTaskType,
                m_oExerciseAna.LatentClassSettings.EstimateNone, m_strBuildFile, CompileEngineSettings(),
                VariableCodingMethod.STATISTICAL, false, m_oExerciseAna.LatentClassSettings.TaskWeight,
                "Latent Class", out strBuild, out iTasks))
                return false;

            // The build text goes into the log before any engine output, so the .log file begins
            // with it.
            m_oReportLog.Append(strBuild);

            return true;
        }

        /// <summary>
        /// Runs RunEstimation on the progress form's worker and reports whether it finished.
        /// bSuccess is captured by the lambda, so its value after ShowDialog returns is whatever
        /// RunEstimation set. It stays false if the action never completes.
        /// </summary>
        private bool Estimate()
        {
            bool bSuccess = false;
            // A failed unlock throws on to the analysis dialog, which shows its message.
            ILClassEngine oEngine = GetEstimationEngine();
            try
            {
                m_oAnalysisDlg.Status = "Estimating...";

                // CheckCancel and SetStatus use this field, so it must be assigned before the
                // engine starts calling back.
                m_oProgressForm = new TextProgressForm
                {
                    RunMode = ApartmentState.STA,
                    ProgressBarStyle = ProgressBarStyle.Continuous,
                    CancelEnable = true,
                    Action = () =>
                    {
                        m_oProgressForm.SendMessage("Estimating Latent Class Utilities");
                        bSuccess = RunEstimation(oEngine);
                    }
                };

                // Blocks until the action ends; the form runs the action with the STA apartment
                // state set above.
                m_oProgressForm.ShowDialog(m_oAnalysisDlg);
            }
            catch
            {
                // Any other exception ends as false, and ComputeClicked then returns without
                // showing a report.
                return false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Runs the engine on the build file and then writes each output file from its results.
        /// Progress goes from 93% to 100% as each file is saved. A false result from the engine
        /// ends the run without writing any file.
        /// </summary>
        private bool RunEstimation(ILClassEngine oEngine)
        {
            // Passing this twice makes this object both the progress and the grid callback, so the
            // report grid is filled during this call.
            if (!oEngine.Estimate(m_strBuildFile, this, this))
                return false;

            // The NONE column is written only when EstimateNone is on and the exercise uses a
            // traditional or dual-response none. Any other none option stays NONE, and the writers
            // then leave NONE out of their labels.
            BRASATEC.Data.CBC.ChoiceTaskNoneOption oChoiceNoneOption = BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE;
            if (m_oExerciseAna.LatentClassSettings.EstimateNone)
            {
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                    oChoiceNoneOption = BRASATEC.Data.CBC.ChoiceTaskNoneOption.TRADITIONAL;
                else if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    oChoiceNoneOption = BRASATEC.Data.CBC.ChoiceTaskNoneOption.DUAL_RESPONSE;
            }

            // The same COM object exposes the results once estimation is done, so no separate
            // results object is created.
            ILClassResults oResults = (ILClassResults)oEngine;
            string strBaseFile = Path.Combine(m_oResults.OutputFolder, m_oExercise.Name + "_latentclass");
            
            SetStatus("Saving solutions file", 0.93);
            WriteCsv(strBaseFile + "_solutions.csv", oChoiceNoneOption, oResults, CultureInfo.CurrentCulture);

            SetStatus("Saving segment membership file", 0.94);
            WriteSegments(strBaseFile + "_segment_membership.csv", oResults, CultureInfo.CurrentCulture);

            SetStatus("Saving individual utility files", 0.95);
            WriteIndividualUtilities(strBaseFile, oChoiceNoneOption, true, oResults, CultureInfo.CurrentCulture);

            SetStatus("Saving lcu file", 0.96);
            WriteLcu(strBaseFile + ".lcu", oChoiceNoneOption, oResults);

            SetStatus("Saving id file", 0.97);
            WriteId(strBaseFile + ".id", oResults);

            SetStatus("Saving pxx file", 0.98);
            WritePxx(strBaseFile, oResults);

            SetStatus("Saving pxx file", 0.99);
            // The log is saved with line feeds turned into CRLF and encoded as UTF-8.
            File.WriteAllText(strBaseFile + ".log", m_oReportLog.ToString().Replace("\n", "\r\n"), Encoding.UTF8);

            SetStatus("Finished", 1.0);

            return true;
        }

        /// <summary>
        /// Creates the engine and unlocks it before use. It returns the engine only when every
        /// unlock step succeeds.
        /// </summary>
        private static ILClassEngine GetEstimationEngine()
        {
            //Now run the actual estimation
            LClassEngineClass oEngine = new LClassEngineClass();

            //create the unlock module
            UnlockModule oUnlock = CUnlockModule.CreateCOM(CUnlockModule.UnlockType.CBC_LATENT_CLASS);

            //generate and verify a key
            CoBRASATECUnlockModule oEngineUnlock = oEngine as CoBRASATECUnlockModule;

            // The key passes through the handshake in a fixed order: the client A key is given to
            // UnlockA, which may change it through ref. The module then verifies the result, and
            // the same array is reused for the B key. Any failed step throws, and Estimate lets the
            // throw reach the analysis dialog, which shows its message.
            int[] aoKey = null;
            oUnlock.GenerateClientUnlockAKey(ref aoKey);
            if (!oEngineUnlock.UnlockA(ref aoKey))
                throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");

            if (!oUnlock.VerifyServerUnlockAKey(aoKey))
                throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");

            oUnlock.GenerateClientUnlockBKey(ref aoKey);
            if (!oEngineUnlock.UnlockB(ref aoKey))
                throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");

            return oEngine;
        }

        /// <summary>
        /// Builds the binary settings blob handed to MakeBuildFile. The engine reads it by
        /// position, so the order and types of the writes below form its layout. Adding or moving a
        /// field changes what the engine reads after it.
        /// </summary>
        private byte[] CompileEngineSettings()
        {
            MemoryFile oEngineWriter = new MemoryFile();
            oEngineWriter.Write(0xE2E2E2E2);
            oEngineWriter.Write(0x00040700);
            oEngineWriter.Write("Estimate - " + m_strBuildFile); // name
            oEngineWriter.Write(Path.ChangeExtension(m_strBuildFile, null));

            // Without the CBC LC license the range is forced to start at 1, and the maximum is
            // capped at 3. With MaxGroups 5, for example, the engine is told to use 1 to 3 groups.
            if (CGlobalVariables.Singleton.LicenseManager.IsCbcLcLicensed)
            {
                oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.MinGroups);
                oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.MaxGroups);
            }
            else
            {
                oEngineWriter.Write(1); // minimum groups
                oEngineWriter.Write(Math.Min(m_oExerciseAna.LatentClassSettings.MaxGroups, 3)); // maximum groups
            }

            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.NumReplications);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.MaxIterations);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.ConvergenceLimit);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.EstimateNone);
            // The task weight applies only to constant-sum response types. Every other response
            // type sends 1.0.
            oEngineWriter.Write(m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM ? (double)m_oExerciseAna.LatentClassSettings.TaskWeight : 1.0);

            //Constraint settings
            ConstraintInfo oConstraints = m_oExerciseAna.Constraints;
            IConstraintInfo oConstraintInfo = oConstraints;
            // The constraint block starts with an Int16 count. Each constraint follows as an Int16
            // type code and then that type's fields as Int16s. When constraints are disabled or
            // there are none, only a zero count is written.
            if (oConstraints.Enabled && oConstraintInfo.ConstraintCount > 0)
            {
                oEngineWriter.Write(Convert.ToInt16(oConstraintInfo.ConstraintCount));
                //Write out each type
                for (int iC = 0; iC < oConstraintInfo.ConstraintCount; iC++)
                {
                    oEngineWriter.Write(oConstraintInfo.GetConstraintType(iC).ToInt16());
                    switch (oConstraintInfo.GetConstraintType(iC))
                    {
                        // A level constraint writes three fields: attribute, level index and
                        // direction.
                        case ConstraintType.LEVEL:
                            int iAttribute = 0, iLevelIndex = 0, iDirection = 0;
                            oConstraintInfo.GetLevelConstraint(iC, ref iAttribute, ref iLevelIndex, ref iDirection);
                            oEngineWriter.Write(Convert.ToInt16(iAttribute));
                            oEngineWriter.Write(Convert.ToInt16(iLevelIndex));
                            oEngineWriter.Write(Convert.ToInt16(iDirection));
                            break;
                        // A linear-zero constraint writes two fields: attribute and comparator.
                        case ConstraintType.LINEAR_ZERO:
                            int iAttribute2 = 0;
                            ConstraintComparator iDirection1 = ConstraintComparator.LESS_THAN;
                            oConstraintInfo.GetLinearZeroConstraint(iC, ref iAttribute2, ref iDirection1);
                            oEngineWriter.Write(Convert.ToInt16(iAttribute2));
                            oEngineWriter.Write(Convert.ToInt16(iDirection1));
                            break;
                        // A two-linear constraint writes three fields in the order attribute 1,
                        // comparator, attribute 2. This differs from the order of the ref
                        // arguments in the getter call.
                        case ConstraintType.TWO_LINEARS:
                            int iA1 = 0, iA2 = 0;
                            ConstraintComparator iDir = ConstraintComparator.LESS_THAN;
                            oConstraintInfo.GetTwoLinearsConstraint(iC, ref iA1, ref iDir, ref iA2);
                            oEngineWriter.Write(Convert.ToInt16(iA1));
                            oEngineWriter.Write(Convert.ToInt16(iDir));
                            oEngineWriter.Write(Convert.ToInt16(iA2));
                            break;
                    }
                }
            }
            else
                oEngineWriter.Write(Convert.ToInt16(0));

            // These five settings follow the constraint block at the end of the blob.
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.UseScaleConstraints);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.ReportStandardErrors);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.TabulateSolutions);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.DisplayRescaledUtils);
            oEngineWriter.Write(m_oExerciseAna.LatentClassSettings.RandomSeed);

            return oEngineWriter.BufferContents;
        }

        /// <summary>
        /// Writes the solutions CSV. The header row has the count, segment and membership columns,
        /// then one label per estimated variable, then interaction combinations and an optional
        /// NONE. Each following row is one segment of one solution. The separator comes from the
        /// culture's list separator, so the file opens as columns in a spreadsheet using that
        /// locale.
        /// </summary>
        private void WriteCsv(string strFile, BRASATEC.Data.CBC.ChoiceTaskNoneOption enumNone, ILClassResults results, CultureInfo locale)
        {
            string strSeparator = locale.TextInfo.ListSeparator;
            int iMinGroups = 0, iMaxGroups = 0;

            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();
            IAttributeInfo attributes = m_oExerciseAna.AttributeInfo;

            using (StreamWriter oWriter = new StreamWriter(strFile, false, System.Text.Encoding.UTF8))
            {
                oWriter.Write("Number of Groups" + strSeparator + " Group" + strSeparator + " Group Membership");

                //write out the attributes
                int iAtts = attributes.AttributeCount;
                // Level count per attribute, read again later when interaction labels are
                // expanded.
                int[] aiAtts = new int[iAtts];
                for (int iAtt = 0; iAtt < iAtts; iAtt++)
                    aiAtts[iAtt] = attributes.GetAttributeLevelCount(iAtt);

                // Attribute index pairs stored flat: interaction i keeps its two attributes at 2i
                // and 2i+1.
                int[] aiInteractions = new int[attributes.InteractionCount * 2];
                for (int iInt = 0; iInt < attributes.InteractionCount; iInt++)
                    attributes.GetInteraction(iInt, ref aiInteractions[iInt * 2], ref aiInteractions[iInt * 2 + 1]);

                for (int iAtt = 0; iAtt < iAtts; iAtt++)
                {
                    // Categorical attributes get one column per level, and continuous ones a
                    // single column. Ignored and price-coded attributes get no column here.
                    switch (attributes.GetAttributeCodingMethod(iAtt))
                    {
                        case AttributeCodingMethod.IGNORED:
                        case AttributeCodingMethod.PRICE_LINEAR:
                        case AttributeCodingMethod.PRICE_PIECEWISE:
                            break;
                        case AttributeCodingMethod.CATEGORICAL:
                            for (int iLevel = 0; iLevel < aiAtts[iAtt]; iLevel++)
                            {
                                string strLevel = attributes.GetAttributeLevelLabel(iAtt, iLevel);
                                // Quotes and separators inside labels become underscores, so a
                                // label can't split or quote a field.
                                oWriter.Write("{0} {1}", strSeparator, strLevel.Replace("\"", "_").Replace(strSeparator, "_"));
                            }
                            break;
                        case AttributeCodingMethod.CONTINUOUS_LINEAR:
                        case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                            string strLabel = attributes.GetAttributeLabel(iAtt);
                            oWriter.Write("{0} {1}", strSeparator, strLabel.Replace("\"", "_").Replace(strSeparator, "_"));
                            break;
                    }
                }

                // Each interaction adds a column for every pair from the two attributes' label
                // lists. Two categorical attributes with 3 and 4 levels give 12 columns. A
                // categorical with 3 levels against a continuous attribute gives 3.
                for (int iInt = 0; iInt < attributes.InteractionCount; iInt++)
                {
                    List<string> oLevels1 = new List<string>();
                    switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2]))
                    {
                        case AttributeCodingMethod.CATEGORICAL:
                            for (int iLevel = 0; iLevel < aiAtts[aiInteractions[iInt * 2]]; iLevel++)
                                oLevels1.Add(attributes.GetAttributeLevelLabel(aiInteractions[iInt * 2], iLevel));
                            break;
                        case AttributeCodingMethod.CONTINUOUS_LINEAR:
                        case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                            oLevels1.Add(attributes.GetAttributeLabel(aiInteractions[iInt * 2]));
                            break;
                        //CBC doesn't support this
                        case AttributeCodingMethod.IGNORED:
                        case AttributeCodingMethod.PRICE_LINEAR:
                        case AttributeCodingMethod.PRICE_PIECEWISE:
                            break;
                    }

                    List<string> oLevels2 = new List<string>();
                    switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2 + 1]))
                    {
                        case AttributeCodingMethod.CATEGORICAL:
                            for (int iLevel = 0; iLevel < aiAtts[aiInteractions[iInt * 2 + 1]]; iLevel++)
                                oLevels2.Add(attributes.GetAttributeLevelLabel(aiInteractions[iInt * 2 + 1], iLevel));
                            break;
                        case AttributeCodingMethod.CONTINUOUS_LINEAR:
                        case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                            oLevels2.Add(attributes.GetAttributeLabel(aiInteractions[iInt * 2 + 1]));
                            break;
                        //CBC doesn't support this
                        case AttributeCodingMethod.IGNORED:
                        case AttributeCodingMethod.PRICE_LINEAR:
                        case AttributeCodingMethod.PRICE_PIECEWISE:
                            break;
                    }

                    foreach (string strLevel1 in oLevels1)
                    {
                        foreach (string strLevel2 in oLevels2)
                        {
                            //trim string to 10 chars each
                            string strCombination = strLevel1.Substring(0, Math.Min(strLevel1.Length, 10)) + " x " +
                                strLevel2.Substring(0, Math.Min(strLevel2.Length, 10));

                            oWriter.Write("{0} {1}", strSeparator, strCombination.Replace("\"", "_").Replace(strSeparator, "_"));
                        }
                    }
                }

                if (enumNone != BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE && m_oExerciseAna.LatentClassSettings.EstimateNone)
                    oWriter.Write("{0} NONE", strSeparator);

                oWriter.WriteLine();

                //Write out all the groups
                for (int iGroups = iMinGroups; iGroups <= iMaxGroups; iGroups++)
                {
                    int iLevels = 0;
                    double[] adUtilites = null, adStandardErrors = null, adComponentStandardErrors = null;
                    results.GetSolution(iGroups, ref iLevels, ref adUtilites, ref adComponentStandardErrors, ref adStandardErrors);

                    // Only the first iGroups entries are scaled by the respondent count. The
                    // scaled value fills the Group Membership column of each segment row.
                    for (int iSeg = 0; iSeg < iGroups; iSeg++)
                        adStandardErrors[iSeg] *= iNumRespondents;

                    // Utilities come back as one flat array in segment-major order. With 3 groups
                    // and 10 variables there are 30 values, and segment 2 reads indexes 10 to 19.
                    // iIndex keeps running across segments for that reason.
                    int iIndex = 0;
                    for (int iSeg = 0; iSeg < iGroups; iSeg++)
                    {
                        oWriter.Write("{0}{3} {1}{3} {2}",
                            iGroups, iSeg + 1, adStandardErrors[iSeg].ToString(locale), strSeparator);

                        for (int iLevel = 0; iLevel < iLevels; iLevel++)
                        {
                            oWriter.Write("{1} {0}", adUtilites[iIndex].ToString(locale), strSeparator);
                            iIndex++;
                        }

                        oWriter.WriteLine();
                    }
                }
            }//end using
        }

        /// <summary>
        /// Writes the segment membership CSV, with one row per respondent. Each row holds the
        /// respondent's label and weight, then the most likely segment for each solution size, then
        /// every segment probability. The header lists these in the same order.
        /// </summary>
        private void WriteSegments(string strFile, ILClassResults results, CultureInfo locale)
        {
            string strSeparator = locale.TextInfo.ListSeparator;
            int iMinGroups = 0, iMaxGroups = 0;
            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();

            using (StreamWriter oWriter = new StreamWriter(strFile, false, System.Text.Encoding.UTF8))
            {
                oWriter.Write("Respondent{0} Respondent Weight", strSeparator);
                for (int iGroup = iMinGroups; iGroup <= iMaxGroups; iGroup++)
                    oWriter.Write("{1} {0} Group Membership", iGroup, strSeparator);

                int iNum = 0;
                for (int iGroup = iMinGroups; iGroup <= iMaxGroups; iGroup++)
                    for (int iSegment = 1; iSegment <= iGroup; iSegment++)
                    {
                        // For a 2 to 3 range this writes "Group 1/2", "Group 2/2", "Group 1/3",
                        // "Group 2/3" and "Group 3/3", matching the order of the probability
                        // array.
                        oWriter.Write("{2} Group {0}/{1}", iSegment, iGroup, strSeparator);
                        iNum++;
                    }
                oWriter.WriteLine();

                //Now write out the memberships for each respondent
                for (int iResp = 0; iResp < iNumRespondents; iResp++)
                {
                    string strResp = "";
                    double dWeight = 0.0;
                    double[] adProbs = null;
                    // adProbs holds the probabilities of all solutions one after another. For a 2
                    // to 3 range that is 5 values: 2 for the 2-group solution, then 3 for the
                    // 3-group one.
                    results.GetNextRespondent(iResp, ref strResp, ref dWeight, ref adProbs);

                    oWriter.Write("{0}{2} {1}", strResp, dWeight.ToString(locale), strSeparator);

                    int[] aiMemberships = GetGroupMembership(iMinGroups, iMaxGroups, adProbs);
                    foreach (int iMembership in aiMemberships)
                        oWriter.Write("{1} {0}", iMembership.ToString(), strSeparator);

                    foreach (double dProb in adProbs)
                        oWriter.Write("{1} {0}", dProb.ToString(locale), strSeparator);

                    oWriter.WriteLine();
                }
            }
        }

        private readonly Dictionary<int, int> m_oAutoWidthColumns = new Dictionary<int, int>();
        private readonly Dictionary<int, int> m_oAutoHeightRows = new Dictionary<int, int>();
        private readonly List<int> m_oMergedRows = new List<int>();

        /// <summary>
        /// Writes one CSV of respondent-level utilities per solution size. Each respondent's
        /// utility is that solution's segment utilities weighted by the respondent's probability of
        /// belonging to each segment. The utility layout file is written once at the end, when
        /// requested.
        /// </summary>
        private void WriteIndividualUtilities(string strBaseFileName, BRASATEC.Data.CBC.ChoiceTaskNoneOption enumNone,
            bool bWriteLayFile, ILClassResults results, CultureInfo locale)
        {
            int iMinGroups = 0, iMaxGroups = 0;
            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();

            //Write out each respondent's individual utilities for other groups
            //first, get the solution into something usable
            int iOffset = 0;
            for (int iGroups = iMinGroups; iGroups <= iMaxGroups; iGroups++)
            {
                int iVariables = 0;
                double[] adUtilites = null, adStandardErrors = null, adComponentStandardErrors = null;
                results.GetSolution(iGroups, ref iVariables, ref adUtilites, ref adComponentStandardErrors, ref adStandardErrors);
                // Reshapes the flat segment-major utilities into rows of segments and columns of
                // variables.
                double[,] adSolution = new double[iGroups, iVariables];

                for (int iSeg = 0, iIndex = 0; iSeg < iGroups; iSeg++)
                    for (int iVar = 0; iVar < iVariables; iVar++)
                        adSolution[iSeg, iVar] = adUtilites[iIndex++];

                //now we can iterate through each person in the solution and re-write their
                //utilites with the selected group solution
                using (StreamWriter oWriter = new StreamWriter(strBaseFileName + string.Format("_{0}_groups_individual_utilities.csv", iGroups), false, System.Text.Encoding.UTF8))
                {
                    var asLabels = new List<string> { "Respondent" };
                    // The NONE label is added under the same condition used in WriteCsv. The label
                    // count then matches the variable count only if the engine's solution has the
                    // same layout.
                    asLabels.AddRange(CBCEstimationHelpers.GetExpandedVariableLabels(m_oExerciseAna.AttributeInfo, m_oExerciseAna.LatentClassSettings.EstimateNone && enumNone != BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE, false));

                    oWriter.WriteLine(CSVFile.FormatLine(asLabels, locale, true));

                    for (int iResp = 0; iResp < iNumRespondents; iResp++)
                    {
                        string strResp = ""; double dVal = 0; double[] adProbs = null;
                        results.GetNextRespondent(iResp, ref strResp, ref dVal, ref adProbs);

                        double[] adUtilities = new double[iVariables];
                        // Weighted sum over segments. With two segments of utility 1.0 and 3.0 and
                        // probabilities 0.25 and 0.75, the result is 1.0·0.25 + 3.0·0.75 = 2.5.
                        for (int iUtil = 0; iUtil < iVariables; iUtil++)
                            for (int iGroup = 0; iGroup < iGroups; iGroup++)
                                adUtilities[iUtil] += adSolution[iGroup, iUtil] * adProbs[iOffset + iGroup];

                        var asUtils = new List<string> { strResp };
                        asUtils.AddRange(adUtilities.Select(u => u.ToString(locale)));

                        oWriter.WriteLine(CSVFile.FormatLine(asUtils, locale, true));
                    }
                }

                iOffset += iGroups;
            }

            if (bWriteLayFile)
            {
                OnlineSimulatorLayoutFile.Create(strBaseFileName + "_utility_layout.labels", "Latent Class",
                    Path.GetFileNameWithoutExtension(m_oExercise.Name), "Respondent", null, null, m_oExerciseAna.AttributeInfo,
                    m_oExerciseAna.LatentClassSettings.EstimateNone && enumNone != BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE);
            }
        }

        /// <summary>
        /// Writes the .lcu utility file through the legacy COM file library. It first works out the
        /// variable count and labels from the attribute coding, then writes the header, then one
        /// group block per solution size.
        /// </summary>
        private void WriteLcu(string strFile, BRASATEC.Data.CBC.ChoiceTaskNoneOption enumNone, ILClassResults results)
        {
            int iMinGroups = 0, iMaxGroups = 0;

            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();

            IUtilityFile oUtilityFile = new CoUtilityFileClass();
            oUtilityFile.CreateNew(strFile, ENUM_LEGACY_FILE_ENCODING.ENUM_LEGACY_FILE_ENCODING_LATIN1,
                ENUM_LEGACY_FILE_LINEFEED.ENUM_LEGACY_FILE_LINEFEED_CRLF);

            //write out the attributes
            IAttributeInfo attributes = m_oExerciseAna.AttributeInfo;

            int iAtts = attributes.AttributeCount;
            int iVariables = 0;
            int[] aiLevelCounts = new int[iAtts];
            ENUM_LEGACY_FILE_ATT_CODING[] aenumCoding = new ENUM_LEGACY_FILE_ATT_CODING[iAtts];
            for (int iAtt = 0; iAtt < iAtts; iAtt++)
            {
                aiLevelCounts[iAtt] = attributes.GetAttributeLevelCount(iAtt);
                // Categorical attributes add one variable per level, and continuous linear or
                // quadratic ones add one. Piecewise price gets a coding but adds no variables.
                // Ignored and linear price attributes keep the array's default coding.
                switch (attributes.GetAttributeCodingMethod(iAtt))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        aenumCoding[iAtt] = ENUM_LEGACY_FILE_ATT_CODING.ENUM_LEGACY_FILE_ATT_CODING_CATEGORICAL;
                        iVariables += aiLevelCounts[iAtt];
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                        aenumCoding[iAtt] = ENUM_LEGACY_FILE_ATT_CODING.ENUM_LEGACY_FILE_ATT_CODING_LINEAR;
                        iVariables++;
                        break;
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        aenumCoding[iAtt] = ENUM_LEGACY_FILE_ATT_CODING.ENUM_LEGACY_FILE_ATT_CODING_QUADRATIC;
                        iVariables++;
                        break;
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        aenumCoding[iAtt] = ENUM_LEGACY_FILE_ATT_CODING.ENUM_LEGACY_FILE_ATT_CODING_PIECEWISE_PRICE;
                        break;
                }
            }

            int[] aiInteractions = new int[attributes.InteractionCount * 2];
            for (int iInt = 0; iInt < attributes.InteractionCount; iInt++)
            {
                attributes.GetInteraction(iInt, ref aiInteractions[iInt * 2], ref aiInteractions[iInt * 2 + 1]);

                // Interaction widths use the same rule: categorical gives its level count,
                // continuous gives 1, and other codings give 0. That zero removes the interaction
                // from the count, because it is added as a product.
                int iLength1 = 0;
                switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2]))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        iLength1 = aiLevelCounts[aiInteractions[iInt * 2]];
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        iLength1 = 1;
                        break;
                        //CBC doesn't support this
                    case AttributeCodingMethod.IGNORED:
                    case AttributeCodingMethod.PRICE_LINEAR:
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        break;
                }

                int iLength2 = 0;
                switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2 + 1]))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        iLength2 = aiLevelCounts[aiInteractions[iInt * 2 + 1]];
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        iLength2 = 1;
                        break;
                    //CBC doesn't support this
                    case AttributeCodingMethod.IGNORED:
                    case AttributeCodingMethod.PRICE_LINEAR:
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        break;
                }

                // Two categorical attributes with 3 and 4 levels add 12 variables, matching the 12
                // combination labels built below.
                iVariables += iLength1 * iLength2;
            }

            int iIndex = 0;
            // Sized before the NONE adjustment below, so it holds main-effect and interaction
            // labels but no NONE label.
            string[] asLabels = new string[iVariables];
            for (int iAtt = 0; iAtt < iAtts; iAtt++)
            {
                switch (attributes.GetAttributeCodingMethod(iAtt))
                {
                    case AttributeCodingMethod.IGNORED:
                    case AttributeCodingMethod.PRICE_LINEAR:
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        break;
                    case AttributeCodingMethod.CATEGORICAL:
                        for (int iLevel = 0; iLevel < aiLevelCounts[iAtt]; iLevel++)
                            asLabels[iIndex++] = attributes.GetAttributeLevelLabel(iAtt, iLevel);
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        asLabels[iIndex++] = attributes.GetAttributeLabel(iAtt);
                        break;
                }
            }

            // Interaction labels are built as in WriteCsv, 10 characters per side, but without
            // replacing quotes or separators.
            for (int iInt = 0; iInt < attributes.InteractionCount; iInt++)
            {
                List<string> asLevel1Labels = new List<string>();
                switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2]))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        for (int iLevel = 0; iLevel < aiLevelCounts[aiInteractions[iInt * 2]]; iLevel++)
                            asLevel1Labels.Add(attributes.GetAttributeLevelLabel(aiInteractions[iInt * 2], iLevel));
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        asLevel1Labels.Add(attributes.GetAttributeLabel(aiInteractions[iInt * 2]));
                        break;
                    //CBC doesn't support this
                    case AttributeCodingMethod.IGNORED:
                    case AttributeCodingMethod.PRICE_LINEAR:
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        break;
                }

                List<string> asLevel2Labels = new List<string>();
                switch (attributes.GetAttributeCodingMethod(aiInteractions[iInt * 2 + 1]))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        for (int iLevel = 0; iLevel < aiLevelCounts[aiInteractions[iInt * 2 + 1]]; iLevel++)
                            asLevel2Labels.Add(attributes.GetAttributeLevelLabel(aiInteractions[iInt * 2 + 1], iLevel));
                        break;
                    case AttributeCodingMethod.CONTINUOUS_LINEAR:
                    case AttributeCodingMethod.CONTINUOUS_QUADRATIC:
                        asLevel2Labels.Add(attributes.GetAttributeLabel(aiInteractions[iInt * 2 + 1]));
                        break;
                    //CBC doesn't support this
                    case AttributeCodingMethod.IGNORED:
                    case AttributeCodingMethod.PRICE_LINEAR:
                    case AttributeCodingMethod.PRICE_PIECEWISE:
                        break;
                }

                foreach (string strLevel1 in asLevel1Labels)
                {
                    foreach (string strLevel2 in asLevel2Labels)
                    {
                        //trim string to 10 chars each
                        string strCombination = strLevel1.Substring(0, Math.Min(strLevel1.Length, 10)) + " x " +
                            strLevel2.Substring(0, Math.Min(strLevel2.Length, 10));

                        asLabels[iIndex++] = strCombination;
                    }
                }
            }

            //Include NONE
            if (enumNone != BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE && m_oExerciseAna.LatentClassSettings.EstimateNone)
                iVariables++;

            // The header receives the coding, level counts, interaction pairs, labels, the NONE
            // flag and the group range. The flag is computed the same way as in the other writers.
            oUtilityFile.WriteHeader(iAtts, ref aiLevelCounts, ref aenumCoding, ref aiInteractions, ref asLabels,
                enumNone != BRASATEC.Data.CBC.ChoiceTaskNoneOption.NONE && m_oExerciseAna.LatentClassSettings.EstimateNone, iMinGroups, iMaxGroups);

            //Write out each group solution
            for (int iGroups = iMinGroups; iGroups <= iMaxGroups; iGroups++)
            {
                int iLevels = 0;
                double[] adUtilites = null, adStandardErrors = null, adComponentStandardErrors = null;
                results.GetSolution(iGroups, ref iLevels, ref adUtilites, ref adComponentStandardErrors, ref adStandardErrors);

                // Scaled by respondent count in the same way as the Group Membership column of the
                // solutions CSV, so both files carry the same values.
                for (int iSeg = 0; iSeg < iGroups; iSeg++)
                    adStandardErrors[iSeg] *= iNumRespondents;

                oUtilityFile.AddGroup(iGroups, ref adStandardErrors, ref adUtilites);
            }
            
            // The file is closed only after every group block has been added.
            oUtilityFile.Close();
        }

        /// <summary>
        /// Writes the .id file, which gives each respondent a weight and their most likely segment
        /// for each solution size. Respondents are numbered 1 upward by position, not by the
        /// engine's respondent label.
        /// </summary>
        private void WriteId(string strFile, ILClassResults results)
        {
            int iMinGroups = 0, iMaxGroups = 0;
            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();

            IIdFile oIdFile = new CoIdFileClass();
            oIdFile.CreateNew(strFile, ENUM_LEGACY_FILE_ENCODING.ENUM_LEGACY_FILE_ENCODING_ASCII,
                ENUM_LEGACY_FILE_LINEFEED.ENUM_LEGACY_FILE_LINEFEED_CRLF);

            for (int iResp = 0; iResp < iNumRespondents; iResp++)
            {
                string strId = ""; double dWeight = 0.0; double[] adProbabilities = null;

                results.GetNextRespondent(iResp, ref strId, ref dWeight, ref adProbabilities);

                int[] aiMemberships = GetGroupMembership(iMinGroups, iMaxGroups, adProbabilities);

                oIdFile.AddRespondent(iResp + 1, dWeight, ref aiMemberships);
            }

            oIdFile.Close();
        }

        /// <summary>
        /// Writes one .pNN file per solution size, holding each respondent's segment probabilities
        /// for that size. All files stay open while respondents are read once, and each
        /// respondent's probability array is split across them.
        /// </summary>
        private void WritePxx(string strBaseFile, ILClassResults results)
        {
            int iMinGroups = 0, iMaxGroups = 0;
            results.GetNumGroups(ref iMinGroups, ref iMaxGroups);
            int iNumRespondents = results.GetNumRespondents();

            //Create a pxx file for each membership
            IPxxFile[] oPxxFiles = new IPxxFile[iMaxGroups - iMinGroups + 1];
            for (int iGroups = 0; iGroups < oPxxFiles.Length; iGroups++)
            {
                oPxxFiles[iGroups] = new CoPxxFileClass();
                // Two-digit extensions: 2 groups becomes ".p02" and 10 becomes ".p10".
                // ChangeExtension adds this to the base path built from the folder and the
                // "_latentclass" name.
                oPxxFiles[iGroups].CreateNew(Path.ChangeExtension(strBaseFile, string.Format(".p{0}", (iGroups + iMinGroups).ToString().PadLeft(2, '0'))), ENUM_LEGACY_FILE_ENCODING.ENUM_LEGACY_FILE_ENCODING_ASCII, ENUM_LEGACY_FILE_LINEFEED.ENUM_LEGACY_FILE_LINEFEED_CRLF);
            }

            for (int iResp = 0; iResp < iNumRespondents; iResp++)
            {
                string strResp = ""; double dWeight = 0.0; double[] adProbs = null;
                results.GetNextRespondent(iResp, ref strResp, ref dWeight, ref adProbs);
                int iIndex = 0;

                // iIndex walks the concatenated probabilities, so for a 2 to 3 range indexes 0 and
                // 1 go to .p02 and indexes 2 to 4 go to .p03.
                for (int iGroups = iMinGroups; iGroups <= iMaxGroups; iGroups++)
                {
                    double[] adUtilities = new double[iGroups];
                    for (int iGroup = 0; iGroup < iGroups; iGroup++)
                        adUtilities[iGroup] = adProbs[iIndex++];

                    int iProbFile;
                    // A numeric respondent label is used as the respondent number. Any other label
                    // falls back to the 1-based position.
                    if (int.TryParse(strResp, out iProbFile))
                        oPxxFiles[iGroups - iMinGroups].AddRespondent(iProbFile, ref adUtilities);
                    else
                        oPxxFiles[iGroups - iMinGroups].AddRespondent(iResp + 1, ref adUtilities);
                }
            }

            foreach (IPxxFile oPxxFile in oPxxFiles)
                oPxxFile.Close();
        }

        /// <summary>
        /// For each solution size, returns the 1-based segment with the highest probability. Ties
        /// keep the lower segment because only a strictly greater value replaces it. For a 2 to 3
        /// range with probabilities [0.3, 0.7, 0.5, 0.2, 0.3], the result is [2, 1].
        /// </summary>
        private static int[] GetGroupMembership(int iMinGroups, int iMaxGroups, double[] adProbabilities)
        {
            int[] aiMemberships = new int[iMaxGroups - iMinGroups + 1];
            aiMemberships.Initialize();
            int iIndex = 0;
            for (int iMem = iMinGroups; iMem <= iMaxGroups; iMem++)
            {
                // The running max starts at the first probability of this solution, with segment 1
                // as the default. The inner loop checks that first value again, but it cannot beat
                // itself.
                double dMax = adProbabilities[iIndex];
                aiMemberships[iMem - iMinGroups] = 1;
                for (int iNum = 1; iNum <= iMem; iNum++)
                {
                    if (adProbabilities[iIndex] > dMax)
                    {
                        aiMemberships[iMem - iMinGroups] = iNum;
                        dMax = adProbabilities[iIndex];
                    }
                    iIndex++;
                }
            }
            return aiMemberships;
        }

        #region ILClassProgress, ILClassGrid

        /// <summary>
        /// Called by the engine during estimation to ask whether the user pressed cancel on the
        /// progress form.
        /// </summary>
        public bool CheckCancel()
        {
            return m_oProgressForm.CheckForCancel();
        }

        public void HideProgress() { }

        public void ShowProgress(string bstrTitle) { }

        /// <summary>
        /// The engine reports progress from 0 to 1, and the form takes a whole percent, so 0.93
        /// becomes 93. Line breaks are removed so the message stays on one line.
        /// </summary>
        public void SetStatus(string bstrText, double dProgress)
        {
            m_oProgressForm.SendProgress(Convert.ToInt32(dProgress * 100));
            m_oProgressForm.SendMessage(bstrText.Replace("\n", ""));
        }

        /// <summary>
        /// Engine log text is added after the build text already in the log.
        /// </summary>
        public void AppendLog(string bstrText)
        {
            m_oReportLog.Append(bstrText);
        }

        /// <summary>
        /// Removes any sheets from the grid before the engine adds its own. Cell overflow stays off
        /// until FinishedWriting turns it back on.
        /// </summary>
        public void BeginWriting()
        {
            m_oResults.fpGrid.AllowCellOverflow = false;
            m_oResults.fpGrid.Sheets.Clear();
        }

        /// <summary>
        /// Starts a new report sheet. The merges, column widths and row heights gathered while
        /// writing the current sheet are applied to it first. The lists are then cleared so they
        /// only collect entries for the new sheet.
        /// </summary>
        public void AddTab(string bstrTitle)
        {
            if (m_oResults.fpGrid.ActiveSheet != null)
            {
                foreach (int iRow in m_oMergedRows)
                    m_oResults.fpGrid.ActiveSheet.AddSpanCell(iRow, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);

                foreach (int iCol in m_oAutoWidthColumns.Keys)
                    m_oResults.fpGrid.ActiveSheet.Columns[iCol].Width = m_oAutoWidthColumns[iCol];

                foreach (int iRow in m_oAutoHeightRows.Keys)
                    m_oResults.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];
            }

            // The new sheet starts as a single cell with the cursor at row 0, column 0. Write and
            // LineFeed grow it as content arrives.
            var oSheet = new SheetView
            {
                SheetName = bstrTitle,
                DefaultStyle = { VerticalAlignment = CellVerticalAlignment.Center },
                GrayAreaBackColor = SystemColors.AppWorkspace,
                AutoUpdateNotes = false,
                AutoCalculation = false,
                Protect = false
            };

            m_oResults.fpGrid.Sheets.Add(oSheet);
            m_oResults.fpGrid.ActiveSheet = oSheet;
            m_oResults.fpGrid.ActiveSheet.RowCount = 1;
            m_oResults.fpGrid.ActiveSheet.ColumnCount = 1;
            m_oResults.fpGrid.ActiveSheet.ActiveRowIndex = 0;
            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;

            m_oMergedRows.Clear();
            m_oAutoHeightRows.Clear();
            m_oAutoWidthColumns.Clear();
        }

        public void WriteString(string bstr, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle)
        {
            Write(bstr, alignment, fstyle, cstyle);
        }

        /// <summary>
        /// Sets the active cell to a whole-number type before writing, so the value shows with no
        /// decimals or separators.
        /// </summary>
        public void WriteInt32(int l, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle)
        {
            Cell oCell = m_oResults.fpGrid.ActiveSheet.ActiveCell;
            oCell.CellType = new NumberCellType { DecimalPlaces = 0, LeadingZero = LeadingZero.Yes, Static = false, ReadOnly = false, EnableSubEditor = false, SpinButton = false, ShowSeparator = false };
            Write(l, alignment, fstyle, cstyle);
        }

        /// <summary>
        /// Sets the active cell to a five-decimal numeric type with no currency symbol and
        /// negatives in red parentheses. The decimal separator is fixed to "." whatever the
        /// culture.
        /// </summary>
        public void WriteDouble(double d, ENUM_STRING_ALIGNMENT alignment, ENUM_FONT_STYLE fstyle, ENUM_CELL_STYLE cstyle)
        {
            Cell oCell = m_oResults.fpGrid.ActiveSheet.ActiveCell;
            oCell.CellType = new CurrencyCellType { DecimalPlaces = 5, LeadingZero = LeadingZero.Yes, Static = false, ReadOnly = false, EnableSubEditor = false, ShowCurrencySymbol = false, SpinButton = false, NegativeFormat = CurrencyNegativeFormat.RedParenthesis, DecimalSeparator = "." };
            Write(d, alignment, fstyle, cstyle);
        }

        /// <summary>
        /// Moves the cursor one column right. When the cursor is on the last column, a column is
        /// added first so the active cell is always inside the sheet.
        /// </summary>
        public void Write()
        {
            if (m_oResults.fpGrid.ActiveSheet.ColumnCount == m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex + 1)
                m_oResults.fpGrid.ActiveSheet.ColumnCount++;

            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex++;
        }

        /// <summary>
        /// Adds iNumRows rows and moves down by the same amount, then goes back to column 0. With 3
        /// rows on row 1 and a call of 2, the sheet has 5 rows and the cursor is at row 3.
        /// </summary>
        public void LineFeed(int iNumRows)
        {
            m_oResults.fpGrid.ActiveSheet.RowCount = m_oResults.fpGrid.ActiveSheet.RowCount + iNumRows;
            m_oResults.fpGrid.ActiveSheet.ActiveRowIndex = m_oResults.fpGrid.ActiveSheet.ActiveRowIndex + iNumRows;
            m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex = 0;
        }

        /// <summary>
        /// Applies the merges, widths and heights gathered for the last sheet, as AddTab does for
        /// earlier ones. It then turns cell overflow back on and selects the first sheet.
        /// </summary>
        public void FinishedWriting()
        {
            foreach (int iRow in m_oMergedRows)
                m_oResults.fpGrid.ActiveSheet.AddSpanCell(iRow, 0, 1, m_oResults.fpGrid.ActiveSheet.ColumnCount);

            foreach (int iCol in m_oAutoWidthColumns.Keys)
                m_oResults.fpGrid.ActiveSheet.Columns[iCol].Width = m_oAutoWidthColumns[iCol];

            foreach (int iRow in m_oAutoHeightRows.Keys)
                m_oResults.fpGrid.ActiveSheet.Rows[iRow].Height = m_oAutoHeightRows[iRow];

            m_oResults.fpGrid.AllowCellOverflow = true;
            m_oResults.fpGrid.ActiveSheetIndex = 0;
        }

        /// <summary>
        /// Writes one value into the active cell and applies alignment and font. It records merge,
        /// width and height requests to apply when the sheet is done, sets any underline border,
        /// and then moves right.
        /// </summary>
        private void Write(object obj, ENUM_STRING_ALIGNMENT alignment = ENUM_STRING_ALIGNMENT.ENUM_STRING_ALIGNMENT_LEFT, ENUM_FONT_STYLE fstyle = ENUM_FONT_STYLE.ENUM_FONT_STYLE_NORMAL, ENUM_CELL_STYLE cstyle = ENUM_CELL_STYLE.ENUM_CELL_STYLE_NONE)
        {
            Cell oCell = m_oResults.fpGrid.ActiveSheet.ActiveCell;
            oCell.Value = obj;

            int iRow = m_oResults.fpGrid.ActiveSheet.ActiveRowIndex, iCol = m_oResults.fpGrid.ActiveSheet.ActiveColumnIndex;

            switch (alignment)
            {
                case ENUM_STRING_ALIGNMENT.ENUM_STRING_ALIGNMENT_LEFT:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Left;
                    break;
                case ENUM_STRING_ALIGNMENT.ENUM_STRING_ALIGNMENT_CENTER:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Center;
                    break;
                case ENUM_STRING_ALIGNMENT.ENUM_STRING_ALIGNMENT_RIGHT:
                    oCell.HorizontalAlignment = CellHorizontalAlignment.Right;
                    break;
            }

            switch (fstyle)
            {
                case ENUM_FONT_STYLE.ENUM_FONT_STYLE_NORMAL:
                    oCell.Font = new System.Drawing.Font(m_oResults.fpGrid.Font, System.Drawing.FontStyle.Regular);
                    break;
                case ENUM_FONT_STYLE.ENUM_FONT_STYLE_BOLD:
                    oCell.Font = new System.Drawing.Font(m_oResults.fpGrid.Font, System.Drawing.FontStyle.Bold);
                    break;
                case ENUM_FONT_STYLE.ENUM_FONT_STYLE_ITALIC:
                    oCell.Font = new System.Drawing.Font(m_oResults.fpGrid.Font, System.Drawing.FontStyle.Italic);
                    break;
                case ENUM_FONT_STYLE.ENUM_FONT_STYLE_BOLD_ITALIC:
                    oCell.Font = new System.Drawing.Font(m_oResults.fpGrid.Font, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
                    break;
            }

            // Merged rows span from column 0 across every column, but only when the sheet is
            // finished, because its final column count is not known until then.
            if (cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_MERGE_ACROSS))
                m_oMergedRows.Add(iRow);

            if (cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_ADJUST_WIDTH))
            {
                Size oIdealSize = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iRow, iCol);
                
                // A column keeps the largest preferred width of any cell written into it with the
                // adjust flag. Rows keep the largest height in the same way.
                if (m_oAutoWidthColumns.ContainsKey(iCol))
                    m_oAutoWidthColumns[iCol] = Math.Max(m_oAutoWidthColumns[iCol], oIdealSize.Width);
                else
                    m_oAutoWidthColumns[iCol] = oIdealSize.Width;
            }
            if (cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_ADJUST_HEIGHT))
            {
                Size oIdealSize = m_oResults.fpGrid.ActiveSheet.GetPreferredCellSize(iRow, iCol);

                if (m_oAutoHeightRows.ContainsKey(iRow))
                    m_oAutoHeightRows[iRow] = Math.Max(m_oAutoHeightRows[iRow], oIdealSize.Height);
                else
                    m_oAutoHeightRows[iRow] = oIdealSize.Height;
            }

            // Either underline flag sets a black bottom border. The last two LineBorder arguments
            // take the single and double flags directly.
            if (cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_UNDERLINE) || cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_UNDERLINE_DOUBLE))
                m_oResults.fpGrid.ActiveSheet.ActiveCell.Border = new FarPoint.Win.LineBorder(System.Drawing.Color.Black, 1, false, false,
                    cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_UNDERLINE), cstyle.HasFlag(ENUM_CELL_STYLE.ENUM_CELL_STYLE_UNDERLINE_DOUBLE));

            // The cursor moves on only after styling, so the sizes and borders above refer to the
            // cell just written.
            Write();
        }

        #endregion
    }
}
