using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Whether the open study is one of the sample studies that come with the program (in the Samples folder,
    /// Samples\NAME\NAME.brasatec): its exercises carry the same text (exercise, attribute and level labels, as
    /// exported for translation) as the sample's. The demo analyzes only those.
    /// </summary>
    public static partial class GlobalMethods
    {
        public static bool IsSampleCBCStudy(bool bShowMessage)
        {
            return IsSampleStudy("cbc", oStudy => oStudy.CBCManager, bShowMessage);
        }

        public static bool IsSampleCVAStudy(bool bShowMessage)
        {
            return IsSampleStudy("cva", oStudy => oStudy.CVAManager, bShowMessage);
        }

        public static bool IsSampleMaxDiffStudy(bool bShowMessage)
        {
            return IsSampleStudy("mxd", oStudy => oStudy.MaxDiffManager, bShowMessage);
        }

        public static bool IsSampleAcbcStudy(bool bShowMessage)
        {
            return IsSampleStudy("acbc", oStudy => oStudy.AcbcManager, bShowMessage);
        }

        /// <summary>
        /// Compares the exercise text of the open study with that of the sample study strName; bShowMessage
        /// tells the user why a study is not taken for the sample.
        /// </summary>
        private static bool IsSampleStudy(string strName, Func<CStudy, ITranslatable> fnExercises, bool bShowMessage)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            string strSample = Path.Combine(Path.Combine(GetSamplesFolder(), strName), strName + ".brasatec");
            string strReason = null;
            if (oStudy == null)
            {
                strReason = "No study is open.";
            }
            else if (!File.Exists(strSample))
            {
                strReason = "The sample study '" + strSample + "' is missing.";
            }
            else
            {
                CStudy oSample = new CStudy();
                oSample.Setup(EStudyMode.Enum.PREVIEW);
                try
                {
                    new CStudyFile().Load(strSample, oSample);
                    if (!ExerciseText(fnExercises(oStudy)).SequenceEqual(ExerciseText(fnExercises(oSample))))
                    {
                        strReason = "The study's exercises differ from those of the sample study '" + strSample + "'.";
                    }
                }
                catch (Exception ex)
                {
                    strReason = "The sample study '" + strSample + "' could not be read: " + ex.Message;
                }
            }

            if (strReason != null && bShowMessage)
            {
                MessageBox.Show(strReason, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return strReason == null;
        }

        /// <summary>
        /// The exercises' text as "id=source" lines, in the order exported.
        /// </summary>
        private static string[] ExerciseText(ITranslatable oExercises)
        {
            var oXliff = new CXliff();
            oExercises.SaveToLangFile(oXliff, new CoReportProgress(), "");
            return oXliff.UIDs.Select(s => s + "=" + oXliff.GetTransUnit(s)[0]).ToArray();
        }
    }
}
