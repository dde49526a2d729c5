// Stands in for Actipro SyntaxEditor's KeyTypedEventArgs: the character typed and the keys that
// typed it.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class KeyTypedEventArgs : EventArgs
    {
        public KeyTypedEventArgs(char keyChar, Keys keyData)
        {
            KeyChar = keyChar;
            KeyData = keyData;
        }

        public char KeyChar { get; private set; }
        public Keys KeyData { get; private set; }
    }
}
