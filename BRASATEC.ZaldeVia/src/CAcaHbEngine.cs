/*
 * The ACA HB engine is unlocked in the constructor. The caller then sets Exercise, HbuFile and
 * FarPointSpread before calling Estimate. Estimate runs the engine on the build file and builds an
 * attribute table with one row per level. It then walks the engine's respondents once, filling the
 * individual sheet, writing each respondent to the utility file and feeding the summary converter.
 * Finally it writes the converter's averages to the summary sheet. The spread is filled from sheet
 * 1 back to sheet 0, and the level order of the attribute manager fixes the columns, the file
 * entries and the summary rows alike.
 */
using System;
using System.Collections;
using BRASATEC.Analysis;
using BRASATEC.Application.Licensing;
using BRASATEC.Data.Conjoint;
using CoACAHBEngineLib;
using CoLegacyFileLib;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Runs the licensed ACA HB engine on a build file (CAcaBuild) and shows its results: a
    /// summary sheet with the average utilities and an individual utilities sheet, and writes the
    /// utilities to HbuFile. The engine has to be unlocked first; the constructor throws when it
    /// cannot be.
    /// </summary>
    public class CAcaHbEngine
    {
        /// <summary>
        /// Decimal places of every utility and RLH value put on the sheets.
        /// </summary>
        private const int m_lNumDecimalPlaces = 5;
        /// <summary>
        /// Respondent, RLH and Calibrated come before the level columns.
        /// </summary>
        private const int m_lNumHeaderColsUtilSheet = 3;

        private ACAHBEngine m_oEngine;
        /// <summary>
        /// Set through the Exercise property, which casts to CAcaExercise, so any other exercise
        /// type throws InvalidCastException there.
        /// </summary>
        private CAcaExercise m_oExercise;

        /// <summary>
        /// Unlock handshake: a client A key is generated, the engine checks it, the returned key is
        /// verified and a B key is sent. Any failed step throws.
        /// </summary>
        public CAcaHbEngine()
        {
            int[] aKey = null;
            // The client A key comes from the unlock module, is checked by the engine through
            // UnlockA and is then verified back. Only after both steps succeed does the B key go
            // out.
            var oUnlockModule = new UnlockModule();
            oUnlockModule.SetPrimes(new int[3, 4]);
            oUnlockModule.GenerateClientUnlockAKey(ref aKey);

            m_oEngine = new ACAHBEngine();
            var oCoUnlk = (WellaDex.CoBRASATECUnlockModule)m_oEngine;
            if (!oCoUnlk.UnlockA(ref aKey) || !oUnlockModule.VerifyServerUnlockAKey(aKey))
            {
                throw new Exception("The ACA HB Engine could not be unlocked.");
            }
            oUnlockModule.GenerateClientUnlockBKey(ref aKey);
            if (!oCoUnlk.UnlockB(ref aKey))
            {
                throw new Exception("The ACA HB Engine could not be unlocked.");
            }
            // HbuFile starts empty, so the caller must set it before Estimate creates the utility
            // file.
            HbuFile = "";
        }

        /// <summary>
        /// The setter-only properties are written by the caller and read only inside Estimate.
        /// </summary>
        public Hashtable CalibAnswers { private get; set; }
        public Hashtable CalibDesigns { private get; set; }
        public IExercise Exercise { set { m_oExercise = (CAcaExercise)value; } }
        public IExerciseAna ExerciseAna { private get; set; }
        public CFarPointSpread FarPointSpread { private get; set; }
        public string HbuFile { private get; set; }

        /// <summary>
        /// Estimates the utilities, the engine showing its progress over the window hWnd, then
        /// paints and saves them. Returns true when estimation finished.
        /// </summary>
        public bool Estimate(string strBuildFile, int hWnd)
        {
            m_oEngine.Estimate(strBuildFile, hWnd);

            CAttributeManager oAttMgr = m_oExercise.AttManager;
            int lNumRespondents = m_oEngine.GetNumRespondents();
            var oAttInfo = new AttributeTable();
            for (int a = 0; a < oAttMgr.Count; a++)
            {
                // Every attribute goes into the summary table effects-coded and unranked, whatever
                // its coding elsewhere.
                oAttInfo.AddAttribute(new BRASATEC.Data.Conjoint.Attribute(oAttMgr[a].Label, AttributeCodingMethod.EffectsCode, AttributeRankOrder.NotRanked));
                for (int l = 0; l < oAttMgr[a].LevelCount; l++)
                {
                    // The level's index is its value in the summary table.
                    oAttInfo.AddAttributeLevel(a, oAttMgr[a].GetLevel(l).Label, l);
                }
            }
            UtilityConvert oSummary = UtilityConvert.Create(oAttInfo, false);

            FarPointSpread.SheetCount = 2;
            FarPointSpread.Sheet = 1;
            FarPointSpread.SheetName = "Individual Utilities";
            // One header row plus one row per respondent. Three attributes with 3, 4 and 2 levels
            // give 9 level columns, so MaxCols is 3 + 9 = 12.
            FarPointSpread.MaxRows = 1 + lNumRespondents;
            FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + oAttMgr.LevelCount;
            FarPointSpread.SetHeader(0, 0, "Respondent");
            FarPointSpread.SetHeader(0, 1, "RLH");
            FarPointSpread.SetHeader(0, 2, "Calibrated");
            int lCol = m_lNumHeaderColsUtilSheet;
            for (int a = 0; a < oAttMgr.Count; a++)
            {
                for (int l = 0; l < oAttMgr[a].LevelCount; l++)
                {
                    FarPointSpread.SetHeader(0, lCol++, oAttMgr[a].Label + " - " + oAttMgr[a].GetLevel(l).Label);
                }
            }

            var oUtlFile = new CoUtilityFile();
            // The file is opened before the loop and closed in the finally, so it is closed even
            // when painting or writing throws.
            oUtlFile.CreateNew(HbuFile, ENUM_LEGACY_FILE_ENCODING.eLEGACY_FILE_ENCODING_UNICODE, ENUM_LEGACY_FILE_LINEFEED.eLEGACY_FILE_LINEFEED_DOS);
            try
            {
                int lRespNum = 0;
                double dRlh = 0;
                double[] adUtilities = null;
                int lRow = 1;
                // Reset comes before the loop, which reads respondents through GetNextRespondent
                // until it returns false.
                m_oEngine.Reset();
                while (m_oEngine.GetNextRespondent(ref lRespNum, ref dRlh, ref adUtilities))
                {
                    // A respondent counts as calibrated when he rated at least two calibration concepts.
                    bool bCalibrated = CalibAnswers != null && CalibAnswers.ContainsKey(lRespNum) && ((CLongArray)CalibAnswers[lRespNum]).Count >= 2;
                    FarPointSpread.SetText(lRow, 0, lRespNum.ToString());
                    FarPointSpread.SetDouble(lRow, 1, dRlh, m_lNumDecimalPlaces);
                    FarPointSpread.SetText(lRow, 2, bCalibrated ? "Yes" : "No");
                    for (int i = 0; i < adUtilities.Length; i++)
                    {
                        // Utility i goes to column 3 + i, in the same attribute-then-level order
                        // as the headers.
                        FarPointSpread.SetDouble(lRow, m_lNumHeaderColsUtilSheet + i, adUtilities[i], m_lNumDecimalPlaces);
                    }
                    double[] adUtils = null;
                    oUtlFile.AddRespondent(lRespNum, bCalibrated, dRlh, 0, ref adUtils, ref adUtilities);
                    // Each respondent's utilities are added to the summary converter as one case
                    // for the averages below.
                    oSummary.AddCase(adUtilities);
                    lRow++;
                }
            }
            finally
            {
                oUtlFile.Close();
            }

            double[] adMeans;
            double[] adStdDevs;
            // The averages use zero-centered differences, matching the sheet's header text.
            oSummary.GetAverageUtilities(UtilityConversionType.PrefVar_Diff_ZeroCenter, out adMeans, out adStdDevs);
            FarPointSpread.Sheet = 0;
            FarPointSpread.SheetName = "Summary";
            // Rows 0 to 2 hold the title, the respondent count and the column headers, and level
            // rows start at row 3. With 9 levels MaxRows is 12.
            FarPointSpread.MaxRows = 3 + oAttMgr.LevelCount;
            FarPointSpread.MaxCols = 3;
            FarPointSpread.SetHeader(0, 0, "ACA/HB Summary Results");
            FarPointSpread.SetHeader(1, 0, "Number of Respondents");
            FarPointSpread.SetText(1, 1, lNumRespondents.ToString());
            FarPointSpread.SetHeader(2, 0, "Average Utilities (Zero-Centered Diffs)");
            FarPointSpread.SetHeader(2, 1, "Average Utilities");
            FarPointSpread.SetHeader(2, 2, "Standard Deviation");
            int lIndex = 0;
            for (int a = 0; a < oAttMgr.Count; a++)
            {
                // lIndex runs across all attributes, so it indexes adMeans and adStdDevs in the
                // order the levels were added to oAttInfo.
                for (int l = 0; l < oAttMgr[a].LevelCount; l++, lIndex++)
                {
                    FarPointSpread.SetText(3 + lIndex, 0, oAttMgr[a].Label + " - " + oAttMgr[a].GetLevel(l).Label);
                    FarPointSpread.SetDouble(3 + lIndex, 1, adMeans[lIndex], m_lNumDecimalPlaces);
                    FarPointSpread.SetDouble(3 + lIndex, 2, adStdDevs[lIndex], m_lNumDecimalPlaces);
                }
            }
            return true;
        }
    }
}
