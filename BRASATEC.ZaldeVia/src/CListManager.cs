using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Holds the study's lists, predefined and constructed, in their order, and answers the list queries of
    /// the questions and exercises: a list by name, the predefined list a constructed list is built from
    /// (its parent), and whether a list change touches a list a caller uses. It listens for list events
    /// (renames, deletions) under the name "CListManager", owns the constructed lists' data fields, and
    /// saves the lists to the study file as a version line, a count line, then each list's type and content.
    /// </summary>
    [Serializable]
    public class CListManager : IEventListener, IManageExportSymbols, IPrintStudy, ITranslatable, IPersistant, IDataOwner, IEnumerable<IList>
    {
        /// <summary>
        /// The name the event manager knows the list manager by (GetListener).
        /// </summary>
        public const string MessageListenerName = "CListManager";

        private const int CurrentVersion = 1;

        /// <summary>
        /// Constructed lists name their parent by name; a chain longer than this is a cycle.
        /// </summary>
        private const int MaxParentDepth = 100;

        private List<IList> m_aoLists = new List<IList>();

        private int m_lEventListenerId = -1;

        public CListManager()
        {
            ListsPS = new CPrintSettings();
        }

        public CListManager(SerializationInfo info, StreamingContext context)
        {
            m_aoLists = (List<IList>)info.GetValue("m_aoLists", typeof(List<IList>));
            ListsPS = (CPrintSettings)info.GetValue("ListsPS", typeof(CPrintSettings));
            m_lEventListenerId = -1;
        }

        #region Properties

        public int Count
        {
            get { return m_aoLists.Count; }
        }

        public IList this[int lIndex]
        {
            get { return m_aoLists[lIndex]; }
        }

        /// <summary>
        /// Whether the lists are printed with the study.
        /// </summary>
        public CPrintSettings ListsPS { get; set; }

        /// <summary>
        /// The byte offset of the lists in the questionnaire (qst) file; CQstWriter sets it while writing.
        /// </summary>
        public int QstOffset { get; set; }

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.CONSTRUCTED_LIST; }
        }

        #endregion

        #region Lists

        public void Add(IList oList)
        {
            m_aoLists.Add(oList);
        }

        public void Insert(IList oList, int lIndex)
        {
            m_aoLists.Insert(lIndex, oList);
        }

        public void Remove(int lIndex)
        {
            m_aoLists.RemoveAt(lIndex);
        }

        public void RemoveAll()
        {
            m_aoLists.Clear();
        }

        /// <summary>
        /// The index of the first list that oMatch accepts, or -1.
        /// </summary>
        public int IndexOf(Predicate<IList> oMatch)
        {
            return m_aoLists.FindIndex(oMatch);
        }

        /// <summary>
        /// The list of that name (list names are matched without regard to case), or null.
        /// </summary>
        public IList GetListByName(string strName)
        {
            if (String.IsNullOrEmpty(strName))
            {
                return null;
            }

            return m_aoLists.FirstOrDefault(l => String.Equals(l.Name, strName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The predefined list the named list is built from: the list itself when it is predefined, else the
        /// parent of its parent ... up to the first predefined list. Null when the name, or a parent on the
        /// way, is no list (a parent that was deleted) or the parents form a cycle.
        /// </summary>
        public CPredefinedList GetParentListByName(string strName)
        {
            IList oList = GetListByName(strName);
            for (int lDepth = 0; oList != null && lDepth < MaxParentDepth; lDepth++)
            {
                var oPredefined = oList as CPredefinedList;
                if (oPredefined != null)
                {
                    return oPredefined;
                }

                var oConstructed = oList as CConstructedList;
                oList = oConstructed == null ? null : GetListByName(oConstructed.Parent);
            }

            return null;
        }

        /// <summary>
        /// True when two list names name the same list.
        /// </summary>
        public bool IsSameList(string strListName, string strOtherListName)
        {
            return String.Equals(strListName, strOtherListName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when a change to the list strChangedList reaches the list strUsedList: it is that list or the
        /// predefined list strUsedList is built from.
        /// </summary>
        public bool IsListOrIsParentList(string strChangedList, string strUsedList)
        {
            if (IsSameList(strChangedList, strUsedList))
            {
                return true;
            }

            CPredefinedList oParent = GetParentListByName(strUsedList);
            return oParent != null && IsSameList(strChangedList, oParent.Name);
        }

        /// <summary>
        /// As IsListOrIsParentList, for a deletion: also true when strUsedList no longer leads to a
        /// predefined list (it or a parent on the way is already gone).
        /// </summary>
        public bool IsListOrIsParentListNull(string strDeletedList, string strUsedList)
        {
            return IsListOrIsParentList(strDeletedList, strUsedList) || GetParentListByName(strUsedList) == null;
        }

        /// <summary>
        /// The most items any list can hold: the largest predefined list (a constructed list holds at most
        /// its parent's items).
        /// </summary>
        public int GetMaxListLength()
        {
            int lMax = 0;
            foreach (CPredefinedList oList in m_aoLists.OfType<CPredefinedList>())
            {
                lMax = Math.Max(lMax, oList.Count);
            }
            return lMax;
        }

        /// <summary>
        /// Adds an error to oResults when a question's list has no items (for a constructed list, when its
        /// parent list has none, or it has no parent list).
        /// </summary>
        public static void CheckEmptyQuestionList(IList oList, string strQuestionName, CVerifyResultCollection oResults)
        {
            int lCount;
            var oPredefined = oList as CPredefinedList;
            if (oPredefined != null)
            {
                lCount = oPredefined.Count;
            }
            else
            {
                var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(MessageListenerName);
                CPredefinedList oParent = oListMgr == null ? null : oListMgr.GetParentListByName(oList.Name);
                lCount = oParent == null ? 0 : oParent.Count;
            }

            if (lCount == 0)
            {
                oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR,
                    strQuestionName + " - The list '" + oList.Name + "' does not contain any list items."));
            }
        }

        /// <summary>
        /// The list a test study uses in place of a list: a copy of the predefined list the questions draw
        /// their items from, so the test design sees every item.
        /// </summary>
        public static IList CreateTestList(CPredefinedList oList)
        {
            return oList.Clone();
        }

        public CListManager Clone()
        {
            var oClone = new CListManager { ListsPS = ListsPS.Clone(), QstOffset = QstOffset };
            foreach (IList oList in m_aoLists)
            {
                oClone.m_aoLists.Add(oList.Clone());
            }
            return oClone;
        }

        #endregion

        #region IEventListener

        public void Register()
        {
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        /// <summary>
        /// Deleted lists (DELETE_LISTS: the list names) leave the manager; a renamed list (RENAME_LIST: old and
        /// new name) gets its new name. Every list then sees the message too, so constructed lists follow
        /// their parent's rename or deletion.
        /// </summary>
        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            switch (enumMessage)
            {
                case EEventMessage.Enum.DELETE_LISTS:
                    var oNames = (IList<string>)varArgs[0];
                    m_aoLists.RemoveAll(l => oNames.Any(n => IsSameList(n, l.Name)));
                    break;
                case EEventMessage.Enum.RENAME_LIST:
                    IList oRenamed = GetListByName(Convert.ToString(varArgs[0]));
                    if (oRenamed != null)
                    {
                        oRenamed.Name = Convert.ToString(varArgs[1]);
                    }
                    break;
            }

            foreach (IList oList in m_aoLists.ToList())
            {
                oList.HandleActionMessage(enumMessage, varArgs);
            }
        }

        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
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

            m_aoLists.Clear();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < lCount; i++)
            {
                var enumType = (EListType.Enum)oStudyFile.Stream.ReadLineInt32();
                IList oList;
                if (enumType == EListType.Enum.CONSTRUCTED)
                {
                    oList = new CConstructedList();
                }
                else
                {
                    oList = new CPredefinedList();
                }
                oList.Load(oStudyFile);
                m_aoLists.Add(oList);
            }

            ListsPS.Load(oStudyFile);

            // The list names are registered as the other managers register theirs, so a new name must
            // differ from them.
            var oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            string strError = "";
            foreach (IList oList in m_aoLists)
            {
                if (!oNameManager.AddNameNoVerify(oList.Name, ENameType.Enum.LIST, ref strError))
                {
                    throw new Exception("The list name '" + oList.Name + "' is invalid for the following reason: \n\n" + strError);
                }
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoLists.Count);
            foreach (IList oList in m_aoLists)
            {
                // The type goes before each list, so Load can create the right class.
                oStudyFile.Stream.WriteLine((int)oList.ListType);
                oList.Save(oStudyFile);
            }

            ListsPS.Save(oStudyFile);
        }

        #endregion

        #region Study

        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            foreach (IList oList in m_aoLists)
            {
                oList.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }

        /// <summary>
        /// Verifies every list; the set of lists used is shared by all of them.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            var oUsedLists = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IList oList in m_aoLists)
            {
                oList.StudyVerify(oStudy, oSymbolTables, oResults, oUsedLists);
            }
        }

        /// <summary>
        /// The lists for the questionnaire file, one entry a list in the manager's order.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            var oItems = new CQstItemList();
            foreach (IList oList in m_aoLists)
            {
                oItems.AddItem(oList.GetQstObject(oSymbolTables));
            }
            return oItems;
        }

        #endregion

        #region IPrintStudy

        /// <summary>
        /// One node for the lists section, then one node a list; SetTreeViewNodes takes them in the same order.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oNode = ListsPS.GetCheckTreeViewNode();
                oNode.Name = "Lists";
                colTreeViewNodes.Add(oNode);
            }

            foreach (IPrintStudy oList in m_aoLists.OfType<IPrintStudy>())
            {
                oList.GetTreeViewNodes(colTreeViewNodes, enumMethod);
            }
        }

        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bChanged = false;
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                var oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                bChanged = ListsPS.SetCheckTreeViewNode(oNode);
            }

            foreach (IPrintStudy oList in m_aoLists.OfType<IPrintStudy>())
            {
                bChanged |= oList.SetTreeViewNodes(colTreeViewNodes, enumMethod);
            }
            return bChanged;
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            if (!ListsPS.Checked && !bForce)
            {
                return;
            }

            oFile.Header1("Lists");
            foreach (IPrintStudy oList in m_aoLists.OfType<IPrintStudy>())
            {
                oList.PrintToFile(oFile, dictSettings, bForce);
            }
        }

        #endregion

        #region ITranslatable

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            foreach (ITranslatable oList in m_aoLists.OfType<ITranslatable>())
            {
                oList.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            foreach (ITranslatable oList in m_aoLists.OfType<ITranslatable>())
            {
                oList.SaveToLangFile(oLangFile, oCallback, strPrefix);
            }
        }

        #endregion

        #region Data fields of the constructed lists

        private IEnumerable<string> ConstructedListNames
        {
            get { return m_aoLists.Where(l => l.ListType == EListType.Enum.CONSTRUCTED).Select(l => l.Name); }
        }

        public void GetFriendlyItems(List<string> oItems)
        {
            oItems.AddRange(ConstructedListNames);
        }

        public void GetAllSymbolNames(List<string> oNames)
        {
            oNames.AddRange(ConstructedListNames);
        }

        /// <summary>
        /// One text field a constructed list, named after the list, holding the items it got for the
        /// respondent.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            foreach (string strName in ConstructedListNames)
            {
                oCallback.SendMessage("Loading upload symbol " + strName);
                oSymbolTable.Add(CreateUploadSymbol(strName, enumType));
            }
        }

        /// <summary>
        /// Adds the looped instances of the constructed lists' fields ("List.2", "List.1.3") that the data
        /// holds and the symbol table does not have yet.
        /// </summary>
        public void LoadLoopedUploadSymbols(IList<CUploadSymbol> oSymbolTable, Dictionary<string, CDataInfo> oDataColumnInfo, ESymbolUse.Enum enumType)
        {
            var oKnown = new HashSet<string>(oSymbolTable.Select(s => s.Name), StringComparer.OrdinalIgnoreCase);
            foreach (string strName in ConstructedListNames)
            {
                string strPrefix = strName + ".";
                foreach (string strColumn in oDataColumnInfo.Keys.Where(k => k.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase)))
                {
                    if (oKnown.Add(strColumn))
                    {
                        oSymbolTable.Add(CreateUploadSymbol(strColumn, enumType));
                    }
                }
            }
        }

        private CUploadSymbol CreateUploadSymbol(string strName, ESymbolUse.Enum enumType)
        {
            return new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = strName,
                UploadType = "text",
                Owner = this,
                Verifier = new CEmptyVerifier { FieldType = strName },
                ToExportSymbolArgs = new object[] { strName },
                ToExportSymbol = (oJob, oRecodeMap, oValues) => new List<CExportSymbol> { GetExportSymbol(strName, oJob, oRecodeMap) }
            };
        }

        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return new List<CExportSymbol.SValueLabel>();
        }

        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            var oExport = new CExportSymbol
            {
                Name = strSymbolName,
                ExportType = EExportType.Enum.STRING,
                VariableLabel = "Constructed list " + strSymbolName
            };
            oExport.DataTags.Add(strSymbolName);
            return oExport;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_aoLists", m_aoLists);
            info.AddValue("ListsPS", ListsPS);
        }

        #endregion

        public IEnumerator<IList> GetEnumerator()
        {
            return m_aoLists.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
