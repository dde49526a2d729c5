#region using

using System;
using System.Windows.Forms;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// The child collection of a MultiPanel: it holds only MultiPanelPage controls. A page added
    /// while another page is selected stays hidden, so adding never changes the page on show.
    /// </summary>
    public class MultiPanelPageCollection : Control.ControlCollection
    {
        private readonly MultiPanel m_oOwner;

        public MultiPanelPageCollection(MultiPanel oOwner)
            : base(oOwner)
        {
            m_oOwner = oOwner;
        }

        public override void Add(Control value)
        {
            MultiPanelPage oPage = value as MultiPanelPage;
            if (oPage == null)
                throw new ArgumentException("Only a MultiPanelPage can be added to a MultiPanel.", "value");

            if (m_oOwner.SelectedPage != null)
                oPage.Visible = oPage == m_oOwner.SelectedPage;

            base.Add(oPage);
        }
    }
}
