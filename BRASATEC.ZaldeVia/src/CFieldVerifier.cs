/*
 * Abstract base for field verifiers. Subclasses implement Verify and DefinedValidString, which
 * ToString returns, and Clone, which Twin wraps with a typed cast. The protected helpers pass any
 * check whose expected text does not parse as a number.
 */
using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    #region CFieldVerifier Definition

    [Serializable]
    public abstract class CFieldVerifier : IFieldVerifier, ICloneable, ISerializable
    {
        public string FieldType { get; set; }

        protected CFieldVerifier()
        {
        }

        public abstract string DefinedValidString{ get; }

        public abstract bool Verify(object value);

        public override string ToString()
        {
            return DefinedValidString;
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the clone is not a T.
        /// </summary>
        public static T Twin<T>(CFieldVerifier v) where T : CFieldVerifier
        {
            return (T) v.Clone();
        }

        public abstract object Clone();

        /// <summary>
        /// Text that does not parse as a long counts as a match; otherwise the values must be
        /// exactly equal.
        /// </summary>
        protected bool IsScriptOrEqual(string strExpectedValue, long lActualValue)
        {
            long lExpectedValue;
            if (!long.TryParse(strExpectedValue, out lExpectedValue))
                return true;
            return  (lExpectedValue ==  lActualValue);
        }
        
        protected bool IsScriptOrEqual(string strExpectedValue, double dActualValue)
        {
            double dExpectedValue;
            if (!GlobalMethods.IsDouble(strExpectedValue, out dExpectedValue, false))
                return true;
            return (dExpectedValue == dActualValue);
        }

        /// <summary>
        /// Passes when either bound fails to parse; otherwise the bounds are inclusive, e.g. "1"
        /// and "10" accept 10 but reject 11.
        /// </summary>
        protected bool IsScriptOrBetween(string strLowExpectedValue, string strHighExpectedValue, long lActualValue)
        {
            long lExpectedLowValue, lExpectedHighValue;

            return   (!long.TryParse(strLowExpectedValue, out lExpectedLowValue) 
                    || !long.TryParse(strHighExpectedValue, out lExpectedHighValue))
                    || (lExpectedLowValue <= lActualValue && lActualValue <= lExpectedHighValue);
        }

        /// <summary>
        /// Numeric text is returned unchanged; anything else is replaced by a fixed placeholder
        /// string.
        /// </summary>
        protected string UnknownOrValue(string strValue)
        {
            return GlobalMethods.IsDouble(strValue,false) ? strValue : "[%SSI Script%]";
        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FieldType", this.FieldType);
        }

        #endregion
    }

    #endregion



}
