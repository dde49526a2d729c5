/*
 * Holds the settings of one ACBC unacceptable-feature question and moves them between five forms:
 * the AcbcUnacceptableSettings control (Populate and Save), the line-based study file (Save, and
 * Load with one reader per version), binary serialization (GetObjectData and the SerializationInfo
 * constructor), language files (SaveToLangFile and LoadFromLangFile), and the CQstObject built by
 * GetQstObject. Each pair of writer and reader must use the same order or keys. The study-file
 * readers call Load on the CFormattedText objects already in place rather than creating new ones,
 * so they rely on those objects existing, as the default constructor provides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serializable template whose properties are plain auto-properties; all behaviour is in the
    /// conversion methods below, which between them read or write each of the sixteen properties.
    /// </summary>
    [Serializable]
    public class CAcbcUnacceptableTemplate : StorableModel<CAcbcUnacceptableTemplate>, IAcbcQuestionTemplate, ITranslatable
    {
        #region version

        /// <summary>
        /// Written as the first line by Save and matched by case 3 in Load, which is the only
        /// version read without asking to convert. A change to the field order in Save needs a new
        /// number here, a new case in Load, and a reader that keeps the older layouts readable.
        /// </summary>
        const int CurrentVersion = 3;

        #endregion version

        /// <summary>
        /// Defaults chosen so that GetQstObject leaves out task_width, quest_width, task_align and
        /// errtxt: empty strings and EAlign.Enum.DEFAULT are what it treats as "not set".
        /// </summary>
        public CAcbcUnacceptableTemplate()
        {
            TaskAlign = EAlign.Enum.DEFAULT;
            ShowAttributeLabel = EYesNo.Enum.DEFAULT;
            SidePanelPosition = EAlign.Enum.RIGHT;
            QuestionWidth = String.Empty;
            TaskWidth = String.Empty;

            OptionDisplay = new CFormattedText();
            ErrorText = String.Empty;
            FooterText = new CFormattedText();

            Header1Text = new CFormattedText();
            // Header 1 starts as a [% %] script call rather than literal text; it is passed
            // through GetQstObjectTextFormat with the symbol tables like the other headers.
            Header1Text.Text = "[%AcbcUnacceptableText()%]";

            Header2Text = new CFormattedText();

            LabelSeparator = " - ";
            NoneOfTheAbove = "None of these is totally unacceptable.";

            // GetQstObject sends both this label and RulesExistLabel on every call; this template
            // does not choose which of the two is shown.
            NoRulesExistLabel = "We've noticed that you've avoided XXXXXXs with certain characteristics shown below.  Would any of these features be <b>totally unacceptable</b>?  If so, mark the <b>one feature that is most unacceptable</b>, so we can just focus on XXXXXXs that meet your needs.";
            RulesExistLabel = "In addition to: <br><br>[%ACBCUnacceptableRules()%]<br><br>Are there any other <b>totally unacceptable</b> features?";

            BodyText = new CFormattedText();

            // Because the default side panel text is not empty, a new template emits
            // side_panel_text and side_panel_position until the text is cleared.
            SidePanel = "This is side panel text.<p>(You can add a graphic here, such as one from <a href='http://www.vendor.example/download/graphics/'>http://www.vendor.example/download/graphics</a>)";
        }

        /// <summary>
        /// Deserialization constructor paired with GetObjectData; it does not run the default
        /// constructor, so every property comes only from info. SerializationInfo throws
        /// SerializationException for a missing key, so a new property must be added under the same
        /// name on both sides.
        /// </summary>
        public CAcbcUnacceptableTemplate(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
            ShowAttributeLabel = (EYesNo.Enum)info.GetValue("ShowAttributeLabel", typeof(EYesNo.Enum));
            SidePanelPosition = (EAlign.Enum)info.GetValue("SidePanelPosition", typeof(EAlign.Enum));
            QuestionWidth = info.GetString("QuestionWidth");
            TaskWidth = info.GetString("TaskWidth");

            OptionDisplay = (CFormattedText)info.GetValue("OptionDisplay", typeof(CFormattedText));
            ErrorText = info.GetString("ErrorText");
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            LabelSeparator = info.GetString("LabelSeparator");
            NoneOfTheAbove = info.GetString("NoneOfTheAbove");
            NoRulesExistLabel = info.GetString("NoRulesExistLabel");
            RulesExistLabel = info.GetString("RulesExistLabel");
            BodyText = (CFormattedText)info.GetValue("BodyText", typeof(CFormattedText));
            SidePanel = info.GetString("SidePanel");
        }

        /// <summary>
        /// QuestionWidth and TaskWidth are kept as free text and are not checked here; an empty
        /// string means the item is left out of the question object.
        /// </summary>
        public CFormattedText BodyText { get; set; }
        public string ErrorText { get; set; }
        public CFormattedText FooterText { get; set; }
        public CFormattedText Header1Text { get; set; }
        public CFormattedText Header2Text { get; set; }
        public string LabelSeparator { get; set; }
        public string NoneOfTheAbove { get; set; }
        public string NoRulesExistLabel { get; set; }
        public CFormattedText OptionDisplay { get; set; }
        /// <summary>
        /// DEFAULT here means "no task_align item", not a particular alignment.
        /// </summary>
        public EAlign.Enum TaskAlign { get; set; }
        public string QuestionWidth { get; set; }
        public string RulesExistLabel { get; set; }
        /// <summary>
        /// DEFAULT defers to the exercise's ShowAttLabels in GetQstObject, YES forces the labels
        /// on, and any other value turns them off.
        /// </summary>
        public EYesNo.Enum ShowAttributeLabel { get; set; }
        public string SidePanel { get; set; }
        public EAlign.Enum SidePanelPosition { get; set; }
        public string TaskWidth { get; set; }

        #region IAcbcQuestionTemplate Members

        /// <summary>
        /// The explicit interface members forward to the public properties, so both routes read and
        /// write the same storage.
        /// </summary>
        string IAcbcQuestionTemplate.ErrorText
        {
            get { return this.ErrorText; }
            set { ErrorText = value; }
        }

        CFormattedText IAcbcQuestionTemplate.FooterText
        {
            get { return this.FooterText; }
            set { FooterText = value; }
        }

        CFormattedText IAcbcQuestionTemplate.Header1Text
        {
            get { return this.Header1Text; }
            set { Header1Text = value; }
        }

        CFormattedText IAcbcQuestionTemplate.Header2Text
        {
            get { return this.Header2Text; }
            set { Header2Text = value; }
        }

        public string HelpId
        {
            get { return "HID_WEB_ACBC_DESIGN_4"; }
        }

        /// <summary>
        /// Returns a new control on each read, so a caller must keep the one instance it passes to
        /// Populate, Save and the control-property methods.
        /// </summary>
        UserControl IAcbcQuestionTemplate.SettingsUI
        {
            get { return new AcbcUnacceptableSettings(); }
        }

        /// <summary>
        /// Fills the settings control from this template. The cast throws InvalidCastException for
        /// any other control type.
        /// </summary>
        void IAcbcQuestionTemplate.Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
        {
            AcbcUnacceptableSettings ctlUnacceptableSettings = (AcbcUnacceptableSettings)ctlSettingsUI;
            ctlUnacceptableSettings.txtQuestionWidth.Text = QuestionWidth;
            ctlUnacceptableSettings.txtTaskWidth.Text = TaskWidth;
            // Items are added before SelectedIndex is set because a ComboBox rejects an index
            // beyond its item count; running Populate twice on the same control would add each
            // option list again.
            ctlUnacceptableSettings.cboTaskAlign.Items.AddRange(EAlign.GetLcrOptions());
            ctlUnacceptableSettings.cboTaskAlign.SelectedIndex = EAlign.EnumToLcrOption(TaskAlign);
            ctlUnacceptableSettings.ctlSidePanel.Text = SidePanel;
            ctlUnacceptableSettings.cboSidePanelPosition.Items.AddRange(EAlign.GetLrOptions());
            ctlUnacceptableSettings.cboSidePanelPosition.SelectedIndex = EAlign.EnumToLrOption(SidePanelPosition);
            ctlUnacceptableSettings.ctlBodyText.FormattedText = BodyText;
            ctlUnacceptableSettings.ctlNoRulesExistLabel.Text = NoRulesExistLabel;
            ctlUnacceptableSettings.ctlRulesExistLabel.Text = RulesExistLabel;
            ctlUnacceptableSettings.cboShowAttributeLabels.Items.AddRange(EYesNo.GetOptions());
            ctlUnacceptableSettings.cboShowAttributeLabels.SelectedIndex = EYesNo.EnumToOption(ShowAttributeLabel);
            ctlUnacceptableSettings.ctlLabelSeparator.Text = LabelSeparator;
            ctlUnacceptableSettings.ctlNoneOfTheAbove.Text = NoneOfTheAbove;
            ctlUnacceptableSettings.ctlOptionDisplay.FormattedText = OptionDisplay;
        }

        /// <summary>
        /// Reverse of Populate: copies each control value back, turning combo indexes into enum
        /// values through the same EAlign and EYesNo mappings. The values are stored as typed;
        /// Verify below always returns true.
        /// </summary>
        void IAcbcQuestionTemplate.Save(System.Windows.Forms.UserControl ctlSettingsUI)
        {
            AcbcUnacceptableSettings ctlUnacceptableSettings = (AcbcUnacceptableSettings)ctlSettingsUI;
            QuestionWidth = ctlUnacceptableSettings.txtQuestionWidth.Text;
            TaskWidth = ctlUnacceptableSettings.txtTaskWidth.Text;
            TaskAlign = EAlign.LcrOptionToEnum(ctlUnacceptableSettings.cboTaskAlign.SelectedIndex);
            SidePanel = ctlUnacceptableSettings.ctlSidePanel.Text;
            SidePanelPosition = EAlign.LrOptionToEnum(ctlUnacceptableSettings.cboSidePanelPosition.SelectedIndex);
            BodyText = ctlUnacceptableSettings.ctlBodyText.FormattedText;
            NoRulesExistLabel = ctlUnacceptableSettings.ctlNoRulesExistLabel.Text;
            RulesExistLabel = ctlUnacceptableSettings.ctlRulesExistLabel.Text;
            ShowAttributeLabel = EYesNo.OptionToEnum(ctlUnacceptableSettings.cboShowAttributeLabels.SelectedIndex);
            LabelSeparator = ctlUnacceptableSettings.ctlLabelSeparator.Text;
            NoneOfTheAbove = ctlUnacceptableSettings.ctlNoneOfTheAbove.Text;
            OptionDisplay = ctlUnacceptableSettings.ctlOptionDisplay.FormattedText;
        }

        /// <summary>
        /// Restores the open or closed state of the five collapsible groups from the shared form
        /// settings, with false (open) when a key is absent. Nothing is changed when FormSettings
        /// is null.
        /// </summary>
        void IAcbcQuestionTemplate.LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            if (CGlobalVariables.Singleton.FormSettings != null)
            {
                AcbcUnacceptableSettings ctlUnacceptableSettings = (AcbcUnacceptableSettings)ctlSettingsUI;
                ctlUnacceptableSettings.groupAttributeLevelSettings.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcUnacceptableAttributeLevelSettingsClosed", false);
                ctlUnacceptableSettings.groupAttributeLevelDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcUnacceptableLevelDisplayClosed", false);
                ctlUnacceptableSettings.groupQuestionFormat.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcUnacceptableQuestionFormatClosed", false);
                ctlUnacceptableSettings.groupQuestionBody.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcUnacceptableQuestionBodyClosed", false);
                ctlUnacceptableSettings.groupSidePanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcUnacceptableSidePanelClosed", false);
            }
        }

        /// <summary>
        /// Reloads the shared settings store before writing, so the five flags are merged into its
        /// current contents, and then saves it. The keys must match those read in
        /// LoadControlProperties.
        /// </summary>
        void IAcbcQuestionTemplate.SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            AcbcUnacceptableSettings ctlUnacceptableSettings = (AcbcUnacceptableSettings)ctlSettingsUI;
            CGlobalVariables.Singleton.FormSettings.Load();
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcUnacceptableAttributeLevelSettingsClosed", ctlUnacceptableSettings.groupAttributeLevelSettings.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcUnacceptableLevelDisplayClosed", ctlUnacceptableSettings.groupAttributeLevelDisplay.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcUnacceptableQuestionFormatClosed", ctlUnacceptableSettings.groupQuestionFormat.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcUnacceptableQuestionBodyClosed", ctlUnacceptableSettings.groupQuestionBody.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcUnacceptableSidePanelClosed", ctlUnacceptableSettings.groupSidePanel.Closed);
            CGlobalVariables.Singleton.FormSettings.Save();
        }

        /// <summary>
        /// Always reports success and leaves oFailedControl and strReasonFailed as they were.
        /// </summary>
        bool IAcbcQuestionTemplate.Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed)
        {
            return true;
        }

        #endregion IAcbcQuestionTemplate Members

        #region ITranslatable Members

        /// <summary>
        /// Imports translations for the ten text fields. Each key is strPrefix plus a fixed name,
        /// e.g. strPrefix "Q1_" gives "Q1_UnacceptableHeader1", and must match the key written by
        /// SaveToLangFile. The current value is passed in alongside the key. strHrPrefix is a
        /// string parameter, so extending it here does not change the caller's copy. OptionDisplay,
        /// the widths and the enum settings are not part of the translation.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_UNACCEPTABLE) + " Question - ";
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            SidePanel = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableSidePanel", SidePanel, strHrPrefix + "Side Panel (for displaying optional graphic) - Side Panel Text - ", oLangFile, dictUnusedTransIds, oCallback);
            BodyText.Text = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableBody", BodyText.Text, strHrPrefix + "Question Body - Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
            NoRulesExistLabel = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableNoRulesExistLabel", NoRulesExistLabel, strHrPrefix + "Question Body - No Rules Exist Label - ", oLangFile, dictUnusedTransIds, oCallback);
            RulesExistLabel = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableRulesExistLabel", RulesExistLabel, strHrPrefix + "Question Body - Rules Exist Label - ", oLangFile, dictUnusedTransIds, oCallback);
            LabelSeparator = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableLabelSeparator", LabelSeparator, strHrPrefix + "Attribute Level Settings - Label Separator - ", oLangFile, dictUnusedTransIds, oCallback);
            NoneOfTheAbove = GlobalMethods.ImportLanguage(strPrefix + "UnacceptableNoneOfTheAbove", NoneOfTheAbove, strHrPrefix + "Attribute Level Settings - None of the Above Label - ", oLangFile, dictUnusedTransIds, oCallback);
        }

        /// <summary>
        /// Writes the same ten keys, in the same order, that LoadFromLangFile reads; for the
        /// formatted texts only the Text part is written.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "UnacceptableHeader1", this.Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableHeader2", this.Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableFooter", this.FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableError", this.ErrorText);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableSidePanel", this.SidePanel);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableBody", this.BodyText.Text);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableNoRulesExistLabel", this.NoRulesExistLabel);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableRulesExistLabel", this.RulesExistLabel);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableLabelSeparator", this.LabelSeparator);
            oLangFile.AddTransUnit(strPrefix + "UnacceptableNoneOfTheAbove", this.NoneOfTheAbove);
        }

        #endregion

        /// <summary>
        /// Builds the question object of type "ACBCUnacceptable". Optional items are added only
        /// when set, plain-text fields are expanded through ScriptMethods.ESTEP with the symbol
        /// tables, and the formatted texts convert themselves.
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CAcbcExercise oExercise)
        {
            CQstItemFactory objFactory = new CQstItemFactory();
            CQstObject obj = new CQstObject();
            obj.QstType = "ACBCUnacceptable";
            if (QuestionWidth != "")
                obj.AddItem("quest_width", objFactory.GetNewString(QuestionWidth));
            if (TaskWidth != "")
                obj.AddItem("task_width", objFactory.GetNewString(TaskWidth));
            if (TaskAlign != EAlign.Enum.DEFAULT)
                obj.AddItem("task_align", objFactory.GetNewString(EAlign.EnumToString(TaskAlign).ToLower()));
            obj.AddItem("none_above", objFactory.GetNewString(ScriptMethods.ESTEP(NoneOfTheAbove, oSymbolTables)));
            obj.AddItem("no_rules_text", objFactory.GetNewString(ScriptMethods.ESTEP(NoRulesExistLabel, oSymbolTables)));
            obj.AddItem("rules_exist_text", objFactory.GetNewString(ScriptMethods.ESTEP(RulesExistLabel, oSymbolTables)));
            // && binds tighter than ||, so this reads (DEFAULT and exercise shows labels) or YES.
            // Example: DEFAULT with oExercise.ShowAttLabels false adds nothing, while YES adds
            // show_att_labels = 1 whatever the exercise says. label_separator is sent only
            // together with show_att_labels.
            if (ShowAttributeLabel == EYesNo.Enum.DEFAULT && oExercise.ShowAttLabels || ShowAttributeLabel == EYesNo.Enum.YES)
            {
                obj.AddItem("show_att_labels", objFactory.GetNewLong(1));
                obj.AddItem("label_separator", objFactory.GetNewString(ScriptMethods.ESTEP(LabelSeparator, oSymbolTables)));
            }
            // The side panel position is sent only when there is side panel text to place.
            if (SidePanel != "")
            {
                obj.AddItem("side_panel_text", objFactory.GetNewString(ScriptMethods.ESTEP(SidePanel, oSymbolTables)));
                obj.AddItem("side_panel_position", objFactory.GetNewString(EAlign.EnumToString(SidePanelPosition).ToLower()));
            }
            if (ErrorText != "")
                obj.AddItem("errtxt", objFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
            // The four formatted texts and the option flags are added on every call, even when
            // empty.
            obj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            obj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            obj.AddItem("body", BodyText.GetQstObjectTextFormat(oSymbolTables));
            obj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            obj.AddItem("options", OptionDisplay.GetQstObjectFlagFormat(oSymbolTables));
            return obj;
        }

        /// <summary>
        /// Reads the version line first and picks a reader. Version 3 is read directly; versions 1
        /// and 2 are older layouts and need the user's consent through ShouldConvert. Any other
        /// number throws, reporting the stream's current line. Example: a file with version 2 runs
        /// ReadStudyFileVersion2 only after ShouldConvert returns true.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int nVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> act;
            bool bConvert = true;
            switch (nVersion)
            {
                case 3:
                    act = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;
                case 2:
                    act = ReadStudyFileVersion2;
                    break;
                case 1:
                    act = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // The consent check runs before any field is read, so a cancelled conversion leaves
            // this template untouched and stops the load with StudyConversionCancelException.
            if (bConvert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            act(oStudyFile);
        }

        /// <summary>
        /// Writes the version followed by each field; the order must stay identical to
        /// ReadStudyFileCurrentVersion. Enums are written as ints, one-line values with WriteLine,
        /// values that may span lines with WriteTextBlock, and the CFormattedText members write
        /// themselves.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine((int)TaskAlign);
            oStudyFile.Stream.WriteLine((int)ShowAttributeLabel);
            oStudyFile.Stream.WriteLine((int)SidePanelPosition);
            oStudyFile.Stream.WriteLine(QuestionWidth);
            oStudyFile.Stream.WriteLine(TaskWidth);
            OptionDisplay.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(LabelSeparator);
            oStudyFile.Stream.WriteTextBlock(NoneOfTheAbove);
            oStudyFile.Stream.WriteTextBlock(NoRulesExistLabel);
            oStudyFile.Stream.WriteTextBlock(RulesExistLabel);
            oStudyFile.Stream.WriteTextBlock(SidePanel);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            BodyText.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ErrorText);
        }

        #region ISerializable Members

        /// <summary>
        /// Key names must match those read by the SerializationInfo constructor; enums and
        /// CFormattedText values are stored as objects, strings as strings.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
             info.AddValue("TaskAlign", TaskAlign);
            info.AddValue("ShowAttributeLabel", ShowAttributeLabel);
            info.AddValue("SidePanelPosition", SidePanelPosition);
            info.AddValue("QuestionWidth", QuestionWidth);
            info.AddValue("TaskWidth", TaskWidth);

            info.AddValue("OptionDisplay", OptionDisplay);
            info.AddValue("ErrorText", ErrorText);
            info.AddValue("FooterText", FooterText);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("LabelSeparator", LabelSeparator);
            info.AddValue("NoneOfTheAbove", NoneOfTheAbove);
            info.AddValue("NoRulesExistLabel", NoRulesExistLabel);
            info.AddValue("RulesExistLabel", RulesExistLabel);
            info.AddValue("BodyText", BodyText);
            info.AddValue("SidePanel", SidePanel);
        }

        #endregion

        #region - Load/Save helper methods -

        /// <summary>
        /// Mirror of Save for version 3: the same fields, in the same order, with the same read
        /// method for each.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ShowAttributeLabel = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            SidePanelPosition = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            QuestionWidth = oStudyFile.Stream.ReadLine();
            TaskWidth = oStudyFile.Stream.ReadLine();
            OptionDisplay.Load(oStudyFile);
            LabelSeparator = oStudyFile.Stream.ReadTextBlock();
            NoneOfTheAbove = oStudyFile.Stream.ReadTextBlock();
            NoRulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            RulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            SidePanel = oStudyFile.Stream.ReadTextBlock();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            BodyText.Load(oStudyFile);
            ErrorText = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Version 1 layout. The first two ints and the fifth are read and discarded, so TaskAlign,
        /// QuestionWidth and TaskWidth keep whatever values the template already had. The body is a
        /// plain text block assigned only to BodyText.Text, one line after the side panel is
        /// skipped, and there is no error text, so ErrorText is not set.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            ShowAttributeLabel = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            SidePanelPosition = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            OptionDisplay.Load(oStudyFile);
            LabelSeparator = oStudyFile.Stream.ReadTextBlock();
            NoneOfTheAbove = oStudyFile.Stream.ReadTextBlock();
            NoRulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            RulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            BodyText.Text = oStudyFile.Stream.ReadTextBlock();
            SidePanel = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
        }

        /// <summary>
        /// Version 2 matches version 1 field by field and adds the error text as a final line.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            ShowAttributeLabel = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            SidePanelPosition = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            OptionDisplay.Load(oStudyFile);
            LabelSeparator = oStudyFile.Stream.ReadTextBlock();
            NoneOfTheAbove = oStudyFile.Stream.ReadTextBlock();
            NoRulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            RulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            BodyText.Text = oStudyFile.Stream.ReadTextBlock();
            SidePanel = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            ErrorText = oStudyFile.Stream.ReadLine();
        }

        #endregion - Load/Save helper methods -

        #region IStudyVerifiable Members

        /// <summary>
        /// Checks script syntax in the same ten text fields that are translated, adding any
        /// problems to oResults under labels built from strPrefix. OptionDisplay, the widths and
        /// the enum settings are not checked here.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            strPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_UNACCEPTABLE) + " Questions - ";
            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");
            ScriptMethods.VerifyScriptInText(SidePanel, oSymbolTables, oResults, strPrefix + "Side Panel (for displaying optional graphic) - Side Panel Text - ");
            BodyText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Question Body - Body Text - ");
            ScriptMethods.VerifyScriptInText(NoRulesExistLabel, oSymbolTables, oResults, strPrefix + "Question Body - No Rules Exist Label - ");
            ScriptMethods.VerifyScriptInText(RulesExistLabel, oSymbolTables, oResults, strPrefix + "Question Body - Rules Exist Label - ");
            ScriptMethods.VerifyScriptInText(LabelSeparator, oSymbolTables, oResults, strPrefix + "Attribute Level Settings - Label Separator - ");
            ScriptMethods.VerifyScriptInText(NoneOfTheAbove, oSymbolTables, oResults, strPrefix + "Attribute Level Settings - None of the Above Label - ");
        }

        #endregion

        #region Clone
        /// <summary>
        /// Copies all sixteen properties. The CFormattedText members are cloned, so the copy does
        /// not share those objects with this one; strings and enums are assigned directly. The
        /// objects made by the default constructor are replaced, so none of its defaults remain in
        /// the copy.
        /// </summary>
        public override CAcbcUnacceptableTemplate Clone()
        {
            var oClone = new CAcbcUnacceptableTemplate();

            oClone.ErrorText = this.ErrorText;
            oClone.FooterText = this.FooterText.Clone();
            oClone.Header1Text = this.Header1Text.Clone();
            oClone.Header2Text = this.Header2Text.Clone();
            oClone.OptionDisplay = this.OptionDisplay.Clone();
            oClone.LabelSeparator = this.LabelSeparator;
            oClone.NoneOfTheAbove = this.NoneOfTheAbove;
            oClone.NoRulesExistLabel = this.NoRulesExistLabel;
            oClone.RulesExistLabel = this.RulesExistLabel;
            oClone.BodyText = this.BodyText.Clone();
            oClone.SidePanel = this.SidePanel;
            oClone.TaskAlign = this.TaskAlign;
            oClone.QuestionWidth = this.QuestionWidth;
            oClone.TaskWidth = this.TaskWidth;
            oClone.ShowAttributeLabel = this.ShowAttributeLabel;
            oClone.SidePanelPosition = this.SidePanelPosition;

            return oClone;
        }
        #endregion
    }
}
