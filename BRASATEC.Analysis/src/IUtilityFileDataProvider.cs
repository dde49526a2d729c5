namespace BRASATEC.Analysis
{
    /// <summary>
    /// Individual utilities read from a utility file.
    /// </summary>
    public interface IUtilityFileDataProvider : IIndividualUtilities
    {
        string Name { get; }

        UtilityProviderType ProviderType { get; }

        UtilityType UtilityType { get; }

        bool SupportsFitStatistic { get; }

        /// <summary>
        /// The file dialog filter for this kind of file.
        /// </summary>
        string FileFilter { get; }

        string DataFile { get; }

        bool IsRespondentAvailable(string strID);
    }
}
