using System;
namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// An CIL function call
	/// </summary>
	public class CILFunctionCall : IIL, IILExpression
	{
		#region Members

		private System.Collections.ArrayList m_oArguments;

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
			// Reads exactly one token, the function name, and advances the column past it;
			// arguments are gathered later by BuildExpression.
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
			// The call waits on the stack as the "(" of its arguments, so no operator among them
			// pops it before its ")".
			get { return EExpressionBuilderPrecedence.Enum.LOWEST_PRECEDENCE; }
		}

		/// <summary>
		/// Explicit interface implementation that returns the same token as the public property.
		/// </summary>
		CToken IILExpression.Token
		{
			get
			{
				return Token;
			}
		}

		/// <summary>
		/// The type of data this Expression returns.
		/// </summary>
		public EIlType.Enum ILType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets one of the arguments of the function call.
		/// </summary>
		/// <param name="lIndex">The index of the argument</param>
		/// <returns>The argument.</returns>
		public IILExpression GetArgument(int lIndex)
		{
			return (IILExpression)m_oArguments[lIndex];
		}

		/// <summary>
		/// The number of arguments in the function call.
		/// </summary>
		public int NumArgs
		{
			get;
			set;
		}

		/// <summary>
		/// The token for this Expression.
		/// </summary>
		public CToken Token
		{
			get;
			private set;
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

			// With no arguments the list stays null, so GetArgument must not be called when
			// NumArgs is zero.
			if (NumArgs > 0)
			{
				m_oArguments = new System.Collections.ArrayList();
				for (int lArgumentIndex = 0; lArgumentIndex <= NumArgs-1; lArgumentIndex++)
				{
					// Arguments are taken from just before this call in the working expression, so
					// they come off last argument first.
					IILExpression oArgumentExpression = oWorkingExpression.RemovePrevious();
					// A missing argument records the error but the loop keeps going, so later
					// iterations may overwrite the same fields.
					if (oArgumentExpression == null)
					{
						oResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_NUMBER_OF_PARAMETERS;
						oResult.Line = Token.Line;
						oResult.Column = Token.Column;
						oResult.Length = Token.Value.Length;
						oResult.Value = Token.Value;
					}
					else
					{
						// Inserting each earlier argument at the front restores source order; for
						// f(a, b) the list becomes b, then a then b.
						if (m_oArguments.Count == 0)
						{
							m_oArguments.Add(oArgumentExpression);
						}
						else
						{
							m_oArguments.Insert(0, oArgumentExpression);
						}
					}
				}
			}

			return oResult;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILFunctionCall()
		{
			NumArgs = 0;
			m_oArguments = null;
			Token = null;
			ILType = EIlType.Enum.UNDEFINED;
		}
	}
}
