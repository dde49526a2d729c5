/*
 * Keeps the merged-row groups for one attribute list and stores them both in the study file and
 * through serialization. Save writes the version, the group count and then each group, in the
 * order Load reads them back; Load accepts only the current version. HandleActionMessage routes
 * list events to handlers that shift each group's attribute indices and destination as items are
 * added, deleted or moved. Each handler ignores events for other lists by comparing names with the
 * manager's AttributeListName. StudyVerify reports any attribute index used by more than one
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CMergedRowManager : StorableModel<CMergedRowManager>
    {
        /// <summary>
        /// Written first by Save and compared by Load; any other value read from the file makes
        /// Load throw.
        /// </summary>
        private const int CurrentVersion = 1;

        public List<CMergedRowGroup> Groups { get; set; }

        public CMergedRowManager()
        {
            Groups = new List<CMergedRowGroup>();
        }

        // Deserialization constructor
        public CMergedRowManager(SerializationInfo info, StreamingContext context)
        {
            // The "Groups" key must match the name written in GetObjectData.
            Groups = (List<CMergedRowGroup>)info.GetValue("Groups", typeof(List<CMergedRowGroup>));
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> actionToInvoke;
            var needConvert = true;

            // Only the current version is read. Every other version throws here, before the
            // conversion prompt is asked.
            if (iVersion == CurrentVersion)
            {
                actionToInvoke = ReadStudyFileCurrentVersion;
                needConvert = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // check if the study should convert
            if (needConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            actionToInvoke(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Cleared first so loading replaces the groups rather than adding to them.
            Groups.Clear();

            int iGroupCount = oStudyFile.Stream.ReadLineInt32();
            for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
            {
                CMergedRowGroup oGroup = new CMergedRowGroup();
                oGroup.Load(oStudyFile);
                Groups.Add(oGroup);
            }
        }

        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);       // File format version

            oStudyFile.Stream.WriteLine(Groups.Count);
            foreach (CMergedRowGroup oGroup in Groups)
            {
                oGroup.Save(oStudyFile);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Version 1
            info.AddValue("Groups", Groups);
        }

        public override CMergedRowManager Clone()
        {
            // The list is new but holds the same group objects, so a change made to a group
            // through the clone also shows in the original.
            return new CMergedRowManager { Groups = new List<CMergedRowGroup>(Groups) };
        }

        public void HandleActionMessage(CAttributeListManager oListManager, EEventMessage.Enum enumMsg, object[] varArgs)
        {
            switch (enumMsg)
            {
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    // For this event varArgs[1] is the list name, varArgs[2] the insert index, and
                    // varArgs[3] a third count passed as p3.
                    HandleAddListItems(oListManager, Convert.ToString(varArgs[1]), Convert.ToInt32(varArgs[2]), Convert.ToInt32(varArgs[3]));
                    break;

                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    HandleDeleteListItems(oListManager, varArgs);
                    break;

                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    HandleMoveListItemsDown(oListManager, varArgs);
                    break;

                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    HandleMoveListItemsUp(oListManager, varArgs);
                    break;

                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    // For this event varArgs[0] is the child list name, and varArgs[1] and
                    // varArgs[2] are the old and new parent list names.
                    HandleChangeParentList(oListManager, Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]), Convert.ToString(varArgs[2]));
                    break;
            }
        }

        private void HandleChangeParentList(CAttributeListManager oListManager, string strCListName, string strOldPListName, string strNewPListName)
        {
            // Only a parent change of this manager's own list matters; then every group's indices
            // point into the old parent, so all groups are dropped.
            if (strCListName != oListManager.AttributeListName)
            {
                return;
            }

            Groups.Clear();// clear all, if attribute list changed
        }

        private void HandleMoveListItemsUp(CAttributeListManager oListManager, object[] varArgs)
        {
            string strAttList = Convert.ToString(varArgs[1]);
            if (oListManager.AttributeListName != strAttList)
            {
                return;
            }

            // varArgs[2] must be a List<int>; each index idx trades places with idx - 1. The
            // ascending order lets adjacent items move up together: [2,3] swaps 2↔1, then 3↔2.
            List<int> oIndices = (List<int>)varArgs[2];

            foreach (CMergedRowGroup oGroup in Groups)
            {
                foreach (var idx in oIndices)
                {
                    // The destination follows its item, e.g. with idx 3 a destination of 3 becomes
                    // 2, and a destination of 2 (the item being passed) becomes 3.
                    if (oGroup.MergedDestination == idx)
                    {
                        oGroup.MergedDestination--;
                    }
                    else if (oGroup.MergedDestination + 1 == idx)
                    {
                        oGroup.MergedDestination++;
                    }

                    var temp = new List<int>();
                    // Attributes swap the same way: idx becomes idx - 1, and idx - 1 becomes idx.
                    foreach (var att in oGroup.AttributesInvolved)
                    {
                        if (att == idx)
                        {
                            temp.Add(att - 1);
                        }
                        else if (att == idx - 1)
                        {
                            temp.Add(att + 1);
                        }
                        else
                        {
                            temp.Add(att);
                        }
                    }
                    oGroup.AttributesInvolved = new List<int>(temp);
                    // The rebuilt list is sorted again after every index, so the group's
                    // attributes stay in ascending order.
                    oGroup.AttributesInvolved.TimSort();
                }
            }
        }

        private void HandleMoveListItemsDown(CAttributeListManager oListManager, object[] varArgs)
        {
            string strAttList = Convert.ToString(varArgs[1]);
            if (oListManager.AttributeListName != strAttList)
            {
                return;
            }

            var oIndices = (List<int>)varArgs[2];
            // Reverse changes the passed list in place. Processing from the last index lets
            // adjacent items move down together: [1,2] swaps 2↔3 first, then 1↔2.
            oIndices.Reverse();

            foreach (CMergedRowGroup oGroup in Groups)
            {
                foreach (var idx in oIndices)
                {
                    // The destination follows its item, e.g. with idx 3 a destination of 3 becomes
                    // 4, and a destination of 4 (the item being passed) becomes 3.
                    if (oGroup.MergedDestination == idx)
                    {
                        oGroup.MergedDestination++;
                    }
                    else if (oGroup.MergedDestination - 1 == idx)
                    {
                        oGroup.MergedDestination--;
                    }

                    var temp = new List<int>();
                    // Attributes swap the same way: idx becomes idx + 1, and idx + 1 becomes idx.
                    foreach (var att in oGroup.AttributesInvolved)
                    {
                        if (att == idx)
                        {
                            temp.Add(att + 1);
                        }
                        else if (att == idx + 1)
                        {
                            temp.Add(att - 1);
                        }
                        else
                        {
                            temp.Add(att);
                        }
                    }
                    oGroup.AttributesInvolved = new List<int>(temp);
                    oGroup.AttributesInvolved.TimSort();
                }
            }
        }

        private void HandleDeleteListItems(CAttributeListManager oListManager, object[] varArgs)
        {
            string strAttList = Convert.ToString(varArgs[1]);
            if (oListManager.AttributeListName != strAttList)
            {
                return;
            }

            // Only the first index in the list is used, so one item is removed per event.
            int index = ((List<int>)varArgs[2])[0];

            foreach (CMergedRowGroup oGroup in Groups)
            {
                // With index 2, a destination of 2 becomes 1 and 5 becomes 4, while 1 stays.
                // Attributes [1,2,4] become [1,3]: the deleted 2 is dropped and later indices
                // shift down by one.
                if (oGroup.MergedDestination >= index)
                {
                    oGroup.MergedDestination--;
                }

                List<int> tem = new List<int>();
                foreach (var item in oGroup.AttributesInvolved)
                {
                    if (item > index)
                    {
                        tem.Add(item - 1);
                    }
                    else if (item < index)
                    {
                        tem.Add(item);
                    }
                }
                oGroup.AttributesInvolved = new List<int>(tem);

                // If the destination was deleted or fell below zero, it falls back to the group's
                // first remaining attribute. A group left with no attributes gets -1, no destination.
                if (oGroup.MergedDestination < 0 || !oGroup.AttributesInvolved.Contains(oGroup.MergedDestination))
                {
                    oGroup.MergedDestination = oGroup.AttributesInvolved.DefaultIfEmpty(-1).First();
                }
            }
        }

        private void HandleAddListItems(CAttributeListManager oListManager, string attList, int insertIdx, int p3)
        {
            if (oListManager.AttributeListName != attList)
            {
                return;
            }

            foreach (CMergedRowGroup oGroup in Groups)
            {
                // Items at or after the insertion point shift up by one, e.g. insertIdx 2 turns
                // attributes [1,2,4] into [1,3,5] and a destination of 2 into 3.
                if (oGroup.MergedDestination >= insertIdx)
                {
                    oGroup.MergedDestination++;
                }

                List<int> tem = new List<int>();
                foreach (var item in oGroup.AttributesInvolved)
                {
                    tem.Add(item >= insertIdx ? item + 1 : item);
                }
                oGroup.AttributesInvolved = new List<int>(tem);
            }
        }

        internal void StudyVerify(string strAttList, CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // Holds every index already seen across all groups; Add returns false on a repeat, so
            // one result is added per extra occurrence.
            HashSet<int> oIncludedAttributes = new HashSet<int>();

            foreach (CMergedRowGroup oGroup in Groups)
            {
                foreach (int iAttrIndex in oGroup.AttributesInvolved)
                {
                    if (!oIncludedAttributes.Add(iAttrIndex))
                    {
                        // The label comes from the parent list at that index, so the indices must
                        // still be in range for that list.
                        CPredefinedList oAttList = oStudy.ListManager.GetParentListByName(strAttList);
                        oResults.Add(new CVerifyResult(
                            2,
                            string.Format(strPrefix + @"Attribute '{0}' is involved in more than one merged row.  You cannot use the same attribute in multiple merged rows.",
                            oAttList[iAttrIndex].Label)));
                    }
                }
            }
        }

        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // One item per group, in Groups order; with no groups the list is returned empty.
            CQstItemList oGrouplist = new CQstItemList();
            
            foreach (CMergedRowGroup oGroup in Groups)
            {
                IQstItem oGroupQstObj = oGroup.GetQstObject(oSymbolTables);
                oGrouplist.AddItem(oGroupQstObj);
            }

            return oGrouplist;
        }
    }
}
