namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Collections;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// This class performs the lexical analysis on a script.
  /// </summary>
  public class CTokenizer
  {
    private const string m_strBegin = "Begin";
    private const char m_cComment = '\'';
    private const char m_cDecimal = '.';
    private const string m_strEnd = "End";
    private const string m_strPerl = "Perl";
    private const char m_cQuote = '\"';
    private const string m_strUnverified = "Unverified";
    private ArrayList m_oTokens;
    private CParseResult m_oErrResult = null;

    /// <summary>
    /// Returns the tokens after tokenize has been called.
    // The list will be a list of arraylists where each cell is a list of symbols on a single line.
    /// </summary>
    public ArrayList Tokens
    {
      get { return (this.m_oTokens); }
    }

    /// <summary>
    /// This method reads in the script and creates a list of tokens out of it.
    /// </summary>
    public CParseResult Tokenize(string strScript, CSymbolTables oSymbolTables)
    {
      CToken oToken = null;
      int lLine = 0;
      int lCol = 0;
      ArrayList oLine = null;
      bool bInverifiedBegin;
      CConstantSymbol oConst;
      Hashtable oConstSymTable = oSymbolTables.ConstantSymbolTable;

      this.ResetErrorInfo();
      bInverifiedBegin = false;

      m_oTokens = new ArrayList();
      // Lines are split only on "\r\n", so a lone '\n' stays inside a line and is reported as an
      // invalid character.
      var astrLines = strScript.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      for (lLine = 0; lLine < astrLines.Length; ++lLine)
      {
        oLine = new ArrayList();
        lCol = 0;
        while (lCol < astrLines[lLine].Length)
        {
          if (astrLines[lLine][lCol] == ' ' || astrLines[lLine][lCol] == '\t')
          {
            ++lCol;
          }
          else if (astrLines[lLine][lCol] == m_cQuote)
          {
            oToken = TokenizeString(astrLines[lLine], lLine, ref lCol);
            oLine.Add(oToken);
          }
          else if (Char.IsDigit(astrLines[lLine][lCol]) || astrLines[lLine][lCol] == m_cDecimal)
          {
            oToken = TokenizeNumber(astrLines[lLine], lLine, ref lCol);
            oLine.Add(oToken);
          }
          else if (this.IsOperator(astrLines[lLine][lCol].ToString()))
          {
            oToken = TokenizeOperator(astrLines[lLine], lLine, ref lCol);
            oLine.Add(oToken);
          }
          else if (Char.IsLetter(astrLines[lLine][lCol]))
          {
            oToken = TokenizeSymbol(astrLines[lLine], lLine, ref lCol);
            // Named numeric constants are replaced by their value and become NUMBER tokens here,
            // so later stages only ever see the literal.
            if (oConstSymTable.ContainsKey(oToken.Value))
            {
              oConst = (CConstantSymbol)oConstSymTable[oToken.Value];
              if (oConst.ILType == EIlType.Enum.NUMBER_TYPE)
              {
                oToken.TokenType = ETokenType.Enum.NUMBER;
                oToken.Value = oConst.Value;
              }
            }
            // Word operators such as "and", "or", "not" and "mod" scan as symbols first and are
            // retyped here. The check is case-insensitive.
            if (this.IsOperator(oToken.Value))
            {
              oToken.TokenType = ETokenType.Enum.OPERATOR;
            }
            oLine.Add(oToken);
          }
          else if (astrLines[lLine][lCol] == m_cComment)
          {
            lCol = astrLines[lLine].Length;
          }
          else
          {
            // Column is zero-based here while Line is reported one-based.
            this.m_oErrResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_CHARACTER;
            this.m_oErrResult.Line = lLine + 1;
            this.m_oErrResult.Column = lCol;
            this.m_oErrResult.Length = 1;
            this.m_oErrResult.Value = astrLines[lLine][lCol].ToString();
          }
          // Breaked out of the inner loop if there is an error.
          if (this.m_oErrResult.Failed)
          {
            if (!bInverifiedBegin)
            {
              return m_oErrResult;
            }
            else
            {
              ResetErrorInfo();
              break;
            }
          }
        }
        // The opening line of an unverified section is not stored, and blank or comment-only lines
        // are dropped.
        if (!bInverifiedBegin)
        {
          if (IsBeginUnverified(oLine) == true)
          {
            bInverifiedBegin = true;
          }
          else if (oLine.Count > 0)
          {
            m_oTokens.Add(oLine);
          }
        }
        else if (bInverifiedBegin)
        {
          // Until a line containing exactly the tokens "End Unverified" appears, each raw line is
          // kept unchanged as one UNVERIFIED_PERL token, with column 1 or 0 for an empty line.
          if (IsEndUnverified(oLine))
          {
            bInverifiedBegin = false;
          }
          else
          {
            oToken = new CToken();
            oToken.Initialize(ETokenType.Enum.UNVERIFIED_PERL, lLine + 1, astrLines[lLine].Length > 0 ? 1 : 0);
            oToken.Value = astrLines[lLine];
            oLine = new ArrayList();
            oLine.Add(oToken);
            m_oTokens.Add(oLine);
          }
        }
      }

      if (bInverifiedBegin)
      {
        this.m_oErrResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_BEGIN_UNVERIFIED_WITHOUT_END;
        // lLine equals the number of lines after the loop, which is the one-based number of the
        // last line.
        this.m_oErrResult.Line = lLine;
        this.m_oErrResult.Column = 0;
        this.m_oErrResult.Length = 0;
        return m_oErrResult;
      }
      return new CParseResult();
    }

    /// <summary>
    /// This is the class constructor. 
    /// </summary>
    public CTokenizer()
    {
      this.m_oTokens = null;
      ResetErrorInfo();
    }

    /// <summary>
    /// Determines if the string passed in is in the alphabet (A-Z).
    /// </summary>
    private bool IsAlpha(string strChar)
    {
      return (Char.IsLetter(strChar[0]));
    }

    private bool IsBeginUnverified(ArrayList oTokens)
    {
      CToken oToken;
      bool bIsBeginUnverified = false;

      if (oTokens.Count == 3)
      {
        oToken = (CToken)oTokens[0];
        if (oToken.TokenType == ETokenType.Enum.SYMBOL && String.Compare(oToken.Value, m_strBegin, true) == 0)
        {
          oToken = (CToken)oTokens[1];
          if (oToken.TokenType == ETokenType.Enum.SYMBOL && String.Compare(oToken.Value, m_strUnverified, true) == 0)
          {
            oToken = (CToken)oTokens[2];
            if (oToken.TokenType == ETokenType.Enum.SYMBOL && String.Compare(oToken.Value, m_strPerl, true) == 0)
            {
              bIsBeginUnverified = true;
            }
          }
        }
      }
      return (bIsBeginUnverified);
    }

    private bool IsEndUnverified(ArrayList oTokens)
    {
      CToken oToken;
      bool bIsEndUnverified = false;

      if (oTokens.Count == 2)
      {
        oToken = (CToken)oTokens[0];
        if (oToken.TokenType == ETokenType.Enum.SYMBOL && String.Compare(oToken.Value, m_strEnd, true) == 0)
        {
          oToken = (CToken)oTokens[1];
          if (oToken.TokenType == ETokenType.Enum.SYMBOL && String.Compare(oToken.Value, m_strUnverified, true) == 0)
          {
            bIsEndUnverified = true;
          }
        }
      }
      return (bIsEndUnverified);
    }

    /// <summary>
    /// Determines if the string passed in is an operator.
    /// </summary>
    private bool IsOperator(string strOp)
    {
      switch (strOp.ToLower())
      {
        case "+":
        case "-":
        case "*":
        case "/":
        case "(":
        case ")":
        case "<>":
        case "<=":
        case ">=":
        case "<":
        case ">":
        case "=":
        case "&":
        case "or":
        case "and":
        case "not":
        case "mod":
        case "^":
        case ",":
          return true;
      }
      return false;
    }

    /// <summary>
    /// This method resets the error info.  It should be called before tokenizing or parsing.
    /// </summary>
    private void ResetErrorInfo()
    {
      this.m_oErrResult = new CParseResult();
    }

    /// <summary>
    /// Create a numeric token.  Currently all numbers are assumed to be positive.
    /// </summary>
    /// <param name="lLine">Line where the number was found.</param>
    /// <param name="lCol">Column where the numer was found.  This is passed by reference.</param>
    /// <returns>The token that was found by the tokenizer.</returns>
    private CToken TokenizeNumber(string strLine, int lLine, ref int lCol)
    {
      StringBuilder sb = new StringBuilder();
      bool bDecimalFound = false;
      char cChar;
      CToken oToken = new CToken();

      // Token Line is zero-based here, unlike the one-based Line on errors and on Perl tokens.
      oToken.Initialize(ETokenType.Enum.NUMBER, lLine, lCol);
      // Only the first decimal point belongs to the number. "1.2.3" gives "1.2", and the second
      // "." then starts a new number token.
      while (lCol < strLine.Length)
      {
        cChar = strLine[lCol];
        if (Char.IsDigit(cChar))
        {
          sb.Append(cChar);
        }
        else if (cChar == m_cDecimal && !bDecimalFound)
        {
          bDecimalFound = true;
          sb.Append(cChar);
        }
        else
        {
          // Don't increment the column since we want to start reading with this character on the next parse.
          break;
        }
        ++lCol;
      }
      oToken.Value = sb.ToString();
      return (oToken);
    }

    /// <summary>
    /// Reads an operator.  This method is greedy, so >==+2 is parsed as >= = + 2.
    /// </summary>
    /// <param name="lLine">Line where the number was found.</param>
    /// <param name="lCol">Column where the numer was found.  This is passed by reference.</param>
    /// <returns>The token that was found by the tokenizer.</returns>
    private CToken TokenizeOperator(string strLine, int lLine, ref int lCol)
    {
      CToken oToken = new CToken();
      StringBuilder sb = new StringBuilder();

      oToken.Initialize(ETokenType.Enum.OPERATOR, lLine, lCol);
      sb.Append(strLine[lCol]);
      ++lCol;
      while (lCol < strLine.Length)
      {
        // Characters are added only while the longer text is still an operator. "<>" joins into
        // one token, but "=<" splits into "=" and "<".
        if (!IsOperator(sb.ToString() + strLine[lCol].ToString()))
          break;

        sb.Append(strLine[lCol]);
        ++lCol;
      }
      oToken.Value = sb.ToString();

      return (oToken);
    }

    /// <summary>
    /// Create a token that represents a quoted string.
    /// </summary>
    /// <param name="lLine">Line where the string was found.</param>
    /// <param name="lCol">Column where the string was found.  This is passed by reference.</param>
    private CToken TokenizeString(string strLine, int lLine, ref int lCol)
    {
      CToken oToken = new CToken();
      char cChar;

      oToken.Initialize(ETokenType.Enum.STRING, lLine, lCol);

      // Skip over beginning double quote.
      ++lCol;

      StringBuilder sb = new StringBuilder();
      bool bClosingQuoteFound = false;
      while (lCol < strLine.Length)
      {
        cChar = strLine[lCol];
        if (cChar == m_cQuote)
        {
          // Escapes
          if (lCol + 1 < strLine.Length)
          {
            // A doubled quote inside a string is an escape and adds a single quote to the value.
            // For example "a""b" gives a"b.
            if (strLine[lCol + 1] == m_cQuote)
            {
              ++lCol;
            }
            else
            {
              bClosingQuoteFound = true;
              ++lCol;
              break;
            }
          }
          else
          {
            bClosingQuoteFound = true;
            ++lCol;
            break;
          }
        }
        sb.Append(cChar);
        ++lCol;
      }

      // An unterminated string sets the error, but the token with the text gathered so far is
      // still returned and added to the line.
      if (!bClosingQuoteFound)
      {
        this.m_oErrResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_QUOTES;
        this.m_oErrResult.Column = oToken.Column;
        this.m_oErrResult.Line = oToken.Line + 1;
        this.m_oErrResult.Length = 1;
      }
      oToken.Value = sb.ToString();

      return (oToken);
    }

    /// <summary>
    /// Creates a symbol from the current token.
    /// </summary>
    private CToken TokenizeSymbol(string strLine, int lLine, ref int lCol)
    {
      StringBuilder sb = new StringBuilder();
      string strChar = "";
      CToken oToken = new CToken();

      oToken.Initialize(ETokenType.Enum.SYMBOL, lLine, lCol);
      while (lCol < strLine.Length)
      {
        strChar = strLine[lCol].ToString();
        // Symbols start with a letter and may go on with letters, characters that IsDouble
        // accepts, and underscores.
        if (!IsAlpha(strChar) && !GlobalMethods.IsDouble(strChar, false) && strChar != "_")
          break;

        sb.Append(strChar);
        ++lCol;
      }
      oToken.Value = sb.ToString();
      return oToken;
    }
  }
}
