/*
 * Runs a monotone-regression utility estimation for an ACBC exercise and writes its output files.
 * ComputeClicked checks the exercise and builds the input with CAcbcBuild, then asks the user to
 * confirm. It runs CAcbcMonoRegEngine, which relays the estimator's progress to the analysis
 * dialog. On success it writes the utility (.hbu), calibration, value and layout files, then fills
 * a spreadsheet report and saves it as Excel and CSV. CreateHbuFile and CreateValFile write the
 * legacy files, and the settings object passed to the engine supplies the estimation parameters.
 */
using System;
using System.IO;
using BRASATEC.Analysis;
using CoLClassEngineLib;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.Legacy;
using BRASATEC.ZaldeVia.Data;
using Newtonsoft.Json.Linq;
using BRASATEC.Analysis.ACBC;
using CoLegacyFileLib;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CAcbcMonoReg : CAnalyzer
    {
        /// <summary>
        /// The steps run in a fixed order: verify, build, confirm, estimate, then write files and
        /// show the results. The build and calibration files from CAcbcBuild are deleted if the
        /// user quits at the confirmation form. The calibration file is also deleted if estimation
        /// does not finish, and it is moved into the output folder only on success. Any exception
        /// inside the try block is shown in an HTML message box rather than passed on, and the
        /// finally block always turns the dialog's status display off.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string strMsg = "";
            CAcbcExercise oEx = (CAcbcExercise)oExercise;
            CAcbcExerciseAna oExAna = (CAcbcExerciseAna)oExerciseAna;
            // Sets the analysis on the exercise before verifying and building, so later calls that
            // read oEx.Analysis (filter, numbering, screener settings) see this analysis object.
            oEx.Analysis = oExAna;
            // Verification failures are thrown to the caller (the analysis dialog's Compute), which
            // shows the message as it does every other error.
            if (!oExercise.VerifyForAnalysis(EAnalysisSettings.Enum.ACBC_MONOREG, oExerciseAna, ref strMsg))
            {
                throw new Exception(strMsg);
            }

            string strBaseFile = oExercise.Name + "_monoreg";
            string strXlsx = strBaseFile + "_report.xlsx";
            string strXls = strBaseFile + "_report.xls";
            // Passes the names of every file this run writes into the output folder, together with
            // the exercise name and suffix.
            string strOutputPath = CreatePathFolders(oExercise.Name, "_monoreg", oAnalysisDlg, new string[] { strBaseFile + ".hbu", strBaseFile + ".acbccal", strBaseFile + ".val", strBaseFile + ".csv", strXlsx, strXls });
            // Every output path is this folder plus the exercise name plus "_monoreg", with a
            // suffix or extension added per file.
            string strBaseName = Path.Combine(strOutputPath, strBaseFile);
            string strBuildFile = strBaseName + ".hbu";
            string strCalibFile = strBaseName + ".acbccal";
            string strValFile = strBaseName + ".val";

            CAcbcBuild oBuild = new CAcbcBuild();
            oBuild.BaseName = strBaseName;
            try
            {
                oAnalysisDlg.ShowStatus = true;
                oBuild.Build(EAnalysisSettings.Enum.ACBC_MONOREG, oExercise, oExerciseAna, this, oAnalysisDlg);
                // The build report is the first part of the text shown at the confirmation form,
                // and it is reused later as the text painted into the results sheet.
                string strReport = oBuild.BuildReport;

                Report2Form oReadyForm = new Report2Form();
                oReadyForm.HelpContextId = "GeneralHBEstimation";
                oReadyForm.Text = "Ready to Estimate Utilities";
                oReadyForm.OkCaption = "Estimate Utilities";
                oReadyForm.CancelCaption = "Quit";
                oReadyForm.ReadOnly = true;

                using (oReadyForm)
                {
                    string strSaveMsg = "The data will be saved to the following file for use by the Northwind Analytics simulators: " + Environment.NewLine + strBuildFile;
                    strReport = strReport + Environment.NewLine + strSaveMsg;
                    oReadyForm.Report = strReport;
                    oReadyForm.ShowDialog(oAnalysisDlg);

                    // Quit removes the files the build left behind and returns before any
                    // estimation. The checks for an empty name and an existing file keep
                    // File.Delete from failing when a file was never made.
                    if (oReadyForm.DialogResult == DialogResult.Cancel)
                    {
                        if (oBuild.BuildFile != "" && File.Exists(oBuild.BuildFile))
                            File.Delete(oBuild.BuildFile);
                        if (oBuild.CalibFile != "" && File.Exists(oBuild.CalibFile))
                            File.Delete(oBuild.CalibFile);
                        return;
                    }
                }

                BRASATEC.Analysis.ACBC.IMonotoneRegressionUtilities oUtils = new MonotoneRegressionUtilities();
                CAcbcMonoRegEngine oEngine = new CAcbcMonoRegEngine(oExAna.AcbcMonoRegSettings, oAnalysisDlg);
                string strResults = "";
                // oUtils is passed by reference, so after this call it holds the estimated
                // utilities that CreateHbuFile reads. strResults holds the estimator's text
                // report.
                bool bComplete = oEngine.Estimate(oBuild.BuildFile, ref oUtils, ref strResults);
                // Turns the status display back on after estimation, before the remaining file
                // writes.
                oAnalysisDlg.ShowStatus = true;
                strReport = strReport + Environment.NewLine + Environment.NewLine + strResults;

                if (!bComplete)
                {
                    // On an incomplete run the report ends with "Estimation Canceled." and is
                    // shown in a plain report form, with no output files written. Only the
                    // calibration file is removed here; the build file stays.
                    strReport = strReport + Environment.NewLine + Environment.NewLine + strResults + Environment.NewLine + Environment.NewLine + "Estimation Canceled.";
                    ReportForm report = new ReportForm();
                    report.HelpContextId = "MonotoneRegression_PureIndi";
                    report.Report = strReport;
                    report.Text = "ACBC Monotone Regression Report";
                    report.ShowDialog(oAnalysisDlg);
                    report.Dispose();
                    if (oBuild.CalibFile != "" && File.Exists(oBuild.CalibFile))
                        File.Delete(oBuild.CalibFile);
                    return;
                }
                else
                {
                    // The .hbu file is written first, from the utilities that Estimate returned.
                    CreateHbuFile(strBuildFile, oEx, oUtils, oAnalysisDlg);

                    // Created without a list manager, unlike the one in CreateHbuFile. This
                    // manager supplies the attribute text for the .val file and the attribute
                    // manager for the report writer.
                    CAttributeManager oAttMgr = oEx.AttributeListManager.CreateAttributeManager(null, false);

                    if (oBuild.CalibFile != "" && File.Exists(oBuild.CalibFile))
                        File.Move(oBuild.CalibFile, strCalibFile);

                    CreateValFile(strValFile, oAttMgr, (CAcbcExerciseAna)oExerciseAna);

                    dlgAnalysisResults dlgResults = new dlgAnalysisResults();
                    dlgResults.Text = "ACBC Monotone Regression Report";
                    dlgResults.OutputFolder = strOutputPath;
                    dlgResults.HelpContextId = "MonotoneRegression_PureIndi";
                    CFarPointSpread oSpread = new CFarPointSpread();
                    oSpread.Spread = dlgResults.fpGrid;

                    IAttributeInfo attributeInfo = oExAna.CreateReportAttributeTable(oEx);

                    CHbuReportWriter hbuWriter = new CHbuReportWriter();
                    hbuWriter.FitDescription = "Tau";
                    hbuWriter.StudyName = CGlobalVariables.Singleton.Study.Name;
                    hbuWriter.ExerciseName = oExercise.Name;
                    hbuWriter.HbuFilename = strBuildFile;
                    hbuWriter.Title = "ACBC Monotone Regression Report";
                    hbuWriter.FarPointSpread = oSpread;
                    hbuWriter.AttMgr = oAttMgr;
                    hbuWriter.AttributeInfo = attributeInfo;
                    // WriteResults fills the spreadsheet sheets from the .hbu file written above.
                    // The build and estimation text is then added below it on sheet 0 by
                    // PaintReport.
                    hbuWriter.WriteResults();

                    PaintReport(oSpread, strReport.Trim());

                    // Sheet protection is turned off on every sheet before saving the workbook as
                    // Excel.
                    for (int i = 0; i < oSpread.SheetCount; i++)
                    {
                        dlgResults.fpGrid.Sheets[i].Protect = false;
                    }

                    // Saves the workbook twice, as .xlsx in OOXML format and as legacy .xls. Both
                    // are saved as viewed and without formulas.
                    dlgResults.fpGrid.SaveExcel(Path.Combine(strOutputPath, strXlsx), FarPoint.Excel.ExcelSaveFlags.NoFormulas | FarPoint.Excel.ExcelSaveFlags.SaveAsViewed | FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat);
                    dlgResults.fpGrid.SaveExcel(Path.Combine(strOutputPath, strXls), FarPoint.Excel.ExcelSaveFlags.NoFormulas | FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);

                    // Exports the third sheet (index 2) of the report to CSV.
                    SheetViewExtensions.WriteToCsv(dlgResults.fpGrid.Sheets[2], Path.Combine(strOutputPath, strBaseFile + "_data.csv"), new List<int> { 1, 2 });

                    ERespondentNumbering.Enum numbering = oExAna.RespNumbering;
                    string field = oExAna.RespNumVar;

                    RespondentsDataTable rdata = RespondentsDataTable.ActiveRespondentsDataTable;
                    RespondentsDataView respondentsView = new RespondentsDataView();
                    respondentsView.Reporter = oAnalysisDlg;
                    respondentsView.Numbering = numbering;
                    respondentsView.NumberingField = field;

                    // The view applies the analysis respondent filter and numbering to the active
                    // respondents table. Only the respondents in this view are checked for a
                    // screener answer.
                    respondentsView.SetView(oEx.Analysis.RespFilter, rdata);

                    var helper = new CAcbcRespRecHelper();
                    helper.ExerciseName = oEx.Name;

                    bool bHasScreenerAnswer = false; // if at least one questionnaire row has an answer to the screener question
                    // Stops at the first respondent whose first screener column exists, is
                    // included, and is not empty. If no respondent matches, the flag stays false.
                    foreach (RespondentRecord r in respondentsView)
                    {
                        string key = helper.GetScreenerKey(0, 0);
                        bHasScreenerAnswer = r.Schema.Columns.Contains(key) && IncludedColumn(r.Schema, key) && r.NotEmpty(key);
                        if (bHasScreenerAnswer)
                            break;
                    }

                    // Screener labels go into the layout file only when three things are true: the
                    // design has screeners, the analysis includes them, and at least one
                    // respondent answered.
                    bool bLabelsHasScreener = (oEx.DesignParams.NumScreeners > 0) && (oEx.Analysis.IncludeScreener) && bHasScreenerAnswer;

                    string strLayoutfile = Path.Combine(strOutputPath, strBaseFile + "_utility_layout.labels");

                    OnlineSimulatorLayoutFile.Create(strLayoutfile, "ACBC Monotone Regression", Path.GetFileNameWithoutExtension(oEx.Name), "Respondent", null, null, attributeInfo, bLabelsHasScreener);

                    dlgResults.ShowDialog(oAnalysisDlg);
                    dlgResults.Dispose();
                }

            }
            catch (Exception exc)
            {
                WebBrowserMessageBox msg = new WebBrowserMessageBox();
                msg.WebPage = String.Format("<html><body>{0}</body></html>", exc.Message.Replace("\n", "<br/>"));
                msg.Text = "BRASATEC Web";
                msg.ShowDialog(oAnalysisDlg);
                msg.Dispose();
            }
            finally
            {
                oAnalysisDlg.ShowStatus = false;
            }
        }



        public override void Dispose()
        {
        }


        /// <summary>
        /// Deletes any existing file first, then writes the header followed by one row per
        /// respondent. Each attribute in the header gets a size and a coding method. For ACBC
        /// attributes the size is the level count, even when the attribute is excluded. Labels
        /// follow the coding: one label per level for part-worth, one attribute label for linear or
        /// log-linear, and none when excluded. For any other attribute type, linear or log-linear
        /// coding is written as part-worth, with one level and one "PRICE: value" label per
        /// analysis value. Excluded gives size 0, and any other coding throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void CreateHbuFile(string strHbuFile, CAcbcExercise oEx, BRASATEC.Analysis.ACBC.IMonotoneRegressionUtilities oUtils, dlgAnalysis oAnalysisDlg)
        {
            if (File.Exists(strHbuFile))
            {
                File.Delete(strHbuFile);
            }
            LegacyUtilityFileWriter oWriter = LegacyUtilityFileWriter.Create(strHbuFile);

            // The list manager is found by name through the global event manager and passed to the
            // attribute manager.
            CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            CAttributeManager oAttMgr = oEx.AttributeListManager.CreateAttributeManager(oListManager, false);
            CAttributeArray oAttributes = oEx.AttributeListManager.Attributes;

            int[] anAttSizes = new int[oAttMgr.Count];
            AttributeCodingMethod[] rgAttCodingMethod = new AttributeCodingMethod[oAttMgr.Count];

            List<string> sbAttLabels = new List<string>();
            for (int i = 0; i < oAttMgr.Count; i++)
            {
                // Indexes oAttributes and the analysis members with the same index as oAttMgr.
                // This relies on the three lists being in the same order.
                if (oAttributes[i].AttributeType == EAttributeType.Enum.ACBC)
                {
                    anAttSizes[i] = oAttMgr[i].LevelCount;
                    AttributeCodingMethod eCoding = GetAttCodingByIdx(i, oEx);
                    rgAttCodingMethod[i] = eCoding;
                    switch (eCoding)
                    {
                        case AttributeCodingMethod.EXCLUDED:
                            continue;
                        case AttributeCodingMethod.PART_WORTH:
                            sbAttLabels.AddRange(oAttMgr[i].Select(item => item.Label));
                            continue;
                        case AttributeCodingMethod.LINEAR:
                        case AttributeCodingMethod.LOG_LINEAR:
                            sbAttLabels.Add(oAttMgr[i].Label);
                            continue;
                        default:
                            continue;
                    }
                }
                else
                {
                    AttributeCodingMethod eCoding = GetAttCodingByIdx(i, oEx);
                    switch (eCoding)
                    {
                        case AttributeCodingMethod.LINEAR:
                        case AttributeCodingMethod.LOG_LINEAR:
                            rgAttCodingMethod[i] = AttributeCodingMethod.PART_WORTH;
                            // Example: a price attribute with three analysis values, 10, 20 and
                            // 30, gets size 3. Its labels are "PRICE: 10", "PRICE: 20" and "PRICE:
                            // 30".
                            anAttSizes[i] = oEx.Analysis.AttListAnaManager.AttListMemberAna[i].Values.Count;
                            for (int k = 0; k < oEx.Analysis.AttListAnaManager.AttListMemberAna[i].Values.Count; k++)
                            {
                                sbAttLabels.Add("PRICE: " + oEx.Analysis.AttListAnaManager.AttListMemberAna[i].Values[k]);
                            }
                            break;
                        case AttributeCodingMethod.EXCLUDED:
                            rgAttCodingMethod[i] = eCoding;
                            anAttSizes[i] = 0;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            string[] arrAttLabels = sbAttLabels.ToArray();

            RespondentsDataTable rdata = RespondentsDataTable.ActiveRespondentsDataTable;

            RespondentsDataView respondentsView = new RespondentsDataView();
            respondentsView.Reporter = oAnalysisDlg;
            respondentsView.Numbering = oEx.Analysis.RespNumbering;
            respondentsView.NumberingField = oEx.Analysis.RespNumVar;

            respondentsView.SetView(oEx.Analysis.RespFilter, rdata);

            var helper = new CAcbcRespRecHelper();
            helper.ExerciseName = oEx.Name;

            bool bHasScreenerAnswer = false; // if at least one questionnaire row has an answer to the screener question
            // Uses the same screener check as ComputeClicked, so the .hbu header and the layout
            // file agree on whether screener data is present.
            foreach (RespondentRecord r in respondentsView)
            {
                string key = helper.GetScreenerKey(0, 0);
                bHasScreenerAnswer = r.Schema.Columns.Contains(key) && IncludedColumn(r.Schema, key) && r.NotEmpty(key);
                if (bHasScreenerAnswer)
                    break;
            }

            bool bLabelsHasScreener = (oEx.DesignParams.NumScreeners > 0) && (oEx.Analysis.IncludeScreener) && bHasScreenerAnswer;

            oWriter.WriteHeader(oAttMgr.Count, anAttSizes, rgAttCodingMethod, null, bLabelsHasScreener, arrAttLabels);

            for (int i = 0; i < oUtils.RespondentCount; i++)
            {
                string strRespId = "";
                double dHitRate = 0;
                double[] rgCoded = null;
                oUtils.GetUtilities(i, ref strRespId, ref dHitRate, ref rgCoded);
                // A respondent ID that is a positive integer is written as is. Otherwise the
                // 1-based position is used, so the third respondent without a numeric ID is
                // written as 3.
                oWriter.WriteRespondent(strRespId.IsPositiveInteger() ? int.Parse(strRespId) : i + 1, dHitRate, bLabelsHasScreener, rgCoded);
            }
            oWriter.Close();
        }

        /// <summary>
        /// A column that has no "Included" extended property counts as included. When the property
        /// is present, its boolean value decides.
        /// </summary>
        private static bool IncludedColumn(System.Data.DataTable oData, string strColumnName)
        {
            DataColumn column = oData.Columns[strColumnName];
            bool bIsIncludedColumn = !column.ExtendedProperties.ContainsKey("Included") || (bool)column.ExtendedProperties["Included"];
            return bIsIncludedColumn;
        }


        /// <summary>
        /// Maps the analysis coding of attribute i to the matching AttributeCodingMethod. A coding
        /// not listed in the switch returns the enum's default value.
        /// </summary>
        private AttributeCodingMethod GetAttCodingByIdx(int i, CAcbcExercise oEx)
        {
            AttributeCodingMethod eVal = new AttributeCodingMethod();
            switch (oEx.Analysis.AttListAnaManager.AttListMemberAna[i].Coding)
            {
                case EUtilityCodingMethod.Enum.EXCLUDED:
                    eVal = AttributeCodingMethod.EXCLUDED;
                    break;
                case EUtilityCodingMethod.Enum.LINEAR:
                    eVal = AttributeCodingMethod.LINEAR;
                    break;
                case EUtilityCodingMethod.Enum.LOG_LINEAR:
                    eVal = AttributeCodingMethod.LOG_LINEAR;
                    break;
                case EUtilityCodingMethod.Enum.PART_WORTH:
                    eVal = AttributeCodingMethod.PART_WORTH;
                    break;
                case EUtilityCodingMethod.Enum.USER_SPECIFY:
                    eVal = AttributeCodingMethod.USER_SPECIFY;
                    break;
            }
            return eVal;
        }

        private static void PaintReport(CFarPointSpread fpResults, string strReport)
        {
            fpResults.Sheet = 0;
            string[] astrReport = strReport.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int curRow = fpResults.MaxRows;
            fpResults.MaxRows += astrReport.Length;
            curRow += 2;
            for (int i = 2; i < astrReport.Length; i++)
            {
                curRow++;
                fpResults.SetText(curRow, 1, astrReport[i]);
            }
        }

        /// <summary>
        /// Writes one attribute per attribute-manager entry, each with its analysis values. The
        /// analysis member is looked up by attribute list index. Line breaks in the attribute text
        /// are turned into spaces so each name stays on one line. Close runs in the finally block
        /// even if adding an attribute throws.
        /// </summary>
        internal static void CreateValFile(string strValFile, CAttributeManager oAttMgr, CAcbcExerciseAna oExerciseAna)
        {
            if (File.Exists(strValFile))
            {
                File.Delete(strValFile);
            }
            CoValFile oValFile = new CoValFileClass();
            oValFile.CreateNew(strValFile, ENUM_LEGACY_FILE_ENCODING.LFE_UTF_8, ENUM_LEGACY_FILE_LINEFEED.LLF_WINDOWS);

            try
            {
                CDoubleArray values = new CDoubleArray();

                for (int i = 0; i < oAttMgr.Count; i++)
                {
                    // The same CDoubleArray is reused for each attribute, so it is cleared first
                    // to stop values from earlier attributes carrying over.
                    values.RemoveAll();
                    CAttListMemberAna xa = oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(i);

                    for (int j = 0; j < xa.Values.Count; j++) 
                    {
                        values.Add(xa.Values[j]);
                    }

                    string temp = oAttMgr[i].Text;
                    temp = temp.Replace("\r\n", " ");
                    temp = temp.Replace("\r", " ");
                    temp = temp.Replace("\n", " ");

                    double[] vals = values.ToArray();
                    oValFile.AddAttribute(temp, ref vals);
                }
            }
            finally
            {
                oValFile.Close();
            }
        }
    }


    /// <summary>
    /// Wraps the monotone regression estimator and serves as its progress callback, forwarding
    /// progress to the supplied reporter. The settings are fixed when the engine is constructed.
    /// </summary>
    public class CAcbcMonoRegEngine : BRASATEC.Analysis.ACBC.IMonotoneRegressionProgress
    {
        readonly CAcbcMonoRegSettings m_oSettings;
        IReporter m_oProgress;

        public string FinalReport { get; private set; }

        public int FinalNumResps { get; private set; }

        public string FinalFiles { get; private set; }

        public bool Estimate(string strBuildFile, ref BRASATEC.Analysis.ACBC.IMonotoneRegressionUtilities oUtils, ref string strResults)
        {
            FinalFiles = "";
            // Only a Success result counts as success; every other EstimationResult counts as
            // canceled.
            return BRASATEC.Analysis.ACBC.MonotoneRegression.Estimate(strBuildFile, m_oSettings, this, ref oUtils, ref strResults) == BRASATEC.Analysis.HB.EstimationResult.Success;
        }

        public CAcbcMonoRegEngine(CAcbcMonoRegSettings oSettings, IReporter oProgress)
        {
            FinalFiles = "";
            FinalReport = "";
            m_oSettings = oSettings;
            m_oProgress = oProgress;
        }

        #region IMonotoneRegressionProgress implementation

        public void ShowProgress()
        {
            this.m_oProgress.Begin();
        }

        /// <summary>
        /// dProgress is a fraction of the whole. For example, 0.37 sends the message "text (37%)"
        /// and a progress value of 37.
        /// </summary>
        public void AddMessage(string strText, double dProgress)
        {
            this.m_oProgress.SendMessage(strText + " (" + Convert.ToInt32(dProgress * 100) + "%)");
            this.m_oProgress.SendProgress(Convert.ToInt32(dProgress * 100));
        }

        /// <summary>
        /// Always returns false, so the estimator is never asked to stop through this callback.
        /// </summary>
        public bool CheckForCancel()
        {
            return false;
        }

        public void HideProgress()
        {
            this.m_oProgress.End();
        }

        #endregion
    }
}
