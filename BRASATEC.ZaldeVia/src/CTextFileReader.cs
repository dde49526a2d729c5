using System;
using System.Collections;
using System.IO;

namespace BRASATEC.ZaldeVia
{
	public class CTextFileReader : ITextFileReader
	{
		public CTextFileReader()
		{
			m_oTextFile = null;
			this.m_strFieldDelimiter = ",";
			this.m_strMissingValue = "";
			this.m_lNumFieldsPerRespondent = -1;
			this.m_lNumRecordsRead = 0;
			this.m_bOneLinePerRespondent = true;
			this.m_strTextDelimiter = "\"";
        }

        //--------- Property Helper Functions ---------

        public string FieldDelimiter
        {
            set { this.m_strFieldDelimiter = value; }
        }

        public string MissingValue
        {
            set { this.m_strMissingValue = value; }
        }

		public int NumFieldsPerRespondent 
		{
			set 
			{ 
				this.m_lNumFieldsPerRespondent = value; 
			}
		}

        /// <summary>
        /// Get the number of records that have been read since the file was opened.
        /// </summary>
		public int NumRecordsRead 
		{
			get 
			{ 
				return this.m_lNumRecordsRead; 
			}
		}

		public bool OneLinePerRespondent {
			set 
			{ 
				this.m_bOneLinePerRespondent = value; 
			}
		}

        public ETextFieldDelimiter.Enum TextFieldDelimiter
        {
            set 
			{ 
				if (value == ETextFieldDelimiter.Enum.DOUBLE_QUOTE_DELIMITER)
				{
					m_strTextDelimiter = "\"";
				}
				else if (value == ETextFieldDelimiter.Enum.SINGLE_QUOTE_DELIMITER)
				{
					m_strTextDelimiter = "'";
				}
				else if (value == ETextFieldDelimiter.Enum.NO_DELIMITER)
				{
					m_strTextDelimiter = "";
				}
			}
        }

		//----------- Public Functions --------------

        /// <summary>
        /// Close the text file.
        /// </summary>
        public void CloseFile()
        {
            if (m_oTextFile != null)
            {
                m_oTextFile.CloseFile();
                m_oTextFile = null;
            }
        }

		/// <summary>
		/// Builds one record as a Hashtable of field values. When one line is one respondent, the
		/// line end closes the record and every line must have the same field count. Otherwise
		/// fields are read across lines until the set count is reached. At end of file it returns
		/// an empty table.
		/// </summary>
		public Hashtable GetNextRecord()
		{
            Hashtable oRecord = null;
            bool bFinishedReadingLine = false;
			string strField = "";

            try
            {
                if (m_oTextFile == null)
                {
                    throw new Exception("GetNextRecord() failed.  Text file is not open.");
                }

                oRecord = new Hashtable();
                // GetNextField returns false only once the stream is at its end, so the loop also
                // stops when the last line has been read.
                while (GetNextField(ref bFinishedReadingLine, ref strField))
                {
                    oRecord.Add(oRecord.Count, strField);
                    if (m_bOneLinePerRespondent && bFinishedReadingLine)
                    {
                        // If m_lNumFieldsPerRespondent is -1 then user didn't specify number of fields, 
						//	and it's determined from file
                        if (m_lNumFieldsPerRespondent == -1)
                        {
                            // The first line read fixes the field count. Every later line in this
                            // file must match it or reading stops with an error.
                            m_lNumFieldsPerRespondent = oRecord.Count;
                            break;
                        }
                        else if (m_lNumFieldsPerRespondent == oRecord.Count)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception("Error reading text file.  Line " + m_oTextFile.Line + " has " + oRecord.Count.ToString() + " field(s) but " + 
								m_lNumFieldsPerRespondent.ToString() + " field(s) were expected.");
                        }
                    }
                    else if (!m_bOneLinePerRespondent && (m_lNumFieldsPerRespondent == oRecord.Count))
                    {
                        break;
                    }
                }

				// If there are fewer tokens in this line than expected, there probably were iunidentified missing values.
				//	Pad out the current record so there are enough fields in this record.
				if (!m_bOneLinePerRespondent && oRecord.Count > 0)
				{
					while (oRecord.Count < m_lNumFieldsPerRespondent)
					{
						oRecord.Add(oRecord.Count, m_strMissingValue);
					}
				}

                // Keep track of the number of records read after returning a record with actual data
                if (oRecord.Count > 0)
                {
                    m_lNumRecordsRead++;
                }
                return oRecord;
            }
            catch (Exception e)
            {
                throw new Exception("The following error occurred while reading line " + m_oTextFile.Line + " the file \"" + m_strTextFileName + "\":\n\n" + e.Message);
            }
		}

		public void OpenFile(string strFileName)
		{
			CloseFile();
            if (!File.Exists(strFileName))
            {
                throw new Exception("Cannot open the file \"" + strFileName + "\".  It does not exist.");
            }
			// Multi-line mode has no line end to mark a record, so the count must be set before
			// the file is opened.
			if (m_lNumFieldsPerRespondent == -1 && !m_bOneLinePerRespondent)
			{
				throw new Exception("Cannot open the file \"" + strFileName + "\".  Text file reader class not fully initialized.");
			}

			m_oTextFile = new CTextStream();
			m_oTextFile.OpenFile(strFileName);
			// In one-line mode each opened file works out its own field count, so a count from an
			// earlier file is never carried over.
			if (m_bOneLinePerRespondent) 
			{
				// -1 means the number of fields will be determined from the first record read from the file.
				m_lNumFieldsPerRespondent = -1;
			}
            m_strTextFileName = strFileName;
            m_lNumRecordsRead = 0;
		}

        //---------------------------------------
        //------------- Destructors -------------
        //---------------------------------------

        /// <summary>
        /// Destructor
        /// </summary>
        ~CTextFileReader()
        {
            if (m_oTextFile != null)
            {
                m_oTextFile.CloseFile();
                m_oTextFile = null;
            }
        }
         
        //---------------------------------------
        //------------ Private Methods ----------
        //---------------------------------------

		private bool GetNextField(ref bool bFinishedReadingLine, ref string strField)
		{
			string strChar = "";

            if (m_oTextFile.EndOfStream) 			
			{
                return false;
            }
			
            bool bInTextEncloser = false;
			bool bInTextField	 = false;
			bool bLeadingSpaces  = true;

			bFinishedReadingLine = false;
			strField = "";
			while(!m_oTextFile.EndOfStream)
			{
				strChar = m_oTextFile.Read(1);

				if (strChar == this.m_strTextDelimiter)
				{
					// A text delimiter opens a quoted field only if it comes before any other
					// character. One that comes later outside a quoted field is rejected below.
					if (bLeadingSpaces)
					{
						// Opening text encloser
						bInTextField = true;
						bLeadingSpaces = false;
					}
					else if (bInTextEncloser)
					{
						// Two text delimiters in a row stand for one delimiter character in the field
						bInTextEncloser = false;
						strField += this.m_strTextDelimiter;
					}
					else if (bInTextField)
					{
						// Possibly the closing text encloser
						bInTextEncloser = true;
					}
					else
					{
						throw new Exception("Illegal Text Delimiter Character or Misspecified File Format.");
					}
				}
				else if (strChar == this.m_strFieldDelimiter)
				{
				    // When the delimiter is a space, spaces before any other character are skipped
				    // rather than ending the field. This makes a run of spaces act as one
				    // separator.
				    if (!((this.m_strFieldDelimiter == " ") && bLeadingSpaces))
				    {
				        // Outside a text field, or after its closing encloser, the field delimiter ends the field
				        if (!bInTextField || (bInTextField&bInTextEncloser))
				        {
                            break;
				        }
                        strField += this.m_strFieldDelimiter;
				    }
				}
				else if (strChar == "\r" || strChar == "\n")
				{
					// A line end inside a text field that was not closed means the closing encloser is missing
					if (bInTextField && !bInTextEncloser)
					{
						throw new Exception("Missing the closing Text Delimiter Character or Misspecified File Format.");

					}
                    // After a carriage return one more character is consumed, so CR LF counts as a
                    // single line end.
                    if (strChar == "\r")
                    {
                        // For a carraige return, read the follwing character for new-line
                        strChar = m_oTextFile.Read(1);
                    }
                    bFinishedReadingLine = true;
                    break;
				}
				else
				{
					// Any other character ends the leading part of the field
					bLeadingSpaces = false;
					strField += strChar;
				}
			}
            // A field that is empty or only whitespace becomes the missing value. For example,
            // 1,,3 gives the missing value as the second field.
            if (strField.Trim() == "")
            {
                strField = this.m_strMissingValue;
            }

			return true;
		}
        //---------------------------------------
        //---------- Member Variables -----------
        //---------------------------------------
		private string m_strTextFileName		= "";
		private string m_strFieldDelimiter		= "";
		private string m_strMissingValue		= "";
		private string m_strTextDelimiter		= "";
		private CTextStream m_oTextFile			= null;
		private int m_lNumFieldsPerRespondent	= -1;
		private int m_lNumRecordsRead			= 0;
		private bool m_bOneLinePerRespondent	= true;
	}
}
