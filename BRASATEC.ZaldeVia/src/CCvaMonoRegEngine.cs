/*
 * Runs a CVA monotone regression estimate through a COM engine and turns its per-respondent
 * results into a two-sheet spreadsheet report, a .utl utility file and a rewritten .att file. The
 * constructor unlocks the engine with a two-step A/B key handshake. Callers then set Exercise,
 * ExerciseAna, FarPointSpread, UtlFile and AttFile before calling Estimate. Start runs the engine
 * on the build file that Estimate stores in m_strBuildFile, and Estimate hands this object to a
 * progress dialog as its user. Afterwards Estimate prepares the sheets, the .utl file and the
 * summary, streams each respondent into all three, and finishes by painting the summary sheet and
 * closing and writing the files.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using BRASATEC.Application.Licensing;
using BRASATEC.Analysis;
using BRASATEC.Analysis.MaxDiff;
using CoLegacyFileLib;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Application;


namespace BRASATEC.ZaldeVia
{
	/// <summary>
	///     Summary description for CCvaMonoRegEngine.
	/// </summary>
	public class CCvaMonoRegEngine: IComProgressUser, IDisposable
	{
		/// <summary>
		/// Sheet index 0 holds the run summary and index 1 the per-respondent utilities, so the
		/// sheet count must cover both.
		/// </summary>
		private const int m_lSummarySheet = 0;
		private const int m_lUtilSheet = 1;
		private const int m_lSheetCount = 2;
		/// <summary>
		/// The utilities sheet has one header row of level labels and two leading columns
		/// (respondent number and Tau), and those two columns are the ones frozen.
		/// </summary>
		private const int m_lNumHeaderRowsUtilSheet = 1;
		private const int m_lNumHeaderColsUtilSheet = 2;
		private const int m_lNumHeaderColsFrozenUtilSheet = 2;
		
		private const int m_lNumColsSummarySheet = 3;
		private const int m_lNumDecimalPlaces = 5;
		/// <summary>
		/// EndPaint sizes the summary sheet as these 8 rows plus one row per level and one per
		/// attribute, which matches the last row it writes before the report text.
		/// </summary>
		private const int m_lNumFixedRowsSummarySheet = 8;

		/// <summary>
		/// Current row on the utilities sheet; Estimate resets it to the header row count and
		/// PaintResults pre-increments it, so the first respondent lands on row 2.
		/// </summary>
		private int m_lRowUtilSheet;
		private CAttributeManager m_oAttMgr;
		/// <summary>
		/// One engine object serves the unlock handshake, the estimation run and the reading back
		/// of results.
		/// </summary>
		private CoCVAUtilCalcLib.CoCVAMonoReg m_oCoCvaMonoRegEngine;
		private CoUtilityFile m_oCoUtlFile;
		/// <summary>
		/// Accumulates every respondent's utilities so EndPaint can report averages and standard
		/// deviations; it is created in PrepSummary.
		/// </summary>
		private UtilityConvert m_oUtilSummary;
		private CCvaExercise m_oExercise;
		private CCvaExerciseAna m_oExerciseAna;


		/// <summary>
		///     Constructor.
		/// </summary>
		public CCvaMonoRegEngine()
		{
			// Both paths stay empty until set, and PrepSave and EndSave open whatever value they
			// hold, so they must be assigned before Estimate.
			UtlFile = "";
			AttFile = "";

			// unlock the component (prime values are placeholders)
			int[] key                       = null;
			// The prime table is handed to the unlock helper, which then fills key by reference
			// with the client A key.
			var   uArr                      = new int[3, 4];
			      uArr[0, 0]                = 0;
			      uArr[0, 1]                = 0;
			      uArr[0, 2]                = 0;
			      uArr[0, 3]                = 0;
			      uArr[1, 0]                = 0;
			      uArr[1, 1]                = 0;
			      uArr[1, 2]                = 0;
			      uArr[1, 3]                = 0;
			      uArr[2, 0]                = 0;
			      uArr[2, 1]                = 0;
			      uArr[2, 2]                = 0;
			      uArr[2, 3]                = 0;
			var u                           = new UnlockModule();
			    u.SetPrimes(uArr);
			    u.GenerateClientUnlockAKey(ref key);
				
			m_oCoCvaMonoRegEngine			= new CoCVAUtilCalcLib.CoCVAMonoReg();
			// Each failing step of the handshake below throws the same exception, so the
			// constructor only returns when UnlockA, the server key check and UnlockB all succeed.
			var unlocker                    = (WellaDex.CoBRASATECUnlockModule)m_oCoCvaMonoRegEngine;

			// UnlockA returns the server's key in key; it is verified before the B key is
			// generated from it and passed to UnlockB.
			if (true == unlocker.UnlockA(ref key))
			{
				// verify the returned key
				if (u.VerifyServerUnlockAKey(key))
				{
					// generate the client unlock "B" key
					u.GenerateClientUnlockBKey(ref key);

					// unlock the component with the client unlock "B" key
					if (false == unlocker.UnlockB(ref key))
					{
						throw new System.Exception("The CVA Monotone Regression Engine could not be unlocked.");
					}
				}
				else
				{
					throw new System.Exception("The CVA Monotone Regression Engine could not be unlocked.");
				}
			}
			else
			{
				throw new System.Exception("The CVA Monotone Regression Engine could not be unlocked.");
			}
		}

		#region Properties

		/// <summary>
		///     Set the name of the .att file.
		/// </summary>
		public string AttFile { private get; set; }


		/// <summary>
		///     Set the exercise.
		/// </summary>
		public IExercise Exercise
		{
			set {
				// The cast throws InvalidCastException for any exercise that is not a
				// CCvaExercise.
				m_oExercise = (CCvaExercise)value;
			}
		}


		/// <summary>
		///     Set the exercise analysis.
		/// </summary>
		public IExerciseAna ExerciseAna
		{
			set {
				// The cast throws InvalidCastException for any analysis that is not a
				// CCvaExerciseAna.
				m_oExerciseAna = (CCvaExerciseAna)value;
			}
		}


		/// <summary>
		///     Set the FarPoint Spread Control.
		/// </summary>
		public CFarPointSpread FarPointSpread { private get; set; }


		/// <summary>
		///     Set the name of the .utl file.
		/// </summary>
		public string UtlFile { private get; set; }

		#endregion


		#region Private Methods

		/// <summary>
		/// Requires PrepSummary to have created the accumulator; the array must hold one utility
		/// per level in attribute-then-level order.
		/// </summary>
		private void AddToSummary(ref double[] adUtilities)
		{
			m_oUtilSummary.AddCase(adUtilities);
		}


		/// <summary>
		///     Do all the painting stuff at the end of the run.
		/// </summary>
		/// <param name="lNumRespondents"></param>
		private void EndPaint(int lNumRespondents, string strReport)
		{
			double[] dUtils              = null;
			double[] dUtilsSt            = null;
			double[] dImps               = null;
			double[] dImpsSt             = null;
			// Averages come back in zero-centered diffs form, one value per level, with the
			// standard deviation in the parallel array.
			m_oUtilSummary.GetAverageUtilities(BRASATEC.Analysis.UtilityConversionType.ZeroCenteredDiffs, out dUtils, out dUtilsSt);
			m_oUtilSummary.GetAverageImportances(out dImps, out dImpsSt);

			// Summary Sheet

			// initialize
			FarPointSpread.Sheet					= m_lSummarySheet;
			FarPointSpread.SheetName				= "Summary";
			// Example: 3 attributes with 10 levels in all gives 8 + 10 + 3 = 21 rows, exactly the
			// last row index reached after the importance rows.
			FarPointSpread.MaxRows					= m_lNumFixedRowsSummarySheet + m_oAttMgr.LevelCount + m_oAttMgr.Count;
			FarPointSpread.MaxCols					= m_lNumColsSummarySheet;
			
			FarPointSpread.SetRowHeight(0, 15.25);
			FarPointSpread.SetColWidth(0, 2.0);
			FarPointSpread.SetColWidth(1, 320.0);
			FarPointSpread.SetColWidth(2, 170.0);
			FarPointSpread.SetColWidth(3, 170.0);
			
			FarPointSpread.ClearHeaders();

			// TITLE
			int lRow                            = 0;
			int lCol                            = 0;
			// Row 1 stays blank; the title goes on row 2.
			lRow                               += 1;

			lRow                                += 1;
			lCol                                 = 1;
			FarPointSpread.SetHeader(lRow, lCol, "CVA Monotone Regression Run Summary Results");
			// The title cell spans from column 1 across MaxCols columns.
			FarPointSpread.AddCellSpan(lRow, 1, 1, FarPointSpread.MaxCols);
			lRow                                += 1;

			lRow                               += 1;
            lCol = 1;
			FarPointSpread.SetHeader(lRow, lCol, "Number of Respondents");
			lCol = 2;
			FarPointSpread.SetLong(lRow, lCol, lNumRespondents);
			lRow += 1;

			lRow += 1;
            lCol = 1;
			FarPointSpread.SetHeader(lRow, lCol, "Average Utilities (Zero-Centered Diffs)");
			lCol = 2;
			FarPointSpread.SetHeader(lRow, lCol, "Average Utilities");
			lCol = 3;
			FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");

			// Walks the flat utility arrays in the same attribute-then-level order used by
			// PrepPaint's headers and PrepSummary's table, so their lengths must equal the total
			// level count.
			int lUtilIndex = 0;
			foreach (CAttribute attribute in m_oAttMgr)
			{
				for (int j = 0; j < attribute.LevelCount; j++)
				{
					lRow += 1;
					lCol = 1;
					FarPointSpread.SetText(lRow, lCol, attribute.GetLevel(j).Label);
					lCol = 2;
					FarPointSpread.SetDouble(lRow, lCol, dUtils[lUtilIndex], m_lNumDecimalPlaces);
					lCol = 3;
					FarPointSpread.SetDouble(lRow, lCol, dUtilsSt[lUtilIndex], m_lNumDecimalPlaces);
					lUtilIndex++;
				}
			}
			lRow += 1;

			lRow += 1;
            lCol = 1;
			FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
			lCol = 2;
			FarPointSpread.SetHeader(lRow, lCol, "Average Importances");
			lCol = 3;
			FarPointSpread.SetHeader(lRow, lCol, "Standard Deviation");

			for (int j = 0; j < m_oAttMgr.Count; j++)
			{
				CAttribute attrib   = m_oAttMgr[j];

				lRow += 1;
				lCol = 1;
				FarPointSpread.SetText(lRow, lCol, attrib.Label);
				lCol = 2;
				// Importances and their deviations are scaled by 100 before display.
				FarPointSpread.SetDouble(lRow, lCol, dImps[j] * 100, m_lNumDecimalPlaces);
				lCol = 3;
				FarPointSpread.SetDouble(lRow, lCol, dImpsSt[j] * 100, m_lNumDecimalPlaces);
			}

			// The report is split on the platform newline, and empty lines are kept so the rows
			// match the text line for line.
			string[] reportLines = strReport.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			
			// Rows grow by the full line count even though the first two lines are skipped;
			// together with the two-row gap this ends exactly on the last row, e.g. 21 rows plus 5
			// lines gives 26, and the lines land on rows 24 to 26.
			FarPointSpread.MaxRows += reportLines.Length;
			lRow += 2;

			for (int j = 2; j < reportLines.Length; j++)
			{
				lRow++;
				lCol = 1;
				FarPointSpread.SetText(lRow, lCol, reportLines[j]);
			}
		}


		/// <summary>
		///     Do all the saving stuff at the end of the run.
		/// </summary>
		private void EndSave()
		{
			// The .utl file created in PrepSave and filled by SaveRespondent is closed before the
			// .att file is written.
			m_oCoUtlFile.Close();

			//--- save the conditional pricing info to the .att file
			bool j, jj;
			j = jj = false;

			CAttFile ATTfile                = new CAttFile();
			
			// The .att file is rewritten from m_oAttMgr, which Estimate sets to the exercise's
			// attribute manager before calling this.
			ATTfile.OpenFile(AttFile);
			ATTfile.AttributeManager        = m_oAttMgr;
			
			// save the attributes and labels
			ATTfile.WriteAttributeSection();
			ATTfile.WriteAttributeLabelSection();
			
			// save the conditional pricing info to the .att file
			ATTfile.WriteConditionalPriceSection(m_oExercise.AttManager.CondRelManager, m_oExercise, ref j, ref jj);
			
			ATTfile.CloseFile();
		}


        /// <summary>
        /// Builds the task and constraint text that Estimate substitutes for the &lt;TASKINFO&gt;
        /// placeholder in the progress dialog's final report.
        /// </summary>
        private string GetTaskInfo(int lNumRespondents)
        {
            StringBuilder report                = new StringBuilder();
            
            report.Append("Tasks Included: ");
            
            string taskType;
            if (m_oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE)
            {
                taskType                        = "Pairwise";
            }
            else
            {
                taskType                        = "Single Concept";
            }

            // With no excluded tasks the line reads e.g. "All Pairwise"; otherwise each included
            // task is listed as name_N with a 1-based N, so indices 0 and 2 of exercise "cva1"
            // give "cva1_1 cva1_3 ".
            if (m_oExerciseAna.TasksNotIncluded.Count == 0)
            {
                report.Append("All " + taskType);
            }
            else
            {
                var oTasksIncluded              = m_oExerciseAna.GetTasksIncluded(m_oExercise.DesignParams.NumTasks);

                for (int i = 0; i < oTasksIncluded.Count; i++)
                {
                    report.Append(m_oExercise.Name + "_" + (oTasksIncluded[i] + 1) + " ");
                }
            }
            
            // When constraints come from the study, every attribute whose a-priori ranking is not
            // NONE is listed as constrained across all its levels.
            if (m_oExerciseAna.ConstraintsFromStudy)
            {
                var oNoPrefLevels           = new CLongArray();
                var oAttMgr                 = m_oExercise.AttManager;

                for (int i = 0; i < oAttMgr.Count; i++)
                {
                    if (EAprioriRanking.Enum.NONE != oAttMgr[i].APrioriRanking)
                    {
                        oNoPrefLevels.Add(i);
                    }
                }
                
                if (0 < oNoPrefLevels.Count)
                {
                    report.Append(Environment.NewLine);
                    report.Append(Environment.NewLine);
                    report.Append("Additional Utility Constraints:" + Environment.NewLine);
                    report.Append("  All Attribute Levels:" + Environment.NewLine);
                    report.Append("    ");
                    
                    for (int i = 0; i < oNoPrefLevels.Count; i++)
                    {
                        if (0 < i)
                        {
                            report.Append(", ");
                        }
                        // Attribute numbers are shown 1-based.
                        report.Append("Attribute " + (oNoPrefLevels[i] + 1));
                    }
                }
            }
            else
            {
                // User constraints are tuples: two entries mean a whole-attribute constraint with
                // the attribute index first, three entries mean attribute, preferred level and
                // other level.
                var oUserSpecifiedConstraints   = m_oExerciseAna.Constraints;
                
                if (0 < oUserSpecifiedConstraints.Count)
                {
                    report.Append(Environment.NewLine);
                    report.Append(Environment.NewLine);
                    report.Append("Additional Utility Constraints:");
                }

                var specifiedConstraints        = new CLongArray();
                CTuple constraint;

                for (int i = 0; i < oUserSpecifiedConstraints.Count; i++)
                {
                    constraint                  = oUserSpecifiedConstraints[i] as CTuple;

                    if (2 == constraint.Count)
                    {
                        specifiedConstraints.Add(constraint[0]);
                    }
                }

                if (0 < specifiedConstraints.Count)
                {
                    report.Append(Environment.NewLine + "  All Attribute Levels:");
                    report.Append(Environment.NewLine + "    ");

                    for (int i = 0; i < specifiedConstraints.Count; i++)
                    {
                        if (0 < i)
                        {
                            report.Append(", ");
                        }
                        report.Append("Attribute " + (specifiedConstraints[i] + 1));
                    }
                }

                // The partial heading appears whenever some constraints are not two-entry ones,
                // e.g. 3 constraints with 1 whole-attribute constraint gives 2 and prints it.
                if ((oUserSpecifiedConstraints.Count - specifiedConstraints.Count) > 0)
                {
                    report.Append(Environment.NewLine + "  Partial Attribute Levels:");

                    for (int i = 0; i < oUserSpecifiedConstraints.Count; i++)
                    {
                        constraint              = oUserSpecifiedConstraints[i] as CTuple;

                        if (3 == constraint.Count)
                        {
                            // Example: the tuple (1, 0, 2) prints "Attribute 2 Level 1 is
                            // preferred to Level 3".
                            report.AppendFormat("{0}    Attribute {1} Level {2} is preferred to Level {3}",
                                Environment.NewLine,
                                constraint[0] + 1,
                                constraint[1] + 1,
                                constraint[2] + 1);
                        }
                    }
                }
            }

            // The count decides the closing sentence: 0 reports that no utilities were computed, 1
            // uses the singular, anything else the plural with the number.
            switch (lNumRespondents)
            {
                case 0:
                    report.Append(Environment.NewLine + Environment.NewLine + "No utilities were computed because there are 0 respondents.");
                    break;
                
                case 1:
                    report.Append(Environment.NewLine + Environment.NewLine + "Successfully computed utilities for 1 respondent.");
                    break;
                
                default:
                    report.Append(Environment.NewLine + Environment.NewLine + "Successfully computed utilities for " + lNumRespondents + " respondents.");
                    break;
            }
            
            return report.ToString();
        }


		/// <summary>
		///     Spread the results to the
		///     FarPoint Spread control.
		/// </summary>
		/// <param name="lRespNum"></param>
		/// <param name="dTau"></param>
		/// <param name="adUtilities"></param>
		private void PaintResults(int lRespNum, double dTau, double[] adUtilities)
		{
			// Column 1 holds the respondent number, column 2 the tau with 3 decimals, and
			// utilities start in column 3.
			int lCol                        = 1;

			m_lRowUtilSheet                += 1;
			FarPointSpread.SetText(m_lRowUtilSheet, lCol, lRespNum.ToString());
			
			lCol++;
			FarPointSpread.SetDouble(m_lRowUtilSheet, lCol, dTau, 3);
            
			// Reset to 2 so the pre-increment in the loop puts the first utility in column 3; e.g.
			// 4 utilities fill columns 3 to 6.
			lCol                            = 2;
			foreach (double d in adUtilities)
			{
				lCol                       += 1;
				FarPointSpread.SetDouble(m_lRowUtilSheet, lCol, d, m_lNumDecimalPlaces);
			}
		}


		/// <summary>
		///     Set up the Spread Sheet to receive the
		///     individual utilities.
		/// </summary>
		/// <param name="lNumRespondents"></param>
		private void PrepPaint(int lNumRespondents)
		{
			double colWidth                 = 135.0;
			int lNumLevels                  = m_oAttMgr.LevelCount;

			// initialize
			FarPointSpread.SheetCount		= m_lSheetCount;
			// The summary sheet is unprotected first, then the utilities sheet is made active and
			// stays active while PaintResults writes rows.
			FarPointSpread.Sheet            = m_lSummarySheet;// set the summary sheet to start
            FarPointSpread.Protect          = false;

			FarPointSpread.Sheet            = m_lUtilSheet;
			FarPointSpread.Protect			= false;
			FarPointSpread.SheetName		= "Individual Utilities";

			// Example: 10 respondents and 7 levels give 11 rows and 9 columns.
			FarPointSpread.MaxRows			= m_lNumHeaderRowsUtilSheet + lNumRespondents;
			FarPointSpread.MaxCols			= (m_lNumHeaderColsUtilSheet + lNumLevels);

			FarPointSpread.SetRowHeight(0, 15.25);
			FarPointSpread.SetColWidth(0, 2.0);

			FarPointSpread.ClearHeaders();

			FarPointSpread.ColsFrozen		= m_lNumHeaderColsFrozenUtilSheet;
			FarPointSpread.RowsFrozen		= m_lNumHeaderRowsUtilSheet;

			int lRow                        = 0;
			int lCol                        = 0;

			//--- headers
			lRow						   += 1;
			lCol						   += 1;
			string strRespNum			    = "";

			// The first column's header is the description of the numbering scheme, or the chosen
			// variable's name when the scheme is OTHER.
			if (m_oExerciseAna.RespNumbering != ERespondentNumbering.Enum.OTHER)
			{
				strRespNum				    = m_oExerciseAna.RespNumbering.ToDescription();
			}
			else
			{
				strRespNum				    = m_oExerciseAna.RespNumVar;
			}

			FarPointSpread.SetColWidth(lCol, colWidth);
			FarPointSpread.SetText(lRow, lCol, strRespNum);
			lCol++;

			FarPointSpread.SetText(lRow, lCol, "Tau");

			colWidth = 90.0;
			foreach (CAttribute attribute in m_oAttMgr)
			{
				for (int j = 0; j < attribute.LevelCount; j++)
				{
					lCol			       += 1;
					// set a pretty default width
					FarPointSpread.SetColWidth(lCol, colWidth);
					FarPointSpread.SetText(lRow, lCol, attribute.GetLevel(j).Label);
				}
			}
		}


		/// <summary>
		///     Initialize the .utl file and
		///     set up the attribute manager.
		/// </summary>
		private void PrepSave()
		{
			// Creates a new ASCII, CRLF .utl file at UtlFile; it must exist before SaveRespondent
			// adds rows and is closed in EndSave.
			m_oCoUtlFile				= new CoUtilityFileClass();
			m_oCoUtlFile.CreateNew(UtlFile,
									(ENUM_LEGACY_FILE_ENCODING)ESFile.FILE_ENCODING_ASCII,
									(ENUM_LEGACY_FILE_LINEFEED)ESFile.LINEFEED_CRLF);
		}


		/// <summary>
		///     Create a data.UtilityConversion object to
		///     receive utilities and compute average
		///     import and utilities.
		/// </summary>
		private void PrepSummary()
		{
			// Create the Attribute Table
			AttributeRankOrder rankOrder		= AttributeRankOrder.NONE;
			// Builds a table mirroring the attribute manager, each attribute effects-coded with
			// its a-priori rank order and its levels added by index, so the summary can average
			// utilities per level.
			var Attributes                      = new AttributeTable();
			for (int i = 0; i < m_oAttMgr.Count; i++)
			{
				CAttribute a					= m_oAttMgr[i];
				switch (a.APrioriRanking)
				{
					case EAprioriRanking.Enum.NONE:
						rankOrder				= AttributeRankOrder.NONE;
						break;

					case EAprioriRanking.Enum.WORST_TO_BEST:
						rankOrder				= AttributeRankOrder.WORST_TO_BEST;
						break;

					case EAprioriRanking.Enum.BEST_TO_WORST:
						rankOrder				= AttributeRankOrder.BEST_TO_WORST;
						break;
				}
				Attributes.AddAttribute(new BRASATEC.Data.Conjoint.Attribute(a.Label, AttributeCodingMethod.EFFECTS, rankOrder));

				for (int j = 0; j < a.LevelCount; j++)
				{
					Attributes.AddAttributeLevel(i, a.GetLevel(j).Label, j);
				}
			}

			// The accumulator is built on this table, so the level order matches the utility
			// arrays passed to AddToSummary.
			m_oUtilSummary						= UtilityConvert.Create(Attributes, false);
		}
		


		/// <summary>
		///     Write the results to the utility file
		///     and then add the respondent to the
		///     Attribute Manager.
		/// </summary>
		private void SaveRespondent(int lRespNum, double dRSq, ref double[] adUtilities)
		{
			// No extra values are written; the value Estimate passes as dRSq is the engine's tau.
			double[]	adExtras		= null;
			double	pDevExps			= 0;
			m_oCoUtlFile.AddRespondent(lRespNum,
									   true,
									   dRSq,
									   pDevExps,
									   ref adExtras,
									   ref adUtilities);
		}

		#endregion


		#region Public Methods

		/// <summary>
		///     Start the physical part of the build.
		/// </summary>
		public void Start(CoCBCDesign2Lib.IProgressWindow oProgress)
		{
			// Runs the estimation on m_strBuildFile, so Estimate must have stored the build file
			// first; the progress window is cast to the engine library's interface.
			m_oCoCvaMonoRegEngine.Estimate(m_strBuildFile, (CoCVAUtilCalcLib.IProgressWindow)oProgress);
		}


		/// <summary>
		///     Release the engine.
		/// </summary>
		public void Dispose()
		{
			// Only drops the reference to the engine.
			m_oCoCvaMonoRegEngine = null;
		}

		#endregion
        
        private string m_strBuildFile = "";

        #region Public methods

        /// <summary>
        /// Estimate part-worth utilities for the CVA MonoReg system.
        /// </summary>
        public bool Estimate(string strBuildFile,  int hWnd)
        {
            // The build file is stored before the progress dialog is shown, because Start reads it
            // from this field.
            m_strBuildFile              = strBuildFile;

            using (var oComProgress = new dlgComProgress())
            {
                oComProgress.User       = this;
                oComProgress.ShowDialog();
                
                //--- check the cancel status
                if (oComProgress.CancelClicked || oComProgress.Error)
                {
                    return false;
                }
                
                m_oAttMgr               = m_oExercise.AttManager;
                var oEngine             = (CoCVAUtilCalcLib.ICVAUtilities)m_oCoCvaMonoRegEngine;
                int lRespondentCount    = oEngine.GetNumRespondents();
                var report              = this.GetTaskInfo(lRespondentCount);
                // The task text replaces the <TASKINFO> placeholder and the result is trimmed
                // before it is painted on the summary sheet.
                var finalReport         = oComProgress.FinalReport.Replace("<TASKINFO>", report).Trim();

                //--- create the final report

                PrepPaint(lRespondentCount);
                PrepSave();
                PrepSummary();

                m_lRowUtilSheet         = m_lNumHeaderRowsUtilSheet;
                
                double tau              = 0;
                int respondent          = 0;
                double[] utilities      = null;
                // Reset rewinds the engine's results, then each respondent returned goes to the
                // utilities sheet, the .utl file and the summary in turn.
                oEngine.Reset();
                while (oEngine.GetNextRespondent(ref respondent, ref tau, ref utilities))
                {
                    PaintResults(respondent, tau, utilities);
                    SaveRespondent(respondent, tau, ref utilities);
                    AddToSummary(ref utilities);
                }

                // The respondent count shown is the one reported by GetNumRespondents, not a count
                // of loop passes.
                EndPaint(lRespondentCount, finalReport);
                EndSave();
                
                return true;
            }
        }

        #endregion

    }
}
