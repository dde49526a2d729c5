// Stands in for Actipro SyntaxEditor's Addons.Dynamic.DynamicSyntaxLanguage: a language whose
// states and token rules come from a language definition file (Document.LoadLanguageFromXml).
using ActiproSoftware.SyntaxEditor;

namespace ActiproSoftware.SyntaxEditor.Addons.Dynamic
{
    public class DynamicSyntaxLanguage : SyntaxLanguage
    {
        public DynamicSyntaxLanguage()
        {
        }

        public DynamicSyntaxLanguage(string key, bool secure)
            : base(key, secure)
        {
        }
    }
}
