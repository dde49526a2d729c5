// Stands in for CoLegacyFileLib.IIdFile of the legacy file COM library: the interface of the
// latent class .id file, one line a respondent with its weight and its segment memberships.
namespace CoLegacyFileLib
{
    public interface IIdFile
    {
        void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed);

        void AddRespondent(int lRespNum, double dWeight, ref int[] alMemberships);

        void Close();
    }
}
