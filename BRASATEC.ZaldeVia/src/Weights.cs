/*
 * Holds weighting settings, each with a name, a comment, a weight variable, a numeric flag and a
 * map from int values to double weights, plus a list type that deep-copies them. A CWeightSettings
 * moves through four paths: .NET serialization via GetObjectData and the SerializationInfo
 * constructor, clipboard XML via GetElement and SetElement, a line-based study file via Save and
 * Load, and Clone. Each read path fills properties in the order its write path emits them. Both
 * XML readers act only when the element name and version attribute match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CWeights : List<CWeightSettings>, ICloneable<CWeights>
    {
        #region Public Methods

        /// <summary>
        /// Each element is cloned through CWeightSettings.Clone, so the new list shares no settings
        /// object or weight dictionary with this one.
        /// </summary>
        public CWeights Clone()
        {
            CWeights clone = new CWeights();
            clone.AddRange(this.Select(ws => ws.Clone()));
            return clone;
        }

        #endregion

        #region ICloneable Implementation

        /// <summary>
        /// The non-generic interface member returns the same deep copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }

    [Serializable]
    public class CWeightSettings : DataClipboardModel<CWeightSettings>
    {
        #region ISerializable Constructor

        /// <summary>
        /// Reads the entries written by GetObjectData, count first, then indexed names: for
        /// example, WeightsCount 2 reads Weight0Key, Weight0Value, Weight1Key and Weight1Value.
        /// </summary>
        public CWeightSettings(SerializationInfo info, StreamingContext context)
        {
            this.Name = info.GetString("Name");
            this.Comment = info.GetString("Comment");
            this.WeightVar = info.GetString("WeightVar");
            this.WeightAsNumeric = info.GetBoolean("WeightAsNumeric");

            int weightsCount = info.GetInt32("WeightsCount");

            this.Weights = new Dictionary<int, double>();

            for (int i = 0; i < weightsCount; ++i)
            {
                int key = info.GetInt32("Weight"+i+"Key");
                double val = info.GetDouble("Weight"+i+"Value");
                this.Weights.Add(key, val);
            }
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public string WeightVar
        {
            get;
            set;
        }

        public bool WeightAsNumeric
        {
            get;
            set;
        }

        public Dictionary<int, double> Weights
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Starts with numeric weighting and an empty map; the XML and study-file readers add into
        /// this map rather than replacing it.
        /// </summary>
        public CWeightSettings()
        {
            this.WeightAsNumeric = true;
            this.Weights = new Dictionary<int, double>();
        }

        #region DataClipboard Object Methods and Properties

        /// <summary>
        /// CurrentVersion heads the study-file format checked in Load; the two string versions gate
        /// the clipboard XML separately.
        /// </summary>
        private const int CurrentVersion = 1;

        private const string m_strClipboardXmlCurrentVersion = "1";

        public const string ClipboardXmlElementName = "weightSettings";

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// The weight map is written as a nested weights element carrying its own version
        /// attribute.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                new XElement("name", this.Name),
                new XElement("comment", this.Comment),
                new XElement("weightVar", this.WeightVar),
                new XElement("weightAsNumeric", this.WeightAsNumeric),
                GetWeightsElement());
        }

        public override void SetElement(XElement xml)
        {
            // A wrong name or version leaves the object unchanged with no error; a missing version
            // attribute throws on null access, and so does a missing weightAsNumeric element,
            // because the bool conversion needs an element.
            if ((xml.Name == ClipboardXmlElementName)
                && (xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion))
            {
                this.Name = xml.Element("name").Text();
                this.Comment = xml.Element("comment").Text();
                this.WeightVar = xml.Element("weightVar").Text();
                this.WeightAsNumeric = (bool)xml.Element("weightAsNumeric");

                // Weights are added to the current map, so reading into an object that already
                // holds one of the keys throws from Dictionary.Add.
                this.SetWeightsElement(xml.Element(ClipboardXmlWeightsElementName));
            }
        }

        private const string m_strClipboardXmlWeightsCurrentVersion = "1";

        public const string ClipboardXmlWeightsElementName = "weights";

        private XElement GetWeightsElement()
        {
            XElement element = new XElement(ClipboardXmlWeightsElementName,
                new XAttribute("version", m_strClipboardXmlWeightsCurrentVersion));

            // Pairs come out in the dictionary's enumeration order; SetWeightsElement reads them
            // back by element name, not by position.
            foreach (KeyValuePair<int, double> kvp in this.Weights) {
                XElement pair = new XElement("valueWeightPair", 
                    new XElement("value", kvp.Key),
                    new XElement("weight", kvp.Value.ToFloatingPointString(15)));
                element.Add(pair);
            }

            return element;
        }

        public void SetWeightsElement(XElement xml)
        {
            if ((xml.Name == ClipboardXmlWeightsElementName)
                && (xml.Attribute("version").Value == m_strClipboardXmlWeightsCurrentVersion))
            {
                // Nodes not named valueWeightPair are skipped; values go through int.Parse, so
                // malformed value text throws a FormatException.
                foreach (XElement pair in xml.Nodes())
                {
                    if (pair.Name == "valueWeightPair")
                    {
                        this.Weights.Add(
                            int.Parse(pair.Element("value").Value),
                            GlobalMethods.StringToDouble(pair.Element("weight").Value, false)
                            );
                    }   
                }
            }
        }

        #endregion

        #region Object Methods

        public override void Load(CStudyFile oStudyFile)
        {
            // The first line is a format version; only 1 is accepted, and anything else throws
            // with the current stream line in the message.
            int iStudyFileVerionNumber = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loader;
            bool needsConversion = true;

            if (iStudyFileVerionNumber == 1)
            {
                loader = ReadStudyFileCurrentVersion;
                needsConversion = false;
            }
            else
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (needsConversion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // The loader reads the remaining lines in the same order that Save writes them.
            loader(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // Line order is the format: version, name, comment, weight variable, flag, count, then
            // one key line and one value line per weight, so two weights make 10 lines.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(this.Name);
            oStudyFile.Stream.WriteLine(this.Comment);
            oStudyFile.Stream.WriteLine(this.WeightVar);
            oStudyFile.Stream.WriteLine(this.WeightAsNumeric);
            oStudyFile.Stream.WriteLine(this.Weights.Count);

            foreach (KeyValuePair<int, double> kvp in this.Weights)
            {
                oStudyFile.Stream.WriteLine(kvp.Key);
                // The weight goes through the plain WriteLine overload here, not through
                // ToFloatingPointString as in the clipboard XML.
                oStudyFile.Stream.WriteLine(kvp.Value);
            }
        }

        #endregion

        /// <summary>
        /// Entries are numbered by enumeration position because SerializationInfo holds flat named
        /// values; the constructor above rebuilds the map from WeightsCount and these names.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.Name);
            info.AddValue("Comment", this.Comment);
            info.AddValue("WeightVar", this.WeightVar);
            info.AddValue("WeightAsNumeric", this.WeightAsNumeric);
            info.AddValue("WeightsCount", this.Weights.Count);

            int i = 0;
            foreach (KeyValuePair<int, double> kvp in this.Weights)
            {
                info.AddValue("Weight" + i + "Key", kvp.Key);
                info.AddValue("Weight" + i + "Value", kvp.Value);
                ++i;
            }
        }

        #region Private Methods

        /// <summary>
        /// Reads into the existing Weights map, so it relies on the empty map set by the
        /// constructor; a key repeated in the file throws from Dictionary.Add.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Name = oStudyFile.Stream.ReadLine();
            this.Comment = oStudyFile.Stream.ReadLine();
            this.WeightVar = oStudyFile.Stream.ReadLine();
            this.WeightAsNumeric = oStudyFile.Stream.ReadLineBoolean();

            int weightCount = oStudyFile.Stream.ReadLineInt32();

            for (int i = 0; i < weightCount; ++i)
            {
                int key = oStudyFile.Stream.ReadLineInt32();
                double val = oStudyFile.Stream.ReadLineDouble();
                this.Weights.Add(key, val);
            }
        }

        #endregion

        #region ICloneable Implementation

        /// <summary>
        /// The weight map is copied entry by entry into a new dictionary sized to the count, so
        /// edits to the clone's weights leave the source untouched.
        /// </summary>
        public override CWeightSettings Clone()
        {
            CWeightSettings weightsClone = new CWeightSettings
            {
                Name = this.Name,
                Comment = this.Comment,
                WeightVar = this.WeightVar,
                WeightAsNumeric = this.WeightAsNumeric,
                Weights = new Dictionary<int, double>(this.Weights.Count)
            };

            foreach (var weight in this.Weights)
            {
                weightsClone.Weights.Add(weight.Key, weight.Value);
            }

            return weightsClone;
        }

        #endregion
    }
}
