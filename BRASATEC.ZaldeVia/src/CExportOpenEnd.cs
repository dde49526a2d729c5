/*
 * Exports respondents' open-ended answer text to a single text file, and saves its settings
 * through binary serialization, the line-based study file and an XML clipboard element. DoExport
 * first builds the output folder through the base class and asks the study's export manager
 * whether an existing file may be overwritten. It then writes either one block per respondent or
 * one block per field. Save and ReadStudyFileCurrentVersion must write and read the same values in
 * the same order, and so must GetElement and SetElement; Clone and GetObjectData carry the same
 * four settings.
 */
using BRASATEC.ZaldeVia.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Parallel = System.Threading.Tasks.Parallel;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CExportOpenEnd : CExportType
    {
        public string RecodeMap { get; set; }

        /// <summary>
        /// Chooses the layout DoExport writes: true gives one block per respondent listing every
        /// field, false gives one block per field listing every respondent.
        /// </summary>
        public bool WriteByRespondent { get; set; }

        /// <summary>
        /// Set true once writing starts in either layout, and checked after writing to choose
        /// between the success message and an error.
        /// </summary>
        private bool m_bExported;

        public override EExportJobType.Enum Type
        {
            get { return (EExportJobType.Enum.OPENEND); }
        }

        /// <summary>
        /// Version number that Save writes first; Load accepts only the value 1.
        /// </summary>
        private const int CurrentVersion = 1;

        public override int ExportFileCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Init supplies an empty export name and field list, and the recode map also starts empty.
        /// </summary>
        public CExportOpenEnd()
        {
            this.Init();
            RecodeMap = "";
        }

        /// <summary>
        /// Deserialization constructor that reads the same four keys GetObjectData adds; unlike the
        /// default constructor it does not call Init.
        /// </summary>
        public CExportOpenEnd(SerializationInfo info, StreamingContext context)
        {
            RecodeMap = info.GetString("RecodeMap");
            WriteByRespondent = info.GetBoolean("WriteByRespondent");
            ExportName = info.GetString("ExportName");
            ExportFields = (List<string>)info.GetValue("ExportFields", typeof(List<string>));
        }

        private void ObjectInvariant()
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("RecodeMap", RecodeMap);
            info.AddValue("WriteByRespondent", WriteByRespondent);
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
        }

        /// <summary>
        /// Copies the field list into a new list, so editing the clone's fields leaves this
        /// instance's list untouched.
        /// </summary>
        public override CExportType Clone()
        {
            return new CExportOpenEnd
            {
                RecodeMap = RecodeMap,
                WriteByRespondent = WriteByRespondent,
                ExportName = ExportName,
                ExportFields = new List<string>(ExportFields)
            };
        }

        public override void DoExport(CExportJob oJob, RespondentsDataView oDataTable, IReporter oCallback)
        {
            // CreateExportPathFolders replaces strPath with Study.Path/JobName/ExportName and
            // returns a message only when that folder cannot be created.
            string strPath = CGlobalVariables.Singleton.Study.Path;
            string strMessage = CreateExportPathFolders(oJob.JobName, ref strPath);

            if (strMessage != null)
            {
                oCallback.Failed = true;
                oCallback.SendMessage(strMessage);
                return;
            }

            m_bExported = false;
            // The file name is the export name with a txt extension, e.g. ExportName "Comments"
            // gives Comments.txt inside that folder.
            string strFilePath = Path.Combine(strPath, Path.ChangeExtension(ExportName, "txt"));

            if (CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strFilePath, out strMessage) == false)
            {
                oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + strMessage);
                return;
            }

            oCallback.SendProgress(0);

            using (StreamWriter oWriter = new StreamWriter(strFilePath))
            {
                try
                {
                    int iMaxNumberingLength;
                    int iNumOpenEnds;
                    int iRespondents;

                    if (WriteByRespondent)
                    {
                        // Label column width: with system numbering, 29 plus the increment below
                        // gives 30; with custom numbering it is the larger of 28 and the longest
                        // numbering value, plus one, so a longest value of 35 gives 36.
                        iMaxNumberingLength = 29;
                        if ((oJob.RespondentNumbering != "sys_RespNum") &&
                            (oJob.RespondentNumbering != "sys_SequentialRespNum"))
                        {
                            iMaxNumberingLength = Math.Max(oDataTable.Select(r => r.RespondentNumberingValueString.Length).Max(),
                                28);
                        }

                        iMaxNumberingLength++;
                        iRespondents = 1;
                        m_bExported = true;
                        oCallback.SendMessage("Writing respondent open end text");
                        foreach (RespondentRecord oDataRow in oDataTable)
                        {
                            oCallback.SendProgress(GlobalMethods.ToPercentage(iRespondents, oDataTable.Count));
                            iRespondents++;

                            // Each respondent block starts with its numbering value, then has one
                            // line per field with the field name padded to the label width, then a
                            // blank line.
                            oWriter.WriteLine(oDataRow.RespondentNumberingValueString);

                            foreach (string strFieldName in ExportFields)
                            {
                                // The numbering field is skipped because its value already heads
                                // the block.
                                if (strFieldName != oJob.RespondentNumbering)
                                {
                                    oWriter.WriteLine(strFieldName.PadRight(iMaxNumberingLength) +
                                        oDataRow.GetString(strFieldName));
                                }
                            }

                            oWriter.WriteLine();
                        }
                    }
                    else
                    {
                        // Column mode first buffers every value into a grid of respondents by
                        // columns, then writes the grid one field at a time.
                        iMaxNumberingLength = 14;
                        bool bUsingCustomRespNumbering = ((oJob.RespondentNumbering != "sys_RespNum")
                            && (oJob.RespondentNumbering != "sys_SequentialRespNum"));
                        // offset is the numbering field's index in ExportFields; column 0 of the
                        // grid holds the numbering value, fields before offset shift right by one,
                        // and fields after it keep their index.
                        int offset = ExportFields.FindIndex(e => e.Equals(oJob.RespondentNumbering));

                        if (offset == -1)
                        {
                            // When the numbering field is not exported, Count + 1 puts every field
                            // before offset, so every field shifts right; e.g. fields [Q1, Q2]
                            // give offset 3, a grid width of 3, Q1 in column 1 and Q2 in column 2.
                            offset = ExportFields.Count + 1;
                        }

                        // The width is Count when the numbering field is among the fields, because
                        // its slot becomes column 0, and Count + 1 otherwise.
                        string[,] dataToWrite = new string[oDataTable.Count, Math.Max(ExportFields.Count, offset)];

                        int i = 0;
                        oCallback.SendMessage("Processing respondent open end text");

                        if (bUsingCustomRespNumbering)
                        {
                            // Dropping to 13 here and adding one back after the loop gives the
                            // longest numbering value plus one, never less than 14; system
                            // numbering keeps 14 unchanged.
                            iMaxNumberingLength--;
                        }

                        foreach (RespondentRecord row in oDataTable)
                        {
                            oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, oDataTable.Count));

                            if (bUsingCustomRespNumbering)
                            {
                                iMaxNumberingLength = Math.Max(iMaxNumberingLength,
                                                            row.RespondentNumberingValueString.Length);
                            }

                            dataToWrite[i, 0] = row.RespondentNumberingValueString;



                            // Each iteration writes a different cell of row i, so one respondent's
                            // fields are read concurrently without two iterations sharing a cell;
                            // i only advances after Parallel.For returns.
                            Parallel.For(0, ExportFields.Count, j =>
                            {
                                if (j == offset) //respondent number index
                                    return;

                                if (j > offset)
                                {
                                    dataToWrite[i, j] = row.GetNonNullString(ExportFields[j]);
                                }
                                else
                                {
                                    dataToWrite[i, j + 1] = row.GetNonNullString(ExportFields[j]);
                                }
                            });
                            i++;
                        }


                        if (bUsingCustomRespNumbering)
                            iMaxNumberingLength++;

                        m_bExported = true;

                        // One block per field: the field name, then one line per respondent with
                        // the padded numbering value and that field's text, then a blank line.
                        for (i = 0; i < ExportFields.Count; i++)
                        {
                            oCallback.SendProgress(GlobalMethods.ToPercentage(i + 1, ExportFields.Count));

                            if (i != offset)
                            {
                                oWriter.WriteLine(ExportFields[i]);
                                oCallback.SendMessage("Processing symbol " + ExportFields[i]);

                                // j2 maps the field index back to its grid column; e.g. fields
                                // [Q1, RespNum, Q2] with RespNum as numbering give offset 1, so Q1
                                // reads column 1 and Q2 reads column 2.
                                int j2 = i + 1;

                                if (i > offset)
                                    j2 = i;

                                for (int k = 0; k < oDataTable.Count; k++)
                                {
                                    oWriter.WriteLine(dataToWrite[k, 0].PadRight(iMaxNumberingLength) + dataToWrite[k, j2]);
                                }

                                oWriter.WriteLine();
                            }
                        }
                    }

                    oCallback.SendProgress(100);

                    if (m_bExported)
                    {
                        // The reported count is respondents, not fields or answers.
                        iNumOpenEnds = oDataTable.Count;
                    }
                    else
                    {
                        throw new Exception("This study does not have any Open-End type questions to export.");
                    }

                    oCallback.SendMessage(
                        "Successfully exported " + iNumOpenEnds + " record" + (iNumOpenEnds == 1 ? "" : "s") + " to\r\n\r\n" +
                        strFilePath + ".");
                }
                catch (Exception e)
                {
                    // Any exception from reading respondent values or writing ends the export as
                    // failed with that exception's message, and the using block still closes the
                    // writer.
                    oCallback.Failed = true;
                    oCallback.SendMessage("Failed.  " + e.Message);
                }
            }
        }

        public override void Load(CStudyFile oStudyFile)
        {
            // The first line is the version; any value other than 1 throws an error naming the
            // current stream line.
            int iVersion = (int)oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> action;
            bool requestCancellation = true;

            if (iVersion == 1)
            {
                action = ReadStudyFileCurrentVersion;
                requestCancellation = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (requestCancellation && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            action(oStudyFile);

        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The write order must match ReadStudyFileCurrentVersion exactly, because the study
            // file is read back line by line by position.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);
            oStudyFile.Stream.WriteLine(RecodeMap);
            oStudyFile.Stream.WriteLine(WriteByRespondent);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();
            RecodeMap = oStudyFile.Stream.ReadLine();
            WriteByRespondent = oStudyFile.Stream.ReadLineBoolean();
        }

        #region Clipboard
        private const string ClipboardXmlCurrentVersion = "1";

        public const string ClipboardXmlElementName = "cexportopenend";
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        public override XElement GetElement()
        {
            // Field order is kept in the exportfield children, and SetElement rebuilds the list in
            // that same order.
            return new XElement(ClipboardXmlElementName,
                    new XAttribute("version", ClipboardXmlCurrentVersion),
                    new XElement("exportname", ExportName),
                    new XElement("recodemap", RecodeMap),
                    new XElement("writebyrespondent", WriteByRespondent),
                    new XElement("exportfields", ExportFields.Select(x => new XElement("exportfield", x))));
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "This is not complex logic.")]
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals",
            Justification = "This method likely doesn't need refactoring.")]
        public override void SetElement(XElement xml)
        {
            // An element with a different name or version leaves this instance unchanged and
            // raises no error.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                ExportName = XElementHelper.Text(xml.Element("exportname"));
                RecodeMap = XElementHelper.Text(xml.Element("recodemap"));
                // XElement writes a bool as lowercase text, which Boolean.Parse accepts because it
                // ignores case.
                WriteByRespondent = Boolean.Parse(xml.Element("writebyrespondent").Value);
                // The field list is replaced rather than appended to.
                ExportFields = new List<string>();

                foreach (XElement field in xml.Element("exportfields").Elements("exportfield"))
                {
                    ExportFields.Add(XElementHelper.Text(field));
                }
            }
        }
        #endregion Clipboard
    }
}
