namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The HB advanced page as the CBC analysis settings form places it: the covariates page for
    /// CBC HB.
    /// </summary>
    public class HBAdvancedSettings : HBCovariatesSettings
    {
        public void Initialize(CHbSettings oSettings)
        {
            Initialize(oSettings, EAnalysisSettings.Enum.CBC_HB);
        }
    }
}
