// Stands in for CoLegacyFileLib.IPxxFile of the legacy file COM library: the interface of the
// latent class probability files (.p02, .p03 …), one line a respondent with a probability a group.
namespace CoLegacyFileLib
{
    public interface IPxxFile
    {
        void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed);

        void AddRespondent(int lRespNum, ref double[] adProbabilities);

        void Close();
    }
}
