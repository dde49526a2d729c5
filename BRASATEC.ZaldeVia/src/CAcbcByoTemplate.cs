/*
 * Holds the display settings of a build-your-own (ACBC_BYO) question and moves them between four
 * places: the AcbcByoSettings editor control, the study file, .NET serialization, and the question
 * object built for the survey. In the editor, Populate copies values into the controls, Verify
 * checks the two width fields, and Save copies the controls back. LoadControlProperties and
 * SaveControlProperties store only which groups are collapsed. GetQstObject looks at the
 * exercise's attributes, price adjustments and conditional relationships to decide which items to
 * emit, and it skips most empty strings and DEFAULT alignments. The file pairs Load/Save,
 * GetObjectData/serialization constructor and LoadFromLangFile/SaveToLangFile, and each pair must
 * keep the same field order, keys or translation IDs as its counterpart.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
   /// <summary>
   /// Serializable, with GetObjectData and the (SerializationInfo, StreamingContext) constructor as
   /// the serialization pair. That path is separate from the line-based study file format that Load
   /// and Save handle, so a new field has to be added to both paths.
   /// </summary>
   [Serializable]
   public class CAcbcByoTemplate : StorableModel<CAcbcByoTemplate>, IAcbcQuestionTemplate, ITranslatable
   {
      /// <summary>
      /// Save writes this as the first line of the block, and Load compares it against its switch.
      /// Only 4 goes to ReadStudyFileCurrentVersion. Raising the number needs a new case and a new
      /// reader, and the current reader has to stay for files already saved as version 4.
      /// </summary>
      private const int CurrentVersion = 4;

      #region Properties

      /// <summary>
      /// What help page is associated with this page?
      /// </summary>
      public string HelpId
      {
         // Returns the same fixed help identifier whatever the template holds.
         get { return "HID_WEB_ACBC_DESIGN_2"; }
      }

      #region IQuestionTemplate Members
      /// <summary>
      /// Gets the settings UI
      /// </summary>
      UserControl IAcbcQuestionTemplate.SettingsUI
      {
         // Each read builds a new AcbcByoSettings control. Callers must keep the instance they
         // pass to Populate, Verify and Save, because a second read gives an empty control that
         // holds none of the populated values.
         get { return new AcbcByoSettings(); }
      }
      #endregion

      #region IAcbcQuestionTemplate Members

      /// <summary>
      /// Populates the controls in the settings UI
      /// </summary>
      /// <param name="ctlSettingsUI">The settings UI</param>
      /// <param name="oAttributeListManager">the attribute list manager</param>
      void IAcbcQuestionTemplate.Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
      {
         // The cast throws InvalidCastException if any control other than AcbcByoSettings is
         // passed. Every interface method in this region relies on the same cast.
         AcbcByoSettings oSettings = (AcbcByoSettings)ctlSettingsUI;

         // Items are added before SelectedIndex is set because a WinForms ComboBox rejects an
         // index beyond its item count. AddRange appends, so calling Populate twice on the same
         // control would list every option twice and shift nothing else.
         oSettings.cboLayout.Items.AddRange(EInputType.GetOptions());
         // EnumToOption turns the stored enum into a list position, and Save turns it back with
         // OptionToEnum on the same combo. The two helpers must agree with the order that
         // GetOptions returns, or a round trip changes the value.
         oSettings.cboLayout.SelectedIndex = EInputType.EnumToOption(this.Layout);

         // Widths, padding and borders are plain strings copied as typed. An empty box stays
         // empty, and GetQstObject treats that as not set and emits no item for it.
         oSettings.txtQuestionWidth.Text = this.QuestionWidth;
         oSettings.txtTaskWidth.Text = this.TaskWidth;

         oSettings.cboTaskAlign.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboTaskAlign.SelectedIndex = EAlign.EnumToLcrOption(this.TaskAlign);

         oSettings.txtCellPadding.Text = this.CellPadding;
         oSettings.txtCellBorder.Text = this.CellBorder;
         oSettings.txtConceptBorder.Text = this.ConceptBorder;
         // Colors pass through the pickers' Color property as strings, matching the string-typed
         // color properties that GetQstObject emits unchanged when they are non-empty.
         oSettings.ctlHeaderRowBackColor.Color = this.HeaderRowBackColor;
         oSettings.ctlProhibErrorColor.Color = this.ProhibErrorColor;

         // The chosen option decides in GetQstObject whether the attribute column is emitted.
         // There, DEFAULT defers to the exercise's ShowAttLabels flag, YES always emits it, and NO
         // never does.
         oSettings.cboShowAttributeColumn.Items.AddRange(EYesNo.GetOptions());
         oSettings.cboShowAttributeColumn.SelectedIndex = EYesNo.EnumToOption(this.ShowAttributeColumn);
         oSettings.ctlAttColLabel.Text = this.AttColLabel;
         oSettings.cboAttColLabelAlign.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboAttColLabelAlign.SelectedIndex = EAlign.EnumToLcrOption(this.AttColLabelAlign);
         oSettings.ctlAttColWidth.Text = this.AttColWidth;
         // The whole CFormattedText object is handed to the control through FormattedText, not
         // just its text. Save reads the same property back into AttLabels.
         oSettings.ctlAttLabels.FormattedText = this.AttLabels;

         oSettings.ctlLevColLabel.Text = this.LevColLabel;
         oSettings.cboLevColLabelAlign.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboLevColLabelAlign.SelectedIndex = EAlign.EnumToLcrOption(this.LevColLabelAlign);
         oSettings.ctlLevDefaultText.Text = this.LevDefaultText;
         oSettings.ctlLevLabels.FormattedText = this.LevLabels;

         oSettings.ctlPriceColLabel.Text = this.PriceColLabel;
         oSettings.cboPriceColLabelAlign.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboPriceColLabelAlign.SelectedIndex = EAlign.EnumToLcrOption(this.PriceColLabelAlign);
         oSettings.ctlPositivePrice.Text = this.PositivePrice;
         oSettings.ctlNegativePrice.Text = this.NegativePrice;
         oSettings.ctlNeutralPrice.Text = this.NeutralPrice;
         oSettings.ctlTotalLabel.Text = this.TotalLabel;
         oSettings.ctlPriceBoxWidth.Text = this.PriceBoxWidth;
         oSettings.ctlTotalRowBackColor.Color = this.TotalRowBackColor;
         oSettings.ctlPriceAdjustmentWarningColor.Color = PriceAdjustmentWarningColor;

         // TopPanel and BottomPanel are CFormattedText with a single Alignment, so they get only a
         // horizontal combo. The left and right panels are CPanel, with separate horizontal and
         // vertical alignments and a width.
         oSettings.ctlTopPanelText.Text = this.TopPanel.Text;
         oSettings.cboTopPanelHorizontalPosition.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboTopPanelHorizontalPosition.SelectedIndex = EAlign.EnumToLcrOption(this.TopPanel.Alignment);

         oSettings.ctlBottomPanelText.Text = this.BottomPanel.Text;
         oSettings.cboBottomPanelHorizontalPosition.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboBottomPanelHorizontalPosition.SelectedIndex = EAlign.EnumToLcrOption(this.BottomPanel.Alignment);

         oSettings.ctlLeftPanelText.Text = this.LeftPanel.Text;
         oSettings.cboLeftPanelHorizontalPosition.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboLeftPanelHorizontalPosition.SelectedIndex = EAlign.EnumToLcrOption(this.LeftPanel.HAlignment);
         // The vertical position uses the Tcb option list and its own
         // EnumToTcbOption/TcbOptionToEnum pair. It is separate from the Lcr list used for every
         // horizontal choice, so the two must not be mixed on one combo.
         oSettings.cboLeftPanelVerticalPosition.Items.AddRange(EAlign.GetTcbOptions());
         oSettings.cboLeftPanelVerticalPosition.SelectedIndex = EAlign.EnumToTcbOption(this.LeftPanel.VAlignment);
         oSettings.ctlLeftPanelWidth.Text = this.LeftPanel.Width;

         oSettings.ctlRightPanelText.Text = this.RightPanel.Text;
         oSettings.cboRightPanelHorizontalPosition.Items.AddRange(EAlign.GetLcrOptions());
         oSettings.cboRightPanelHorizontalPosition.SelectedIndex = EAlign.EnumToLcrOption(this.RightPanel.HAlignment);
         oSettings.cboRightPanelVerticalPosition.Items.AddRange(EAlign.GetTcbOptions());
         oSettings.cboRightPanelVerticalPosition.SelectedIndex = EAlign.EnumToTcbOption(this.RightPanel.VAlignment);
         oSettings.ctlRightPanelWidth.Text = this.RightPanel.Width;
      }

      /// <summary>
      /// Saves the controls in the settings UI
      /// </summary>
      /// <param name="ctlSettingsUI">The settings UI</param>
      void IAcbcQuestionTemplate.Save(UserControl ctlSettingsUI)
      {
         // Save mirrors Populate field by field. A field added to one must be added to the other,
         // or its edits are never shown or are silently lost. Save does not call Verify, so a
         // caller that must refuse bad widths runs Verify first.
         AcbcByoSettings oSettings = (AcbcByoSettings)ctlSettingsUI;

         // Each combo's SelectedIndex goes through the matching OptionToEnum helper, which is the
         // reverse of the EnumToOption call in Populate.
         this.Layout = EInputType.OptionToEnum(oSettings.cboLayout.SelectedIndex);
         this.QuestionWidth = oSettings.txtQuestionWidth.Text;
         this.TaskWidth = oSettings.txtTaskWidth.Text;
         this.TaskAlign = EAlign.LcrOptionToEnum(oSettings.cboTaskAlign.SelectedIndex);
         this.CellPadding = oSettings.txtCellPadding.Text;
         this.CellBorder = oSettings.txtCellBorder.Text;
         this.ConceptBorder = oSettings.txtConceptBorder.Text;
         this.HeaderRowBackColor = oSettings.ctlHeaderRowBackColor.Color;
         this.ProhibErrorColor = oSettings.ctlProhibErrorColor.Color;

         this.ShowAttributeColumn = EYesNo.OptionToEnum(oSettings.cboShowAttributeColumn.SelectedIndex);
         this.AttColLabel = oSettings.ctlAttColLabel.Text;
         this.AttColLabelAlign = EAlign.LcrOptionToEnum(oSettings.cboAttColLabelAlign.SelectedIndex);
         this.AttColWidth = oSettings.ctlAttColWidth.Text;
         this.AttLabels = oSettings.ctlAttLabels.FormattedText;

         this.LevColLabel = oSettings.ctlLevColLabel.Text;
         this.LevColLabelAlign = EAlign.LcrOptionToEnum(oSettings.cboLevColLabelAlign.SelectedIndex);
         this.LevDefaultText = oSettings.ctlLevDefaultText.Text;
         this.LevLabels = oSettings.ctlLevLabels.FormattedText;

         this.PriceColLabel = oSettings.ctlPriceColLabel.Text;
         this.PriceColLabelAlign = EAlign.LcrOptionToEnum(oSettings.cboPriceColLabelAlign.SelectedIndex);
         this.PositivePrice = oSettings.ctlPositivePrice.Text;
         this.NegativePrice = oSettings.ctlNegativePrice.Text;
         this.NeutralPrice = oSettings.ctlNeutralPrice.Text;
         this.TotalLabel = oSettings.ctlTotalLabel.Text;
         this.PriceBoxWidth = oSettings.ctlPriceBoxWidth.Text;
         this.TotalRowBackColor = oSettings.ctlTotalRowBackColor.Color;
         this.PriceAdjustmentWarningColor = oSettings.ctlPriceAdjustmentWarningColor.Color;

         // Panel text, alignment and width are written into the existing panel objects instead of
         // replacing them. Any panel data this control does not expose stays on the object as it
         // was.
         this.TopPanel.Text = oSettings.ctlTopPanelText.Text;
         this.TopPanel.Alignment = EAlign.LcrOptionToEnum(oSettings.cboTopPanelHorizontalPosition.SelectedIndex);
         this.BottomPanel.Text = oSettings.ctlBottomPanelText.Text;
         this.BottomPanel.Alignment = EAlign.LcrOptionToEnum(oSettings.cboBottomPanelHorizontalPosition.SelectedIndex);

         this.LeftPanel.Text = oSettings.ctlLeftPanelText.Text;
         this.LeftPanel.HAlignment = EAlign.LcrOptionToEnum(oSettings.cboLeftPanelHorizontalPosition.SelectedIndex);
         this.LeftPanel.VAlignment = EAlign.TcbOptionToEnum(oSettings.cboLeftPanelVerticalPosition.SelectedIndex);
         this.LeftPanel.Width = oSettings.ctlLeftPanelWidth.Text;

         this.RightPanel.Text = oSettings.ctlRightPanelText.Text;
         this.RightPanel.HAlignment = EAlign.LcrOptionToEnum(oSettings.cboRightPanelHorizontalPosition.SelectedIndex);
         this.RightPanel.VAlignment = EAlign.TcbOptionToEnum(oSettings.cboRightPanelVerticalPosition.SelectedIndex);
         this.RightPanel.Width = oSettings.ctlRightPanelWidth.Text;
      }

      /// <summary>
      /// Load control properties from the global form settings
      /// </summary>
      /// <param name="ctlSettingsUI">The settings UI</param>
      /// <param name="strSection">The section</param>
      /// <param name="strControlId">The control id</param>
      void IAcbcQuestionTemplate.LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
      {
         // Collapsed states are restored only when global form settings exist. Otherwise every
         // group keeps whatever state the control starts with.
         if (CGlobalVariables.Singleton.FormSettings != null)
         {
            AcbcByoSettings oSettings = (AcbcByoSettings)ctlSettingsUI;
            // A missing key falls back to false, which opens the group. These eight keys must
            // match those written by SaveControlProperties exactly, or a group reopens on every
            // visit.
            oSettings.groupAttributeLabelsDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoAttributeLabelsDisplayClosed", false);
            oSettings.groupPriceDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoPriceDisplayClosed", false);
            oSettings.groupQuestionFormat.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoQuestionFormatClosed", false);
            oSettings.groupLevelDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoLevelDisplayClosed", false);
            oSettings.groupTopPanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoTopPanelClosed", false);
            oSettings.groupRightPanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoRightPanelClosed", false);
            oSettings.groupLeftPanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoLeftPanelClosed", false);
            oSettings.groupBottomPanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcByoBottomPanelClosed", false);
         }
      }

      /// <summary>
      /// Save the control properties to the global form settings
      /// </summary>
      /// <param name="ctlSettingsUI">The settings UI</param>
      /// <param name="strSection">The section</param>
      /// <param name="strControlId">The control id</param>
      void IAcbcQuestionTemplate.SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
      {
         // The stored settings are reloaded first, then the eight collapsed flags are set under
         // the same keys LoadControlProperties reads, and then everything is saved in one call.
         AcbcByoSettings oSettings = (AcbcByoSettings)ctlSettingsUI;
         CGlobalVariables.Singleton.FormSettings.Load();
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoAttributeLabelsDisplayClosed", oSettings.groupAttributeLabelsDisplay.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoPriceDisplayClosed", oSettings.groupPriceDisplay.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoQuestionFormatClosed", oSettings.groupQuestionFormat.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoLevelDisplayClosed", oSettings.groupLevelDisplay.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoTopPanelClosed", oSettings.groupTopPanel.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoRightPanelClosed", oSettings.groupRightPanel.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoLeftPanelClosed", oSettings.groupLeftPanel.Closed);
         CGlobalVariables.Singleton.FormSettings.SetSetting<bool>("AcbcByoBottomPanelClosed", oSettings.groupBottomPanel.Closed);
         CGlobalVariables.Singleton.FormSettings.Save();
      }

      /// <summary>
      /// Verify question
      /// </summary>
      /// <param name="ctlSettingsUI">The settings UI</param>
      /// <param name="oFailedControl">The control that failed verification</param>
      /// <param name="strReasonFailed">The reason it failed</param>
      /// <returns>true if success, false otherwise</returns>
      bool IAcbcQuestionTemplate.Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed)
      {
         // One validator instance is reused for both checks, so its settings carry over.
         // AllowEmpty true, AllowNegative false and AllowDecimal false apply to both fields, and
         // only AllowScript is switched before the second check.
         AcbcByoSettings oSettings = (AcbcByoSettings)ctlSettingsUI;
         NumericValidator oValidator = new NumericValidator();

         // Attribute Labels Display section
         oValidator.AllowEmpty = true;
         // The attribute column width must be empty or a whole, non-negative number from 0 to 100.
         // For example, "35" and "" pass, while "-5", "12.5" and "150" fail and stop the method
         // here.
         oValidator.AllowNegative = false;
         oValidator.AllowDecimal = false;
         oValidator.AllowScript = false;
         // The text is checked as typed in the control, not the stored AttColWidth, because Save
         // may not have run yet.
         oValidator.Text = oSettings.ctlAttColWidth.Text;
         oValidator.Description = oSettings.lblAttColWidth.Text;
         if(!oValidator.VerifyBetween(0, 100))
         {
            // On failure the containing group is expanded before the control is handed back, so
            // the field is visible when the caller focuses it. The method returns at the first
            // failure, so at most one problem is reported per call.
            oSettings.groupAttributeLabelsDisplay.Closed = false;
            oFailedControl = oSettings.ctlAttColWidth;
            // LastError from the validator becomes the caller's message. Both ref parameters are
            // written only on a failed check.
            strReasonFailed = oValidator.LastError;
            return false;
         }

         // Price Display section
         oValidator.AllowScript = true;
         // With AllowScript now true, the price box width may hold script text, which GetQstObject
         // later passes through ScriptMethods.STEP. Numeric input still has to be a whole number
         // from 0 to 1000, and empty is still allowed.
         oValidator.Text = oSettings.ctlPriceBoxWidth.Text;
         oValidator.Description = oSettings.lblPriceBoxWidth.Text;
         if (!oValidator.VerifyBetween(0, 1000))
         {
            // This mirrors the first check: it opens the price group, reports the width control
            // and returns false.
            oSettings.groupPriceDisplay.Closed = false;
            oFailedControl = oSettings.ctlPriceBoxWidth;
            strReasonFailed = oValidator.LastError;
            return false;
         }

         // Reached only when both fields pass. In that case oFailedControl and strReasonFailed
         // keep the values the caller passed in.
         return true;
      }

      #endregion

      /// <summary>
      /// Width left and right attributes
      /// </summary>
      public string AttColWidth { get; set; }

      /// <summary>
      /// Attribute column Label
      /// </summary>
      public string AttColLabel { get; set; }

      /// <summary>
      /// Attribute label align
      /// </summary>
      public EAlign.Enum AttColLabelAlign { get; set; }

      /// <summary>
      /// Attribute labels
      /// </summary>
      public CFormattedText AttLabels { get; set; }

      /// <summary>
      /// Text of the panel below the task
      /// </summary>
      public CFormattedText BottomPanel { get; set; }

      /// <summary>
      /// The cell border
      /// </summary>
      public string CellBorder { get; set; }

      /// <summary>
      /// Cell Padding
      /// </summary>
      public string CellPadding { get; set; }

      /// <summary>
      /// Concept border
      /// </summary>
      public string ConceptBorder { get; set; }

      /// <summary>
      /// Error text
      /// </summary>
      public string ErrorText { get; set; }

      /// <summary>
      /// Text at the bottom of each task
      /// </summary>
      public CFormattedText FooterText { get; set; }

      /// <summary>
      /// Text at the top of each task
      /// </summary>
      public CFormattedText Header1Text { get; set; }

      /// <summary>
      /// Text at the top of the task list
      /// </summary>
      public CFormattedText Header2Text { get; set; }

      /// <summary>
      /// Header row background color
      /// </summary>
      public string HeaderRowBackColor { get; set; }

      /// <summary>
      /// Input type used to select levels
      /// </summary>
      public EInputType.Enum Layout { get; set; }

      /// <summary>
      /// Gets or sets property LeftPanel
      /// </summary>
      public CPanel LeftPanel { get; set; }

      /// <summary>
      /// Level column Label
      /// </summary>
      public string LevColLabel { get; set; }

      /// <summary>
      /// Level label align
      /// </summary>
      public EAlign.Enum LevColLabelAlign { get; set; }

      /// <summary>
      /// Default option label
      /// </summary>
      public string LevDefaultText { get; set; }

      /// <summary>
      /// Level labels
      /// </summary>
      public CFormattedText LevLabels { get; set; }

      /// <summary>
      /// Display if level has a negative price
      /// </summary>
      public string NegativePrice { get; set; }

      /// <summary>
      /// Display if attribute has 0 price
      /// </summary>
      public string NeutralPrice { get; set; }

      /// <summary>
      /// Display if level has a positive price
      /// </summary>
      public string PositivePrice { get; set; }

      /// <summary>
      /// Warning color for price adjustments
      /// </summary>
      public string PriceAdjustmentWarningColor { get; set; }

      /// <summary>
      /// Price column Label
      /// </summary>
      public string PriceColLabel { get; set; }

      /// <summary>
      /// Price label align
      /// </summary>
      public EAlign.Enum PriceColLabelAlign { get; set; }

      /// <summary>
      /// Error color for prohibitions
      /// </summary>
      public string ProhibErrorColor { get; set; }

      /// <summary>
      /// Question width
      /// </summary>
      public string QuestionWidth { get; set; }

      /// <summary>
      /// Gets or sets property RightPanel
      /// </summary>
      public CPanel RightPanel { get; set; }

      /// <summary>
      /// Show the attribute column
      /// </summary>
      public EYesNo.Enum ShowAttributeColumn { get; set; }

      /// <summary>
      /// Task alignment
      /// </summary>
      public EAlign.Enum TaskAlign { get; set; }

      /// <summary>
      /// Task width
      /// </summary>
      public string TaskWidth { get; set; }

      /// <summary>
      /// Text of the panel above the task
      /// </summary>
      public CFormattedText TopPanel { get; set; }

      /// <summary>
      /// Label of the total row
      /// </summary>
      public string TotalLabel { get; set; }

      /// <summary>
      /// Width of the price box
      /// </summary>
      public string PriceBoxWidth { get; set; }

      /// <summary>
      /// Color of the row containing totals
      /// </summary>
      public string TotalRowBackColor { get; set; }

      #endregion

      #region Operations

      #region ITranslatable Members

      /// <summary>
      /// Imports the languageaspects of a translatable object from a language file
      /// </summary>
      /// <param name="oLangFile">The language file</param>
      /// <param name="strPrefix">The prefix for language translation IDs</param>
      public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
      {
         // strHrPrefix is a string parameter, so appending here changes only the local copy and
         // the caller's prefix is untouched. The readable labels then read as the question type
         // name, " Question - ", then the field label.
         strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_BYO) + " Question - ";
         // Each call passes a translation ID, the current value and a readable label, and assigns
         // the result back. The ID must equal the one SaveToLangFile writes for the same field, or
         // that field's translation is not matched. Both methods cover the same sixteen fields.
         Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
         Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
         FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
         // ErrorText is a plain string, so the result is assigned directly. The formatted fields
         // above and the panels below go through their Text property.
         ErrorText = GlobalMethods.ImportLanguage(strPrefix + "BYOError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
         
         // Only the text of the four panels is translatable. Alignments and widths are not part of
         // the language file.
         TopPanel.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOTopPanel", TopPanel.Text, strHrPrefix + "Top Panel - ", oLangFile, dictUnusedTransIds, oCallback);
         BottomPanel.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOBottomPanel", BottomPanel.Text, strHrPrefix + "Bottom Panel - ", oLangFile, dictUnusedTransIds, oCallback);
         LeftPanel.Text = GlobalMethods.ImportLanguage(strPrefix + "BYOLeftPanel", LeftPanel.Text, strHrPrefix + "Left Panel - ", oLangFile, dictUnusedTransIds, oCallback);
         RightPanel.Text = GlobalMethods.ImportLanguage(strPrefix + "BYORightPanel", RightPanel.Text, strHrPrefix + "Right Panel - ", oLangFile, dictUnusedTransIds, oCallback);
         
         // The readable labels name the editor group and the field, and they match the labels
         // StudyVerify uses for the same fields, so messages from both sources point to the same
         // place.
         AttColLabel = GlobalMethods.ImportLanguage(strPrefix + "BYOAttColLabel", AttColLabel, strHrPrefix +
            "Attribute Labels Display - Attribute Header Label - ", oLangFile, dictUnusedTransIds, oCallback);
         LevColLabel = GlobalMethods.ImportLanguage(strPrefix + "BYOLevColLabel", LevColLabel, strHrPrefix +
            "Level Display - Level Header Label - ", oLangFile, dictUnusedTransIds, oCallback);
         LevDefaultText = GlobalMethods.ImportLanguage(strPrefix + "BYOLevDefaultText", LevDefaultText, strHrPrefix +
            "Level Display - Option Default Text - ", oLangFile, dictUnusedTransIds, oCallback);
         
         PriceColLabel = GlobalMethods.ImportLanguage(strPrefix + "BYOPriceColLabel", PriceColLabel, strHrPrefix +
            "Price Display - Price Header Label - ", oLangFile, dictUnusedTransIds, oCallback);
         PositivePrice = GlobalMethods.ImportLanguage(strPrefix + "BYOPositivePrice", PositivePrice, strHrPrefix +
            "Price Display - Positive Price Label - ", oLangFile, dictUnusedTransIds, oCallback);
         NegativePrice = GlobalMethods.ImportLanguage(strPrefix + "BYONegativePrice", NegativePrice, strHrPrefix +
            "Price Display - Negative Price Label - ", oLangFile, dictUnusedTransIds, oCallback);
         NeutralPrice = GlobalMethods.ImportLanguage(strPrefix + "BYONeutralPrice", NeutralPrice, strHrPrefix +
            "Price Display - \"No Price Change\" Label - ", oLangFile, dictUnusedTransIds, oCallback);
         TotalLabel = GlobalMethods.ImportLanguage(strPrefix + "BYOTotalLabel", TotalLabel, strHrPrefix +
            "Price Display - Total Label - ", oLangFile, dictUnusedTransIds, oCallback);
      }

      /// <summary>
      /// Exports the language aspects of a translatable object to a language file
      /// </summary>
      /// <param name="oLangFile">The language file</param>
      /// <param name="strPrefix">The prefix for language translation IDs</param>
      public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
      {
         // Writes sixteen translation units in the same ID scheme that LoadFromLangFile reads.
         // AttLabels, LevLabels and PriceBoxWidth are not written, so they do not pass through the
         // language file. oCallback is not used in this method.
         oLangFile.AddTransUnit(strPrefix + "BYOHeader1", Header1Text.Text);
         oLangFile.AddTransUnit(strPrefix + "BYOHeader2", Header2Text.Text);
         oLangFile.AddTransUnit(strPrefix + "BYOFooter", FooterText.Text);
         oLangFile.AddTransUnit(strPrefix + "BYOError", ErrorText);

         oLangFile.AddTransUnit(strPrefix + "BYOTopPanel", TopPanel.Text);
         oLangFile.AddTransUnit(strPrefix + "BYOBottomPanel", BottomPanel.Text);
         oLangFile.AddTransUnit(strPrefix + "BYOLeftPanel", LeftPanel.Text);
         oLangFile.AddTransUnit(strPrefix + "BYORightPanel", RightPanel.Text);

         oLangFile.AddTransUnit(strPrefix + "BYOAttColLabel", AttColLabel);
         oLangFile.AddTransUnit(strPrefix + "BYOLevColLabel", LevColLabel);
         oLangFile.AddTransUnit(strPrefix + "BYOLevDefaultText", LevDefaultText);
         
         oLangFile.AddTransUnit(strPrefix + "BYOPriceColLabel", PriceColLabel);
         oLangFile.AddTransUnit(strPrefix + "BYOPositivePrice", PositivePrice);
         oLangFile.AddTransUnit(strPrefix + "BYONegativePrice", NegativePrice);
         oLangFile.AddTransUnit(strPrefix + "BYONeutralPrice", NeutralPrice);
         oLangFile.AddTransUnit(strPrefix + "BYOTotalLabel", TotalLabel);
      }

      /// <summary>
      /// Gets the QstItem object for the exercise
      /// </summary>
      /// <param name="oExercise">The exercise</param>
      /// <returns>The object node</returns>
      public IQstItem GetQstObject(CSymbolTables oSymbolTables, CAcbcExercise oExercise)
      {
         // Builds a flat question object of type "ACBCBYO". Most items are added only when their
         // setting is non-empty or non-default, and several depend on the exercise as well as on
         // this template.
         CQstItemFactory oFactory = new CQstItemFactory();
         CQstObject oQstObject = new CQstObject();
         oQstObject.QstType = "ACBCBYO";

         // Any layout other than RADIO is emitted as "combo". RADIO also decides, at the end of
         // the method, whether the "levels" labels are emitted.
         if (this.Layout == EInputType.Enum.RADIO)
            oQstObject.AddItem("type", oFactory.GetNewString("radio"));
         else
            oQstObject.AddItem("type", oFactory.GetNewString("combo"));
         
         // For width, padding, border and color fields, an empty string means not set and no item
         // is written. For example, QuestionWidth "600" emits quest_width "600", while "" emits
         // nothing.
         if(this.QuestionWidth != "")
            oQstObject.AddItem("quest_width", oFactory.GetNewString(this.QuestionWidth));
         if(this.AttColWidth != "")
            oQstObject.AddItem("label_width", oFactory.GetNewString(this.AttColWidth));
         if(this.TaskWidth != "")
            oQstObject.AddItem("task_width", oFactory.GetNewString(this.TaskWidth));
         // Alignments are written as the lower-cased EnumToString name and are left out entirely
         // when DEFAULT.
         if(this.TaskAlign != EAlign.Enum.DEFAULT)
            oQstObject.AddItem("task_align", oFactory.GetNewString(EAlign.EnumToString(this.TaskAlign).ToLower()));

         if(this.CellPadding != "")
            oQstObject.AddItem("cellpadding", oFactory.GetNewString(this.CellPadding));
         if(this.CellBorder != "")
            oQstObject.AddItem("cell_border", oFactory.GetNewString(this.CellBorder));
         if(this.ConceptBorder != "")
            oQstObject.AddItem("concept_border", oFactory.GetNewString(this.ConceptBorder));
         // default_text is always written, even when LevDefaultText is empty, unlike most strings
         // here. It is passed through ScriptMethods.ESTEP with the symbol tables first.
         oQstObject.AddItem("default_text", oFactory.GetNewString(ScriptMethods.ESTEP(this.LevDefaultText, oSymbolTables)));
         if(this.ErrorText != "")
            oQstObject.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorText, oSymbolTables)));
         // Worked case: an exercise with no SUMMED_PRICE attribute makes
         // IncludeQstObjectPriceColumn return false, so remove_price_column is set to 1. The same
         // happens when every price is zero or blank.
         if(!IncludeQstObjectPriceColumn(oExercise))
            oQstObject.AddItem("remove_price_column", oFactory.GetNewLong(1));
         if(this.ProhibErrorColor != "")
            oQstObject.AddItem("prohibitions_error_color", oFactory.GetNewString(this.ProhibErrorColor));
         // Needs all three conditions: a SUMMED_PRICE attribute, at least one price adjustment,
         // and a non-empty color. For example, a color set with zero adjustments writes nothing.
         if(oExercise.AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE) &&
            oExercise.AttributeListManager.PriceAdjustments.Count > 0 &&
            this.PriceAdjustmentWarningColor != "")
            oQstObject.AddItem("cond_price_warning_color", oFactory.GetNewString(this.PriceAdjustmentWarningColor));
         if(this.HeaderRowBackColor != "")
            oQstObject.AddItem("column_headers_bgcolor", oFactory.GetNewString(this.HeaderRowBackColor));
         if(this.TotalRowBackColor != "")
            oQstObject.AddItem("total_row_bgcolor", oFactory.GetNewString(this.TotalRowBackColor));

         // Attribute labels section
         if((ShowAttributeColumn == EYesNo.Enum.DEFAULT && oExercise.ShowAttLabels) || ShowAttributeColumn == EYesNo.Enum.YES)
         {
            // Attribute column header
            if (AttColLabel != "")
            {
               // This block runs when ShowAttributeColumn is YES, or when it is DEFAULT and the
               // exercise's ShowAttLabels is true. The header and its alignment need a non-empty
               // AttColLabel, while the "labels" item is always written once the block runs.
               oQstObject.AddItem("attributes_header", oFactory.GetNewString(ScriptMethods.ESTEP(this.AttColLabel, oSymbolTables)));

               if (this.AttColLabelAlign != EAlign.Enum.DEFAULT)
                  oQstObject.AddItem("attributes_header_align", oFactory.GetNewString(EAlign.EnumToString(this.AttColLabelAlign).ToLower()));
            }

            // Attribute labels
            oQstObject.AddItem("labels", this.AttLabels.GetQstObjectFlagFormat(oSymbolTables));
         }

         // Level column header
         if (LevColLabel != "")
         {
            // The level header does not depend on the attribute column setting. It is written
            // whenever LevColLabel is non-empty, with its alignment only when that is not DEFAULT.
            oQstObject.AddItem("levels_header", oFactory.GetNewString(ScriptMethods.ESTEP(this.LevColLabel, oSymbolTables)));

            if (this.LevColLabelAlign != EAlign.Enum.DEFAULT)
               oQstObject.AddItem("levels_header_align", oFactory.GetNewString(EAlign.EnumToString(this.LevColLabelAlign).ToLower()));
         }

         // Price column section
         if(oExercise.AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
         {
            // The price section depends only on a SUMMED_PRICE attribute existing, not on
            // IncludeQstObjectPriceColumn. With such an attribute but all prices zero, both
            // remove_price_column and these price items are written.
            if (this.TotalLabel != "")
            {
               oQstObject.AddItem("total_text", oFactory.GetNewString(ScriptMethods.ESTEP(this.TotalLabel, oSymbolTables)));
            }

            if (this.PriceBoxWidth != "")
            {
               // The price box width goes through ScriptMethods.STEP, while the text labels in
               // this section go through ESTEP.
               oQstObject.AddItem("price_box_width",
                  oFactory.GetNewString(ScriptMethods.STEP(this.PriceBoxWidth, oSymbolTables)));
            }

            if (this.PriceColLabel != "")
            {
               // The price header alignment is nested inside the label check, so an alignment set
               // on an empty PriceColLabel is not emitted.
               oQstObject.AddItem("price_header", oFactory.GetNewString(ScriptMethods.ESTEP(this.PriceColLabel, oSymbolTables)));

               if (this.PriceColLabelAlign != EAlign.Enum.DEFAULT)
                  oQstObject.AddItem("price_header_align", oFactory.GetNewString(EAlign.EnumToString(this.PriceColLabelAlign).ToLower()));
            }

            // Price level labels
            if (this.PositivePrice != "")
               oQstObject.AddItem("positive_level_price", oFactory.GetNewString(ScriptMethods.ESTEP(this.PositivePrice, oSymbolTables)));
            // Each price label is dropped on its own when empty. NeutralPrice defaults to "", so
            // by default only the positive and negative labels appear.
            if (this.NegativePrice != "")
               oQstObject.AddItem("negative_level_price", oFactory.GetNewString(ScriptMethods.ESTEP(this.NegativePrice, oSymbolTables)));
            if (this.NeutralPrice != "")
               oQstObject.AddItem("neutral_level_price", oFactory.GetNewString(ScriptMethods.ESTEP(this.NeutralPrice, oSymbolTables)));
         }

         // The headers and footer are always written through GetQstObjectTextFormat, even when
         // empty. The top and bottom panels use GetQstObjectFlagTextFormat, and only when
         // IncludePanelInQstObject allows them.
         oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
         oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
         oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

         // Panels around the task
         if (IncludePanelInQstObject(EConditionalTextPosition.Enum.TOP, this.TopPanel.Text, oExercise.AttributeListManager.CondRelManager))
            oQstObject.AddItem("task_header", TopPanel.GetQstObjectFlagTextFormat(oSymbolTables));

         // Worked case: BottomPanel text is empty, but one conditional relationship has
         // DisplayInByo true with position BOTTOM. IncludePanelInQstObject returns true, so
         // task_footer is still written from the empty panel.
         if (IncludePanelInQstObject(EConditionalTextPosition.Enum.BOTTOM, this.BottomPanel.Text, oExercise.AttributeListManager.CondRelManager))
            oQstObject.AddItem("task_footer", BottomPanel.GetQstObjectFlagTextFormat(oSymbolTables));

         // The left and right panels are CPanel and emit their own GetQstObject result, not the
         // flag text format used for the top and bottom panels.
         if (IncludePanelInQstObject(EConditionalTextPosition.Enum.RIGHT, this.RightPanel.Text, oExercise.AttributeListManager.CondRelManager))
            oQstObject.AddItem("task_right_panel", RightPanel.GetQstObject(oSymbolTables));

         if (IncludePanelInQstObject(EConditionalTextPosition.Enum.LEFT, this.LeftPanel.Text, oExercise.AttributeListManager.CondRelManager))
            oQstObject.AddItem("task_left_panel", LeftPanel.GetQstObject(oSymbolTables));

         // Level labels
         if (this.Layout == EInputType.Enum.RADIO)
            oQstObject.AddItem("levels", this.LevLabels.GetQstObjectFlagFormat(oSymbolTables));
         
         // The returned object reflects the exercise at call time, so it has to be rebuilt after
         // attributes, prices or conditional relationships change.
         return oQstObject;
      }

      /// <summary>
      /// Determine whether to include panel in question
      /// </summary>
      /// <param name="enumPanelPosition">The panel position</param>
      /// <param name="strPanelText">The panel text</param>
      /// <param name="oCondRelMgr">The conditional relationship manager</param>
      /// <returns>True if yes, false otherwise</returns>
      private static bool IncludePanelInQstObject(
         EConditionalTextPosition.Enum enumPanelPosition,
         string strPanelText,
         CCondRelManager oCondRelMgr)
      {
         // Non-empty text includes the panel at once. Otherwise the panel is included only if a
         // conditional relationship is shown in the BYO question at this position, and with empty
         // text and no such relationship the result is false.
         if(strPanelText != "")
            return true;

         for(int x = 0; x < oCondRelMgr.Count; x++)
         {
            // Every entry is cast to CCondDisplayAcbc, so an entry of any other type throws
            // InvalidCastException.
            CCondDisplayAcbc oCond = (CCondDisplayAcbc)oCondRelMgr[x];
            if(oCond.DisplayInByo && oCond.DisplayInByoPosition == enumPanelPosition)
                  return true;
         }
         return false;
      }

      /// <summary>
      /// Determine whether to include price column in CSS object
      /// </summary>
      /// <param name="oExercise">The exercise</param>
      /// <returns>True if yes, false otherwise</returns>
      private static bool IncludeQstObjectPriceColumn(CAcbcExercise oExercise)
      {
         // The price column is needed only when a SUMMED_PRICE attribute exists and at least one
         // price is meaningful. Price adjustments are checked first, then the level prices of ACBC
         // attributes, and the first hit returns true.
         if(oExercise.AttributeListManager.Attributes.AttributeTypeExists(EAttributeType.Enum.SUMMED_PRICE))
         {
            for(int x = 0; x < oExercise.AttributeListManager.PriceAdjustments.Count; x++)
            {
               // Trimmed before testing. For example, "0" and " 0.00 " parse to zero and are
               // skipped, "" is skipped, "12" returns true, and non-blank text that does not parse
               // as a number, such as "abc", also returns true.
               string strPrice = oExercise.AttributeListManager.PriceAdjustments[x].Price.Trim();
               double dblPrice;
               if(GlobalMethods.IsDouble(strPrice, out dblPrice, false))
               {
                  if(dblPrice != 0)
                     return true;
               }
               else if(strPrice != "")
                  return true;
            }

            for(int x = 0; x < oExercise.AttributeListManager.Attributes.Count; x++)
            {
               // Only attributes of type ACBC are cast to CAcbcAttribute, so other attribute types
               // in the list are passed over without a cast.
               IAttribute oAtt = oExercise.AttributeListManager.Attributes[x];
               if(oAtt.AttributeType == EAttributeType.Enum.ACBC &&
                  ((CAcbcAttribute)oAtt).HasNonZeroLevelPrices())
                  return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Loads the object from a study file
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      public override void Load(CStudyFile oStudyFile)
      {
         // The block starts with a version line. 4 is read directly, 1 to 3 go through a converter
         // after the user's consent, and anything else aborts the load.
         int version = oStudyFile.Stream.ReadLineInt32();
         switch (version)
         {
            case 4:
               ReadStudyFileCurrentVersion(oStudyFile);
               break;
            case 3:
               // Each older version first asks ShouldConvert. A refusal throws
               // StudyConversionCancelException, so the load stops before anything from this block
               // is read.
               if (oStudyFile.ShouldConvert() == false)
                  throw new StudyConversionCancelException("The study load has been canceled.");

               ReadStudyFileVersion3(oStudyFile);
               break;
            case 2:
               if (oStudyFile.ShouldConvert() == false)
                  throw new StudyConversionCancelException("The study load has been canceled.");

               ReadStudyFileVersion2(oStudyFile);
               break;
            case 1:
               if (oStudyFile.ShouldConvert() == false)
                  throw new StudyConversionCancelException("The study load has been canceled.");

               ReadStudyFileVersion1(oStudyFile);
               break;
            default:
               // An unknown version, such as 0 or 5, throws and reports the stream's current line.
               throw new Exception(
                  string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
         }
      }

      /// <summary>
      /// Saves the object to a study file
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      public override void Save(CStudyFile oStudyFile)
      {
         // Writes the version and then every field in exactly the order
         // ReadStudyFileCurrentVersion reads them. Each WriteLine pairs with ReadLine or
         // ReadLineInt32, and each WriteTextBlock pairs with ReadTextBlock, so reordering or
         // switching either side misreads every later field.
         oStudyFile.Stream.WriteLine(CurrentVersion);

         // Enums are written as their integer values, so renumbering any of these enums changes
         // the meaning of saved studies.
         oStudyFile.Stream.WriteLine((int)this.Layout);
         oStudyFile.Stream.WriteLine((int)this.TaskAlign);
         oStudyFile.Stream.WriteLine((int)this.ShowAttributeColumn);
         oStudyFile.Stream.WriteLine(this.AttColWidth);
         oStudyFile.Stream.WriteLine(this.QuestionWidth);
         oStudyFile.Stream.WriteLine(this.TaskWidth);
         oStudyFile.Stream.WriteLine(this.ConceptBorder);
         oStudyFile.Stream.WriteLine(this.CellBorder);
         oStudyFile.Stream.WriteLine(this.CellPadding);

         // The nested objects write their own blocks. Their Load calls must sit at the same
         // position in the reader.
         this.AttLabels.Save(oStudyFile);
         this.LevLabels.Save(oStudyFile);

         // Labels are written as text blocks, while widths and colors are written as single lines.
         // The reader has to use the same call for each field.
         oStudyFile.Stream.WriteTextBlock(this.AttColLabel);
         oStudyFile.Stream.WriteLine((int)this.AttColLabelAlign);
         oStudyFile.Stream.WriteLine(this.HeaderRowBackColor);


         oStudyFile.Stream.WriteTextBlock(this.LevColLabel);
         oStudyFile.Stream.WriteLine((int)this.LevColLabelAlign);
         oStudyFile.Stream.WriteTextBlock(this.LevDefaultText);

         oStudyFile.Stream.WriteTextBlock(this.PriceColLabel);
         oStudyFile.Stream.WriteLine((int)this.PriceColLabelAlign);
         oStudyFile.Stream.WriteTextBlock(this.NegativePrice);
         oStudyFile.Stream.WriteTextBlock(this.NeutralPrice);
         oStudyFile.Stream.WriteTextBlock(this.PositivePrice);

         oStudyFile.Stream.WriteLine(this.ProhibErrorColor);
         oStudyFile.Stream.WriteTextBlock(this.TotalLabel);
         oStudyFile.Stream.WriteLine(this.TotalRowBackColor);
         // PriceBoxWidth is written as a text block, not a line, unlike the other widths, and is
         // read back with ReadTextBlock.
         oStudyFile.Stream.WriteTextBlock(this.PriceBoxWidth);
         oStudyFile.Stream.WriteLine(this.PriceAdjustmentWarningColor);

         this.FooterText.Save(oStudyFile);
         this.Header1Text.Save(oStudyFile);
         this.Header2Text.Save(oStudyFile);
         this.TopPanel.Save(oStudyFile);
         this.BottomPanel.Save(oStudyFile);
         this.LeftPanel.Save(oStudyFile);
         this.RightPanel.Save(oStudyFile);
         // ErrorText comes last, as a single line, after the seven nested objects.
         oStudyFile.Stream.WriteLine(this.ErrorText);
      }

      /// <summary>
      /// Used to serialize a CAcbcByoTemplate object
      /// </summary>
      /// <param name="info">Serialization information</param>
      /// <param name="context">Streaming context</param>
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         // Every key written here must be read under the same name by the serialization
         // constructor. Enum values are stored with their own types and read back with typeof on
         // the same enum.
         info.AddValue("AttColLabelAlign", this.AttColLabelAlign);
         info.AddValue("Layout", this.Layout);
         info.AddValue("LevColLabelAlign", this.LevColLabelAlign);
         info.AddValue("PriceColLabelAlign", this.PriceColLabelAlign);
         info.AddValue("TaskAlign", this.TaskAlign);
         info.AddValue("ShowAttributeColumn", this.ShowAttributeColumn);

         info.AddValue("AttColWidth", this.AttColWidth);
         info.AddValue("CellBorder", this.CellBorder);
         info.AddValue("CellPadding", this.CellPadding);
         info.AddValue("ConceptBorder", this.ConceptBorder);
         info.AddValue("QuestionWidth", this.QuestionWidth);
         info.AddValue("TaskWidth", this.TaskWidth);

         // The nested CFormattedText and CPanel objects are added whole, so they must themselves
         // be serializable for this call to succeed.
         info.AddValue("AttLabels", this.AttLabels);
         info.AddValue("LevLabels", this.LevLabels);
         info.AddValue("ErrorText", this.ErrorText);
         info.AddValue("FooterText", this.FooterText);
         info.AddValue("Header1Text", this.Header1Text);
         info.AddValue("Header2Text", this.Header2Text);
         info.AddValue("TopPanel", this.TopPanel);
         info.AddValue("BottomPanel", this.BottomPanel);
         info.AddValue("LeftPanel", this.LeftPanel);
         info.AddValue("RightPanel", this.RightPanel);

         info.AddValue("AttColLabel", this.AttColLabel);
         info.AddValue("HeaderRowBackColor", this.HeaderRowBackColor);

         info.AddValue("LevColLabel", this.LevColLabel);
         info.AddValue("LevDefaultText", this.LevDefaultText);

         info.AddValue("PriceColLabel", this.PriceColLabel);
         info.AddValue("NegativePrice", this.NegativePrice);
         info.AddValue("NeutralPrice", this.NeutralPrice);
         info.AddValue("PositivePrice", this.PositivePrice);
         info.AddValue("PriceAdjustmentWarningColor", this.PriceAdjustmentWarningColor);

         info.AddValue("ProhibErrorColor", this.ProhibErrorColor);
         info.AddValue("TotalLabel", this.TotalLabel);
         info.AddValue("TotalRowBackColor", this.TotalRowBackColor);

         info.AddValue("PriceBoxWidth", this.PriceBoxWidth);
      }

      /// <summary>
      /// Current version load
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
      {
         // Mirrors Save line for line, and a change to one needs the same change in the other. The
         // integer-to-enum casts do no range check, so an out-of-range integer becomes an
         // undefined enum value.
         this.Layout = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
         this.TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
         this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
         this.AttColWidth = oStudyFile.Stream.ReadLine();
         this.QuestionWidth = oStudyFile.Stream.ReadLine();
         this.TaskWidth = oStudyFile.Stream.ReadLine();
         this.ConceptBorder = oStudyFile.Stream.ReadLine();
         this.CellBorder = oStudyFile.Stream.ReadLine();
         this.CellPadding = oStudyFile.Stream.ReadLine();

         // AttLabels and LevLabels load into the existing objects, which must already exist, as
         // they do after the parameterless constructor.
         this.AttLabels.Load(oStudyFile);
         this.LevLabels.Load(oStudyFile);

         this.AttColLabel = oStudyFile.Stream.ReadTextBlock();
         this.AttColLabelAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
         this.HeaderRowBackColor = oStudyFile.Stream.ReadLine();

         this.LevColLabel = oStudyFile.Stream.ReadTextBlock();
         this.LevColLabelAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
         this.LevDefaultText = oStudyFile.Stream.ReadTextBlock();

         this.PriceColLabel = oStudyFile.Stream.ReadTextBlock();
         this.PriceColLabelAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
         this.NegativePrice = oStudyFile.Stream.ReadTextBlock();
         this.NeutralPrice = oStudyFile.Stream.ReadTextBlock();
         this.PositivePrice = oStudyFile.Stream.ReadTextBlock();

         this.ProhibErrorColor = oStudyFile.Stream.ReadLine();
         this.TotalLabel = oStudyFile.Stream.ReadTextBlock();
         this.TotalRowBackColor = oStudyFile.Stream.ReadLine();
         this.PriceBoxWidth = oStudyFile.Stream.ReadTextBlock();
         this.PriceAdjustmentWarningColor = oStudyFile.Stream.ReadLine();

         this.FooterText.Load(oStudyFile);
         this.Header1Text.Load(oStudyFile);
         this.Header2Text.Load(oStudyFile);
         this.TopPanel.Load(oStudyFile);
         this.BottomPanel.Load(oStudyFile);
         this.LeftPanel.Load(oStudyFile);
         this.RightPanel.Load(oStudyFile);
         this.ErrorText = oStudyFile.Stream.ReadLine();
      }

      /// <summary>
      /// Version 1
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      private void ReadStudyFileVersion1(CStudyFile oStudyFile)
      {
         // The version 1 layout opens with a boolean that is read and discarded. Every discarded
         // read still advances the stream, so later fields line up. The matching properties, such
         // as TaskAlign, the widths, colors and alignments, keep the values they had before Load.
         oStudyFile.Stream.ReadLineBoolean();
         this.Layout = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();

         // The two label objects come after nine values in this version, the same place as in the
         // current format.
         this.AttLabels.Load(oStudyFile);
         this.LevLabels.Load(oStudyFile);

         this.AttColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLine();

         this.LevColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.LevDefaultText = oStudyFile.Stream.ReadTextBlock();

         this.PriceColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.NegativePrice = oStudyFile.Stream.ReadTextBlock();
         this.NeutralPrice = oStudyFile.Stream.ReadTextBlock();
         this.PositivePrice = oStudyFile.Stream.ReadTextBlock();

         // Two single lines are consumed here, where the current format has ProhibErrorColor. A
         // third line after TotalLabel is also consumed.
         oStudyFile.Stream.ReadLine();
         oStudyFile.Stream.ReadLine();
         this.TotalLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLine();
         this.PriceBoxWidth = oStudyFile.Stream.ReadTextBlock();

         NumericValidator oValidator = new NumericValidator();
         oValidator.AllowScript = false;
         oValidator.Text = this.PriceBoxWidth;
         if (oValidator.Verify())
         {
            this.PriceBoxWidth = "";
         }
         
         // Version 1 ends after the three header and footer blocks. The four panels and ErrorText
         // are not read and keep their prior values.
         this.FooterText.Load(oStudyFile);
         this.Header1Text.Load(oStudyFile);
         this.Header2Text.Load(oStudyFile);
      }

      /// <summary>
      /// Version 2
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      private void ReadStudyFileVersion2(CStudyFile oStudyFile)
      {
         // Version 2 differs from version 1 in three ways: it has no leading boolean, it has one
         // more discarded integer after ShowAttributeColumn, and it has one extra discarded line
         // before the footer. It reads the four panels but not ErrorText.
         this.Layout = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();

         this.AttLabels.Load(oStudyFile);
         this.LevLabels.Load(oStudyFile);

         this.AttColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLine();

         this.LevColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.LevDefaultText = oStudyFile.Stream.ReadTextBlock();

         this.PriceColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.NegativePrice = oStudyFile.Stream.ReadTextBlock();
         this.NeutralPrice = oStudyFile.Stream.ReadTextBlock();
         this.PositivePrice = oStudyFile.Stream.ReadTextBlock();

         oStudyFile.Stream.ReadLine();
         oStudyFile.Stream.ReadLine();
         this.TotalLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLine();
         this.PriceBoxWidth = oStudyFile.Stream.ReadTextBlock();

         NumericValidator oValidator = new NumericValidator();
         oValidator.AllowScript = false;
         oValidator.Text = this.PriceBoxWidth;
         if (oValidator.Verify())
         {
            this.PriceBoxWidth = "";
         }

         // This extra line sits between PriceBoxWidth and the footer, where the current format
         // places PriceAdjustmentWarningColor. It is read only to keep the stream aligned.
         oStudyFile.Stream.ReadLine();

         this.FooterText.Load(oStudyFile);
         this.Header1Text.Load(oStudyFile);
         this.Header2Text.Load(oStudyFile);
         this.TopPanel.Load(oStudyFile);
         this.BottomPanel.Load(oStudyFile);
         this.LeftPanel.Load(oStudyFile);
         this.RightPanel.Load(oStudyFile);
      }

      /// <summary>
      /// Version 3
      /// </summary>
      /// <param name="oStudyFile">The study file</param>
      private void ReadStudyFileVersion3(CStudyFile oStudyFile)
      {
         // Version 3 matches version 2 except for two things: the second and third discarded
         // values after ShowAttributeColumn are read as lines rather than integers, and ErrorText
         // is read at the end.
         this.Layout = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         // Read with ReadLine because these two entries are not parsed as integers in this
         // version. ReadLineInt32 here would fail or misalign the stream.
         oStudyFile.Stream.ReadLine();
         oStudyFile.Stream.ReadLine();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLineInt32();

         this.AttLabels.Load(oStudyFile);
         this.LevLabels.Load(oStudyFile);

         this.AttColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         oStudyFile.Stream.ReadLine();

         this.LevColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.LevDefaultText = oStudyFile.Stream.ReadTextBlock();

         this.PriceColLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLineInt32();
         this.NegativePrice = oStudyFile.Stream.ReadTextBlock();
         this.NeutralPrice = oStudyFile.Stream.ReadTextBlock();
         this.PositivePrice = oStudyFile.Stream.ReadTextBlock();

         oStudyFile.Stream.ReadLine();
         oStudyFile.Stream.ReadLine();
         this.TotalLabel = oStudyFile.Stream.ReadTextBlock();
         oStudyFile.Stream.ReadLine();
         this.PriceBoxWidth = oStudyFile.Stream.ReadTextBlock();

         NumericValidator oValidator = new NumericValidator();
         oValidator.AllowScript = false;
         oValidator.Text = this.PriceBoxWidth;
         if (oValidator.Verify())
         {
            this.PriceBoxWidth = "";
         }

         oStudyFile.Stream.ReadLine();

         this.FooterText.Load(oStudyFile);
         this.Header1Text.Load(oStudyFile);
         this.Header2Text.Load(oStudyFile);
         this.TopPanel.Load(oStudyFile);
         this.BottomPanel.Load(oStudyFile);
         this.LeftPanel.Load(oStudyFile);
         this.RightPanel.Load(oStudyFile);
         // ErrorText is restored only from version 3 onward. Versions 1 and 2 leave it as it was
         // before Load.
         this.ErrorText = oStudyFile.Stream.ReadLine();
      }
      
      /// <summary>
      /// Perform a study verification
      /// </summary>
      /// <param name="oStudy">The study</param>
      /// <param name="oSymbolTables">The symbol tables</param>
      /// <param name="oResults">The results collection</param>
      /// <param name="strPrefix">The prefix</param>
      public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
      {
         // As in LoadFromLangFile, the prefix change stays local. The nested texts and panels
         // check themselves, and the string fields are checked with VerifyScriptInText under
         // labels that match the translation labels, so results point to the editor field.
         strPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_BYO) + " Question - ";
         Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
         Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
         FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
         TopPanel.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Top Panel - ");
         BottomPanel.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Bottom Panel - ");
         LeftPanel.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Left Panel - ");
         RightPanel.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Right Panel - ");
         // ErrorText is checked even though GetQstObject emits it only when non-empty.
         ScriptMethods.VerifyScriptInText(this.ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");

         ScriptMethods.VerifyScriptInText(this.AttColLabel, oSymbolTables, oResults, strPrefix +
            "Attribute Labels Display - Attribute Header Label - ");
         ScriptMethods.VerifyScriptInText(this.LevColLabel, oSymbolTables, oResults, strPrefix +
            "Level Display - Level Header Label - ");
         ScriptMethods.VerifyScriptInText(this.LevDefaultText, oSymbolTables, oResults, strPrefix +
            "Level Display - Option Default Text - ");
         ScriptMethods.VerifyScriptInText(this.PriceColLabel, oSymbolTables, oResults, strPrefix +
            "Price Display - Price Header Label - ");
         ScriptMethods.VerifyScriptInText(this.PositivePrice, oSymbolTables, oResults, strPrefix +
            "Price Display - Positive Price Label - ");
         ScriptMethods.VerifyScriptInText(this.NegativePrice, oSymbolTables, oResults, strPrefix +
            "Price Display - Negative Price Label - ");
         ScriptMethods.VerifyScriptInText(this.NeutralPrice, oSymbolTables, oResults, strPrefix +
            "Price Display - \"No Price Change\" Label - ");
         ScriptMethods.VerifyScriptInText(this.TotalLabel, oSymbolTables, oResults, strPrefix +
            "Price Display - Total Label - ");
         // PriceBoxWidth is checked here too, because Verify allows script text in it and
         // GetQstObject passes it through ScriptMethods.STEP.
         ScriptMethods.VerifyScriptInText(this.PriceBoxWidth, oSymbolTables, oResults, strPrefix +
            "Price Display - Price Box Width (pixels) - ");
      }

      /// <summary>
      /// Clone the current object
      /// </summary>
      /// <returns>A cloned object</returns>
      public override CAcbcByoTemplate Clone()
      {
         // Strings and enums are copied directly. Every CFormattedText and CPanel gets its own
         // Clone() result rather than a shared reference, so editing a panel or label set on the
         // copy does not touch the original through this class.
         return new CAcbcByoTemplate
         {
            AttColLabel = this.AttColLabel,
            AttColLabelAlign = this.AttColLabelAlign,
            AttColWidth = this.AttColWidth,
            AttLabels = AttLabels.Clone(),
            LevLabels = LevLabels.Clone(),
            CellBorder = this.CellBorder,
            CellPadding = this.CellPadding,
            ConceptBorder = this.ConceptBorder,
            ErrorText = this.ErrorText,
            FooterText = this.FooterText.Clone(),
            Header1Text = this.Header1Text.Clone(),
            Header2Text = this.Header2Text.Clone(),
            LeftPanel = this.LeftPanel.Clone(),
            RightPanel = this.RightPanel.Clone(),
            TopPanel = this.TopPanel.Clone(),
            BottomPanel = this.BottomPanel.Clone(),
            HeaderRowBackColor = this.HeaderRowBackColor,
            Layout = this.Layout,
            LevColLabel = this.LevColLabel,
            LevColLabelAlign = this.LevColLabelAlign,
            LevDefaultText = this.LevDefaultText,
            NegativePrice = this.NegativePrice,
            NeutralPrice = this.NeutralPrice,
            PositivePrice = this.PositivePrice,
            PriceAdjustmentWarningColor = this.PriceAdjustmentWarningColor,
            PriceColLabel = this.PriceColLabel,
            PriceColLabelAlign = this.PriceColLabelAlign,
            ProhibErrorColor = this.ProhibErrorColor,
            TaskAlign = this.TaskAlign,
            QuestionWidth = this.QuestionWidth,
            ShowAttributeColumn = this.ShowAttributeColumn,
            TaskWidth = this.TaskWidth,
            TotalLabel = this.TotalLabel,
            PriceBoxWidth = this.PriceBoxWidth,
            TotalRowBackColor = this.TotalRowBackColor,
         };
      }

      #endregion

      /// <summary>
      /// Parameterless constructor
      /// </summary>
      public CAcbcByoTemplate()
      {
         // Alignments and the attribute column choice start at DEFAULT, which GetQstObject treats
         // as "emit nothing" or "follow the exercise". The layout starts as RADIO, so level labels
         // are emitted by default.
         this.AttColLabelAlign = EAlign.Enum.DEFAULT;
         this.Layout = EInputType.Enum.RADIO;
         this.LevColLabelAlign = EAlign.Enum.DEFAULT;
         this.PriceColLabelAlign = EAlign.Enum.DEFAULT;
         this.TaskAlign = EAlign.Enum.DEFAULT;
         this.ShowAttributeColumn = EYesNo.Enum.DEFAULT;

         // Empty strings mean not set, and GetQstObject writes no item for them.
         this.AttColWidth = "";
         this.CellBorder = "";
         this.CellPadding = "";
         this.ConceptBorder = "";
         this.QuestionWidth = "";
         this.TaskWidth = "";

         // Every nested object is created here, so the other members can use them without null
         // checks. The study file loaders read into these existing instances.
         this.AttLabels = new CFormattedText();
         this.LevLabels = new CFormattedText();
         this.ErrorText = "";
         this.FooterText = new CFormattedText();

         this.Header1Text = new CFormattedText();
         // Header1Text gets placeholder wording with XXXXXX, which the user is expected to
         // replace. Header2Text and FooterText start empty but are still emitted.
         this.Header1Text.Text = "Please select the XXXXXX you'd be most likely to purchase. For each feature, select your preferred level.";

         this.Header2Text = new CFormattedText();
         this.TopPanel = new CFormattedText();
         this.BottomPanel = new CFormattedText();
         this.LeftPanel = new CPanel();
         this.RightPanel = new CPanel();
         
         // The attribute, level and price headers start non-empty, so by default GetQstObject
         // writes them with no alignment item.
         this.AttColLabel = "Feature";
         this.HeaderRowBackColor = "";
         this.LevColLabel = "Select Feature";
         this.LevDefaultText = "Select Feature";

         this.PriceColLabel = "Cost for Feature";
         // The negative and positive defaults embed a [% %] script call. GetQstObject passes them
         // through ScriptMethods.ESTEP, and StudyVerify checks them with VerifyScriptInText.
         this.NegativePrice = "(- [%ACBCPriceLevelText()%])";
         // The neutral label starts empty, so no neutral_level_price item is written until one is
         // entered.
         this.NeutralPrice = "";
         this.PositivePrice = "(+ [%ACBCPriceLevelText()%])";
         this.PriceAdjustmentWarningColor = "";

         this.ProhibErrorColor = "";
         this.TotalLabel = "Total";
         this.TotalRowBackColor = "";
         this.PriceBoxWidth = "";
      }

      /// <summary>
      /// Creates a new instance of the CAcbcByoTemplate class from serialized data
      /// </summary>
      /// <param name="info">Serialization information with contents of the CAcbcByoTemplate object</param>
      /// <param name="context">The source for this deserialization</param>
      public CAcbcByoTemplate(SerializationInfo info, StreamingContext context)
      {
         // Reads every key written by GetObjectData. SerializationInfo throws
         // SerializationException for a missing key, so a key added later to GetObjectData cannot
         // be read from older streams without extra handling.
         AttColLabelAlign = (EAlign.Enum)info.GetValue("AttColLabelAlign", typeof(EAlign.Enum));
         Layout = (EInputType.Enum)info.GetValue("Layout", typeof(EInputType.Enum));
         LevColLabelAlign = (EAlign.Enum)info.GetValue("LevColLabelAlign", typeof(EAlign.Enum));
         PriceColLabelAlign = (EAlign.Enum)info.GetValue("PriceColLabelAlign", typeof(EAlign.Enum));
         TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
         ShowAttributeColumn = (EYesNo.Enum)info.GetValue("ShowAttributeColumn", typeof(EYesNo.Enum));

         // None of the parameterless constructor's defaults apply on this path. Every property,
         // including the nested objects, comes from the serialized data.
         AttColWidth = info.GetString("AttColWidth");
         CellBorder = info.GetString("CellBorder");
         CellPadding = info.GetString("CellPadding");
         ConceptBorder = info.GetString("ConceptBorder");
         QuestionWidth = info.GetString("QuestionWidth");
         TaskWidth = info.GetString("TaskWidth");

         AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
         LevLabels = (CFormattedText)info.GetValue("LevLabels", typeof(CFormattedText));
         ErrorText = info.GetString("ErrorText");
         FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
         Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
         Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
         TopPanel = (CFormattedText)info.GetValue("TopPanel", typeof(CFormattedText));
         BottomPanel = (CFormattedText)info.GetValue("BottomPanel", typeof(CFormattedText));
         LeftPanel = (CPanel)info.GetValue("LeftPanel", typeof(CPanel));
         RightPanel = (CPanel)info.GetValue("RightPanel", typeof(CPanel));

         AttColLabel = info.GetString("AttColLabel");
         HeaderRowBackColor = info.GetString("HeaderRowBackColor");

         LevColLabel = info.GetString("LevColLabel");
         LevDefaultText = info.GetString("LevDefaultText");

         PriceColLabel = info.GetString("PriceColLabel");
         NegativePrice = info.GetString("NegativePrice");
         NeutralPrice = info.GetString("NeutralPrice");
         PositivePrice = info.GetString("PositivePrice");
         PriceAdjustmentWarningColor = info.GetString("PriceAdjustmentWarningColor");

         ProhibErrorColor = info.GetString("ProhibErrorColor");
         TotalLabel = info.GetString("TotalLabel");
         TotalRowBackColor = info.GetString("TotalRowBackColor");
         PriceBoxWidth = info.GetString("PriceBoxWidth");
      }

      #endregion
   }
}
