namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;


  /// <summary>
  /// This class is used for reading and writing text files.
  /// </summary>
  public class CTextStream
  {
    private StreamReader m_oStreamReader = null;
    private StreamWriter m_oStreamWriter = null;

    /// <summary>
    /// Returns if the stream read pointer is at the end of the stream.
    /// </summary>
    public bool EndOfStream
    {
      get { return (this.m_oStreamReader.EndOfStream); }
    }

    /// <summary>
    /// Returns the current line. This currently only get incremented when reading a line.
    /// </summary>
    public int Line
    {
      get;
      private set;
    }

    /// <summary>
    /// Closes the file.
    /// </summary>
    public void CloseFile()
    {
      if (this.m_oStreamReader != null)
      {
        this.m_oStreamReader.Close();
        this.m_oStreamReader = null;
      }
      if (this.m_oStreamWriter != null)
      {
        this.m_oStreamWriter.Close();
        this.m_oStreamWriter = null;
      }
      // Line is reset here so that line numbers in error messages start again for the next file
      // opened.
      this.Line = 0;
    }

    /// <summary>
    /// Peaks at the next read character in the stream.
    /// </summary>
    public int Peek()
    {
      return (this.m_oStreamReader.Peek());
    }

    /// <summary>
    /// Reads a certain number of characters from the file.
    /// </summary>
    /// <param name="chars">The number of chars to read in.</param>
    /// <returns>A string of length chars.</returns>
    public string Read(int chars)
    {
      char[] buffer = new char[chars];
      // The number of characters actually read is ignored, so near the end of the stream the tail
      // of the buffer stays '\0' while the string still has length chars.
      m_oStreamReader.Read(buffer, 0, chars);
      // Line counts only '\n' characters inside the block that was read, so a lone '\r' line break
      // does not advance it.
      this.Line += Array.FindAll<char>(buffer, (x) => x.Equals('\n')).Length;
      return new string(buffer);
    }

    /// <summary>
    /// Opens a file for writing.
    /// </summary>
    public void CreateFile(string strFilename)
    {
      // Any reader or writer already open is closed first, so one instance only ever holds a
      // single file.
      this.CloseFile();
      // The file is overwritten (append is false) and written as UTF-8 with a byte order mark,
      // which OpenFile detects on reading.
      this.m_oStreamWriter = new StreamWriter(strFilename, false, Encoding.UTF8);
    }

    /// <summary>
    /// Opens an existing file for reading.
    /// </summary>
    /// <param name="strFilename"></param>
    public void OpenFile(string strFilename)
    {
      this.CloseFile();
      // FileShare.ReadWrite lets the file be opened while another process has it open for writing.
      // Passing true lets a byte order mark choose the encoding.
      m_oStreamReader = new StreamReader(File.Open(strFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true);
    }

    /// <summary>
    /// Reads a line from the stream.
    /// </summary>
    /// <returns>The string read.</returns>
    public string ReadLine()
    {
      this.Line++;
      return (this.m_oStreamReader.ReadLine());
    }

    /// <summary>
    /// Reads an array of strings from the stream.
    /// </summary>
    /// <returns>
    /// A list of strings.
    /// </returns>
    public List<string> ReadLineList()
    {
      int i = this.ReadLineInt32();
      var arr = new List<string>(i);

      for (int j = 0; j < i; j++)
      {
        arr.Add(this.ReadLine());
      }
      return (arr);
    }

    /// <summary>
    /// Reads a boolean from the stream.
    /// </summary>
    /// <returns>The boolean read.</returns>
    public bool ReadLineBoolean()
    {
      this.Line++;
      string strString = this.m_oStreamReader.ReadLine();

      try
      {
        // At end of file ReadLine returns null, which is reported as a FormatException carrying
        // the line number.
        if (strString == null)
          throw new FormatException("Invalid True/False on line " + this.Line);

        return (Boolean.Parse(strString));
      }
      catch (ArgumentNullException e)
      {
        throw new FormatException(e.Message + " Invalid True/False on line " + this.Line);
      }
    }

    /// <summary>
    /// Reads a double from the stream.
    /// Throws an exception if a blank string is read in.
    /// </summary>
    /// <returns>The double read.</returns>
    public double ReadLineDouble()
    {
      this.Line++;
      string strString = this.m_oStreamReader.ReadLine();

      try
      {
        return GlobalMethods.StringToDouble(strString, false);
      }
      catch (ArgumentNullException e)
      {
        throw new ArgumentNullException(e.Message + " Non-Numeric character in a double field on line " + this.Line);
      }
      catch (FormatException e)
      {
        throw new FormatException(e.Message + " Non-Numeric character in a double field on line " + this.Line);
      }
    }

    /// <summary>
    /// Reads one comma-separated line of doubles and returns the count alongside the values. The
    /// count is always the token count, so "1,2,3" gives three values.
    /// </summary>
    public void ReadLineDoubleArray(out double[] adValues, out int lNumValues)
    {
      // ReadLine below increments Line again, so each call advances the counter by two for one
      // physical line.
      ++this.Line;
      string s = ReadLine().Trim();

      // A blank or whitespace-only line gives an empty array and a count of zero rather than a
      // parse error.
      if (s == "")
      {
        lNumValues = 0;
        adValues = new double[0];
        return;
      }
      // Empty tokens are not skipped, so "1,,2" reaches StringToDouble with an empty token for the
      // middle value.
      var tokens = s.Split(',');
      lNumValues = tokens.Length;
      adValues = new double[tokens.Length];

      int i = 0;
      foreach (string token in tokens)
      {
        try
        {
          adValues[i] = GlobalMethods.StringToDouble(token, false);

          ++i;
        }
        catch (ArgumentNullException e)
        {
          throw new ArgumentNullException(e.Message + " Non-Numeric character in a double field on line " + Line);
        }
        catch (FormatException e)
        {
          throw new FormatException(e.Message + " Non-Numeric character in a double field on line " + Line);
        }
      }
    }

    /// <summary>
    /// Reads an integer from the stream.
    /// Throws an exception if a blank string is read in.
    /// </summary>
    /// <returns>The integer read.</returns>
    public int ReadLineInt32()
    {
      int lValue;
      string strString;

      Line++;
      strString = m_oStreamReader.ReadLine();

      try
      {
        if (strString == null)
          throw new ArgumentNullException("Non-Numeric character in a numeric field on line " + Line);

        // The ArgumentNullException thrown for a missing line is not caught here, so it reaches
        // the caller with just the line message.
        lValue = Int32.Parse(strString);
      }
      catch (FormatException e)
      {
        throw new FormatException(e.Message + " Non-Numeric character in a numeric field on line " + Line);
      }
      return (lValue);
    }

    /// <summary>
    /// Reads a "Long" of the study file format, a 32-bit integer; the same as ReadLineInt32.
    /// </summary>
    public int ReadLineLong()
    {
      return ReadLineInt32();
    }

    public long ReadLineInt64()
    {
      this.Line++;
      string strString = this.m_oStreamReader.ReadLine();

      try
      {
        if (strString == null)
          throw new ArgumentNullException("Non-Numeric character in a numeric field on line " + this.Line);

        return (long.Parse(strString));
      }
      catch (FormatException e)
      {
        throw new FormatException(e.Message + " Non-Numeric character in a numeric field on line " + this.Line);
      }
    }

    /// <summary>
    /// Integer counterpart of ReadLineDoubleArray, using the same format and the same double Line
    /// increment.
    /// </summary>
    public void ReadLineInt32Array(out int[] alValues, out int lNumValues)
    {
      string s;
      ++Line;
      s = ReadLine().Trim();

      if (s == "")
      {
        lNumValues = 0;
        alValues = new int[0];
        return;
      }
      var tokens = s.Split(',');
      lNumValues = tokens.Length;
      alValues = new int[tokens.Length];

      int i = 0;
      foreach (string token in tokens)
      {
        try
        {
          // Int32.Parse accepts surrounding whitespace, so "1, 2" parses, but an empty token from
          // "1,,2" throws FormatException.
          alValues[i] = Int32.Parse(token);
          ++i;
        }
        catch (ArgumentNullException e)
        {
          throw new ArgumentNullException(e.Message + " Non-Numeric character in a numeric field on line " + Line);
        }
        catch (FormatException e)
        {
          throw new FormatException(e.Message + " Non-Numeric character in a numeric field on line " + Line);
        }
      }
    }

    /// <summary>
    /// Reads a text block from the stream without stripping crlf characters.
    /// </summary>
    /// <returns>The string read.</returns>
    public string ReadTextBlock()
    {
      // The block is a count line followed by that many lines. A count of zero or less gives an
      // empty string.
      int lNumLines = this.ReadLineInt32();
      StringBuilder sb = new StringBuilder();

      if (lNumLines > 0)
      {
        sb = new StringBuilder(this.ReadLine());
      }

      for (int i = 1; i < lNumLines; ++i)
      {
        // Lines are joined with Environment.NewLine whatever line breaks the file originally used.
        sb.Append(Environment.NewLine + this.ReadLine());
      }
      return sb.ToString();
    }

    /// <summary>
    /// Writes a string to the file.
    /// </summary>
    /// <notes>Uses UTF8 encoding.</notes>
    public void WriteText(string strString)
    {
      this.m_oStreamWriter.Write(strString);
    }

    /// <summary>
    /// Writes a blank lines to the file.
    /// </summary>
    public void WriteBlankLines(int lNumBlankLines)
    {
      for (int i = 0; i < lNumBlankLines; ++i)
      {
        this.m_oStreamWriter.WriteLine();
      }
    }

    /// <summary>
    /// Writes a string to the file.
    /// </summary>
    public void WriteLine(string strString)
    {
      // Line breaks are flattened to spaces so that each value always fills exactly one line.
      // Multi-line text must use WriteTextBlock instead.
      strString = strString.Replace("\r", " ");
      strString = strString.Replace("\n", " ");
      this.m_oStreamWriter.WriteLine(strString);
    }

    /// <summary>
    /// Writes a boolean to the file.
    /// </summary>
    public void WriteLine(bool bValue)
    {
      this.WriteLine(bValue ? "True" : "False");
    }

    /// <summary>
    /// Writes a double to the file.
    /// </summary>
    public void WriteLine(double dValue)
    {
      // Doubles are written with 15 digits of precision. ReadLineDouble reads them back through
      // StringToDouble.
      this.WriteLine(DoubleExtensions.ToFloatingPointString(dValue, 15));
    }

    public void WriteLineDoubleArray(double[] adValues, int lNumValues)
    {
      if (lNumValues > 0)
      {
        WriteText(DoubleExtensions.ToFloatingPointString(adValues[0], 15));

        for (int i = 1; i < lNumValues; ++i)
        {
          WriteText("," + DoubleExtensions.ToFloatingPointString(adValues[i], 15));
        }
      }
      // This ends the line, and on an empty array it writes just the line break, which the reader
      // turns into a zero-length array.
      WriteBlankLines(1);
    }


    /// <summary>
    /// Writes a string list to the file.
    /// </summary>
    public void WriteLineList(List<string> oValue)
    {
      // The count line is written first because ReadLineList reads the count before the items.
      this.WriteLine(oValue.Count);
      foreach (var i in oValue)
      {
        this.WriteLine(i);
      }
  }

    /// <summary>
    /// Writes a string to the file.
    /// </summary>
    public void WriteLine(int lValue)
    {
      this.WriteLine(lValue.ToString());
    }

    /// <summary>
    /// Writes a long integer to the file.
    /// </summary>
    public void WriteLine(long lValue)
    {
      this.WriteLine(lValue.ToString());
    }

    /// <summary>
    /// Writes a "Long" of the study file format, a 32-bit integer, as ReadLineLong reads it.
    /// </summary>
    public void WriteLineLong(int lValue)
    {
      this.WriteLine(lValue);
    }

    public void WriteLineInt32Array(int[] alValues, int lNumValues)
    {
      if (lNumValues > 0)
      {
        WriteText(alValues[0].ToString());

        for (int i = 1; i < lNumValues; ++i)
        {
          WriteText("," + alValues[i].ToString());
        }
      }
      WriteBlankLines(1);
    }

    /// <summary>
    /// Writes a block of text to the file without stripping crlf characters.  Notice that the number of lines in the string array preceeds it.
    /// </summary>
    public void WriteTextBlock(string strTextBlock)
    {
      // All three line-break styles are normalized to "\r" before splitting. For example
      // "a\r\nb\nc" becomes three lines. An empty string still counts as one empty line.
      strTextBlock = strTextBlock.Replace("\r\n", "\r");
      strTextBlock = strTextBlock.Replace("\n", "\r");
      string[] oLines = strTextBlock.Split(new string[] { "\r" }, StringSplitOptions.None);
      int lNumLines = oLines.Length;

      // Save the number of lines.
      this.m_oStreamWriter.WriteLine(lNumLines.ToString());
      if (lNumLines > 0)
      {
        for (int i = 0; i <= lNumLines - 1; ++i)
        {
          this.m_oStreamWriter.WriteLine(oLines[i]);
        }
      }
    }
  }
}
