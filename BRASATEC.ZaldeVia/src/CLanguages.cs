/*
 * Holds a source and a target language as strings and stores them in a study file as a version
 * line followed by a Source line and a Target line.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CLanguages : IPersistant
    {
        private const int CurrentVersion = 1;

        #region Properties
        public string Source { get; set; }
        public string Target { get; set; }
        #endregion

        public CLanguages()
        {
            Target = "";
            Source = "";
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            // The reader is picked per version and run only after the conversion check below.
            Action<CStudyFile> processVersion;
            bool wasConverted = true;
            if (lVersion == CurrentVersion)
            {
                processVersion = ReadStudyFileCurrentVersion;
                wasConverted = false;
            }
            else
            {
                // Any version other than CurrentVersion stops the load with an exception naming
                // the stream's current line.
                throw new Exception(String.Format(
                    "Invalid study file version on line {0}.",
                    oStudyFile.Stream.Line));
            }

            if (wasConverted && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            processVersion(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // The version goes first, then Source before Target, the order
            // ReadStudyFileCurrentVersion reads back.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Source);
            oStudyFile.Stream.WriteLine(Target);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Source = oStudyFile.Stream.ReadLine();
            Target = oStudyFile.Stream.ReadLine();
        }
    }
}
