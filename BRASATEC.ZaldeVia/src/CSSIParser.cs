using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// CSSIParser will take an CSSI structured code string and run it through the <see>CSSILexer</see> using the <see cref="CSSILexer.Tokenize"/> method.
    /// </summary>
    public class CSSIParser
    {

        /// <summary>
        /// Creates an instance of the <see cref="CSSIParser"/> class.
        /// </summary>
        public CSSIParser()
        {
            m_oTokens = new List<CSSILexer.BRASATECToken>();
            IL = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Takes the CSSI text script and converts it into a list of tokens that are used to build the 
        /// intermediate byte code. These byte codes are interpreted by the stack machine.
        /// </summary>
        /// <param name="strScript">The source CSSI script to parse and convert into the byte code stream.</param>
        /// <param name="oSymbolTable">The symbol table used in the translation back and forth to symbol names and IDs.</param>
        /// <returns>Returns the result of the parse.</returns>
        public CParseResult Parse(string strScript, CSymbolTables oSymbolTable)
        {
            // Assume success until proven otherwise
            CParseResult retVal = null;

            // Create the CSSI lexer object. This object converts the string CSSI script into a series of
            // tokens that can be followed for conversion.
            CSSILexer oLexer = new CSSILexer();
            SortedDictionary<int, System.Collections.ArrayList> tokensPerLine = new SortedDictionary<int, System.Collections.ArrayList>();
            System.Collections.ArrayList arrTokens = new System.Collections.ArrayList();
            
            // Both lists are cleared so a parser instance can be reused across scripts.
            IL.Clear();
            m_oTokens.Clear();

            // First figure out if any of the tokens are not correct
            foreach (var item in oLexer.Tokenize(strScript, oSymbolTable))
            {
                // The first failed token stops lexing and becomes the parse result; tokens already
                // collected stay in m_oTokens.
                if (item.Result.Succeeded)
                {
                    m_oTokens.Add(item);
                    // Tokens are grouped by line number; the sorted dictionary keeps lines in
                    // ascending order for building the instructions.
                    if (!tokensPerLine.ContainsKey(item.Line))
                    {
                        tokensPerLine[item.Line] = new System.Collections.ArrayList();
                    }
                    tokensPerLine[item.Line].Add(item.AsCToken);
                }
                else
                {
                    retVal = item.Result;
                    break;
                }
            }
            // If there are no errors do the conversion
            if (retVal == null)
            {
                retVal = new CParseResult();
                int i = 0;
                int j = 0;
                IIL il = null;

                arrTokens.AddRange(tokensPerLine.Values);

                for (; i < arrTokens.Count; i++)
                {
                    System.Collections.ArrayList arr = (System.Collections.ArrayList)arrTokens[i];
                    while (j < arr.Count)
                    {
                        switch (((CToken)arr[j]).TokenType)
                        {
                            case ETokenType.Enum.UNVERIFIED_PERL:
                                il = new CILUnverifiedBlock();
                                break;
                            case ETokenType.Enum.STRING:
                            case ETokenType.Enum.NUMBER:
                            case ETokenType.Enum.OPERATOR:
                            case ETokenType.Enum.SYMBOL:
                                il = new CILExpression();
                                break;
                        }
                        // Each instruction reads from the token lists starting at line i and
                        // column j, and moves j forward past what it consumed.
                        retVal = il.Parse(arrTokens, i, ref j);
                        if (retVal.Succeeded)
                        {
                            this.IL.Add(il);
                        }
                        else
                        {
                            // On failure the remaining tokens of this line are abandoned and the
                            // outer loop ends with the failed result.
                            j++;
                            break;
                        }
                    }   // while (j < arr.Count)
                    if (!retVal.Succeeded)
                        break;
                    // Column index starts again at zero for each new line.
                    j = 0;  // Reset column pointer
                }   // for (; i < arrTokens.Count; i++)
            }

            return retVal;
        }

        public bool IsAllILUnverified()
        {
            // Also true when the script produced no tokens at all, since All over an empty list
            // returns true.
            return m_oTokens.All(x => x.Type == ETokenType.Enum.UNVERIFIED_PERL);
        }
        
        public System.Collections.ArrayList IL { get; private set; }
        
        readonly List<CSSILexer.BRASATECToken> m_oTokens;
    }
}
