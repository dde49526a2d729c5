// Stands in for Actipro SyntaxEditor's IntelliPromptMemberListItem: one entry of a member list,
// with the text put before and after the caret when it is chosen.
namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex)
            : this(text, imageIndex, null)
        {
        }

        public IntelliPromptMemberListItem(string text, int imageIndex, string description)
            : this(text, imageIndex, description, text, "")
        {
        }

        public IntelliPromptMemberListItem(string text, int imageIndex, string description, string autoCompletePreText, string autoCompletePostText)
        {
            Text = text;
            ImageIndex = imageIndex;
            Description = description;
            AutoCompletePreText = autoCompletePreText;
            AutoCompletePostText = autoCompletePostText;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public string Description { get; set; }
        public string AutoCompletePreText { get; set; }
        public string AutoCompletePostText { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
