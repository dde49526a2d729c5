/*
 * Builds a text verifier from a list item's respondent-specify settings: the item's minimum and
 * maximum character counts and its multi-line flag become the length rules. The item's exclusive
 * and required flags are appended to the field type as extra lines, so they show up in the text
 * that describes valid input.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class COtherSpecifyVerifier : CTextVerifier
    {
        public COtherSpecifyVerifier(string strFieldType, CListItem item)
        {
            this.FieldType = strFieldType;
            this.Min = item.RespondentSpecifyMinChars;
            this.Max = item.RespondentSpecifyMaxChars;
            this.MultiLine = item.RespondentSpecifyMultiLine;

            // The flags are appended in a fixed order, so a field type "Text" on an exclusive,
            // required item becomes "Text\r\nExclusive\r\nRequired".
            if (item.Exclusive)
            {
                this.FieldType += "\r\nExclusive"; 
            }

            if (item.RespondentSpecifyRequired)
            {
                this.FieldType += "\r\nRequired"; 
            }
        }

        #region Serializable 

        /// <summary>
        /// Restores Min, Max and MultiLine under the same key names that
        /// CTextVerifier.GetObjectData writes.
        /// </summary>
        public COtherSpecifyVerifier(SerializationInfo info, StreamingContext context)
        {
            this.FieldType = info.GetString("FieldType");
            this.Min = info.GetInt32("Min");
          this.Max = info.GetInt32("Max");
            this.MultiLine = info.GetBoolean("MultiLine");
        }

        #endregion
    }
}
