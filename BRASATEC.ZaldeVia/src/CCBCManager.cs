/*
 * Keeps the study's list of CBC exercises and hands every study-wide operation to each exercise in
 * list order: event messages, symbol loading, the print tree and text output, verification,
 * preview preparation, translation and the study file. Load and Save must agree on one line order
 * (version, exercise count, each exercise, next id, print settings), and Load then registers every
 * exercise name with the CNameManager it gets from the event manager. Deleting choice tasks
 * removes whole exercises, so the exercise list and the name registry change together. Name
 * lookups ignore case, while id and key lookups return the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Owns the study's CBC exercises, as CCVAManager owns the CVA ones: it persists them, routes event
    /// messages to them, assigns exercise ids from NextExerciseId, and removes an exercise whose choice
    /// tasks are deleted.
    /// </summary>
    public class CCBCManager : IAnaManager, IEventListener, IExerciseManager,
                               IManageExportSymbols, IPrintStudy, ITranslatable
    {
        /// <summary>
        /// Load accepts only this exact version. A file with any other version line throws an
        /// exception that names the stream line.
        /// </summary>
        private const int CurrentVersion = 1;

        /// <summary>
        /// The list order is the order in which exercises are saved, printed, verified and
        /// translated. GetExercise and SetExercise index into it directly.
        /// </summary>
        private List<CCbcExercise> m_aoExercises;
        /// <summary>
        /// Starts at 0. Register lets the event manager set it through a ref parameter, and
        /// Unregister passes the same value back.
        /// </summary>
        private int m_lEventListenerId;

        public CCBCManager()
        {
            m_lEventListenerId = 0;
            m_aoExercises = new List<CCbcExercise>();
            // Ids start at 1. Load overwrites this with the stored value, so ids handed out after
            // a load continue from the saved counter.
            NextExerciseId = 1;
            CbcPS = new CPrintSettings();
        }

        /// <summary>
        /// True for the question types of CBC choice tasks, random and fixed.
        /// </summary>
        public static bool IsCBC(EQuestionType.Enum enumType)
        {
            return enumType == EQuestionType.Enum.CBC_RANDOM_TASK || enumType == EQuestionType.Enum.CBC_FIXED_TASK;
        }

        #region IAnaManager Members

        /// <summary>
        /// Looks the exercise up by id and returns its analysis, or null when no exercise has that
        /// id.
        /// </summary>
        public IExerciseAna ExerciseAnaById(int lId)
        {
            CCbcExercise oExercise = ExerciseById(lId);
            return oExercise == null ? null : oExercise.Analysis;
        }

        /// <summary>
        /// An unknown id is ignored. The cast throws InvalidCastException when the analysis is not
        /// a CCbcExerciseAna, although a null analysis passes the cast.
        /// </summary>
        public void SetExerciseAnaById(int lId, IExerciseAna oExerciseAna)
        {
            CCbcExercise oExercise = ExerciseById(lId);
            if (oExercise != null)
            {
                oExercise.Analysis = (CCbcExerciseAna)oExerciseAna;
            }
        }

        #endregion

        #region IEventListener Members

        /// <summary>
        /// Every exercise handles the message first. Deleting any choice task of an exercise deletes the
        /// exercise (its exercises asked the user in QueryMessage): its remaining tasks, the exercise and its
        /// name go.
        /// </summary>
        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            // Iterates a snapshot made by ToList, so the exercise list can change during the
            // handlers without breaking the enumeration.
            foreach (CCbcExercise oExercise in m_aoExercises.ToList())
            {
                oExercise.HandleActionMessage(enumMessage, varArgs);
            }

            if (enumMessage == EEventMessage.Enum.DELETE_QUESTIONS)
            {
                // varArgs[0] is an ArrayList that alternates question type and question name. For
                // example, [CBC_RANDOM_TASK, "Ex1_Random1", some other type, "Q5"] gives two
                // pairs, and only the first is a CBC pair.
                var oQuestions = (ArrayList)varArgs[0];
                var oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
                // Holds the names of exercises already removed by this message, compared ignoring
                // case like ExerciseByName. With it, deleting Ex1_Random1 and Ex1_Fixed1 together
                // removes Ex1 only once.
                var oDone = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Pairs of question type and question name.
                for (int i = 0; i + 1 < oQuestions.Count; i += 2)
                {
                    // Because the loop bound is i + 1 < Count, a trailing type with no name after
                    // it is dropped, so an odd-length list is never read past its end.
                    if (!IsCBC((EQuestionType.Enum)Convert.ToInt32(oQuestions[i])))
                    {
                        continue;
                    }

                    // Null when the task's exercise name matches no exercise still in the list,
                    // for example when an earlier pair already removed it.
                    CCbcExercise oExercise = ExerciseByQName(Convert.ToString(oQuestions[i + 1]));
                    if (oExercise != null && oDone.Add(oExercise.Name))
                    {
                        // Sets both random and fixed tasks with a count of 0 to clear the
                        // exercise's remaining choice tasks before the exercise itself leaves the
                        // list.
                        oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, 0, -1);
                        oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, 0, -1);
                        // The name is removed from both the exercise list and the study's name
                        // registry, which keeps the registry in step with what Load registers.
                        string strName = oExercise.Name;
                        RemoveByName(strName);
                        oNameManager.RemoveName(strName);
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first exercise that cancels.
        /// </summary>
        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
            // Iterates the live list. bCancel and strError carry the cancelling exercise's answer
            // back to the sender, and later exercises are not asked.
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.HandleQueryMessage(enumMessage, ref bCancel, ref strError, varArgs);
                if (bCancel)
                {
                    break;
                }
            }
        }

        public void Register()
        {
            // Pair every Register call with Unregister, which hands the id written here back to
            // the event manager.
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        #region IExerciseManager Members

        /// <summary>
        /// These explicit interface members forward to the typed public members, so
        /// IExerciseManager callers get CCbcExercise objects as IExercise.
        /// </summary>
        int IExerciseManager.Count => Count;

        IExercise IExerciseManager.GetExercise(int lIndex) => GetExercise(lIndex);

        IExercise IExerciseManager.ExerciseByName(string strExerciseName) => ExerciseByName(strExerciseName);

        #endregion

        public int Count => m_aoExercises.Count;

        /// <summary>
        /// Whether the CBC section is printed with the study.
        /// </summary>
        public CPrintSettings CbcPS { get; set; }

        /// <summary>
        /// The id the next new exercise gets.
        /// </summary>
        public int NextExerciseId { get; set; }

        public CCbcExercise GetExercise(int lIndex)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1. SetExercise
            // does the same.
            return m_aoExercises[lIndex];
        }

        public void SetExercise(int lIndex, CCbcExercise value)
        {
            m_aoExercises[lIndex] = value;
        }

        /// <summary>
        /// Returns the current NextExerciseId and advances it.
        /// </summary>
        public int GetNextExerciseId()
        {
            // Post-increment: with NextExerciseId at 5, successive calls return 5, 6 and 7 and
            // leave 8 behind.
            int lId = NextExerciseId;
            NextExerciseId++;
            return lId;
        }

        public void Add(CCbcExercise oExercise)
        {
            // Add and Insert store the exercise as given. They neither assign an id nor register
            // its name with the name manager.
            m_aoExercises.Add(oExercise);
        }

        public void Insert(CCbcExercise oExercise, int lIndex)
        {
            m_aoExercises.Insert(lIndex, oExercise);
        }

        public void Remove(int lIndex)
        {
            m_aoExercises.RemoveAt(lIndex);
        }

        public void RemoveByExerciseId(int lId)
        {
            // Removes only the first exercise with that id. An unknown id changes nothing.
            int lIndex = m_aoExercises.FindIndex(x => x.ExerciseId == lId);
            if (lIndex != -1)
            {
                m_aoExercises.RemoveAt(lIndex);
            }
        }

        public void RemoveByName(string strName)
        {
            // Removes the first exercise whose name matches ignoring case, so "ex1" removes "Ex1".
            // The name manager is not touched here.
            int lIndex = m_aoExercises.FindIndex(x => String.Compare(x.Name, strName, StringComparison.OrdinalIgnoreCase) == 0);
            if (lIndex != -1)
            {
                m_aoExercises.RemoveAt(lIndex);
            }
        }

        public void RemoveAll()
        {
            // Clears only the list. NextExerciseId and the print settings keep their values.
            m_aoExercises.Clear();
        }

        public CCbcExercise ExerciseById(int lExerciseId)
        {
            return m_aoExercises.Find(x => x.ExerciseId == lExerciseId);
        }

        public CCbcExercise ExerciseByKey(string strExerciseKey)
        {
            // The key comparison is case-sensitive, unlike the name lookups.
            return m_aoExercises.Find(x => x.ExerciseKey.Equals(strExerciseKey));
        }

        /// <summary>
        /// The exercise of that name (ignoring case), or null.
        /// </summary>
        public CCbcExercise ExerciseByName(string strExercise)
        {
            return m_aoExercises.Find(x => String.Compare(x.Name, strExercise, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// The exercise a choice task belongs to (the task name starts with the exercise name and "_").
        /// </summary>
        public CCbcExercise ExerciseByQName(string strQName)
        {
            // Returns null when the name taken from the task name matches no exercise in the list.
            return ExerciseByName(GlobalMethods.ExerciseNameFromQName(strQName));
        }

        public CCBCManager Clone()
        {
            // Each exercise and the print settings go through their own Clone. NextExerciseId is
            // carried over, so the copy assigns the same next id. The copy starts unregistered,
            // with listener id 0.
            var oMgr = new CCBCManager();
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oMgr.Add(oExercise.Clone());
            }
            oMgr.NextExerciseId = NextExerciseId;
            oMgr.CbcPS = CbcPS.Clone();
            return oMgr;
        }

        #region IManageExportSymbols Members

        public void GetFriendlyItems(List<string> oItems)
        {
        }

        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
            }
        }

        public void GetAllSymbolNames(List<string> oNames)
        {
        }

        /// <summary>
        /// Maps the friendly name "* CBC Version &lt;exercise name&gt;" to the exercise's version and design id
        /// fields; false, with a null result, when no exercise matches.
        /// </summary>
        public static bool TryConvertFriendlySymbol(string strFriendlyName, out List<string> oResult)
        {
            oResult = null;
            // Works on the current study's CBC manager rather than on any instance. The match is
            // exact and case-sensitive: "* CBC Version Ex1" gives ["sys_CBCVersion_Ex1",
            // "sys_CBCDesignID_Ex1"].
            foreach (CCbcExercise oExercise in CGlobalVariables.Singleton.Study.CBCManager.m_aoExercises)
            {
                if (strFriendlyName == "* CBC Version " + oExercise.Name)
                {
                    oResult = new List<string> { "sys_CBCVersion_" + oExercise.Name, "sys_CBCDesignID_" + oExercise.Name };
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IPrintStudy Members

        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Adds no node for any method other than TEXT, or when there are no exercises, so the
            // print tree then has no CBC node.
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                // All exercise nodes hang under this single node, which SetTreeViewNodes later
                // reads back from the front of the list.
                var oManagerNode = CbcPS.GetCheckTreeViewNode();
                oManagerNode.Name = "CBC Section";
                colTreeViewNodes.Add(oManagerNode);

                foreach (CCbcExercise oExercise in m_aoExercises)
                {
                    oExercise.GetTreeViewNodes(oManagerNode.Children, enumMethod);
                }
            }
        }

        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bResult = false;
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                // Takes and removes the first node, the one GetTreeViewNodes built, so the next
                // reader finds its own node at index 0. The same TEXT and non-empty condition must
                // hold as when the tree was built.
                var oCbcNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);

                // The result is true if the section or any exercise reports true. Because |= does
                // not short-circuit, every exercise is still visited.
                bResult |= CbcPS.SetCheckTreeViewNode(oCbcNode);
                foreach (CCbcExercise oExercise in m_aoExercises)
                {
                    bResult |= oExercise.SetTreeViewNodes(oCbcNode.Children, enumMethod);
                }
            }
            return bResult;
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // bForce prints the section even when its check box is cleared. With no exercises,
            // nothing is written, not even the header.
            if ((CbcPS.Checked || bForce) && m_aoExercises.Count > 0)
            {
                oFile.Header1("CBC Section");
                foreach (CCbcExercise oExercise in m_aoExercises)
                {
                    oExercise.PrintToFile(oFile, dictSettings, bForce);
                }
            }
        }

        #endregion

        #region Study file

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            int lCount = oStudyFile.Stream.ReadLineInt32();
            // Replaces the list instead of appending to it, so loading into a used manager drops
            // its earlier exercises.
            m_aoExercises = new List<CCbcExercise>();
            for (int i = 0; i < lCount; i++)
            {
                var oExercise = new CCbcExercise();
                oExercise.Load(oStudyFile);
                m_aoExercises.Add(oExercise);
            }

            // Read after the exercises because Save writes it there.
            NextExerciseId = oStudyFile.Stream.ReadLineInt32();
            CbcPS.Load(oStudyFile);

            // The exercise names are registered once the whole section is read.
            string strError = "";
            var oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                // A name that the name manager rejects aborts the load with an exception that
                // quotes the manager's reason from strError.
                if (!oNameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError))
                {
                    throw new Exception("The CBC exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strError);
                }
            }
        }

        /// <summary>
        /// Version, count, each exercise, NextExerciseId and the print settings, in the order Load reads them.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            // Always writes CurrentVersion, the only version Load accepts.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoExercises.Count);
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.Save(oStudyFile);
            }
            oStudyFile.Stream.WriteLine(NextExerciseId);
            CbcPS.Save(oStudyFile);
        }

        #endregion

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            // Each exercise adds its own findings to oResults, in list order.
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.StudyVerify(oStudy, oSymbolTables, oResults);
            }
        }

        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }

        #region ITranslatable Members

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback,
            string strPrefix, string strHrPrefix)
        {
            // Reads translations exercise by exercise with the same prefixes, in the same list
            // order that SaveToLangFile writes them.
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Passes the prefix through unchanged to each exercise, in list order.
            foreach (CCbcExercise oExercise in m_aoExercises)
            {
                oExercise.SaveToLangFile(oLangFile, oCallback, strPrefix);
            }
        }

        #endregion
    }
}
