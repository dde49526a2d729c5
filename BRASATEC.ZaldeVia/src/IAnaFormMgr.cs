/*
 * Contract for setting up an analysis settings form with a chosen settings value.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAnaFormMgr
    {
        AnalysisSettingsForm Form { get; set; }

        void Init(AnalysisSettingsForm oForm, EAnalysisSettings.Enum enumSettings);
    }
}
