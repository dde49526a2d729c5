using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// A symbol in CIL.
	/// </summary>
	public class CILSymbol : IIL, IILExpression
	{
		#region Methods

		/// <summary>
		/// Parse out the tokens with the expression.
		/// </summary>
		/// <param name="oTokens">The tokens for all of the lines.</param>
		/// <param name="lLine">The current line to start parsing tokens from.</param>
		/// <param name="lCol">The current column to start parsing tokens from.</param>
		/// <returns>The result of parsing.</returns>
		public CParseResult Parse(System.Collections.ArrayList oTokens, int lLine, ref int lCol)
		{
			System.Collections.ArrayList oArray = (System.Collections.ArrayList)oTokens[lLine];
			// A symbol consumes one token; its type is set later by whoever resolves the name.
			m_oToken = (CToken)(oArray[lCol]);
			lCol++;

			return new CParseResult();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// The order of operation for the Expression.
		/// </summary>
		public EExpressionBuilderPrecedence.Enum Precedence
		{
			// Shares the lowest precedence with strings.
			get { return EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE; }
		}

		/// <summary>
		/// The token for this Expression.
		/// </summary>
		public CToken Token
		{
			get { return m_oToken; }
		}

		/// <summary>
		/// The type of data this Expression returns.
		/// </summary>
		public EIlType.Enum ILType
		{
			// Starts as undefined and, unlike number and string, keeps whatever type is assigned.
			get { return m_enumType; }
			set { m_enumType = value; }
		}

		#endregion Properties

		CToken m_oToken;
		EIlType.Enum m_enumType;

		/// <summary>
		/// Builds all of the member expressions.
		/// </summary>
		/// <param name="oWorkingExpression">The list of Expressions.</param>
		/// <returns>The result of building the Expression if there was any error.</returns>
		public CParseResult BuildExpression(CILWorkingExpression oWorkingExpression)
		{
			return new CParseResult();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILSymbol()
		{
			m_oToken = null;
			m_enumType = EIlType.Enum.UNDEFINED;
		}
	}
}
