/*
 * Stores numeric recodes for list responses, keyed by list name, question name and zero-based list
 * index, and resolves which value a response should take. GetRecodeValue checks, in order, a
 * question-specific entry, a list-wide entry, then the map-wide "None of the above" and "Other
 * [Specify]" substitutes, and otherwise falls back to the one-based response number.
 * RecodeLoopSuffix uses that lookup to rewrite each number in a dotted loop suffix. The same
 * settings and recode entries persist three ways: a line-per-value study file (Save/Load), .NET
 * binary serialization, and a clipboard XML element.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CRecodeMap : DataClipboardModel<CRecodeMap>
    {
        /// <summary>
        /// Written as the first line by Save; Load accepts only version 1, so changing this needs a
        /// matching reader branch in Load.
        /// </summary>
        private const int CurrentVersion = 1;

        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// When true - substitute missing recodes with "Other [Specify]"
        /// </summary>
        public bool UseOtherSpecify { get; set; }

        /// <summary>
        /// A number associated with "Other [Specify]" recoding.
        /// </summary>
        public int OtherSpecify { get; set; }

        /// <summary>
        /// When true - substitute missing recodes with "None of the above"
        /// </summary>
        public bool UseNoneoftheAbove { get; set; }

        /// <summary>
        /// A number associated with the "None of the above" recoding.
        /// </summary>
        public int NoneoftheAbove { get; set; }

        /// <summary>
        /// Map of list and question names to recode values. Key is the [list_name].[question_name].[index], value is the
        /// number of the recode.
        /// </summary>
        private Dictionary<string, int> m_oRecodes;

        public CRecodeMap()
        {
            // Created here so SetRecodeValue, GetRecodeValue and Save work on a fresh map without
            // a null check.
            m_oRecodes = new Dictionary<string, int>();
        }

        /// <summary>
        /// Reads the same keys GetObjectData writes; renaming a key in one place without the other
        /// breaks deserialization.
        /// </summary>
        public CRecodeMap(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            Comment = info.GetString("Comment");
            UseOtherSpecify = info.GetBoolean("UseOtherSpecify");
            OtherSpecify = info.GetInt32("OtherSpecify");
            UseNoneoftheAbove = info.GetBoolean("UseNoneoftheAbove");
            NoneoftheAbove = info.GetInt32("NoneoftheAbove");
            m_oRecodes = (Dictionary<string, int>)info.GetValue("m_oRecodes", typeof(Dictionary<string, int>));
        }

        public override void Load(CStudyFile oStudyFile)
        {
            // The version line is read before anything else; only version 1 selects a reader, and
            // any other value throws with the stream's current line number.
            int iVersionNumber = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> fxnReader;
            bool bConvert = true;
            if(iVersionNumber == 1)
            {
                fxnReader = ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if(bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            fxnReader(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The line order here must match ReadStudyFileCurrentVersion exactly. The entry count
            // is written before the key/value pairs so the reader knows how many pairs follow.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Name);
            oStudyFile.Stream.WriteLine(Comment);
            oStudyFile.Stream.WriteLine(UseOtherSpecify);
            oStudyFile.Stream.WriteLine(OtherSpecify);
            oStudyFile.Stream.WriteLine(UseNoneoftheAbove);
            oStudyFile.Stream.WriteLine(NoneoftheAbove);
            oStudyFile.Stream.WriteLine(m_oRecodes.Count);
            foreach (KeyValuePair<string, int> kvp in m_oRecodes)
            {
                oStudyFile.Stream.WriteLine(kvp.Key);
                oStudyFile.Stream.WriteLine(kvp.Value);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("Comment", Comment);
            info.AddValue("UseOtherSpecify", UseOtherSpecify);
            info.AddValue("OtherSpecify", OtherSpecify);
            info.AddValue("UseNoneoftheAbove", UseNoneoftheAbove);
            info.AddValue("NoneoftheAbove", NoneoftheAbove);
            info.AddValue("m_oRecodes", m_oRecodes);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Name = oStudyFile.Stream.ReadLine();
            Comment = oStudyFile.Stream.ReadLine();
            UseOtherSpecify = oStudyFile.Stream.ReadLineBoolean();
            OtherSpecify = oStudyFile.Stream.ReadLineInt32();
            UseNoneoftheAbove = oStudyFile.Stream.ReadLineBoolean();
            NoneoftheAbove = oStudyFile.Stream.ReadLineInt32();

            // Each entry takes two lines, a key and then its value, so a count of 3 consumes six
            // more lines.
            int iRecodeCount = oStudyFile.Stream.ReadLineInt32();

            m_oRecodes = new Dictionary<string, int>();
            for (int i = 0; i < iRecodeCount; i++)
            {
                // Add throws on a repeated key, which a file written by Save cannot contain
                // because it comes from a dictionary.
                m_oRecodes.Add(oStudyFile.Stream.ReadLine(), oStudyFile.Stream.ReadLineInt32());
            }
        }

        /// <summary>
        /// Pairs a resolved value with the rule that produced it, so callers can tell a real recode
        /// from the plain response number.
        /// </summary>
        public class Recoding
        {
            public ERecodeValue.Enum RecodeType { get; private set; }
            public int RecodeValue { get; private set; }

            public Recoding()
            {
                RecodeType = ERecodeValue.Enum.NO_RECODE;
                // Int32.MinValue marks a Recoding built without a value.
                RecodeValue = Int32.MinValue;
            }

            public Recoding(ERecodeValue.Enum recodeType, int recodeValue)
            {
                RecodeType = recodeType;
                RecodeValue = recodeValue;
            }
        }

        private static string GetRecodeKey(string strListName, string strQuestName, int iListIndex)
        {
            // For example, list "Colors", question "Q1" and index 2 give "Colors.Q1.2"; passing
            // the list name as the question gives the list-wide key "Colors.Colors.2".
            return strListName + "." + strQuestName + "." + iListIndex;
        }

        /// <summary>
        /// Sets the recode for the specified question and value in a list.  If the question name is the list name
        /// then the question name will be ignored.
        /// </summary>
        /// <param name="strListName"></param>
        /// <param name="strQuestName"></param>
        /// <param name="iListIndex"></param>
        /// <param name="iValue"></param>
        public void SetRecodeValue(string strListName, string strQuestName, int iListIndex, int iValue)
        {
            // The indexer overwrites any earlier value for the same key instead of throwing.
            m_oRecodes[GetRecodeKey(strListName, strQuestName, iListIndex)] = iValue;
        }

        public Recoding GetRecodeValue(CPredefinedList oList, string strQuestName, int iListIndex)
        {
            // An index at or beyond the list size skips the map entirely and returns the one-based
            // response unchanged, e.g. index 7 yields 8.
            if (iListIndex >= oList.Count)
            {
                // The response value is not valid - return the response value.
                return new Recoding(ERecodeValue.Enum.NO_RECODE, iListIndex + 1);
            }
            Recoding oRecoding;
            string strQuestKey = GetRecodeKey(oList.Name, strQuestName, iListIndex);
            string strListKey = GetRecodeKey(oList.Name, oList.Name, iListIndex);
            if (m_oRecodes.ContainsKey(strQuestKey))
            {
                // When the question name equals the list name, both keys are identical, so the hit
                // is reported as a list-wide recode.
                if (oList.Name == strQuestName)
                {
                    oRecoding = new Recoding(ERecodeValue.Enum.LIST, m_oRecodes[strQuestKey]);
                }
                else
                {
                    oRecoding = new Recoding(ERecodeValue.Enum.QUESTION, m_oRecodes[strQuestKey]);
                }
            }
            else if (m_oRecodes.ContainsKey(strListKey))
            {
                oRecoding = new Recoding(ERecodeValue.Enum.LIST, m_oRecodes[strListKey]);
            }
            else if (oList[iListIndex].Exclusive && UseNoneoftheAbove)
            {
                oRecoding = new Recoding(ERecodeValue.Enum.NONE_OF_THE_ABOVE, NoneoftheAbove);
            }
            else if (oList[iListIndex].RespondentSpecify && UseOtherSpecify)
            {
                oRecoding = new Recoding(ERecodeValue.Enum.OTHER_SPECIFY, OtherSpecify);
            }
            else
            {
                // Default: the zero-based index becomes the one-based response number, so index 2
                // gives 3.
                oRecoding = new Recoding(ERecodeValue.Enum.NO_RECODE, iListIndex + 1);
            }
            return oRecoding;
        }

        public void RemoveRecodeValue(string strListName, string strQuestName, int iListIndex)
        {
            // A missing key leaves the map unchanged, since Dictionary.Remove just returns false.
            m_oRecodes.Remove(GetRecodeKey(strListName, strQuestName, iListIndex));
        }

        public override CRecodeMap Clone()
        {
            return new CRecodeMap
            {
                Name = Name,
                Comment = Comment,
                UseOtherSpecify = UseOtherSpecify,
                OtherSpecify = OtherSpecify,
                UseNoneoftheAbove = UseNoneoftheAbove,
                NoneoftheAbove = NoneoftheAbove,
                m_oRecodes = new Dictionary<string, int>(m_oRecodes)
            };
        }

        /// <summary>
        /// Recodes a loop suffix using this recode map.
        /// </summary>
        /// <param name="strQName">Question containing the loop</param>
        /// <param name="strLoopSuffix">Loop suffix to recode</param>
        public string RecodeLoopSuffix(string strQName, string strLoopSuffix)
        {
            // An empty suffix is returned as is without looking up managers.
            if(strLoopSuffix != "")
            {
                CQuestionManager oQMan = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                CListManager oLMan = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

                // Drops everything from the last underscore, so "Q5_2" is looked up as "Q5"; a
                // name without an underscore is used whole.
                int ifirstUScore = strQName.LastIndexOf('_');
                if (ifirstUScore != -1)
                {
                    strQName = strQName.Substring(0, ifirstUScore);
                }
                int iIndex = oQMan.GetQuestionIndex(strQName);
                if (iIndex == -1)
                {
                    // An unknown question leaves the suffix untouched.
                    return strLoopSuffix;
                }
                List<CLoop> oLoops = oQMan.GetLoopsGivenQuestionName(oQMan[iIndex].Name);
                string[] loops = strLoopSuffix.Split(new [] {'.'}, StringSplitOptions.RemoveEmptyEntries);
                // Loops are paired with suffix segments from the last segment backwards: oLoops[0]
                // takes the final number, oLoops[1] the one before it, and so on. The loop stops
                // when either runs out, so extra leading segments keep their values.
                for (int iLoop = 0, iLoopSuffixIndex = loops.Length - 1; iLoop < oLoops.Count && iLoopSuffixIndex >= 0; iLoop++, iLoopSuffixIndex--)
                {
                    // See if there are recodes for the loop list...
                    IList oCurrentList = oLMan.GetListByName(oLoops[iLoop].ListName);
                    if (oCurrentList == null)
                    {
                        throw new Exception("The loop '" + oLoops[iLoop].Name + "' does not have an assigned list.");
                    }
                    // A constructed list is swapped for its parent list, so recodes are looked up
                    // under the parent list's name and indices.
                    if (oCurrentList.ListType == EListType.Enum.CONSTRUCTED)
                    {
                        oCurrentList = oLMan.GetParentListByName(oLoops[iLoop].ListName);
                        if (oCurrentList == null)
                        {
                            throw new Exception("The list assigned to loop '" + oLoops[iLoop].Name + "' does not have an assigned parent list.");
                        }
                    }
                    // Each segment is a one-based response, converted to a zero-based index and
                    // looked up as a list-wide recode. For ".3.1", if the first loop's list
                    // recodes index 0 to 10, the result is ".3.10". A non-numeric segment makes
                    // Int32.Parse throw.
                    int iRecode = GetRecodeValue((CPredefinedList)oCurrentList, oCurrentList.Name, Int32.Parse(loops[iLoopSuffixIndex]) - 1).RecodeValue;
                    loops[iLoopSuffixIndex] = iRecode.ToString();
                }
                // Splitting with RemoveEmptyEntries drops the leading dot, so it is added back
                // here; runs of dots in the input collapse to single dots.
                strLoopSuffix = "." + string.Join(".", loops);
            }
            return strLoopSuffix;
        }

        //*************************************************************************************************
        //** XML Serialization
        //*************************************************************************************************

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        private const string ClipboardXmlCurrentVersion = "1";
        /// <summary>
        /// Used as the element name by GetElement and checked by SetElement, so both sides must
        /// agree.
        /// </summary>
        public const string ClipboardXmlElementName = "recodemap";

        public override XElement GetElement()
        {
            // Each recode entry becomes a "recodeitem" child holding its full dotted key and
            // value, which SetElement reads back unchanged.
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", Name),
                new XElement("comment", Comment),
                new XElement("useotherspecify", UseOtherSpecify),
                new XElement("otherspecify", OtherSpecify),
                new XElement("usenoneoftheabove", UseNoneoftheAbove),
                new XElement("noneoftheabove", NoneoftheAbove),
                new XElement("comment", Comment),
                m_oRecodes.Select(kvp => new XElement("recodeitem",
                    new XElement("recodekey", kvp.Key),
                    new XElement("recodevalue", kvp.Value)))
            );
        }

        public override void SetElement(XElement xml)
        {
            // An element with another name or version is ignored and leaves the current values as
            // they are.
            if (xml.Name == ClipboardXmlElementName)
            {
                if (xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
                {
                    // A missing or empty name or comment becomes an empty string instead of null.
                    Name = (XElementHelper.Text(xml.Element("name")) ?? "");
                    Comment = (XElementHelper.Text(xml.Element("comment")) ?? "");
                    // The flag and number elements are required; if one is missing, reading its
                    // Value fails and parsing throws.
                    UseOtherSpecify = Boolean.Parse(xml.Element("useotherspecify").Value);
                    OtherSpecify = Int32.Parse(xml.Element("otherspecify").Value);
                    UseNoneoftheAbove = Boolean.Parse(xml.Element("usenoneoftheabove").Value);
                    NoneoftheAbove = Int32.Parse(xml.Element("noneoftheabove").Value);
                    // The map is replaced rather than merged, so recodes held before the paste are
                    // discarded.
                    m_oRecodes = new Dictionary<string, int>();
                    foreach (XElement xmlrecode in xml.Elements("recodeitem"))
                    {
                        string strListName = XElementHelper.Text(xmlrecode.Element("recodekey"));
                        int iValue = Int32.Parse(xmlrecode.Element("recodevalue").Value);
                        // The indexer is used instead of Add, so a repeated key keeps the last
                        // value read.
                        m_oRecodes[strListName] = iValue;
                    }
                }
            }
        }
    }
}
