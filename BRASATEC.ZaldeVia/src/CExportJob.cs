/*
 * Holds one export job (a name, a respondent-numbering symbol, a respondent filter list and an
 * ordered list of export types) and moves it between the line-based study file and clipboard XML.
 * Save writes a version number, then the job fields, then each export type preceded by its numeric
 * type tag. Load reads that version, picks a reader, and after the job fields rebuilds each export
 * type by creating the class that matches its tag and letting it read its own lines. GetElement
 * and SetElement do the same through XML, choosing each export class by its element name rather
 * than by the numeric tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CExportJob : IClipboardXml, IPersistant
    {
        #region Private Fields

        /// <summary>
        /// Save always writes this version; Load also accepts version 1, so a version-1 job is
        /// rewritten as version 2 the next time it is saved.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// SetElement compares against this string exactly, so XML carrying any other version is
        /// ignored.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with empty lists and strings so that Save, Clone and GetElement can run on a new
        /// job without null checks.
        /// </summary>
        public CExportJob()
        {
            ExportTypes = new List<CExportType>();
            RespFilter = new List<string>();
            RespondentNumbering = "";
            JobName = "";
        }

        #endregion

        #region Public Properties

        public List<CExportType> ExportTypes { get; set; }

        public int ExportFileCount
        {
            get
            {
                // Sums the file count of every export type; for example types reporting 2 and 1
                // give 3, and a job with no export types gives 0.
                return ExportTypes.Select(e => e.ExportFileCount).Aggregate(0, (x, y) => x + y);
            }
        }

        public string JobName { get; set; }

        public List<String> RespFilter { get; set; }

        public String RespondentNumbering { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes a deep copy: each export type is cloned through its own Clone and the filter list
        /// is copied, so editing the clone leaves this job unchanged.
        /// </summary>
        public CExportJob Clone()
        {
            var result = new CExportJob()
            {
                ExportTypes = new List<CExportType>(ExportTypes.Select(e => e.Clone())),
                JobName = JobName,
                RespFilter = new List<string>(RespFilter),
                RespondentNumbering = RespondentNumbering
            };

            return result;
        }

        public void Load(CStudyFile oStudyFile)
        {
            // Reads the version line first; it decides how the lines that follow are laid out.
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            bool shouldConvert = true;

            // Version 1 is an older layout; it is read only after the study file agrees to a
            // conversion, and if it refuses, StudyConversionCancelException stops the load before
            // any field changes.
            if (version == 1)
            {
                load = ReadStudyFileVersion1;
            }
            else if (version == 2)
            {
                load = ReadStudyFileCurrentVersion;
                shouldConvert = false;
            }
            else
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (shouldConvert)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }
            load(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // Field order here must match ReadStudyFileCurrentVersion exactly, because the stream
            // is read back line by line with no field names.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(JobName);
            oStudyFile.Stream.WriteLine(RespondentNumbering);
            oStudyFile.Stream.WriteLineList(RespFilter);
            // The count comes before the entries so LoadExportTypes knows how many tagged export
            // types to read.
            oStudyFile.Stream.WriteLine(ExportTypes.Count);
            foreach (CExportType oExportType in ExportTypes)
            {
                // Writes the type tag before the export type's own data; LoadExportTypes reads
                // this tag to decide which class to create before calling its Load.
                oStudyFile.Stream.WriteLine(((int)oExportType.Type));
                oExportType.Save(oStudyFile);
            }
        }

        #endregion

        #region Private Methods

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            JobName = oStudyFile.Stream.ReadLine();
            RespondentNumbering = oStudyFile.Stream.ReadLine();
            RespFilter = oStudyFile.Stream.ReadLineList();
            LoadExportTypes(oStudyFile);
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            JobName = oStudyFile.Stream.ReadLine();
            // Version 1 holds one extra line after the job name; it is read and discarded to reach
            // the later fields.
            oStudyFile.Stream.ReadLine();
            RespondentNumbering = oStudyFile.Stream.ReadLine();
            RespFilter = oStudyFile.Stream.ReadLineList();
            LoadExportTypes(oStudyFile);
        }

        private void LoadExportTypes(CStudyFile oStudyFile)
        {
            int iCount = oStudyFile.Stream.ReadLineInt32();
            // Replaces the whole list, so export types held before the load are dropped.
            ExportTypes = new List<CExportType>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                // The tag written by Save selects the concrete class, and that object then reads
                // its own lines, which keeps the stream position in step.
                EExportJobType.Enum eType = (EExportJobType.Enum)oStudyFile.Stream.ReadLineInt32();
                CExportType oExportType = null;
                switch (eType)
                {
                    case EExportJobType.Enum.RAWDATA:
                        oExportType = new CExportStandard();
                        break;
                    case EExportJobType.Enum.OPENEND:
                        oExportType = new CExportOpenEnd();
                        break;
                    case EExportJobType.Enum.LOOP:
                        oExportType = new CExportLoop();
                        break;
                    case EExportJobType.Enum.ACA:
                        oExportType = new CAcaAcdExport();
                        break;
                    case EExportJobType.Enum.CBC:
                        oExportType = new CCbcExport();
                        break;
                    case EExportJobType.Enum.MXD:
                        oExportType = new CMaxDiffChoExport();
                        break;
                    case EExportJobType.Enum.ACBC:
                        oExportType = new CAcbcChoExport();
                        break;
                }
                oExportType.Load(oStudyFile);
                ExportTypes.Add(oExportType);
            }
        }

        #endregion

        #region XML Implementation
        public const string ClipboardXmlElementName = "exportjob";
        public string ElementName { get { return CExportJob.ClipboardXmlElementName; } }

        public XElement GetElement()
        {
            XElement xml = new XElement(CExportJob.ClipboardXmlElementName,
                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                new XElement("jobname", JobName),
                new XElement("respfilter", String.Join(",", RespFilter)),
                new XElement("respondentnumbering", RespondentNumbering),
                new XElement("exporttypes", 
                    from e in ExportTypes
                    select e.GetElement()));
            return xml;
        }

        public void SetElement(XElement xml)
        {
            // XML with another element name or another version is skipped with no error, and the
            // job keeps its current values.
            if (xml.Name == CExportJob.ClipboardXmlElementName &&
                xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
            {
                JobName = xml.Element("jobname").Text();
                // An empty or whitespace-only filter gives an empty list rather than a list
                // holding one empty entry.
                if (!String.IsNullOrWhiteSpace(xml.Element("respfilter").Value))
                {
                    RespFilter = xml.Element("respfilter").Value.Split(',').ToList();
                }
                else
                {
                    RespFilter.Clear();
                }
                RespondentNumbering = xml.Element("respondentnumbering").Text();

                // Existing export types are removed first, so the XML replaces the list and does
                // not add to it.
                ExportTypes.Clear();
                foreach (var element in xml.Element("exporttypes").Elements())
                {
                    CExportType exportType = null;
                    // The class is chosen by the child element's local name; these names are
                    // separate from the numeric tags used in study files.
                    switch (element.Name.LocalName)
                    {
                         case "cexportstandard":
                            exportType = new CExportStandard();
                            break;
                        case "cexportopenend":
                            exportType = new CExportOpenEnd();
                            break;
                        case CExportLoop.ClipboardXmlElementName:
                            exportType = new CExportLoop();
                            break;
                        case "cacaacdexport":
                            exportType = new CAcaAcdExport();
                            break;
                        case "ccbcchoexport":
                            exportType = new CCbcExport();
                            break;
                        case "cmaxdiffchoexport":
                            exportType = new CMaxDiffChoExport();
                            break;
                        case "cacbcchoexport":
                            exportType = new CAcbcChoExport();
                            break;
                    }
                    exportType.SetElement(element);
                    ExportTypes.Add(exportType);
                }
            }
        }
        #endregion
    }
}
