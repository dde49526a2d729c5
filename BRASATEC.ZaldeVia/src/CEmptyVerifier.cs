/*
 * A field verifier that accepts every value; its valid-value text is simply the stored field type,
 * and cloning is a shallow member copy.
 */
using System;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CEmptyVerifier : CFieldVerifier
    {
        public CEmptyVerifier()
        {
        }
        /// <summary>
        /// Restores FieldType, the only value written by the base GetObjectData.
        /// </summary>
        public CEmptyVerifier(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            :base()
        {
            FieldType = info.GetString("FieldType");
        }

        public override string DefinedValidString
        {
            get { return FieldType; }
        }

        public override bool Verify(object value)
        {
            return true;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
         

    }
}
