/*
 * Provides the scripting layer with its symbol tables, and converts and checks script written
 * between [% and %]. The Get...SymbolTable methods declare built-in function signatures through
 * CreateFunctionDefinition, and they gather variables either from respondent data or from the
 * question, list, loop, exercise and data-definition managers reached through the CGlobalVariables
 * singleton. STP turns one script into Perl by passing it through CSSIParser, then CTypeChecker,
 * then CPerlWriter; STEP and ESTEP apply that to a single tagged script or to every block inside a
 * longer text. The Verify methods run the same parser and type checker but report failures as
 * strings or CVerifyResult entries instead of producing Perl. Nothing is cached between calls, so
 * every result reflects the managers' state at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This class is a bunch of static functions for scripting.
    /// It is "namespace" for all those functions and constants used in scripting.
    /// It also includes code for compiling script (STEP) that is going to be shared across projects.
    /// The reason these functions are in thier own class rather than in CSSIWeb is that we don't want
    /// to have to load the entire CSSIWeb libraries each time the script is executed.
    /// </summary>
    public static class ScriptMethods
    {
        /// <summary>
        /// Opening delimiter of an embedded script block, shared by IsTaggedScript, TagScript,
        /// UnTagScript, ESTEP and FindTextInScriptInText. VerifyScriptInTextAsString skips it with
        /// a fixed offset of two characters rather than reading this length, so that method assumes
        /// the tag is exactly two characters long.
        /// </summary>
        private const string m_strStartTag = "[%";
        /// <summary>
        /// Closing delimiter that pairs with the opening tag. VerifyScriptInTextAsString also steps
        /// past it with a hard-coded offset of two (lEnd + 2), so a longer end tag would make that
        /// scan resume inside the tag instead of after it.
        /// </summary>
        private const string m_strEndTag = "%]";

        #region Script/Perl Compiler
        /// <summary>
        /// Every variable entry built in this class goes through this factory: respondent columns,
        /// exercises, loops and data definitions. A change here therefore reaches all of those
        /// tables at once. Lists and question variables are the exception, because they go through
        /// CSymbolTableBuilder instead.
        /// </summary>
        internal static CVariableDefinition CreateVarDef(string strName,
            EIlType.Enum enumILType)
        {
            return new CVariableDefinition(strName, enumILType);
        }

        /// <summary>
        /// Returns the index of the first [% ... %] block in strText, or -1 when there is none. The
        /// lazy group needs at least one character between the tags, so "ab[%x%]" gives 2, while
        /// "ab[%%]" gives -1 because no character is left between the delimiters.
        /// </summary>
        internal static int FindTextInScriptInText(string strFind,
            string strText)
        {
            StringBuilder sbPattern = new StringBuilder();
            // Both tags are escaped because '[' opens a character class in regex syntax. Left
            // unescaped, the pattern would not match the literal delimiter.
            sbPattern.Append(Regex.Escape(m_strStartTag));
            sbPattern.Append("(.+?)");
            sbPattern.Append(Regex.Escape(m_strEndTag));
            // Singleline makes '.' match line breaks as well, so a block opened on one line and
            // closed on a later one is still found. The lazy quantifier stops at the first closing
            // tag after the opening one.
            Regex r2 = new Regex(sbPattern.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
            Match m2 = r2.Match(strText);
            if (m2.Success == false)
            {
                return -1;
            }
            // Match.Index is the position of the opening '[' of the block, not of the script text
            // after it.
            return m2.Index;
        }

        // Returns a symbol table containing analysis-specific functions.
        internal static CSymbolTable GetAnalysisFunctionSymbolTable()
        {
            // CONTAINS takes two strings. BLANK is registered twice, once for a number and once
            // for a string argument, so it is declared for either kind of value. All three entries
            // return a boolean.
            CSymbolTable table = new CSymbolTable();
            table.Add(CreateFunctionDefinition("CONTAINS",
                EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("BLANK",
                EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("BLANK",
                EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.STRING_TYPE));
            return table;
        }

        // Returns a symbol table containing data-generator-specific functions.
        internal static CSymbolTable GetDataGeneratorFunctionSymbolTable()
        {
            CSymbolTable table = new CSymbolTable();
            // DECIMAL takes three numbers, INTEGER two, MASK and REGEX one string each, and IGNORE
            // and STOP take none and return VOID. The VALUE entries that follow use the same
            // eleven argument types and return types as the VALUE block in
            // GetAuthoringFunctionSymbolTable, so the two lists agree entry for entry.
            table.Add(CreateFunctionDefinition("DECIMAL", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("INTEGER", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MASK", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("REGEX", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("IGNORE", EIlType.Enum.VOID));
            table.Add(CreateFunctionDefinition("STOP", EIlType.Enum.VOID));
            // The return type follows the argument kind. NUMERIC, CHECK, SINGLE_SELECT, QUOTA and
            // the _NUMBER free-format and data-definition kinds give NUMBER_TYPE, while OPEN_END
            // and the _STRING kinds give STRING_TYPE.
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMERIC));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.OPEN_END));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.CHECK));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_STRING));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_HIDDEN_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_HIDDEN_STRING));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.QUOTA));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.DATA_DEF_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.DATA_DEF_STRING));
            return table;
        }

        // Returns a symbol table containing analysis-specific variables.
        // The respondents data OpenTableAdapter is expected to have currently loaded
        // schema information in respondentsDataTable.
        internal static CSymbolTable GetAnalysisVariableSymbolTable(
            RespondentsDataTable respondentsDataTable)
        {
            // Each column description yielded by GetDataInfo becomes one variable named after
            // CDataInfo.Name. The dictionary keys play no part; only the values are read.
            CSymbolTable table = new CSymbolTable();

            // Add respondent data variables
            var dataInfoList = from kvp in respondentsDataTable.GetDataInfo(null, null) select kvp.Value;
            // The query is deferred, so GetDataInfo's dictionary is read as this loop walks it,
            // one entry per variable added.
            foreach (CDataInfo info in dataInfoList)
            {
                CVariableDefinition varDef = null;
                // NUMERIC and INTEGER columns both become NUMBER_TYPE, so scripts see no
                // difference between whole and decimal numbers; TEXT becomes STRING_TYPE.
                switch (info.DataType)
                {
                    case EDataType.Enum.NUMERIC:
                    case EDataType.Enum.INTEGER:
                        varDef = CreateVarDef(info.Name, EIlType.Enum.NUMBER_TYPE);
                        break;
                    case EDataType.Enum.TEXT:
                        varDef = CreateVarDef(info.Name, EIlType.Enum.STRING_TYPE);
                        break;
                }
                table.Add(varDef);
            }

            return table;
        }

        /// <summary>
        /// Applies the same type mapping as the overload above but picks its column descriptions in
        /// a fixed order. It uses the caller's dictionary when one is given, otherwise the active
        /// respondents table, and otherwise a table obtained from GetRespondentsDataTable inside a
        /// using block. Without an argument, the result therefore depends on whether
        /// ActiveRespondentsDataTable is set at the moment of the call.
        /// </summary>
        internal static CSymbolTable GetAnalysisVariableSymbolTable(Dictionary<string, CDataInfo> oInfo = null)
        {
            CSymbolTable table = new CSymbolTable();

            // Add respondent data variables
            IEnumerable<CDataInfo> infoList;
            // A null argument, including the default, selects one of the two table-based sources
            // below. A non-null but empty dictionary yields an empty table.
            if (oInfo == null)
            {
                RespondentsDataTable table1 = RespondentsDataTable.ActiveRespondentsDataTable;
                if (table1 == null)
                {
                    // This table is only fetched when no active table exists. The using block ties
                    // its lifetime to this branch, unlike the active table, which is left open.
                    using (RespondentsDataTable table2 = RespondentsDataTable.GetRespondentsDataTable())
                    {
                        infoList = from pair in table2.GetDataInfo(null, null)
                                              select pair.Value;
                    }
                }
                else
                {
                    infoList = from pair in RespondentsDataTable.ActiveRespondentsDataTable.GetDataInfo(null, null)
                                          select pair.Value;
                }
            }
            else
            {
                // Only the CDataInfo values are used. Keys may differ from the values' Name, and
                // it is Name that becomes the variable name.
                infoList = from pair in oInfo
                           select pair.Value;
            }

            // Runs once per column description, whichever of the three sources filled infoList.
            foreach (CDataInfo info in infoList)
            {
                CVariableDefinition varDef = null;
                switch (info.DataType)
                {
                    case EDataType.Enum.NUMERIC:
                    case EDataType.Enum.INTEGER:
                        varDef = CreateVarDef(info.Name, EIlType.Enum.NUMBER_TYPE);
                        break;
                    case EDataType.Enum.TEXT:
                        varDef = CreateVarDef(info.Name, EIlType.Enum.STRING_TYPE);
                        break;
                }
                table.Add(varDef);
            }

            return table;
        }

        /// <summary>
        /// Builds a Hashtable of NUMBER_TYPE constants, one for each quota cell of every quota
        /// question, keyed by the symbol's Name. The cell's Value is stored as text, so a cell
        /// whose Value is 3 produces a constant with the text "3". Hashtable.Add throws
        /// ArgumentException on a key already present, so two cells with the same name, even in
        /// different quotas, stop the build.
        /// </summary>
        internal static System.Collections.Hashtable GetAuthoringConstantSymbolTable()
        {
            System.Collections.Hashtable table = new System.Collections.Hashtable();
            // Walks the question manager of the global singleton's study. Questions of any other
            // type contribute nothing.
            foreach (IQuestion q in CGlobalVariables.Singleton.Study.QuestionManager)
            {
                if (q.QuestionType == EQuestionType.Enum.QUOTA)
                {
                    // The cast cannot fail on type grounds here, because QuestionType has just
                    // been checked against QUOTA.
                    CQuotaQuestion quota = (CQuotaQuestion)q;
                    for (int i = 0; i < quota.QuotaCells.Count; i++)
                    {
                        CConstantSymbol constantSymbol = new CConstantSymbol();
                        constantSymbol.Initialize(quota.QuotaCells[i].Name,
                            EIlType.Enum.NUMBER_TYPE, quota.QuotaCells[i].Value.ToString());
                        table.Add(constantSymbol.Name, constantSymbol);
                    }
                }
            }

            return table;
        }

        // Returns a symbol table containing built-in functions.
        // This function is meant to be used to create a symbol table passed
        // to STEP() and STP() as the oSymbolTables argument.
        // If you want to add any functions to this list, remember to manually
        // escape any '$' and '@' characters.
        internal static CSymbolTable GetAuthoringFunctionSymbolTable()
        {
            // Each call registers one signature: a name, its return type, then the argument types
            // in order. Many names recur with different argument lists, such as RANDNUM with one
            // or three numbers, so a name alone does not identify an entry; its argument list
            // does.
            CSymbolTable table = new CSymbolTable();
            table.Add(CreateFunctionDefinition("STRINGTONUMBER", EIlType.Enum.NUMBER_TYPE,
               EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("NUMBERTOSTRING", EIlType.Enum.STRING_TYPE,
               EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("BOOLEANTONUMBER", EIlType.Enum.NUMBER_TYPE,
               EIlType.Enum.BOOLEAN_TYPE));
            table.Add(CreateFunctionDefinition("NUMBERTOBOOLEAN", EIlType.Enum.BOOLEAN_TYPE,
               EIlType.Enum.NUMBER_TYPE));
            // LABEL is declared only for SINGLE_SELECT, unlike VALUE, which covers many question
            // kinds.
            table.Add(CreateFunctionDefinition("LABEL", EIlType.Enum.STRING_TYPE,
               EIlType.Enum.SINGLE_SELECT));
            // VALUE accepts eleven argument kinds. Numeric-style kinds return NUMBER_TYPE, and
            // OPEN_END and the _STRING kinds return STRING_TYPE.
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMERIC));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.OPEN_END));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.CHECK));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_STRING));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_HIDDEN_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_HIDDEN_STRING));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.QUOTA));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.DATA_DEF_NUMBER));
            table.Add(CreateFunctionDefinition("VALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.DATA_DEF_STRING));
            // GETVALUE repeats VALUE's eleven argument kinds and return types exactly.
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMERIC));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.OPEN_END));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.CHECK));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_STRING));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.FF_HIDDEN_NUMBER));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.FF_HIDDEN_STRING));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.QUOTA));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.DATA_DEF_NUMBER));
            table.Add(CreateFunctionDefinition("GETVALUE", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.DATA_DEF_STRING));
            // SETVALUE covers ten of those kinds, omitting QUOTA. It returns VOID and takes the
            // value to store as a second argument whose type matches the first: NUMBER_TYPE for
            // numeric kinds and STRING_TYPE for OPEN_END and the _STRING kinds.
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.OPEN_END, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.CHECK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.FF_SINGLE_SELECT_STRING, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.FF_HIDDEN_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.FF_HIDDEN_STRING, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.DATA_DEF_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETVALUE", EIlType.Enum.VOID,
                EIlType.Enum.DATA_DEF_STRING, EIlType.Enum.STRING_TYPE));
            // DEBUG through PROGRESSBAR take no arguments. DEBUG returns VOID, JAVASCRIPT returns
            // a number, and the others return strings.
            table.Add(CreateFunctionDefinition("DEBUG", EIlType.Enum.VOID));
            table.Add(CreateFunctionDefinition("GRAPHICSPATH", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("JAVASCRIPT", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("BROWSER", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("OPERATINGSYSTEM", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("USERAGENT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("IPADDRESS", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("PROGRESSBAR", EIlType.Enum.STRING_TYPE));
            // PROGRESSBARSET takes one number, and PROGRESSBAROFF takes none; both return VOID.
            table.Add(CreateFunctionDefinition("PROGRESSBARSET", EIlType.Enum.VOID,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("PROGRESSBAROFF", EIlType.Enum.VOID));
            // RANDNUM is declared with one or three numeric arguments and SYSRAND with none or
            // two. Calls with any other count have no matching entry.
            table.Add(CreateFunctionDefinition("RANDNUM", EIlType.Enum.NUMBER_TYPE,
                        EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RANDNUM", EIlType.Enum.NUMBER_TYPE,
                        EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SYSRAND", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SYSRAND", EIlType.Enum.NUMBER_TYPE,
                        EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RESPNUM", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LINKBUTTON", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            // POPUP takes two strings followed by two numbers, in that order. A call with the
            // numbers first matches no entry.
            table.Add(CreateFunctionDefinition("POPUP", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("QUESTIONNAME", EIlType.Enum.STRING_TYPE));
            // SHOWN accepts fourteen argument kinds, including multi-select, multi-numeric, grid,
            // text and free-format question types, and always returns a boolean.
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.NUMERIC));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.OPEN_END));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.CHECK));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.MULTI_SELECT));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.MULTI_NUMERIC));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_MULTI_SELECT));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FREEFORMAT_QUESTION));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.GRID_QUESTION));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.TEXT_QUESTION));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_STRING));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_HIDDEN_NUMBER));
            table.Add(CreateFunctionDefinition("SHOWN", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_HIDDEN_STRING));
            // ANSWERED accepts eight argument kinds, none of them multi-select, multi-numeric,
            // grid, text or free-format question kinds, so those question types can be tested with
            // SHOWN but not ANSWERED.
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.NUMERIC));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.OPEN_END));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.CHECK));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_NUMBER));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_SINGLE_SELECT_STRING));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_HIDDEN_NUMBER));
            table.Add(CreateFunctionDefinition("ANSWERED", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.FF_HIDDEN_STRING));
            // SYSTEMTIME takes no arguments, PAGETIME one or two numbers, and POWER exactly two.
            table.Add(CreateFunctionDefinition("SYSTEMTIME", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("PAGETIME", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("PAGETIME", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("POWER", EIlType.Enum.NUMBER_TYPE, 
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE ));
            // ROUND takes one or two numbers and ROUNDTONUMBER two or three. FORMATNUMBER takes a
            // number, two strings and a number, in that order.
            table.Add(CreateFunctionDefinition("ROUND", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ROUND", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ROUNDTONUMBER", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ROUNDTONUMBER", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("FORMATNUMBER", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            // The single-argument math functions from LOG10 to EXP all map one number to one
            // number.
            table.Add(CreateFunctionDefinition("LOG10", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LN", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SQRT", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("FLOOR", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CEILING", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ABS", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("EXP", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            // LENGTH and ENCODEFORURL are declared for both a string and a number argument, so
            // numbers need not be converted with NUMBERTOSTRING first.
            table.Add(CreateFunctionDefinition("LENGTH", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("LENGTH", EIlType.Enum.NUMBER_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ENCODEFORURL", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ENCODEFORURL", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("TOUPPER", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("TOLOWER", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE));
            // MID likewise accepts either a string or a number as its first argument, followed by
            // two numbers.
            table.Add(CreateFunctionDefinition("MID", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.STRING_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MID", EIlType.Enum.STRING_TYPE,
                EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            // ISNUMBER tests a string and returns a boolean. It is the only entry here that takes
            // a string and yields BOOLEAN_TYPE apart from TEXTEXISTS.
            table.Add(CreateFunctionDefinition("ISNUMBER", EIlType.Enum.BOOLEAN_TYPE,
                EIlType.Enum.STRING_TYPE));
            // The ERR entries take no arguments. ERRQNAME and ERRTEXT return strings and the rest
            // return numbers.
            table.Add(CreateFunctionDefinition("REMOVEPREVIOUS", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ERRFIELD", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ERRQNAME", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ERRTEXT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ERRMIN", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ERRMAX", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ERRTOTAL", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ERRCURSUM", EIlType.Enum.NUMBER_TYPE));
            // Several ACBC names are registered twice, once with no argument and once with an
            // ACBC_EXERCISE argument: NUMSCREENERS, NUMCHOICETASKS and NUMCALIBRATIONS.
            // ACBC_EXERCISE is the type AddExerciseVariables gives to each exercise name.
            table.Add(CreateFunctionDefinition("ACBCPRICELEVELTEXT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCMUSTHAVETEXT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCMUSTHAVERULES", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCUNACCEPTABLETEXT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCUNACCEPTABLERULES", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMSCREENEDINCONCEPTS", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE));
            table.Add(CreateFunctionDefinition("ACBCCALIBRATIONTEXT", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMSCREENERS", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMSCREENERS", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE));
            table.Add(CreateFunctionDefinition("ACBCCURRENTSCREENER", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMCHOICETASKS", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMCHOICETASKS", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE));
            table.Add(CreateFunctionDefinition("ACBCCURRENTCHOICETASK", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMCALIBRATIONS", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCNUMCALIBRATIONS", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE));
            table.Add(CreateFunctionDefinition("ACBCCURRENTCALIBRATION", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCISMUSTHAVE", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCISUNACCEPTABLE", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCBYOVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCBYOLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCWINNERVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACBCWINNERLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            // BYOCONDTEXT takes an exercise and either one number or three numbers.
            table.Add(CreateFunctionDefinition("BYOCONDTEXT", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("BYOCONDTEXT", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACBC_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            // The CBC entries take a CBC_TASK first argument followed by one or two numbers.
            // CBCCURRENTTASK, CBCTOTALTASKS, CBCNONE and CBCVERSION take none.
            table.Add(CreateFunctionDefinition("CBCATTRIBUTEVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.CBC_TASK, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCCURRENTTASK", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCTOTALTASKS", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCNONE", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("CBCVERSION", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("CBCDESIGNLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.CBC_TASK, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCDESIGNLEVELTEXT", EIlType.Enum.STRING_TYPE, EIlType.Enum.CBC_TASK, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCDESIGNCONCEPTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.CBC_TASK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CBCATTRIBUTELABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.CBC_TASK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("CVAVERSION", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACAATTRIBUTE", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACABEST", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("ACAWORST", EIlType.Enum.STRING_TYPE));
            // The ACA entries that take arguments lead with ACA_EXERCISE, the type
            // AddExerciseVariables assigns to exercise names. The ...IMPATT and ...LEVEL pairs
            // each come in a shorter and a longer form differing by one trailing number.
            table.Add(CreateFunctionDefinition("ACAIMPORTANCE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAUTILITY", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAPRIORSBESTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAPRIORSBESTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAPRIORSWORSTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAPRIORSWORSTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACACALMIN", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACACALMAX", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAMOSTIMPATTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE));
            table.Add(CreateFunctionDefinition("ACAMOSTIMPATTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAMOSTIMPATTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE));
            table.Add(CreateFunctionDefinition("ACAMOSTIMPATTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACALEASTIMPATTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE));
            table.Add(CreateFunctionDefinition("ACALEASTIMPATTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACALEASTIMPATTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE));
            table.Add(CreateFunctionDefinition("ACALEASTIMPATTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACABESTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACABESTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACABESTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACABESTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAWORSTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAWORSTLEVELLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAWORSTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACAWORSTLEVELVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ACASTRICTIMPORTANCE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.ACA_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            // STUDYNAME, PAGENUMBER and TOTALPAGES take no arguments.
            table.Add(CreateFunctionDefinition("STUDYNAME", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("PAGENUMBER", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("TOTALPAGES", EIlType.Enum.NUMBER_TYPE));
            // TOOLTIP takes two strings, optionally followed by two numbers; no form with only one
            // number exists.
            table.Add(CreateFunctionDefinition("TOOLTIP", EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("TOOLTIP", EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            // NUMCHECKED is declared for MULTI_SELECT and FF_MULTI_SELECT only, and TEXTEXISTS
            // compares two strings.
            table.Add(CreateFunctionDefinition("NUMCHECKED", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.MULTI_SELECT));
            table.Add(CreateFunctionDefinition("NUMCHECKED", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.FF_MULTI_SELECT));
            table.Add(CreateFunctionDefinition("TEXTEXISTS", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE));
            // DISPLAYTOTAL takes two NUMERIC question arguments and then a number, returning a
            // string.
            table.Add(CreateFunctionDefinition("DISPLAYTOTAL", EIlType.Enum.STRING_TYPE, EIlType.Enum.NUMERIC, EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            // The LIST-typed arguments here match the variables AddListVariables registers with
            // EIlType.Enum.LIST, both predefined and constructed.
            table.Add(CreateFunctionDefinition("LISTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LISTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LISTVALUESARRAY", EIlType.Enum.STRING_TYPE, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("LISTLABELSARRAY", EIlType.Enum.STRING_TYPE, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("FORMATLISTLABELS", EIlType.Enum.STRING_TYPE, EIlType.Enum.LIST,
                EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("DISPLAYLISTLABELS", EIlType.Enum.STRING_TYPE, EIlType.Enum.LIST,
                EIlType.Enum.STRING_TYPE, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("LISTLENGTH", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("LISTHASPARENTMEMBER", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            // AIC, RIC and ANC each have six forms: SINGLE_SELECT or MULTI_SELECT, followed by
            // zero, one or two numbers, all returning VOID.
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT));
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RIC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANC", EIlType.Enum.VOID, EIlType.Enum.MULTI_SELECT, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            // AIE, ANE, AIL and AIG each accept MULTI_NUMERIC or GRID_RADIO followed by exactly
            // one number.
            table.Add(CreateFunctionDefinition("AIE", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIE", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANE", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANE", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIL", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIL", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIG", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIG", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO, EIlType.Enum.NUMBER_TYPE));
            // ADD takes a list and zero to two numbers. ADDSORTED accepts SINGLE_SELECT,
            // GRID_RADIO or MULTI_NUMERIC with an optional number. MIRROR takes a list and an
            // optional number.
            table.Add(CreateFunctionDefinition("ADD", EIlType.Enum.VOID, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("ADD", EIlType.Enum.VOID, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ADD", EIlType.Enum.VOID, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.GRID_RADIO, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC));
            table.Add(CreateFunctionDefinition("ADDSORTED", EIlType.Enum.VOID, EIlType.Enum.MULTI_NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MIRROR", EIlType.Enum.VOID, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("MIRROR", EIlType.Enum.VOID, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            // INSERT is the one list operation whose first argument is a number and whose second
            // is the LIST. The argument order must follow that shape to find a matching entry.
            table.Add(CreateFunctionDefinition("INSERT", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("INSERT", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("INSERT", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("REMOVE", EIlType.Enum.VOID, EIlType.Enum.LIST));
            table.Add(CreateFunctionDefinition("REMOVE", EIlType.Enum.VOID, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("REMOVE", EIlType.Enum.VOID, EIlType.Enum.LIST, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            // RANDOMIZE takes zero to three numbers. LISTMIN, LISTMAX and SETLISTLENGTH take one
            // number, and REVERSE, SORTBYLABEL and SORTBYVALUE take none. None of these entries
            // takes a list argument.
            table.Add(CreateFunctionDefinition("RANDOMIZE", EIlType.Enum.VOID));
            table.Add(CreateFunctionDefinition("RANDOMIZE", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RANDOMIZE", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RANDOMIZE", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LISTMIN", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LISTMAX", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("SETLISTLENGTH", EIlType.Enum.VOID, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("REVERSE", EIlType.Enum.VOID));
            table.Add(CreateFunctionDefinition("SORTBYLABEL", EIlType.Enum.VOID));
            table.Add(CreateFunctionDefinition("SORTBYVALUE", EIlType.Enum.VOID));
            // The quota entries lead with a QUOTA question and, except QUOTACELLNAME and
            // AREALLQUOTACELLSCLOSED, a numeric cell argument. AREALLQUOTASCLOSED and
            // AREANYQUOTASCLOSED take nothing.
            table.Add(CreateFunctionDefinition("QUOTACELLNAME", EIlType.Enum.STRING_TYPE, EIlType.Enum.QUOTA));
            table.Add(CreateFunctionDefinition("ISQUOTACELLOPEN", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.QUOTA, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("QUOTACELLREMAINING", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.QUOTA, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("QUOTACELLLIMIT", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.QUOTA, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("QUOTACELLCOMPLETES", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.QUOTA, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AREALLQUOTACELLSCLOSED", EIlType.Enum.BOOLEAN_TYPE, EIlType.Enum.QUOTA));
            table.Add(CreateFunctionDefinition("AREALLQUOTASCLOSED", EIlType.Enum.BOOLEAN_TYPE));
            table.Add(CreateFunctionDefinition("AREANYQUOTASCLOSED", EIlType.Enum.BOOLEAN_TYPE));
            // The DESIGN entries take a MAXDIFF_SET, while SCORE and the RANKATT entries take a
            // MAXDIFF_EXERCISE, the type AddExerciseVariables assigns to each MaxDiff exercise
            // name.
            table.Add(CreateFunctionDefinition("MAXDIFFDESIGNLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.MAXDIFF_SET, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFDESIGNVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.MAXDIFF_SET, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFSCORE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.MAXDIFF_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFRANKATTVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.MAXDIFF_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFRANKATTLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.MAXDIFF_EXERCISE, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFCURRENTSET", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFTOTALSETS", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("MAXDIFFVERSION", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("BLOCKPOSITION", EIlType.Enum.NUMBER_TYPE));

            // RADIOSELECT pairs FF_RADIO_NUMBER with a number and FF_RADIO_STRING with a string,
            // so the second argument's type must match the first. CHECKSELECT pairs
            // FF_MULTI_SELECT with a number.
            table.Add(CreateFunctionDefinition("RADIOSELECT", EIlType.Enum.STRING_TYPE, EIlType.Enum.FF_RADIO_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("RADIOSELECT", EIlType.Enum.STRING_TYPE, EIlType.Enum.FF_RADIO_STRING, EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("CHECKSELECT", EIlType.Enum.STRING_TYPE, EIlType.Enum.FF_MULTI_SELECT, EIlType.Enum.NUMBER_TYPE));

            // LOOPVALUE, LOOPLABEL and LOOPITERATION take either nothing or a LOOP argument. LOOP
            // variables are the loop names added by AddLoopVariables.
            table.Add(CreateFunctionDefinition("LOOPVALUE", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LOOPVALUE", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LOOP));
            table.Add(CreateFunctionDefinition("LOOPLABEL", EIlType.Enum.STRING_TYPE));
            table.Add(CreateFunctionDefinition("LOOPLABEL", EIlType.Enum.STRING_TYPE, EIlType.Enum.LOOP));
            table.Add(CreateFunctionDefinition("LOOPITERATION", EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("LOOPITERATION", EIlType.Enum.NUMBER_TYPE, EIlType.Enum.LOOP));
            // Each of the four ...LOOPLIST names takes a LOOP, then one of five numeric question
            // kinds, then a number, giving twenty VOID entries. OPEN_END and the string kinds are
            // not accepted in the middle position.
            table.Add(CreateFunctionDefinition("AIELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.CHECK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_SINGLE_SELECT_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_HIDDEN_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.CHECK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_SINGLE_SELECT_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("ANELOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_HIDDEN_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIGLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIGLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.CHECK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIGLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIGLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_SINGLE_SELECT_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AIGLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_HIDDEN_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AILLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.NUMERIC, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AILLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.CHECK, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AILLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.SINGLE_SELECT, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AILLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_SINGLE_SELECT_NUMBER, EIlType.Enum.NUMBER_TYPE));
            table.Add(CreateFunctionDefinition("AILLOOPLIST", EIlType.Enum.VOID, EIlType.Enum.LOOP, EIlType.Enum.FF_HIDDEN_NUMBER, EIlType.Enum.NUMBER_TYPE));
            return table;
        }

        // This function is meant to be used to create a symbol table passed
        // to STEP() and STP() as the oSymbolTables argument.
        internal static CSymbolTable GetAuthoringVariableSymbolTable()
        {
            // Build symbol table starting out with the built in variables
            CSymbolTable table = new CSymbolTable();

            // Fills one table in a fixed order: question variables, then exercises, lists, data
            // definitions from the three field managers, and loops. All of them come from the
            // singleton's event manager.
            AddQuestionVariables(table);
            AddExerciseVariables(table);
            AddListVariables(table);

            AddQasVariables(table);
            AddLoopVariables(table);

            return table;
        }

        /// <summary>
        /// Builds a grid cell name with the row index after "_r" and the column index after "_c".
        /// With ROWS, ("g", 3, 2) gives "g_r3_c2". With any other direction the indexes swap places
        /// and the same arguments give "g_r2_c3", so lVarIdx always lands on the axis named by the
        /// direction.
        /// </summary>
        internal static string GetGridVarName(
            EGridDirection.Enum enumVariableDirection, string strGridName,
            int lVarIdx, int lSubVarIdx)
        {
            StringBuilder sbGridItemName = new StringBuilder();
            sbGridItemName.Append(strGridName);
            if (enumVariableDirection == EGridDirection.Enum.ROWS)
            {
                sbGridItemName.Append("_r");
                sbGridItemName.Append(lVarIdx);
            }
            else
            {
                sbGridItemName.Append("_r");
                sbGridItemName.Append(lSubVarIdx);
            }
            sbGridItemName.Append("_c");
            if (enumVariableDirection == EGridDirection.Enum.ROWS)
            {
                sbGridItemName.Append(lSubVarIdx);
            }
            else
            {
                sbGridItemName.Append(lVarIdx);
            }
            return sbGridItemName.ToString();
        }

        // Returns true if the passed string is a tagged script.
        internal static bool IsTaggedScript(string str)
        {
            // Checks the length first so the Substring calls cannot run past the end of the
            // string. Anything shorter than four characters, such as "[%]", is rejected, while
            // "[%%]" counts as tagged.
            if (str.Length < m_strStartTag.Length + m_strEndTag.Length)
            {
                return false;
            }
            // The tags must sit at the very first and last characters. " [%x%]" with a leading
            // space fails, which is why UnTagScript trims before calling this.
            if (str.Substring(0, m_strStartTag.Length) != m_strStartTag)
            {
                return false;
            }
            if (str.Substring(str.Length - m_strEndTag.Length) != m_strEndTag)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Process the text by executing all of the enbedded scipts [% %], and return the replaced string.
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="oSymbolTables"></param>
        /// <returns></returns>
        internal static string ESTEP(string strText, CSymbolTables oSymbolTables)
        {
            // build the regular expression to split the text into plain text and scripts
            StringBuilder sbResult = new StringBuilder();
            // The pattern has no capturing group, so Regex.Split leaves the delimiters and scripts
            // out of its pieces. This also makes the pieces and the matches line up one to one.
            Regex scriptRegex = new Regex(Regex.Escape(m_strStartTag) + ".+?" + Regex.Escape(m_strEndTag),
                RegexOptions.Compiled | RegexOptions.Singleline);
            // Split yields one more piece than there are matches, including empty pieces at either
            // end. "a[%x%]b[%y%]" gives the pieces "a", "b" and "" and two matches.
            string[] arrText = scriptRegex.Split(strText);
            MatchCollection matches = scriptRegex.Matches(strText);

            // build the result string
            for (int i = 0; i < matches.Count; i++)
            {
                // For "a [%x%] b", this appends "a " + "[%" + STP("[%x%]") + "%]". STP strips the
                // tags from the match itself, and each block is converted independently of the
                // others.
                sbResult.Append(arrText[i] + m_strStartTag + STP(matches[i].Value, oSymbolTables) + m_strEndTag);
            }
            // Appends the text after the last block. When there are no blocks, this is the whole
            // input unchanged.
            sbResult.Append(arrText[arrText.Length - 1]);
            return sbResult.ToString();
        }

        // Take BRASATEC STEP script (brackets by [%  %]) and convert it to Perl. The script
        // returned is the same as from calling STP(), but it is tagged with brackets.
        internal static string STEP(string strScript, CSymbolTables oSymbolTables)
        {
            // Accepts tagged or untagged input, since STP untags it, and always returns the Perl
            // wrapped in one pair of tags.
            return TagScript(STP(strScript, oSymbolTables));
        }

        // Take BRASATEC STEP script (untagged) and convert it to Perl. Returns Perl script
        // with any STEP script replaced with its Perl equivilent (untagged).
        internal static string STP(string strScript, CSymbolTables oSymbolTables)
        {
            // A new parser, type checker and writer are created per call. The IL produced by Parse
            // is what the type checker and the Perl writer both operate on.
            CSSIParser oParser = new CSSIParser();
            // UnTagScript trims and removes one outer pair of tags only if both are present, so
            // either "x" or "[% x %]" reaches the parser as script text.
            oParser.Parse(UnTagScript(strScript), oSymbolTables);
            CTypeChecker ct = new CTypeChecker();
            ct.TypeCheck(oParser.IL, oSymbolTables);
            CPerlWriter oPW = new CPerlWriter();
            return oPW.ILtoPerl((oParser.IL));
        }

        // Place tags around the passed script.
        internal static string TagScript(string strScript)
        {
            return m_strStartTag + strScript + m_strEndTag;
        }

        // Removes tags from a tagged script.
        internal static string UnTagScript(string strTaggedScript)
        {
            // Trims first so surrounding whitespace does not hide the tags. "  [% x %]  " becomes
            // " x " (only the outer whitespace goes), and an untagged string is returned trimmed
            // but otherwise unchanged.
            string str = strTaggedScript.Trim();
            if ((IsTaggedScript(str)))
            {
                // Removes only one pair of tags, so "[%[%x%]%]" becomes "[%x%]".
                str = str.Substring(m_strStartTag.Length);
                str = str.Substring(0, str.Length - m_strEndTag.Length);
            }
            return str;
        }

        // Verifies that the passed script evaluates to a numeric value.
        internal static void VerifyNumericExpression(string strExpression,
            CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // An empty strError means success, and any text placed in it becomes one error-level
            // result. Parse failure, an empty script, more than one IL line, type-check failure
            // and a non-numeric type each produce a different message.
            string strError = "";
            CSSIParser oParser = new CSSIParser();
            CParseResult oResult = oParser.Parse(UnTagScript(
                strExpression), oSymbolTables);
            if (oResult.Succeeded)
            {
                // A script that parses to no IL at all, for example an empty string after
                // untagging, is reported as empty rather than passing silently.
                if (oParser.IL.Count == 0)
                {
                    strError = "Does not evaluate to a numeric expression (it is empty).";
                }
                else if (oParser.IsAllILUnverified() == false)
                {
                    // When IsAllILUnverified returns true, neither the line count nor the type is
                    // checked and no error is recorded.
                    if (oParser.IL.Count > 1)
                    {
                        strError = "Does not evaluate to a numeric expression (it contains more than one line).";
                    }
                    else
                    {
                        CTypeChecker oTypeChecker = new CTypeChecker();
                        oResult = oTypeChecker.TypeCheck(oParser.IL, oSymbolTables);
                        if (oResult.Succeeded)
                        {
                            // Only the first IL entry is inspected, which the count check above
                            // guarantees is the only one. The cast assumes that entry is a
                            // CILExpression.
                            if (((CILExpression)oParser.IL[0]).GetIILExpression().ILType != EIlType.Enum.NUMBER_TYPE)
                            {
                                strError = "Does not evaluate to a numeric expression.";
                            }
                        }
                        else
                        {
                            strError = oResult.ErrorMessage;
                        }
                    }
                }
            }
            else
            {
                strError = oResult.ErrorMessage;
            }
            // The prefix is prepended to the message, so callers can say which field or question
            // the script belongs to.
            if (strError != "")
            {
                CVerifyResult oVerifyResult = new CVerifyResult();
                oVerifyResult.ErrorLevel = 2; /* error */
                oVerifyResult.ErrorMessage = strPrefix + strError;
                oResults.Add(oVerifyResult);
            }
        }

        // This function verifies the portion of a piece of text that is enclosed in script brackets,
        // including scripts nested inside other scripts.
        internal static void VerifyScriptInText(string strText, CSymbolTables oSymbolTables,
            CVerifyResultCollection oResults, string strErrorPrefix)
        {
            // Delegates the scanning to VerifyScriptInTextAsString, which stops at the first
            // faulty block. At most one result is added per call.
            string strError = VerifyScriptInTextAsString(strText, oSymbolTables);
            if (strError != "")
            {
                CVerifyResult oVerifyResult = new CVerifyResult();
                oVerifyResult.ErrorLevel = 2; /* error */
                oVerifyResult.ErrorMessage = strErrorPrefix + strError;
                oResults.Add(oVerifyResult);
            }
        }

        // Verifies a boolean logic expression
        internal static bool VerifyBooleanLogic(string strLogic, CSymbolTables oSymbolTables,
            ref string strError, ref int lCol, ref int lLen)
        {
            // All three out values are reset first, so on success the caller gets an empty message
            // and a zero column and length.
            strError = "";
            lCol = 0;
            lLen = 0;
            CSSIParser oParser = new CSSIParser();
            // Unlike VerifyNumericExpression, the logic is parsed as given, without UnTagScript,
            // so tags left in strLogic reach the parser.
            CParseResult oResult = oParser.Parse(strLogic, oSymbolTables);
            if (oResult.Succeeded)
            {
                if (oParser.IL.Count == 0)
                {
                    strError = "The logic is empty.";
                    lCol = 0;
                    return false;
                }
                else if (oParser.IsAllILUnverified() == false)
                {
                    // Emptiness, multiple lines and a non-boolean type return at once with column
                    // 0. Only parser and type-checker failures fall through to the
                    // position-reporting branch below.
                    if (oParser.IL.Count > 1)
                    {
                        strError = "The logic must be a single line.";
                        lCol = 0;
                        return false;
                    }
                    else
                    {
                        CTypeChecker oTypeChecker = new CTypeChecker();
                        oResult = oTypeChecker.TypeCheck(oParser.IL, oSymbolTables);
                        if (oResult.Succeeded)
                        {
                            if (((CILExpression)oParser.IL[0]).GetIILExpression().ILType != EIlType.Enum.BOOLEAN_TYPE)
                            {
                                strError = "The logic must evaluate to true or false.";
                                lCol = 0;
                                return false;
                            }
                        }
                    }
                }
            }
            // oResult holds either the parse result or, once parsing succeeded, the type-check
            // result. This one test therefore reports failures from both stages with their
            // position.
            if (oResult.Failed)
            {
                strError = oResult.ErrorMessage;
                // Converts the result's line and column into a character index within strLogic,
                // and Length gives the span to highlight.
                lCol = oResult.LineColToIdx(strLogic);
                lLen = oResult.Length;
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Registers every definition twice under the same name: once as a plain NUMBER_TYPE or
        /// STRING_TYPE value and once as DATA_DEF_NUMBER or DATA_DEF_STRING. A numeric definition
        /// "age" yields both kinds, matching the DATA_DEF argument types of the VALUE, GETVALUE and
        /// SETVALUE entries.
        /// </summary>
        internal static void AddDataDefVariables(IEnumerable<IDataDef> oDataDefs, CSymbolTable oTable)
        {
            // Declared outside the loop, so each definition's types come from the switch below.
            // INTEGER is treated like NUMERIC.
            EIlType.Enum enumDataDefValueType = EIlType.Enum.UNDEFINED;
            EIlType.Enum enumDataDefDataType = EIlType.Enum.UNDEFINED;
            foreach (var oDef in oDataDefs)
            {
                switch (oDef.DataType)
                {
                    case EDataType.Enum.NUMERIC:
                    case EDataType.Enum.INTEGER:
                        enumDataDefValueType = EIlType.Enum.NUMBER_TYPE;
                        enumDataDefDataType = EIlType.Enum.DATA_DEF_NUMBER;
                        break;
                    case EDataType.Enum.TEXT:
                        enumDataDefValueType = EIlType.Enum.STRING_TYPE;
                        enumDataDefDataType = EIlType.Enum.DATA_DEF_STRING;
                        break;
                }
                oTable.Add(CreateVarDef(oDef.Name, enumDataDefValueType));
                oTable.Add(CreateVarDef(oDef.Name, enumDataDefDataType));
            }
        }

        /// <summary>
        /// Adds every ACA, ACBC and MaxDiff exercise name with its exercise type. Each manager is
        /// looked up by its listener name string and cast, so the name passed to GetListener must
        /// match the type cast to.
        /// </summary>
        private static void AddExerciseVariables(CSymbolTable oTable)
        {
            var acaManager = (CACAManager)CGlobalVariables.Singleton.EventManager.GetListener("CACAManager");
            for (int i = 0; i < acaManager.Count; i++)
            {
                // The ACA manager is indexed directly, while the ACBC and MaxDiff managers are
                // read through GetExercise(i). All three loops run from 0 to Count.
                oTable.Add(CreateVarDef(acaManager[i].Name, EIlType.Enum.ACA_EXERCISE));
            }

            var acbcManager = (CAcbcManager)CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager");
            for (int i = 0; i < acbcManager.Count; i++)
            {
                oTable.Add(CreateVarDef(acbcManager.GetExercise(i).Name, EIlType.Enum.ACBC_EXERCISE));
            }

            var maxDiffManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
            for (int i = 0; i < maxDiffManager.Count; i++)
            {
                oTable.Add(CreateVarDef(maxDiffManager.GetExercise(i).Name, EIlType.Enum.MAXDIFF_EXERCISE));
            }
        }

        //
        // Lists.
        //
        private static void AddListVariables(CSymbolTable oTable)
        {
            // One builder is shared by all lists, so a MaxDotNotation set for the first
            // constructed list stays in effect for every later list.
            CSymbolTableBuilder symbolTableBuilder = new CSymbolTableBuilder
            {
                SymbolTable = oTable
            };

            CListManager listManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            // bMaxDotNotation ensures the loop depth and list length are computed only once, at
            // the first constructed list. bConstructedLists records whether that computation found
            // any loop depth.
            bool bMaxDotNotation = false;
            bool bConstructedLists = false;

            for (int i = 0; i < listManager.Count; i++)
            {
                IList list = listManager[i];
                switch (list.ListType)
                {
                    // Predefined lists are always plain variable definitions, regardless of loops.
                    case EListType.Enum.PREDEFINED:
                        symbolTableBuilder.AddVarDef(list.Name, EIlType.Enum.LIST, CSymbolTableBuilder.EnumVarDefType.VDT_VAR_DEF);
                        break;

                    case EListType.Enum.CONSTRUCTED: // constructed list
                        if (bMaxDotNotation == false)
                        {
                            bMaxDotNotation = true;

                            var questionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                            // With loop depth 2 and a longest list of 10 items, MaxDotNotation
                            // becomes [10, 10], one entry per loop level, each bounded by the
                            // longest list.
                            int maxDepth = questionManager.GetMaximumLoopDepth();
                            if (maxDepth > 0)
                            {
                                bConstructedLists = true;
                                int maxlength = listManager.GetMaxListLength();
                                List<int> temp = new List<int>(maxDepth);
                                for (int j = 0; j < maxDepth; j++)
                                {
                                    temp.Add(maxlength);
                                }

                                symbolTableBuilder.MaxDotNotation = temp;
                            }
                        }

                        // If the maximum loop depth was 0, bConstructedLists stays false and every
                        // constructed list is added as an ordinary variable definition. List types
                        // other than the two handled here are ignored.
                        CSymbolTableBuilder.EnumVarDefType type = bConstructedLists ? CSymbolTableBuilder.EnumVarDefType.VDT_LOOP_VAR_DEF : CSymbolTableBuilder.EnumVarDefType.VDT_VAR_DEF;
                        symbolTableBuilder.AddVarDef(list.Name, EIlType.Enum.LIST, type);
                        break;

                    default:
                        break;
                }
            }
        }

        //
        // Loops
        //
        private static void AddLoopVariables(CSymbolTable oTable)
        {
            // Adds each loop's name as a LOOP variable, the argument type of LOOPVALUE, LOOPLABEL,
            // LOOPITERATION and the ...LOOPLIST functions.
            var questionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            foreach (CLoop loop in questionManager.Loops)
            {
                oTable.Add(CreateVarDef(loop.Name, EIlType.Enum.LOOP));
            }
        }

        private static void AddQasVariables(CSymbolTable oTable)
        {
            // Data definitions from the password, merged-field and pass-in-field managers are
            // added in that order, each through AddDataDefVariables, so all three share the same
            // dual registration.
            var passWordManager = (CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager");
            AddDataDefVariables(passWordManager.DataDefs, oTable);

            var mergedFieldManager = (CMergedFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CMergedFieldManager");
            AddDataDefVariables(mergedFieldManager.DataDefs, oTable);

            var passInFieldManager = (CPassInFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CPassInFieldManager");
            AddDataDefVariables(passInFieldManager.DataDefs, oTable);
        }

        /// <summary>
        /// This AddQuestionVariables is to help script coding when a no-constructed variable is used in a constructed question
        /// </summary>
        private static void AddQuestionVariables(CSymbolTable oTable)
        {
            // Accepts every question, so authoring tables hold variables for the whole
            // questionnaire. Callers wanting a subset use the public overload with their own
            // filter.
            AddQuestionVariables(oTable, (q) => { return true; });
        }

        /// <summary>
        /// For each question accepted by the filter, this prepares a fresh builder on the shared
        /// table and lets the question add its own variables through AddVariablesToSymbolTable.
        /// </summary>
        internal static void AddQuestionVariables(CSymbolTable oTable, Predicate<IQuestion> filter)
        {
            CQuestionManager oManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

            for (int i = 0; i < oManager.Count; i++)
            {
                if (filter(oManager[i]))
                {
                    // A new builder per question keeps one question's loop settings from leaking
                    // into the next, because DefaultVarDefType and MaxDotNotation are reset every
                    // time.
                    CSymbolTableBuilder symbolTableBuilder = new CSymbolTableBuilder();
                    symbolTableBuilder.SymbolTable = oTable;
                    symbolTableBuilder.DefaultVarDefType = CSymbolTableBuilder.EnumVarDefType.VDT_VAR_DEF;

                    var loops = oManager.GetLoopsGivenIndex(i);
                    if (loops != null && loops.Count > 0)
                    {
                        symbolTableBuilder.DefaultVarDefType = CSymbolTableBuilder.EnumVarDefType.VDT_LOOP_VAR_DEF;
                        symbolTableBuilder.MaxDotNotation = new List<int>();
                        // Walks the question's loops from the last entry back to the first and
                        // appends each parent list's Count. Loops at index 0 and 1 whose parent
                        // lists hold 5 and 3 items give [3, 5].
                        for (int j = loops.Count - 1; j >= 0; j--)
                        {
                            CPredefinedList predefinedList = oListManager.GetParentListByName(loops[j].ListName);
                            // A loop whose list has no parent predefined list is skipped, so
                            // MaxDotNotation can hold fewer entries than the question has loops.
                            if (predefinedList != null)
                            {
                                symbolTableBuilder.MaxDotNotation.Add(predefinedList.Count);
                            }
                        }
                    }

                    oManager[i].AddVariablesToSymbolTable(symbolTableBuilder);
                }
            }
        }

        // Creates a function definition object given its return type and parameter list
        private static CFunctionDefinition CreateFunctionDefinition(string strName,
            EIlType.Enum enumIlType, params object[] avntArgs)
        {
            // NumArgs is set from the params array length, so CONTAINS gets NumArgs 2 with
            // argument types STRING_TYPE and STRING_TYPE, and a call with no extra arguments gets
            // NumArgs 0.
            CFunctionDefinition oFunctionDefinition = new CFunctionDefinition();
            oFunctionDefinition.Name = strName;
            oFunctionDefinition.ILType = enumIlType;
            oFunctionDefinition.NumArgs = avntArgs.Length;
            for (int i = 0; i < avntArgs.Length; i++)
            {
                // The arguments arrive as boxed enum values in an object array. Convert.ToInt32
                // unboxes each to its underlying number, which is then cast back to EIlType.Enum
                // for its position.
                oFunctionDefinition.SetArgType(i, (EIlType.Enum)Convert.ToInt32(avntArgs[i]));
            }
            return oFunctionDefinition;
        }

        // Verifies a script text (uses same format as a tagged script block).
        // Returns empty string if the script is valid, otherwise it returns an error message.
        private static string VerifyScript(string strScript, CSymbolTables oSymbolTables)
        {
            // Checks syntax first and runs the type checker only after a successful parse, so a
            // syntax error is reported instead of any type error.
            CSSIParser oParser = new CSSIParser();
            CParseResult oResult = oParser.Parse(strScript, oSymbolTables);
            if (oResult.Succeeded)
            {
                CTypeChecker oTypeChecker = new CTypeChecker();
                oResult = oTypeChecker.TypeCheck(oParser.IL, oSymbolTables);
            }
            // Returns the first failure's message, from whichever stage failed. Unlike
            // VerifyNumericExpression, it places no limits on line count or result type.
            if (oResult.Succeeded == false)
            {
                return oResult.ErrorMessage;
            }
            return "";
        }

        // This function verifies the portion of a piece of text that is enclosed in script brackets,
        // including scripts nested inside other scripts.
        private static string VerifyScriptInTextAsString(string strText, CSymbolTables oSymbolTables)
        {
            // Scans blocks left to right and stops at the first problem, so only one error message
            // is ever returned. Text with no start tag returns the empty string.
            string strError = "";
            int lStart = strText.IndexOf(m_strStartTag);
            while (lStart >= 0)
            {
                // Skips the two-character start tag, so lStart now points at the first script
                // character.
                lStart += 2;
                int lEnd = strText.IndexOf(m_strEndTag, lStart);
                // A start tag with no later end tag stops the scan with this message; any earlier
                // blocks have already passed.
                if (lEnd == -1)
                {
                    strError = "Missing %]. BRASATEC Script must begin with [% and end with %].";
                    break;
                }
                // For "x[%a%]y" the start tag is at 1, lStart becomes 3, lEnd is 4, and the
                // substring checked is "a".
                strError = VerifyScript(strText.Substring(lStart, lEnd - lStart), oSymbolTables);
                if (strError != "")
                {
                    break;
                }
                // Resumes searching two characters past the end tag. A start tag that appears
                // inside a script before its closing tag is never looked for separately.
                lStart = strText.IndexOf(m_strStartTag, lEnd + 2);
            }
            return strError;
        }
    }
}
