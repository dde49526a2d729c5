/*
 * Keeps the test-design settings, a respondent count that starts at 5 and a CEffects collection,
 * and stores them two ways: through .NET serialization, and as a line-based study file that begins
 * with a version number. Load reads that version line, accepts only the current version, and then
 * reads the respondent count and the effects in the same order Save wrote them.
 * HandleActionMessage takes list-change messages from an attribute list manager and keeps the
 * entries in Effects in step with that list by removing, inserting, moving or clearing them. Every
 * handler gets the CListManager by asking the global event manager for its listener by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAcbcTestDesignSettings : StorableModel<CAcbcTestDesignSettings>
    {
        #region Members / Properties

        /// <summary>
        /// Save writes this as the first line, and Load throws for any other value, so a file whose
        /// settings block starts with a different number can't be loaded.
        /// </summary>
        private const int CurrentVersion = 1;
        public int Respondents { get; set; }
        public CEffects Effects { get; set; }

        #endregion

        #region Constructors
        // Constructor
        public CAcbcTestDesignSettings()
            : base()
        {
            Effects = new CEffects();
            // This is the default for a new instance; Load, deserialization and Clone all
            // overwrite it.
            Respondents = 5;
        }

        /// <summary>
        /// This is the deserialization constructor; its keys "Effects" and "Respondents" must match
        /// the ones GetObjectData writes, or the values will not be found.
        /// </summary>
        public CAcbcTestDesignSettings(SerializationInfo info, StreamingContext context)
        {
            Effects = (CEffects)info.GetValue("Effects", typeof(CEffects));
            Respondents = info.GetInt32("Respondents");
        }

        #endregion

        #region Load/Save/Clone
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Effects", Effects);
            info.AddValue("Respondents", Respondents);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            // The study file stream is read line by line, so the version line must come before the
            // settings it describes.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oLoad;
            bool bConvert = true;

            // Only the current version gets a reader; any other value falls to the throw below,
            // which names the stream line where reading stopped.
            if (lVersion == CurrentVersion)
            {
                oLoad = ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oLoad(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The write order is version, respondent count, then effects; Load reads the version
            // and ReadStudyFileCurrentVersion reads the other two in this same order.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Respondents);
            Effects.Save(oStudyFile);
        }

        // Load from text stream
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Respondents = oStudyFile.Stream.ReadLineInt32();
            Effects.Load(oStudyFile);
        }

        // Make Copy
        public override CAcbcTestDesignSettings Clone()
        {
            // The default constructor runs first and creates a CEffects and the value 5, then the
            // initializer replaces both with Effects.Clone() and the current count.
            return new CAcbcTestDesignSettings
            {
                Effects = Effects.Clone(),
                Respondents = Respondents
            };
        }

        #endregion

        #region Event Manager

        /// <summary>
        /// The slots in varArgs depend on the message: DELETE_LISTS uses [0] for the list names;
        /// DELETE, ADD and MOVE use [1] for the list name and [2] for the indices or insert index,
        /// and ADD also uses [3] for the count; CHANGE_PARENT_LIST uses [0] to [2]; CONVERT uses
        /// [0] for the study file and [1] for the exercise id. Any other message is ignored.
        /// </summary>
        public void HandleActionMessage(CAttributeListManager attributeListManager, EEventMessage.Enum enumMsg, object[] varArgs)
        {
            switch (enumMsg)
            {
                case EEventMessage.Enum.DELETE_LISTS:
                    HandleDeleteLists(attributeListManager, (IList<string>)varArgs[0]);
                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    HandleDeleteListItems(attributeListManager, Convert.ToString(varArgs[1]), (IList<int>)varArgs[2]);
                    break;
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    HandleAddListItems(attributeListManager, Convert.ToString(varArgs[1]), Convert.ToInt32(varArgs[2]), Convert.ToInt32(varArgs[3]));
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    HandleMoveListItemsDown(attributeListManager, varArgs);
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    HandleMoveListItemsUp(attributeListManager, varArgs);
                    break;
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    HandleChangeParentList(attributeListManager, Convert.ToString(varArgs[0]),
                        Convert.ToString(varArgs[1]), Convert.ToString(varArgs[2]));
                    break;
                case EEventMessage.Enum.CONVERT_ACBC_ATTRIBUTES:
                    HandleConvertAcbcAttributes(attributeListManager, (CStudyFile)varArgs[0], Convert.ToInt32(varArgs[1]));
                    break;
                default: break;
            }
        }

        private void HandleDeleteLists(CAttributeListManager attributeListManager, IEnumerable<string> oListNames)
        {
            CListManager lsManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            foreach (string strListName in oListNames)
            {
                // When a deleted list matches the exercise's own attribute list, every effect is
                // cleared and the method returns at once, so the rest of the names are not looked
                // at.
                if (lsManager.IsListOrIsParentListNull(strListName, attributeListManager.AttributeListName))
                {
                    Effects.Clear();
                    return;
                }
                // Check to get the attributes from a list and its children
                List<int> oIndices = new List<int>();
                // Otherwise it collects the positions of attributes whose level list matches the
                // deleted list.
                for (int i = 0; i < attributeListManager.Attributes.Count; i++)
                {
                    if (lsManager.IsListOrIsParentListNull(strListName, attributeListManager.Attributes[i].LevelListName))
                    {
                        oIndices.Add(i);
                    }
                }
                // The indices are sorted in descending order, so [1, 3, 4] becomes [4, 3, 1]; if a
                // removal shifts the later entries, the indices still waiting are not affected.
                oIndices.Sort(delegate(int i, int j) { return -i.CompareTo(j); }); //reverse sort
                foreach (int iIndex in oIndices)
                {
                    Effects.HandleRemoveAtt(iIndex);
                }
            }
        }

        private void HandleDeleteListItems(CAttributeListManager attributeListManager, string strListName, IEnumerable<int> oItemIndices)
        {
            CListManager lsManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            if (lsManager.IsListOrIsParentList(strListName, attributeListManager.AttributeListName))
            {
                // The removal runs from the last given index to the first, for the same reason as
                // the descending sort in HandleDeleteLists.
                foreach (int iIndex in oItemIndices.Reverse())
                {
                    Effects.HandleRemoveAtt(iIndex);
                }
            }
        }

        private void HandleAddListItems(CAttributeListManager attributeListManager, string strListName, int lInsertIdx, int lNumItems)
        {
            CListManager lsManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            if (lsManager.IsListOrIsParentList(strListName, attributeListManager.AttributeListName))
            {
                // Each new item is inserted at the same index, so inserting 3 items at index 2
                // calls HandleInsertAtt(2) three times.
                for (int i = 0; i < lNumItems; i++)
                {
                    Effects.HandleInsertAtt(lInsertIdx);
                }
            }
        }

        /// <summary>
        /// Given an attribute list name, old parent list name, new parent list name, clear the effects when the parent list changes
        /// </summary>
        /// <param name="attributeListManager"></param>
        /// <param name="strCListName"></param>
        /// <param name="strOldPListName"></param>
        /// <param name="strNewPListName"></param>
        private void HandleChangeParentList(CAttributeListManager attributeListManager, string strCListName, string strOldPListName, string strNewPListName)
        {
            CListManager lsManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            // Only a change to this exercise's own attribute list is handled; changes to other
            // lists leave Effects as it is.
            if (lsManager.IsSameList(strCListName, attributeListManager.AttributeListName))
            {
                // This list has parent lists, make sure that the older and newer parent list are the same
                // clear the effects if they are not
                CPredefinedList OldParentList = (CPredefinedList)lsManager.GetListByName(strOldPListName);
                if (OldParentList != null)
                {
                    CPredefinedList NewParentList = (CPredefinedList)lsManager.GetListByName(strNewPListName);
                    if (NewParentList != null)
                    {
                        // The two parent lists are compared by reference. Effects is cleared only
                        // when both names resolve and give different list objects; if either
                        // lookup returns null, nothing changes.
                        if (NewParentList != OldParentList)
                        {
                            Effects.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given an attribute list name, and exercise id, modify the arrays of the test design attributes to match
        /// the arrays found in the attribute list specified
        /// </summary>
        /// <param name="attributeListManager"></param>
        /// <param name="oStudyFile"></param>
        /// <param name="lExerciseId"></param>
        private void HandleConvertAcbcAttributes(CAttributeListManager attributeListManager, CStudyFile oStudyFile, int lExerciseId)
        {
            // Effects is emptied first and then rebuilt from the parent attribute list; if that
            // list is not found, Effects stays empty.
            Effects.Clear();
            CPredefinedList attributeList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetParentListByName(attributeListManager.AttributeListName);
            if (attributeList != null)
            {
                // Get conversion cache items for this exercise
                System.Collections.Hashtable oStudyFileCacheItems = (System.Collections.Hashtable)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_ATTRIBUTES + lExerciseId);

                // Get the summed price att index the cached item for this exercise
                int lSummedPrIndex = Convert.ToInt32(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_SUMMED_PRICE_ATT + lExerciseId));

                // Cycle thru the attribute list items
                for (int lAttIndx = 0; lAttIndx < attributeList.Count; lAttIndx++)
                {
                    // If it is not a removed attribute or the summed price att
                    // Then we need to insert effects
                    if (lAttIndx == lSummedPrIndex || oStudyFileCacheItems.ContainsKey(lAttIndx))
                    {
                        Effects.HandleInsertAtt(lAttIndx);
                    }
                }
            }
        }

        /// <summary>
        /// Both move directions share this method; it does nothing unless the named list matches
        /// the exercise's attribute list, and it applies the action to each index in the order
        /// given.
        /// </summary>
        private static void HandleMoveListItem(CAttributeListManager attributeListManager, string strListName, IEnumerable<int> oItemIndices, Action<int> action)
        {
            CListManager lsManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            if (lsManager.IsListOrIsParentList(strListName, attributeListManager.AttributeListName))
            {
                foreach (int iIndex in oItemIndices)
                {
                    action(iIndex);
                }
            }
        }

        private void HandleMoveListItemsDown(CAttributeListManager attributeListManager, object[] varArgs)
        {
            // Moving down applies the indices last first, so [1, 2] calls HandleMoveAttDown(2) and
            // then HandleMoveAttDown(1); moving up uses the order given.
            HandleMoveListItem(attributeListManager, Convert.ToString(varArgs[1]), ((IList<int>)varArgs[2]).Reverse(), Effects.HandleMoveAttDown);
        }

        private void HandleMoveListItemsUp(CAttributeListManager attributeListManager, object[] varArgs)
        {
            HandleMoveListItem(attributeListManager, Convert.ToString(varArgs[1]), (IList<int>)varArgs[2], Effects.HandleMoveAttUp);
        }
        #endregion
    }
}
