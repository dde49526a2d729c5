using System;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Reads respondent records from a delimited text file.
    /// </summary>
    public interface ITextFileReader
    {
        /// <summary>Sets the field delimiter.</summary>
        string FieldDelimiter { set; }

        /// <summary>Sets the value used for missing data.</summary>
        string MissingValue { set; }

        /// <summary>Sets whether each respondent is on one line.</summary>
        bool OneLinePerRespondent { set; }

        /// <summary>Sets the number of fields per respondent.</summary>
        int NumFieldsPerRespondent { set; }

        /// <summary>Gets the number of records read.</summary>
        int NumRecordsRead { get; }

        /// <summary>Sets the text field delimiter.</summary>
        ETextFieldDelimiter.Enum TextFieldDelimiter { set; }

        /// <summary>Closes the file.</summary>
        void CloseFile();

        /// <summary>Gets the next record.</summary>
        Hashtable GetNextRecord();

        /// <summary>Opens a file.</summary>
        void OpenFile(string strFileName);
    }
}
