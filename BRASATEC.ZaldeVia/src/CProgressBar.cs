/*
 * Holds the display settings for a progress bar and turns them into a "ProgressBar" CQstObject.
 * The settings are saved as a versioned study file, serialized, cloned and checked by StudyVerify.
 * The start, end and percent-to-see values are script expressions: GetQstObject evaluates them
 * with ScriptMethods.STEP, and StudyVerify checks that they are numeric. When UsePercentToSee is
 * set, GetQstObject also counts the total fields from the global question and list managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BRASATEC.ZaldeVia
{
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class CProgressBar : StorableModel<CProgressBar>
	{
		// ---------- Constructor/Destructor ----------
		public CProgressBar()
		{
			// Colors and width start empty, and GetQstObject leaves out any item whose string is
			// empty.
			Position = EProgressBarPosition.Enum.BOTTOM;
			Align = EAlign.Enum.DEFAULT;
			StartPercent = "0";
			EndPercent = "100";
			BackGroundColor = "";
			BarBackGroundColor = "";
			BarColor = "";
			TextColor = "";
			Width = "";
			PercentToSee = "100";
			UsePercentToSee = false;
		}

		// ---------- Variables ----------

		private const int CurrentVersion = 3;

		// ---------- Properties ----------

		public EProgressBarPosition.Enum Position { get; set; }
		public EAlign.Enum Align { get; set; }
		public string StartPercent { get; set; }
		public string EndPercent { get; set; }
		public string BackGroundColor { get; set; }
		public string BarBackGroundColor { get; set; }
		public string BarColor { get; set; }
		public string TextColor { get; set; }
		public string Width { get; set; }
		public string PercentToSee { get; set; }
		public bool UsePercentToSee { get; set; }

		// ---------- Functions ----------

		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			CQstItemFactory oQstItemFactory = new CQstItemFactory();

			CQstObject oProgressBar = new CQstObject()
			{
				QstType = "ProgressBar"
			};

			if (Width != "")
				oProgressBar.AddItem("width", oQstItemFactory.GetNewString(Width));

			// Position Table
			switch(Position)
			{
				// Only TOP and BOTTOM add a valign item. Any other position adds nothing.
				case EProgressBarPosition.Enum.TOP: oProgressBar.AddItem("valign", oQstItemFactory.GetNewString("top")); break;
				case EProgressBarPosition.Enum.BOTTOM: oProgressBar.AddItem("valign", oQstItemFactory.GetNewString("bottom")); break;
			}
			
			//Align Table
			if (Align != EAlign.Enum.DEFAULT) oProgressBar.AddItem("align", oQstItemFactory.GetNewString(EAlign.EnumToString(Align).ToLower()));


			//Note: These items are strings whose values have to exist
			oProgressBar.AddItem("startNum", oQstItemFactory.GetNewString( ScriptMethods.STEP(StartPercent, oSymbolTables) ));
			// The start and end values are added on every call, unlike the optional colors, so
			// their expressions must evaluate.
			oProgressBar.AddItem("endNum", oQstItemFactory.GetNewString(ScriptMethods.STEP(EndPercent, oSymbolTables)));
			
			if (BarBackGroundColor != "") oProgressBar.AddItem("barBgColor", oQstItemFactory.GetNewString(BarBackGroundColor));
			if (TextColor != "") oProgressBar.AddItem("textColor", oQstItemFactory.GetNewString(TextColor));
			if (BarColor != "") oProgressBar.AddItem("barColor", oQstItemFactory.GetNewString(BarColor));
			if (BackGroundColor != "") oProgressBar.AddItem("bgColor", oQstItemFactory.GetNewString(BackGroundColor));

			// The questions-seen mode adds the method flag 1, the evaluated percent and the total
			// field count.
			if (UsePercentToSee)
			{
				oProgressBar.AddItem("questions_seen_method", oQstItemFactory.GetNewLong(1));
				oProgressBar.AddItem("percent_to_see", oQstItemFactory.GetNewString(ScriptMethods.STEP(PercentToSee, oSymbolTables)));

				// The count comes from the global managers, not from the symbol tables passed in.
				int lTotalFields = GetTotalFieldCount();
				oProgressBar.AddItem("total_fields", oQstItemFactory.GetNewLong(lTotalFields));
			}

			return oProgressBar;
		}

		private static int GetTotalFieldCount()
		{
			// Both managers are fetched by type name from the singleton event manager. The cast
			// throws if a listener of another type is registered under that name.
			CQuestionManager oQuestionMgr = (CQuestionManager)ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener(typeof(CQuestionManager).Name);
			CListManager oListMgr = (CListManager)ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);

			// The indices enumerated below are taken after this call, so they reflect the order it
			// leaves.
			oQuestionMgr.OrderRandomSequences();

			// The index is taken before filtering, so it stays the question's position in the full
			// sequence, as GetLoopsGivenIndex expects.
			var qualifyingQuestionIndices = ((IEnumerable<IQuestion>)oQuestionMgr)
				.Select((q, i) => new { Question = q, Index = i })
				.Where(oItem => DoesQuestionCount(oItem.Question))
				.Select(oItem => oItem.Index);

			int lTotalFields = 0;
			foreach (int lQuestionIndex in qualifyingQuestionIndices)
			{
				var loopsForQuestion = oQuestionMgr.GetLoopsGivenIndex(lQuestionIndex);
				// A question outside any loop counts as one field.
				if (loopsForQuestion == null)
				{
					lTotalFields++;
					continue;
				}

				// Multiplies the list counts over the question's loops, counting a missing list as
				// 1. For example, nested loops over lists of 3 and 4 give 12 fields.
				int lFieldsInLoop = loopsForQuestion
					.Select(oLoop => oListMgr.GetParentListByName(oLoop.ListName))
					.Aggregate(1, (current, oPlist) => current * (oPlist == null ? 1 : oPlist.Count));

				// An empty list makes the product 0. The total is then set to int.MaxValue and
				// counting stops.
				if (lFieldsInLoop == 0)
				{
					lTotalFields = int.MaxValue;
					break;
				}
				lTotalFields += lFieldsInLoop;
			}
			return lTotalFields;
		}

		/// <summary>
		/// Only the four structural types are excluded; every other question type counts.
		/// </summary>
		private static bool DoesQuestionCount(IQuestion q)
		{
			switch (q.QuestionType)
			{
				case EQuestionType.Enum.UNDEFINED:
				case EQuestionType.Enum.START:
				case EQuestionType.Enum.PAGE_BREAK:
				case EQuestionType.Enum.TERMINATING: 
					return false;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Appends verification results for the numeric expressions. In position mode it may also
		/// add one warning when the study's structure makes position a poor measure of progress.
		/// </summary>
		public void StudyVerify( CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix )
		{
			strPrefix += "Progress Bar - ";

			ScriptMethods.VerifyNumericExpression( StartPercent, oSymbolTables, oResults, strPrefix + "Beginning Value - " );
			ScriptMethods.VerifyNumericExpression( EndPercent, oSymbolTables, oResults, strPrefix + "Ending Value - " );

			if( UsePercentToSee )
			{
				ScriptMethods.VerifyNumericExpression( PercentToSee, oSymbolTables, oResults, strPrefix + "Estimated % of Questions Seen - " );
			} else
			{
				bool bWarning = false;

				// Any loop, randomized block or randomized page sets the warning without looking
				// at skips.
				if( oStudy.QuestionManager.Loops.Count > 0 || oStudy.QuestionManager.RandomBlocks.Count > 0 || oStudy.QuestionManager.RandomPages.Count > 0 )
				{
					bWarning = true;
				} else
				{
					CSkipArray oSkipArray = oStudy.QuestionManager.GetSkips();

					if( oSkipArray.Count > 0 )
					{
						CQuestionManager.QuestionDictionaryHelper dictionary = oStudy.QuestionManager.GetQuestionNamesWithIndex();

						for( int lIndex = 0; lIndex < oSkipArray.Count; lIndex++ )
						{
							// A skip counts as backward when both question names are known and the
							// target's index is lower. For example, a skip from index 10 to index
							// 4 warns. Skips with an unknown name are ignored.
							if( oSkipArray[lIndex].SkipToType == ESkipToType.Enum.QUESTION &&
								 dictionary.ContainsKey( oSkipArray[lIndex].SkipFrom ) == true &&
								 dictionary.ContainsKey( oSkipArray[lIndex].SkipTo ) == true &&
								 dictionary[oSkipArray[lIndex].SkipFrom] > dictionary[oSkipArray[lIndex].SkipTo] )
							{
								bWarning = true;
								break;
							}
						}
					}
				}

				if( bWarning == true )
				{
					CVerifyResult oResult = new CVerifyResult()
					{
						ErrorLevel = 1,
						ErrorMessage = strPrefix + "The progress bar is currently based upon question position in the questionnaire.  Because the study has loops, randomized blocks, randomized pages, or backwards skips, you may wish to change the progress bar setting and base the progress upon questions seen."
					};

					// At most one warning is added, because the skip loop stops at the first
					// backward skip.
					oResults.Add( oResult );
				}
			}
		}


		// ----- Load
		public override void Load(CStudyFile oStudyFile)
		{
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadAction;
			bool bFailCheck = true;

			// handle the various file versions
			switch (lVersion)
			{
				// Only the current version skips the conversion prompt. Versions 1 and 2 call
				// ShouldConvert and throw a cancel exception if it returns false.
				case CurrentVersion: oReadAction = ReadStudyFileCurrentVersion; bFailCheck = false; break;
				// Version 2 stored the percents as plain lines and had no percent-to-see fields,
				// so those keep the constructor defaults.
				case 2: oReadAction = ReadStudyFileVersion2; break;
				case 1: oReadAction = ReadStudyFileVersion1; break;
				default: throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// if we failed and the user cancels
			if (bFailCheck && oStudyFile.ShouldConvert() == false)
				throw new StudyConversionCancelException("The study load has been canceled.");

			// read the data
			oReadAction(oStudyFile);
		}

		// ----- Save
		public override void Save(CStudyFile oStudyFile)
		{
			 
			// The version is written as text, and Load reads it back with ReadLineInt32.
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString()) ;
			oStudyFile.Stream.WriteLine((int)Position);
			oStudyFile.Stream.WriteLine((int)Align);
			// The expressions are written as text blocks, which matches ReadTextBlock in the
			// current reader. Plain lines are used only by the older readers.
			oStudyFile.Stream.WriteTextBlock(StartPercent);
			oStudyFile.Stream.WriteTextBlock(EndPercent);
			oStudyFile.Stream.WriteLine(BackGroundColor);
			oStudyFile.Stream.WriteLine(BarBackGroundColor);
			oStudyFile.Stream.WriteLine(BarColor);
			oStudyFile.Stream.WriteLine(TextColor);
			oStudyFile.Stream.WriteLine(Width);
			oStudyFile.Stream.WriteTextBlock(PercentToSee);
			oStudyFile.Stream.WriteLine(UsePercentToSee);
		}

		// ----- GetObjectData
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Enums are stored as ints, and the serialization constructor casts them back.
			info.AddValue("Position", (int) Position);
			info.AddValue("Align", (int) Align);
			info.AddValue("StartPercent", StartPercent);
			info.AddValue("EndPercent", EndPercent);
			info.AddValue("BackGroundColor", BackGroundColor);
			info.AddValue("BarBackGroundColor", BarBackGroundColor);
			info.AddValue("BarColor", BarColor);
			info.AddValue("PercentToSee", PercentToSee);
			info.AddValue("UsePercentToSee", UsePercentToSee);
			info.AddValue("TextColor", TextColor);
			info.AddValue("Width", Width);
		}

		// ----- Read Study File Current Version
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Position = (EProgressBarPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			Align = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
			StartPercent = oStudyFile.Stream.ReadTextBlock();
			EndPercent = oStudyFile.Stream.ReadTextBlock();
			BackGroundColor = oStudyFile.Stream.ReadLine();
			BarBackGroundColor = oStudyFile.Stream.ReadLine();
			BarColor = oStudyFile.Stream.ReadLine();
			TextColor = oStudyFile.Stream.ReadLine();
			Width = oStudyFile.Stream.ReadLine();
			PercentToSee = oStudyFile.Stream.ReadTextBlock();
			UsePercentToSee = oStudyFile.Stream.ReadLineBoolean();
		}

		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			Position = (EProgressBarPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			Align = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
			StartPercent = oStudyFile.Stream.ReadLine();
			EndPercent = oStudyFile.Stream.ReadLine();
			BackGroundColor = oStudyFile.Stream.ReadLine();
			BarBackGroundColor = oStudyFile.Stream.ReadLine();
			BarColor = oStudyFile.Stream.ReadLine();
			TextColor = oStudyFile.Stream.ReadLine();
			Width = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 1 keeps only the position and the two percents. Its other lines are read and
		/// discarded to advance the stream past them.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			Position = (EProgressBarPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			StartPercent = oStudyFile.Stream.ReadLine();
			EndPercent = oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
		}

		// ----- Clone
		public override CProgressBar Clone()
		{
			// Copies all eleven properties. The strings are immutable, so sharing them with the
			// clone is harmless.
			return new CProgressBar()
			{
				Position = Position,
				Align = Align,
				StartPercent = StartPercent,
				EndPercent = EndPercent,
				BackGroundColor = BackGroundColor,
				BarBackGroundColor = BarBackGroundColor,
				BarColor = BarColor,
				PercentToSee = PercentToSee,
				UsePercentToSee = UsePercentToSee,
				TextColor = TextColor,
				Width = Width
			};
	}

		/// <summary>
		/// Reads the keys written by GetObjectData, so any property added there must be read here
		/// too.
		/// </summary>
		public CProgressBar(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Position = (EProgressBarPosition.Enum)info.GetInt32("Position");
			Align = (EAlign.Enum)info.GetInt32("Align");
			StartPercent = info.GetString("StartPercent");
			EndPercent = info.GetString("EndPercent");
			BackGroundColor = info.GetString("BackGroundColor");
			BarBackGroundColor = info.GetString("BarBackGroundColor");
			BarColor = info.GetString("BarColor");
			PercentToSee = info.GetString("PercentToSee");
			UsePercentToSee = info.GetBoolean("UsePercentToSee");
			TextColor = info.GetString("TextColor");
			Width = info.GetString("Width");
		}
	}
}
