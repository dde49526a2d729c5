/*
 * Estimates individual ACA utilities by ordinary least squares through a licensed COM engine,
 * calibrates each respondent's utilities, and writes the results to a spreadsheet, a utility file
 * and an ACA file. The caller sets Exercise, ExerciseAna, the calibration tables, FarPointSpread
 * and the output paths, then calls Estimate. Estimate runs the COM estimation under a progress
 * dialog, prepares the sheet, the utility file and a summary accumulator, and then handles each
 * respondent in turn: calibrate, paint a row, save, and add to the summary. After the last
 * respondent it writes the summary sheet and closes the files.
 */
using System;
using System.Collections;
using BRASATEC.Analysis;
using BRASATEC.Application.Licensing;
using WellaDex;
using CoACAOLSLib;
using CoCBCDesign2Lib;
using CoLegacyFileLib;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Engine wrapper for the COM ACA OLS estimator; it implements IComProgressUser so a progress
    /// dialog can drive the long estimation step through Start.
    /// </summary>
    public class CAcaOlsEngine: IComProgressUser
    {
        /// <summary>
        /// Build file passed to the COM estimator; Estimate sets it before the progress dialog
        /// runs, and Start reads it.
        /// </summary>
        private string m_strBuildFile = "";
        /// <summary>
        /// Sheet indices used by the spreadsheet wrapper: the summary sheet comes first and the
        /// per-respondent sheet second.
        /// </summary>
        const int m_lSummarySheet = 0;
        const int m_lUtilSheet = 1;
        const int m_lSheetCount = 2;
        const int m_lNumHeaderRowsUtilSheet = 1; // Individual Utilities Sheet header rows
        const int m_lNumHeaderColsUtilSheet = 4; // Individual Utilities Sheet header columns
        const int m_lNumHeaderColsFrozenUtilSheet = 2; // Individual Utilities Sheet frozen header columns
        const int m_lNumColsSummarySheet = 3; // Summary sheet columns
        const int m_lNumDecimalPlaces = 5; 
        /// <summary>
        /// Base row count for the summary sheet; EndPaint adds one row per level and one per
        /// attribute to it.
        /// </summary>
        const int m_lNumFixedRowsSummarySheet = 8;
        const int m_lFabricatedUtilRSq = -1; // Fit value for utils computed from extreme points.
        /// <summary>
        /// Current row on the Individual Utilities sheet. Estimate resets it to 1, the header row,
        /// and PaintResults advances it before each write, so the first respondent lands on row 2.
        /// </summary>
        int m_lRowUtilSheet;

        CAttributeManager m_oAttMgr;
        ACAOLS m_oCoAcaOlsEngine;
        CoUtilityFile m_oCoUtlFile;
        UtilityConvert m_oUtilSummary;


        CAcaExercise m_oExercise;
        CAcaExerciseAna m_oExerciseAna;


        /// <summary>
        /// Runs the COM estimation on m_strBuildFile and reports progress to the given window; the
        /// window is cast to the COM library's own progress interface.
        /// </summary>
        public void Start(CoCBCDesign2Lib.IProgressWindow oProgress)
        {
            m_oCoAcaOlsEngine.Estimate(m_strBuildFile, (CoACAOLSLib.IProgressWindow)oProgress);
        }

        /// <summary>
        /// Starts with empty paths and null tables, then unlocks the COM engine in two stages: key
        /// A is produced locally, unlocked by the engine and checked by the local module, then key
        /// B is produced and unlocked. If any stage fails, the constructor throws and no usable
        /// engine is returned.
        /// </summary>
        public CAcaOlsEngine()
        {
            AcaFile = "";
            CalibAnswers = null;
            CalibDesigns = null;
            FarPointSpread = null;
            UtlFile = "";
            int[] aKey = null;
            int[,] lPrimes = new int[3, 4];

            lPrimes[0, 0] = 0;
            lPrimes[0, 1] = 0;
            lPrimes[0, 2] = 0;
            lPrimes[0, 3] = 0;
            lPrimes[1, 0] = 0;
            lPrimes[1, 1] = 0;
            lPrimes[1, 2] = 0;
            lPrimes[1, 3] = 0;
            lPrimes[2, 0] = 0;
            lPrimes[2, 1] = 0;
            lPrimes[2, 2] = 0;
            lPrimes[2, 3] = 0;

            UnlockModule udtUnlockModule = new UnlockModule();
            udtUnlockModule.SetPrimes(lPrimes);
            udtUnlockModule.GenerateClientUnlockAKey(ref aKey);

            m_oCoAcaOlsEngine = new CoACAOLSLib.ACAOLS();
            // The unlock interface is a second interface on the same COM object, reached by
            // casting the engine.
            WellaDex.CoBRASATECUnlockModule oCoUnlk = (WellaDex.CoBRASATECUnlockModule)m_oCoAcaOlsEngine;
            if (oCoUnlk.UnlockA(ref aKey))
            {
                if (udtUnlockModule.VerifyServerUnlockAKey(aKey))
	            {
		            udtUnlockModule.GenerateClientUnlockBKey(ref aKey);
                    if (!oCoUnlk.UnlockB(ref aKey))
                    {
                        throw new Exception("The ACA OLS Engine could not be unlocked.");
                    }
	            }
                else
                {
                    throw new Exception("The ACA OLS Engine could not be unlocked.");
                }
                
            }
            else
            {
                throw new Exception("The ACA OLS Engine could not be unlocked.");
            }
        }
        ~CAcaOlsEngine()
        {
            m_oCoAcaOlsEngine = null;
            
        }
        /// <summary>
        /// Path of the ACA file that EndSave writes from the attribute manager.
        /// </summary>
        public string AcaFile { private get; set; }
        /// <summary>
        /// Keyed by respondent number; each value is a CLongArray of calibration answers. HasCalibs
        /// and the calibration getters cast the entry directly.
        /// </summary>
        public Hashtable CalibAnswers { private get; set; }
        /// <summary>
        /// Keyed by respondent number; each value is a CLongArray of level indices, laid out
        /// concept by concept, with the same number of entries for every calibration concept.
        /// </summary>
        public Hashtable CalibDesigns { private get; set; }
        /// <summary>
        /// The setter casts to CAcaExercise, so an IExercise of any other type throws
        /// InvalidCastException.
        /// </summary>
        public IExercise Exercise { set { m_oExercise = (CAcaExercise)value; } }
        public IExerciseAna ExerciseAna { set { m_oExerciseAna = (CAcaExerciseAna)value; } }
        public CFarPointSpread FarPointSpread { private get; set; }
        public string UtlFile { private get; set; }
        /// <summary>
        /// Returns false without touching any output when the progress dialog reports cancel or
        /// error, and true once every respondent has been painted, saved and summarised. The steps
        /// inside the loop depend on order: calibration changes adUtilities and dRSq in place
        /// before they are painted and saved, and the summary adds the calibrated utilities.
        /// </summary>
        public bool Estimate(string strBuildFile)
        {
            bool bFabricatedCalibs = false;
            int lRespNum = 0;
            double dRSq = 0.0;
            double[] adUtilities = null;

            m_strBuildFile = strBuildFile;

            using (dlgComProgress dlgProg = new dlgComProgress()) 
            {
                dlgProg.User = this;
                dlgProg.ShowDialog();
                if (dlgProg.CancelClicked || dlgProg.Error)
                {
                    return false;
                }
            }

            
            // The attribute manager has to be cached before the Prep methods run, because all of
            // them read m_oAttMgr.
            m_oAttMgr = m_oExercise.AttManager;
            int lNumAtts = m_oAttMgr.Count;
            IACAOLSUtilities oCoAcaOlsUtilities = (IACAOLSUtilities)m_oCoAcaOlsEngine;
            PrepPaint(oCoAcaOlsUtilities.GetNumRespondents());
            PrepSave();
            PrepSummary();
            m_lRowUtilSheet = 1;
            // Reset puts the engine's respondent cursor back at the start; GetNextRespondent then
            // fills the three ref values for each respondent and returns false once none remain.
            oCoAcaOlsUtilities.Reset();
            while (oCoAcaOlsUtilities.GetNextRespondent(ref lRespNum, ref dRSq, ref adUtilities)) 
            {
                CalibrateUtilities(lNumAtts, lRespNum, ref dRSq, ref adUtilities, ref bFabricatedCalibs);
                PaintResults(lRespNum, dRSq, adUtilities, bFabricatedCalibs);
                SaveRespondent(lRespNum, dRSq, ref adUtilities, bFabricatedCalibs);
                AddToSummary(ref adUtilities);
            }
            EndPaint(oCoAcaOlsUtilities.GetNumRespondents());
            EndSave();
            
            return true;
        }
        private void AddToSummary(ref double[] adUtilities)
        {
            m_oUtilSummary.AddCase(adUtilities);
        }
        /// <summary>
        /// Gets real calibration pairs when the respondent has them, or synthetic extreme-point
        /// pairs otherwise, and rescales adUtilities in place. dRSq is overwritten with the square
        /// of the returned fit value, so the engine's own R-squared is discarded.
        /// </summary>
        private void CalibrateUtilities(int lNumAtts, int lRespNum, ref double dRSq, ref double[] adUtilities, ref bool bFabricatedCalibs)
        {
            double dRMSE = 0.0;
            double[] adCalibConceptUtils = null;
            double[] adCalibConceptAnswers = null;

            // get calib information or fabricate it from the utilities
            if (HasCalibs(lRespNum))
            {
                GetCalibs(lRespNum, adUtilities, ref adCalibConceptUtils, ref adCalibConceptAnswers);
                bFabricatedCalibs = false;
            }
            else
            {
                FabricateCalibs(adUtilities, ref adCalibConceptUtils, ref adCalibConceptAnswers);
                bFabricatedCalibs = true;
            }
            // Calibrate the individual utilities based on those values
            UtilityCalibrate.CalibrateUtilities(adCalibConceptUtils, adCalibConceptAnswers, lNumAtts, ref adUtilities, ref dRMSE);

            // The value is clamped before squaring so that a negative fit becomes 0 rather than a
            // positive square; for example -0.3 gives 0, while 0.3 gives 0.09.
            if (dRMSE < 0)
            {
                dRMSE = 0;
            }
            dRSq = dRMSE * dRMSE;
        }
        private void GetCalibs(int lRespNum, double[] adUtilities, ref double[] adCalibConceptUtils, ref double[] adCalibConceptAnswers)
        {
            adCalibConceptUtils = GetCalibConceptUtils(lRespNum, adUtilities);
            adCalibConceptAnswers = GetCalibConceptAnswers(lRespNum);
        }
        /// <summary>
        /// Scales each raw answer linearly onto 0..1 using the exercise's calibration anchors. For
        /// example, with anchors 0 and 100, an answer of 75 becomes 0.75. Values outside the
        /// anchors fall outside 0..1.
        /// </summary>
        private double[] GetCalibConceptAnswers(int lRespNum)
        {
            // create the concept answers array 
            CLongArray pArAns = (CLongArray)CalibAnswers[lRespNum];
            int lNumCalibs = pArAns.Count;

            double[] adCalibConceptAnswers = new double[lNumCalibs];
            for (int i = 0; i < lNumCalibs; i++)
            {
                adCalibConceptAnswers[i] = ((double)pArAns[i] - m_oExercise.ACACalTemplate.CalAnchorMin) / (m_oExercise.ACACalTemplate.CalAnchorMax - m_oExercise.ACACalTemplate.CalAnchorMin);
            }
            return adCalibConceptAnswers;
        }
        /// <summary>
        /// Each calibration concept owns a contiguous block of lNumTasks design entries, and every
        /// entry is an index into adUtilities. The concept's utility is the sum over its block. For
        /// example, with 2 answers and 8 design entries, concept 1 sums adUtilities at the indices
        /// stored in pArDsgn[4] through pArDsgn[7].
        /// </summary>
        private double[] GetCalibConceptUtils(int lRespNum, double[] adUtilities)
        {
            // create the concept utils array 
            // utils for each concept must be summed across all attributes

            CLongArray pArAns = (CLongArray)CalibAnswers[lRespNum];
            CLongArray pArDsgn = (CLongArray)CalibDesigns[lRespNum];

            int lNumCalibs = pArAns.Count;
            // This is integer division, so any design entries left over after dividing evenly
            // among the concepts are ignored.
            int lNumTasks = System.Convert.ToInt32(pArDsgn.Count / lNumCalibs);

            double[] adCalibConceptUtils = new double[lNumCalibs];
            for (int j = 0; j < lNumCalibs; j++)
            {
                double d = 0.0;

                for (int i = 0; i < lNumTasks; i++)
                {
                    long k = pArDsgn[j * lNumTasks + i];
                    d = d + adUtilities[k];
    }
                adCalibConceptUtils[j] = d;
            }
            return adCalibConceptUtils;
        }
        /// <summary>
        /// Fills the Summary sheet from the accumulator: a title, the respondent count, the average
        /// zero-centred utilities with their standard deviations for each level, and then the
        /// average importances for each attribute. Rows advance by one per item, with an extra step
        /// for every blank spacer row.
        /// </summary>
        private void EndPaint(int lNumRespondents)
        {
            CAttribute pAtt;
            double[] adUtilities = null;
            double[] adStdDevs = null;
            double[] adImportances = null;
            double[] adStd = null;

            m_oUtilSummary.GetAverageUtilities(UtilityConversionType.PrefVar_Diff_ZeroCenter, out adUtilities, out adStdDevs);
            m_oUtilSummary.GetAverageImportances(out adImportances, out adStd);

            FarPointSpread.Sheet = m_lSummarySheet;
            FarPointSpread.SheetName = "Summary";

            // One row is reserved per level and one per attribute on top of the fixed title,
            // count, header and spacer rows.
            FarPointSpread.MaxRows = m_lNumFixedRowsSummarySheet + m_oAttMgr.LevelCount + m_oAttMgr.Count
                                                                              ;
            FarPointSpread.MaxCols = m_lNumColsSummarySheet;
            FarPointSpread.SetRowHeight(0, 15.25);
            FarPointSpread.SetColWidth(0, 2.0);
            FarPointSpread.SetColWidth(1, 300.0);
            FarPointSpread.SetColWidth(2, 150.0);
            FarPointSpread.SetColWidth(3, 150.00);    
            FarPointSpread.ClearHeaders();
            int lRow = 0;
            int lCol = 0;
            lRow += 1;
            lRow += 1;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "ACA OLS Summary Results");
            FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);  
            lRow += 1;
            lRow += 1;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Number of Respondents");
            lCol = 2;
            FarPointSpread.SetLong(lRow, lCol, lNumRespondents);
            
            lRow += 1;
            lRow += 1;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Average Utilities (Zero-Centered Diffs)");
            lCol = 2;
            FarPointSpread.SetHeader(lRow, lCol, "Average Utilities");
            lCol = 3;
            FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");
            // add utilities detail
            int lUtilIndex = 0;
            // Levels are visited attribute by attribute, which matches the order of the flat
            // utility arrays, so lUtilIndex lines up with adUtilities and adStdDevs.
            for (int lAttIndex = 0; lAttIndex <= m_oAttMgr.Count - 1; lAttIndex++)
            {
               pAtt = m_oAttMgr[lAttIndex];
               for (int lLevelIndex = 0; lLevelIndex <= pAtt.LevelCount - 1; lLevelIndex++)
               {
                  lRow += 1;
                  lCol = 1;
                  FarPointSpread.SetText(lRow, lCol, pAtt.GetLevel(lLevelIndex).Label);
                  lCol = 2;
                  FarPointSpread.SetDouble(lRow, lCol, adUtilities[lUtilIndex], m_lNumDecimalPlaces);
                  lCol = 3;
                  FarPointSpread.SetDouble(lRow, lCol, adStdDevs[lUtilIndex], m_lNumDecimalPlaces);
                  lUtilIndex += 1;
               }
            }
            lRow += 1;
            lRow += 1;
            lCol = 1;
            FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
            lCol = 2;
            FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
            lCol = 3;
            FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");
            // add importances details
            for (int k = 0; k <= m_oAttMgr.Count - 1; k++)
            {
               pAtt = m_oAttMgr[k];
               lRow += 1;
               lCol = 1;
               FarPointSpread.SetText(lRow, lCol, pAtt.Label);
               lCol = 2;
               // Importances and their deviations are scaled by 100, so for example 0.25 is shown
               // as 25.
               FarPointSpread.SetDouble(lRow, lCol, adImportances[k] * 100, m_lNumDecimalPlaces);
               lCol = 3;
               FarPointSpread.SetDouble(lRow, lCol, adStd[k] * 100, m_lNumDecimalPlaces);
            }
        }
        /// <summary>
        /// The utility file is closed before the ACA file is written from the attribute manager to
        /// AcaFile.
        /// </summary>
        private void EndSave()
        {
            m_oCoUtlFile.Close();

            m_oAttMgr.CreateACAFile(AcaFile, null);
        }
        /// <summary>
        /// Builds two synthetic calibration concepts: the worst one sums each attribute's lowest
        /// level utility and the best one sums each attribute's highest. They are given answers of
        /// 0.05 and 0.95. For example, attributes with levels {1, -1} and {0.5, 0, -0.5} give
        /// concept utilities of -1.5 and 1.5.
        /// </summary>
        private void FabricateCalibs(double[] adUtilities, ref double[] adCalibConceptUtils, ref double[] adCalibConceptAnswers)
        {
            double dMinUtil = 0;
            double dMaxUtil = 0;
            adCalibConceptAnswers = new double[2];
            adCalibConceptUtils = new double[2];
            int lUtilIndex = 0;  // 0-based index
            for (int lAttributeIndex = 0; lAttributeIndex <= m_oAttMgr.Count-1; lAttributeIndex++)
            {
                CAttribute pAtt = m_oAttMgr[lAttributeIndex];
                
                // lUtilIndex points at the attribute's first level here. The inner loop advances
                // it through the remaining levels, and the step after the loop moves it on to the
                // next attribute's first level.
                dMinUtil = adUtilities[lUtilIndex];
                dMaxUtil = adUtilities[lUtilIndex];
                for (int lLevelIndex = 1; lLevelIndex <= pAtt.LevelCount-1; lLevelIndex++)
                {
                    lUtilIndex += 1;
                    if (adUtilities[lUtilIndex] > dMaxUtil)
                    {
                        dMaxUtil = adUtilities[lUtilIndex];
                    }
                    if (adUtilities[lUtilIndex] < dMinUtil)
                    {
                        dMinUtil = adUtilities[lUtilIndex];
                    }
      }
                adCalibConceptUtils[0] += dMinUtil;
                adCalibConceptUtils[1] += dMaxUtil;
                lUtilIndex += 1;
   }
            adCalibConceptAnswers[0] = .05;
            adCalibConceptAnswers[1] = .95;
           
        }
        /// <summary>
        /// A respondent counts as calibrated only with two or more answers, since fewer cannot fix
        /// both a scale and an offset. A respondent with fewer answers gets fabricated
        /// calibrations.
        /// </summary>
        private bool HasCalibs(int lRespNum)
        {
            CLongArray pArAns = (CLongArray)CalibAnswers[lRespNum];
            return pArAns.Count >= 2;
        }
        /// <summary>
        /// Writes one row per respondent: the id in column 1, the fit in column 2, a zero in column
        /// 3 and the parameter count in column 4. The utilities start in column 5 because iCol
        /// begins at the header column count and is incremented before each write.
        /// </summary>
        private void PaintResults(int lRespNum, double dRSq, double[] adUtilities, bool bFabricatedUtils)
        {
            int lTmpData = 0;
            // column width for core info
            double d = 135.0;
            int iCol = 1;
            m_lRowUtilSheet += 1;
            FarPointSpread.SetColWidth(iCol, d);
            // respondent id
            FarPointSpread.SetText(m_lRowUtilSheet, iCol, lRespNum.ToString());
            d = 90.0; // column width for subs
            iCol += 1;
            // if this is an extreme point then mark r-square as fabricated
            lTmpData = bFabricatedUtils ? m_lFabricatedUtilRSq : System.Convert.ToInt32(System.Math.Round(dRSq * 1000, 0));
            FarPointSpread.SetColWidth(iCol, d);
            FarPointSpread.SetLong(m_lRowUtilSheet, iCol, lTmpData);
            iCol += 1;
            FarPointSpread.SetColWidth(iCol, d);
            FarPointSpread.SetLong(m_lRowUtilSheet, iCol, 0);
            iCol += 1;
            FarPointSpread.SetColWidth(iCol, d);
            // GetUpperBound(0) + 1 is the array length, which is the number of utilities written
            // for the respondent.
            FarPointSpread.SetLong(m_lRowUtilSheet, iCol, adUtilities.GetUpperBound(0) + 1);
            
            // import data for this respondent
            iCol = m_lNumHeaderColsUtilSheet;
            foreach (double dVal in adUtilities)
            {
                iCol += 1;
                FarPointSpread.SetColWidth(iCol, d);
                FarPointSpread.SetDouble(m_lRowUtilSheet, iCol, dVal, m_lNumDecimalPlaces);
            }
        }
        /// <summary>
        /// Sets up both sheets, unprotects the spreadsheet, and builds the utilities sheet: one
        /// header row plus one row per respondent, four fixed header columns, then one column per
        /// level. The first two columns and the header row are frozen.
        /// </summary>
        private void PrepPaint(int lNumRespondents)
        {
            double d = 135.0; // column width for demographics
            int lLevel = m_oAttMgr.LevelCount;
            
            FarPointSpread.SheetCount = m_lSheetCount;
            
            FarPointSpread.Protect = false;
            FarPointSpread.Sheet = m_lUtilSheet;
            
            FarPointSpread.SheetName = "Individual Utilities";
            FarPointSpread.MaxRows = m_lNumHeaderRowsUtilSheet + lNumRespondents;
            FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + lLevel;
            FarPointSpread.SetRowHeight(0, 15.25);
            FarPointSpread.SetColWidth(0, 2.0);
            FarPointSpread.ClearHeaders();
            FarPointSpread.ColsFrozen = m_lNumHeaderColsFrozenUtilSheet;
            FarPointSpread.RowsFrozen = m_lNumHeaderRowsUtilSheet;
            int lR = 0;
            int lC = 0;
            lC += 1;
            lR += 1;
            FarPointSpread.SetColWidth(lR, d);
            // The id column header is the custom numbering variable when numbering is OTHER, and
            // otherwise the description of the numbering enum value.
            FarPointSpread.SetText(lR, lC, m_oExerciseAna.RespNumbering == ERespondentNumbering.Enum.OTHER ? m_oExerciseAna.RespNumVar : BRASATEC.EnumerationExtensions.ToDescription<ERespondentNumbering.Enum>(m_oExerciseAna.RespNumbering));
            // this header matches the results sheet of the studio.
            lC += 1;
            FarPointSpread.SetText(lR, lC, "R-Sq");
            
            lC += 1;
            FarPointSpread.SetColWidth(lC, d);
            FarPointSpread.SetText(lR, lC, "Merged Variables");
            
            lC += 1;
            FarPointSpread.SetColWidth(lC, d);
            FarPointSpread.SetText(lR, lC, "Parameters");

            d = 90.0; // column width for utilities
            // The level headers follow the attribute-then-level order used by the utility arrays,
            // so each utility lines up under its label in PaintResults.
            for (int iAtt = 0; iAtt <= m_oAttMgr.Count - 1; iAtt++)
            {
                CAttribute pAtt = m_oAttMgr[iAtt];
                for (int iLevel = 0; iLevel <= pAtt.LevelCount - 1; iLevel++)
                {
                    lC += 1;
                    FarPointSpread.SetColWidth(lC, d);
                    FarPointSpread.SetText(lR, lC, pAtt.GetLevel(iLevel).Label);
                }
            }
        }
        /// <summary>
        /// The utility file is opened here and stays open through every SaveRespondent call until
        /// EndSave closes it.
        /// </summary>
        private void PrepSave()
        {
            // create the utility file
            m_oCoUtlFile = new CoUtilityFile();
            m_oCoUtlFile.CreateNew(UtlFile, ENUM_LEGACY_FILE_ENCODING.eLEGACY_FILE_ENCODING_UNICODE, ENUM_LEGACY_FILE_LINEFEED.eLEGACY_FILE_LINEFEED_DOS);
        }
        /// <summary>
        /// Builds an attribute table that mirrors the attribute manager, with effects coding and
        /// each attribute's a priori ranking mapped onto AttributeRankOrder. It then creates the
        /// accumulator that AddToSummary feeds and EndPaint reads.
        /// </summary>
        private void PrepSummary()
        {
            
            BRASATEC.Data.Conjoint.AttributeTable pAttInfo = new BRASATEC.Data.Conjoint.AttributeTable();
            AttributeRankOrder APrioriRanking = AttributeRankOrder.NotRanked; // a priori ranking
            for (int i = 0; i < m_oAttMgr.Count; i++)
            {
                CAttribute pAtt = m_oAttMgr[i];
                switch (pAtt.APrioriRanking)
                {
                    case EAprioriRanking.Enum.NONE:
                        {
                            APrioriRanking = AttributeRankOrder.NotRanked;
                            break;
                        }
                    case EAprioriRanking.Enum.WORST_TO_BEST:
                        {
                            APrioriRanking = AttributeRankOrder.LeastPreferred;
                            break;
                        }
                    case EAprioriRanking.Enum.BEST_TO_WORST:
                        {
                            APrioriRanking = AttributeRankOrder.MostPreferred; break;
                        }
                }

                double[] adAttLevelVals = new double[pAtt.LevelCount];


                pAttInfo.AddAttribute(new BRASATEC.Data.Conjoint.Attribute(pAtt.Label, AttributeCodingMethod.EffectsCode, APrioriRanking));

                for (int j = 0; j < pAtt.LevelCount; j++)
                {
                    adAttLevelVals[j] = j + 1;
                    // Levels are added under attribute index i in their manager order, so the
                    // table's layout matches the flat utility arrays.
                    pAttInfo.AddAttributeLevel(i, pAtt.GetLevel(j).Label, j);
   }
   
}
            m_oUtilSummary = UtilityConvert.Create(pAttInfo, false);
    }
        /// <summary>
        /// The flag written to the file is true only when the respondent's own calibration answers
        /// were used. The fourth argument is zero and the first array is passed as null, so only
        /// adUtilities supplies utility values.
        /// </summary>
        private void SaveRespondent(int lRespNum, double dRSq, ref double[] adUtilities, bool bFabricatedCalibs)
        {
            double[] adUtils = null;
            bool b = !bFabricatedCalibs;
            m_oCoUtlFile.AddRespondent(lRespNum, b, dRSq, 0, ref adUtils, ref adUtilities);
        }

        
    }
}
