using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    //===========================Class CAttFile=======================================//
    public class CAttFile
    {
        /// <summary>
        /// Stays null until OpenFile succeeds, and every writer dereferences it, so OpenFile must
        /// come first.
        /// </summary>
        CoUtf8File m_oFile;

        /// <summary>
        /// The writers enumerate it and index it by attribute position; it is never set by
        /// OpenFile, only cleared by CloseFile.
        /// </summary>
        public CAttributeManager AttributeManager { get; set; }
        //---------------------------------------------------------------------//
        public void CloseFile()
        {
            // Cleared together with the file, so a reused instance must be given a manager again
            // before writing.
            AttributeManager = null;

            if (m_oFile != null)
            {
                m_oFile.Close();
                // Nulling the field makes a second CloseFile call, or the finalizer, skip the
                // close.
                m_oFile = null;
            }
        }
        //---------------------------------------------------------------------//
        public void OpenFile(String strFilename)
        {
            try
            {
                // Only AccessViolationException is rewrapped below; any other exception from
                // Create propagates unchanged.
                m_oFile = new CoUtf8File();
                m_oFile.Create(strFilename, true);
            }
            catch (System.AccessViolationException a)
            {
                // The new exception keeps the original message text and adds the file name, but
                // does not carry the original exception as an inner one.
                throw new Exception(a.Message + "\n\nCan't write to the file:\n\n" + strFilename + "\n\nMake sure that no other programs have this file open and that the file is not read only.");
            }
        }

        //---------------------------------------------------------------------//
        public void WriteAttributeSection()
        {
            // For each attribute, every level writes one label line and one blank line, and an
            // extra blank line follows the attribute's last level.
            foreach (CAttribute oAtt in AttributeManager)
            {
                for (int j = 0; j < oAtt.LevelCount; j++)
                {
                    String strTemp = oAtt.GetLevel(j).Label;

                    // Truncate long level labels.
                    //
                    if (strTemp.Length > 256)
                    {
                        // A label longer than 256 characters is cut to 256 and then trimmed at the
                        // end, so it can end up shorter than 256.
                        strTemp = strTemp.Substring(0, 256);
                        strTemp = strTemp.TrimEnd();
                    }

                    // An empty label is written as ":" so that no level produces an empty label
                    // line.
                    if (strTemp == "")
                        strTemp = ":";
                    m_oFile.WriteLine(strTemp);
                    m_oFile.WriteBlankLines(1);
                }
                m_oFile.WriteBlankLines(1);
            }
        }
        //---------------------------------------------------------------------//
        public void WriteAttributeSectionMaxDiff(CPredefinedList oPList)
        {
            // The bound stops at Count - 2, so the list's last item is never written, and a list
            // with one item or none writes nothing; with Count 4, items 0, 1 and 2 are written.
            for (int j = 0; j <= oPList.Count - 2; j++)
            {

                String strTemp = oPList[j].Label;

                // Truncate long level labels.
                //
                if (strTemp.Length > 256)
                {
                    strTemp = strTemp.Substring(0, 256);
                    strTemp = strTemp.TrimEnd();
                }
                if (strTemp == "")
                {
                    strTemp = ":";
                }

                // Each label is written twice, with one blank line between the two copies.
                m_oFile.WriteLine(strTemp);
                m_oFile.WriteBlankLines(1);
                m_oFile.WriteLine(strTemp);

                // Two blank lines separate consecutive pairs but do not follow the last one; with
                // Count 4 they come after j = 0 and j = 1 only.
                if (j < oPList.Count - 2)
                    m_oFile.WriteBlankLines(2);
            }
        }
        //---------------------------------------------------------------------//
        public void WriteAttributeLabelSection()
        {
            // A section marker line, then a line holding the number of attributes.
            m_oFile.WriteLine("/@");
            m_oFile.WriteLine(AttributeManager.Count.ToString());

            foreach (CAttribute oAtt in AttributeManager)
            {
                // For each attribute, one line gives the level count and label, and the next lists
                // the level numbers joined by two spaces; three levels give "1  2  3".
                m_oFile.WriteLine(oAtt.LevelCount + " " + oAtt.Label);
                m_oFile.Write("1");
                for (int k = 2; k <= oAtt.LevelCount; k++)
                    m_oFile.Write("  " + k);
                m_oFile.WriteBlankLines(1);
            }
        }
        //---------------------------------------------------------------------//
        public void WriteCbcQuestionNameSection(CQuestionManager oQuestMgr, CCbcExercise oExercise, RespondentsDataView oData)
        {
            // A question belongs to this exercise when its name starts with the exercise name plus
            // an underscore.
            String strPrefix = oExercise.Name + "_";
            String strFixedTaskPrefix = oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
            String strRandomTaskPrefix = oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);
            // The manager's order is kept, so questions are later written in that order.
            List<IQuestion> aoCbcQuestions = oQuestMgr.Where(q => q.Name.StartsWith(strPrefix)).ToList<IQuestion>();

            m_oFile.WriteBlankLines(2);
            m_oFile.WriteLine("/$");

            HashSet<string> hsRandomTaskDataQuestions = new HashSet<string>();
            HashSet<string> hsFixedTaskDataQuestions = new HashSet<string>();
            foreach (IQuestion oQuest in aoCbcQuestions)
            {
                // A question counts as having data when any column name begins with the question
                // name.
                if (oData.Columns.Cast<DataColumn>().Any(c => c.ColumnName.StartsWith(oQuest.Name)))
                {
                    // The random-task prefix is tested first, so a name matching both prefixes is
                    // treated as a random task.
                    if (oQuest.Name.StartsWith(strRandomTaskPrefix))
                        hsRandomTaskDataQuestions.Add(oQuest.Name);
                    else if (oQuest.Name.StartsWith(strFixedTaskPrefix))
                        hsFixedTaskDataQuestions.Add(oQuest.Name);
                }
            }

            // The count excludes questions without data and those matching neither prefix, so it
            // matches the lines written below.
            m_oFile.WriteLine((hsRandomTaskDataQuestions.Count + hsFixedTaskDataQuestions.Count).ToString());

            foreach (IQuestion oQuest in aoCbcQuestions)
            {
                if (hsRandomTaskDataQuestions.Contains(oQuest.Name))
                    m_oFile.WriteLine(oQuest.Name + " CHOICE_TASK");
                else if (hsFixedTaskDataQuestions.Contains(oQuest.Name))
                {
                    m_oFile.WriteLine(oQuest.Name + " CHOICE_TASK_FIXED");
                    // The header holds concepts per task, the attribute count and attribute
                    // numbers 1..count; 3 concepts and 4 attributes give "3 4 1 2 3 4".
                    m_oFile.Write(oExercise.ConceptsPerTask + " " + AttributeManager.Count);
                    for (int i = 1; i <= AttributeManager.Count; i++)
                        m_oFile.Write(" " + i);
                    m_oFile.WriteBlankLines(1);

                    // The text after the fixed-task prefix is read as a 1-based task number, so
                    // suffix "2" selects index 1. A non-numeric suffix makes int.Parse throw.
                    int iTaskIdx = int.Parse(oQuest.Name.Substring(strFixedTaskPrefix.Length)) - 1;
                    CConjointTask oTask = oExercise.FixedTaskDesignManager[iTaskIdx];

                    for (int k = 0; k < oExercise.ConceptsPerTask; k++)
                    {

                        CConjointConcept oConcept = oTask[k];
                        // Writes one row per concept, giving a level code for each attribute
                        // separated by spaces.
                        m_oFile.Write(GetLevelIndex(oConcept, 0));
                        for (int j = 1; j < AttributeManager.Count; j++)
                        {
                            m_oFile.Write(" " + GetLevelIndex(oConcept, j));
                        }
                        m_oFile.WriteBlankLines(1);
                    }
                }
            }
        }
        //---------------------------------------------------------------------//
        public void WriteConditionalPriceSection(CCondRelManager oCondRelMgr, IExercise oEx, ref Boolean bHasMoreThan4Atts, ref Boolean bContainsMissings)
        {
            // Nothing is written, and neither ref flag is changed, when there is no conditional
            // price relationship.
            if (oCondRelMgr.HasConditionalPrice)
            {
                ICondRel oCondPrice = null;

                // The first relationship of type PRICE is the one that is written.
                for (int i = 0; i < oCondRelMgr.Count; i++)
                {
                    if (oCondRelMgr[i].RelationshipType == EConditionalRelationshipType.Enum.PRICE)
                    {
                        oCondPrice = oCondRelMgr[i];
                        break;
                    }
                }

                bHasMoreThan4Atts = (oCondPrice.AttributeCount > 4);

                int[] alAtts = new int[oCondPrice.AttributeCount];
                int[] alAttIdxMapping = new int[oCondPrice.AttributeCount];

                int count = 0;

                // Moves the replaced attribute to the last column and keeps the others in order.
                // For example, indices [2,5,7] with 5 replaced give alAtts [2,7,5], and the
                // mapping [0,2,1] points back to positions in the relationship.
                for (Int32 j = 0; j < oCondPrice.AttributeCount; j++)
                {
                    if (oCondPrice.GetAttributeIndex(j) != oCondPrice.ReplacedAttributeIdx)
                    {
                        alAtts[count] = oCondPrice.GetAttributeIndex(j);
                        alAttIdxMapping[count] = j;
                        count++;
                    }
                    else
                    {
                        alAtts[oCondPrice.AttributeCount - 1] = oCondPrice.ReplacedAttributeIdx;
                        alAttIdxMapping[oCondPrice.AttributeCount - 1] = j;
                    }
                }

                m_oFile.WriteBlankLines(2);
                m_oFile.WriteLine("/*");

                if (oCondPrice.AttributeCount > 0)
                {
                    // The header lists the reordered attributes 1-based and comma-separated; the
                    // example above gives "3,8,6".
                    m_oFile.Write((alAtts[0] + 1).ToString());
                    for (Int32 j = 1; j < oCondPrice.AttributeCount; j++)
                        m_oFile.Write("," + (alAtts[j] + 1));
                    m_oFile.WriteBlankLines(1);
                }

                // Write out a row for every combination of all of the attributes.
                //
                CTuple oTuple = new CTuple();
                // The tuple is kept in the relationship's own attribute order; alAttIdxMapping
                // converts each iterator position back to that order.
                oTuple.Initialize(oCondPrice.AttributeCount);
                int[] lIterators = new int[oCondPrice.AttributeCount];
                for (Int32 i = 0; i < lIterators.Length; i++)
                {
                    lIterators[i] = 0;
                }

                for (Int32 i = 0; i < lIterators.Length; i++)
                {
                    oTuple[alAttIdxMapping[i]] = lIterators[i];
                }

                int lLastIterIndex = lIterators.Length - 1;
                // Counts like an odometer, with each position running from 0 up to its attribute's
                // LevelCount inclusive and the last position moving fastest. The loop ends once
                // the first position passes its maximum, so levels of 2 and 3 give 3 × 4 = 12
                // combinations.
                while (lIterators[0] <= AttributeManager[alAtts[0]].LevelCount)
                {
                    // Accepted rows are the level codes, then the conditional text with newlines
                    // turned into spaces.
                    if (ContainsValidMissings(oEx, oTuple, lIterators, alAtts, oCondPrice, ref bContainsMissings))
                    {
                        String strLevs = String.Join(",", lIterators);
                        m_oFile.WriteLine(strLevs + "," + oCondPrice.GetConditionalText(oTuple).Replace("\n", " "));
                    }

                    // Carry step: a full last position resets to 0 and bumps the one before it,
                    // and the carry continues while that position overflows. It stops at position
                    // 0, so an overflow there ends the outer loop.
                    if (lIterators[lLastIterIndex] == AttributeManager[alAtts[lLastIterIndex]].LevelCount)
                    {
                        do
                        {
                            lIterators[lLastIterIndex] = 0;
                            lIterators[lLastIterIndex - 1]++;
                            lLastIterIndex--;
                        } while (lIterators[lLastIterIndex] > AttributeManager[alAtts[lLastIterIndex]].LevelCount && lLastIterIndex > 0);
                        lLastIterIndex = lIterators.Length - 1;
                    }
                    else
                    {
                        lIterators[lLastIterIndex]++;
                    }

                    // Resyncs the tuple with the new iterator values before the next combination
                    // is checked.
                    for (Int32 i = 0; i < lIterators.Length; i++)
                    {
                        oTuple[alAttIdxMapping[i]] = lIterators[i];
                    }

                }
            }
        }

        //---------------------------------------------------------------------//
        Boolean ContainsValidMissings(IExercise oEx, CTuple oTuple, int[] oIterators, int[] alAtts, ICondRel oCondPrice, ref Boolean bContainsMissings)
        {
            // For conventional exercises, there might be missings, so only
            // write out the relationship if it's not all zeros
            //
            if (oEx is CCvaExercise)
            {
                // Rejects any combination containing a zero level, so only complete combinations
                // are written.
                return !oIterators.Any(v => v == 0);
            }

            // Every exercise that is not CVA is cast to CBC, so another exercise type throws
            // InvalidCastException here.
            CCbcExercise oCbcEx = (CCbcExercise)oEx;
            // For CBC, missings are encoded specially with all zeros
            //
            for (int i = 0; i < oIterators.Length; i++)
            {
                // In partial-profile designs, a zero is allowed only for attributes inside the
                // inclusive PartialProfileFirstAtt..PartialProfileLastAtt range.
                if (oCbcEx.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE &&
                    !IsCBCPartialProfileAttribute(oCbcEx.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE, oCbcEx.CBCDesignParams.PartialProfileFirstAtt, oCbcEx.CBCDesignParams.PartialProfileLastAtt, alAtts[i]) &&
                    oIterators[i] == 0)
                {
                    return false;
                }
                else if (oCbcEx.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC &&
                    !oCbcEx.AttManager.ProhibitionManager.IsInvolvedInAltSpec(alAtts[i]) &&
                    oIterators[i] == 0)
                {
                    // In alternative-specific designs, a zero is allowed only for attributes
                    // involved in alternative-specific prohibitions; other design types accept a
                    // zero anywhere.
                    return false;
                }
            }

            // A combination with a zero and non-empty conditional text raises bContainsMissings;
            // this method never lowers the flag.
            if (oIterators.Any(v => v == 0))
            {
                for (Int32 k = 0; k < oIterators.Length; k++)
                {
                    if (oCondPrice.GetConditionalText(oTuple) != "")
                        bContainsMissings = true;
                }
            }

            return true;
        }
        Boolean IsCBCPartialProfileAttribute(Boolean IsCBCPartialProfile, int startIdx, int endIdx, int idx)
        {
            // An inclusive range test that is false whenever the first argument is false.
            return IsCBCPartialProfile && idx <= endIdx && idx >= startIdx;
        }
        //---------------------------------------------------------------------//
        private static String GetLevelIndex(CConjointConcept oConcept, int lAttIndex)
        {
            String strLevelIndex;

            // Uninitialized attributes are written as "1" and hidden ones as "0"; otherwise the
            // zero-based level is shifted by one, so level 2 becomes "3".
            if (oConcept.IsUninitializedAttribute(lAttIndex))
                strLevelIndex = "1";
            else if (oConcept.IsHiddenAttribute(lAttIndex))
                strLevelIndex = "0";
            else
                strLevelIndex = (oConcept[lAttIndex] + 1).ToString();

            return strLevelIndex;
        }
        //---------------------------------------------------------------------//
        public CAttFile()
        {
            AttributeManager = null;
            m_oFile = null;
        }

        //---------------------------------------------------------------------//
        ~CAttFile()
        {
            // Runs only if CloseFile was not called, because CloseFile nulls the field.
            if (m_oFile != null)
            {
                m_oFile.Close();
                m_oFile = null;
            }

        }
        //---------------------------------------------------------------------//
    }
}
