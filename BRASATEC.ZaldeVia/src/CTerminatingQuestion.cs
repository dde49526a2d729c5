/*
 * Models a question page that, when Terminate is set, ends a respondent's session with a
 * termination status and an optional disposition code, and can also link to a URL. It holds four
 * formatted text sections and an HTML head fragment. The same state travels three parallel
 * persistence paths: a versioned positional study file (Save and the ReadStudyFile readers),
 * clipboard XML (GetElement and SetElement), and binary serialization (GetObjectData and the
 * serialization constructor). Each pair must agree on field order or keys. Other members feed the
 * print manager, the runtime question object builder, study verification, and translation export
 * and import. The question has no variables, so the symbol and naming hooks do nothing.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Terminating Question object.
    /// </summary>
    [Serializable]
    public class CTerminatingQuestion : DataClipboardModel<CTerminatingQuestion>, IPrintStudy, IQuestion, IClipboardXml, ITranslatable
    {
        #region Constants and defaults

        /// <summary>
        /// Version written by Save. Load accepts it, and also versions 1 and 2 after a conversion
        /// prompt. Raising it needs a matching reader for the new field order.
        /// </summary>
        private const int CurrentVersion = 3;
        /// <summary>
        /// SetElement ignores any XML whose version attribute differs from this value.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";
        /// <summary>
        /// Element name written by GetElement and required by SetElement.
        /// </summary>
        public const string ClipboardXmlElementName = "terminateLinkQuestion";

        public int CiWSize
        {
            get
            {
                return 0;
            }
        }

        public bool IsClipboardable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Explicit interface access to the same Name property, so renames through IQuestion change
        /// the stored name.
        /// </summary>
        string IQuestion.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// The QuestionType enum defined for this question type.
        /// </summary>
        public EQuestionType.Enum QuestionType
        {
            get
            {
                return EQuestionType.Enum.TERMINATING;
            }
        }

        /// <summary>
        /// The question has no skips: each read returns a new empty array and assignments are
        /// discarded. Changes made to a returned array are therefore lost.
        /// </summary>
        public CSkipArray Skips
        {
            get
            {
                return new CSkipArray();
            }
            set { }
        }

        #endregion Constants and defaults

        /// <summary>
        /// Offset emitted in the page-list entry by GetQstObjectForPageListSection. None of the
        /// study file, clipboard XML or serialization members shown read or write it.
        /// </summary>
        public int QstOffset
        {
            get;
            set;
        }

        public CFormattedText QuestionText
        {
            get;
            set;
        }

        /// <summary>
        /// A negative value means no code. The constructor sets -1, and both printing and
        /// GetQstObject emit the code only when it is zero or more and Terminate is true.
        /// </summary>
        public int DispositionCode
        {
            get;
            set;
        }

        public CFormattedText FooterText
        {
            get;
            set;
        }

        public CFormattedText Header1Text
        {
            get;
            set;
        }

        public CFormattedText Header2Text
        {
            get;
            set;
        }

        public string HtmlHead
        {
            get;
            set;
        }

        public bool Link
        {
            get;
            set;
        }

        public string LinkUrl
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public CPrintSettings QuestionPS
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as text. An empty value leaves quest_width out of the runtime object.
        /// </summary>
        public string QuestWidth
        {
            get;
            set;
        }

        public bool Terminate
        {
            get;
            set;
        }

        /// <summary>
        /// Used only when Terminate is true. Printing names only TERM_COMPLETE and TERM_INCOMPLETE;
        /// any other value prints the label with no value after it.
        /// </summary>
        public ETerminationStatus.Enum TerminationStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Links the clipboard base class to the same element name that GetElement writes.
        /// </summary>
        public override string ElementName
        {
            get
            {
                return ClipboardXmlElementName;
            }
        }

        /// <summary>
        /// SetElement finds children by name, so their order here is free. TerminationStatus is
        /// written as its enum name, which SetElement parses back; the print settings element is
        /// read back from a child named printSettings.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                                new XElement("name", Name),
                                new XElement("header1Text", Header1Text.GetElement()),
                                new XElement("header2Text", Header2Text.GetElement()),
                                new XElement("bodyText", QuestionText.GetElement()),
                                new XElement("footerText", FooterText.GetElement()),
                                QuestionPS.GetElement(),
                                new XElement("htmlHead", HtmlHead),
                                new XElement("questionWidth", QuestWidth),
                                new XElement("terminate", Terminate),
                                new XElement("link", Link),
                                new XElement("terminationStatus", TerminationStatus),
                                new XElement("dispositionCode", DispositionCode),
                                new XElement("linkUrl", LinkUrl));
        }

        public override void SetElement(XElement xml)
        {
            // XML with a different element name or version is skipped without error, leaving the
            // question unchanged. Each text section is read from a formattedText element inside
            // its wrapper.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
            {
                Name = XElementHelper.Text(xml.Element("name"));
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                QuestionText.SetElement(xml.Element("bodyText").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
                // The explicit bool and int conversions of XElement throw when the element is
                // missing.
                Terminate = (bool)xml.Element("terminate");
                Link = (bool)xml.Element("link");
                // Enum.Parse expects the enum name that GetElement wrote and throws on unknown
                // text.
                TerminationStatus = (ETerminationStatus.Enum)System.Enum.Parse(typeof(ETerminationStatus.Enum),
                                                            xml.Element("terminationStatus").Value);
                DispositionCode = (int)xml.Element("dispositionCode");
                LinkUrl = XElementHelper.Text(xml.Element("linkUrl"));
            }
        }

        /// <summary>
        /// Add the node information to the TreeView for the printing manager.
        /// </summary>
        /// <param name="colTreeViewNodes">The array to populate.</param>
        /// <param name="enumMethod">The sort method.</param>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Adds one node named after the question. SetTreeViewNodes later consumes one node
            // from the same position.
            var ctvnQuestion = QuestionPS.GetCheckTreeViewNode();
            ctvnQuestion.Name = Name;
            colTreeViewNodes.Add(ctvnQuestion);
        }

        /// <summary>
        /// Print Study
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Nothing is printed unless this question is checked in its print settings or the
            // caller forces output.
            if (!QuestionPS.Checked && !bForce) return;

            var objDetails = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS;
            var objHeaders = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS;
            var objHead = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG;

            oFile.Header3("Question Name: " + Name);

            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING));

            // Termination details appear only when the details key is in the settings. The
            // disposition code is printed under the same rule GetQstObject uses: Terminate set and
            // the code zero or more.
            if (dictSettings.Contains(objDetails))
            {
                oFile.Label2("Terminate Respondent");

                if (Terminate)
                {
                    oFile.WriteLine("YES");

                    oFile.Label2("Termination Status");
                    if (TerminationStatus == ETerminationStatus.Enum.TERM_COMPLETE)
                    {
                        oFile.WriteLine("Qualified / Complete (5)");
                    }
                    else if (TerminationStatus == ETerminationStatus.Enum.TERM_INCOMPLETE)
                    {
                        oFile.WriteLine("Disqualified (4)");
                    }

                    if (DispositionCode >= 0)
                    {
                        oFile.Label2("Disposition Code");
                        oFile.WriteLine(DispositionCode.ToString());
                    }
                }
                else
                {
                    oFile.WriteLine("NO");
                }

                // Link URL
                if (Link)
                {
                    oFile.Label2("Link");
                    oFile.WriteLine(LinkUrl);
                }
            }

            // Separator
            oFile.ShortSeparator();

            // Header 1 Text
            var bLabels = dictSettings.Contains(objHeaders);

            // Each non-empty text section gets a heading label when header labels are requested,
            // or a blank line in its place otherwise. Empty sections print nothing.
            if (Header1Text.Text != "")
            {
                if (bLabels) oFile.Label1("Header 1");
                else oFile.WriteLine("");
                oFile.WriteLine(Header1Text.Text);
            }

            // Header 2 Text
            if (Header2Text.Text != "")
            {
                if (bLabels) oFile.Label1("Header 2");
                else oFile.WriteLine("");
                oFile.WriteLine(Header2Text.Text);
            }

            // Body Text
            if (QuestionText.Text != "")
            {
                if (bLabels) oFile.Label1("Question");
                else oFile.WriteLine("");
                oFile.WriteLine(QuestionText.Text);
            }

            // Footer
            if (FooterText.Text != "")
            {
                if (bLabels) oFile.Label1("Footer");
                else oFile.WriteLine("");
                oFile.WriteLine(FooterText.Text);
            }

            // The head tag is printed only when requested and non-empty, with no blank-line
            // fallback.
            if ((dictSettings.Contains(objHead)) && (HtmlHead != ""))
            {
                oFile.Label1("HTML <head> Tag");
                oFile.WriteLine(HtmlHead);
            }
        }

        /// <summary>
        /// Set node information from the TreeView for the printing manager.
        /// </summary>
        /// <param name="colTreeViewNodes">The check node array.</param>
        /// <param name="enumMethod">The sort method.</param>
        /// <returns>True, if successful; False otherwise.</returns>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            var bQstChangeOccurred = false;

            // Remove one node from the array.
            var ctvn = (CCheckTreeViewNode)colTreeViewNodes[0];
            // The caller passes one shared list, and each question takes the front node. Nodes
            // must therefore stay in the order GetTreeViewNodes produced them, and an empty list
            // throws.
            colTreeViewNodes.RemoveAt(0);

            // Returns true only when applying the node changed the print settings.
            if (QuestionPS.SetCheckTreeViewNode(ctvn)) bQstChangeOccurred = true;

            return bQstChangeOccurred;
        }

        /// <summary>
        /// Adds all symbol names in this question to a list of managed names.
        /// </summary>
        /// <param name="oListMgr">A list manager.</param>
        /// <param name="lstNames">A list of symbols to add to.</param>
        public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
            // No variables in this question.
        }

        /// <summary>
        /// Adds all symbols in this question to the symbol table.
        /// </summary>
        /// <param name="oTableBuilder">The symbol table builder</param>
        public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            // No variables in this question.
        }

        /// <summary>
        /// The interface clone returns the typed deep copy from Clone.
        /// </summary>
        IQuestion IQuestion.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Checks to see if a message should invalidate this question.
        /// </summary>
        /// <param name="enumMsg">The message being sent.</param>
        /// <param name="varArgs">A group of variable objects, depending on the message being sent.</param>
        /// <returns>true, if this question should be invalidated; false otherwise</returns>
        public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            // Always false, because the question holds no variables or names that a message could
            // affect.
            var bInvalid = false;

            // No variables, no rename, no need to take further action.

            return bInvalid;
        }

        /// <summary>
        /// Gets any additional names that need to be managed.
        /// </summary>
        /// <param name="oManagedNames">The input list of managed names</param>
        /// <param name="oNameTypes">A parallel array to the input list parameter.</param>
        public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before using the
        /// result.
        /// </summary>
        public List<string> GetUsedLists()
        {
            return null;
        }

        /// <summary>
        /// Handles an event message in which this question needs to take action.
        /// </summary>
        /// <param name="enumMsg">The message being sent.</param>
        /// <param name="varArgs">A group of variable objects, depending on the message being sent.</param>
        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            // No variables, no rename, no need to take further action.
        }

        /// <summary>
        /// The explicit interface member forwards to the public method, which does nothing for this
        /// type.
        /// </summary>
        void IQuestion.PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            this.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
        }

        /// <summary>
        /// Renames any private names that are referenced in the questions.
        /// </summary>
        /// <param name="oNames">A hashtable mapping old names to new names.</param>
        public void RenameAdditionalNames(Hashtable oNames)
        {
            // No additional name, no need to take further action.
        }

        /// <summary>
        /// True, so callers request GetQstObject for this question.
        /// </summary>
        public bool HasQstObject
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the runtime representation as a Filler object. Optional items are added only when
        /// their condition holds; the four text sections are always added, even when empty.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            var oQstTestFactory = new CQstItemFactory();
            var oQstAtFactory = new CQstItemFactory();
            var oQstObj = new CQstObject();
            oQstObj.QstType = "Filler";

            // <head_tag> (optional)
            if (HtmlHead.Trim() != "")
            {
                // The head fragment is passed through ScriptMethods.ESTEP with the symbol tables
                // before being stored. The link URL is handled the same way below, while
                // QuestWidth is stored as written.
                oQstObj.AddItem("head_tag", oQstTestFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
            }

            // <term_status> (optional)
            if (Terminate)
            {
                // The status is stored as its integer enum value.
                oQstObj.AddItem(
                    "term_status", oQstAtFactory.GetNewLong((int)TerminationStatus));
            }

            // <disp_code> (optional)
            if (Terminate && DispositionCode >= 0)
            {
                // Requires both Terminate and a non-negative code, so the default of -1 leaves
                // disp_code out.
                oQstObj.AddItem("disp_code", oQstAtFactory.GetNewLong(DispositionCode));
            }

            // <link_to> (optional)
            if (Link)
            {
                oQstObj.AddItem("link_to", oQstAtFactory.GetNewString(ScriptMethods.ESTEP(LinkUrl, oSymbolTables)));
            }

            // <quest_width> (optional)
            if (QuestWidth != "")
            {
                oQstObj.AddItem("quest_width", oQstTestFactory.GetNewString(QuestWidth));
            }

            // Text sections
            oQstObj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObj.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
            oQstObj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

            return oQstObj;
        }

        /// <summary>
        /// Builds the page-list entry, whose object name is a lookup expression with the question
        /// name in double quotes. For Name Q9 it becomes $authlib::GlobalQuestNameLookup{"Q9"}.
        /// </summary>
        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            var oQstTestFactory = new CQstItemFactory();
            var oQst = new CQstNamedObject();
            oQst.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
            oQst.QstType = "Quest";

            oQst.AddItem("name", oQstTestFactory.GetNewString(Name));
            // The type number comes from EQuestionType's mapping for TERMINATING, and the offset
            // comes from QstOffset.
            oQst.AddItem("type", oQstTestFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.TERMINATING)));
            oQst.AddItem("offset", oQstTestFactory.GetNewOffset(QstOffset));

            return oQst;
        }

        /// <summary>
        /// Adds variable names and types to the CUploadSymbols object that are necessary to run this question.
        /// </summary>
        /// <param name="oSymbolTable">The CUploadSymbols object.</param>
        /// <param name="oCallback">The IReportProgress callback object.</param>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, String strLoopSuffix = "")
        {
        }

        /// <summary>
        /// Load
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the saved block is the format version, which selects the reader.
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readStudyFileMethod;
            var shouldPromptBeforeConvert = true;

            switch (version)
            {
                // Only the current version loads without asking. An unknown version throws with
                // the stream's current line.
                case CurrentVersion: readStudyFileMethod = ReadStudyFileCurrentVersion; shouldPromptBeforeConvert = false; break;
                case 2: readStudyFileMethod = ReadStudyFileVersion2; break;
                case 1: readStudyFileMethod = ReadStudyFileVersion1; break;
                default: throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            };

            // Versions 1 and 2 go through ShouldConvert, and a refusal throws
            // StudyConversionCancelException before any field is read.
            if (shouldPromptBeforeConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Version 1 has no print settings or width, and version 2 has no width. Those
            // properties keep the values they held before loading, which on a new instance are the
            // constructor defaults.
            readStudyFileMethod(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // Field order must stay identical to ReadStudyFileCurrentVersion, because the readers
            // take values by position. HtmlHead is written as a text block and read back with
            // ReadTextBlock.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Terminate);
            oStudyFile.Stream.WriteLine(Link);
            oStudyFile.Stream.WriteLine((int) TerminationStatus);
            oStudyFile.Stream.WriteLine(DispositionCode);
            QuestionText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(HtmlHead);
            oStudyFile.Stream.WriteLine(LinkUrl);
            oStudyFile.Stream.WriteLine(Name);
            QuestionPS.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(QuestWidth);
        }

        /// <summary>
        /// Mirrors Save field for field; reading a field out of order would shift every later
        /// value.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Terminate = oStudyFile.Stream.ReadLineBoolean();
            Link = oStudyFile.Stream.ReadLineBoolean();
            TerminationStatus = (ETerminationStatus.Enum) oStudyFile.Stream.ReadLineInt32();
            DispositionCode = oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            LinkUrl = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
            QuestWidth = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Same order as the current version up to Name, stopping before print settings and width.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            Terminate = oStudyFile.Stream.ReadLineBoolean();
            Link = oStudyFile.Stream.ReadLineBoolean();
            TerminationStatus = (ETerminationStatus.Enum)oStudyFile.Stream.ReadLineInt32();
            DispositionCode = oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            LinkUrl = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Adds the print settings after Name, but has no question width.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            Terminate = oStudyFile.Stream.ReadLineBoolean();
            Link = oStudyFile.Stream.ReadLineBoolean();
            TerminationStatus = (ETerminationStatus.Enum)oStudyFile.Stream.ReadLineInt32();
            DispositionCode = oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            LinkUrl = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Verifies the study validity.
        /// </summary>
        /// <param name="oStudy">The study object.</param>
        /// <param name="oSymbolTables">The symbol table manager.</param>
        /// <param name="lQuestionIdx">The question index in question.</param>
        /// <param name="lPage">The page number in question.</param>
        /// <param name="oResults">The verify results collection to add to.</param>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage,
                                CVerifyResultCollection oResults)
        {
            CVerifyResult oResult;

            // Every message from this method and the text verifiers carries this prefix, for
            // example "Question 'Q9' - ".
            var strPrefix = "Question '" + Name + "' - ";

            // Outside preview mode, a terminating question on the first page is an error.
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW && lPage == 1)
            {
                oResult = new CVerifyResult();
                oResult.ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR;
                oResult.ErrorMessage = strPrefix +
                                       string.Format("{0} questions are not allowed on the first page.",
                                                     EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING));
                oResults.Add(oResult);
            }

            // Each text section checks itself and appends its own results under a section-specific
            // prefix.
            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Body Text - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");

            // The link URL is checked for script only when the link is enabled, while HtmlHead is
            // always checked, even when empty.
            if (Link)
            {
                ScriptMethods.VerifyScriptInText(LinkUrl, oSymbolTables, oResults, strPrefix + "Link URL - ");
            }

            ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strPrefix + "HTML <head> Tag - ");

            // These checks run only outside preview mode. Taking part in page or block
            // randomization adds a warning, and failing the loop check adds whatever result
            // VerifyQuestionNotInLoop returns.
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                // Question randomization
                if (oStudy.QuestionManager.IsQuestionInvolvedInPageRandomization(Name))
                {
                    oResult = new CVerifyResult();
                    oResult.ErrorLevel = CVerifyResult.ERRORLEVEL_WARNING;
                    oResult.ErrorMessage = "Randomize Pages - " +
                        string.Format("The {0} question '{1}' is involved in a page randomization sequence.",
                                      EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING), Name);
                    oResults.Add(oResult);
                }

                // Block randomization
                if (oStudy.QuestionManager.FindBlockSetForQuestionName(Name) != -1)
                {
                    // FindBlockSetForQuestionName returns -1 when the question belongs to no block
                    // set.
                    oResult = new CVerifyResult();
                    oResult.ErrorLevel = CVerifyResult.ERRORLEVEL_WARNING;
                    oResult.ErrorMessage = "Randomize Blocks - " +
                        string.Format("The {0} question '{1}' is involved in a block randomization sequence.",
                                      EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING), Name);
                    oResults.Add(oResult);
                }

                if (!GlobalMethods.VerifyQuestionNotInLoop(oStudy, this,
                                                           "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.",
                                                           out oResult))
                {
                    oResults.Add(oResult);
                }
            }
        }

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds,
                                     IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Translation IDs join the incoming prefix, the name and a section suffix; prefix S_
            // with Name Q9 gives S_Q9_Header1. They must match the IDs SaveToLangFile writes.
            // strHrPrefix is the readable form used in messages.
            strPrefix = strPrefix + Name + "_";
            strHrPrefix = strHrPrefix + "Question '" + Name + "' - ";

            // Each section is replaced by whatever ImportLanguage returns for its ID, given the
            // current text and the shared dictUnusedTransIds.
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile,
                                          dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile,
                                          dictUnusedTransIds, oCallback);
            QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "Body", QuestionText.Text, strHrPrefix + "Body Text - ", oLangFile, dictUnusedTransIds,
                                        oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds,
                                       oCallback);
            HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile,
                                      dictUnusedTransIds, oCallback);
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Builds the same prefix form as LoadFromLangFile, so exported IDs can be read back.
            strPrefix = strPrefix + Name + "_";

            oCallback.SendMessage(
                "Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING) + " text");
            // Exports only these five texts, under the same IDs LoadFromLangFile reads.
            oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Body", QuestionText.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
        }

        /// <summary>
        /// Creates an exact, but independent, copy of this question.
        /// </summary>
        /// <returns>A copy of this question.</returns>
        public override CTerminatingQuestion Clone()
        {
            // Formatted texts and print settings are cloned, so edits to the copy do not reach the
            // original. Strings, flags and the enum are assigned directly.
            return new CTerminatingQuestion
                   {
                       QuestionText = QuestionText.Clone(),
                       DispositionCode = DispositionCode,
                       FooterText = FooterText.Clone(),
                       Header1Text = Header1Text.Clone(),
                       Header2Text = Header2Text.Clone(),
                       HtmlHead = HtmlHead,
                       Link = Link,
                       LinkUrl = LinkUrl,
                       Name = Name,
                       Terminate = Terminate,
                       TerminationStatus = TerminationStatus,
                       QuestionPS = QuestionPS.Clone(),
                       QuestWidth = QuestWidth
                   };
        }

        /// <summary>
        /// Prepares a preview study from an original study.
        /// </summary>
        /// <param name="oOrigStudy">The original study.</param>
        /// <param name="oPreviewStudy">The preview study to mutate.</param>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
        }

        /// <summary>
        /// Prepares a test study from an original study.
        /// </summary>
        /// <param name="oOrigStudy">The original study.</param>
        /// <param name="oTestStudy">The test study to mutate.</param>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            // Test studies reuse the preview preparation, which does nothing for this type.
            this.PreparePreviewStudy(oOrigStudy, oTestStudy);
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Keys must match those the serialization constructor reads. TerminationStatus is
            // stored as an int and cast back on load.
            info.AddValue("QuestionText", QuestionText);
            info.AddValue("DispositionCode", DispositionCode);
            info.AddValue("FooterText", FooterText);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("HtmlHead", HtmlHead);
            info.AddValue("Link", Link);
            info.AddValue("LinkUrl", LinkUrl);
            info.AddValue("Name", Name);
            info.AddValue("Terminate", Terminate);
            info.AddValue("TerminationStatus", (int)TerminationStatus);
            info.AddValue("QuestionPS", QuestionPS);
            info.AddValue("QuestWidth", QuestWidth);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CTerminatingQuestion()
        {
            Link = false;
            Terminate = true;
            TerminationStatus = ETerminationStatus.Enum.TERM_COMPLETE;
            DispositionCode = -1;
            QuestionText = new CFormattedText();
            FooterText = new CFormattedText();
            Header1Text = new CFormattedText();
            Header2Text = new CFormattedText();
            QuestionPS = new CPrintSettings();
            HtmlHead = "";
            LinkUrl = "http://";
            Name = "";
            QuestWidth = "";
        }

        /// <summary>
        /// CTerminatingQuestion
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CTerminatingQuestion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Reads the same keys GetObjectData wrote; SerializationInfo throws when a key is
            // absent.
            QuestionText = (CFormattedText) info.GetValue("QuestionText", typeof(CFormattedText));
            DispositionCode = info.GetInt32("DispositionCode");
            FooterText = (CFormattedText) info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText) info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText) info.GetValue("Header2Text", typeof(CFormattedText));
            HtmlHead = info.GetString("HtmlHead");
            Link = info.GetBoolean("Link");
            LinkUrl = info.GetString("LinkUrl");
            Name = info.GetString("Name");
            Terminate = info.GetBoolean("Terminate");
            TerminationStatus = (ETerminationStatus.Enum)info.GetInt32("TerminationStatus");
            QuestionPS = (CPrintSettings) info.GetValue("QuestionPS", typeof(CPrintSettings));
            QuestWidth = info.GetString("QuestWidth");
        }
    }
}
