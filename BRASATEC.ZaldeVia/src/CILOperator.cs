using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// An operator in CIL.
	/// </summary>
	public class CILOperator : IIL, IILExpression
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
			Token = (CToken)(oArray[lCol]);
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
			get
			{
				// "(" takes the lowest precedence, so no operator after it pops it off the stack
				// before its ")"; every other operator resolves to the function-call precedence.
				EExpressionBuilderPrecedence.Enum enumPrecedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;

				// Token must be set by Parse before this is read, otherwise the comparison throws.
				if (Token.Value == "(")
				{
					enumPrecedence = EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE;
				}

				return enumPrecedence;
			}
		}

		/// <summary>
		/// The token for this Expression.
		/// </summary>
		public CToken Token
		{
			get;
			private set;
		}

		/// <summary>
		/// The type of data this Expression returns.
		/// </summary>
		public EIlType.Enum ILType
		{
			// The setter discards values, so an operator's type stays undefined.
			get { return EIlType.Enum.UNDEFINED; }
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
			// Returns null rather than an empty result, so callers must handle null.
			return null;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILOperator()
		{
			Token = null;
		}
	}
}
