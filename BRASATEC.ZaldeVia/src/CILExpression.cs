/*
 * Parses the tokens of one line into an expression tree. Parse walks from the given column to the
 * end of the line and builds one node per token according to its type. Each node goes to a
 * CILExpressionBuilder, which reorders the nodes; when the line ends, the builder assembles the
 * tree, which is kept for GetIILExpression. Operators are sorted into grouping marks, unary and
 * binary operators by looking at the token before them, and symbols into function calls or plain
 * symbols by looking at the token after.
 */
using System;
using System.Linq;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    public class CILExpression : IIL
    {
        CILExpressionBuilder m_oExpressionBuilder;
        IILExpression m_oIILExpression;

        public CILExpression()
        {
            m_oExpressionBuilder = null;
            m_oIILExpression = null;
        }

        #region IIL Members

        /// <summary>
        /// A fresh builder is made on each call, so nothing from an earlier parse carries over.
        /// Each node's Parse advances lCol; tokens of any other type are skipped one column at a
        /// time. The loop stops at the first failure.
        /// </summary>
        public CParseResult Parse(ArrayList oTokens, int lLine, ref int lCol)
        {
            CParseResult oIID = null;
            IIL oIL = null;

            m_oExpressionBuilder = new CILExpressionBuilder();

            ArrayList oCol = (ArrayList)oTokens[lLine];
            CToken oToken = (CToken)oCol[lCol];

            while (lCol < oCol.Count)
            {
                switch (((CToken)oCol[lCol]).TokenType)
                {
                    case ETokenType.Enum.NUMBER:
                        oIL = new CILNumber();
                        oIID = oIL.Parse(oTokens, lLine, ref lCol);

                        if (oIID.Succeeded)
                        {
                            oIID = m_oExpressionBuilder.Add((IILExpression)oIL);
                        }
                        break;

                    case ETokenType.Enum.STRING:
                        oIL = new CILString();
                        oIID = oIL.Parse(oTokens, lLine, ref lCol);

                        if (oIID.Succeeded)
                        {
                            m_oExpressionBuilder.Add((IILExpression)oIL);
                        }
                        break;

                    case ETokenType.Enum.SYMBOL:
                        oIID = ParseSymbol(oTokens, lLine, ref lCol);
                        break;

                    case ETokenType.Enum.OPERATOR:
                        oIID = ParseOperator(oTokens, lLine, ref lCol);
                        break;

                    default:
                        lCol = lCol + 1;
                        oIID = new CParseResult();
                        break;
                }

                if (oIID.Failed)
                {
                    break;
                }
            }

            if (oIID.Succeeded)
            {
                // The builder writes the finished tree into m_oIILExpression, or null if it fails.
                oIID = m_oExpressionBuilder.BuildExpression(ref m_oIILExpression);
            }

            return oIID;
        }

        #endregion

        #region public

        public IILExpression GetIILExpression()
        {
            return m_oIILExpression;
        }

        #endregion

        #region private
        
        /// <summary>
        /// "not", compared without case, is always unary. A "-" is unary at the start of the line
        /// or right after any operator token other than ")". For example, in "a * -b" it follows
        /// "*" and is unary; in "(a) - b" it follows ")" and is binary; and in "a - b" it follows a
        /// symbol, which is not an operator token, so it is binary.
        /// </summary>
        private bool IsUnaryOperator(ArrayList oTokens, int lLine, int lCol)
        {
            ArrayList oCol = (ArrayList)oTokens[lLine];
            CToken oToken = (CToken)oCol[lCol];

            bool bResult = false;

            if (String.Compare(oToken.Value, "not", true) == 0)
            {
                bResult = true;
            }
            else if (oToken.Value == "-")
            {
                if (lCol == 0)
                {
                    bResult = true;
                }
                else
                {
                    oToken = (CToken)oCol[lCol - 1];
                    if (oToken.TokenType == ETokenType.Enum.OPERATOR && oToken.Value != ")")
                    {
                        bResult = true;
                    }
                }
            }
            
            return bResult;
        }
        
        private CParseResult ParseOperator(ArrayList oTokens, int lLine, ref int lCol)
        {
            IIL oIIL = null;

            ArrayList oCol = (ArrayList)oTokens[lLine];
            CToken oToken = (CToken)oCol[lCol];

            // Parentheses and commas become plain operator nodes, which the builder uses for
            // grouping and argument counting.
            if (oToken.Value == "(" || oToken.Value == ")" || oToken.Value == ",")
            {
                oIIL = new CILOperator();
            }
            else if (IsUnaryOperator(oTokens, lLine, lCol))
            {
                oIIL = new CILUnaryExpression();
            }
            else
            {
                oIIL = new CILBinaryExpression();
            }

            CParseResult oIID = oIIL.Parse(oTokens, lLine, ref lCol);

            if (oIID.Succeeded)
            {
                oIID = m_oExpressionBuilder.Add((IILExpression)oIIL);
            }

            return oIID;
        }

        /// <summary>
        /// A symbol directly followed by a "(" operator token is a function call; a symbol that is
        /// last on the line is always a plain symbol.
        /// </summary>
        private CParseResult ParseSymbol(ArrayList oTokens, int lLine, ref int lCol)
        {
            CToken oToken1 = null;
            CToken oToken2 = null;
            IIL oIIL = null;

            ArrayList oCol = (ArrayList)oTokens[lLine];
            oToken1 = (CToken)oCol[lCol];

            bool bFunctionCall = false;

            if (lCol + 1 < oCol.Count)
            {
                oToken2 = (CToken)oCol[lCol + 1];
                if (oToken2.TokenType == ETokenType.Enum.OPERATOR && oToken2.Value == "(")
                {
                    bFunctionCall = true;
                }
            }

            if (bFunctionCall)
            {
                oIIL = new CILFunctionCall();
            }
            else
            {
                oIIL = new CILSymbol();
            }

            CParseResult oIID = oIIL.Parse(oTokens, lLine, ref lCol);

            if (oIID.Succeeded)
            {
                oIID = m_oExpressionBuilder.Add((IILExpression)oIIL);
            }

            return oIID;
        }

        #endregion
    } //CILExpression
}
