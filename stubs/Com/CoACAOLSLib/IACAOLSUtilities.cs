// Stands in for CoACAOLSLib.IACAOLSUtilities of the ACA OLS COM library: walks the respondents'
// utilities after an estimation.
namespace CoACAOLSLib
{
    public interface IACAOLSUtilities
    {
        int GetNumRespondents();

        /// <summary>Moves the respondent cursor back to the first respondent.</summary>
        void Reset();

        /// <summary>Gives the next respondent's number, R-squared and utilities; false after the last.</summary>
        bool GetNextRespondent(ref int lRespNum, ref double dRSq, ref double[] adUtilities);
    }
}
