/*
 * Exports the respondents of one ACA exercise into an .acd file through the legacy file library,
 * and writes a matching .aca file through the exercise's attribute manager. DoExport looks up the
 * exercise by name and checks whether both files may be overwritten. It then writes the level
 * count of each attribute and loops over the respondent rows. For each row with complete
 * importances it caches the calibration and pair columns that are present, declares their counts
 * with PrepRespondent, fills priors, pairs, calibrations and utilities, and commits with
 * AddRespondent. The fields m_oExercise, m_oAcdFile, the two name lists and m_strReport are shared
 * by DoExport and the Prep helpers, so the helpers only work inside that loop after CacheRespRec.
 * The export settings (export name, fields and exercise name) are kept through binary
 * serialization, the study file text and a clipboard XML element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

using CoLegacyFileLib;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serialization is custom: only ExerciseName, ExportName and ExportFields are stored, and the
    /// working fields are rebuilt empty by the default constructor.
    /// </summary>
    [Serializable]
    public class CAcaAcdExport : CExportType
    {
        /// <summary>
        /// Save writes this number first, and Load accepts no other value.
        /// </summary>
        private const int CurrentVersion = 1;
        /// <summary>
        /// Created and opened in DoExport, and closed in its finally block.
        /// </summary>
        private CoAcdFile m_oAcdFile;
        /// <summary>
        /// Resolved from ExerciseName at the start of each DoExport, and read by every Prep helper.
        /// </summary>
        private CAcaExercise m_oExercise;
        /// <summary>
        /// Taken from the manager by exercise id, or newly created when the manager returns null.
        /// </summary>
        private CAcaExerciseAna m_oExerciseAna;
        public string ExerciseName { get; set; }

        /// <summary>
        /// Calibration columns that exist and are non-empty for the current respondent; their count
        /// goes to PrepRespondent, and each one becomes one PrepCalibration call.
        /// </summary>
        private readonly List<string> m_oCalibNames;
        /// <summary>
        /// Pair columns that exist and are non-empty for the current respondent; their count goes
        /// to PrepRespondent, and each one becomes one PrepPair call.
        /// </summary>
        private readonly List<string> m_oPairNames;

        /// <summary>
        /// Collects skipped-respondent and prior warnings during an export; DoExport resets it so
        /// each run reports only its own rows.
        /// </summary>
        private StringBuilder m_strReport;

        public CAcaAcdExport()
        {
            Init();
            ExerciseName = "";
            m_oCalibNames = new List<string>();
            m_oPairNames = new List<string>();
            m_strReport = new StringBuilder();
        }

        // Deserialization of the object
        public CAcaAcdExport(SerializationInfo info, StreamingContext context)
            : this()
        {
            // The keys must match those written in GetObjectData.
            ExerciseName = info.GetString("ExerciseName");
            ExportName = info.GetString("ExportName");
            ExportFields = (List<string>) info.GetValue("ExportFields", typeof(List<string>));
        }

        public override EExportJobType.Enum Type
        {
            get { return EExportJobType.Enum.ACA; }
        }

        public override int ExportFileCount
        {
            get { return 1; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ExerciseName", ExerciseName);
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
        }

        /// <summary>
        /// Copies only the settings; ExportFields gets a new list so that edits to the copy leave
        /// the original's list alone.
        /// </summary>
        public override CExportType Clone()
        {
            var oCopy = new CAcaAcdExport
            {
                ExerciseName = ExerciseName,
                ExportName = ExportName,
                ExportFields = new List<string>(ExportFields)
            };
            return oCopy;
        }

        public override void DoExport(CExportJob oJob, RespondentsDataView oDataTable, IReporter oCallback)
        {
            // CreateExportPathFolders returns a message when it fails; otherwise strFilePath,
            // passed by ref, holds the folder that the files are written to.
            string strFilePath = CGlobalVariables.Singleton.Study.Path;
            string strMessage = CreateExportPathFolders(oJob.JobName, ref strFilePath);
            if (strMessage != null)
            {
                oCallback.Failed = true;
                oCallback.SendMessage(strMessage);
                return;
            }
            oCallback.SendProgress(0);

            // These lookups run before the try block, so an exception here goes to the caller
            // instead of being reported through oCallback.
            var oACAManager = (CACAManager) CGlobalVariables.Singleton.EventManager.GetListener("CACAManager");
            m_oExercise = oACAManager.ExerciseByName(ExerciseName);
            m_oExerciseAna = (CAcaExerciseAna) (oACAManager.ExerciseAnaById(m_oExercise.ExerciseId)
                                                ?? m_oExercise.CreateExerciseAna());

            try
            {
                // Both files take their name from ExportName with the extension replaced, e.g.
                // "Study.txt" gives "Study.acd" and "Study.aca".
                string strACDFileName = Path.Combine(strFilePath, Path.ChangeExtension(ExportName, ".acd"));
                string strACAFileName = Path.Combine(strFilePath, Path.ChangeExtension(ExportName, ".aca"));
                // Declining to overwrite throws, which the catch below turns into a failed
                // callback with the message.
                if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strACDFileName, out strMessage))
                {
                    throw new Exception(strMessage);
                }
                if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strACAFileName, out strMessage))
                {
                    throw new Exception(strMessage);
                }

                CAttributeManager oAtts = m_oExercise.AttManager;

                m_oAcdFile = new CoAcdFileClass();
                m_oAcdFile.CreateNew(strACDFileName, ENUM_LEGACY_FILE_ENCODING.ENUM_LEGACY_FILE_ENCODING_ASCII,
                    ENUM_LEGACY_FILE_LINEFEED.ENUM_LEGACY_FILE_LINEFEED_WINDOWS);

                // levCounts[i] is the level count of attribute i, e.g. three attributes with 2, 3
                // and 4 levels give {2, 3, 4}.
                int numAttributes = oAtts.Count;
                int[] levCounts = new int[numAttributes];
                for (int attIndex = 0; attIndex < numAttributes; attIndex++)
                    levCounts[attIndex] = oAtts[attIndex].LevelCount;
                m_oAcdFile.SetAttributeInfo(numAttributes, ref levCounts);

                int numSavedRecs = 0;
                m_strReport = new StringBuilder();
                int iTotalResponses = oDataTable.Count;
                // Starts at 1 so the first row reports "1 of N"; it advances for skipped rows as
                // well.
                int iProcessedResponses = 1;
                foreach (RespondentRecord rr in oDataTable)
                {
                    oCallback.SendProgress(GlobalMethods.ToPercentage(iProcessedResponses, iTotalResponses));
                    oCallback.SendMessage("Processing Respondent " + iProcessedResponses + " of " + iTotalResponses);
                    // Rows missing any importance answer are skipped, and RespHasValidData records
                    // the reason in the report.
                    if (RespHasValidData(rr))
                    {
                        // Must run before PrepRespondent, whose pair and calibration counts come
                        // from the lists filled here.
                        CacheRespRec(rr);

                        // The 64-bit respondent number is cast to int for the file.
                        int respondentNumber = (int) rr.RespondentNumberingValueInt64;
                        m_oAcdFile.PrepRespondent(respondentNumber, m_oPairNames.Count, numAttributes,
                            m_oCalibNames.Count, 0, 0, 0, 0);

                        // The number of PrepPair and PrepCalibration calls made next matches the
                        // counts just passed to PrepRespondent; AddRespondent then commits the
                        // prepared data.
                        PrepPriors(rr, oJob.RespondentNumbering);
                        PrepPairs(rr);
                        PrepCalibrations(rr);
                        PrepUtilities();

                        AddRespondent();
                        numSavedRecs++;
                    }
                    iProcessedResponses++;
                }

                // The .aca file is written once, after all respondents, from the exercise's
                // attributes.
                oAtts.CreateACAFile(strACAFileName, oCallback);
                // The noun agrees with the count, e.g. 1 gives "1 record has" and 0 gives "0
                // records have".
                m_strReport.Append("\r\n\r\n" + numSavedRecs + " record" + (numSavedRecs == 1 ? " has" : "s have") +
                                   " been saved to the following file for use by Contoso Analytics ACA/HB: \r\n\r\n" +
                                   strACDFileName);
                oCallback.SendMessage("Success.  " + m_strReport);
            }
            catch (Exception e)
            {
                oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + e.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the .acd file is closed whenever it was
                // created.
                if (m_oAcdFile != null) m_oAcdFile.Close();
            }
        }

        /// <summary>
        /// Reads the version line first; a value other than CurrentVersion throws with the stream's
        /// current line, and version 1 is read by ReadStudyFileCurrentVersion.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            //	Get the file format version
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> action = null;
            bool convert = true;
            if (iVersion == CurrentVersion)
            {
                action = ReadStudyFileCurrentVersion;
                convert = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // handle version changes
            if (convert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            action(oStudyFile);
        }

        /// <summary>
        /// The write order (version, ExportName, ExportFields, ExerciseName) must stay in step with
        /// ReadStudyFileCurrentVersion.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(ExerciseName);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            //	Version 1 of file format
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            ExerciseName = oStudyFile.Stream.ReadLine();
        }

        private void AddRespondent()
        {
            m_oAcdFile.AddRespondent();
        }

        /// <summary>
        /// Column names are a prefix plus a 1-based number, e.g. three pairs with prefix P give P1,
        /// P2 and P3. Columns missing from the schema or empty are left out, so each list can be
        /// shorter than the question count. The calibration prefix variable is reused for the pair
        /// prefix.
        /// </summary>
        private void CacheRespRec(RespondentRecord oRespRec)
        {
            m_oCalibNames.Clear();
            m_oPairNames.Clear();

            // Cache calibrations
            int numCal = m_oExercise.GetNumACAQuestions(EQuestionType.Enum.ACA_CALIBRATION, null);
            string strCalibPrefix = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_CALIBRATION);
            String strColName;
            for (int calNum = 1; calNum <= numCal; calNum++)
            {
                strColName = strCalibPrefix + calNum;

                //  Now cache the values for later.
                if (oRespRec.Schema.Columns.Contains(strColName) && oRespRec.NotEmpty(strColName))
                    m_oCalibNames.Add(strColName);
            }

            // Cache pairs
            int numPairs = m_oExercise.GetNumACAQuestions(EQuestionType.Enum.ACA_PAIR, null);
            strCalibPrefix = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_PAIR);
            for (int calNum = 1; calNum <= numPairs; calNum++)
            {
                strColName = strCalibPrefix + calNum;

                //  Now cache the values for later.
                if (oRespRec.Schema.Columns.Contains(strColName) && oRespRec.NotEmpty(strColName))
                    m_oPairNames.Add(strColName);
            }
        }

        /// <summary>
        /// Each calibration cell is a comma list: a rating first, then level numbers. The rating is
        /// scaled from the template's anchor range to 0–100, e.g. anchors 1..7 and a rating of 4
        /// give (4−1)/6×100 = 50. Adding 0.5 before Floor rounds halves upward, e.g. 33.33 becomes
        /// 33.
        /// </summary>
        private void PrepCalibrations(RespondentRecord oRespRec)
        {
            int iAtt = 0;
            int iLev = 0;
            foreach (string strColName in m_oCalibNames)
            {
                string[] rgStr = oRespRec.GetString(strColName).Split(',');

                //  Translate the integer thermometer range to 0-100
                double dangle = ((GlobalMethods.StringToDouble(rgStr[0], false) -
                                  m_oExercise.ACACalTemplate.CalAnchorMin)/
                                 ((double) m_oExercise.ACACalTemplate.CalAnchorMax -
                                  (double) m_oExercise.ACACalTemplate.CalAnchorMin));
                dangle *= 100;
                //  Round to the nearest integer (CoAca may require this).
                dangle = Math.Floor(dangle + 0.5);

                // GetUpperBound(0) is the number of level numbers after the rating, and each one
                // takes an attribute/level pair, e.g. "5,3,7" gives 4 ints.
                var arrlevelsset = new int[2*(rgStr.GetUpperBound(0))];

                for (int i = 0; i < rgStr.GetUpperBound(0); i++)
                {
                    int iLevNum = Convert.ToInt32(rgStr[i + 1]);

                    // Maps the exercise-wide level number to an attribute index and a level index
                    // through the ref arguments.
                    m_oExercise.AttManager.GetAttLevFromLevNum(iLevNum, ref iAtt, ref iLev);
                    arrlevelsset[i*2] = iAtt;
                    arrlevelsset[i*2 + 1] = iLev;
                }

                m_oAcdFile.PrepCalibration(ref arrlevelsset, 0, 0, dangle);
            }
        }

        /// <summary>
        /// Each pair cell is a comma list: a preference value first, then signed level numbers.
        /// Negative numbers go by their absolute value into arrlevelsset, and positive numbers go
        /// into arrotherset, as attribute/level pairs. For example, "2,-4,6" gives preference 2,
        /// level 4 in arrlevelsset and level 6 in arrotherset.
        /// </summary>
        private void PrepPairs(RespondentRecord oRespRec)
        {
            int[] arrlevelsset = null;
            int[] arrotherset = null;
            int iAtt = 0;
            int iLev = 0;
            foreach (string strColName in m_oPairNames)
            {
                int iNumSetL = 0;
                int iNumSetO = 0;
                string[] rgStr = oRespRec.GetString(strColName).Split(',');
                double dPrefer = GlobalMethods.StringToDouble(rgStr[0], false);
                for (int i = 1; i <= rgStr.GetUpperBound(0); i++)
                {
                    var iLevNumWithSign = Convert.ToInt32(rgStr[i]);
                    int iLevNum = iLevNumWithSign;
                    //  handle the negative (hold) pairs
                    if (iLevNum < 0)
                    {
                        iNumSetL += 2;
                        // Grows the array by one attribute/level pair for each negative level
                        // number.
                        Array.Resize(ref arrlevelsset, iNumSetL);
                        m_oExercise.AttManager.GetAttLevFromLevNum(Convert.ToInt32(Math.Abs(iLevNum)), ref iAtt,
                            ref iLev);
                        arrlevelsset[iNumSetL - 2] = iAtt;
                        arrlevelsset[iNumSetL - 1] = iLev;
                    }
                    else
                    {
                        iNumSetO += 2;
                        Array.Resize(ref arrotherset, iNumSetO);
                        m_oExercise.AttManager.GetAttLevFromLevNum(iLevNum, ref iAtt, ref iLev);
                        arrotherset[iNumSetO - 2] = iAtt;
                        arrotherset[iNumSetO - 1] = iLev;
                    }
                }

                m_oAcdFile.PrepPair(ref arrlevelsset, ref arrotherset, dPrefer);
            }
        }

        /// <summary>
        /// Builds one ranking array per attribute. BEST_TO_WORST gives n..1, e.g. {3,2,1} for three
        /// levels, and WORST_TO_BEST gives {1,2,3}. NONE reads the rating columns named prefix +
        /// attribute + "_" + level, e.g. R2_3. Rating answers on ranked attributes are only
        /// reported, and the a priori order is still used.
        /// </summary>
        private void PrepPriors(RespondentRecord oRespRec, string strRespNumField)
        {
            bool badPriors = false;
            bool imputedPriors = false;

            for (int attIndex = 0; attIndex < m_oExercise.AttManager.Count; attIndex++)
            {
                CAttribute att = m_oExercise.AttManager[attIndex];

                int[] arrlevelsrankings = new int[att.LevelCount];

                switch (att.APrioriRanking)
                {
                    case EAprioriRanking.Enum.BEST_TO_WORST:

                        string strQPre = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING);
                        for (int levIndex = 0; levIndex < att.LevelCount; levIndex++)
                        {
                            var strColName = strQPre + (attIndex + 1) + "_" + (levIndex + 1);
                            if (oRespRec.Schema.Columns.Contains(strColName) && oRespRec.NotEmpty(strColName))
                                badPriors = true;
                            arrlevelsrankings[levIndex] = att.LevelCount - levIndex;
                        }
                        break;

                    case EAprioriRanking.Enum.WORST_TO_BEST:

                        strQPre = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING);
                        for (int levIndex = 0; levIndex < att.LevelCount; levIndex++)
                        {
                            string strColName = strQPre + (attIndex + 1) + "_" + (levIndex + 1);
                            if (oRespRec.Schema.Columns.Contains(strColName) && oRespRec.NotEmpty(strColName))
                                badPriors = true;
                            arrlevelsrankings[levIndex] = levIndex + 1;
                        }
                        break;

                    case EAprioriRanking.Enum.NONE:

                        //  we want to know how many were missing to inform the user in the end.
                        strQPre = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_RATING);
                        for (int levIndex = 0; levIndex < att.LevelCount; levIndex++)
                        {
                            string strColName = strQPre + (attIndex + 1) + "_" + (levIndex + 1);
                            if (!oRespRec.Schema.Columns.Contains(strColName) || oRespRec.IsEmpty(strColName))
                            {
                                // One missing rating makes every level of the attribute equal at
                                // 1, and the loop stops.
                                for (int i = 0; i < att.LevelCount; i++)
                                    arrlevelsrankings[i] = 1;
                                imputedPriors = true;
                                break;
                            }
                            else
                            {
                                int temp = Convert.ToInt32(oRespRec[strColName]);
                                arrlevelsrankings[levIndex] = temp;
                            }
                        }
                        break;
                }

                // The importance cell holds weight, lowest response and highest response;
                // RespHasValidData has already confirmed this column exists and is not empty.
                var impWeight = oRespRec.GetString(m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE) + (attIndex + 1)).Split(',');
                // Both range ends are lowered by one, e.g. a 1..7 scale becomes 0..6.
                int responseMin = Convert.ToInt32(impWeight[1]) - 1;
                int responseMax = Convert.ToInt32(impWeight[2]) - 1;
                double impwt;
                // A fixed weight of 3.5 replaces the respondent's answer when default importances
                // are off and the source is EQUAL or GROUP_MEANS.
                if (!m_oExercise.UseDefaultImportances && (m_oExercise.ImportancesSource == EAcaImportancesSource.Enum.EQUAL || m_oExercise.ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS))
                    impwt = 3.5;
                else
                    impwt = GlobalMethods.StringToDouble(impWeight[0], false);
                m_oAcdFile.PrepPrior(attIndex, ref arrlevelsrankings, responseMin, responseMax, impwt);
            }

            // Each flag adds at most one line per respondent, however many attributes triggered
            // it.
            if (badPriors)
                m_strReport.Append(Environment.NewLine + "Respondent '" + oRespRec[strRespNumField] +
                                   "' has ratings data for attributes with a priori ranking.  A priori settings will be used.");
            if (imputedPriors)
                m_strReport.Append(Environment.NewLine + "Respondent '" + oRespRec[strRespNumField] +
                                   "' is missing ratings data for attributes without a priori ranking.  The ratings will be set to equal.  Please contact Contoso Analytics for further assistance.");
        }

        private void PrepUtilities()
        {
            // All three arrays have one slot per level across the whole exercise, and they are
            // left at the default 0.0.
            int numLevels = m_oExercise.AttManager.LevelCount;

            //  These should be 0, but aren't currently supported by 'CoAHB.dll'.
            double[] arrlevelmean = new double[numLevels];
            double[] arrlevelstddev = new double[numLevels];
            double[] arrlevelweight = new double[numLevels];

            m_oAcdFile.PrepUtilities(ref arrlevelmean, ref arrlevelstddev, ref arrlevelweight);
        }

        /// <summary>
        /// Checks the importance columns prefix+1 through prefix+numAtts; the first missing or
        /// empty one adds a single report line and rejects the row. With zero attributes the row
        /// passes.
        /// </summary>
        private bool RespHasValidData(RespondentRecord oRespRec)
        {
            int numAtts = m_oExercise.AttManager.Count;

            string strImpLabel = m_oExercise.GetAcaQTypePrefix(EQuestionType.Enum.ACA_IMPORTANCE);
            for (int attIndex = 1; attIndex <= numAtts; attIndex++)
            {
                string strColName = strImpLabel + attIndex;
                if (!oRespRec.Schema.Columns.Contains(strColName) || oRespRec.IsEmpty(strColName))
                {
                    m_strReport.Append("\r\nRespondent '" + oRespRec.RespondentNumberingValueString +
                                       "' was not included in the build because of incomplete importances.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// SetElement applies only elements whose name and version attribute match these constants;
        /// any other element leaves the settings unchanged.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "cacaacdexport";

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Produces cacaacdexport version="1" with exportname, exercisename and one exportfield
        /// child per entry in ExportFields.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", ClipboardXmlCurrentVersion),
                                new XElement("exportname", ExportName),
                                new XElement("exercisename", ExerciseName),
                                new XElement("exportfields", 
                                    from x in ExportFields select new XElement("exportfield", x)
                                )
                                );
        }

        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                ExportName = XElementHelper.Text(xml.Element("exportname"));
                ExerciseName = XElementHelper.Text(xml.Element("exercisename"));
                // Replaces the field list instead of appending to it, so the result matches the
                // XML exactly.
                ExportFields = new List<string>();
                foreach (XElement exportfieldxml in xml.Element("exportfields").Elements("exportfield"))
                {
                    ExportFields.Add(XElementHelper.Text(exportfieldxml));
                }
            }
        }
    }
}
