/*
 * Models one attribute as a text, an optional literal label, an a-priori ranking and an ordered
 * list of CLevel objects, and moves that data between several forms. Save writes a version number
 * followed by the fields and each level's own Save output, and Load reads the version and
 * dispatches to the reader for that layout. GetElement and SetElement round-trip the same fields
 * through an XML element with nested level elements built by CLevel. GetObjectData pairs with the
 * serialization constructor through shared key names. GetQstObject and PrintToFile render the
 * attribute for a questionnaire object and a printed study listing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAttribute : IClipboardXml, ICloneable<CAttribute>, ICloneable, ISerializable, IEnumerable<CLevel>, IEnumerable
    {
        /// <summary>
        /// Written first by Save; Load reads version 2 with ReadStudyFileCurrentVersion and no
        /// conversion prompt.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// List position is the level's index, which GetLevel, SetLevel, InsertLevel, the move
        /// methods and GetNullLevel all address.
        /// </summary>
        private List<CLevel> m_aoLevels;

        /// <summary>
        /// Empty strings rather than null let Label fall back to the text-derived label until a
        /// literal label is set.
        /// </summary>
        public CAttribute()
        {
            m_aoLevels = new List<CLevel>();

            Text = "";
            LiteralLabel = "";
            APrioriRanking = EAprioriRanking.Enum.NONE;
        }

        /// <summary>
        /// The key names must stay identical to those written in GetObjectData, or deserialization
        /// fails on the missing entry.
        /// </summary>
        public CAttribute(SerializationInfo info, StreamingContext context)
        {
            m_aoLevels = (List<CLevel>)info.GetValue("m_aoLevels", typeof(List<CLevel>));
            Text = info.GetString("Text"); 
            LiteralLabel = info.GetString("LiteralLabel");
            APrioriRanking = (EAprioriRanking.Enum)info.GetValue("APrioriRanking", typeof(EAprioriRanking.Enum));      
            
        }


        #region IClipboardXml

        /// <summary>
        /// SetElement applies an element only when its version attribute equals this value; any
        /// other version is ignored without error.
        /// </summary>
        const string m_strClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "attribute";
        public string ElementName { get { return ClipboardXmlElementName; } }

        public string GetElementName() {
            return ClipboardXmlElementName;
        }

        /// <summary>
        /// The ranking enum is written as text and read back by Enum.Parse in SetElement; level
        /// elements follow the scalar children in list order.
        /// </summary>
        public XElement GetElement() {
            XElement xml = new XElement(ClipboardXmlElementName,
                                       new XAttribute("version", m_strClipboardXmlCurrentVersion),
                                       new XElement("label", LiteralLabel),
                                       new XElement("text", Text), 
                                       new XElement("aPrioriRanking", APrioriRanking));
            foreach (CLevel level in m_aoLevels) {
                xml.Add(level.GetElement());
            }
            return xml;
        }

        /// <summary>
        /// Levels read here are appended with AddLevel, so existing levels are kept; on a fresh
        /// attribute the result mirrors the copied one.
        /// </summary>
        public void SetElement(XElement xml) {
            if (xml.Name == ClipboardXmlElementName &&
            xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion) {
                LiteralLabel = xml.Element("label").Text();
                Text = xml.Element("text").Text();
                APrioriRanking = (EAprioriRanking.Enum)Enum.Parse(typeof(EAprioriRanking.Enum), xml.Element("aPrioriRanking").Value);
                // Only direct children named "level" are read, each filled by CLevel.SetElement.
                foreach (XElement elem in xml.Elements("level")) {
                    CLevel level = new CLevel();
                    level.SetElement(elem);
                    AddLevel(level);
                }
            }
        }

        #endregion

        /// <summary>
        /// Every level text and the attribute text pass through ScriptMethods.ESTEP with the given
        /// symbol tables before being stored as strings.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();


            CQstItemList oQstLevelList = new CQstItemList();
            foreach (CLevel oLevel in m_aoLevels)
            {
                oQstLevelList.AddItem(oQstItemFactory.GetNewString(ScriptMethods.ESTEP(oLevel.Text, oSymbolTables)));
            }


            CQstObject oAttribute = new CQstObject();
            oAttribute.QstType = "Attribute";

            oAttribute.AddItem("name", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(Text, oSymbolTables)));
            // The ranking is exported as its underlying integer value under "type".
            oAttribute.AddItem("type", oQstItemFactory.GetNewLong((int)APrioriRanking));
            oAttribute.AddItem("levels", oQstLevelList);

            return oAttribute;
        }

        /// <summary>
        /// Version 1 is treated as an older layout needing conversion, so the user is asked first;
        /// declining throws StudyConversionCancelException before any field is read. An unknown
        /// version throws with the current stream line.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            //read in version num
            int lVersion = oStudyFile.Stream.ReadLineInt32();

            //based on version, invoke correct load method
            Action<CStudyFile> LoadMethod = null;
            bool bRequiresConversion = true;
            switch (lVersion)
            {
                case 1:
                    LoadMethod = ReadStudyFileVersion1;
                    break;
                case 2:
                    LoadMethod = ReadStudyFileCurrentVersion;
                    bRequiresConversion = false;
                    break;

                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));

            }
            if (bRequiresConversion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            if (LoadMethod != null)
                LoadMethod(oStudyFile);
        }


        /// <summary>
        /// The write order here must match ReadStudyFileCurrentVersion field for field; changing
        /// one without the other corrupts every later read from the stream.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            // write the version
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

            oStudyFile.Stream.WriteTextBlock(this.Text);

            // write the literal label
            oStudyFile.Stream.WriteLine(this.LiteralLabel);

            // The ranking is stored as its integer value, which the reader casts back to the enum.
            oStudyFile.Stream.WriteLine(((int)this.APrioriRanking).ToString());

            // write number of levels
            oStudyFile.Stream.WriteLine(m_aoLevels.Count);

            // write levels
            for (int i = 0; i < m_aoLevels.Count; i++)
            {
                m_aoLevels[i].Save(oStudyFile);
            }
        }

        /// <summary>
        /// Replaces the level list with a new one, so levels held before loading are discarded
        /// rather than merged.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Text = oStudyFile.Stream.ReadTextBlock();

            // read the literal label
            this.LiteralLabel = oStudyFile.Stream.ReadLine();

            APrioriRanking = (EAprioriRanking.Enum)oStudyFile.Stream.ReadLineInt32();

            // read number of levels
            int numLevels = oStudyFile.Stream.ReadLineInt32();

            m_aoLevels = new List<CLevel>(numLevels);

            // read levels
            for (int i = 0; i < numLevels; i++)
            {
                // Each CLevel reads its own fields from the stream, continuing where this method
                // stopped.
                m_aoLevels.Add(new CLevel());
                m_aoLevels[i].Load(oStudyFile);
            }
        }

        /// <summary>
        /// The version 1 layout has no literal label line and stores each level only as a text
        /// block, so LiteralLabel keeps its prior value and other level fields stay at their
        /// defaults.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.Text = oStudyFile.Stream.ReadTextBlock();
            APrioriRanking = (EAprioriRanking.Enum)oStudyFile.Stream.ReadLineInt32();


            // read number of levels
            int numLevels = oStudyFile.Stream.ReadLineInt32();

            m_aoLevels = new List<CLevel>(numLevels);

            // read levels
            for (int i = 0; i < numLevels; i++)
            {
                m_aoLevels.Add(new CLevel());
                m_aoLevels[i].Text = oStudyFile.Stream.ReadTextBlock();
            } 
        }


        /// <summary>
        /// The mere presence of the PS_ATTRIBUTES_AND_LEVELS_LABELS key, whatever its value,
        /// switches both the attribute line and the level list from Text to Label.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce, int lAttIndex)
        {
            List<string> alBuffer = new List<string>();
            oFile.Label2("Attribute " + lAttIndex);
            oFile.WriteLine("");

            if (!dictSettings.ContainsKey(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS))
            {
                oFile.TabbedText(Text);
            }
            else
            {
                oFile.TabbedText(Label);
            }
            oFile.WriteLine("");
            oFile.Label2("Levels");

            CStudy oStudy = (CStudy)CGlobalVariables.Singleton.EventManager.GetListener("CStudy");
            // A ranking of NONE prints no ranking note; only the two directional rankings add one.
            if (APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST)
            {
                oFile.WriteText("(Best to Worst Ranking)");
            }
            else if (APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST)
            {
                oFile.WriteText("(Worst to Best Ranking)");
            }


            for (int lLevelIndex = 0; lLevelIndex < m_aoLevels.Count; lLevelIndex++)
            {
                if (!dictSettings.ContainsKey(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS))
                {
                    alBuffer.Add(m_aoLevels[lLevelIndex].Text);
                }
                else
                {
                    alBuffer.Add(m_aoLevels[lLevelIndex].Label);
                }
            }
            // Level lines are collected first so they print as one numbered list in level order.
            oFile.NumberedList(alBuffer);
        }

        /// <summary>
        /// Text of the attribute (currently used for the IDs)
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// label for the attribute
        /// </summary>
        public string Label
        {
            // Only an empty LiteralLabel triggers the fallback to GlobalMethods.GetLabelFromText;
            // a null LiteralLabel is returned as null.
            get
            {
                if (LiteralLabel == "")
                    return GlobalMethods.GetLabelFromText(Text);
                else
                    return LiteralLabel;
            }
        }

        /// <summary>
        /// Text of the label for the attribute
        /// </summary>
        public string LiteralLabel { get; set; }


        public EAprioriRanking.Enum APrioriRanking { get; set; }

        public int LevelCount
        {
            get
            {
                return m_aoLevels.Count();
            }
        }
        /// <summary>
        /// The index is not checked here; an out-of-range value raises the list's own exception.
        /// </summary>
        public CLevel GetLevel(int lIndex)
        {
            return m_aoLevels[lIndex];
        }
        public void SetLevel(int lIndex, CLevel value)
        {
            m_aoLevels[lIndex] = value;
        }
        public void AddLevel(CLevel oLevel)
        {
            m_aoLevels.Add(oLevel);
        }

        /// <summary>
        /// Levels are copied with CLevel.Clone, so editing a level of the copy leaves the original
        /// untouched.
        /// </summary>
        public CAttribute Clone()
        {
            CAttribute retVal = new CAttribute();
            retVal.APrioriRanking = this.APrioriRanking;
            retVal.Text = this.Text;
            retVal.LiteralLabel = this.LiteralLabel;
            foreach (CLevel lvl in m_aoLevels)
            {
                retVal.AddLevel(lvl.Clone());
            }

            return retVal;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Returns the index of the first level flagged NullLevel, or -1 when none is.
        /// </summary>
        public int GetNullLevel()
        {
            for (int i = 0; i < m_aoLevels.Count; i++)
            {
                if (m_aoLevels[i].NullLevel)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool HasNullLevel()
        {
            return m_aoLevels.Any(lvl => lvl.NullLevel);
        }
        public void InsertLevel(CLevel oLevel, int lIndex)
        {
            m_aoLevels.Insert(lIndex, oLevel);
        }
        public void MoveLevelDown(int lIndex)
        {
            m_aoLevels.MoveDown(lIndex);
        }
        public void MoveLevelUp(int lIndex)
        {
            m_aoLevels.MoveUp(lIndex);
        }
        public void RemoveAllLevels()
        {
            m_aoLevels.Clear();
        }
        public void RemoveLevel(int lIndex)
        {
            m_aoLevels.RemoveAt(lIndex);
        }

        #region ISerializable

        /// <summary>
        /// Stores the same four keys the serialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            info.AddValue("m_aoLevels", m_aoLevels);
            info.AddValue("Text", Text);
            info.AddValue("LiteralLabel", LiteralLabel);
            info.AddValue("APrioriRanking", APrioriRanking);

        }
        #endregion

        /// <summary>
        /// Enumerates levels in index order straight from the backing list, so adding or removing
        /// levels during enumeration throws.
        /// </summary>
        public IEnumerator<CLevel> GetEnumerator()
        {
            return m_aoLevels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
