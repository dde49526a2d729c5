using System;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Functionality to build sections of ICL and its symbol table.
    /// </summary>
    public interface IIL
    {
        /// <summary>Parses a logical expression.</summary>
        /// <param name="oTokens">Tokens of the expression</param>
        /// <param name="lLine">The line number</param>
        /// <param name="lCol">The character position</param>
        CParseResult Parse(ArrayList oTokens, int lLine, ref int lCol);
    }

    /// <summary>
    /// This is the base interface for constructing ICL expressions.
    /// </summary>
    public interface IILExpression
    {
        /// <summary>Gets the expression precendence.</summary>
        EExpressionBuilderPrecedence.Enum Precedence { get; }

        /// <summary>Gets the expression token.</summary>
        CToken Token { get; }

        /// <summary>Gets or sets the ICL type, e.g. EIlType.Comparison.</summary>
        EIlType.Enum ILType { get; set; }

        /// <summary>Builds the ICL symbols or the logic list to test the respondent's path with.</summary>
        /// <param name="oWorkingExpression">The structure to use to build ICL</param>
        /// <returns>CParseResult</returns>
        CParseResult BuildExpression(CILWorkingExpression oWorkingExpression);
    }
}
