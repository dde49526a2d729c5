namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Reads and writes a Unicode text file.
    /// </summary>
    public interface IUnicodeStream
    {
        /// <summary>Gets whether the position is at the end of a line.</summary>
        bool AtEndOfLine { get; }

        /// <summary>Gets whether the position is at the end of the stream.</summary>
        bool AtEndOfStream { get; }

        /// <summary>Gets the current line.</summary>
        int Line { get; }

        /// <summary>
        /// Writing uses CreateFile, reading uses OpenFileForRead; one opened file serves one
        /// direction, and CloseFile ends either.
        /// </summary>
        void CloseFile();
        void CreateFile(string strFileName);
        void OpenFileForRead(string strFileName);
        /// <summary>
        /// Read takes a count of characters, not bytes, since the stream is Unicode text.
        /// </summary>
        string Read(int lNumCharacters);
        string ReadLine();
        /// <summary>
        /// Writes the given number of empty lines; a count of zero writes nothing.
        /// </summary>
        void WriteBlankLines(int lNumBlankLines);
        void WriteLine(string strText);
        void WriteText(string strText);
    }
}
