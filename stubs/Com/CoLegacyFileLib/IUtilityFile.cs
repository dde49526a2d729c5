// Stands in for CoLegacyFileLib.IUtilityFile of the legacy file COM library: the interface of the
// utility files (.utl, .hbu, .lcu) that hold a header of attributes and one utility record a
// respondent (or, in a latent class .lcu file, one record a group solution).
namespace CoLegacyFileLib
{
    public interface IUtilityFile
    {
        void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed);

        void WriteHeader(int lNumAttributes, ref int[] alNumLevels, ref ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings,
            ref int[] alAttributeOrder, ref string[] astrLabels, bool bNoneOption, int lNumVariables, int lVersion);

        void AddRespondent(int lRespNum, bool bFlag, double dFit, double dStatus, ref double[] adRawUtilities, ref double[] adUtilities);

        void AddGroup(int lNumGroups, ref double[] adGroupSizes, ref double[] adUtilities);

        void OpenRead(string bstrFile);

        void ReadHeader(ref int lNumAttributes, ref int[] alNumLevels, ref ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings,
            ref int[] alAttributeOrder, ref string[] astrLabels, ref bool bNoneOption, ref int lNumVariables, ref int lVersion);

        bool ReadNextRespondent(ref int lRespNum, ref bool bFlag, ref double dFit, ref int lStatus, ref double[] adRawUtilities, ref double[] adUtilities);

        void Close();
    }
}
