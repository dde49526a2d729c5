/*
 * Accepts a value when it is at least Min, for any comparable type T, and describes that lower
 * bound as text. Min is saved after the base class data and read back by the serialization
 * constructor together with FieldType.
 */
using System;
using System.Linq;
using System.Text;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CLowerBoundVerifier<T> : CFieldVerifier where T : IComparable
    {
        public T Min { get; set; }

        public CLowerBoundVerifier() : base() { }
        public CLowerBoundVerifier(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            Min = (T)info.GetValue("Min",typeof(T));
        }

        public override string DefinedValidString
        {
            get
            {
                StringBuilder oSB = new StringBuilder(FieldType);
                oSB.AppendFormat("\r\nValue Range: >={0}", Min);

                return oSB.ToString();
            }
        }

        public override bool Verify(object value)
        {
            // CompareTo returns 0 or less when value is equal or larger, e.g. Min 10 accepts 10
            // and 15 and rejects 9; value must be comparable with T.
            return Min.CompareTo(value) <= 0;
        }

        public override object Clone()
        {
            // This is a shallow copy: a reference-type Min is shared by both objects.
            return this.MemberwiseClone();
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Min", (object)this.Min);
        }
    }
}
