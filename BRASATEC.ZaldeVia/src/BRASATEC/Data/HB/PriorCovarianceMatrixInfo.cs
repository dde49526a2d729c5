using System;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// The custom prior covariance matrix as the settings keep it now. Older study files wrote the
    /// same XML under the element name PriorCovarianceMatrix; their readers rename it before
    /// reading.
    /// </summary>
    [Serializable]
    public class PriorCovarianceMatrixInfo : PriorCovarianceMatrix
    {
    }
}
