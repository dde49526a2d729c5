// Stands in for CoCVAUtilCalcLib.ICVAUtilities of the CVA utility calculation COM library: walks the
// respondents' utilities after an estimation.
namespace CoCVAUtilCalcLib
{
    public interface ICVAUtilities
    {
        int GetNumRespondents();

        /// <summary>Moves the respondent cursor back to the first respondent.</summary>
        void Reset();

        /// <summary>Gives the next respondent's number, fit and utilities; false after the last.</summary>
        bool GetNextRespondent(ref int lRespNum, ref double dFit, ref double[] adUtilities);
    }
}
