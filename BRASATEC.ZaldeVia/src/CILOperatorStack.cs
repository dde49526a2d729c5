using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Holds the memory for a stack and applies relevant functions for a CIL
	/// expression.
	/// <see cref="CIL"/>
	/// </summary>
	public class CILOperatorStack
	{
		private Stack<IILExpression> m_oExpressions;

		/// <summary>
		/// Returns the top Expression in the stack without removing it.
		/// </summary>
		/// <returns>The expression or null if one doesn't exist.</returns>
		public IILExpression Peek()
		{
			// Checking the count first turns an empty stack into a null result instead of the
			// exception Stack<T> would throw.
			if (m_oExpressions.Count > 0)
			{
				return m_oExpressions.Peek();
			}

			return null;
		}

		/// <summary>
		/// Removes the top Expression from the stack.
		/// </summary>
		/// <returns>The expression or null if one doesn't exist.</returns>
		public IILExpression Pop()
		{
			// Same empty-stack rule as Peek: null, never an exception.
			if (m_oExpressions.Count > 0)
			{
				return m_oExpressions.Pop();
			}

			return null;
		}

		/// <summary>
		/// Add an Expression to the top of the stack.
		/// </summary>
		/// <param name="oExpression">The Expression to add to the top of the
		/// stack.</param>
		public void Push(IILExpression oExpression)
		{
			m_oExpressions.Push(oExpression);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CILOperatorStack()
		{
			m_oExpressions = new Stack<IILExpression>();
		}
	}
}
