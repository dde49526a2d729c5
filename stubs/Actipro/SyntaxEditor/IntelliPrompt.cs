// Stands in for Actipro SyntaxEditor's IntelliPrompt: an editor's member list, parameter info and
// quick info popups.
namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPrompt
    {
        internal IntelliPrompt(SyntaxEditor editor)
        {
            MemberList = new IntelliPromptMemberList(editor);
            ParameterInfo = new IntelliPromptParameterInfo(editor);
            QuickInfo = new IntelliPromptQuickInfo(editor);
        }

        public IntelliPromptMemberList MemberList { get; private set; }
        public IntelliPromptParameterInfo ParameterInfo { get; private set; }
        public IntelliPromptQuickInfo QuickInfo { get; private set; }
    }
}
