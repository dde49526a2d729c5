/*
 * Holds the display settings for an ACBC tournament question and moves them between a settings
 * panel, the study file, binary serialization, language files and the question object built for
 * the survey. Populate copies the fields into the panel and Save copies them back; Verify checks
 * the panel before that copy. GetQstObject turns the fields into named items, adding most of them
 * only when set, and works out where the last question of the exercise skips to. Load picks a
 * reader by the version number that Save writes first, so Save and ReadStudyFileCurrentVersion
 * must keep the same field order.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
	[Serializable()]
	public class CAcbcTournamentTemplate :  StorableModel<CAcbcTournamentTemplate>, IAcbcQuestionTemplate, ITranslatable
	{
		/// <summary>
		/// Version number that Save writes as its first line. Load sends versions 1 to 3 to their
		/// own readers and throws for any other number that is not this one. Raising it needs a
		/// matching case in Load and a reader that keeps the previous layout.
		/// </summary>
		private const int CurrentVersion = 4;

		/// <summary>
		/// Empty strings here mean unset: GetQstObject adds no item for them. The formatted-text
		/// fields are created here so that Load, LoadFromLangFile, SaveToLangFile and Clone can use
		/// them directly.
		/// </summary>
		public CAcbcTournamentTemplate()
		{
			ShowAltColors = false;
			TaskAlign = EAlign.Enum.DEFAULT;
			ShowAttributeColumn = EYesNo.Enum.DEFAULT;
			AttColWidth = "";
			QuestionWidth = "";
			TaskWidth = "";
			CellBorder = "";
			CellPadding = "";
			ConceptBorder = "";
			AttLabels = new CFormattedText();
			LevLabels = new CFormattedText();
			ErrorText = "";
			FooterText = new CFormattedText();
			Header1Text = new CFormattedText() { Text = "Among these three, which is the best option?  (I've grayed out any features that are the same, so you can just focus on the differences.)" };
			Header2Text = new CFormattedText() { Text = "([%ACBCCurrentChoiceTask()%] of [%ACBCNumChoiceTasks()%])" };
			CommonLevelBgColor = "";
			CommonLevelTextColor = "";
		}

		/// <summary>
		/// Deserialization constructor for binary serialization. Every key read here must match a
		/// key written by GetObjectData, because SerializationInfo throws when a requested name is
		/// missing.
		/// </summary>
		public CAcbcTournamentTemplate(SerializationInfo info, StreamingContext context)
		{
			this.ShowAltColors = info.GetBoolean("ShowAltColors");
			this.TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
			this.ShowAttributeColumn = (EYesNo.Enum)info.GetValue("ShowAttributeColumn", typeof(EYesNo.Enum));
			this.AttColWidth = info.GetString("AttColWidth");
			this.QuestionWidth = info.GetString("QuestionWidth");
			this.TaskWidth = info.GetString("TaskWidth");
			this.CellBorder = info.GetString("CellBorder");
			this.CellPadding = info.GetString("CellPadding");
			this.ConceptBorder = info.GetString("ConceptBorder");
			this.AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
			this.LevLabels = (CFormattedText)info.GetValue("LevLabels", typeof(CFormattedText));
			this.ErrorText = info.GetString("ErrorText");
			this.FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			this.Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			this.Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			this.CommonLevelBgColor = info.GetString("CommonLevelBgColor");
			this.CommonLevelTextColor = info.GetString("CommonLevelTextColor");
		}

		public string AttColWidth { get; set; }

		public CFormattedText AttLabels { get; set; }

		public string CellBorder { get; set; }

		public string CellPadding { get; set; }

		public string ConceptBorder { get; set; }

		public string CommonLevelBgColor { get; set; }
		
		public string CommonLevelTextColor { get; set; }

		public string ErrorText { get; set; }

		public CFormattedText FooterText { get; set; }

		public CFormattedText Header1Text { get; set; }

		public CFormattedText Header2Text { get; set; }

		public CFormattedText LevLabels { get; set; }

		/// <summary>
		/// DEFAULT means GetQstObject sends no task_align item; any other value is sent as its
		/// lowercased name.
		/// </summary>
		public EAlign.Enum TaskAlign { get; set; }

		public string QuestionWidth { get; set; }

		public bool ShowAltColors { get; set; }

        /// <summary>
        /// In GetQstObject, DEFAULT follows the exercise's ShowAttLabels, YES always adds the
        /// labels item, and any other value leaves it out.
        /// </summary>
        public EYesNo.Enum ShowAttributeColumn { get; set; }

		public string TaskWidth { get; set; }

		#region IAcbcQuestionTemplate Members
		
		/// <summary>
		/// The explicit interface properties below forward to the public auto-properties, so both
		/// views read and write the same storage.
		/// </summary>
		string IAcbcQuestionTemplate.ErrorText
		{
			get
			{
				return ErrorText;
			}
			set
			{
				ErrorText = value;
			}
		}
		CFormattedText IAcbcQuestionTemplate.FooterText
		{
			get
			{
				return FooterText;
			}
			set
			{
				FooterText = value;
			}
		}
		CFormattedText IAcbcQuestionTemplate.Header1Text
		{
			get
			{
				return Header1Text;
			}
			set
			{
				Header1Text = value;
			}
		}
		CFormattedText IAcbcQuestionTemplate.Header2Text
		{
			get
			{
				return Header2Text;
			}
			set
			{
				Header2Text = value;
			}
		}

		public string HelpId
		{
			get
			{
				return "HID_WEB_ACBC_DESIGN_2_5";
			}
		}

		/// <summary>
		/// Creates a new panel on every access, so the caller must keep the instance it passes to
		/// Populate, Save, Verify and the control-property methods. Each of those casts it to
		/// AcbcTournamentSettings, and the cast throws InvalidCastException for any other control
		/// type.
		/// </summary>
		System.Windows.Forms.UserControl IAcbcQuestionTemplate.SettingsUI
		{
			get { return new AcbcTournamentSettings(); }
		}

		void IAcbcQuestionTemplate.Populate(System.Windows.Forms.UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
		{
			AcbcTournamentSettings ctlSettingsUI2 = (AcbcTournamentSettings)ctlSettingsUI;
			ctlSettingsUI2.txtQuestionWidth.Text = QuestionWidth;
			ctlSettingsUI2.txtTaskWidth.Text = TaskWidth;
			// Items are added before SelectedIndex is set because the index must fall within the
			// list. The index comes from converting the stored enum with EnumToLcrOption.
			ctlSettingsUI2.cboTaskAlign.Items.AddRange(EAlign.GetLcrOptions());
			ctlSettingsUI2.cboTaskAlign.SelectedIndex = EAlign.EnumToLcrOption(TaskAlign);
			ctlSettingsUI2.txtCellPadding.Text = CellPadding;
			ctlSettingsUI2.txtCellBorder.Text = CellBorder;
			ctlSettingsUI2.txtConceptBorder.Text = ConceptBorder;
			ctlSettingsUI2.cboShowAltColors.Items.AddRange(EYesNo.GetYesNoOptions());
			// The bool is shown as a yes/no option, and its position comes from
			// BooleanToYesNoOption.
			ctlSettingsUI2.cboShowAltColors.SelectedIndex = EYesNo.BooleanToYesNoOption(ShowAltColors);
			ctlSettingsUI2.ctlCommonLevelBgColor.Color = CommonLevelBgColor;
			ctlSettingsUI2.ctlCommonLevelTextColor.Color = CommonLevelTextColor;
			ctlSettingsUI2.cboShowAttributeColumn.Items.AddRange(EYesNo.GetOptions());
			ctlSettingsUI2.cboShowAttributeColumn.SelectedIndex = EYesNo.EnumToOption(ShowAttributeColumn);
			ctlSettingsUI2.ctlAttColWidth.Text = AttColWidth;
			ctlSettingsUI2.ctlAttLabels.FormattedText = AttLabels;
			ctlSettingsUI2.ctlLevLabels.FormattedText = LevLabels;
		}

		/// <summary>
		/// Reverses Populate: each control's text, colour or selected index is converted back into
		/// the field it was filled from. A field added to one of the two methods needs the matching
		/// step in the other.
		/// </summary>
		void IAcbcQuestionTemplate.Save(System.Windows.Forms.UserControl ctlSettingsUI)
		{
			AcbcTournamentSettings ctlSettingsUI2 = (AcbcTournamentSettings)ctlSettingsUI;
			QuestionWidth = ctlSettingsUI2.txtQuestionWidth.Text;
			TaskWidth = ctlSettingsUI2.txtTaskWidth.Text;
			TaskAlign = EAlign.LcrOptionToEnum(ctlSettingsUI2.cboTaskAlign.SelectedIndex);
			CellPadding = ctlSettingsUI2.txtCellPadding.Text;
			CellBorder = ctlSettingsUI2.txtCellBorder.Text;
			ConceptBorder = ctlSettingsUI2.txtConceptBorder.Text;
			ShowAltColors = EYesNo.YesNoOptionToBoolean(ctlSettingsUI2.cboShowAltColors.SelectedIndex);
			CommonLevelBgColor = ctlSettingsUI2.ctlCommonLevelBgColor.Color;
			CommonLevelTextColor = ctlSettingsUI2.ctlCommonLevelTextColor.Color;
			ShowAttributeColumn = EYesNo.OptionToEnum(ctlSettingsUI2.cboShowAttributeColumn.SelectedIndex);
			AttColWidth = ctlSettingsUI2.ctlAttColWidth.Text;
			AttLabels = ctlSettingsUI2.ctlAttLabels.FormattedText;
			LevLabels = ctlSettingsUI2.ctlLevLabels.FormattedText;
		}

		/// <summary>
		/// Restores whether each of three collapsible groups is closed, passing false as the
		/// fallback value. Nothing happens when the global form settings object is null.
		/// </summary>
		void IAcbcQuestionTemplate.LoadControlProperties(System.Windows.Forms.UserControl ctlSettingsUI, string strSection, string strControlId)
		{
			if (CGlobalVariables.Singleton.FormSettings != null)
			{
				AcbcTournamentSettings ctlSettingsUI2 = (AcbcTournamentSettings)ctlSettingsUI;
				ctlSettingsUI2.groupAttributeLabelsDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcTournamentAttributeLabelsDisplayClosed", false);
				ctlSettingsUI2.groupLevelDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcTournamentLevelDisplayClosed", false);
				ctlSettingsUI2.groupQuestionFormat.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcTournamentQuestionFormatClosed", false);
			}
		}

		void IAcbcQuestionTemplate.SaveControlProperties(System.Windows.Forms.UserControl ctlSettingsUI, string strSection, string strControlId)
		{
			AcbcTournamentSettings ctlSettingsUI2 = (AcbcTournamentSettings)ctlSettingsUI;
			// The store is reloaded before the three flags are set, and it is saved afterward. The
			// key names must match the keys read in LoadControlProperties, or the groups will not
			// reopen in their saved state.
			CGlobalVariables.Singleton.FormSettings.Load();
			CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcTournamentAttributeLabelsDisplayClosed", ctlSettingsUI2.groupAttributeLabelsDisplay.Closed);
			CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcTournamentLevelDisplayClosed", ctlSettingsUI2.groupLevelDisplay.Closed);
			CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcTournamentQuestionFormatClosed", ctlSettingsUI2.groupQuestionFormat.Closed);
			CGlobalVariables.Singleton.FormSettings.Save();
		}

		/// <summary>
		/// Only the attribute column width is checked. It may be empty; otherwise the validator
		/// rejects negative, decimal and script values and tests the value with VerifyBetween
		/// against 0 and 100, so "50" passes and "150" fails. On failure the attribute labels group
		/// is opened so the control is visible. That control and the validator's LastError are
		/// handed back through the ref parameters.
		/// </summary>
		bool IAcbcQuestionTemplate.Verify(System.Windows.Forms.UserControl ctlSettingsUI, ref System.Windows.Forms.Control oFailedControl, ref string strReasonFailed)
		{
			AcbcTournamentSettings ctlSettingsUI2 = (AcbcTournamentSettings)ctlSettingsUI;
			NumericValidator numericValidator = new NumericValidator
			{
				AllowEmpty = true,
				AllowNegative = false,
				AllowDecimal = false,
				AllowScript = false,
				Text = ctlSettingsUI2.ctlAttColWidth.Text,
				Description = ctlSettingsUI2.lblAttColWidth.Text
			};
			if (!numericValidator.VerifyBetween(0.0, 100.0))
			{
				ctlSettingsUI2.groupAttributeLabelsDisplay.Closed = false;
				oFailedControl = ctlSettingsUI2.ctlAttColWidth;
				strReasonFailed = numericValidator.LastError;
				return false;
			}
			return true;
		}

		public void LoadFromLangFile(	ILanguageFile oLangFile, 
																	Dictionary<string, string> dictUnusedTransIds, 
																	IReportProgress oCallback,
																	string strPrefix, 
																	string strHrPrefix )
		{
			// Extends the readable prefix with the question type so each entry in the language
			// file is labelled, for example the prefix plus the type name plus " Question - Header
			// 1 - ". The ids such as strPrefix + "TournamentHeader1" must equal those written by
			// SaveToLangFile. Each import receives the current text as its existing value.
			strHrPrefix = strHrPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CHOICE_TASK) + " Question - ";
			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "TournamentHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "TournamentHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "TournamentFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorText = GlobalMethods.ImportLanguage(strPrefix + "TournamentError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
		}

		public void SaveToLangFile(		ILanguageFile oLangFile,
																IReportProgress oCallback,
																string strPrefix )
		{
			// Writes the same four ids that LoadFromLangFile reads. Only the header, footer and
			// error texts are put in the language file; the attribute and level labels are not.
			oLangFile.AddTransUnit(strPrefix + "TournamentHeader1", this.Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "TournamentHeader2", this.Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "TournamentFooter", this.FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "TournamentError", this.ErrorText);
		}

		public IQstItem GetQstObject( CStudy oStudy, CSymbolTables oSymbolTables, CAcbcExercise oExercise )
		{
			CQstItemFactory itemFactory = new CQstItemFactory();

			CQstObject oQst = new CQstObject();
			oQst.QstType = "ACBCTournament";

			// Each layout item is added only when its string is non-empty, so an unset value
			// produces no item at all.
			if (QuestionWidth != "")
			{
				oQst.AddItem("quest_width", itemFactory.GetNewString( QuestionWidth ) );
			}
			if (AttColWidth != "")
			{
				oQst.AddItem("label_width", itemFactory.GetNewString( AttColWidth ) );
			}
			if (TaskWidth != "")
			{
				oQst.AddItem("task_width", itemFactory.GetNewString( TaskWidth ) );
			}
			if (TaskAlign != EAlign.Enum.DEFAULT)
			{
				oQst.AddItem("task_align", itemFactory.GetNewString( EAlign.EnumToString( TaskAlign ).ToLower()));
			}
			if (CellPadding != "")
			{
				oQst.AddItem("cellpadding", itemFactory.GetNewString( CellPadding ) );
			}
			if (CellBorder != "")
			{
				oQst.AddItem("cell_border", itemFactory.GetNewString( CellBorder ) );
			}
			if (ConceptBorder != "")
			{
				oQst.AddItem("concept_border", itemFactory.GetNewString( ConceptBorder ) );
			}
			// Finds the last question whose name starts with the exercise name, an underscore and
			// the choice-task prefix, then takes the question after it as skip_to. If that
			// question is in a block set and the next one is not in the same random block, the
			// fixed code "-2" is used instead. For example, with the match at index 7 and index 8
			// named X, skip_to is X, or "-2" when index 8 lies outside that random block.
			int idx = oStudy.QuestionManager.GetLastIdxOfPrefix(oExercise.Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CHOICE_TASK));
			string strSkipTo = "";
			if ( idx > -1 )
			{
				int idxNext = oStudy.QuestionManager.GetNextQuestionIdx( idx );
				if ( idxNext > -1 )
				{
					strSkipTo = oStudy.QuestionManager[idxNext].Name;
					if ( ( oStudy.QuestionManager.FindBlockSetForQuestionIdx(idx) != -1 ) && ( false == oStudy.QuestionManager.AreQuestionsInSameRandomBlock( idx, idxNext ) ) )
					{
						strSkipTo = "-2";
					}
				}
			}
			// skip_to is added even when it is empty, which happens when no matching question or
			// no following question is found.
			oQst.AddItem("skip_to", itemFactory.GetNewString(strSkipTo));
			if (ShowAltColors)
			{
				// ShowAltColors is sent as the number 1 only when true; false sends no item.
				oQst.AddItem("show_alt_colors", itemFactory.GetNewLong( 1 ) );
			}
			if ( CommonLevelBgColor != "" )
			{
				oQst.AddItem("common_level_bgcolor", itemFactory.GetNewString( CommonLevelBgColor ));
			}
			if ( CommonLevelTextColor != "" )
			{
				oQst.AddItem("common_level_text_color", itemFactory.GetNewString( CommonLevelTextColor ) );
			}
			if ( ErrorText != "" )
			{
				// The error text is passed through ScriptMethods.ESTEP with the symbol tables
				// before it is added.
				oQst.AddItem("errtxt", itemFactory.GetNewString( ScriptMethods.ESTEP( ErrorText, oSymbolTables ) ) );
			}
			// The headers, footer and level labels are always added, each converted by its own
			// formatted-text object.
			oQst.AddItem("header1", this.Header1Text.GetQstObjectTextFormat( oSymbolTables ) );
			oQst.AddItem("header2", this.Header2Text.GetQstObjectTextFormat( oSymbolTables ) );
			oQst.AddItem("footer", this.FooterText.GetQstObjectTextFormat( oSymbolTables ) );
			// Labels are sent when the setting is YES, or when it is DEFAULT and the exercise's
			// ShowAttLabels is true. For example, DEFAULT with ShowAttLabels false sends no labels
			// item.
			if ( ( ShowAttributeColumn == EYesNo.Enum.DEFAULT && oExercise.ShowAttLabels )
					|| ShowAttributeColumn == EYesNo.Enum.YES )
			{
				oQst.AddItem("labels", this.AttLabels.GetQstObjectFlagFormat( oSymbolTables ) );
			}
			oQst.AddItem("levels", this.LevLabels.GetQstObjectFlagFormat( oSymbolTables ) );
			
			return oQst;
		}

		/// <summary>
		/// Reads the version line first and then picks a reader. An older version needs
		/// ShouldConvert to agree; otherwise a StudyConversionCancelException stops the load before
		/// any field is read. An unknown version throws with the stream's current line number.
		/// </summary>
		public override void Load( CStudyFile oStudyFile )
		{
			int nFileVersion = oStudyFile.Stream.ReadLineInt32();
			
			Action<CStudyFile> reader;
			bool isOld = true;
			switch (nFileVersion)
			{
				case CurrentVersion:
					reader = ReadStudyFileCurrentVersion; isOld = false;
					break;

				case 3:
					reader = ReadStudyFileVersion3;
					break;

				case 2:
					reader = ReadStudyFileVersion2;
					break;

				case 1:
					reader = ReadStudyFileVersion1;
					break;

				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (isOld && !oStudyFile.ShouldConvert())
				throw new StudyConversionCancelException("The study load has been canceled.");

			reader(oStudyFile);
		}

		public override void Save( CStudyFile oStudyFile )
		{
			// The write order is the file layout. ReadStudyFileCurrentVersion reads the same
			// values in the same order, so any change here must be made there too, with a new
			// CurrentVersion.
			oStudyFile.Stream.WriteLine( CurrentVersion );
			oStudyFile.Stream.WriteLine( (int)TaskAlign );
			oStudyFile.Stream.WriteLine( (int)ShowAttributeColumn );
			oStudyFile.Stream.WriteLine( AttColWidth );
			oStudyFile.Stream.WriteLine( QuestionWidth );
			oStudyFile.Stream.WriteLine( TaskWidth );
			oStudyFile.Stream.WriteLine( ConceptBorder );
			oStudyFile.Stream.WriteLine( CellBorder );
			oStudyFile.Stream.WriteLine( CellPadding );
			AttLabels.Save( oStudyFile );
			LevLabels.Save( oStudyFile );
			oStudyFile.Stream.WriteLine( ShowAltColors );
			oStudyFile.Stream.WriteLine( CommonLevelBgColor );
			oStudyFile.Stream.WriteLine( CommonLevelTextColor );
			FooterText.Save( oStudyFile );
			Header1Text.Save( oStudyFile );
			Header2Text.Save( oStudyFile );
			oStudyFile.Stream.WriteLine( ErrorText );
		}

		/// <summary>
		/// Keys here must match the keys read by the serialization constructor. This path is
		/// separate from Save and writes no version number.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ShowAltColors", this.ShowAltColors);
			info.AddValue("TaskAlign", this.TaskAlign);
			info.AddValue("ShowAttributeColumn", this.ShowAttributeColumn);
			info.AddValue("AttColWidth", this.AttColWidth);
			info.AddValue("QuestionWidth", this.QuestionWidth);
			info.AddValue("TaskWidth", this.TaskWidth);
			info.AddValue("CellBorder", this.CellBorder);
			info.AddValue("CellPadding", this.CellPadding);
			info.AddValue("ConceptBorder", this.ConceptBorder);
			info.AddValue("AttLabels", this.AttLabels);
			info.AddValue("LevLabels", this.LevLabels);
			info.AddValue("ErrorText", this.ErrorText);
			info.AddValue("FooterText", this.FooterText);
			info.AddValue("Header1Text", this.Header1Text);
			info.AddValue("Header2Text", this.Header2Text);
			info.AddValue("CommonLevelBgColor", this.CommonLevelBgColor);
			info.AddValue("CommonLevelTextColor", this.CommonLevelTextColor);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
			ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
			AttColWidth = oStudyFile.Stream.ReadLine();
			QuestionWidth = oStudyFile.Stream.ReadLine();
			TaskWidth = oStudyFile.Stream.ReadLine();
			ConceptBorder = oStudyFile.Stream.ReadLine();
			CellBorder = oStudyFile.Stream.ReadLine();
			CellPadding = oStudyFile.Stream.ReadLine();
			AttLabels.Load( oStudyFile );
			LevLabels.Load( oStudyFile );
			ShowAltColors = oStudyFile.Stream.ReadLineBoolean();
			CommonLevelBgColor = oStudyFile.Stream.ReadLine();
			CommonLevelTextColor = oStudyFile.Stream.ReadLine();
			FooterText.Load( oStudyFile );
			Header1Text.Load( oStudyFile );
			Header2Text.Load( oStudyFile );
			ErrorText = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 1 layout: the first integer and the five after ShowAttributeColumn are read and
		/// discarded, as are two lines after the label texts. Only ShowAttributeColumn, the label
		/// texts, the footer and the headers are set from the file, and no error text is read.
		/// Every other field keeps the value the object already holds.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.ReadLineInt32();
			ShowAttributeColumn = (EYesNo.Enum)( oStudyFile.Stream.ReadLineInt32() );
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			AttLabels.Load( oStudyFile );
			LevLabels.Load( oStudyFile );
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			FooterText.Load( oStudyFile );
			Header1Text.Load( oStudyFile );
			Header2Text.Load( oStudyFile );
		}

		/// <summary>
		/// Same as version 1 except for one more discarded integer, and one more discarded line
		/// before the footer.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.ReadLineInt32();
			ShowAttributeColumn = (EYesNo.Enum)( oStudyFile.Stream.ReadLineInt32() );
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			AttLabels.Load( oStudyFile );
			LevLabels.Load( oStudyFile );
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			FooterText.Load( oStudyFile );
			Header1Text.Load( oStudyFile );
			Header2Text.Load( oStudyFile );
		}

		/// <summary>
		/// Same layout as version 2, followed by the error text line, which is the only field set
		/// here that version 2 does not set.
		/// </summary>
		private void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.ReadLineInt32();
			ShowAttributeColumn = (EYesNo.Enum)(oStudyFile.Stream.ReadLineInt32());
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			AttLabels.Load( oStudyFile );
			LevLabels.Load( oStudyFile );
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine();
			FooterText.Load( oStudyFile );
			Header1Text.Load( oStudyFile );
			Header2Text.Load( oStudyFile );
			ErrorText = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Checks the scripts in the headers, footer and error text. Each report is labelled with
		/// the question type and the part name, for example the prefix plus the type name plus "
		/// Questions - Header 1 - ". The attribute and level labels are not checked here.
		/// </summary>
		public void StudyVerify(CStudy oStudy,
    												 CSymbolTables oSymbolTables,
    												 CVerifyResultCollection oResults,
    												 string strPrefix )
		{
    	strPrefix = strPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CHOICE_TASK) + " Questions - ";
    	this.Header1Text.StudyVerify( oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - " );
    	this.Header2Text.StudyVerify( oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - " );
    	this.FooterText.StudyVerify( oStudy, oSymbolTables, oResults, strPrefix + "Footer - " );
      ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");
		}

		/// <summary>
		/// The formatted texts are cloned, so the copy can be edited without changing this
		/// template; strings, enums and the bool are assigned directly. Any new field must be added
		/// here as well as to Save, the readers, GetObjectData and the serialization constructor.
		/// </summary>
		public override CAcbcTournamentTemplate Clone()
		{
			CAcbcTournamentTemplate template = new CAcbcTournamentTemplate();
			template.AttColWidth = AttColWidth;
			template.AttLabels = AttLabels.Clone();
			template.LevLabels = LevLabels.Clone();
			template.CellBorder = CellBorder;
			template.CellPadding = CellPadding;
			template.ConceptBorder = ConceptBorder;
      template.CommonLevelBgColor = CommonLevelBgColor;
			template.CommonLevelTextColor = CommonLevelTextColor;
			template.ErrorText = ErrorText;
			template.FooterText = FooterText.Clone();
			template.Header1Text = Header1Text.Clone();
			template.Header2Text = Header2Text.Clone();
			template.ShowAltColors = ShowAltColors;
			template.TaskAlign = TaskAlign;
			template.QuestionWidth = QuestionWidth;
			template.ShowAttributeColumn = ShowAttributeColumn;
			template.TaskWidth = TaskWidth;
			return template;
		}
		#endregion
	}
}
