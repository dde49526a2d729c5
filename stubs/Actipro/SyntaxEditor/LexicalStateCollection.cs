// Stands in for Actipro SyntaxEditor's LexicalStateCollection: a language's states by key.
using System.Collections.ObjectModel;

namespace ActiproSoftware.SyntaxEditor
{
    public class LexicalStateCollection : KeyedCollection<string, LexicalState>
    {
        protected override string GetKeyForItem(LexicalState item)
        {
            return item.Key;
        }
    }
}
