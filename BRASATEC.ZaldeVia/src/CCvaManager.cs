using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Owns the study's CVA exercises. It persists them, routes event messages to them, and assigns
    /// exercise ids from NextExerciseId.
    /// </summary>
    public class CCVAManager : IAnaManager, IEventListener, IExerciseManager,
                                     IManageExportSymbols, IPrintStudy, ITranslatable
    {
        /// <summary>
        /// Version 1 files go through the conversion path. Version 2 is read directly.
        /// </summary>
        private const int CurrentVersion = 2;

        //Member variables
        private List<CCvaExercise> m_aoExercises;
        private int m_lEventListenerId;

        #region IAnaManager Members

        public IExerciseAna ExerciseAnaById(int lId)
        {
            CCvaExercise oExercise = ExerciseById(lId);
            return oExercise == null ? null : oExercise.Analysis;
        }

        public void SetExerciseAnaById(int lId, IExerciseAna oExerciseAna)
        {
            CCvaExercise oExercise = ExerciseById(lId);
            if (oExercise != null)
            {
                oExercise.Analysis = (CCvaExerciseAna)oExerciseAna;
            }
        }

        #endregion

        #region IEventListener Members

        /// <summary>
        /// Every exercise handles the message before the manager does. This lets exercises react to
        /// a question deletion while they are still in the list.
        /// </summary>
        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            //Tell each exercise to respond to the call
            for (int lIndex = 0; lIndex < m_aoExercises.Count; lIndex++)
            {
                m_aoExercises[lIndex].HandleActionMessage(enumMessage, varArgs);
            }

            switch (enumMessage)
            {
                #region Study Related Messages

                case EEventMessage.Enum.DELETE_QUESTIONS:
                    {
                        ArrayList oQuestions;
                        CNameManager oNameManager;

                        oQuestions = (ArrayList)varArgs[0];
                        oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

                        // The list holds flat pairs, a flag followed by a question name. Only
                        // entries flagged 1 are treated here, and lCount steps by 2 to stay on the
                        // flag positions.
                        for (int lCount = 0; lCount < oQuestions.Count; lCount += 2)
                        {
                            if (Convert.ToInt32(oQuestions[lCount]) == 1)
                            {
                                CCvaExercise oExercise = this.ExerciseByQName(Convert.ToString(oQuestions[lCount + 1]));
                                if (oExercise != null)
                                {
                                    // Clears the exercise's questions before it leaves both this
                                    // list and the name manager. The name is captured first
                                    // because the exercise is then dropped.
                                    oExercise.SetQuestions(0, -1);
                                    string strName = oExercise.Name;
                                    RemoveByName(strName);
                                    oNameManager.RemoveName(strName);
                                }
                            }
                        }
                        break;
                    }
                case EEventMessage.Enum.CONVERT_CVA_STUDY:
                    {
                        HandleConvertCvaStudy((CStudyFile)varArgs[0]);
                        break;
                    }

                #endregion
            }
        }

        /// <summary>
        /// Stops at the first exercise that cancels, so later exercises never see the query once
        /// bCancel is set.
        /// </summary>
        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
            //Tell each exercise to respond to the call
            for (int lIndex = 0; lIndex < m_aoExercises.Count; lIndex++)
            {
                m_aoExercises[lIndex].HandleQueryMessage(enumMessage, ref bCancel, ref strError, varArgs);
                if (bCancel)
                {
                    break;
                }
            }
        }

        public void Register()
        {
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finishes a version 1 conversion. It builds the exercise from items that earlier managers
        /// put in the conversion cache. If the study has no question with the CVA prefix, it only
        /// adds a note and creates nothing.
        /// </summary>
        private void HandleConvertCvaStudy(CStudyFile oStudyFile)
        {
            string strError = "";
            CCvaExercise oCvaExercise;
            CAnaManager oAnaMgr;
            CCondRelManager oCondRelManager;

            if (((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager")).GetFirstIdxOfPrefix("CVA") == -1)
            {
                oStudyFile.AddConversionNote("Although this is a CVA study, no CVA questions exist.  A CVA Exercise has not been created.");
                return;
            }

            oCvaExercise = (CCvaExercise)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_EXERCISE);
            oCvaExercise.Name = "CVA";
            // Takes a fresh id, which also advances NextExerciseId. The analysis lookup below
            // depends on this id.
            oCvaExercise.ExerciseId = GetNextExerciseId();
            oCvaExercise.AttManager=(CAttributeManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES);
            
            //Load analysis if it exists
            oAnaMgr=(CAnaManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_ANA_MGR);
            // Only looks up an analysis when the cached analysis manager holds any. If no analysis
            // has this id, the lookup returns null and Analysis is set to null.
            if (oAnaMgr.Count > 0)
            {
                oCvaExercise.Analysis = (CCvaExerciseAna)oAnaMgr.ExerciseAnaById(oCvaExercise.ExerciseId);
            }

            // Set the Condition Relationship Manager
            oCondRelManager = (CCondRelManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_COND_REL_MGR);
            oCvaExercise.AttManager.CondRelManager = oCondRelManager;

            //Since we're not reading the study using StudyFile, we need to add it manually
            Add(oCvaExercise);

            //Also insert the name
            if (!((CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager")).AddNameNoVerify(oCvaExercise.Name, ENameType.Enum.EXERCISE, ref strError))
            {
                throw new Exception("The CVA exercise name '" + oCvaExercise.Name + "' is invalid for the following reason: \n\n" + strError);
            }

            //Also rename the questions and add appropriate conversion notes
            for (int lIndex = 1; lIndex <= oCvaExercise.DesignParams.NumTasks; lIndex++)
            {
                string strOldName = "CVA" + lIndex;
                string strNewName = "CVA_" + lIndex;

                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION,
                              new object[] { strOldName, strNewName });
                oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED,
                    ENameType.EnumToString(ENameType.Enum.QUESTION), strOldName, strNewName));
            }
        }

        #endregion

        #region Public Methods

        #region IExerciseManager Members

        int IExerciseManager.Count => Count;

        IExercise IExerciseManager.GetExercise(int lIndex) => GetExercise(lIndex);

        #endregion

        public int Count => m_aoExercises.Count;

        /// <summary>
        /// Gets or sets the print settings of the CVA section
        /// </summary>
        public CPrintSettings CvaPS { get; set; }

        /// <summary>
        /// Gets the exercise at the given index
        /// </summary>
        /// <param name="lIndex">The index</param>
        /// <returns>The exercise</returns>
        public CCvaExercise GetExercise(int lIndex)
        {
            return m_aoExercises[lIndex];
        }

        /// <summary>
        /// Sets the specified exercise
        /// </summary>
        /// <param name="lIndex">index of the exercise</param>
        /// <param name="value">value to set it to</param>
        public void SetExercise(int lIndex, CCvaExercise value)
        {
            m_aoExercises[lIndex] = value;
        }

        /// <summary>
        /// Sets or gets the next value for exercise id
        /// </summary>
        public int NextExerciseId { private get; set; }

        IExercise IExerciseManager.ExerciseByName(string strExerciseName) => ExerciseByName(strExerciseName);

        #region IManageExportSymbols Members

        /// <summary>
        /// retrieves user friendly names of the items that are managed by this manager
        /// </summary>
        /// <param name="oItems">list containing user friendly names</param>
        public void GetFriendlyItems(List<string> oItems)
        {
        }

        /// <summary>
        /// Loads Symbols for upload
        /// </summary>
        /// <param name="oSymbolTable">table of symbols</param>
        /// <param name="oCallback">Delegate for Progress indication callback</param>
        /// <param name="enumType">Symbol Use:  CLOUD or SUPPLIER</param>
        /// 
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            foreach (var oExercise in m_aoExercises)
            {
                oExercise.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
            }
        }

        /// <summary>
        /// retrieves all the symbol names that are managed by this manager
        /// </summary>
        /// <param name="oNames">list containing symbol names</param>
        public void GetAllSymbolNames(List<string> oNames)
        {
        }

        /// <summary>
        /// Maps the friendly name "* CVA Version &lt;exercise name&gt;" to the two system symbols
        /// for that exercise. It reads the global study's manager, not this instance, and returns
        /// false with a null result when no name matches.
        /// </summary>
        public static bool TryConvertFriendlySymbol(string strFriendlyName, out List<string> oResult)
        {
            oResult = null;
            foreach (var oExercise in CGlobalVariables.Singleton.Study.CVAManager.m_aoExercises)
            {
                if (strFriendlyName == "* CVA Version " + oExercise.Name)
                {
                    oResult = new List<string> { "sys_CVAVersion_" + oExercise.Name, "sys_CVADesignID_" + oExercise.Name };
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IPrintStudy members

        /// <summary>
        /// Generates a list of checktreeview nodes for the manager
        /// </summary>
        /// <param name="colTreeViewNodes">nodes goes here</param>
        /// <param name="enumMethod">method to make nodes for</param>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // The section node is only offered for text printing, and only when at least one
            // exercise exists.
            if (enumMethod == EPrintMethod.Enum.TEXT && this.m_aoExercises.Count > 0)
            {
                var oManagerNode = this.CvaPS.GetCheckTreeViewNode();
                oManagerNode.Name = "CVA Section";
                colTreeViewNodes.Add(oManagerNode);

                foreach (var oExercise in this.m_aoExercises)
                {
                    oExercise.GetTreeViewNodes(oManagerNode.Children, enumMethod);
                }
            }
        }

        /// <summary>
        /// Prints the CVA manager to the specified file
        /// </summary>
        /// <param name="oFile">interface to print to</param>
        /// <param name="dictSettings">settings passed in from the print dialog</param>
        /// <param name="bForce">whether to force the writing of the file</param>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            if (this.CvaPS.Checked || bForce)
            {
               if (this.m_aoExercises.Count > 0)
               {
                  oFile.Header1("CVA Section");
                  foreach (var oExercise in this.m_aoExercises)
                  {
                     oExercise.PrintToFile(oFile, dictSettings, bForce);
                  }
               }
            }
        }

        /// <summary>
        /// Sets the manager using the given checktreeview nodes
        /// </summary>
        /// <param name="colTreeViewNodes">nodes goes here</param>
        /// <param name="enumMethod">method to make nodes for</param>
        /// <returns>whether a setting has been changed</returns>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            var bResult = false;
            if (enumMethod == EPrintMethod.Enum.TEXT && this.m_aoExercises.Count > 0)
            {
                // Consumes the first node from the shared list. This mirrors GetTreeViewNodes,
                // which added exactly one node under the same conditions, so the two conditions
                // must stay identical.
                var oCvaNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);

                bResult |= this.CvaPS.SetCheckTreeViewNode(oCvaNode);
                // Uses a non-short-circuit OR, so every exercise applies its nodes even after an
                // earlier one has reported a change.
                bResult = this.m_aoExercises.Aggregate(bResult, (current, oEx) => current | oEx.SetTreeViewNodes(oCvaNode.Children, enumMethod));
            }
            return bResult;
        }

        #endregion

        /// <summary>
        /// loads the object from the study file
        /// </summary>
        /// <param name="oStudyFile">study file to load the object from</param>
        public void Load(CStudyFile oStudyFile)
        {
            // Version 1 goes through conversion and needs the user's consent. Version 2 is read
            // directly. Any other value throws, naming the stream line.
            int nVersion;

            nVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> act;

            bool bConvert = true;
            if (nVersion == 1)
            {
                act = ReadStudyFileVersion1;
            }
            else if (nVersion == 2)
            {
                act = this.ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                //invalid version
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            //If the version isn't the current version, ask if the file should be visibly converted.
            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
                
            //Convert the file
            act(oStudyFile);
        }

        /// <summary>
        /// saves the object to the study file
        /// </summary>
        /// <param name="oStudyFile">study file to save the object to</param>
        public void Save(CStudyFile oStudyFile)
        {
            // Layout: version, count, each exercise, then NextExerciseId and the print settings.
            // ReadStudyFileCurrentVersion reads in exactly this order.
            oStudyFile.Stream.WriteLine(CCVAManager.CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoExercises.Count);
            foreach (CCvaExercise oEx in m_aoExercises)
            {
                oEx.Save(oStudyFile);
            }
            oStudyFile.Stream.WriteLine(NextExerciseId);
            CvaPS.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            string strError="";
            int lCount = oStudyFile.Stream.ReadLineInt32();
            
            // Pre-sizes the list with null slots so each index can be assigned below. A count of 0
            // or less gives an empty list and the loop is skipped.
            m_aoExercises = (lCount > 0) ? new List<CCvaExercise>(new CCvaExercise[lCount]) : new List<CCvaExercise>();

            for (int lIndex = 0; lIndex < lCount; lIndex++)
            {
                m_aoExercises[lIndex] = new CCvaExercise();
                m_aoExercises[lIndex].Load(oStudyFile);
            }

            NextExerciseId = oStudyFile.Stream.ReadLineInt32();
            CvaPS.Load(oStudyFile);

            //Also insert into the name manager
            CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            // Names are registered only after the whole section has been read. A rejected name
            // throws, but the exercises are already loaded.
            for (int lIndex = 0; lIndex < lCount; lIndex++)
            {
                if (!oNameManager.AddNameNoVerify(m_aoExercises[lIndex].Name, ENameType.Enum.EXERCISE, ref strError))
                {
                    throw new Exception("The CVA exercise name '" + m_aoExercises[lIndex].Name + "' is invalid for the following reason: \n\n" + strError);
                }
            }
        }

        /// <summary>
        /// Doesn't add the exercise here. It only caches it so that HandleConvertCvaStudy can
        /// finish it later, once the attributes, analysis and condition managers have been read.
        /// </summary>
        private static void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            CCvaExercise oCvaExercise = new CCvaExercise();
            oCvaExercise.ReadStudyFileVersion1(oStudyFile);

            //cache in conversion cache for read of other managers
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_EXERCISE, oCvaExercise);
            oStudyFile.AddConversionCacheItem(40.ToString(), null);
        }

        /// <summary>
        /// Verifies the exercises and adds their messages to the results
        /// </summary>
        /// <param name="oStudy">The study the manager is apart of</param>
        /// <param name="oSymbolTables">The symbols for the study</param>
        /// <param name="oResults">Collection of results the messages are stored</param>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            // Will determine if the study is valid for CVA exercises
            foreach (CCvaExercise oExercise in this.m_aoExercises)
            {
                oExercise.StudyVerify(oStudy, oSymbolTables, oResults);
            }
        }

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback,
            string strPrefix, string strHrPrefix)
        {
            foreach (var exercise in this.m_aoExercises)
            {
                exercise.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
            }
        }


        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            foreach (var exercise in this.m_aoExercises)
            {
                exercise.SaveToLangFile(oLangFile, oCallback, strPrefix);
            }
        }

        /// <summary>
        /// Adds the specified item to the end of the array
        /// </summary>
        /// <param name="oExercise">item to add</param>
        /// <returns>void</returns>
        public void Add(CCvaExercise oExercise)
        {
            m_aoExercises.Add(oExercise);
        }

        /// <summary>
        /// Clones the collection of exercises
        /// </summary>
        /// <returns>clone</returns>
        public CCVAManager Clone()
        {
            CCVAManager oMgr = new CCVAManager();
            foreach (CCvaExercise oExercise in this.m_aoExercises)
            {
                oMgr.Add(oExercise.Clone());
            }
            oMgr.NextExerciseId = this.NextExerciseId;
            oMgr.CvaPS = this.CvaPS.Clone();
            return oMgr;
        }

        /// <summary>
        /// Gets the exercise with the given id
        /// </summary>
        /// <param name="lExerciseId">id of the exercise to get</param>
        /// <returns>reference to it</returns>
        public CCvaExercise ExerciseById(int lExerciseId)
        {
            return m_aoExercises.Find(x => x.ExerciseId == lExerciseId);
        }

        /// <summary>
        /// Gets the exercise with the given key
        /// </summary>
        /// <param name="strExerciseKey">key of the exercise to get</param>
        /// <returns>reference to it</returns>
        public CCvaExercise ExerciseByKey(string strExerciseKey)
        {
            return m_aoExercises.Find(x => x.ExerciseKey.Equals(strExerciseKey));
        }

        /// <summary>
        /// Gets the exercise with the name given
        /// </summary>
        /// <param name="strExercise">name of the exercise to get</param>
        /// <returns>exercise with the given name or null if one isn't found</returns>
        public CCvaExercise ExerciseByName(string strExercise)
        {
            // The name match ignores case, so "cva" finds "CVA". RemoveByName uses the same
            // comparison.
            return m_aoExercises.Find(x => string.Compare(x.Name, strExercise, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Gets the exercise with the associated question
        /// </summary>
        /// <param name="strQName">question name to find</param>
        /// <returns>exercise that the question is apart</returns>
        public CCvaExercise ExerciseByQName(string strQName)
        {
            return ExerciseByName(GlobalMethods.ExerciseNameFromQName(strQName));
        }

        /// <summary>
        /// Gets the next exerciseid
        /// </summary>
        /// <returns>the next exerciseid</returns>
        public int GetNextExerciseId()
        {
            // Returns the current value, then advances it. A new manager hands out 1, then 2, and
            // so on.
            int lTemp = NextExerciseId;
            NextExerciseId++;
            return lTemp;
        }

        /// <summary>
        /// Inserts the given value at the specified spot
        /// </summary>
        /// <param name="oExercise">exercise to insert at the given location</param>
        /// <param name="lIndex">location</param>
        public void Insert(CCvaExercise oExercise, int lIndex)
        {
            m_aoExercises.Insert(lIndex, oExercise);
        }


        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            foreach (CCvaExercise oExercise in this.m_aoExercises)
            {
                oExercise.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }

        /// <summary>
        /// Removes the item from the list that has the given Index
        /// </summary>
        /// <param name="lIndex">index of exercise to remove</param>
        /// <returns>void</returns>
        public void Remove(int lIndex)
        {
            m_aoExercises.RemoveAt(lIndex);
        }

        /// <summary>
        /// Removes the first item from the list with the given exercise id
        /// </summary>
        /// <param name="lId">exercise id of the exercise to delete</param>
        /// <returns>void</returns>
        public void RemoveByExerciseId(int lId)
        {
            int lIndex = m_aoExercises.FindIndex(x => x.ExerciseId == lId);
            if (lIndex != -1)
            {
                m_aoExercises.RemoveAt(lIndex);
            }
        }

        /// <summary>
        /// Removes the first item from the list with the given exercise name
        /// </summary>
        /// <param name="strName">exercise name of the exercise to delete</param>
        /// <returns>void</returns>
        public void RemoveByName(string strName)
        {
            int lIndex = m_aoExercises.FindIndex(x => string.Compare(x.Name, strName, StringComparison.OrdinalIgnoreCase) == 0);
            if (lIndex != -1)
            {
                m_aoExercises.RemoveAt(lIndex);
            }
        }

        public void RemoveAll()
        {
            m_aoExercises.Clear();
        }

        public CCVAManager()
        {
            m_lEventListenerId = 0;
            m_aoExercises = new List<CCvaExercise>();
            NextExerciseId = 1;
            CvaPS = new CPrintSettings();
        }

        /// <summary>
        /// The finalizer only clears the list and does not unregister the listener.
        /// </summary>
        ~CCVAManager()
        {
            RemoveAll();
        }
        #endregion
    }
}
