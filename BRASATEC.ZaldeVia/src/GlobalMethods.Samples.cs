using System;
using System.IO;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Whether the open study is one of the sample studies that come with the program (in the Samples folder,
    /// Samples\NAME\NAME.brasatec): its exercises carry the same text (exercise, attribute and level labels, as
    /// exported for translation) as the sample's. The demo analyzes only those.
    /// </summary>
    public static partial class GlobalMethods
    {
        public static bool IsSampleCBCStudy(bool bCheckName)
        {
            return IsSampleStudy("cbc", oStudy => oStudy.CBCManager, bCheckName);
        }

        public static bool IsSampleCVAStudy(bool bCheckName)
        {
            return IsSampleStudy("cva", oStudy => oStudy.CVAManager, bCheckName);
        }

        public static bool IsSampleMaxDiffStudy(bool bCheckName)
        {
            return IsSampleStudy("mxd", oStudy => oStudy.MaxDiffManager, bCheckName);
        }

        public static bool IsSampleAcbcStudy(bool bCheckName)
        {
            return IsSampleStudy("acbc", oStudy => oStudy.AcbcManager, bCheckName);
        }

        /// <summary>
        /// Compares the exercise text of the open study with that of the sample study strName. bCheckName also
        /// requires the study to be named strName (the analysis checks compare the name themselves and pass false).
        /// </summary>
        private static bool IsSampleStudy(string strName, Func<CStudy, ITranslatable> fnExercises, bool bCheckName)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            string strSample = Path.Combine(Path.Combine(GetSamplesFolder(), strName), strName + ".brasatec");
            if (oStudy == null || (bCheckName && oStudy.Name != strName) || !File.Exists(strSample))
            {
                return false;
            }

            // The sample is read with its own managers registered to an event manager of its own, so that
            // its names go to its own name manager, not to the open study's.
            IEventManager oEventManager = CGlobalVariables.Singleton.EventManager;
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CStudy oSample = new CStudy();
            try
            {
                oSample.Setup(EStudyMode.Enum.NORMAL);
                new CStudyFile().Load(strSample, oSample);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                CGlobalVariables.Singleton.EventManager = oEventManager;
            }
            return ExerciseText(fnExercises(oStudy)).SequenceEqual(ExerciseText(fnExercises(oSample)));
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
