using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CoLegacyFileLib;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Writes the input of the ACA engines (OLS and HB) from the respondents' ACA answers: the
    /// build file, an ACA data file with each respondent's priors (level ratings or a priori
    /// order, and importances), pairs and calibration concepts. It also keeps each respondent's
    /// calibration answers and concepts for the utility calibration, and a report of the build
    /// that the analysis shows before estimating.
    /// </summary>
    public class CAcaBuild
    {
        private CAcaExercise m_oExercise;
        private StringBuilder m_oReport;

        public CAcaBuild()
        {
            BuildFile = "";
            BuildReport = "";
            CalibAnswers = new Hashtable();
            CalibDesigns = new Hashtable();
        }

        /// <summary>The build file written by Build.</summary>
        public string BuildFile { get; private set; }

        /// <summary>The report of the last build.</summary>
        public string BuildReport { get; private set; }

        /// <summary>The calibration ratings of each respondent (CLongArray), keyed by respondent number.</summary>
        public Hashtable CalibAnswers { get; private set; }

        /// <summary>
        /// The calibration concepts of each respondent (CLongArray), keyed by respondent number:
        /// the concepts back to back, each as the 0-based indices of its levels among all levels.
        /// </summary>
        public Hashtable CalibDesigns { get; private set; }

        /// <summary>
        /// Writes the build file of the exercise's respondents, chosen by the analysis settings'
        /// filter and numbered as they say.
        /// </summary>
        public void Build(EAnalysisSettings.Enum enumType, CAcaExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg, CAnalyzer oAnalyzer)
        {
            m_oExercise = oExercise;
            var oAna = (CAcaExerciseAna)oExerciseAna;
            m_oReport = new StringBuilder();
            CalibAnswers.Clear();
            CalibDesigns.Clear();

            oAnalysisDlg.Status = "Retrieving respondent data from database";
            RespondentsDataView oData = CAnalyzer.GetDataTable(oAnalysisDlg, oAna.RespNumbering, oAna.RespNumVar, new string[0], new string[0], oAna.RespFilter);

            BuildFile = Path.Combine(Path.GetTempPath(), oExercise.Name + "_" + EAnalysisSettings.EnumToString(enumType) + ".acd");
            CAttributeManager oAtts = oExercise.AttManager;
            int[] alLevCounts = new int[oAtts.Count];
            for (int i = 0; i < oAtts.Count; i++)
            {
                alLevCounts[i] = oAtts[i].LevelCount;
            }

            int lNumBuilt = 0;
            int lNumCalibrated = 0;
            var oFile = new CoAcdFileClass();
            oAnalysisDlg.ShowStatus = true;
            try
            {
                oFile.CreateNew(BuildFile, ENUM_LEGACY_FILE_ENCODING.ENUM_LEGACY_FILE_ENCODING_ASCII, ENUM_LEGACY_FILE_LINEFEED.ENUM_LEGACY_FILE_LINEFEED_WINDOWS);
                oFile.SetAttributeInfo(oAtts.Count, ref alLevCounts);
                foreach (RespondentRecord oRec in oData)
                {
                    oAnalysisDlg.Status = "Preparing respondent data... " + (lNumBuilt + 1);
                    if (!HasImportances(oRec))
                    {
                        continue;
                    }
                    int lRespNum = (int)oRec.RespondentNumberingValueInt64;
                    List<string> oPairs = GetAnsweredColumns(oRec, EQuestionType.Enum.ACA_PAIR);
                    List<string> oCalibs = GetAnsweredColumns(oRec, EQuestionType.Enum.ACA_CALIBRATION);
                    oFile.PrepRespondent(lRespNum, oPairs.Count, oAtts.Count, oCalibs.Count, 0, 0, 0, 0);
                    PrepPriors(oFile, oRec);
                    foreach (string strCol in oPairs)
                    {
                        PrepPair(oFile, oRec.GetString(strCol));
                    }
                    var oAnswers = new CLongArray();
                    var oDesign = new CLongArray();
                    foreach (string strCol in oCalibs)
                    {
                        PrepCalibration(oFile, oRec.GetString(strCol), oAnswers, oDesign);
                    }
                    CalibAnswers[lRespNum] = oAnswers;
                    CalibDesigns[lRespNum] = oDesign;
                    if (oAnswers.Count >= 2)
                    {
                        lNumCalibrated++;
                    }
                    double[] adMeans = new double[oAtts.LevelCount];
                    double[] adStdDevs = new double[oAtts.LevelCount];
                    double[] adWeights = new double[oAtts.LevelCount];
                    oFile.PrepUtilities(ref adMeans, ref adStdDevs, ref adWeights);
                    oFile.AddRespondent();
                    lNumBuilt++;
                }
            }
            finally
            {
                oFile.Close();
                oAnalysisDlg.ShowStatus = false;
            }

            if (lNumBuilt == 0)
            {
                throw new Exception("No respondent of the exercise " + oExercise.Name + " has complete ACA data.");
            }
            BuildReport = "Exercise: " + oExercise.Name + "\r\n"
                + "Attributes: " + oAtts.Count + ", levels: " + oAtts.LevelCount + "\r\n"
                + "Respondents included: " + lNumBuilt + "\r\n"
                + "Respondents with calibration concepts: " + lNumCalibrated + "\r\n"
                + m_oReport;
        }

        /// <summary>
        /// A respondent is built only with an importance answer for every attribute.
        /// </summary>
        private bool HasImportances(RespondentRecord oRec)
        {
            string strPrefix = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE);
            for (int i = 1; i <= m_oExercise.AttManager.Count; i++)
            {
                if (!oRec.Schema.Columns.Contains(strPrefix + i) || oRec.IsEmpty(strPrefix + i))
                {
                    m_oReport.Append("\r\nRespondent '" + oRec.RespondentNumberingValueString + "' was not included in the build because of incomplete importances.");
                    return false;
                }
            }
            return true;
        }

        private List<string> GetAnsweredColumns(RespondentRecord oRec, EQuestionType.Enum enumType)
        {
            var oColumns = new List<string>();
            string strPrefix = m_oExercise.GetAcaQTypePrefix(enumType);
            int lCount = m_oExercise.GetNumACAQuestions(enumType, null);
            for (int i = 1; i <= lCount; i++)
            {
                if (oRec.Schema.Columns.Contains(strPrefix + i) && oRec.NotEmpty(strPrefix + i))
                {
                    oColumns.Add(strPrefix + i);
                }
            }
            return oColumns;
        }

        /// <summary>
        /// The level ratings of an attribute without a priori order (equal ratings when one is
        /// missing), or its a priori order, and its importance answer "weight,min,max".
        /// </summary>
        private void PrepPriors(CoAcdFile oFile, RespondentRecord oRec)
        {
            string strRatingPrefix = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING);
            string strImportancePrefix = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE);
            for (int a = 0; a < m_oExercise.AttManager.Count; a++)
            {
                CAttribute oAtt = m_oExercise.AttManager[a];
                int[] alRanks = new int[oAtt.LevelCount];
                for (int l = 0; l < oAtt.LevelCount; l++)
                {
                    string strCol = strRatingPrefix + (a + 1) + "_" + (l + 1);
                    switch (oAtt.APrioriRanking)
                    {
                        case EAprioriRanking.Enum.BEST_TO_WORST:
                            alRanks[l] = oAtt.LevelCount - l;
                            break;
                        case EAprioriRanking.Enum.WORST_TO_BEST:
                            alRanks[l] = l + 1;
                            break;
                        default:
                            alRanks[l] = oRec.Schema.Columns.Contains(strCol) && oRec.NotEmpty(strCol) ? Convert.ToInt32(oRec[strCol]) : 0;
                            break;
                    }
                }
                if (Array.IndexOf(alRanks, 0) >= 0)
                {
                    m_oReport.Append("\r\nRespondent '" + oRec.RespondentNumberingValueString + "' is missing ratings of attribute " + (a + 1) + ".  The ratings are set to equal.");
                    for (int l = 0; l < alRanks.Length; l++)
                    {
                        alRanks[l] = 1;
                    }
                }

                string[] astrImportance = oRec.GetString(strImportancePrefix + (a + 1)).Split(',');
                double dImportance = !m_oExercise.UseDefaultImportances
                                     && (m_oExercise.ImportancesSource == EAcaImportancesSource.Enum.EQUAL || m_oExercise.ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS)
                    ? 3.5
                    : GlobalMethods.StringToDouble(astrImportance[0], false);
                oFile.PrepPrior(a, ref alRanks, Convert.ToInt32(astrImportance[1]) - 1, Convert.ToInt32(astrImportance[2]) - 1, dImportance);
            }
        }

        /// <summary>
        /// A pair answer is "preference,level,level,...": negative level numbers are the left
        /// concept's levels, positive ones the right concept's.
        /// </summary>
        private void PrepPair(CoAcdFile oFile, string strAnswer)
        {
            string[] astrFields = strAnswer.Split(',');
            var oLeft = new List<int>();
            var oRight = new List<int>();
            for (int i = 1; i < astrFields.Length; i++)
            {
                int lLevNum = Convert.ToInt32(astrFields[i]);
                int lAtt = 0;
                int lLev = 0;
                m_oExercise.AttManager.GetAttLevFromLevNum(Math.Abs(lLevNum), ref lAtt, ref lLev);
                List<int> oSide = lLevNum < 0 ? oLeft : oRight;
                oSide.Add(lAtt);
                oSide.Add(lLev);
            }
            int[] alLeft = oLeft.ToArray();
            int[] alRight = oRight.ToArray();
            oFile.PrepPair(ref alLeft, ref alRight, GlobalMethods.StringToDouble(astrFields[0], false));
        }

        /// <summary>
        /// A calibration answer is "rating,level,level,...": the rating on the calibration scale
        /// (written rescaled to 0 to 100) and the concept's level numbers (1-based among all
        /// levels).
        /// </summary>
        private void PrepCalibration(CoAcdFile oFile, string strAnswer, CLongArray oAnswers, CLongArray oDesign)
        {
            string[] astrFields = strAnswer.Split(',');
            double dMin = m_oExercise.ACACalTemplate.CalAnchorMin;
            double dMax = m_oExercise.ACACalTemplate.CalAnchorMax;
            double dRating = GlobalMethods.StringToDouble(astrFields[0], false);
            var oLevels = new List<int>();
            for (int i = 1; i < astrFields.Length; i++)
            {
                int lLevNum = Convert.ToInt32(astrFields[i]);
                int lAtt = 0;
                int lLev = 0;
                m_oExercise.AttManager.GetAttLevFromLevNum(lLevNum, ref lAtt, ref lLev);
                oLevels.Add(lAtt);
                oLevels.Add(lLev);
                oDesign.Add(lLevNum - 1);
            }
            oAnswers.Add(Convert.ToInt32(dRating));
            int[] alLevels = oLevels.ToArray();
            oFile.PrepCalibration(ref alLevels, 0, 0, Math.Floor((dRating - dMin) / (dMax - dMin) * 100 + 0.5));
        }
    }
}
