/*
 * Holds the settings of the ACBC calibration question and moves them between four places: the
 * WinForms settings control, the study file stream, binary serialization, and the question item
 * tree built by GetQstObject. The UI round trip runs Populate, then Verify, then Save. The stream
 * round trip writes a version number followed by the fields in a fixed order, and Load picks a
 * reader by that number. Translatable text goes out through SaveToLangFile and comes back through
 * LoadFromLangFile under matching ids. The property lists in Save, the current reader,
 * GetObjectData, the serialization constructor and Clone must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Serializable attribute, GetObjectData and the (SerializationInfo, StreamingContext)
    /// constructor form the binary serialization path. It is separate from the text stream path of
    /// Load and Save. Both paths carry all 21 properties, so a new property has to be added to
    /// both.
    /// </summary>
    [Serializable()]
    public class CAcbcCalibrationTemplate : StorableModel<CAcbcCalibrationTemplate>, IAcbcQuestionTemplate, ITranslatable
    {
        // The current version number
        private const int CurrentVersion = 4;

        /// <summary>
        /// Returns a fixed help topic id. It is computed, not stored, so it is neither written to
        /// the study file nor serialized.
        /// </summary>
        public string HelpId { get { return "HID_WEB_ACBC_DESIGN_6"; } }

        // If you add a new parameter to the CAcbcCalibrationTemplate class, make sure to update all places that use this class.
        // Be sure to remember to add it in the Load(), Save(), GetObjectData(), and Clone() functions.

        #region Members

        public string AttColWidth { get; set; }
        public CFormattedText AttLabels { get; set; }
        public string BestConceptText { get; set; }
        public string ByoConceptText { get; set; }
        /// <summary>
        /// CellBorder, CellPadding, ConceptBorder, QuestionWidth, TaskWidth and AttColWidth are
        /// kept as raw strings. An empty string means GetQstObject leaves that setting out of the
        /// question object. Only AttColWidth is range-checked, in Verify.
        /// </summary>
        public string CellBorder { get; set; }
        public string CellPadding { get; set; }
        public string ConceptBorder { get; set; }
        public string ComboDefaultText { get; set; }
        public string ErrorText { get; set; }
        public CFormattedText FooterText { get; set; }
        public CFormattedText Header1Text { get; set; }
        public CFormattedText Header2Text { get; set; }
        public CFormattedText LevLabels { get; set; }
        /// <summary>
        /// DEFAULT means GetQstObject adds no task_align item. Any other value is written as its
        /// lower-cased name.
        /// </summary>
        public EAlign.Enum TaskAlign { get; set; }
        public string QuestionWidth { get; set; }
        /// <summary>
        /// Only LOW_TO_HIGH lists the scale from index 0 upward. Every other value lists it from
        /// the last index down.
        /// </summary>
        public ESequenceOrder.Enum ScaleDisplayDirection { get; set; }
        /// <summary>
        /// Holds one entry per scale point, lowest purchase intent first. Entry i is given value i
        /// + 1 in GetScaleTextQstObject whatever the display direction.
        /// </summary>
        public List<string> ScaleText { get; set; }
        public CFormattedText ScaleTextFormatting { get; set; }
        /// <summary>
        /// RADIO becomes "radio" in GetQstObject, and every other value becomes "combo".
        /// </summary>
        public EInputType.Enum ScaleType { get; set; }
        /// <summary>
        /// DEFAULT defers to the exercise's ShowAttLabels when GetQstObject decides whether to add
        /// attribute labels.
        /// </summary>
        public EYesNo.Enum ShowAttributeColumn { get; set; }
        public string TaskWidth { get; set; }

        #endregion

        #region IAcbcQuestionTemplate

        /// <summary>
        /// Creates a new AcbcCalibrationSettings on every read, so the caller must keep the
        /// instance it passes to the other interface methods. Each of those methods casts the
        /// control back to AcbcCalibrationSettings, and that cast throws InvalidCastException for
        /// any other control type.
        /// </summary>
        UserControl IAcbcQuestionTemplate.SettingsUI
        {
            get { return new AcbcCalibrationSettings(); }
        }
        /// <summary>
        /// Copies 17 of the 21 properties into the control; Header1Text, Header2Text, FooterText
        /// and ErrorText are not handled here. Each combo box gets its items before its
        /// SelectedIndex is set, because WinForms rejects an index beyond the item count. Each
        /// index comes from the matching EnumToOption-style mapping.
        /// </summary>
        void IAcbcQuestionTemplate.Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
        {
            // Populate the UI control.
            AcbcCalibrationSettings ctlSettings = (AcbcCalibrationSettings)ctlSettingsUI;

            ctlSettings.txtQuestionWidth.Text = this.QuestionWidth;
            ctlSettings.txtTaskWidth.Text = this.TaskWidth;
            ctlSettings.cboTaskAlign.Items.AddRange(EAlign.GetLcrOptions());
            ctlSettings.cboTaskAlign.SelectedIndex = EAlign.EnumToLcrOption(this.TaskAlign);
            ctlSettings.txtCellPadding.Text = this.CellPadding;
            ctlSettings.txtCellBorder.Text = this.CellBorder;
            ctlSettings.txtConceptBorder.Text = this.ConceptBorder;
            ctlSettings.ctlByoConceptText.Text = this.ByoConceptText;
            ctlSettings.ctlBestConceptText.Text = this.BestConceptText;
            ctlSettings.cboShowAttributeColumn.Items.AddRange(EYesNo.GetOptions());
            ctlSettings.cboShowAttributeColumn.SelectedIndex = EYesNo.EnumToOption(this.ShowAttributeColumn);
            ctlSettings.ctlAttColWidth.Text = this.AttColWidth;
            ctlSettings.ctlAttLabels.FormattedText = this.AttLabels;
            ctlSettings.ctlLevLabels.FormattedText = this.LevLabels;
            ctlSettings.ScaleText = this.ScaleText.Clone();
            ctlSettings.cboScaleDisplayDirection.Items.AddRange(ESequenceOrder.GetPurchaseIntentDisplayOptions());
            ctlSettings.cboScaleDisplayDirection.SelectedIndex = ESequenceOrder.EnumToPurchaseIntentDisplayOption(this.ScaleDisplayDirection);
            ctlSettings.cboScaleType.Items.AddRange(EInputType.GetOptions());
            ctlSettings.cboScaleType.SelectedIndex = EInputType.EnumToOption(this.ScaleType);
            ctlSettings.ctlScaleTextFormatting.FormattedText = this.ScaleTextFormatting;
            ctlSettings.ctlComboDefaultText.Text = this.ComboDefaultText;
        }
        /// <summary>
        /// Mirrors Populate property for property. Each option index is mapped back with the
        /// inverse of the function Populate used, for example LcrOptionToEnum for EnumToLcrOption.
        /// A change to an option list must therefore change both directions, or values will shift
        /// on a round trip through the dialog.
        /// </summary>
        void IAcbcQuestionTemplate.Save(UserControl ctlSettingsUI)
        {
            // Save the values stored in the controls.
            AcbcCalibrationSettings ctlSettings = (AcbcCalibrationSettings)ctlSettingsUI;

            this.QuestionWidth = ctlSettings.txtQuestionWidth.Text;
            this.TaskWidth = ctlSettings.txtTaskWidth.Text;
            this.TaskAlign = EAlign.LcrOptionToEnum(ctlSettings.cboTaskAlign.SelectedIndex);
            this.CellPadding = ctlSettings.txtCellPadding.Text;
            this.CellBorder = ctlSettings.txtCellBorder.Text;
            this.ConceptBorder = ctlSettings.txtConceptBorder.Text;
            this.ByoConceptText = ctlSettings.ctlByoConceptText.Text;
            this.BestConceptText = ctlSettings.ctlBestConceptText.Text;
            this.ShowAttributeColumn = EYesNo.OptionToEnum(ctlSettings.cboShowAttributeColumn.SelectedIndex);
            this.AttColWidth = ctlSettings.ctlAttColWidth.Text;
            this.AttLabels = ctlSettings.ctlAttLabels.FormattedText;
            this.LevLabels = ctlSettings.ctlLevLabels.FormattedText;
            this.ScaleText = ctlSettings.ScaleText.Clone();
            this.ScaleDisplayDirection = ESequenceOrder.PurchaseIntentDisplayOptionToEnum(ctlSettings.cboScaleDisplayDirection.SelectedIndex);
            this.ScaleType = EInputType.OptionToEnum(ctlSettings.cboScaleType.SelectedIndex);
            this.ScaleTextFormatting = ctlSettings.ctlScaleTextFormatting.FormattedText;
            this.ComboDefaultText = ctlSettings.ctlComboDefaultText.Text;
        }
        /// <summary>
        /// Restores whether each of five collapsible groups is closed, using the shared
        /// form-settings store. The keys are fixed strings shared with SaveControlProperties, and
        /// each defaults to false, which leaves the group open. Nothing happens when FormSettings
        /// is null. strSection and strControlId are not used.
        /// </summary>
        void IAcbcQuestionTemplate.LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            if (CGlobalVariables.Singleton.FormSettings != null)
            {
                AcbcCalibrationSettings ctlSettings = (AcbcCalibrationSettings)ctlSettingsUI;
                ctlSettings.groupQuestionFormat.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcCalibrationQuestionFormatClosed", false);
                ctlSettings.groupAttributeLabelsDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcCalibrationAttributeLabelsDisplayClosed", false);
                ctlSettings.groupConceptText.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcCalibrationConceptTextClosed", false);
                ctlSettings.groupLevelDisplay.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcCalibrationLevelDisplayClosed", false);
                ctlSettings.groupScaleSettings.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcCalibrationScaleSettingsClosed", false);
            }
        }
        /// <summary>
        /// Loads the store, sets the five group states under the same keys that
        /// LoadControlProperties reads, then saves. A key renamed in one method but not the other
        /// means the saved state is never read back.
        /// </summary>
        void IAcbcQuestionTemplate.SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            AcbcCalibrationSettings ctlSettings = (AcbcCalibrationSettings)ctlSettingsUI;
            CGlobalVariables.Singleton.FormSettings.Load();
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcCalibrationQuestionFormatClosed", ctlSettings.groupQuestionFormat.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcCalibrationAttributeLabelsDisplayClosed", ctlSettings.groupAttributeLabelsDisplay.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcCalibrationConceptTextClosed", ctlSettings.groupConceptText.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcCalibrationLevelDisplayClosed", ctlSettings.groupLevelDisplay.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcCalibrationScaleSettingsClosed", ctlSettings.groupScaleSettings.Closed);
            CGlobalVariables.Singleton.FormSettings.Save();
        }
        /// <summary>
        /// Checks only the attribute-label column width: a whole, non-negative number from 0 to
        /// 100, with an empty value allowed. On failure, the attribute-labels group is opened so
        /// the offending box can be seen. The control and the validator's message are then returned
        /// through the ref parameters, and the method returns false.
        /// </summary>
        bool IAcbcQuestionTemplate.Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed)
        {
            AcbcCalibrationSettings ctlSettings = (AcbcCalibrationSettings)ctlSettingsUI;

            // Examine the allowable cell width for the attribute heading.
            NumericValidator validator = new NumericValidator()
            {
                AllowEmpty = true,
                AllowNegative = false,
                AllowDecimal = false,
                AllowScript = false,
                Text = ctlSettings.ctlAttColWidth.Text,
                Description = ctlSettings.lblAttColWidth.Text
            };
            if (!validator.VerifyBetween(0, 100))
            {
                ctlSettings.groupAttributeLabelsDisplay.Closed = false;
                oFailedControl = ctlSettings.ctlAttColWidth;
                strReasonFailed = validator.LastError;
                return false;
            }

            return true;
        }

        #endregion

        #region ITranslatable

        // For instructions on adding a new parameter to this class, see the comment at the top of this page

        // strPrefix = "Acbc - Calibration - ";
        // strHrPrefix = "ACBC - ACBCCalibration Questions - ";
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Appends the question type name and " Question - " to the readable label prefix, so
            // every label reads as the prefix, then the type, then the field name, e.g. "...
            // Question - Header 1 - ". strPrefix is left unchanged. Ids such as strPrefix +
            // "CalibrationHeader1" must equal the ids SaveToLangFile writes, or the import will
            // not match them.
            strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CALIBRATION) + " Question - ";

            // Each call passes the translation id, the current text, a readable label, the
            // language file, the unused-id dictionary and the progress callback, and its result
            // replaces the field. For the three formatted texts only the Text property is
            // replaced, so their formatting objects stay as they are.
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "CalibrationHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "CalibrationHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "CalibrationFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "CalibrationError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            ByoConceptText = GlobalMethods.ImportLanguage(strPrefix + "CalibrationByoConceptText", ByoConceptText, strHrPrefix + "Question Body - BYO Concept Text - ", oLangFile, dictUnusedTransIds, oCallback);
            BestConceptText = GlobalMethods.ImportLanguage(strPrefix + "CalibrationBestConceptText", BestConceptText, strHrPrefix + "Question Body - Best Concept Text - ", oLangFile, dictUnusedTransIds, oCallback);
            ComboDefaultText = GlobalMethods.ImportLanguage(strPrefix + "CalibrationComboDefaultText", ComboDefaultText, strHrPrefix + "Scale Settings - Default Text (Combo Box Input Only) - ", oLangFile, dictUnusedTransIds, oCallback);

            // Scale labels are imported one position at a time, each guarded by the list length so
            // a shorter list is never indexed past its end. Index 0 uses id CalibrationScaleText1,
            // and so on up to the ninth entry, CalibrationScaleText9. With the five default
            // labels, only the first five blocks run.
            if (this.ScaleText.Count >= 1)
            {
                this.ScaleText[0] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText1", this.ScaleText[0], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 1 (Low Purchase Intent) - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 2)
            {
                this.ScaleText[1] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText2", this.ScaleText[1], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 3)
            {
                this.ScaleText[2] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText3", this.ScaleText[2], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 3 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 4)
            {
                this.ScaleText[3] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText4", this.ScaleText[3], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 4 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 5)
            {
                this.ScaleText[4] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText5", this.ScaleText[4], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 5 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 6)
            {
                this.ScaleText[5] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText6", this.ScaleText[5], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 6 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 7)
            {
                this.ScaleText[6] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText7", this.ScaleText[6], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 7 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 8)
            {
                this.ScaleText[7] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText8", this.ScaleText[7], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 8 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            if (this.ScaleText.Count >= 9)
            {
                this.ScaleText[8] = GlobalMethods.ImportLanguage(strPrefix + "CalibrationScaleText9", this.ScaleText[8], strHrPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 9 - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }
        /// <summary>
        /// Writes the same ids that LoadFromLangFile reads, each paired with its current text. The
        /// scale labels are written in a loop over the whole list and numbered from 1, so entry 0
        /// becomes CalibrationScaleText1 and entry 4 becomes CalibrationScaleText5.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "CalibrationHeader1", this.Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "CalibrationHeader2", this.Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "CalibrationFooter", this.FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "CalibrationError", this.ErrorText);
            oLangFile.AddTransUnit(strPrefix + "CalibrationByoConceptText", this.ByoConceptText);
            oLangFile.AddTransUnit(strPrefix + "CalibrationBestConceptText", this.BestConceptText);
            oLangFile.AddTransUnit(strPrefix + "CalibrationComboDefaultText", this.ComboDefaultText);
            for (int i = 0; i < this.ScaleText.Count; i++)
                oLangFile.AddTransUnit(strPrefix + "CalibrationScaleText" + (i + 1), this.ScaleText[i]);
        }

        #endregion

        /// <summary>
        /// Gets the Q IQstItem to be contained in the STATEMENT_LIST.
        /// </summary>
        /// <param name="oExercise"> The exercise we are working from.</param>
        /// <returns>The Q IQstItem to be contained in the STATEMENT_LIST.</returns>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CAcbcExercise oExercise)
        {
            // Builds a CQstObject of type ACBCCalibration. Layout strings are added only when
            // non-empty, and alignment only when it is not DEFAULT, so unset options are absent
            // from the object rather than present as blanks.
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oQuestion = new CQstObject() { QstType = "ACBCCalibration" };

            if (this.QuestionWidth != "")
                oQuestion.AddItem("quest_width", oFactory.GetNewString(this.QuestionWidth));
            if (this.AttColWidth != "")
                oQuestion.AddItem("label_width", oFactory.GetNewString(this.AttColWidth));
            if (this.TaskWidth != "")
                oQuestion.AddItem("task_width", oFactory.GetNewString(this.TaskWidth));

            if (this.TaskAlign != EAlign.Enum.DEFAULT)
                oQuestion.AddItem("task_align", oFactory.GetNewString(EAlign.EnumToString(this.TaskAlign).ToLower()));

            if (this.CellPadding != "")
                oQuestion.AddItem("cellpadding", oFactory.GetNewString(this.CellPadding));
            if (this.CellBorder != "")
                oQuestion.AddItem("cell_border", oFactory.GetNewString(this.CellBorder));
            if (this.ConceptBorder != "")
                oQuestion.AddItem("concept_border", oFactory.GetNewString(this.ConceptBorder));

            //  Skip To Next Tournament Or Product Concept Presentation
            string strSkipTo = "";
            // Finds the last question whose name starts with the exercise name, "_" and the
            // calibration type prefix, i.e. the last calibration question of this exercise, then
            // takes the name of the question after it. If there is no such question, or nothing
            // follows it, strSkipTo stays empty, but skip_to is still added below.
            int iLastIndex = oStudy.QuestionManager.GetLastIdxOfPrefix(oExercise.Name + "_" + CAcbcManager.GetAcbcQTypePrefix(EQuestionType.Enum.ACBC_CALIBRATION));
            if (iLastIndex > -1)
            {
                int iPresServeralQIndex = oStudy.QuestionManager.GetNextQuestionIdx(iLastIndex);
                if (iPresServeralQIndex > -1)
                {
                    // The "-2" override below applies only when the last calibration question
                    // belongs to a block set and the following question is outside its random
                    // block. Otherwise the following question's name is kept.
                    strSkipTo = oStudy.QuestionManager[iPresServeralQIndex].Name;

                    // If the Presentation of Several questions are in a different random block than us then we
                    // need to set it to -2 so the lib will skip it.
                    if (oStudy.QuestionManager.FindBlockSetForQuestionIdx(iLastIndex) != -1 && !oStudy.QuestionManager.AreQuestionsInSameRandomBlock(iLastIndex, iPresServeralQIndex))
                        strSkipTo = "-2";
                }

            }
            oQuestion.AddItem("skip_to", oFactory.GetNewString(strSkipTo));


            // The scale is a nested object of type Scale. It holds the option list, the input
            // type, the default text for combo input and the formatting, and is attached to the
            // question under "scale".
            CQstObject oScale = new CQstObject() { QstType = "Scale" };

            oScale.AddItem("options", GetScaleTextQstObject(oSymbolTables));

            string strType;
            // RADIO yields "radio", and any other ScaleType yields "combo". default_text is added
            // only when ScaleType is exactly COMBO, after ESTEP has processed ComboDefaultText
            // with the symbol tables.
            if (ScaleType == EInputType.Enum.RADIO)
                strType = "radio";
            else
                strType = "combo";
            oScale.AddItem("type", oFactory.GetNewString(strType));

            if (ScaleType == EInputType.Enum.COMBO)
                oScale.AddItem("default_text", oFactory.GetNewString(ScriptMethods.ESTEP(this.ComboDefaultText, oSymbolTables)));

            oScale.AddItem("formatting", this.ScaleTextFormatting.GetQstObjectFormat(oSymbolTables));
            oQuestion.AddItem("scale", oScale);

            // The concept texts and the error text go through ESTEP, like the scale labels, and
            // each is left out when empty. Header1, header2 and footer are always added, through
            // their formatted-text converters.
            if (this.ByoConceptText != "")
                oQuestion.AddItem("byo_text", oFactory.GetNewString(ScriptMethods.ESTEP(this.ByoConceptText, oSymbolTables)));
            if (this.BestConceptText != "")
                oQuestion.AddItem("winner_text", oFactory.GetNewString(ScriptMethods.ESTEP(this.BestConceptText, oSymbolTables)));
            if (this.ErrorText != "")
                oQuestion.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorText, oSymbolTables)));

            oQuestion.AddItem("header1", this.Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQuestion.AddItem("header2", this.Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQuestion.AddItem("footer", this.FooterText.GetQstObjectTextFormat(oSymbolTables));

            // Attribute labels are added when ShowAttributeColumn is YES, or when it is DEFAULT
            // and the exercise's ShowAttLabels is true. Any other value leaves "labels" out. Level
            // labels are always added.
            if ((ShowAttributeColumn == EYesNo.Enum.DEFAULT && oExercise.ShowAttLabels) ||
                (ShowAttributeColumn == EYesNo.Enum.YES))
            {
                oQuestion.AddItem("labels", AttLabels.GetQstObjectFlagFormat(oSymbolTables));
            }
            oQuestion.AddItem("levels", LevLabels.GetQstObjectFlagFormat(oSymbolTables));

            return oQuestion;
        }

        /// <summary>
        /// Returns the scale options as a list of objects, each with a text and a value. The value
        /// is always index + 1; only the order changes with ScaleDisplayDirection. With the five
        /// default labels and HIGH_TO_LOW, the list starts with "Definitely Would" at value 5 and
        /// ends with "Definitely Would Not" at value 1, so the value tied to each label does not
        /// depend on display order.
        /// </summary>
        IQstItem GetScaleTextQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();

            CQstItemList oScaleTextQstItemList = new CQstItemList();

            if (ScaleDisplayDirection == ESequenceOrder.Enum.LOW_TO_HIGH)
            {
                for (int i = 0; i < this.ScaleText.Count; i++)
                {
                    CQstObject oScaleText = new CQstObject();
                    oScaleText.AddItem("text", oFactory.GetNewString(ScriptMethods.ESTEP(this.ScaleText[i], oSymbolTables)));
                    oScaleText.AddItem("value", oFactory.GetNewLong(i + 1));
                    oScaleTextQstItemList.AddItem(oScaleText);
                }
            }
            else
            {
                // Walks from the last index down to 0, keeping value i + 1 for each entry. For
                // example, with three labels the values come out as 3, 2, 1.
                for (int i = this.ScaleText.Count - 1; i >= 0; i--)
                {
                    CQstObject oScaleText = new CQstObject();
                    oScaleText.AddItem("text", oFactory.GetNewString(ScriptMethods.ESTEP(this.ScaleText[i], oSymbolTables)));
                    oScaleText.AddItem("value", oFactory.GetNewLong(i + 1));
                    oScaleTextQstItemList.AddItem(oScaleText);
                }
            }
            return oScaleTextQstItemList;
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Reads the version line and picks the reader for that layout. The reader is chosen before
        /// any conversion prompt, so an unknown version throws at once, reporting the stream line,
        /// without asking the user. Versions 1 to 3 are legacy: if ShouldConvert returns false, the
        /// load stops with StudyConversionCancelException before any field is changed. Only after
        /// that does the chosen reader consume the rest of the record.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int theReadVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> theSchemaVersionReader;
            bool isLegacyVersion = true;
            switch (theReadVersion)
            {
                // The case label uses CurrentVersion. Raising it to 5 therefore means adding an
                // explicit case 4 with a reader for the old layout. A CurrentVersion equal to
                // another case label will not compile.
                case CurrentVersion: // Current version
                    theSchemaVersionReader = ReadStudyFileCurrentVersion;
                    isLegacyVersion = false;
                    break;
                case 3:
                    theSchemaVersionReader = ReadStudyFileVersion3;
                    break;
                case 2:
                    theSchemaVersionReader = ReadStudyFileVersion2;
                    break;
                case 1:
                    theSchemaVersionReader = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isLegacyVersion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            theSchemaVersionReader(oStudyFile);
        }

        /// <summary>
        /// Writes the version line, then every property in a fixed order that
        /// ReadStudyFileCurrentVersion reads back step for step. Enums are written as ints, short
        /// strings as single lines and free text as text blocks. Changing the order or a write
        /// method here needs the same change in the current reader and a new version number.
        /// Otherwise files saved in the old layout would be read with the new reader.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine((int)this.TaskAlign);
            oStudyFile.Stream.WriteLine((int)this.ScaleDisplayDirection);
            oStudyFile.Stream.WriteLine((int)this.ScaleType);
            oStudyFile.Stream.WriteLine((int)this.ShowAttributeColumn);
            oStudyFile.Stream.WriteLine(this.AttColWidth);
            oStudyFile.Stream.WriteLine(this.QuestionWidth);
            oStudyFile.Stream.WriteLine(this.TaskWidth);
            oStudyFile.Stream.WriteLine(this.ConceptBorder);
            oStudyFile.Stream.WriteLine(this.CellBorder);
            oStudyFile.Stream.WriteLine(this.CellPadding);

            AttLabels.Save(oStudyFile);
            LevLabels.Save(oStudyFile);

            // The count comes first so the reader knows how many text blocks follow. With the five
            // defaults, this writes 5 and then five blocks.
            oStudyFile.Stream.WriteLine(this.ScaleText.Count);
            for (int i = 0; i <= this.ScaleText.Count - 1; i++)
                oStudyFile.Stream.WriteTextBlock(this.ScaleText[i]);

            ScaleTextFormatting.Save(oStudyFile);

            oStudyFile.Stream.WriteTextBlock(this.BestConceptText);
            oStudyFile.Stream.WriteTextBlock(this.ByoConceptText);
            oStudyFile.Stream.WriteTextBlock(this.ComboDefaultText);

            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);

            // ErrorText comes last and, unlike the other free texts, is written with WriteLine, so
            // the current reader takes it back with ReadLine.
            oStudyFile.Stream.WriteLine(this.ErrorText);
        }

        #endregion

        // If you add a new parameter to the CAcbcCalibrationTemplate class, make sure you:
        //   (1) Add it in GetObjectData()
        //   (2) Add it in ReadStudyFile()
        //   (3) Add it in WriteStudyFile()
        //   (4) Add it in Clone()
        #region Serialization/Deserialization

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores each of the 21 properties under its own name. The serialization constructor
            // reads them back by the same names, so order does not matter here. A key renamed in
            // only one of the two places makes deserialization fail, because SerializationInfo
            // throws SerializationException for a missing key.
            info.AddValue("TaskAlign", this.TaskAlign);
            info.AddValue("ScaleDisplayDirection", this.ScaleDisplayDirection);
            info.AddValue("ScaleType", this.ScaleType);
            info.AddValue("ShowAttributeColumn", this.ShowAttributeColumn);
            info.AddValue("AttColWidth", this.AttColWidth);
            info.AddValue("QuestionWidth", this.QuestionWidth);
            info.AddValue("TaskWidth", this.TaskWidth);
            info.AddValue("CellBorder", this.CellBorder);
            info.AddValue("CellPadding", this.CellPadding);
            info.AddValue("ConceptBorder", this.ConceptBorder);
            info.AddValue("AttLabels", this.AttLabels);
            info.AddValue("LevLabels", this.LevLabels);
            info.AddValue("ScaleText", this.ScaleText);
            info.AddValue("ScaleTextFormatting", this.ScaleTextFormatting);
            info.AddValue("ErrorText", this.ErrorText);
            info.AddValue("FooterText", this.FooterText);
            info.AddValue("Header1Text", this.Header1Text);
            info.AddValue("Header2Text", this.Header2Text);
            info.AddValue("BestConceptText", this.BestConceptText);
            info.AddValue("ByoConceptText", this.ByoConceptText);
            info.AddValue("ComboDefaultText", this.ComboDefaultText);

        }

        #endregion

        #region Stream Readers

        // If you add a new parameter to the CAcbcCalibrationTemplate class, make sure to update the stream readers.
        void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Mirrors Save field for field. ConceptBorder, CellBorder and CellPadding are read in
            // the order Save writes them, which differs from the order used in GetObjectData.
            this.TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ScaleDisplayDirection = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ScaleType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            this.AttColWidth = oStudyFile.Stream.ReadLine();
            this.QuestionWidth = oStudyFile.Stream.ReadLine();
            this.TaskWidth = oStudyFile.Stream.ReadLine();
            this.ConceptBorder = oStudyFile.Stream.ReadLine();
            this.CellBorder = oStudyFile.Stream.ReadLine();
            this.CellPadding = oStudyFile.Stream.ReadLine();

            this.AttLabels.Load(oStudyFile);
            this.LevLabels.Load(oStudyFile);

            // The list is cleared before adding, so stored labels replace the constructor's five
            // defaults instead of being appended to them. A stored count of 0 leaves the list
            // empty.
            int iNumScaleText = oStudyFile.Stream.ReadLineInt32();
            this.ScaleText.Clear();
            for (int i = 0; i <= iNumScaleText - 1; i++)
                this.ScaleText.Add(oStudyFile.Stream.ReadTextBlock());

            ScaleTextFormatting.Load(oStudyFile);
            this.BestConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ByoConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ComboDefaultText = oStudyFile.Stream.ReadTextBlock();

            // FooterText
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);

            this.ErrorText = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Reads the version 1 layout. The first two ints and the five ints after
        /// ShowAttributeColumn are read and discarded, so this reader does not set TaskAlign or any
        /// of the six width, border and padding strings. The line after ComboDefaultText is also
        /// dropped. Version 1 has no ErrorText line, so ErrorText keeps the value the instance
        /// already had.
        /// </summary>
        void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            this.ScaleDisplayDirection = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ScaleType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();

            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);

            int iNumScaleText = oStudyFile.Stream.ReadLineInt32();
            this.ScaleText.Clear();
            for (int i = 0; i <= iNumScaleText - 1; i++)
                this.ScaleText.Add(oStudyFile.Stream.ReadTextBlock());

            ScaleTextFormatting.Load(oStudyFile);
            this.BestConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ByoConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ComboDefaultText = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine(); // No Opinion Text

            // FooterText
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the version 2 layout, which differs from version 1 only by having six discarded
        /// ints after ShowAttributeColumn instead of five. Like version 1, it has no ErrorText
        /// line.
        /// </summary>
        void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            this.ScaleDisplayDirection = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ScaleType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();

            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);

            int iNumScaleText = oStudyFile.Stream.ReadLineInt32();
            this.ScaleText.Clear();
            for (int i = 0; i <= iNumScaleText - 1; i++)
                this.ScaleText.Add(oStudyFile.Stream.ReadTextBlock());

            ScaleTextFormatting.Load(oStudyFile);
            this.BestConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ByoConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ComboDefaultText = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine(); // No Opinion Text

            // FooterText
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the version 3 layout, which is version 2 plus a trailing ErrorText line. It still
        /// skips the ints and drops the line after ComboDefaultText.
        /// </summary>
        void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            this.ScaleDisplayDirection = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ScaleType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ShowAttributeColumn = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();

            AttLabels.Load(oStudyFile);
            LevLabels.Load(oStudyFile);

            int iNumScaleText = oStudyFile.Stream.ReadLineInt32();
            this.ScaleText.Clear();
            for (int i = 0; i <= iNumScaleText - 1; i++)
                this.ScaleText.Add(oStudyFile.Stream.ReadTextBlock());

            ScaleTextFormatting.Load(oStudyFile);
            this.BestConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ByoConceptText = oStudyFile.Stream.ReadTextBlock();
            this.ComboDefaultText = oStudyFile.Stream.ReadTextBlock();
            oStudyFile.Stream.ReadLine(); // No Opinion Text

            // FooterText
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);

            this.ErrorText = oStudyFile.Stream.ReadLine();
        }

        #endregion

        #region StudyVerify

        // strPrefix = "ACBC - ACBCCalibration Questions - ";
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // Adds the type name and " Questions - " to the label prefix used in every result,
            // then checks the script in each text field. The error, concept and combo texts are
            // plain strings checked with VerifyScriptInText, while the headers and footer run
            // their own StudyVerify.
            strPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_CALIBRATION) + " Questions - ";

            //parse for script

            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            ScriptMethods.VerifyScriptInText(this.ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");

            ScriptMethods.VerifyScriptInText(this.ByoConceptText, oSymbolTables, oResults, strPrefix + "Question Body - BYO Concept Text - ");
            ScriptMethods.VerifyScriptInText(this.BestConceptText, oSymbolTables, oResults, strPrefix + "Question Body - Best Concept Text - ");
            ScriptMethods.VerifyScriptInText(this.ComboDefaultText, oSymbolTables, oResults, strPrefix + "Scale Settings - Default Text (Combo Box Input Only) - ");

            // As in LoadFromLangFile, scale labels are checked position by position up to the
            // ninth, each guarded by the list length. The first label's caption marks it as lowest
            // purchase intent, matching value 1 in GetScaleTextQstObject.
            if (this.ScaleText.Count >= 1)
                ScriptMethods.VerifyScriptInText(this.ScaleText[0], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 1 (Low Purchase Intent) - ");
            if (this.ScaleText.Count >= 2)
                ScriptMethods.VerifyScriptInText(this.ScaleText[1], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 2 - ");
            if (this.ScaleText.Count >= 3)
                ScriptMethods.VerifyScriptInText(this.ScaleText[2], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 3 - ");
            if (this.ScaleText.Count >= 4)
                ScriptMethods.VerifyScriptInText(this.ScaleText[3], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 4 - ");
            if (this.ScaleText.Count >= 5)
                ScriptMethods.VerifyScriptInText(this.ScaleText[4], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 5 - ");
            if (this.ScaleText.Count >= 6)
                ScriptMethods.VerifyScriptInText(this.ScaleText[5], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 6 - ");
            if (this.ScaleText.Count >= 7)
                ScriptMethods.VerifyScriptInText(this.ScaleText[6], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 7 - ");
            if (this.ScaleText.Count >= 8)
                ScriptMethods.VerifyScriptInText(this.ScaleText[7], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 8 - ");
            if (this.ScaleText.Count >= 9)
                ScriptMethods.VerifyScriptInText(this.ScaleText[8], oSymbolTables, oResults, strPrefix + "Scale (Higher Number Indicates Higher Purchase Intent) - 9 - ");
        }

        #endregion

        #region Clone

        // If you add a new parameter to the CAcbcCalibrationTemplate class, make sure to update the clone function.
        public override CAcbcCalibrationTemplate Clone()
        {
            // The parameterless constructor runs first and sets the defaults, then the initializer
            // overwrites all 21 properties. Strings and enums are assigned as they are. The
            // formatted texts and the scale list are passed through their Clone methods instead of
            // being assigned by reference.
            return new CAcbcCalibrationTemplate()
            {
                AttColWidth = this.AttColWidth,
                AttLabels = this.AttLabels.Clone(),
                LevLabels = this.LevLabels.Clone(),
                ScaleTextFormatting = this.ScaleTextFormatting.Clone(),
                CellBorder = this.CellBorder,
                CellPadding = this.CellPadding,
                ConceptBorder = this.ConceptBorder,
                ErrorText = this.ErrorText,
                FooterText = this.FooterText.Clone(),
                Header1Text = this.Header1Text.Clone(),
                Header2Text = this.Header2Text.Clone(),
                BestConceptText = this.BestConceptText,
                ByoConceptText = this.ByoConceptText,
                ComboDefaultText = this.ComboDefaultText,
                TaskAlign = this.TaskAlign,
                QuestionWidth = this.QuestionWidth,
                ScaleDisplayDirection = this.ScaleDisplayDirection,
                ScaleText = this.ScaleText.Clone(),
                ScaleType = this.ScaleType,
                ShowAttributeColumn = this.ShowAttributeColumn,
                TaskWidth = this.TaskWidth
            };
        }

        #endregion

        #region Initialization

        // If you add a new parameter to the CAcbcCalibrationTemplate class, make sure to update the constructors.
        public CAcbcCalibrationTemplate()
        {
            // Sets the defaults for a new question: empty layout strings (which GetQstObject
            // omits), DEFAULT alignment and attribute column, radio input and HIGH_TO_LOW display.
            // With these defaults the five labels below are shown from "Definitely Would" at value
            // 5 down to "Definitely Would Not" at value 1.
            TaskAlign = EAlign.Enum.DEFAULT;
            ScaleDisplayDirection = ESequenceOrder.Enum.HIGH_TO_LOW;
            ScaleType = EInputType.Enum.RADIO;
            ShowAttributeColumn = EYesNo.Enum.DEFAULT;
            AttColWidth = "";
            QuestionWidth = "";
            TaskWidth = "";
            CellBorder = "";
            CellPadding = "";
            ConceptBorder = "";
            AttLabels = new CFormattedText();
            LevLabels = new CFormattedText();
            // Five labels ordered from lowest to highest intent, which become values 1 to 5.
            ScaleText = new List<string>()
            {"Definitely Would Not",
             "Probably Would Not",
             "Might or Might Not",
             "Probably Would",
             "Definitely Would"};
            ScaleTextFormatting = new CFormattedText();
            ErrorText = "";
            FooterText = new CFormattedText();
            // The default headers contain bracketed script markers. They are kept as text here and
            // are processed later with the symbol tables by GetQstObjectTextFormat and checked by
            // StudyVerify.
            Header1Text = new CFormattedText() {Text = "How likely would you be to purchase this XXXXXX?<br>[%ACBCCalibrationText()%]" };
            Header2Text = new CFormattedText() {Text = "([%ACBCCurrentCalibration()%] of [%ACBCNumCalibrations()%])" };
            BestConceptText = "(This is the XXXXXX you selected as best among those I showed you.)";
            ByoConceptText = "(This is the original XXXXXX you configured)";
            ComboDefaultText = "Choose One";
        }

        /// <summary>
        /// Counterpart of GetObjectData, reading the same 21 keys with matching types. It does not
        /// call the parameterless constructor, so a property missing from these reads would keep
        /// its type's default value.
        /// </summary>
        public CAcbcCalibrationTemplate(SerializationInfo info, StreamingContext context)
        {
            this.TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
            this.ScaleDisplayDirection = (ESequenceOrder.Enum)info.GetValue("ScaleDisplayDirection", typeof(ESequenceOrder.Enum));
            this.ScaleType = (EInputType.Enum)info.GetValue("ScaleType", typeof(EInputType.Enum));
            this.ShowAttributeColumn = (EYesNo.Enum)info.GetValue("ShowAttributeColumn", typeof(EYesNo.Enum));
            this.AttColWidth = info.GetString("AttColWidth");
            this.QuestionWidth = info.GetString("QuestionWidth");
            this.TaskWidth = info.GetString("TaskWidth");
            this.CellBorder = info.GetString("CellBorder");
            this.CellPadding = info.GetString("CellPadding");
            this.ConceptBorder = info.GetString("ConceptBorder");
            this.AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
            this.LevLabels = (CFormattedText)info.GetValue("LevLabels", typeof(CFormattedText));
            this.ScaleText = (List<string>)info.GetValue("ScaleText", typeof(List<string>));
            this.ScaleTextFormatting = (CFormattedText)info.GetValue("ScaleTextFormatting", typeof(CFormattedText));
            this.ErrorText = info.GetString("ErrorText");
            this.FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            this.Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            this.Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            this.BestConceptText = info.GetString("BestConceptText");
            this.ByoConceptText = info.GetString("ByoConceptText");
            this.ComboDefaultText = info.GetString("ComboDefaultText");
        }

        #endregion
    }
}
