using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Holds the memory for a list of CIL expressions.
	/// <see cref="CIL"/>
	/// </summary>
	public class CILWorkingExpression
	{
		#region Members

		private readonly List<IILExpression> m_aoExpressions;

		private int m_lCurrentExpression;
		#endregion Members

		#region Methods

		/// <summary>
		/// Add an expression into the working expression.
		/// </summary>
		/// <param name="oExpression">The expression to add.</param>
		public void Add(IILExpression oExpression)
		{
			m_aoExpressions.Add(oExpression);
		}

		/// <summary>
		/// Gets the first Expression in the working expression.
		/// </summary>
		public IILExpression GetFirst()
		{
			// Starting at -1 lets GetNext land on index 0.
			m_lCurrentExpression = -1;
			return GetNext();
		}

		/// <summary>
		/// Gets the next Expression in the list of working expressions.
		/// <see cref="GetFirst"/>
		/// </summary>
		public IILExpression GetNext()
		{
			IILExpression oExpression = null;
			m_lCurrentExpression++;
			// Past the end this returns null, but the cursor still moves on.
			if (m_lCurrentExpression < Count)
			{
				oExpression = m_aoExpressions[m_lCurrentExpression];
			}

			return oExpression;
		}

		/// <summary>
		/// Removes the Expression before the current one used in GetFirst or GetNext.
		/// </summary>
		public IILExpression RemovePrevious()
		{
			IILExpression oReturnExpression = null;
			// Requires a prior GetFirst or GetNext; at index 0 there is nothing before, and past
			// Count+1 the cursor is no longer valid.
			if (m_lCurrentExpression > 0 && m_lCurrentExpression <= Count)
			{
				int lLocalCurrentExpression = m_lCurrentExpression - 1;
				oReturnExpression = m_aoExpressions[lLocalCurrentExpression];
				m_aoExpressions.RemoveAt(lLocalCurrentExpression);
				// Stepping the cursor back keeps it on the same expression after the removal; with
				// [a, b, c] at c, removing b leaves the cursor on c at index 1.
				m_lCurrentExpression = lLocalCurrentExpression;
			}

			return oReturnExpression;
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// The number of expressions in the working expression.
		/// </summary>
		public int Count
		{
			get { return m_aoExpressions.Count; }
		}

		#endregion Properties

		/// <summary>
		/// Constructor
		/// </summary>
		public CILWorkingExpression()
		{
			m_aoExpressions = new List<IILExpression>();
			m_lCurrentExpression = 0;
		}
	}
}
