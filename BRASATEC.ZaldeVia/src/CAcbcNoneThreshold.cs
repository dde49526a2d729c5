/*
 * Estimates a new "None" utility for each respondent from calibration answers and writes the
 * results as a new utility file. ComputeClicked picks the HB or monotone regression output folder
 * from the settings and checks the inputs with VerifyExerciseSettings. It then prepares a
 * one-column summary sheet and calls Estimate, which reads the source utilities, the level values
 * and the calibration records and calibrates each respondent. Respondents that cannot be
 * calibrated add rows to the sheet, and that row count decides whether only a message box is shown
 * or a saved report dialog is shown. The two exercise fields must be set before
 * VerifyExerciseSettings and Estimate run, because both read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Media;
using System.IO;
using System.Windows.Forms;
using FarPoint.Excel;
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This class performs ACBC "None" Threshold estimations.  It performs no analysis.
    /// This class estimates a new specific "None" point for each respondent.
    /// </summary>
    public class CAcbcNoneThreshold : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            Cursor OldCursor = Cursor.Current;

            try
            {
                // These casts throw if the exercise is not an ACBC exercise. The fields they set
                // are read later by VerifyExerciseSettings and Estimate.
                m_oAcbcExercise = (CAcbcExercise)oExercise;
                m_oAcbcExerciseAna = (CAcbcExerciseAna)oExerciseAna;
                string strOutputFileBase = oExercise.Name + "_nonethreshold";

                string strSourceExt = "";
                string strSourceTypeName = "";

                // If UtilityType matches neither case, both strings stay empty and the folder and
                // file base become just the exercise name.
                switch (m_oAcbcExerciseAna.AcbcNoneThresholdSettings.UtilityType)
                {
                    case EAnalysisSettings.Enum.ACBC_HB:
                        strSourceExt = "_hb";
                        strSourceTypeName = "HB";
                        break;
                    case EAnalysisSettings.Enum.ACBC_MONOREG:
                        strSourceExt = "_monoreg";
                        strSourceTypeName = "Monotone Regression";
                        break;
                }

                // For an exercise named Ex1 with HB, the folder is the study path plus "Ex1_hb",
                // and the inputs are Ex1_hb.hbu, Ex1_hb.val and Ex1_hb.acbccal inside it.
                string strAnalysisFolder = Path.Combine(CGlobalVariables.Singleton.Study.Path, m_oAcbcExercise.Name + strSourceExt);
                if (!Directory.Exists(strAnalysisFolder))
                {
                    throw new Exception(string.Format("{0}\n\ndoes not exist. When {1} is run, this folder is created with all necessary files to estimate the \"None\" Threshold.", strAnalysisFolder, strSourceTypeName));
                }
                string strSourceBase = Path.Combine(strAnalysisFolder, m_oAcbcExercise.Name + strSourceExt);

                // Input checks run before the output folder is prepared and before the wait cursor
                // is shown.
                VerifyExerciseSettings(strSourceBase);

                // The three file names passed here are exactly the files this run writes.
                string strOutputFolder = CreatePathFolders(oExercise.Name, "_nonethreshold", oAnalysisDlg, new string[] { strOutputFileBase + "_cal.hbu", strOutputFileBase + "_report.xlsx", strOutputFileBase + "_report.xls" });
                Cursor.Current = Cursors.WaitCursor;

                string strDestFile = Path.Combine(strOutputFolder, strOutputFileBase + "_cal.hbu");

                //make sure results file is ready
                dlgAnalysisResults oResultsDlg = new dlgAnalysisResults()
                {
                    Text = "ACBC \"None\" Threshold Report",
                    OutputFolder = strOutputFolder,
                    HelpContextId = "CalibrationtoPurchaseLikeli"
                };

                // The sheet starts with zero rows. Estimate appends one row for each respondent
                // that needs a note, and that count picks the result path below.
                m_fpResults = new CFarPointSpread()
                {
                    Spread = oResultsDlg.fpGrid,
                    SheetName = "Summary",
                    MaxCols = 1,
                    Protect = false,
                    MaxRows = 0
                };

                //format the Summary sheet
                m_fpResults.SetColWidth(0, 2.0);
                // Messages are written into column 1, so that column is made wide.
                m_fpResults.SetColWidth(1, 300);

                Estimate(strSourceBase, strDestFile);

                // Zero rows means every respondent was calibrated without a note, so only the
                // destination file is reported.
                if (m_fpResults.MaxRows == 0)
                {
                    Cursor.Current = OldCursor;
                    SystemSounds.Asterisk.Play();

                    //create the message box
                    if (GlobalMethods.MsgBoxCustom(
                        string.Format("The file\n\n\"{0}\"\n\nwas created successfully.", strDestFile),
                        MessageBoxIcon.Asterisk, "Open Output Folder", "Close") == 1)
                    {
                        GlobalMethods.ShellExecute("explore", strOutputFolder, ProcessWindowStyle.Normal);
                    }
                }
                else
                {

                    // The success line is appended after any respondent notes, as the last row of
                    // the report.
                    m_fpResults.MaxRows++;
                    m_fpResults.SetText(m_fpResults.MaxRows, 1, string.Format("The file \"{0}\" was created successfully.", strDestFile));

                    m_fpResults.ClearHeaders();

                    // save files
                    m_fpResults.Spread.SaveExcel(Path.Combine(strOutputFolder, strOutputFileBase + "_report.xlsx"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.Exchangeable);
                    m_fpResults.Spread.SaveExcel(Path.Combine(strOutputFolder, strOutputFileBase + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.Exchangeable);

                    Cursor.Current = OldCursor;

                    oResultsDlg.ShowDialog(oAnalysisDlg);
                    // The dialog is disposed only after its modal ShowDialog call returns.
                    oResultsDlg.Dispose();
                }
            }
            finally
            {
                // This restores the cursor on the exception path as well. The success paths
                // restore it earlier so that dialogs are not shown under the wait cursor.
                Cursor.Current = OldCursor;
            }

        }

        /// <summary>
        /// Perform cleanup here. Preferred approach is to dispose upon exiting ComputeClicked.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// This method estimates a new "None" threshold for each respondent from the calibration data
        /// and writes the calibrated utilities to the destination file.
        /// </summary>
        /// <param name="strBaseName">The base path of the source utility, .val and .acbccal files.</param>
        /// <param name="strDestFile">The utility file to write.</param>
        private void Estimate(string strBaseName, string strDestFile)
        {
            double[] Beta = null;
            double[] BetaInvVC = null;
            double[] LevelScores1 = null;
            CoLegacyFileLib.ENUM_LEGACY_FILE_ATT_CODING[] AttributeCoding = null;
            int[] NumLevels = null;
            int[] LevelOrder = null;
            string[] LabelLevels = null;
            // noneEstA is filled per respondent by ReadNextRespondent. noneEstB comes from the
            // source header and says whether the source utilities already hold a None estimate.
            bool noneEstA = false;
            bool noneEstB = false;
            double srcFit = 0.0;
            double fit = 0.0;
            int respId = 0;
            int respNumEst = 0;
            int numEst = 0;
            int numAtt = 0;
            int covarOption = 0;
            string covarM = "";

            CoLegacyFileLib.CoUtilityFile read_ufile = new CoLegacyFileLib.CoUtilityFileClass();
            CoLegacyFileLib.CoValFile scalScore = new CoLegacyFileLib.CoValFileClass();
            CoLegacyFileLib.CoUtilityFile write_ufile = new CoLegacyFileLib.CoUtilityFileClass();
            CCsvFile calib_file = new CCsvFile();

            string srcFile = strBaseName + ".hbu";
            string valFile = strBaseName + ".val";
            string calFile = strBaseName + ".acbccal";

            try
            {
                read_ufile.OpenRead(srcFile);
                read_ufile.ReadHeader(ref numAtt, ref NumLevels, ref AttributeCoding,
                    ref LevelOrder, ref LabelLevels, ref noneEstB, ref numEst, ref covarOption);

                scalScore.OpenRead(valFile);
                // Holds one array of level values per attribute, in the attribute order of the
                // source file, for use by the concept utility calculator.
                CDoubleArray[] magicNumbers = new CDoubleArray[numAtt];
                for (int i = 0; i < numAtt; i++)
                {
                    if (!scalScore.ReadNextAttribute(ref covarM, ref LevelScores1))
                    {
                        throw new Exception("The number of attributes in the source file and the .val file do not match!");
                    }

                    // The count uses inclusive bounds: bounds 0 to 4 give 5 levels, which must
                    // equal that attribute's level count in the header.
                    if (LevelScores1.GetUpperBound(0) - LevelScores1.GetLowerBound(0) + 1 != NumLevels[i])
                    {
                        throw new Exception(string.Format("The number of levels for attribute {0} in the source file and the .val file do not match!", i + 1));
                    }
                    magicNumbers[i] = new CDoubleArray();
                    foreach (double dbl in LevelScores1)
                    {
                        magicNumbers[i].Add(dbl);
                    }
                }

                //load and assemble calibration data
                calib_file.OpenFile(calFile);
                write_ufile.CreateNew(strDestFile, CoLegacyFileLib.ENUM_LEGACY_FILE_ENCODING.ENCODING_LEGACY, CoLegacyFileLib.ENUM_LEGACY_FILE_LINEFEED.CR);
                // The None flag is written as true because every respondent written to this file
                // carries a None value.
                write_ufile.WriteHeader(numAtt, ref NumLevels, ref AttributeCoding, ref LevelOrder, ref LabelLevels, true, numEst, covarOption);

                CConceptUtilityCalc oUtilCalc = new CConceptUtilityCalc();
                // The calculator also receives the index of the first SUMMED_PRICE attribute and
                // the per-level values read from the .val file.
                oUtilCalc.SetAttributeInfo(numAtt, NumLevels, AttributeCoding, LevelOrder.Length, LevelOrder,
                    m_oAcbcExercise.AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE), magicNumbers);

                CBooleanArray calCkFlag = new CBooleanArray();
                CDoubleArray calUtil = new CDoubleArray();
                CDoubleArray allCalUtils = new CDoubleArray();
                CDoubleArray allCalY = new CDoubleArray();

                // Every calibration record is loaded first, so respondents can be looked up in any
                // order while the .hbu file is read sequentially.
                Hashtable respCal = new Hashtable();                                           // build hashtable of respondent datarows where RespondentNumber = key
                List<string> rec = new List<string>();

                while (calib_file.GetNextRecord(rec))                                         // read the .acbccal file, seqential access by RespondentNumber
                {
                    // A record is an id column followed by groups of numAtt level columns plus one
                    // response column. With numAtt 3 and two tasks that is 1 + 2*4 = 9 columns,
                    // and 9 % 4 = 1. A record with only the id also passes and yields no tasks.
                    if ((rec.Count % (numAtt + 1)) != 1)
                    {
                        throw new Exception(string.Format("The number of columns in the calibration file on line {0} is incorrect.", calib_file.LineNum));
                    }

                    if (respCal.ContainsKey(rec[0]))
                    {
                        throw new Exception(string.Format("Respondent number {0} on line {1} already exists in the calibration file.", rec[0], calib_file.LineNum));
                    }

                    // A clone is stored rather than rec itself, because the same list object is
                    // handed to every GetNextRecord call.
                    respCal.Add(rec[0], rec.Clone());
                }

                // read the .hbu file, seqential access by RespondentNumber, then access rest of data in .acbccal file by key
                while (read_ufile.ReadNextRespondent(ref respId, ref noneEstA, ref srcFit, ref respNumEst, ref Beta, ref BetaInvVC))
                {
                    // Lookup uses the integer's plain text, so the calibration id must match it
                    // exactly; for example, "0012" does not match respondent 12.
                    string strRespondentNumber = respId.ToString();
                    if (!respCal.ContainsKey(strRespondentNumber))
                    {
                        throw new Exception(string.Format("Respondent {0} exists in the source file but not in the calibration file.", respId));
                    }

                    rec = (List<string>)respCal[strRespondentNumber];
                    allCalUtils.RemoveAll();
                    allCalY.RemoveAll();

                    // calId walks the record in groups. The inner loop advances it by numAtt,
                    // leaving it on the response column, and the for increment moves it to the
                    // next group. With numAtt 2, columns 1 and 2 are levels and column 3 is the
                    // response, then 4, 5 and 6, and so on.
                    for (int calId = 1; calId < rec.Count; calId++)
                    {
                        calCkFlag.RemoveAll();
                        calUtil.RemoveAll();

                        for (int j = 0; j < numAtt; j++)    // build the desmat
                        {
                            // A blank cell marks the attribute as absent from the concept. It gets
                            // flag false and value 0.
                            if (rec[calId].Trim() == "")
                            {
                                calCkFlag.Add(false);
                                calUtil.Add(0.0);
                            }
                            else
                            {
                                calCkFlag.Add(true);
                                calUtil.Add(GlobalMethods.StringToDouble(rec[calId]));
                            }
                            calId++;
                        }

                        // The concept utility is computed from the respondent's BetaInvVC vector,
                        // not from Beta.
                        allCalUtils.Add(oUtilCalc.GetConceptUtility(calCkFlag, calUtil, BetaInvVC));
                        allCalY.Add(GlobalMethods.StringToDouble(rec[calId]));
                    }

                    // Calibration runs only when the respondent has at least three calibration
                    // responses.
                    if (allCalY.Count >= 3)
                    {
                        // Returns the calibrated None utility and sets fit by reference. That fit
                        // is written with the respondent.
                        double noneEstC = UtilityCalibrate.Calibrate(allCalUtils.ToArray(), allCalY.ToArray(), m_oAcbcExerciseAna.AcbcNoneThresholdSettings.Threshold, ref fit);
                        // Without a None column in the source, the vector gains one slot so the
                        // None value lands last. With one, the existing last value is overwritten.
                        if (noneEstB == false)
                            Array.Resize(ref BetaInvVC, BetaInvVC.Length + 1);

                        BetaInvVC[BetaInvVC.GetUpperBound(0)] = noneEstC;
                        write_ufile.AddRespondent(respId, true, fit, respNumEst, ref Beta, ref BetaInvVC);
                    }
                    else
                    {
                        // The respondent is kept with the original vector, including the source
                        // None value, and fit is set to -1 to mark it.
                        if (noneEstB)
                        {
                            m_fpResults.MaxRows++; m_fpResults.SetText(m_fpResults.MaxRows, 1, string.Format("Respondent {0} did not answer enough calibration questions.  A new None threshold could not be estimated. The original None estimate (from the Screener section) has been retained.  The fit statistic has been set to -1 so you may more easily identify this respondent.\n", respId));
                            fit = -1.0;
                            write_ufile.AddRespondent(respId, true, fit, respNumEst, ref Beta, ref BetaInvVC);
                        }
                        else
                        {
                            // With no None value to fall back on, the respondent is left out of
                            // the destination file and only a note is added.
                            m_fpResults.MaxRows++; m_fpResults.SetText(m_fpResults.MaxRows, 1, string.Format("Respondent {0} did not answer enough calibration questions and was not included in the destination file.\n", respId));
                            //ignore this respondent
                        }
                    }
                }
            }
            finally
            {
                // All four files are closed even when an exception aborts the run, including the
                // partly written destination file.
                calib_file.CloseFile();
                write_ufile.Close();
                scalScore.Close();
                read_ufile.Close();
            }
        }

        /// <summary>
        /// Requires m_oAcbcExerciseAna and m_oAcbcExercise to be set already. It throws on the
        /// first missing input file, then on a threshold outside the scale.
        /// </summary>
        private void VerifyExerciseSettings(string strBaseName)
        {
            string strHbuFile = strBaseName + ".hbu";
            string strValFile = strBaseName + ".val";
            string strCalFile = strBaseName + ".acbccal";

            if (!File.Exists(strHbuFile))
            {
                throw new Exception(string.Format("The file \"{0}\" does not exist.  This is required to estimate ACBC \"None\" Threshold.", strHbuFile));
            }

            if (!File.Exists(strValFile))
            {
                throw new Exception(string.Format("The file \"{0}\"does not exist.  This file contains level value information and corresponds to the file \"{1}\".  This is required to estimate ACBC \"None\" Threshold.", strValFile, Path.GetFileName(strHbuFile)));
            }

            if (!File.Exists(strCalFile))
            {
                throw new Exception(string.Format("The file \"{0}\"does not exist.  This file contains calibration concept information and corresponds to the file \"{1}\".  This is required to estimate ACBC \"None\" Threshold.", strCalFile, Path.GetFileName(strHbuFile)));
            }

            // The threshold must lie between 1 and the number of scale labels in the calibration
            // template; for example, a 5-label scale allows 1 to 5. Decimals are allowed and
            // negatives are not.
            m_oNumericValidator.Text = m_oAcbcExerciseAna.AcbcNoneThresholdSettings.Threshold.ToFloatingPointString();
            if (!m_oNumericValidator.VerifyBetween(1, m_oAcbcExercise.CalibrationTemplate.ScaleText.Count))
            {
                throw new Exception(m_oNumericValidator.LastError + "  Please check your ACBC \"None\" Threshold Settings.");
            }

        }

        private readonly NumericValidator m_oNumericValidator = new NumericValidator()
        {
            AllowDecimal = true,
            AllowEmpty = false,
            AllowNegative = false,
            AllowScript = false,
            Description = "Point on the Purchase Intent Scale for the Buy/No Buy Threshold"
        };
        private CAcbcExercise m_oAcbcExercise;
        private CAcbcExerciseAna m_oAcbcExerciseAna;

        /// <summary>
        /// Created in ComputeClicked before Estimate runs. Estimate appends a note row per
        /// respondent, and ComputeClicked reads the row count afterwards.
        /// </summary>
        private CFarPointSpread m_fpResults;

    }

}
