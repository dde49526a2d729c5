/*
 * Builds the settings panel for an ACBC calibration question from five CollapsibleGroup sections
 * stacked on this UserControl. Public readonly controls are placed by AddField and ordered by
 * Stack, and nothing here loads, saves or fills combo box items. Besides the controls, ScaleText
 * converts between the multi-line scale text box and a list of strings, so the owner can read or
 * write all point texts in one step.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings panel of the ACBC calibration question (CAcbcCalibrationTemplate): question format, concept
    /// texts, attribute labels, level display and the purchase-intent scale, whose point texts are edited one a line.
    /// </summary>
    public class AcbcCalibrationSettings : UserControl
    {
        public readonly CollapsibleGroup groupQuestionFormat = new CollapsibleGroup("Question Format");
        public readonly CollapsibleGroup groupConceptText = new CollapsibleGroup("Concept Text");
        public readonly CollapsibleGroup groupAttributeLabelsDisplay = new CollapsibleGroup("Attribute Labels Display");
        public readonly CollapsibleGroup groupLevelDisplay = new CollapsibleGroup("Level Display");
        public readonly CollapsibleGroup groupScaleSettings = new CollapsibleGroup("Scale Settings");

        /// <summary>
        /// Created by field initializers before the constructor runs. No values or combo box items
        /// are set in this class, so the owner must supply them.
        /// </summary>
        public readonly TextBox txtQuestionWidth = new TextBox();
        public readonly TextBox txtTaskWidth = new TextBox();
        public readonly ComboBox cboTaskAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly TextBox txtCellPadding = new TextBox();
        public readonly TextBox txtCellBorder = new TextBox();
        public readonly TextBox txtConceptBorder = new TextBox();
        public readonly ScriptTextBox ctlByoConceptText = new ScriptTextBox();
        public readonly ScriptTextBox ctlBestConceptText = new ScriptTextBox();
        public readonly ComboBox cboShowAttributeColumn = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlAttColWidth = new ScriptTextBox();
        public readonly TextFormatEditor ctlAttLabels = new TextFormatEditor { ShowLabel = false };
        public readonly TextFormatEditor ctlLevLabels = new TextFormatEditor { ShowLabel = false };
        public readonly ComboBox cboScaleType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ComboBox cboScaleDisplayDirection = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Multi-line with a vertical scroll bar, since each scale point takes one line of this
        /// box.
        /// </summary>
        public readonly TextBox txtScaleText = new TextBox { Multiline = true, Height = 80, ScrollBars = ScrollBars.Vertical };
        public readonly TextFormatEditor ctlScaleTextFormatting = new TextFormatEditor { ShowLabel = false };
        public readonly ScriptTextBox ctlComboDefaultText = new ScriptTextBox();
        public readonly Label lblAttColWidth;

        public AcbcCalibrationSettings()
        {
            groupQuestionFormat.AddField("Question Width", txtQuestionWidth);
            groupQuestionFormat.AddField("Task Width", txtTaskWidth);
            groupQuestionFormat.AddField("Task Alignment", cboTaskAlign);
            groupQuestionFormat.AddField("Cell Padding", txtCellPadding);
            groupQuestionFormat.AddField("Cell Border", txtCellBorder);
            groupQuestionFormat.AddField("Concept Border", txtConceptBorder);
            groupConceptText.AddField("BYO Concept Text", ctlByoConceptText);
            groupConceptText.AddField("Best Concept Text", ctlBestConceptText);
            groupAttributeLabelsDisplay.AddField("Show Attribute Column", cboShowAttributeColumn);
            // Only the attribute column width caption is kept. This panel has no attribute column
            // label or alignment field, and no price fields.
            lblAttColWidth = groupAttributeLabelsDisplay.AddField("Attribute Column Width", ctlAttColWidth);
            groupAttributeLabelsDisplay.AddField("Attribute Labels", ctlAttLabels);
            groupLevelDisplay.AddField("Level Labels", ctlLevLabels);
            groupScaleSettings.AddField("Scale Type", cboScaleType);
            groupScaleSettings.AddField("Scale Display Direction", cboScaleDisplayDirection);
            groupScaleSettings.AddField("Scale Point Texts (one a line)", txtScaleText);
            groupScaleSettings.AddField("Scale Text Format", ctlScaleTextFormatting);
            groupScaleSettings.AddField("Combo Box Default Text", ctlComboDefaultText);
            CollapsibleGroup.Stack(this, groupQuestionFormat, groupConceptText, groupAttributeLabelsDisplay, groupLevelDisplay, groupScaleSettings);
        }

        /// <summary>
        /// The scale points' texts, lowest first: one line of the scale text box each.
        /// </summary>
        public List<string> ScaleText
        {
            // Returns a new list on each read, so changing that list does not change the text box;
            // assign ScaleText again to apply edits. An empty line between texts comes back as an
            // empty string.
            get { return new List<string>(txtScaleText.Lines); }
            // Null clears the box. A list such as {"Not likely", "Very likely"} becomes two lines,
            // and reading ScaleText then gives those two strings back.
            set { txtScaleText.Lines = value == null ? new string[0] : value.ToArray(); }
        }
    }
}
