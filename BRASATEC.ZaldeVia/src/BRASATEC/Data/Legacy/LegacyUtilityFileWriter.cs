using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.Legacy
{
    /// <summary>
    /// Writes a utility file (.hbu) in the legacy layout the utility file readers take:
    /// tab-separated UTF-8 lines. Header: number of attributes, number of utilities a respondent,
    /// version, None flag; the level count of each attribute; the legacy coding of each attribute
    /// (0 part-worth, 1 linear, 2 piecewise, 3 excluded, 4 quadratic); the interactions as pairs
    /// of 1-based attribute numbers; the label count and one label a line. Then a record per
    /// respondent: "R", number, None flag, fit, status 0, raw value count, utility count; the
    /// utilities as the raw values (the report's raw utilities sheet and data file); the utilities.
    /// </summary>
    public sealed class LegacyUtilityFileWriter : IDisposable
    {
        public const string HbuFileExtension = ".hbu";

        private const int Version = 1;

        private StreamWriter m_oWriter;
        private int m_iNumVariables;

        private LegacyUtilityFileWriter(string fileName)
        {
            m_oWriter = new StreamWriter(fileName, false, new UTF8Encoding(true)) { NewLine = "\r\n" };
        }

        /// <summary>
        /// Creates (or overwrites) the file.
        /// </summary>
        public static LegacyUtilityFileWriter Create(string fileName)
        {
            return new LegacyUtilityFileWriter(fileName);
        }

        public void WriteHeader(int numAttributes, int[] levelCounts, AttributeCodingMethod[] codings,
            int[][] interactions, bool noneIncluded, string[] labels)
        {
            string[] allLabels = labels ?? new string[0];
            m_iNumVariables = allLabels.Length;
            WriteFields(numAttributes, m_iNumVariables, Version, noneIncluded);
            WriteFields((levelCounts ?? new int[0]).Cast<object>().ToArray());
            WriteFields((codings ?? new AttributeCodingMethod[0]).Select(c => (object)ToLegacyCoding(c)).ToArray());
            WriteFields((interactions ?? new int[0][]).SelectMany(pair => pair.Select(a => (object)(a + 1))).ToArray());
            WriteFields(allLabels.Length);
            foreach (string label in allLabels)
            {
                WriteFields(label);
            }
        }

        public void WriteRespondent(int respondentNumber, double fit, bool noneIncluded, IEnumerable<double> utilities)
        {
            double[] values = (utilities ?? new double[0]).ToArray();
            WriteFields("R", respondentNumber, noneIncluded, fit, 0, values.Length, values.Length);
            WriteFields(values.Cast<object>().ToArray());
            WriteFields(values.Cast<object>().ToArray());
        }

        public void Close()
        {
            if (m_oWriter != null)
            {
                m_oWriter.Dispose();
                m_oWriter = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private static int ToLegacyCoding(AttributeCodingMethod coding)
        {
            switch (coding)
            {
                case AttributeCodingMethod.Excluded:
                    return 3;
                case AttributeCodingMethod.Linear:
                case AttributeCodingMethod.LogLinear:
                case AttributeCodingMethod.PRICE_LINEAR:
                    return 1;
                case AttributeCodingMethod.Piecewise:
                    return 2;
                case AttributeCodingMethod.Quadratic:
                    return 4;
                default:
                    return 0;
            }
        }

        private void WriteFields(params object[] fields)
        {
            if (m_oWriter == null)
            {
                throw new ObjectDisposedException("LegacyUtilityFileWriter");
            }
            m_oWriter.WriteLine(string.Join("\t", fields.Select(FormatField)));
        }

        private static string FormatField(object field)
        {
            string text;
            if (field is double)
                text = ((double)field).ToString("R", CultureInfo.InvariantCulture);
            else if (field is bool)
                text = (bool)field ? "1" : "0";
            else
                text = Convert.ToString(field, CultureInfo.InvariantCulture) ?? string.Empty;
            return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
        }
    }
}
