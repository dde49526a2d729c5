using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.Application.Licensing
{
    /// <summary>
    /// Stand-in for the licence server client: there is no licence server here, so no product
    /// is licensed, no subscription is valid and no key is ever accepted. CLicenseManager asks it
    /// per product and, finding nothing, offers Enter License / Run Demo / Exit.
    /// </summary>
    public class CSSILicenseManager
    {
        /// <summary>
        /// Reads the licence of strProductId. No licence is stored, so the ref values stay as
        /// they are and the result is false.
        /// </summary>
        public bool GetLicenseInformation(string strProductId, ref string strUser, ref string strSerial, ref string strSize, ref string strType)
        {
            return false;
        }

        /// <summary>
        /// A subscription is valid only for a stored licence of that serial; none is stored.
        /// </summary>
        public bool IsValidSubscription(string strProductId, string strSerial)
        {
            return false;
        }

        /// <summary>
        /// Only a stored licence can be registered; none is stored.
        /// </summary>
        public bool IsProductRegistered(string strProductId)
        {
            return false;
        }

        /// <summary>
        /// Checks a licence key typed by the user. The licence server that would accept a key is
        /// not here, so every key is refused and the reason is returned in strMessage.
        /// </summary>
        public bool ActivateLicense(string strKey, out string strMessage)
        {
            if (string.IsNullOrWhiteSpace(strKey))
            {
                strMessage = "Please enter a license key.";
                return false;
            }
            strMessage = "The license key \"" + strKey.Trim() + "\" was not accepted. No license server could confirm it.";
            return false;
        }

        /// <summary>
        /// Shows the form where a licence key can be typed (modal).
        /// </summary>
        public void DisplayLicenseManagerForm()
        {
            DisplayLicenseManagerForm(null);
        }

        public void DisplayLicenseManagerForm(IWin32Window oOwner)
        {
            using (LicenseManagerForm oForm = new LicenseManagerForm(this))
            {
                if (oOwner == null)
                    oForm.ShowDialog();
                else
                    oForm.ShowDialog(oOwner);
            }
        }

        /// <summary>
        /// The message shown when none of the given products (id -> display name) is licensed:
        /// it names them all.
        /// </summary>
        public string GetUnlicensedMessage(Dictionary<string, string> dictProducts)
        {
            IEnumerable<string> asNames = dictProducts == null ? Enumerable.Empty<string>() : dictProducts.Values;
            StringBuilder sb = new StringBuilder();
            sb.Append("No license was found for ");
            sb.Append(string.Join(", ", asNames));
            sb.Append(".");
            sb.AppendLine();
            sb.AppendLine();
            sb.Append("Enter a license key, run the program as a demo, or exit.");
            return sb.ToString();
        }
    }
}
