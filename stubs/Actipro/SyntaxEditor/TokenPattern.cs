// Part of the Actipro SyntaxEditor stand-in: one token rule of a lexical state, read from the
// language definition file (<Token Key ID Pattern Whitespace Push Pop />).
using System.Text.RegularExpressions;

namespace ActiproSoftware.SyntaxEditor
{
    internal class TokenPattern
    {
        public string Key;
        public int ID;
        public Regex Pattern;
        public bool IsWhitespace;
        // The state this token enters, or null; Pop leaves the current state.
        public string Push;
        public bool Pop;
    }
}
