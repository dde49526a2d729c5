/*
 * Describes a loop export: it names the loop, a recode map, the selected output layouts as flags
 * and the column sets used by one of those layouts. DoExport builds one writer per selected flag,
 * loads the export symbols once, writes a header to each writer, then sends every respondent's
 * symbol values to all writers together and closes them. The same settings go to the line-based
 * study file (Load/Save), to clipboard XML (GetElement/SetElement) and to .NET binary
 * serialization (the serialization constructor and GetObjectData). The shape-setting properties
 * return fixed values, so loop exports always use checked/unchecked multiple responses, no
 * variable labels, unstripped labels and no fixed widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;

using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A loop export type within an export job; CExportJob stores it under the LOOP tag and the
    /// "cexportloop" element name.
    /// </summary>
    [Serializable()]
    public class CExportLoop : CExportType, ICreateExportSymbols
    {
        #region Constructor

        public CExportLoop()
        {
            // Runs the base initialisation before the loop-specific defaults are set, so Save,
            // Clone and GetElement find non-null strings and an empty column-set list.
            this.Init();
            this.Loop = "";
            this.RecodeMap = "";
            this.LoopColumnSets = new List<CLoopColumnSet>();
        }

        #endregion


        #region Public Properties

        public override EExportJobType.Enum Type
        {
            // CExportJob.Save writes this value as the tag that LoadExportTypes later maps back to
            // CExportLoop.
            get { return EExportJobType.Enum.LOOP; }
        }

        public override int ExportFileCount
        {
            get {
                // Counts how many of the three layout flags are set, one file per flag; for
                // example ALL_ONE_LINE together with ONE_LINE_PER_LOOP gives 2, and no flags give
                // 0.
                return (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ALL_ONE_LINE) ? 1 : 0) +
                    (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ONE_LINE_PER_LOOP) ? 1 : 0) +
                    (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ONE_LINE_PER_LOOP_WITH_COLUMN_SET) ? 1 : 0);
            }
        }

        public String RecodeMap { get; set; }

        public ELoopExportFileType.Enum LoopExportFileFormat { get; set; }

        public List<CLoopColumnSet> LoopColumnSets { get; set; }

        public String Loop { get; set; }

        #region ICreateExportSymbols
        public EExportMultipleResponseFormat.Enum MultipleResponseFormat
        {
            get
            {
                // Fixed value handed to the symbol manager through ICreateExportSymbols when it
                // builds the symbol table.
                return EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public EExportVariableLabelSource.Enum SPSSVariableLabelSource
        {
            get
            {
                return EExportVariableLabelSource.Enum.NONE;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool StripHtmlFromLabels
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool FixedWidths
        {
            get
            {
                return false;
            }
        }


        #endregion

        #endregion

        #region Serializable


        /// <summary>
        /// Reads the same keys that GetObjectData writes; a key renamed in one place and not the
        /// other makes deserialization fail.
        /// </summary>
        public CExportLoop(SerializationInfo info, StreamingContext context)
        {
            ExportName = info.GetString("ExportName");
            ExportFields = (List<String>)info.GetValue("ExportFields", typeof(List<String>));
            RecodeMap = info.GetString("RecodeMap");
            LoopExportFileFormat = (ELoopExportFileType.Enum)info.GetValue("LoopExportFileFormat", typeof(ELoopExportFileType.Enum));
            LoopColumnSets = (List<CLoopColumnSet>)info.GetValue("LoopColumnSets", typeof(List<CLoopColumnSet>));
            Loop = info.GetString("Loop");
        }

        private void ObjectInvariant()
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
            info.AddValue("RecodeMap", RecodeMap);
            info.AddValue("LoopExportFileFormat", LoopExportFileFormat);
            info.AddValue("LoopColumnSets", LoopColumnSets);
            info.AddValue("Loop", Loop);
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Deep copy: the field list is copied and each column set is cloned, so the copy can be
        /// edited without changing this export.
        /// </summary>
        public override CExportType Clone()
        {
            CExportLoop oResult = new CExportLoop();
            oResult.ExportName = this.ExportName;
            oResult.ExportFields = new List<string>(this.ExportFields);
            oResult.RecodeMap = this.RecodeMap;
            oResult.LoopExportFileFormat = this.LoopExportFileFormat;
            oResult.LoopColumnSets = new List<CLoopColumnSet>(LoopColumnSets.Select(x => x.Clone()));
            oResult.Loop = this.Loop;
            return oResult;
        }

        public override void DoExport(CExportJob oJob, RespondentsDataView oDataView, IReporter oCallback)
        {
            // Begins as the study path; CreateExportPathFolders updates it through ref to the
            // folder the files go into.
            string ExportFile = CGlobalVariables.Singleton.Study.Path;
            string Path = this.CreateExportPathFolders(oJob.JobName, ref ExportFile);

            // A non-null result is an error message, so the export is marked failed and stops
            // before any file is opened.
            if (Path != null)
            {
                oCallback.Failed = true;
                oCallback.SendMessage(Path);
                return;
            }

            string FullExportPath = System.IO.Path.Combine(ExportFile, ExportName);

            // Looks up the recode map by its stored name and passes it to the symbol manager with
            // the fields.
            CRecodeMap oRecode = CGlobalVariables.Singleton.Study.RecodeManager.RecodeByName(RecodeMap);

            CExportSymbolManager oMgr = new CExportSymbolManager();

            List<CLoopExporter> oExportFiles = new List<CLoopExporter>();

            // Each set flag adds one writer, in the same order as ExportFileCount counts them;
            // writers for the per-loop layouts also receive the loop name, and the column-set
            // writer receives the column sets.
            if (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ALL_ONE_LINE))
            {
                oExportFiles.Add(new CLoopExportAllOneLine());
            }

            if (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ONE_LINE_PER_LOOP))
            {
                oExportFiles.Add(new CLoopExportOneLineInstance() { Loop = Loop });
            }

            if (LoopExportFileFormat.HasFlag(ELoopExportFileType.Enum.ONE_LINE_PER_LOOP_WITH_COLUMN_SET))
            {
                oExportFiles.Add(new CLoopExportOneLineColumnSets() { Loop = Loop, LoopColumnSets = LoopColumnSets });
            }

            bool bFilesAreOpen = false;
            int iExportCount = 0;
            try
            {
                // The respondent numbering symbol comes first, followed by the export fields;
                // Distinct drops repeats, so a field equal to the numbering symbol is loaded only
                // once.
                List<string> symbolsToLookup = new List<string>() { oJob.RespondentNumbering };
                symbolsToLookup.AddRange(ExportFields);
                oMgr.LoadExportSymbols(oCallback, this, oRecode, false, symbolsToLookup.Distinct().ToList(), UploadSymbols, DataColumnInfo);

                // Set before any writer is opened, so if Open, WriteHeader or a record write
                // throws, the catch block closes every writer in the list.
                bFilesAreOpen = true;
                foreach (CLoopExporter oExportFile in oExportFiles)
                {
                    oExportFile.Open(FullExportPath);
                    oExportFile.WriteHeader(oMgr.SymbolTable, oCallback);
                }

                foreach (RespondentRecord oRecord in oDataView)
                {
                    // Counts from 1 for display; for example the third respondent of 200 shows
                    // "Processing Respondent 3 of 200".
                    oCallback.SendMessage("Processing Respondent " + (iExportCount + 1) + " of " + oDataView.Count);
                    oCallback.SendProgress(GlobalMethods.ToPercentage((iExportCount + 1), oDataView.Count, 100d));

                    // Each respondent's values are fetched once and shared by all writers;
                    // Parallel.ForEach returns only after every writer has written the record, so
                    // records reach each file in data-view order.
                    var oSymbolTable = oMgr.GetRespondentData(oRecord);
                    Parallel.ForEach(oExportFiles, (oExportFile) =>
                    {
                        oExportFile.WriteRecord(oSymbolTable);
                    });
                    iExportCount++;
                }

                oCallback.SendMessage("Finalizing file contents");
                Parallel.ForEach(oExportFiles, (oExportFile) =>
                {
                    oExportFile.Close();
                });
                bFilesAreOpen = false;

                // Uses the singular for exactly one record; 0 or 2 records read "records".
                string strMessage = "Successfully exported " + iExportCount + " record" + ((iExportCount == 1) ? "" : "s") + " to folder\r\n\r\n" + ExportFile;
                oCallback.SendMessage(strMessage);
            }
            catch (Exception e)
            {
                oCallback.Failed = true;
                if (bFilesAreOpen)
                {
                    Parallel.ForEach(oExportFiles, (oExportFile) =>
                    {
                        oExportFile.Close();
                    });
                }

                oCallback.SendMessage("Failed.  " + e.Message);
            }
        }
        #endregion


        public override void Load(CStudyFile oStudyFile)
        {
            // Only version 1 is accepted here; any other value throws with the stream's current
            // line in the message.
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            bool shouldConvert = true;

            if (version == 1)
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

        public override void Save(CStudyFile oStudyFile)
        {
            // Writes fields in the order ReadStudyFileCurrentVersion reads them; the column-set
            // count comes before the sets so the reader knows how many to load, and the loop name
            // comes last.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(RecodeMap);
            oStudyFile.Stream.WriteLine((int)LoopExportFileFormat);
            oStudyFile.Stream.WriteLine(LoopColumnSets.Count);
            foreach (CLoopColumnSet set in LoopColumnSets)
            {
                set.Save(oStudyFile);
            }
            oStudyFile.Stream.WriteLine(Loop);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            RecodeMap = oStudyFile.Stream.ReadLine();
            // The layout flags are stored as an integer and cast back, so several set flags
            // round-trip as one combined value.
            LoopExportFileFormat = (ELoopExportFileType.Enum)oStudyFile.Stream.ReadLineInt32();
            int setCount = oStudyFile.Stream.ReadLineInt32();
            LoopColumnSets = new List<CLoopColumnSet>(setCount);
            for (int i = 0; i < setCount; i++)
            {
                CLoopColumnSet set = new CLoopColumnSet();
                set.Load(oStudyFile);
                LoopColumnSets.Add(set);
            }
            Loop = oStudyFile.Stream.ReadLine();
        }

        #region ClipboardXml
        /// <summary>
        /// Study-file version written by Save and the only one Load accepts; it is separate from
        /// the XML version string below.
        /// </summary>
        private const int CurrentVersion = 1;
        private const String ClipboardXmlCurrentVersion = "1";
        public const String ClipboardXmlElementName = "cexportloop";
        public override string ElementName { get { return CExportLoop.ClipboardXmlElementName; } }

        public override XElement GetElement()
        {
            XElement xml = new XElement(CExportLoop.ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("recodemap", RecodeMap),
                new XElement("loopexportfileformat", (int)LoopExportFileFormat),
                new XElement("loop", Loop),
                new XElement("exportname", ExportName),
                new XElement("exportfields", from x in ExportFields select new XElement("exportfield", x)),
                new XElement("loopcolumnsets", from x in LoopColumnSets select x.GetElement())
                );
            return xml;
        }

        public override void SetElement(XElement xml)
        {
            // XML with another element name or version is skipped with no error, and the current
            // settings stay as they were.
            if (xml.Name == CExportLoop.ClipboardXmlElementName &&
                xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                RecodeMap = xml.Element("recodemap").Text();
                // The flags are read back from their integer text; text that is not a number makes
                // Int32.Parse throw.
                LoopExportFileFormat = (ELoopExportFileType.Enum)Int32.Parse(xml.Element("loopexportfileformat").Text());;
                Loop = xml.Element("loop").Text();
                ExportName = xml.Element("exportname").Text();
                ExportFields = new List<String>();
                foreach (var element in xml.Element("exportfields").Elements("exportfield"))
                {
                    ExportFields.Add(element.Text());
                }

                // Both lists are rebuilt from scratch, so earlier fields and column sets are
                // replaced rather than merged; only "loopcolumnset" children are read.
                LoopColumnSets = new List<CLoopColumnSet>();
                foreach (var element in xml.Element("loopcolumnsets").Elements("loopcolumnset"))
                {
                    CLoopColumnSet loopColumnSet = new CLoopColumnSet();
                    loopColumnSet.SetElement(element);
                    LoopColumnSets.Add(loopColumnSet);
                }
            }
        }
        #endregion
    }
}
