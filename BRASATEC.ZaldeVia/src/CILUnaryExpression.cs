using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// An unary expression in CIL.  Unary expressions are expressions with
	/// a single value or Expression right after the operator.  Examples
	/// include the NOT and the minus signs because they act on a single value
	/// or expression.
	/// </summary>
	public class CILUnaryExpression : IIL, IILExpression
	{
		private CToken m_oToken;
		private IILExpression m_oExpression;
		EIlType.Enum m_enumType;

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
			// Only the operator token is read here; the operand is attached in BuildExpression.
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
			get
			{
				EExpressionBuilderPrecedence.Enum enumPrecedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;

				// Compared in lower case, so "NOT" and "Not" behave like "not"; any other operator
				// falls back to the function-call precedence.
				switch (m_oToken.Value.ToLower())
				{
					case "not":
						enumPrecedence = EExpressionBuilderPrecedence.Enum.NEGATIVE;
						break;
					case "-":
						enumPrecedence = EExpressionBuilderPrecedence.Enum.NEGATIVE;
						break;
					default:
						break;
				}

				return enumPrecedence;
			}
		}

		/// <summary>
		/// Explicit interface implementation returning the same token as the public property.
		/// </summary>
		CToken IILExpression.Token
		{
			get
			{
				return m_oToken;
			}
		}

		/// <summary>
		/// The type of data this Expression returns.
		/// </summary>
		public EIlType.Enum ILType
		{
			get { return m_enumType; }
			set { m_enumType = value; }
		}

		/// <summary>
		/// The expression after the unary operator.
		/// </summary>
		public IILExpression Expression
		{
			get { return m_oExpression; }
		}

		/// <summary>
		/// The token of the unary operator.
		/// </summary>
		public CToken Token
		{
			get { return m_oToken; }
		}

		#endregion Properties

		/// <summary>
		/// Builds all of the member expressions.
		/// </summary>
		/// <param name="oWorkingExpression">The list of Expressions.</param>
		/// <returns>The result of building the Expression if there was any error.</returns>
		public CParseResult BuildExpression(CILWorkingExpression oWorkingExpression)
		{
			CParseResult oResult = new CParseResult();

			// The operand is the expression just before this one in the working expression and is
			// removed from it, so the unary node now owns it.
			m_oExpression = oWorkingExpression.RemovePrevious();
			// With nothing before the operator, the error is reported at the operator's position
			// and spans its text.
			if (m_oExpression == null)
			{
				oResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_EXPRESSION;
				oResult.Line = m_oToken.Line;
				oResult.Column = m_oToken.Column;
				oResult.Length = m_oToken.Value.Length;
				oResult.Value = m_oToken.Value;
			}

			return oResult;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILUnaryExpression()
		{
			m_oToken = null;
			m_oExpression = null;
			m_enumType = EIlType.Enum.UNDEFINED;
		}
	}
}
