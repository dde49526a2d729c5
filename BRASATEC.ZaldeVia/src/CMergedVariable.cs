/*
 * Describes a merged analysis variable by its name, data type, continuous or categorical kind,
 * ordered category label/value pairs and extended properties. It supports cloning, equality,
 * export and two ways of saving. GetObjectData and the serialization constructor write and read
 * the same keys, with the type stored as its full name and the kind as an int. GetElement and
 * SetElement carry the same state through a versioned XML element for the clipboard. The export
 * type follows DataType's name, and value labels are added only for categorical variables.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace BRASATEC.ZaldeVia {
    [Serializable()]
    public class CMergedVariable : CAnalysisVariable, IEquatable<CMergedVariable>, ICloneable<CMergedVariable>, ICloneable {
        /// <summary>
        /// Version written by GetElement; SetElement ignores any element whose version attribute
        /// differs.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        /// <summary>
        /// SetElement requires this element name, and ElementName returns it.
        /// </summary>
        public const string ClipboardXmlElementName = "mergedvariable";

        #region Deserialization Constructor
                
        /// <summary>
        /// Initializes a new instance of the CMergedVariable class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        public CMergedVariable(SerializationInfo info, StreamingContext context) {
            // Keys must match those GetObjectData writes. DataType is rebuilt from the stored full
            // type name, and VariableType from its int value.
            Name = info.GetString("Name");
            DataType = Type.GetType(info.GetString("Type"));
            VariableType = (EMergedVariableType.Enum)info.GetInt32("VariableType");
            Categories = (List<KeyValuePair<string, ValueType>>)info.GetValue("Categories", typeof(List<KeyValuePair<string, ValueType>>));
            ExtendedProperties = (Dictionary<string, object>)info.GetValue("ExtendedProperties", typeof(Dictionary<string, object>));
        }
        #endregion

        #region Fields

        #endregion

        #region Properties
        /// <summary>
        /// Only CATEGORICAL makes GetValueLabels and GetExportSymbol produce value labels.
        /// </summary>
        public EMergedVariableType.Enum VariableType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the CMergedVariable class.
        /// </summary>
        public CMergedVariable() {
            // Name and both collections start non-null because GetHashCode hashes Name, Equals
            // reads Categories.Count and SetElement clears both collections.
            Name = "";
            DataType = typeof(Double);
            VariableType = EMergedVariableType.Enum.CONTINUOUS;
            Categories = new List<KeyValuePair<string, ValueType>>();
            ExtendedProperties = new Dictionary<string, object>();
        }

        private void ObjectInvariant() {
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current object.</param>
        /// <returns>true if the specified Object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj) {
            // The as-cast turns null, or any object that is not a CMergedVariable, into false
            // before the typed comparison runs.
            CMergedVariable objVar = obj as CMergedVariable;
            if (objVar == null) { return false; }
            return Equals(objVar);
        }

        /// <summary>
        /// Determines whether the specified CMergedVariable is equal to the current CMergedVariable.
        /// </summary>
        /// <param name="obj">The CMergedVariable to compare with the current CMergedVariable.</param>
        /// <returns>true if the specified CMergedVariable is equal to the current
        /// CMergedVariable; otherwise, false.</returns>
        public bool Equals(CMergedVariable obj) {
            // Categories are compared by position, so the same pairs in another order are unequal.
            // ExtendedProperties are not compared.
            if (obj == null) { return false; }
            if (obj.Name != Name) { return false; }
            if (obj.DataType != DataType) { return false; }
            if (obj.VariableType != VariableType) { return false; }
            if (obj.Categories.Count != Categories.Count) { return false; }
            // Convert.ToInt64 rounds doubles to the nearest whole number, with ties going to the
            // even number. So long 1 matches double 1.0 and also 1.4, and 2.5 matches 2.
            if (Categories.Where((t, i) => t.Key != obj.Categories[i].Key
                || Convert.ToInt64(t.Value) != Convert.ToInt64(obj.Categories[i].Value)).Any()) { return false; }

            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode() {
            // unchecked lets the products wrap on overflow instead of throwing, even when overflow
            // checking is enabled for the build.
            unchecked {
                // The factors are multiplied, so a single zero hash makes the whole result zero.
                // The list hash is built from the category labels in order.
                return 71 * Name.GetHashCode() * DataType.GetHashCode()
                    * VariableType.GetHashCode() * Categories.Aggregate(17, (h, c) => h * 31 + (c.Key ?? "").GetHashCode());
            }
        }

        /// <summary>
        /// Delegates to the virtual Clone, so both clone paths give the same copy.
        /// </summary>
        CMergedVariable ICloneable<CMergedVariable>.Clone() {
            return (CMergedVariable)Clone();
        }

        /// <summary>
        /// The list and dictionary are new instances, so adding or removing entries on the copy
        /// leaves this variable unchanged. Reference-type property values are shared between the
        /// two.
        /// </summary>
        public override CAnalysisVariable Clone() {
            return new CMergedVariable() {
                DataType = this.DataType,
                Name = this.Name,
                VariableType = this.VariableType,
                Categories = new List<KeyValuePair<string, ValueType>>(this.Categories),
                ExtendedProperties = new Dictionary<string, object>(this.ExtendedProperties)
            };
        }

        /// <summary>
        /// The cast to object sends the call to the Equals(object) override rather than back into
        /// this method. Any variable that is not merged therefore compares unequal.
        /// </summary>
        public override bool Equals(CAnalysisVariable other) {
            return Equals((object)other);
        }

        public override EDataCategory.Enum Category {
            get { return EDataCategory.Enum.MERGED_VARIABLE; }
        }


        /// <summary>
        /// Gives one label per category in list order, duplicates included. Continuous variables
        /// get null rather than an empty list.
        /// </summary>
        public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName) {
            if (VariableType == EMergedVariableType.Enum.CATEGORICAL) {
                return Categories.Select(p => new CExportSymbol.SValueLabel() { Label = p.Key, Value = p.Value }).ToList();
            } else { return null; }
        }

        public override CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap) {
            CExportSymbol oSymbol = new CExportSymbol() { Name = strSymbolName };
            // Type names are lowercased, so typeof(Double) gives "double" and typeof(Int64) gives
            // "int64". Any unmatched type, such as DateTime, leaves ExportType and Width as
            // CExportSymbol's constructor set them.
            switch (DataType.Name.ToLower()) {
                case "int64": 
                case "int32": 
                case "int":
                case "boolean":
                    oSymbol.ExportType = EExportType.Enum.NUMERIC;
                    if (oExportType.FixedWidths) { oSymbol.Width = 9; }
                    break;
                // For example, a Double variable exported with fixed widths becomes numeric with
                // 15 decimal places and width 25.
                case "double":
                    oSymbol.ExportType = EExportType.Enum.NUMERIC;
                    oSymbol.NumDecimalPlaces = 15;
                    if (oExportType.FixedWidths) { oSymbol.Width = 25; }
                    break;
                case "string":
                    oSymbol.ExportType = EExportType.Enum.STRING;
                    if (oExportType.FixedWidths) { oSymbol.Width = 999; }
                    break;
            }
            // The symbol name doubles as its single data tag.
            oSymbol.DataTags.Add(strSymbolName);
            if (VariableType == EMergedVariableType.Enum.CATEGORICAL) {
                oSymbol.ValueLabels = GetValueLabels(strSymbolName);
            }
            return oSymbol;
        }

        /// <summary>
        /// Key names must stay in step with the deserialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Name", Name);
            info.AddValue("Type", DataType.FullName);
            info.AddValue("VariableType", (int)VariableType);
            info.AddValue("Categories", Categories);
            info.AddValue("ExtendedProperties", ExtendedProperties);
        }

        #region IClipboardXmlObject Members

        public override string ElementName {
            get { return ClipboardXmlElementName; }
        }

        public override XElement GetElement() {
            // Writes one pair per extended property and one category per list entry, in list
            // order. Values become their XML text, so long 3 is written as "3".
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", this.Name),
                new XElement("datatype", this.DataType.FullName),
                new XElement("variabletype", (int)this.VariableType),
                new XElement("extendedproperties",
                    ExtendedProperties.Select(kvp => 
                        new XElement("pair", new XElement("key", kvp.Key), new XElement("value", kvp.Value)))
                ),
                new XElement("categories",
                    Categories.Select(pair =>
                        new XElement("category",
                            new XElement("label", pair.Key),
                            new XElement("value", pair.Value)
                        )
                    )
                )
            );
        }

        public override void SetElement(XElement xml) {
            // An element with another name or version leaves the variable unchanged, without
            // error.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion) {
                this.Name = XElementHelper.Text(xml.Element("name"));
                this.DataType = Type.GetType((string)xml.Element("datatype"));
                this.VariableType = (EMergedVariableType.Enum)(int)xml.Element("variabletype");
                // Clearing first means the XML replaces the current contents. A key repeated in
                // the XML makes Dictionary.Add throw.
                this.ExtendedProperties.Clear();
                foreach (var property in xml.Elements("extendedproperties").Elements("pair")) {
                    // The stored value is the element text, so a round trip gives back a string
                    // rather than the original object type.
                    object value = XElementHelper.Text(property.Element("value"));
                    this.ExtendedProperties.Add(XElementHelper.Text(property.Element("key")), value);
                }
                this.Categories.Clear();
                foreach (var cat in xml.Elements("categories").Elements("category")) {
                    string label = XElementHelper.Text(cat.Element("label"));
                    string catValue = XElementHelper.Text(cat.Element("value"));
                    long longValue;
                    // A whole-number text such as "3" is stored as long 3. Text such as "2.5"
                    // fails long.TryParse and goes through StringToDouble.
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
