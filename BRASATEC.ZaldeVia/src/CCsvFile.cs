using System;
using System.Collections.Generic;
using System.IO;

namespace BRASATEC.ZaldeVia {
	public class CCsvFile {

		private CoUtf8File m_oFile; // pointer to file I/O object
		private string m_strFilename = "";

		public int LineNum {
			get {
				return m_oFile.LineNum;
			}
		}

		public void CloseFile() {
			if (m_oFile != null) {
				m_oFile.Close();
				m_oFile = null;
			}
		}

		public bool GetNextRecord(List<string> oRecord) {
			int lCharNum = 0;
			string strLine = "", strField = "";
			try {
				oRecord.Clear();
				// Returns false only at end of file; a blank line is a record with no fields.
				if (m_oFile.AtEndOfFile()) {
					return false;
				}				
				strLine = m_oFile.ReadLine();
				// ReadLine should have removed line endings, so one left means a quoted field runs
				// over lines, which is not supported.
				if (strLine.IndexOf("\r") >= 0) {
					// Have a carriage return.
					throw new Exception(@"An unexpected carriage return character was encountered.");
				}
				if (strLine.IndexOf("\n") >= 0) {
					// Have a line feed.
					throw new Exception(@"An unexpected line feed character was encountered.");
				}
				lCharNum = 1;
				while (GetNextField(strLine, ref lCharNum, ref strField)) {
					oRecord.Add(strField);
				}
				// GetNextField stops when the line ends, so a trailing comma would otherwise lose
				// the final empty field; for example "a," gives ["a", ""].
				if (strLine.EndsWith(",")) {
					oRecord.Add("");
				}
				return true;
			} catch (Exception e) {
				// Every read error is rethrown with the line number and file name added.
				throw new Exception("The following error occurred while reading line " + m_oFile.LineNum + " of the file \"" + m_strFilename + "\":\n\n" + e.Message);
			}
		}

		public void OpenFile(string strFilename) {
			if (!File.Exists(strFilename)) {
				throw new Exception("Cannot open the file \"" + strFilename + "\".  It does not exist.");
			}
			m_oFile = new CoUtf8File();
			m_oFile.OpenForRead(strFilename);
			m_strFilename = strFilename;
		}


		public CCsvFile() {
			m_oFile = null;
			m_strFilename = "";
		}

		/// <summary>
		/// Closes the file if the caller forgot to call CloseFile.
		/// </summary>
		~CCsvFile() {
			if (m_oFile != null) {
				m_oFile.Close();
				m_oFile = null;
			}
		}


		/// <summary>
		/// lCharNum is 1-based and is left just after the comma that ended the field; returns false
		/// when no characters remain.
		/// </summary>
		private bool GetNextField(string strLine, ref int lCharNum, ref string strField) {
			string strChar = "";
			strField = "";
			if (lCharNum > strLine.Length) {
				return false;
			}
			bool bHaveQuotes = false;
			// Set after a quote inside a quoted field: a second quote makes it a literal quote, a
			// comma ends the field.
			bool bGoingBackIn = false;
			bool bFirstCharacter = true;
			
			while (lCharNum <= strLine.Length) {
				strChar = strLine[lCharNum - 1].ToString();
				++lCharNum;
				if (strChar == "\"") {
					// Have a quote.
					if (bFirstCharacter) {
						// We're at the beginning of the field.
						bHaveQuotes = true;
						bFirstCharacter = false;
					} else if (bGoingBackIn) {
						// Double quote in a quoted string - append  the quote.
						bGoingBackIn = false;
						strField += "\"";
					} else if (bHaveQuotes) {
						// Going out or back in?
						bGoingBackIn = true;
						// Do nothing yet.
					} else {
						// Hmm, missing the opening quote.
						throw new Exception("Missing the opening quote character.");
					}
				} else if (strChar == ",") {
					// Have a comma.
					if (!bHaveQuotes || (bHaveQuotes && bGoingBackIn)) {
						// End of the field.
						break;
					}
					// Inside quotes - append the comma.
					strField += ",";
				} else if (strChar == " " || strChar == "\t") {
					// Have a space or tab.
					if (bFirstCharacter) {
						// Do nothing - skip white space before the first quote.
					} else if ((strChar == " " || strChar == "\t") && bHaveQuotes && bGoingBackIn) {
						// Have space or tab after the closing quote - just skip it.
						if (lCharNum <= strLine.Length) {
							while ((strChar == " " || strChar == "\t") && lCharNum <= strLine.Length) {
								strChar = strLine[lCharNum - 1].ToString();
								++lCharNum;
							}
							// Steps back so the first character after the spaces is read again by
							// the main loop.
							--lCharNum;
						}
					} else {
						if (bGoingBackIn) {
							throw new Exception("Invalid quote character - To have a quote within quotes, two quote characters need to be used.");
						}
						bFirstCharacter = false;
						strField += strChar;
					}
				} else {
					if (bGoingBackIn) {
						throw new Exception("Invalid quote character - To have a quote within quotes, two quote characters need to be used.");
					}
					bFirstCharacter = false;
					strField += strChar;
				}
			}
			// Check that we got two quotes if there was one.
			if (bHaveQuotes && !bGoingBackIn) {
				// Hmm, missing the closing quote.
				throw new Exception("Missing the closing quote character.");
			}
			// Trim any trailing spaces.
			strField = strField.Trim();
			return true;
		}
	}

}
