/*
 * Holds generation logic per field, as a map from field name to a list of alternative option
 * strings, and evaluates one option at a time through a Perl runtime. Compute picks an option,
 * handles IGNORE() and STOP() itself, and passes any other option plus SubmittedAnswers to
 * Perltools. VerifyValueLogic and ValuesToLogic prepare user value text the same way.
 * VerifyParenthesesAndCleanupWhiteSpace drops whitespace and checks brackets with a SyntaxEditor
 * token stream, RemoveExtraParenthesesAndMarkUnverified swaps unverified Perl blocks for
 * placeholders and removes free-standing parentheses, and RxValidSeparator splits the result into
 * options. ValuesToLogic then parses each option and rewrites the IL as logic text through the
 * Il*ToDgLogic methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PerlRuntime;
using System.Collections;
using ActiproSoftware.SyntaxEditor;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia
{
    public class CDataGeneratorFieldLogic
    {
        /// <summary>
        /// Each list holds alternatives for one field, and Compute uses one of them per call.
        /// </summary>
        public Dictionary<string, List<string>> Logic { get; private set; }
        /// <summary>
        /// Sent to Perl on every evaluation; Clone copies it into a new dictionary.
        /// </summary>
        public Dictionary<string, string> SubmittedAnswers { get; private set; }

        /// <summary>
        /// Token IDs of the DGScriptLanguage lexer, used to find matching parentheses and the
        /// unverified block delimiters.
        /// </summary>
        private const int OpenParenthesisTokenId = 503;
        private const int CloseParenthesisTokenId = 504;
        private const int UnverifiedBeginTokenId = 514;
        private const int UnverifiedEndTokenId = 515;

        /// <summary>
        /// Used with Split, so each matched comma is dropped and the text between matches becomes
        /// one option; commas the lookahead rejects stay inside their option.
        /// </summary>
        static private readonly Regex RxValidSeparator = new Regex("," +    // Find a comma (separating regexes will always have commas)
            // Check if it also has a ":" outside of quotes or parentheses after it, meaning it also precedes a range
            @"(?=(?:[^(""]*(?:\(|""|\n)?:[^)""|\n]*(?:\)|""))*(?![^(""]*(?:\)|""|\n)))");

        /// <summary>
        /// Matches a "(" with no word characters before it, so "(1-5)" matches but the call
        /// parenthesis in "INTEGER(1,5)" does not.
        /// </summary>
        static private readonly Regex RxInvalidParentheses = new Regex(@"(?<!\w+)\(" +
            // Lookahead that makes sure it's not within quotes
            @"(?=(?:[^""]*" + "\"" + @"[^""]*"")*(?![^""]*""))");

        /// <summary>
        /// Case-insensitive and allows any whitespace between the words, so "BEGIN   Unverified
        /// PERL" also matches.
        /// </summary>
        static private readonly Regex RxBeginUnv = new Regex(@"\bbegin\s+unverified\s+perl\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        static private readonly Regex RxEndUnv = new Regex(@"\bend\s+unverified\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Stores the caller's dictionary itself, not a copy; SubmittedAnswers starts empty.
        /// </summary>
        public CDataGeneratorFieldLogic(Dictionary<string, List<string>> logic)
        {
            Logic = logic;
            SubmittedAnswers = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns true with strResult null when the field has no logic, or when the chosen option
        /// is IGNORE() or STOP(); otherwise it returns the result of ComputeLogic.
        /// </summary>
        public bool Compute(XElement xml, Random random, string strFieldName, int respondentnumber, int pagenumber,
            out string strResult, out bool bIgnore, out bool bStop)
        {
            strResult = null;
            bIgnore = false;
            bStop = false;

            List<string> listLogicOptions;
            if (Logic.TryGetValue(strFieldName, out listLogicOptions))
            {
                string strLogic = listLogicOptions[0];

                // With a single option no number is drawn, so the Random sequence only advances
                // for fields that have alternatives.
                if (listLogicOptions.Count > 1)
                {
                    strLogic = listLogicOptions[random.Next(listLogicOptions.Count)];
                }

                // Exact string match on the forms that IlFunctionCallToDgLogic emits; any other
                // spelling goes to Perl.
                if (strLogic == "IGNORE()")
                {
                    bIgnore = true;
                }
                else if (strLogic == "STOP()")
                {
                    bStop = true;
                }
                else
                {
                    return ComputeLogic(xml, random, strFieldName, respondentnumber, pagenumber, strLogic, out strResult);
                }
            }
            return true;
        }

        /// <summary>
        /// A false return means strResult holds an error message or is null, so callers must check
        /// the return value before using strResult as a value.
        /// </summary>
        public bool ComputeLogic(XElement xml, Random random, string strFieldName, int respondentnumber, int pagenumber, string strLogic, out string strResult)
        {
            // A new Perltools instance is created and disposed for each evaluation.
            using (var perl = new Perltools())
            {
                try
                {
                    strResult = perl.GetDataGeneratorLogicValue(xml.ToString(), random, strFieldName,
                        respondentnumber, pagenumber, SubmittedAnswers, strLogic);
                }
                catch (ApplicationException exAppError)
                {
                    // Only these two exception types become error results; any other exception
                    // reaches the caller.
                    strResult = exAppError.Message;
                    return false;
                }
                catch (PerlException exPerl)
                {
                    strResult = exPerl.Message;
                    return false;
                }
            }

            if (strResult == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies each option list and the answers dictionary, so editing the clone's lists does
        /// not change the original.
        /// </summary>
        public CDataGeneratorFieldLogic Clone()
        {
            return new CDataGeneratorFieldLogic(new Dictionary<string, List<string>>())
            {
                SubmittedAnswers = new Dictionary<string, string>(SubmittedAnswers),
                Logic = new Dictionary<string, List<string>>(Logic.ToDictionary(kvp => kvp.Key, kvp => new List<string>(kvp.Value))),
            };
        }

        /// <summary>
        /// Empty or null logic counts as valid. Otherwise it prepares the text like ValuesToLogic,
        /// then parses and type-checks each option and reports the first error it finds.
        /// </summary>
        public static bool VerifyValueLogic(CSSIParser oParser, CTypeChecker oTypeChecker, CSymbolTables oSymbolTables, string strLogic, out string strError)
        {
            strError = null;
            if (string.IsNullOrEmpty(strLogic))
            {
                return true;
            }
            // A fresh editor supplies the DG script lexer for the token-stream and parenthesis
            // work below.
            var editor = new SyntaxEditor
            {
                Document =
                {
                    Language = CGlobalVariables.Singleton.DGScriptLanguage,
                }
            };

            // On failure, strError already holds the line and column of the problem.
            if (!VerifyParenthesesAndCleanupWhiteSpace(editor, ref strLogic, out strError))
            {
                return false;
            }

            Dictionary<string, string> placeHolders;
            strLogic = RemoveExtraParenthesesAndMarkUnverified(strLogic, editor, out placeHolders);

            // This assumes that all logic errors (e.g. mismatched parentheses) are handled above. Else we have endless recursion
            var listOptions = RxValidSeparator.Split(strLogic);

            foreach (var strOption in listOptions)
            {
                if (!string.IsNullOrWhiteSpace(strOption))
                {
                    string strCleanedOption = strOption;
                    // If an option contains a placeholder, only the stored unverified block text
                    // is checked for that option.
                    var placeholderMatch = Regex.Match(strOption, "_____PLACEHOLDER\\d+_____");
                    if (placeholderMatch.Success)
                    {
                        strCleanedOption = placeHolders[placeholderMatch.Value];
                    }
                    var result = oParser.Parse(strCleanedOption, oSymbolTables);
                    if (result.Failed)
                    {
                        strError = result.ErrorMessage;
                        return false;
                    }

                    // Type-checks the IL from the Parse call just above, so the two calls must
                    // stay in this order.
                    result = oTypeChecker.TypeCheck(oParser.IL, oSymbolTables);
                    if (result.Failed)
                    {
                        strError = result.ErrorMessage;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Turns each non-blank defined value into a list of logic option strings for the
        /// constructor. Values that yield no options get no entry, so Compute later treats those
        /// fields as having no logic.
        /// </summary>
        public static Dictionary<string, List<string>> ValuesToLogic(Dictionary<string, string> oDefinedValues, CSymbolTable oVariableTable)
        {
            var oParser = new CSSIParser();
            var oTypeChecker = new CTypeChecker();
            // Symbol tables: an empty Hashtable, the data generator function table and the
            // caller's variable table.
            var oSymbolTables = new CSymbolTables(new Hashtable(), ScriptMethods.GetDataGeneratorFunctionSymbolTable(), oVariableTable);
            var oLogic = new Dictionary<string, List<string>>();
            var oEditor = new SyntaxEditor
            {
                Document =
                {
                    Language = CGlobalVariables.Singleton.DGScriptLanguage,
                }
            };

            foreach (var kvp in oDefinedValues)
            {
                if (kvp.Value.Trim().Length > 0)
                {
                    Dictionary<string, string> placeHolders;
                    string strTemp = kvp.Value;
                    string strError;
                    // The return value is ignored; on a parenthesis or unverified error strTemp
                    // keeps its original text, because the method returns before assigning it.
                    VerifyParenthesesAndCleanupWhiteSpace(oEditor, ref strTemp, out strError);
                    strTemp = RemoveExtraParenthesesAndMarkUnverified(strTemp, oEditor, out placeHolders);

                    var listOptions = new List<string>();

                    var subValues = RxValidSeparator.Split(strTemp);
                    foreach (string value in subValues)
                    {
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            string strFinalValue = value;
                            var placeholderMatch = Regex.Match(value, "_____PLACEHOLDER\\d+_____");
                            if (placeholderMatch.Success)
                            {
                                strFinalValue = placeHolders[placeholderMatch.Value];
                            }
                            // Parse and type-check results are not checked here; the IL of this
                            // parse is read below.
                            oParser.Parse(strFinalValue, oSymbolTables);

                            // Need to typecheck to convert order of operations of ":"
                            oTypeChecker.TypeCheck(oParser.IL, oSymbolTables);

                            var oIl = oParser.IL;

                            var finalValues = new List<string>();
                            // IL elements of any other type add nothing to the option.
                            foreach (object oIlElement in oIl)
                            {
                                switch (oIlElement.GetType().Name)
                                {
                                    case "CILUnverifiedBlock":
                                        var unverifiedBlock = (CILUnverifiedBlock)oIlElement;
                                        // Unverified blocks are emitted as their token text after
                                        // ReplaceSlantedQuotes, not converted.
                                        finalValues.Add(CPerlWriter.ReplaceSlantedQuotes(unverifiedBlock.Token.Value));
                                        break;
                                    case "CILExpression":
                                        var oExpression = (CILExpression)oIlElement;
                                        finalValues.Add(IilExpressionToDgLogic(oExpression.GetIILExpression()));
                                        break;
                                }
                            }
                            if (finalValues.Count > 0)
                            {
                                // Pieces are joined with no separator, so one option yields one
                                // logic string.
                                listOptions.Add(string.Join("", finalValues));
                            }
                        }
                    }

                    if (listOptions.Count > 0)
                    {
                        oLogic.Add(kvp.Key, listOptions);
                    }
                }
            }

            return oLogic;
        }

        /// <summary>
        /// Rebuilds strLogic from the token stream without whitespace tokens, except inside
        /// unverified blocks, whose tokens are copied verbatim. Each "(" and ")" must have a
        /// partner, and each begin token needs an end token. Example: "INTEGER( 1 , 5 )" becomes
        /// "INTEGER(1,5)". On failure strLogic is left unchanged and strError gives a 1-based line
        /// and column.
        /// </summary>
        static private bool VerifyParenthesesAndCleanupWhiteSpace(SyntaxEditor editor, ref string strLogic, out string strError)
        {
            strError = null;
            editor.Document.Text = strLogic;
            var stream = editor.Document.GetTextStream(0);

            // Handle the edge case of C# strings containing parentheses that ActiproSoftware seems to look for the matching parentheses beyond the string ending
            var stringStarts = new HashSet<int>();
            // Token text is appended before the bracket checks, so partner tokens that skip those
            // checks are still copied.
            var sb = new StringBuilder();
            while (!stream.IsAtDocumentEnd)
            {
                if (!stream.Token.IsWhitespace)
                {
                    sb.Append(stream.TokenText);
                }
                else
                {
                    stream.ReadToken();
                    continue;
                }
                // Start offsets of partner tokens found earlier (closing parens, opening parens,
                // end-unverified tokens) are in the set, so they are not matched a second time.
                if (!stringStarts.Add(stream.Token.StartOffset))
                {
                    stream.ReadToken();
                    continue;
                }
                if (stream.TokenText == "(")
                {
                    var beginTokenIndex = stream.TokenIndex;
                    if (!stream.GoToNextMatchingToken(stream.Token, CloseParenthesisTokenId))
                    {
                        // The error is reported at the stream position where the search stopped.
                        var lineCoords2 = stream.Document.OffsetToPosition(stream.Offset);
                        strError = string.Format("Mismatched parenthesis at Line {0} Column {1}.",
                            lineCoords2.Line + 1, lineCoords2.Character + 1);
                        return false;
                    }
                    else
                    {
                        stringStarts.Add(stream.Token.StartOffset);
                        // Seeks back to the opening token so scanning goes on right after it.
                        stream.SeekToken(beginTokenIndex - stream.TokenIndex);
                    }
                }
                else if (stream.TokenText == ")")
                {
                    var endTokenIndex = stream.TokenIndex;
                    if (!stream.GoToPreviousMatchingToken(stream.Token, OpenParenthesisTokenId))
                    {
                        var lineCoords2 = stream.Document.OffsetToPosition(stream.Offset);
                        strError = string.Format("Mismatched parenthesis at Line {0} Column {1}.",
                            lineCoords2.Line + 1, lineCoords2.Character + 1);
                        return false;
                    }
                    else
                    {
                        stringStarts.Add(stream.Token.StartOffset);
                        // Returns to the closing token that started the backward search.
                        stream.SeekToken(endTokenIndex - stream.TokenIndex);
                    }
                }
                else if (stream.Token.ID == UnverifiedBeginTokenId)   // Don't cleanup whitespace in unverified perl
                {
                    // Ignore whitespace in unverified perl block
                    var unvStartTokenIndex = stream.TokenIndex;
                    int unvEndTokenIndex;
                    if (!stream.GoToNextTokenWithID(UnverifiedEndTokenId))
                    {
                        var lineCoords2 = stream.Document.OffsetToPosition(stream.Offset);
                        strError = string.Format("Missing end unverified at Line {0} Column {1}.",
                            lineCoords2.Line + 1, lineCoords2.Character + 1);
                        return false;
                    }
                    unvEndTokenIndex = stream.TokenIndex;
                    stringStarts.Add(stream.Token.StartOffset);
                    // Rewinds to the begin token and steps past it, because the begin token was
                    // already appended.
                    stream.SeekToken(unvStartTokenIndex - stream.TokenIndex);
                    stream.ReadToken();
                    unvStartTokenIndex = stream.TokenIndex;
                    // Every token up to the end token is copied, whitespace included.
                    while (unvStartTokenIndex < unvEndTokenIndex)
                    {
                        sb.Append(stream.TokenText);
                        stream.ReadToken();
                        unvStartTokenIndex = stream.TokenIndex;
                    }
                    // Appends the end token; the ReadToken below then moves past it.
                    sb.Append(stream.TokenText);
                }
                stream.ReadToken();
            }
            strLogic = sb.ToString();
            return true;
        }

        // This is a little hacky, but it's the easiest way to handle the cases where we might encounter
        // multiple unverified blocks that need to be removed in a single pass.
        static private string RemoveExtraParenthesesAndMarkUnverified(string strLogic, SyntaxEditor editor, out Dictionary<string, string> oPlaceHolders)
        {
            // Can't have nested unverified blocks, well, actually we can, but without cooperation from ActiproSoftware,
            // we would have to rely on PERL parsing to determine the end. Our PERL syntax assumes that the first 'end unverified'
            // is the valid one, so we're just going to cruch with that assumption here.
            oPlaceHolders = new Dictionary<string, string>();
            // Replaces each begin...end unverified span, markers included, with
            // "_____PLACEHOLDER<n>_____", where n counts up from 0. The search starts again from
            // the beginning each time, because earlier spans are already gone.
            var beginMatch = RxBeginUnv.Match(strLogic);
            while (beginMatch.Success)
            {
                // The first end marker after the begin is taken as its end.
                var endMatch = RxEndUnv.Match(strLogic, beginMatch.Index);
                if (endMatch.Success)
                {
                    oPlaceHolders.Add("_____PLACEHOLDER"+oPlaceHolders.Count+"_____",
                        strLogic.Substring(beginMatch.Index, endMatch.Index + endMatch.Length - beginMatch.Index));
                    strLogic = strLogic.Substring(0, beginMatch.Index)
                        + "_____PLACEHOLDER" + (oPlaceHolders.Count - 1) + "_____"
                        + strLogic.Substring(endMatch.Index + endMatch.Length);
                    beginMatch = RxBeginUnv.Match(strLogic);
                }
                else
                {
                    // A begin with no end is left in the text, and no later blocks are replaced.
                    break;
                }
            }

            editor.Document.Text = strLogic;
            // Second phase: removes parenthesis pairs that are not function calls, e.g. "(1-5),7"
            // becomes "1-5,7".
            var invalidParenthesisMatch = RxInvalidParentheses.Match(editor.Document.Text);
            while (invalidParenthesisMatch.Success)
            {
                var stream = editor.Document.GetTextStream(invalidParenthesisMatch.Index);

                // If no match, NO SOUP FOR YOU!
                if (!stream.GoToNextMatchingToken(stream.Token, CloseParenthesisTokenId))
                {
                    // An unmatched "(" ends the loop and stays in the text.
                    break;
                }

                var offset = stream.Offset;
                // The closing parenthesis is deleted first; it lies after the opening one, so the
                // match index stays valid for the second delete.
                editor.Document.DeleteText(DocumentModificationType.Delete, offset, 1, DocumentModificationOptions.None);
                editor.Document.DeleteText(DocumentModificationType.Delete, invalidParenthesisMatch.Index, 1, DocumentModificationOptions.None);
                // Rescans the whole edited text, because each deletion shifts offsets.
                invalidParenthesisMatch = RxInvalidParentheses.Match(editor.Document.Text);
            }
            return editor.Document.Text;
        }

        /// <summary>
        /// Converts one IL expression into logic text. Numbers and symbols are quoted, e.g. 10
        /// becomes '10'. Calls, binary and unary expressions recurse, and any other type yields "".
        /// </summary>
        static private string IilExpressionToDgLogic(IILExpression oIilExpression)
        {
            var oSb = new StringBuilder();
            switch (oIilExpression.GetType().Name)
            {
                case "CILNumber":
                case "CILSymbol":
                    oSb.Append("'" + oIilExpression.Token.Value + "'");
                    break;
                case "CILString":
                    // Backslashes are doubled before quotes are escaped, so the backslash added
                    // for a quote is not doubled again: it's becomes 'it\'s'.
                    string strEscaped = oIilExpression.Token.Value.Replace(@"\", @"\\");
                    strEscaped = strEscaped.Replace("'", @"\'");
                    oSb.Append("'" + strEscaped + "'");
                    break;
                case "CILFunctionCall":
                    oSb.Append(IlFunctionCallToDgLogic((CILFunctionCall)oIilExpression));
                    break;
                case "CILBinaryExpression":
                    oSb.Append(IlBinaryExpressionToDgLogic((CILBinaryExpression)oIilExpression));
                    break;
                case "CILUnaryExpression":
                    oSb.Append(IlUnaryExpressionToDgLogic((CILUnaryExpression)oIilExpression));
                    break;
            }

            return oSb.ToString();
        }

        /// <summary>
        /// Only "-" is accepted and becomes a range: 1-5 gives RANGE('1', '5'). Both sides are
        /// converted before the operator is checked.
        /// </summary>
        static private string IlBinaryExpressionToDgLogic(CILBinaryExpression oIlBinaryExpression)
        {
            var strLeftExpression = IilExpressionToDgLogic(oIlBinaryExpression.LeftExpression);
            var strRightExpression = IilExpressionToDgLogic(oIlBinaryExpression.RightExpression);
            if (oIlBinaryExpression.Token.Value != "-")
            {
                throw new Exception("Invalid binary operator " + oIlBinaryExpression.Token.Value);
            }
            return string.Format("RANGE({0}, {1})", strLeftExpression, strRightExpression);
        }

        /// <summary>
        /// Names are upper-cased, so matching ignores case. Each known name keeps its fixed
        /// argument count, with arguments converted recursively, and an unknown name yields "".
        /// </summary>
        static private string IlFunctionCallToDgLogic(CILFunctionCall oIlFunctionCall)
        {
            var strName = oIlFunctionCall.Token.Value;
            var oSb = new StringBuilder();
            strName = strName.ToUpper();
            switch (strName)
            {
                case "REGEX":
                    oSb.AppendFormat("REGEX({0})", IilExpressionToDgLogic(oIlFunctionCall.GetArgument(0)));
                    break;
                case "MASK":
                    oSb.AppendFormat("MASK({0})", IilExpressionToDgLogic(oIlFunctionCall.GetArgument(0)));
                    break;
                case "DECIMAL":
                    oSb.AppendFormat("DECIMAL({0}, {1}, {2})", IilExpressionToDgLogic(oIlFunctionCall.GetArgument(0)),
                        IilExpressionToDgLogic(oIlFunctionCall.GetArgument(1)), IilExpressionToDgLogic(oIlFunctionCall.GetArgument(2)));
                    break;
                case "INTEGER":
                    oSb.AppendFormat("INTEGER({0}, {1})", IilExpressionToDgLogic(oIlFunctionCall.GetArgument(0)),
                        IilExpressionToDgLogic(oIlFunctionCall.GetArgument(1)));
                    break;
                case "VALUE":
                    oSb.AppendFormat("VALUE({0})", IilExpressionToDgLogic(oIlFunctionCall.GetArgument(0)));
                    break;
                case "IGNORE":
                    oSb.Append("IGNORE()");
                    break;
                case "STOP":
                    oSb.Append("STOP()");
                    break;
            }
            return oSb.ToString();
        }

        /// <summary>
        /// Only unary minus is accepted; -3 becomes "(-'3')".
        /// </summary>
        static private string IlUnaryExpressionToDgLogic(CILUnaryExpression oIlUnaryExpression)
        {
            if (oIlUnaryExpression.Token.Value != "-")
            {
                throw new Exception("Invalid unary operator " + oIlUnaryExpression.Token.Value);
            }
            return "(-" + IilExpressionToDgLogic(oIlUnaryExpression.Expression) + ")";
        }
    }
}
