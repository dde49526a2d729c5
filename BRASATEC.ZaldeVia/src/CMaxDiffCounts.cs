/*
 * Tallies one MaxDiff exercise's answers into a counts report, then shows it and saves it. For
 * each item the report gives the weighted times it was shown, the times it was chosen best and its
 * best share, and, when worst answers are included, the times chosen worst and its worst share.
 * ComputeClicked first calls Initialize, and from then on it reads m_oExercise, m_oExerciseAna and
 * m_iNumItems rather than its parameters. It then loads the item list, design file and data, and
 * gets the included respondents through GetRespondents, which also fills the settings' TotalResps.
 * Finally it sums weights per item and writes the grid, which is saved as both .xlsx and .xls
 * before the dialog opens.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.ZaldeVia.Data;
using FarPoint.Excel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The MaxDiff counts report: for each item, the (weighted) number of times it was shown in
    /// the included sets and the shares of those times it was chosen best and, when worst answers
    /// are included, worst. Respondents, sets and weights come from the analysis settings.
    /// </summary>
    public class CMaxDiffCounts : CMaxDiffAnalysis
    {
        /// <summary>
        /// Every number in the report, counts and shares alike, is shown with three decimals.
        /// </summary>
        private const int m_lNumDecimalPlaces = 3;

        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            Initialize(oExercise, oExerciseAna, oAnalysisDlg, EAnalysisSettings.Enum.MAXDIFF_COUNTS);
            string strName = oExercise.Name + "_counts";
            string strPath = CAnalyzer.CreatePathFolders(oExercise.Name, "_counts", oAnalysisDlg, strName + "_report.xlsx", strName + "_report.xls");

            CPredefinedList oPList;
            IList oList = GetList(out oPList);
            CMaxDiffDesignFile oDesignFile = GetDesignFile(m_oExercise.DesignParams.DesignId);
            RespondentsDataView oData = GetDataTable(EAnalysisSettings.Enum.MAXDIFF_COUNTS, m_oExercise.Name, oList);
            PrepDbAnchoredScalingDirectLogic();

            // Best answers are always counted; worst answers are counted only when the included
            // responses are Both, and that flag also decides whether the report has 4 or 6
            // columns.
            var oSettings = new CMaxDiffSettings(m_oExercise.DesignParams.NumItemsPerSet)
            {
                IncludeBest = true,
                IncludeWorst = GetIncludedResponses() == MaxDiffIncludedResponses.Both
            };
            oAnalysisDlg.ShowStatus = true;
            var lstRespondents = GetRespondents(EAnalysisSettings.Enum.MAXDIFF_COUNTS, oList, "Counting Respondent ", oDesignFile,
                oDesignFile.DesignerVersion.ToString(CultureInfo.InvariantCulture), oDesignFile.DesignId.ToString(CultureInfo.InvariantCulture),
                m_oExercise.Name, oData, new StringCollection(), oSettings);
            oAnalysisDlg.ShowStatus = false;
            // With nothing included, a message is shown and no report is built or saved.
            if (oSettings.TotalResps == 0)
            {
                MessageBox.Show("No respondents or sets were included.  Please check your Counts settings and/or data file.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // These arrays are indexed by item number, 0 to m_iNumItems - 1. Every appearance or
            // choice adds the respondent's weight. For example, a respondent with weight 1.5 who
            // saw item 3 in two sets and chose it best once adds 3.0 to adShown[3] and 1.5 to
            // adBest[3], for a best share of 0.5.
            double[] adShown = new double[m_iNumItems], adBest = new double[m_iNumItems], adWorst = new double[m_iNumItems];
            foreach (Respondent oRespondent in lstRespondents)
            {
                foreach (Task oTask in oRespondent.Tasks)
                {
                    foreach (int iItem in oTask.Items)
                    {
                        adShown[iItem] += oRespondent.Weight;
                    }
                    // A negative Best or Worst adds nothing, so such a task still counts toward
                    // Times Shown but toward no choice.
                    if (oTask.Best >= 0)
                    {
                        adBest[oTask.Best] += oRespondent.Weight;
                    }
                    if (oTask.Worst >= 0)
                    {
                        adWorst[oTask.Worst] += oRespondent.Weight;
                    }
                }
            }

            using (var oResultsDlg = new dlgAnalysisResults { Text = "MaxDiff Counts Report", HelpContextId = "HID_WEB_MaxDiff_Counting", OutputFolder = strPath })
            {
                var fpResults = new CFarPointSpread { Spread = oResultsDlg.fpGrid };
                fpResults.SheetName = "Counts";
                fpResults.SetHeader(1, 1, "MaxDiff Counts Analysis: " + m_oExercise.Name);
                fpResults.SetText(2, 1, string.IsNullOrEmpty(m_oExerciseAna.WeightField) ? "Respondents not weighted" : "Respondents weighted by " + m_oExerciseAna.WeightField);
                fpResults.SetText(3, 1, m_oExerciseAna.RespFilter.Count == 0 ? "All respondents included" : "Respondent filters: " + string.Join(", ", m_oExerciseAna.RespFilter));
                string[] astrHeaders = { "Item", "Times Shown", "Times Best", "Best Share", "Times Worst", "Worst Share" };
                // Only the first four headers are written when worst answers are left out.
                for (int iCol = 0; iCol < (oSettings.IncludeWorst ? 6 : 4); iCol++)
                {
                    fpResults.SetBanner(5, iCol + 1, astrHeaders[iCol]);
                }
                for (int iItem = 0; iItem < m_iNumItems; iItem++)
                {
                    // Rows 1 to 3 hold the title, weighting and filter lines, and row 5 the
                    // banner, so item i goes on row 6 + i, labelled from the predefined list in
                    // the same order.
                    int iRow = 6 + iItem;
                    fpResults.SetText(iRow, 1, oPList[iItem].Label);
                    fpResults.SetDouble(iRow, 2, adShown[iItem], m_lNumDecimalPlaces);
                    fpResults.SetDouble(iRow, 3, adBest[iItem], m_lNumDecimalPlaces);
                    // The share is the weighted best count over the weighted times shown, so equal
                    // weights give the plain fraction of showings in which the item won.
                    fpResults.SetDouble(iRow, 4, adBest[iItem] / adShown[iItem], m_lNumDecimalPlaces);
                    if (oSettings.IncludeWorst)
                    {
                        fpResults.SetDouble(iRow, 5, adWorst[iItem], m_lNumDecimalPlaces);
                        fpResults.SetDouble(iRow, 6, adWorst[iItem] / adShown[iItem], m_lNumDecimalPlaces);
                    }
                }
                CMaxDiffScoresHB.PaintDataSummary(fpResults, oSettings);
                fpResults.SetColWidth(1, 200.0);

                // Both files are written before the dialog opens, so the report is on disk however
                // the dialog is closed.
                oResultsDlg.fpGrid.SaveExcel(Path.Combine(strPath, strName + "_report.xlsx"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas | ExcelSaveFlags.UseOOXMLFormat);
                oResultsDlg.fpGrid.SaveExcel(Path.Combine(strPath, strName + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);
                oResultsDlg.ShowDialog(oAnalysisDlg);
            }
        }

        /// <summary>
        /// Disposes the analysis dialog only if one has been set.
        /// </summary>
        public override void Dispose()
        {
            m_oAnalysisDlg?.Dispose();
        }
    }
}
