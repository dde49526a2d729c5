using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

namespace BRASATEC.ZaldeVia {
    /// <summary>
    /// Translates the parsed IL statement list into one block of Perl text for the web survey
    /// engine, one IL element per line.
    /// </summary>
    public class CPerlWriter {
        public string ILtoPerl(ArrayList oIL) {
            CILUnverifiedBlock oUnverifiedBlock;
            CILExpression oILExpression;
            StringBuilder oStringBuilder = new StringBuilder();

            // Elements that are neither unverified blocks nor expressions add nothing but their
            // separating newline.
            for(int lIndex = 0; lIndex<oIL.Count; lIndex++) {
                // Split each IL element with a newline
                if(lIndex > 0) {
                    oStringBuilder.Append("\n");
                }

                // Dispatch compares the runtime type name, so a subclass or renamed class falls
                // through silently instead of matching.
                if(oIL[lIndex].GetType().Name == "CILUnverifiedBlock") {
                    // No special processing needed
                    oUnverifiedBlock = (CILUnverifiedBlock)oIL[lIndex];
                    // T121711: To handle recode with otherwise/when
                    oStringBuilder.Append(ReplaceSlantedQuotes(oUnverifiedBlock.Token.Value));
                }
                else if(oIL[lIndex].GetType().Name == "CILExpression") {
                    // Process CILExpression
                    oILExpression = (CILExpression)oIL[lIndex];
                    // Only expressions get the trailing semicolon; unverified blocks are copied as
                    // written and must carry their own punctuation.
                    oStringBuilder.Append(IILExpressionToPerl(oILExpression.GetIILExpression()) + ";"); // Add a semi-colon to because all other IL statements need one
                }
            }
            return oStringBuilder.ToString();
        }

        // An IILExpression can be a CILBinaryExpression, CILUnaryExpression, CILFunctionCall, CILNumber, 
        // CILString, or a CILSymbol -- anything that derives from IILExpression.
        // This function checks the type and calls it's corresponding function to convert it to Perl
        private string IILExpressionToPerl(IILExpression oIILExpression) {
            String strExpression = "";

            // Each branch turns one node into a self-contained Perl fragment; a node of any other
            // type becomes an empty string.
            if(oIILExpression.GetType().Name == "CILNumber") {
                // A CILNumber is already in Perl-consumable format. No modification needed
                // This code to remove the leading zero is all done due to tablet's skinner.
                strExpression = oIILExpression.Token.Value;
                // Strips leading zeros but keeps at least one character, so "007" becomes "7",
                // "0.5" becomes ".5" and "0" stays "0".
                while(strExpression[0].ToString() == "0" && strExpression.Length > 1) {
                  strExpression = strExpression.Substring(1);
                }
                // A value such as "0." is reduced to "." by the loop above, which is not a number,
                // so it is turned back into "0".
                if(strExpression == ".") {
                    strExpression = "0";
                }
            }
            else if(oIILExpression.GetType().Name == "CILString") {
                // A CILString should be in single quotes
                strExpression = oIILExpression.Token.Value.Replace("\\", "\\\\");  // Take care of escape sequences
                strExpression = "'" + strExpression.Replace("'", "\\'") + "'";  // Escape the single quotes
            }
            else if(oIILExpression.GetType().Name == "CILSymbol") {
                // A CILSymbol is in the form of $variable or #command. Do conditional concat
                if(oIILExpression.ILType == EIlType.Enum.NUMBER_TYPE) {
                    // ie. $salary -> VALUE("$salary")
                    strExpression = "VALUE(\"" + oIILExpression.Token.Value + "\")";
                }
                else if(oIILExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    // ie. $q1 -> VALUE("$q1")
                    strExpression = "VALUE(\"" + oIILExpression.Token.Value + "\")";
                }
                else {
                    // No string concat needed
                    strExpression = "\"" + oIILExpression.Token.Value + "\"";
                }
            }
            else if(oIILExpression.GetType().Name == "CILFunctionCall") {
                // Call its appropriate function for tranlsation to perl (methods in this file that begin with IL___ToPerl)
                strExpression = ILFunctionCallToPerl((CILFunctionCall)oIILExpression);
            }
            else if(oIILExpression.GetType().Name == "CILBinaryExpression") {
                // Operands are translated recursively, so nested expressions become nested
                // parenthesised Perl.
                strExpression = ILBinaryExpressionToPerl((CILBinaryExpression)oIILExpression);
            }
            else if(oIILExpression.GetType().Name == "CILUnaryExpression") {
                strExpression = ILUnaryExpressionToPerl((CILUnaryExpression)oIILExpression);
            }

            return strExpression;
        }

        // Binary operator: Takes a left and right operand, applies the operator, returns string
        private string ILBinaryExpressionToPerl(CILBinaryExpression oILBinaryExpression) {
            String strOperator = "";
            bool bIsPerlTextCompareOperator = false;
            // The left operand's type alone decides between numeric and text comparison; the right
            // operand's type is not checked.
            string strOperand1 = IILExpressionToPerl(oILBinaryExpression.LeftExpression);

            // IL "^" is exponentiation, which Perl writes as "**", not bitwise XOR.
            if(oILBinaryExpression.Token.Value == "^") {
                strOperator = "**";
            }
            else if(oILBinaryExpression.Token.Value == "*") {
                strOperator = "*";
            }
            else if(oILBinaryExpression.Token.Value == "/") {
                strOperator = "/";
            }
            else if(String.Compare(oILBinaryExpression.Token.Value, "mod", true) == 0) {
                strOperator = "%";
            }
            else if(oILBinaryExpression.Token.Value == "+") {
                strOperator = "+";
            }
            else if(oILBinaryExpression.Token.Value == "-") {
                strOperator = "-";
            }
            else if(oILBinaryExpression.Token.Value == "<") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "lt";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = "<";
                }
            }
            else if(oILBinaryExpression.Token.Value == ">") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "gt";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = ">";
                }
            }
            else if(oILBinaryExpression.Token.Value == "<=") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "le";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = "<=";
                }
            }
            else if(oILBinaryExpression.Token.Value == ">=") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "ge";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = ">=";
                }
            }
            else if(oILBinaryExpression.Token.Value == "=") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "eq";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = "==";
                }
            }
            else if(oILBinaryExpression.Token.Value == "<>") {
                if(oILBinaryExpression.LeftExpression.ILType == EIlType.Enum.STRING_TYPE) {
                    strOperator = "ne";
                    bIsPerlTextCompareOperator = true;
                }
                else {
                    strOperator = "!=";
                }
            }
            else if(oILBinaryExpression.Token.Value == "&") {
                // "&" is concatenation in IL, which is Perl's "." operator.
                strOperator = ".";  // String concat
            }
            else if(String.Compare(oILBinaryExpression.Token.Value, "and", true) == 0) {
                strOperator = "&&";
            }
            else if(String.Compare(oILBinaryExpression.Token.Value, "or", true) == 0) {
                strOperator = "||";
            }

            string strOperand2 = IILExpressionToPerl(oILBinaryExpression.RightExpression);

            // We have to screw around with the find and overwrite with perl text compare operators
            if(bIsPerlTextCompareOperator) {
                // Apply uppercase to both operands
                strOperand1 = "(uc(" + strOperand1 + "))";
                strOperand2 = "(uc(" + strOperand2 + "))";
            }

            // The whole result is always wrapped in parentheses so it keeps its grouping when
            // nested inside another operator.
            return "(" + strOperand1 + strOperator + strOperand2 + ")";
        }
        // Converts a function call to perl syntax
        // Essentially need to change a few function names and all call parameters to perl syntax
        private string ILFunctionCallToPerl(CILFunctionCall oILFunctionCall) {
            String strFunctionName = oILFunctionCall.Token.Value;

            // List of predefined IL functions:
            // SYSTEMTIME, LN, SQRT, FLOOR, ABS, EXP, LENGTH, TOUPPER, and TOLOWER
            // some perl built in function names:
            // time, log, sqrt, int, abs, exp, length, uc, and lc
            if(String.Compare(strFunctionName, "SYSTEMTIME", true) == 0) {
                strFunctionName = "time";
            }
            else if(String.Compare(strFunctionName, "LN", true) == 0) {
                strFunctionName = "log";
            }
            else if(String.Compare(strFunctionName, "SQRT", true) == 0) {
                strFunctionName = "sqrt";
            }
            else if(String.Compare(strFunctionName, "FLOOR", true) == 0) {
                strFunctionName = "int";
            }
            else if(String.Compare(strFunctionName, "ABS", true) == 0) {
                strFunctionName = "abs";
            }
            else if(String.Compare(strFunctionName, "EXP", true) == 0) {
                strFunctionName = "exp";
            }
            else if(String.Compare(strFunctionName, "LENGTH", true) == 0) {
                strFunctionName = "length";
            }
            else if(String.Compare(strFunctionName, "TOUPPER", true) == 0) {
                strFunctionName = "uc";
            }
            else if(String.Compare(strFunctionName, "TOLOWER", true) == 0) {
                strFunctionName = "lc";
            }

            StringBuilder oBuilder = new StringBuilder();
            oBuilder.Append(strFunctionName + "(");

            // Append the arguments and comma separate
            for(int lIndex = 0; lIndex < oILFunctionCall.NumArgs; lIndex++) {
                if(lIndex > 0) {
                    oBuilder.Append(",");
                }
                oBuilder.Append(IILExpressionToPerl(oILFunctionCall.GetArgument(lIndex)));
            }
            oBuilder.Append(")");

            return oBuilder.ToString();
        }

        // Converts a unary function to perl syntax
        // Essentially change the unary operator to perl operator
        private string ILUnaryExpressionToPerl(CILUnaryExpression oILUnaryExpression) {
            // An operator other than "not" or "-" leaves only the parentheses, so the operand is
            // emitted unchanged.
            String strOperator = "(";

            if(String.Compare(oILUnaryExpression.Token.Value, "not", true) == 0) {
                strOperator += "!";
            }
            else if(oILUnaryExpression.Token.Value == "-") {
                strOperator += "-";
            }
            strOperator = strOperator + IILExpressionToPerl(oILUnaryExpression.Expression) + ")";

            return strOperator;
        }

        // So the RocketSkinner's tokenizer doesn't choke, me must replace the left and right single and double quotation marks with the "verifiable" quotes.
        // Don't worry - The end user will never know the difference because their browser translates the tags into the slanted versions again.
        public static String ReplaceSlantedQuotes(String strValue) {
            return strValue.Replace("“", "\"").Replace("”", "\"").Replace("‘", "'").Replace("’", "'");
        }

    }
}
