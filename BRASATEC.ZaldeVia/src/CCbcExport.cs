/*
 * Exports the responses of one conjoint exercise in one of three layouts: a single long CSV, a
 * pair of design and response CSVs, or an attribute file plus a choice-analysis file. DoExport
 * checks the data view, sorts the exercise's task questions that appear in the export fields into
 * a random set and a fixed set, reads and checks the design file when random tasks are present,
 * and then dispatches to the writer chosen by CBCFileType. Every writer reads that shared state
 * (task sets, included fields, design file, cached design ids), so DoExport must fill it before
 * any writer runs. For each respondent, each writer calls RespHasTaskData and CheckDesignInfo,
 * then walks the tasks that pass PassesQuestFilter. The export settings are kept through the study
 * file, binary serialization and a clipboard XML element.
 */
using LumenWorks.Framework.IO.Csv;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Export-job settings for one conjoint exercise, plus the per-run state that DoExport builds
    /// and the private writers consume.
    /// </summary>
    [Serializable()]
    public class CCbcExport : CExportType
    {
        /// <summary>
        /// Selects the writer DoExport calls. SINGLE_CSV goes to WriteSingleCSV, DUAL_CSV to
        /// WriteDualCSV, and CHO_CHS to WriteAttFile followed by WriteCbcAnalysisFile. Save stores
        /// the integer value, so reordering the members changes how saved studies load.
        /// </summary>
        public enum FileType
        {
            SINGLE_CSV,
            DUAL_CSV,
            CHO_CHS
        }

        /// <summary>
        /// Save writes this value first. Load uses ReadStudyFileCurrentVersion only when it reads
        /// this value, so raising it needs a matching case in Load.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// Names of random-task questions that have at least one matching export field. DoExport
        /// fills the set, and every writer reads it through PassesQuestFilter. When the set is not
        /// empty, a design file is required and m_filDesign is loaded.
        /// </summary>
        private HashSet<string> m_oRandom;
        /// <summary>
        /// Names of fixed-task questions that have at least one matching export field. DoExport
        /// fills the set alongside m_oRandom. Fixed tasks take their concepts from the exercise's
        /// fixed task design, not from the design file.
        /// </summary>
        private HashSet<string> m_oFixed;
        /// <summary>
        /// Set copy of ExportFields built in DoExport, so the per-respondent loops can test
        /// membership by name without scanning the list.
        /// </summary>
        private HashSet<string> m_oIncludedFields;
        /// <summary>
        /// Exercise found by ExerciseName at the start of DoExport. Attribute count, concepts per
        /// task, none option and response type all come from it.
        /// </summary>
        private CCbcExercise m_oExercise;
        /// <summary>
        /// Set through ref by WriteAttFile while it writes the conditional price section.
        /// WriteCbcAnalysisFile reads it to build its closing warning, so the attribute file has to
        /// be written first.
        /// </summary>
        private bool m_bHasMoreThan4CondAtts;
        /// <summary>
        /// Companion flag to m_bHasMoreThan4CondAtts. WriteAttFile sets it the same way, and
        /// WriteCbcAnalysisFile reads it when it builds its warning.
        /// </summary>
        private bool m_bContainsMissings;
        /// <summary>
        /// DoExport caches this and the next two fields from the design file, but only when random
        /// tasks exist. CheckDesignInfo compares each respondent's parsed design-ID string against
        /// them.
        /// </summary>
        private string m_strExerciseId;
        private string m_strDesignId;
        private string m_strDesignerVersion;
        /// <summary>
        /// Design file read in DoExport. It stays null when no random task is selected, so code
        /// that uses it is guarded by m_oRandom.Count &gt; 0 or by a null check.
        /// </summary>
        private CCBCDesignFile m_filDesign;

        /// <summary>
        /// Name of the exercise to export. It is also the prefix of the task question names and the
        /// suffix of the sys_CBCDesignID_ and sys_CBCVersion_ columns that DoExport requires.
        /// </summary>
        public string ExerciseName { get; set; }

        public override EExportJobType.Enum Type
        {
            get { return EExportJobType.Enum.CBC; }
        }

        public override int ExportFileCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Chosen layout. Save, serialization and Clone all carry it.
        /// </summary>
        public CCbcExport.FileType CBCFileType { get; set; }

        /// <summary>
        /// Used by WriteSingleCSV when a fixed-task attribute has no level: ANALYSIS and EXPORT
        /// throw with a message that fits that caller, and AUTHORING writes an empty cell.
        /// WriteDualCSV also passes it to the design-file export.
        /// </summary>
        public ECBCDesignExport.Enum ExportPurpose { get; set; }

        /// <summary>
        /// New exports default to the two-file CSV layout and the EXPORT purpose, with no exercise
        /// selected.
        /// </summary>
        public CCbcExport()
        {
            Init();
            ExerciseName    = "";
            CBCFileType     = FileType.DUAL_CSV;
            ExportPurpose   = ECBCDesignExport.Enum.EXPORT;
        }

        /// <summary>
        /// Deserialization constructor. The keys read here must match, one for one, the keys
        /// written in GetObjectData.
        /// </summary>
        public CCbcExport(SerializationInfo info, StreamingContext context)
        {
            ExerciseName = info.GetString("ExerciseName");
            ExportName = info.GetString("ExportName");
            ExportFields = (List<string>)info.GetValue("ExportFields", typeof(List<string>));
            CBCFileType = (FileType)info.GetValue("CBCFileType", typeof(FileType));
        }
        /// <summary>
        /// Writes the same four keys that the deserialization constructor reads back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ExerciseName", ExerciseName);
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
            info.AddValue("CBCFileType", CBCFileType);
        }
        /// <summary>
        /// Builds a fresh instance through the default constructor and copies the settings.
        /// ExportFields is copied into a new list, so editing the clone's field list leaves this
        /// export unchanged.
        /// </summary>
        public override CExportType Clone()
        {
            CCbcExport oGroup = new CCbcExport();
            oGroup.ExerciseName = ExerciseName;
            oGroup.ExportName = ExportName;
            oGroup.ExportFields = new List<string>(ExportFields);
            oGroup.CBCFileType = CBCFileType;
            return oGroup;
        }

        /// <summary>
        /// Entry point for one export run. It resolves the output folder, checks the required
        /// system columns, works out which tasks are selected, loads and checks the design file
        /// when random tasks are present, and then calls the writer for CBCFileType. Any exception
        /// from these steps is turned into a failed callback message rather than rethrown.
        /// </summary>
        public override void DoExport(CExportJob oJob, RespondentsDataView oDataTable, IReporter oCallback)
        {
            string strExportFolder = CGlobalVariables.Singleton.Study.Path;
            // CreateExportPathFolders may change strExportFolder through ref. A non-null return is
            // an error message, and the job stops before any folder or file is created.
            string strError = CreateExportPathFolders(oJob.JobName, ref strExportFolder);
            if (strError != null)
            {
                oCallback.Failed = true;
                oCallback.SendMessage(strError);
                return;
            }
            // The exercise comes from the CCBCManager listener registered with the event manager.
            // Every later step reads m_oExercise.
            m_oExercise = ((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByName(ExerciseName);
            CQuestionManager oQMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            try
            {
                // Creates the export folder and its parents if needed. Failure throws, and the
                // catch below reports it.
                if (false == FileMethods.CreateFolderAndParentFolders(strExportFolder))
                {
                    throw new System.Exception("The folder (" + strExportFolder + ") does not exist and could not be created.  Please contact Contoso Labs for assistance.");
                }
                // Both system columns must be among the selected fields. CheckDesignInfo parses
                // the design-ID column, and the writers use the version column to choose a design
                // version or to print it.
                if (oDataTable.Columns.Contains("sys_CBCDesignID_" + m_oExercise.Name) == false)
                {
                    throw new CbcExportException("'sys_CBCDesignID_" + m_oExercise.Name + "' is not a selected data field.  It must be included in order to export CBC data files.");
                }
                if (oDataTable.Columns.Contains("sys_CBCVersion_" + m_oExercise.Name) == false)
                {
                    throw new CbcExportException("'sys_CBCVersion_" + m_oExercise.Name + "' is not a selected data field.  It must be included in order to export CBC data files.");
                }

                // The wait cursor stays on while files are written. The finally block always
                // restores it, whether the export succeeds or throws.
                Cursor.Current = Cursors.WaitCursor;

                oCallback.SendProgress(0);

                // Rebuilt on every run, so a change to ExportFields between runs is picked up
                // here.
                m_oIncludedFields = new HashSet<string>(ExportFields);

                // Task questions are found by name: the exercise name followed by an underscore.
                string strPrefix = m_oExercise.Name + "_";

                // These prefixes tell random and fixed tasks apart inside the set of exercise
                // questions.
                string strQPrefixFixed = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
                string strQPrefixRand = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);

                // Uses the question manager's own order. WriteSingleCSV later sorts this list in
                // place, and that reorders it for any caller that still holds it.
                List<IQuestion> oConjointTasks = oQMgr.Where(q => q.Name.StartsWith(strPrefix)).ToList();

                // Go through each conjoint task and see if the export contains any of its conjoint tasks.
                m_oRandom = new HashSet<string>();
                m_oFixed = new HashSet<string>();

                oCallback.SendMessage("Calculating included fields");

                foreach (IQuestion oQuest in oConjointTasks)
                {
                    // A task counts as selected when some export field starts with its name and
                    // the name is not followed by a digit. For example, the field Task1_b selects
                    // Task1, but the field Task10 does not select Task1.
                    if (ExportFields.Any(e => Regex.IsMatch(e, "^" + oQuest.Name + @"(?!\d+)")) == false)
                    {
                        continue;
                    }

                    // A question that matches neither prefix goes into neither set, so
                    // PassesQuestFilter rejects it everywhere.
                    string strQType = oQuest.Name;
                    if (strQType.StartsWith(strQPrefixRand))
                    {
                        m_oRandom.Add(strQType);
                    }
                    else if (strQType.StartsWith(strQPrefixFixed))
                    {
                        m_oFixed.Add(strQType);
                    }
                } //foreach question

                oCallback.SendMessage("Checking design file");

                // Read design file
                m_filDesign = null;
                // Only random tasks need the design file. With fixed tasks alone, m_filDesign
                // stays null and no design identity is cached.
                if (m_oRandom.Count > 0)
                {
                    m_filDesign = new CCBCDesignFile();

                    oCallback.SendMessage("Reading design file");
                    // The design file's path is built from the study path and the exercise's
                    // design-file suffix.
                    m_filDesign.ReadDesignFile(FileMethods.BuildFilename(EPath.Enum.STUDY, true, "", m_oExercise.DesignFileNameSuffix, ""));

                    // The exercise's DesignId must equal the one stored in the file. Otherwise
                    // responses would be paired with concepts from a different design.
                    if (m_oExercise.DesignId != Convert.ToInt64(m_filDesign.DesignId))
                    {
                        throw new CbcExportException("Incorrect design file version.");
                    }

                    // The exercise id gets a "CBC" prefix so it compares equal to the id that
                    // ParseRespDesignInfo extracts from each respondent's design-ID column.
                    m_strExerciseId = "CBC" + m_filDesign.ExerciseId;
                    m_strDesignId = m_filDesign.DesignId.ToString();
                    m_strDesignerVersion = m_filDesign.DesignerVersion.ToString();

                }
                // For CHO_CHS the attribute file is written first, because its conditional price
                // section sets the warning flags that WriteCbcAnalysisFile reports.
                switch (CBCFileType)
                {
                    case FileType.DUAL_CSV:
                        WriteDualCSV(oJob, oConjointTasks, strExportFolder, oDataTable, oCallback);
                        break;
                    case FileType.SINGLE_CSV:
                        WriteSingleCSV(oJob, oConjointTasks, strExportFolder, oDataTable, oCallback);
                        break;
                    case FileType.CHO_CHS:
                        WriteAttFile(strExportFolder, oDataTable, oCallback);
                        WriteCbcAnalysisFile(oJob, oConjointTasks, strExportFolder, oDataTable, oCallback);
                        break;
                }

            }
            catch (System.Exception e)
            {
                // Writer exceptions end up here too. The callback is marked failed and shown the
                // message, and the partial output is not removed.
                oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + e.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }


        }

        /// <summary>
        /// Reads the version line and picks a reader. Version 1 is convert-only: if the study file
        /// declines conversion, StudyConversionCancelException is thrown before any property
        /// changes.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int nReadVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> reader;
            bool isReaderConvertOnly = true;

            switch (nReadVersion)
            {
                case 1: reader = ReadStudyFileVersion1; break;
                case 2: reader = ReadStudyFileCurrentVersion; isReaderConvertOnly = false; break;
                // An unknown version stops loading and reports the stream line it was reading.
                default: throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isReaderConvertOnly && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Runs the chosen reader on the rest of this export's lines.
            reader(oStudyFile);
        }

        /// <summary>
        /// Writes the version-2 layout. The order of lines must match ReadStudyFileCurrentVersion
        /// exactly, because the reader reads by position.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(ExerciseName);
            oStudyFile.Stream.WriteLine((int)CBCFileType);
        }

        /// <summary>
        /// Reads what Save wrote, in the same order, and casts the stored integer back to FileType.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            ExerciseName = oStudyFile.Stream.ReadLine();
            CBCFileType = (FileType)oStudyFile.Stream.ReadLineInt32();
        }

        /// <summary>
        /// Version-1 files have no file-type line, so CBCFileType keeps whatever value the instance
        /// already had.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            ExerciseName = oStudyFile.Stream.ReadLine();
        }
        

        /// <summary>
        /// Writes the attribute file, named after the exercise with a .att extension, into the
        /// export folder. If the export manager declines to overwrite an existing file, its message
        /// is thrown. The sections are written in a fixed order between OpenFile and CloseFile.
        /// </summary>
        private void WriteAttFile(string strExportFolder, RespondentsDataView oData, IReportProgress oCallback)
        {
            string strPathFile = System.IO.Path.Combine(strExportFolder, Path.ChangeExtension(m_oExercise.Name, ".att"));
            string strMsg;
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strPathFile, out strMsg))
            {
                throw new Exception(strMsg);
            }

            oCallback.SendMessage("Writing CBC Att File");
            CAttFile att = new CAttFile();
            att.OpenFile(strPathFile);
            // The attribute manager has to be set before the section writers run, because they
            // read it.
            att.AttributeManager = m_oExercise.AttManager;
            
            oCallback.SendMessage("Writing CBC Att file attribute section");
            att.WriteAttributeSection();
            oCallback.SendMessage("Writing CBC Att file attribute label section");
            att.WriteAttributeLabelSection();
            oCallback.SendMessage("Writing CBC Att file cbc question name section");
            // Receives the data view, so the question-name section can reflect what the export
            // holds.
            att.WriteCbcQuestionNameSection(CGlobalVariables.Singleton.Study.QuestionManager, m_oExercise, oData);
            // Sets m_bHasMoreThan4CondAtts and m_bContainsMissings through ref. These flags are
            // read later in WriteCbcAnalysisFile.
            att.WriteConditionalPriceSection(m_oExercise.AttManager.CondRelManager, m_oExercise, ref m_bHasMoreThan4CondAtts, ref m_bContainsMissings);
            oCallback.SendMessage("Writing CBC Att file conditional price section");
            att.CloseFile();
        }

        /// <summary>
        /// Writes the choice-analysis file, one block per respondent with task data. A header line
        /// and a total-time line come first, then for each selected task its concept lines and its
        /// response. Custom export exceptions keep their own message when rethrown, and any other
        /// failure is reported as a file that cannot be written. The file is closed on both paths.
        /// </summary>
        private void WriteCbcAnalysisFile(CExportJob oJob, List<IQuestion> oConjointTasks, string strExportFolder, RespondentsDataView oData, IReportProgress oCallback)
        {
            // Stays null when there are no random tasks. Only the random-task writers index it, so
            // fixed-only exports never touch it.
            int[] alVersion = null;
            CoUtf8File oCho = null;

            string strCbcAnalysisFileName = "";
            try
            {
                // CBC HB files (*.cho, *.chs)

                CQuestionManager qm = CGlobalVariables.Singleton.Study.QuestionManager;

                // The file name is the exercise name. Discrete choice gets .cho and constant sum
                // gets .chs. Best-worst has no such layout and stops the export.
                strCbcAnalysisFileName = System.IO.Path.Combine(strExportFolder, m_oExercise.Name);

                switch (m_oExercise.ResponseType)
                {
                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                        strCbcAnalysisFileName = Path.ChangeExtension(strCbcAnalysisFileName, ".cho");
                        break;
                    case ECbcResponseType.Enum.CONSTANT_SUM:
                        strCbcAnalysisFileName = Path.ChangeExtension(strCbcAnalysisFileName, ".chs");
                        break;
                    case ECbcResponseType.Enum.BEST_WORST:
                        throw new CbcExportException("Best-Worst Data is not able to be exported to a .cho file format.");
                }

                // Runs before the overwrite prompt, so a missing design file fails without asking
                // the user anything.
                CheckForDesignFile(strCbcAnalysisFileName);
                string strMsg;
                if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strCbcAnalysisFileName, out strMsg))
                {
                    throw new CbcExportException(strMsg);
                }

                // Shows a modal notice in the middle of the export. The export waits until the
                // user dismisses it.
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                {
                    MessageBox.Show("Note:  The .cho file with dual-response none information is only supported by CBC/HB v4 or later.  Newer versions of SMRT can import the .cho file, but will ignore the dual-response none information.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                oCho = new CoUtf8File();

                oCho.Create(strCbcAnalysisFileName, false);

                int RecordNum = 0;

                // Maps each question name to its page number. It is used for the per-task response
                // time and for counting how many questions share a page.
                CQuestionManager.QuestionDictionaryHelper oQuestToPage = qm.GetQuestionNamesWithPageNum();

                // Collects the page numbers that have a time column. For example, columns
                // sys_pagetime_2 and sys_pagetime_5 give {2, 5}. The anchored pattern keeps
                // int.Parse from seeing a non-numeric suffix.
                var oPageNums = new HashSet<int>(oData.Columns.Cast<DataColumn>().Where(c => Regex.IsMatch(c.ColumnName, @"^sys_pagetime_\d+$")).Select(c => int.Parse(c.ColumnName.Substring("sys_pagetime_".Length))));

                // Count in advance so can get feedback.
                int lTotNumResp = oData.Count, nCurResp = 1;

                foreach (RespondentRecord oRespRec in oData)
                {
                    // nCurResp is incremented after it is read, so the message uses nCurResp - 1,
                    // the 1-based position of the current respondent.
                    oCallback.SendProgress(GlobalMethods.ToPercentage(nCurResp++, lTotNumResp, 100));
                    oCallback.SendMessage("Processing Respondent " + (nCurResp - 1) + " of " + lTotNumResp);

                    // Respondents with no response to any selected task are skipped. RecordNum
                    // counts only the respondents actually written.
                    if (!RespHasTaskData(qm, oRespRec))
                    {
                        continue;
                    }

                    // A mismatched or missing design identity throws and aborts the whole file,
                    // not just this respondent.
                    CheckDesignInfo(oJob, oRespRec);

                    RecordNum++;

                    // The header line holds the respondent number, a literal 1, the attribute
                    // count, the number of selected tasks, and a none code: 1 for traditional, 2
                    // for dual response, 0 for none.
                    oCho.Write(oRespRec.RespondentNumberingValueString);
                    oCho.Write(" 1");
                    oCho.Write(" " + m_oExercise.AttManager.Count);
                    oCho.Write(" " + (m_oRandom.Count + m_oFixed.Count));
                    switch (this.m_oExercise.NoneOption)
                    {
                        case ENoneAlternative.Enum.TRADITIONAL: oCho.WriteLine(" " + 1); break;
                        case ENoneAlternative.Enum.DUAL_RESPONSE: oCho.WriteLine(" " + 2); break;
                        case ENoneAlternative.Enum.DO_NOT_INCLUDE: oCho.WriteLine(" " + 0); break;
                    }

                    // The second line is the respondent's total time. It is 0 when the view has no
                    // page-time columns at all.
                    if (oPageNums.Count > 0)
                    {
                        // Each task's share of its page time is the page time divided by the
                        // number of questions on that page, and the shares are summed. For
                        // example, a 90-second page holding three questions, two of them tasks,
                        // adds 30 + 30 = 60. Pages with a null or non-positive time add nothing.
                        // Integer division drops remainders.
                        long lSum = oConjointTasks.Select(quest => oQuestToPage[quest.Name])
                            .Where(iPage => oPageNums.Contains(iPage) && !oRespRec.IsNull("sys_pagetime_" + iPage) && oRespRec.GetInt64("sys_pagetime_" + iPage) > 0)
                            .Select(iPage => new { iPage, lPageTime = oRespRec.GetInt64("sys_pagetime_" + iPage) })
                            .Select(a => new { a, iQuestsOnPage = oQuestToPage.Count(x => x.Value == a.iPage) })
                            .Select(a => a.a.lPageTime / a.iQuestsOnPage)
                            .Sum();

                        oCho.WriteLine(lSum.ToString());
                    }
                    else
                    {
                        oCho.WriteLine("0");
                    }

                    // Defined the designs before we started so won't have to repeatedly look up for random versions.
                    if (m_oRandom.Count > 0)
                    {
                        // Get the version which was completed by this random respondent

                        if (oRespRec.IsNull("sys_CBCVersion_" + m_oExercise.Name))
                        {
                            throw new CbcExportException("Missing CBC design version in the data file for respondent " + oRespRec.RespondentNumberingValueString + ".");
                        }

                        // The version column is 1-based and the design file's versions are
                        // zero-based, so 1 is subtracted. A null version was rejected just above.
                        int nVer = System.Convert.ToInt32(oRespRec["sys_CBCVersion_" + m_oExercise.Name]) - 1;

                        // Get the versions as zero-based index. It doesn't really matter since it's easy enough to convert to 1-based when writing out versions, but just
                        // for clarity's sake do it that was so all versions are zero-based.
                        m_filDesign.GetVersion(nVer, out alVersion);
                    }

                    // Walks all exercise tasks in question-manager order. The filter keeps only
                    // the selected ones, which matches the task count written in the header.
                    foreach (IQuestion oQuest in oConjointTasks)
                    {
                        if (!PassesQuestFilter(oQuest.Name))
                        {
                            continue;
                        }

                        // WriteTask writes the task line and its concepts. For constant sum it
                        // also writes each concept's allocation, and WriteResponse then adds
                        // nothing.
                        WriteTask(oQuest, alVersion, oCho, oRespRec);

                        WriteResponse(oQuest, oCho, oRespRec, oQuestToPage);
                    }
                }

                string strMessage = "";
                // With either flag set, the message is only a warning. In that case the success
                // text and the record count appear only when the first flag is set.
                if (m_bHasMoreThan4CondAtts || m_bContainsMissings)
                {
                    if (m_bHasMoreThan4CondAtts)
                    {
                        strMessage += "Warning.  SMRT does not support attribute files (*.att) with more than 4 conditional price attributes.\n\nNo attribute labels will be imported into SMRT.\n\n"
                            + RecordNum + " record" + (RecordNum == 1 ? "." : "s.") + " were exported.";
                    }
                    if (m_bContainsMissings)
                    {
                        strMessage += "\n\nWarning.  SMRT does not support conditional price tables with missing levels (due to an alternative-specific or partial profile design).  They will be ignored when the .cho file is read into SMRT.";
                    }
                        
                }
                else
                {
                    strMessage = "Successfully created the file\n\n" + strCbcAnalysisFileName
                                                + "\n\nand the file\n\n" + m_oExercise.Name + ".att\n\nwith "
                                                + RecordNum + " record" + (RecordNum == 1 ? "." : "s.");
                }

                oCallback.SendMessage(strMessage);

                // Closed after the message is sent, on the success path. The catch block closes it
                // on failure.
                oCho.Close();
                return;
            }
            catch (System.Exception e)
            {
                // The message is captured before the file is closed, so a failure during Close
                // cannot replace it.
                string strMsg = e.Message;
                if (oCho != null)
                {
                    oCho.Close();
                }
                // Compares type names as strings, so the custom export exceptions are matched by
                // name and their text is passed on unchanged.
                if (e.GetType().Name == "CbcChoExportException" ||
                    e.GetType().Name == "CbcExportException")
                {
                    throw new System.Exception(strMsg);
                }
                else
                {
                    // Any other exception is reported as an unwritable file, and its original
                    // message is dropped.
                    throw new System.Exception("Can't write to the file:\r\n\r\n" + strCbcAnalysisFileName + "\r\n\r\n" + @"Make sure that no other programs have this file open and that the file is not read only.");
                }
            }
        } // writeCBCAnalysisFile

        /// <summary>
        /// A design file is required only when random tasks are selected. The error names both the
        /// output that cannot be made and the missing design path.
        /// </summary>
        private void CheckForDesignFile(string strCbcAnalysisFileName)
        {
            if (m_oRandom.Count > 0)
            {
                string strDesignFilePath = FileMethods.BuildFilename(EPath.Enum.STUDY, true, "", m_oExercise.DesignFileNameSuffix,
                                                                     "");
                if (!File.Exists(strDesignFilePath))
                {
                    throw new CbcExportException("BRASATEC Web cannot create the file\n\n" + strCbcAnalysisFileName + "\n\nwithout the file\n\n" + strDesignFilePath);
                }
            }
        }

        /// <summary>
        /// Checks that a respondent's recorded design identity matches the loaded design file. It
        /// applies only when random tasks are selected. The parsed exercise id and design id must
        /// match the cached strings. For generated designs the designer version must match too, and
        /// a missing design-ID value is an error.
        /// </summary>
        private void CheckDesignInfo(CExportJob oJob, RespondentRecord oRespRec)
        {
            if (m_oRandom.Count > 0)
            {
                string strDesignId = "";
                string strCBCId = "";
                string strDesignerVersion = "";

                string strDesignColName = "sys_CBCDesignID_" + m_oExercise.Name;
                // The column must exist and hold a value. An absent or empty column throws in the
                // else branch.
                if (oRespRec.Schema.Columns.Contains(strDesignColName) && oRespRec.NotEmpty(strDesignColName))
                {
                    GlobalMethods.ParseRespDesignInfo(oRespRec.GetString(strDesignColName), ref strCBCId, ref strDesignId, ref strDesignerVersion);
                    if (strCBCId != m_strExerciseId)
                    {
                        throw new CbcExportException("Incorrect Exercise ID in the data file for internal respondent #" + oRespRec.RespondentNumberingValueString + ".");
                    }
                    if (strDesignId != m_strDesignId)
                    {
                        throw new CbcExportException("Incorrect Design ID in the data file for internal respondent #" + oRespRec.RespondentNumberingValueString + ".");
                    }
                    // The designer version is compared only for generated designs. For other
                    // designs a mismatch there is accepted.
                    if (m_filDesign.IsGenerated())
                    {
                        // Prior to SMRT 5, new designs were not using the multiple-components design repair algorithms.
                        // In those cases, the Designer Version string is empty.
                        if (strDesignerVersion == "")
                        {
                            // An empty designer version is treated as "2" before it is compared
                            // with the cached version.
                            strDesignerVersion = "2";
                        }
                        if (strDesignerVersion != m_strDesignerVersion)
                        {
                            throw new CbcExportException("Incorrect Designer Version in the data file for internal respondent #"
                                + oRespRec.RespondentNumberingValueString + ".");
                        }
                    }
                }
                else
                {
                    throw new CbcExportException("Internal respondent #" + oRespRec.RespondentNumberingValueString + " is missing data for CBC Design ID");
                }
            }
        }

        /// <summary>
        /// Returns true at the first selected task that holds any response for this respondent.
        /// Which columns count depends on the response type. The argument is whatever question
        /// collection the caller passes, filtered here by PassesQuestFilter.
        /// </summary>
        private bool RespHasTaskData(IEnumerable<IQuestion> oQuestMgr, RespondentRecord oRespRec)
        {
            foreach (IQuestion oQuest in oQuestMgr.Where(q => PassesQuestFilter(q.Name)))
            {
                string strColName;
                switch (m_oExercise.ResponseType)
                {
                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                        {
                            strColName = oQuest.Name;
                            // Discrete choice also requires the task column to be among the export
                            // fields. Constant sum and best-worst check only that the column
                            // exists and is not null.
                            if (m_oIncludedFields.Contains(strColName) && 
                                oRespRec.Schema.Columns.Contains(strColName) && 
                                !oRespRec.IsNull(strColName)) {
                                return true;
                            }
                        }
                        break;

                    case ECbcResponseType.Enum.CONSTANT_SUM: 
                        {
                            // With a traditional none, the none alternative has its own allocation
                            // column. For example, 3 concepts gives columns _1 to _4.
                            int nConcepts = m_oExercise.ConceptsPerTask;
                            if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                            {
                                nConcepts++;
                            }
                            string strQuestionPrefix = oQuest.Name;
                            for (int i = 1; i <= nConcepts; i++)
                            {
                                strColName = strQuestionPrefix + "_" + i;
                                if (oRespRec.Schema.Columns.Contains(strColName) && !oRespRec.IsNull(strColName))
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    case ECbcResponseType.Enum.BEST_WORST: 
                        {
                            strColName = oQuest.Name;
                            // Either a best answer (_b) or a worst answer (_w) is enough.
                            if ((oRespRec.Schema.Columns.Contains(strColName + "_b") && (!oRespRec.IsNull(strColName + "_b")))
                                || (oRespRec.Schema.Columns.Contains(strColName + "_w") && (!oRespRec.IsNull(strColName + "_w")))
                                )
                            {
                                return true;
                            }
                        }
                        break;

                }
            }
            return false;
        }

        /// <summary>
        /// A task passes when it is in either selected set, as filled in DoExport.
        /// </summary>
        private bool PassesQuestFilter(string strQName)
        {
            return (m_oRandom.Contains(strQName) || m_oFixed.Contains(strQName));
        }

        /// <summary>
        /// Writes one line per concept of a fixed task, each line holding one space-separated code
        /// per attribute.
        /// </summary>
        private void WriteFixedChoTask(IQuestion oQuest, CoUtf8File oCho)
        {
            // The 1-based task number comes from the question name and its type's prefix, hence
            // the nQNum - 1 index into the fixed design.
            int nQNum = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNumGivenPrefix(oQuest.Name, m_oExercise.GetCbcQTypePrefix(oQuest.QuestionType));

            CConjointTask ct = m_oExercise.FixedTaskDesignManager[nQNum - 1];

            for (int nConcept = 0, nNumConcepts = ct.Count; nConcept < nNumConcepts; nConcept++)
            {
                CConjointConcept cc = ct[nConcept];

                for (int nAttribute = 0, nNumAtts = cc.Count; nAttribute < nNumAtts; nAttribute++)
                {
                    if (nAttribute > 0)
                    {
                        oCho.Write(" ");
                    }
                    // A hidden attribute writes 0 and an uninitialized attribute writes 1.
                    // Otherwise the zero-based level index is written 1-based, so level 0 becomes
                    // 1.
                    if (cc.IsHiddenAttribute(nAttribute))
                    {
                        oCho.Write("0");
                    }
                    else if (cc.IsUninitializedAttribute(nAttribute))
                    {
                        oCho.Write("1");
                    }
                    else
                    {
                        oCho.Write((cc[nAttribute] + 1).ToString());
                    }
                }

                oCho.WriteBlankLines(1);
            }
        }

        /// <summary>
        /// Constant-sum version of the fixed task. Each concept line holds the attribute codes
        /// followed by that concept's allocation. When the traditional none is on, an all-zero
        /// concept line with the none allocation is added.
        /// </summary>
        private void WriteFixedChsTask(IQuestion oQuest, CoUtf8File oChs, RespondentRecord oRespRec)
        {
            CConjointConcept cc = null;
            string strResponseColName, strCountColName;
            int nQNum = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNumGivenPrefix(oQuest.Name, m_oExercise.GetCbcQTypePrefix(oQuest.QuestionType));

            CConjointTask ct = m_oExercise.FixedTaskDesignManager[nQNum - 1];

            for (int nConcept = 0, nNumConcepts = ct.Count; nConcept < nNumConcepts; nConcept++)
            {
                cc = ct[nConcept];
                for (int nAttribute = 0, nNumAtts = cc.Count; nAttribute < nNumAtts; nAttribute++)
                {
                    if (cc.IsHiddenAttribute(nAttribute))
                    {
                        oChs.Write("0 ");
                    }
                    else if (cc.IsUninitializedAttribute(nAttribute))
                    {
                        oChs.Write("1 ");
                    }
                    else
                    {
                        oChs.Write((cc[nAttribute] + 1) + " ");
                    }
                }

                // Allocation columns are the task name plus _ plus the 1-based concept number.
                strResponseColName = oQuest.Name + "_" + (nConcept + 1);
                // The allocation is written only when the column is both selected and present with
                // a value. A missing, null or empty value writes 0, which keeps every concept line
                // complete.
                if (m_oIncludedFields.Contains(strResponseColName) && oRespRec.Schema.Columns.Contains(strResponseColName) && !oRespRec.IsNull(strResponseColName))
                {
                    strCountColName = oRespRec[strResponseColName].ToString();
                    if (strCountColName == "")
                    {
                        strCountColName = "0";
                    }
                    oChs.WriteLine(strCountColName);
                }
                else
                {
                    oChs.WriteLine("0");
                }
            } //for each concept

            // The none concept is not in the fixed design. Its line has one 0 per attribute of the
            // last concept, and its count comes from column ct.Count + 1.
            if (m_oExercise.NoneOptTrad)
            {
                int nConcept = ct.Count + 1; // +1 takes out None Concept int the design.

                //  if it's there but no response make 0 response
                for (int nAttribute = 0, nNumAtts = cc.Count; nAttribute < nNumAtts; nAttribute++)
                {
                    oChs.Write("0 ");
                }

                // if it's there but no response make 0 response.
                strResponseColName = oQuest.Name + "_" + nConcept;
                if (m_oIncludedFields.Contains(strResponseColName) && oRespRec.Schema.Columns.Contains(strResponseColName) && !oRespRec.IsNull(strResponseColName))
                {
                    strCountColName = oRespRec[strResponseColName].ToString();
                    if (strCountColName == "")
                    {
                        strCountColName = "0";
                    }
                    oChs.WriteLine(strCountColName);
                }
                else
                {
                    oChs.WriteLine("0");
                }
            }
        }

        // pass version so know which version to read for a particular task.
        private void WriteRandomChoTask(IQuestion oQuest, int[] alVersion, CoUtf8File oCho)
        {
            int nQNum = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNumGivenPrefix(oQuest.Name, m_oExercise.GetCbcQTypePrefix(oQuest.QuestionType));

            // Versions are stored as flat runs of concept-by-attribute codes per task. For
            // example, with 3 concepts and 4 attributes, task 2 starts at offset (2 - 1) * 12 = 12
            // and reads 12 codes.
            int nVersion = (nQNum - 1) * (m_oExercise.ConceptsPerTask * m_oExercise.AttManager.Count);

            for (int i = 0; i < m_oExercise.ConceptsPerTask; i++)
            {
                for (int j = 0; j < m_oExercise.AttManager.Count; j++)
                {
                    if (j > 0)
                    {
                        oCho.Write(new String(' ', 1));
                    }
                    // Codes are zero-based in the design and written 1-based.
                    oCho.Write((alVersion[nVersion] + 1).ToString());
                    nVersion++;
                }

                oCho.WriteBlankLines(1);
            }
        }

        /// <summary>
        /// Constant-sum version of the random task. Each concept line takes its codes from the
        /// version array and ends with the allocation. The traditional none adds an all-zero line
        /// with its own allocation.
        /// </summary>
        private void WriteRandomChsTask(IQuestion oQuest, int[] alVersion, CoUtf8File oChs, RespondentRecord oRespRec)
        {
            string strResponseColName, strCountColName;

            CAttributeManager am = m_oExercise.AttManager;

            int nQNum = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNumGivenPrefix(oQuest.Name, m_oExercise.GetCbcQTypePrefix(oQuest.QuestionType));
            // Same offset arithmetic as WriteRandomChoTask. nVersion advances once per attribute,
            // so each concept reads the next block of codes.
            int nVersion = (nQNum - 1) * (m_oExercise.ConceptsPerTask * am.Count);

            for (int i = 0; i < m_oExercise.ConceptsPerTask; i++)
            {
                foreach (CAttribute oAtt in am)
                {
                    oChs.Write((alVersion[nVersion] + 1) + " ");
                    nVersion++;
                }
                strResponseColName = oQuest.Name + "_" + (i + 1);
                // Same rule as the fixed writer: the value is written only when it is selected,
                // present and non-null, and otherwise 0 is written.
                if (m_oIncludedFields.Contains(strResponseColName) && oRespRec.Schema.Columns.Contains(strResponseColName) && !oRespRec.IsNull(strResponseColName))
                {
                    strCountColName = oRespRec[strResponseColName].ToString();
                    if (strCountColName == "")
                    {
                        strCountColName = "0";
                    }
                    oChs.WriteLine(strCountColName);
                }
                else
                {
                    oChs.WriteLine("0");
                }
            } //for each concept

            // The none allocation is read from column ConceptsPerTask + 1. For example, with 3
            // concepts it is _4.
            if (m_oExercise.NoneOptTrad)
            {
                foreach (CAttribute oAtt in am)
                {
                    oChs.Write("0 ");
                }
                // if it's there but no response make 0 response.
                strResponseColName = oQuest.Name + "_" + (m_oExercise.ConceptsPerTask + 1);
                if (m_oIncludedFields.Contains(strResponseColName) && oRespRec.Schema.Columns.Contains(strResponseColName) && !oRespRec.IsNull(strResponseColName))
                {
                    strCountColName = oRespRec[strResponseColName].ToString();
                    if (strCountColName == "")
                    {
                        strCountColName = "0";
                    }
                    oChs.WriteLine(strCountColName);
                }
                else
                {
                    oChs.WriteLine("0");
                }
            }
        }

        /// <summary>
        /// Writes the task header line and then the concept lines. Discrete choice writes the
        /// concept count followed by 1. Constant sum writes the concept count, including the none
        /// concept when the traditional none is on. No other response type writes anything here.
        /// </summary>
        private void WriteTask(IQuestion oQuest, int[] alVersion, CoUtf8File filCbcAnalysis, RespondentRecord oRespRec)
        {
            switch (m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    filCbcAnalysis.WriteLine(m_oExercise.ConceptsPerTask + " 1");
                    // write the CHO task
                    if (oQuest.QuestionType == EQuestionType.Enum.CBC_FIXED_TASK)
                    {
                        WriteFixedChoTask(oQuest, filCbcAnalysis);
                    }
                    else if (oQuest.QuestionType == EQuestionType.Enum.CBC_RANDOM_TASK)
                    {
                        WriteRandomChoTask(oQuest, alVersion, filCbcAnalysis);
                    }
                    break;
                case ECbcResponseType.Enum.CONSTANT_SUM:
                    filCbcAnalysis.WriteLine((m_oExercise.NoneOptTrad) ? (m_oExercise.ConceptsPerTask + 1).ToString() : (m_oExercise.ConceptsPerTask).ToString());
                    // write the CHS task
                    if (oQuest.QuestionType == EQuestionType.Enum.CBC_FIXED_TASK)
                    {
                        WriteFixedChsTask(oQuest, filCbcAnalysis, oRespRec);
                    }
                    else if (oQuest.QuestionType == EQuestionType.Enum.CBC_RANDOM_TASK)
                    {
                        WriteRandomChsTask(oQuest, alVersion, filCbcAnalysis, oRespRec);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the response line for one discrete-choice task: the chosen concept and its time
        /// share, then the none answer for dual response. Constant sum has already written its
        /// allocations with the concepts, so that branch adds nothing.
        /// </summary>
        private void WriteResponse(IQuestion oQuest, CoUtf8File filCbcAnalysis, RespondentRecord oRespRec, IDictionary<string, int> oQuestToPage)
        {
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.DISCRETE_CHOICE)
            {
                string strResponseColName;
                // When there is no usable answer, "0 0" is written, so every task still has a
                // response pair.
                if ((!m_oIncludedFields.Contains(oQuest.Name) && !oRespRec.Schema.Columns.Contains(oQuest.Name)) || oRespRec.IsNull(oQuest.Name))
                {
                    filCbcAnalysis.Write("0 0"); // changed to write out a 0 if no response recorded.  Old format was to put nothing.
                }
                else
                {
                    strResponseColName = oRespRec[oQuest.Name].ToString();

                    if (strResponseColName == "")
                    {
                        strResponseColName = "0";
                    }

                    // The time share is the page time divided by the number of questions on that
                    // page. For example, 120 seconds over 4 questions gives 30. A missing or
                    // non-positive page time gives 0.
                    int iPageNum = oQuestToPage[oQuest.Name];
                    string sPageTimeColumn = "sys_pagetime_" + iPageNum;
                    long lPageTime;
                    if (oRespRec.Schema.Columns.Contains(sPageTimeColumn) && !oRespRec.IsNull(sPageTimeColumn) && oRespRec.GetInt64(sPageTimeColumn) > 0)
                    {
                        lPageTime = oRespRec.GetInt64(sPageTimeColumn);
                        int iPageQCount = oQuestToPage.Count(kv => kv.Value == iPageNum);
                        lPageTime = lPageTime / iPageQCount;
                    }
                    else
                    {
                        lPageTime = 0;
                    }

                    filCbcAnalysis.Write(strResponseColName + " " + lPageTime);
                }

                // Dual response appends the none answer and a 0. When that value is absent, " 0 0"
                // is appended instead.
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                {
                    if (!oRespRec.Schema.Columns.Contains(oQuest.Name + "_none") || oRespRec.IsNull(oQuest.Name + "_none"))
                    {
                        filCbcAnalysis.Write(" 0 0"); // changed to write out a 0 if no response recorded.  Old format was to put nothing.
                    }
                    else
                    {
                        strResponseColName = oRespRec[oQuest.Name + "_none"].ToString();
                        if (strResponseColName == "")
                        {
                            strResponseColName = "0";
                        }
                        filCbcAnalysis.Write(" " + strResponseColName + " 0");
                    }
                }

                // Ends the task's response line. The next task's header starts on a new line.
                filCbcAnalysis.WriteBlankLines(1);
            }
            else if (m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
            {
                // Constant-sum response lines are readily done inline with the task writing.
                // No additional work is required here.
            }
        }

        // Exports 1 file with values for each respondent and top.
        // Exports one row per task and figures out the tasks.
        // Computes Concept and Attribute fields.
        // Each task is identified by its 1-based index.
        private void WriteSingleCSV(CExportJob oJob, List<IQuestion> oConjointQuests, string strExportFolder, RespondentsDataView oDataTable, IReportProgress oCallback)
        {
            // Writes one CSV with a row per respondent, task and concept: the attribute level
            // codes and a response value. Random tasks read codes from the respondent's design
            // version, and fixed tasks read them from the fixed design.
            CQuestionManager qm = CGlobalVariables.Singleton.Study.QuestionManager;
            string strCbcPreferfilename = System.IO.Path.Combine(strExportFolder, m_oExercise.Name);
            string sPrefixFixed = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
            string sPrefixRandom = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);

            // The design file must exist when random tasks are selected, even though this layout
            // reads codes through m_filDesign.
            CheckForDesignFile(strCbcPreferfilename);

            //Check for already existing files and give user option to abort.
            string strMsg;
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strCbcPreferfilename, out strMsg))
            {
                throw new CbcExportException(strMsg);
            }

            CNaturalStringComparer comparer = new CNaturalStringComparer();

            // Sorts the shared list in place by natural order, so Task2 comes before Task10. The
            // fixed-task count used below to number random tasks depends on this order.
            oConjointQuests.Sort((x, y) => comparer.Compare(x.Name, y.Name));

            int lTotNumResp = oDataTable.Count, nCurResp = 1;
            int nNumRows = 0;
            StreamWriter oStreamOut;
            // The using block disposes the writer even when a row throws, so the file is closed
            // but left partly written.
            oStreamOut = new StreamWriter(File.Create(strCbcPreferfilename + ".csv"));
            using (oStreamOut)
            {
                // The header holds the respondent-numbering label, Task, Concept, one column per
                // attribute label and Response. Labels are passed through the CSV formatter.
                oStreamOut.Write(GlobalMethods.FormatCsvString(oJob.RespondentNumbering));
                oStreamOut.Write(",Task,Concept");

                foreach (CAttribute attr in m_oExercise.AttManager)
                {
                    oStreamOut.Write("," + GlobalMethods.FormatCsvString(attr.Label));
                }
                oStreamOut.WriteLine(",Response");

                // With a traditional none, each task gets one extra row, the last, for the none
                // alternative.
                int concepts = m_oExercise.ConceptsPerTask;
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                    concepts++;

                foreach (RespondentRecord oRespRec in oDataTable)
                {
                    oCallback.SendProgress(GlobalMethods.ToPercentage(nCurResp++, lTotNumResp, 100));
                    oCallback.SendMessage("Processing Respondent " + (nCurResp - 1) + " of " + lTotNumResp);

                    // Respondents without any selected task response get no rows and are not
                    // counted.
                    if (!RespHasTaskData(qm, oRespRec))
                    {
                        continue;
                    }

                    CheckDesignInfo(oJob, oRespRec);


                    nNumRows++;

                    // Get the version for this Respondent (only respondents who did random cbc tasks)
                    int nFixedTasks = 0;
                    // nFixedTasks restarts for each respondent and grows as fixed tasks pass in
                    // sorted order.
                    foreach (IQuestion oQuest in oConjointQuests.Where(q => PassesQuestFilter(q.Name)))
                    {
                        int iTask = 0;     // 0-based index of task
                        int iVersion = 0;  // 0-based index into design version
                        int[] alVersion = null;
                        int iConcept = 0;  // 0-based index of task in fixed design
                        switch (oQuest.QuestionType)
                        {
                            case EQuestionType.Enum.CBC_RANDOM_TASK:
                                {                                
                                    // The random task's number is offset by the fixed tasks
                                    // already seen. For example, with 2 fixed tasks earlier and
                                    // random task 3, iTask = 3 + 2 - 1 = 4, printed as Task 5. The
                                    // version offset uses the unshifted number: with 3 concepts
                                    // and 4 attributes, task 3 starts at (3 - 1) * 12 = 24.
                                    int iTaskUsedByResp = int.Parse(oQuest.Name.Substring(sPrefixRandom.Length));
                                    iTask = int.Parse(oQuest.Name.Substring(sPrefixRandom.Length)) + nFixedTasks - 1;
                                    // Design ensures that the versions is 1-based index
                                    m_filDesign.GetVersion(oRespRec.GetInt32("sys_CBCVersion_" + m_oExercise.Name) - 1, out alVersion);
                                    // This was added for a change at v5.7.1 to change the returned design tasks from a subset of just the Shown tasks to always have all the tasks,
                                    // but there are clearly issues with how the random tasks are being selected and recorded in the data files for cases when NTasks != ShownPerResp.
                                    iVersion = (iTaskUsedByResp-1) * m_oExercise.CBCDesignParams.ConceptsPerTask * m_oExercise.AttManager.Count;
                                    break;
                                }
                            case EQuestionType.Enum.CBC_FIXED_TASK:
                                {
                                    // Counted before the number is parsed, so a random task that
                                    // follows sees this fixed task in its offset.
                                    ++nFixedTasks;
                                    // Fixed tasks keep their own 1-based number as the task index,
                                    // and the same zero-based value selects the fixed design
                                    // entry.
                                    iTask = int.Parse(oQuest.Name.Substring(sPrefixFixed.Length)) - 1;
                                    iConcept = int.Parse(oQuest.Name.Substring(sPrefixFixed.Length)) - 1;
                                    break;
                                }
                        }

                        // i is the 1-based concept number. When the traditional none is on, i ==
                        // concepts marks the none row.
                        for (int i = 1; i <= concepts; i++)
                        {
                            // RespondentNumbering
                            oStreamOut.Write(oRespRec.RespondentNumberingValueString + "," + (iTask + 1) + "," + i);

                            switch (oQuest.QuestionType)
                            {
                                // RAND CBC
                                case EQuestionType.Enum.CBC_RANDOM_TASK:
                                    // The none row gets 0 for every attribute. The other rows read
                                    // AttManager.Count codes each from the version.
                                    if ((m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL) && (i == concepts))
                                    {
                                        for (int j = 0; j < m_oExercise.AttManager.Count; j++)
                                        {
                                            oStreamOut.Write("," + 0);
                                        }
                                    }
                                    else
                                    {
                                        for (int j = 0; j < m_oExercise.AttManager.Count; j++)
                                        {
                                            // iVersion carries over between rows, so concept i
                                            // reads the (i - 1)-th block after the task's starting
                                            // offset.
                                            oStreamOut.Write("," + (alVersion[iVersion++] + 1));
                                        }
                                    }
                                    break;

                                // CONSTRUCT CBC
                                case EQuestionType.Enum.CBC_FIXED_TASK:
                                    {
                                        CConjointTask ct = m_oExercise.FixedTaskDesignManager[iConcept];
                                        // For the none row this writes zeros. Because ct has no
                                        // entry at that position, the loop below then writes
                                        // nothing more.
                                        if ((m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL) && (i == concepts))
                                            {
                                                for (int j = 0; j < m_oExercise.AttManager.Count; j++)
                                                {
                                                    oStreamOut.Write("," + 0);
                                                }
                                            }
                                        for (int j = 0, numJ = ct.Count; j < numJ; j++)
                                        {
                                            // Only the design concept whose 1-based position
                                            // equals i is written on this row.
                                            if (i == j + 1)
                                            {
                                                CConjointConcept cc = ct[j];
                                                for (int nAttribute = 0, nNumAtts = cc.Count; nAttribute < nNumAtts; nAttribute++)
                                                {
                                                    if (cc.IsUninitializedAttribute(nAttribute))
                                                    {
                                                        // An attribute with no level either stops the
                                                        // export, with wording that fits the calling screen,
                                                        // or leaves an empty cell.
                                                        switch (ExportPurpose)
                                                        {
                                                            case ECBCDesignExport.Enum.ANALYSIS:
                                                                throw new System.Exception("Could not find a design for '" + oQuest.Name + "'. Please uncheck this field in the Task Filter.");
                                                            case ECBCDesignExport.Enum.EXPORT:
                                                                throw new System.Exception("Could not find a design for '" + oQuest.Name + "'. Please remove this field from the Export Fields list.");
                                                            case ECBCDesignExport.Enum.AUTHORING:
                                                                oStreamOut.Write(",");
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                    else if (cc.IsHiddenAttribute(nAttribute))
                                                    {
                                                        // Hidden attributes are written as 0, and real
                                                        // levels are written 1-based.
                                                        oStreamOut.Write("," + 0);
                                                    }
                                                    else
                                                    {
                                                        oStreamOut.Write("," + (cc[nAttribute] + 1));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }

                            switch (m_oExercise.ResponseType)
                            {
                                // Best-worst writes 1 when this concept is the best answer and -1
                                // when it is the worst. The inner break leaves the switch right
                                // after writing, so ",0" is written only when the concept is
                                // neither. A null answer never equals i.
                                case ECbcResponseType.Enum.BEST_WORST:
                                    if (m_oIncludedFields.Contains(oQuest.Name + "_b") && oDataTable.Columns.Contains(oQuest.Name + "_b"))
                                    {
                                        if ((i == oRespRec.GetNullableInt64(oQuest.Name + "_b")))
                                        {
                                            oStreamOut.Write(",1");
                                            break;
                                        }
                                    }
                                    if (m_oIncludedFields.Contains(oQuest.Name + "_w") && oDataTable.Columns.Contains(oQuest.Name + "_w"))
                                    {
                                        if ((i == oRespRec.GetNullableInt64(oQuest.Name + "_w")))
                                        {
                                            oStreamOut.Write(",-1");
                                            break;
                                        }
                                    }
                                    oStreamOut.Write(",0");
                                    break;
                                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                    // The comparison with a null value is false, so a missing
                                    // answer marks every concept with 0.
                                    oStreamOut.Write("," + (i == oRespRec.GetNullableInt64(oQuest.Name) ? "1" : "0"));
                                    break;
                                case ECbcResponseType.Enum.CONSTANT_SUM:
                                    // The allocation column appears only when it is selected and
                                    // present. A blank value becomes 0.
                                    if (m_oIncludedFields.Contains(oQuest.Name + "_" + i) && oDataTable.Columns.Contains(oQuest.Name + "_" + i))
                                    {
                                        oStreamOut.Write("," + (oRespRec.NotEmpty(oQuest.Name + "_" + i) ? oRespRec[oQuest.Name + "_" + i] : "0"));
                                    }
                                    break;
                            }

                            oStreamOut.WriteLine();
                        }
                    }
                }
            }

            // Reports the base name and the number of respondents written. The file on disk has a
            // .csv extension.
            string strResult = "Successfully created the file\n\n" + strCbcPreferfilename
                + "\n\nwith " + nNumRows + " record" + (nNumRows == 1 ? "." : "s.");

            oCallback.SendMessage(strResult);
        }

        // Exports one file for respondent information and another file for the design
        // Exports one row per respondent with the version and the responses to each task.
        private void WriteDualCSV(CExportJob oJob, List<IQuestion> oConjointQuests, string strExportFolder, RespondentsDataView oDataTable, IReportProgress oCallback)
        {
            // Base path for the two outputs: name_design.csv and name_responses.csv.
            string strCBCdesignPreferfilename = System.IO.Path.Combine(strExportFolder, m_oExercise.Name);

            // the design file is not exported in a subfolder of the data export folder
            string pathToDesignFile = CGlobalVariables.Singleton.Study.Path
                                + "\\" + CGlobalVariables.Singleton.Study.Name
                                + this.m_oExercise.DesignFileNameSuffix;

            int nRecCount = 0;

            // Fails early when random tasks are selected but the design file is missing.
            CheckForDesignFile(strCBCdesignPreferfilename);

            // Export the design file
            // Accept a subset of internal respondents who were required to do the fixed versions
            // Respondents doing random versions export the complete design.            
            if (m_filDesign != null)
            {
                // m_filDesign exists only when random tasks are selected. A fixed-only export
                // therefore writes no design CSV, even though the result message names one.
                m_filDesign.ExportDesignFileExcludingFiltered(m_oRandom, pathToDesignFile, m_oFixed, m_oExercise.AttManager, m_oExercise.FixedTaskDesignManager, strCBCdesignPreferfilename + "_design.csv", m_oExercise, ExportPurpose);
            }

            // Export the comma delimited response fields file
            using (StreamWriter filStreamOut = new StreamWriter(File.Create(strCBCdesignPreferfilename + "_responses.csv")))
            {
                // Columns in data file
                filStreamOut.Write(oJob.RespondentNumbering + ",");
                // Column for the respondent's design version, written unchanged from the data.
                filStreamOut.Write("Version"); // all version values start with 1                
                // Constant-sum columns run from _1 to concepts. The traditional none adds one
                // more.
                int concepts = m_oExercise.ConceptsPerTask;
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                    concepts++;
                // Header columns for the fixed tasks come in fixed-design order, task 1 upward.
                // The row loop below must follow the same order and the same conditions, or values
                // fall under the wrong headings.
                if (m_oFixed.Count > 0)
                {
                    CFixedTaskDesignManager ctm = m_oExercise.FixedTaskDesignManager;
                    for (int i = 0; i < ctm.Count; i++)
                    {
                        string fieldName = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK) + (i + 1);
                        if (m_oFixed.Contains(fieldName))
                        {
                            switch (m_oExercise.ResponseType)
                            {
                                case ECbcResponseType.Enum.BEST_WORST:
                                    if (m_oIncludedFields.Contains(fieldName + "_b"))
                                    {
                                        filStreamOut.Write("," + fieldName + "_b");
                                    }
                                    if (m_oIncludedFields.Contains(fieldName + "_w"))
                                    {
                                        filStreamOut.Write("," + fieldName + "_w");
                                    }
                                    break;
                                case ECbcResponseType.Enum.CONSTANT_SUM:
                                    for (int j = 0; j < concepts; j++)
                                    {
                                        if (m_oIncludedFields.Contains(fieldName + "_" + (j + 1)))
                                        {
                                            filStreamOut.Write("," + fieldName + "_" + (j + 1));
                                        }
                                    }
                                    break;

                                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                    // For discrete choice the task column is written without
                                    // checking the export fields. The row loop does the same.
                                    filStreamOut.Write("," + fieldName);
                                    break;
                            }

                            if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                            {
                                if (oDataTable.Columns.Contains(fieldName + "_none"))  // maybe redundant check, but it's a simple check anyway
                                {
                                    filStreamOut.Write("," + fieldName + "_none");
                                }
                            }
                        }
                    }
                }
                // Random-task header columns follow the fixed ones, numbered from 1 up to the
                // exercise's random task count. Only selected tasks appear.
                if (m_oRandom.Count > 0)
                {
                    for (int i = 0; i < m_oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, CGlobalVariables.Singleton.Study.QuestionManager); i++)
                    {
                        string fieldName = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK) + (i + 1);
                        if (m_oRandom.Contains(fieldName))
                        {
                            switch (m_oExercise.ResponseType)
                            {
                                case ECbcResponseType.Enum.BEST_WORST:
                                    if (m_oIncludedFields.Contains(fieldName + "_b"))
                                    {
                                        filStreamOut.Write("," + fieldName + "_b");
                                    }
                                    if (m_oIncludedFields.Contains(fieldName + "_w"))
                                    {
                                        filStreamOut.Write("," + fieldName + "_w");
                                    }
                                    break;
                                case ECbcResponseType.Enum.CONSTANT_SUM:
                                    for (int j = 0; j < concepts; j++)
                                    {
                                        if (m_oIncludedFields.Contains(fieldName + "_" + (j + 1)))
                                        {
                                            filStreamOut.Write("," + fieldName + "_" + (j + 1));
                                        }
                                    }
                                    break;

                                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                    filStreamOut.Write("," + fieldName);
                                    break;
                            }
                            if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                            {
                                if (oDataTable.Columns.Contains(fieldName + "_none"))  // maybe redundant check, but it's a simple check anyway
                                {
                                    filStreamOut.Write("," + fieldName + "_none");
                                }
                            }
                        }
                    }
                }

                // Ends the header row.
                filStreamOut.WriteLine();

                // Rows in data file
                int lTotNumResp = oDataTable.Count, nCurResp = 1;
                // For loop through dataobject rows
                foreach (RespondentRecord oRespRec in oDataTable.AsEnumerable())
                {
                    oCallback.SendProgress(GlobalMethods.ToPercentage(nCurResp++, lTotNumResp, 100));
                    oCallback.SendMessage("Processing Respondent " + (nCurResp - 1) + " of " + lTotNumResp);

                    // Respondents with no selected task data are left out of the file and the
                    // count. CheckDesignInfo may throw and stop the whole export.
                    if (RespHasTaskData(CGlobalVariables.Singleton.Study.QuestionManager, oRespRec))
                    {
                        CheckDesignInfo(oJob, oRespRec);

                        nRecCount++;

                        // build up response fields
                        filStreamOut.Write(oRespRec.RespondentNumberingValueString);
                        // Read as a 64-bit integer, so a null version throws here.
                        filStreamOut.Write("," + oRespRec.GetInt64("sys_CBCVersion_" + m_oExercise.Name)); // version

                        // The row mirrors the header: fixed tasks first, then random tasks, under
                        // the same selection tests.
                        if (m_oFixed.Count > 0)
                        {
                            CFixedTaskDesignManager ctm = m_oExercise.FixedTaskDesignManager;
                            for (int i = 0; i < ctm.Count; i++)
                            {
                                string fieldName = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK) + (i + 1);
                                if (m_oFixed.Contains(fieldName))
                                {
                                    switch (m_oExercise.ResponseType)
                                    {
                                        case ECbcResponseType.Enum.BEST_WORST:
                                            if (m_oIncludedFields.Contains(fieldName + "_b") && oDataTable.Columns.Contains(fieldName + "_b"))
                                            {
                                                filStreamOut.Write("," + oRespRec[fieldName + "_b"]);
                                            }
                                            if (m_oIncludedFields.Contains(fieldName + "_w") && oDataTable.Columns.Contains(fieldName + "_w"))
                                            {
                                                filStreamOut.Write("," + oRespRec[fieldName + "_w"]);
                                            }
                                            break;
                                        case ECbcResponseType.Enum.CONSTANT_SUM:
                                            for (int j = 0; j < concepts; j++)
                                            {
                                                if (m_oIncludedFields.Contains(fieldName + "_" + (j + 1)) && oDataTable.Columns.Contains(fieldName + "_" + (j + 1)))
                                                {
                                                    filStreamOut.Write("," + oRespRec[fieldName + "_" + (j + 1)]);
                                                }
                                            }
                                            break;

                                        case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                            filStreamOut.Write("," + oRespRec[fieldName]);
                                            break;
                                    }

                                    if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                                    {
                                        if (oDataTable.Columns.Contains(fieldName + "_none"))  // maybe redundant check, but it's a simple check anyway
                                        {
                                            filStreamOut.Write("," + oRespRec[fieldName + "_none"]);
                                        }
                                    }
                                }
                            }
                        }

                        if (m_oRandom.Count > 0)
                        {
                            for (int i = 0; i < m_oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, CGlobalVariables.Singleton.Study.QuestionManager); i++)
                            {
                                string fieldName = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK) + (i + 1);
                                if (m_oRandom.Contains(fieldName))
                                {
                                    switch (m_oExercise.ResponseType)
                                    {
                                        case ECbcResponseType.Enum.BEST_WORST:
                                            if (m_oIncludedFields.Contains(fieldName + "_b") && oDataTable.Columns.Contains(fieldName + "_b"))
                                            {
                                                filStreamOut.Write("," + oRespRec[fieldName + "_b"]);
                                            }
                                            if (m_oIncludedFields.Contains(fieldName + "_w") && oDataTable.Columns.Contains(fieldName + "_w"))
                                            {
                                                filStreamOut.Write("," + oRespRec[fieldName + "_w"]);
                                            }
                                            break;
                                        case ECbcResponseType.Enum.CONSTANT_SUM:
                                            for (int j = 0; j < concepts; j++)
                                            {
                                                if (m_oIncludedFields.Contains(fieldName + "_" + (j + 1)) && oDataTable.Columns.Contains(fieldName + "_" + (j + 1)))
                                                {
                                                    filStreamOut.Write("," + oRespRec[fieldName + "_" + (j + 1)]);
                                                }
                                            }
                                            break;

                                        case ECbcResponseType.Enum.DISCRETE_CHOICE:
                                            filStreamOut.Write("," + oRespRec[fieldName]);
                                            break;
                                    }
                                    if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                                    {
                                        if (oDataTable.Columns.Contains(fieldName + "_none"))  // maybe redundant check, but it's a simple check anyway
                                        {
                                            filStreamOut.Write("," + oRespRec[fieldName + "_none"]);
                                        }
                                    }
                                }
                            }
                        }
                        // One line per respondent that passed RespHasTaskData.
                        filStreamOut.WriteLine();
                    }
                } // for each row in data object
            } // using

            string strResult = "Successfully created the file\n\n" + strCBCdesignPreferfilename
                + "_design.csv\nand the file\n" + strCBCdesignPreferfilename + "_responses.csv"
                + "\nwith " + nRecCount + " record" + (nRecCount == 1 ? "." : "s.");

            oCallback.SendMessage(strResult);
        }

        /// <summary>
        /// Element name used when this export is copied to the clipboard as XML.
        /// </summary>
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Written as the version attribute. SetElement accepts only an element carrying this exact
        /// value.
        /// </summary>
        private const String ClipboardXmlCurrentVersion = "1";
        public const String ClipboardXmlElementName = "ccbcchoexport";
        /// <summary>
        /// Builds the clipboard element with the export name, the exercise name and one exportfield
        /// child per field.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("exportname", ExportName),
                new XElement("exercisename", ExerciseName),
                new XElement("exportfields", ExportFields.Select(x => new XElement("exportfield", x)))
            );
        }

        /// <summary>
        /// Restores settings from a clipboard element. An element with another name or version is
        /// ignored and the settings stay unchanged. A matching one replaces ExportFields with a new
        /// list.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                ExportName = xml.Element("exportname").Text();
                ExerciseName = xml.Element("exercisename").Text();
                ExportFields = new List<string>();
                foreach (XElement item in xml.Element("exportfields").Elements("exportfield"))
                    ExportFields.Add(item.Text());
            }
        }
    }

}
