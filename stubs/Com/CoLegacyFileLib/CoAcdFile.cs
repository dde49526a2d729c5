// Stands in for the CoAcdFile coclass of the legacy file COM library (CoLegacyFileLib): writes the
// ACA .acd respondent data file for ACA/HB. A respondent is gathered with PrepRespondent and the
// Prep* calls and written as one block by AddRespondent.
//
// Layout (tab-separated text):
//   line 1 of the file:  "A", number of attributes, level count of each attribute
//   respondent block:    "R", respondent number, pairs, attributes, calibration concepts and the
//                        four further counts given to PrepRespondent
//                        "P", attribute, min response, max response, importance weight, level ranks   (one a prior)
//                        "Q", preference, count of left-hand values, left-hand (attribute, level) values, right-hand values   (one a pair)
//                        "C", first and second calibration fields, rating, (attribute, level) values   (one a concept)
//                        "U", level count, means, standard deviations, weights   (when utilities were given)
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoLegacyFileLib
{
    public class CoAcdFile
    {
        private readonly LegacyTextFile m_oFile = new LegacyTextFile();
        private readonly List<List<object>> m_oPendingLines = new List<List<object>>();
        private bool m_bRespondentOpen;

        public void CreateNew(string bstrFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            m_oFile.Create(bstrFile, enumEncoding, enumLinefeed);
            m_oPendingLines.Clear();
            m_bRespondentOpen = false;
        }

        public void SetAttributeInfo(int lNumAttributes, ref int[] alNumLevels)
        {
            var aoFields = new List<object> { "A", lNumAttributes };
            aoFields.AddRange((alNumLevels ?? new int[0]).Cast<object>());
            m_oFile.WriteFields(aoFields);
        }

        public void PrepRespondent(int lRespNum, int lNumPairs, int lNumAttributes, int lNumCalibrations,
            int lCount5, int lCount6, int lCount7, int lCount8)
        {
            m_oPendingLines.Clear();
            m_oPendingLines.Add(new List<object> { "R", lRespNum, lNumPairs, lNumAttributes, lNumCalibrations, lCount5, lCount6, lCount7, lCount8 });
            m_bRespondentOpen = true;
        }

        public void PrepPrior(int lAttribute, ref int[] alLevelRanks, int lResponseMin, int lResponseMax, double dImportance)
        {
            var aoFields = new List<object> { "P", lAttribute, lResponseMin, lResponseMax, dImportance };
            aoFields.AddRange((alLevelRanks ?? new int[0]).Cast<object>());
            AddPending(aoFields);
        }

        public void PrepPair(ref int[] alLeftLevels, ref int[] alRightLevels, double dPreference)
        {
            int[] alLeft = alLeftLevels ?? new int[0];
            var aoFields = new List<object> { "Q", dPreference, alLeft.Length };
            aoFields.AddRange(alLeft.Cast<object>());
            aoFields.AddRange((alRightLevels ?? new int[0]).Cast<object>());
            AddPending(aoFields);
        }

        public void PrepCalibration(ref int[] alLevels, int lField1, int lField2, double dRating)
        {
            var aoFields = new List<object> { "C", lField1, lField2, dRating };
            aoFields.AddRange((alLevels ?? new int[0]).Cast<object>());
            AddPending(aoFields);
        }

        public void PrepUtilities(ref double[] adMeans, ref double[] adStdDevs, ref double[] adWeights)
        {
            double[] adM = adMeans ?? new double[0];
            if ((adStdDevs ?? new double[0]).Length != adM.Length || (adWeights ?? new double[0]).Length != adM.Length)
            {
                throw new ArgumentException("The means, standard deviations and weights must have one value a level each.");
            }
            var aoFields = new List<object> { "U", adM.Length };
            aoFields.AddRange(adM.Cast<object>());
            aoFields.AddRange(adStdDevs.Cast<object>());
            aoFields.AddRange(adWeights.Cast<object>());
            AddPending(aoFields);
        }

        /// <summary>
        /// Writes the respondent gathered since PrepRespondent.
        /// </summary>
        public void AddRespondent()
        {
            if (!m_bRespondentOpen)
            {
                throw new InvalidOperationException("AddRespondent needs a respondent started with PrepRespondent.");
            }
            foreach (List<object> aoLine in m_oPendingLines)
            {
                m_oFile.WriteFields(aoLine);
            }
            m_oPendingLines.Clear();
            m_bRespondentOpen = false;
        }

        public void Close()
        {
            m_oPendingLines.Clear();
            m_bRespondentOpen = false;
            m_oFile.Close();
        }

        private void AddPending(List<object> aoFields)
        {
            if (!m_bRespondentOpen)
            {
                throw new InvalidOperationException("Respondent data needs a respondent started with PrepRespondent.");
            }
            m_oPendingLines.Add(aoFields);
        }
    }
}
