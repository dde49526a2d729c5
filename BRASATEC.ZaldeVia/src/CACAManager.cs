/*
 * Holds the study's list of ACA exercises and passes most study-wide work to each exercise in list
 * order: event messages, the print tree and text output, translation files, verification, preview
 * setup and upload symbols. Once Register is called it listens on the global event manager. It
 * removes an exercise when its ACA questions are deleted, and it builds an exercise from an older
 * study file when a CONVERT_ACA_STUDY message arrives. Load and Save keep the list, an exercise-id
 * counter and the print settings in a versioned layout. Older versions only leave one exercise in
 * the study file's conversion cache, which the conversion handler later names, numbers and adds.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    // Manages a collection of IAca Exercise objects

    public class CACAManager : IAnaManager, IEventListener, IExerciseManager, IPrintStudy, ITranslatable, IManageExportSymbols, IPersistant
    {
        /// <summary>
        /// A new manager hands out exercise id 1 first and starts with fresh print settings.
        /// </summary>
        public CACAManager()
        {
            NextExerciseId = 1;
            AcaPS = new CPrintSettings();
        }

        [System.Diagnostics.Contracts.ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }

        // Properties
        public int Count { get { return m_aoExercises.Count; } 
        }

        public CPrintSettings AcaPS { get; set; } 
        /// <summary>
        /// Only this class can read the counter; outside code can set it, but it must call
        /// GetNextExerciseId to get ids.
        /// </summary>
        public int NextExerciseId { private get; set; } 
        public int QstOffset { get; set; }             // used to adjust qst offsets so they don't overlap when merging multiple acaexercises in QstObject

        // IAnaManager members
        public IExerciseAna ExerciseAnaById(int lId) 
        {
            // Returns null when no exercise has this id.
            CAcaExercise acaExercise = ExerciseById(lId);
            return acaExercise != null ? acaExercise.Analysis : null;
        }

        public void SetExerciseAnaById(int lId, IExerciseAna oExerciseAna) 
        {
            CAcaExercise acaExercise = ExerciseById(lId);
            if (acaExercise != null)
            {
                // An unknown id is ignored; passing an analysis of another type makes the cast
                // throw InvalidCastException.
                acaExercise.Analysis = (CAcaExerciseAna)oExerciseAna;
            }
        }

        // IEventListener members
        public void ActionMessage(EEventMessage.Enum enumMessage, params object[] varArgs)
        {
            // Every exercise sees the message first, so an exercise that is removed below still
            // reacts to DELETE_QUESTIONS.
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                oExercise.HandleActionMessage(enumMessage, varArgs);
            }
            if (enumMessage == EEventMessage.Enum.DELETE_QUESTIONS)
            {
                // The single argument is a flat list of pairs: each even index holds a question
                // type and the next index holds that question's name.
                ArrayList oParams = (ArrayList)varArgs[0];
                CNameManager nameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
                for (int i = 0; i < oParams.Count; i += 2)
                {
                    // Only deletions of the four ACA question types remove an exercise; other
                    // types are skipped.
                    if (IsACAType((EQuestionType.Enum)Convert.ToInt32(oParams[i])))
                    {
                        // remove the Exercise 
                        CAcaExercise exercise = ExerciseByQName(Convert.ToString(oParams[i + 1]));
                        // Several deleted questions can belong to one exercise; once the first
                        // removes it, later lookups return null and are skipped.
                        if (exercise != null)
                        {
                            exercise.RemoveAllAcaQuestions();
                            string strName = exercise.Name;
                            RemoveByName(strName);
                            // The name is also dropped from the name manager, so it can be
                            // registered again.
                            nameManager.RemoveName(strName);
                        }
                    }
                }
            }
            else if (enumMessage == EEventMessage.Enum.CONVERT_ACA_STUDY)
            {
                HandleConvertAcaStudy((CStudyFile)varArgs[0]);
            }
        }

        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, params object[] varArgs)
        {
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                // Stops at the first exercise that sets bCancel, leaving strError as that exercise
                // wrote it; later exercises are not asked.
                oExercise.HandleQueryMessage(enumMessage, ref bCancel, ref strError, varArgs);
                if (bCancel)
                    return;
            }
        }

        public void Register() 
        {
            // The event manager writes the listener id into the field by reference, and Unregister
            // passes that same id back.
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        // IExercise Manager members
        int IExerciseManager.Count 
        { 
            get { return this.Count; } 
        }

        IExercise IExerciseManager.GetExercise(int lIndex) 
        { 
            return this[lIndex]; 
        }

        IExercise IExerciseManager.ExerciseByName(string strExerciseName) 
        { 
            return ExerciseByName(strExerciseName); 
        }

        // IPrintStudy members
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Only text printing gets a node, and only when there is at least one exercise; each
            // exercise's nodes become children of one ACA Section node.
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                CCheckTreeViewNode oAcaNode = AcaPS.GetCheckTreeViewNode();
                oAcaNode.Name = "ACA Section";
                colTreeViewNodes.Add(oAcaNode);
                foreach (CAcaExercise oExercise in m_aoExercises)
                {
                    oExercise.GetTreeViewNodes(oAcaNode.Children, enumMethod);
                }
            }
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Nothing prints when the ACA Section node is unchecked, unless bForce is set; bForce
            // is also passed on to each exercise.
            if (!AcaPS.Checked && !bForce) return;
            if (m_aoExercises.Count > 0)
            {
                oFile.Header1("ACA Section");
                foreach (CAcaExercise oExercise in m_aoExercises)
                {
                    oExercise.PrintToFile(oFile, dictSettings, bForce);
                }
            }
        }

        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bChangeMade = false;
            if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0)
            {
                // Takes and removes the first entry, so the list must begin with this manager's
                // ACA node; the conditions match GetTreeViewNodes, so nothing is consumed when
                // that method added nothing.
                CCheckTreeViewNode oAcaNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                bChangeMade |= AcaPS.SetCheckTreeViewNode(oAcaNode);
                // Aggregate starts from the current flag and uses the non-short-circuit |, so
                // every exercise's SetTreeViewNodes runs even after a change is found.
                bChangeMade |= m_aoExercises.Aggregate(bChangeMade, (current, oEx) => current | oEx.SetTreeViewNodes(oAcaNode.Children, enumMethod));
            }
            return bChangeMade;
        }

        // ITranslatable members
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix) 
        {
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                // Each exercise reads its own texts; the prefixes and the unused-id dictionary
                // pass through unchanged.
                oExercise.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix) 
        {
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                oExercise.SaveToLangFile(oLangFile, oCallback, strPrefix);
            }
        }

        // Conversion function
        private void HandleConvertAcaStudy(CStudyFile oStudyFile)
        {
            string strError = "";

            CQuestionManager oQaManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            //
            // make sure there exist ACA questions
            //
            if (oQaManager.GetFirstIdxOfPrefix("ACA") == -1)
            {
                // Records a note and returns, so no exercise, name or question rename is added.
                oStudyFile.AddConversionNote("Although this is an ACA study, no ACA questions exist.  An ACA Exercise has not been created.");
                return;
            }
            //
            // create the new ACA exercise and fill in cached information
            //
            CAcaExercise oExercise = (CAcaExercise)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_EXERCISE);
            // The exercise comes from the conversion cache filled by ReadStudyFileVersion1 or
            // ReadStudyFileVersion2; here it gets the fixed name ACA and the next id from the
            // counter.
            oExercise.Name = "ACA";
            oExercise.ExerciseId = GetNextExerciseId();
            oExercise.AttManager = (CAttributeManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES);
            // SECTION ANALYSIS
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_ACA_ANA_MGR))
            {
                CAnaManager oAnaManager = (CAnaManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR);
                // The analysis is looked up by the id just assigned, so it only attaches if the
                // cached analysis manager uses that same id.
                if (oAnaManager.Count > 0) oExercise.Analysis = (CAcaExerciseAna)oAnaManager.ExerciseAnaById(oExercise.ExerciseId);
            }
            // END SECTION ANALYSIS
            // fix the pre-4.2.2 option to not allow null levels with prohibition groups
            oExercise.AttManager.ProhibitionManager.UseNullLevels = false;
            //
            // add the exercise and register the name
            //
            Add(oExercise);
            CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            // The exercise is already in the list when this check runs; a rejected name stops the
            // conversion with an exception that carries the name manager's reason.
            if (!oNameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError))
            {
                throw new Exception("The ACA exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strError);
            }
            //
            // change the ACA question names to start with "ACA_" - some exercise names end in numbers 
            // and matching will mistake it for the question end.
            //
            for (int i = 0; i <= oQaManager.Count - 1; i++)
            {
                // Each six-letter prefix is replaced and the rest of the name kept, so ACARAT3
                // becomes ACA_Rating3 and ACAPAR12 becomes ACA_Pair12. Names that already start
                // with ACA_ match none of the prefixes. Each rename is broadcast as a
                // RENAME_QUESTION action and logged as a conversion note.
                string strName = oQaManager[i].Name;
                if (strName.StartsWith("ACARAT"))
                {
                    string strNewName = "ACA_Rating" + strName.Substring(6);
                    CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { strName, strNewName });
                    oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED, ENameType.EnumToString(ENameType.Enum.QUESTION), strName, strNewName));           
                }
                else if (strName.StartsWith("ACAIMP"))
                {
                    string strNewName = "ACA_Importance" + strName.Substring(6);
                    CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { strName, strNewName });
                    oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED, ENameType.EnumToString(ENameType.Enum.QUESTION), strName, strNewName));           
                }
                else if (strName.StartsWith("ACAPAR"))
                {
                    string strNewName = "ACA_Pair" + strName.Substring(6);
                    CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { strName, strNewName });
                    oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED, ENameType.EnumToString(ENameType.Enum.QUESTION), strName, strNewName));           
                }
                else if (strName.StartsWith("ACACAL"))
                {
                    string strNewName = "ACA_Calibration" + strName.Substring(6);
                    CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { strName, strNewName });
                    oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED, ENameType.EnumToString(ENameType.Enum.QUESTION), strName, strNewName));           
                }
            }   
        }

        //
        // Persist Members
        //
        public void Load(CStudyFile oStudyFile)
        {
            // The first line is the section's format version; the matching reader handles the
            // rest.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> action;
            bool bCheckForConversion = true;
            switch (lVersion)
            {
                // The current layout loads directly, with no conversion prompt.
                case m_lCurrentVersion:
                    action = ReadStudyFileCurrentVersion;
                    bCheckForConversion = false;
                    break;
                // Versions 2 and 1 need conversion; their readers only cache one exercise for
                // HandleConvertAcaStudy.
                case 2:
                    action = ReadStudyFileVersion2;
                    break;
                case 1:
                    action = ReadStudyFileVersion1;
                    break;
                default:
                    // Any other number stops the load and reports the current stream line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // For older versions the study file is asked first whether to convert; declining
            // throws a cancel exception before the section body is read.
            if (bCheckForConversion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            action(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // The write order must match ReadStudyFileCurrentVersion: version, exercise count,
            // each exercise, the id counter, then the print settings.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoExercises.Count);
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                oExercise.Save(oStudyFile);
            }
            oStudyFile.Stream.WriteLine(NextExerciseId);
            AcaPS.Save(oStudyFile);
        }

        public IQstItem GetQstObject()
        {
            // With no exercises, no lookup object is returned at all.
            if (Count == 0) return null;
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oQst = new CQstObject();
            oQst.QstType = "ACALookup";
            oQst.ObfuscateKeys = false;        // ConvertAndMake added back the keys to the dictionary in GetCbcQstObject and don't want them to be obfuscated.
            // enumerate through every ACA exercise name and offset..
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                // Adds one entry per exercise, keyed by name, with an offset the factory derives
                // from that exercise's QstOffset.
                oQst.AddItem(oExercise.Name, oFactory.GetNewOffset(oExercise.QstOffset));
            }
            return oQst;
        }

        // Persist Reading functions
        void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            string strError = "";
            int lCount = oStudyFile.Stream.ReadLineInt32();
            if (lCount > 0)
            {
                // The list is pre-sized with null slots that the loop fills by index; a zero or
                // negative count gives an empty list and reads no exercises.
                m_aoExercises = new List<CAcaExercise>(new CAcaExercise[lCount]);
            }
            else
            {
                m_aoExercises = new List<CAcaExercise>();
            }
            for (int i = 0; i < lCount; i++)
            {
                m_aoExercises[i] = new CAcaExercise();
                m_aoExercises[i].Load(oStudyFile);
            }
            NextExerciseId = oStudyFile.Stream.ReadLineInt32();
            AcaPS.Load(oStudyFile);
            // Names are registered only after every exercise has loaded; a name the manager
            // rejects stops the load with an exception.
            var oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                if (!oNameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError))
                {
                    throw new Exception("The ACA exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strError);
                }
            }
        }

        void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Reads one exercise in the version 2 layout and leaves it in the conversion cache;
            // HandleConvertAcaStudy adds it to the list, not this method.
            CAcaExercise oExercise = new CAcaExercise();
            oExercise.ReadStudyFileVersion2(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_EXERCISE, oExercise);
            oStudyFile.AddConversionCacheItem(((int)ESection.Enum.ANA).ToString(), null); // convert analysis if ana section exists

        }

        void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Same as the version 2 reader, but using the version 1 exercise layout.
            CAcaExercise oExercise = new CAcaExercise();
            oExercise.ReadStudyFileVersion1(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_EXERCISE, oExercise);
            oStudyFile.AddConversionCacheItem(((int)ESection.Enum.ANA).ToString(), null); // convert analysis if ana section exists
        }

        // IStudyVerifier
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                // Each exercise adds its own results to the shared collection.
                oExercise.StudyVerify(oStudy, oSymbolTables, oResults);
            }
        }

        //
        // Public access functions
        //
        public CAcaExercise this[int index]
        {
            // The index is a list position, not an exercise id; an out-of-range index throws.
            get { return m_aoExercises[index]; }
            set { m_aoExercises[index] = value; }
        }

        public void Add(CAcaExercise oExercise)
        {
            // Does not check for duplicate names or ids; HandleConvertAcaStudy registers the name
            // separately after adding.
            m_aoExercises.Add(oExercise);
        }

        public CACAManager Clone()
        {
            // Each exercise is cloned through its own Clone into a new list, and the print
            // settings are cloned too; the copy's id counter continues from the same value.
            return new CACAManager
            {
                NextExerciseId = NextExerciseId,
                AcaPS = AcaPS.Clone(),
                m_aoExercises = m_aoExercises.Select(oEx => oEx.Clone()).ToList()
            };
        }

        public CAcaExercise ExerciseById(int lExerciseId)
        {
            // Find returns null when nothing matches; if ids repeat, the first in list order wins.
            return m_aoExercises.Find(x => x.ExerciseId == lExerciseId);
        }
        public CAcaExercise ExerciseByKey(string strExerciseKey)
        {
            // Uses an exact, case-sensitive comparison, unlike the name lookups.
            return m_aoExercises.Find(x => x.ExerciseKey.Equals(strExerciseKey));
        }

        public CAcaExercise ExerciseByName(string strExercise)
        {
            // Names compare case-insensitively, so "aca" finds an exercise named "ACA".
            return m_aoExercises.Find(x => String.Compare(x.Name, strExercise, true) == 0);
        }

        public CAcaExercise ExerciseByQName(string strQName)
        {
            // Maps the question name to an exercise name, then uses the same case-insensitive
            // lookup.
            return ExerciseByName(GlobalMethods.ExerciseNameFromQName(strQName));
        }

        public int GetNextExerciseId()
        {
            // Returns the current value, then advances: with the counter at 1, calls yield 1 and
            // then 2. Removing exercises does not lower the counter.
            int lId = NextExerciseId;
            NextExerciseId++;
            return lId;
        }
        public void Insert(CAcaExercise oExercise, int lIndex)
        {
            // Follows List.Insert, so lIndex may equal Count to append.
            m_aoExercises.Insert(lIndex, oExercise);
        }

        public static bool IsACAType(EQuestionType.Enum enumType)
        {
            switch (enumType)
            {
                // Exactly these four question types count as ACA; the DELETE_QUESTIONS handling
                // uses this test.
                case EQuestionType.Enum.ACA_RATING:
                case EQuestionType.Enum.ACA_IMPORTANCE:
                case EQuestionType.Enum.ACA_PAIR:
                case EQuestionType.Enum.ACA_CALIBRATION:
                    return true;
            }
            return false;
        }

        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            foreach (CAcaExercise oExercise in m_aoExercises)
            {
                // Each exercise sets up its own part of the preview study from the original.
                oExercise.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }
        public void Remove(int lIndex)
        {
            m_aoExercises.RemoveAt(lIndex);
        }
        public void RemoveByExerciseId(int lId)
        {
            // Removes only the first exercise with this id; an unknown id does nothing.
            int idx = m_aoExercises.FindIndex(x => x.ExerciseId == lId);
            if (idx != -1) m_aoExercises.RemoveAt(idx);
        }
        public void RemoveByName(string strName)
        {
            // Case-insensitive like ExerciseByName; removes only the first match.
            int idx = m_aoExercises.FindIndex(x => String.Compare(x.Name, strName, true) == 0);
            if (idx != -1) m_aoExercises.RemoveAt(idx);
        }
        public void RemoveAll()
        {
            // Clears the list but leaves the id counter and print settings unchanged.
            m_aoExercises.Clear();
        }

        //
        // Interface IManageExportSymbols implementation
        //

        public void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            foreach (CAcaExercise ex in m_aoExercises)
            {
                // Each exercise adds its symbols to the shared table.
                ex.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
            }
        }

        public void GetFriendlyItems(List<string> oItems)
        {
        }
        public void GetAllSymbolNames(List<string> oNames)
        {
        }

        #region private data

        /// <summary>
        /// Exercises in list order; this order drives printing, saving, translation and message
        /// handling.
        /// </summary>
        List<CAcaExercise> m_aoExercises = new List<CAcaExercise>();
        /// <summary>
        /// Save writes this number, and Load must have a matching case for it.
        /// </summary>
        const int m_lCurrentVersion = 3;             // Add ACA Section

        /// <summary>
        /// Set by Register through a ref parameter; Unregister passes it back.
        /// </summary>
        int m_lEventListenerId;

        #endregion
    }
}
