// Stands in for Actipro SyntaxEditor's LexicalState: a named state of a language's lexer with its
// token rules. A state with ChildLanguage lexes that language (its own rules, the way back out,
// are tried first).
using System.Collections.Generic;
using ActiproSoftware.ComponentModel;

namespace ActiproSoftware.SyntaxEditor
{
    public class LexicalState : IKeyedLogicalTreeNode
    {
        internal LexicalState(SyntaxLanguage language, string key)
        {
            Language = language;
            Key = key;
            Patterns = new List<TokenPattern>();
        }

        public string Key { get; private set; }
        public SyntaxLanguage Language { get; private set; }
        internal List<TokenPattern> Patterns { get; private set; }
        internal SyntaxLanguage ChildLanguage { get; set; }
        // The token made of characters no rule matches.
        internal TokenPattern DefaultToken { get; set; }
    }
}
