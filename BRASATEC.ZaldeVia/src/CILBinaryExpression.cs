/*
 * Represents a binary operator in a parsed expression. Parse only records the operator token and
 * moves past it. The operands are attached later, when the expression builder has put the nodes in
 * postfix order and calls BuildExpression, which takes the two nodes just before this one from the
 * working expression. Precedence ranks the operator for the builder's operator stack.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CILBinaryExpression : IIL, IILExpression
    {
        public CILBinaryExpression()
        {
            m_oToken = null;
            m_oLExpression = null;
            m_oRExpression = null;
            m_enumType = EIlType.Enum.UNDEFINED;
        }

        #region IIL Members

        /// <summary>
        /// Consumes exactly one token, the operator, and advances lCol past it.
        /// </summary>
        public CParseResult Parse(System.Collections.ArrayList oTokens, int lLine, ref int lCol)
        {
            CParseResult oIID = new CParseResult();
            System.Collections.ArrayList oCol = (System.Collections.ArrayList)oTokens[lLine];

            m_oToken = (CToken)oCol[lCol];
            lCol = lCol + 1;

            return oIID;
        }

        public EExpressionBuilderPrecedence.Enum Precedence
        {
            get
            {
                // Text that matches no case keeps FUNCTION_CALL; the lowercase comparison lets
                // "MOD", "And" and "OR" match.
                EExpressionBuilderPrecedence.Enum enumPrecedence = EExpressionBuilderPrecedence.Enum.FUNCTION_CALL;

                switch (m_oToken.Value.ToLower())
                {
                    case "^":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.POWER;
                        break;

                    case "*":
                    case "/":
                    case "mod":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.MULTIPLY;
                        break;

                    case "+":
                    case "-":
                    case "&":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.ADD;
                        break;

                    case "<":
                    case "<=":
                    case ">":
                    case ">=":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.LESS_THAN;
                        break;

                    case "=":
                    case "<>":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.EQUAL;
                        break;

                    case "and":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.AND;
                        break;

                    case "or":
                        enumPrecedence = EExpressionBuilderPrecedence.Enum.OR;
                        break;
                }
                return enumPrecedence;
            }
        }


        CToken IILExpression.Token
        {
            get
            {
                return (m_oToken);
            }
        }

        /// <summary>
        /// A stored type tag; the explicit interface property below forwards to it, so both views
        /// share one field.
        /// </summary>
        public EIlType.Enum ILType
        {
            get
            {
                return (m_enumType);
            }
            set
            {
                m_enumType = value;
            }
        }

        EIlType.Enum IILExpression.ILType
        {
            get
            {
                return (ILType);
            }
            set
            {
                ILType = value;
            }
        }

        //end of IIL Members


        public CParseResult BuildExpression(CILWorkingExpression oWorkingExpression)
        {
            // The right operand is removed first because in postfix order it is the nearer one;
            // for "a - b" the list holds a b -, so b comes off before a. A missing left operand is
            // reported at the operator token's position.
            CParseResult oPR = new CParseResult();
            m_oRExpression = oWorkingExpression.RemovePrevious();
            m_oLExpression = oWorkingExpression.RemovePrevious();

            if (m_oLExpression == null)
            {
                oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_EXPRESSIONS;
                oPR.Line = m_oToken.Line;
                oPR.Column = m_oToken.Column;
                oPR.Length = m_oToken.Value.Length;
                oPR.Value = m_oToken.Value;
            }

            return oPR;
        }

        #endregion



        #region public

        public IILExpression LeftExpression
        {
            get
            {
                return (m_oLExpression);
            }
        }

        public IILExpression RightExpression
        {
            get
            {
                return (m_oRExpression);
            }
        }

        public CToken Token
        {
            get
            {
                return (m_oToken);
            }
        }

        CToken m_oToken;

        #endregion

        #region data
        IILExpression m_oLExpression;
        IILExpression m_oRExpression;
        EIlType.Enum m_enumType;

        #endregion 
    } //CILBinaryExpression
} //namespace
