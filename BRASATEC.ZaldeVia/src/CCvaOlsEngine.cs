/*
 * Runs an ordinary least squares conjoint estimation through a COM engine and publishes the
 * per-respondent results. The constructor unlocks the engine. Estimate shows a progress dialog
 * with this object as its user, so Start can run the COM estimation on the build file. Once the
 * dialog closes without cancel or error, each respondent is read back and fed to three sinks: the
 * individual-utilities sheet, the UTL file and a running summary. The summary sheet and the
 * attribute file are then written. Exercise, ExerciseAna, FarPointSpread, UtlFile and AttFile must
 * all be set before Estimate runs.
 */
using System;
using System.Linq;
using System.Text;

using CoCVAUtilCalcLib;
using CoLegacyFileLib;
using BRASATEC.Application;
using BRASATEC.Application.Licensing;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
	public class CCvaOlsEngine : IComProgressUser , IDisposable
	{
		/// <summary>
		/// Sheet indexes: PrepPaint sets SheetCount to m_lSheetCount, which makes sheets 0 and 1
		/// valid.
		/// </summary>
		private const int m_lSummarySheet = 0;
		private const int m_lUtilSheet = 1;
		private const int m_lSheetCount = 2;

		/// <summary>
		/// On the utilities sheet, row 1 holds the column labels, and respondent rows start below
		/// it.
		/// </summary>
		private const int m_lNumHeaderRowsUtilSheet = 1;
		private const int m_lNumHeaderColsUtilSheet = 2;
		private const int m_lNumHeaderColsFrozenUtilSheet = 2;

		private const int m_lNumColsSummarySheet = 3;

		private const int m_lNumDecimalPlaces = 5;

		/// <summary>
		/// Rows on the summary sheet that do not depend on the attribute set. EndPaint adds one row
		/// per level and one per attribute to this count, then one per report line.
		/// </summary>
		private const int m_lNumFixedRowsSummarySheet = 8;

		/// <summary>
		/// The last row written on the utilities sheet. Estimate resets it to the header row count,
		/// and PaintResults increments it before each write.
		/// </summary>
		private int m_lRowUtilSheet;

		/// <summary>
		/// Set by Estimate before the dialog opens, because Start reads it.
		/// </summary>
		private string m_strBuildFile = "";

		private CAttributeManager m_oAttMgr;
		private CoCVAOLS m_oCoCvaOlsEngine = null;
		private CoUtilityFile m_oCoUtlFile;
		private BRASATEC.Analysis.UtilityConvert m_oUtilSummary;
		private CCvaExercise m_oExercise;
		private CCvaExerciseAna m_oExerciseAna;


		/////////////////////////////// CONSTRUCTION /////////////////////////////


		/// <summary>
		/// This constructor is pretty much default - just fill out the required
		/// properties and you're good to go.  The Estimate() method will not
		/// return until the estimation is complete, or the user has cancelled
		/// the process.
		/// </summary>
		public CCvaOlsEngine ()
		{
			// The file names start empty and are filled in by the caller through the property
			// setters.
			UtlFile = "";
			AttFile = "";

			// Unlock the COM module
			int[] PrimesArray = null;
			// The unlock primes go into this 3 by 4 table, which is handed to the unlock helper.
			int[,] PrimesTable = new int[3 , 4];
			// Licensed unlock primes are supplied here.
			PrimesTable[0 , 0] = 0;
			PrimesTable[0 , 1] = 0;
			PrimesTable[0 , 2] = 0;
			PrimesTable[0 , 3] = 0;
			PrimesTable[1 , 0] = 0;
			PrimesTable[1 , 1] = 0;
			PrimesTable[1 , 2] = 0;
			PrimesTable[1 , 3] = 0;
			PrimesTable[2 , 0] = 0;
			PrimesTable[2 , 1] = 0;
			PrimesTable[2 , 2] = 0;
			PrimesTable[2 , 3] = 0;

			// The unlock is a handshake in a fixed order: client key A, then the engine's UnlockA,
			// then a check of the key the engine returned, then client key B and UnlockB.
			// PrimesArray is passed by ref each time so that every step sees the previous step's
			// output. Any failing step throws, so a constructed instance always holds an unlocked
			// engine.
			UnlockModule oUnlock = new UnlockModule ();
			oUnlock.SetPrimes (PrimesTable);

			oUnlock.GenerateClientUnlockAKey (ref PrimesArray);

			m_oCoCvaOlsEngine = new CoCVAOLS ();

            WellaDex.CoBRASATECUnlockModule Unlocker = (WellaDex.CoBRASATECUnlockModule)m_oCoCvaOlsEngine;
			if ( Unlocker.UnlockA (ref PrimesArray) )
			{
				if ( oUnlock.VerifyServerUnlockAKey (PrimesArray) )
				{
					oUnlock.GenerateClientUnlockBKey (ref PrimesArray);
					if ( ! Unlocker.UnlockB (ref PrimesArray) )
					{
						throw new Exception ( "The CVA OLS Engine could not be unlocked." );
					}
				}
				else
				{
					throw new Exception ( "The CVA OLS Engine could not be unlocked." );
				}
			}
			else
			{
				throw new Exception ( "The CVA OLS Engine could not be unlocked." );
			}

		}


		/// <summary>
		/// Only drops the reference to the COM engine; no other field is cleared.
		/// </summary>
		public void Dispose()
		{			
			m_oCoCvaOlsEngine = null;
		}


		/////////////////////////////// INTERFACE /////////////////////////////

		public void Start ( CoCBCDesign2Lib.IProgressWindow oProgress )
		{
            // Estimates from the build file that Estimate stored. The progress window is cast to
            // the COM library's own progress interface.
            m_oCoCvaOlsEngine.Estimate ( m_strBuildFile , ( CoCVAUtilCalcLib.IProgressWindow ) oProgress);
		}

		public string AttFile
		{
			private get; set;
		}

	    public IExercise Exercise
		{
			set { this.m_oExercise = (CCvaExercise) value; }
		}
		public IExerciseAna ExerciseAna
		{
			set { this.m_oExerciseAna = (CCvaExerciseAna) value; }
		}

		/// <summary>
		/// This is the FarPointSpread object to be used for output.
		/// </summary>
		public CFarPointSpread FarPointSpread
		{
			private get; set;
		}

		/// <summary>
		/// This is the name of the UTL file to write to.  It is overwritten at
		/// runtime if it exists.
		/// </summary>
		public string UtlFile
		{
			private get; set;
		}

		/// <summary>
		/// Returns false, with no sheet or file touched, when the dialog reports cancel or error.
		/// Otherwise it returns true after all output is written. hWnd is not read here.
		/// </summary>
		public bool Estimate ( string strBuildFile, int hWnd )
		{
			double[] Utilities = null;
			double RSq = 0.0;
			int lRespIndex = 0;

			m_strBuildFile = strBuildFile;
			using ( dlgComProgress oDlg = new dlgComProgress() )
			{
				oDlg.User = this;
                oDlg.ShowDialog();
				if ( oDlg.CancelClicked || oDlg.Error )
				{					
					return false;
				}

			    // The attribute manager has to be captured before the Prep calls, because each of
			    // them reads it.
			    m_oAttMgr = m_oExercise.AttManager;
				ICVAUtilities oInterface = (ICVAUtilities) m_oCoCvaOlsEngine;
				int lNumRespondents = oInterface.GetNumRespondents ();
				string strTaskInfo = GetTaskInfo ( lNumRespondents );
				// The dialog's final report carries a <TASKINFO> placeholder that is replaced with
				// the text built by GetTaskInfo.
				string strReport = oDlg.FinalReport.Replace ( "<TASKINFO>" , strTaskInfo );

				// PrepPaint leaves the spread on the utilities sheet, which is where PaintResults
				// writes inside the loop. PrepSave opens the UTL file, and PrepSummary builds the
				// accumulator. All three must run before the loop.
				PrepPaint ( lNumRespondents );
				PrepSave ();
				PrepSummary ();
				m_lRowUtilSheet = m_lNumHeaderRowsUtilSheet;
				// Rewinds the engine's respondent cursor so that the loop below sees every
				// respondent from the first.
				oInterface.Reset ();				
				while ( oInterface.GetNextRespondent ( ref lRespIndex , ref RSq , ref Utilities ) )
				{
					PaintResults ( lRespIndex , RSq , Utilities );
					SaveRespondent ( lRespIndex , RSq , ref Utilities );
					AddToSummary ( ref Utilities );
				}

				// EndPaint switches the spread to the summary sheet, so it must come after the
				// last PaintResults. EndSave closes the UTL file opened by PrepSave.
				EndPaint ( lNumRespondents , strReport );
				EndSave ();
			}

			return true;
		}


		/////////////////////////////// UTILITIES /////////////////////////////


		private void AddToSummary ( ref double[] adUtilities )
		{
			m_oUtilSummary.AddCase ( adUtilities );
		}

		private void EndPaint ( int lNumRespondents , string strReport )
		{
			double[] Utilities = null;
			double[] StdDevs = null;
			double[] Importances = null;
			double[] StdDevsOfImportances = null;

			// Averages come back in the same flat attribute-then-level order in which PrepSummary
			// registered the levels. The loops below walk the same order to index them.
			m_oUtilSummary.GetAverageUtilities ( BRASATEC.Analysis.UtilityConversionType.ZERO_CENTER_UTILS , out Utilities , out StdDevs );
			m_oUtilSummary.GetAverageImportances ( out Importances , out StdDevsOfImportances );

			int row = 0;
			int col = 1;

			FarPointSpread.Sheet = m_lSummarySheet;
			FarPointSpread.SheetName = "Summary";

			// Sizes the sheet for the fixed rows plus one row per level and one per attribute. For
			// example, 2 attributes with 3 levels each give 8 + 6 + 2 = 16 rows before the report
			// lines are added.
			FarPointSpread.MaxRows = m_lNumFixedRowsSummarySheet + m_oAttMgr.LevelCount + m_oAttMgr.Count;
			FarPointSpread.MaxCols = m_lNumColsSummarySheet;
			FarPointSpread.SetRowHeight ( 0 , 15.25 );
			FarPointSpread.SetColWidth ( 0 , 2 );
			FarPointSpread.SetColWidth ( 1 , 320 );
			FarPointSpread.SetColWidth ( 2 , 170 );
			FarPointSpread.SetColWidth ( 3 , 170 );
			FarPointSpread.ClearHeaders ();

			// Layout: the title goes on row 2, the respondent count on row 4, and the utility
			// headers on row 6. Level rows follow, then a blank row, then the importance header
			// and one row per attribute.
			row++;
			row++;
			col = 1;
			FarPointSpread.SetHeader ( row , col , "CVA Ordinary Least Squares Run Summary Results" );
			// Spans the title from column 1 across every column of the sheet.
			FarPointSpread.AddCellSpan ( row , 1 , 1 , FarPointSpread.MaxCols );

			row++;
			row++;
			col = 1;
			FarPointSpread.SetHeader ( row , col , "Number of Respondents" );
			col = 2;
			FarPointSpread.SetLong ( row , col , lNumRespondents );

			row++;
			row++;
			col = 1;
			FarPointSpread.SetHeader ( row , col , "Average Utilities (Zero-Centered Diffs)" );
			col = 2;
			FarPointSpread.SetHeader ( row , col , "Average Utilities" );
			col = 3;
			FarPointSpread.SetHeader ( row , col , "Standard Deviation" );
			// A running index into the flat utility arrays, advanced once per level across all
			// attributes.
			int utilIndex = 0;
			foreach ( CAttribute oAtt in m_oAttMgr )
			{
				for ( int lLevel = 0 ; lLevel < oAtt.LevelCount ; lLevel++ )
				{
					row++;
					col = 1;
					FarPointSpread.SetText ( row , col , oAtt.GetLevel ( lLevel ).Label );
					col = 2;
					FarPointSpread.SetDouble ( row , col , Utilities[utilIndex] , m_lNumDecimalPlaces );
					col = 3;
					FarPointSpread.SetDouble ( row , col , StdDevs[utilIndex] , m_lNumDecimalPlaces );
					utilIndex++;
				}
			}

			row++;
			row++;
			col = 1;
			FarPointSpread.SetHeader ( row , col , "Average Importances" );
			col = 2;
			FarPointSpread.SetHeader ( row , col , "Average Importances" );
			col = 3;
			FarPointSpread.SetHeader ( row , col , "Standard Deviation" );
			for ( int lAtt = 0 ; lAtt < m_oAttMgr.Count ; lAtt++ )
			{
				CAttribute oAtt = m_oAttMgr[lAtt];
				row++;
				col = 1;
				FarPointSpread.SetText ( row , col , oAtt.Label );
				col = 2;
				// Importances are multiplied by 100 for display, so an average of 0.25 is shown as
				// 25.
				FarPointSpread.SetDouble ( row , col , Importances[lAtt] * 100.0 , m_lNumDecimalPlaces );
				col = 3;
				FarPointSpread.SetDouble ( row , col , StdDevsOfImportances[lAtt] * 100.0 , m_lNumDecimalPlaces );
			}

			// The report is split into lines. The first two lines are skipped, and the rest are
			// written below the importances after a one-row gap.
			string[] args = strReport.Split ( new string[] { Environment.NewLine } , StringSplitOptions.None );
			FarPointSpread.MaxRows += args.Length;
			row += 2;
			for ( int i = 2 ; i < args.Length ; i++ )
			{
				row++;
				col = 1;
				FarPointSpread.SetText ( row , col , args[i] );
			}
		}

		private void EndSave ()
		{
			// The UTL file is closed first. The attribute file is then written from the same
			// attribute manager that shaped the utility columns.
			m_oCoUtlFile.Close ();

			bool bWroteWeight = false;
			bool bWroteDNC = false;
			CAttFile oAttFile = new CAttFile ();
			oAttFile.OpenFile ( AttFile );

			// Save the attribute info
			oAttFile.AttributeManager = m_oAttMgr;
			oAttFile.WriteAttributeSection ();
			oAttFile.WriteAttributeLabelSection ();
			// The two flags are passed by reference for the writer to set. They are not read
			// afterwards.
			oAttFile.WriteConditionalPriceSection ( this.m_oExercise.AttManager.CondRelManager, m_oExercise , ref bWroteWeight , ref bWroteDNC );
			oAttFile.CloseFile ();
		}

		/// <summary>
		/// Builds the text that replaces &lt;TASKINFO&gt;: the tasks used, the recode method, any
		/// utility constraints, and a sentence on the respondent count.
		/// </summary>
		private string GetTaskInfo ( int lNumRespondents )
		{
			string strType;
			CLongArray larNotIncluded;
			StringBuilder sb = new StringBuilder (); 
			sb.Append ( "Tasks Included: " );

			if ( m_oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE )
			{
				strType = "Pairwise";
			}
			else
			{
				strType = "Single Concept";
			}

			// With no excluded tasks, only the task type is named. Otherwise each included task is
			// listed one-based as the exercise name and number, so task index 0 of an exercise "X"
			// appears as "X_1".
			if ( m_oExerciseAna.TasksNotIncluded.Count == 0 )
			{
				sb.Append ( "All " + strType );
			}
			else
			{
				foreach ( int lTask in m_oExerciseAna.GetTasksIncluded ( m_oExercise.DesignParams.NumTasks ).ToArray () )
				{
					sb.Append ( m_oExercise.Name + "_" + ( lTask + 1 ) + " " );
				}
			}

			sb.Append ( Environment.NewLine + Environment.NewLine + "Recode Method: " );
			switch ( m_oExerciseAna.ResponseCoding )
			{
				case EResponseCoding.Enum.ZERO_CENTER:
					sb.Append ( "Zero-Centered" );
					break;
				case EResponseCoding.Enum.LOGIT:
					sb.Append ( "Logit" );
					break;
				default:
					sb.Append ( "None" );
					break;
			}

			// Category Constraints
			if ( m_oExerciseAna.ConstraintsFromStudy )
			{
				larNotIncluded = new CLongArray ();
				CAttributeManager pAttMgr = m_oExercise.AttManager;
				for ( int lAtt = 0 ; lAtt < pAttMgr.Count ; lAtt++ )
				{
					if ( pAttMgr[lAtt].APrioriRanking != EAprioriRanking.Enum.NONE )
					{
						larNotIncluded.Add ( lAtt );
					}
				}

				// Write out the attributes that are included in the constraints.
				if ( larNotIncluded.Count > 0 )
				{
					sb.Append ( Environment.NewLine + Environment.NewLine + "Additional Utility Constraints:" + Environment.NewLine );
					sb.Append ( "  All Attribute Levels:" + Environment.NewLine );
					sb.Append ( "    " );
					for ( int i = 0 ; i < larNotIncluded.Count ; i++ )
					{
						if ( i > 0 )
						{
							sb.Append ( ", " );
						}
                        sb.Append ( "Attribute " + ( larNotIncluded[i] + 1 ) );
					}
				}
			}
			else
			{
				// Constraint tuples are read by size. A 2-tuple names a whole attribute in its
				// first element. A 3-tuple says that, within the attribute in element 0, the level
				// in element 1 is preferred to the level in element 2.
				CTupleArray pConstraints = m_oExerciseAna.Constraints;
				if ( pConstraints.Count > 0 )
				{
					sb.Append ( Environment.NewLine + Environment.NewLine + "Additional Utility Constraints:" );
				}
				larNotIncluded = new CLongArray ();
				for ( int i = 0 ; i < pConstraints.Count ; i++ )
				{
					CTuple oTuple = pConstraints[i];
					if ( oTuple.Count == 2 )
					{
						larNotIncluded.Add ( oTuple[0] );
					}
				}

				// Write out the attributes that are included in the constraints.
				if ( larNotIncluded.Count > 0 )
				{
					sb.Append ( Environment.NewLine + "  All Attribute Levels:" );
					sb.Append ( Environment.NewLine + "    " );
					for ( int i = 0 ; i < larNotIncluded.Count ; i++ )
					{
						if ( i > 0 )
						{
							sb.Append ( ", " );
						}
                        sb.Append ( "Attribute " + ( larNotIncluded[i] + 1 ) );
					}
				}

				// Write out the attribute levels that are included in the constraints.
				if ( pConstraints.Count - larNotIncluded.Count > 0 )
				{
					sb.Append ( Environment.NewLine + "  Partial Attribute Levels:" );
					for ( int lCon = 0 ; lCon < pConstraints.Count ; lCon++ )
					{
						CTuple oTuple = pConstraints[lCon];
						if ( oTuple.Count == 3 )
						{
                            sb.AppendFormat ( Environment.NewLine + "    " + "Attribute {0} Level {1} is preferred to Level {2}" , oTuple[0] + 1, oTuple[1] + 1, oTuple[2] + 1 );
						}
					}
				}
			}

            // Picks the wording for the respondent count, so the text reads "1 respondent" in the
            // singular and names 0 respondents explicitly.
            switch ( lNumRespondents )
            {
                case 0:
                    sb.Append(Environment.NewLine + Environment.NewLine + "No utilities were computed because there are 0 respondents.");
                    break;

                case 1:
                    sb.Append(Environment.NewLine + Environment.NewLine + "Successfully computed utilities for 1 respondent.");
                    break;

                default:
                    sb.Append(Environment.NewLine + Environment.NewLine + "Successfully computed utilities for " + lNumRespondents + " respondents.");
                    break;
            }

			sb.Append ( Environment.NewLine );
			return sb.ToString ();
		}

		/// <summary>
		/// Writes one respondent row on whatever sheet is current. Column 1 holds the respondent
		/// number, column 2 the R-squared to 3 decimals, and columns 3 onward the utilities in
		/// level order. The first respondent lands on row 2.
		/// </summary>
		private void PaintResults ( int lRespNum , double dRSq , double[] adUtilities )
		{
			int col = 1;
			m_lRowUtilSheet++;
			FarPointSpread.SetText ( m_lRowUtilSheet , col , lRespNum.ToString () );

			col++;
			FarPointSpread.SetDouble ( m_lRowUtilSheet , col , dRSq , 3 );

			col = 2;
			foreach ( double dUtil in adUtilities )
			{
				col++;
				FarPointSpread.SetDouble ( m_lRowUtilSheet , col , dUtil , m_lNumDecimalPlaces );
			}
		}

		private void PrepPaint ( int lNumRespondents )
		{
			double dDefColWidth = 135;
			int lAtts = m_oAttMgr.LevelCount;
			// Both sheets are unprotected before writing. The spread is left on the utilities
			// sheet for PaintResults.
			FarPointSpread.SheetCount = m_lSheetCount;

			// Setup the output sheet
			FarPointSpread.Sheet = m_lSummarySheet;
			FarPointSpread.Protect = false;
			FarPointSpread.Sheet = m_lUtilSheet;
			FarPointSpread.Protect = false;

			FarPointSpread.SheetName = "Individual Utilities";
			// There is one row per respondent under the header row, and one column per level after
			// the number and R-squared columns.
			FarPointSpread.MaxRows = m_lNumHeaderRowsUtilSheet + lNumRespondents;
			FarPointSpread.MaxCols = m_lNumHeaderColsUtilSheet + lAtts;
			FarPointSpread.SetRowHeight ( 0 , 15.25 );
			FarPointSpread.SetColWidth ( 0 , 2 );
			FarPointSpread.ClearHeaders ();
			FarPointSpread.ColsFrozen = m_lNumHeaderColsFrozenUtilSheet;
			FarPointSpread.RowsFrozen = m_lNumHeaderRowsUtilSheet;
			int row = 0;
			int col = 0;

			// Headers
			string strLabel;
			// The first header is the description of the numbering scheme. For the OTHER scheme,
			// the name of the respondent numbering variable is used instead.
			if ( m_oExerciseAna.RespNumbering != ERespondentNumbering.Enum.OTHER )
			{
				strLabel = m_oExerciseAna.RespNumbering.ToDescription ();
			}
			else
			{
				strLabel = m_oExerciseAna.RespNumVar;
			}

			row++;
			col++;
			FarPointSpread.SetColWidth ( col , dDefColWidth );
			FarPointSpread.SetText ( row , col , strLabel );
			col++;
			FarPointSpread.SetText ( row , col , "R-Sq" );
			// The respondent column gets width 135. Each level column gets 90, set as it is
			// labelled.
			dDefColWidth = 90;
			foreach ( CAttribute oAtt in m_oAttMgr )
			{
				for ( int lLevel = 0 ; lLevel < oAtt.LevelCount ; lLevel++ )
				{
					col++;
					FarPointSpread.SetColWidth ( col , dDefColWidth );
					FarPointSpread.SetText ( row , col , oAtt.GetLevel ( lLevel ).Label );
				}
			}
		}

		private void PrepSave ()
		{
			m_oCoUtlFile = new CoUtilityFile ();
			m_oCoUtlFile.CreateNew ( UtlFile , ENUM_LEGACY_FILE_ENCODING.ASCII , ENUM_LEGACY_FILE_LINEFEED.WINDOWS );
		}

		/// <summary>
		/// Builds the attribute description the utility summary needs: a rank order per attribute,
		/// mapped from its a priori ranking, and its levels coded 0 upward in level order. It then
		/// creates the accumulator that AddToSummary feeds and EndPaint reads.
		/// </summary>
		private void PrepSummary ()
		{
			var type = AttributeRankOrder.PreRanking_None;
			IAttributeInfo pAttInfo = new AttributeTable ();

			for ( int lAtt = 0 ; lAtt < m_oAttMgr.Count ; lAtt++ )
			{
				CAttribute oAtt = m_oAttMgr[lAtt];
				double[] adLevelCodes;
				switch ( oAtt.APrioriRanking )
				{
					case EAprioriRanking.Enum.NONE:
						type = AttributeRankOrder.PreRanking_None;
						break;
					case EAprioriRanking.Enum.BEST_TO_WORST:
						type = AttributeRankOrder.BestToWorst_MostPreferredIsHigh;
						break;
					case EAprioriRanking.Enum.WORST_TO_BEST:
						type = AttributeRankOrder.WorstToBest_MostPreferredIsLow;
						break;
				}
				pAttInfo.AddAttribute ( new BRASATEC.Data.Conjoint.Attribute ( oAtt.Label , AttributeCodingMethod.NotSpecified , type ) );

				adLevelCodes = new double[oAtt.LevelCount];
				for ( int lLevel = 0 ; lLevel < oAtt.LevelCount ; lLevel++ )
				{
					adLevelCodes[lLevel] = lLevel + 1;
					pAttInfo.AddAttributeLevel ( lAtt , oAtt.GetLevel ( lLevel ).Label , lLevel );
				}
			}

			m_oUtilSummary = BRASATEC.Analysis.UtilityConvert.Create ( pAttInfo , false );
		}

		/// <summary>
		/// Appends one respondent to the UTL file opened by PrepSave. It must run before EndSave
		/// closes that file.
		/// </summary>
		private void SaveRespondent ( int lRespNum , double dRSq , ref double[] adUtilities )
		{
			double[] adNone = null;
			m_oCoUtlFile.AddRespondent ( lRespNum , true , dRSq , 0 , ref adNone , ref adUtilities );
		}


	}
}
