/*
 * Holds one study's page-formatting, navigation, data-capture and print choices, and turns them
 * into the keyed "HTMLSettings" object that GetQstObject returns. The same fields travel four ways
 * that must stay in step: Save and the versioned readers behind Load use a line-by-line study
 * stream, GetObjectData and the serialization constructor use named keys, Clone copies them, and
 * the language-file pair exports and imports the translatable text under matching ids. Printing is
 * a two-step exchange: GetTreeViewNodes builds a node tree, and SetTreeViewNodes later consumes it
 * in the same order to set the Checked flags that PrintToFile reads. Nested objects such as the
 * formatted texts, progress bar, simple browser and error-message manager each do their own part
 * in every one of these steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Runtime.Serialization;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The class can be stored by field name as well as by the line format. Load, Save,
    /// GetObjectData and Clone are overrides, so each persisted property has to be handled in all
    /// of them and in the serialization constructor.
    /// </summary>
    [Serializable]
    public class CFormatSettings : StorableModel<CFormatSettings>, IPrintStudy, ITranslatable
    {
        /// <summary>
        /// The version number written first by Save. Load accepts this value and versions 1 through
        /// 6. Raise it whenever the order of Save changes.
        /// </summary>
        const int CurrentVersion = 7;

        /// <summary>
        /// Logged when a pre-7 file had the old JavaScript flag turned off, since that value is no
        /// longer loaded.
        /// </summary>
        const string ConversionOldJavaScript = "'Use JavaScript 1.2' was unchecked in this study and is no longer available. " +
            "See new setting 'Require respondents to have JavaScript-enabled browsers'.";
        /// <summary>
        /// Logged on every pre-7 conversion because RequireJavaScript is left on.
        /// </summary>
        const string ConversionNewJavaScript = "BRASATEC Web now includes a setting that permits you to require that respondents have JavaScript-enabled browsers. " +
            "This study now requires JavaScript and the setting has been checked for you. To change this setting, go to " +
            "Compose | Survey Settings... | Advanced | Additional Settings | " +
            "'Require respondents to have JavaScript-enabled browsers'.";

        #region Properties
        /// <summary>
        /// Not loaded from version 1 to 4 files, so a conversion leaves the value the instance held
        /// before Load. GetQstObject sends both colours together as one alt_colors item.
        /// </summary>
        public string AltColor1 { get; set; }
        /// <summary>
        /// Paired with AltColor1; the two are never sent as separate items.
        /// </summary>
        public string AltColor2 { get; set; }
        /// <summary>
        /// Used as both a folder name and a .css file name under the study's graphics path in
        /// StudyVerify. When empty, no style item is sent and no file is checked.
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// Graphic for an unchecked checkbox, sent as checkbox_unselected_graphic only while
        /// UseGraphicalSelect is true and the value is not empty.
        /// </summary>
        public string GraphicalCheckbox { get; set; }
        public string GraphicalCheckboxChecked { get; set; }
        /// <summary>
        /// In the study file the radio-button graphics come before the checkbox graphics, unlike
        /// the order of these properties.
        /// </summary>
        public string GraphicalRadioButton { get; set; }
        public string GraphicalRadioButtonSelected { get; set; }
        /// <summary>
        /// Sent as a string without parsing, so values with units pass through unchanged.
        /// </summary>
        public string GraphicalSelectHeight { get; set; }
        public string GraphicalSelectWidth { get; set; }
        public bool IsUserStyle { get; set; }
        /// <summary>
        /// Stored as its integer value in both the study file and serialization, so changing the
        /// enum's numbers changes how saved studies load.
        /// </summary>
        public ESubmitStyle.Enum NavButtonStyle { get; set; }
        /// <summary>
        /// Kept as text, but turned into a number with int.Parse when GetQstObject builds a study
        /// with graphic buttons. An empty value sends no height item.
        /// </summary>
        public string NavGraphicHeight { get; set; }
        /// <summary>
        /// Same rule as NavGraphicHeight. In the study file the width is written before the height.
        /// </summary>
        public string NavGraphicWidth { get; set; }
        /// <summary>
        /// Sent as page_bgcolor only when not empty; no colour format is checked here.
        /// </summary>
        public string PageBackgroundColor { get; set; }
        /// <summary>
        /// Sent as quest_bgcolor under the same empty rule as the other colours.
        /// </summary>
        public string QuestBackgroundColor { get; set; }
        /// <summary>
        /// Sent as screen_bgcolor when not empty. The version 1 to 4 readers do not assign it.
        /// </summary>
        public string ScreenBackgroundColor { get; set; }
        /// <summary>
        /// When true, GetQstObject adds no_back with value 1. Every reader loads it, including the
        /// one for version 1.
        /// </summary>
        public bool DisableBrowserBackButton { get; set; }
        /// <summary>
        /// These three editor flags are kept only by serialization and Clone. Save writes none of
        /// them and no reader assigns them, so after Load they keep the values they held before.
        /// </summary>
        public bool DisableTextEditorHighlighting { get; set; }
        public bool DisableTextEditorPrompting { get; set; }
        public bool DisableTextEditorPromptingKeepBRASATEC { get; set; }
        /// <summary>
        /// Compared after Trim in GetQstObject, so a value of only spaces sends no font item.
        /// PrintToFile writes it even when it is empty.
        /// </summary>
        public string FontFace { get; set; }
        /// <summary>
        /// The readers call Load on this existing instance instead of creating one, so it must
        /// already be set before Load runs. The constructor sets it.
        /// </summary>
        public CFormattedText FontFormat { get; set; }
        /// <summary>
        /// DEFAULT sends nothing. Any other value is sent as page_align, in lowercase.
        /// </summary>
        public EAlign.Enum PageAlign { get; set; }
        /// <summary>
        /// Passed through as a string, like the other page size fields.
        /// </summary>
        public string PageBorder { get; set; }
        /// <summary>
        /// Sent as page_width when not empty.
        /// </summary>
        public string PageWidth { get; set; }
        /// <summary>
        /// Same DEFAULT rule as PageAlign, sent as quest_align.
        /// </summary>
        public EAlign.Enum QuestAlign { get; set; }
        /// <summary>
        /// GetQstObject always sends the four question texts through GetQstObjectPostFormat,
        /// whether they are empty or not. Files older than version 5 do not contain them.
        /// </summary>
        public CFormattedText QuestHeader1 { get; set; }
        public CFormattedText QuestHeader2 { get; set; }
        /// <summary>
        /// Saved after QuestQuestion in the study file, though it is declared before it here.
        /// </summary>
        public CFormattedText QuestFooter { get; set; }
        /// <summary>
        /// Sent as quest_question, between quest_header2 and quest_footer.
        /// </summary>
        public CFormattedText QuestQuestion { get; set; }
        /// <summary>
        /// Sent as indent_width when not empty.
        /// </summary>
        public string QuestIndentWidth { get; set; }
        /// <summary>
        /// Sent as quest_width when not empty.
        /// </summary>
        public string QuestWidth { get; set; }
        /// <summary>
        /// Sent as quest_spacing when not empty.
        /// </summary>
        public string SpaceBetweenQuestions { get; set; }
        /// <summary>
        /// Used only when NavButtonStyle is not TEXT and UsePreviousButtonGraphic is true. It is
        /// sent through ScriptMethods.ESTEP.
        /// </summary>
        public string PreviousButtonGraphic { get; set; }
        /// <summary>
        /// Used only for text buttons with UsePreviousButtonText set. It is also the only
        /// previous-button value exported for translation.
        /// </summary>
        public string PreviousButtonText { get; set; }
        /// <summary>
        /// Cleared by ConvertSubmitButtonGraphicToVersion5 when a version 2 to 4 file is read.
        /// Version 1 files leave it untouched.
        /// </summary>
        public string SubmitButtonGraphic { get; set; }
        /// <summary>
        /// Exported for translation only while NavButtonStyle is TEXT. Version 1 files force TEXT
        /// and supply only this button value.
        /// </summary>
        public string SubmitButtonText { get; set; }
        /// <summary>
        /// DEFAULT sends nothing. Any other value is sent as submit_align, in lowercase.
        /// </summary>
        public EAlign.Enum SubmitAlign { get; set; }
        /// <summary>
        /// Its Text is printed, translated and sent as header through GetQstObjectTextFormat.
        /// </summary>
        public CFormattedText PageHeader { get; set; }
        /// <summary>
        /// GetQstObject changes its Text briefly when the study is unlicensed and puts it back
        /// before returning.
        /// </summary>
        public CFormattedText PageFooter { get; set; }
        /// <summary>
        /// Stored as a text block so it can span several lines. GetQstObject uses Trim to decide
        /// whether it is sent.
        /// </summary>
        public string HtmlHead { get; set; }
        /// <summary>
        /// Sent as decimal with value 1 when true.
        /// </summary>
        public bool AllowCommaAsDecimal { get; set; }
        /// <summary>
        /// Sent as logo with value 1 when true. It starts true in a new instance.
        /// </summary>
        public bool ShowBRASATECLogo { get; set; }
        /// <summary>
        /// Read only from version 7 files. Every older reader leaves it unchanged and logs a note
        /// instead.
        /// </summary>
        public bool RequireJavaScript { get; set; }
        /// <summary>
        /// Versions 2 to 5 store the opposite value, so those readers negate it. Versions 6 and 7
        /// store it as it is.
        /// </summary>
        public bool UseCustomHtmlDocType { get; set; }
        /// <summary>
        /// First present in version 6 files. It is sent as custom_doc_type only while
        /// UseCustomHtmlDocType is true.
        /// </summary>
        public string CustomDocType { get; set; }
        /// <summary>
        /// Also first present in version 6. The default constructor does not set it, so it starts
        /// false.
        /// </summary>
        public bool RemoveMetaTags { get; set; }
        /// <summary>
        /// Stored as a text block from version 2 on. Version 1 has a single line here, which is
        /// skipped.
        /// </summary>
        public string BrowserTitle { get; set; }
        /// <summary>
        /// Turns on graphical_select and gates the four graphic paths and two sizes in
        /// GetQstObject.
        /// </summary>
        public bool UseGraphicalSelect { get; set; }
        /// <summary>
        /// Only looked at when the button style is not TEXT.
        /// </summary>
        public bool UsePreviousButtonGraphic { get; set; }
        /// <summary>
        /// Only looked at when the button style is TEXT. It also gates the export and import of
        /// PreviousButtonText.
        /// </summary>
        public bool UsePreviousButtonText { get; set; }
        /// <summary>
        /// Gates highlight_select and highlight_color.
        /// </summary>
        public bool UseSelectionHighlight { get; set; }
        /// <summary>
        /// Every reader loads it, and GetQstObject always sends it as progress_bar.
        /// </summary>
        public CProgressBar ProgressBar { get; set; }
        /// <summary>
        /// Sent as highlight_color only when UseSelectionHighlight is true and the value is not
        /// empty.
        /// </summary>
        public string SelectionHighlightColor { get; set; }
        /// <summary>
        /// UseSimpleBrowser gates its item in GetQstObject and its translation. PrintToFile checks
        /// only its print setting and which of its parts are not empty.
        /// </summary>
        public CSimpleBrowser SimpleBrowser { get; set; }
        /// <summary>
        /// Does its part after this class's own work in printing, tree building, translation and
        /// verification. Its data sits between SimpleBrowser and the print settings in the study
        /// file.
        /// </summary>
        public CErrMsgManager ErrMsgManager { get; set; }
        /// <summary>
        /// Data-capture flag: a true value sends an item with value 1. Files older than version 4
        /// hold none of the three flags.
        /// </summary>
        public bool SaveUserAgent { get; set; }
        /// <summary>
        /// Sent as ip_address. It is read from version 4 files and later.
        /// </summary>
        public bool SaveIpAddress { get; set; }
        /// <summary>
        /// Read only from version 5 files and later. When true it sends time_per_page, which is the
        /// first item GetQstObject adds.
        /// </summary>
        public bool SaveTimePerPage { get; set; }
        #endregion

        #region Print Settings
        /// <summary>
        /// Its Checked value gates the whole printout, and its node is the top "Study Settings"
        /// node.
        /// </summary>
        public CPrintSettings GlobalInfoPS { get; set; }
        /// <summary>
        /// Gates the button and font section. The five section settings follow the order of the
        /// tree children.
        /// </summary>
        public CPrintSettings NextButtonAndFontPS { get; set; }
        /// <summary>
        /// Gates the page header section.
        /// </summary>
        public CPrintSettings PageHeaderPS { get; set; }
        /// <summary>
        /// Gates the page footer section.
        /// </summary>
        public CPrintSettings PageFooterPS { get; set; }
        /// <summary>
        /// Gates the head-tag section.
        /// </summary>
        public CPrintSettings GlobalHeadTagPS { get; set; }
        /// <summary>
        /// Gates the simple-browser section. Version 1 files hold none of these six settings.
        /// </summary>
        public CPrintSettings SimpleBrowserPS { get; set; }
        #endregion

        /// <summary>
        /// Defaults for a new study. Text fields start as "" rather than null, because GetQstObject
        /// and PrintToFile compare and Trim them without null checks. Previous buttons, graphical
        /// select, highlight, logo, JavaScript and all data capture start switched on.
        /// </summary>
        public CFormatSettings()
        {
            // With an empty style, StudyVerify checks no CSS file and GetQstObject sends no style
            // item.
            Style = "";
            IsUserStyle = false;
            ScreenBackgroundColor = "";
            FontFace = "";
            // The owned objects are created here because every reader calls Load on them instead
            // of creating new ones.
            FontFormat = new CFormattedText();
            // The DEFAULT alignments send nothing in GetQstObject.
            PageAlign = EAlign.Enum.DEFAULT;
            QuestAlign = EAlign.Enum.DEFAULT;
            PageWidth = "";
            PageBorder = "";
            QuestWidth = "";
            QuestIndentWidth = "";
            SpaceBetweenQuestions = "";
            PageBackgroundColor = "";
            QuestBackgroundColor = "";
            AltColor1 = "";
            AltColor2 = "";
            // Four separate instances are created. Sharing one would make an edit to one question
            // text show in all four.
            QuestHeader1 = new CFormattedText();
            QuestHeader2 = new CFormattedText();
            QuestFooter = new CFormattedText();
            QuestQuestion = new CFormattedText();
            // Graphic is the default button style. Every check elsewhere treats any value other
            // than TEXT as graphic.
            NavButtonStyle = ESubmitStyle.Enum.GRAPHIC;
            NavGraphicHeight = "";
            NavGraphicWidth = "";
            // Both previous-button switches start on, so a new study shows a previous button in
            // either style.
            UsePreviousButtonText = true;
            UsePreviousButtonGraphic = true;
            PreviousButtonText = "";
            PreviousButtonGraphic = "";
            SubmitAlign = EAlign.Enum.DEFAULT;
            SubmitButtonText = "";
            SubmitButtonGraphic = "";
            // Graphical select and highlight start on, so GetQstObject sends graphical_select and
            // highlight_select for a new study.
            UseGraphicalSelect = true;
            GraphicalCheckbox = "";
            GraphicalCheckboxChecked = "";
            GraphicalRadioButton = "";
            GraphicalRadioButtonSelected = "";
            GraphicalSelectHeight = "";
            GraphicalSelectWidth = "";
            UseSelectionHighlight = true;
            SelectionHighlightColor = "";
            PageHeader = new CFormattedText();
            PageFooter = new CFormattedText();
            HtmlHead = "";
            // Comma-as-decimal starts off, so no decimal item is sent.
            AllowCommaAsDecimal = false;
            // The logo flag starts on.
            ShowBRASATECLogo = true;
            // Older files never load this flag, so a new instance that loads one of them still
            // sends require_jscript.
            RequireJavaScript = true;
            UseCustomHtmlDocType = false;
            BrowserTitle = "";
            CustomDocType = "";
            // ProgressBar, SimpleBrowser and ErrMsgManager start as new objects, so GetTestClone
            // returns these default objects too.
            ProgressBar = new CProgressBar();
            DisableBrowserBackButton = false;
            SimpleBrowser = new CSimpleBrowser();
            ErrMsgManager = new CErrMsgManager();
            // The print settings start new. A version 1 file leaves them in this state.
            GlobalInfoPS = new CPrintSettings();
            NextButtonAndFontPS = new CPrintSettings();
            PageHeaderPS = new CPrintSettings();
            PageFooterPS = new CPrintSettings();
            GlobalHeadTagPS = new CPrintSettings();
            SimpleBrowserPS = new CPrintSettings();
            // The data-capture flags start on. Loading a version 3 file into a new instance leaves
            // all three true, because that reader never sets them.
            SaveUserAgent = true;
            SaveIpAddress = true;
            SaveTimePerPage = true;
            // These editor flags start off. They change only through serialization, Clone or
            // direct assignment.
            DisableTextEditorHighlighting = false;
            DisableTextEditorPrompting = false;
            DisableTextEditorPromptingKeepBRASATEC = false;
        }

        /// <summary>
        /// Serialization constructor. Every key read here must be written by GetObjectData, or
        /// deserializing throws.
        /// </summary>
        public CFormatSettings(SerializationInfo info, StreamingContext context)
        {
            // Values are fetched by key, so the order here can differ from GetObjectData; only the
            // key names must match.
            Style = info.GetString("Style");
            IsUserStyle = info.GetBoolean("IsUserStyle");
            ScreenBackgroundColor = info.GetString("ScreenBackgroundColor");
            FontFace = info.GetString("FontFace");
            // Nested objects come back as whole values of the stated type, so their own
            // serialization must round-trip.
            FontFormat = (CFormattedText)info.GetValue("FontFormat", typeof(CFormattedText));
            PageWidth = info.GetString("PageWidth");
            PageBorder = info.GetString("PageBorder");
            // Enums are stored as Int32. The cast accepts any integer, including one that no
            // member names.
            PageAlign = (EAlign.Enum)info.GetInt32("PageAlign");
            SpaceBetweenQuestions = info.GetString("SpaceBetweenQuestions");
            QuestWidth = info.GetString("QuestWidth");
            QuestIndentWidth = info.GetString("QuestIndentWidth");
            QuestAlign = (EAlign.Enum)info.GetInt32("QuestAlign");
            PageBackgroundColor = info.GetString("PageBackgroundColor");
            QuestBackgroundColor = info.GetString("QuestBackgroundColor");
            AltColor1 = info.GetString("AltColor1");
            AltColor2 = info.GetString("AltColor2");
            QuestHeader1 = (CFormattedText)info.GetValue("QuestHeader1", typeof(CFormattedText));
            QuestHeader2 = (CFormattedText)info.GetValue("QuestHeader2", typeof(CFormattedText));
            QuestFooter = (CFormattedText)info.GetValue("QuestFooter", typeof(CFormattedText));
            QuestQuestion = (CFormattedText)info.GetValue("QuestQuestion", typeof(CFormattedText));
            // NavButtonStyle comes back the same way, as a cast Int32.
            NavButtonStyle = (ESubmitStyle.Enum)info.GetInt32("NavButtonStyle");
            SubmitButtonText = info.GetString("SubmitButtonText");
            UsePreviousButtonText = info.GetBoolean("UsePreviousButtonText");
            PreviousButtonText = info.GetString("PreviousButtonText");
            SubmitButtonGraphic = info.GetString("SubmitButtonGraphic");
            UsePreviousButtonGraphic = info.GetBoolean("UsePreviousButtonGraphic");
            PreviousButtonGraphic = info.GetString("PreviousButtonGraphic");
            NavGraphicHeight = info.GetString("NavGraphicHeight");
            NavGraphicWidth = info.GetString("NavGraphicWidth");
            SubmitAlign = (EAlign.Enum)info.GetInt32("SubmitAlign");
            UseGraphicalSelect = info.GetBoolean("UseGraphicalSelect");
            GraphicalCheckbox = info.GetString("GraphicalCheckbox");
            GraphicalCheckboxChecked = info.GetString("GraphicalCheckboxChecked");
            GraphicalRadioButton = info.GetString("GraphicalRadioButton");
            GraphicalRadioButtonSelected = info.GetString("GraphicalRadioButtonSelected");
            GraphicalSelectHeight = info.GetString("GraphicalSelectHeight");
            GraphicalSelectWidth = info.GetString("GraphicalSelectWidth");
            UseSelectionHighlight = info.GetBoolean("UseSelectionHighlight");
            SelectionHighlightColor = info.GetString("SelectionHighlightColor");
            PageHeader = (CFormattedText)info.GetValue("PageHeader", typeof(CFormattedText));
            PageFooter = (CFormattedText)info.GetValue("PageFooter", typeof(CFormattedText));
            HtmlHead = info.GetString("HtmlHead");
            AllowCommaAsDecimal = info.GetBoolean("AllowCommaAsDecimal");
            ShowBRASATECLogo = info.GetBoolean("ShowBRASATECLogo");
            RequireJavaScript = info.GetBoolean("RequireJavaScript");
            UseCustomHtmlDocType = info.GetBoolean("UseCustomHtmlDocType");
            // RemoveMetaTags and CustomDocType are required keys here, though older study files
            // may lack them.
            RemoveMetaTags = info.GetBoolean("RemoveMetaTags");
            CustomDocType = info.GetString("CustomDocType");
            BrowserTitle = info.GetString("BrowserTitle");
            ProgressBar = (CProgressBar)info.GetValue("ProgressBar", typeof(CProgressBar));
            DisableBrowserBackButton = info.GetBoolean("DisableBrowserBackButton");
            SimpleBrowser = (CSimpleBrowser)info.GetValue("SimpleBrowser", typeof(CSimpleBrowser));
            ErrMsgManager = (CErrMsgManager)info.GetValue("ErrMsgManager", typeof(CErrMsgManager));
            SaveUserAgent = info.GetBoolean("SaveUserAgent");
            SaveIpAddress = info.GetBoolean("SaveIpAddress");
            SaveTimePerPage = info.GetBoolean("SaveTimePerPage");
            // The print settings are restored as objects, so their Checked states survive
            // serialization.
            GlobalInfoPS = (CPrintSettings)info.GetValue("GlobalInfoPS", typeof(CPrintSettings));
            NextButtonAndFontPS = (CPrintSettings)info.GetValue("NextButtonAndFontPS", typeof(CPrintSettings));
            PageHeaderPS = (CPrintSettings)info.GetValue("PageHeaderPS", typeof(CPrintSettings));
            PageFooterPS = (CPrintSettings)info.GetValue("PageFooterPS", typeof(CPrintSettings));
            GlobalHeadTagPS = (CPrintSettings)info.GetValue("GlobalHeadTagPS", typeof(CPrintSettings));
            SimpleBrowserPS = (CPrintSettings)info.GetValue("SimpleBrowserPS", typeof(CPrintSettings));
            // These three keys exist only in serialization, not in the study file.
            DisableTextEditorHighlighting = info.GetBoolean("DisableTextEditorHighlighting");
            DisableTextEditorPrompting = info.GetBoolean("DisableTextEditorPrompting");
            DisableTextEditorPromptingKeepBRASATEC = info.GetBoolean("DisableTextEditorPromptingKeepBRASATEC");
        }

        /// <summary>
        /// Builds the print-selection tree for text printing only; other methods add no nodes. One
        /// "Study Settings" node is added with five children in a fixed order, followed by the
        /// error-message manager's nodes. SetTreeViewNodes depends on this order.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // For any other print method the list is left untouched. SetTreeViewNodes then
            // consumes nothing for that method either, so the two stay balanced.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // The node comes from the print setting, and its Name is set here afterwards, so
                // this method decides the label shown.
                CCheckTreeViewNode oGlobalInfoNode = GlobalInfoPS.GetCheckTreeViewNode();
                oGlobalInfoNode.Name = "Study Settings";
                // Only the top node goes into the caller's list. The sections become its children,
                // so SetTreeViewNodes reads them from that node.
                colTreeViewNodes.Add(oGlobalInfoNode);

                // One local is reused for each child in turn. Each node is added before the
                // variable is reassigned.
                CCheckTreeViewNode oNextButtonNode = NextButtonAndFontPS.GetCheckTreeViewNode();
                oNextButtonNode.Name = "Next Button and Font";
                // First child. It must stay first because SetTreeViewNodes hands child 0 to
                // NextButtonAndFontPS.
                oGlobalInfoNode.Children.Add(oNextButtonNode);

                oNextButtonNode = PageHeaderPS.GetCheckTreeViewNode();
                oNextButtonNode.Name = "Page Header";
                // Second child, read back by PageHeaderPS.
                oGlobalInfoNode.Children.Add(oNextButtonNode);

                oNextButtonNode = PageFooterPS.GetCheckTreeViewNode();
                oNextButtonNode.Name = "Page Footer";
                // Third child, read back by PageFooterPS.
                oGlobalInfoNode.Children.Add(oNextButtonNode);

                oNextButtonNode = GlobalHeadTagPS.GetCheckTreeViewNode();
                // The angle brackets are plain text in the label.
                oNextButtonNode.Name = "HTML <head> Tag";
                // Fourth child, read back by GlobalHeadTagPS.
                oGlobalInfoNode.Children.Add(oNextButtonNode);

                oNextButtonNode = SimpleBrowserPS.GetCheckTreeViewNode();
                oNextButtonNode.Name = "Simple Browser Transitional Text";
                // Fifth child. Any nodes the error-message manager adds come after it in the same
                // child list.
                oGlobalInfoNode.Children.Add(oNextButtonNode);

                ((IPrintStudy)ErrMsgManager).GetTreeViewNodes(oGlobalInfoNode.Children, enumMethod);
            }
        }

        /// <summary>
        /// Writes the settings chosen for printing. When bForce is true, every section is printed
        /// whatever its check state. When the top node is unchecked and bForce is false, nothing is
        /// written, not even the error messages.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Checked holds whatever was last set on the print settings, for example by
            // SetTreeViewNodes from the user's tree.
            if (GlobalInfoPS.Checked == false && !bForce)
            {
                return;
            }

            // One top heading is written, then one Header2 per printed section. Any error-message
            // output follows under the same top heading.
            oFile.Header1("Study Settings");

            // Each section has its own test, so any mix of sections can be printed.
            if (NextButtonAndFontPS.Checked || bForce)
            {
                oFile.Header2("Next Button and Font");

                // Only the button style in use is printed: text values for TEXT, and graphics for
                // any other style.
                if (NavButtonStyle == ESubmitStyle.Enum.TEXT)
                {
                    // The submit text is printed even when empty. Only the previous-button value
                    // depends on a flag.
                    oFile.Label2("Submit Button Text");
                    oFile.WriteLine(SubmitButtonText);

                    // With UsePreviousButtonText false, the previous text is left out even if it
                    // is set.
                    if (UsePreviousButtonText == true)
                    {
                        oFile.Label2("Previous Button Text");
                        oFile.WriteLine(PreviousButtonText);
                    }
                }
                else
                {
                    // Reached for any style other than TEXT.
                    oFile.Label2("Submit Button Graphic");
                    oFile.WriteLine(SubmitButtonGraphic);

                    // With UsePreviousButtonGraphic false, the previous graphic is left out even
                    // if it is set.
                    if (UsePreviousButtonGraphic == true)
                    {
                        oFile.Label2("Previous Button Graphic");
                        oFile.WriteLine(PreviousButtonGraphic);
                    }
                }

                // The font is printed for either button style, without the Trim check that
                // GetQstObject uses.
                oFile.Label2("Font");
                oFile.WriteLine(FontFace);
            }

            // The page header and footer print their raw Text. Empty text gives an empty line
            // under the heading.
            if (PageHeaderPS.Checked || bForce)
            {
                oFile.Header2("Page Header");
                oFile.WriteLine(PageHeader.Text);
            }

            if (PageFooterPS.Checked || bForce)
            {
                oFile.Header2("Page Footer");
                oFile.WriteLine(PageFooter.Text);
            }

            // HtmlHead is printed with a single WriteLine, even if it spans several lines.
            if (GlobalHeadTagPS.Checked || bForce)
            {
                oFile.Header2("HTML <head> Tag");
                oFile.WriteLine(HtmlHead);
            }

            // The section heading is printed even when all four simple-browser parts are empty.
            if (SimpleBrowserPS.Checked || bForce)
            {
                oFile.Header2("Simple Browser Transitional Text");

                // Empty simple-browser parts are left out of the printout.
                if (SimpleBrowser.Header1.Text != "")
                {
                    // The simple-browser parts use Label1, not the Label2 used for the button
                    // values.
                    oFile.Label1("Header 1");
                    oFile.WriteLine(SimpleBrowser.Header1.Text);
                }

                // Each part is tested on its own. For example, a browser with only a body prints
                // only the Body label and its text.
                if (SimpleBrowser.Header2.Text != "")
                {
                    oFile.Label1("Header 2");
                    oFile.WriteLine(SimpleBrowser.Header2.Text);
                }

                if (SimpleBrowser.Body.Text != "")
                {
                    oFile.Label1("Body");
                    oFile.WriteLine(SimpleBrowser.Body.Text);
                }

                // Footer is the last part checked.
                if (SimpleBrowser.Footer.Text != "")
                {
                    oFile.Label1("Footer");
                    oFile.WriteLine(SimpleBrowser.Footer.Text);
                }
            }

            ((IPrintStudy)ErrMsgManager).PrintToFile(oFile, dictSettings, bForce);
        }

        /// <summary>
        /// Reads the user's choices back from the node list built by GetTreeViewNodes. It takes
        /// nodes from the front and removes each one, so the order must match GetTreeViewNodes
        /// exactly. This method and ErrMsgManager consume their share from the shared list. Returns
        /// true if any node here or in ErrMsgManager is checked.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Starts false, and any true result from a section keeps it true. For example, if only
            // the page footer's call returns true, the method returns true.
            bool bSomeThingIsChecked = false;

            // Must match the condition in GetTreeViewNodes, or a node that was never added would
            // be read.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // The settings node is taken from index 0 and removed, so the next section finds
                // its own node at the front.
                CCheckTreeViewNode oGlobalInfoNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                // The list is changed in place, so the caller's list is one shorter afterwards.
                colTreeViewNodes.RemoveAt(0);
                // The |= operator on bool does not short-circuit. Every SetCheckTreeViewNode call
                // therefore still runs after one returns true, and each setting stores its own
                // state.
                bSomeThingIsChecked |= GlobalInfoPS.SetCheckTreeViewNode(oGlobalInfoNode);

                // The child nodes are consumed in the order they were added: next button, header,
                // footer, head tag, simple browser.
                CCheckTreeViewNode oNextButtonNode = (CCheckTreeViewNode)
                    oGlobalInfoNode.Children[0];
                // Removing each child after reading it leaves only the error-message manager's
                // children by the time it is called.
                oGlobalInfoNode.Children.RemoveAt(0);
                // NextButtonAndFontPS takes the first child, matching the first Children.Add in
                // GetTreeViewNodes.
                bSomeThingIsChecked |= NextButtonAndFontPS.SetCheckTreeViewNode(oNextButtonNode);

                oNextButtonNode = (CCheckTreeViewNode)
                    oGlobalInfoNode.Children[0];
                oGlobalInfoNode.Children.RemoveAt(0);
                // Second child, the page header.
                bSomeThingIsChecked |= PageHeaderPS.SetCheckTreeViewNode(oNextButtonNode);

                oNextButtonNode = (CCheckTreeViewNode)
                    oGlobalInfoNode.Children[0];
                oGlobalInfoNode.Children.RemoveAt(0);
                // Third child, the page footer.
                bSomeThingIsChecked |= PageFooterPS.SetCheckTreeViewNode(oNextButtonNode);

                oNextButtonNode = (CCheckTreeViewNode)
                    oGlobalInfoNode.Children[0];
                oGlobalInfoNode.Children.RemoveAt(0);
                // Fourth child, the head tag.
                bSomeThingIsChecked |= GlobalHeadTagPS.SetCheckTreeViewNode(oNextButtonNode);

                oNextButtonNode = (CCheckTreeViewNode)
                    oGlobalInfoNode.Children[0];
                oGlobalInfoNode.Children.RemoveAt(0);
                // Fifth child, the simple browser. After this removal only the error-message
                // manager's nodes remain.
                bSomeThingIsChecked |= SimpleBrowserPS.SetCheckTreeViewNode(oNextButtonNode);

                // SetTreeViewNodes is reached through the interface here, as GetTreeViewNodes does
                // with its cast.
                IPrintStudy oErrMsgManager = ErrMsgManager;
                // The remaining children belong to the error-message manager, which reads them in
                // its own order.
                bSomeThingIsChecked |= oErrMsgManager.SetTreeViewNodes(oGlobalInfoNode.Children, enumMethod);
            }

            // Also false for any method other than TEXT, since no node was read.
            return bSomeThingIsChecked;
        }

        /// <summary>
        /// Returns a QstObject
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables,bool bIsLicensed)
        {
            // Starts empty and receives the footer text only when the study is unlicensed.
            string strFooter = "";
            // Each setting becomes a named item, added in the order of the code below.
            CQstObject oFormatSettingsQstObject = new CQstObject();
            // The type name marks this object as the settings block.
            oFormatSettingsQstObject.QstType = "HTMLSettings";
            // The factory makes the long, string and alt-colour items. The nested formatted texts,
            // progress bar and simple browser build their own items.
            CQstItemFactory qstItemFactory = new CQstItemFactory();

            // Text values that may hold script are passed through ScriptMethods.ESTEP with the
            // symbol tables. Sizes and colours are sent as they are.
            if (SaveTimePerPage) { oFormatSettingsQstObject.AddItem("time_per_page", qstItemFactory.GetNewLong(1)); }
            // Only the active button style is sent. Any style other than TEXT is treated as
            // graphic.
            if (NavButtonStyle == ESubmitStyle.Enum.TEXT)
            {
                // An empty submit text sends no next_text item at all, rather than an empty one.
                if (SubmitButtonText != "") { oFormatSettingsQstObject.AddItem("next_text", qstItemFactory.GetNewString(ScriptMethods.ESTEP(SubmitButtonText, oSymbolTables))); }
                // previous_button is sent whenever the flag is on, even when PreviousButtonText is
                // empty.
                if (UsePreviousButtonText) 
                {
                    oFormatSettingsQstObject.AddItem("previous_button", qstItemFactory.GetNewLong(1));
                    if (PreviousButtonText != "") { oFormatSettingsQstObject.AddItem("previous_text", qstItemFactory.GetNewString(ScriptMethods.ESTEP(PreviousButtonText, oSymbolTables))); }
                }
            }
            else
            {
                // graphical_submit with value 1 marks the graphic branch. The text branch sends no
                // flag of its own.
                oFormatSettingsQstObject.AddItem("graphical_submit", qstItemFactory.GetNewLong(1));
                // Same empty rule as next_text, under the key next_graphic.
                if (SubmitButtonGraphic != "") { oFormatSettingsQstObject.AddItem("next_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(SubmitButtonGraphic, oSymbolTables))); }
                if (UsePreviousButtonGraphic) 
                {
                    // Same previous_button key as in the text branch. Only one branch runs, so the
                    // key is never added twice.
                    oFormatSettingsQstObject.AddItem("previous_button", qstItemFactory.GetNewLong(1));
                    if (PreviousButtonGraphic != "") { oFormatSettingsQstObject.AddItem("previous_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(PreviousButtonGraphic, oSymbolTables))); }
                }

                // The width and height must be whole numbers. A value int.Parse cannot read, such
                // as "50px", throws here, while empty values are skipped.
                if (NavGraphicWidth != "") { oFormatSettingsQstObject.AddItem("graphical_submit_width", qstItemFactory.GetNewLong(int.Parse(NavGraphicWidth))); }
                // For example, "24" gives graphical_submit_height 24, and an empty value adds
                // nothing.
                if (NavGraphicHeight != "") { oFormatSettingsQstObject.AddItem("graphical_submit_height", qstItemFactory.GetNewLong(int.Parse(NavGraphicHeight))); }
            }

            // With UseGraphicalSelect off, none of the four graphics or two sizes are sent, even
            // if they are filled in.
            if (UseGraphicalSelect)
            {
                oFormatSettingsQstObject.AddItem("graphical_select", qstItemFactory.GetNewLong(1));
                // Each graphic path goes through ScriptMethods.ESTEP with the symbol tables before
                // it is sent.
                if (GraphicalCheckbox != "") { oFormatSettingsQstObject.AddItem("checkbox_unselected_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(GraphicalCheckbox, oSymbolTables))); }
                if (GraphicalCheckboxChecked != "") { oFormatSettingsQstObject.AddItem("checkbox_selected_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(GraphicalCheckboxChecked, oSymbolTables))); }
                if (GraphicalRadioButton != "") { oFormatSettingsQstObject.AddItem("radio_unselected_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(GraphicalRadioButton, oSymbolTables))); }
                if (GraphicalRadioButtonSelected != "") { oFormatSettingsQstObject.AddItem("radio_selected_graphic", qstItemFactory.GetNewString(ScriptMethods.ESTEP(GraphicalRadioButtonSelected, oSymbolTables))); }
                // Unlike the button sizes, these sizes are sent as strings, so units are not
                // checked here.
                if (GraphicalSelectWidth != "") { oFormatSettingsQstObject.AddItem("graphical_select_width", qstItemFactory.GetNewString(GraphicalSelectWidth)); }
                // Height and width are each optional; either can be sent without the other.
                if (GraphicalSelectHeight != "") { oFormatSettingsQstObject.AddItem("graphical_select_height", qstItemFactory.GetNewString(GraphicalSelectHeight)); }
            }

            // Same pattern as graphical select: a flag item, then an optional value.
            if (UseSelectionHighlight)
            {
                oFormatSettingsQstObject.AddItem("highlight_select", qstItemFactory.GetNewLong(1));
                // A highlight colour is never sent unless UseSelectionHighlight is on.
                if (SelectionHighlightColor != "")
                { oFormatSettingsQstObject.AddItem("highlight_color", qstItemFactory.GetNewString(SelectionHighlightColor)); }
            }

            // Alternating colours are always sent, even when both are empty.
            oFormatSettingsQstObject.AddItem("alt_colors", qstItemFactory.GetNewAltColors(AltColor1, AltColor2));
            // The style, colours and sizes below are sent as stored, not through
            // ScriptMethods.ESTEP.
            if (Style != "") { oFormatSettingsQstObject.AddItem("style", qstItemFactory.GetNewString(Style)); }
            // EAlign.EnumToString gives the name, and ToLower makes the value sent all lowercase.
            if (SubmitAlign != EAlign.Enum.DEFAULT) { oFormatSettingsQstObject.AddItem("submit_align", qstItemFactory.GetNewString(EAlign.EnumToString(SubmitAlign).ToLower())); }
            if (PageBackgroundColor != "") { oFormatSettingsQstObject.AddItem("page_bgcolor", qstItemFactory.GetNewString(PageBackgroundColor)); }
            if (PageWidth != "") { oFormatSettingsQstObject.AddItem("page_width", qstItemFactory.GetNewString(PageWidth)); }
            if (PageBorder != "") { oFormatSettingsQstObject.AddItem("page_border", qstItemFactory.GetNewString(PageBorder)); }
            if (PageAlign != EAlign.Enum.DEFAULT) { oFormatSettingsQstObject.AddItem("page_align", qstItemFactory.GetNewString(EAlign.EnumToString(PageAlign).ToLower())); }
            if (ScreenBackgroundColor != "") { oFormatSettingsQstObject.AddItem("screen_bgcolor", qstItemFactory.GetNewString(ScreenBackgroundColor)); }
            // Each flag from here to remove_meta_tags adds one item when on, and an off flag adds
            // nothing.
            if (DisableBrowserBackButton == true) { oFormatSettingsQstObject.AddItem("no_back", qstItemFactory.GetNewLong(1)); }
            if (AllowCommaAsDecimal) { oFormatSettingsQstObject.AddItem("decimal", qstItemFactory.GetNewLong(1)); }
            // Older readers never load this flag, so a study converted into a new instance sends
            // this item.
            if (RequireJavaScript) { oFormatSettingsQstObject.AddItem("require_jscript", qstItemFactory.GetNewLong(1)); }
            if (SaveUserAgent) { oFormatSettingsQstObject.AddItem("user_agent", qstItemFactory.GetNewLong(1)); }
            if (SaveIpAddress) { oFormatSettingsQstObject.AddItem("ip_address", qstItemFactory.GetNewLong(1)); }
            // Sent whenever the flag is on, even if CustomDocType is empty. It is not passed
            // through ScriptMethods.ESTEP.
            if (UseCustomHtmlDocType) { oFormatSettingsQstObject.AddItem("custom_doc_type", qstItemFactory.GetNewString(CustomDocType)); }
            if (RemoveMetaTags) { oFormatSettingsQstObject.AddItem("remove_meta_tags", qstItemFactory.GetNewLong(1)); }
            // Question header, question and footer formatting are always sent, with no empty
            // check.
            oFormatSettingsQstObject.AddItem("quest_header1", QuestHeader1.GetQstObjectPostFormat(oSymbolTables));
            // GetQstObjectPostFormat builds each item from the formatted text and the symbol
            // tables. The page header and footer below use GetQstObjectTextFormat instead.
            oFormatSettingsQstObject.AddItem("quest_header2", QuestHeader2.GetQstObjectPostFormat(oSymbolTables));

            oFormatSettingsQstObject.AddItem("quest_question", QuestQuestion.GetQstObjectPostFormat(oSymbolTables));
            // quest_footer comes after quest_question here, the same order in which the texts are
            // saved.
            oFormatSettingsQstObject.AddItem("quest_footer", QuestFooter.GetQstObjectPostFormat(oSymbolTables));
            // The question sizes, alignment and colour follow the same empty or DEFAULT rules as
            // the page values.
            if (QuestIndentWidth != "") { oFormatSettingsQstObject.AddItem("indent_width", qstItemFactory.GetNewString(QuestIndentWidth)); }
            if (QuestWidth != "") { oFormatSettingsQstObject.AddItem("quest_width", qstItemFactory.GetNewString(QuestWidth)); }
            if (QuestAlign != EAlign.Enum.DEFAULT) { oFormatSettingsQstObject.AddItem("quest_align", qstItemFactory.GetNewString(EAlign.EnumToString(QuestAlign).ToLower())); }
            if (QuestBackgroundColor != "") { oFormatSettingsQstObject.AddItem("quest_bgcolor", qstItemFactory.GetNewString(QuestBackgroundColor)); }
            // Whitespace-only font and head text count as empty because of Trim. The other text
            // fields compare against "" directly.
            if (FontFace.Trim() != "") { oFormatSettingsQstObject.AddItem("font", qstItemFactory.GetNewString(ScriptMethods.ESTEP(FontFace, oSymbolTables))); }
            // text_formatting is always sent, even when FontFace is empty and no font item is
            // sent.
            oFormatSettingsQstObject.AddItem("text_formatting", FontFormat.GetQstObjectPostFormat(oSymbolTables));
			// The admin CSS path comes from the study's server settings, not from this object.
			if (CGlobalVariables.Singleton.Study.ServerSettings.AdminCssFilePath != "") { oFormatSettingsQstObject.AddItem("admin_css", qstItemFactory.GetNewString(ScriptMethods.ESTEP(CGlobalVariables.Singleton.Study.ServerSettings.AdminCssFilePath, oSymbolTables))); }
            // quest_spacing is added here, after the admin CSS item, not with the other question
            // values.
            if (SpaceBetweenQuestions != "") { oFormatSettingsQstObject.AddItem("quest_spacing", qstItemFactory.GetNewString(SpaceBetweenQuestions)); }
            // Trim is used only for the test. The untrimmed HtmlHead is what goes through
            // ScriptMethods.ESTEP.
            if (HtmlHead.Trim() != "") { oFormatSettingsQstObject.AddItem("global_head_tag", qstItemFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables))); }
            // Unlike HtmlHead, a title of only spaces is still sent.
            if (BrowserTitle != "") { oFormatSettingsQstObject.AddItem("title", qstItemFactory.GetNewString(ScriptMethods.ESTEP(BrowserTitle, oSymbolTables))); }
            // Like the other flags, the logo item is added only when on.
            if (ShowBRASATECLogo) { oFormatSettingsQstObject.AddItem("logo", qstItemFactory.GetNewLong(1)); }

            // The header item is always added, even when its text is empty.
            oFormatSettingsQstObject.AddItem("header", PageHeader.GetQstObjectTextFormat(oSymbolTables));

            // Inserting unsupported warning into the page footer
            if (!bIsLicensed)
            {
                // The original text is captured before it changes, so the restore below can put it
                // back.
                strFooter = PageFooter.Text;
                // The footer text is changed only for the length of the next AddItem and then put
                // back, so the study keeps its own footer. The "footer" item must be built between
                // the change and the restore, or the appended notice would be lost or left in the
                // saved study.
                PageFooter.Text = strFooter + "<br><div style=\"background-color:#FFFF9F; text-align:center; font-family: arial; font-size: 12px; color: #000000; padding:5px;\">This questionnaire was created with a demo version of Valletec Software's BRASATEC Web program.  This demo version may not be used for commercial purposes. &nbsp;&nbsp;<a href=\"http://www.survey-vendor.example\" style=\"color:blue;\">www.survey-vendor.example</a></div>";
            }

            // Built from whatever PageFooter.Text holds at this moment, with or without the notice
            // appended.
            oFormatSettingsQstObject.AddItem("footer", PageFooter.GetQstObjectTextFormat(oSymbolTables));

            // This restores the text captured above. It must run after the "footer" item is built
            // and before anything else reads PageFooter.
            if (!bIsLicensed)
            {
                // Uses the same test as above, so the text is restored exactly when it was
                // changed.
                PageFooter.Text = strFooter;
            }


            // Always sent; ProgressBar decides its own content.
            oFormatSettingsQstObject.AddItem("progress_bar", ProgressBar.GetQstObject(oSymbolTables));

            // Simple-browser settings are sent only when the feature is turned on.
            if (SimpleBrowser.UseSimpleBrowser)
            {
                // When the feature is off, no simple_browser item is added at all.
                oFormatSettingsQstObject.AddItem("simple_browser", SimpleBrowser.GetQstObject(oSymbolTables));
            }
            
            // Each call builds a new object, so two calls give two independent results.
            return oFormatSettingsQstObject;
        }

        /// <summary>
        /// Reads the version number first, then hands the rest of the block to the reader for that
        /// layout. Each reader has to use exactly as many lines as its version wrote, or every
        /// section read after this one goes out of step.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the block is the version number. Every other line belongs to the
            // chosen reader.
            int version = oStudyFile.Stream.ReadLineInt32();
            // The reader is chosen before anything else is read, so both the prompt and the
            // version error happen with only the version line consumed.
            Action<CStudyFile> reader;
            // Stays true for versions 1 to 6, which all need the conversion prompt.
            bool callVerify = true;
            // Only exact matches have a reader; there is no range test.
            switch (version)
            {
                // Files already in the current layout load directly and skip the conversion
                // prompt.
                case CurrentVersion:
                    // CurrentVersion is 7, so this case handles version 7 files.
                    reader = ReadStudyFileCurrentVersion;
                    // Files in the current layout are not converted, so ShouldConvert is not
                    // asked.
                    callVerify = false;
                    break;

                case 6:
                    // Each older version has its own reader that knows the lines of that layout.
                    reader = ReadStudyFileVersion6;
                    break;

                case 5:
                    reader = ReadStudyFileVersion5;
                    break;

                case 4:
                    reader = ReadStudyFileVersion4;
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

                // A version number above CurrentVersion, or below 1, has no reader and stops the
                // load, naming the stream line where it failed.
                default:
                    // A plain Exception is thrown here, not StudyConversionCancelException, so
                    // callers can tell a bad version from a declined conversion.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Only files older than CurrentVersion need conversion, so only they ask the user. If
            // the user declines, the load stops with StudyConversionCancelException before any
            // field is changed.
            if (callVerify && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            // Fields change only from here on. If the reader throws partway through, the fields
            // read so far keep their new values.
            reader(oStudyFile);
        }

        /// <summary>
        /// Writes the current layout, starting with CurrentVersion. Field order must match
        /// ReadStudyFileCurrentVersion line for line. If a field is added or moved here, raise
        /// CurrentVersion and keep the old layout's reader as a new versioned case in Load.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // Load reads this number first to choose the reader, so it must come before every
            // field.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            // Values written with WriteLine are read back with ReadLine, ReadLineBoolean or
            // ReadLineInt32, according to their type.
            oStudyFile.Stream.WriteLine(Style);
            oStudyFile.Stream.WriteLine(IsUserStyle);
            oStudyFile.Stream.WriteLine(ScreenBackgroundColor);
            oStudyFile.Stream.WriteLine(PageWidth);
            oStudyFile.Stream.WriteLine(PageBorder);
            // Enums are written as their integer values and cast back on read.
            oStudyFile.Stream.WriteLine((int)PageAlign);
            oStudyFile.Stream.WriteLine(PageBackgroundColor);
            oStudyFile.Stream.WriteLine(QuestBackgroundColor);
            oStudyFile.Stream.WriteLine(AltColor1);
            oStudyFile.Stream.WriteLine(AltColor2);
            oStudyFile.Stream.WriteLine(QuestWidth);
            oStudyFile.Stream.WriteLine(QuestIndentWidth);
            oStudyFile.Stream.WriteLine(SpaceBetweenQuestions);
            oStudyFile.Stream.WriteLine((int)QuestAlign);
            oStudyFile.Stream.WriteLine((int)SubmitAlign);
            // The bool lines are read with ReadLineBoolean, so their written form must be one that
            // call accepts.
            oStudyFile.Stream.WriteLine(AllowCommaAsDecimal);
            oStudyFile.Stream.WriteLine(ShowBRASATECLogo);
            // Written only in version 7. Older files hold the old JavaScript flag at this
            // position.
            oStudyFile.Stream.WriteLine(RequireJavaScript);
            // Written with its current sense. Versions 2 to 5 stored the opposite value.
            oStudyFile.Stream.WriteLine(UseCustomHtmlDocType);
            // Free text that can run over several lines is written as a text block; single-line
            // values use WriteLine. Each reader must use the matching Read call.
            oStudyFile.Stream.WriteTextBlock(CustomDocType);
            // RemoveMetaTags sits between the doc type and the title, as it does in
            // ReadStudyFileCurrentVersion.
            oStudyFile.Stream.WriteLine(RemoveMetaTags);
            // The title is a text block, unlike the single line that version 1 used.
            oStudyFile.Stream.WriteTextBlock(BrowserTitle);
            oStudyFile.Stream.WriteLine(FontFace);
            // FontFormat writes its own lines here, inside this block, so its Load must read
            // exactly what its Save writes.
            FontFormat.Save(oStudyFile);
            // Both the text and the graphic button values are saved, whatever the style.
            oStudyFile.Stream.WriteLine((int)NavButtonStyle);
            oStudyFile.Stream.WriteTextBlock(SubmitButtonText);
            oStudyFile.Stream.WriteLine(UsePreviousButtonText);
            oStudyFile.Stream.WriteTextBlock(PreviousButtonText);
            oStudyFile.Stream.WriteTextBlock(SubmitButtonGraphic);
            oStudyFile.Stream.WriteLine(UsePreviousButtonGraphic);
            oStudyFile.Stream.WriteTextBlock(PreviousButtonGraphic);
            // The width comes before the height here, while GetObjectData adds the height first.
            // Only the study-file order matters to the readers.
            oStudyFile.Stream.WriteLine(NavGraphicWidth);
            oStudyFile.Stream.WriteLine(NavGraphicHeight);
            oStudyFile.Stream.WriteLine(UseGraphicalSelect);
            // The radio graphics are written before the checkbox graphics.
            oStudyFile.Stream.WriteTextBlock(GraphicalRadioButton);
            oStudyFile.Stream.WriteTextBlock(GraphicalRadioButtonSelected);
            oStudyFile.Stream.WriteTextBlock(GraphicalCheckbox);
            oStudyFile.Stream.WriteTextBlock(GraphicalCheckboxChecked);
            oStudyFile.Stream.WriteLine(GraphicalSelectWidth);
            oStudyFile.Stream.WriteLine(GraphicalSelectHeight);
            oStudyFile.Stream.WriteLine(UseSelectionHighlight);
            // The highlight colour is a single line, not a text block.
            oStudyFile.Stream.WriteLine(SelectionHighlightColor);
            oStudyFile.Stream.WriteLine(DisableBrowserBackButton);
            oStudyFile.Stream.WriteTextBlock(HtmlHead);
            // The four question texts are saved in the order header 1, header 2, question, footer.
            QuestHeader1.Save(oStudyFile);
            QuestHeader2.Save(oStudyFile);
            QuestQuestion.Save(oStudyFile);
            QuestFooter.Save(oStudyFile);
            PageHeader.Save(oStudyFile);
            PageFooter.Save(oStudyFile);
            // Each nested object writes its own section, so a change in any of them shifts
            // everything after it.
            ProgressBar.Save(oStudyFile);
            SimpleBrowser.Save(oStudyFile);
            // The error-message manager's section comes before the print settings.
            ErrMsgManager.Save(oStudyFile);
            // The six print settings are written in the same order as the tree nodes, starting
            // with the top one.
            GlobalInfoPS.Save(oStudyFile);
            NextButtonAndFontPS.Save(oStudyFile);
            PageHeaderPS.Save(oStudyFile);
            PageFooterPS.Save(oStudyFile);
            GlobalHeadTagPS.Save(oStudyFile);
            SimpleBrowserPS.Save(oStudyFile);
            // The data-capture flags close the block. The version 5, 6 and 7 readers read all
            // three, and the version 4 reader reads only the first two.
            oStudyFile.Stream.WriteLine(SaveUserAgent);
            oStudyFile.Stream.WriteLine(SaveIpAddress);
            oStudyFile.Stream.WriteLine(SaveTimePerPage);
        }

        /// <summary>
        /// Keys must match the serialization constructor exactly. Add and remove keys in both
        /// places together.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names are the property names, and the serialization constructor reads the
            // same keys.
            info.AddValue("Style", Style);
            //Behavior
            info.AddValue("IsUserStyle", IsUserStyle);
            // The order here has no effect, since values are looked up by key.
            info.AddValue("ScreenBackgroundColor", ScreenBackgroundColor);
            info.AddValue("FontFace", FontFace);
            info.AddValue("FontFormat", FontFormat);
            info.AddValue("PageWidth", PageWidth);
            info.AddValue("PageBorder", PageBorder);
            // Enums are stored as int, matching GetInt32 on the reading side.
            info.AddValue("PageAlign", (int)PageAlign);
            info.AddValue("SpaceBetweenQuestions", SpaceBetweenQuestions);
            info.AddValue("QuestWidth", QuestWidth);
            info.AddValue("QuestIndentWidth", QuestIndentWidth);
            info.AddValue("QuestAlign", (int)QuestAlign);
            info.AddValue("PageBackgroundColor", PageBackgroundColor);
            info.AddValue("QuestBackgroundColor", QuestBackgroundColor);
            info.AddValue("AltColor1", AltColor1);
            info.AddValue("AltColor2", AltColor2);
            // Nested objects are added whole and serialized through their own types.
            info.AddValue("QuestHeader1", QuestHeader1);
            info.AddValue("QuestHeader2", QuestHeader2);
            info.AddValue("QuestFooter", QuestFooter);
            info.AddValue("QuestQuestion", QuestQuestion);
            info.AddValue("NavButtonStyle", (int)NavButtonStyle);
            info.AddValue("SubmitButtonText", SubmitButtonText);
            info.AddValue("UsePreviousButtonText", UsePreviousButtonText);
            info.AddValue("PreviousButtonText", PreviousButtonText);
            info.AddValue("SubmitButtonGraphic", SubmitButtonGraphic);
            info.AddValue("UsePreviousButtonGraphic", UsePreviousButtonGraphic);
            info.AddValue("PreviousButtonGraphic", PreviousButtonGraphic);
            info.AddValue("NavGraphicHeight", NavGraphicHeight);
            info.AddValue("NavGraphicWidth", NavGraphicWidth);
            info.AddValue("SubmitAlign", (int)SubmitAlign);
            info.AddValue("UseGraphicalSelect", UseGraphicalSelect);
            info.AddValue("GraphicalCheckbox", GraphicalCheckbox);
            info.AddValue("GraphicalCheckboxChecked", GraphicalCheckboxChecked);
            info.AddValue("GraphicalRadioButton", GraphicalRadioButton);
            info.AddValue("GraphicalRadioButtonSelected", GraphicalRadioButtonSelected);
            info.AddValue("GraphicalSelectHeight", GraphicalSelectHeight);
            info.AddValue("GraphicalSelectWidth", GraphicalSelectWidth);
            info.AddValue("UseSelectionHighlight", UseSelectionHighlight);
            info.AddValue("SelectionHighlightColor", SelectionHighlightColor);
            info.AddValue("PageHeader", PageHeader);
            info.AddValue("PageFooter", PageFooter);
            info.AddValue("HtmlHead", HtmlHead);
            info.AddValue("AllowCommaAsDecimal", AllowCommaAsDecimal);
            info.AddValue("ShowBRASATECLogo", ShowBRASATECLogo);
            info.AddValue("RequireJavaScript", RequireJavaScript);
            info.AddValue("UseCustomHtmlDocType", UseCustomHtmlDocType);
            info.AddValue("RemoveMetaTags", RemoveMetaTags);
            info.AddValue("CustomDocType", CustomDocType);
            info.AddValue("BrowserTitle", BrowserTitle);
            info.AddValue("ProgressBar", ProgressBar);
            info.AddValue("DisableBrowserBackButton", DisableBrowserBackButton);
            info.AddValue("SimpleBrowser", SimpleBrowser);
            // ErrMsgManager is stored as one value, like the other nested objects.
            info.AddValue("ErrMsgManager", ErrMsgManager);
            info.AddValue("SaveUserAgent", SaveUserAgent);
            info.AddValue("SaveIpAddress", SaveIpAddress);
            info.AddValue("SaveTimePerPage", SaveTimePerPage);
            // The print settings are stored as objects, so their Checked states are kept.
            info.AddValue("GlobalInfoPS", GlobalInfoPS);
            info.AddValue("NextButtonAndFontPS", NextButtonAndFontPS);
            info.AddValue("PageHeaderPS", PageHeaderPS);
            info.AddValue("PageFooterPS", PageFooterPS);
            info.AddValue("GlobalHeadTagPS", GlobalHeadTagPS);
            info.AddValue("SimpleBrowserPS", SimpleBrowserPS);
            // The three editor flags are stored here; the study file has no place for them.
            info.AddValue("DisableTextEditorHighlighting", DisableTextEditorHighlighting);
            info.AddValue("DisableTextEditorPrompting", DisableTextEditorPrompting);
            info.AddValue("DisableTextEditorPromptingKeepBRASATEC", DisableTextEditorPromptingKeepBRASATEC);
        }

        /// <summary>
        /// Clears SubmitButtonGraphic in every case. The note is added only when the study actually
        /// used graphic buttons, since otherwise the old value was never shown.
        /// </summary>
        void ConvertSubmitButtonGraphicToVersion5(CStudyFile oStudyFile)
        {
            // This tests for GRAPHIC exactly, while the rest of the class tests for TEXT. A stored
            // style that is neither gets no note, but its graphic is still cleared.
            if (NavButtonStyle == ESubmitStyle.Enum.GRAPHIC)
            {
                // The old HTML is quoted in the note exactly as it was read.
                oStudyFile.AddConversionNote("The graphical submit button has been reset.  Previously, the study used the following HTML for the submit button: \"" + SubmitButtonGraphic + "\".  The new format requires only the path to the graphic, for example: \"[%GraphicsPath%]MyGraphic.gif\".");
            }
            // The graphic is cleared even for text-button studies, because the old HTML format
            // cannot be used as a path.
            SubmitButtonGraphic = "";
        }

        /// <summary>
        /// Mirror of Save. The order and kind of each read must match Save exactly.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Load has already read the version line, so the stream starts at the first field.
            Style = oStudyFile.Stream.ReadLine();
            // Each kind of read must match the kind of value Save wrote at this position.
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            ScreenBackgroundColor = oStudyFile.Stream.ReadLine();
            PageWidth = oStudyFile.Stream.ReadLine();
            PageBorder = oStudyFile.Stream.ReadLine();
            // The integer is cast without checking that it names an EAlign member.
            PageAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            PageBackgroundColor = oStudyFile.Stream.ReadLine();
            QuestBackgroundColor = oStudyFile.Stream.ReadLine();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            QuestIndentWidth = oStudyFile.Stream.ReadLine();
            SpaceBetweenQuestions = oStudyFile.Stream.ReadLine();
            QuestAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // Only this reader loads RequireJavaScript from the file.
            RequireJavaScript = oStudyFile.Stream.ReadLineBoolean();
            UseCustomHtmlDocType = oStudyFile.Stream.ReadLineBoolean();
            // The text-block reads here match the WriteTextBlock calls in Save.
            CustomDocType = oStudyFile.Stream.ReadTextBlock();
            RemoveMetaTags = oStudyFile.Stream.ReadLineBoolean();
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            FontFace = oStudyFile.Stream.ReadLine();
            // FontFormat reads its own lines before the button style.
            FontFormat.Load(oStudyFile);
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitButtonText = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonText = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonText = oStudyFile.Stream.ReadTextBlock();
            SubmitButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonGraphic = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            NavGraphicWidth = oStudyFile.Stream.ReadLine();
            NavGraphicHeight = oStudyFile.Stream.ReadLine();
            UseGraphicalSelect = oStudyFile.Stream.ReadLineBoolean();
            GraphicalRadioButton = oStudyFile.Stream.ReadTextBlock();
            GraphicalRadioButtonSelected = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckbox = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckboxChecked = oStudyFile.Stream.ReadTextBlock();
            GraphicalSelectWidth = oStudyFile.Stream.ReadLine();
            GraphicalSelectHeight = oStudyFile.Stream.ReadLine();
            UseSelectionHighlight = oStudyFile.Stream.ReadLineBoolean();
            SelectionHighlightColor = oStudyFile.Stream.ReadLine();
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            // The question texts load in the saved order: header 1, header 2, question, footer.
            QuestHeader1.Load(oStudyFile);
            QuestHeader2.Load(oStudyFile);
            QuestQuestion.Load(oStudyFile);
            QuestFooter.Load(oStudyFile);
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            // Each nested Load must leave the stream at the start of the next section.
            ErrMsgManager.Load(oStudyFile);
            // The print settings load after the error-message manager, in tree order.
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            SimpleBrowserPS.Load(oStudyFile);
            // The data-capture flags are the last three lines of the block.
            SaveUserAgent = oStudyFile.Stream.ReadLineBoolean();
            SaveIpAddress = oStudyFile.Stream.ReadLineBoolean();
            SaveTimePerPage = oStudyFile.Stream.ReadLineBoolean();
        }

        /// <summary>
        /// Version 6 is the current layout except for the JavaScript flag. The stored value is read
        /// and discarded, and RequireJavaScript keeps its value from before the load (true in a new
        /// instance). A note is logged when the old flag was off.
        /// </summary>
        private void ReadStudyFileVersion6(CStudyFile oStudyFile)
        {
            // The first seventeen fields match the current layout line for line.
            Style = oStudyFile.Stream.ReadLine();
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            ScreenBackgroundColor = oStudyFile.Stream.ReadLine();
            PageWidth = oStudyFile.Stream.ReadLine();
            PageBorder = oStudyFile.Stream.ReadLine();
            PageAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            PageBackgroundColor = oStudyFile.Stream.ReadLine();
            QuestBackgroundColor = oStudyFile.Stream.ReadLine();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            QuestIndentWidth = oStudyFile.Stream.ReadLine();
            SpaceBetweenQuestions = oStudyFile.Stream.ReadLine();
            QuestAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            // The logo flag is read here, just before the old JavaScript line.
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // The old JavaScript flag is consumed to keep the stream aligned. It only decides
            // whether to log ConversionOldJavaScript.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Version 6 already stores this flag with its current sense, so it is not negated.
            UseCustomHtmlDocType = oStudyFile.Stream.ReadLineBoolean();
            // CustomDocType first appears in version 6.
            CustomDocType = oStudyFile.Stream.ReadTextBlock();
            // RemoveMetaTags also first appears in version 6.
            RemoveMetaTags = oStudyFile.Stream.ReadLineBoolean();
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            FontFace = oStudyFile.Stream.ReadLine();
            // From here on, the layout matches the current one again.
            FontFormat.Load(oStudyFile);

            //Buttons
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            // The button values are text blocks, as in the current layout.
            SubmitButtonText = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonText = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonText = oStudyFile.Stream.ReadTextBlock();
            SubmitButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonGraphic = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            NavGraphicWidth = oStudyFile.Stream.ReadLine();
            NavGraphicHeight = oStudyFile.Stream.ReadLine();
            UseGraphicalSelect = oStudyFile.Stream.ReadLineBoolean();
            GraphicalRadioButton = oStudyFile.Stream.ReadTextBlock();
            GraphicalRadioButtonSelected = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckbox = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckboxChecked = oStudyFile.Stream.ReadTextBlock();
            GraphicalSelectWidth = oStudyFile.Stream.ReadLine();
            GraphicalSelectHeight = oStudyFile.Stream.ReadLine();
            UseSelectionHighlight = oStudyFile.Stream.ReadLineBoolean();
            SelectionHighlightColor = oStudyFile.Stream.ReadLine();
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            QuestHeader1.Load(oStudyFile);
            QuestHeader2.Load(oStudyFile);
            QuestQuestion.Load(oStudyFile);
            QuestFooter.Load(oStudyFile);
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            // The nested objects load in the same order as in the current reader.
            ErrMsgManager.Load(oStudyFile);
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            SimpleBrowserPS.Load(oStudyFile);
            SaveUserAgent = oStudyFile.Stream.ReadLineBoolean();
            SaveIpAddress = oStudyFile.Stream.ReadLineBoolean();
            // This is the last field of the version 6 block.
            SaveTimePerPage = oStudyFile.Stream.ReadLineBoolean();
            // Every pre-7 reader adds this note, because RequireJavaScript is not loaded from
            // these files.
            oStudyFile.AddConversionNote(ConversionNewJavaScript);
        }

        /// <summary>
        /// Version 5 has no RemoveMetaTags or CustomDocType lines, so both keep their earlier
        /// values. After the print settings come extra trailing lines, and these must be read off
        /// here so the next section starts in the right place.
        /// </summary>
        private void ReadStudyFileVersion5(CStudyFile oStudyFile)
        {
            // The first seventeen lines are the same as in version 6.
            Style = oStudyFile.Stream.ReadLine();
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            ScreenBackgroundColor = oStudyFile.Stream.ReadLine();
            PageWidth = oStudyFile.Stream.ReadLine();
            PageBorder = oStudyFile.Stream.ReadLine();
            PageAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            PageBackgroundColor = oStudyFile.Stream.ReadLine();
            QuestBackgroundColor = oStudyFile.Stream.ReadLine();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            QuestIndentWidth = oStudyFile.Stream.ReadLine();
            SpaceBetweenQuestions = oStudyFile.Stream.ReadLine();
            QuestAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // Same old JavaScript line as in version 6. Only a false value has an effect.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Versions 2 to 5 store this flag with the opposite sense, so it is negated on read.
            UseCustomHtmlDocType = !oStudyFile.Stream.ReadLineBoolean();
            // The title follows the doc-type flag directly, with no CustomDocType or
            // RemoveMetaTags lines between them.
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            FontFace = oStudyFile.Stream.ReadLine();
            // From FontFormat through the print settings, the layout matches version 6.
            FontFormat.Load(oStudyFile);

            //Buttons
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitButtonText = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonText = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonText = oStudyFile.Stream.ReadTextBlock();
            SubmitButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            UsePreviousButtonGraphic = oStudyFile.Stream.ReadLineBoolean();
            PreviousButtonGraphic = oStudyFile.Stream.ReadTextBlock();
            NavGraphicWidth = oStudyFile.Stream.ReadLine();
            NavGraphicHeight = oStudyFile.Stream.ReadLine();
            UseGraphicalSelect = oStudyFile.Stream.ReadLineBoolean();
            GraphicalRadioButton = oStudyFile.Stream.ReadTextBlock();
            GraphicalRadioButtonSelected = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckbox = oStudyFile.Stream.ReadTextBlock();
            GraphicalCheckboxChecked = oStudyFile.Stream.ReadTextBlock();
            GraphicalSelectWidth = oStudyFile.Stream.ReadLine();
            GraphicalSelectHeight = oStudyFile.Stream.ReadLine();
            UseSelectionHighlight = oStudyFile.Stream.ReadLineBoolean();
            SelectionHighlightColor = oStudyFile.Stream.ReadLine();
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            QuestHeader1.Load(oStudyFile);
            QuestHeader2.Load(oStudyFile);
            QuestQuestion.Load(oStudyFile);
            QuestFooter.Load(oStudyFile);
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            ErrMsgManager.Load(oStudyFile);
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            SimpleBrowserPS.Load(oStudyFile);

            // Version 5 is the first layout with all three data-capture flags.
            SaveUserAgent = oStudyFile.Stream.ReadLineBoolean();
            SaveIpAddress = oStudyFile.Stream.ReadLineBoolean();
            SaveTimePerPage = oStudyFile.Stream.ReadLineBoolean();
            // This value is read but not used. The license state is passed to GetQstObject
            // separately.
            oStudyFile.Stream.ReadLine(); //skip bIsLicensed
            // From version 5 files, the admin values are moved into the study's ServerSettings,
            // not this object. GetQstObject later reads AdminCssFilePath from there.
            CGlobalVariables.Singleton.Study.ServerSettings.AdminUserName = oStudyFile.Stream.ReadLine();
            // Each line is taken in a fixed order. The ServerSettings values are overwritten,
            // whatever they held before.
            CGlobalVariables.Singleton.Study.ServerSettings.AdminReadPassword = oStudyFile.Stream.ReadLine();
            CGlobalVariables.Singleton.Study.ServerSettings.AdminModifyPassword = oStudyFile.Stream.ReadLine();
            CGlobalVariables.Singleton.Study.ServerSettings.AdminCssFilePath = oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine(); //skip conversion note bit
            //Update license setting:
            CGlobalVariables.Singleton.DataSettings.Load();
            CGlobalVariables.Singleton.DataSettings.Save();

            // These five trailing lines are read only to keep the stream aligned. Their values are
            // not used.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.AddConversionNote(ConversionNewJavaScript);

        }

        /// <summary>
        /// Versions 2 to 4 put the layout fields in positions the current format no longer uses.
        /// They are read and dropped, so those properties keep their earlier values. Question
        /// headers, fonts and previous-button settings did not exist in these versions.
        /// </summary>
        private void ReadStudyFileVersion4(CStudyFile oStudyFile)
        {
            // Style and IsUserStyle are the only leading values kept.
            Style = oStudyFile.Stream.ReadLine();
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            // These reads only skip the old layout values. The count and the kinds (line, Int32,
            // Boolean) must stay exactly as they are to keep the stream aligned.
            oStudyFile.Stream.ReadLine();
            // Five plain lines, then Int32, Boolean, Int32 and Int32: nine values are skipped in
            // all.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            // These two flags sit in the same place relative to the JavaScript line as in later
            // versions.
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // The old JavaScript line again; a false value adds ConversionOldJavaScript.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Stored with the opposite sense. For example, a stored true gives
            // UseCustomHtmlDocType false.
            UseCustomHtmlDocType = !oStudyFile.Stream.ReadLineBoolean();
            // The title is already a text block in version 4.
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            // Two more single lines are skipped between the title and the button style.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            // The button style is kept as stored.
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            // Older files stored the button text and graphic on single lines, not as text blocks.
            SubmitButtonText = oStudyFile.Stream.ReadLine();
            // Read as a single line, then cleared by ConvertSubmitButtonGraphicToVersion5.
            SubmitButtonGraphic = oStudyFile.Stream.ReadLine();
            // The old graphic value was full HTML. The conversion clears it and, when graphic
            // buttons are in use, logs the old HTML so the user can enter a path instead.
            ConvertSubmitButtonGraphicToVersion5(oStudyFile);
            // This layout has no previous-button, size or graphical-select values before the
            // back-button flag.
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            // From HtmlHead on, the layout matches the current one, minus the four question texts.
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            // PageHeader follows HtmlHead directly; QuestHeader1 through QuestFooter are not
            // loaded.
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            ErrMsgManager.Load(oStudyFile);
            // The six print settings are present from version 2 on.
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            SimpleBrowserPS.Load(oStudyFile);
            // Version 4 has SaveUserAgent and SaveIpAddress but no SaveTimePerPage, so that one
            // keeps its earlier value.
            SaveUserAgent = oStudyFile.Stream.ReadLineBoolean();
            // SaveTimePerPage is left as it was, so a new instance keeps it true.
            SaveIpAddress = oStudyFile.Stream.ReadLineBoolean();

            // The note is logged after all the reads.
            oStudyFile.AddConversionNote(ConversionNewJavaScript);
        }

        /// <summary>
        /// Same as version 4 up to the print settings, but without the data-capture flags at the
        /// end.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            // The same leading values as in version 4.
            Style = oStudyFile.Stream.ReadLine();
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            // The same nine values as in version 4 are skipped.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // The old JavaScript line, handled as in version 4.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Negated, as in versions 2 to 5.
            UseCustomHtmlDocType = !oStudyFile.Stream.ReadLineBoolean();
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            // Both button values are single lines, as in version 4.
            SubmitButtonText = oStudyFile.Stream.ReadLine();
            SubmitButtonGraphic = oStudyFile.Stream.ReadLine();
            // Clears the graphic, and logs it when graphic buttons were used.
            ConvertSubmitButtonGraphicToVersion5(oStudyFile);
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            ErrMsgManager.Load(oStudyFile);
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            // The block ends here. None of the data-capture flags are read, so all three keep
            // their earlier values.
            SimpleBrowserPS.Load(oStudyFile);
            oStudyFile.AddConversionNote(ConversionNewJavaScript);
        }

        /// <summary>
        /// Same layout as version 3. It is kept as its own case in Load.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Version 2 is read exactly like version 3.
            Style = oStudyFile.Stream.ReadLine();
            IsUserStyle = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // The same JavaScript handling as in versions 3 to 6.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Negated, as in versions 3 to 5.
            UseCustomHtmlDocType = !oStudyFile.Stream.ReadLineBoolean();
            BrowserTitle = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            NavButtonStyle = (ESubmitStyle.Enum)oStudyFile.Stream.ReadLineInt32();
            SubmitButtonText = oStudyFile.Stream.ReadLine();
            SubmitButtonGraphic = oStudyFile.Stream.ReadLine();
            // The same conversion of the graphic as in versions 3 and 4.
            ConvertSubmitButtonGraphicToVersion5(oStudyFile);
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            ErrMsgManager.Load(oStudyFile);
            GlobalInfoPS.Load(oStudyFile);
            NextButtonAndFontPS.Load(oStudyFile);
            PageHeaderPS.Load(oStudyFile);
            PageFooterPS.Load(oStudyFile);
            GlobalHeadTagPS.Load(oStudyFile);
            // The block ends with the print settings, as in version 3.
            SimpleBrowserPS.Load(oStudyFile);
            oStudyFile.AddConversionNote(ConversionNewJavaScript);
        }

        /// <summary>
        /// Version 1 has only some of the later fields. Most of its leading values are skipped.
        /// Navigation is forced to text buttons, and only the submit text is kept. It has no print
        /// settings, so those keep their defaults.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // The value is skipped, so Style keeps its value from before Load.
            oStudyFile.Stream.ReadLine(); //read Style
            oStudyFile.Stream.ReadLine(); //read ScreenBackgroundColor
            oStudyFile.Stream.ReadLine(); //read FontFace
            oStudyFile.Stream.ReadLine(); //read FontFormat
            oStudyFile.Stream.ReadLine(); //read FontFormat
            // An Int32, a Boolean and two Int32 values are skipped, the same kinds that follow the
            // five skipped lines in versions 2 to 4.
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            // The comma and logo flags are the first values kept.
            AllowCommaAsDecimal = oStudyFile.Stream.ReadLineBoolean();
            ShowBRASATECLogo = oStudyFile.Stream.ReadLineBoolean();
            // The old JavaScript line sits right after the logo flag, as in every later version up
            // to 6.
            if (oStudyFile.Stream.ReadLineBoolean() == false) oStudyFile.AddConversionNote(ConversionOldJavaScript);
            // Read as a plain line and discarded, so UseCustomHtmlDocType keeps its earlier value
            // and no negation applies.
            oStudyFile.Stream.ReadLine(); //read UseCustomHtmlDocType
            // A single line here, not a text block. BrowserTitle keeps its earlier value.
            oStudyFile.Stream.ReadLine(); //read BrowserTitle
            // Version 1 holds no button style, so text buttons are assumed to match the single
            // submit text line.
            NavButtonStyle = ESubmitStyle.Enum.TEXT;
            // Only the submit text is read. The graphic and previous-button values keep their
            // earlier values.
            SubmitButtonText = oStudyFile.Stream.ReadLine();
            // The back-button flag and HtmlHead follow, as in later versions.
            DisableBrowserBackButton = oStudyFile.Stream.ReadLineBoolean();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            PageHeader.Load(oStudyFile);
            PageFooter.Load(oStudyFile);
            ProgressBar.Load(oStudyFile);
            SimpleBrowser.Load(oStudyFile);
            // No print settings follow the error-message manager in this layout.
            ErrMsgManager.Load(oStudyFile);
            // This is the only version 1 note besides the conditional ConversionOldJavaScript.
            oStudyFile.AddConversionNote(ConversionNewJavaScript);
        }

        /// <summary>
        /// Adds verify results for a missing style file and for substituted script in every text
        /// that GetQstObject would send. Only the button style in use, and only enabled options,
        /// are checked.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            //Verify the directory for the style:
            if (Style != "")
            {
                // The style file is expected at <study path>\graphics\<Style>\<Style>.css. For
                // example, Style "Blue" gives "...\graphics\Blue\Blue.css".
                string strCssPath = CGlobalVariables.Singleton.Study.Path + "\\graphics\\" + Style + "\\" + Style + ".css";
                // File.Exists also returns false when the path is invalid or cannot be checked, so
                // those cases give the same message.
                if (System.IO.File.Exists(strCssPath) == false)
                {
                    // A missing style adds one result with ErrorLevel 1, and verification
                    // continues.
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 1,
                        ErrorMessage = "Style - The style file \"" + strCssPath + "\" does not exist."
                    });
                }
            }

            //Verify substitute variables in Browser Title, Font and Buttons
            ScriptMethods.VerifyScriptInText(BrowserTitle, oSymbolTables, oResults, "Survey Settings - Browser Title - ");
            // The font is checked even when it is only spaces, though GetQstObject would not send
            // it then.
            ScriptMethods.VerifyScriptInText(FontFace, oSymbolTables, oResults, "Survey Settings - Font - ");
            // The button checks use the same TEXT test as GetQstObject, so only the button values
            // that would be sent are checked.
            if (NavButtonStyle == ESubmitStyle.Enum.TEXT)
            {
                ScriptMethods.VerifyScriptInText(SubmitButtonText, oSymbolTables, oResults, "Survey Settings - Submit Button Text - ");
                if (UsePreviousButtonText)
                {
                    ScriptMethods.VerifyScriptInText(PreviousButtonText, oSymbolTables, oResults, "Survey Settings - Previous Button Text - ");
                }
            }
            else //using graphical buttons
            {
                // The submit graphic is checked even when empty, as the submit text is above.
                ScriptMethods.VerifyScriptInText(SubmitButtonGraphic, oSymbolTables, oResults, "Survey Settings - Submit Button Graphic - ");
                if (UsePreviousButtonGraphic)
                {
                    ScriptMethods.VerifyScriptInText(PreviousButtonGraphic, oSymbolTables, oResults, "Survey Settings - Previous Button Graphic - ");
                }
            }

            // All four graphics are checked while graphical select is on, even empty ones;
            // GetQstObject sends only the non-empty ones.
            if (UseGraphicalSelect)
            {
                ScriptMethods.VerifyScriptInText(GraphicalRadioButton, oSymbolTables, oResults, "Survey Settings - Graphical Radio Button - ");
                ScriptMethods.VerifyScriptInText(GraphicalRadioButtonSelected, oSymbolTables, oResults, "Survey Settings - Graphical Radio Button Selected - ");
                ScriptMethods.VerifyScriptInText(GraphicalCheckbox, oSymbolTables, oResults, "Survey Settings - Graphical Checkbox - ");
                ScriptMethods.VerifyScriptInText(GraphicalCheckboxChecked, oSymbolTables, oResults, "Survey Settings - Graphical Checkbox Checked - ");
            }

            // CustomDocType is checked only while the flag is on, which is also when it is sent.
            if (UseCustomHtmlDocType)
            {
                ScriptMethods.VerifyScriptInText(CustomDocType, oSymbolTables, oResults, "Survey Settings - Custom Html Doc Type - ");
            }

            //Verify page header and footer
            PageHeader.StudyVerify(oStudy, oSymbolTables, oResults, "Survey Settings - Page Header - ");
            // The header and footer use their own StudyVerify, with a label prefix for the
            // results.
            PageFooter.StudyVerify(oStudy, oSymbolTables, oResults, "Survey Settings - Page Footer - ");

            //Verify html head
            ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, "Survey Settings - <HEAD> Tag - ");

            //Verify progress bar
            ProgressBar.StudyVerify(oStudy, oSymbolTables, oResults, "Survey Settings - ");

            //Verify simple browser
            SimpleBrowser.StudyVerify(oStudy, oSymbolTables, oResults);

            //Verify error messages
            ErrMsgManager.StudyVerify(oStudy, oSymbolTables, oResults);
        }

        /// <summary>
        /// Deep copy. Formatted texts, the progress bar, simple browser, error manager and print
        /// settings are cloned, so editing the copy leaves the original unchanged. Strings and
        /// values are assigned directly.
        /// </summary>
        public override CFormatSettings Clone()
        {
            // Starts from the defaults, and every property is then overwritten. A property added
            // to the class must also be copied here, or the copy keeps its default.
            CFormatSettings oRet = new CFormatSettings();

            //Behavior
            oRet.Style = Style;
            // Strings can be shared because they are immutable. Only the mutable objects need
            // their own Clone.
            oRet.IsUserStyle = IsUserStyle;
            oRet.ScreenBackgroundColor = ScreenBackgroundColor;
            oRet.FontFace = FontFace;
            // Each formatted text gets its own copy, so editing the copy's text leaves this
            // instance's text alone.
            oRet.FontFormat = FontFormat.Clone();
            oRet.PageWidth = PageWidth;
            oRet.PageBorder = PageBorder;
            oRet.PageAlign = PageAlign;
            oRet.SpaceBetweenQuestions = SpaceBetweenQuestions;
            oRet.QuestWidth = QuestWidth;
            oRet.QuestIndentWidth = QuestIndentWidth;
            oRet.QuestAlign = QuestAlign;
            oRet.PageBackgroundColor = PageBackgroundColor;
            oRet.QuestBackgroundColor = QuestBackgroundColor;
            oRet.AltColor1 = AltColor1;
            oRet.AltColor2 = AltColor2;
            oRet.QuestHeader1 = QuestHeader1.Clone();
            oRet.QuestHeader2 = QuestHeader2.Clone();
            oRet.QuestFooter = QuestFooter.Clone();
            oRet.QuestQuestion = QuestQuestion.Clone();

            //Buttons
            oRet.NavButtonStyle = NavButtonStyle;
            oRet.SubmitButtonText = SubmitButtonText;
            oRet.UsePreviousButtonText = UsePreviousButtonText;
            oRet.PreviousButtonText = PreviousButtonText;
            oRet.SubmitButtonGraphic = SubmitButtonGraphic;
            oRet.UsePreviousButtonGraphic = UsePreviousButtonGraphic;
            oRet.PreviousButtonGraphic = PreviousButtonGraphic;
            oRet.NavGraphicHeight = NavGraphicHeight;
            oRet.NavGraphicWidth = NavGraphicWidth;
            oRet.SubmitAlign = SubmitAlign;
            oRet.UseGraphicalSelect = UseGraphicalSelect;
            oRet.GraphicalCheckbox = GraphicalCheckbox;
            oRet.GraphicalCheckboxChecked = GraphicalCheckboxChecked;
            oRet.GraphicalRadioButton = GraphicalRadioButton;
            oRet.GraphicalRadioButtonSelected = GraphicalRadioButtonSelected;
            oRet.GraphicalSelectHeight = GraphicalSelectHeight;
            oRet.GraphicalSelectWidth = GraphicalSelectWidth;
            oRet.UseSelectionHighlight = UseSelectionHighlight;
            oRet.SelectionHighlightColor = SelectionHighlightColor;

            // The page header and footer are cloned like the question texts.
            oRet.PageHeader = PageHeader.Clone();
            oRet.PageFooter = PageFooter.Clone();
            oRet.HtmlHead = HtmlHead;
            oRet.AllowCommaAsDecimal = AllowCommaAsDecimal;
            oRet.ShowBRASATECLogo = ShowBRASATECLogo;
            oRet.RequireJavaScript = RequireJavaScript;
            oRet.UseCustomHtmlDocType = UseCustomHtmlDocType;
            oRet.RemoveMetaTags = RemoveMetaTags;
            oRet.CustomDocType = CustomDocType;
            oRet.BrowserTitle = BrowserTitle;
            // ProgressBar, SimpleBrowser and ErrMsgManager are cloned, not shared.
            oRet.ProgressBar = ProgressBar.Clone();
            oRet.DisableBrowserBackButton = DisableBrowserBackButton;
            oRet.SimpleBrowser = SimpleBrowser.Clone();
            oRet.ErrMsgManager = ErrMsgManager.Clone();
            oRet.SaveUserAgent = SaveUserAgent;
            oRet.SaveIpAddress = SaveIpAddress;
            oRet.SaveTimePerPage = SaveTimePerPage;
            
            //Advanced
            oRet.GlobalInfoPS = GlobalInfoPS.Clone();
            // The cloned print settings keep their own Checked states.
            oRet.NextButtonAndFontPS = NextButtonAndFontPS.Clone();
            oRet.PageHeaderPS = PageHeaderPS.Clone();
            oRet.PageFooterPS = PageFooterPS.Clone();
            oRet.GlobalHeadTagPS = GlobalHeadTagPS.Clone();
            oRet.SimpleBrowserPS = SimpleBrowserPS.Clone();

            //Script editor settings: 
            oRet.DisableTextEditorHighlighting = DisableTextEditorHighlighting;
            // The editor flags are copied too, though the study file does not hold them.
            oRet.DisableTextEditorPrompting = DisableTextEditorPrompting;
            oRet.DisableTextEditorPromptingKeepBRASATEC = DisableTextEditorPromptingKeepBRASATEC;

            // The copy shares none of the mutable objects cloned above with this instance.
            return oRet;
        }

        /// <summary>
        /// Same as Clone, but the error manager and simple browser are swapped for their preview
        /// forms.
        /// </summary>
        public CFormatSettings GetPreviewClone()
        {
            // Clone runs first, so the preview versions are built from copies and never from the
            // originals.
            CFormatSettings oRet = Clone();
            // Replaced after Clone so that preview-only changes never reach the study's own
            // instances.
            oRet.ErrMsgManager = oRet.ErrMsgManager.GetPreviewClone();
            // The simple browser is swapped for its preview form the same way as the error
            // manager.
            oRet.SimpleBrowser = oRet.SimpleBrowser.GetPreviewClone();
            // Every other property is the plain Clone copy.
            return oRet;
        }

        /// <summary>
        /// Returns fresh defaults and copies nothing from this instance.
        /// </summary>
        public CFormatSettings GetTestClone()
        {
            // Unlike Clone and GetPreviewClone, none of this instance's values carry over.
            return new CFormatSettings();
        }


        /// <summary>
        /// Imports translated text under ids "&lt;prefix&gt;SurveySettings_&lt;field&gt;". It must
        /// test the same conditions as SaveToLangFile, so that each id exported is also looked for
        /// on import and the fields that were not exported stay as they are.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // ErrMsgManager also receives this extended prefix at the end, so its ids sit under
            // SurveySettings_ as well. Only the parameter is reassigned, so the caller's string is
            // unchanged.
            strPrefix += "SurveySettings_";
            // A readable label prefix, with each field's own name added after it.
            strHrPrefix += "Survey Settings - ";

            // Button text is translated only for text buttons, since graphic paths are not
            // exported.
            if (NavButtonStyle == ESubmitStyle.Enum.TEXT)
            {
                // ImportLanguage receives the current value, and its return value replaces the
                // property.
                SubmitButtonText = GlobalMethods.ImportLanguage(strPrefix + "SubmitButtonText", SubmitButtonText, strHrPrefix + "Submit Button Text - ", oLangFile, dictUnusedTransIds, oCallback);
                // The previous text is looked for only when it could have been exported, that is,
                // with UsePreviousButtonText on.
                if (UsePreviousButtonText)
                {
                    PreviousButtonText = GlobalMethods.ImportLanguage(strPrefix + "PreviousButtonText", PreviousButtonText, strHrPrefix + "Previous Button Text - ", oLangFile, dictUnusedTransIds, oCallback);
                }
            }

            // The header, footer, head and title are imported for every study, since
            // SaveToLangFile always exports them.
            PageHeader.Text = GlobalMethods.ImportLanguage(strPrefix + "PageHeader", PageHeader.Text, strHrPrefix + "Page Header Text - ", oLangFile, dictUnusedTransIds, oCallback);
            PageFooter.Text = GlobalMethods.ImportLanguage(strPrefix + "PageFooter", PageFooter.Text, strHrPrefix + "Page Footer Text - ", oLangFile, dictUnusedTransIds, oCallback);
            HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "Html Head Text - ", oLangFile, dictUnusedTransIds, oCallback);
            BrowserTitle = GlobalMethods.ImportLanguage(strPrefix + "BrowserTitle", BrowserTitle, strHrPrefix + "Browser Title Text - ", oLangFile, dictUnusedTransIds, oCallback);

            // Simple-browser text is imported only while the feature is on.
            if (SimpleBrowser.UseSimpleBrowser)
            {
                SimpleBrowser.Header1.Text = GlobalMethods.ImportLanguage(strPrefix + "SimpleBrowserHeader1", SimpleBrowser.Header1.Text, strHrPrefix + "Simple Browser Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
                SimpleBrowser.Header2.Text = GlobalMethods.ImportLanguage(strPrefix + "SimpleBrowserHeader2", SimpleBrowser.Header2.Text, strHrPrefix + "Simple Browser Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
                SimpleBrowser.Body.Text = GlobalMethods.ImportLanguage(strPrefix + "SimpleBrowserBody", SimpleBrowser.Body.Text, strHrPrefix + "Simple Browser Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
                SimpleBrowser.Footer.Text = GlobalMethods.ImportLanguage(strPrefix + "SimpleBrowserFooter", SimpleBrowser.Footer.Text, strHrPrefix + "Simple Browser Footer - ", oLangFile, dictUnusedTransIds, oCallback);
                // The close text also depends on UseFullScreen.
                if (SimpleBrowser.UseFullScreen)
                {
                    SimpleBrowser.CloseText = GlobalMethods.ImportLanguage(strPrefix + "SimpleBrowserCloseText", SimpleBrowser.CloseText, strHrPrefix + "Close Text - ", oLangFile, dictUnusedTransIds, oCallback);
                }
            }

            // The doc type is translated only while it is in use.
            if (UseCustomHtmlDocType)
            {
                // The id is CustomHtmlDocType, not the property name CustomDocType.
                CustomDocType = GlobalMethods.ImportLanguage(strPrefix + "CustomHtmlDocType", CustomDocType, strHrPrefix + "Custom Html Doc Type - ", oLangFile, dictUnusedTransIds, oCallback);
            }

            ((ITranslatable)ErrMsgManager).LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);   
        }

        /// <summary>
        /// Exports the translatable text. The ids and conditions must match LoadFromLangFile. Empty
        /// values are exported as well.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Same prefix as on import, so the ids match.
            strPrefix += "SurveySettings_";
            // One progress message covers this whole section, including the error messages.
            oCallback.SendMessage("Exporting Survey Settings text");
            // Graphic button paths are never exported.
            if (NavButtonStyle == ESubmitStyle.Enum.TEXT)
            {
                // Empty text still becomes a unit, with an empty value.
                oLangFile.AddTransUnit(strPrefix + "SubmitButtonText", SubmitButtonText);
                if (UsePreviousButtonText)
                {
                    oLangFile.AddTransUnit(strPrefix + "PreviousButtonText", PreviousButtonText);
                }
            }

            // These four are exported for every study, with no flag test.
            oLangFile.AddTransUnit(strPrefix + "PageHeader", PageHeader.Text);
            oLangFile.AddTransUnit(strPrefix + "PageFooter", PageFooter.Text);
            oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
            oLangFile.AddTransUnit(strPrefix + "BrowserTitle", BrowserTitle);

            // Matches the UseSimpleBrowser test on import.
            if (SimpleBrowser.UseSimpleBrowser)
            {
                oLangFile.AddTransUnit(strPrefix + "SimpleBrowserHeader1", SimpleBrowser.Header1.Text);
                oLangFile.AddTransUnit(strPrefix + "SimpleBrowserHeader2", SimpleBrowser.Header2.Text);
                oLangFile.AddTransUnit(strPrefix + "SimpleBrowserBody", SimpleBrowser.Body.Text);
                oLangFile.AddTransUnit(strPrefix + "SimpleBrowserFooter", SimpleBrowser.Footer.Text);
                // The close text is exported only with full screen on, matching the import.
                if (SimpleBrowser.UseFullScreen)
                {
                    oLangFile.AddTransUnit(strPrefix + "SimpleBrowserCloseText", SimpleBrowser.CloseText);
                }
            }

            // Exported under CustomHtmlDocType, the same id that import looks for.
            if (UseCustomHtmlDocType)
            {
                oLangFile.AddTransUnit(strPrefix + "CustomHtmlDocType", CustomDocType);
            }

            // Called directly here, while import goes through the ITranslatable interface. It
            // receives the extended prefix.
            ErrMsgManager.SaveToLangFile(oLangFile, oCallback, strPrefix);
        }
    }
}
