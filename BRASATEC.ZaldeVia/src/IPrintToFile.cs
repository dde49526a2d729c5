using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Writes text using a set of printing settings.
    /// </summary>
    public interface IPrintToFile
    {
        /// <summary>Gets the file format string to be passed to a file save dialog.</summary>
        string Filter { get; }

        /// <summary>Gets or sets whether to remove HTML codes in print output.</summary>
        bool RemoveHtml { get; set; }

        /// <summary>Gets the shell operation to perform when printing is complete.</summary>
        string ShellOperation { get; }

        /// <summary>Sets whether to show an index.</summary>
        bool ShowIndex { set; }

        /// <summary>Finalizes writing and closes the file.</summary>
        void EndPrint();

        /// <summary>Prints text using a Header1 style.</summary>
        /// <param name="strText">The text to print</param>
        void Header1(string strText);

        /// <summary>Prints text using a Header2 style.</summary>
        /// <param name="strText">The text to print</param>
        void Header2(string strText);

        /// <summary>Prints text using a Header3 style.</summary>
        /// <param name="strText">The text to print</param>
        void Header3(string strText);

        /// <summary>Prints text using a Label1 style.</summary>
        /// <param name="strText">The text to print</param>
        void Label1(string strText);

        /// <summary>Prints text using a Label2 style.</summary>
        /// <param name="strText">The text to print</param>
        void Label2(string strText);

        /// <summary>Prints an empty line.</summary>
        void NewLine();

        /// <summary>Prints a list as an indented, numbered list.</summary>
        /// <param name="colStrItems">A collection of lines with tabs to indent</param>
        void NumberedList(List<string> colStrItems);

        /// <summary>Prints a separator with a name on the left side.</summary>
        /// <param name="strText">The name</param>
        void SeparatorWithText(string strText);

        /// <summary>Prints a shortened separator line.</summary>
        void ShortSeparator();

        /// <summary>Tells the object that ZaldeVia is needed to create output.</summary>
        void BRASATECScript(string strText);

        /// <summary>Starts writing to a file.</summary>
        /// <param name="strFile">The file name</param>
        /// <param name="strStudyName">The name of the study</param>
        void StartPrint(string strFile, string strStudyName);
        
        /// <summary>Prints a simple label1.</summary>
        /// <param name="strText">The text to print</param>
        void TabbedText(string strText);

        /// <summary>Prints a simple error text.</summary>
        /// <param name="strText">The text to print</param>
        void TabbedErrorText(string strText);

        /// <summary>Prints a simple error text.</summary>
        /// <param name="strText">The text to print</param>
        void ErrorText(string strText);

        /// <summary>Prints a line of text.</summary>
        /// <param name="strText">The text to print</param>
        void WriteLine(string strText);

        /// <summary>Prints a line of text.</summary>
        void WriteLine();

        /// <summary>Prints a tab on a line.</summary>
        void WriteTab();

        /// <summary>Prints text.</summary>
        /// <param name="strText">The text to print</param>
        void WriteText(string strText);
    }
}
