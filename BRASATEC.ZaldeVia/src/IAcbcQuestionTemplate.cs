/*
 * Contract for a question template that fills, checks and saves a settings UserControl, with
 * per-control property load and save keyed by section and control id.
 */
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public interface IAcbcQuestionTemplate
    {
        string ErrorText { get; set; }
        CFormattedText FooterText { get; set; }
        CFormattedText Header1Text { get; set; }
        CFormattedText Header2Text { get; set; }
        string HelpId { get; }
        UserControl SettingsUI { get; }

        void Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager);

        void Save(UserControl ctlSettingsUI);

        /// <summary>
        /// Besides the bool result, passes back by ref a control and a reason text for a check that
        /// did not pass.
        /// </summary>
        bool Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed);

        void LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId);

        void SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId);
    }
}
