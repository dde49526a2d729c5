/*
 * Holds the block sets and plays two roles in the event flow. HandleActionMessage forwards each
 * change to every block so that each block updates itself. HandleQueryMessage runs before a list
 * change and asks the user to confirm when any non-randomized set would be affected. Each query
 * method collects the zero-based positions of the affected sets, shows them one-based in a Yes/No
 * dialog and sets bCancel on No. Persistence writes a version line, a count and each block's own
 * record, and Load rebuilds the list in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
	public class CRandomizedBlockArray : IPersistant
	{
		#region -- Persistence --

		const int CurrentVersion = 1;

		/// <summary>
		/// Only version 1 is read; any other value throws with the current line.
		/// </summary>
		public void Load(CStudyFile oStudyFile) {
			int version = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadStudyFileVersion = null;
			bool bConvert = true;
			if(version == CurrentVersion) {
				oReadStudyFileVersion = ReadStudyFileCurrentVersion;
				bConvert = false;
			}
			else {
				throw new Exception(String.Format("Invalid study file version on line {0}.",oStudyFile.Stream.Line));
			}
			if(bConvert && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			oReadStudyFileVersion(oStudyFile);
		}

		public void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(Count);
			// Writes the count first and then each block, the layout ReadStudyFileCurrentVersion
			// expects.
			for(int i = 0; i <= Count-1; i++) {
				m_aoItems[i].Save(oStudyFile);
			}
		}

		/// <summary>
		/// Replaces the list with new blocks, each filled by its own Load.
		/// </summary>
		void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			int lCount = oStudyFile.Stream.ReadLineInt32();
			m_aoItems = new List<CRandomizedBlock>();
			for(int i = 0; i < lCount; i++) {
				CRandomizedBlock oRandomizedBlock = new CRandomizedBlock();
				oRandomizedBlock.Load(oStudyFile);
				m_aoItems.Add(oRandomizedBlock);
			}
		}

		#endregion -- Persistence --

		#region -- Properties --

		public int Count {
			get { return m_aoItems.Count; }
		}
		public CRandomizedBlock this[int index] {
			get { return m_aoItems[index]; }
			set { m_aoItems[index] = value; }
		}

		#endregion -- Properties --

		#region -- Methods --

		public void Add(CRandomizedBlock oRandomizedBlock) {
			m_aoItems.Add(oRandomizedBlock);
		}

		/// <summary>
		/// A deep copy: each block is cloned, and so are its sequences.
		/// </summary>
		public CRandomizedBlockArray Clone() {
			CRandomizedBlockArray oArray = new CRandomizedBlockArray();
			for(int i = 0; i < Count; i++) {
				oArray.Add(m_aoItems[i].Clone());
			}
			return oArray;
		}

		public void Insert(CRandomizedBlock oRandomizedBlock,int lIndex) {
			m_aoItems.Insert(lIndex,oRandomizedBlock);
		}

		public void Remove(int lIndex) {
			m_aoItems.RemoveAt(lIndex);
		}

		public void RemoveAll() {
			m_aoItems = new List<CRandomizedBlock>();
		}

		#endregion -- Methods --


		#region -- Events --

		public void HandleActionMessage(EEventMessage.Enum enumMsg,object[] varArgs) {
			// Visits blocks from last to first; none are removed here.
			for(int i = Count-1; i >= 0; i--) {
				m_aoItems[i].HandleActionMessage(enumMsg,varArgs);
			}
		}

		/// <summary>
		/// Argument positions match CRandomizedBlock.HandleActionMessage, e.g. the edited list name
		/// at [1] for item messages. bCancel is only ever set to true, so a cancel that is already
		/// set stays. CHANGE_LIST_ITEM_EXCLUSIVE and unlisted messages pass without a prompt.
		/// </summary>
		public void HandleQueryMessage(EEventMessage.Enum enumMsg,ref bool bCancel,string strError,object[] varArgs) {
			switch(enumMsg) {
				case EEventMessage.Enum.DELETE_LISTS:
					QueryDeleteLists((IList<string>)varArgs[0],ref bCancel);
					break;
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					QueryAddListItems(Convert.ToString(varArgs[1]),ref bCancel);
					break;
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					QueryDeleteListItems(Convert.ToString(varArgs[1]),ref bCancel);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					QueryMoveListItems(Convert.ToString(varArgs[1]),ref bCancel);
					break;
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					QueryChangeParentList(Convert.ToString(varArgs[0]),ref bCancel);
					break;
				case EEventMessage.Enum.CHANGE_LIST_ITEM_EXCLUSIVE:
					break;
			}
		}


		/// <summary>
		/// Sets are matched by the parent of their constructed list, since items are added to the
		/// parent. Randomized sets are skipped because CRandomizedBlock ignores item events for
		/// them.
		/// </summary>
		void QueryAddListItems(string strListName, ref bool bCancel) {
			CPredefinedList oPList = null;
			string strMsg = "";
			CLongArray alIndices = new CLongArray();
			CListManager oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
			for(int i = 0; i <= Count-1; i++) {
				if(m_aoItems[i].Randomize == false) {
					oPList = oCLM.GetParentListByName(m_aoItems[i].ConstructedList);
					if(oPList != null && oPList.Name == strListName) {
						alIndices.Add(i);
					}
				}
			}
			// E.g. sets at positions 0 and 2 are shown as "1, 3". When no set is affected, no
			// dialog appears and bCancel is untouched.
			if(alIndices.Count > 0) {
				strMsg = "The following Sets of Randomized Blocks are using the list to which the list member(s) will be added:" + Environment.NewLine + Environment.NewLine;
				for(int i = 0; i <= (alIndices.Count-1); i++) {
					if(i > 0) {
						strMsg += ", ";
					}
					strMsg += (alIndices[i]+1).ToString();
				}
				strMsg += "\n\nCorresponding blocks will also be added to the sets.  Are you sure you want to add the list member(s)?";
				// Any answer other than No leaves bCancel as it was.
				if(MessageBox.Show(strMsg,"BRASATEC Web",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
				}
			}
		}

		/// <summary>
		/// Compares against the constructed list name directly, because this event names the
		/// constructed list whose parent changes, the same varArgs[0] that CRandomizedBlock checks.
		/// </summary>
		void QueryChangeParentList(string strCListName, ref bool bCancel) {
			string strMsg = "";
			CLongArray alIndices = new CLongArray();
			for(int i = 0; i <= Count-1; i++) {
				if(m_aoItems[i].Randomize == false && strCListName == m_aoItems[i].ConstructedList) {
					alIndices.Add(i);
				}
			}
			if(alIndices.Count > 0) {
				strMsg = "The following Sets of Randomized Blocks use the constructed list whose parent is about to be changed:" + Environment.NewLine + Environment.NewLine;
				for(int i = 0; i <= (alIndices.Count-1); i++) {
					if(i > 0) {
						strMsg += ", ";
					}
					strMsg += (alIndices[i]+1).ToString();
				}
				strMsg += "\n\nThe number of blocks in the sets will be changed to reflect the number in the new parent list.  Are you sure you want to change the parent list?";
				if(MessageBox.Show(strMsg,"BRASATEC Web",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
				}
			}
		}

		/// <summary>
		/// Uses the same parent-list match as QueryAddListItems.
		/// </summary>
		void QueryDeleteListItems(string strListName, ref bool bCancel) {
			CPredefinedList oPList = null;
			string strMsg = "";
			CLongArray alIndices = new CLongArray();
			CListManager oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
			for(int i = 0; i <= Count-1; i++) {
				if(m_aoItems[i].Randomize == false) {
					oPList = oCLM.GetParentListByName(m_aoItems[i].ConstructedList);
					if(oPList != null && oPList.Name == strListName) {
						alIndices.Add(i);
					}
				}
			}
			if(alIndices.Count > 0) {
				strMsg = "The following Sets of Randomized Blocks are using one or more of the list members that are about to be deleted:" + Environment.NewLine + Environment.NewLine;
				for(int i = 0; i <= (alIndices.Count-1); i++) {
					if(i > 0) {
						strMsg += ", ";
					}
					// The right side of += is evaluated as a whole, so the 1 is added to the index
					// before the result is appended.
					strMsg += alIndices[i]+1;
				}
				strMsg += "\n\nThe corresponding blocks in the sets will also be deleted.  Are you sure you want to delete the specified list members?";
				if(MessageBox.Show(strMsg,"BRASATEC Web",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
				}
			}
		}

		/// <summary>
		/// Shared by move down and move up, so the prompt does not name a direction.
		/// </summary>
		void QueryMoveListItems(string strListName, ref bool bCancel) {
			CPredefinedList oPList = null;
			string strMsg = "";
			CLongArray alIndices = new CLongArray();
			CListManager oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
			for(int i = 0; i <= Count-1; i++) {
				if(m_aoItems[i].Randomize == false) {
					oPList = oCLM.GetParentListByName(m_aoItems[i].ConstructedList);
					if(oPList != null && oPList.Name == strListName) {
						alIndices.Add(i);
					}
				}
			}
			if(alIndices.Count > 0) {
				strMsg = "The following Sets of Randomized Blocks are using one or more of the list members that are about to be moved:" + Environment.NewLine + Environment.NewLine;
				for(int i = 0; i <= (alIndices.Count-1); i++) {
					if(i > 0) {
						strMsg += ", ";
					}
					strMsg += alIndices[i]+1;
				}
				strMsg += "\n\nThe corresponding blocks in the sets will also be moved.  Are you sure you want to move the specified list members?";
				if(MessageBox.Show(strMsg,"BRASATEC Web",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
				}
			}
		}

		/// <summary>
		/// Each deleted name is checked against the set's own constructed list by exact comparison;
		/// the parent list is not consulted.
		/// </summary>
		void QueryDeleteLists(IList<string> oListNames, ref bool bCancel) {
			string strMsg = "";
			CLongArray alIndices = new CLongArray();
			for(int i = 0; i <= Count-1; i++) {
				if(m_aoItems[i].Randomize == false && oListNames.Any(t => t == m_aoItems[i].ConstructedList)) {
					alIndices.Add(i);
				}
			}
			if(alIndices.Count > 0) {
				strMsg = "The following Sets of Randomized Blocks are using one or more of the lists that are about to be deleted:" + Environment.NewLine + Environment.NewLine;
				for(int i = 0; i <= (alIndices.Count-1); i++) {
					if(i > 0) {
						strMsg += ", ";
					}
					strMsg += alIndices[i]+1;
				}
				// The sets are kept; CRandomizedBlock.HandleDeleteLists later blanks their
				// constructed list name.
				strMsg += "\n\nThese sets will still exist, but you must respecify the constructed list.  Are you sure you want to delete the specified lists?";
				if(MessageBox.Show(strMsg,"BRASATEC Web",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
				}
			}
		}

		#endregion -- Events --


		#region -- Constructors --
		public CRandomizedBlockArray() {
			m_aoItems = new List<CRandomizedBlock>();
		}
		#endregion -- Constructors --


		#region -- Data --
		/// <summary>
		/// Assigned only by the constructor, the load path and RemoveAll, and always to a new list.
		/// </summary>
		List<CRandomizedBlock> m_aoItems;
		#endregion -- Data --
	}
}
