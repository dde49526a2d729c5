/*
 * Validates free text by line breaks and length. Verify rejects CR or LF unless MultiLine is set,
 * then requires Min <= length <= Max. DefinedValidString describes those rules, and the
 * serialization constructor and GetObjectData store Min, Max and MultiLine under matching keys.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CTextVerifier : CFieldVerifier
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public bool MultiLine { get; set; }

        #region Serializable 

        public CTextVerifier()
        {
        }

        public CTextVerifier(SerializationInfo info, StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Min = info.GetInt32("Min");
            Max = info.GetInt32("Max");
            MultiLine = info.GetBoolean("MultiLine");
        }

        public override string DefinedValidString
        {
            get
            {
                // For "Text" with MultiLine on and a range of 0-255, this yields
                // "Text\r\nMulti-Line\r\nLength: 0-255".
                StringBuilder sb = new StringBuilder(FieldType);
                if (MultiLine)
                {
                    sb.Append("\r\nMulti-Line");
                }
                sb.AppendFormat("\r\nLength: {0}-{1}", Min, Max);

                return sb.ToString();
            }
        }

        #endregion

        public override bool Verify(object value)
        {
            // The value must be a non-null string for the checks in Verify(string).
            return Verify((string)value);
        }

        public bool Verify(string value)
        {
            // With Min 2, Max 5 and MultiLine off, "abc" passes, "a" fails on length, and "ab\ncd"
            // fails on the line break before its length is checked.
            if (!MultiLine)
            {
                if (value.IndexOfAny(new char[] { '\r', '\n' }) != -1) { return false; }
            }
            if (value.Length < Min) { return false; }
            if (value.Length > Max) { return false; }
            return true;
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
            info.AddValue("MultiLine", this.MultiLine);
        }
    }
}
