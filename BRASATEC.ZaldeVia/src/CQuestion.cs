using System;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace BRASATEC.ZaldeVia
{
	// Base class for all questions.  
	// Simple questions may not need to override any virtual methods because this base class handles
	// the simple cases.
	[Serializable]
	public class CQuestion : DataClipboardModel<CQuestion>, IListQuestion, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, ISerializable
	{
		// Globals
		protected const int CurrentVersion = 2;
		protected const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "question";

		public int CiWSize
		{
			get { return 0; } // Return 0, because the base class has no HTML preview related functionality.
		}

		public virtual bool IsClipboardable
		{
			get { return true; } // Return true by default. inditdual derived classes of CQuestion will mark themselves as un-clipboardable.
		}

		string IQuestion.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		EQuestionType.Enum IQuestion.QuestionType
		{
			get { return QuestionType; }
		}

		public CSkipArray Skips
		{
			// Each get returns a new empty array and set discards its value, so changes to Skips
			// are never kept by this class.
			get { return new CSkipArray(); }
			set { }
		}
		public int QstOffset { get; set; }

		public string Name { get; set; } // The name of the question.

		public CPrintSettings QuestionPS { get; set; }

		public EQuestionType.Enum QuestionType { get; set; }

		#region Read/Write functions
		/// <summary>
		/// returns the version of the question clipboard format used by the instance.  The questiona derivatives then
		/// generate their own element using this element as the parentf for the question specific information.
		/// </summary>
		public override XElement GetElement()
		{
			// SetElement reads this element back, so the version string and the child names
			// "name", "printSettings" and "type" must stay in step with it.
			return new XElement(ClipboardXmlElementName
				, new XAttribute("version", ClipboardXmlCurrentVersion)
				, new XElement("name", Name)
				, QuestionPS.GetElement()
				, new XElement("type", QuestionType)
				);
		}

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// set the name and printsettings of the questoin from a pasted source.
		/// </summary>
		/// <param name="xml"></param>
		public override void SetElement(XElement xml)
		{
			// A pasted element with another name or version is ignored and leaves the question
			// unchanged. A missing version attribute throws NullReferenceException rather than
			// being skipped.
			if (xml.Name == ClipboardXmlElementName
				&& xml.Attribute("version").Value == ClipboardXmlCurrentVersion
				)
			{
				Name = xml.Element("name").Text();
				QuestionPS.SetElement(xml.Element("printSettings"));
				// The type element holds the enum name that GetElement wrote. A name not in
				// EQuestionType.Enum makes Enum.Parse throw.
				QuestionType = (EQuestionType.Enum)Enum.Parse(typeof(EQuestionType.Enum), xml.Element("type").Value);
			}
		}
		#endregion Read/Write functions

		// Returning NULL indicates the question does not use any lists.
		public virtual string GetListName(string strSymbol)
		{
			// Derived questions that use lists override this to return a list name.
			return null;
		}

		// Create a CCheckTreeViewNode for the question and add it to the ArrayList.
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			// Page breaks get no print-selection node, so the node list can be shorter than the
			// question list.
			if (QuestionType != EQuestionType.Enum.PAGE_BREAK)
			{
				CCheckTreeViewNode oNode = QuestionPS.GetCheckTreeViewNode();
				oNode.Name = Name;
				colTreeViewNodes.Add(oNode);
			}
		}

		// Question collections must override this function to loop trough
		// their child questions.  The base function does nothing since
		// most questions do not have child questions.  Collections must
		// call their own Check() handler, which updates the CPrintSettings
		// for the collection;
		public virtual void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			// Do not continue if the study is not set to print the question.
			if (!QuestionPS.Checked && !bForce)
				return;

			// Once printing is allowed, the base class writes only a "Page Break" separator,
			// whatever the question type.
			oFile.SeparatorWithText("Page Break");

		}

		// Returns true if CPrintSetting properties have been set for this question.
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bPrinted = false;

			if (QuestionType != EQuestionType.Enum.PAGE_BREAK)
			{
				// Consumes nodes from the front in the same order GetTreeViewNodes added them;
				// page breaks added none, so they must not take one here, or every later question
				// would get the wrong node.
				CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				bPrinted = QuestionPS.SetCheckTreeViewNode(oNode);
			}

			return bPrinted;
		}


		// Useful for debugging to see the fully qualified symbol name.
		// Also used in creating appendix variable lists.
		public virtual void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
		}

		// Created by: CoCBCHBEngine::AddQuestionVariablesToTable
		//
		public virtual void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
		}

		IQuestion IQuestion.Clone() { return Clone(); }
		// Used by the quote style editor to test whether or not the style needs to be before the question.
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			return false;
		}

		// Used in writing the Perl syntax.
		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		public List<string> GetUsedLists() { return null; }
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs) { }

		public virtual void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
		}


		// This method will modify the study to be used for testing.
		public virtual void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			// Runs the virtual PreparePreviewStudy, so an override of that method also applies to
			// test studies.
			this.PreparePreviewStudy(oOrigStudy, oTestStudy); // Tests perform the same as a preview survey.
		}

		// Handles the rename for conversion to new object names which will be added
		// to the JScript
		public void RenameAdditionalNames(Hashtable oNames)
		{ }

		public bool HasQstObject => false;

		/// <summary>
		/// the question same name conflict data is now in an object and will be written to the study.qst file similar to
		/// other named columns.
		/// </summary>
		/// <param name="oSymbolTables"></param>
		/// <returns></returns>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			return null;
		}

		/// <summary>
		/// used when writing out the page list section to reference the question content from the original quest name lookup order.
		/// </summary>
		/// <param name="oSymbolTables"></param>
		/// <returns></returns>
		public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
		{
			// Builds one lookup entry with the name, the numeric question type and the offset, so
			// the page list can find the question by name.
			var oFactory = new CQstItemFactory();
			var oNameItem = new CQstNamedObject()
			{
				Name = $"$authlib::GlobalQuestNameLookup{{\"{Name}\"}}",
				QstType = "Quest"
			};
			oNameItem.AddItem("name", oFactory.GetNewString(Name));
			// The enum is turned into the numeric code used in the qst file, not written as its
			// name.
			oNameItem.AddItem("type", oFactory.GetNewLong(EQuestionType.EnumToQstNum(QuestionType)));
			oNameItem.AddItem("offset", oFactory.GetNewOffset(QstOffset));
			return oNameItem;
		}
		// Called by CoSTableAccess::LoadQuestions at the end of the call.  It may be good to consolidate into
		// CreateExportSymbols with a more helpful name like Export.
		// Question type should call AddExportProgramSymbol after creating the symbol.
		public virtual void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{}

		/// <summary>
		///		implentation that services the top level Deprecated types to bring in the LT_x atoms for parsing by the SystemImportController.
		///		note the SystemImportController in inherent to CTurf.  The more specific derived types override this for some reason.
		/// </summary>
		/// <param name="oRespRec"></param>
		/// <param name="oJob"></param>
		/// <param name="strSymbolName"></param>
		/// <returns></returns>
		public static Tuple<string, bool> GetSymbolData(Data.RespondentRecord oRespRec, ICreateExportSymbols oJob, string strSymbolName)
		{
			var strDeprecatedRespID = string.Empty;
			bool bNotFound = false;
			// The tuple's second item is true only when the record has no value for the symbol,
			// and the id is then an empty string.
			if (oRespRec.NotEmpty(strSymbolName))
			{
				// continue to perform the deprecated response id substitution.
				string strDeprecatedRespIDRedirect = oRespRec.GetNonNullString(strSymbolName);
				// Keeps only the text before the first comma; "ab12,7" yields "ab12". A stored
				// value with no comma, such as "3", is kept whole.
				int iComma = strDeprecatedRespIDRedirect.IndexOf(',');
				strDeprecatedRespID = iComma == -1 ? strDeprecatedRespIDRedirect : strDeprecatedRespIDRedirect.Substring(0, iComma);
			}
			else
			{
				bNotFound = true;
			}
			return new Tuple<string, bool>(strDeprecatedRespID, bNotFound);
		}


		// Handles the loading of the CQuestion instance.
		public override void Load(CStudyFile oStudyFile)
		{
			// Read the first line of the question, which indicates the version of the object
			// that was used to save the control information.
			int lBaseVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> fnReadStudyFileVersion;
			bool conversion = true;

			// Validate the version of the question in the file.
			switch (lBaseVersion)
			{
				// NOTE if you update the version, update the version in CPageCollection:SaveQuestionFile!
				case 1: 
					fnReadStudyFileVersion = ReadStudyFileVersion1;
					break;

				case 2:
					fnReadStudyFileVersion = ReadStudyFileCurrentVersion;
					conversion = false;
					break;

				default:
					// Any version other than 1 or 2, including 0 or a newer one, stops the load
					// instead of reading lines in a layout this class cannot parse.
					throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// Only convert the study, if the version is older.
			if (conversion && !oStudyFile.ShouldConvert())
				throw new StudyConversionCancelException("The study load has been canceled.");

			// The reader runs only after the conversion check, so a cancelled conversion leaves
			// Name and QuestionPS untouched.
			fnReadStudyFileVersion(oStudyFile);
		}

		// Handles the saving of the Question.
		public override void Save(CStudyFile oStudyFile)
		{
			// The write order (version, name, print settings) must match
			// ReadStudyFileCurrentVersion, and CurrentVersion must keep naming that reader in
			// Load.
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(Name);
			QuestionPS.Save(oStudyFile);
		}

		// Current question version
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
			QuestionPS.Load(oStudyFile);
		}

		// Question version 1
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			// Version 1 files store no print settings, so QuestionPS keeps the defaults from the
			// constructor.
			Name = oStudyFile.Stream.ReadLine();
		}

		// Define common question verify logic in this base class (if you apply to all or most questions)
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage
			, CVerifyResultCollection oResults)
		{
		}

		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds
			, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
		}

		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
		}
		#region ICloneable Members

		public override CQuestion Clone()
		{
			// Always builds a base CQuestion, so type-specific data is not copied unless a derived
			// class overrides Clone. QuestionPS is cloned so the copy does not share print
			// settings with the original.
			var oQuestion = new CQuestion();
			oQuestion.Name = this.Name;
			oQuestion.QuestionType = this.QuestionType;
			oQuestion.QuestionPS = this.QuestionPS.Clone();
			return oQuestion;
		}
		#endregion

		#region ISerializable Members
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The keys must match those read in the serialization constructor. QstOffset is not
			// serialized, so it comes back as 0.
			info.AddValue("Name", this.Name);
			info.AddValue("QuestionType", this.QuestionType);
			info.AddValue("QuestionPS", this.QuestionPS);
		}
		#endregion


		// Creates a CQuestion with basic question information.
		public CQuestion()
		{
			Name = "";
			QuestionType = EQuestionType.Enum.UNDEFINED;
			// Load, Save, GetElement and the tree-node methods use QuestionPS without a null
			// check, so it is created here.
			QuestionPS = new CPrintSettings();
		}

		public CQuestion(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString("Name");
			QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
		}

		public virtual EDataCategory.Enum Category => EDataCategory.Enum.SYSTEM;

		/// <summary>
		/// Creates the export symbol of one of this owner's upload symbols, the same one its
		/// ToExportSymbol delegate creates.
		/// </summary>
		public virtual CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
		{
			var oSymbols = new List<CUploadSymbol>();
			LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
			CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
			return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
		}

		public virtual List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null; // Value managers that do not have labels can return null and no labels will be used.
		}
	}

}; // namespace BRASATEC.ZaldeVia
