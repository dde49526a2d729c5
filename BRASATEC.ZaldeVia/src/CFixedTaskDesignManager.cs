/*
 * Holds the fixed choice tasks of a conjoint exercise in order, and keeps them in step with
 * attribute and level edits by forwarding each edit to every task. Tasks become question objects
 * as flat lists of level codes. They are saved as a count followed by each task, and read back
 * into the list for version 2 or into the study file's conversion cache for version 1. StudyVerify
 * reports tasks whose design is unfinished and, for partial-profile exercises, tasks that show an
 * attribute in some concepts but not in others. The remaining members size, copy, compare and
 * clear the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BRASATEC.ZaldeVia
{
    [Serializable()]
    public class CFixedTaskDesignManager : StorableModel<CFixedTaskDesignManager>, IEquatable<CFixedTaskDesignManager>, IDisposable
    {
        /// <summary>
        /// Version 2 files are read straight into the list; version 1 files are read only when the
        /// study file agrees to convert.
        /// </summary>
        private const int CurrentVersion = 2;
        
        // Private Data Members
        private readonly List<CConjointTask> m_aoConjointTasks;

        #region INSERT/REMOVE/MOVE Conjoint Concept Attribute

        /// <summary>
        /// Each edit goes to every task with the same indices, and the tasks adjust their own
        /// concepts; the manager keeps nothing but the task list.
        /// </summary>
        public void HandleInsertAtt(int lAttIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleInsertAtt(lAttIdx);
            }
        }

        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleInsertLev(lAttIdx, lLevIdx);
            }
        }

        public void HandleRemoveAtt(int lAttIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleRemoveAtt(lAttIdx);
            }
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleRemoveLev(lAttIdx, lLevIdx);
            }
        }
        public void HandleMoveAttDown(int lAttIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleMoveAttDown(lAttIdx);
            }
        }

        public void HandleMoveAttUp(int lAttIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleMoveAttUp(lAttIdx);
            }
        }

        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleMoveLevDown(lAttIdx, lLevIdx);
            }
        }

        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoConjointTasks[i].HandleMoveLevUp(lAttIdx, lLevIdx);
            }
        }

        #endregion

        #region As Qst Methods

        public IQstItem GetQstObject(string strPrefix)
        {
            CQstItemFactory qstFactory = new CQstItemFactory();

            CQstObject obj = null;
            // With no tasks the result is null, not an empty object, so callers must handle null.
            if (this.Count > 0)
            {
                obj = new CQstObject();
                obj.ObfuscateKeys = false;
                for (int iTask = 0; iTask < this.Count; iTask++)
                {
                    CConjointTask pTask = m_aoConjointTasks[iTask];

                    CQstItemList taskList = new CQstItemList();

                    // Values are laid out concept by concept, then attribute by attribute: 2
                    // concepts of 3 attributes give 6 numbers, with concept 0's three first.
                    for (int iConcept = 0, e = pTask.Count; iConcept < e; ++iConcept)
                    {
                        var pCon = pTask[iConcept];

                        for (int iAtt = 0, att = pCon.Count; iAtt < att; ++iAtt)
                        {
                            int levelValue;
                            // An uninitialized attribute is written as 0 and a hidden one as 255;
                            // any other attribute writes its stored level value.
                            if (pCon.IsUninitializedAttribute(iAtt))
                            {
                                levelValue = 0;
                            }
                            else
                            {
                                levelValue = pCon.IsHiddenAttribute(iAtt) ? 255 : pCon[iAtt];
                            }

                            taskList.AddItem(qstFactory.GetNewLong(levelValue));
                        }
                    }
                    // Keys are the prefix plus the 1-based task number, so prefix "T" gives T1, T2
                    // and so on.
                    obj.AddItem(strPrefix + (iTask + 1).ToString(), taskList);
                }
            }

            return obj;
        }

        #endregion

        public override void Load(CStudyFile stream)
        {
            int version = stream.Stream.ReadLineInt32();
            Action<CStudyFile> loadAction;
            bool currentVersion = false;
            // Version 1 loads only if ShouldConvert returns true, otherwise loading stops with
            // StudyConversionCancelException. Version 2 loads directly, and any other number
            // throws.
            switch (version)
            {
                case 1:
                    loadAction = ReadStudyFileVersion1;
                    break;
                case 2:
                    loadAction = ReadStudyFileCurrentVersion;
                    currentVersion = true;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", stream.Stream.Line));
            }
            if (currentVersion || stream.ShouldConvert())
            {
                loadAction(stream);
            }
            else
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
        }

        public override void Save(CStudyFile stream)
        {
            // Layout: version, task count, then each task's own lines; ReadStudyFileCurrentVersion
            // reads the count and the tasks back in the same order.
            stream.Stream.WriteLine(CFixedTaskDesignManager.CurrentVersion);
            stream.Stream.WriteLine(this.Count);
            foreach( var o in m_aoConjointTasks )
            {
                o.Save(stream);
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Count is stored next to the list, but the deserialization constructor reads only the
            // list.
            info.AddValue("Count", Count);
            info.AddValue("m_aoConjointTasks", m_aoConjointTasks);
        }

        #region Assignment Implementation

        #region File I/O Methods

        private void ReadStudyFileCurrentVersion(CStudyFile stream)
        {
            int count = stream.Stream.ReadLineInt32();
            // The list is emptied first, so loading into a used manager replaces its tasks rather
            // than appending to them.
            m_aoConjointTasks.Clear();
            for (int i = 0; i < count; ++i)
            {
                m_aoConjointTasks.Add(new CConjointTask());
                m_aoConjointTasks[i].Load(stream);
            }
        }

        private static void ReadStudyFileVersion1(CStudyFile stream)
        {
            int count = stream.Stream.ReadLineInt32();
            for (int i = 0; i < count; ++i)
            {
                var conjointTask = new CConjointTask();
                // Each task is parsed with the version 1 reader, and the text it returns, from its
                // seventh character on, keys the task in the conversion cache. The manager's own
                // list is not filled here.
                var uniqueId = conjointTask.ReadStudyFileVersion1(stream).Substring(6);
                stream.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CBC_FIXED_TASK + uniqueId, conjointTask);
            }
        }

        #endregion

        public void StudyVerify(CStudy oStudy, CVerifyResultCollection oResults, CCbcExercise oExercise, string strPrefix)
        {
            // Each task gets at most one of these two results: level 1 when nothing is specified,
            // level 2 when only some attributes are unset. Both carry the same message, naming the
            // 1-based task number.
            for (int i = 0; i < Count; ++i)
            {
                if (this.m_aoConjointTasks[i].IsCompletelyUninitialized())
                {
                    var errorResult = new CVerifyResult
                    {
                        ErrorLevel = 1
                            ,
                        ErrorMessage = strPrefix
                                    + EQuestionType.EnumToString(EQuestionType.Enum.CBC_FIXED_TASK)
                                    + " " + (i + 1)
                                    + " The fixed choice task design has not been completely specified."
                                    + "  Please specify the fixed design by editing the question, clicking the 'Design' tab, and clicking the \"Fixed Task Designs\" button."
                    };
                    oResults.Add(errorResult);
                }
                else if (this.m_aoConjointTasks[i].HasUninitializedAttributes())
                {
                    var errorResult = new CVerifyResult
                    {
                        ErrorLevel = 2
                            ,
                        ErrorMessage = strPrefix
                                    + EQuestionType.EnumToString(EQuestionType.Enum.CBC_FIXED_TASK)
                                    + " " + (i + 1)
                                    + " The fixed choice task design has not been completely specified."
                                    + "  Please specify the fixed design by editing the question, clicking the 'Design' tab, and clicking the \"Fixed Task Designs\" button."
                    };
                    oResults.Add(errorResult);
                }
            }

            // Only partial-profile exercises check that each attribute is shown in all concepts of
            // a task or in none. Fully unspecified tasks are skipped here because they were
            // already reported above.
            if (oExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
            {
                for (int i = 0; i < Count; ++i)
                {
                    if (this.m_aoConjointTasks[i].IsCompletelyUninitialized() == false && this.m_aoConjointTasks[i].HasPartiallyHiddenAttributesAcrossConcepts())
                    {
                        var errorResult = new CVerifyResult
                        {
                            ErrorLevel = 2
                                ,
                            ErrorMessage = strPrefix
                                        + EQuestionType.EnumToString(EQuestionType.Enum.CBC_FIXED_TASK)
                                        + " " + (i + 1)
                                        + " The fixed choice task design has an attribute that is marked as both shown and not shown across concepts."
                                        + "  With partial profile designs, an attribute that is shown in one concept must be shown in all concepts within that fixed task."
                        };
                        oResults.Add(errorResult);
                    }
                }
            }
        }

        public int Count => this.m_aoConjointTasks.Count;

        /// <summary>
        /// The setter replaces a task in place; an index outside 0 to Count - 1 makes the List
        /// throw.
        /// </summary>
        public CConjointTask this[int index] { get { return this.m_aoConjointTasks[index]; } set { this.m_aoConjointTasks[index] = value; } }

        public void Add(CConjointTask oConjointTask)
        {
            this.m_aoConjointTasks.Add(oConjointTask);
        }

        public override CFixedTaskDesignManager Clone()
        {
            // Each task is copied through its own Clone rather than added by reference.
            var cloneObj = new CFixedTaskDesignManager();
            for (int i = 0; i < Count; ++i)
            {
                cloneObj.Add(this.m_aoConjointTasks[i].Clone());
            }
            return cloneObj;
        }

        public bool Equals(CFixedTaskDesignManager oTaskMgr)
        {
            // Different counts compare unequal at once; otherwise the tasks are compared pairwise
            // in order, and the loop stops at the first mismatch.
            if (Count != oTaskMgr.Count)
                return false;

            bool equals = true;
            for (int i = 0; i < Count && equals; ++i)
            {
                equals = this.m_aoConjointTasks[i].Equals(oTaskMgr[i]);
            }
            return equals;
        }

        public void Insert(CConjointTask oConjointTask, int lIndex)
        {
            // Inserts before lIndex; an lIndex equal to Count appends.
            this.m_aoConjointTasks.Insert(lIndex, oConjointTask);
        }

        public bool IsCompletelyUninitialized()
        {
            // All is true on an empty list, so a manager with no tasks counts as completely
            // uninitialized.
            return this.m_aoConjointTasks.All(c => c.IsCompletelyUninitialized());
        }

        public void RemoveAll()
        {
            this.m_aoConjointTasks.Clear();
        }

        public void SetDesignType(ECbcDesignType.Enum enumDesignType)
        {
            // Only a switch to full profile acts, and only when some task has hidden attributes;
            // those attributes then become uninitialized in every task. Other design types leave
            // the tasks unchanged.
            if (enumDesignType == ECbcDesignType.Enum.FULL_PROFILE
                && HasTasksWithHiddenAttributes())
            {
                UninitializeHiddenAttributes();
            }
        }

        public void SetNumConjointConcepts(int lNumConjointConcepts, int lNumAtts)
        {
            for (int i = 0; i < Count; ++i)
            {
                this.m_aoConjointTasks[i].SetNumConjointConcepts(lNumConjointConcepts, lNumAtts);
            }
        }

        public void SetNumConjointTasks(int lNumConjointTasks)
        {
            // Zero clears the list. Otherwise tasks are added or removed at the end and existing
            // ones are kept: 3 tasks set to 5 gain two new empty tasks, and 5 set to 2 lose the
            // last three.
            if (lNumConjointTasks == 0)
            {
                this.RemoveAll();
            }
            else
            {
                while (this.m_aoConjointTasks.Count < lNumConjointTasks)
                {
                    m_aoConjointTasks.Add(new CConjointTask());
                }
                while (this.m_aoConjointTasks.Count > lNumConjointTasks)
                {
                    m_aoConjointTasks.RemoveAt(this.m_aoConjointTasks.Count - 1);
                }
            }
        }

        public void UninitializeHiddenAttributes()
        {
            for (int i = 0; i < Count; ++i)
            {
                this.m_aoConjointTasks[i].UninitializeHiddenAttributes();
            }
        }

        #endregion

        #region Construction and Destruction

        public CFixedTaskDesignManager()
        {
            // The list is created empty; tasks arrive through Add, Insert, SetNumConjointTasks or
            // Load.
            this.m_aoConjointTasks = new List<CConjointTask>();
        }

        // Deserialization constructor.
        public CFixedTaskDesignManager(SerializationInfo info, StreamingContext context)
        {
            // Reset the property value using the GetValue method.
            this.m_aoConjointTasks = (List<CConjointTask>)info.GetValue("m_aoConjointTasks", typeof(List<CConjointTask>));
        }

        public void Dispose()
        {
            // Disposing only empties the task list; the tasks themselves are not disposed.
            RemoveAll();
        }

        #endregion

        private bool HasTasksWithHiddenAttributes()
        {
            // True when any task has a concept with a hidden attribute; SetDesignType uses this.
            return this.m_aoConjointTasks.Any(c => c.HasConceptsWithHiddenAttributes());
        }
    }
}
