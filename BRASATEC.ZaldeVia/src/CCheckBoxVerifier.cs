using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Subclass of <see cref="CCategoryVerifier"/> to handle multi-select controls such as check boxes and multi-select combo boxes.
    /// </summary>
    [Serializable]
    public class CCheckBoxVerifier : CCategoryVerifier
    {
        /// <summary>
        /// Minimum number of checks allowed for this control, or 0 if unrestricted.
        /// </summary>
        public string MinChecks { get; set; }

        /// <summary>
        /// Maximum number of checks allowed for this control, or 0 if unrestricted.
        /// </summary>
        public string MaxChecks { get; set; }

        /// <summary>
        /// Constructs a check box verifier.
        /// </summary>
        public CCheckBoxVerifier()
        {
            // Values are fixed at 0 for unchecked and 1 for checked, so the number of checks in a
            // set equals the sum of its values.
            Categories = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("Unchecked", 0), new KeyValuePair<string, int>("Checked", 1) };
        }

        /// <summary>
        /// Only FieldType and the two limits are stored; Categories is always rebuilt with the same
        /// two entries instead of being deserialized.
        /// </summary>
        public CCheckBoxVerifier(SerializationInfo info, StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            MinChecks = info.GetString("MinChecks");
            MaxChecks = info.GetString("MaxChecks");

            Categories = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("Unchecked", 0), new KeyValuePair<string, int>("Checked", 1) };
        }

        /// <summary>
        /// A string containing the verifier definition.
        /// </summary>
        public override string DefinedValidString
        {
            get
            {
                StringBuilder definition = new StringBuilder(base.DefinedValidString);
                // Limits are kept as strings, so a blank or unset limit shows through
                // UnknownOrValue rather than being parsed as a number.
                definition.AppendFormat("\r\nMin Checks: {0}\r\nMax Checks: {1}", UnknownOrValue(MinChecks), UnknownOrValue(MaxChecks));
                return definition.ToString();
            }
        }

	    private void ObjectInvariant()
	    {
        }

        /// <summary>
        /// Writes exactly the three keys the deserializing constructor reads; adding a field needs
        /// both sides changed together.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FieldType", FieldType);
            info.AddValue("MinChecks", MinChecks);
            info.AddValue("MaxChecks", MaxChecks);
        }
    }
}
