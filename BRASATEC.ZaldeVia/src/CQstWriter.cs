/*
 * Writes a study to one text file: a header line, a line of fixed-width section offsets, then a
 * series of rendered item sections, each followed by a delimiter line. Every item is rendered with
 * one key table, which is filled at construction and can be reset so that each key maps to itself.
 * Many sections need byte offsets that are known only after later sections are written. WriteQst
 * therefore records positions as it writes, stores them on the study's managers, exercises,
 * questions and conditional relations, and then seeks back to overwrite placeholders and earlier
 * sections in place. Dispose closes the file if WriteQst stops early.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class CQstWriter : IDisposable
    {
        /// <summary>
        /// Set once keys map to themselves. WriteQst then writes 0 in the header field that
        /// otherwise holds a fixed number.
        /// </summary>
        private bool m_bUnobfuscated;
        /// <summary>
        /// The key translation table handed to every item. Keys missing from it make rendering
        /// throw.
        /// </summary>
        private readonly Dictionary<string, string> m_oObfuscationKeys = new Dictionary<string, string>();
        private StreamWriter m_qstWriter = null;

        /// <summary>
        /// Fills the key table with its default translations.
        /// </summary>
        public CQstWriter()
        {
            InitHash.InitializeHash(this.m_oObfuscationKeys);
        }

        /// <summary>
        /// The current byte position in the open file. It is usable as a section offset only
        /// because the writer flushes after every write.
        /// </summary>
        public int ByteOffset
        {
            get
            {
                return (int)this.m_qstWriter.BaseStream.Position;
            }
        }

        /// <summary>
        /// Does nothing once the writer is closed, so both WriteQst and Dispose can call it.
        /// </summary>
        private void CloseFile()
        {
            if (this.m_qstWriter != null)
            {
                this.m_qstWriter.Close();
                this.m_qstWriter.Dispose();
                this.m_qstWriter = null;
            }
        }

        private void CreateFile(string strFilename)
        {
            // FileMode.Create replaces any existing file. AutoFlush keeps BaseStream.Position
            // equal to the bytes written so far. The UTF-8 encoding writes no byte-order mark, so
            // offsets count from the first header character, and the one-character newline keeps
            // each line end to one byte.
            this.m_qstWriter = new StreamWriter(new FileStream(strFilename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite), new UTF8Encoding(false), 0x1000) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// Points every question of the given type whose exercise name matches at one offset.
        /// Callers pass the current position just before writing that exercise's template, so all
        /// such questions share that template section.
        /// </summary>
        private void SetGenericQuestQstOffsets(CQuestionManager oQuestMgr, EQuestionType.Enum enumQType, int lOffset, string strExerciseName)
        {
            foreach (IQuestion question in oQuestMgr)
            {
                if ((question.QuestionType == enumQType) && (GlobalMethods.ExerciseNameFromQName(question.Name) == strExerciseName))
                {
                    question.QstOffset = lOffset;
                }
            }
        }

        /// <summary>
        /// Rebuilds the default table. Only when the application folder holds the named CSV file
        /// does it make every key map to itself, so keys render as stored, and set the flag; it
        /// returns whether that happened. Without the file, the table keeps its default values and
        /// the flag is left as it was.
        /// </summary>
        public bool Unobfuscate()
        {
            this.m_oObfuscationKeys.Clear();
            InitHash.InitializeHash(this.m_oObfuscationKeys);
            if (File.Exists(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "unobfus_qst.csv")))
            {
                this.m_bUnobfuscated = true;
                // The keys are copied out first, so the loop does not enumerate the dictionary it
                // is writing to.
                string[] array = new string[this.m_oObfuscationKeys.Count];
                this.m_oObfuscationKeys.Keys.CopyTo(array, 0);
                foreach (string str in array)
                {
                    this.m_oObfuscationKeys[str] = str;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the file, writes it completely and closes it. As a side effect, it changes
        /// QstOffset values on the study's managers, exercises, questions and conditional
        /// relations.
        /// </summary>
        public void WriteQst(CStudy oStudy, string strFilename, bool bForCapi, string strLayoutVersion, string strPasswordVersion)
        {
            int num = 0;
            // 64 spaces reserve room in the header for a value patched in at the end. num holds
            // the QA settings offset and is still 0 when the offsets line is first written.
            string str = new string(' ', 0x40);
            CQstItemFactory factory = new CQstItemFactory();
            CSymbolTables activeSymbolTable = CSymbolTables.ActiveSymbolTable ?? new CSymbolTables(CSymbolTables.SymbolTypes.AUTHORING);
            bool flag = oStudy.IsLicensed();
            CACAManager aCAManager = oStudy.ACAManager;
            CAcbcManager acbcManager = oStudy.AcbcManager;
            CCBCManager cBCManager = oStudy.CBCManager;
            CCVAManager cVAManager = oStudy.CVAManager;
            CListManager listManager = oStudy.ListManager;
            CMaxDiffManager maxDiffManager = oStudy.MaxDiffManager;
            CQuestionManager questionManager = oStudy.QuestionManager;
            this.CreateFile(strFilename);
            this.m_qstWriter.Write(oStudy.Name);
            this.m_qstWriter.Write("," + questionManager.QuestionCount);
            this.m_qstWriter.Write(",8_4_8");
            // The +1 skips the comma written in front of the placeholder, so this is where the
            // placeholder's first space lands.
            long num2 = this.ByteOffset + 1L;
            this.m_qstWriter.Write("," + str);
            this.m_qstWriter.Write("," + strLayoutVersion);
            this.m_qstWriter.Write("," + strPasswordVersion);
            if (this.m_bUnobfuscated)
            {
                this.m_qstWriter.Write("," + 0);
            }
            else
            {
                this.m_qstWriter.Write("," + 1444230147);
            }
            if (bForCapi)
            {
                this.m_qstWriter.Write(",1");
            }
            else
            {
                this.m_qstWriter.Write(",0");
            }
            // The license field is 0 for a licensed study outside lab and academic licenses, 2 for
            // a licensed lab or academic one, and 1 when unlicensed. WriteSectionDelimiter uses
            // the same test to choose its form.
            if (flag)
            {
                if (!(CGlobalVariables.Singleton.LicenseManager.IsLab || CGlobalVariables.Singleton.LicenseManager.IsAcademic))
                {
                    this.m_qstWriter.Write(",0");
                }
                else
                {
                    this.m_qstWriter.Write(",2");
                }
            }
            else
            {
                this.m_qstWriter.Write(",1");
            }
            this.WriteBlankLines(1);
            // Seven offsets are written now with whatever values the managers still hold, in this
            // order: lists, ACA, quota, QA settings, ACBC, random blocks, loops. They are
            // overwritten at the end, and that overwrite stays aligned only if GetPaddedString
            // gives the same width both times.
            long num3 = this.ByteOffset;
            this.m_qstWriter.Write(GlobalMethods.GetPaddedString(listManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(aCAManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.QuotaQstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(num, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(acbcManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.RandomBlocksQstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.LoopQstOffset, 9));
            this.WriteBlankLines(1);
            // The question manager section is written here and rewritten at the end, once every
            // question's QstOffset has been set by the later sections.
            long byteOffset = this.ByteOffset;
            this.WriteQstItem(questionManager.GetQstObject(activeSymbolTable));
            this.WriteSectionDelimiter(flag);
            this.WriteQstItem(oStudy.FormatSettings.GetQstObject(activeSymbolTable, flag));
            this.WriteSectionDelimiter(flag);
            this.WriteQstItem(oStudy.FormatSettings.ErrMsgManager.GetQstObject(activeSymbolTable));
            this.WriteSectionDelimiter(flag);
            // Each optional section records its start offset before it is written. An absent
            // section gets offset 0, which the final offsets line then shows.
            if (questionManager.RandomBlocks.Count > 0)
            {
                questionManager.RandomBlocksQstOffset = this.ByteOffset;
                this.WriteQstItem(questionManager.GetRandomBlocksQstObject(activeSymbolTable));
                this.WriteSectionDelimiter(flag);
            }
            else
            {
                questionManager.RandomBlocksQstOffset = 0;
            }
            if (questionManager.Loops.Count > 0)
            {
                questionManager.LoopQstOffset = this.ByteOffset;
                this.WriteQstItem(questionManager.GetLoopQstObject(activeSymbolTable));
                this.WriteSectionDelimiter(flag);
            }
            else
            {
                questionManager.LoopQstOffset = 0;
            }
            if (listManager.Count > 0)
            {
                listManager.QstOffset = this.ByteOffset;
                this.WriteQstItem(listManager.GetQstObject(activeSymbolTable));
                this.WriteSectionDelimiter(flag);
            }
            else
            {
                listManager.QstOffset = 0;
            }
            if (questionManager.GetNumQuestionsOfType(EQuestionType.Enum.QUOTA) > 0)
            {
                questionManager.QuotaQstOffset = this.ByteOffset;
                this.WriteQstItem(questionManager.GetQuotaQstObject());
                this.WriteSectionDelimiter(flag);
            }
            else
            {
                questionManager.QuotaQstOffset = 0;
            }
            // For ACA, the manager object goes first, then each exercise's own object and
            // templates. Each template's offset is given to the matching questions just before the
            // template is written, and the importance template is written only when default
            // importances are used.
            if (aCAManager.Count > 0)
            {
                aCAManager.QstOffset = this.ByteOffset;
                this.WriteQstItem(aCAManager.GetQstObject());
                this.WriteSectionDelimiter(flag);
                for (int i = 0; i < aCAManager.Count; i++)
                {
                    CAcaExercise exercise = aCAManager[i];
                    exercise.QstOffset = this.ByteOffset;
                    this.WriteQstItem(exercise.GetQstObject(activeSymbolTable));
                    this.WriteSectionDelimiter(flag);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACA_RATING, this.ByteOffset, exercise.Name);
                    this.WriteQstItem(exercise.ACARatTemplate.GetQstObject(activeSymbolTable));
                    this.WriteSectionDelimiter(flag);
                    if (exercise.UseDefaultImportances)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACA_IMPORTANCE, this.ByteOffset, exercise.Name);
                        this.WriteQstItem(exercise.ACAImpTemplate.GetQstObject(activeSymbolTable));
                        this.WriteSectionDelimiter(flag);
                    }
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACA_PAIR, this.ByteOffset, exercise.Name);
                    this.WriteQstItem(exercise.ACAParTemplate.GetQstObject(activeSymbolTable, exercise));
                    this.WriteSectionDelimiter(flag);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACA_CALIBRATION, this.ByteOffset, exercise.Name);
                    this.WriteQstItem(exercise.ACACalTemplate.GetQstObject(activeSymbolTable, exercise));
                    this.WriteSectionDelimiter(flag);
                }
                // Second pass: remember the end, then seek back and rewrite the manager object and
                // each exercise object in place, so values set during the loop, such as each
                // exercise's QstOffset, can be reflected. The bytes are overwritten directly, so
                // each regenerated text has to be exactly as long as the first, or the sections
                // that follow are damaged.
                long num6 = this.ByteOffset;
                this.m_qstWriter.BaseStream.Position = aCAManager.QstOffset;
                this.WriteQstItem(aCAManager.GetQstObject());
                for (int i = 0; i < aCAManager.Count; i++)
                {
                    CAcaExercise exercise2 = aCAManager[i];
                    this.m_qstWriter.BaseStream.Position = exercise2.QstOffset;
                    this.WriteQstItem(exercise2.GetQstObject(activeSymbolTable));
                }
                // Resume appending after the last section.
                this.m_qstWriter.BaseStream.Position = num6;
            }
            else
            {
                aCAManager.QstOffset = 0;
            }
            if (cBCManager.Count > 0)
            {
                // The start offsets of the CBC task templates are kept in this list. Each template
                // is followed by its conditional texts, whose offsets are set only as those texts
                // are written.
                List<long> list = new List<long>();
                for (int i = 0; i < cBCManager.Count; i++)
                {
                    CCbcExercise exercise3 = cBCManager.GetExercise(i);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.CBC_FIXED_TASK, this.ByteOffset, exercise3.Name);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.CBC_RANDOM_TASK, this.ByteOffset, exercise3.Name);
                    list.Add(this.ByteOffset);
                    this.WriteQstItem(exercise3.CBCTaskTemplate.GetQstObject(oStudy, activeSymbolTable, exercise3));
                    this.WriteSectionDelimiter(flag);
                    this.WriteConditionalText(exercise3.AttManager.CondRelManager, exercise3.AttManager.LevelCounts, flag, activeSymbolTable);
                }
                // The templates were written before their conditional text offsets were set, so
                // each is rewritten at its recorded offset, again with the same length required.
                long num7 = this.ByteOffset;
                for (int i = 0; i < cBCManager.Count; i++)
                {
                    CCbcExercise exercise4 = cBCManager.GetExercise(i);
                    this.m_qstWriter.BaseStream.Position = list[i];
                    this.WriteQstItem(exercise4.CBCTaskTemplate.GetQstObject(oStudy, activeSymbolTable, exercise4));
                }
                this.m_qstWriter.BaseStream.Position = num7;
            }
            // CVA follows the same two-pass pattern as CBC.
            if (cVAManager.Count > 0)
            {
                List<long> list2 = new List<long>();
                for (int i = 0; i < cVAManager.Count; i++)
                {
                    CCvaExercise exercise5 = cVAManager.GetExercise(i);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.CVA, this.ByteOffset, exercise5.Name);
                    list2.Add(this.ByteOffset);
                    this.WriteQstItem(exercise5.TaskTemplate.GetQstObject(oStudy, activeSymbolTable, exercise5));
                    this.WriteSectionDelimiter(flag);
                    this.WriteConditionalText(exercise5.AttManager.CondRelManager, exercise5.AttManager.LevelCounts, flag, activeSymbolTable);
                }
                long num8 = this.ByteOffset;
                for (int i = 0; i < cVAManager.Count; i++)
                {
                    CCvaExercise exercise6 = cVAManager.GetExercise(i);
                    this.m_qstWriter.BaseStream.Position = list2[i];
                    this.WriteQstItem(exercise6.TaskTemplate.GetQstObject(oStudy, activeSymbolTable, exercise6));
                }
                this.m_qstWriter.BaseStream.Position = num8;
            }
            // MaxDiff exercises are written once, with no rewrite.
            for (int i = 0; i < maxDiffManager.Count; i++)
            {
                CMaxDiffExercise exercise7 = maxDiffManager.GetExercise(i);
                this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.MAXDIFF, this.ByteOffset, exercise7.Name);
                this.WriteQstItem(exercise7.GetQstObject(oStudy, activeSymbolTable));
                this.WriteSectionDelimiter(flag);
            }
            // A question with its own section gets that section's offset here, which replaces any
            // template offset set for it above.
            foreach (IQuestion question in questionManager)
            {
                if (question.HasQstObject)
                {
                    question.QstOffset = this.ByteOffset;
                    this.WriteQstItem(question.GetQstObject(activeSymbolTable));
                    this.WriteSectionDelimiter(flag);
                }
            }
            // For ACBC, the manager object goes first. Each exercise then writes its object, its
            // conditional texts, its BYO template and each optional template whose design count is
            // above zero. The manager and exercise objects are then rewritten in place, as for
            // ACA.
            if (acbcManager.Count > 0)
            {
                acbcManager.QstOffset = this.ByteOffset;
                this.WriteQstItem(acbcManager.GetQstObject());
                this.WriteSectionDelimiter(flag);
                for (int i = 0; i < acbcManager.Count; i++)
                {
                    CAcbcExercise exercise8 = acbcManager.GetExercise(i);
                    exercise8.QstOffset = this.ByteOffset;
                    this.WriteQstItem(exercise8.GetQstObject(oStudy, activeSymbolTable));
                    this.WriteSectionDelimiter(flag);
                    this.WriteConditionalText(exercise8.AttributeListManager.CondRelManager, exercise8.GetLevelCounts(), flag, activeSymbolTable);
                    this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_BYO, this.ByteOffset, exercise8.Name);
                    this.WriteQstItem(exercise8.ByoTemplate.GetQstObject(activeSymbolTable, exercise8));
                    this.WriteSectionDelimiter(flag);
                    if (exercise8.DesignParams.NumScreeners > 0)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_SCREENING, this.ByteOffset, exercise8.Name);
                        this.WriteQstItem(exercise8.ScreenerTemplate.GetQstObject(oStudy, activeSymbolTable, exercise8));
                        this.WriteSectionDelimiter(flag);
                    }
                    if (exercise8.DesignParams.NumMustHaves > 0)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_MUST_HAVE, this.ByteOffset, exercise8.Name);
                        this.WriteQstItem(exercise8.MustHaveTemplate.GetQstObject(oStudy, activeSymbolTable, exercise8));
                        this.WriteSectionDelimiter(flag);
                    }
                    if (exercise8.DesignParams.NumUnacceptables > 0)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_UNACCEPTABLE, this.ByteOffset, exercise8.Name);
                        this.WriteQstItem(exercise8.UnacceptableTemplate.GetQstObject(oStudy, activeSymbolTable, exercise8));
                        this.WriteSectionDelimiter(flag);
                    }
                    if (exercise8.DesignParams.MaxProdsIntoChoiceSets > 0)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_CHOICE_TASK, this.ByteOffset, exercise8.Name);
                        this.WriteQstItem(exercise8.TournamentTemplate.GetQstObject(oStudy, activeSymbolTable, exercise8));
                        this.WriteSectionDelimiter(flag);
                    }
                    if (exercise8.DesignParams.NumCalibs > 0)
                    {
                        this.SetGenericQuestQstOffsets(questionManager, EQuestionType.Enum.ACBC_CALIBRATION, this.ByteOffset, exercise8.Name);
                        this.WriteQstItem(exercise8.CalibrationTemplate.GetQstObject(oStudy, activeSymbolTable, exercise8));
                        this.WriteSectionDelimiter(flag);
                    }
                }
                long num9 = this.ByteOffset;
                this.m_qstWriter.BaseStream.Position = acbcManager.QstOffset;
                this.WriteQstItem(acbcManager.GetQstObject());
                for (int i = 0; i < acbcManager.Count; i++)
                {
                    CAcbcExercise exercise9 = acbcManager.GetExercise(i);
                    this.m_qstWriter.BaseStream.Position = exercise9.QstOffset;
                    this.WriteQstItem(exercise9.GetQstObject(oStudy, activeSymbolTable));
                }
                this.m_qstWriter.BaseStream.Position = num9;
            }
            else
            {
                acbcManager.QstOffset = 0;
            }
            // QA settings section: its offset fills the fourth header slot. AddItem drops any null
            // that the managers return, and restart_with_cookies appears only when cookie restart
            // is allowed.
            num = this.ByteOffset;
            CQstObject item = new CQstObject {
                QstType = "QA_Settings"
            };
            item.AddItem("passwords", oStudy.PasswordManager.GetQstObject(oStudy.MergedFieldManager, activeSymbolTable));
            item.AddItem("pass_in_data", oStudy.PassInFieldManager.GetQstObject(activeSymbolTable));
            if (oStudy.AllowCookieRestart)
            {
                item.AddItem("restart_with_cookies", factory.GetNewLong(1));
            }
            this.WriteQstItem(item);
            this.WriteSectionDelimiter(flag);
            // The reserved field is still 64 spaces, so this test holds and
            // GlobalMethods.SHA256Hash is called on the file name. Its result is written over the
            // spaces, starting at the saved position.
            if (string.IsNullOrWhiteSpace(str))
            {
                str = GlobalMethods.SHA256Hash(strFilename);
            }
            this.m_qstWriter.BaseStream.Position = num2;
            this.m_qstWriter.Write(str);
            // Overwrite the offsets line with the final values, in the same order as before.
            this.m_qstWriter.BaseStream.Position = num3;
            this.m_qstWriter.Write(GlobalMethods.GetPaddedString(listManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(aCAManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.QuotaQstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(num, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(acbcManager.QstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.RandomBlocksQstOffset, 9));
            this.m_qstWriter.Write("," + GlobalMethods.GetPaddedString(questionManager.LoopQstOffset, 9));
            // Rewrite the question manager section now that every question's offset is final. The
            // rewrite must keep the section's original length.
            this.m_qstWriter.BaseStream.Position = byteOffset;
            this.WriteQstItem(questionManager.GetQstObject(activeSymbolTable));
            this.CloseFile();
        }

        private void WriteBlankLines(int lNumBlankLines)
        {
            this.m_qstWriter.Write(new string('\n', lNumBlankLines));
        }

        /// <summary>
        /// For each conditional relation, walks its texts for the given level counts. A non-empty
        /// text is translated by ScriptMethods.ESTEP, written as a string section and its offset
        /// stored on the relation. An empty text gets offset 0 and writes nothing.
        /// </summary>
        private void WriteConditionalText(CCondRelManager oCondRelMgr, CLongArray oLevelCounts, bool bIsLicensed, CSymbolTables oSymbolTables)
        {
            CTuple tuple = null;
            string strInfixString = "";
            CQstItemFactory factory = new CQstItemFactory();
            for (int i = 0; i < oCondRelMgr.Count; i++)
            {
                ICondRel rel = oCondRelMgr[i];
                rel.InitializeTextIterator(oLevelCounts);
                while (rel.GetNextText(ref tuple, ref strInfixString))
                {
                    if (strInfixString != "")
                    {
                        rel.SetConditionalTextQstOffset(tuple, this.ByteOffset);
                        this.WriteQstItem(factory.GetNewString(ScriptMethods.ESTEP(strInfixString, oSymbolTables)));
                        this.WriteSectionDelimiter(bIsLicensed);
                    }
                    else
                    {
                        rel.SetConditionalTextQstOffset(tuple, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the item with the current key table and ends it with one newline.
        /// </summary>
        private void WriteQstItem(IQstItem oQstItem)
        {
            string str = oQstItem.GetQstText(this.m_oObfuscationKeys);
            this.m_qstWriter.WriteLine(str);
        }

        /// <summary>
        /// Chooses between two delimiter forms with the same license test as the header field.
        /// </summary>
        private void WriteSectionDelimiter(bool bIsLicensed)
        {
            if (bIsLicensed && !(CGlobalVariables.Singleton.LicenseManager.IsLab || CGlobalVariables.Singleton.LicenseManager.IsAcademic))
            {
                this.m_qstWriter.WriteLine("<\0\0/>");
            }
            else
            {
                this.m_qstWriter.WriteLine("<\0/>");
            }
        }

        public void Dispose()
        {
            this.CloseFile();
        }
    }
}
