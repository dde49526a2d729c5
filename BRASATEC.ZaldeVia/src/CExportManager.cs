/*
 * Keeps the study's list of export jobs and the set of selected job names, and moves them in and
 * out of the study file and clipboard XML. Load dispatches on a version number: current-format
 * data is read directly, while the two older formats are read as legacy settings and parked in the
 * study's conversion cache. ConvertManager turns such settings into a single default job. Save
 * writes the layout that Load reads for the current version, and Overwrite carries the user's
 * answer to the file-exists prompt from one ShouldOverwriteFile call to the next.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;

    public class CExportManager : IClipboardXml, IPersistant
    {
        /// <summary>
        /// Save writes this number first, and Load reads this version without asking for consent to
        /// convert.
        /// </summary>
        private const int CurrentVersion = 3;
        private const string m_strClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "exportmanager";

        public CExportManager()
        {
            this.ExportJobs = new List<CExportJob>();
            this.SelectedJobs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces any jobs and selections with one job named Default that holds a single standard
        /// export built from the legacy settings. The first resolved export field becomes the job's
        /// respondent numbering and is removed from the field list; with no fields the numbering is
        /// empty.
        /// </summary>
        public void ConvertManager(CExportSettings oSettings, CStudyFile oStudyFile)
        {
            this.ExportJobs = new List<CExportJob>();
            this.SelectedJobs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A blank legacy filename falls back to the study path plus study name, which then
            // also gives ExportName without an extension.
            if (string.IsNullOrWhiteSpace(oSettings.ExportFilename))
            {
                oSettings.ExportFilename = Path.Combine(CGlobalVariables.Singleton.Study.Path, CGlobalVariables.Singleton.Study.Name);
            }
            oSettings.ConvertPwdFieldNames(oStudyFile);
            oSettings.ConvertQuotaName(oStudyFile);
            // Each legacy field passes through ConvertRespondentNumbering, so one friendly name
            // may add several fields, kept in order.
            CExportStandard item = new CExportStandard {
                ExportName = Path.GetFileNameWithoutExtension(oSettings.ExportFilename),
                CSVExportLabels = oSettings.ExportCSVLabelsFile,
                StripHtmlFromLabels = oSettings.StripHtmlFromLabels,
                SPSSFixedWidths = oSettings.ExportFixedWidths,
                TabFixedWidths = oSettings.ExportFixedWidths,
                MultipleResponseFormat = oSettings.MultipleResponseFormat,
                SPSSVariableLabelSource = oSettings.VariableLabelSource,
                ExportFields = oSettings.ExportItems.SelectMany<string, string>(new Func<string, IEnumerable<string>>(CExportManager.ConvertRespondentNumbering)).ToList<string>()
            };
            CExportJob job = new CExportJob {
                JobName = "Default",
                RespFilter = new List<string>(),
                RespondentNumbering = item.ExportFields.FirstOrDefault<string>() ?? ""
            };
            if (item.ExportFields.Count > 0)
            {
                item.ExportFields.RemoveAt(0);
            }
            // Legacy file types map one to one onto the masked enumeration; any other value leaves
            // ExportFileTypes at its default.
            switch (oSettings.ExportFileType)
            {
                case EExportFileTypes.Enum.CSV:
                    item.ExportFileTypes = EMaskedExportFileTypes.Enum.CSV;
                    break;

                case EExportFileTypes.Enum.EXCEL:
                    item.ExportFileTypes = EMaskedExportFileTypes.Enum.EXCEL;
                    break;

                case EExportFileTypes.Enum.EXCEL2007:
                    item.ExportFileTypes = EMaskedExportFileTypes.Enum.EXCEL2007;
                    break;

                case EExportFileTypes.Enum.SPSS:
                    item.ExportFileTypes = EMaskedExportFileTypes.Enum.SPSS;
                    break;

                case EExportFileTypes.Enum.TAB:
                    item.ExportFileTypes = EMaskedExportFileTypes.Enum.TAB;
                    break;
            }
            job.ExportTypes.Add(item);
            this.ExportJobs.Add(job);
        }

        /// <summary>
        /// Tries each manager's friendly-name conversion in turn and returns the fields of the
        /// first match; a name that none of them recognises is returned alone, unchanged.
        /// </summary>
        private static List<string> ConvertRespondentNumbering(string strField)
        {
            List<string> fields = new List<string>();
            if (CSystemExportSymbolManager.TryConvertFriendlySymbol(strField, out fields))
            {
                return fields;
            }
            if (CCVAManager.TryConvertFriendlySymbol(strField, out fields))
            {
                return fields;
            }
            if (CCBCManager.TryConvertFriendlySymbol(strField, out fields))
            {
                return fields;
            }
            if (CMaxDiffManager.TryConvertFriendlySymbol(strField, out fields))
            {
                return fields;
            }
            return new List<string> { strField };
        }

        /// <summary>
        /// Jobs are copied through CExportJob.Clone and selected names go into a new
        /// case-insensitive set; Overwrite is not copied, so the clone starts at None.
        /// </summary>
        public CExportManager Clone()
        {
            CExportManager manager1 = new CExportManager();
            manager1.ExportJobs = new List<CExportJob>(this.ExportJobs.Capacity);
            foreach (CExportJob job in this.ExportJobs)
            {
                manager1.ExportJobs.Add(job.Clone());
            }
            manager1.SelectedJobs = new HashSet<string>(this.SelectedJobs, StringComparer.OrdinalIgnoreCase);
            return manager1;
        }

        /// <summary>
        /// Decides whether an export may write strFileName, deleting an existing file when
        /// overwriting is allowed. The first existing file brings up a Yes/No prompt and the answer
        /// is stored in Overwrite, so later calls on this manager delete or refuse without asking
        /// again. A read-only file is refused with an error whatever the stored answer.
        /// </summary>
        public bool ShouldOverwriteFile(string strFileName, out string strError)
        {
            strError = null;
            FileInfo fileInfo = new FileInfo(strFileName);
            if (fileInfo.Exists)
            {
                if (fileInfo.IsReadOnly)
                {
                    strError = "The following file is currently marked as read-only and cannot be modified:\n\n" + strFileName + "\n\nPlease fix this error and try again.";
                    return false;
                }
                switch (this.Overwrite)
                {
                    case DialogResult.None:
                        if (MessageBox.Show("The file \"" + strFileName + "\" already exists.\n\nWould you like to overwrite it?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            File.Delete(strFileName);
                            this.Overwrite = DialogResult.Yes;
                        }
                        else
                        {
                            this.Overwrite = DialogResult.No;
                            strError = "The export has been canceled.";
                        }
                        break;

                    case DialogResult.Yes:
                        File.Delete(strFileName);
                        break;

                    case DialogResult.No:
                        strError = "The export has been canceled.";
                        break;
                }
            }
            // When no file exists, the result depends only on the stored answer: None or Yes allow
            // the write.
            return (this.Overwrite == DialogResult.None) || (this.Overwrite == DialogResult.Yes);
        }

        public XElement GetElement()
        {
            // Writes version "1" and one child element per job; selected job names are not
            // included.
            return new XElement(ClipboardXmlElementName, new object[] { new XAttribute("version", "1"), from p in this.ExportJobs select p.GetElement() });
        }

        /// <summary>
        /// Reads the version line and picks a reader: versions 1 and 2 are older formats that need
        /// the user's consent to convert, version 3 is read directly, and any other value throws
        /// with the stream's current line.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int num = oStudyFile.Stream.ReadLineInt32();
            bool validate = true;
            Action<CStudyFile> action = null;
            switch (num)
            {
                case 1:
                    action = new Action<CStudyFile>(this.ReadStudyFileVersion1);
                    break;

                case 2:
                    action = new Action<CStudyFile>(this.ReadStudyFileVersion2);
                    break;

                case 3:
                    action = new Action<CStudyFile>(this.ReadStudyFileCurrentVersion);
                    validate = false;
                    break;

                default:
                    throw new Exception($"Invalid study file version on line {oStudyFile.Stream.Line}.");
            }
            // Consent is asked before any legacy data is read; declining raises
            // StudyConversionCancelException.
            if (validate && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            action(oStudyFile);
        }

        /// <summary>
        /// Reads a job count and that many jobs, then a name count and that many selected names, in
        /// the same order that Save writes them.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            int num = oStudyFile.Stream.ReadLineInt32();
            this.ExportJobs = new List<CExportJob>();
            for (int i = 0; i < num; i++)
            {
                CExportJob item = new CExportJob();
                item.Load(oStudyFile);
                this.ExportJobs.Add(item);
            }
            num = oStudyFile.Stream.ReadLineInt32();
            this.SelectedJobs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int j = 0; j < num; j++)
            {
                this.SelectedJobs.Add(oStudyFile.Stream.ReadLine());
            }
        }

        /// <summary>
        /// Loads version-1 settings into the conversion cache instead of building jobs, then adds
        /// two conversion notes, one of them formatted with the study name.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            CExportSettings oSettings = new CExportSettings();
            oSettings.LoadVersion1(oStudyFile);
            oStudyFile.AddConversionCacheItem(33.ToString(), oSettings);
            oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_CONVERT_DAT_DOT_DAT, CGlobalVariables.Singleton.Study.Name));
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_RESET_RESPONDENT_FILTERS);
        }

        /// <summary>
        /// Same as the version-1 reader, except the settings are read with Load instead of
        /// LoadVersion1.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            CExportSettings oSettings = new CExportSettings();
            oSettings.Load(oStudyFile);
            oStudyFile.AddConversionCacheItem(33.ToString(), oSettings);
            oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_CONVERT_DAT_DOT_DAT, CGlobalVariables.Singleton.Study.Name));
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_RESET_RESPONDENT_FILTERS);
        }

        /// <summary>
        /// Layout is version, job count, each job, selected-name count, each name;
        /// ReadStudyFileCurrentVersion must read it back in this order.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(3);
            oStudyFile.Stream.WriteLine(this.ExportJobs.Count);
            foreach (CExportJob job in this.ExportJobs)
            {
                job.Save(oStudyFile);
            }
            oStudyFile.Stream.WriteLine(this.SelectedJobs.Count);
            foreach (string str in this.SelectedJobs)
            {
                oStudyFile.Stream.WriteLine(str);
            }
        }

        /// <summary>
        /// Merges jobs from clipboard XML into the existing list instead of replacing it. Child
        /// elements other than exportjob are skipped, and XML with another root name or version is
        /// ignored entirely.
        /// </summary>
        public void SetElement(XElement xml)
        {
            if ((xml.Name == "exportmanager") && (xml.Attribute("version").Value == "1"))
            {
                HashSet<string> reserved = new HashSet<string>(from x in this.ExportJobs select x.JobName, StringComparer.OrdinalIgnoreCase);
                foreach (XElement element in xml.Nodes())
                {
                    CExportJob item = null;
                    string localName = element.Name.LocalName;
                    if (localName == "exportjob")
                    {
                        item = new CExportJob();
                    }
                    if (item != null)
                    {
                        item.SetElement(element);
                        string jobName = item.JobName;
                        int num = 1;
                        // A clashing name gets the lowest free numeric suffix, compared without
                        // regard to case: importing Default when Default and Default1 exist yields
                        // Default2.
                        while (reserved.Contains(item.JobName))
                        {
                            item.JobName = jobName + num;
                            num++;
                        }
                        // Reserving the new name also keeps two imported jobs with the same name
                        // apart.
                        reserved.Add(item.JobName);
                        this.ExportJobs.Add(item);
                    }
                }
            }
        }

        public List<CExportJob> ExportJobs { get; set; }

        /// <summary>
        /// Stored answer to the overwrite prompt; None means the user has not been asked yet.
        /// </summary>
        public DialogResult Overwrite { get; set; }

        /// <summary>
        /// Job names compared without regard to case.
        /// </summary>
        public HashSet<string> SelectedJobs { get; set; }

        public string ElementName
        {
            get
            {
                return "exportmanager";
            }
        }
    }
}
