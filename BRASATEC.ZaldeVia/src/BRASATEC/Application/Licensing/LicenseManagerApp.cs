using System.Windows.Forms;

namespace BRASATEC.Application.Licensing
{
    /// <summary>
    /// The licence manager as the Help menu opens it (Program.ShowLicenseManager).
    /// </summary>
    public static class LicenseManagerApp
    {
        /// <summary>
        /// Shows the licence key form over oOwner, or over no window when oOwner is null.
        /// </summary>
        public static void DisplayLicenseManagerForm(IWin32Window oOwner)
        {
            new CSSILicenseManager().DisplayLicenseManagerForm(oOwner);
        }
    }
}
