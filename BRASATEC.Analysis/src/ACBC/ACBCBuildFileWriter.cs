using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Writes the build file that ACBCBuildFileReader reads (version 0x00010100). Respondents are
    /// coded as they are added and kept in a temporary file; EndBuild writes the build file:
    ///   header     "ACBCBILD", version, then the offsets of the project, respondent, engine,
    ///              respondent-offset and respondent-id sections (uint32 each, 32 bytes in all)
    ///   PROJDATA   attributes (label, rank order, coding, omissions, levels with values),
    ///              interactions, screener flag, summed attribute
    ///   engine     the engine settings bytes, when there are any
    ///   RESPOFST   the file offset of every respondent record
    ///   RESPDTID   the respondent ids, each a uint32 byte count and UTF-8 bytes
    ///   RESPDATA   block size, respondent count, then each record (int32 length, serialized
    ///              BuildRespondent); the last record ends the file.
    /// </summary>
    public class ACBCBuildFileWriter : IDisposable
    {
        public enum BuildResult
        {
            Success,
            Error
        }

        public const uint FileVersion = 0x00010100;

        /// <summary>
        /// Attribute codings in the order of their codes in the project section (the reader's
        /// order). Excluded (9) reads back as the reader's default coding, which is Excluded.
        /// </summary>
        private static readonly AttributeCodingMethod[] aeCodingCodes =
        {
            AttributeCodingMethod.Linear, AttributeCodingMethod.Quadratic, AttributeCodingMethod.Cubic,
            AttributeCodingMethod.Square_Root, AttributeCodingMethod.Piecewise, AttributeCodingMethod.Spline,
            AttributeCodingMethod.PartWorth, AttributeCodingMethod.LogLinear, AttributeCodingMethod.PriorAndFixed,
            AttributeCodingMethod.Excluded
        };

        private string strFile;
        private IAttributeInfo attinfo;
        private List<OmittedLevelOption> lstOmissions;
        private int iSummedAttribute;
        private List<int> lstByoExcludedAttributes;
        private double dByoExcludedLevelTaskWeight;
        private bool bIncludeScreener;
        private EstimationMethod eEstimationMethod;
        private byte[] abEngineInfo;

        private string strRecordFile;
        private FileStream fsRecords;
        private List<long> lstRecordOffsets = new List<long>();
        private List<string> lstIDs = new List<string>();
        private int iNumTasks;
        private int iNumVariables;
        private bool bEnded;
        private StringBuilder strbReport = new StringBuilder();
        private List<string> lstWarnings = new List<string>();

        private ACBCBuildFileWriter()
        {
        }

        /// <summary>
        /// Starts a build of strFile. byoexcludedleveltaskweight is the weight of BYO tasks for
        /// the excluded levels, includescreener adds the screener (NONE) parameter, engineinfo (may
        /// be null) is stored as the engine section.
        /// </summary>
        public static ACBCBuildFileWriter Create(string strFile, IAttributeInfo attinfo, IEnumerable<OmittedLevelOption> omissions,
            int summedattribute, IEnumerable<int> byoexcludedattributes, double byoexcludedleveltaskweight,
            bool includescreener, EstimationMethod estimationmethod, byte[] engineinfo)
        {
            ACBCBuildFileWriter w = new ACBCBuildFileWriter();
            w.strFile = strFile;
            w.attinfo = attinfo;
            w.lstOmissions = omissions.ToList();
            w.iSummedAttribute = summedattribute;
            w.lstByoExcludedAttributes = byoexcludedattributes == null ? new List<int>() : byoexcludedattributes.ToList();
            w.dByoExcludedLevelTaskWeight = byoexcludedleveltaskweight;
            w.bIncludeScreener = includescreener;
            w.eEstimationMethod = estimationmethod;
            w.abEngineInfo = engineinfo;

            w.strRecordFile = Path.GetTempFileName();
            w.fsRecords = new FileStream(w.strRecordFile, FileMode.Create, FileAccess.ReadWrite);
            return w;
        }

        /// <summary>
        /// Codes the respondent and stores it. Returns false, with the reason in strMessage, when
        /// the respondent has no usable task; coding warnings also come back in strMessage.
        /// </summary>
        public bool AddRespondent(Respondent resp, ref string strMessage)
        {
            if (bEnded)
                throw new InvalidOperationException("The build has already ended.");

            string strWarnings = "";
            // Monotone regression estimates one value a level of a categorical attribute.
            BuildRespondent br = resp.ToBuildResp(attinfo, lstOmissions, eEstimationMethod == EstimationMethod.MonotoneRegression ? VariableCodingMethod.DummyFull : VariableCodingMethod.Effects, iSummedAttribute,
                lstByoExcludedAttributes, dByoExcludedLevelTaskWeight, bIncludeScreener, eEstimationMethod, ref strWarnings);
            strMessage = strWarnings ?? "";

            if (br == null || br.Tasks == null || br.Tasks.Length == 0)
            {
                if (strMessage == "")
                    strMessage = "The respondent has no tasks that can be used.";
                return false;
            }

            if (!string.IsNullOrEmpty(strWarnings))
                lstWarnings.Add(String.Format("Respondent {0}: {1}", br.ID, strWarnings));

            StoreRecord(fsRecords, lstRecordOffsets, lstIDs, br.ID, br.Serialize());

            iNumTasks += br.Tasks.Length;
            iNumVariables = br.Tasks[0].X.ColumnCount();
            return true;
        }

        /// <summary>
        /// Writes the build file. bCheckDesign also tests the pooled design for deficiency and
        /// reports it. Error means that no respondent was written; strMessage then says why.
        /// </summary>
        public BuildResult EndBuild(bool bCheckDesign, ref int iNumRespondents, ref int iNumTasks, ref int iNumVariables, ref string strMessage)
        {
            if (!bEnded)
            {
                bEnded = true;
                if (lstIDs.Count > 0)
                    WriteFile();
                CloseRecords();

                strbReport.Clear();
                strbReport.AppendLine("Respondents included: {0}", lstIDs.Count);
                strbReport.AppendLine("Total tasks included: {0}", this.iNumTasks);
                strbReport.AppendLine("Parameters per task: {0}", this.iNumVariables);
                foreach (string strWarning in lstWarnings)
                    strbReport.AppendLine(strWarning);

                if (bCheckDesign && lstIDs.Count > 0 && IsDesignDeficient())
                    strbReport.AppendLine("**Warning: The design is deficient and will not converge.  Please check the model before continuing.");
            }

            iNumRespondents = lstIDs.Count;
            iNumTasks = this.iNumTasks;
            iNumVariables = this.iNumVariables;

            if (lstIDs.Count == 0)
            {
                strMessage = "No valid respondent data were found.";
                return BuildResult.Error;
            }

            strMessage = "";
            return BuildResult.Success;
        }

        /// <summary>
        /// The build summary as text.
        /// </summary>
        public string GetReport()
        {
            return strbReport.ToString();
        }

        /// <summary>
        /// Writes the build summary into the report grid, one line a row.
        /// </summary>
        public void GetReport(IReportGrid grid)
        {
            grid.AddTab("Build Report");
            grid.Write("Build Summary", StringAlignment.Near, FontStyle.Bold, ReportGridCellStyles.None);
            grid.LineFeed(2);
            grid.Write("Respondents included", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
            grid.Write(lstIDs.Count, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
            grid.LineFeed(1);
            grid.Write("Tasks included", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
            grid.Write(iNumTasks, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
            grid.LineFeed(1);
            grid.Write("Parameters", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
            grid.Write(iNumVariables, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
            grid.LineFeed(1);
            foreach (string strWarning in lstWarnings)
            {
                grid.Write(strWarning, StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Note);
                grid.LineFeed(1);
            }
        }

        /// <summary>
        /// Ends the build if EndBuild was not called and removes the temporary record file.
        /// </summary>
        public void Close()
        {
            if (!bEnded)
            {
                int iResps = 0, iTasks = 0, iVars = 0;
                string strMessage = "";
                EndBuild(false, ref iResps, ref iTasks, ref iVars, ref strMessage);
            }
            CloseRecords();
        }

        public void Dispose()
        {
            Close();
        }

        private void CloseRecords()
        {
            DeleteRecords(ref fsRecords, strRecordFile);
        }

        /// <summary>
        /// Stores a serialized respondent record (int32 length, then the bytes) at the end of the
        /// temporary record file, with its offset in the file and its id.
        /// </summary>
        internal static void StoreRecord(FileStream fsRecords, List<long> lstRecordOffsets, List<string> lstIDs, string strID, byte[] abRecord)
        {
            lstRecordOffsets.Add(fsRecords.Position);
            lstIDs.Add(strID);
            fsRecords.Write(BitConverter.GetBytes(abRecord.Length), 0, 4);
            fsRecords.Write(abRecord, 0, abRecord.Length);
        }

        /// <summary>
        /// Closes and deletes the temporary record file, once.
        /// </summary>
        internal static void DeleteRecords(ref FileStream fsRecords, string strRecordFile)
        {
            if (fsRecords != null)
            {
                fsRecords.Dispose();
                fsRecords = null;
                try
                {
                    File.Delete(strRecordFile);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// The pooled information matrix X'X of all tasks, each row centred on its task mean; a
        /// (near) zero determinant means some parameter cannot be estimated.
        /// </summary>
        private bool IsDesignDeficient()
        {
            using (ACBCBuildFileReader reader = ACBCBuildFileReader.Open(strFile))
            {
                double[][] xtx = CollectionExtensions.AllocateMatrix<double>(iNumVariables);
                for (int r = 0; r < reader.NumRespondents; r++)
                {
                    BuildRespondent br = null;
                    reader.GetRespondent(r, ref br);
                    foreach (BuildRespondent.Task task in br.Tasks)
                    {
                        int iRows = task.X.RowCount();
                        double[] adMean = new double[iNumVariables];
                        for (int i = 0; i < iRows; i++)
                            for (int k = 0; k < iNumVariables; k++)
                                adMean[k] += task.X[i][k] / iRows;
                        for (int i = 0; i < iRows; i++)
                            for (int k = 0; k < iNumVariables; k++)
                                for (int m = 0; m < iNumVariables; m++)
                                    xtx[k][m] += (task.X[i][k] - adMean[k]) * (task.X[i][m] - adMean[m]);
                    }
                }
                return MatrixMath.Determinant(xtx) < 1e-10;
            }
        }

        private void WriteFile()
        {
            WriteBuildFile(strFile, "ACBCBILD", FileVersion, GetProjectSection(), abEngineInfo, lstRecordOffsets, lstIDs, fsRecords);
        }

        /// <summary>
        /// Writes a build file of the layout above: strSignature (8 ASCII characters) and uiVersion
        /// head it, abProject is the project section, abEngineInfo (may be null) the engine
        /// section; the records come from the temporary record file.
        /// </summary>
        internal static void WriteBuildFile(string strFile, string strSignature, uint uiVersion, byte[] abProject, byte[] abEngineInfo,
            List<long> lstRecordOffsets, List<string> lstIDs, FileStream fsRecords)
        {
            byte[] abEngine = abEngineInfo ?? new byte[0];

            uint uiProjectOffset = 32;
            uint uiEngineOffset = abEngine.Length > 0 ? uiProjectOffset + (uint)abProject.Length : 0;
            uint uiRespOffsetOffset = uiProjectOffset + (uint)abProject.Length + (uint)abEngine.Length;

            byte[][] aabIDs = lstIDs.Select(id => Encoding.UTF8.GetBytes(id ?? "")).ToArray();
            uint uiRespIDOffset = uiRespOffsetOffset + 8 + 4 * (uint)lstIDs.Count;
            uint uiRespondentDataOffset = uiRespIDOffset + 8 + (uint)aabIDs.Sum(b => 4 + b.Length);
            uint uiFirstRecord = uiRespondentDataOffset + 16;

            using (BinaryWriter bw = new BinaryWriter(File.Create(strFile)))
            {
                bw.Write(Encoding.ASCII.GetBytes(strSignature));
                bw.Write(uiVersion);
                bw.Write(uiProjectOffset);
                bw.Write(uiRespondentDataOffset);
                bw.Write(uiEngineOffset);
                bw.Write(uiRespOffsetOffset);
                bw.Write(uiRespIDOffset);

                bw.Write(abProject);
                bw.Write(abEngine);

                bw.Write(Encoding.ASCII.GetBytes("RESPOFST"));
                foreach (long lOffset in lstRecordOffsets)
                    bw.Write(Convert.ToUInt32(uiFirstRecord + lOffset));

                bw.Write(Encoding.ASCII.GetBytes("RESPDTID"));
                foreach (byte[] abID in aabIDs)
                {
                    bw.Write((uint)abID.Length);
                    bw.Write(abID);
                }

                bw.Write(Encoding.ASCII.GetBytes("RESPDATA"));
                bw.Write(Convert.ToUInt32(16 + fsRecords.Length));
                bw.Write(lstIDs.Count);

                fsRecords.Flush();
                fsRecords.Position = 0;
                bw.Flush();
                fsRecords.CopyTo(bw.BaseStream);
            }
        }

        private byte[] GetProjectSection()
        {
            return GetProjectSection(attinfo, (bw, i) =>
            {
                AttributeRankOrder eOrder = attinfo.GetAttributeRankOrder(i);
                bw.Write((ushort)(eOrder == AttributeRankOrder.Descending ? 0 : eOrder == AttributeRankOrder.Ascending ? 1 : 2));

                int iCode = Array.IndexOf(aeCodingCodes, attinfo.GetAttributeCodingMethod(i));
                if (iCode < 0)
                    throw new Exception(String.Format("The coding of attribute {0} cannot be written to a build file.", i + 1));
                bw.Write((ushort)iCode);

                OmittedLevelOption eOmitted = i < lstOmissions.Count ? lstOmissions[i] : OmittedLevelOption.NoLevelsOmitted;
                bw.Write((ushort)(eOmitted == OmittedLevelOption.LevelsOmitted ? 1
                    : eOmitted == OmittedLevelOption.WorstLevelsOmitted ? 2
                    : eOmitted == OmittedLevelOption.NotAvailableOmitted ? 3 : 0));
            }, bw =>
            {
                bw.Write((byte)(bIncludeScreener ? 1 : 0));
                bw.Write(iSummedAttribute);
            });
        }

        /// <summary>
        /// The project section: "PROJDATA", its length, the attribute count, per attribute its
        /// label, what writeAttribute writes of it, and its levels with their values; then the
        /// interactions and what writeModel writes.
        /// </summary>
        internal static byte[] GetProjectSection(IAttributeInfo attinfo, Action<BinaryWriter, int> writeAttribute, Action<BinaryWriter> writeModel)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(Encoding.ASCII.GetBytes("PROJDATA"));
                bw.Write((uint)0);
                bw.Write(Convert.ToInt16(attinfo.AttributeCount));

                for (int i = 0; i < attinfo.AttributeCount; i++)
                {
                    WriteString(bw, attinfo.GetAttributeLabel(i));
                    writeAttribute(bw, i);

                    int iLevels = attinfo.GetAttributeLevelCount(i);
                    double[] adValues = attinfo.GetAttributeLevelValues(i).ToArray();
                    bw.Write(Convert.ToInt16(iLevels));
                    for (int j = 0; j < iLevels; j++)
                    {
                        WriteString(bw, attinfo.GetAttributeLevelLabel(i, j));
                        bw.Write(j < adValues.Length ? adValues[j] : 0.0);
                    }
                }

                bw.Write(Convert.ToInt16(attinfo.InteractionCount));
                for (int i = 0; i < attinfo.InteractionCount; i++)
                {
                    int a = 0, b = 0;
                    attinfo.GetInteraction(i, ref a, ref b);
                    bw.Write(Convert.ToInt16(a));
                    bw.Write(Convert.ToInt16(b));
                }

                writeModel(bw);
                bw.Flush();

                byte[] ab = ms.ToArray();
                BitConverter.GetBytes((uint)ab.Length).CopyTo(ab, 8);
                return ab;
            }
        }

        private static void WriteString(BinaryWriter bw, string str)
        {
            byte[] ab = Encoding.UTF8.GetBytes(str ?? "");
            bw.Write(ab.Length);
            bw.Write(ab);
        }
    }
}
