/*
 * Checks the conjoint analysis library end to end. A respondent is coded into BuildRespondent
 * tasks, written to a build file, read back and compared with its in-memory coding. A hand-written
 * old-format build file is read through the same reader, and choice files are exported and parsed
 * line by line. Aggregate logit and monotone regression are run on answers simulated from known
 * rules. Shared helpers give a Quality/Price table and a respondent whose choices follow a fixed
 * rule, so several tests start from the same inputs. Writers are disposed before any reader opens
 * their file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Data.Conjoint;
using Xunit;

namespace ZaldeVia.Tests
{
    public class AnalysisTests
    {
        /// <summary>
        /// Stub for both estimators' progress interfaces. CheckForCancel returns false, so this
        /// stub never asks an estimate to stop; the other calls do nothing.
        /// </summary>
        private class Progress : ILogitProgress, IMonotoneRegressionProgress
        {
            public void ShowProgress() { }
            public void AddMessage(string strText, double dProgress) { }
            public bool CheckForCancel() { return false; }
            public void HideProgress() { }
        }

        /// <summary>
        /// Fixed values, including the random seed, so both monotone regression tests give the
        /// estimator identical settings on every run.
        /// </summary>
        private class MonoRegSettings : IMonotoneRegressionSettings
        {
            public bool ReportRespondentInfo { get { return false; } }
            public double InferiorExtrapPct { get { return 2.0; } }
            public double UnavailableUtility { get { return -30; } }
            public bool UseQuadraticFit { get { return false; } }
            public int ReplicationCount { get { return 3; } }
            public int MaxIterations { get { return 200; } }
            public int MaxSteps { get { return 50; } }
            public double GradientScaleFactor { get { return 10; } }
            public int RandomSeed { get { return 1; } }
        }

        /// <summary>
        /// Effects-coded tasks held in memory for Logit.
        /// </summary>
        private class MemoryProvider : ILogitDataProvider
        {
            public IAttributeInfo AttributeInfo { get; set; }
            public List<BuildRespondent> Respondents { get; set; }
            /// <summary>
            /// A new array of AttributeCount entries, each holding the enum's zero value, built
            /// afresh on each read.
            /// </summary>
            public IEnumerable<OmittedLevelOption> OmittedLevels { get { return new OmittedLevelOption[AttributeInfo.AttributeCount]; } }
            /// <summary>
            /// Must agree with the width of the X rows handed in. For the logit test's two
            /// three-level attributes those rows are four values wide.
            /// </summary>
            public int NumVariables { get { return AttributeInfo.GetCodedParameterCount(VariableCodingMethod.Effects, false, false); } }
            public bool IncludeScreenerParameter { get { return false; } }
            public int SummedAttribute { get { return -1; } }
            public int NumRespondents { get { return Respondents.Count; } }
            public BuildRespondent GetRespondent(int idx) { return Respondents[idx]; }
            public LogitReportDetail ReportDetail { get { return LogitReportDetail.Standard; } }
            public double StepValue { get { return 1.0; } }
            public int MaxIterations { get { return 100; } }
            public double ConvergenceLimit { get { return 0.00001; } }
            public IEnumerable<Constraint> Constraints { get { return null; } }
        }

        /// <summary>
        /// Quality (Linear 1..3) and Price (Linear 100..300, the summed attribute), one
        /// interaction between them.
        /// </summary>
        private static AttributeTable QualityPriceTable()
        {
            // Attribute 0 is Quality and attribute 1 is Price. The level values, not the level
            // positions, are what linear coding and the concept matrices use.
            var table = new AttributeTable();
            table.AddAttribute("Quality", AttributeCodingMethod.Linear, AttributeRankOrder.Ascending);
            table.AddAttributeLevel(0, "Low", 1);
            table.AddAttributeLevel(0, "Mid", 2);
            table.AddAttributeLevel(0, "High", 3);
            // Price's descending rank order and its level labels and values are checked again
            // after the build file round trip.
            table.AddAttribute("Price", AttributeCodingMethod.Linear, AttributeRankOrder.Descending);
            table.AddAttributeLevel(1, "$100", 100);
            table.AddAttributeLevel(1, "$200", 200);
            table.AddAttributeLevel(1, "$300", 300);
            return table;
        }

        /// <summary>
        /// Three-concept tasks on quality level and price value; the chosen concept has the
        /// highest quality minus price/100.
        /// </summary>
        private static Respondent QualityPriceRespondent(string id, Random rnd)
        {
            // Six flags, one for each of the 3 + 3 levels in the Quality/Price table.
            var resp = new Respondent { ID = id, Weight = 1.0, IncludedLevels = Enumerable.Repeat(true, 6).ToArray() };
            for (int t = 0; t < 12; t++)
            {
                var concepts = new double[3, 2];
                var scores = new double[3];
                for (int c = 0; c < 3; c++)
                {
                    // Random.Next(1, 4) returns 1, 2 or 3, so quality is a level value and price
                    // is 100, 200 or 300.
                    concepts[c, 0] = rnd.Next(1, 4);
                    concepts[c, 1] = 100 * rnd.Next(1, 4);
                    // The 0.01 * c term breaks ties toward the later concept without outranking a
                    // real difference, which is at least 1. Example: (2, 100) scores 1.00 and (3,
                    // 200) scores 1.01, so concept 1 is chosen.
                    scores[c] = concepts[c, 0] - concepts[c, 1] / 100 + 0.01 * c;
                }
                var responses = new double[3];
                // Array.IndexOf finds the first maximum; the tie-break makes the scores distinct,
                // so exactly one concept gets 1.
                responses[Array.IndexOf(scores, scores.Max())] = 1;
                resp.AddTask(new Task { Type = TaskType.Standard, Concepts = concepts, Responses = responses });
            }
            return resp;
        }

        [Fact]
        public void BuildFileWrittenAndReadBackTheSame()
        {
            string file = Path.GetTempFileName();
            var table = QualityPriceTable();
            // Only this test adds an interaction, so the reader must return exactly the pair {0,
            // 1}.
            table.AddInteraction(0, 1);
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.WorstLevelsOmitted };
            var resp = QualityPriceRespondent("1001", new Random(7));

            // The engine settings bytes are opaque to the test; they only need to come back byte
            // for byte from reader.EngineSettings. Disposing the writer closes the file before the
            // reader opens it.
            using (var writer = ACBCBuildFileWriter.Create(file, table, omissions, 1, null, 1.0, false, EstimationMethod.HB, new byte[] { 9, 8, 7 }))
            {
                string msg = "";
                Assert.True(writer.AddRespondent(resp, ref msg));
                int n = 0, tasks = 0, vars = 0;
                // The counts returned through n, tasks and vars are not checked; only the Success
                // result is.
                Assert.Equal(ACBCBuildFileWriter.BuildResult.Success, writer.EndBuild(false, ref n, ref tasks, ref vars, ref msg));
            }

            string warnings = "";
            // Coded in memory with the same arguments the writer received, so any mismatch in the
            // tasks' X or Y points to the file format rather than to the coding.
            BuildRespondent expected = resp.ToBuildResp(table, omissions, VariableCodingMethod.Effects, 1, null, 1.0, false, EstimationMethod.HB, ref warnings);

            using (var reader = ACBCBuildFileReader.Open(file))
            {
                BRASATEC.Data.Conjoint.Attribute[] atts = null;
                List<OmittedLevelOption> readOmissions = null;
                List<int[]> interactions = null;
                // Starting values opposite to the expected ones (true for screener, -1 for summed)
                // show that ReadProjectData overwrote them.
                bool screener = true;
                int summed = -1;
                reader.ReadProjectData(ref atts, ref readOmissions, ref interactions, ref screener, ref summed);

                Assert.Equal(new[] { "Quality", "Price" }, atts.Select(a => a.Label));
                Assert.All(atts, a => Assert.Equal(AttributeCodingMethod.Linear, a.CodingMethod));
                Assert.Equal(AttributeRankOrder.Ascending, atts[0].RankOrder);
                Assert.Equal(AttributeRankOrder.Descending, atts[1].RankOrder);
                Assert.Equal(new[] { "$100", "$200", "$300" }, atts[1].Levels.Select(l => l.Label));
                Assert.Equal(new[] { 100.0, 200.0, 300.0 }, atts[1].Levels.Select(l => l.Value));
                // The two lists are compared as ints so that their element types do not matter.
                Assert.Equal(omissions.Select(o => (int)o), readOmissions.Select(o => (int)o));
                Assert.Equal(new[] { 0, 1 }, interactions.Single());
                Assert.False(screener);
                Assert.Equal(1, summed);
                Assert.Equal(new byte[] { 9, 8, 7 }, reader.EngineSettings);

                Assert.Equal(1, reader.NumRespondents);
                BuildRespondent actual = null;
                reader.GetRespondent(0, ref actual);
                Assert.Equal("1001", actual.ID);
                Assert.Equal(expected.IncludedLevels, actual.IncludedLevels);
                Assert.Equal(expected.Tasks.Length, actual.Tasks.Length);
                // X and Y are compared task by task; both must match for the round trip to count
                // as lossless.
                for (int t = 0; t < expected.Tasks.Length; t++)
                {
                    Assert.Equal(expected.Tasks[t].Y, actual.Tasks[t].Y);
                    Assert.Equal(expected.Tasks[t].X, actual.Tasks[t].X);
                }
            }
            File.Delete(file);
        }

        /// <summary>
        /// An old-format (0x00010000) build file of one two-level attribute and the respondents
        /// 11 and 22, each with a level constraint (levels 1 over 2) and one two-concept task.
        /// </summary>
        private static string WriteOldFormatBuildFile()
        {
            string file = Path.GetTempFileName();
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // The header is 8 magic bytes, then four uints and 8 zero bytes. The first uint
                // after the magic is the format version.
                w.Write(System.Text.Encoding.ASCII.GetBytes("ACBCBILD"));
                w.Write(0x00010000u);
                // 32 is the header's own length (8 + 4 + 4 + 4 + 4 + 8), which is the offset where
                // PROJDATA begins.
                w.Write(32u);
                // Placeholder at offset 16; it is overwritten with RESPDATA's offset once that
                // section's position is known.
                w.Write(0u);
                w.Write(0u);
                w.Write(new byte[8]);
                w.Write(System.Text.Encoding.ASCII.GetBytes("PROJDATA"));
                w.Write(0u);
                w.Write((short)1);
                // Strings here are an int length followed by ASCII bytes. The attribute label is
                // the single byte 'A'.
                w.Write(1); w.Write((byte)'A');
                w.Write((ushort)2); w.Write((ushort)6); w.Write((ushort)0);
                w.Write((short)2);
                // The two levels x and y, with values 1.0 and 2.0.
                w.Write(1); w.Write((byte)'x'); w.Write(1.0);
                w.Write(1); w.Write((byte)'y'); w.Write(2.0);
                w.Write((short)0);
                w.Write((short)0); w.Write((short)0);
                w.Write((byte)0);
                w.Write(-1);
                // Saved so the header field at offset 16 can be patched to point here after the
                // respondent data is written.
                long lRespData = w.BaseStream.Position;
                w.Write(System.Text.Encoding.ASCII.GetBytes("RESPDATA"));
                w.Write(0);
                // Respondent count, which the test expects back from NumRespondents.
                w.Write(2);
                foreach (int id in new[] { 11, 22 })
                {
                    w.Write(id);
                    // The weight is id / 11.0, so respondent 11 gets 1.0 and respondent 22 gets
                    // 2.0; the test checks 2.0 for the second respondent.
                    w.Write(id / 11.0);
                    w.Write(true); w.Write(true);
                    w.Write((short)1);
                    // The test expects this constraint to read back with Level1 1 and Level2 2.
                    w.Write((short)0); w.Write((short)0); w.Write((short)1); w.Write((short)2);
                    w.Write(1);
                    // One task with two concepts follows. The test expects its Y to read back as
                    // {1, 0}.
                    w.Write((short)2); w.Write(2); w.Write(1);
                    w.Write(1.0); w.Write(1);
                    w.Write(-1.0); w.Write(0);
                    w.Write(0); w.Write(0);
                }
                // Offset 16 is 8 magic bytes plus two uints. Overwriting it after the data is
                // written is what lets the reader find RESPDATA. The cast to uint holds because
                // this file is small.
                w.Seek(16, SeekOrigin.Begin);
                w.Write((uint)lRespData);
            }
            return file;
        }

        [Fact]
        public void OldFormatBuildFileGivesEachRespondentsIdBeforeItsData()
        {
            string file = WriteOldFormatBuildFile();
            using (var reader = ACBCBuildFileReader.Open(file))
            {
                BRASATEC.Data.Conjoint.Attribute[] atts = null;
                List<OmittedLevelOption> omissions = null;
                List<int[]> interactions = null;
                bool screener = false;
                int summed = 0;
                reader.ReadProjectData(ref atts, ref omissions, ref interactions, ref screener, ref summed);

                Assert.Equal(2, reader.NumRespondents);
                // Both IDs are read before any respondent's data is loaded.
                Assert.Equal("11", reader.GetRespondentID(0));
                Assert.Equal("22", reader.GetRespondentID(1));
                BuildRespondent resp = null;
                // Respondent 1 is read without first reading respondent 0, so the reader must
                // locate the second record on its own.
                reader.GetRespondent(1, ref resp);
                Assert.Equal("22", resp.ID);
                Assert.Equal(2.0, resp.Weight);
                Assert.Equal(1, resp.Constraints.Single().Level1);
                Assert.Equal(2, resp.Constraints.Single().Level2);
                Assert.Equal(new[] { 1.0, 0.0 }, resp.Tasks.Single().Y);
            }
            File.Delete(file);
        }

        /// <summary>
        /// A BYO pick of Quality "Mid" at $250: the BYO task offers the three quality levels,
        /// coded by their values 1, 2 and 3 as in the choice tasks.
        /// </summary>
        [Fact]
        public void BuildCodesByoLevelsOfLinearAttributeByTheirValues()
        {
            var resp = new Respondent { ID = "1", Weight = 1.0, IncludedLevels = Enumerable.Repeat(true, 6).ToArray(),
                IncrementalLevelValues = new[] { new[] { -50.0, 0, 50 }, null } };
            // A single BYO concept: Quality 2 (Mid) at price 250, which is not one of Price's
            // level values.
            resp.AddTask(new Task { Type = TaskType.BYO, Concepts = new double[,] { { 2, 250 } } });
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            string warnings = "";

            BuildRespondent build = resp.ToBuildResp(QualityPriceTable(), omissions, VariableCodingMethod.Effects, 1, null, 1.0, false, EstimationMethod.HB, ref warnings);

            // The BYO task has one concept per Quality level. Its first column holds the level
            // values 1, 2 and 3, the same as linear coding in choice tasks, not level indices or
            // effects codes.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, build.Tasks.Single().X.Select(x => x[0]));
            // Mid, the second of the three offered concepts, is marked as chosen.
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, build.Tasks.Single().Y);
        }

        /// <summary>
        /// Screener answers coded without the screener parameter: their concepts are as wide as
        /// the standard task's, and the threshold concept codes as all zeros.
        /// </summary>
        [Fact]
        public void BuildCodesScreenerTasksAtTheDesignWidthWithoutScreenerParameter()
        {
            var resp = new Respondent { ID = "1", Weight = 1.0, IncludedLevels = Enumerable.Repeat(true, 6).ToArray() };
            // One screener answer with two concepts, placed next to a standard task on the same
            // concepts so the two codings can be compared.
            resp.AddTask(new Task { Type = TaskType.Screener, Concepts = new double[,] { { 1, 100 }, { 3, 300 } }, Responses = new double[] { 1, 0 } });
            resp.AddTask(new Task { Type = TaskType.Standard, Concepts = new double[,] { { 1, 100 }, { 3, 300 } }, Responses = new double[] { 0, 1 } });
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            string warnings = "";

            BuildRespondent build = resp.ToBuildResp(QualityPriceTable(), omissions, VariableCodingMethod.Effects, 1, null, 1.0, false, EstimationMethod.HB, ref warnings);

            // The width of one standard-task concept is the reference that every screener concept
            // must match.
            int iWidth = build.Tasks.Single(t => t.Type == TaskType.Standard).X[0].Length;
            var screeners = build.Tasks.Where(t => t.Type == TaskType.Screener).ToList();
            // The single two-concept screener answer is expected to produce two screener tasks.
            Assert.Equal(2, screeners.Count);
            Assert.All(screeners.SelectMany(t => t.X), x => Assert.Equal(iWidth, x.Length));
            // The second concept of each screener task, the threshold, must be all zeros.
            Assert.All(screeners, t => Assert.All(t.X[1], v => Assert.Equal(0.0, v)));
        }

        /// <summary>
        /// A respondent without a BYO task: the choice file header counts the 12 task blocks
        /// written, each ending in its answer line ("... 99").
        /// </summary>
        [Fact]
        public void ChoiceFileHeaderCountsTheTasksWritten()
        {
            string file = Path.GetTempFileName();
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            // The export is disposed, closing the file, before the file is read back.
            using (var export = ChoiceFileExport.Create(file, QualityPriceTable(), omissions, 1, 1.0, new int[0], 1.0, false))
            {
                string msg = "";
                Assert.True(export.AddRespondent(QualityPriceRespondent("1", new Random(7)), ref msg), msg);
            }

            string[] lines = File.ReadAllLines(file);
            // The fourth space-separated field of the first line is the task count: 12, from
            // QualityPriceRespondent's loop.
            Assert.Equal("12", lines[0].Split(' ')[3]);
            // Each task block's answer line ends in " 99", so counting those lines counts the
            // blocks written.
            Assert.Equal(12, lines.Count(l => l.EndsWith(" 99")));
            File.Delete(file);
        }

        /// <summary>
        /// A screener task first met in the second respondent: both respondents' headers give the
        /// same parameter count, and every concept row has that many columns.
        /// </summary>
        [Fact]
        public void ChoiceFileKeepsOneColumnCountWhenAScreenerComesLater()
        {
            string file = Path.GetTempFileName();
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            // A different seed gives this respondent different tasks from respondent 1.
            var second = QualityPriceRespondent("2", new Random(8));
            // The screener comes after the twelve standard tasks, so the first respondent's header
            // is written before any screener has been seen.
            second.AddTask(new Task { Type = TaskType.Screener, Concepts = new double[,] { { 1, 100 }, { 3, 300 } }, Responses = new double[] { 1, 0 } });
            using (var export = ChoiceFileExport.Create(file, QualityPriceTable(), omissions, 1, 1.0, new int[0], 1.0, false))
            {
                string msg = "";
                Assert.True(export.AddRespondent(QualityPriceRespondent("1", new Random(7)), ref msg), msg);
                Assert.True(export.AddRespondent(second, ref msg), msg);
            }

            string[] lines = File.ReadAllLines(file);
            // Header lines are found by the respondent ID followed by " 0 ". Only IDs 1 and 2
            // exist here.
            string[] headers = lines.Where(l => l.StartsWith("1 0 ") || l.StartsWith("2 0 ")).ToArray();
            Assert.Equal(2, headers.Length);
            // The third field of each header is the parameter count, which must be the same for
            // both respondents.
            Assert.Equal(headers[0].Split(' ')[2], headers[1].Split(' ')[2]);
            int iParams = int.Parse(headers[0].Split(' ')[2]);
            // Concept rows start with a space; after trimming, each row must have exactly iParams
            // fields.
            Assert.All(lines.Where(l => l.StartsWith(" ")), l => Assert.Equal(iParams, l.Trim().Split(' ').Length));
            File.Delete(file);
        }

        [Fact]
        public void AggregateLogitRecoversSimulatedUtilities()
        {
            // Each attribute's true utilities sum to zero (0.8 - 0.2 - 0.6 = 0 and -0.5 + 0.1 +
            // 0.4 = 0), matching effects coding.
            double[][] trueUtils = { new[] { 0.8, -0.2, -0.6 }, new[] { -0.5, 0.1, 0.4 } };
            var table = new AttributeTable();
            for (int a = 0; a < 2; a++)
            {
                table.AddAttribute("Att" + (a + 1), AttributeCodingMethod.EffectsCode, AttributeRankOrder.None);
                for (int l = 0; l < 3; l++)
                    table.AddAttributeLevel(a, "L" + (l + 1), l + 1);
            }

            var rnd = new Random(12345);
            var resps = new List<BuildRespondent>();
            // 300 respondents with 8 tasks of 3 concepts each give 7200 simulated concepts to
            // estimate from.
            for (int r = 0; r < 300; r++)
            {
                var tasks = new List<BuildRespondent.Task>();
                for (int t = 0; t < 8; t++)
                {
                    var x = new double[3][];
                    var u = new double[3];
                    for (int c = 0; c < 3; c++)
                    {
                        x[c] = new double[4];
                        for (int a = 0; a < 2; a++)
                        {
                            int level = rnd.Next(3);
                            u[c] += trueUtils[a][level];
                            for (int k = 0; k < 2; k++)
                                x[c][2 * a + k] = level == 2 ? -1 : (level == k ? 1 : 0);
                        }
                        // Subtracting log(-log(U)) adds standard Gumbel noise, so picking the
                        // largest u simulates multinomial logit choices from the true utilities.
                        u[c] -= Math.Log(-Math.Log(rnd.NextDouble()));
                    }
                    var y = new double[3];
                    y[Array.IndexOf(u, u.Max())] = 1;
                    tasks.Add(new BuildRespondent.Task { Type = TaskType.Standard, X = x, Y = y });
                }
                resps.Add(new BuildRespondent { ID = (r + 1).ToString(), Weight = 1.0, Tasks = tasks.ToArray() });
            }

            double[] utils = null, errors = null;
            Dictionary<string, double> stats = null;
            string warnings = null;
            var provider = new MemoryProvider { AttributeInfo = table, Respondents = resps };
            // Results come back through the ref arguments: utils, errors (one standard error
            // each), stats and warnings.
            LogitResult result = Logit.Estimate(provider, new Progress(), new ReportGridData(), ref utils, ref errors, ref stats, ref warnings);

            Assert.Equal(LogitResult.Success, result);
            double[] expected = trueUtils.SelectMany(a => a).ToArray();
            // Six utilities, one per level, although each X row has only four coded columns.
            Assert.Equal(expected.Length, utils.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.InRange(utils[i], expected[i] - 2.5 * errors[i], expected[i] + 2.5 * errors[i]);
        }

        [Fact]
        public void MonotoneRegressionRanksLevelsAsAnswersImply()
        {
            string file = Path.GetTempFileName();
            var table = QualityPriceTable();
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            var rnd = new Random(3);
            // Monotone regression build with no engine settings bytes.
            using (var writer = ACBCBuildFileWriter.Create(file, table, omissions, 1, null, 1.0, false, EstimationMethod.MonotoneRegression, null))
            {
                string msg = "";
                for (int r = 0; r < 3; r++)
                    Assert.True(writer.AddRespondent(QualityPriceRespondent((r + 1).ToString(), rnd), ref msg));
                int n = 0, tasks = 0, vars = 0;
                // The build result is not asserted here; a failed build would show up in the
                // estimate below.
                writer.EndBuild(false, ref n, ref tasks, ref vars, ref msg);
            }

            IMonotoneRegressionUtilities utilities = null;
            string results = "";
            Assert.Equal(BRASATEC.Analysis.HB.EstimationResult.Success,
                MonotoneRegression.Estimate(file, new MonoRegSettings(), new Progress(), ref utilities, ref results));

            Assert.Equal(3, utilities.RespondentCount);
            for (int r = 0; r < 3; r++)
            {
                string id = null;
                double fit = 0;
                double[] u = null;
                utilities.GetUtilities(r, ref id, ref fit, ref u);
                // Quality is one linear term, then one utility per price level.
                Assert.True(u[0] > 0, results);
                // QualityPriceRespondent prefers lower prices, so the utility for $100 must be
                // highest and the one for $300 lowest.
                Assert.True(u[1] > u[2] && u[2] > u[3], string.Join(", ", u));
            }
        }

        /// <summary>
        /// Quality's utility is its slope per level unit (values 1..3, a range of 2 units), and
        /// the utilities are scaled so that the two attributes' ranges average 2.
        /// </summary>
        [Fact]
        public void MonotoneRegressionScalesLinearRangeByItsLevelValues()
        {
            string file = Path.GetTempFileName();
            var table = QualityPriceTable();
            var omissions = new[] { OmittedLevelOption.NoLevelsOmitted, OmittedLevelOption.NoLevelsOmitted };
            using (var writer = ACBCBuildFileWriter.Create(file, table, omissions, 1, null, 1.0, false, EstimationMethod.MonotoneRegression, null))
            {
                string msg = "";
                Assert.True(writer.AddRespondent(QualityPriceRespondent("1", new Random(3)), ref msg));
                int n = 0, tasks = 0, vars = 0;
                writer.EndBuild(false, ref n, ref tasks, ref vars, ref msg);
            }

            IMonotoneRegressionUtilities utilities = null;
            string results = "", id = null;
            double fit = 0;
            double[] u = null;
            // The estimate's result is not asserted; the test checks only the scale of the
            // utilities it returns.
            MonotoneRegression.Estimate(file, new MonoRegSettings(), new Progress(), ref utilities, ref results);
            utilities.GetUtilities(0, ref id, ref fit, ref u);

            // Quality's range is its slope times the 2 units from 1 to 3, and Price's range is its
            // largest minus its smallest level utility. The sum must be 4, twice the target
            // average of 2, to six decimal places.
            Assert.Equal(4.0, Math.Abs(u[0]) * (3 - 1) + u.Skip(1).Take(3).Max() - u.Skip(1).Take(3).Min(), 6);
        }
    }
}
