using System;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Stops an estimation with a message and the result the estimation returns for it.
    /// </summary>
    public class EstimationException : Exception
    {
        public EstimationResult Result { get; private set; }

        public EstimationException(string strMessage, EstimationResult result)
            : base(strMessage)
        {
            Result = result;
        }
    }
}
