// Stands in for Actipro SyntaxEditor's TriggerEventArgs: the trigger a typed character activated.
using System;

namespace ActiproSoftware.SyntaxEditor
{
    public class TriggerEventArgs : EventArgs
    {
        internal TriggerEventArgs(string key)
        {
            Trigger = new Trigger(key);
        }

        public Trigger Trigger { get; private set; }
    }
}
