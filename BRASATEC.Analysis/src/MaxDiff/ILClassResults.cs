namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// The solutions of a latent class run.
    /// </summary>
    public interface ILClassResults
    {
    }
}
