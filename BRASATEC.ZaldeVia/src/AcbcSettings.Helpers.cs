/*
 * Backs an ACBC exercise settings control with grid setup, combo-index/enum conversions,
 * conditional-display list upkeep, and design-testing math. For design testing, GetRespondent
 * turns one data row into a Respondent with BYO, screener, choice-tournament and rejected-concept
 * tasks. EstimateLogit writes those respondents to a temporary build file and returns the logit
 * standard errors. Separately, GetAcbcOrthogonalCoding codes integer level tasks through CodeTask,
 * GetSingleCodingMatrix and Cholesky, and ComputeEfficiency turns that coded matrix into a clamped
 * D-efficiency via ComputeXpX. The UI helpers share the fields m_oCurAttListComboItem,
 * m_lLevelPricesAttIdx and m_oListsInComboOrder, and ChangeAttributeList and ChangeLevelPrices
 * must save grid state before those fields move.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using BRASATEC.Forms;
using System.Windows.Forms;
using System.Data;
using BRASATEC.Forms.Controls;
using System.Drawing;
using System.Linq;
using BRASATEC.Application;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Data.Conjoint;
using System.Web.Script.Serialization;

namespace BRASATEC.ZaldeVia
{
	public partial class AcbcSettings : UserControl, IQuickPrint
	{
        #region InitializePricingTab()

        /// <summary>
        /// Builds the pricing tab's controls; the currency combo items are added in the order that
        /// CurrencySymbolPositionToComboIdx and ComboIdxToCurrencySymbolPosition assume (0 =
        /// before, 1 = after).
        /// </summary>
        private void InitializePricingTab()
        {
            // Initialize the list of currency symbol positions for pricing.

            cboCurrencySymbolPosition.Items.Add("Before Price");
            cboCurrencySymbolPosition.Items.Add("After Price");

            #region Configure Level Prices DataGridView

            #region Level Prices DataGridView General Properties
            
            dgvLevelPrices.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            dgvLevelPrices.AllowUserToAddRows = false;
            dgvLevelPrices.AllowUserToDeleteRows = false;
            // WinForms rejects ColumnHeaderSelect when any column has automatic sorting, so every
            // column added below is created NotSortable.
            dgvLevelPrices.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
            #endregion


            #region Level Prices DataGridView Attribute-Specific Properties

            // Column 0 holds the read-only level label, shaded like a button face; column 1 holds
            // the editable component price.
            DataGridViewTextBoxColumn oColumn = new DataGridViewTextBoxColumn
                {
                    CellTemplate = new DataGridViewTextBoxCell(),
                    HeaderText = "Level",
                    ReadOnly = true,
                    DefaultCellStyle = { BackColor = SystemColors.ButtonFace },
                    Width = 400,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
            dgvLevelPrices.Columns.Add(oColumn);

             oColumn = new DataGridViewTextBoxColumn
            {
                CellTemplate = new DataGridViewTextBoxCell(),
                HeaderText = "Component Prices",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            dgvLevelPrices.Columns.Add(oColumn);

            #endregion

            // The grid starts with no rows; it stays empty until prices are loaded for an
            // attribute.
            dgvLevelPrices.RowCount = 0;

            #endregion

            // Stays disabled while the grid is empty; EnableSummedPricing re-enables it only when
            // summed pricing is on and the grid has rows.
            cmdEditLevelPricesText.Enabled = false;
        }

        #endregion

        #region HasScreenerData()

        /// <summary>
        /// Returns true as soon as any screener task/concept key exists as a column and holds a
        /// value, checking tasks and concepts in order; missing columns are skipped, and zero
        /// screeners or zero concepts per task give false.
        /// </summary>
        private static bool HasScreenerData(DataRow oRespRec, CAcbcExercise oExercise)
        {
            CAcbcRespRecHelper oHelper = new CAcbcRespRecHelper() { ExerciseName = oExercise.Name };
            int numScreenerTasks = oExercise.DesignParams.NumScreeners;
            int numConcsPerScreenerTask = oExercise.DesignParams.NumConceptsPerScreeningTask;
            for (int s = 0; s < numScreenerTasks; s++)
            {
                for (int c = 0; c < numConcsPerScreenerTask; c++)
                {
                    string dkey = oHelper.GetScreenerKey(s, c);
                    if (oRespRec.Table.Columns.Contains(dkey) && DataRowExtensions.NotEmpty(oRespRec, dkey))
                    {
                        return true;
                    }
                }
            }
            // There is no data in this row from any of the screeners for this exercise
            // (someone may have been misdirected into doing this exercise?)
            return false;
        }
        #endregion

        #region ComputeEfficiency()

        /// <summary>
        /// Uses every row and column of the matrix; the overload below allows a leading sub-block
        /// instead.
        /// </summary>
        private static double ComputeEfficiency(double[,] matrix)
        {
            return ComputeEfficiency(matrix, matrix.GetLength(0), matrix.GetLength(1));
        }

        /// <summary>
        /// A determinant of zero or less (singular or numerically degenerate X'X) returns 0 before
        /// the root is taken, which would otherwise divide by zero or produce NaN.
        /// </summary>
        private static double ComputeEfficiency(double[,] matrix, int rows, int variables)
        {
            double dDeterminant = BRASATEC.Analysis.MatrixMath.Determinant(ComputeXpX(matrix, rows, variables));
            if (dDeterminant <= 0d)
                return 0d;

            return ComputeEfficiency(dDeterminant, rows, variables);
        }

        /// <summary>
        /// Equals det^(1/p) / N. For example rows = 4, variables = 2: det 4 gives 2/4 = 0.5, det 16
        /// gives 4/4 = 1, and det 64 gives 8/4 = 2, which the clamp cuts to 1.
        /// </summary>
        private static double ComputeEfficiency(double determinant, int rows, int variables)
        {
            // D-efficiency, clamped to the range [0, 1].
            return Math.Max(Math.Min(1d / (rows * Math.Pow(1d / determinant, 1d / variables)), 1d), 0d);
        }

        #endregion

        #region ComputeXpX()

        /// <summary>
        /// Forms X'X from the first rows rows and first variables columns of matrix. Only the upper
        /// triangle (j &gt;= i) is summed, and each off-diagonal value is mirrored. For example,
        /// columns [1,1] and [1,-1] give diagonal 2 and off-diagonal 0.
        /// </summary>
        private static double[,] ComputeXpX(double[,] matrix, int rows, int variables)
        {
            double[,] dXpX = new double[variables, variables];

            for (int i = 0; i < variables; i++)
            {
                // The inner sum runs once per unordered pair, roughly halving the work compared
                // with filling both triangles.
                for (int j = i; j < variables; j++)
                {
                    for (int r = 0; r < rows; r++)
                        dXpX[i, j] += matrix[r, i] * matrix[r, j];

                    if (i != j)
                        dXpX[j, i] = dXpX[i, j];
                }
            }

            return dXpX;
        }

        #endregion

        #region GetAcbcOrthogonalCoding()

        /// <summary>
        /// Each task holds one 1-based level per attribute, with 0 meaning the attribute is absent.
        /// An attribute with L levels contributes L-1 columns, after a leading intercept column.
        /// For example, level counts {3,2} give 2+1 = 3 parameters and 4 columns.
        /// </summary>
        private static double[,] GetAcbcOrthogonalCoding(IList<int[]> oTasks, int[] oAttLvlCnts)
        {
            int numParams = oAttLvlCnts.Sum(t => t - 1);
            int numTasks = oTasks.Count;
            int numColumns = numParams + 1;

            double[,] dCoding = new double[numTasks, numColumns];
            // One scratch row is reused for every task and copied out, so CodeTask must overwrite
            // all of its positions each time.
            double[] dCodedTask = new double[numColumns];
            // Shared across all tasks and keyed by level count, so attributes with the same number
            // of levels reuse one coding matrix.
            Dictionary<int, double[,]> oCachedCodingMatrices = new Dictionary<int, double[,]>();

            for (int i = 0; i < numTasks; i++)
            {
                CodeTask(oTasks[i], dCodedTask, oAttLvlCnts, oCachedCodingMatrices);

                // First column is the intercept.
                dCoding[i, 0] = 1d;
                for (int j = 0; j < numColumns - 1; j++)
                    dCoding[i, j + 1] = dCodedTask[j];
            }

            return dCoding;
        }

        #endregion

        #region CodeTask()

        /// <summary>
        /// Writes the coded row for one task into codedDesign, advancing lPos by L-1 for each
        /// attribute whether it is shown or not. A shown level v reads row v-1 of the attribute's
        /// coding matrix. The task must have an entry for every attribute, with levels from 1 to
        /// that attribute's count.
        /// </summary>
        private static void CodeTask(int[] oTask, double[] codedDesign, int[] oAttLvlCnts,
                                     Dictionary<int, double[,]> oCachedCodingMatrices)
        {
            int lPos = 0;

            for (int numAtts = oAttLvlCnts.Length, att = 0; att < numAtts; att++)
            {
                if (oTask[att] == 0)
                {
                    // Attribute not shown: all of its coded columns are zero.
                    for (int i = 0; i < oAttLvlCnts[att] - 1; i++, lPos++)
                        codedDesign[lPos] = 0d;
                }
                else
                {
                    double[,] dCodingMatrix;
                    // The matrix is built on first use for a level count and then served from the
                    // cache.
                    if (!oCachedCodingMatrices.TryGetValue(oAttLvlCnts[att], out dCodingMatrix))
                    {
                        dCodingMatrix = GetSingleCodingMatrix(oAttLvlCnts[att]);
                        oCachedCodingMatrices.Add(oAttLvlCnts[att], dCodingMatrix);
                    }

                    for (int i = 0; i < oAttLvlCnts[att] - 1; i++, lPos++)
                        codedDesign[lPos] = dCodingMatrix[oTask[att] - 1, i];
                }
            }
        }

        #endregion

        #region GetSingleCodingMatrix()

        /// <summary>
        /// Returns an L x (L-1) matrix whose row v-1 codes level v. Two levels are simply +1 and
        /// -1; larger counts are orthogonalized effects codes.
        /// </summary>
        private static double[,] GetSingleCodingMatrix(int numLevels)
        {
            double[,] dCoding = new double[numLevels, numLevels - 1];

            if (numLevels == 2)
            {
                dCoding[0, 0] = 1d;
                dCoding[1, 0] = -1d;
            }
            else
            {
                // Build effects coding with an intercept column, then orthogonalize it.
                double[,] dEffects = new double[numLevels, numLevels];
                for (int row = 0; row < numLevels; row++)
                {
                    dEffects[row, 0] = 1d;
                    if (row == numLevels - 1)
                    {
                        for (int col = 1; col < numLevels; col++)
                            dEffects[row, col] = -1d;
                    }
                    else
                    {
                        for (int col = 1; col < numLevels; col++)
                        {
                            if (row == col - 1)
                                dEffects[row, col] = 1d;
                        }
                    }
                }

                // Traced for L = 3, the result is an intercept column of all 1s, then [1.225, 0,
                // -1.225], then [-0.707, 1.414, -0.707]. Each coded column then sums to 0 and its
                // squares sum to L.
                Cholesky(numLevels, numLevels, dEffects);

                // Drop the intercept column.
                for (int row = 0; row < numLevels; row++)
                {
                    for (int col = 1; col < numLevels; col++)
                        dCoding[row, col - 1] = dEffects[row, col];
                }
            }

            return dCoding;
        }

        #endregion

        #region Cholesky()

        /// <summary>
        /// Processes columns left to right. Each column's projections onto the earlier columns,
        /// which are already unit length, are all computed from the unchanged column first and then
        /// subtracted; the remainder is normalized. Finally every entry is multiplied by
        /// sqrt(numRows), so each column's squares sum to numRows.
        /// </summary>
        private static void Cholesky(int numRows, int numCols, double[,] dX)
        {
            double[] dProjections = new double[numCols];
            double dNorm;

            for (int col = 0; col < numCols; col++)
            {
                dNorm = 0d;
                // Projection slots are reused across columns and must be cleared, or values from
                // the previous column would be subtracted again.
                Array.Clear(dProjections, 0, dProjections.Length);

                for (int prev = 0; prev < col; prev++)
                {
                    for (int row = 0; row < numRows; row++)
                        dProjections[prev] += dX[row, prev] * dX[row, col];
                }

                for (int row = 0; row < numRows; row++)
                {
                    for (int prev = 0; prev < col; prev++)
                        dX[row, col] -= dX[row, prev] * dProjections[prev];
                }

                for (int row = 0; row < numRows; row++)
                    dNorm += dX[row, col] * dX[row, col];

                dNorm = Math.Sqrt(dNorm);
                for (int row = 0; row < numRows; row++)
                    dX[row, col] /= dNorm;
            }

            // The scaling happens only after all columns are orthonormal, because the projections
            // above assume unit-length earlier columns.
            dNorm = Math.Sqrt(numRows);
            for (int row = 0; row < numRows; row++)
            {
                for (int col = 0; col < numCols; col++)
                    dX[row, col] *= dNorm;
            }
        }

        #endregion

        #region GetRespondent()

        /// <summary>
        /// Returns null when the BYO field is empty, so a row without BYO data yields no
        /// respondent. Concept rows have the layout [conceptIndex, level1..levelN], and a list
        /// position is the concept number later referenced by the seen/shown/rejected indices.
        /// bytes is the byte length of one task concept row (numAttributes doubles), because every
        /// BlockCopy below copies exactly one row.
        /// </summary>
        private Respondent GetRespondent(DataRow oRespRec, List<bool> oByoLevels, double[][] oIncrementalLevelValues,
                                                int numAttributes, CAcbcExercise oExercise, CAcbcRespRecHelper oHelper,
                                                JavaScriptSerializer oSerializer, int bytes)
        {
            if (DataRowExtensions.IsEmpty(oRespRec, oHelper.GetSysByoKey()))
                return null;

            Respondent oRespondent = new Respondent
            {
                ID = oRespRec["sys_RespNum"].ToString(),
                IncludedLevels = oByoLevels.ToArray(),
                Weight = 1d,
                IncrementalLevelValues = oIncrementalLevelValues,
                Demographics = null,
                Priors = null
            };

            // Each concept row starts with its concept index, followed by one value per attribute.
            List<double[]> oConcepts = new List<double[]>();
            // Concept 0 is the BYO concept; its index slot stays 0 and its levels come from the
            // BYO responses.
            double[] oByoConcept = new double[numAttributes + 1];

            // BYO task.
            Task oTask = new Task
            {
                Concepts = new double[1, numAttributes],
                Type = TaskType.BYO,
                Responses = oRespRec.Field<string>(oHelper.GetSysByoKey()).Split(',')
                                    .Select(s => GlobalMethods.StringToDouble(s, false)).ToArray()
            };

            for (int i = 0; i < numAttributes; i++)
            {
                oByoConcept[i + 1] = oTask.Responses[i];
                oTask.Concepts[0, i] = oTask.Responses[i];
            }

            oRespondent.AddTask(oTask);
            oConcepts.Add(oByoConcept);

            // Designed concepts; later design keys replace or extend earlier rows.
            if (DataRowExtensions.NotEmpty(oRespRec, oHelper.GetDesignKey(1)))
            {
                // Design key 1 holds a JSON array of concept rows, which are appended after the
                // BYO concept in order.
                oConcepts.AddRange(oSerializer.Deserialize<double[][]>(oRespRec.Field<string>(oHelper.GetDesignKey(1))));

                int lDesign = 2;
                string sDesignKey = oHelper.GetDesignKey(lDesign);
                while (oRespRec.Table.Columns.Contains(sDesignKey) && DataRowExtensions.NotEmpty(oRespRec, sDesignKey))
                {
                    double[][] oRows = oSerializer.Deserialize<double[][]>(oRespRec.Field<string>(sDesignKey));
                    if (oRows.Length != 0)
                    {
                        int lRow = 0;
                        // Leading rows whose index is already in the list replace that entry. The
                        // first row whose index is at or beyond the count stops replacement, and
                        // that row and all after it are appended in order. For example, with 10
                        // concepts, rows indexed [3,7,10,11] replace 3 and 7 and append the other
                        // two.
                        for (; lRow < oRows.Length && oRows[lRow][0] < oConcepts.Count; lRow++)
                        {
                            double[] oRow = oRows[lRow];
                            oConcepts[(int)oRow[0]] = oRow;
                        }
                        oConcepts.AddRange(oRows.Skip(lRow));
                    }

                    lDesign++;
                    sDesignKey = oHelper.GetDesignKey(lDesign);
                }
            }

            // Screener tasks.
            for (int s = 0; s < oExercise.DesignParams.NumScreeners; s++)
            {
                oTask = new Task { Type = TaskType.Screening };
                List<double> oResponses = new List<double>();
                List<double[]> oShownConcepts = new List<double[]>();

                string sScreenersSeenKey = oHelper.GetScreenersSeenKey(s);
                int[] oSeenIdx = null;
                // The seen list maps screener position c to a concept number; it must be present
                // whenever any screener response in this task is.
                if (oRespRec.Table.Columns.Contains(sScreenersSeenKey) && DataRowExtensions.NotEmpty(oRespRec, sScreenersSeenKey))
                {
                    oSeenIdx = oRespRec.Field<string>(sScreenersSeenKey).Split(',').Select(int.Parse).ToArray();
                }

                for (int c = 0; c < oExercise.DesignParams.NumConceptsPerScreeningTask; c++)
                {
                    string sScreenerKey = oHelper.GetScreenerKey(s, c);
                    if (oRespRec.Table.Columns.Contains(sScreenerKey) && DataRowExtensions.NotEmpty(oRespRec, sScreenerKey))
                    {
                        // A stored true becomes response 1 (acceptable) and false becomes 0.
                        bool bAccepted = oRespRec.Field<bool>(sScreenerKey);
                        oResponses.Add(bAccepted ? 1d : 0d);
                        oShownConcepts.Add(oConcepts[oSeenIdx[c]]);
                    }
                }

                oTask.Responses = oResponses.ToArray();
                oTask.Concepts = new double[oShownConcepts.Count, numAttributes];
                for (int i = 0, lOffset = 0; i < oShownConcepts.Count; i++, lOffset += bytes)
                {
                    // Skips the leading index double in the source and copies the attribute levels
                    // into row i of the flat row-major 2D array.
                    Buffer.BlockCopy(oShownConcepts[i], sizeof(double), oTask.Concepts, lOffset, bytes);
                }

                oRespondent.AddTask(oTask);
            }

            // Choice tournament tasks.
            string sTournamentSeenKey = oHelper.GetTournamentSeenKey(0);
            string sChoiceKey = oHelper.GetChoiceTaskKey(1);
            int lTournamentTask = 1;
            while (oRespRec.Table.Columns.Contains(sTournamentSeenKey) && DataRowExtensions.NotEmpty(oRespRec, sTournamentSeenKey))
            {
                int[] oShown = oRespRec.Field<string>(sTournamentSeenKey).Split(',').Select(int.Parse).ToArray();
                // The choice is a 1-based position within the shown list, so choice 2 marks
                // Responses[1].
                long lChosen = oRespRec.Field<long>(sChoiceKey);

                oTask = new Task
                {
                    Type = TaskType.Choice,
                    Responses = new double[oShown.Length],
                    Concepts = new double[oShown.Length, numAttributes]
                };
                oTask.Responses[lChosen - 1] = 1d;

                for (int i = 0, lOffset = 0; i < oShown.Length; i++, lOffset += bytes)
                {
                    Buffer.BlockCopy(oConcepts[oShown[i]], sizeof(double), oTask.Concepts, lOffset, bytes);
                }

                oRespondent.AddTask(oTask);
                lTournamentTask++;
                sTournamentSeenKey = oHelper.GetTournamentSeenKey(lTournamentTask - 1);
                sChoiceKey = oHelper.GetChoiceTaskKey(lTournamentTask);
            }

            // Rejected concepts count as screener tasks with a "not acceptable" response.
            for (int r = 1; oRespRec.Table.Columns.Contains(oHelper.GetRejectedKey(r)); r++)
            {
                if (DataRowExtensions.NotEmpty(oRespRec, oHelper.GetRejectedKey(r)))
                {
                    string sRejected = oRespRec.Field<string>(oHelper.GetRejectedKey(r));
                    foreach (int lConcept in oSerializer.Deserialize<int[]>(sRejected))
                    {
                        // Each rejected concept becomes its own one-concept screening task; a new
                        // double[1] leaves its single response at 0 (not acceptable).
                        oTask = new Task
                        {
                            Type = TaskType.Screening,
                            Responses = new double[1],
                            Concepts = new double[1, numAttributes]
                        };
                        Buffer.BlockCopy(oConcepts[lConcept], sizeof(double), oTask.Concepts, 0, bytes);
                        oRespondent.AddTask(oTask);
                    }
                }
            }

            return oRespondent;
        }

        #endregion

        #region EstimateLogit()

        /// <summary>
        /// Writes the respondents to a temporary build file, runs logit on it and returns the standard
        /// errors of the estimates. Returns null if
        /// the run is cancelled. A build error deletes the file and throws with the writer's
        /// message.
        /// </summary>
        private double[] EstimateLogit(IAttributeInfo table, IEnumerable<OmittedLevelOption> oOmittedLevels,
                                              int iSummedPriceIdx, IEnumerable<int> oByoExcludedAtts,
                                              bool bScreenerTasksPresent, IEnumerable<Respondent> respondents,
                                              IProgressMeter oCallback)
        {
            string sBuildFile = Path.GetTempFileName();

            using (ACBCBuildFileWriter oWriter = ACBCBuildFileWriter.Create(sBuildFile, table, oOmittedLevels, iSummedPriceIdx,
                                                                            oByoExcludedAtts, 1d, bScreenerTasksPresent,
                                                                            EstimationMethod.Logit, null))
            {
                // The writer fills sMessage as respondents are added, and each time AddRespondent
                // returns true the message is shown on the progress meter.
                string sMessage = "";
                foreach (Respondent oRespondent in respondents)
                {
                    if (oWriter.AddRespondent(oRespondent, ref sMessage))
                        oCallback.SetPosition(100, sMessage);
                }

                int lNumRespondents = 0;
                int lNumTasks = 0;
                int lNumSkipped = 0;
                ACBCBuildFileWriter.BuildResult enumResult = oWriter.EndBuild(false, ref lNumRespondents, ref lNumTasks,
                                                                              ref lNumSkipped, ref sMessage);

                // Trailing periods are trimmed only when nothing usable was built, and a default
                // explanation replaces an empty message only when both counts are zero.
                if (lNumRespondents == 0 || lNumTasks == 0)
                    sMessage = sMessage.TrimEnd('.');

                if (lNumRespondents == 0 && lNumTasks == 0 && sMessage == "")
                    sMessage += "No valid respondent data were found.  Please make sure respondents have CBC data.";

                if (enumResult == ACBCBuildFileWriter.BuildResult.Error)
                {
                    // Errors from the delete are swallowed so that the build message is what gets
                    // thrown.
                    try
                    {
                        File.Delete(sBuildFile);
                    }
                    catch
                    {
                    }
                    throw new Exception(sMessage);
                }
            }

            // One helper serves all three callback roles for the estimator and reports to the same
            // progress meter.
            TestDesignHelper oHelper = new TestDesignHelper(oCallback);
            double[] dStdErrors = null;
            double[] dUtilities = null;
            Dictionary<string, double> oStatistics = null;
            string sReport = null;

            // Utilities, statistics and the report are filled in but discarded here; only the
            // standard errors are returned.
            LogitResult enumLogitResult = Logit.Estimate(sBuildFile, oHelper, oHelper, oHelper,
                                                         ref dUtilities, ref dStdErrors, ref oStatistics, ref sReport);

            if (enumLogitResult == LogitResult.Canceled)
                return null;

            return dStdErrors;
        }

        #endregion

        #region CreateAttributeManagerFromUI()

        /// <summary>
        /// Returns an empty manager when no attribute list is selected or the list name is not
        /// found. Row i of the attributes grid is taken to describe item i of the selected list.
        /// </summary>
        private CAttributeManager CreateAttributeManagerFromUI()
        {
            CAttributeManager oManager = new CAttributeManager();

            if (this.m_oCurAttListComboItem != null)
            {
                CPredefinedList oPreList = ListManager.GetParentListByName(this.m_oCurAttListComboItem.ToString());
                if (oPreList != null)
                {
                    for (int i = 0; i < oPreList.Count; i++)
                    {
                        CAttribute oAtt = new CAttribute();
                        oAtt.Text = oPreList[i].Label;
                        // Column 1 holds the level-list combo value; values below 2 give a
                        // negative index and no level list. Values of 2 or more map to
                        // m_oListsInComboOrder, so 2 means the first list. The cast requires the
                        // cell to hold an int.
                        int lLevelListIdx = (int)((BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxCell)(object)dgvAttributes[1, i]).Value - 2;

                        if (lLevelListIdx >= 0)
                        {
                            CPredefinedList oLvlList = ListManager.GetParentListByName(this.ComboIdxToLevelListName(lLevelListIdx));
                            if (oLvlList != null)
                            {
                                for (int j = 0; j < oLvlList.Count; j++)
                                {
                                    CLevel oLevel = new CLevel();
                                    oLevel.Text = oLvlList[j].Label;
                                    oAtt.AddLevel(oLevel);
                                }
                            }
                        }

                        // An attribute is added even when it has no level list, in which case it
                        // has no levels.
                        oManager.Add(oAtt);
                    }
                }
            }

           
            return oManager;
        }

        #endregion

        #region CurrencySymbolPositionToComboIdx()

        /// <summary>
        /// Any unlisted position falls back to index 0, the "Before Price" entry.
        /// </summary>
        private static int CurrencySymbolPositionToComboIdx(ECurrencySymbolPosition.Enum enumPosition)
        {
            switch (enumPosition)
            {
                case ECurrencySymbolPosition.Enum.BEFORE: return 0;
                case ECurrencySymbolPosition.Enum.AFTER: return 1;
                default: return 0;
            }
        }

        #endregion

        #region InitializeAttributesGrid()

        /// <summary>
        /// Columns are, in order: 0 attribute name (read-only), 1 level list, 2 sequence order, 3
        /// preference order, 4 BYO inclusion, and 5 must-have/unacceptable inclusion. Other code
        /// reads column 1 by position, so this order must be kept.
        /// </summary>
        private void InitializeAttributesGrid()
        {
            #region Configure Attributes DataGridView

            #region Attributes DataGridView General Properties

            // For Clipboard copy of the grid (via Ctrl-C):  Include Headers?
            dgvAttributes.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            dgvAttributes.AllowUserToAddRows = false;
            dgvAttributes.AllowUserToDeleteRows = false;
            dgvAttributes.EditMode = DataGridViewEditMode.EditOnEnter;
            #endregion

            #region Attributes DataGridView Attribute-Specific Properties

            DataGridViewTextBoxColumn oColumn = new DataGridViewTextBoxColumn
                {
                    CellTemplate = new DataGridViewTextBoxCell(),
                    HeaderText = "Attribute",
                    ReadOnly = true,
                    DefaultCellStyle = { BackColor = SystemColors.ButtonFace },
                    Width = 184,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
            dgvAttributes.Columns.Add(oColumn);

            BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn oComboColumn = new BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn
            {
                HeaderText = "List of Levels",
                Width = 184,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing
            };
            dgvAttributes.Columns.Add(oComboColumn);

            oComboColumn = new BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn
            {
                HeaderText = "Sequence Order",
                Width = 92,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing
            };
            dgvAttributes.Columns.Add(oComboColumn);

            oComboColumn = new BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn
            {
                HeaderText = "Preference Order",
                Width = 92,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing
            };
            dgvAttributes.Columns.Add(oComboColumn);

            oComboColumn = new BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn
            {
                HeaderText = "Include In BYO",
                Width = 92,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing
            };
            dgvAttributes.Columns.Add(oComboColumn);

            oComboColumn = new BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxColumn
            {
                HeaderText = "Include In Must-Haves and Unacceptables",
                Width = 92,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing
            };
            dgvAttributes.Columns.Add(oComboColumn);

            #endregion

            // The grid starts empty and disabled.
            dgvAttributes.RowCount = 0;
            dgvAttributes.Enabled = false;

            #endregion
        }

        #endregion

        #region AddItemToAttributeListCombo()

        /// <summary>
        /// Maps the list type to the token stored with the item, with unknown types treated as
        /// predefined. It returns the actual ComboBox item object because selection and
        /// m_oCurAttListComboItem compare item objects.
        /// </summary>
        private object AddItemToAttributeListCombo(string strListName, EListType.Enum enumListType)
        {
            string sToken = "";

            switch (enumListType)
            {
                case EListType.Enum.PREDEFINED:
                    sToken = "predefined";
                    break;

                case EListType.Enum.CONSTRUCTED:
                    sToken = "constructed";
                    break;

                default:
                    sToken = "predefined";
                    break;
            }

            int lIdx = this.cboAttributeList.Add(strListName, sToken);

            return this.cboAttributeList.ComboBox.Items[lIdx];
        }

        #endregion

        #region ChangeAttributeList()

        private void ChangeAttributeList()
        {
            // Confirmation is asked only when an analysis exists or a list was already chosen; the
            // very first selection proceeds silently.
            if (Exercise.Analysis != null || m_oCurAttListComboItem != null)
            {
                if (DialogResult.No ==
                    MessageBox.Show("Warning: Changing the List of Attributes may cause loss or invalidation of information relating to Attributes, Levels, Pricing, Prohibitions, Conditional Display, and Merged Rows.\n\nAre you sure you want to continue and change the Attribute List?",
                                "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    // Declining restores the previous combo item and leaves everything else
                    // unchanged.
                    cboAttributeList.ComboBox.SelectedItem = m_oCurAttListComboItem;
                    return;
                }
                // Accepting discards the existing analysis.
                Exercise.Analysis = null;

                int lPrevLevelCount = 0;
                CPredefinedList oPreList = ListManager.GetParentListByName(m_oCurAttListComboItem.ToString());
                if (oPreList != null)
                {
                    lPrevLevelCount = oPreList.Count;
                }

                int lCurLevelCount = 0;
                oPreList = ListManager.GetParentListByName(cboAttributeList.ComboBox.SelectedItem.ToString());
                if (oPreList != null)
                {
                    lCurLevelCount = oPreList.Count;
                }

                // Adjust levels maintained in the data store related to attribute lists.
                if (lCurLevelCount < lPrevLevelCount)
                {
                    // When the new list has fewer entries, attribute indices from the old count
                    // down to the new count are removed from price adjustments and conditional
                    // relations. They are removed highest first, so each removal leaves the lower
                    // indices unchanged.
                    for (var i = lPrevLevelCount - 1; i >= lCurLevelCount; i--)
                    {
                        Exercise.AttributeListManager.PriceAdjustments.HandleRemoveAtt(i);
                        Exercise.AttributeListManager.CondRelManager.HandleRemoveAtt(i);
                    }
                }
            }

            // The new item becomes current only after the confirmation and cleanup; the grids and
            // combos are then rebuilt for it.
            m_oCurAttListComboItem = cboAttributeList.ComboBox.SelectedItem;
            UpdateAttributesGrid();
            UpdateAttributeSettingsAllRows();
            UpdateCurLevelComboNumAtts();
            UpdateCurByoComboNumAtts();
            // The level-prices grid is saved before the pricing structures are resized for the new
            // attribute count.
            SaveLevelPricesGrid();
            // Reset Pricing UI Structures and State for New Attribute List
            // Num Attributes may be different w/new attribute Layout.
            UpdateLevelPricesNumAtts();
            UpdateLevelPricesCombo();
            UpdateCondDisplay();
        }

        #endregion

        #region ChangeLevelPrices()

        /// <summary>
        /// The grid is saved while m_lLevelPricesAttIdx still points at the previously shown
        /// attribute; only then does the index move to the new selection and the grid reload.
        /// </summary>
        private void ChangeLevelPrices()
        {
            SaveLevelPricesGrid();
            m_lLevelPricesAttIdx = cboLevelPrices.SelectedIndex;
            UpdateLevelPricesGrid();
        }

        #endregion

        #region ComboIdxToCurrencySymbolPosition()

        /// <summary>
        /// Any index other than 0, including -1 for no selection, maps to AFTER.
        /// </summary>
        private static ECurrencySymbolPosition.Enum ComboIdxToCurrencySymbolPosition(int lIdx)
        {
            if (lIdx == 0)
                return ECurrencySymbolPosition.Enum.BEFORE;
            return ECurrencySymbolPosition.Enum.AFTER;
        }

        #endregion

        #region EnableShowDecimals()

        /// <summary>
        /// Turns the decimal separator and decimal count controls, with their labels, on or off
        /// together.
        /// </summary>
        private void EnableShowDecimals(bool bEnabled)
        {
            lblDecimalSeparator.Enabled = bEnabled;
            ctlDecimalSeparator.Enabled = bEnabled;
            lblNumDecimals.Enabled = bEnabled;
            ctlNumDecimals.Enabled = bEnabled;
        }

        #endregion

        #region EnablePriceInUnacceptables()

        /// <summary>
        /// Turns the unacceptable-price start and label controls, with their labels, on or off
        /// together.
        /// </summary>
        private void EnablePriceInUnacceptables(bool bEnabled)
        {
            lblPriceUnacceptableBegin.Enabled = bEnabled;
            ctlPriceUnacceptableBegin.Enabled = bEnabled;
            lblPriceUnacceptableLabel.Enabled = bEnabled;
            ctlPriceUnacceptableLabel.Enabled = bEnabled;
        }

        #endregion

        #region EnableSummedPricing()

        /// <summary>
        /// The pricing note and the pricing frames are shown alternately. Sub-controls are enabled
        /// only when summed pricing is on and their checkbox is checked, and the edit button also
        /// needs at least one price row.
        /// </summary>
        private void EnableSummedPricing(bool bEnabled)
        {
            lblPricingNote.Visible = !bEnabled;
            fraPrice.Visible = bEnabled;
            fraPriceDisplay.Visible = bEnabled;
            fraPriceLevelPrices.Visible = bEnabled;
            fraPriceUnacceptables.Visible = bEnabled;
            EnablePriceInUnacceptables(bEnabled && chkUsePriceInUnacceptables.Checked);
            EnableShowDecimals(bEnabled && chkShowDecimals.Checked);
            cmdEditLevelPricesText.Enabled = bEnabled && dgvLevelPrices.RowCount > 0;
        }

        #endregion

        #region InsertCondDisplayInList()

        /// <summary>
        /// The first column is the 1-based rule number, the second lists 1-based attribute numbers
        /// (attributes 0 and 2 give "1, 3"), and the third and fourth show the in-BYO and after-BYO
        /// positions, left blank when that display is off.
        /// </summary>
        private void InsertCondDisplayInList(int lIndex, CCondDisplayAcbc oCondDisplay)
        {
            ListViewItem oItem = lvCondDisplay.Items.Insert(lIndex, (lIndex + 1).ToString());

            string strAttIdx = "";

            for (var i = 0; i < oCondDisplay.CondRelTable.AttributeCount; i++)
            {
                if (i != 0)
                    strAttIdx = strAttIdx + ", ";

                strAttIdx = strAttIdx + (oCondDisplay.CondRelTable.GetAttributeIndex(i) + 1);
            }

            oItem.SubItems.Add(strAttIdx);

            string sPosition = "";
            if (oCondDisplay.DisplayInByo)
                sPosition = CondDisplayPositionToString(oCondDisplay.DisplayInByoPosition);
            oItem.SubItems.Add(sPosition);

            sPosition = "";
            if (oCondDisplay.DisplayAfterByo)
            {
                sPosition = CondDisplayPositionToString(oCondDisplay.DisplayAfterByoPosition);
                // Replacement shows the 1-based attribute number, so a replaced index of 2 reads
                // "Replace Attribute 3"; a negative index shows the text alone.
                if(oCondDisplay.DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE && oCondDisplay.ReplacedAttributeIdx >= 0)
                    sPosition =sPosition + " " + (oCondDisplay.ReplacedAttributeIdx+1);
            }

            oItem.SubItems.Add(sPosition);
        }

        #endregion

        #region CondDisplayAfterByoPositionToComboIdx()

        /// <summary>
        /// The after-BYO combo has three entries; unlisted positions fall back to 0 (Top).
        /// </summary>
        private static int CondDisplayAfterByoPositionToComboIdx(EConditionalTextPosition.Enum enumValue)
        {
            switch (enumValue)
            {
                case EConditionalTextPosition.Enum.TOP: return 0;
                case EConditionalTextPosition.Enum.BOTTOM: return 1;
                case EConditionalTextPosition.Enum.ATTRIBUTE: return 2;
                default: return 0;
            }
        }
        #endregion

        #region CondDisplayByoPositionToComboIdx()

        /// <summary>
        /// The in-BYO combo has five entries; unlisted positions fall back to 0 (Top).
        /// </summary>
        private static int CondDisplayByoPositionToComboIdx(EConditionalTextPosition.Enum enumValue)
        {
            switch (enumValue)
            {
                case EConditionalTextPosition.Enum.TOP: return 0;
                case EConditionalTextPosition.Enum.BOTTOM: return 1;
                case EConditionalTextPosition.Enum.LEFT: return 2;
                case EConditionalTextPosition.Enum.RIGHT: return 3;
                case EConditionalTextPosition.Enum.CUSTOM: return 4;
                default: return 0;
            }
        }
        #endregion

        #region CondDisplayComboIdxToAfterByoPosition()


        /// <summary>
        /// This is the inverse of CondDisplayAfterByoPositionToComboIdx, with out-of-range indices
        /// giving TOP.
        /// </summary>
        private static EConditionalTextPosition.Enum CondDisplayComboIdxToAfterByoPosition(int lValue)
        {
            switch (lValue)
            {
                case 0: return EConditionalTextPosition.Enum.TOP;
                case 1: return EConditionalTextPosition.Enum.BOTTOM;
                case 2: return EConditionalTextPosition.Enum.ATTRIBUTE;
                default: return EConditionalTextPosition.Enum.TOP;
            }

        }

        #endregion

        #region CondDisplayComboIdxToByoPosition()

        /// <summary>
        /// This is the inverse of CondDisplayByoPositionToComboIdx, with out-of-range indices
        /// giving TOP.
        /// </summary>
        private static EConditionalTextPosition.Enum CondDisplayComboIdxToByoPosition(int lValue)
        {
            switch (lValue)
            {
                case 0: return EConditionalTextPosition.Enum.TOP;
                case 1: return EConditionalTextPosition.Enum.BOTTOM;
                case 2: return EConditionalTextPosition.Enum.LEFT;
                case 3: return EConditionalTextPosition.Enum.RIGHT;
                case 4: return EConditionalTextPosition.Enum.CUSTOM;
                default: return EConditionalTextPosition.Enum.TOP;
            }

        }

        #endregion

        #region CondDisplayComboIdxToReplacedAttributeIdx()

        /// <summary>
        /// The replace-attribute combo lists the rule's attributes in its table order, so the
        /// selected position is translated to that attribute's index in the attribute list.
        /// </summary>
        private int CondDisplayComboIdxToReplacedAttributeIdx(CCondDisplayAcbc oCondDisp)
        {
            return oCondDisp.CondRelTable.GetAttributeIndex(cboCondDisplayReplaceAttribute.SelectedIndex);
        }

        #endregion

        #region CondDisplayPositionToString()

        private static string CondDisplayPositionToString(EConditionalTextPosition.Enum enumValue)
        {
            switch (enumValue)
            {
                case EConditionalTextPosition.Enum.ATTRIBUTE: return "Replace Attribute";
                case EConditionalTextPosition.Enum.BOTTOM: return "Bottom";
                case EConditionalTextPosition.Enum.CUSTOM: return "Custom";
                case EConditionalTextPosition.Enum.LEFT: return "Left";
                case EConditionalTextPosition.Enum.RIGHT: return "Right";
                case EConditionalTextPosition.Enum.TOP: return "Top";
                default: return "";
            }
        }

        #endregion

        #region ComboIdxToLevelListName()

        /// <summary>
        /// Indexes m_oListsInComboOrder directly, so an index outside the list throws.
        /// </summary>
        private string ComboIdxToLevelListName(int lIndex)
        {
            return m_oListsInComboOrder[lIndex];
        }
        #endregion

        #region ComboIdxToPreferenceOrder()

        /// <summary>
        /// Combo indices 0 to 2 map to none, worst-to-best and best-to-worst; anything else gives
        /// UNDEFINED.
        /// </summary>
        private static EAprioriRanking.Enum ComboIdxToPreferenceOrder(int lIdx)
        {
            switch (lIdx)
            {
                case 0: return EAprioriRanking.Enum.NONE;
                case 1: return EAprioriRanking.Enum.WORST_TO_BEST;
                case 2: return EAprioriRanking.Enum.BEST_TO_WORST;
                default: return EAprioriRanking.Enum.UNDEFINED;
            }
        }

        #endregion

        #region ComboIdxToSequenceOrder()

        /// <summary>
        /// Combo indices 0 to 2 map to none, low-to-high and high-to-low; anything else gives
        /// UNDEFINED.
        /// </summary>
        private static ESequenceOrder.Enum ComboIdxToSequenceOrder(int lIdx)
        {
            switch (lIdx)
            {
                case 0: return ESequenceOrder.Enum.NONE;
                case 1: return ESequenceOrder.Enum.LOW_TO_HIGH;
                case 2: return ESequenceOrder.Enum.HIGH_TO_LOW;
                default: return ESequenceOrder.Enum.UNDEFINED;
            }
        }

        #endregion

        #region DeleteSelectedCondDisplay()

        /// <summary>
        /// Rules are removed from the manager and the list view together so that their positions
        /// stay aligned.
        /// </summary>
        private void DeleteSelectedCondDisplay()
        {
            if (lvCondDisplay.SelectedIndices.Count < 1)
                return;

            int[] lSelIdx = new int[lvCondDisplay.SelectedIndices.Count];
            // Indices are copied first because removing items changes the live selection
            // collection.
            lvCondDisplay.SelectedIndices.CopyTo(lSelIdx, 0);

            // Removal runs from the last copied index backward, so earlier indices are not shifted
            // while looping; this relies on the copy being in ascending order.
            for (int i = lSelIdx.Length - 1; i >= 0; i--)
            {
                Exercise.AttributeListManager.CondRelManager.Remove(lSelIdx[i]);
                lvCondDisplay.Items.RemoveAt(lSelIdx[i]);
            }

            // Items from the first deleted position onward have shifted down, so their displayed
            // numbers and text are rebuilt.
            for (int i = lSelIdx[0]; i < lvCondDisplay.Items.Count; i++)
            {
                UpdateCondDisplayInList(i, (CCondDisplayAcbc)(Exercise.AttributeListManager.CondRelManager[i]));
            }

            UpdateCondDisplaySettings();
        }

        #endregion

        #region InitializeColumn()

        /// <summary>
        /// Gives every combo cell in column lCol the value iValue when it has none yet; cells that
        /// already hold a value keep it.
        /// </summary>
        private void InitializeColumn(DataGridView dgv, int lCol, int iValue)
        {
            for (int i = 0; i < dgv.RowCount; i++)
            {
                BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxCell combo = (BRASATEC.Forms.Controls.DataGridViewIndexableComboBoxCell)(dgvAttributes[lCol, i]);

                if (combo.Value == null)
                {
                    combo.Value = iValue;
                }
            }
        }


        #endregion

        #region LevelListNameToComboIdx()

        /// <summary>
        /// The inverse of ComboIdxToLevelListName; it returns -1 when the name is not in
        /// m_oListsInComboOrder.
        /// </summary>
        private int LevelListNameToComboIdx(string strLevelListName)
        {
            return m_oListsInComboOrder.FindIndex(x => x.Equals(strLevelListName));
        }

        #endregion
       }  // End of class.
}  // End of namespace
