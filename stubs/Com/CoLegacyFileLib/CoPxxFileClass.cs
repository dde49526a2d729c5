// Stands in for the CoPxxFileClass class of the legacy file COM library (CoLegacyFileLib): writes
// a latent class probability file (.pNN).
//
// Layout (tab-separated text): one line a respondent with the respondent number followed by the
// probability of belonging to each group.
using System.Collections.Generic;
using System.Linq;

namespace CoLegacyFileLib
{
    public class CoPxxFileClass : IPxxFile
    {
        private readonly LegacyTextFile m_oFile = new LegacyTextFile();

        public void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            m_oFile.Create(bstrFile, enumEncoding, enumLinefeed);
        }

        public void AddRespondent(int lRespNum, ref double[] adProbabilities)
        {
            var aoFields = new List<object> { lRespNum };
            aoFields.AddRange((adProbabilities ?? new double[0]).Cast<object>());
            m_oFile.WriteFields(aoFields);
        }

        public void Close()
        {
            m_oFile.Close();
        }
    }
}
