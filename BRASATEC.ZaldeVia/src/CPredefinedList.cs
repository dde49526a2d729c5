/*
 * Holds a named, ordered list of list items plus its print settings, and tracks whether anything
 * changed through its own flag combined with each item's flag. The list is saved and loaded three
 * ways: a versioned line-by-line study file, clipboard XML, and .NET serialization. It is also
 * turned into print output, print-setting tree nodes, a "PList" questionnaire object, verification
 * results and translation units. The mutators set the modified flag. Load, Save, ResetIsModified
 * and a successful SetElement clear it, so a caller can tell whether there are unsaved edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia {

    [Serializable]
    public class CPredefinedList : DataClipboardModel<CPredefinedList>, IList, IClipboardXml, IPrintStudy, ITranslatable, IEnumerable<CListItem>, IEnumerable, IDisposable
    {

        #region ClipboardXml

        /// <summary>
        /// Written by GetElement and required by SetElement. XML carrying any other version is
        /// ignored entirely rather than partly read.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "predefinedList";

        public override string ElementName {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Builds the XML in a fixed order: a version attribute, the name, one element per item in
        /// list order, then the print settings element.
        /// </summary>
        public override XElement GetElement() {
            XElement xml = new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", m_strName)
                );

            for (Int32 i=0; i<Count; ++i) {
                xml.Add(m_aoListItems[i].GetElement());
            }

            xml.Add(ListPS.GetElement());

            return xml;
        }

        /// <summary>
        /// Does nothing unless both the element name and the version match. Items are appended to
        /// any already present rather than replacing them. Add marks the list modified, so
        /// ResetIsModified runs last to leave the freshly read list and its items unmodified.
        /// </summary>
        public override void SetElement(XElement xml) {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion) {
                m_strName = xml.Element("name").Text();

                foreach (var elt in xml.Elements("listItem")) {
                    var item = new CListItem();
                    item.SetElement(elt);
                    Add(item);
                }

                ListPS.SetElement(xml.Element("printSettings"));
                
                ResetIsModified();
            }
        }

        #endregion

        /// <summary>
        /// Written first by Save and matched by Load. Version 1 files lack the print settings block
        /// that follows the items.
        /// </summary>
        private const Int32 CurrentVersion = 2;

        private readonly List<CListItem> m_aoListItems;

        private Boolean m_bIsModified;

        private String m_strName = "";

        // IList Implementation

        public EListType.Enum ListType { get { return EListType.Enum.PREDEFINED; } }

        /// <summary>
        /// Explicit interface copy of Name with the same rule: the modified flag is raised only
        /// when the new value differs, so assigning the current name again leaves it unchanged.
        /// </summary>
        string IList.Name {
          get { return m_strName; }
          set {
            if(value != m_strName) m_bIsModified = true;
            m_strName = value;
          }
        }

        public Int32 Count { get { return m_aoListItems.Count; } }

        /// <summary>
        /// True if the list's own flag is set or any single item reports a change. An item edited
        /// in place therefore counts even though the list's own flag was never touched.
        /// </summary>
        public Boolean IsModified {
          get { return m_bIsModified || m_aoListItems.Any(l => l.IsModified); }
        }

        public CPrintSettings ListPS { get; set; }

        public CListItem this[Int32 lIndex] {
          get { return m_aoListItems[lIndex]; }
          set {
            // Compared with != before assigning, so putting the same item back at its index does
            // not mark the list modified.
            if(value != m_aoListItems[lIndex]) m_bIsModified = true;
            m_aoListItems[lIndex] = value;
          }
        }

        public String Name {
            get {
                return m_strName;
            }
            set {
                if(value != m_strName) m_bIsModified = true;
                m_strName = value;
            }
        }

        public Boolean HasOtherSpecify {
            // Skips null entries. OtherSpecifyIndexes does not, so a null item would throw there.
            get { return m_aoListItems.Any(x => x != null && x.RespondentSpecify); }
        }

        IList IList.Clone() {
            return Clone();
        }

        /// <summary>
        /// Adds a single node, and only for the TEXT method. SetTreeViewNodes expects that same
        /// node back at the front of the list.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
            if (enumMethod == EPrintMethod.Enum.TEXT) {
                var treeNode = ListPS.GetCheckTreeViewNode();
                treeNode.Name = m_strName;
                colTreeViewNodes.Add(treeNode);
            }
        }

        // Returns a orderdered list of the index of list items that have a respondent specify
        // Used for skinner to determine which list items have additional UI goobers
        public IEnumerable<int> OtherSpecifyIndexes {
            // Yields indexes in ascending order. For items [Red, Other(specify), Blue,
            // None(specify)] it yields 1 then 3.
            get {
                for (int i = 0; i < Count; i++) {
                    if (m_aoListItems[i].RespondentSpecify) {
                        yield return i;
                    }
                }
            }
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, Boolean bForce) {
            List<String> aoItemStrings = new List<string>() ;

            // Nothing is printed unless these print settings are checked, or the caller forces it.
            if(!ListPS.Checked && !bForce) return;

            // The header is skipped when PS_LIST_NO_HEADER is present. Question view prints
            // labelled name and type lines. The other layout prints a List Name heading, an
            // optional item count and a separator.
            if(!dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_NO_HEADER)) {
                if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW)) {
                    oFile.Label2("List Name"); oFile.WriteLine(m_strName);

                    oFile.Label2("Type"); oFile.WriteLine("Predefined");

                    if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED)) {
                        oFile.Label2("Randomized"); oFile.WriteLine("YES");
                    }
                } else {
                    oFile.Header3("List Name: " + m_strName);

                    oFile.Label2("Type"); oFile.WriteLine("Predefined");

                    if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_SETTINGS_DETAILS)) {
                        oFile.Label2("Number of Items"); oFile.WriteLine(Count.ToString());
                    }
                    oFile.ShortSeparator();
                }
            }

            for(Int32 lIndex = 0 ; lIndex < Count ; ++lIndex) {
                CListItem oItem = m_aoListItems[lIndex];
                var item = new System.Text.StringBuilder();
                // Question view prints each item's Label. Every other layout prints its Text.
                item.Append(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW) ? oItem.Label : oItem.Text);

                if (oItem.RespondentSpecify) {
                    // Builds a suffix such as " [Respondent Specify - Required: YES | Min Chars: 1
                    // | Max Chars: 50]". The inner details appear only when the settings-details
                    // key is present.
                    item.Append(" [Respondent Specify");
                    var detailsKey = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_SETTINGS_DETAILS;
                    if (dictSettings.Contains(detailsKey)) {
                        if (oItem.RespondentSpecifyRequired) {
                            item.Append(" - Required: YES");
                            item.Append(" | Min Chars: " + oItem.RespondentSpecifyMinChars);
                            item.Append(" | Max Chars: " + oItem.RespondentSpecifyMaxChars);
                        }
                        if (oItem.ErrorString != "") {
                            item.Append(" | Error Text: " + oItem.ErrorString);
                        }
                    }
                    item.Append("]");
                }

                if (oItem.Exclusive) {
                    item.Append(" [Exclusive]");
                }
                aoItemStrings.Add(item.ToString());
            }

            // Each entry may end with both suffixes, e.g. "Other [Respondent Specify]
            // [Exclusive]".
            oFile.NumberedList(aoItemStrings);
        }

        public Boolean SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
            Boolean bWereChangesMade = false;

            if (enumMethod == EPrintMethod.Enum.TEXT) {
                // Consumes the first node in the list and removes it, so nodes must arrive in the
                // same order GetTreeViewNodes produced them.
                CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                if (ListPS.SetCheckTreeViewNode(oNode)) {
                    bWereChangesMade = true;
                }
            }

            return bWereChangesMade;
        }

        public IQstItem GetQstObject(CSymbolTables oSymbolTables) {
            var factory = new CQstItemFactory();

            var oQstObject = new CQstObject {QstType = "PList"};

            var items = new CQstItemList();

            for (int lIndex = 0; lIndex < Count; lIndex++) {
                CListItem oListItem = m_aoListItems[lIndex];
                var pListitem = (CQstObject)oListItem.GetQstObject(oSymbolTables);
                // Values are 1-based positions: the item at index 0 gets value 1, at index 2 gets
                // value 3. Reordering items therefore changes their values.
                pListitem.AddItem("value", factory.GetNewLong(lIndex + 1));
                items.AddItem(pListitem);
            }

            oQstObject.AddItem("items", items);

            return oQstObject;
        }

        public override void Load(CStudyFile oStudyFile) {
            // The first line of the list's block is its format version.
            Int32 lVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> load;
            Boolean isCurrentVersion = true;

            switch (lVersion) {
              case 1:
                load = ReadStudyFileVersion1;
                break;
              // Only version 1 goes through the ShouldConvert check below. If the caller declines,
              // loading stops with StudyConversionCancelException before anything is read. A
              // version 2 block is read directly.
              case CurrentVersion:
                load = ReadStudyFileCurrentVersion;
                isCurrentVersion = false;
                break;
              default:
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isCurrentVersion && !oStudyFile.ShouldConvert()) {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            load(oStudyFile);

            // Clears only the list's own flag. Whether items are left unmodified depends on
            // CListItem.Load.
            m_bIsModified = false;
        }

        public override void Save(CStudyFile oStudyFile) {
            // Line layout: version, name, item count, each item's own block, then the print
            // settings. The readers below consume fields in exactly this order, so any change must
            // be mirrored in them.
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
            oStudyFile.Stream.WriteLine(m_strName);
            oStudyFile.Stream.WriteLine(Count.ToString());

            for (Int32 lIndex = 0; lIndex < Count; ++lIndex) {
              m_aoListItems[lIndex].Save(oStudyFile);
            }

            m_bIsModified = false;

            ListPS.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
            m_strName = oStudyFile.Stream.ReadLine();

            var lCount = oStudyFile.Stream.ReadLineInt32();

            // Existing items are discarded, so loading replaces the list rather than appending to
            // it.
            m_aoListItems.Clear();

            for(var lIndex = 0 ; lIndex < lCount ; lIndex++) {
                m_aoListItems.Add(new CListItem());
                m_aoListItems[lIndex].Load(oStudyFile);
            }

            ListPS.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the same name, count and items as the current format but no print settings. ListPS
        /// keeps whatever it already held, normally the constructor's default.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
            m_strName = oStudyFile.Stream.ReadLine();

            var lCount = oStudyFile.Stream.ReadLineInt32();

            m_aoListItems.Clear();

            for(var lIndex = 0 ; lIndex < lCount ; lIndex++) {
                m_aoListItems.Add(new CListItem());
                m_aoListItems[lIndex].Load(oStudyFile);
            }
        }

        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy) {
            for (int lIndex = 0; lIndex < Count; lIndex++) {
              m_aoListItems[lIndex].PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, HashSet<string> oUsedLists) {
            // An empty list is reported only when its name is not in oUsedLists.
            if (Count == 0 && !oUsedLists.Contains(Name)) {
                var oResult = new CVerifyResult {
                  ErrorLevel = 1,
                  ErrorMessage = string.Format("The predefined list '{0}' does not contain any list members.  Click \"Compose | Lists\" on the menu to add list members or delete the list.", m_strName)
                };

                oResults.Add(oResult);
            }

            for(Int32 lIndex = 0; lIndex < Count; lIndex++) {
                // Each item's messages get a prefix like "List 'Colors' Member 2 - ", using the
                // 1-based position.
                m_aoListItems[lIndex].StudyVerify(oStudy, oSymbolTables, oResults, "List '" + m_strName + "' Member " + (lIndex + 1) + " - ");
            }
        }

        public void Add(CListItem oListItem) {
            m_aoListItems.Add(oListItem);
            m_bIsModified = true;
        }

        /// <summary>
        /// Items are deep-copied through their own Clone. Setting Name marks the copy modified, so
        /// ResetIsModified then clears the copy and its items. The print settings are cloned
        /// separately.
        /// </summary>
        public override CPredefinedList Clone() {
            var newList = new CPredefinedList();

            for (var lIndex = 0; lIndex < Count; ++lIndex) {
                newList.Add(m_aoListItems[lIndex].Clone());
            }

            newList.Name = m_strName;
            newList.ResetIsModified();
            newList.ListPS = ListPS.Clone();

            return newList;
        }

        public Boolean HasExclusiveListItem() {
            return m_aoListItems.Exists(
              l => l.Exclusive
            );
        }

        public void Insert(CListItem oListItem, Int32 lIndex) {
            m_aoListItems.Insert(lIndex, oListItem);
            m_bIsModified = true;
        }

        public void Remove(Int32 lIndex) {
            m_aoListItems.RemoveAt(lIndex);
            m_bIsModified = true;
        }

        public void RemoveAll() {
            m_aoListItems.Clear();
            m_bIsModified = true;
        }

        public void ResetIsModified() {
            m_bIsModified = false;

            for(var lIndex = 0 ; lIndex < Count ; ++lIndex) {
                m_aoListItems[lIndex].ResetIsModified();
            }
        }

        // IMessage Implementation
        public Boolean DoesMessageInvalidate(EEventMessage.Enum enumMsg, Object[] varArgs) {
            return false;
        }

        public void HandleActionMessage(EEventMessage.Enum enumMsg, Object[] varArgs) {
            // Matches the old name case-insensitively. The rename does not raise the modified
            // flag.
            if (enumMsg == EEventMessage.Enum.RENAME_LIST) {
              var oldName = Convert.ToString(varArgs[0]);
              var newName = Convert.ToString(varArgs[1]);
              if (String.Compare(oldName, m_strName, StringComparison.OrdinalIgnoreCase) == 0) {
                m_strName = newName;
              }
            }
            return;
        }

        /// <summary>
        /// Serializes a CPredefinedList object.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("m_bIsModified", m_bIsModified);
            info.AddValue("m_aoListItems", m_aoListItems);
            info.AddValue("ListPS", ListPS);
            info.AddValue("m_strName", m_strName);
        }

        public CPredefinedList() {
            m_bIsModified = false;

            m_aoListItems = new List<CListItem>();

            ListPS = new CPrintSettings();

            m_strName = "";
        }

        public CPredefinedList(String strName) : this() {
            m_strName = strName;
        }

        /// <summary>
        /// Does not chain to the default constructor, so every field must be restored here under
        /// the same keys GetObjectData wrote.
        /// </summary>
        public CPredefinedList(SerializationInfo info, StreamingContext context){
            m_bIsModified = info.GetBoolean("m_bIsModified");
            m_aoListItems = (List<CListItem>)info.GetValue("m_aoListItems", typeof(List<CListItem>));
            ListPS = (CPrintSettings)info.GetValue("ListPS", typeof(CPrintSettings));
            m_strName = info.GetString("m_strName");
        }

        public void Dispose() {
            // Clearing the items also raises the modified flag.
            RemoveAll();
        }

        // Handles skinning dealing with generic list items
        public List<Int32> ClearExclusiveItems() {
            // Indexes are taken before removal, so they refer to original positions. For [A,
            // B(excl), C, D(excl)] it returns [1, 3] and leaves [A, C]. The flag is set even when
            // nothing was removed.
            List<int> indexes = m_aoListItems.Select((l, i) => new { Item = l, Index = i }).Where(a => a.Item.Exclusive).Select(a => a.Index).ToList();
            m_aoListItems.RemoveAll(m => m.Exclusive);
            m_bIsModified = true;
            return indexes;
        }

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix) {
          // IDs are the prefix, the list name, "_" and the 1-based position, e.g. "Colors_1" with
          // an empty prefix. They match SaveToLangFile, so a saved file reads back onto the same
          // items as long as names and order are unchanged.
          strPrefix = strPrefix + Name + "_";
          strHrPrefix = strHrPrefix + "List '" + Name + "' - Item ";
          for (int i = 0; i < Count; i++) {
            m_aoListItems[i].Text = GlobalMethods.ImportLanguage(
              strPrefix + (i + 1), m_aoListItems[i].Text,
              strHrPrefix + (i + 1) + " - ",
              oLangFile, dictUnusedTransIds, oCallback
            );
          }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix) {
          // Writes one translation unit per item, reporting progress for each, under the same IDs
          // LoadFromLangFile looks up.
          strPrefix = strPrefix + Name + "_";
          for (int i = 0; i < Count; i++) {
            oCallback.SendMessage("Processing " + Name + " item " + (i + 1));
            oLangFile.AddTransUnit(strPrefix + (i + 1), m_aoListItems[i].Text);
          }
        }

        public IEnumerator<CListItem> GetEnumerator() {
            // Enumerates a copy of the list, so adding or removing items during a foreach does not
            // disturb the loop.
            return m_aoListItems.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

}
