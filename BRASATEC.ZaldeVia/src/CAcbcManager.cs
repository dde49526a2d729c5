/*
 * Keeps the study's ordered list of ACBC exercises and keeps the question manager and name manager
 * in step with it. As an event listener it passes each action and query message to every exercise.
 * It asks the user to confirm list or question edits that touch an exercise, deletes a whole
 * exercise with all six kinds of its questions when any one is deleted, and renames an exercise's
 * questions when the exercise is renamed. UpdateQuestionList adds or removes questions named
 * exercise, underscore, type prefix and number so their counts match the design parameters,
 * wrapping each new one in page breaks. It also saves and loads the exercises, the next exercise
 * id and the section print settings, and forwards printing, translation, symbol, verification and
 * preview work to each exercise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Manages the ACBC exercises of a study.
    /// </summary>
    public class CAcbcManager : IAnaManager, IExerciseManager, IEventListener, IPrintStudy, ITranslatable,
        IManageExportSymbols, IPersistant, IEnumerable<CAcbcExercise>
    {
        /// <summary>
        /// Written first by Save, and Load picks the reader matching this number, so raising it
        /// needs a reader that mirrors Save's layout.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// Backing list for every lookup, indexer and loop here. The constructor creates it empty,
        /// and loading a study replaces it wholesale.
        /// </summary>
        private List<CAcbcExercise> m_aoExercises = null;
        /// <summary>
        /// The event manager writes the id it assigns into this field during Register, and
        /// Unregister hands it back. It is 0 until then.
        /// </summary>
        private int m_lEventListenerId = 0;

        #region IExerciseManager Members

        /// <summary>
        /// Gets the analysis object associated with the question whose exercise id
        /// was given. If the question does not have an associated analysis object,,
        /// null is returned.
        /// </summary>
        public IExerciseAna ExerciseAnaById(Int32 lId)
        {
            // The lookup goes through ExerciseByExerciseId, so when ids repeat the first exercise
            // in list order wins.
            CAcbcExercise oExercise = ExerciseByExerciseId(lId);
            if (oExercise != null)
                return oExercise.Analysis;
            else
                return null;
        }

        /// <summary>
        /// Sets the analysis object associated with the question whose exercise
        /// id was given. If the question does not have an associated analysis
        /// object, the new object is discarded.
        /// </summary>
        public void SetExerciseAnaById(Int32 lId, IExerciseAna oExerciseAna)
        {
            CAcbcExercise oExercise;

            // The explicit cast throws InvalidCastException for an analysis of any other type,
            // while a null is stored as it is.
            if ((oExercise = ExerciseByExerciseId(lId)) != null)
                oExercise.Analysis = (CAcbcExerciseAna)oExerciseAna;
        }

        #endregion

        /// <summary>
        /// Print settings for the whole ACBC section. Their checked state decides whether
        /// PrintToFile writes anything, and they are saved after the exercises.
        /// </summary>
        public CPrintSettings AcbcSectionPS { get; set; }

        /// <summary>
        /// Explicit interface form, so callers through IExerciseManager get the same list entry
        /// typed as IExercise.
        /// </summary>
        IExercise IExerciseManager.GetExercise(Int32 lIndex)
        {
            return GetExercise(lIndex);
        }
        /// <summary>
        /// Gets the number of CAcbcExercise objects in this instance.
        /// </summary>
        public Int32 Count
        {
            get { return m_aoExercises.Count; }
        }

        /// <summary>
        /// Returns the CAcbcExercise at the given index.
        /// </summary>
        public CAcbcExercise GetExercise(Int32 lIndex)
        {
            // List indexing throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
            return m_aoExercises[lIndex];
        }

        /// <summary>
        /// Sets the object at the given index.
        /// </summary>
        public void SetExercise(Int32 lIndex, CAcbcExercise value)
        {
            // Replaces the list entry only; the question manager's questions are left as they are.
            m_aoExercises[lIndex] = value;
        }

        /// <summary>
        /// Readable only inside the class. It starts at 1, is handed out by GetNextExerciseId, and
        /// is saved and loaded so ids continue across sessions.
        /// </summary>
        public Int32 NextExerciseId { private get; set; }

        public Int32 QstOffset { get; set; }
        /// <summary>
        /// Returns a CAcbcExercise object by exercise name, if found.
        /// </summary>
        IExercise IExerciseManager.ExerciseByName(String strExerciseName)
        {
            // Same case-insensitive name lookup as the public method, typed as IExercise.
            return ExerciseByName(strExerciseName);
        }

        /// <summary>
        /// Performs the action defined by the EEventMessage and the data identified in the arguments.
        /// </summary>
        /// <param name="enumMessage">Identifies the action to complete.</param>
        /// <param name="varArgs">Holds a list of objects that pertain to the action being performed.</param>
        public void ActionMessage(EEventMessage.Enum enumMessage, Object[] varArgs)
        {
            // With no exercises there is nothing to update, so even a DELETE_QUESTIONS message is
            // ignored here.
            if (m_aoExercises.Count == 0)
                return;

            // Each exercise sees the message first. varArgs is passed by ref, so an exercise can
            // replace the array that the switch below reads.
            for (int y = 0; y < m_aoExercises.Count; y++)
                m_aoExercises[y].HandleActionMessage(enumMessage, ref varArgs);

            switch (enumMessage)
            {
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    // The payload is a flat list of pairs: a question type at each even position
                    // and that question's name right after it, as RemoveQuestions builds it.
                    ArrayList aoArgs = (ArrayList)varArgs[0];
                    CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
                    // Records exercises already torn down, so deleting several questions of one
                    // exercise removes that exercise only once.
                    Hashtable oExerciseNames = new Hashtable();
                    for (int x = 0; x < aoArgs.Count; x += 2)
                    {
                        if (IsAcbcQType((EQuestionType.Enum)Convert.ToInt32(aoArgs[x])))
                        {
                            String strExerciseName = GlobalMethods.ExerciseNameFromQName(Convert.ToString(aoArgs[x + 1]));
                            if (!oExerciseNames.ContainsKey(strExerciseName))
                            {
                                // Deleting any ACBC question deletes the whole exercise: all six
                                // question kinds with their page breaks, then the exercise itself,
                                // then its name, so the name becomes free for reuse.
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_BYO);
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_SCREENING);
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_MUST_HAVE);
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_UNACCEPTABLE);
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_CHOICE_TASK);
                                RemoveAllQuestions(strExerciseName, EQuestionType.Enum.ACBC_CALIBRATION);
                                RemoveByName(strExerciseName);
                                oNameMgr.RemoveName(strExerciseName);
                                oExerciseNames.Add(strExerciseName, null);
                            }
                        }
                    }
                    break;
                case EEventMessage.Enum.RENAME_QUESTION:
                    // Arguments are the old name then the new name. Only a rename of an exercise's
                    // own name has an effect.
                    HandleRenameQuestion(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
            }
        }
        /// <summary>
        /// Checks the given message to determine whether an action should be queried according to
        /// the given information.
        /// </summary>
        /// <param name="enumMessage">The message that identifies the potential action.</param>
        /// <param name="bCancel">Set to true by a listener indicating that any action should be cancelled.</param>
        /// <param name="strError">Holds an error message.</param>
        /// <param name="varArgs">A list of objects that pertain to the message being viewed</param>
        public void QueryMessage(EEventMessage.Enum enumMessage, ref Boolean bCancel, ref String strError, Object[] varArgs)
        {
            // With no exercises nothing can be invalidated, so every query passes unchanged.
            if (m_aoExercises.Count == 0)
                return;

            switch (enumMessage) {
                case EEventMessage.Enum.DELETE_LISTS:
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    // Collects only the exercises that report that this list change would affect
                    // them. If none do, no dialog is shown.
                    List<string> oExerciseNames = new List<string>();
                    for (int x = 0; x < m_aoExercises.Count; x++) {
                        if (m_aoExercises[x].DoesMessageInvalidate(enumMessage, varArgs))
                            oExerciseNames.Add(m_aoExercises[x].Name);
                    }

                    if (oExerciseNames.Count > 0)
                    {
                        switch (enumMessage)
                        {
                            case EEventMessage.Enum.ADD_LIST_ITEMS:
                                QueryAddListItems(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.DELETE_LIST_ITEMS:
                                QueryDeleteListItems(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.DELETE_LISTS:
                                QueryDeleteLists(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                                QueryMoveListItems(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                                QueryMoveListItems(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
                                QueryChangeListItemsExclusive(oExerciseNames, ref bCancel);
                                break;
                            case EEventMessage.Enum.CHANGE_PARENT_LIST:
                                QueryChangeParentList(oExerciseNames, ref bCancel);
                                break;
                        }

                        // A No answer ends the query here, before any exercise's own query handler
                        // runs.
                        if (bCancel) return;
                    }
                    break;
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    // Asks once per affected exercise, and the first No stops further questions.
                    QueryDeleteQuestions((ArrayList)varArgs[0], ref bCancel);
                    break;
            }

            // Exercises are asked in list order only if nothing has cancelled yet, and the loop
            // stops at the first one that cancels. If bCancel was already true on entry, no
            // exercise is asked.
            if (!bCancel)
                for (int x = 0; x < m_aoExercises.Count; x++)
                {
                    m_aoExercises[x].HandleQueryMessage(enumMessage, ref bCancel, strError, varArgs);
                    if (bCancel)
                        break;
                }
        }

        #region IEventListener Members

        /// <summary>
        /// Declares the class as an event listener.
        /// </summary>
        public void Register()
        {
            // The event manager fills m_lEventListenerId by ref with the id it assigns.
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        /// <summary>
        /// Unregisters the event listener.
        /// </summary>
        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        /// <summary>
        /// Determines whether the rename is for an ACBC exercise, otherwise does nothing.
        /// If it is an exercise, the exercise and all of its questions are renamed.
        /// </summary>
        private void HandleRenameQuestion(String strOldQuestionName, String strNewQuestionName)
        {
            // The name match is case-insensitive. Renames of ordinary questions find no exercise
            // and end here.
            CAcbcExercise oExercise = ExerciseByName(strOldQuestionName);

            if (oExercise != null) {
                oExercise.Name = strNewQuestionName;

                CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                // Questions belong to an exercise by name: the exercise name, an underscore, then
                // the type prefix and number.
                String strPrefix = strOldQuestionName + "_";

                int lPrefixLen = strPrefix.Length;
                for (int x = 0; x < oQuestMgr.Count; x++)
                    if (oQuestMgr[x].Name.Length >= strPrefix.Length && String.Compare(oQuestMgr[x].Name.Substring(0, lPrefixLen), strPrefix, StringComparison.OrdinalIgnoreCase) == 0) {
                        // Example: renaming exercise Cars to Autos sends a rename from
                        // Cars_Screener3 to Autos_Screener3 through the event manager, so every
                        // listener sees each question rename, this one included.
                        CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION,
                                new Object[] { oQuestMgr[x].Name, strNewQuestionName + "_" + oQuestMgr[x].Name.Substring(lPrefixLen) });
                    }
            }
        }

        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Only the text print method gets nodes, and an empty section adds none.
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                // One parent node for the section holds a child subtree for each exercise.
                // SetTreeViewNodes expects exactly this shape back.
                CCheckTreeViewNode oNode = AcbcSectionPS.GetCheckTreeViewNode();
                oNode.Name = "ACBC Section";
                colTreeViewNodes.Add(oNode);
                foreach (CAcbcExercise oEx in m_aoExercises)
                    oEx.GetTreeViewNodes(oNode.Children, enumMethod);
            }
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // An unchecked section prints nothing unless forced. bForce is also passed on to each
            // exercise.
            if (!AcbcSectionPS.Checked && !bForce) return;

            // The section header is written only when there is at least one exercise.
            if (m_aoExercises.Count > 0)
            {
                oFile.Header1("ACBC Section");
                foreach (CAcbcExercise oEx in m_aoExercises)
                    oEx.PrintToFile(oFile, dictSettings, bForce);
            }
        }
        /// <summary>
        /// Sets the checked state of the passed-in tree view nodes.
        /// 
        /// Because we have a dummy parent node in method GetTreeViewNodes(), the enum and the
        /// array list only contain one node which is the parent.
        /// It is assumed that the enum will contain ONE node that is the ACBC parent node. In
        /// this case, the parent node.
        /// </summary>
        /// <param name="colTreeViewNodes">An array list containing the ACBC checkbox node and its children</param>
        /// <param name="enumMethod">Can only be TEXT</param>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bRetVal = false;
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                // This should be the only node in this loop per above
                CCheckTreeViewNode oACBCNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                // Removes the parent node from the caller's list, consuming the node that
                // GetTreeViewNodes added under the same TEXT and non-empty conditions.
                colTreeViewNodes.RemoveAt(0);
                bRetVal |= AcbcSectionPS.SetCheckTreeViewNode(oACBCNode);
                // The non-short-circuit | makes every exercise set its nodes even after one has
                // returned true. The result is true when the section or any exercise reported
                // true.
                bRetVal = m_aoExercises.Aggregate<CAcbcExercise, bool>(bRetVal, 
                    (current, oEx) => current | oEx.SetTreeViewNodes(oACBCNode.Children, enumMethod));
            }

            return bRetVal;
        }
        public IQstItem GetQstObject()
        {
            // No exercises yields no lookup object at all, rather than an empty one.
            if (this.Count == 0)
            { return null; }
            
            CQstItemFactory factory = new CQstItemFactory();
            CQstObject result = new CQstObject()
            {
                QstType = "ACBCLookup",
                ObfuscateKeys = false
            };
            foreach (CAcbcExercise exercise in m_aoExercises)
            {
                // Each exercise adds an entry mapping its name to the offset the factory derives
                // from its QstOffset.
                result.AddItem(exercise.Name, factory.GetNewOffset(exercise.QstOffset));
            }

            return (IQstItem)result;
        }
        #region IPersistant Members

        /// <summary>
        /// Handles loading of study parameters from the given study file.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            // The version number is the first line of this section, as Save writes it.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> fileReader;
            bool bConvert = true;

            switch (lVersion)
            {
                // A version 1 section has no print settings after the next id. It needs conversion
                // and leaves AcbcSectionPS as it was before the load.
                case 1:
                    fileReader = ReadStudyFileVersion1;
                    break;
                case 2:
                    fileReader = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;
                default:
                    // Any unknown version stops the load, and the message names the current stream
                    // line.
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // If we know we will convert AND the user is not ok with converting, we must cancel
            if (bConvert && !oStudyFile.ShouldConvert()) { throw new StudyConversionCancelException("The study load has been canceled."); }

            // We either know we will not convert or the user has confirmed
            fileReader(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // The order here must match ReadStudyFileCurrentVersion: version, count, each
            // exercise, next id, print settings.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoExercises.Count);
            foreach (CAcbcExercise oExercise in m_aoExercises)
                oExercise.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(NextExerciseId);
            AcbcSectionPS.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            string strError = "";
            Int32 x, lCount;

            // read expected exercises
            lCount = oStudyFile.Stream.ReadLineInt32();
            // The list is pre-filled with lCount nulls so the loop can assign by index. A count of
            // zero or less gives an empty list, and the loop does not run.
            if (lCount > 0)
                m_aoExercises = new List<CAcbcExercise>(new CAcbcExercise[lCount]);
            else
                m_aoExercises = new List<CAcbcExercise>();
            for (x = 0; x < lCount; x++)
            {
                m_aoExercises[x] = new CAcbcExercise();
                m_aoExercises[x].Load(oStudyFile);
            }
            // Restores the counter, so ids handed out after the load continue from the saved
            // value.
            NextExerciseId = oStudyFile.Stream.ReadLineInt32();
            AcbcSectionPS.Load(oStudyFile);

            // Names are registered only after every exercise has loaded. If AddNameNoVerify fails
            // for any name, the load aborts with the reason it gives.
            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            for (x = 0; x < lCount; x++)
            {
                if (!oNameMgr.AddNameNoVerify(m_aoExercises[x].Name, ENameType.Enum.EXERCISE, ref strError))
                    throw new Exception("The ACBC exercise name '" + m_aoExercises[x].Name + "' is invalid for the following reason: \n\n" + strError);
            }
        }

        /// <summary>
        /// Same steps as the current reader, except that no print settings follow the next exercise
        /// id.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            string strError = "";
            Int32 x, lCount;

            // read expected exercises
            lCount = oStudyFile.Stream.ReadLineInt32();
            if (lCount > 0)
                m_aoExercises = new List<CAcbcExercise>(new CAcbcExercise[lCount]);
            else
                m_aoExercises = new List<CAcbcExercise>();
            for (x = 0; x < lCount; x++)
            {
                m_aoExercises[x] = new CAcbcExercise();
                m_aoExercises[x].Load(oStudyFile);
            }
            NextExerciseId = oStudyFile.Stream.ReadLineInt32();

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            for (x = 0; x < lCount; x++)
            {
                if (!oNameMgr.AddNameNoVerify(m_aoExercises[x].Name, ENameType.Enum.EXERCISE, ref strError))
                    throw new Exception("The ACBC exercise name '" + m_aoExercises[x].Name + "' is invalid for the following reason: \n\n" + strError);
            }
        }

        #endregion

        #region IPersistant Members

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            // Each exercise adds its own findings to oResults; the manager adds none of its own.
            foreach (CAcbcExercise oExercise in m_aoExercises)
                oExercise.StudyVerify(oStudy, oSymbolTables, oResults);
        }

        #endregion

        public void Add(CAcbcExercise oExercise)
        {
            // Appends without touching the question manager or the name manager.
            m_aoExercises.Add(oExercise);
        }

        /// <summary>
        /// Exercises and print settings are copied through their own Clone methods. The copy is not
        /// registered as a listener and keeps listener id 0.
        /// </summary>
        public CAcbcManager Clone()
        {
            CAcbcManager oAcbcMgr = new CAcbcManager();
            foreach (CAcbcExercise oAcbcExercise in m_aoExercises)
                oAcbcMgr.Add(oAcbcExercise.Clone());
            oAcbcMgr.NextExerciseId = NextExerciseId;
            oAcbcMgr.AcbcSectionPS = AcbcSectionPS.Clone();
            return oAcbcMgr;
        }

        public CAcbcExercise this[Int32 index]
        {
            get
            {
                return m_aoExercises[index];
            }
        }

        public CAcbcExercise ExerciseByExerciseId(Int32 lId)
        {
            // Returns null when no exercise has the id. When ids repeat, the first in list order
            // wins.
            return m_aoExercises.Find(x => x.ExerciseId == lId);
        }

        public CAcbcExercise ExerciseByKey(String strKey)
        {
            // Unlike the name lookups, key matching uses Equals, so it is case-sensitive.
            return m_aoExercises.Find(x => x.ExerciseKey.Equals(strKey));
        }

        public CAcbcExercise ExerciseByName(String strExercise)
        {
            // Ordinal compare that ignores case; returns null when no exercise matches.
            return m_aoExercises.Find(x => string.Compare(x.Name, strExercise, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public CAcbcExercise ExerciseByQName(String strQName)
        {
            // Reduces a question name to its exercise name, then matches the way ExerciseByName
            // does.
            return ExerciseByName(GlobalMethods.ExerciseNameFromQName(strQName));
        }

        public CAcbcExercise ExerciseById(Int32 id)
        {
            return m_aoExercises.Find(a => a.ExerciseId == id);
        }

        public static String GetAcbcQTypePrefix(EQuestionType.Enum enumQType)
        {
            // These prefixes form question names as exercise name, underscore, prefix and, for all
            // types but BYO, a number. Any other type gets an empty prefix.
            switch (enumQType)
            {
                case EQuestionType.Enum.ACBC_BYO: return "BYO";
                case EQuestionType.Enum.ACBC_SCREENING: return "Screener";
                case EQuestionType.Enum.ACBC_MUST_HAVE: return "MustHave";
                case EQuestionType.Enum.ACBC_UNACCEPTABLE: return "Unacceptable";
                case EQuestionType.Enum.ACBC_CHOICE_TASK: return "ChoiceTask";
                case EQuestionType.Enum.ACBC_CALIBRATION: return "Calibration";
                default: return "";
            }
        }

        public Int32 GetNextExerciseId()
        {
            // Post-increment returns the current value and keeps the next one. From the starting
            // value 1, the first call returns 1 and the second returns 2.
            int lId = NextExerciseId++;
            return lId;
        }

        public void Insert(CAcbcExercise oExercise, int lIndex)
        {
            // List.Insert accepts indexes 0 to Count; any other index throws.
            m_aoExercises.Insert(lIndex, oExercise);
        }

        public static Boolean IsAcbcQType(EQuestionType.Enum enumQType)
        {
            switch (enumQType)
            {
                case EQuestionType.Enum.ACBC_BYO:
                case EQuestionType.Enum.ACBC_SCREENING:
                case EQuestionType.Enum.ACBC_MUST_HAVE:
                case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                case EQuestionType.Enum.ACBC_CHOICE_TASK:
                case EQuestionType.Enum.ACBC_CALIBRATION:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsAcbcOwnerType(EDataCategory.Enum category)
        {
            // Covers the same six kinds as IsAcbcQType plus the ACBC system category.
            switch (category)
            {
                case EDataCategory.Enum.ACBC_BYO:
                case EDataCategory.Enum.ACBC_SCREENING:
                case EDataCategory.Enum.ACBC_MUST_HAVE:
                case EDataCategory.Enum.ACBC_UNACCEPTABLE:
                case EDataCategory.Enum.ACBC_CHOICE_TASK:
                case EDataCategory.Enum.ACBC_CALIBRATION:
                case EDataCategory.Enum.ACBC_SYSTEM:
                    return true;
                default:
                    return false;
            }
        }

        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // Each exercise adjusts the preview study itself, in list order.
            foreach (CAcbcExercise oEx in m_aoExercises)
                oEx.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
        }

        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            foreach (CAcbcExercise oEx in m_aoExercises)
                oEx.PrepareTestStudy(oOrigStudy, oTestStudy);
        }

        public void Remove(int lIndex)
        {
            m_aoExercises.RemoveAt(lIndex);
        }

        public void RemoveByExerciseId(int lId)
        {
            int lIdx = m_aoExercises.FindIndex(x => x.ExerciseId == lId);
            // A missing id or name is ignored, and only the first match is removed.
            if (lIdx != -1)
                m_aoExercises.RemoveAt(lIdx);
        }

        public void RemoveByName(String strName)
        {
            int lIdx = m_aoExercises.FindIndex(x => String.Compare(strName, x.Name, StringComparison.OrdinalIgnoreCase) == 0);
            if (lIdx != -1)
                m_aoExercises.RemoveAt(lIdx);
        }

        public void RemoveAll()
        {
            m_aoExercises.Clear();
        }

        /// <summary>
        /// Ensures that the questions names in the question manager for the given
        /// exercise name correspond to the design parameters of the exercise.
        /// </summary>
        public void UpdateQuestionList(CAcbcExercise oExercise, int lPreferredQIdx)
        {
            // Groups are laid out as BYO, screeners, choice tasks, then calibrations. After each
            // group the preferred spot moves just past the page break that follows the group's
            // last question, or to the list end. SetQuestions uses that spot only when the group
            // has no numbered questions yet.
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            String strBYO = oExercise.Name + "_" + GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_BYO);
            String strScreener = oExercise.Name + "_" + GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_SCREENING);
            String strChoice = oExercise.Name + "_" + GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CHOICE_TASK);
            String strHaveMust = oExercise.Name + "_" + GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_MUST_HAVE);
            String strInappropriate = oExercise.Name + "_" + GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_UNACCEPTABLE);
            int lQuesIdx, lLastQIdx = lPreferredQIdx;

            // BYO always has exactly one question, named without a number.
            SetQuestions(oExercise.Name, EQuestionType.Enum.ACBC_BYO, 1, lPreferredQIdx);
            lLastQIdx = oQuestMgr.GetLastIdxOfPrefix(strBYO);
            lPreferredQIdx = oQuestMgr.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lLastQIdx);
            if (lPreferredQIdx == -1) // no more page breaks, insert at the end
                lPreferredQIdx = oQuestMgr.Count;
            else
                lPreferredQIdx += 1;

            // Screening Questions
            SetQuestions(oExercise.Name, EQuestionType.Enum.ACBC_SCREENING, oExercise.DesignParams.NumScreeners, lPreferredQIdx);
            // With zero screeners the preferred spot stays after BYO, so choice tasks come right
            // after BYO's page break.
            if (oExercise.DesignParams.NumScreeners > 0)
            {
                lLastQIdx = oQuestMgr.GetLastIdxOfPrefix(strScreener);
                lPreferredQIdx = oQuestMgr.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lLastQIdx);
                if (lPreferredQIdx == -1) // no more page breaks, insert at the end
                    lPreferredQIdx = oQuestMgr.Count;
                else
                    lPreferredQIdx += 1;
            }

            // Choice Tasks
            int concepts = ComputeNumTournament(oExercise.DesignParams.NumConceptsPerChoiceTask, oExercise.DesignParams.MaxProdsIntoChoiceSets);
            // The number of choice tasks comes from ComputeNumTournament. Ten products at three
            // concepts per task give 5 tasks.
            SetQuestions(oExercise.Name, EQuestionType.Enum.ACBC_CHOICE_TASK, concepts, lPreferredQIdx);
            lLastQIdx = oQuestMgr.GetLastIdxOfPrefix(strChoice);
            lPreferredQIdx = oQuestMgr.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lLastQIdx);
            if (lPreferredQIdx == -1) // no more page breaks, insert at the end
                lPreferredQIdx = oQuestMgr.Count;
            else
                lPreferredQIdx += 1;

            // Calibrations
            SetQuestions(oExercise.Name, EQuestionType.Enum.ACBC_CALIBRATION, oExercise.DesignParams.NumCalibs, lPreferredQIdx);

            // Unacceptables
            int lUnacceptables = oQuestMgr.GetNumQuestionsWithPrefix(strInappropriate);
            // Unacceptables are spread among the screeners rather than placed as a block. The x-th
            // goes right after Screener x+2, so Unacceptable1 follows Screener3. It goes after the
            // last screener when that screener is missing or is the last one, and after BYO when
            // there are no screeners.
            if (lUnacceptables < oExercise.DesignParams.NumUnacceptables)
            {
                int lEndNum = oExercise.DesignParams.NumUnacceptables;
                // Only the missing numbers are added, continuing from the present count, so
                // existing questions keep their places.
                for (int x = lUnacceptables + 1; x <= lEndNum; x++)
                {
                    lQuesIdx = oQuestMgr.GetQuestionIndex(strScreener + (x + 2));
                    lLastQIdx = oQuestMgr.GetLastIdxOfPrefix(strScreener);
                    if (lQuesIdx == -1 || lQuesIdx == lLastQIdx) // Screeners 5+ don't exist (or number of screeners is odd)
                    {
                        lQuesIdx = lLastQIdx;
                        if (lQuesIdx == -1) // No Screeners exist
                        {
                            lQuesIdx = oQuestMgr.GetLastIdxOfPrefix(strBYO);
                            lQuesIdx += 1;
                        }
                    }
                    else
                        lQuesIdx += 1;
                    // AddQuestions may insert page breaks, which shifts later indexes, so each
                    // position is looked up again on every pass.
                    AddQuestions(oQuestMgr, strInappropriate, EQuestionType.Enum.ACBC_UNACCEPTABLE, lQuesIdx, true, x, x);
                }
            }
            else if (lUnacceptables > oExercise.DesignParams.NumUnacceptables)
                RemoveQuestions(oQuestMgr, strInappropriate, EQuestionType.Enum.ACBC_UNACCEPTABLE, true, oExercise.DesignParams.NumUnacceptables + 1, lUnacceptables);

            // Must Haves
            int lHaveMusts = oQuestMgr.GetNumQuestionsWithPrefix(strHaveMust);
            // Must haves follow the same scheme one step further. The x-th goes after Unacceptable
            // x+1, otherwise after Screener x+3, otherwise after the last screener, otherwise
            // after BYO. MustHave1, for example, follows Unacceptable2 when it exists.
            if (lHaveMusts < oExercise.DesignParams.NumMustHaves)
            {
                int lEndNum = oExercise.DesignParams.NumMustHaves;
                for (int x = lHaveMusts + 1; x <= lEndNum; x++)
                {
                    lQuesIdx = oQuestMgr.GetQuestionIndex(strInappropriate + (x + 1));
                    if (lQuesIdx == -1) // Inappropriate 2+ don't exist (or no Inappropriate questions) so try Screeners.
                    {
                        lQuesIdx = oQuestMgr.GetQuestionIndex(strScreener + (x + 3));
                        lLastQIdx = oQuestMgr.GetLastIdxOfPrefix(strScreener);
                        if (lQuesIdx == -1 || lQuesIdx == lLastQIdx) // Screeners 7+ don/t exist (or number of screeners odd)
                        {
                            lQuesIdx = lLastQIdx; // Which might also be -1
                            if (lQuesIdx == -1) // No screeners.
                            {
                                lQuesIdx = oQuestMgr.GetLastIdxOfPrefix(strBYO);
                                lQuesIdx += 1;
                            }
                        }
                        else
                            lQuesIdx += 1;
                    }
                    else
                        lQuesIdx += 1;
                    AddQuestions(oQuestMgr, strHaveMust, EQuestionType.Enum.ACBC_MUST_HAVE, lQuesIdx, true, x, x);
                }
            }
            else if (lHaveMusts > oExercise.DesignParams.NumMustHaves)
                RemoveQuestions(oQuestMgr, strHaveMust, EQuestionType.Enum.ACBC_MUST_HAVE, true, oExercise.DesignParams.NumMustHaves + 1, lHaveMusts);
        }

        #region ITranslatable Members

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<String, String> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            foreach (CAcbcExercise oExercise in m_aoExercises)
                oExercise.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            foreach (CAcbcExercise oExercise in m_aoExercises)
                oExercise.SaveToLangFile(oLangFile, oCallback, strPrefix);
        }

        /// <summary>
        /// Adds nothing to oItems.
        /// </summary>
        public void GetFriendlyItems(List<String> oItems)
        {
        }
        #endregion

        #region IManageExportSymbols Members

        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            foreach (CAcbcExercise e in m_aoExercises)
                e.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
        }

        /// <summary>
        /// Adds nothing to oNames.
        /// </summary>
        public void GetAllSymbolNames(List<String> oNames)
        {
        }

        #endregion

        /// <summary>
        /// Inserts one question for each number from lBeginNumber to lEndNumber at lInsertIdx,
        /// advancing the index so they stay in order. When bAddNumberToPrefix is false, every
        /// question gets the bare prefix as its name.
        /// </summary>
        private static void AddQuestions(CQuestionManager oQuestMgr, String strPrefix, EQuestionType.Enum enumQType, int lInsertIdx, bool bAddNumberToPrefix, Int32 lBeginNumber, Int32 lEndNumber)
        {
            CQuestion oQuestion;
            String strNumBreak = "", strPgBreak = "";

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            for (int x = lBeginNumber; x <= lEndNumber; x++)
            {
                // A page break goes before each new question unless the question lands first in
                // the list or already follows a page break, so each question starts its own page.
                if (lInsertIdx != 0 && oQuestMgr[lInsertIdx - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                {
                    // The name manager returns the new page break's name in strPgBreak.
                    oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNumBreak, ref strPgBreak);
                    oQuestion = new CQuestion() { Name = strPgBreak, QuestionType = EQuestionType.Enum.PAGE_BREAK };
                    oQuestMgr.Insert(oQuestion, lInsertIdx++);
                }
                oQuestion = new CAcbcQuestion();
                String name;
                if (bAddNumberToPrefix)
                    name = strPrefix + x;
                else
                    name = strPrefix;
                oQuestion.Name = name;
                oQuestion.QuestionType = enumQType;
                oQuestMgr.Insert(oQuestion, lInsertIdx++);
            }

            // After the last insert, a closing page break is added only if a question that is not
            // a page break follows. At the list end none is added.
            if (lInsertIdx < oQuestMgr.Count && oQuestMgr[lInsertIdx].QuestionType != EQuestionType.Enum.PAGE_BREAK)
            {
                oNameMgr.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strNumBreak, ref strPgBreak);
                oQuestion = new CQuestion() { Name = strPgBreak, QuestionType = EQuestionType.Enum.PAGE_BREAK };
                oQuestMgr.Insert(oQuestion, lInsertIdx);
            }
        }

        private static int ComputeNumTournament(int lNumConceptsPerTask, int lNumProds)
        {
            // Counts choice tasks for a knockout. Products are shown lNumConceptsPerTask at a
            // time, each full group yields one winner, and winners plus left-overs go on to the
            // next round. A zero lNumConceptsPerTask throws DivideByZeroException.
            int lNumWinners = lNumProds / lNumConceptsPerTask;  // number of complete groups this round
            int lNumLeftOvers = lNumProds % lNumConceptsPerTask; // number of left-overs

            // base case
            if (lNumWinners + lNumLeftOvers < lNumConceptsPerTask)
            {
                // Trace for 3 per task and 10 products: 3 groups and 1 left over send 4 onward.
                // Then 1 group and 1 left over leave 2, which is under 3, so this returns 1 + 1 =
                // 2, for a total of 3 + 2 = 5. With 3 products it returns 1, and with 0 products
                // it returns 0.
                if (lNumWinners <= 1 && lNumLeftOvers == 0)
                    return lNumWinners;
                else
                    return lNumWinners + 1;
            }
            return lNumWinners + ComputeNumTournament(lNumConceptsPerTask, lNumWinners+lNumLeftOvers);
        }

        private static void QueryUser(string strDescription, string strQuestionForUser, IEnumerable<string> oExerciseNames, ref Boolean bCancel)
        {
            // The message is the description, a blank line, one exercise name per line, a blank
            // line, then the question.
            System.Text.StringBuilder oStrBldr = new System.Text.StringBuilder(strDescription + Environment.NewLine + Environment.NewLine);

            foreach (String strExerciseName in oExerciseNames)
                oStrBldr.AppendLine(strExerciseName);

            oStrBldr.Append(Environment.NewLine + strQuestionForUser);
            // No sets bCancel. Yes leaves it as it was, so an earlier cancel is never undone.
            if (MessageBox.Show(oStrBldr.ToString(), "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                bCancel = true;
        }

        private static void QueryAddListItems(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises are using the list to which the item will be added:",
                "Are you sure you want to add the list member(s)?", oExerciseNames, ref bCancel);
        }

        private static void QueryChangeListItemsExclusive(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises have an attribute with a List of Levels based on a constructed list with the current list as the parent list:",
                "Are you sure you want to change the \"Exclusive\" setting of the list member(s)?", oExerciseNames, ref bCancel);
        }

        private static void QueryChangeParentList(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises use the constructed list whose parent is about to be changed:",
                "Are you sure you want to change the parent list?", oExerciseNames, ref bCancel);
        }

        private static void QueryDeleteListItems(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises are using one or more of the list members that are about to be deleted:",
                "Are you sure you want to delete the specified list members?", oExerciseNames, ref bCancel);
        }

        private static void QueryDeleteLists(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises are using one or more of the lists that are about to be deleted:",
                "Are you sure you want to delete the specified lists?", oExerciseNames, ref bCancel);
        }

        private void QueryDeleteQuestions(System.Collections.IList colQuestTypeName, ref Boolean bCancel)
        {
            Hashtable oExerciseNames = new Hashtable();
            for (int x = 0; x < colQuestTypeName.Count; x += 2)
            {
                // Types are parsed from their string form, so both enum names and numeric strings
                // are accepted.
                EQuestionType.Enum enumQType = (EQuestionType.Enum)Enum.Parse(typeof(EQuestionType.Enum), colQuestTypeName[x].ToString());
                if (IsAcbcQType(enumQType))
                {
                    String strExerciseName = GlobalMethods.ExerciseNameFromQName(Convert.ToString(colQuestTypeName[x + 1]));
                    // One dialog per exercise, even when several of its questions are being
                    // deleted. The first No cancels and stops asking.
                    if (!oExerciseNames.ContainsKey(strExerciseName))
                    {
                        string sQType = EQuestionType.EnumToString(enumQType);
                        if (MessageBox.Show(sQType
                            + " questions should be removed individually by editing the "
                            + sQType
                            + " question and modifying the design settings. If you delete one " +
                            sQType
                            + " question in an ACBC exercise you must delete the entire exercise,"
                            + " including ALL associated ACBC questions.\n\nAre you sure you want to continue and delete the "
                            + strExerciseName + " exercise?", "BRASATEC Web",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            bCancel = true;
                            return;
                        }
                        oExerciseNames.Add(strExerciseName, null);
                    }
                }
            }
        }

        private static void QueryMoveListItems(IEnumerable<String> oExerciseNames, ref Boolean bCancel)
        {
            QueryUser("The following ACBC exercises are using one or more of the list members that are about to be moved:",
                "Are you sure you want to move the specified list members?", oExerciseNames, ref bCancel);
        }

        private void RemoveAllQuestions(String strExerciseName, EQuestionType.Enum enumQType)
        {
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            IEventListener oListener = oQuestMgr;

            // Removes every question of this kind for the exercise along with its page breaks. Any
            // removed entries are reported straight to the question manager's ActionMessage, not
            // through the event manager.
            ArrayList parameters = oQuestMgr.RemoveWithPrefixIncludingPageBreak(strExerciseName + "_" + GetAcbcQTypePrefix(enumQType), enumQType);
            if (parameters.Count > 0)
                oListener.ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { parameters });
        }

        private static void RemoveQuestions(CQuestionManager oQuestMgr, String strPrefix, EQuestionType.Enum enumQType, bool bAddNumberToPrefix, Int32 lBeginNumber, Int32 lEndNumber)
        {
            IEventListener oListener = oQuestMgr;
            for (int x = lBeginNumber; x <= lEndNumber; x++)
            {
                string name;
                if (bAddNumberToPrefix)
                    name = strPrefix + x;
                else
                    name = strPrefix;
                // Relies on numbers running without gaps. Shrinking from 5 to 3 removes the names
                // ending in 4 and 5, each with its page break, and reports each as a type and name
                // pair.
                int lQuesIdx = oQuestMgr.GetQuestionIndex(name);
                oQuestMgr.RemoveIncludingPageBreak(lQuesIdx);
                ArrayList parameters = new ArrayList() { enumQType, name };
                oListener.ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { parameters });
            }
        }

        private void SetQuestions(String strExerciseName, EQuestionType.Enum enumQType, int lNumQuestions, int lPreferredIdx)
        {
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            String strPrefix = strExerciseName + "_" + GetAcbcQTypePrefix(enumQType);
            // Only BYO is unnumbered.
            Boolean bAddNumberToPrefix = enumQType != EQuestionType.Enum.ACBC_BYO;
            int lNumPresQuests = oQuestMgr.GetNumQuestionsWithPrefix(strPrefix);
            // Growing continues numbering after the highest present number and inserts after that
            // question, or at lPreferredIdx when none is numbered. With Screener1 and Screener2
            // present and 4 wanted, Screener3 and Screener4 go right after Screener2.
            if (lNumQuestions > lNumPresQuests)
            {
                int lEndNum = oQuestMgr.GetMaxQuestionNumFromPrefix(strPrefix);
                int lQuesIdx;
                if (lEndNum > 0)
                    lQuesIdx = oQuestMgr.GetQuestionIndex(strPrefix + lEndNum) + 1;
                else
                    lQuesIdx = lPreferredIdx;
                lEndNum++;
                AddQuestions(oQuestMgr, strPrefix, enumQType, lQuesIdx, bAddNumberToPrefix, lEndNum, lNumQuestions);
            }
            else if (lNumQuestions < lNumPresQuests)
                RemoveQuestions(oQuestMgr, strPrefix, enumQType, bAddNumberToPrefix, lNumQuestions + 1, lNumPresQuests);
        }

        public CAcbcManager()
        {
            m_lEventListenerId = 0;
            // A new manager starts empty, with ids from 1 and default print settings, which a
            // version 1 load keeps.
            m_aoExercises = new List<CAcbcExercise>();
            NextExerciseId = 1;
            AcbcSectionPS = new CPrintSettings();
        }

        public IEnumerator<CAcbcExercise> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing exercises during a foreach throws
            // InvalidOperationException on the next step.
            return m_aoExercises.GetEnumerator();
        }

        ~CAcbcManager()
        {
            RemoveAll();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
