using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Data.Legacy
{
    /// <summary>
    /// Writes the level values file (.val) that the estimation reports read for the attributes
    /// coded on their level values (linear, log-linear, piecewise, quadratic): two tab-separated
    /// UTF-8 lines an attribute, its label and then its level values.
    /// </summary>
    public static class LegacyLevelValuesFileWriter
    {
        public static void Create(string fileName, IAttributeInfo attributes)
        {
            using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(true)) { NewLine = "\r\n" })
            {
                for (int i = 0; i < attributes.AttributeCount; i++)
                {
                    switch (attributes.GetAttributeCodingMethod(i))
                    {
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.LogLinear:
                        case AttributeCodingMethod.Piecewise:
                        case AttributeCodingMethod.Quadratic:
                        case AttributeCodingMethod.PRICE_LINEAR:
                            writer.WriteLine(Clean(attributes.GetAttributeLabel(i)));
                            writer.WriteLine(string.Join("\t", attributes.GetAttributeLevelValues(i, false)
                                .Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
                            break;
                    }
                }
            }
        }

        private static string Clean(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
        }
    }
}
