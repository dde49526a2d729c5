// Stands in for the CoValFile coclass of the legacy file COM library (CoLegacyFileLib): writes and
// reads the .val file of attribute values (the level values used by linear and piecewise codings).
//
// Layout (tab-separated text): two lines an attribute, its text and then its level values.
using System.Linq;

namespace CoLegacyFileLib
{
    public class CoValFile
    {
        private readonly LegacyTextFile m_oFile = new LegacyTextFile();

        public void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            m_oFile.Create(bstrFile, enumEncoding, enumLinefeed);
        }

        public void AddAttribute(string bstrLabel, ref double[] adValues)
        {
            m_oFile.WriteFields(new object[] { bstrLabel });
            m_oFile.WriteFields((adValues ?? new double[0]).Cast<object>());
        }

        public void OpenRead(string bstrFile)
        {
            m_oFile.OpenRead(bstrFile);
        }

        /// <summary>
        /// Reads the next attribute's text and values; returns false at the end of the file.
        /// </summary>
        public bool ReadNextAttribute(ref string bstrLabel, ref double[] adValues)
        {
            string strLabel = m_oFile.ReadLine();
            if (strLabel == null)
            {
                return false;
            }
            bstrLabel = strLabel;
            adValues = LegacyTextFile.ToDoubles(m_oFile.ReadRequiredFields("values of attribute \"" + strLabel + "\""));
            return true;
        }

        public void Close()
        {
            m_oFile.Close();
        }
    }
}
