#region using

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// One page of a MultiPanel. The designer code names each page through Text, so Text is shown
    /// in the property grid again (Panel hides it).
    /// </summary>
    [ToolboxItem(false)]
    public class MultiPanelPage : Panel
    {
        public MultiPanelPage()
        {
            this.Dock = DockStyle.Fill;
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
    }
}
