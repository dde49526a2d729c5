using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The skips of a question (or of the whole questionnaire, as CQuestionManager.GetSkips collects them).
    /// In the study file it is a version line, a count line and then each skip in its own CSkip format; on
    /// the clipboard it is a "skips" element holding one "skip" element a skip.
    /// </summary>
    [Serializable]
    public class CSkipArray : IEnumerable<CSkip>, IPersistant
    {
        private const int CurrentVersion = 1;

        public const string ClipboardXmlElementName = "skips";

        private List<CSkip> m_aoSkips = new List<CSkip>();

        public int Count
        {
            get { return m_aoSkips.Count; }
        }

        public CSkip this[int lIndex]
        {
            get { return m_aoSkips[lIndex]; }
            set { m_aoSkips[lIndex] = value; }
        }

        public void Add(CSkip oSkip)
        {
            m_aoSkips.Add(oSkip);
        }

        public void Remove(int lIndex)
        {
            m_aoSkips.RemoveAt(lIndex);
        }

        public void RemoveAll()
        {
            m_aoSkips.Clear();
        }

        /// <summary>
        /// The skips of one type, in their order here. The result shares the CSkip objects with this array.
        /// </summary>
        public CSkipArray GetSkips(ESkipType.Enum enumSkipType)
        {
            var oSkips = new CSkipArray();
            oSkips.m_aoSkips.AddRange(m_aoSkips.Where(oSkip => oSkip.SkipType == enumSkipType));
            return oSkips;
        }

        /// <summary>
        /// The skips whose SkipFrom is the question strName (case-insensitive, as question names are), sharing
        /// the CSkip objects with this array.
        /// </summary>
        public CSkipArray GetSkipsFrom(string strName)
        {
            var oSkips = new CSkipArray();
            oSkips.m_aoSkips.AddRange(m_aoSkips.Where(oSkip => String.Equals(oSkip.SkipFrom, strName, StringComparison.OrdinalIgnoreCase)));
            return oSkips;
        }

        /// <summary>
        /// Makes every skip start from the question strName; questions call this when they are created or
        /// renamed, so their skips always name them.
        /// </summary>
        public void SetSkipsFrom(string strName)
        {
            foreach (CSkip oSkip in m_aoSkips)
            {
                oSkip.SkipFrom = strName;
            }
        }

        /// <summary>
        /// The skips as a qst list, one Skip object each, in this array's order.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            var oList = new CQstItemList();
            foreach (CSkip oSkip in m_aoSkips)
            {
                oList.AddItem(oSkip.GetQstObject(oSymbolTables));
            }
            return oList;
        }

        /// <summary>
        /// Prints the skips of one type. bSeparator (set when a question prints its own skips) ends the block
        /// with a short separator when any skip was printed; the study's skip section passes false.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce, ESkipType.Enum enumSkipType, bool bSeparator)
        {
            bool bPrinted = false;
            foreach (CSkip oSkip in m_aoSkips)
            {
                if (oSkip.SkipType == enumSkipType)
                {
                    oSkip.PrintToFile(oFile, dictSettings, bForce);
                    bPrinted = true;
                }
            }

            if (bPrinted && bSeparator)
            {
                oFile.ShortSeparator();
            }
        }

        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            foreach (CSkip oSkip in m_aoSkips)
            {
                oSkip.HandleActionMessage(enumMsg, varArgs);
            }
        }

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults, string strPrefix)
        {
            foreach (CSkip oSkip in m_aoSkips)
            {
                oSkip.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strPrefix);
            }
        }

        /// <summary>
        /// A copy holding clones of the skips, so changing either array's skips leaves the other's alone.
        /// </summary>
        public CSkipArray Clone()
        {
            var oSkips = new CSkipArray();
            foreach (CSkip oSkip in m_aoSkips)
            {
                oSkips.m_aoSkips.Add(oSkip.Clone());
            }
            return oSkips;
        }

        public XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName, m_aoSkips.Select(oSkip => oSkip.GetElement()));
        }

        /// <summary>
        /// Replaces the skips with those of a "skips" element; a missing element (null) leaves no skips.
        /// </summary>
        public void SetElement(XElement xml)
        {
            m_aoSkips.Clear();
            if (xml == null)
            {
                return;
            }

            foreach (XElement xmlSkip in xml.Elements(CSkip.ClipboardXmlElementName))
            {
                var oSkip = new CSkip();
                oSkip.SetElement(xmlSkip);
                m_aoSkips.Add(oSkip);
            }
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            m_aoSkips.Clear();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < lCount; i++)
            {
                var oSkip = new CSkip();
                oSkip.Load(oStudyFile);
                m_aoSkips.Add(oSkip);
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoSkips.Count);
            foreach (CSkip oSkip in m_aoSkips)
            {
                oSkip.Save(oStudyFile);
            }
        }

        public IEnumerator<CSkip> GetEnumerator()
        {
            return m_aoSkips.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
