namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base class for serializers that support study file persistence.
    /// </summary>
    /// <remarks>
    /// This class is a stub. Interface counter-parts must be implemented 
    /// by derived classes.
    /// </remarks>
    internal abstract class APersistant : IPersistant
    {
        #region IPersistant Members

        /// <summary>
        /// Explicit no-op implementations, so a derived class that does not reimplement IPersistant
        /// loads and saves nothing.
        /// </summary>
        void IPersistant.Load(CStudyFile oStudyFile)
        {
        }

        void IPersistant.Save(CStudyFile oStudyFile)
        {
        }

        #endregion
    }
}
