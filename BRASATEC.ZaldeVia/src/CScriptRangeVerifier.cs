/*
 * Holds two verifiers whose bounds are kept as strings rather than numbers. CScriptTextVerifier
 * checks only a text's length, handing Min, Max and the length to IsScriptOrBetween.
 * CScriptRangeVerifier parses both bounds as doubles on every call and checks the value
 * inclusively; if either bound fails to parse, any value passes. Both describe their bounds as
 * text, copy shallowly, and serialize Min and Max by key alongside the base data.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CScriptTextVerifier : CFieldVerifier
    {
        /// <summary>
        /// The bounds are strings; only IsScriptOrBetween interprets them.
        /// </summary>
        public string Min { get; set; }
        public string Max { get; set; }

        #region Serializable

        public CScriptTextVerifier()
        {
        }

        public CScriptTextVerifier(SerializationInfo info, StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Max = info.GetString("Max");
            Min = info.GetString("Min");
        }

        public override string DefinedValidString
        {
            get
            {
                StringBuilder sb = new StringBuilder(FieldType);
                // The bounds are printed exactly as stored, for example "Length: 1-20".
                sb.AppendFormat("\r\nLength: {0}-{1}", Min, Max);

                return sb.ToString();
            }
        }

        #endregion

        public override bool Verify(object value)
        {
            // The value must be a non-null string, because Verify(string) reads its Length.
            return Verify((string)value);
        }

        public bool Verify(string value)
        {
            // Only the length is passed on; the text's content is not checked.
            return IsScriptOrBetween(Min, Max, value.Length);
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Max", this.Max);
            info.AddValue("Min", this.Min);
        }
    }
    [Serializable]
    public class CScriptRangeVerifier : CFieldVerifier
    {
        public string Max { get; set; }
        public string Min { get; set; }

        #region Serializable

        public CScriptRangeVerifier()
        {
        }

        public CScriptRangeVerifier(SerializationInfo info, StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Max = info.GetString("Max");
            Min = info.GetString("Min");
        }

        public override string DefinedValidString
        {
            get
            {
                StringBuilder sb = new StringBuilder(FieldType);
                // Unlike in CScriptTextVerifier, the bounds pass through UnknownOrValue before
                // they are printed.
                sb.AppendFormat("\r\nValue Range: {0}-{1}", UnknownOrValue(Min), UnknownOrValue(Max));
                return sb.ToString();
            }
        }

        #endregion

        public override bool Verify(object value)
        {
            // A boxed double is needed; a boxed int or decimal makes this unboxing cast throw
            // InvalidCastException.
            return Verify((double)value);
        }

        public virtual bool Verify(double value)
        {
            double dMin, dMax;
            // If GlobalMethods.IsDouble reports false for either bound, the range check is skipped
            // and every value passes.
            if (!GlobalMethods.IsDouble(Min, out dMin, false))
                return true;
            if (!GlobalMethods.IsDouble(Max, out dMax, false))
                return true;

            // The range is inclusive: with Min "1" and Max "5", the value 5 passes and 5.1 fails.
            if (dMin > value)
                return false;
            if (dMax < value)
                return false;
            return true;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The key names must match those the deserialization constructor reads; the order in which
        /// they are added does not matter.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Max", this.Max);
            info.AddValue("Min", this.Min);
        }
    }
}
