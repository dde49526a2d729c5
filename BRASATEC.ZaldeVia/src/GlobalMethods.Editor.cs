using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace BRASATEC.ZaldeVia
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// True for a key typed in a script editor that does not change the text: a key without a character
        /// (navigation, function and modifier keys) or a control character other than Backspace, Tab and Enter.
        /// The editors skip their prompting for these keys.
        /// </summary>
        public static bool NonEditingKey(KeyTypedEventArgs e)
        {
            switch (e.KeyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Escape:
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Menu:
                case Keys.Insert:
                    return true;
            }

            char c = e.KeyChar;
            if (c == '\0')
            {
                return true;
            }

            return char.IsControl(c) && c != '\b' && c != '\t' && c != '\r' && c != '\n';
        }
    }
}
