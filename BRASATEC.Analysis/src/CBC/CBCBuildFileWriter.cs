using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Writes the build file of a CBC estimation: the respondents' tasks coded as choice sets.
    /// The layout follows the ACBC build file:
    ///   header     "CBC_BILD", version, then the offsets of the project, respondent, engine,
    ///              respondent-offset and respondent-id sections (uint32 each, 32 bytes in all)
    ///   PROJDATA   section length, attribute count, per attribute its label, coding method
    ///              (enum value) and level labels with values; the interactions; the None option,
    ///              response type, variable coding, the number of coded columns and of covariates
    ///   engine     the engine settings bytes, when there are any
    ///   RESPOFST   the file offset of every respondent record
    ///   RESPDTID   the respondent ids, each a uint32 byte count and UTF-8 bytes
    ///   RESPDATA   block size, respondent count, then each record (int32 length, serialized
    ///              BuildRespondent); the last record ends the file.
    /// A concept row codes every attribute (levels are 1-based, 0 absent, so the None concept of a
    /// traditional None task is all zero), then the interactions, then a None column when None is
    /// estimated. Discrete choice: y is 1 for the chosen concept. Constant sum: y is the share of
    /// the points. Best-worst: the best (response 1) is chosen among all concepts, the worst
    /// (response -1) among the rest with the rows negated. A dual-response None answer adds a task
    /// of the chosen concept against None.
    /// </summary>
    public class CBCBuildFileWriter : IDisposable
    {
        public enum BuildResult
        {
            Success,
            NO_VALID_DATA
        }

        public const uint FileVersion = 0x00010000;

        private string strFile;
        private IAttributeInfo attinfo;
        private ChoiceTaskNoneOption eNone;
        private BuildRespondentOptions eOptions;
        private VariableCodingMethod eCoding;
        private ChoiceTaskResponseType eResponse;
        private bool bDemographics;
        private double dTaskWeight;
        private byte[] abEngineInfo;
        private HashSet<int> setExcludedTasks;
        private int iNumColumns;

        private string strRecordFile;
        private FileStream fsRecords;
        private List<long> lstRecordOffsets = new List<long>();
        private List<string> lstIDs = new List<string>();
        private int iNumDemographics;
        private int iNumTasks;
        private bool bEnded;
        private StringBuilder strbReport = new StringBuilder();

        private CBCBuildFileWriter()
        {
        }

        /// <summary>
        /// excludedtasks (0-based task positions, may be null) are left out of every respondent;
        /// dTaskWeight scales constant-sum tasks; engineinfo (may be null) is stored as the engine
        /// section; covariatelabels (may be null) name the demographics in the report.
        /// </summary>
        public static CBCBuildFileWriter Create(string strFile, IAttributeInfo attinfo, IEnumerable<int> excludedtasks,
            ChoiceTaskNoneOption noneoption, BuildRespondentOptions options, VariableCodingMethod coding,
            ChoiceTaskResponseType responsetype, bool includedemographics, double taskweight, byte[] engineinfo,
            IEnumerable<string> covariatelabels)
        {
            CBCBuildFileWriter w = new CBCBuildFileWriter
            {
                strFile = strFile,
                attinfo = attinfo,
                setExcludedTasks = new HashSet<int>(excludedtasks ?? Enumerable.Empty<int>()),
                eNone = noneoption,
                eOptions = options,
                eCoding = coding,
                eResponse = responsetype,
                bDemographics = includedemographics,
                dTaskWeight = taskweight,
                abEngineInfo = engineinfo
            };
            w.iNumColumns = attinfo.GetCodedParameterCount(coding, false, w.EstimatesNone);
            if (covariatelabels != null)
                w.strbReport.AppendLine("Covariates: " + string.Join(", ", covariatelabels));
            w.strRecordFile = Path.GetTempFileName();
            w.fsRecords = new FileStream(w.strRecordFile, FileMode.Create, FileAccess.ReadWrite);
            return w;
        }

        private bool EstimatesNone
        {
            get { return CBCBuildExtensions.EstimatesNone(eNone, eOptions); }
        }

        /// <summary>
        /// Codes and stores the respondent with its weight. False, with the reason in strError,
        /// when no task of the respondent can be used.
        /// </summary>
        public bool AddRespondent(CBCRespondent resp, double dWeight, ref string strError)
        {
            if (bEnded)
                throw new InvalidOperationException("The build has already ended.");

            BuildRespondent br = resp.ToBuildResp(attinfo, setExcludedTasks, eResponse, eNone, eCoding, eOptions, dTaskWeight);
            List<BuildRespondent.Task> lstTasks = br.Tasks.ToList();

            if (lstTasks.Count == 0)
            {
                strError = String.Format("Respondent {0} has no tasks that can be used.", resp.ID);
                return false;
            }
            if (dWeight <= 0)
            {
                strError = String.Format("Respondent {0} has a weight of zero.", resp.ID);
                return false;
            }

            br.Weight = dWeight;
            br.Demographics = bDemographics ? resp.Demographics : null;
            if (br.Demographics != null)
                iNumDemographics = Math.Max(iNumDemographics, br.Demographics.Length);

            ACBCBuildFileWriter.StoreRecord(fsRecords, lstRecordOffsets, lstIDs, resp.ID ?? "", br.Serialize());
            iNumTasks += lstTasks.Count;
            return true;
        }

        /// <summary>
        /// Writes the build file. bCheckDesign also reports a deficient pooled design. With no
        /// respondent the result is NO_VALID_DATA and no file is written.
        /// </summary>
        public BuildResult EndBuild(bool bCheckDesign, ref int iNumRespondents, ref int iNumTasks, ref string strMessages)
        {
            if (!bEnded)
            {
                bEnded = true;
                if (lstIDs.Count > 0)
                {
                    WriteFile();
                    strbReport.AppendLine(String.Format("Respondents included: {0}", lstIDs.Count));
                    strbReport.AppendLine(String.Format("Tasks included: {0}", this.iNumTasks));
                    strbReport.AppendLine(String.Format("Parameters: {0}", iNumColumns));
                    if (bCheckDesign && IsDesignDeficient())
                        strbReport.AppendLine("**Warning: The design is deficient and will not converge.  Please check the model before continuing.");
                }
                CloseRecords();
            }

            iNumRespondents = lstIDs.Count;
            iNumTasks = this.iNumTasks;
            if (lstIDs.Count == 0)
            {
                strMessages = "No valid respondent data were found.";
                return BuildResult.NO_VALID_DATA;
            }
            strMessages = "";
            return BuildResult.Success;
        }

        public string GetReport()
        {
            return strbReport.ToString();
        }

        public void Dispose()
        {
            if (!bEnded)
            {
                int iResps = 0, iTasks = 0;
                string strMessages = "";
                EndBuild(false, ref iResps, ref iTasks, ref strMessages);
            }
            CloseRecords();
        }

        private void CloseRecords()
        {
            ACBCBuildFileWriter.DeleteRecords(ref fsRecords, strRecordFile);
        }

        /// <summary>
        /// The determinant of the pooled, task-centred X'X; near zero means some parameter cannot
        /// be estimated.
        /// </summary>
        private bool IsDesignDeficient()
        {
            double[][] xtx = CollectionExtensions.AllocateMatrix<double>(iNumColumns);
            fsRecords.Position = 0;
            using (BinaryReader br = new BinaryReader(fsRecords, Encoding.UTF8, true))
            {
                for (int r = 0; r < lstIDs.Count; r++)
                {
                    br.ReadInt32();
                    BuildRespondent resp = new BuildRespondent();
                    resp.Deserialize(br);
                    foreach (BuildRespondent.Task t in resp.Tasks)
                    {
                        int iRows = t.X.Length;
                        for (int k = 0; k < iNumColumns; k++)
                        {
                            double dMeanK = t.X.Average(row => row[k]);
                            for (int m = 0; m < iNumColumns; m++)
                            {
                                double dMeanM = t.X.Average(row => row[m]);
                                for (int i = 0; i < iRows; i++)
                                    xtx[k][m] += (t.X[i][k] - dMeanK) * (t.X[i][m] - dMeanM);
                            }
                        }
                    }
                }
            }
            return MatrixMath.Determinant(xtx) < 1e-10;
        }

        private void WriteFile()
        {
            ACBCBuildFileWriter.WriteBuildFile(strFile, "CBC_BILD", FileVersion, GetProjectSection(), abEngineInfo, lstRecordOffsets, lstIDs, fsRecords);
        }

        private byte[] GetProjectSection()
        {
            return ACBCBuildFileWriter.GetProjectSection(attinfo,
                (bw, a) => bw.Write((ushort)attinfo.GetAttributeCodingMethod(a)),
                bw =>
                {
                    bw.Write((ushort)(EstimatesNone ? eNone : ChoiceTaskNoneOption.DO_NOT_INCLUDE));
                    bw.Write((ushort)eResponse);
                    bw.Write((ushort)eCoding);
                    bw.Write(iNumColumns);
                    bw.Write(iNumDemographics);
                });
        }
    }
}
