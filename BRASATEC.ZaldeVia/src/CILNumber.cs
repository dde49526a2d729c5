using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// A number in CIL.
	/// </summary>
	public class CILNumber : IIL, IILExpression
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
			// A number consumes a single token and needs nothing from the working expression.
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
			// Reports the same precedence as a function call, so a literal binds as tightly as a
			// call.
			get { return EExpressionBuilderPrecedence.Enum.FUNCTION_CALL; }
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
			// Always a number; the setter ignores assignments so the type cannot be changed by the
			// builder.
			get { return EIlType.Enum.NUMBER_TYPE; }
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
			// A literal has no operands to gather, so building always succeeds with an empty
			// result.
			return new CParseResult();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILNumber()
		{
			m_oToken = null;
		}
	}
}
