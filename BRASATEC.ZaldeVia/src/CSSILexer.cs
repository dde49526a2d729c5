using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Text;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
    /// The CSSILexer converts BRASATEC code (aka CSSI) text into a stream of tokens that can be understands
	/// by the CSSIParser to correctly create the Intermediate byte codes that run the stack
	/// machine.
	/// </summary>
    public class CSSILexer
    {
        public class BRASATECToken
        {
            internal int Line;
            internal int Column;
            internal string Value;
            internal EExpressionBuilderPrecedence.Enum Precedence;
            internal ETokenType.Enum Type;
            internal CParseResult Result;
            
            public override string ToString()
            {
                return "CLexer.CToken(" + string.Join(",", new object[]{
                        Line,
                        Column,
                        Value,
                        Precedence.ToString(),
                        Type.ToString(),
                        Result.ToString()
                    }) + ")";
            }
            
            internal CToken AsCToken
            {
                get
                {
                    CToken retVal = new CToken();
                    retVal.Initialize(Type, Line, Column);
                    retVal.Value = Value;
                    return retVal;
                }
            }
        }

        /// <summary>
        /// Starts processing of CSSI (text). This function converts the CSSI code into an enumerable list of CSSILexer.BRASATECToken structures that
        /// contain all the information needed to run the CSSI script through the calculating engine.
        /// </summary>
        /// <param name="strCode">String containing the full CSSI script to run</param>
        /// <param name="oSymbolTables">Symbol table that associates string symbols with integer IDs, Built by the host environment</param>
        /// <returns>A collection of CSSILexer.BRASATECToken structures to run on the stack machine</returns>
        internal IEnumerable<BRASATECToken> Tokenize(string strCode, CSymbolTables oSymbolTables)
        {
            BRASATECToken oCurToken = new BRASATECToken();
            int iLine = 0, iCol = 0;
            for (int i = 0; i < strCode.Length; i++)
            {
                bool bFound = false;
                if (char.IsWhiteSpace(strCode[i]))
                {
                    HandleWhiteSpace(strCode, ref i, ref iLine, ref iCol);
                }
                else if (char.IsDigit(strCode[i]) || strCode[i] == '.' && strCode.Length > (i + 1) && char.IsDigit(strCode[i+1]))
                {
                    HandleDigit(strCode, i, out oCurToken);
                    oCurToken.Column = iCol;
                    oCurToken.Line = iLine;
                    iCol = iCol + oCurToken.Value.Length;
                    // Leaves i on the token's last character because the for loop adds one more;
                    // for "12.5" at i=3, i becomes 6.
                    i = i + (oCurToken.Value.Length - 1);
                    bFound = true;
                }
                // We handle these words special, since we mean them to be operators
                else if (RegexOperator.Match(strCode, i) is var match && match.Success && match.Index == i)
                {
                    HandleWordOperator(strCode, i, out oCurToken);
                    oCurToken.Column = iCol;
                    oCurToken.Line = iLine;
                    iCol = iCol + oCurToken.Value.Length;
                    i = i + (oCurToken.Value.Length - 1);
                    bFound = true;
                }
                else if (i + 5 < strCode.Length && strCode.Substring(i, 5).ToLower() == "begin" // ignore case comparison
                    && RegexBeginUnv.Match(strCode, i) is var beginMatch && beginMatch.Success && beginMatch.Index == i)
                {
                    // May move i past the whole block and update line and column itself, so the
                    // outer loop must not advance them again here.
                    HandleUnverifiedPerl(strCode, ref i, ref iLine, ref iCol, ref bFound, ref oCurToken);
                }
                else if (char.IsLetter(strCode[i]))
                {
                    HandleSymbol(strCode, i, out oCurToken);
                    oCurToken.Column = iCol;
                    oCurToken.Line = iLine;
                    iCol = iCol + oCurToken.Value.Length;
                    i = i + (oCurToken.Value.Length - 1);
                    bFound = true;

                    // A constant symbol will be changed to a type of NUMBER 
                    // from its symbol name.  No need to leave a constant in the
                    // token stream.
                    CheckConstantSymbol(oSymbolTables, oCurToken);
                }
                else if (strCode[i] == '"')
                {
                    bFound = true;
                    // On success i ends on the closing quote; on a missing close quote i is left
                    // on the opening quote and the error token stops the parser.
                    HandleString(strCode, ref i, iLine, ref iCol, out oCurToken);
                }
                else if (strCode[i] == '\'')
                {
                    // Whole line, this is a comment, skip to the end
                    Match whole = Regex.Match(strCode.Substring(i), "\r?\n");
                    if (whole.Success)
                    {
                        iLine++;
                        iCol = 0;
                        i = i + (whole.Index  + whole.Length - 1);
                    }
                    else i = strCode.Length - 1;
                }
                else
                {
                    bFound = true;
                    // Anything not matched above lands here; unknown characters become error
                    // tokens rather than being dropped.
                    HandleOperator(strCode, ref i, iLine, ref iCol, out oCurToken);
                    oCurToken.Line = iLine;
                }
                if (bFound)
                {
                    yield return oCurToken;
                }
            }
        }
    
    	/// <summary>
    	/// Checks all of the symbols for constants. Constants represent a list of symbols that are intended to have 
    	/// static, unchanging values.
    	/// </summary>
    	/// <param name="oSymbolTables">The symbol table that is used to execute the script. This is built in the host environment.</param>
    	/// <param name="token">The token that is being tested for a matching symbol.</param>
    	private static void CheckConstantSymbol(CSymbolTables oSymbolTables, BRASATECToken token)
        {
            // Only number constants are replaced; other constant types leave the token as a
            // symbol.
            CConstantSymbol oConst = (CConstantSymbol)oSymbolTables.ConstantSymbolTable[token.Value];
            
            // If it's a constant, store the value as a number instead of storing
            // it as a symbol (which will need to be looked up again later).
            if (oConst != null)
            {
                if (oConst.ILType == EIlType.Enum.NUMBER_TYPE)
                {
                    token.Type = ETokenType.Enum.NUMBER; // Change the token's type...
                    token.Value = oConst.Value;
                }
            }
        }

    	/// <summary>
    	/// Static function call to lex an operation. This function will convert a set of operators into it's own series of tokens.
    	/// </summary>
    	/// <param name="strCode">The entire code that was sent in. This contains all of the source items.</param>
    	/// <param name="i">The index to start lexing at.</param>
    	/// <param name="iLine">The source line this operators was found on.</param>
    	/// <param name="iCol">The column that the operator was found on.</param>
        private static void HandleOperator(string strCode, ref int i, int iLine, ref int iCol, out BRASATECToken token)
        {
            // Line is not set here for known operators; the caller assigns it afterwards.
            token = new BRASATECToken() { Column = iCol, Type = ETokenType.Enum.OPERATOR, Result = new CParseResult() };
            switch (strCode[i])
            {
                case '+':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.ADD;
                    token.Value = strCode[i].ToString();
                    break;
                case '-':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.ADD;
                    token.Value = strCode[i].ToString();
                    break;
                case '*':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.MULTIPLY;
                    token.Value = strCode[i].ToString();
                    break;
                case '/':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.MULTIPLY;
                    token.Value = strCode[i].ToString();
                    break;
                case '^':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.POWER;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case '(':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case ')':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case '=':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.EQUAL;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case ',':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case '&':
                    token.Precedence = EExpressionBuilderPrecedence.Enum.ADD;
                    token.Value = strCode[i].ToString(); ;
                    break;
                case '<':
                    // Two-character forms "<=" and "<>" consume the second character by advancing
                    // i; "<>" gets the same precedence as "=".
                    if (i+1 < strCode.Length)
                    {
                        switch (strCode[i + 1])
                        {
                            case '=':
                                token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                                token.Value = strCode.Substring(i, 2);
                                i++;
                                break;
                            case '>':
                                token.Precedence = EExpressionBuilderPrecedence.Enum.EQUAL;
                                token.Value = strCode.Substring(i, 2);
                                i++;
                                break;
                            default:
                                token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                                token.Value = strCode[i].ToString(); ;
                                break;
                        }
                    }
                    else
                    {
                        token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                        token.Value = strCode[i].ToString();
                    }
                    break;
                case '>':
                    if (i + 1 < strCode.Length) {

                        if (strCode[i + 1] == '=')
                        {
                            token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                            token.Value = strCode.Substring(i, 2);
                            i++;
                        }
                        else
                        {
                            token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                            token.Value = strCode[i].ToString();
                        }
                    }
                    else {
                        token.Precedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                        token.Value = strCode[i].ToString();
                    }
                    break;
                default:
                    {
                        // Value stays null so the column advances by one below; the offending
                        // character goes into the result for the error report.
                        token.Column = iCol;
                        token.Line = iLine;
                        token.Result.Value = strCode[i].ToString();
                        token.Result.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_CHARACTER;
                        break;
                    }
            }
            // Columns advance by the text length, so "<=" moves two columns and an invalid
            // character one.
            if (token.Value == null)
                iCol++;
            else iCol += token.Value.Length;
        }

        private static readonly Regex RegexBeginUnv = new Regex(@"\bbegin\s+unverified\s+perl\b", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex RegexEndUnv = new Regex(@"\bend\s+unverified\b", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Atomic group with word boundaries matches these words in any case and only as whole
        /// words.
        /// </summary>
        private static readonly Regex RegexOperator = new Regex(@"\b(?>and|or|mod|not|xor)\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		
    	/// <summary>
    	/// Processes any whitespace that is encountered in the CSSI script. Mainly updates the line number, column and any
    	/// carraige return items read in.
    	/// </summary>
    	/// <param name="strCode">The code that is currently being lexed.</param>
    	/// <param name="iPos">The position in the string that the current line start at.</param>
    	/// <param name="iLine">This is the parameter that is updated with the current line number.</param>
    	/// <param name="iCol">The column position that is being updated.</param>
        private static void HandleWhiteSpace(string strCode, ref int iPos, ref int iLine, ref int iCol)
        {
            switch(strCode[iPos])
            {
                case '\n': iCol = 0; iLine++; break;
                case '\r': 
                    // A "\r\n" pair counts as one line break: iPos skips the "\n" so it is not
                    // counted again.
                    if (iPos+1 < strCode.Length && strCode[iPos+1] == '\n')
                    {
                        iCol = 0;
                        iPos = iPos + 1;
                        iLine++;
                    }
                    else
                    {
                        iCol = 0;
                        iLine++;
                    }
                    break;
                default: iCol++; break;
            }
        }
    	/// <summary>
    	/// Processes a number that is found in the CSSI text.
    	/// </summary>
    	/// <param name="strCode">The code that is currently being lexed.</param>
    	/// <param name="iPos">The position in the string that the current line start at.</param>
        private static void HandleDigit(string strCode, int iPos, out BRASATECToken token)
        {
            int i = iPos + 1;
            // Any run of digits and dots is taken, so "1.2.3" becomes one token; checking its
            // format is left to later stages.
            while (i < strCode.Length && (char.IsDigit(strCode[i]) || strCode[i] == '.')) {
                i++;
            }
            token = new BRASATECToken { 
                        Precedence = EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE,
                        Type = ETokenType.Enum.NUMBER, 
                        Value = strCode.Substring(iPos, i-iPos),
                        Result = new CParseResult()
                    };
        }

		/// <summary>
		/// Processes all of the symbols that are found in the CSSI text.
		/// </summary>
		/// <param name="strCode">The code that is currently being lexed.</param>
		/// <param name="iPos">The position in the string that the current line start at.</param>
        private static void HandleSymbol(string strCode, int iPos, out BRASATECToken token)
        {
        	// Read the symbol one character at a time
            int i = iPos + 1;
            // Dots and underscores may follow the first letter, so "a.b_c" is one symbol.
            while (i < strCode.Length && (char.IsLetterOrDigit(strCode[i]) || strCode[i] == '_' || strCode[i] == '.'))
            {
                i++;
            }
            token = new BRASATECToken { 
                Precedence = EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE,
                Type = ETokenType.Enum.SYMBOL, 
                Value = strCode.Substring(iPos, i-iPos), 
                Result = new CParseResult() 
            };
        }
		
		/// <summary>
		/// Processes all of the strings that are found in the CSSI text.
		/// </summary>
		/// <param name="strCode">The code that is currently being lexed.</param>
		/// <param name="i">The position to start processing at.</param>
		/// <param name="iLine">TThe line number for the string.</param>
		/// <param name="iCol">The column for where the string started at.</param>
        private static void HandleString(string strCode, ref int i, int iLine, ref int iCol, out BRASATECToken token)
        {
            token = new BRASATECToken()
                        {
                            Column = iCol,
                            Line = iLine,
                            Precedence = EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE,
                            Type = ETokenType.Enum.STRING,
                            Result = new CParseResult()
                        };
            int j = i + 1;
            StringBuilder sb = new StringBuilder();
            bool found = false;
            while (j < strCode.Length)
            {
                if (strCode[j] == '"')
                {
                    if (j +1< strCode.Length)
                    {
                        // A doubled quote inside a string stands for one quote character: "a""b"
                        // gives a"b.
                        if (strCode[j + 1] == '"')
                        {
                            j++;
                            sb.Append(strCode[j]);
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        found = true;
                        break;
                    }
                }
                else sb.Append(strCode[j]);
                j++;
            }
            if (found)
            {
                token.Value = sb.ToString();

                // Two is added for the surrounding quotes; doubled inner quotes are counted once,
                // so the column drifts by one per escaped quote.
                iCol += token.Value.Length + 2;
                i = j;
            }
            else
            {
                token.Result.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_QUOTES;
                token.Result.Column = iCol;
                token.Result.Line = iLine;
                token.Result.Length = 1;
            }
        }

        private static void HandleWordOperator(string strCode, int iPos, out BRASATECToken token)
        {
            Match match = RegexOperator.Match(strCode, iPos);

            token = new BRASATECToken();
            // The match is lowered so the case-insensitive regex result maps onto these lowercase
            // labels.
            switch (match.Value.ToLower())
            {
                case "and":
                    token.Precedence = EExpressionBuilderPrecedence.Enum.AND;
                    break;
                case "or":
                    token.Precedence = EExpressionBuilderPrecedence.Enum.OR;
                    break;
                case "xor":
                    token.Precedence = EExpressionBuilderPrecedence.Enum.XOR;
                    break;
                case "mod":
                    token.Precedence = EExpressionBuilderPrecedence.Enum.MULTIPLY; // Same as modular division
                    break;
                case "not":
                    token.Precedence = EExpressionBuilderPrecedence.Enum.NEGATIVE;
                    break;
            }
            token.Type = ETokenType.Enum.OPERATOR;
            token.Result = new CParseResult();
            token.Value = match.Value;
        }

        private static void HandleUnverifiedPerl(string strCode, ref int i, ref int iLine, ref int iCol, ref bool bFound, ref BRASATECToken token)
        {
            Match match = RegexBeginUnv.Match(strCode, i);
            // Is this start of unverified string?
            if (match.Success && match.Index == i)
            {
                // Start looking for "End Unverified" type token
                int iStart = i + match.Length;
                // The search for the end phrase starts after the begin phrase and takes the first
                // match, so blocks cannot nest.
                Match end = RegexEndUnv.Match(strCode, iStart);
                if (end.Success)
                {
                    token = new BRASATECToken()
                    {
                        Line = iLine,
                        Column = iCol,
                        Precedence = EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE,
                        Type = ETokenType.Enum.UNVERIFIED_PERL,
                        Result = new CParseResult(),
                        Value = strCode.Substring(iStart, end.Index-iStart)
                    };
                    bFound = true;
                    // Update the line count
                    int iEnd = end.Index + end.Length;
                    // Split covers the whole block from "begin" to the end phrase; the last
                    // piece's length gives the column after the block.
                    string[] parts = Regex.Split(strCode.Substring(i, iEnd - i), @"\r?\n");
                    iLine += parts.Length - 1;
                    iCol = (parts.Length == 1 ? iCol : 0) + parts[parts.Length-1].Length;
                    /// Update the i index
                    i = iEnd - 1;
                }
                else
                {
                    token = new BRASATECToken()
                    {
                        Result = new CParseResult(){
                            Column = iCol,
                            Line = iLine,
                            Length = match.Length,
                            Error = CParseResult.ENUM_PARSE_ERROR.PE_BEGIN_UNVERIFIED_WITHOUT_END
                        }
                    };
                    string[] parts = null;
                    if (i > match.Length)
                    {
                        parts = Regex.Split(strCode.Substring(i), @"\r?\n");
                    }
                    else
                    {
                        parts = Regex.Split(strCode.Substring(i, match.Length - i), @"\r?\n");
                    }
                    iLine += parts.Length;
                    iCol = parts[parts.Length - 1].Length;
                    // Resuming just after the begin phrase lets lexing continue, though the error
                    // token makes the parser stop.
                    i = iStart;
                    bFound = true;
                }
            }
        }
    }
}
