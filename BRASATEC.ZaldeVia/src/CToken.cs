namespace BRASATEC.ZaldeVia
{
  using System;

  /// <summary>
  /// This class stores a single token.
  /// </summary>
  public class CToken
  {
    /// <summary>
    /// A new token starts as UNDEFINED with an empty value until the tokenizer initializes it.
    /// </summary>
    public CToken()
    {
      Value = "";
      TokenType = ETokenType.Enum.UNDEFINED;
    }

    /// <summary>
    /// Returns the column (in the script) where the token was found.
    /// </summary>
    public int Column
    {
      get;
      private set;
    }

    /// <summary>
    /// Returns the line (in the script) where the token was found.
    /// </summary>
    public int Line
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the token type.
    /// </summary>
    public ETokenType.Enum TokenType
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the token value.
    /// </summary>
    public string Value
    {
      get;
      set;
    }

    /// <summary>
    /// Initializes the token.
    /// </summary>
    public void Initialize(ETokenType.Enum enumTokenType, int lLine, int lColumn)
    {
      // Line and Column can only be set here, and TokenizeString reports its errors from these
      // values.
      TokenType = enumTokenType;
      Line = lLine;
      Column = lColumn;
    }
  }
}
