/*
 * Holds the settings and translatable texts of an ACA calibration question, and moves them between
 * four forms. Save and Load write and read a line-based study file, with Load choosing a reader by
 * the version number found on the first line. GetObjectData and the serialization constructor do
 * the same through .NET serialization under matching key names. LoadFromLangFile and
 * SaveToLangFile exchange the five texts with a language file under shared ids. GetQstObject turns
 * the settings into a "ACACAL" question object for the survey, and Clone makes a copy that shares
 * no formatted-text objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Xml.Serialization;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Data.CBC;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data;
using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// A Add On Question for ACA Studies
	/// </summary>
	[Serializable]
	public class CACACalTemplate : ITranslatable, IPersistant, System.Runtime.Serialization.ISerializable, ICloneable<CACACalTemplate>, System.ICloneable
	{
		/// <summary>
		/// Save writes this number on the first line and Load compares against it, so any change to
		/// the Save order needs a new number and a matching reader.
		/// </summary>
		private const int CurrentVersion = 3;

		public CACACalTemplate()
			: base()
		{
			QuestWidth = "";
			LevelBorder = "";
			TaskAlign = EAlign.Enum.DEFAULT;
			LevelText = new CFormattedText();
			Layout = EQuestionLayout.Enum.VERTICAL;
			InputBoxAlign = EAlign.Enum.DEFAULT;
			Header2Text = new CFormattedText { Text = "How likely would you be to buy this XXXXXXXX?" };
			Header1Text = new CFormattedText { Text = "Please type a number between [%ACACalMin()%] and [%ACACalMax()%] where [%ACACalMin()%] means \"Definitely would NOT buy\" and [%ACACalMax()%] means \"Definitely WOULD buy\"<br>" };
			FooterText = new CFormattedText();
			ErrorString = "";
			TaskWidth = "";
			CellPadding = "";
			// CalAnchorMin is not assigned here and keeps the int default of 0, so a new template
			// has a range of 0 to 100.
			CalAnchorMax = 100;
			AltColor2 = "";
			AltColor1 = "";
		}

		// Serialization Constructor

		public CACACalTemplate(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Each key read here must match the name written in GetObjectData, and the enum reads
			// must use the same types; a missing key makes SerializationInfo throw.
			QuestWidth = info.GetString("QuestWidth");
			LevelBorder = info.GetString("LevelBorder");
			TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
			LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
			Layout = (EQuestionLayout.Enum)info.GetValue("Layout", typeof(EQuestionLayout.Enum));
			InputBoxAlign = (EAlign.Enum)info.GetValue("InputBoxAlign", typeof(EAlign.Enum));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			ErrorString = info.GetString("ErrorString");
			TaskWidth = info.GetString("TaskWidth");
			CellPadding = info.GetString("CellPadding");
			CalAnchorMax = info.GetInt32("CalAnchorMax");
			CalAnchorMin = info.GetInt32("CalAnchorMin");
			SortAttributes = info.GetBoolean("SortAttributes");
			AltColor2 = info.GetString("AltColor2");
			AltColor1 = info.GetString("AltColor1");
		}

		private void ObjectInvariant()
		{
		}

		#region Properties

		public string AltColor1 { get; set; }
		public string AltColor2 { get; set; }
		public int CalAnchorMax { get; set; }
		public int CalAnchorMin { get; set; }

		public string CellPadding { get; set; }

		public string TaskWidth { get; set; }

		public string ErrorString { get; set; }

		public CFormattedText FooterText { get; set; }

		public CFormattedText Header1Text { get; set; }

		public CFormattedText Header2Text { get; set; }

		public EAlign.Enum InputBoxAlign { get; set; }

		public EQuestionLayout.Enum Layout { get; set; }

		public CFormattedText LevelText { get; set; }

		public int QstOffset { get; set; }

		public EAlign.Enum TaskAlign { get; set; }

		public string LevelBorder { get; set; }

		public string QuestWidth { get; set; }

		public bool SortAttributes { get; set; }

		#endregion

		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// Strings are immutable and passed by value, so this append changes only the local
			// label, not the caller's string.
			strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACA_CALIBRATION) + " Question - ";

			// The id is strPrefix plus a fixed suffix such as "CALHeader1", the same ids
			// SaveToLangFile writes, so a text round-trips only if both prefixes agree.
			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "CALHeader1", Header1Text.Text, strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "CALHeader2", Header2Text.Text, strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "CALFooter", FooterText.Text, strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "CALError", ErrorString, strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			LevelText.Text = GlobalMethods.ImportLanguage(strPrefix + "CALLevel", LevelText.Text, strHrPrefix + " Level Text - ", oLangFile, dictUnusedTransIds, oCallback);
		}

		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			// All five ids are written with their current text, mirroring the five imports in
			// LoadFromLangFile.
			oLangFile.AddTransUnit(strPrefix + "CALHeader1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "CALHeader2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "CALFooter", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "CALError", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "CALLevel", LevelText.Text);
		}

		/// <summary>
		/// Optional settings become items only when they are non-empty or non-default, so an empty
		/// setting produces no item rather than an empty value; min, max, counts, layout, colours
		/// and texts are always added.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables, CAcaExercise oAcaExercise)
		{
			var oObjectFactory = new CQstItemFactory();

			// Create the ACACAL reserved qstquestion object
			var oQstObject = new CQstObject { QstType = "ACACAL" };
			if (QuestWidth != "")
			{
				oQstObject.AddItem("quest_width", oObjectFactory.GetNewString(QuestWidth));
			}
			if (CellPadding != "")
			{
				oQstObject.AddItem("cellpadding", oObjectFactory.GetNewString(CellPadding));
			}
			if (TaskWidth != "")
			{
				oQstObject.AddItem("task_width", oObjectFactory.GetNewString(TaskWidth));
			}
			if (TaskAlign != EAlign.Enum.DEFAULT)
			{
				// The alignment is sent as the lowercased result of EAlign.EnumToString, not as
				// its numeric value.
				oQstObject.AddItem("task_align", oObjectFactory.GetNewString(EAlign.EnumToString(TaskAlign).ToLower()));
			}
			oQstObject.AddItem("min", oObjectFactory.GetNewLong(CalAnchorMin));
			oQstObject.AddItem("max", oObjectFactory.GetNewLong(CalAnchorMax));
			if (InputBoxAlign != EAlign.Enum.DEFAULT)
			{
				oQstObject.AddItem("input_align", oObjectFactory.GetNewString(EAlign.EnumToString(InputBoxAlign).ToLower()));
			}
			// The concept count comes from the exercise's count of calibration questions, so it
			// follows the exercise rather than anything stored in this template.
			oQstObject.AddItem("num_concepts", oObjectFactory.GetNewLong(oAcaExercise.GetNumACAQuestions(EQuestionType.Enum.ACA_CALIBRATION, null)));
			oQstObject.AddItem("max_atts", oObjectFactory.GetNewLong(oAcaExercise.CalMaxAtts));
			// Layout is sent as its integer enum value, unlike the alignments, which are sent as
			// names.
			oQstObject.AddItem("layout", oObjectFactory.GetNewLong((int)Layout));
			if (SortAttributes)
			{
				// Only a true setting adds an item, with value 1; false leaves sort_attributes
				// out.
				oQstObject.AddItem("sort_attributes", oObjectFactory.GetNewLong(1));
			}
			if (LevelBorder != "")
			{
				oQstObject.AddItem("border", oObjectFactory.GetNewString(LevelBorder));
			}
			if (ErrorString != "")
			{
				// The error text is passed through ScriptMethods.ESTEP with the symbol tables
				// before it is stored, unlike the headers, which convert themselves.
				oQstObject.AddItem("errtxt", oObjectFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			}

			oQstObject.AddItem("alt_colors", oObjectFactory.GetNewAltColors(AltColor1, AltColor2));
			oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			// The level header uses the flag format, while the headers and footer use the text
			// format.
			oQstObject.AddItem("level_header", LevelText.GetQstObjectFlagFormat(oSymbolTables));
			oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
			return oQstObject;
		}

		public void Load(CStudyFile oStudyFile)
		{
			// The version line is consumed before any field, so each reader starts at the first
			// data line.
			int nVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> LoadStudyFile;
			// It stays true for versions 1 and 2, which marks them as needing conversion; only the
			// current version sets it to false.
			bool bNotReverting = true;
			switch (nVersion)
			{
				case CurrentVersion:
					LoadStudyFile = ReadStudyFileCurrentVersion;
					bNotReverting = false;
					break;
				case 2:
					LoadStudyFile = ReadStudyFileVersion2;
					break;
				case 1:
					LoadStudyFile = ReadStudyFileVersion1;
					break;
				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// For an older file the user is asked through ShouldConvert, and a refusal throws
			// before any field is read, so the template is left unchanged.
			if (bNotReverting && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			LoadStudyFile(oStudyFile);
		}

		public void Save(CStudyFile oStudyFile)
		{
			// The write order below must match ReadStudyFileCurrentVersion line for line, because
			// the file carries no field names.
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(SortAttributes);
			oStudyFile.Stream.WriteLine((int)InputBoxAlign);
			oStudyFile.Stream.WriteLine((int)Layout);
			oStudyFile.Stream.WriteLine((int)TaskAlign);
			oStudyFile.Stream.WriteLine(CellPadding);
			oStudyFile.Stream.WriteLine(TaskWidth);
			oStudyFile.Stream.WriteLine(LevelBorder);
			oStudyFile.Stream.WriteLine(QuestWidth);
			oStudyFile.Stream.WriteLine(CalAnchorMax);
			oStudyFile.Stream.WriteLine(CalAnchorMin);
			oStudyFile.Stream.WriteLine(AltColor1);
			oStudyFile.Stream.WriteLine(AltColor2);
			// The formatted texts write themselves after the scalar lines, in the order footer,
			// header 1, header 2, level, and the error string comes last.
			FooterText.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			LevelText.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ErrorString);
		}

		/// <summary>
		/// Reads in exactly the order Save writes, after Load has already consumed the version
		/// line.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			SortAttributes = oStudyFile.Stream.ReadLineBoolean();
			InputBoxAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
			Layout = (EQuestionLayout.Enum)oStudyFile.Stream.ReadLineInt32();
			TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
			CellPadding = oStudyFile.Stream.ReadLine();
			TaskWidth = oStudyFile.Stream.ReadLine();
			LevelBorder = oStudyFile.Stream.ReadLine();
			QuestWidth = oStudyFile.Stream.ReadLine();
			CalAnchorMax = oStudyFile.Stream.ReadLineInt32();
			CalAnchorMin = oStudyFile.Stream.ReadLineInt32();
			AltColor1 = oStudyFile.Stream.ReadLine();
			AltColor2 = oStudyFile.Stream.ReadLine();
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			LevelText.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine();
		}


		/// <summary>
		/// Version 1 lines are consumed in their stored order, but only Layout and the four
		/// formatted texts are kept; the other values are read and dropped to move the stream
		/// forward. ErrorString, the anchors, alignments, widths and colours are not read and keep
		/// whatever values the instance already had.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.ReadLineBoolean(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			Layout = (EQuestionLayout.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLine(); // Poof
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			LevelText.Load(oStudyFile);
		}

		/// <summary>
		/// Identical to version 1 except for one extra leading boolean, which becomes
		/// SortAttributes; the rest is skipped or kept the same way.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			SortAttributes = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.Stream.ReadLineBoolean(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			Layout = (EQuestionLayout.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLineInt32(); // Poof
			oStudyFile.Stream.ReadLine(); // Poof
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			LevelText.Load(oStudyFile);
		}

		/// <summary>
		/// Checks the script markers in the two headers, the footer and the error text, and labels
		/// each result with strPrefix plus "Calibration Questions - " and the part's name.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
		{
			strPrefix += "Calibration Questions - ";
			ScriptMethods.VerifyScriptInText(Header1Text.Text, oSymbolTables, oResults, strPrefix + "Header 1 - ");
			ScriptMethods.VerifyScriptInText(Header2Text.Text, oSymbolTables, oResults, strPrefix + "Header 2 - ");
			ScriptMethods.VerifyScriptInText(FooterText.Text, oSymbolTables, oResults, strPrefix + "Footer - ");
			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
		}

		/// <summary>
		/// The four formatted texts are cloned so that editing the copy cannot change the original,
		/// while strings and enums are assigned directly.
		/// </summary>
		public CACACalTemplate Clone()
		{
			return new CACACalTemplate
			       	{
						AltColor1 = this.AltColor1,
						AltColor2 = this.AltColor2,
						CalAnchorMax = this.CalAnchorMax,
						CalAnchorMin = this.CalAnchorMin,
						CellPadding = this.CellPadding,
						TaskWidth = this.TaskWidth,
			           	ErrorString = this.ErrorString,
			           	FooterText = this.FooterText.Clone(),
			           	Header1Text = this.Header1Text.Clone(),
			           	Header2Text = this.Header2Text.Clone(),
			           	InputBoxAlign = this.InputBoxAlign,
			           	Layout = this.Layout,
			           	LevelText = this.LevelText.Clone(),
			           	TaskAlign = this.TaskAlign,
			           	LevelBorder = this.LevelBorder,
			           	QuestWidth = this.QuestWidth,
			           	SortAttributes = this.SortAttributes
			       	};
		}

		/// <summary>
		/// The untyped interface method returns the typed Clone, so both give the same copy.
		/// </summary>
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		#region System.Runtime.Serialization.ISerializable Members

		/// <summary>
		/// Every key written here is read back by the serialization constructor under the same
		/// name; adding a property means changing both places.
		/// </summary>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("QuestWidth", QuestWidth);
			info.AddValue("LevelBorder", LevelBorder);
			info.AddValue("TaskAlign", TaskAlign);
			info.AddValue("LevelText", LevelText);
			info.AddValue("Layout", Layout);
			info.AddValue("InputBoxAlign", InputBoxAlign);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("FooterText", FooterText);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("TaskWidth", TaskWidth);
			info.AddValue("CellPadding", CellPadding);
			info.AddValue("CalAnchorMax", CalAnchorMax);
			info.AddValue("CalAnchorMin", CalAnchorMin);
			info.AddValue("SortAttributes", SortAttributes);
			info.AddValue("AltColor2", AltColor2);
			info.AddValue("AltColor1", AltColor1);
		}

		#endregion
	}
}
