/*
 * Holds an ordered list of CLoop objects and lets callers edit, search, copy and persist it. Save
 * writes a version number, a count and then each loop's own block. Load accepts only the current
 * version, reads that many loops, then registers each name with the name manager and stores the
 * name it returns. Action messages are forwarded to every loop. A DELETE_LISTS query checks each
 * loop's list, and that list's parent, against the names being deleted, and asks the user before
 * the deletion goes ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
	public class CLoopArray : IEnumerable<CLoop>, IPersistant
    {
		/// <summary>
		/// Written first by Save; Load throws for any other value.
		/// </summary>
		private const int CurrentVersion = 1;

        public int Count
        {
            get { return m_oLoops.Count; }
        }

        public CLoop this[int iIndex]
        {
            get { return m_oLoops[iIndex]; }
            set { m_oLoops[iIndex] = value; }
        }

        public void Add(CLoop oLoop)
        {
            m_oLoops.Add(oLoop);
        }

        /// <summary>
        /// The loop comes first and the index second, the reverse of List.Insert; an index equal to
        /// Count appends.
        /// </summary>
        public void Insert(CLoop oLoop, int iIndex)
        {
            m_oLoops.Insert(iIndex, oLoop);
        }

        public void MoveDown(int iIndex)
        {
            m_oLoops.MoveDown(iIndex);
        }

        public void MoveUp(int iIndex)
        {
            m_oLoops.MoveUp(iIndex);
        }

        public void Remove(int iIndex)
        {
            m_oLoops.RemoveAt(iIndex);
        }

        public void RemoveAll()
        {
            m_oLoops.Clear();
        }

        /// <summary>
        /// Both anchor questions must equal "" exactly; a loop whose question is null compares
        /// unequal and is kept.
        /// </summary>
        public void RemoveEmpty()
        {
            m_oLoops.RemoveAll(x => x.AnchorQuestions.Question1 == "" && x.AnchorQuestions.Question2 == "");
        }

        /// <summary>
        /// Zero clears the list. Otherwise the list is padded with null entries up to iSize, so
        /// iSize must be at least Count. With bAllocate the new slots get fresh CLoop objects.
        /// Example: Count 2 and SetSize(5, true) fill indexes 2 to 4 with new loops; with false
        /// those three stay null.
        /// </summary>
        public void SetSize(int iSize, bool bAllocate)
        {
            if (iSize == 0)
            {
                RemoveAll();
                return;
            }

            // Captured before growing so allocation starts at the first new slot and leaves
            // existing loops untouched.
            int iOldSize = m_oLoops.Count;

            //
            // Resize the vector.
            //
            m_oLoops.AddRange(new CLoop[iSize - m_oLoops.Count]);

            //
            // Allocate if necessary.
            //
            if (bAllocate)
            {
                for (int i = iOldSize; i < iSize; i++)
                {
                    m_oLoops[i] = new CLoop();
                }
            }
        }

        /// <summary>
        /// Each element is replaced by the result of its own Clone, so the copy does not share
        /// CLoop references with this list.
        /// </summary>
        public CLoopArray Clone()
        {
            CLoopArray oLoops = new CLoopArray();

            oLoops.m_oLoops.AddRange(m_oLoops.Select(oLoop => oLoop.Clone()));

            return oLoops;
        }

        /// <summary>
        /// Case-sensitive comparison. Returns the first match when names repeat, or -1 when none
        /// match.
        /// </summary>
        public int GetLoopIndex(string strLoopName)
        {
            return m_oLoops.FindIndex(x => x.Name.Equals(strLoopName));
        }

        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            foreach (CLoop oLoop in m_oLoops)
            {
                oLoop.HandleActionMessage(enumMsg, varArgs);
            }
        }

        /// <summary>
        /// Only DELETE_LISTS is handled, and varArgs[0] must then be the list of names being
        /// deleted.
        /// </summary>
        public void HandleQueryMessage(EEventMessage.Enum enumMsg, ref bool bCancel, string strError, object[] varArgs)
        {
            if (enumMsg == EEventMessage.Enum.DELETE_LISTS)
            {
                QueryDeleteList((IList<string>)varArgs[0], ref bCancel);
            }
        }

        public IEnumerator<CLoop> GetEnumerator()
        {
            return m_oLoops.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The set ignores case, so a loop that uses several of the deleted lists is named once.
        /// bCancel is written only when some loop is affected: answering No sets it to true and Yes
        /// sets it to false. Otherwise the caller's value is left as it was.
        /// </summary>
        private void QueryDeleteList(IEnumerable<string> oListNames, ref bool bCancel)
        {
            HashSet<string> oErrorLoops = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // fill oErrorLoops with the names of loops that are using one of the lists being deleted.
            foreach (CLoop oLoop in from x in m_oLoops
                                    from strListName in oListNames
                                    select new { oLoop = x, strListName = strListName }

                into a where IsListUsed(a.strListName, a.oLoop)
                select a.oLoop)
            {
                oErrorLoops.Add(oLoop.Name);
            }

            // if oErrorLoops is not empty, ask the user if they want to delete the specified lists.
            if (oErrorLoops.Count > 0)
            {
                // prompt the user about whether to delete the lists.
                bCancel = MessageBox.Show(CGlobalVariables.Singleton.FrmApp,
                    "The following loops are using one or more of the lists that are about to be deleted:\n\n" +
                    String.Join(", ", oErrorLoops) +
                    "\n\nAre you sure you want to delete the specified lists?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No;
            }
        }

        /// <summary>
        /// Empty ListName means no dependency. Otherwise the loop matches on its own list name,
        /// ignoring case, or on the parent list the list manager reports for it. Example: ListName
        /// "Sub" with parent "Main" is flagged when "Main" is deleted.
        /// </summary>
        private static bool IsListUsed(string strListName, CLoop oLoop)
        {
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            bool bDependencyFound = false;

            // if oLoop->ListName is not blank
            if (oLoop.ListName != "")
            {
                // lst check if the loop's list name and the deleted list are the same
                if (String.Compare(oLoop.ListName, strListName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bDependencyFound = true;
                }
                else
                {
                    CPredefinedList oParent = oListMgr.GetParentListByName(oLoop.ListName);

                    // check if the loop's parent's name matches the deleted list's name
                    bDependencyFound = oParent != null &&
                        oParent.Name.Equals(strListName, StringComparison.OrdinalIgnoreCase);
                }
            }

            return bDependencyFound;
        }

        /// <summary>
        /// The version line is read first. Any value other than CurrentVersion throws with the
        /// stream's current line number.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
			int iVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> oReadFunc;
			bool bConvert;

			if (iVersion == CLoopArray.CurrentVersion)
			{
				oReadFunc = ReadStudyFileCurrentVersion;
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

			oReadFunc(oStudyFile);
        }

        /// <summary>
        /// The layout must match ReadStudyFileCurrentVersion: version, count, then each loop.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
			oStudyFile.Stream.WriteLine(CLoopArray.CurrentVersion);
            oStudyFile.Stream.WriteLine(m_oLoops.Count);

            foreach (CLoop oLoop in m_oLoops)
            {
                oLoop.Save(oStudyFile);
            }
        }

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			// Clearing first makes a load replace the contents rather than append to them.
			m_oLoops.Clear();

			int iSize = oStudyFile.Stream.ReadLineInt32();

			for (int i = 0; i < iSize; i++)
			{
				CLoop oLoop = new CLoop();
				oLoop.Load(oStudyFile);
				m_oLoops.Add(oLoop);
			}

			// Add the names to the name manager.
			string strMsg = "";
			string strNewName = "";
			// Names are registered only after all loops are read. A rejected name throws and stops
			// the load, with the loaded loops already in the list.
			CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");

			foreach (CLoop oLoop in m_oLoops)
			{
				if (!oNameMgr.AddMangleIfVerified(oLoop.Name, ENameType.Enum.LOOP, ref strMsg, ref strNewName))
				{
					throw new Exception("The loop name '" + oLoop.Name + "' is invalid for the following reason: \n\n" + strMsg);
				}

				// The loop takes the name the manager returned, which may differ from the one
				// read.
				oLoop.Name = strNewName;
			}
		}

        /// <summary>
        /// Readonly reference; Clone fills the new instance's list rather than replacing it.
        /// </summary>
        private readonly List<CLoop> m_oLoops = new List<CLoop>();
	}
}
