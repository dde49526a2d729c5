/*
 * Holds the selected configuration and remote path for uploads and reads and writes them as part
 * of a study file. Save writes a version number followed by the two values, one per line, and Load
 * expects the same order. Load reads the version, accepts only version 1, and then reads the two
 * lines back.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CUploadData
    {
        public String SelectedConfiguration { get; set; }
        public String RemotePath { get; set; }

        private const int CurrentVersion = 1;

        public CUploadData()
        {
            this.SelectedConfiguration = "";
            this.RemotePath = "";
        }
        public CUploadData Clone()
        {
            return new CUploadData() { SelectedConfiguration = this.SelectedConfiguration, RemotePath = this.RemotePath };
        }

        public void Load(CStudyFile oStudyFile)
        {
            Int32 nVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oVersionReader;

            var oStudyFileChecker = true;

            // Version 1 is read directly without asking the study file's ShouldConvert. Any other
            // version throws an exception that names the current stream line.
            if (nVersion == 1)
            {
                oVersionReader = ReadStudyFileCurrentVersion;
                oStudyFileChecker = false;
            }
            else
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (oStudyFileChecker && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oVersionReader(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(this.SelectedConfiguration);
            oStudyFile.Stream.WriteLine(this.RemotePath);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.SelectedConfiguration = oStudyFile.Stream.ReadLine();
            this.RemotePath = oStudyFile.Stream.ReadLine();
        }
    }
}
