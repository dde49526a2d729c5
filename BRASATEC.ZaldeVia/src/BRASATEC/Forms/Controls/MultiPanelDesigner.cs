#region using

using System.Collections;
using System.Windows.Forms.Design;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// Design-time support for MultiPanel: the panel is a container for its pages, and its
    /// Controls are not offered as a property to edit directly, since pages are added as children.
    /// </summary>
    public class MultiPanelDesigner : ParentControlDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            properties.Remove("Controls");
            base.PostFilterProperties(properties);
        }
    }
}
