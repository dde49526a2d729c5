/*
 * Turns the logic text of chosen filters into one boolean condition string, either in a SQLite
 * dialect or in a DataTable (DataColumn expression) dialect. Each public entry point first points
 * the two delegate fields at that dialect's binary-operator and function-call builders, then calls
 * BuildLogicString. BuildLogicString parses and type-checks each filter and walks its expression
 * tree through IilExpressionToSql. That dispatcher renders numbers, strings, symbols and unary
 * expressions itself and hands binary operators and function calls to the delegates, which recurse
 * back into it for their operands. Filters and FilterNames must be set before either entry point
 * runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace BRASATEC.ZaldeVia
{
    public class CSQLFilterLogic
    {

        #region Class Member Variables

        /// <summary>
        /// Set by each public entry point just before BuildLogicString runs; as instance state, the
        /// dialect last chosen stays in force on this object.
        /// </summary>
        private Func<CILBinaryExpression, String> m_oBinaryBuilder;
        private Func<CILFunctionCall, String> m_oFunctionBuilder;

        #endregion

        #region Properties

        /// <summary>
        /// Filters is the pool searched by name; FilterNames picks which filters are combined and
        /// in what order.
        /// </summary>
        public List<CFilter> Filters { get; set; }
        public List<String> FilterNames { get; set; }

        #endregion

        #region Main Methods

        /// <summary>
        /// Uses the SQLite builders: != for inequality, || for concatenation, LIKE with %
        /// wildcards, POWER for ^.
        /// </summary>
        public string BuildSQLiteLogic()
        {
            m_oBinaryBuilder = IlBinaryExpressionToSqLite;
            m_oFunctionBuilder = IlFunctionCallToSqLite;
            return BuildLogicString();
        }

        public string BuildDataTableLogic()
        {
            // Uses the DataTable builders: <> for inequality, + for concatenation, LIKE with *
            // wildcards.
            m_oBinaryBuilder = IlBinaryExpressionToDataTable;
            m_oFunctionBuilder = IlFunctionCallToDataTable;
            return BuildLogicString();
        }

        private string BuildLogicString()
        {
            var sBuilder = new List<string>();
            // One parser, type checker and ANALYSIS symbol table are shared by every filter in the
            // loop.
            CSSIParser parser = new CSSIParser();
            CTypeChecker typeChecker = new CTypeChecker();
            CSymbolTables oSymbolTable = new CSymbolTables(CSymbolTables.SymbolTypes.ANALYSIS);

            foreach (string strFilter in FilterNames)
            {

                // The lookup ignores case and takes the first match; a name with no matching
                // filter is skipped without error.
                CFilter oFilter = Filters.Find(x => x.Name.Equals(strFilter, StringComparison.OrdinalIgnoreCase));

                if (oFilter != null)
                {
                    parser.Parse(oFilter.Logic, oSymbolTable);

                    typeChecker.TypeCheck(parser.IL, oSymbolTable);

                    // Keeps only items whose runtime type name is exactly CILExpression; each
                    // yields one fragment, so one filter can add several OR terms.
                    var ilExpression = parser.IL.Cast<object>().Where(t => t.GetType().Name == "CILExpression").Select(t => IilExpressionToSql(((CILExpression)t).GetIILExpression()));
                    sBuilder.AddRange(ilExpression);
                }
            }

            // Example: fragments A and B give (A) OR (B); with no fragments the result stays
            // empty, so callers get no clause rather than ().
            string strSql = String.Join(") OR (", sBuilder);
            // If there is any string length put paratheses around overall SQL clause.
            if (strSql.Length > 0)
            {
                strSql = "(" + strSql + ")";
            }


            return strSql;
        }

        private string IilExpressionToSql(IILExpression oIilExpression)
        {
            String strRight = "";

            // Dispatch is by exact runtime class name; any other node type returns an empty
            // string.
            switch (oIilExpression.GetType().Name)
            {
                case "CILNumber":
                    // Example: 007 becomes 7, 0.5 becomes .5, 000 stays 0, and 0. becomes . and
                    // then 0 below.
                    strRight = oIilExpression.Token.Value;
                    // The below code strips leading zeroes
                    while (strRight[0].ToString() == "0" && strRight.Length > 1)
                    {
                        strRight = strRight.Substring(1);
                    }

                    if (strRight == ".")
                        strRight = "0";
                    break;

                case "CILString":
                    strRight = oIilExpression.Token.Value;
                    // escape single quote characters: 
                    strRight = "'" + strRight.Replace("'", "''") + "'";
                    break;

                case "CILSymbol":
                    // Symbols of number, string or boolean type are wrapped in backticks; every
                    // other type is wrapped in double quotes.
                    switch (oIilExpression.ILType)
                    {
                        case EIlType.Enum.NUMBER_TYPE:
                        case EIlType.Enum.STRING_TYPE:
                        case EIlType.Enum.BOOLEAN_TYPE:
                            strRight = "`" + oIilExpression.Token.Value + "`";

                            break;
                        default:
                            strRight = "\"" + oIilExpression.Token.Value + "\"";
                            break;
                    }
                    break;

                case "CILFunctionCall":
                    // The delegate depends on the dialect chosen and recurses back into this
                    // method for each argument or operand.
                    strRight = m_oFunctionBuilder((CILFunctionCall)oIilExpression);
                    break;

                case "CILBinaryExpression":
                    strRight = m_oBinaryBuilder((CILBinaryExpression)oIilExpression);
                    break;

                case "CILUnaryExpression":
                    strRight = IlUnaryExpressionToSql((CILUnaryExpression)oIilExpression);
                    break;
            }

            return strRight;
        }

        private string IlBinaryExpressionToSqLite(CILBinaryExpression oIlBinaryExpression)
        {
            string strSql = "";
            // Both operands are rendered before the operator is examined, so the whole subtree is
            // converted even on the <> early return.
            string left = IilExpressionToSql(oIlBinaryExpression.LeftExpression);
            string right = IilExpressionToSql(oIlBinaryExpression.RightExpression);
            bool blnFunction = false;
            var binaryOperator = oIlBinaryExpression.Token.Value.ToLower();

            // CHG: BTS 249: 12/14/09   Must handle the scenario when "<> is used, as it does not handle a Null value comparison
            // in the same manner as VB
            if (binaryOperator == "<>")
            {
                // Example: a <> b gives ((a != b) OR (a IS NULL) OR (b IS NULL)), so a row with a
                // null on either side passes instead of dropping out as a plain SQL != would.
                return string.Format("(({0} != {1}) OR ({0} IS NULL) OR ({1} IS NULL))", left, right);
            }

            // An operator not listed leaves strSql empty, and the result is the two operands with
            // nothing between them.
            switch (binaryOperator)
            {
                case "^":
                    strSql = "POWER";
                    blnFunction = true;
                    break;
                case "*":
                    strSql = "*";
                    break;
                case "/":
                    strSql = "/";
                    break;
                case "mod":
                    strSql = "%";
                    break;
                case "+":
                    strSql = "+";
                    break;
                case "-":
                    strSql = "-";
                    break;
                case "<":
                    strSql = "<";
                    break;
                case ">":
                    strSql = ">";
                    break;
                case "<=":
                    strSql = "<=";
                    break;
                case ">=":
                    strSql = ">=";
                    break;
                case "=":
                    strSql = "=";
                    break;
                case "&":
                    strSql = "||";
                    break;
                case "and":
                    strSql = "AND";
                    break;
                case "or":
                    strSql = "OR";
                    break;
            }

            if (blnFunction)
            {
                // Example: 2 ^ 3 gives POWER(2, 3).
                return strSql + "(" + left + ", " + right + ")";
            }

            // Every infix result is parenthesised, so nesting keeps the parser's grouping without
            // relying on the target's precedence rules.
            return "(" + left + " " + strSql + " " + right + ")";
        }

        private string IlFunctionCallToSqLite(CILFunctionCall oIlFunctionCall)
        {
            var strLeft = oIlFunctionCall.Token.Value;
            var sBuilder = new StringBuilder();

            // Function names match in any case; names other than CONTAINS and BLANK yield an empty
            // string.
            strLeft = strLeft.ToUpper();

            switch (strLeft)
            {
                case "CONTAINS":
                    sBuilder.Append("(" + IilExpressionToSql(oIlFunctionCall.GetArgument(0)));
                    sBuilder.Append(" LIKE ");
                    // Example: CONTAINS(Name, 'ab') with Name a string symbol gives (`Name` LIKE
                    // '%' || 'ab' || '%').
                    sBuilder.Append("'%' || " + IilExpressionToSql(oIlFunctionCall.GetArgument(1)) + " || '%')");
                    break;
                case "BLANK":
                    sBuilder.Append("(" + IilExpressionToSql(oIlFunctionCall.GetArgument(0)));
                    // Blank means empty text or null; the first argument is rendered twice.
                    sBuilder.Append("= '' OR " + IilExpressionToSql(oIlFunctionCall.GetArgument(0)) + " IS NULL)");
                    break;
            }

            return sBuilder.ToString();
        }

        private string IlUnaryExpressionToSql(CILUnaryExpression oIlUnaryExpression)
        {
            string strSql = "(";

            // not matches in any case and - must match exactly; any other token just parenthesises
            // the operand.
            if (string.Compare(oIlUnaryExpression.Token.Value, "not", true) == 0)
            {
                strSql += "NOT";
            }
            else if (oIlUnaryExpression.Token.Value == "-")
            {
                strSql += "-";
            }

            strSql += IilExpressionToSql(oIlUnaryExpression.Expression) + ")";

            return strSql;
        }

        private string IlBinaryExpressionToDataTable(CILBinaryExpression oIlBinaryExpression)
        {
            string strSql = "";
            // Operand rendering and the <> rule mirror the SQLite builder; only the operator
            // spellings differ.
            string left = IilExpressionToSql(oIlBinaryExpression.LeftExpression);
            string right = IilExpressionToSql(oIlBinaryExpression.RightExpression);
            var binaryOperator = oIlBinaryExpression.Token.Value.ToLower();

            // CHG: BTS 249: 12/14/09   Must handle the scenario when "<> is used, as it does not handle a Null value comparison
            // in the same manner as VB
            if (binaryOperator == "<>")
            {
                // The DataTable dialect keeps <> for inequality.
                return string.Format("(({0} <> {1}) OR ({0} IS NULL) OR ({1} IS NULL))", left, right);
            }

            switch (binaryOperator)
            {
                // DataColumn expressions have no power operator, so a whole-number power is
                // written out as a product: Age ^ 2 gives (`Age` * `Age`).
                case "^":
                    int lPower;
                    // The right operand is already rendered text, so only a literal non-negative
                    // whole number takes the expansion path; other exponents fall through to ^.
                    if (int.TryParse(right, out lPower) && lPower >= 0)
                    {
                        // Example: x ^ 0 repeats nothing, so DefaultIfEmpty supplies 1 and the
                        // result is (1).
                        return "(" + String.Join(" * ", Enumerable.Repeat(left, lPower).DefaultIfEmpty("1")) + ")";
                    }
                    strSql = "^";
                    break;
                case "*":
                    strSql = "*";
                    break;
                case "/":
                    strSql = "/";
                    break;
                case "mod":
                    strSql = "%";
                    break;
                case "+":
                    strSql = "+";
                    break;
                case "-":
                    strSql = "-";
                    break;
                case "<":
                    strSql = "<";
                    break;
                case ">":
                    strSql = ">";
                    break;
                case "<=":
                    strSql = "<=";
                    break;
                case ">=":
                    strSql = ">=";
                    break;
                case "=":
                    strSql = "=";
                    break;
                case "&":
                    // String joining uses + here where the SQLite form uses ||.
                    strSql = "+";
                    break;
                case "and":
                    strSql = "AND";
                    break;
                case "or":
                    strSql = "OR";
                    break;
            }

            return "(" + left + " " + strSql + " " + right + ")";
        }

        private string IlFunctionCallToDataTable(CILFunctionCall oIlFunctionCall)
        {
            var strLeft = oIlFunctionCall.Token.Value;
            var sBuilder = new StringBuilder();

            strLeft = strLeft.ToUpper();

            switch (strLeft)
            {
                case "CONTAINS":
                    sBuilder.Append("(" + IilExpressionToSql(oIlFunctionCall.GetArgument(0)));
                    sBuilder.Append(" LIKE ");
                    // DataTable LIKE uses * as its wildcard instead of %.
                    sBuilder.Append("'*' + " + IilExpressionToSql(oIlFunctionCall.GetArgument(1)) + " + '*')");
                    break;
                case "BLANK":
                    // Here blank only tests for null, unlike the SQLite form, which also matches
                    // empty text.
                    sBuilder.Append("(" + IilExpressionToSql(oIlFunctionCall.GetArgument(0)) + " IS NULL)");
                    break;
            }

            return sBuilder.ToString();
        }

        #endregion

    }
}
