/*
 * Turns expression nodes supplied in source order into a tree, in the manner of the shunting-yard
 * algorithm. Operands go straight to the working expression, the postfix output. Operators,
 * function calls and left parentheses wait on m_oOpStack and move to the output by precedence or
 * when a closing parenthesis arrives. Three flags record what the previous Add was, so that the
 * "(" after a function name is not pushed and an empty "f()" is told apart from "()".
 * BuildExpression empties the stack and then lets each node take its operands from the nodes
 * before it, so every Add must come before it.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CILExpressionBuilder
    {
        public CILExpressionBuilder()
        {
            m_bLastAddWasNonFuncCallLParen = false;
            m_bLastAddWasFuncCall = false;
            m_bLastAddWasFuncCallLParen = false;
            m_oOpStack = new CILOperatorStack();
            m_oWorkingExpression = new CILWorkingExpression();
        }

        /// <summary>
        /// Dispatches on the runtime class name, so a node of any other class, a subclass included,
        /// falls through to the invalid-expression error.
        /// </summary>
        public CParseResult Add(IILExpression oILExp)
        {
            CParseResult oPR = null;
            string strLType = oILExp.GetType().Name;

            switch (strLType)
            {
                // Operands go straight to the output and clear all three flags; the string and
                // symbol cases below do the same.
                case "CILNumber":
                    m_oWorkingExpression.Add(oILExp);
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = false;
                    m_bLastAddWasFuncCallLParen = false;
                    oPR = new CParseResult();
                    break;

                case "CILString":
                    m_oWorkingExpression.Add(oILExp);
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = false;
                    m_bLastAddWasFuncCallLParen = false;
                    oPR = new CParseResult();
                    break;

                case "CILSymbol":
                    m_oWorkingExpression.Add(oILExp);
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = false;
                    m_bLastAddWasFuncCallLParen = false;
                    oPR = new CParseResult();
                    break;

                // The function call is pushed and stands in for its own "(", which the next Add is
                // expected to supply.
                case "CILFunctionCall":
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = true;
                    m_bLastAddWasFuncCallLParen = false;
                    oPR = PushFunctionCall(oILExp);
                    break;

                case "CILOperator":
                    strLType = oILExp.Token.Value;
                    switch (strLType)
                    {
                        case "(":
                            // The "(" after a function name is not pushed; the function call
                            // already on the stack marks where its arguments start.
                            if (m_bLastAddWasFuncCall)
                            {
                                m_bLastAddWasNonFuncCallLParen = false;
                                m_bLastAddWasFuncCall = false;
                                m_bLastAddWasFuncCallLParen = true;
                                oPR = new CParseResult();
                            }
                            else
                            {
                                oPR = PushLParenOperator(oILExp);
                                m_bLastAddWasNonFuncCallLParen = true;
                                m_bLastAddWasFuncCall = false;
                                m_bLastAddWasFuncCallLParen = false;
                            }
                            break;

                        case ",":
                            oPR = PushCommaOperator(oILExp);
                            m_bLastAddWasNonFuncCallLParen = false;
                            m_bLastAddWasFuncCall = false;
                            m_bLastAddWasFuncCallLParen = false;
                            break;

                        case ")":
                            // An empty argument list such as "f()": the function call is on top of
                            // the stack and moves to the output without counting an argument.
                            if (m_bLastAddWasFuncCallLParen)
                            {
                                m_oWorkingExpression.Add(m_oOpStack.Pop());
                                oPR = new CParseResult();
                            }
                            else if (m_bLastAddWasNonFuncCallLParen)
                            {
                                oPR = new CParseResult();
                                oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_SYNTAX_ERROR;
                                oPR.Line = oILExp.Token.Line;
                                oPR.Column = oILExp.Token.Column;
                                oPR.Length = oILExp.Token.Value.Length;
                                oPR.Value = oILExp.Token.Value;
                            }
                            else
                            {
                                oPR = PushRParenOperator(oILExp);
                            }
                            m_bLastAddWasNonFuncCallLParen = false;
                            m_bLastAddWasFuncCall = false;
                            m_bLastAddWasFuncCallLParen = false;
                            break;

                        // An operator node whose text is not "(", "," or ")" is rejected.
                        default:
                            oPR = new CParseResult();
                            oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_OPERATOR;
                            oPR.Line = oILExp.Token.Line;
                            oPR.Column = oILExp.Token.Column;
                            oPR.Length = oILExp.Token.Value.Length;
                            oPR.Value = oILExp.Token.Value;
                            break;
                    }
                    break;

                // Binary and unary operators share the same precedence handling.
                case "CILBinaryExpression":
                    oPR = PushOperator(oILExp);
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = false;
                    m_bLastAddWasFuncCallLParen = false;
                    break;

                case "CILUnaryExpression":
                    oPR = PushOperator(oILExp);
                    m_bLastAddWasNonFuncCallLParen = false;
                    m_bLastAddWasFuncCall = false;
                    m_bLastAddWasFuncCallLParen = false;
                    break;

                default:
                    oPR = new CParseResult();
                    oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_EXPRESSION;
                    oPR.Line = oILExp.Token.Line;
                    oPR.Column = oILExp.Token.Column;
                    oPR.Length = oILExp.Token.Value.Length;
                    oPR.Value = oILExp.Token.Value;
                    break;
            }

            return oPR;
        }


        /// <summary>
        /// First the remaining stack is moved to the output, and any function call or "(" left
        /// there means a parenthesis was never closed. Then each node, in postfix order, builds
        /// itself from the nodes before it. Exactly one node must remain. For example, "1 + 2 * 3"
        /// gives 1 2 3 * +, where * takes 2 and 3 and + takes 1 and the product, leaving one node;
        /// "a b" leaves two and fails.
        /// </summary>
        public CParseResult BuildExpression(ref IILExpression oILExpressionResult)
        {
            CParseResult oPR = new CParseResult();
            // Pop yields null on an empty stack, which ends the loop.
            IILExpression oIL = m_oOpStack.Pop();

            while (oIL != null)
            {
                if (oIL.GetType().Name == "CILFunctionCall")
                {
                    oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS;
                    oPR.Line = oIL.Token.Line;
                    oPR.Column = oIL.Token.Column;
                    oPR.Length = oIL.Token.Value.Length;
                    break;
                }
                else if (oIL.GetType().Name == "CILOperator" && String.Compare(oIL.Token.Value, "(", true) == 0)
                {
                    oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS;
                    oPR.Line = oIL.Token.Line;
                    oPR.Column = oIL.Token.Column;
                    oPR.Length = oIL.Token.Value.Length;
                    break;
                }
                m_oWorkingExpression.Add(oIL);
                oIL = m_oOpStack.Pop();
            }

            if (oPR.Succeeded)
            {
                // Each node's BuildExpression removes the nodes it takes as operands from the
                // working expression, so the walk continues from the working expression's own
                // position.
                oIL = m_oWorkingExpression.GetFirst();
                while (oIL != null)
                {
                    oPR = oIL.BuildExpression(m_oWorkingExpression);
                    if (oPR.Failed)
                    {
                        break;
                    }
                    oIL = m_oWorkingExpression.GetNext();
                }
            }

            if (oPR.Succeeded)
            {
                if (m_oWorkingExpression.Count == 1)
                {
                    oILExpressionResult = m_oWorkingExpression.GetFirst();
                }
                else
                {
                    oILExpressionResult = null;
                    oIL = m_oWorkingExpression.GetFirst();
                    // Extra nodes mean operands with no operator joining them; the error points at
                    // the first one.
                    oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_OPERAND_WITHOUT_OPERATOR;
                    oPR.Line = oIL.Token.Line;
                    oPR.Column = oIL.Token.Column;
                    oPR.Length = oIL.Token.Value.Length;
                }
            }
            else
            {
                oILExpressionResult = null;
            }

            return oPR;
        }
        #region private

        /// <summary>
        /// Moves operators to the output until the enclosing function call is reached, then counts
        /// one finished argument on it and leaves it on the stack; the comma itself is never
        /// pushed. Reaching a plain "(" first means a comma inside ordinary parentheses and is
        /// reported as a mismatched parenthesis; the found flag is set there only so the
        /// invalid-comma error does not replace it. An empty stack, as in a top-level "a, b", gives
        /// an invalid comma.
        /// </summary>
        private CParseResult PushCommaOperator(IILExpression oILExp)
        {
            IILExpression oIL = null;
            CParseResult oPR = new CParseResult();
            bool bFoundFunctionCall = false;

            while (m_oOpStack.Peek() != null)
            {
                if (m_oOpStack.Peek().GetType().Name == "CILFunctionCall")
                {
                    ((CILFunctionCall)m_oOpStack.Peek()).NumArgs++;
                    bFoundFunctionCall = true;
                    break;
                }
                else if (m_oOpStack.Peek().GetType().Name == "CILOperator")
                {
                    if (String.Compare(m_oOpStack.Peek().Token.Value, "(", true) == 0)
                    {
                        oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS;
                        oIL = m_oOpStack.Peek();
                        oPR.Line = oIL.Token.Line;
                        oPR.Column = oIL.Token.Column;
                        oPR.Length = oIL.Token.Value.Length;
                        bFoundFunctionCall = true;
                        break;
                    }
                }
                else
                {
                    m_oWorkingExpression.Add(m_oOpStack.Pop());
                }
            }

            if (!bFoundFunctionCall)
            {
                oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_COMMA;
                oPR.Line = oILExp.Token.Line;
                oPR.Column = oILExp.Token.Column;
                oPR.Length = oILExp.Token.Value.Length;
            }

            return oPR;
        }

        private CParseResult PushFunctionCall(IILExpression oILExp)
        {
            m_oOpStack.Push(oILExp);
            return new CParseResult();
        }
      
        private CParseResult PushLParenOperator(IILExpression oILExp)
        {
            m_oOpStack.Push(oILExp);
            return new CParseResult();
        }
        
        /// <summary>
        /// Pops operators that bind tighter, or equally tight, to the output before pushing. The
        /// comparison uses the enum's underlying order, so a larger value binds tighter. Equal
        /// POWER operators stay on the stack, which makes "^" right-associative: "2^3^2" groups as
        /// 2^(3^2), while "a - b - c" pops the first "-" and groups as (a - b) - c.
        /// </summary>
        private CParseResult PushOperator(IILExpression oILExp)
        {
            while (m_oOpStack.Peek() != null)
            {
                if (m_oOpStack.Peek().Precedence > oILExp.Precedence)
                {
                    m_oWorkingExpression.Add(m_oOpStack.Pop());
                }
                else if (m_oOpStack.Peek().Precedence == oILExp.Precedence && oILExp.Precedence != EExpressionBuilderPrecedence.Enum.POWER)
                {
                    m_oWorkingExpression.Add(m_oOpStack.Pop());
                }
                else
                {
                    break;
                }
            }

            m_oOpStack.Push(oILExp);
            return new CParseResult();
        }
        
        /// <summary>
        /// Moves operators to the output until the matching opener. A function call gets its last
        /// argument counted and moves to the output itself; a plain "(" is discarded. For example,
        /// "f(a, b + c)" counts 1 at the comma and 2 at ")", giving a b c + f. An empty stack means
        /// ")" had no opener.
        /// </summary>
        private CParseResult PushRParenOperator(IILExpression oILExp)
        {
            IILExpression oIL = null;
            CParseResult oPR = new CParseResult();
            bool bFoundFunctionCallOrLParen = false;

            while (m_oOpStack.Peek() != null)
            {
                if (m_oOpStack.Peek().GetType().Name == "CILFunctionCall")
                {
                    ((CILFunctionCall)m_oOpStack.Peek()).NumArgs++;
                    m_oWorkingExpression.Add(m_oOpStack.Pop());
                    bFoundFunctionCallOrLParen = true;
                    break;
                }

                if (m_oOpStack.Peek().GetType().Name == "CILOperator")
                {
                    if (String.Compare(m_oOpStack.Peek().Token.Value, "(", true) == 0)
                    {
                        m_oOpStack.Pop();
                        bFoundFunctionCallOrLParen = true;
                        break;
                    }
                    
                    if (String.Compare(m_oOpStack.Peek().Token.Value, ",", true) == 0)
                    {
                        oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS;
                        oIL = m_oOpStack.Peek();
                        oPR.Line = oIL.Token.Line;
                        oPR.Column = oIL.Token.Column;
                        oPR.Length = oIL.Token.Value.Length;
                        bFoundFunctionCallOrLParen = true;
                        break;
                    }

                    oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_OPERATOR;
                    oIL = m_oOpStack.Peek();
                    oPR.Line = oIL.Token.Line;
                    oPR.Column = oIL.Token.Column;
                    oPR.Length = oIL.Token.Value.Length;
                    oPR.Value = oIL.Token.Value;
                }
                else
                {
                    m_oWorkingExpression.Add(m_oOpStack.Pop());
                }
            }

            if (!bFoundFunctionCallOrLParen)
            {
                oPR.Error = CParseResult.ENUM_PARSE_ERROR.PE_MISMATCHED_PARENTHESIS;
                oPR.Line = oILExp.Token.Line;
                oPR.Column = oILExp.Token.Column;
                oPR.Length = oILExp.Token.Value.Length;
            }

            return oPR;
        }

        #endregion //private

        #region data
        /// <summary>
        /// Describe the previous Add only; every branch of Add resets or sets all three.
        /// </summary>
        private bool m_bLastAddWasNonFuncCallLParen;
        private bool m_bLastAddWasFuncCall;
        private bool m_bLastAddWasFuncCallLParen;

        /// <summary>
        /// Pending operators, function calls and "(" nodes, and the postfix output that
        /// BuildExpression assembles.
        /// </summary>
        private CILOperatorStack m_oOpStack;
        private CILWorkingExpression m_oWorkingExpression;

        #endregion //data
    } //CILExpressionBuilder
} //namespace
