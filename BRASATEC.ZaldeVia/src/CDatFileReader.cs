/*
 * Reads respondent records one at a time from a fixed-width .dat text file and fills each into a
 * CRespRec as named system fields plus variable/answer pairs. OpenFile must succeed before GetNext
 * is called, and each GetNext call reads one header line, picks a layout by header length or its
 * four-digit version prefix, then reads the number of response lines that header declares. The
 * open file and the running respondent counter are shared by all methods and reset by OpenFile and
 * CloseFile. Dispose and the finalizer both end in CloseFile.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace BRASATEC.ZaldeVia
{
  public class CDatFileReader : IDisposable
  {
    /// <summary>
    /// A header of exactly this many characters is read as the unversioned layout; the version 1
    /// layout also uses this value as the start offset of its start-time field.
    /// </summary>
    private const int m_lUnversionedHeaderLength = 64;
    private bool m_bIsLab;
    /// <summary>
    /// Count of records returned since the file was opened; GetNext increments it before reading,
    /// so the first record gets 1, and the lab limit is checked against it.
    /// </summary>
    private int m_lSequentialRespondentNumber;
    private CoUtf8File m_oDatFile;
    private string m_strFilename = "";

    #region Constructor / Destructor
    public CDatFileReader()
    {
      m_bIsLab = false;
      m_lSequentialRespondentNumber = 0;
      m_oDatFile = null;
      m_strFilename = "";
    }

    /// <summary>
    /// Releases the file if Dispose was never called; CloseFile's null check makes a second close
    /// do nothing.
    /// </summary>
    ~CDatFileReader()
    {
      CloseFile();
    }
    #endregion

    #region IsLab property
    /// <summary>
    /// When set, GetNext stops after 250 records even if the file has more.
    /// </summary>
    public bool IsLab
    {
      set { m_bIsLab = value; }
    }
    #endregion

    #region CloseFile
    /// <summary>
    /// Closes a .dat file for reading if one is open
    /// </summary>
    public void CloseFile()
    {
      // Resetting the counter here means a later OpenFile starts numbering from 1 again.
      if (m_oDatFile != null)
      {
        m_oDatFile.Close();
        m_oDatFile = null;
        m_lSequentialRespondentNumber = 0;
      }
    }
    #endregion

    #region GetNext
    /// <summary>
    /// Returns the next respondent record from a .dat file
    /// </summary>
    public bool GetNext(ref CRespRec oRespRec)
    {
      // oRespRec is cleared first, so a false return always leaves it null.
      bool bReadRec = false;
      int lVersion = 0;
      int lNumResponses = 0;
      bool bReadBlankLine = false;
      oRespRec = null;
      
      // Requires a successful OpenFile first, because m_oDatFile is otherwise null.
      if (m_oDatFile.AtEndOfFile())
      {
        return bReadRec;
      }

      if (m_bIsLab && (m_lSequentialRespondentNumber >= 250))
      {
        return false;
      }

      // Incremented before the header is parsed, so a header that throws still consumes a
      // sequential number.
      m_lSequentialRespondentNumber++;

      oRespRec = new CRespRec();
      oRespRec.AddData("sys_SequentialRespNum", m_lSequentialRespondentNumber.ToString());

      string strHeader = m_oDatFile.ReadLine();

      // The length test comes before any version parsing, so a 64-character line is always taken
      // as unversioned even if it starts with digits.
      if (strHeader.Length == m_lUnversionedHeaderLength)
      {
        lVersion = 0;
        lNumResponses = HandleUnversionedHeader(strHeader, oRespRec);
        oRespRec.AddData("sys_DataFileVersion", "0");
      }
      else
      {
        lVersion = GetVersionFromHeader(strHeader);
        oRespRec.AddData("sys_DataFileVersion", lVersion.ToString());

        switch (lVersion)
        {
          // Only version 4 files put a blank line after each respondent's responses, so only this
          // case sets the flag that consumes it.
          case 4:
            bReadBlankLine = true;
            lNumResponses = HandleCurrentVersionHeader(strHeader, oRespRec);
            break;
          case 3:
            lNumResponses = HandleVersion3Header(strHeader, oRespRec);
            break;
          case 2:
            lNumResponses = HandleVersion2Header(strHeader, oRespRec);
            break;
          case 1:
            lNumResponses = HandleVersion1Header(strHeader, oRespRec);
            break;
          default:
            throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                          " contains an invalid version number:\n\n" + strHeader);
        }
      }

      ReadResponses(lNumResponses, oRespRec, lVersion);

      if (bReadBlankLine)
      {
        ReadBlankLineBetweenResps();
      }

      return true;
    }
    #endregion

    #region IsSupportedVersion
    /// <summary>
    /// The range 0 to 4 matches the layouts GetNext handles: 0 for the unversioned header and 1 to
    /// 4 from the header prefix.
    /// </summary>
    public bool IsSupportedVersion(int lVersion)
    {
      return ((lVersion >= 0) && (lVersion <= 4));
    }
    #endregion

    #region OpenFile
    /// <summary>
    /// Opens a .dat file for reading
    /// </summary>
    public bool OpenFile(string strFilename)
    {
      // A missing file is reported to the user in a message box and returns false instead of
      // throwing.
      if (!System.IO.File.Exists(strFilename))
      {
        MessageBox.Show("The specified file (" + strFilename + ") cannot be opened.  It does not exist.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }

      m_oDatFile = new CoUtf8File();
      m_oDatFile.OpenForRead(strFilename);
      m_strFilename = strFilename;
      m_lSequentialRespondentNumber = 0;
      return true;
    }
    #endregion

    #region ConvertBase36ToDecimal
    /// <summary>
    /// Reads the text as a base-36 number, digits 0-9 then letters A-Z as 10-35, after trimming and
    /// uppercasing. Example "1z": becomes "1Z", total = 0*36+1 = 1, then 1*36+35 = 71. Any other
    /// character counts as 0, so "A-" gives 10*36+0 = 360.
    /// </summary>
    private int ConvertBase36ToDecimal(string strRespNum)
    {
      int lChar = 0;
      int lTotal = 0;
      
      strRespNum = strRespNum.Trim().ToUpper();

      for (int i = 1; i <= strRespNum.Length; i++)
      {
        lChar = strRespNum[i - 1];
        if ((lChar >= 48) && (lChar <= 57))
        {
          lChar = lChar - 48;
        }
        else if ((lChar >= 65) && (lChar <= 90))
        {
          lChar = lChar - 65 + 10;
        }
        else
        {
          lChar = 0;
        }

        lTotal = (lTotal * 36) + lChar;
      }

      return lTotal;
    }
    #endregion

    #region CleanAnswer
    /// <summary>
    /// Keeps only the text before the first NUL character; ReadResponses calls it only when one is
    /// present, since Substring would throw on an IndexOf result of -1.
    /// </summary>
    private void CleanAnswer(ref string strAnswer)
    {
      strAnswer = strAnswer.Substring(0, strAnswer.IndexOf('\0'));
    }
    #endregion

    #region GetVersionFromHeader
    /// <summary>
    /// The first four characters hold the version, for example "0004" gives 4; lines shorter than
    /// four characters or with a non-numeric prefix throw with the file line number.
    /// </summary>
    private int GetVersionFromHeader(string strHeader)
    {
      if (strHeader.Length < 4)
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " is invalid:\n\n" + strHeader);
      }
      
      string strVersion = strHeader.Substring(0, 4);
      if (!GlobalMethods.IsDouble(strVersion, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " contains a non-numeric version number:\n\n" + strHeader);
      }
      return Convert.ToInt32(strVersion);
    }
    #endregion

    #region HandleCurrentVersionHeader
    /// <summary>
    /// Version 4 layout: respondent number at 4-12 kept as text, disposition 13-15, status 16, end
    /// time 17-28, response count 29-36, checksum 37-44, start time 45-56, restart question 57-96.
    /// The line must be at least 97 characters or Substring throws.
    /// </summary>
    private int HandleCurrentVersionHeader(string strHeader, CRespRec oRespRec)
    {
      oRespRec.AddData("sys_RespNum", strHeader.Substring(4, 9).Trim());
      oRespRec.AddData("sys_DispositionCode", strHeader.Substring(13, 3).Trim());
      oRespRec.AddData("sys_RespStatus", strHeader[16].ToString().Trim());
      oRespRec.AddData("sys_EndTime", strHeader.Substring(17, 12).Trim());

      // The response count is checked with IsDouble before int.Parse, so a non-numeric field
      // produces the file's own corruption message with its line number.
      string strNumResps = strHeader.Substring(29, 8).Trim();

      if (!GlobalMethods.IsDouble(strNumResps, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " contains a non-numeric value for the number of responses field.");
      }
      oRespRec.AddData("sys_NumResponses", strNumResps);

      int lNumResponses = int.Parse(strNumResps);
      oRespRec.AddData("sys_PasswordChecksum", strHeader.Substring(37, 8).Trim());
      oRespRec.AddData("sys_StartTime", strHeader.Substring(45, 12).Trim());
      oRespRec.AddData("sys_RestartQuestion", strHeader.Substring(57, 40).Trim());
      return lNumResponses;
    }
    #endregion

    #region HandleVersion3Header
    /// <summary>
    /// Same fields as version 4 shifted one position left, because the respondent number here is 8
    /// base-36 characters; both the raw text and its decimal value are stored. Needs at least 96
    /// characters.
    /// </summary>
    private int HandleVersion3Header(string strHeader, CRespRec oRespRec)
    {
      string strRespNum = strHeader.Substring(4, 8).Trim();
      oRespRec.AddData("sys_AlphaRespNum", strRespNum);
      oRespRec.AddData("sys_RespNum", ConvertBase36ToDecimal(strRespNum).ToString());
      oRespRec.AddData("sys_DispositionCode", strHeader.Substring(12, 3).Trim());
      oRespRec.AddData("sys_RespStatus", strHeader[15].ToString().Trim());
      oRespRec.AddData("sys_EndTime", strHeader.Substring(16, 12).Trim());
      
      string strNumResps = strHeader.Substring(28, 8).Trim();
      if (!GlobalMethods.IsDouble(strNumResps, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line "+ m_oDatFile.LineNum +
                      " contains a non-numeric value for the number of responses field.");
      }
      oRespRec.AddData("sys_NumResponses", strNumResps);

      int lNumResponses = int.Parse(strNumResps);
      oRespRec.AddData("sys_PasswordChecksum", strHeader.Substring(36, 8).Trim());
      oRespRec.AddData("sys_StartTime", strHeader.Substring(44, 12).Trim());
      oRespRec.AddData("sys_RestartQuestion", strHeader.Substring(56, 40).Trim());
      return lNumResponses;
    }
    #endregion

    #region HandleVersion2Header
    /// <summary>
    /// Identical to version 3 except the restart question is 28 characters, so the line needs at
    /// least 84 characters.
    /// </summary>
    private int HandleVersion2Header(string strHeader, CRespRec oRespRec)
    {
      string strRespNum = strHeader.Substring(4, 8).Trim();
      oRespRec.AddData("sys_AlphaRespNum", strRespNum);
      oRespRec.AddData("sys_RespNum", ConvertBase36ToDecimal(strRespNum).ToString());
      oRespRec.AddData("sys_DispositionCode", strHeader.Substring(12, 3).Trim());
      oRespRec.AddData("sys_RespStatus", strHeader[15].ToString().Trim());
      oRespRec.AddData("sys_EndTime", strHeader.Substring(16, 12).Trim());
      
      string strNumResps = strHeader.Substring(28, 8).Trim();
      if (!GlobalMethods.IsDouble(strNumResps, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " contains a non-numeric value for the number of responses field.");
      }
      oRespRec.AddData("sys_NumResponses", strNumResps);
      
      int lNumResponses = int.Parse(strNumResps);
      oRespRec.AddData("sys_PasswordChecksum", strHeader.Substring(36, 8).Trim());
      oRespRec.AddData("sys_StartTime", strHeader.Substring(44, 12).Trim());
      oRespRec.AddData("sys_RestartQuestion", strHeader.Substring(56, 28).Trim());
      return lNumResponses;
    }
    #endregion

    #region HandleVersion1Header
    /// <summary>
    /// Version 1 adds user name (4-15) and password (16-23) before the base-36 respondent number at
    /// 24-31; start time is 64-75 and restart question 76-103, so the line needs at least 104
    /// characters.
    /// </summary>
    private int HandleVersion1Header(string strHeader, CRespRec oRespRec)
    {
      oRespRec.AddData("sys_UserName", strHeader.Substring(4, 12).Trim());
      oRespRec.AddData("sys_Password", strHeader.Substring(16, 8).Trim());

      string strRespNum = strHeader.Substring(24, 8).Trim();
      oRespRec.AddData("sys_AlphaRespNum", strRespNum);
      oRespRec.AddData("sys_RespNum", ConvertBase36ToDecimal(strRespNum).ToString());
      oRespRec.AddData("sys_DispositionCode", strHeader.Substring(32, 3).Trim());
      oRespRec.AddData("sys_RespStatus", strHeader[35].ToString().Trim());
      oRespRec.AddData("sys_EndTime", strHeader.Substring(36, 12).Trim());

      string strNumResps = strHeader.Substring(48, 8).Trim();
      if (!GlobalMethods.IsDouble(strNumResps, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " contains a non-numeric value for the number of responses field.");
      }
      oRespRec.AddData("sys_NumResponses", strNumResps);
      
      int lNumResponses = int.Parse(strNumResps);
      oRespRec.AddData("sys_PasswordChecksum", strHeader.Substring(56, 8).Trim());
      oRespRec.AddData("sys_StartTime", strHeader.Substring(m_lUnversionedHeaderLength, 12).Trim());
      oRespRec.AddData("sys_RestartQuestion", strHeader.Substring(76, 28).Trim());
      return lNumResponses;
    }
    #endregion

    #region HandleUnversionedHeader
    /// <summary>
    /// Unversioned layout with no version prefix: user name 0-11, password 12-19, a 4-character
    /// base-36 respondent number 20-23, a combined status/disposition field 24-27, end time 28-39,
    /// a 4-digit response count 40-43, checksum 44-51 and start time 52-63.
    /// </summary>
    private int HandleUnversionedHeader(string strHeader, CRespRec oRespRec)
    {
      string strRespStatus = "";
      string strDispositionCode = "";

      oRespRec.AddData("sys_UserName", strHeader.Substring(0, 12).Trim());
      oRespRec.AddData("sys_Password", strHeader.Substring(12, 8).Trim());
      string strRespNum = strHeader.Substring(20, 4).Trim();
      oRespRec.AddData("sys_AlphaRespNum", strRespNum);
      oRespRec.AddData("sys_RespNum", ConvertBase36ToDecimal(strRespNum).ToString());
      string strTemp = strHeader.Substring(24, 4);
      // If the fourth character of the combined field is blank, the whole field is the status and
      // there is no disposition; otherwise the first three characters are the disposition and the
      // fourth is the status, e.g. "12 C" gives disposition "12" and status "C".
      if (strTemp.Substring(3) == " ")
      {
        strRespStatus = strTemp.Trim();
        strDispositionCode = "";
      }
      else
      {
        strRespStatus = strTemp[3].ToString();
        strDispositionCode = strTemp.Substring(0, 3);
      }
      oRespRec.AddData("sys_DispositionCode", strDispositionCode.Trim());
      oRespRec.AddData("sys_RespStatus", strRespStatus.Trim());
      oRespRec.AddData("sys_EndTime", strHeader.Substring(28, 12).Trim());

      strTemp = strHeader.Substring(40, 4).Trim();
      if (!GlobalMethods.IsDouble(strTemp, false))
      {
        throw new System.Exception("The data file is corrupt.  The following respondent header on line " + m_oDatFile.LineNum +
                      " contains a non-numeric value for the number of responses field.");
      }
      oRespRec.AddData("sys_NumResponses", strTemp);
      
      int lNumResponses = int.Parse(strTemp);

      oRespRec.AddData("sys_PasswordChecksum", strHeader.Substring(44, 8).Trim());
      oRespRec.AddData("sys_StartTime", strHeader.Substring(52, 12).Trim());
      return lNumResponses;
    }
    #endregion

    #region ReadBlankLineBetweenResps
    /// <summary>
    /// At end of file nothing is read; otherwise the line must be exactly empty, so a line holding
    /// only spaces throws.
    /// </summary>
    private void ReadBlankLineBetweenResps()
    {
      if (m_oDatFile.AtEndOfFile())
      {
        return;
      }
      string strTemp = m_oDatFile.ReadLine();
      if (strTemp != "")
      {
        throw new System.Exception("The data file is corrupt.  Line " + m_oDatFile.LineNum +
                      " should be a blank line between respondents.");
      }
    }
    #endregion

    #region ReadResponses
    /// <summary>
    /// Reads exactly lNumResponses lines, none when the count is 0. Each trimmed line is split at
    /// its first comma, so answers may themselves contain commas.
    /// </summary>
    private void ReadResponses(int lNumResponses, CRespRec oRespRec, int lVersion)
    {
      int lIndex = 0;
      string strLine = "";
      string strVariable = "";
      string strAnswer = "";
      
      for (int i = 0; i <= (lNumResponses - 1); i++)
      {
        strLine = m_oDatFile.ReadLine().Trim();

        // lIndex is one past the comma, so 0 means no comma was found.
        lIndex = strLine.IndexOf(',') + 1;
        if (lIndex == 0)
        {
          throw new System.Exception("The data file is corrupt.  Line " + m_oDatFile.LineNum +
                        " is missing a comma (,).");
        }

        // A line whose only comma is its last character has no answer and is skipped without being
        // stored.
        if (lIndex < strLine.Length)
        {
          strVariable = strLine.Substring(0, lIndex - 1).Trim();
          strAnswer = strLine.Substring(lIndex).Trim();

          if (strAnswer.IndexOf('\0') >= 0)
          {
            CleanAnswer(ref strAnswer);
          }

          // Two lines with the same variable name in one respondent throw; the check uses the name
          // as read, before any renaming below.
          if (oRespRec.DataExists(strVariable))
          {
            throw new System.Exception("The data file is corrupt.  Line " + m_oDatFile.LineNum +
                          " contains a duplicate response.  Please contact Valletec Software for further assistance.");
          }

          // Files older than version 4 use six-letter prefixes (three for CVA) that are rewritten
          // to the current names, keeping the suffix, e.g. "CBCRAN12" becomes "CBC_Random12" and
          // "CVA3" becomes "CVA_3".
          if (lVersion < 4)
          {
            if (strVariable.StartsWith("CBCRAN"))
            {
              strVariable = "CBC_Random" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("CBCFIX"))
            {
              strVariable = "CBC_Fixed" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("ACARAT"))
            {
              strVariable = "ACA_Rating" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("ACAIMP"))
            {
              strVariable = "ACA_Importance" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("ACAPAR"))
            {
              strVariable = "ACA_Pair" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("ACACAL"))
            {
              strVariable = "ACA_Calibration" + strVariable.Substring(6);
            }
            else if (strVariable.StartsWith("CVA"))
            {
              strVariable = "CVA_" + strVariable.Substring(3);
            }
          }
          
          oRespRec.AddData(strVariable, strAnswer);
        }
      }
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Closing through CloseFile also resets the respondent counter, and the finalizer's later call
    /// does nothing.
    /// </summary>
    public void Dispose()
    {
        CloseFile();
    }
    #endregion
  }
}
