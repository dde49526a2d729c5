/*
 * Pairs a sequence array with a randomize flag and the name of a constructed list. While the flag
 * is off, list-editing events are mirrored onto Blocks at the same indices as the items of the
 * constructed list's parent list, so the blocks follow that list's inserts, deletes, moves and
 * parent changes. Renaming or deleting the constructed list itself updates or blanks the name
 * whatever the flag. Every action message is then forwarded to Blocks. The flag is also copied
 * into Blocks.RemoveEmptyOnDeleteQuestions, so empty sequences are pruned after question deletes
 * only while randomizing.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
	public class CRandomizedBlock : IPersistant
	{
		#region -- Persistence --

		const int m_lCurrentVersion = 1;

		/// <summary>
		/// Only version 1 is read; any other value throws with the current line.
		/// </summary>
		public void Load(CStudyFile oStudyFile) {
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadStudyFileVersion = null;
			bool bConvert = true;
			if(lVersion == m_lCurrentVersion) {
				oReadStudyFileVersion = new Action<CStudyFile>(ReadStudyFileCurrentVersion);
				bConvert = false;
			}
			else {
				throw new Exception(String.Format("Invalid study file version on line {0}.",oStudyFile.Stream.Line));
			}
			if(bConvert == true && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			oReadStudyFileVersion(oStudyFile);
		}

		/// <summary>
		/// The order here (flag, nested Blocks record, ConstructedList) must stay identical to
		/// ReadStudyFileCurrentVersion.
		/// </summary>
		public void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(m_lCurrentVersion);
			oStudyFile.Stream.WriteLine(m_bRandomize);
			Blocks.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ConstructedList);
		}

		/// <summary>
		/// Sets the field, then applies it to Blocks.RemoveEmptyOnDeleteQuestions once the
		/// blocks have loaded.
		/// </summary>
		void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			// The field is written directly and bypasses the Randomize setter, which is why the
			// flag is pushed into Blocks by hand two lines below.
			m_bRandomize=oStudyFile.Stream.ReadLineBoolean();
			Blocks.Load(oStudyFile);
			Blocks.RemoveEmptyOnDeleteQuestions = m_bRandomize;
			ConstructedList=oStudyFile.Stream.ReadLine();
		}

		#endregion -- Persistence --


		#region -- Properties --

		public CRandomSequenceArray Blocks {
			get; set;
		}

		public string ConstructedList {
			get; set;
		}

		/// <summary>
		/// The setter dereferences Blocks, so Blocks must be non-null whenever Randomize is
		/// assigned.
		/// </summary>
		public bool Randomize {
			get { return m_bRandomize; }
			set {
				m_bRandomize = value;
				Blocks.RemoveEmptyOnDeleteQuestions = m_bRandomize;
			}
		}

		#endregion -- Properties --


		#region -- Methods --

		/// <summary>
		/// Object initializers run in order, so Blocks is replaced by its clone before Randomize
		/// pushes the flag into it.
		/// </summary>
		public CRandomizedBlock Clone() {
			return new CRandomizedBlock {
				Blocks = Blocks.Clone(),
				ConstructedList = ConstructedList,
				Randomize = m_bRandomize,
			};
		}

		/// <summary>
		/// Argument positions by message: rename uses [0] old and [1] new name. Item messages use
		/// [1] list name and [2] an index list, except add, which uses [2] insert index and [3]
		/// count. Parent change uses [0] constructed list and [2] new parent name.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs) {
			switch(enumMsg) {
				case EEventMessage.Enum.RENAME_LIST:
					HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.DELETE_LISTS:
					HandleDeleteLists((IList<string>)varArgs[0]);
					break;
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					HandleAddListItems(Convert.ToString(varArgs[1]),Convert.ToInt32(varArgs[2]),Convert.ToInt32(varArgs[3]));
					break;
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					HandleDeleteListItems(Convert.ToString(varArgs[1]),(IList<int>)varArgs[2]);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					HandleMoveListItemsDown(Convert.ToString(varArgs[1]),(IList<int>)varArgs[2]);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					HandleMoveListItemsUp(Convert.ToString(varArgs[1]),(IList<int>)varArgs[2]);
					break;
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					HandleChangeParentList(Convert.ToString(varArgs[0]),Convert.ToString(varArgs[2]));
					break;
			}
			// Runs for every message, including the list messages handled above, so question
			// renames and deletes reach the sequences.
			Blocks.HandleActionMessage(enumMsg,varArgs);
		}

		/// <summary>
		/// Inserts lNumItems empty sequences at consecutive positions from lInsertIdx; e.g. index 2
		/// and count 3 inserts at 2, 3 and 4. A count of zero or less inserts nothing.
		/// </summary>
		void HandleAddListItems(string strListName, int lInsertIdx, int lNumItems) {
			if(m_bRandomize == false) {
				var oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
				var oParentPList = oCLM.GetParentListByName(ConstructedList);
				// The edited list is compared with the parent of ConstructedList, not with the
				// constructed list itself.
				if(oParentPList != null && oParentPList.Name == strListName) {
					for(int i = lInsertIdx; i <= lInsertIdx + lNumItems - 1; i++) {
						Blocks.Insert(new CRandomSequence(),i);
					}
				}
			}
		}

		/// <summary>
		/// Acts only when the re-parented list is this block's constructed list. Blocks then grows
		/// to the new parent's item count, or is cleared when that count is 0; it is never shrunk
		/// otherwise. A list that is not a CPredefinedList changes nothing.
		/// </summary>
		void HandleChangeParentList(string strCListName, string strNewPListName) {
			if(m_bRandomize == false && strCListName == ConstructedList) {
				var oPList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetListByName(strNewPListName) as CPredefinedList;
				if(oPList != null) {
					Blocks.SetSize(oPList.Count,true);
				}
			}
		}

		/// <summary>
		/// Removes from the last index to the first, so that with ascending indices earlier
		/// removals don't shift later ones; e.g. [1, 3] removes 3 and then 1.
		/// </summary>
		void HandleDeleteListItems(string strListName, IList<int> oItemIndices) {
			if(m_bRandomize == false) {
				var oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
				var oParentPList = oCLM.GetParentListByName(ConstructedList);
				if(oParentPList != null && oParentPList.Name == strListName) {
					for(int i = oItemIndices.Count-1; i >= 0; i--) {
						Blocks.Remove(oItemIndices[i]);
					}
				}
			}
		}

		/// <summary>
		/// Indices are visited from last to first, the reverse of HandleMoveListItemsUp.
		/// </summary>
		void HandleMoveListItemsDown(string strListName, IList<int> oItemIndices) {
			if(m_bRandomize == false) {
				var oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
				var oParentPList = oCLM.GetParentListByName(ConstructedList);
				if(oParentPList != null && oParentPList.Name == strListName) {
					for(int i = oItemIndices.Count-1; i >= 0; i--) {
						Blocks.MoveDown(oItemIndices[i]);
					}
				}
			}
		}

		void HandleMoveListItemsUp(string strListName, IEnumerable<int> oItemIndices) {
			if(m_bRandomize == false) {
				var oCLM = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
				var oParentPList = oCLM.GetParentListByName(ConstructedList);
				if(oParentPList != null && oParentPList.Name == strListName) {
					foreach(var idx in oItemIndices) {
						Blocks.MoveUp(idx);
					}
				}
			}
		}

		/// <summary>
		/// Only the name is blanked and the blocks are kept. The comparison is exact, unlike
		/// HandleRenameList.
		/// </summary>
		void HandleDeleteLists(IEnumerable<string> oListNames) {
			foreach(var strListName in oListNames) {
				if(strListName == ConstructedList) {
					ConstructedList = "";
				}
			}
		}

		/// <summary>
		/// Ignores case, so the name is updated even when only the casing differs.
		/// </summary>
		void HandleRenameList(string strOldListName, string strNewListName) {
			if(String.Compare(strOldListName,ConstructedList,StringComparison.OrdinalIgnoreCase) == 0) {
				ConstructedList = strNewListName;
			}
		}
		#endregion -- Methods --


		#region -- CTOR --

		/// <summary>
		/// The field is set directly because the Randomize setter would dereference Blocks before
		/// it exists; the new array's own default of true keeps the two flags equal.
		/// </summary>
		public CRandomizedBlock() {
			m_bRandomize = true;
			Blocks = new CRandomSequenceArray();
			ConstructedList = "";
		}

		#endregion -- CTOR --


		#region -- Data --

		bool m_bRandomize;
		#endregion -- Data --
	}
}
