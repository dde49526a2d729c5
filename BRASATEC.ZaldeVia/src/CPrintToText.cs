using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Print the questionnaire to a text document
	/// </summary>
	public class CPrintToText : IPrintToFile
	{
		/// <summary>
		/// Holds the value the parameterless WriteLine passes on, so it writes just a line break.
		/// </summary>
		public class DefaultOptionalValue
		{
			public const string IPrintToFile_WriteLine_strText = "";
		}

		#region Member Variables

		/// <summary>
		/// Maximum size of a line in the text file
		/// </summary>
		private const int m_lLineSize = 80;

		/// <summary>
		/// Maximum number of blank lines
		/// </summary>
		private const int m_lMaxBlankLines = 2;

		/// <summary>
		/// True if the output for the text file needs to be formatted, false otherwise.
		/// </summary>
		bool m_bRemoveHtml;

		/// <summary>
		/// True if the index is shown, false otherwise.
		/// </summary>
		bool m_bShowIndex;

		/// <summary>
		/// The header text string builder
		/// </summary>
		System.Text.StringBuilder m_strHeader;

		/// <summary>
		/// The index text String Builder
		/// </summary>
		System.Text.StringBuilder m_strIndex;

		/// <summary>
		/// The body of the questionnaire 
		/// </summary>
		System.Text.StringBuilder m_strBody;

		/// <summary>
		/// The output file
		/// </summary>
		string m_strFile = "";

		#endregion

		#region Member Functions

		/// <summary>
		/// Need to write the print results to the file.
		/// </summary>
		/// <see cref="IPrintToFile" />
		public void EndPrint()
		{
			// All content stays in memory until now; the file is written as header, then the
			// optional table of contents, then the body.
			CoUtf8File oFileStream = new CoUtf8File();
			oFileStream.Create(m_strFile, true);
			oFileStream.Write(m_strHeader.ToString());
			if (m_bShowIndex == true)
			{
				oFileStream.Write(m_strIndex.ToString());
			}
			oFileStream.Write(m_strBody.ToString());
			oFileStream.Close();

		}

		/// <summary>
		/// Output error text to the specified file.  It will be displayed as "{ERROR(This is an error)}"
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void ErrorText(string strText)
		{
			// Error text is upper-cased and wrapped in braces, and no line break is added.
			m_strBody.Append("{" + strText.ToUpper() + "}");
		}

		/// <summary>
		/// Print a Level 1 Header with the given text
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void Header1(string strText)
		{

			// Only level 1 headers go into the table of contents.
			AddIndexItem(strText);

			m_strBody.Append(Environment.NewLine + Environment.NewLine + LongLine() + strText.ToUpper() + Environment.NewLine + LongLine());
		}

		/// <summary>
		/// Prints a Level 2 header with the given text
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void Header2(string strText)
		{
			m_strBody.Append(Environment.NewLine + HalfLine() + strText + Environment.NewLine + HalfLine());

		}

		/// <summary>
		/// Prints a Level 3 header with the given text
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void Header3(string strText)
		{
			m_strBody.Append(Environment.NewLine + ThirdLine() + strText + Environment.NewLine + ThirdLine());
		}

		/// <summary>
		/// Prints a label line (Label: These are in square brackets) with the given text.
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void Label1(string strText)
		{
			m_strBody.Append(Environment.NewLine + "[" + strText + "]:" + Environment.NewLine);

		}

		/// <summary>
		/// Prints a Text line with no formatting at all.
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void Label2(string strText)
		{
			// An empty label appends nothing, not a lone ": ".
			if (strText != "")
			{
				strText = strText + ": ";
			}
			m_strBody.Append(strText);
		}

		/// <summary>
		/// Print a New Line - Should print the correct characters for the specified output
		/// </summary>
		/// <see cref="IPrintToFile" />
		public void NewLine()
		{
			m_strBody.Append(Environment.NewLine);
		}

		/// <summary>
		/// Prints a list of items with each item hanging with a number.
		/// The numbering always starts with 1.
		/// </summary>
		/// <param name="colStrItems">list of items</param>
		/// <see cref="IPrintToFile" />
		public void NumberedList(List<string> colStrItems)
		{
			StringBuilder strList = new StringBuilder();
			int lCount;
			lCount = 1;

			foreach (string strItem in colStrItems)
			{
				// Continuation lines are indented with a tab so they hang under the number; only
				// CRLF breaks are matched.
				strList.Append(lCount + "\t" + FormatText(strItem.Replace("\r\n", "\r\n\t")) + Environment.NewLine);
				lCount = lCount + 1;
			}
			m_strBody.Append(Environment.NewLine + strList);
		}

		/// <summary>
		/// Prints a separator with the given text
		/// </summary>
		/// <param name="strText">text to display in the middle</param>
		/// <see cref="IPrintToFile" />
		public void SeparatorWithText(string strText)
		{
			// Centres the upper-cased text in angle brackets within 80 columns. For a 10-character
			// text, remaining is 68, giving 34 dashes on each side; an odd remaining puts the
			// extra dash on the right. Text longer than 78 characters makes remaining negative,
			// and PadRight then throws.
			int remaining = m_lLineSize - (strText.Length + 2);
			int left = (remaining / 2);
			int right = left;
			if ((remaining & 0x01) == 0x01)
				right++;
			m_strBody.Append("".PadRight(left, '-') + "<" + strText.ToUpper() + ">".ToString() + "".PadRight(right, '-'));

		}

		/// <summary>
		/// Prints a short seperator "-" seperated by tilda's "~" 
		/// </summary>
		/// <see cref="IPrintToFile" />
		public void ShortSeparator()
		{
			m_strBody.Append(ThirdDash());
		}

		/// <summary>
		/// Print BRASATEC script
		/// </summary>
		/// <param name="strText">BRASATEC Script</param>
		public void BRASATECScript(string strText)
		{
			m_strBody.Append(strText);
		}

		/// <summary>
		/// Set the output file. This function will be called right before anything is done.
		/// </summary>
		/// <param name="strFile">File to print to</param>
		/// <param name="strStudyName">Name of the study</param>
		/// <see cref="IPrintToFile" />
		public void StartPrint(string strFile, string strStudyName)
		{
			m_strFile = strFile;
			BeginHeader(strStudyName);
		}

		/// <summary>
		/// Output error text to the specified output that has been tabbed out
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void TabbedErrorText(string strText)
		{
			strText = strText.Replace("\r\n", "\r\n\t");
			m_strBody.Append("\t" + "{" + strText.ToUpper() + "}" + Environment.NewLine);
		}

		/// <summary>
		/// Print a TabbedText line
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void TabbedText(string strText)
		{
			strText = strText.Replace("\r\n", "\r\n\t");
			m_strBody.Append("\t" + FormatText(strText) + Environment.NewLine);
		}

		/// <summary>
		/// Print a text line
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void WriteLine(string strText)
		{
			m_strBody.Append(FormatText(strText) + Environment.NewLine);

		}

		/// <summary>
		/// Print a blank text line
		/// </summary>
		public void WriteLine()
		{
			WriteLine(DefaultOptionalValue.IPrintToFile_WriteLine_strText);
		}

		/// <summary>
		/// Write a Tab.
		/// </summary>
		/// <see cref="IPrintToFile" />
		public void WriteTab()
		{
			m_strBody.Append("\t");
		}

		/// <summary>
		/// Print a text word
		/// </summary>
		/// <param name="strText">Text to print</param>
		/// <see cref="IPrintToFile" />
		public void WriteText(string strText)
		{
			m_strBody.Append(FormatText(strText));
		}

		#endregion

		#region Helper Functions

		/// <summary>
		/// Add an index item.
		/// </summary>
		/// <param name="strText">The new item</param>
		private void AddIndexItem(string strText)
		{
			m_strIndex.Append("\t* " + strText.ToUpper() + Environment.NewLine);
		}

		/// <summary>
		/// Make a long dash with an \r\n. This is usefull for the Level 1 Headers
		/// </summary>
		/// <returns>a line of dashes</returns>
		private string LongLine()
		{
			return new string('=', m_lLineSize) + Environment.NewLine;
		}

		/// <summary>
		/// Make a half line with an \r\n. This is usefull for the Level 2 Headers
		/// </summary>
		/// <returns>a line of dashes</returns>
		private string HalfLine()
		{
			return "".PadRight(Convert.ToInt32(40), '=') + Environment.NewLine;
		}

		/// <summary>
		/// Make a one third dash
		/// </summary>
		/// <returns>string</returns>
		private string ThirdLine()
		{
			// Convert.ToInt32 rounds 26.67 to 27, so this line is 27 characters wide.
			return "".PadRight(Convert.ToInt32(26.6666666666666666666666666), '=') + Environment.NewLine;
		}

		/// <summary>
		/// Make a third dash
		/// </summary>
		/// <returns>string</returns>
		private string ThirdDash()
		{
			return "".PadRight(Convert.ToInt32(26.6666666666666666666666666), '-') + Environment.NewLine;
		}

		/// <summary>
		/// Takes the given text and removes any extra blank lines that might have been output.
		/// Format and remove html if needed.
		/// </summary>
		/// <param name="strText">Text to format.</param>
		/// <returns>String - Formatted Text.</returns>
		private string FormatText(string strText)
		{

			// Blank-line collapsing happens only when HTML removal is on; otherwise the text
			// passes through unchanged.
			if (m_bRemoveHtml == true)
			{
				using (Perltools oPerl = new Perltools())
				{
					strText = oPerl.StripHtml(strText);
					// if more than 2 blank lines are output, strip the excess blank lines and output only 2.
					string abc = @"(\s*\r\n){" + m_lMaxBlankLines + ",}";
					string regString = string.Concat(Enumerable.Repeat<string>("\r\n", m_lMaxBlankLines));
					strText = System.Text.RegularExpressions.Regex.Replace(strText, abc, regString, System.Text.RegularExpressions.RegexOptions.Singleline);
				}
			}
			return strText;
		}

		/// <summary>
		/// The date and time come from the local clock in the current culture's long date and long
		/// time patterns.
		/// </summary>
		private void BeginHeader(string strStudyName)
		{
			m_strHeader.Append(LongLine() + "Study Name: " + strStudyName + Environment.NewLine);
			DateTime dtDateTime = DateTime.Now;
			m_strHeader.Append("Date: ");
			m_strHeader.Append(dtDateTime.ToString("D") + " - ");
			m_strHeader.Append(dtDateTime.ToString("T"));
			m_strHeader.Append(Environment.NewLine + LongLine());
		}

		#endregion

		#region IPrintToFile Properties

		/// <summary>
		/// Get the file filter for text output.
		/// </summary>
		/// <see cref="IPrintToFile" />
		public string Filter
		{
			get {return FileFilters.STR_FILE_FILTER_TEXT; }
		}

		/// <summary>
		/// Get/Set whether to remove all html tags or not.
		/// </summary>
		/// <see cref="IPrintToFile" />
		public bool RemoveHtml
		{
			get { return m_bRemoveHtml; }
			set { m_bRemoveHtml = value; }
		}

		/// <summary>
		/// Get the shell open command.
		/// </summary>
		/// <see cref="IPrintToFile" />
		public string ShellOperation
		{
			// The shell verbs to try for opening the result, separated by "|".
			get { return "Edit|Open"; }
		}

		/// <summary>
		/// Whether to shore a table of contents or not for text output
		/// </summary>
		/// <see cref="IPrintToFile" />
		public bool ShowIndex
		{
			set { m_bShowIndex = value; }
		}
		#endregion

		#region Constructors/Destructors

		/// <summary>
		/// Initializes a new instance of the CPrintToText class.
		/// </summary>
		public CPrintToText()
		{
			m_bRemoveHtml = false;
			m_bShowIndex = true;

			m_strHeader = new StringBuilder();
			m_strIndex = new StringBuilder();
			// The table of contents heading is added here, so StartPrint and Header1 only append
			// to it.
			m_strIndex.Append("\r\nTABLE OF CONTENTS:\r\n\r\n");
			m_strBody = new StringBuilder();
		}
		#endregion
	}
}
