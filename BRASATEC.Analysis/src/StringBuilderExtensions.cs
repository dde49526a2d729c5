using System.Text;

namespace BRASATEC.Analysis
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the formatted text and a line break, e.g. AppendLine("Tau = {0}", 0.5).
        /// </summary>
        public static StringBuilder AppendLine(this StringBuilder sb, string format, params object[] args)
        {
            return sb.AppendFormat(format, args).AppendLine();
        }
    }
}
