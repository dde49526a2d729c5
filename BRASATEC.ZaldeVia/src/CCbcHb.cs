/*
 * Runs hierarchical Bayes estimation for a choice exercise and reports the results. ComputeClicked
 * first calls the base class's Initialize, then checks the included tasks and the design file.
 * MakeHbBuildFile then writes a build file and appends a binary settings block from
 * CompileEngineSettings, and lets the user confirm. The build file goes to an unlocked COM engine;
 * afterwards a level-values file and a report, shown in a dialog and saved as two spreadsheets,
 * are produced. The fields m_strBaseOutputPath and m_strBuildFile are set during ComputeClicked
 * and MakeHbBuildFile and read by the later private methods, so that call order is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

using BRASATEC.Application;
using BRASATEC.Application.Licensing;

using BRASATEC.Data.Conjoint;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Legacy;
using BRASATEC.Data.IO;
using BRASATEC.Data.HB;


using BRASATEC.Analysis;
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.CBC;

using FarPoint.CalcEngine;
using FarPoint.Excel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// HB variant of CCbcAnalysis; the overridden properties feed labels and the weight choice into
    /// the shared base-class workflow.
    /// </summary>
    public class CCBCHb : CCbcAnalysis
    {
        /// <summary>
        /// Output folder joined with the exercise name plus "_hb", with no extension; the .hbu,
        /// .val, .log, .restart and .res paths are all derived from it by adding or changing the
        /// extension.
        /// </summary>
        private string m_strBaseOutputPath;
        /// <summary>
        /// Temporary file from Path.GetTempFileName, filled by MakeBuildFile and handed to
        /// Estimate; it is deleted here only when the user quits at the confirmation dialog.
        /// </summary>
        private string m_strBuildFile;

        protected override string AnalysisType
        {
            get { return "HB estimation"; }
        }

        protected override string EstimationType
        {
            get { return "estimation"; }
        }

        protected override bool IncludeWeight
        {
            // We ignore disagg task weight when we're exporting.
            get { return false; }
        }

        /// <summary>
        /// Returns quietly when the user declines or the engine reports failure; exceptions from
        /// the checks propagate, but the finally block still runs first.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            // Prologue-ish.
            Cursor oPreviousCursor = Cursor.Current;

            // Stick these in a try{}finally{} block, as we want to clean up in case of exception.
            try
            {

                // Must run first: the code below reads m_oExercise, m_oExerciseAna and
                // m_oAnalysisDlg rather than the parameters.
                Initialize(oExercise, oExerciseAna, oAnalysisDlg);

                // Prepare the output directory.
                string strBaseName = oExercise.Name + "_hb";
                // Every file name passed here shares the base name, so an exercise named "A"
                // yields "A_hb.hbu", "A_hb_utilities.csv" and so on, matching what the engine and
                // report steps write later.
                string strOutputPath = CAnalyzer.CreatePathFolders(m_oExercise.Name, "_hb", oAnalysisDlg, new string[] 
                {	
                    strBaseName + ".hbu" ,
                    strBaseName + ".val" ,
					strBaseName + "_alpha.csv" ,
					strBaseName + "_covariances.csv" ,
					strBaseName + "_meanbeta.csv" ,
					strBaseName + "_priorcovariances.csv" ,
					strBaseName + "_stddev.csv" ,
					strBaseName + "_summary.txt" ,
					strBaseName + "_utilities.csv" ,
					strBaseName + "_utillayout.xml" ,
					strBaseName + "_report.xlsx" ,
                    strBaseName + "_report.xls" 
	            });

                // Provide feedback initially within dlgAnalysis.
                m_oAnalysisDlg.ShowStatus = true;
                m_oAnalysisDlg.Status = "Verifying CBC HB Settings...";

                // Now kick off the analysis.
                m_strBaseOutputPath = Path.Combine(strOutputPath, strBaseName);
                // The task list is validated before the design file is loaded or any build file is
                // written.
                List<IQuestion> oConjointTasks = GetIncludedConjointTasks();
                CheckForNoTasks(oConjointTasks);
                CheckForFixedTasks(oConjointTasks);

                // Load the design file, so we can 
                // 1) Check for unused attribute levels
                // 2) Apply fixed tasks (if necessary)
                CCBCDesignFile oDesignFile = CheckAndLoadDesignFile(oConjointTasks);

                // Export and sample.
                if (!MakeHbBuildFile(oConjointTasks, oDesignFile))
                {
                    // Either the build failed, the covariate warning was declined, or the user
                    // chose Quit; the temp-file cleanup and cursor restore still happen in
                    // finally.
                    return;
                }

                // Find and initialize estimation engine.
                CoCBCHBEngineLib.ICBCHBEngine oEngine = GetEstimationEngine();

                // Perform estimation.
                m_oAnalysisDlg.Status = "Estimating...";
                // The graph is parented to the analysis dialog's window handle and passed to
                // Estimate, which receives the build file path rather than its contents.
                CoCBCHBEngineLib.IUtilityGraph2 oUtilityGraph = (CoCBCHBEngineLib.IUtilityGraph2)new CoUtilGraphLib.UtilityGraphClass();
                oUtilityGraph.SetParentWindow(oAnalysisDlg.Handle.ToInt32());
                if (!oEngine.Estimate(m_strBuildFile, oUtilityGraph, null))
                {
                    return;
                }

                // The engine got m_strBaseOutputPath inside the settings block, so its .hbu output
                // is expected at this path.
                string strHBUFilename = m_strBaseOutputPath + ".hbu";
                int iIndex = oEngine.GetOutputInformation().IndexOf(strHBUFilename, StringComparison.OrdinalIgnoreCase);

                // Written only after a successful estimate, from the current attribute info.
                CreateValFile();

                // Write the results file.
                dlgAnalysisResults oAnalysisResults = new dlgAnalysisResults();
                oAnalysisResults.Text = "CBC/HB Report";
                oAnalysisResults.OutputFolder = strOutputPath;
                oAnalysisResults.HelpContextId = "GeneralHBEstimation";
                CFarPointSpread oFpSpread = new CFarPointSpread();
                oFpSpread.Spread = oAnalysisResults.fpGrid;

                // The writer reads the engine's .hbu file and fills the spread's sheets; it needs
                // the attribute manager and attribute info to label levels.
                CHbuReportWriter oReportWriter = new CHbuReportWriter();
                oReportWriter.FarPointSpread = oFpSpread;
                oReportWriter.FitDescription = "RLH";
                oReportWriter.StudyName = CGlobalVariables.Singleton.Study.Name; 
                oReportWriter.ExerciseName = oExercise.Name; 
                oReportWriter.HbuFilename = m_strBaseOutputPath + ".hbu"; 
                oReportWriter.Title = "CBC/HB Report";
                oReportWriter.AttMgr = m_oExercise.AttManager;
                oReportWriter.AttributeInfo = m_oExerciseAna.AttributeInfo;
                oReportWriter.WriteResults();

                // Each sheet is unprotected before the spread is saved below.
                for (int iSheet = 0; iSheet < oFpSpread.SheetCount; ++iSheet)
                {
                    oAnalysisResults.fpGrid.Sheets[iSheet].Protect = false;
                }

                // The same spread is saved twice, once in OOXML (.xlsx) and once in the legacy
                // binary format (.xls); both names were in the list given to CreatePathFolders.
                oFpSpread.Spread.SaveExcel(Path.Combine(strOutputPath, strBaseName + "_report.xlsx"), ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.SaveCustomColumnWidth);
                oFpSpread.Spread.SaveExcel(Path.Combine(strOutputPath, strBaseName + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.SaveCustomColumnWidth);

                // Blocks until the user closes the report, then disposes it.
                oAnalysisResults.ShowDialog(oAnalysisDlg);
                oAnalysisResults.Dispose();
            }
            finally
            {
                // Errors on delete are swallowed so cleanup cannot replace an exception already in
                // flight or skip the cursor restore.
                try
                {
                    // Get rid of the temp hb file when we're done.
                    if (File.Exists(m_strBaseOutputPath))
                    {
                        File.Delete(m_strBaseOutputPath);
                    }
                }
                catch
                {
                }

                Cursor.Current = oPreviousCursor;
            }
        }

        /// <summary>
        /// Releases only the analysis dialog; the null-conditional call covers Dispose before
        /// Initialize has run.
        /// </summary>
        public override void Dispose()
        {
            m_oAnalysisDlg?.Dispose();
        }

        /// <summary>
        /// Any existing .val file is deleted first, so the level-values file always reflects the
        /// current attribute info.
        /// </summary>
        private void CreateValFile()
        {
            string strLabelFile = m_strBaseOutputPath + ".val";
            if (File.Exists(strLabelFile))
            {
                File.Delete(strLabelFile);
            }
            LegacyLevelValuesFileWriter.Create(strLabelFile, m_oExerciseAna.AttributeInfo);
        }

        /// <summary>
        /// Returns true only when the build file exists, the log has been appended and the user
        /// chose to estimate; false on build failure, a declined covariate warning or Quit.
        /// </summary>
        private bool MakeHbBuildFile(List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile)
        {
            CHbSettings oSettings = m_oExerciseAna.HBSettings;
            AlphaMatrixInfo oAlphaMatrixInfo = m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo;
            // The alpha matrix is used only for XML-file covariates with at least one included
            // variable; an XML choice with none falls through to the warning below.
            bool bUseAlphaMatrix = (oAlphaMatrixInfo.NumIncludedCovariates > 0 && oAlphaMatrixInfo.Type == AlphaMatrixType.XmlFile);

            // Make the build file.
            m_strBuildFile = Path.GetTempFileName();
            int iNumRespondents = 0;
            string strEngineSettings = null;
            double nTaskWeight = (double)oSettings.TaskWeight;
            // CompileEngineSettings is evaluated as an argument here, so m_strBaseOutputPath must
            // already be set; the out values give the report text and the respondent count used
            // for the restart check.
            if (!MakeBuildFile(EAnalysisSettings.Enum.CBC_HB, oConjointTasks, oDesignFile, oSettings.BestWorstTaskType, oSettings.EstimateNoneIfPresent, m_strBuildFile, CompileEngineSettings(), oSettings.VariableCoding, bUseAlphaMatrix, nTaskWeight, "CBC/HB", out strEngineSettings, out iNumRespondents))
            {
                return false;
            }

            // Declining this warning aborts after the build file was written; proceeding estimates
            // without covariates.
            if (oAlphaMatrixInfo.Type == AlphaMatrixType.XmlFile && oAlphaMatrixInfo.NumIncludedCovariates == 0 &&
                MessageBox.Show("\"Use Covariates\" was checked,  but no variables have been specified.  If you proceed, no Covariates will be used in the estimation.  Are you sure you want to proceed?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                return false;
            }

            // Get HBST appendix.
            StringBuilder oBuildString = new StringBuilder(strEngineSettings);

            // Check restart file.
            string strRestartFile = Path.ChangeExtension(m_strBaseOutputPath, ".restart");
            // A .restart file beside the outputs is offered for reuse only if its counts match
            // this run.
            if (File.Exists(strRestartFile))
            {
                // Read information from restart file.
                int iRestartFileNumRespondents = 0;
                int iRestartFileNumVariables = 0;
                int iRestartFileNumCovariates = 0;
                int iRestartFileNumIterations = 0;
                // A four-value header makes this return false, so bDataRead fails the
                // compatibility test and the file is ignored.
                bool bDataRead = CCBCHb.ReadRestartFile(strRestartFile, ref iRestartFileNumRespondents, ref iRestartFileNumVariables, ref iRestartFileNumCovariates, ref iRestartFileNumIterations);

                // Get expected variables and covariates.
                int iExpectedNumCovariates = 1;
                if (oAlphaMatrixInfo.Type == AlphaMatrixType.XmlFile)
                {
                    iExpectedNumCovariates = oAlphaMatrixInfo.NumCodedCovariates;
                }
                int iExpectedNumVariables = m_oExerciseAna.AttributeInfo.GetCodedParameterCount(oSettings.VariableCoding, false, false);
                // The None alternative adds one parameter: 10 coded parameters with None estimated
                // and present gives 11.
                if (oSettings.EstimateNoneIfPresent && m_oExercise.NoneOption != ENoneAlternative.Enum.DO_NOT_INCLUDE)
                {
                    ++iExpectedNumVariables;
                }

                // Make sure the files are compatible
                if (bDataRead &&
                    iRestartFileNumRespondents == iNumRespondents &&
                    iRestartFileNumVariables == iExpectedNumVariables &&
                    iRestartFileNumCovariates == iExpectedNumCovariates)
                {
                    // Ask if they would like to use the restart file data.
                    string strText = string.Format("A compatible restart file is available containing {0} iterations.  Would you like to use these data in estimation?",
                        iRestartFileNumIterations);
                    if (MessageBox.Show(strText, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The restart data is copied to .res, overwriting any earlier one, and the
                        // .restart file is deleted, so it is offered only once; a note is added to
                        // the report text.
                        File.Copy(strRestartFile, Path.ChangeExtension(m_strBaseOutputPath, ".res"), true);
                        File.Delete(strRestartFile);
                        oBuildString.AppendFormat("Estimation will use restart data from '{0}'.", strRestartFile);
                    }
                }
            }

            // Write the appended data to the log file.
            StreamWriter oWriter = new StreamWriter(Path.ChangeExtension(m_strBaseOutputPath, ".log"), true, System.Text.Encoding.UTF8);
            oWriter.Write(oBuildString.ToString());
            oWriter.Close();

            m_oAnalysisDlg.Status = "Waiting...";

            using (Report2Form oReport2Form = new Report2Form())
            {
                oReport2Form.HelpContextId = "GeneralHBEstimation";
                oReport2Form.Text = "Ready to Estimate Utilities";
                oReport2Form.TextFont = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
                oReport2Form.OkCaption = "Estimate Utilities";
                oReport2Form.CancelCaption = "Quit";
                oReport2Form.Report = oBuildString.ToString();
                oReport2Form.ReadOnly = true;

                System.Media.SystemSounds.Asterisk.Play();
                // Cancel maps to the Quit caption; the temp build file is removed and errors doing
                // so are ignored.
                if (oReport2Form.ShowDialog(m_oAnalysisDlg) == DialogResult.Cancel)
                {
                    try
                    {
                        File.Delete(m_strBuildFile);
                    }
                    catch
                    {
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A two-stage handshake: client key A is generated, answered by the engine and checked,
        /// then key B is generated and answered. The array is passed by ref so each step sees the
        /// previous step's result; failure at any stage throws the same message.
        /// </summary>
        private static CoCBCHBEngineLib.ICBCHBEngine GetEstimationEngine()
        {
            // Find and initialize.
            CoCBCHBEngineLib.ICBCHBEngine oEngine = new CoCBCHBEngineLib.CBCHBEngineClass();
            WellaDex.CoBRASATECUnlockModule oUnlockEngine = oEngine as WellaDex.CoBRASATECUnlockModule;
            BRASATEC.Application.Licensing.UnlockModule oUnlockModule = CUnlockModule.CreateCOM(CUnlockModule.UnlockType.CBC_HB);

            int[] iKeys = null;
            oUnlockModule.GenerateClientUnlockAKey(ref iKeys);
            if (oUnlockEngine.UnlockA(ref iKeys))
            {
                if (oUnlockModule.VerifyServerUnlockAKey(iKeys))
                {
                    oUnlockModule.GenerateClientUnlockBKey(ref iKeys);
                    if (!oUnlockEngine.UnlockB(ref iKeys))
                    {
                        throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");
                    }
                }
                else
                {
                    throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");
                }
            }
            else
            {
                throw new Exception("The engine module could not be unlocked.  Please make sure the module is the correct version.");
            }

            return oEngine;
        }

        /// <summary>
        /// Serializes the HB settings into a byte buffer in a fixed sequence; field order and width
        /// (short, int, double, bool, string) define the layout, so reordering or changing a type
        /// shifts every later field.
        /// </summary>
        private byte[] CompileEngineSettings()
        {
            CHbSettings oHbSettings = m_oExerciseAna.HBSettings;

            // Export all of these settings to a binary file the estimation engine can consume.
            MemoryFile oFile = new MemoryFile();

            oFile.Write(0xE1E1E1E1);
            oFile.Write(0x50000);
            oFile.Write("Exemplar Analytics CBC/HB - " + CGlobalVariables.Singleton.Study.Name);

            // Save the base output path.
            oFile.Write(m_strBaseOutputPath);

            // Put out stats, etc.
            oFile.Write(oHbSettings.NumBurnInIterations.Value);
            oFile.Write(oHbSettings.NumSavedDraws.Value);
            // The skip interval is written only when draws are saved; otherwise 1 is written in
            // its place.
            oFile.Write((oHbSettings.SaveDraws.Value == true) ? oHbSettings.SkipDraw.Value : 1);
            oFile.Write(oHbSettings.SkipGraph.Value);
            oFile.Write(oHbSettings.SkipLog.Value);
            oFile.Write(oHbSettings.SaveDraws.Value);

            // Task weight applies only to constant-sum responses; every other response type writes
            // 1.0.
            oFile.Write((m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM) ? (double)m_oExerciseAna.HBSettings.TaskWeight : 1.0);
            oFile.Write(oHbSettings.EstimateNoneIfPresent.Value);

            // Constraints data.
            if (m_oExerciseAna.Constraints.Enabled && m_oExerciseAna.Constraints.ConstraintCount > 0)
            {
                // Count first as Int16, then per constraint a type code followed by its own Int16
                // fields: a level constraint writes four shorts in all, a linear one three, a
                // linear relationship four.
                oFile.Write(Convert.ToInt16(m_oExerciseAna.Constraints.ConstraintCount));

                for (int i = 0; i < m_oExerciseAna.Constraints.ConstraintCount; ++i)
                {
                    oFile.Write(m_oExerciseAna.Constraints.GetConstraintType(i).ToInt16());

                    switch (m_oExerciseAna.Constraints.GetConstraintType(i))
                    {
                        case ConstraintType.Level:
                            int iAttribute = 0;
                            int iLevel = 0;
                            int iAttributeSign = 0;
                            m_oExerciseAna.Constraints.GetLevelConstraint(i, ref iAttribute, ref iLevel, ref iAttributeSign);
                            oFile.Write(Convert.ToInt16(iAttribute));
                            oFile.Write(Convert.ToInt16(iLevel));
                            oFile.Write(Convert.ToInt16(iAttributeSign));
                            break;

                        case ConstraintType.Linear:
                            int iLinearAttribute = 0;
                            ConstraintComparator eOperator = ConstraintComparator.GreaterThanOrEqualTo;
                            m_oExerciseAna.Constraints.GetLinearZeroConstraint(i, ref iLinearAttribute, ref eOperator);
                            oFile.Write(Convert.ToInt16(iLinearAttribute));
                            oFile.Write(Convert.ToInt16(eOperator));
                            break;

                        case ConstraintType.LinearRelationship:
                            int iLinearAttribute1 = 0;
                            int iLinearAttribute2 = 0;
                            ConstraintComparator eOperator1 = ConstraintComparator.GreaterThanOrEqualTo;
                            m_oExerciseAna.Constraints.GetTwoLinearsConstraint(i, ref iLinearAttribute1, ref eOperator1, ref iLinearAttribute2);
                            oFile.Write(Convert.ToInt16(iLinearAttribute1));
                            oFile.Write(Convert.ToInt16(eOperator1));
                            oFile.Write(Convert.ToInt16(iLinearAttribute2));
                            break;
                    }
                }
            }
            else
            {
                // A zero count when constraints are disabled or empty, so no constraint records
                // follow.
                oFile.Write(Convert.ToInt16(0));
            }

            // Only Effects and Dummy write a code; any other coding writes nothing at this
            // position.
            switch (oHbSettings.VariableCoding)
            {
                case VariableCodingMethod.Effects:
                    oFile.Write((short)0);
                    break;

                case VariableCodingMethod.Dummy:
                    oFile.Write((short)1);
                    break;
            }

            oFile.Write(oHbSettings.CovariatesSettings.PriorDegreesOfFreedom.Value);
            oFile.Write(oHbSettings.CovariatesSettings.PriorVariance.Value);

            oFile.Write(oHbSettings.UseCustomPriorCovarianceMatrix.Value);
            // When enabled, the variable count is followed by the full matrix row by row: 3
            // variables give 9 doubles.
            if (oHbSettings.UseCustomPriorCovarianceMatrix.Value)
            {
                double[,] nCustomMatrix = oHbSettings.PriorCovarianceMatrixInfo.GetPriorCovarianceMatrix();
                oFile.Write(oHbSettings.PriorCovarianceMatrixInfo.VariableCount);
                for (int iDim0 = 0; iDim0 < oHbSettings.PriorCovarianceMatrixInfo.VariableCount; ++iDim0)
                {
                    for (int iDim1 = 0; iDim1 < oHbSettings.PriorCovarianceMatrixInfo.VariableCount; ++iDim1)
                    {
                        oFile.Write(nCustomMatrix[iDim0, iDim1]);
                    }
                }
            }

            oFile.Write(oHbSettings.TargetAcceptance.Value);
            oFile.Write(oHbSettings.RandomSeed.Value);

            // One false flag then eleven true flags, written unconditionally.
            oFile.Write(false);
            for (int i = 0; i < 11; ++i)
            {
                oFile.Write(true);
            }

            // Hard code this (for now).
            oFile.Write(System.Globalization.CultureInfo.CreateSpecificCulture("en-US").LCID);

            // Write the utility constraint, just hard code this value (per the spec).
            oFile.Write((short)0);

            // Write the output type...
            oFile.Write(GraphData.AverageImportances.ToInt16());

            AlphaMatrixInfo oAlphaMatrixInfo = m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo;
            // Each case writes two flags: whether covariates follow, and whether a custom prior
            // alpha follows, with the matching data after the flag it belongs to.
            switch (m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo.XmlType)
            {
                case AlphaMatrixType.NoCovariates:
                    oFile.Write(false);
                    oFile.Write(false);
                    break;

                case AlphaMatrixType.XmlFile:
                    if (oAlphaMatrixInfo.NumIncludedCovariates > 0)
                    {
                        oFile.Write(true);
                        oFile.Write(oAlphaMatrixInfo.NumCodedCovariates);
                        oFile.Write("Intercept");
                        foreach (CovariateVariableInfo oInfo in oAlphaMatrixInfo.CovariateInfo)
                        {
                            if (!oInfo.Include)
                            {
                                continue;
                            }

                            // A nominal covariate with k categories writes k-1 labels numbered
                            // from 1, so "Region" with 4 categories writes "Region (1)" to "Region
                            // (3)"; other types write one label.
                            for (int i = 0; i < ((oInfo.Type == CovariateType.Nominal) ? oInfo.NumCategories - 1 : 1); ++i)
                            {
                                oFile.Write((oInfo.Type == CovariateType.Nominal) ? string.Format("{0} ({1})", oInfo.Label, i + 1) : oInfo.Label);
                            }
                        }
                    }
                    else
                    {
                        oFile.Write(false);
                    }
                    oFile.Write(false);
                    break;

                case AlphaMatrixType.CustomPrior:
                    oFile.Write(false);
                    // If so, spit it out.
                    oFile.Write(true);
                    double[] nPriorMeans = oAlphaMatrixInfo.CustomPriorAlphaMeans;
                    double[,] nPriorCovariances = oAlphaMatrixInfo.CustomPriorAlphaVariances;
                    // These throw after the flags were written, but the buffer is discarded
                    // because the exception leaves the method.
                    if (nPriorMeans == null) throw new Exception("Please enter Prior Means when using Custom Prior Alpha.");
                    if (nPriorCovariances == null) throw new Exception("Please enter Prior Variances when using Custom Prior Alpha.");
                    oFile.Write(nPriorMeans.Length);
                    foreach (double nMean in nPriorMeans)
                    {
                        oFile.Write(nMean);
                    }
                    // The covariance array is read as a square of the means' length, so 3 means
                    // need at least a 3x3 array.
                    for (int iR = 0; iR < nPriorMeans.Length; ++iR)
                    {
                        for (int iC = 0; iC < nPriorMeans.Length; ++iC)
                        {
                            oFile.Write(nPriorCovariances[iR, iC]);
                        }
                    }
                    break;
            }

            return oFile.BufferContents;
        }

        /// <summary>
        /// Reads only the first line, split on whitespace. Five fields: the first four are parsed
        /// as respondents, variables, covariates and iterations, and the fifth is not read. Four
        /// fields return false with the refs unchanged; any other count throws, and a parse failure
        /// is rethrown with a generic message.
        /// </summary>
        public static bool ReadRestartFile(string strFileName, ref int iNumRespondents, ref int iNumVariables, ref int iNumCovariates, ref int iNumIterations)
        {
            using (StreamReader oReader = new StreamReader(strFileName))
            {
                string[] strValues = oReader.ReadLine().Split();
                if (strValues.Length == 4)
                {
                    // We're not using covariates, so we don't have to do anything to it.
                    return false;
                }
                else if (strValues.Length != 5)
                {
                    throw new Exception("The restart file does not contain enough information and may be corrupt.");
                }
                else
                {
                    try
                    {
                        iNumRespondents = int.Parse(strValues[0]);
                        iNumVariables = int.Parse(strValues[1]);
                        iNumCovariates = int.Parse(strValues[2]);
                        iNumIterations = int.Parse(strValues[3]);
                    }
                    catch
                    {
                        throw new Exception("The restart file may be corrupt.");
                    }
                }
            }

            return true;
        }
    }
}
