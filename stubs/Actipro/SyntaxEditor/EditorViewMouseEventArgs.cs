// Stands in for Actipro SyntaxEditor's EditorViewMouseEventArgs: where the mouse rests, and the
// tool tip text a handler gives for it.
using System;

namespace ActiproSoftware.SyntaxEditor
{
    public class EditorViewMouseEventArgs : EventArgs
    {
        internal EditorViewMouseEventArgs(HitTestResult hitTestResult)
        {
            HitTestResult = hitTestResult;
        }

        public HitTestResult HitTestResult { get; private set; }
        public string ToolTipText { get; set; }
    }
}
