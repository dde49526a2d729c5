/*
 * Checks whether a set of numbers sums to Total, either exactly or within an inclusive band from
 * Total minus Under to Total plus Over, and describes the rule as text. Verify(object) uses
 * Decimal to pick the long or double overload. Each overload falls back to the exact check through
 * IsScriptOrEqual when both Under and Over are empty. The serialization constructor reads the same
 * keys that GetObjectData and its base call write.
 */
using System.Linq;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    #region C_CBC_CONSTSUMVERIFIER

    [System.Serializable]
    internal class CCbcConstSumVerifier : CConstSumVerifier
    {
        /// <summary>
        /// Amount the sum may fall below Total; when both this and Over are empty, the sum must
        /// match Total exactly.
        /// </summary>
        public string Under { get; set; }

        public string Over { get; set; }

        public CCbcConstSumVerifier()
        {
        }

        /// <summary>
        /// Each key read here must match a name written during serialization, or GetString and
        /// GetBoolean fail.
        /// </summary>
        public CCbcConstSumVerifier(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Total = info.GetString("Total");
            Decimal = info.GetBoolean("Decimal");
            Under = info.GetString("Under");
            Over = info.GetString("Over");
        }

        public override string DefinedValidString
        {
            get
            {
                StringBuilder sb = new StringBuilder(FieldType);

                if (Under.Length == 0 && Over.Length == 0)
                {
                    sb.AppendFormat(" Sum Total: {0}", UnknownOrValue(Total));
                }
                else
                {
                    double t, u, o;

                    if (GlobalMethods.IsDouble(Under, out u, false) && GlobalMethods.IsDouble(Over, out o, false) && GlobalMethods.IsDouble(Total, out t, false))
                    {
                        // With Total 100, Under 5 and Over 10, this appends "Sum Total Between:
                        // 95-110".
                        sb.AppendFormat(" Sum Total Between: {0}-{1}", t - u, t + o);
                    }
                    else
                    {
                        // Any non-numeric bound, such as a script reference, shows placeholders
                        // instead of a range.
                        sb.Append(" Sum Total Between: [%SSI Script%]-[%SSI Script%]");
                    }
                }

                if (Decimal)
                {
                    sb.Append(" Decimals Allowed");
                }

                return sb.ToString();
            }
        }

        public override bool Verify(object value)
        {
            if (Decimal)
            {
                // The caller must pass a sequence of the type Decimal selects, or the cast throws
                // InvalidCastException.
                return Verify((System.Collections.Generic.IEnumerable<double>)value);
            }
            else
            {
                return Verify((System.Collections.Generic.IEnumerable<long>)value);
            }
        }

        public override bool Verify(System.Collections.Generic.IEnumerable<long> values)
        {
            if (Under.Length == 0 && Over.Length == 0)
            {
                return IsScriptOrEqual(Total, values.Sum());
            }

            long value = values.Sum();
            long t, o, u;

            // Whole-number parsing, so a bound such as "2.5" fails here and the sum is accepted
            // below.
            if (long.TryParse(Under, out u) && long.TryParse(Over, out o) && long.TryParse(Total, out t))
            {
                // Inclusive at both ends: with Total 100, Under 5 and Over 10, sums of 95 and 110
                // pass and 111 fails.
                return (t - u <= value) && (value <= t + o);
            }

            // Bounds that do not parse accept any sum.
            return true;
        }

        public override bool Verify(System.Collections.Generic.IEnumerable<double> values)
        {
            if (Under.Length == 0 && Over.Length == 0)
            {
                return IsScriptOrEqual(Total, values.Sum());
            }

            double value = values.Sum();
            double t, o, u;

            if (GlobalMethods.IsDouble(Under, out u, false) && GlobalMethods.IsDouble(Over, out o, false) && GlobalMethods.IsDouble(Total, out t, false))
            {
                return (t - u <= value) && (value <= t + o);
            }

            return true;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Written after the base call, under the keys the constructor reads back.
            info.AddValue("Under", Under);
            info.AddValue("Over", Over);
        }
    }

    #endregion
}
