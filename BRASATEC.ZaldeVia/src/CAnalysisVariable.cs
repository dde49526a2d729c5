/*
 * Declares the abstract base for an analysis variable: a name, a data type, a list of named
 * category values and a bag of extra properties. Each derived class must supply the members for
 * serialization, value labels, export symbols, clipboard XML, cloning and equality.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    public abstract class CAnalysisVariable : IDataOwner, ISerializable, IClipboardXml, ICloneable<CAnalysisVariable>, ICloneable, IEquatable<CAnalysisVariable>
    {
        #region IDataOwner

        public string Name { get; set; }
        public System.Type DataType { get; set; }
        /// <summary>
        /// Categories and ExtendedProperties have protected setters, so only derived classes can
        /// replace the collections, while other code can change their contents.
        /// </summary>
        public List<KeyValuePair<string, ValueType>> Categories { get; protected set; }
        public Dictionary<string, object> ExtendedProperties { get; protected set; }

        #endregion

        #region ISerializable

        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

        #endregion

        public abstract EDataCategory.Enum Category { get; }
        public abstract List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName);
        public abstract CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap);

        #region IClipboardXml Members

        public abstract string ElementName { get; }
        public abstract XElement GetElement();
        public abstract void SetElement(XElement xml);

        #endregion

        #region ICloneable<CAnalysisVariable> Members

        public abstract CAnalysisVariable Clone();

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The untyped ICloneable.Clone forwards to the typed abstract Clone, so each derived class
        /// writes its cloning once.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<CAnalysisVariable> Members

        public abstract bool Equals(CAnalysisVariable other);

        #endregion
    }
}
