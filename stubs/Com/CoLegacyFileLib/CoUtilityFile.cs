// Stands in for the CoUtilityFile coclass of the legacy file COM library (CoLegacyFileLib): writes
// and reads the utility files (.utl, .hbu, .lcu).
//
// Layout (tab-separated text in the encoding and line end given to CreateNew):
//   header  line 1: number of attributes, two header values (number of variables and version; the
//                   .lcu writer gives the least and most groups), None option (0/1)
//           line 2: level count of each attribute
//           line 3: coding of each attribute (ENUM_LEGACY_FILE_ATT_CODING values)
//           line 4: the attribute order / interaction list
//           line 5: number of labels, then one label a line
//   respondent  line 1: "R", respondent number, flag (0/1), fit, status, count of raw values, count of utilities
//               line 2: raw values
//               line 3: utilities
//   group       line 1: "G", number of groups, count of group sizes, count of utilities
//               line 2: group sizes
//               line 3: utilities (group by group)
// ReadNextRespondent reads the respondent records and passes over group records.
// A writer that adds respondents without WriteHeader gets an empty header (no attributes).
using System;
using System.Linq;

namespace CoLegacyFileLib
{
    public class CoUtilityFile : IUtilityFile
    {
        private readonly LegacyTextFile m_oFile = new LegacyTextFile();
        private bool m_bHeaderDone;

        public void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            m_oFile.Create(bstrFile, enumEncoding, enumLinefeed);
            m_bHeaderDone = false;
        }

        public void WriteHeader(int lNumAttributes, ref int[] alNumLevels, ref ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings,
            ref int[] alAttributeOrder, ref string[] astrLabels, bool bNoneOption, int lNumVariables, int lVersion)
        {
            if (m_bHeaderDone)
            {
                throw new InvalidOperationException("The utility file header has already been written.");
            }
            m_oFile.WriteFields(new object[] { lNumAttributes, lNumVariables, lVersion, bNoneOption });
            m_oFile.WriteFields((alNumLevels ?? new int[0]).Cast<object>());
            m_oFile.WriteFields((aenumCodings ?? new ENUM_LEGACY_FILE_ATT_CODING[0]).Select(e => (object)(int)e));
            m_oFile.WriteFields((alAttributeOrder ?? new int[0]).Cast<object>());
            string[] astrAll = astrLabels ?? new string[0];
            m_oFile.WriteFields(new object[] { astrAll.Length });
            foreach (string strLabel in astrAll)
            {
                m_oFile.WriteFields(new object[] { strLabel });
            }
            m_bHeaderDone = true;
        }

        public void AddRespondent(int lRespNum, bool bFlag, double dFit, double dStatus, ref double[] adRawUtilities, ref double[] adUtilities)
        {
            EnsureHeader();
            double[] adRaw = adRawUtilities ?? new double[0];
            double[] adUtil = adUtilities ?? new double[0];
            m_oFile.WriteFields(new object[] { "R", lRespNum, bFlag, dFit, dStatus, adRaw.Length, adUtil.Length });
            m_oFile.WriteFields(adRaw.Cast<object>());
            m_oFile.WriteFields(adUtil.Cast<object>());
        }

        public void AddGroup(int lNumGroups, ref double[] adGroupSizes, ref double[] adUtilities)
        {
            EnsureHeader();
            double[] adSizes = adGroupSizes ?? new double[0];
            double[] adUtil = adUtilities ?? new double[0];
            m_oFile.WriteFields(new object[] { "G", lNumGroups, adSizes.Length, adUtil.Length });
            m_oFile.WriteFields(adSizes.Cast<object>());
            m_oFile.WriteFields(adUtil.Cast<object>());
        }

        public void OpenRead(string bstrFile)
        {
            m_oFile.OpenRead(bstrFile);
            m_bHeaderDone = false;
        }

        public void ReadHeader(ref int lNumAttributes, ref int[] alNumLevels, ref ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings,
            ref int[] alAttributeOrder, ref string[] astrLabels, ref bool bNoneOption, ref int lNumVariables, ref int lVersion)
        {
            string[] astrFirst = m_oFile.ReadRequiredFields("utility file header");
            if (astrFirst.Length != 4)
            {
                throw new System.IO.InvalidDataException("The utility file header is not valid.");
            }
            lNumAttributes = LegacyTextFile.ToInt(astrFirst[0]);
            lNumVariables = LegacyTextFile.ToInt(astrFirst[1]);
            lVersion = LegacyTextFile.ToInt(astrFirst[2]);
            bNoneOption = LegacyTextFile.ToBool(astrFirst[3]);
            alNumLevels = LegacyTextFile.ToInts(m_oFile.ReadRequiredFields("level counts"));
            aenumCodings = LegacyTextFile.ToInts(m_oFile.ReadRequiredFields("attribute codings")).Select(i => (ENUM_LEGACY_FILE_ATT_CODING)i).ToArray();
            alAttributeOrder = LegacyTextFile.ToInts(m_oFile.ReadRequiredFields("attribute order"));
            int lNumLabels = LegacyTextFile.ToInt(m_oFile.ReadRequiredFields("label count")[0]);
            astrLabels = new string[lNumLabels];
            for (int i = 0; i < lNumLabels; i++)
            {
                astrLabels[i] = m_oFile.ReadLine() ?? throw new System.IO.InvalidDataException("The utility file ends inside its labels.");
            }
            m_bHeaderDone = true;
        }

        /// <summary>
        /// Reads the next respondent record; returns false at the end of the file.
        /// </summary>
        public bool ReadNextRespondent(ref int lRespNum, ref bool bFlag, ref double dFit, ref int lStatus, ref double[] adRawUtilities, ref double[] adUtilities)
        {
            if (!m_bHeaderDone)
            {
                int lAtts = 0, lVars = 0, lVer = 0;
                int[] alLevels = null, alOrder = null;
                ENUM_LEGACY_FILE_ATT_CODING[] aenumCodings = null;
                string[] astrLabels = null;
                bool bNone = false;
                ReadHeader(ref lAtts, ref alLevels, ref aenumCodings, ref alOrder, ref astrLabels, ref bNone, ref lVars, ref lVer);
            }
            string[] astrRecord = m_oFile.ReadFields();
            while (astrRecord != null && astrRecord.Length == 4 && astrRecord[0] == "G")
            {
                m_oFile.ReadRequiredFields("group sizes");
                m_oFile.ReadRequiredFields("group utilities");
                astrRecord = m_oFile.ReadFields();
            }
            if (astrRecord == null)
            {
                return false;
            }
            if (astrRecord.Length != 7 || astrRecord[0] != "R")
            {
                throw new System.IO.InvalidDataException("A respondent record of the utility file is not valid.");
            }
            lRespNum = LegacyTextFile.ToInt(astrRecord[1]);
            bFlag = LegacyTextFile.ToBool(astrRecord[2]);
            dFit = LegacyTextFile.ToDouble(astrRecord[3]);
            lStatus = (int)Math.Round(LegacyTextFile.ToDouble(astrRecord[4]));
            adRawUtilities = LegacyTextFile.ToDoubles(m_oFile.ReadRequiredFields("raw values of respondent " + lRespNum));
            adUtilities = LegacyTextFile.ToDoubles(m_oFile.ReadRequiredFields("utilities of respondent " + lRespNum));
            if (adRawUtilities.Length != LegacyTextFile.ToInt(astrRecord[5]) || adUtilities.Length != LegacyTextFile.ToInt(astrRecord[6]))
            {
                throw new System.IO.InvalidDataException("The value counts of respondent " + lRespNum + " do not match its record.");
            }
            return true;
        }

        public void Close()
        {
            m_oFile.Close();
        }

        /// <summary>
        /// A writer that adds records without WriteHeader gets an empty header first.
        /// </summary>
        private void EnsureHeader()
        {
            if (!m_bHeaderDone)
            {
                int[] alNone = null;
                ENUM_LEGACY_FILE_ATT_CODING[] aenumNone = null;
                string[] astrNone = null;
                WriteHeader(0, ref alNone, ref aenumNone, ref alNone, ref astrNone, false, 0, 0);
            }
        }
    }
}
