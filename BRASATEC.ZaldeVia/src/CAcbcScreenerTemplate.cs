/*
 * Holds the single set of display settings shared by every screener question of an ACBC exercise,
 * in which respondents mark each concept as a possibility or not. The settings editor works
 * through the IAcbcQuestionTemplate members: SettingsUI creates the control, Populate copies the
 * fields into it, Verify checks it, and Save copies the edited values back. Load and Save persist
 * the fields in a line-based study file that starts with a version number, while GetObjectData and
 * the serialization constructor handle .NET serialization by field name. GetQstObject turns the
 * settings into an "ACBCScreener" question object, and the language-file and StudyVerify methods
 * run the text fields through translation and script checking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /* This object contains data that will be inherited by each Screener in the exercise. These screeners ask respondents
     * whether each concept ("configuration") is a possibility or not. Unlike each of the other questions in the ACBC
     * exercise, there is only one Screener object that inherits all the template properties, because all the the screener
     * questions are expected to look the same to the respondent.
     */
    [Serializable]
    public class CAcbcScreenerTemplate : StorableModel<CAcbcScreenerTemplate>, IAcbcQuestionTemplate, ITranslatable
    {
        /// <summary>
        /// Text of the choice that accepts a concept. It goes through ScriptMethods.ESTEP into
        /// accept_text, and the study file stores it with WriteTextBlock rather than WriteLine.
        /// </summary>
        public string AcceptanceLabel { get; set; }
        /// <summary>
        /// Kept as text. Verify accepts it empty or as a non-negative whole number checked by
        /// VerifyBetween(0, 100), and GetQstObject writes it as label_width only when it is not
        /// empty.
        /// </summary>
        public string AttColWidth { get; set; }
        public CFormattedText AttLabels { get; set; }
        public string CellBorder { get; set; }
        public string ConceptBorder { get; set; }
        public string ErrorText { get; set; }
        public CFormattedText FooterText { get; set; }
        public CFormattedText Header1Text { get; set; }
        public CFormattedText Header2Text { get; set; }
        public CFormattedText LevLabels { get; set; }
        /// <summary>
        /// DEFAULT writes no task_align item at all. Any other value is written as its EnumToString
        /// name in lower case.
        /// </summary>
        public EAlign.Enum TaskAlign { get; set; }
        public string QuestionWidth { get; set; }
        public string RejectionLabel { get; set; }
        /// <summary>
        /// Has three states: YES always adds the labels item, NO never does, and DEFAULT follows
        /// the exercise's ShowAttLabels flag (see GetQstObject).
        /// </summary>
        public EYesNo.Enum ShowAttributeColumn { get; set; }
        public string TaskWidth { get; set; }

        /// <summary>
        /// Written as the first line of every saved block and matched in Load. Changing the layout
        /// in Save means raising this number, adding a reader for the new layout and keeping the
        /// old one as a numbered case.
        /// </summary>
        private const int CurrentVersion = 4;

        /// <summary>
        /// The empty strings and DEFAULT values mean "not set", so GetQstObject leaves the matching
        /// items out. The formatted texts are created here because the study-file readers call Load
        /// on these existing objects instead of assigning new ones.
        /// </summary>
        public CAcbcScreenerTemplate()
        {
            TaskAlign = EAlign.Enum.DEFAULT;
            ShowAttributeColumn = EYesNo.Enum.DEFAULT;
            AttColWidth = "";
            QuestionWidth = "";
            TaskWidth = "";
            CellBorder = "";
            ConceptBorder = "";
            AttLabels = new CFormattedText();
            LevLabels = new CFormattedText();
            ErrorText = "";
            FooterText = new CFormattedText();
            Header1Text = new CFormattedText() { Text = "Here are a few XXXXXXs you might like.  For each one, indicate whether it is a possibility or not." };
            Header2Text = new CFormattedText() { Text = "([%ACBCCurrentScreener()%] of [%ACBCNumScreeners()%])" };
            AcceptanceLabel = "A possibility";
            RejectionLabel = "Won't work for me";
        }

        /// <summary>
        /// Each key read here must match a key written in GetObjectData. SerializationInfo throws
        /// SerializationException when a key is absent, so data written without one of these fields
        /// cannot be read by this constructor.
        /// </summary>
        public CAcbcScreenerTemplate(SerializationInfo info, StreamingContext context)
        {
            TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
            ShowAttributeColumn = (EYesNo.Enum)info.GetValue("ShowAttributeColumn", typeof(EYesNo.Enum));
            AttColWidth = info.GetString("AttColWidth");
            QuestionWidth = info.GetString("QuestionWidth");
            TaskWidth = info.GetString("TaskWidth");
            CellBorder = info.GetString("CellBorder");
            ConceptBorder = info.GetString("ConceptBorder");
            AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
            LevLabels = (CFormattedText)info.GetValue("LevLabels", typeof(CFormattedText));
            ErrorText = info.GetString("ErrorText");
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            AcceptanceLabel = info.GetString("AcceptanceLabel");
            RejectionLabel = info.GetString("RejectionLabel");
        }

        #region IAcbcQuestionTemplate Implementation

        /// <summary>
        /// These explicit interface members forward to the public auto-properties, so the interface
        /// view and the class view always share one stored value.
        /// </summary>
        string IAcbcQuestionTemplate.ErrorText
        {
            get { return ErrorText; }
            set { ErrorText = value; }
        }

        CFormattedText IAcbcQuestionTemplate.FooterText
        {
            get { return FooterText; }
            set { FooterText = value; }
        }

        CFormattedText IAcbcQuestionTemplate.Header1Text
        {
            get { return Header1Text; }
            set { Header1Text = value; }
        }

        CFormattedText IAcbcQuestionTemplate.Header2Text
        {
            get { return Header2Text; }
            set { Header2Text = value; }
        }

        public string HelpId
        {
            get { return "HID_WEB_ACBC_DESIGN_3"; }
        }

        /// <summary>
        /// Each get builds a new control. A caller has to keep the instance it receives and pass
        /// that same one to Populate, Verify, Save and the control-property methods, which all cast
        /// it to AcbcScreenerSettings.
        /// </summary>
        UserControl IAcbcQuestionTemplate.SettingsUI
        {
            get { return new AcbcScreenerSettings(); } // settings specific to a screener question
        }

        void IAcbcQuestionTemplate.Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
        {
            AcbcScreenerSettings setting = (AcbcScreenerSettings)ctlSettingsUI;
            setting.txtQuestionWidth.Text = QuestionWidth;
            setting.txtTaskWidth.Text = TaskWidth;
            setting.cboTaskAlign.Items.AddRange(EAlign.GetLcrOptions());
            // The enum is turned into a combo index with EnumToLcrOption, and Save turns it back
            // with LcrOptionToEnum. The two mappings have to stay inverse, or an untouched dialog
            // would change TaskAlign on save.
            setting.cboTaskAlign.SelectedIndex = EAlign.EnumToLcrOption(TaskAlign);
            setting.txtCellBorder.Text = CellBorder;
            setting.txtConceptBorder.Text = ConceptBorder;
            setting.ctlAcceptanceLabel.Text = AcceptanceLabel;
            setting.ctlRejectionLabel.Text = RejectionLabel;
            setting.cboShowAttributeColumn.Items.AddRange(EYesNo.GetOptions());
            setting.cboShowAttributeColumn.SelectedIndex = EYesNo.EnumToOption(ShowAttributeColumn);
            setting.ctlAttColWidth.Text = AttColWidth;
            setting.ctlAttLabels.FormattedText = AttLabels;
            setting.ctlLevLabels.FormattedText = LevLabels;
        }

        /// <summary>
        /// Overwrites every editable field from the control without validating it. Callers run
        /// Verify first when they need a valid AttColWidth.
        /// </summary>
        void IAcbcQuestionTemplate.Save(UserControl ctlSettingsUI)
        {
            AcbcScreenerSettings setting = (AcbcScreenerSettings)ctlSettingsUI;
            QuestionWidth = setting.txtQuestionWidth.Text;
            TaskWidth = setting.txtTaskWidth.Text;
            TaskAlign = EAlign.LcrOptionToEnum(setting.cboTaskAlign.SelectedIndex);
            CellBorder = setting.txtCellBorder.Text;
            ConceptBorder = setting.txtConceptBorder.Text;
            AcceptanceLabel = setting.ctlAcceptanceLabel.Text;
            RejectionLabel = setting.ctlRejectionLabel.Text;
            ShowAttributeColumn = EYesNo.OptionToEnum(setting.cboShowAttributeColumn.SelectedIndex);
            AttColWidth = setting.ctlAttColWidth.Text;
            AttLabels = setting.ctlAttLabels.FormattedText;
            LevLabels = setting.ctlLevLabels.FormattedText;
        }

        /// <summary>
        /// Restores which collapsible groups of the settings control are closed. The stored default
        /// is false, so a group is open unless it was saved as closed. Nothing changes when
        /// FormSettings is null.
        /// </summary>
        void IAcbcQuestionTemplate.LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            if (CGlobalVariables.Singleton.FormSettings != null)
            {
                AcbcScreenerSettings setting = (AcbcScreenerSettings)ctlSettingsUI;
                setting.groupAttributeLabelsDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcScreenerAttributeLabelsDisplayClosed", false);
                setting.groupLevelDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcScreenerLevelDisplayClosed", false);
                setting.groupQuestionFormat.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcScreenerQuestionFormatClosed", false);
            }
        }

        /// <summary>
        /// Reloads the stored form settings before changing the three group flags and saving, so
        /// the write starts from the current stored state.
        /// </summary>
        void IAcbcQuestionTemplate.SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            AcbcScreenerSettings setting = (AcbcScreenerSettings)ctlSettingsUI;
            CGlobalVariables.Singleton.FormSettings.Load();
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcScreenerAttributeLabelsDisplayClosed", setting.groupAttributeLabelsDisplay.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcScreenerLevelDisplayClosed", setting.groupLevelDisplay.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcScreenerQuestionFormatClosed", setting.groupQuestionFormat.Closed);
            CGlobalVariables.Singleton.FormSettings.Save();
        }

        /// <summary>
        /// Only the attribute column width is checked. On failure the out parameters name the
        /// control to focus and carry the validator's message, and the method returns false.
        /// </summary>
        bool IAcbcQuestionTemplate.Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed)
        {
            AcbcScreenerSettings settingsUI = (AcbcScreenerSettings)ctlSettingsUI;

            // AllowEmpty lets a blank width pass, which matches GetQstObject leaving label_width
            // out for an empty value. Decimals, negatives and script are rejected before the range
            // check.
            NumericValidator validator = new NumericValidator() {
                AllowEmpty = true, AllowNegative = false, AllowDecimal = false, AllowScript = false,
                Text = settingsUI.ctlAttColWidth.Text, Description = settingsUI.lblAttColWidth.Text
            };
            if (!validator.VerifyBetween(0, 100))
            {
                settingsUI.groupAttributeLabelsDisplay.Closed = false; // otherwise focus will not work
                oFailedControl = settingsUI.ctlAttColWidth;
                strReasonFailed = validator.LastError;
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// The translation keys here must match those written by SaveToLangFile, for example
        /// strPrefix "X_" gives "X_ScreenerHeader1". Each call receives the field's current text,
        /// and its result replaces the field. strHrPrefix only builds readable labels for progress
        /// and reporting.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // With an empty incoming prefix, this yields the screening type name followed by "
            // Question - ", and a part label such as "Header 1 - " is appended per field.
            strHrPrefix = strHrPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING) + " Question - ";
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "ScreenerHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "ScreenerHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "ScreenerFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "ScreenerError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);

            AcceptanceLabel = GlobalMethods.ImportLanguage(strPrefix + "ScreenerAcceptanceLabel", AcceptanceLabel, strHrPrefix + "Question Format - Concept Acceptance Label - ", oLangFile, dictUnusedTransIds, oCallback);
            RejectionLabel = GlobalMethods.ImportLanguage(strPrefix + "ScreenerRejectionLabel", RejectionLabel, strHrPrefix + "Question Format - Concept Rejection Label - ", oLangFile, dictUnusedTransIds, oCallback);
        }

        /// <summary>
        /// Exports the same six texts that LoadFromLangFile imports. The label texts and width
        /// settings are not translated.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "ScreenerHeader1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "ScreenerHeader2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "ScreenerFooter", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "ScreenerError", ErrorText);

            oLangFile.AddTransUnit(strPrefix + "ScreenerAcceptanceLabel", AcceptanceLabel);
            oLangFile.AddTransUnit(strPrefix + "ScreenerRejectionLabel", RejectionLabel);
        }

        /// <summary>
        /// Builds the item list for one "ACBCScreener" question. Optional layout items appear only
        /// when set, while accept_text, reject_text, skip_to, header1, header2, footer and levels
        /// are always added.
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CAcbcExercise oExercise)
        {
            CQstItemFactory oItemFactory = new CQstItemFactory();
            CQstObject qstObj = new CQstObject() { QstType = "ACBCScreener" };

            // Common properties will also go into ACBCQuestionage, so don't put them here
            if (QuestionWidth != "") qstObj.AddItem("quest_width", oItemFactory.GetNewString(QuestionWidth));
            // The saved attribute column width is written under the name label_width.
            if (AttColWidth != "") qstObj.AddItem("label_width", oItemFactory.GetNewString(AttColWidth));
            if (TaskWidth != "") qstObj.AddItem("task_width", oItemFactory.GetNewString(TaskWidth));
            // For example, a non-DEFAULT TaskAlign is turned into its EnumToString name in lower
            // case before it is written.
            if (TaskAlign != EAlign.Enum.DEFAULT) qstObj.AddItem("task_align", oItemFactory.GetNewString(EAlign.EnumToString(TaskAlign).ToLower()));
            if (CellBorder != "") qstObj.AddItem("cell_border", oItemFactory.GetNewString(CellBorder));
            if (ConceptBorder != "") qstObj.AddItem("concept_border", oItemFactory.GetNewString(ConceptBorder));

            // Both labels go through ScriptMethods.ESTEP with the symbol tables before they are
            // written.
            qstObj.AddItem("accept_text", oItemFactory.GetNewString(ScriptMethods.ESTEP(AcceptanceLabel, oSymbolTables)));
            qstObj.AddItem("reject_text", oItemFactory.GetNewString(ScriptMethods.ESTEP(RejectionLabel, oSymbolTables)));

            string strSkip = "";
            // Finds the last question whose name starts with the exercise name, an underscore and
            // the screening prefix, that is, the final screener of this exercise.
            int lastScreenerIdx = oStudy.QuestionManager.GetLastIdxOfPrefix(oExercise.Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_SCREENING));
            if (lastScreenerIdx > -1)
            {
                // A result of -1 from either lookup leaves strSkip empty, so skip_to is still
                // written, as an empty string.
                int nextQuestionIdx = oStudy.QuestionManager.GetNextQuestionIdx(lastScreenerIdx);
                if (nextQuestionIdx > -1)
                {
                    strSkip = oStudy.QuestionManager[nextQuestionIdx].Name;
                    // When the last screener belongs to a block set and the following question is
                    // not in the same random block, skip_to becomes "-2" instead of that
                    // question's name.
                    if (oStudy.QuestionManager.FindBlockSetForQuestionIdx(lastScreenerIdx) != -1 && !oStudy.QuestionManager.AreQuestionsInSameRandomBlock(lastScreenerIdx, nextQuestionIdx))
                        strSkip = "-2";
                }
            }
            // The value is the name of the question after the last screener, "-2", or an empty
            // string, as chosen above.
            qstObj.AddItem("skip_to", oItemFactory.GetNewString(strSkip));

            // Error text is optional. When set, it is expanded with ESTEP like the labels.
            if (ErrorText != "")
                qstObj.AddItem("errtxt", oItemFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));

            qstObj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            qstObj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables)); // only here so we can set to null in LMS
            qstObj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            // Worked cases: YES adds labels; NO never adds them; DEFAULT adds them only when
            // oExercise.ShowAttLabels is true.
            if ((ShowAttributeColumn == EYesNo.Enum.DEFAULT && oExercise.ShowAttLabels) || ShowAttributeColumn == EYesNo.Enum.YES)
                qstObj.AddItem("labels", AttLabels.GetQstObjectFlagFormat(oSymbolTables));
            // Level labels are always written, unlike attribute labels, which depend on the column
            // setting.
            qstObj.AddItem("levels", LevLabels.GetQstObjectFlagFormat(oSymbolTables));
            return qstObj;
        }

        #region StorableModel Implementation

        /// <summary>
        /// Reads the version line and picks a matching reader. Older versions need the user's
        /// approval through ShouldConvert before anything else is read. After an old version is
        /// loaded, a later Save writes the current layout.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int nVersion = oStudyFile.Stream.ReadLineInt32();
            bool shouldConvert = true;
            Action<CStudyFile> readStudy;
            switch (nVersion)
            {
                case CurrentVersion:
                    readStudy = ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;
                case 3:
                    readStudy = ReadStudyFileVersion3;
                    break;
                case 2:
                    readStudy = ReadStudyFileVersion2;
                    break;
                case 1:
                    readStudy = ReadStudyFileVersion1;
                    break;
                default:
                    // An unknown version stops the load and reports the stream's current line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // ShouldConvert is asked only for versions 1 to 3. A refusal throws
            // StudyConversionCancelException before any field changes.
            if (shouldConvert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            // Runs the chosen reader, which consumes the rest of this block in the order its
            // version wrote it.
            readStudy(oStudyFile);
        }

        /// <summary>
        /// The write order is the file format. ReadStudyFileCurrentVersion must read the same
        /// fields in the same order, so any change here needs a new CurrentVersion.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine((int)TaskAlign);
            oStudyFile.Stream.WriteLine((int)ShowAttributeColumn);
            oStudyFile.Stream.WriteLine(AttColWidth);
            oStudyFile.Stream.WriteLine(QuestionWidth);
            oStudyFile.Stream.WriteLine(TaskWidth);
            // ConceptBorder is written before CellBorder, the reverse of their order in
            // GetObjectData. The current reader follows this order.
            oStudyFile.Stream.WriteLine(ConceptBorder);
            oStudyFile.Stream.WriteLine(CellBorder);
            AttLabels.Save(oStudyFile);
            LevLabels.Save(oStudyFile);
            // The two labels use text blocks, while the width, border and error strings are single
            // lines.
            oStudyFile.Stream.WriteTextBlock(AcceptanceLabel);
            oStudyFile.Stream.WriteTextBlock(RejectionLabel);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ErrorText);
        }

        /// <summary>
        /// Order does not matter here because values are stored by name. The names must match those
        /// read in the serialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TaskAlign", TaskAlign);
            info.AddValue("ShowAttributeColumn", ShowAttributeColumn);
            info.AddValue("AttColWidth", AttColWidth);
            info.AddValue("QuestionWidth", QuestionWidth);
            info.AddValue("TaskWidth", TaskWidth);
            info.AddValue("CellBorder", CellBorder);
            info.AddValue("ConceptBorder", ConceptBorder);
            info.AddValue("AttLabels", AttLabels);
            info.AddValue("LevLabels", LevLabels);
            info.AddValue("ErrorText", ErrorText);
            info.AddValue("FooterText", FooterText);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("AcceptanceLabel", AcceptanceLabel);
            info.AddValue("RejectionLabel", RejectionLabel);
        }
        /// <summary>
        /// Mirrors Save line for line. AttLabels, LevLabels and the header and footer texts load
        /// into the existing objects rather than being replaced.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            AttColWidth = oStudyFile.Stream.ReadLine();
            QuestionWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            ConceptBorder = oStudyFile.Stream.ReadLine();
            CellBorder = oStudyFile.Stream.ReadLine();
            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);
            AcceptanceLabel = oStudyFile.Stream.ReadTextBlock();
            RejectionLabel = oStudyFile.Stream.ReadTextBlock();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            ErrorText = oStudyFile.Stream.ReadLine();
        }

        /* The oldest screener file version still supported
         */
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Values marked by comments are read only to move past them. The matching fields keep
            // whatever the instance already held, such as the constructor defaults.
            oStudyFile.Stream.ReadLineInt32(); // task alignment
            ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine(); // attribute column width
            oStudyFile.Stream.ReadLine(); // question width
            // In this version the width and border lines after the two text lines are read as
            // integers, while the two before are read as plain lines.
            oStudyFile.Stream.ReadLineInt32(); // concept width
            oStudyFile.Stream.ReadLineInt32(); // cell border
            oStudyFile.Stream.ReadLineInt32(); // concept border
            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);
            AcceptanceLabel = oStudyFile.Stream.ReadTextBlock();
            RejectionLabel = oStudyFile.Stream.ReadTextBlock();
            // Version 1 has no stored error text that is kept. The line is skipped, and ErrorText
            // keeps its prior value.
            oStudyFile.Stream.ReadLine(); // error text
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
        }

        /// <summary>
        /// Same layout as version 1, except that the two width lines are read as integers and an
        /// extra integer line comes before the labels.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32(); // task alignment
            ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // attribute column width
            oStudyFile.Stream.ReadLineInt32(); // question width
            oStudyFile.Stream.ReadLineInt32(); // concept width
            oStudyFile.Stream.ReadLineInt32(); // cell border
            oStudyFile.Stream.ReadLineInt32(); // concept border
            // A rating scale format line exists only in versions 2 and 3 and is skipped.
            oStudyFile.Stream.ReadLineInt32(); // rating scale format
            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);
            AcceptanceLabel = oStudyFile.Stream.ReadTextBlock();
            RejectionLabel = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine(); // error text
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the version 2 layout plus one final line, which becomes ErrorText.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32(); // task alignment
            ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32(); // attribute column width
            oStudyFile.Stream.ReadLineInt32(); // question width
            oStudyFile.Stream.ReadLineInt32(); // concept width
            oStudyFile.Stream.ReadLineInt32(); // cell border
            oStudyFile.Stream.ReadLineInt32(); // concept border
            oStudyFile.Stream.ReadLineInt32(); // rating scale format
            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);
            AcceptanceLabel = oStudyFile.Stream.ReadTextBlock();
            RejectionLabel = oStudyFile.Stream.ReadTextBlock();
            // Version 3 has two error-text lines. This first one is skipped, and the one after the
            // header texts is the one kept.
            oStudyFile.Stream.ReadLine(); // error text
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            ErrorText = oStudyFile.Stream.ReadLine();
        }

        #endregion StorableModel Implementation

        /// <summary>
        /// Checks the script inside each translatable text and adds any problems to oResults under
        /// a readable prefix. The width and border settings are not checked here.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            strPrefix = strPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACBC_SCREENING) + " Questions - ";
            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            // Plain string fields are checked with VerifyScriptInText, while the formatted texts
            // check themselves.
            ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");

            ScriptMethods.VerifyScriptInText(AcceptanceLabel, oSymbolTables, oResults, strPrefix + "Question Format - Concept Acceptance Label - ");
            ScriptMethods.VerifyScriptInText(RejectionLabel, oSymbolTables, oResults, strPrefix + "Question Format - Concept Rejection Label - ");
        }

        /// <summary>
        /// Starts from a default-constructed template and then overwrites every field. Strings are
        /// assigned directly.
        /// </summary>
        public override CAcbcScreenerTemplate Clone()
        {
            CAcbcScreenerTemplate clonedTemplate = new CAcbcScreenerTemplate();
            clonedTemplate.AttColWidth = AttColWidth;
            // Each CFormattedText is cloned rather than shared, so editing the copy's texts works
            // on its own objects and not on the original's.
            clonedTemplate.AttLabels = AttLabels.Clone();
            clonedTemplate.LevLabels = LevLabels.Clone();
            clonedTemplate.CellBorder = CellBorder;
            clonedTemplate.ConceptBorder = ConceptBorder;
            clonedTemplate.ErrorText = ErrorText;
            clonedTemplate.FooterText = FooterText.Clone();
            clonedTemplate.Header1Text = Header1Text.Clone();
            clonedTemplate.Header2Text = Header2Text.Clone();
            clonedTemplate.AcceptanceLabel = AcceptanceLabel;
            clonedTemplate.RejectionLabel = RejectionLabel;
            clonedTemplate.TaskAlign = TaskAlign;
            clonedTemplate.QuestionWidth = QuestionWidth;
            clonedTemplate.ShowAttributeColumn = ShowAttributeColumn;
            clonedTemplate.TaskWidth = TaskWidth;

            return clonedTemplate;
        }
    }
}
