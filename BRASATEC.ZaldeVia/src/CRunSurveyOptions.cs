/*
 * Holds the options for a test run of a survey and persists them to a study file, one value per
 * line after a version number. It also turns them into the comma-separated settings string for the
 * Perl test mode. Save always writes version 2 followed by nine value lines. Load reads version 2
 * directly, reads version 1 only after the study file agrees to convert, and throws for any other
 * version. Clone gives a separate copy for editing.
 */
using System.Diagnostics.Contracts;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    public class CRunSurveyOptions : IPersistant
    {
        /// <summary>
        /// Written first by Save, so it must match the case in Load that reads the layout Save
        /// writes.
        /// </summary>
        private const int CurrentVersion = 2;

        public CRunSurveyOptions Clone()
        {
            // Every field is a string or a bool, so the member-wise copy shares nothing that can
            // be changed in place.
            return (CRunSurveyOptions)MemberwiseClone();
        }

        public string ToPerlTestModeSettings()
        {
            var sbldrOptions = new StringBuilder();

            // Produces nine comma-separated fields: the skip question (empty when unused), four
            // flags, the internal respondent number or 0, the fixed 0 and 1, and then the
            // terminate flag. For example, skipping to Q5 with only RemoveSkipLogic set gives
            // Q5,1,0,0,0,0,0,1,0.
            if (UseSkipToQuestion)
            {
                sbldrOptions.Append(SkipToQuestion);
            }

            sbldrOptions.Append(",");
            sbldrOptions.Append(RemoveSkipLogic ? "1," : "0,");
            sbldrOptions.Append(RemoveRandomization ? "1," : "0,");
            sbldrOptions.Append(ShowQuestionName ? "1," : "0,");
            sbldrOptions.Append(ShowVariableName ? "1," : "0,");
            sbldrOptions.Append(UseInternalRespondent ? InternalRespondentNumber : "0");
            sbldrOptions.Append(",0,1,");
            sbldrOptions.Append(RemoveTerminate ? "1" : "0");

            return sbldrOptions.ToString();
        }

        public void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();

            switch (iVersion)
            {
                case 1:
                    // A version 1 file has no RemoveTerminate line. When ShouldConvert returns
                    // false, the load stops with StudyConversionCancelException and nothing is
                    // read.
                    if (!oStudyFile.ShouldConvert())
                        throw new StudyConversionCancelException("The study load has been canceled.");
                    ReadStudyFileVersion1(oStudyFile);
                    break;
                case 2:
                    ReadStudyFileCurrentVersion(oStudyFile);
                    break;
                default:
                    throw new System.Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            // Values are written in the order ReadStudyFileCurrentVersion reads them, so adding or
            // moving a line here means changing that reader and CurrentVersion together.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(SkipToQuestion);
            oStudyFile.Stream.WriteLine(UseSkipToQuestion);
            oStudyFile.Stream.WriteLine(ShowQuestionName);
            oStudyFile.Stream.WriteLine(ShowVariableName);
            oStudyFile.Stream.WriteLine(InternalRespondentNumber);
            oStudyFile.Stream.WriteLine(UseInternalRespondent);
            oStudyFile.Stream.WriteLine(RemoveSkipLogic);
            oStudyFile.Stream.WriteLine(RemoveRandomization);
            oStudyFile.Stream.WriteLine(RemoveTerminate);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            SkipToQuestion = oStudyFile.Stream.ReadLine();
            UseSkipToQuestion = oStudyFile.Stream.ReadLineBoolean();
            ShowQuestionName = oStudyFile.Stream.ReadLineBoolean();
            ShowVariableName = oStudyFile.Stream.ReadLineBoolean();
            InternalRespondentNumber = oStudyFile.Stream.ReadLine();
            UseInternalRespondent = oStudyFile.Stream.ReadLineBoolean();
            RemoveSkipLogic = oStudyFile.Stream.ReadLineBoolean();
            RemoveRandomization = oStudyFile.Stream.ReadLineBoolean();
            RemoveTerminate = oStudyFile.Stream.ReadLineBoolean();
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Uses the same order as the current layout without the final RemoveTerminate line, so
            // that property keeps whatever value it had, which is false on a new instance.
            SkipToQuestion = oStudyFile.Stream.ReadLine();
            UseSkipToQuestion = oStudyFile.Stream.ReadLineBoolean();
            ShowQuestionName = oStudyFile.Stream.ReadLineBoolean();
            ShowVariableName = oStudyFile.Stream.ReadLineBoolean();
            InternalRespondentNumber = oStudyFile.Stream.ReadLine();
            UseInternalRespondent = oStudyFile.Stream.ReadLineBoolean();
            RemoveSkipLogic = oStudyFile.Stream.ReadLineBoolean();
            RemoveRandomization = oStudyFile.Stream.ReadLineBoolean();
        }

        public string SkipToQuestion { get; set; }

        public bool UseSkipToQuestion { get; set; }

        public bool ShowQuestionName { get; set; }

        public bool ShowVariableName { get; set; }

        public string InternalRespondentNumber { get; set; }

        public bool UseInternalRespondent { get; set; }

        public bool RemoveSkipLogic { get; set; }

        public bool RemoveRandomization { get; set; }

        public bool RemoveTerminate { get; set; }

        public CRunSurveyOptions()
        {
            // RemoveTerminate is not assigned here and keeps the bool default of false.
            SkipToQuestion = "";
            UseSkipToQuestion = false;
            ShowQuestionName = false;
            ShowVariableName = false;
            InternalRespondentNumber = "";
            UseInternalRespondent = false;
            RemoveSkipLogic = false;
            RemoveRandomization = false;
        }

        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }
    }
}
