/*
 * Provides a panel that holds pages and shows only the selected one. Setting SelectedPage to a
 * page makes that child visible and hides every other child. Setting it to null only clears the
 * field and leaves visibility as it was. The panel's child collection is a
 * MultiPanelPageCollection created for it.
 */
#region using

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.Forms.Controls
{
    [Designer(typeof(MultiPanelDesigner))]
    public class MultiPanel : Panel
    {
        #region Members

        private MultiPanelPage pageSelected = null;

        #endregion

        #region Properties

        public MultiPanelPage SelectedPage
        {
            get { return this.pageSelected; }
            set
            {
                this.pageSelected = value;

                if (this.pageSelected != null)
                {
                    foreach (Control oControl in this.Controls)
                    {
                        oControl.Visible = oControl == this.pageSelected;
                    }
                }
            }
        }

        #endregion

        #region Overloads

        protected override ControlCollection CreateControlsInstance()
        {
            return new MultiPanelPageCollection(this);
        }

        #endregion
    }
}
