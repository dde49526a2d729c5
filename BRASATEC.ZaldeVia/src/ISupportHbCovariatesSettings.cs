using System.Windows.Forms;
using BRASATEC.Data.HB;
using BRASATEC.Application;


namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides approproprite functionality to HBInfoDialog to support Covariates UI.
    /// </summary>
    public interface ISupportHbCovariatesSettings
    {
        /// <summary>Gets the covariates settings.</summary>
        CCovariatesSettings CovariatesSettings { get; }

        /// <summary>Get the prior covariance matrix info.</summary>
        PriorCovarianceMatrixInfo PriorCovarianceMatrixInfo { get; }

        /// <summary>Gets whether a custom prior covariance matrix is used.</summary>
        BooleanSetting UseCustomPriorCovarianceMatrix { get; }
    }
}
