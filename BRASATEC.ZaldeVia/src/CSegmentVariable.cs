/*
 * Describes a segment variable by its name, data type, weight flag, ordered category label/value
 * pairs and extended properties. It supports cloning, equality, export and two ways of saving.
 * GetObjectData and the serialization constructor share one set of keys, with the type stored as
 * its full name. GetElement and SetElement carry the same state through a versioned XML element.
 * Categories read back from XML become long where the text parses as a whole number. The export
 * type follows the first category value, and value labels are grouped by numeric value in
 * ascending order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia {
    [Serializable()]
    public class CSegmentVariable : CAnalysisVariable, IEquatable<CSegmentVariable>, ICloneable<CSegmentVariable>, ICloneable {
        /// <summary>
        /// Version written by GetElement; SetElement ignores elements carrying any other version.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "segmentvariable";

        #region Deserialization Constructor

        /// <summary>
        /// Initializes a new instance of the CSegmentVariable class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        public CSegmentVariable(SerializationInfo info, StreamingContext context) {
            // SerializationInfo looks values up by name, so read order doesn't matter, but each
            // key must exactly match GetObjectData. Here the type key is "DataType".
            Categories = (List<KeyValuePair<string, ValueType>>)info.GetValue("Categories", typeof(List<KeyValuePair<string, ValueType>>));
            IsWeight = info.GetBoolean("IsWeight");
            DataType = (Type)Type.GetType(info.GetString("DataType"));
            Name = info.GetString("Name");
            ExtendedProperties = (Dictionary<string, object>)info.GetValue("ExtendedProperties", typeof(Dictionary<string, object>));
        }
        #endregion

        #region Fields

        #endregion

        #region Properties
        /// <summary>
        /// Takes part in equality, hashing, cloning and both save formats.
        /// </summary>
        public bool IsWeight { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the CSegmentVariable class.
        /// </summary>
        public CSegmentVariable() {
            // IsWeight keeps its default of false. The collections start empty but non-null so
            // that SetElement can clear them and Equals can read Count.
            Name = "";
            DataType = typeof(double);
            Categories = new List<KeyValuePair<string, ValueType>>();
            ExtendedProperties = new Dictionary<string, object>();
        }

        private void ObjectInvariant() {
        }

        /// <summary>
        /// The list and dictionary are new instances. Category pairs are copied, and property
        /// values are shared by reference.
        /// </summary>
        public override CAnalysisVariable Clone() {
            return new CSegmentVariable() {
                Categories = new List<KeyValuePair<string, ValueType>>(this.Categories),
                IsWeight = this.IsWeight,
                DataType = this.DataType,
                Name = this.Name,
                ExtendedProperties= new Dictionary<string, object>(this.ExtendedProperties)
            };
        }

        CSegmentVariable ICloneable<CSegmentVariable>.Clone() {
            return (CSegmentVariable)Clone();
        }

        /// <summary>
        /// Determines whether the specified CSegmentVariable is equal to the current CSegmentVariable.
        /// </summary>
        /// <param name="oVar">The CSegmentVariable to compare with the current CSegmentVariable.</param>
        /// <returns>true if the specified CSegmentVariable is equal to the current
        /// CSegmentVariable; otherwise, false.</returns>
        public bool Equals(CSegmentVariable oVar) {
            // Extended properties are not part of equality.
            if (oVar == null || !(Name == oVar.Name && IsWeight == oVar.IsWeight && DataType == oVar.DataType
            && Categories.Count == oVar.Categories.Count)) { return false; }
            // Categories must match by position. Values compare as doubles, so long 2 equals
            // double 2.0.
            for (int i = 0; i < Categories.Count; i++) {
                if (Categories[i].Key != oVar.Categories[i].Key) { return false; }
                if (Convert.ToDouble(Categories[i].Value) != Convert.ToDouble(oVar.Categories[i].Value)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current object.</param>
        /// <returns>true if the specified Object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj) {
            // null, or any object that is not a CSegmentVariable, yields false.
            CSegmentVariable objVar = obj as CSegmentVariable;
            if (objVar == null) { return false; }
            return Equals(objVar);
        }

        public override bool Equals(CAnalysisVariable other) {
            // The cast to object reaches the Equals(object) override instead of recursing here.
            return Equals((object)other);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode() {
            // unchecked lets the sum wrap on overflow. Categories contribute only their count, so
            // variables with different labels can share a hash.
            unchecked {
                // Only members that Equals compares are combined, so equal variables hash alike.
                return ((67 * 31 + Name.GetHashCode()) * 31 + IsWeight.GetHashCode()) * 31
                    + DataType.GetHashCode() * 31 + Categories.Count;
            }
        }

        public override EDataCategory.Enum Category {
            get { return EDataCategory.Enum.SEGMENT_VARIABLE; }
        }

        public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName) {
            //oValueLabels must not contain dupicate labels or integer values       
            var oValues = new SortedDictionary<ValueType, CExportSymbol.SValueLabel>(
                Comparer<ValueType>.Create((a, b) => Convert.ToDouble(a).CompareTo(Convert.ToDouble(b))));
            foreach (KeyValuePair<string, ValueType> oKVP in Categories) {
                // The first category for a value creates its entry. A later category with the same
                // value takes the branch that appends its label after "; " instead of adding a
                // second entry. For example, A=1, B=2, C=1 gives entries for 1 and 2 only.
                if (oValues.ContainsKey(oKVP.Value)) {
                    CExportSymbol.SValueLabel oLV = oValues[oKVP.Value];
                    oLV.Label += "; " + oKVP.Key;
                } else {
                    oValues[oKVP.Value] = new CExportSymbol.SValueLabel() { Label = oKVP.Key, Value = oKVP.Value };
                }
            }
            return oValues.Values.ToList();
        }

        public override CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap) {
            CExportSymbol oSymbol = new CExportSymbol() { Name = strSymbolName };
            // The export type comes from the runtime type of the first category value, or from
            // DataType when there are no categories.
            switch ((Categories.Count > 0 ? Categories.First().Value.GetType() : DataType).Name.ToLower()) {
                // Int64 gives a numeric symbol with width 9 when widths are fixed. Double gives 15
                // decimal places and width 16. Any other type leaves ExportType untouched.
                case "int64":
                    oSymbol.ExportType = EExportType.Enum.NUMERIC;
                    if (oExportType.FixedWidths) { oSymbol.Width = 9; }
                    break;
                case "double":
                    oSymbol.ExportType = EExportType.Enum.NUMERIC;
                    oSymbol.NumDecimalPlaces = 15;
                    if (oExportType.FixedWidths) { oSymbol.Width = 16; }
                    break;
            }
            // No value labels are attached here, whatever the categories hold.
            oSymbol.DataTags.Add(strSymbolName);
            return oSymbol;
        }

        /// <summary>
        /// Key names must stay in step with the deserialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Categories", Categories);
            info.AddValue("IsWeight", IsWeight);
            info.AddValue("DataType", DataType.FullName);
            info.AddValue("Name", Name);
            info.AddValue("ExtendedProperties", ExtendedProperties);
        }

        #region IClipboardXmlObject Members

        public override string ElementName {
            get { return ClipboardXmlElementName; }
        }

        public override XElement GetElement() {
            // Category labels go under a "name" element, which SetElement reads back. IsWeight is
            // written as "true" or "false" text.
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", this.Name),
                new XElement("isweight", this.IsWeight),
                new XElement("datatype", this.DataType.FullName),
                new XElement("extendedproperties",
                    ExtendedProperties.Select(kvp =>
                        new XElement("pair", new XElement("key", kvp.Key), new XElement("value", kvp.Value)))
                ),
                new XElement("categories",
                    Categories.Select(kvp =>
                        new XElement("category",
                            new XElement("name", kvp.Key),
                            new XElement("value", kvp.Value)
                        )
                    )
                )
            );
        }

        public override void SetElement(XElement xml) {
            // Anything other than a version-1 segmentvariable element is ignored.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion) {
                this.Name = XElementHelper.Text(xml.Element("name")) ?? "";
                // The explicit XElement-to-bool cast parses the "true"/"false" text that
                // GetElement writes.
                this.IsWeight = (bool)xml.Element("isweight");
                this.DataType = (Type)Type.GetType((string)xml.Element("datatype"));

                // Clearing first makes the XML replace the current contents. Property values come
                // back as strings, whatever their original type.
                this.ExtendedProperties.Clear();
                foreach (var property in xml.Elements("extendedproperties").Elements("pair")) {
                    this.ExtendedProperties.Add(XElementHelper.Text(property.Element("key")), XElementHelper.Text(property.Element("value")));
                }
                this.Categories.Clear();
                foreach (var cat in xml.Elements("categories").Elements("category")) {
                    string label = XElementHelper.Text(cat.Element("name"));
                    string catValue = XElementHelper.Text(cat.Element("value"));
                    long longValue;
                    // For example, "-4" becomes long -4, while "0.5" fails long.TryParse and goes
                    // through StringToDouble.
                    ValueType value = long.TryParse(catValue, out longValue)
                        ? longValue
                        : GlobalMethods.StringToDouble(catValue, false);
                    this.Categories.Add(new KeyValuePair<string, ValueType>(label, value));
                }
            }

        }

        #endregion // IClipboardXmlObject
       
        #endregion
    }
}
