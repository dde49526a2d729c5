/*
 * Checks that a comparable value lies in an inclusive Min–Max range, describes that range as text,
 * and clones or serializes the bounds. CRankVerifier fixes the type to long, can add rank bounds
 * to the description, and accepts any string without a range check.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CRangeVerifier<T> : CFieldVerifier where T : IComparable
    {
        public virtual T Min { get; set; }
        public virtual T Max { get; set; }

        #region Serializable 

        public CRangeVerifier()
        {
        }

        /// <summary>
        /// The keys read here must match those written by GetObjectData, and each bound is cast
        /// back to T.
        /// </summary>
        public CRangeVerifier(SerializationInfo info, StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Min = (T)info.GetValue("Min", typeof(T));
            Max = (T)info.GetValue("Max", typeof(T));
        }

        /// <summary>
        /// With FieldType "Number", Min 1 and Max 10, this yields "Number\r\nValue Range: 1-10".
        /// </summary>
        public override string DefinedValidString
        {
            get
            {
                StringBuilder sb = new StringBuilder(FieldType);
                sb.AppendFormat("\r\nValue Range: {0}-{1}", Min, Max);

                return sb.ToString();
            }
        }

        #endregion

        /// <summary>
        /// The boxed value must be exactly T. For T = long, a boxed int makes this cast throw
        /// InvalidCastException.
        /// </summary>
        public override bool Verify(object value)
        {
            return Verify((T)value);
        }

        /// <summary>
        /// Both ends are inclusive: with Min 1 and Max 10, the values 1 and 10 pass, while 0 and 11
        /// fail.
        /// </summary>
        public bool Verify(T value)
        {
            if(Min.CompareTo(value) > 0)
                return false;
            if (Max.CompareTo(value) < 0)
                return false;
            return true;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so a reference-type bound is shared with the
        /// original.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Min", this.Min);
            info.AddValue("Max", this.Max);
        }
    }
    public class CRankVerifier : CRangeVerifier<long>
    {
        public bool RankAll { get; set; }
        public string MinRank { get; set; }
        public string MaxRank { get; set; }

        public override string DefinedValidString
        {
            get
            {
                string s = base.DefinedValidString;
                // When RankAll is set, the rank bounds are left out of the description.
                if (!this.RankAll)
                {
                    s += string.Format("\r\nMin Rank: {0}\r\nMax Rank: {1}", this.UnknownOrValue(this.MinRank), this.UnknownOrValue(this.MaxRank));
                }
                return s;
            }
        }

        public override bool Verify(object value)
        {
            // Any string passes without a range check; every other value goes through the long
            // range test and must be a boxed long.
            if (value is string) return true;
            else return base.Verify(value);
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
