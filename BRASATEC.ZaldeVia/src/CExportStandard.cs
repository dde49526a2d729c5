/*
 * Holds the settings for one raw data export and runs it. DoExport turns the ExportFileTypes flags
 * into a list of format writers and loads the symbol table once through CExportSymbolManager. It
 * may then measure column widths in a pass over the data. After that it opens every writer, hands
 * each respondent's symbol list to all of them, and finally finalizes and closes them. The
 * settings are carried four ways, and all four must change together when a property is added:
 * binary serialization (GetObjectData and the SerializationInfo constructor), Clone, the
 * line-based study file (Save and the readers chosen by Load), and the clipboard XML (GetElement
 * and SetElement).
 */
using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Raw data export settings. One job can write several formats from the same respondent pass:
    /// CSV, tab, SPSS and Excel in two file versions.
    /// </summary>
    [Serializable]
    public class CExportStandard : CExportType, ICreateExportSymbols
    {
        /// <summary>
        /// Save writes this value as the first line, and Load sends that number to
        /// ReadStudyFileCurrentVersion. If it were raised to 4 without a matching case in Load,
        /// Load would throw on files that Save had just written.
        /// </summary>
        private const int m_lCurrentVersion = 3;

        public bool CSVExportLabels { get; set; }
        /// <summary>
        /// DoExport reads this only when SPSS is selected. A true value there turns off the width
        /// pass for every tab or SPSS file in the job.
        /// </summary>
        public bool SPSSFixedWidths { get; set; }
        public bool TabFixedWidths { get; set; }
        /// <summary>
        /// This is a flag set. Each set bit adds one writer in DoExport and adds one to
        /// ExportFileCount, so both must be extended together when a format is added.
        /// </summary>
        public EMaskedExportFileTypes.Enum ExportFileTypes { get; set; }
        public override EExportJobType.Enum Type
        {
            get { return (EExportJobType.Enum.RAWDATA); }
        }

        /// <summary>
        /// One file is counted per selected format flag, so CSV and SPSS together count as 2.
        /// </summary>
        public override int ExportFileCount
        {
            get
            {
                // For example, CSV | EXCEL2007 gives 1 + 0 + 0 + 0 + 1 = 2. Each HasFlag test
                // stands alone, so the order of the terms does not matter.
                return
                    (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.CSV) ? 1 : 0) +
                    (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.SPSS) ? 1 : 0) +
                    (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.TAB) ? 1 : 0) +
                    (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.EXCEL) ? 1 : 0) +
                    (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.EXCEL2007) ? 1 : 0);
            }
        }

        /// <summary>
        /// This is a recode name, not a recode. DoExport resolves it once through
        /// RecodeManager.RecodeByName before any file is written.
        /// </summary>
        public string RecodeMap { get; set; }

        public CExportStandard()
        {
            // Init gives ExportName an empty string and ExportFields an empty list. Clone's new
            // List<string>(ExportFields) would throw ArgumentNullException on a null list.
            Init();
            // These are defaults for a new export only. Load, SetElement and the deserialization
            // constructor overwrite them.
            MultipleResponseFormat = EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED;
            RecodeMap = "";
            CSVExportLabels = true;
        }

        /// <summary>
        /// Deserialization constructor. Keys must match those added in GetObjectData.
        /// </summary>
        public CExportStandard(SerializationInfo info, StreamingContext context)
        {
            // Each key is read with the same type it was added with in GetObjectData. A key that
            // is missing from the payload makes SerializationInfo throw SerializationException.
            // UploadSymbols and DataColumnInfo are not read here.
            ExportName = info.GetString("ExportName");
            ExportFields = (List<string>)info.GetValue("ExportFields", typeof(List<string>));
            CSVExportLabels = info.GetBoolean("CSVExportLabels");
            MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)info.GetValue("MultipleResponseFormat", typeof(EExportMultipleResponseFormat.Enum));
            SPSSFixedWidths = info.GetBoolean("SPSSFixedWidths");
            SPSSVariableLabelSource = (EExportVariableLabelSource.Enum)info.GetValue("SPSSVariableLabelSource", typeof(EExportVariableLabelSource.Enum));
            StripHtmlFromLabels = info.GetBoolean("StripHtmlFromLabels");
            TabFixedWidths = info.GetBoolean("TabFixedWidths");
            ExportFileTypes = (EMaskedExportFileTypes.Enum)info.GetValue("ExportFileTypes", typeof(EMaskedExportFileTypes.Enum));
            RecodeMap = info.GetString("RecodeMap");
        }

        /// <summary>
        /// True when either tab or SPSS output is set to fixed widths.
        /// </summary>
        public bool FixedWidths { get { return SPSSFixedWidths || TabFixedWidths; } }
        public EExportMultipleResponseFormat.Enum MultipleResponseFormat { get; set; }
        public EExportVariableLabelSource.Enum SPSSVariableLabelSource { get; set; }
        public bool StripHtmlFromLabels { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // UploadSymbols and DataColumnInfo are left out here, as they are in Clone, Save and
            // GetElement. DoExport passes whatever they hold at call time on to LoadExportSymbols.
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
            info.AddValue("CSVExportLabels", CSVExportLabels);
            info.AddValue("MultipleResponseFormat", MultipleResponseFormat);
            info.AddValue("SPSSFixedWidths", SPSSFixedWidths);
            info.AddValue("SPSSVariableLabelSource", SPSSVariableLabelSource);
            info.AddValue("StripHtmlFromLabels", StripHtmlFromLabels);
            info.AddValue("TabFixedWidths", TabFixedWidths);
            info.AddValue("ExportFileTypes", ExportFileTypes);
            info.AddValue("RecodeMap", RecodeMap);
        }

        /// <summary>
        /// ExportFields is copied into a new list, so adding to or removing from the clone's fields
        /// leaves this instance unchanged. The other members are strings, bools or enums and are
        /// assigned directly.
        /// </summary>
        public override CExportType Clone()
        {
            return new CExportStandard
            {
                ExportName = ExportName,
                ExportFields = new List<string>(ExportFields),
                CSVExportLabels = CSVExportLabels,
                MultipleResponseFormat = MultipleResponseFormat,
                SPSSFixedWidths = SPSSFixedWidths,
                SPSSVariableLabelSource = SPSSVariableLabelSource,
                StripHtmlFromLabels = StripHtmlFromLabels,
                TabFixedWidths = TabFixedWidths,
                ExportFileTypes = ExportFileTypes,
                RecodeMap = RecodeMap
            };
        }

        /// <summary>
        /// Opens one writer per selected format, feeds every respondent record to all of them, then
        /// finalizes and closes them. Failures are reported through the callback, and the finally
        /// block closes the files if any were left open.
        /// </summary>
        public override void DoExport(CExportJob oJob, RespondentsDataView oDataView, IReporter oCallback)
        {
            // strPath starts as the study folder. CreateExportPathFolders rewrites it to
            // study/job/export name and creates that folder. A non-null return is the user
            // message, and the export stops before any writer exists.
            string strPath = CGlobalVariables.Singleton.Study.Path;
            string strMessage = CreateExportPathFolders(oJob.JobName, ref strPath);

            if (strMessage != null)
            {
                oCallback.Failed = true;
                oCallback.SendMessage(strMessage);
                return;
            }

            oCallback.SendProgress(0);

            List<IExportFile> fileWriters = new List<IExportFile>();
            bool bAnyFilesOpen = false;
            int iRecordsWritten = 0;
            // The recode is looked up once by name and passed to LoadExportSymbols, which uses it
            // for the whole pass.
            CRecodeMap oRecodeMap = CGlobalVariables.Singleton.Study.RecodeManager.RecodeByName(RecodeMap);
            
            // These three flags are changed only by the format checks below. They decide how
            // symbols are loaded and whether the width pass runs.
            bool bFormattedNeedsFixedWidths = false;
            bool bUnformattedFiles = false;
            bool bAnyCSV = false;

            // ExportName is appended once more below the created folder. For job Job1 and export
            // Raw, every writer's OpenFile receives Study/Job1/Raw/Raw.
            string exportPath = Path.Combine(strPath, ExportName);

            if (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.CSV))
            {
                // Writers are added in the order CSV, Excel 2002-2003, Excel 2007, tab, SPSS.
                // Opening and finalizing follow this order. Writing and closing run in parallel
                // with no fixed order.
                fileWriters.Add(new CCsvExportFile() { ExportLabelsFile = CSVExportLabels });
                // bAnyCSV is true when CSV labels are wanted or when SPSS is selected below. It is
                // handed to the symbol manager.
                bAnyCSV = CSVExportLabels;
            }

            if (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.EXCEL))
            {
                // Both Excel writers are given the total respondent count and the numbering field
                // before any record is written.
                fileWriters.Add(new CExcelExportFile()
                {
                    FileVersion = CExcelExportFile.EExcelFileVersion.VERSION_2002_2003,
                    NumRespondents = oDataView.Count,
                    RespondentNumbering = oJob.RespondentNumbering
                });
            }

            if (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.EXCEL2007))
            {
                fileWriters.Add(new CExcelExportFile()
                {
                    FileVersion = CExcelExportFile.EExcelFileVersion.VERSION_2007,
                    NumRespondents = oDataView.Count,
                    RespondentNumbering = oJob.RespondentNumbering
                });
            }

            if (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.TAB))
            {
                fileWriters.Add(new CTabExportFile());
                // Fixed widths requested by either tab or SPSS output disable the width
                // calculation below.
                bFormattedNeedsFixedWidths = bFormattedNeedsFixedWidths || TabFixedWidths;
                bUnformattedFiles = true;
            }

            if (ExportFileTypes.HasFlag(EMaskedExportFileTypes.Enum.SPSS))
            {
                fileWriters.Add(new CSpssExportFile());
                // SPSS sets bAnyCSV without looking at CSVExportLabels. If CSV is selected with
                // labels off and SPSS is also selected, the CSV branch sets false and this line
                // then sets true.
                bAnyCSV = true;
                bFormattedNeedsFixedWidths = bFormattedNeedsFixedWidths || SPSSFixedWidths;
                bUnformattedFiles = true;
            }

            try
            {
                oCallback.SendProgress(0);
                oCallback.SendMessage("Loading Export Symbols");

                
                
                CExportSymbolManager symbolManager = new CExportSymbolManager();

                // The numbering field always comes first. Distinct() removes it from later
                // positions if it was also chosen as an export field.
                List<string> exportFields = new List<string>() {oJob.RespondentNumbering};
                // With numbering field RespID and fields [Q1, RespID, Q2], the list becomes
                // [RespID, Q1, RespID, Q2], and Distinct below keeps the first of each, giving
                // [RespID, Q1, Q2].
                exportFields.AddRange(ExportFields);

                oCallback.SendMessage("Loading Export Symbols");

                // This instance is passed as the ICreateExportSymbols source, together with the
                // resolved recode, the CSV flag and the de-duplicated field list.
                symbolManager.LoadExportSymbols(oCallback, this, oRecodeMap, bAnyCSV, exportFields.Distinct().ToList(), UploadSymbols, DataColumnInfo);

                // Symbol widths are measured from the data only when a tab or SPSS file is written
                // and neither asks for fixed widths. This costs a full pass over the view before
                // writing starts.
                if (!bFormattedNeedsFixedWidths && bUnformattedFiles)
                {
                    // A job with only CSV and Excel leaves bUnformattedFiles false, so this pass
                    // is skipped even though no fixed widths were asked for.
                    symbolManager.CalculateSymbolWidths(oDataView, oCallback);
                }

                // Set before the files are opened, so a failure while opening one still closes the
                // others in finally.
                bAnyFilesOpen = true;

                foreach (IExportFile exportFile in fileWriters)
                {
                    // Each writer is opened and then given the whole symbol table before the next
                    // writer opens. If one OpenFile throws, the writers after it are never opened,
                    // yet finally still calls CloseFile on them.
                    exportFile.OpenFile(exportPath);
                    exportFile.PrepForExport(symbolManager.SymbolTable, oCallback);
                }

                foreach (RespondentRecord respRecord in oDataView)
                {
                    // The counter is shown 1-based. The third of ten respondents reads "Processing
                    // Respondent 3 of 10", and the progress call receives 3 and 10.
                    oCallback.SendMessage("Processing Respondent " + (iRecordsWritten + 1) + " of " + oDataView.Count);
                    oCallback.SendProgress(GlobalMethods.ToPercentage(iRecordsWritten + 1, oDataView.Count));

                    // The symbol list is built once per respondent and shared by every writer.
                    IList<CExportSymbol> symbols = symbolManager.GetRespondentData(respRecord);

                    // Every writer gets the same symbol list for this respondent. Writers run in
                    // parallel, so none of them may change the list.
                    Parallel.ForEach(fileWriters, (IExportFile exportFile) =>
                    {
                        // Parallel.ForEach returns only when every writer has finished this
                        // record, so records stay in view order inside each file. Any exception
                        // thrown by a writer arrives wrapped in an AggregateException.
                        exportFile.WriteRecord(symbols);
                    });

                    // This counts respondents passed to the writers. Only the success message
                    // below uses it.
                    iRecordsWritten++;
                }

                foreach (IExportFile file in fileWriters)
                {
                    // Writers are finalized one at a time in list order. An exception here is not
                    // wrapped, so the general catch handles it.
                    file.Finalize(oCallback);
                }

                oCallback.SendMessage("Finalizing file contents");
                // bAnyFilesOpen is cleared only after this call. If closing throws here, finally
                // calls CloseFile on every writer a second time.
                Parallel.ForEach(fileWriters, exportFile => exportFile.CloseFile());
                
                bAnyFilesOpen = false;

                // The message reads "1 record" for one respondent and "records" otherwise,
                // including for zero. It names the folder strPath, not the file base path
                // exportPath.
                string message = "Successfully exported " + iRecordsWritten + " record" + (iRecordsWritten == 1 ? "" : "s") + " to folder\r\n\r\n" + strPath;

                // Truncation is checked on each writer after it has been closed, and one flagged
                // writer is enough to add the note.
                if(fileWriters.Any(x=>x.OpenEndsWereTruncated))
                {
                    message = message + "\r\n\r\nSome of the Open-End answers were truncated in order to fit within the type of file that you chose to export.  If you would like to see the full-length open-end responses, check Open-Ends Only...";
                }

                oCallback.SendMessage(message);
            }
            catch (AggregateException e)
            {
                // Inner messages are de-duplicated without regard to case. If four writers fail
                // with the same text, the user sees that text once.
                HashSet<string> exceptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (Exception ex in e.InnerExceptions)
                {
                    exceptions.Add(ex.Message);
                }

                oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + e.Message + "\r\n\r\n" + String.Join("\r\n", exceptions));
            }
            catch (Exception e)
            {
                // This handles failures from symbol loading, the width pass, OpenFile and
                // Finalize. It reports only the top-level message.
                oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + e.Message);
            }
            finally
            {
                // The flag is still true when an exception was thrown after the files were opened
                // and before the normal close finished.
                if (bAnyFilesOpen)
                {
                    Parallel.ForEach(fileWriters, oExportFile =>
                    {
                        oExportFile.CloseFile();
                    });
                    
                }
            }
        }

        /// <summary>
        /// Versions 1 and 2 ask the user before converting. Fields they lack keep their current
        /// values.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            // The version line is read before any field. An unknown number throws and reports the
            // stream's current line.
            int iVersion = (int)oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> action;
            // Only the current version skips the ShouldConvert prompt.
            bool requestCancellation = true;

            switch (iVersion)
            {
                case 3:
                    action = ReadStudyFileCurrentVersion;
                    requestCancellation = false;
                    break;
                case 2:
                    action = ReadStudyFileVersion2;
                    break;
                case 1:
                    action = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Declining throws before any field is read, so the object keeps the values it had
            // before Load.
            if (requestCancellation && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            action(oStudyFile);
        }

        /// <summary>
        /// Field order must match ReadStudyFileCurrentVersion. Enums are stored as their integer
        /// values.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // One field is written per line, in the order that ReadStudyFileCurrentVersion reads
            // them. The older readers read the same fields in the same order. Version 2 stops
            // before StripHtmlFromLabels, and version 1 stops before SPSSVariableLabelSource.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(CSVExportLabels);
            oStudyFile.Stream.WriteLine(SPSSFixedWidths);
            oStudyFile.Stream.WriteLine(TabFixedWidths);
            // The flag set is stored as one integer. On read, that integer is cast straight back
            // to the enum with no range check.
            oStudyFile.Stream.WriteLine((int)ExportFileTypes);
            oStudyFile.Stream.WriteLine((int)MultipleResponseFormat);
            oStudyFile.Stream.WriteLine(RecodeMap);
            oStudyFile.Stream.WriteLine((int)SPSSVariableLabelSource);
            oStudyFile.Stream.WriteLine(StripHtmlFromLabels);
        }

        /// <summary>
        /// The reads must mirror Save line for line. Reading one line too few or too many shifts
        /// every later field onto the wrong value.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            CSVExportLabels = oStudyFile.Stream.ReadLineBoolean();
            SPSSFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            TabFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            ExportFileTypes = (EMaskedExportFileTypes.Enum)oStudyFile.Stream.ReadLineInt32();
            MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)oStudyFile.Stream.ReadLineInt32();
            RecodeMap = oStudyFile.Stream.ReadLine();
            SPSSVariableLabelSource = (EExportVariableLabelSource.Enum)oStudyFile.Stream.ReadLineInt32();
            StripHtmlFromLabels = oStudyFile.Stream.ReadLineBoolean();
        }

        /// <summary>
        /// Version 2 has no StripHtmlFromLabels line.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Properties this reader does not touch keep whatever the object held before Load was
            // called.
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            CSVExportLabels = oStudyFile.Stream.ReadLineBoolean();
            SPSSFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            TabFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            ExportFileTypes = (EMaskedExportFileTypes.Enum)oStudyFile.Stream.ReadLineInt32();
            MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)oStudyFile.Stream.ReadLineInt32();
            RecodeMap = oStudyFile.Stream.ReadLine();
            SPSSVariableLabelSource = (EExportVariableLabelSource.Enum)oStudyFile.Stream.ReadLineInt32();
        }

        /// <summary>
        /// Version 1 also has no SPSSVariableLabelSource line.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // As with version 2, the fields this layout lacks keep their current values.
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            CSVExportLabels = oStudyFile.Stream.ReadLineBoolean();
            SPSSFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            TabFixedWidths = oStudyFile.Stream.ReadLineBoolean();
            ExportFileTypes = (EMaskedExportFileTypes.Enum)oStudyFile.Stream.ReadLineInt32();
            MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)oStudyFile.Stream.ReadLineInt32();
            RecodeMap = oStudyFile.Stream.ReadLine();
        }

        private void ObjectInvariant()
        {
        }

        #region Clipboard
        /// <summary>
        /// SetElement compares this against the version attribute as a string, so "1" must match
        /// exactly.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "cexportstandard";

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        public override XElement GetElement()
        {
            // The element names must match those SetElement looks up. SetElement finds each
            // element by name, so the order here does not matter.
            return new XElement(ClipboardXmlElementName,
                    new XAttribute("version", ClipboardXmlCurrentVersion),
                    new XElement("exportname", ExportName),
                    new XElement("csvexportlabels", CSVExportLabels),
                    new XElement("spssfixedwidths", SPSSFixedWidths),
                    new XElement("multipleresponseformat", (int)MultipleResponseFormat),
                    new XElement("spssvariablelabelsource", (int)SPSSVariableLabelSource),
                    new XElement("striphtmlfromlabels", StripHtmlFromLabels),
                    new XElement("tabfixedwidths", TabFixedWidths),
                    new XElement("exportfiletypes", (int)ExportFileTypes),
                    new XElement("recodemap", RecodeMap),
                    new XElement("exportfields", ExportFields.Select(x => new XElement("exportfield", x))));
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "This is not complex logic.")]
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals",
            Justification = "This method likely doesn't need refactoring.")]
        public override void SetElement(XElement xml)
        {
            // Elements with another name or version are ignored. The (bool) and (int) XElement
            // casts throw on text that does not parse.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                ExportName = XElementHelper.Text(xml.Element("exportname"));
                // xml.Element returns null for a missing element, and the (bool) and (int) casts
                // throw ArgumentNullException on null. Fields assigned before that point stay
                // changed.
                CSVExportLabels = (bool)xml.Element("csvexportlabels");
                SPSSFixedWidths = (bool)xml.Element("spssfixedwidths");
                MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)(int)xml.Element("multipleresponseformat");
                SPSSVariableLabelSource = (EExportVariableLabelSource.Enum)(int)xml.Element("spssvariablelabelsource");
                StripHtmlFromLabels = (bool)xml.Element("striphtmlfromlabels");
                TabFixedWidths = (bool)xml.Element("tabfixedwidths");
                ExportFileTypes = (EMaskedExportFileTypes.Enum)(int)xml.Element("exportfiletypes");
                RecodeMap = XElementHelper.Text(xml.Element("recodemap"));
                // ExportFields is replaced, not cleared, so a list obtained earlier from this
                // object keeps its old contents.
                ExportFields = new List<string>();

                // A missing exportfields element makes Element return null, and calling Elements
                // on it throws NullReferenceException. An empty exportfields element yields an
                // empty list.
                foreach (XElement field in xml.Element("exportfields").Elements("exportfield"))
                {
                    ExportFields.Add(XElementHelper.Text(field));
                }
            }
        }
        #endregion Clipboard
    }
}
