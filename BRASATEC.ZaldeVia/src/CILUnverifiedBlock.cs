using System.Collections;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// A grouping of tokens that haven't been parsed together as an
	/// expression.
	/// </summary>
	public class CILUnverifiedBlock : IIL
	{
		private CToken m_oToken;

		#region Methods

		/// <summary>
		/// Parse out the tokens with the expression.
		/// </summary>
		/// <param name="oTokens">The tokens for all of the lines.</param>
		/// <param name="lLine">The current line to start parsing tokens from.</param>
		/// <param name="lCol">The current column to start parsing tokens from.</param>
		/// <returns>The result of parsing.</returns>
		public CParseResult Parse(ArrayList oTokens, int lLine, ref int lCol)
		{
			ArrayList oArray = (ArrayList)oTokens[lLine];
			// Only the first token of the block is kept; the column advances by exactly one.
			m_oToken = (CToken)(oArray[lCol]);
			lCol++;

			return new CParseResult();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// The starting token in the block.
		/// </summary>
		public CToken Token
		{
			get { return m_oToken; }
		}

		#endregion Properties

		/// <summary>
		/// Constructor
		/// </summary>
		public CILUnverifiedBlock()
		{
			m_oToken = null;
		}
	}
}
