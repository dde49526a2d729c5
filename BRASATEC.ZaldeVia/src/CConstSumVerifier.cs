/*
 * Checks a constant-sum control, whose allocated values must add up to Total. Decimal picks
 * whether the values are summed as doubles or as longs, and IsScriptOrEqual compares the sum with
 * Total. The class also serializes and restores Total and Decimal, and its definition text reports
 * both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CConstSumVerifier : CFieldVerifier
    {
        /// <summary>
        /// The total calculated from the allocated values.
        /// </summary>
        public string Total { get; set; }

        /// <summary>
        /// True if fractional values are allowed.
        /// </summary>
        public bool Decimal { get; set; }

        public CConstSumVerifier()
            : base()
        {
        }

        /// <summary>
        /// Reads keys under the names GetObjectData and its base write them; GetString or
        /// GetBoolean throws if a key is absent.
        /// </summary>
        public CConstSumVerifier(SerializationInfo info, StreamingContext context)
            : base()
        {
            FieldType = info.GetString("FieldType");
            Total = info.GetString("Total");
            Decimal = info.GetBoolean("Decimal");
        }

        /// <summary>
        /// A string containing the verifier definition.
        /// </summary>
        public override string DefinedValidString
        {
            get
            {
                StringBuilder definition = new StringBuilder(FieldType);
                definition.AppendFormat("\r\nSum Total: {0}", UnknownOrValue(Total));
                if (Decimal)
                {
                    definition.Append("\r\nDecimals Allowed");
                }
                return definition.ToString();
            }
        }

        /// <summary>
        /// Verifies this control's value.
        /// </summary>
        /// <param name="value">The value of this control.</param>
        public override bool Verify(object value)
        {
            // The cast must match the element type: a List<double> given while Decimal is false
            // throws InvalidCastException.
            if (Decimal)
            {
                return Verify((IEnumerable<double>)value);
            }
            else
            {
                return Verify((IEnumerable<long>)value);
            }
        }

        public virtual Boolean Verify(IEnumerable<long> values)
        {
            // An empty sequence sums to 0, and a long overflow throws. For example, {30, 70} sums
            // to 100 and is then compared with Total.
            return IsScriptOrEqual(Total, values.Sum());
        }

        public virtual Boolean Verify(IEnumerable<double> values)
        {
            return IsScriptOrEqual(Total, values.Sum());
        }

        public override Object Clone()
        {
            // The properties are a string and a bool, so a shallow copy shares no mutable state.
            return MemberwiseClone();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("Total", Total);
            info.AddValue("Decimal", Decimal);
        }
    }
}
