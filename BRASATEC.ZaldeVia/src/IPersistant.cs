namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Something that can be loaded from and saved to a study file.
    /// </summary>
    public interface IPersistant
    {
        /// <summary>Loads from a study file.</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves to a study file.</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);
    }
}
