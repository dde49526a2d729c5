// Stands in for the CoIdFileClass class of the legacy file COM library (CoLegacyFileLib): writes
// the latent class .id file.
//
// Layout (tab-separated text): one line a respondent with the respondent number, the weight and
// the segment the respondent belongs to in each solution.
using System.Collections.Generic;
using System.Linq;

namespace CoLegacyFileLib
{
    public class CoIdFileClass : IIdFile
    {
        private readonly LegacyTextFile m_oFile = new LegacyTextFile();

        public void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            m_oFile.Create(bstrFile, enumEncoding, enumLinefeed);
        }

        public void AddRespondent(int lRespNum, double dWeight, ref int[] alMemberships)
        {
            var aoFields = new List<object> { lRespNum, dWeight };
            aoFields.AddRange((alMemberships ?? new int[0]).Cast<object>());
            m_oFile.WriteFields(aoFields);
        }

        public void Close()
        {
            m_oFile.Close();
        }
    }
}
