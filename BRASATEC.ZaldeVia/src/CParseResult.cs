/*
 * Holds the outcome of parsing one script: an error code, the token or name involved (Value), its
 * position as line and column plus a length, a warning flag, and the left and right operand types
 * used in type-mismatch messages. Succeeded is derived state: the Error setter recomputes it and
 * nothing else outside the constructor can change it. ErrorMessage turns the current code into
 * user-facing text, inserting Value where the message names a symbol or operator. LineColToIdx
 * converts the stored Line/Column pair into a character offset within the source text.
 */
using System;
using BRASATEC;

namespace BRASATEC.ZaldeVia
{
public class CParseResult
{
  /// <summary>
  /// PE_NONE is the first member and so has value 0. That makes it the default of m_enumError,
  /// which agrees with the constructor setting Succeeded to true.
  /// </summary>
  public enum ENUM_PARSE_ERROR
  {
    PE_NONE,
    PE_INVALID_COMMA,
    PE_MISMATCHED_PARENTHESIS,
    PE_BINARY_OPERATOR_REQUIRES_EXPRESSIONS,
    PE_UNARY_OPERATOR_REQUIRES_EXPRESSION,
    PE_INVALID_NUMBER_OF_PARAMETERS,
    PE_INVALID_OPERATOR,
    PE_INVALID_EXPRESSION,
    PE_OPERAND_WITHOUT_OPERATOR,
    PE_BEGIN_UNVERIFIED_WITHOUT_END,
    PE_INVALID_CHARACTER,

    PE_MISMATCHED_QUOTES,
    PE_SYNTAX_ERROR,
    PE_UNDEFINED_SYMBOL,
    PE_BINARY_OPERATOR_REQUIRES_STRING,
    PE_BINARY_OPERATOR_REQUIRES_NUMERIC,
    PE_BINARY_OPERATOR_REQUIRES_BOOLEAN,
    PE_BINARY_OPERATOR_REQUIRES_SAME_TYPE,

    PE_UNARY_OPERATOR_REQUIRES_NUMERIC,
    PE_UNARY_OPERATOR_REQUIRES_BOOLEAN,
    PE_UNARY_OPERATOR_INVALID_TYPE,

    PE_UNDEFINED_FUNCTION_CALL,
    PE_AMBIGUOUS_FUNCTION_DEFINITION,
    PE_INVALID_FUNCTION_ARGUMENTS,
    PE_UNRESOLVED_EXPRESSION_TYPE,

    PE_UNDEFINED_PARENT_LIST,
    PE_UNDEFINED_REFERENCED_PARENT_LIST,
    PE_DIFFERENT_PARENT_LISTS,
    PE_INVALID_PARENT_LIST,
    PE_EMPTY_INSTRUCTIONS,

    PE_UNDEFINED_SYMBOL_DOT_NOTATION_VALUE_EXCEEDS_PERMITTED,
    PE_UNDEFINED_SYMBOL_DOT_NOTATION_DIFFERENT_NUMBER,
    PE_UNDEFINED_SYMBOL_DOT_NOTATION_NOT_CONTAINED_IN_LOOP
  };

  #region Constructors

  /// <summary>
  /// Line and Column are left at 0 and the error at PE_NONE. Length defaults to 1, a one-character
  /// span.
  /// </summary>
  public CParseResult()
  {
    Value = "";
    Length = 1;
    Succeeded = true;
    LeftSide = EIlType.Enum.UNDEFINED;
    RightSide = EIlType.Enum.UNDEFINED;
  }

  #endregion

  #region Instance Methods

  public int LineColToIdx(string strText)
  {
    int nIdx = 0;
    string[] astrLines = strText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

    for (int i = 0; i <= astrLines.GetUpperBound(0); i++)
    {
      // Each earlier line contributes its characters plus one separator, because Split removed the
      // separators from the pieces.
      if (i < Line)
      {
        nIdx += astrLines[i].Length + Environment.NewLine.Length;
      }
      else if (i == Line)
      {
        // A zero or negative Column leaves the offset at the start of the line.
        if (Column > 0)
        {
          nIdx += Column;
        }

        // Stopping here keeps later lines out of the count.
        break;
      }
    }

    return nIdx;
  }
  #endregion

  #region Instance Properties

  public int Column { get; set; }

  private ENUM_PARSE_ERROR m_enumError;
  /// <summary>
  /// Setting Error is the only way to change Succeeded outside the constructor; assigning PE_NONE
  /// again makes the result succeed.
  /// </summary>
  public ENUM_PARSE_ERROR Error
  {
    get { return m_enumError; }
    set { m_enumError = value; Succeeded = m_enumError == ENUM_PARSE_ERROR.PE_NONE; }
  }

  /// <summary>
  /// Messages without a placeholder ignore Value, so it only needs to be set for codes whose text
  /// names a symbol, operator or function.
  /// </summary>
  public string ErrorMessage
  {
    get
    {
      string strMessage = "";

      switch (m_enumError)
      {
        case ENUM_PARSE_ERROR.PE_NONE:
          strMessage = "";
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_COMMA:
          strMessage = "Invalid use of comma.";
          break;

        case ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS:
          strMessage = "Mismatched parenthesis.";
          break;

        case ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_EXPRESSIONS:
          strMessage = String.Format("The binary operator '{0}' requires expressions on both the left and right sides.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_EXPRESSION:
          strMessage = String.Format("The unary operator '{0}' must be followed by an expression.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_NUMBER_OF_PARAMETERS:
          strMessage = String.Format("'{0}' has an invalid number of parameters.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_OPERATOR:
          strMessage = String.Format("'{0}' is an invalid operator.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_EXPRESSION:
          strMessage = String.Format("'{0}' is an invalid expression.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_OPERAND_WITHOUT_OPERATOR:
          strMessage = "Operand without operator.";
          break;

        case ENUM_PARSE_ERROR.PE_BEGIN_UNVERIFIED_WITHOUT_END:
          strMessage = "Begin Unverified Perl without End Unverified.";
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_CHARACTER:
          strMessage = String.Format("'{0}' is an invalid character.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_MISMATCHED_QUOTES:
          strMessage = "Mismatched quotes.";
          break;

        case ENUM_PARSE_ERROR.PE_SYNTAX_ERROR:
          strMessage = "Syntax error.";
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL:
          strMessage = String.Format("The symbol '{0}' does not exist.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_STRING:
          strMessage = String.Format("The binary operator '{0}' requires string expressions on both the left and right sides.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_NUMERIC:
          strMessage = String.Format("The binary operator '{0}' requires numeric expressions on both the left and right sides.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_BOOLEAN:
          strMessage = String.Format("The binary operator '{0}' requires boolean expressions on both the left and right sides.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_SAME_TYPE:
          // Operand types are named only when both sides have been set. Either one left at the
          // constructor's UNDEFINED falls back to the generic wording.
          if (LeftSide != EIlType.Enum.UNDEFINED && RightSide != EIlType.Enum.UNDEFINED)
          {
            strMessage = String.Format("The binary operator '{0}' requires the same type on both the left and right sides. You have a {1} on the left side and a {2} on the right.",
              Value, EIlType.EnumToQuickInfo(LeftSide), EIlType.EnumToQuickInfo(RightSide));
          }
          else
          {
            strMessage = String.Format("The binary operator '{0}' requires the same type on both the left and right sides.", Value);
          }

          break;

        case ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_NUMERIC:
          strMessage = String.Format("The unary operator '{0}' must be followed by a numeric expression.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_BOOLEAN:
          strMessage = String.Format("The unary operator '{0}' must be followed by a boolean expression.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_INVALID_TYPE:
          strMessage = String.Format("The unary operator '{0}' is followed by an unsupported type.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_FUNCTION_CALL:
          strMessage = String.Format("The function call '{0}' does not exist.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_AMBIGUOUS_FUNCTION_DEFINITION:
          strMessage = String.Format("The function definition '{0}' or function arguments are ambiguous.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_FUNCTION_ARGUMENTS:
          strMessage = String.Format("The function call '{0}' contains an invalid number of arguments or an argument with an incorrect type.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNRESOLVED_EXPRESSION_TYPE:
          strMessage = String.Format("The expression type '{0}' could not be resolved.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_PARENT_LIST:
          strMessage = "The parent list does not exist.";
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_REFERENCED_PARENT_LIST:
          strMessage = String.Format("The referenced symbol '{0}' does not use the same parent list.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_DIFFERENT_PARENT_LISTS:
          strMessage = String.Format("The referenced symbol '{0}' does not use the same parent list.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_INVALID_PARENT_LIST:
          strMessage = "The parent list must be a predefined list.";
          break;

        case ENUM_PARSE_ERROR.PE_EMPTY_INSTRUCTIONS:
          strMessage = "The constructed list instructions may not be empty.";
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_VALUE_EXCEEDS_PERMITTED:
          strMessage = String.Format("The dot notation in the symbol '{0}' uses a number that exceeds the number of items in the list that is associated with the loop.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_DIFFERENT_NUMBER:
          strMessage = String.Format("The number of dots in the symbol '{0}' is not valid.", Value);
          break;

        case ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_NOT_CONTAINED_IN_LOOP:
          strMessage = String.Format("Using dot notation with the symbol '{0}' is not allowed because the symbol is not contained in a loop.", Value);
          break;

        // Every declared error code has its own case, so this branch is reached only by integers
        // cast to the enum outside its declared members.
        default:
          strMessage = "Syntax Error.";
          break;
      }

      return strMessage;
    }
  }

  /// <summary>
  /// Failed is the inverse of Succeeded and so also follows the last Error assignment.
  /// </summary>
  public bool Failed
  {
    get { return !Succeeded; }
  }

  public int Length { get; set; }

  public int Line { get; set; }

  public string Value { get; set; }

  /// <summary>
  /// The private setter keeps Succeeded consistent with Error; callers cannot mark a result as
  /// succeeded while an error code is set.
  /// </summary>
  public bool Succeeded { get; private set; }

  /// <summary>
  /// Warning is independent of Error and Succeeded; nothing in this class reads or sets it.
  /// </summary>
  public bool Warning { get; set; }

  /// <summary>
  /// LeftSide and RightSide are used only in the PE_BINARY_OPERATOR_REQUIRES_SAME_TYPE message.
  /// </summary>
  public EIlType.Enum LeftSide { get; set; }

  public EIlType.Enum RightSide { get; set; }
  #endregion
}
}
