using System.Diagnostics;
using System.Reflection;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Texts the program shows in several places, and its version as the study file records it.
    /// </summary>
    public static class GlobalStrings
    {
        /// <summary>
        /// The title of the program's message boxes.
        /// </summary>
        public const string ST_PROGRAM_TITLE = "BRASATEC Web";

        /// <summary>{0} the feature.</summary>
        public const string STR_FEATURE_NOT_ALLOWED_IN_DEMO = "{0} is not available in the demo version of BRASATEC Web.";

        /// <summary>{0} the file, {1} the error.</summary>
        public const string STR_SHELL_EXEC_FAILED = "The file\n\n{0}\n\ncould not be opened:\n\n{1}";

        /// <summary>
        /// The program's version as "major_minor_revision", the parts CStudyFile.Save writes (with dots) into
        /// every study file, so a study saved by this program reads as saved by the current version.
        /// </summary>
        public static string CurrentAppVersionMajorMinorRevisionInternal
        {
            get
            {
                FileVersionInfo oInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                return oInfo.FileMajorPart + "_" + oInfo.FileMinorPart + "_" + oInfo.FilePrivatePart;
            }
        }
    }
}
