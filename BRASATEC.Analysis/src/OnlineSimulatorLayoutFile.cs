using System.Collections.Generic;
using System.IO;
using System.Text;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Writes the layout file that tells a market simulator how to read a utility CSV file the
    /// analysis wrote. Tab-separated UTF-8 lines:
    ///   method        the estimation method, e.g. "Logit"
    ///   exercise      the exercise name
    ///   id            the respondent id column label
    ///   fit           the fit column label (only when there is one)
    ///   column        each further non-utility column label
    ///   attribute     label, level count, first utility column (0-based among the utilities)
    ///   level         attribute number (1-based), level label
    ///   interaction   the two attribute numbers, first utility column
    ///   none          the None utility column (only when there is one)
    /// </summary>
    public static class OnlineSimulatorLayoutFile
    {
        public static void Create(string strFile, string strMethod, string strExercise, string strIdColumn,
                                  string strFitColumn, IEnumerable<string> astrOtherColumns,
                                  IAttributeInfo attinfo, bool bIncludeNone)
        {
            using (StreamWriter sw = new StreamWriter(strFile, false, new UTF8Encoding(false)))
            {
                sw.WriteLine(Line("method", strMethod));
                sw.WriteLine(Line("exercise", strExercise));
                sw.WriteLine(Line("id", strIdColumn));
                if (!string.IsNullOrEmpty(strFitColumn))
                    sw.WriteLine(Line("fit", strFitColumn));
                if (astrOtherColumns != null)
                    foreach (string strColumn in astrOtherColumns)
                        sw.WriteLine(Line("column", strColumn));

                int iColumn = 0;
                for (int i = 0; i < attinfo.AttributeCount; i++)
                {
                    int iLevels = attinfo.GetAttributeLevelCount(i);
                    sw.WriteLine(Line("attribute", attinfo.GetAttributeLabel(i), iLevels.ToString(), iColumn.ToString()));
                    for (int j = 0; j < iLevels; j++)
                        sw.WriteLine(Line("level", (i + 1).ToString(), attinfo.GetAttributeLevelLabel(i, j)));
                    iColumn += iLevels;
                }

                for (int k = 0; k < attinfo.InteractionCount; k++)
                {
                    int a = 0, b = 0;
                    attinfo.GetInteraction(k, ref a, ref b);
                    sw.WriteLine(Line("interaction", (a + 1).ToString(), (b + 1).ToString(), iColumn.ToString()));
                    iColumn += attinfo.GetAttributeLevelCount(a) * attinfo.GetAttributeLevelCount(b);
                }

                if (bIncludeNone)
                    sw.WriteLine(Line("none", iColumn.ToString()));
            }
        }

        private static string Line(params string[] astrFields)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < astrFields.Length; i++)
            {
                if (i > 0)
                    sb.Append('\t');
                sb.Append((astrFields[i] ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '));
            }
            return sb.ToString();
        }
    }
}
