using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Download settings of the study: the address of the study's admin module, from which the Field menu
    /// downloads the respondent data. Kept in the study file as a version line followed by one line per field,
    /// like CUploadData.
    /// </summary>
    public class CDownloadData
    {
        private const int CurrentVersion = 1;

        public string AdminModuleURL { get; set; }

        public CDownloadData()
        {
            AdminModuleURL = "";
        }

        public CDownloadData Clone()
        {
            return new CDownloadData { AdminModuleURL = AdminModuleURL };
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            AdminModuleURL = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Write order matches Load: version, then the admin module address.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(AdminModuleURL);
        }
    }
}
