// Stands in for Actipro SyntaxEditor's SyntaxLanguageCollection: a language's child languages by
// key.
using System.Collections.ObjectModel;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxLanguageCollection : KeyedCollection<string, SyntaxLanguage>
    {
        protected override string GetKeyForItem(SyntaxLanguage item)
        {
            return item.Key;
        }
    }
}
