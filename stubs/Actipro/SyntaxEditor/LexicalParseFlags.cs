// Stands in for Actipro SyntaxEditor's LexicalParseFlags: marks tokens that enter or leave a
// lexical state.
using System;

namespace ActiproSoftware.SyntaxEditor
{
    [Flags]
    public enum LexicalParseFlags
    {
        None = 0,
        StartOfMultiLine = 1,
        EndOfMultiLine = 2,
    }
}
