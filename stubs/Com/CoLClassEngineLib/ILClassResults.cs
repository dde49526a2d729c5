// Stands in for CoLClassEngineLib.ILClassResults of the latent class engine COM library: the
// solutions and respondent probabilities of a finished estimation.
namespace CoLClassEngineLib
{
    public interface ILClassResults
    {
        void GetNumGroups(ref int iMinGroups, ref int iMaxGroups);

        int GetNumRespondents();

        void GetSolution(int iGroups, ref int iLevels, ref double[] adUtilities, ref double[] adComponentStandardErrors, ref double[] adStandardErrors);

        void GetNextRespondent(int iResp, ref string bstrResp, ref double dWeight, ref double[] adProbabilities);
    }
}
