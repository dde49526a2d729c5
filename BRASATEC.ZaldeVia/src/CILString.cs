using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// A string in CIL.
	/// </summary>
	public class CILString : IIL, IILExpression
	{
		#region Members

		private CToken m_oToken;
		#endregion Members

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
			// A string consumes one token and keeps it as its value.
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
			// Strings take the lowest precedence, unlike numbers, which report the function-call
			// level.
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
			// Always a string; assignments are ignored.
			get { return EIlType.Enum.STRING_TYPE; }
			set {}
		}

		#endregion Properties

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
		public CILString()
		{
			m_oToken = null;
		}
	}
}
