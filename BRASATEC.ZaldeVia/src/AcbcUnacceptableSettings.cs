/*
 * Builds the settings panel of the ACBC unacceptable question. The constructor places its public
 * controls in five groups and stacks them in order with CollapsibleGroup.Stack: format, body, side
 * panel, attribute-level display and attribute-level settings. The body editor is added wide, with
 * its caption set on the editor itself, while every other control gets a caption from AddField.
 * This panel, unlike the must-have one, adds a side panel position and a display group for
 * attribute labels and option format. It holds no event handlers, so values, list items and checks
 * come from the code that owns it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings panel of the ACBC unacceptable question (CAcbcUnacceptableTemplate): question format, body,
    /// side panel and how attributes and levels are offered, each in a group that opens and closes.
    /// </summary>
    public class AcbcUnacceptableSettings : UserControl
    {
        public readonly CollapsibleGroup groupQuestionFormat = new CollapsibleGroup("Question Format");
        public readonly CollapsibleGroup groupQuestionBody = new CollapsibleGroup("Question Body");
        public readonly CollapsibleGroup groupSidePanel = new CollapsibleGroup("Side Panel");
        public readonly CollapsibleGroup groupAttributeLevelDisplay = new CollapsibleGroup("Attribute Level Display");
        public readonly CollapsibleGroup groupAttributeLevelSettings = new CollapsibleGroup("Attribute Level Settings");

        public readonly TextBox txtQuestionWidth = new TextBox();
        public readonly TextBox txtTaskWidth = new TextBox();
        public readonly ComboBox cboTaskAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The caption is set on the editor here because AddWide, unlike AddField, is given no
        /// caption text.
        /// </summary>
        public readonly FormattedTextEditor ctlBodyText = new FormattedTextEditor { Label = "Body Text" };
        public readonly ScriptTextBox ctlSidePanel = new ScriptTextBox();
        /// <summary>
        /// The side panel position and show-attribute-labels lists start empty and accept no typed
        /// text; the owner must add their items.
        /// </summary>
        public readonly ComboBox cboSidePanelPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlNoRulesExistLabel = new ScriptTextBox();
        public readonly ScriptTextBox ctlRulesExistLabel = new ScriptTextBox();
        public readonly ComboBox cboShowAttributeLabels = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// ShowLabel is off; the caption "Option Display" comes from AddField.
        /// </summary>
        public readonly TextFormatEditor ctlOptionDisplay = new TextFormatEditor { ShowLabel = false };
        /// <summary>
        /// The label separator and the none-of-the-above text share a group here, as they do on the
        /// must-have panel.
        /// </summary>
        public readonly ScriptTextBox ctlLabelSeparator = new ScriptTextBox();
        public readonly ScriptTextBox ctlNoneOfTheAbove = new ScriptTextBox();

        public AcbcUnacceptableSettings()
        {
            groupQuestionFormat.AddField("Question Width", txtQuestionWidth);
            groupQuestionFormat.AddField("Task Width", txtTaskWidth);
            groupQuestionFormat.AddField("Task Alignment", cboTaskAlign);
            groupQuestionBody.AddWide(ctlBodyText);
            groupSidePanel.AddField("Side Panel Text", ctlSidePanel);
            groupSidePanel.AddField("Side Panel Position", cboSidePanelPosition);
            groupSidePanel.AddField("No Rules Exist Label", ctlNoRulesExistLabel);
            groupSidePanel.AddField("Rules Exist Label", ctlRulesExistLabel);
            groupAttributeLevelDisplay.AddField("Show Attribute Labels", cboShowAttributeLabels);
            groupAttributeLevelDisplay.AddField("Option Display", ctlOptionDisplay);
            groupAttributeLevelSettings.AddField("Label Separator", ctlLabelSeparator);
            groupAttributeLevelSettings.AddField("None of the Above Text", ctlNoneOfTheAbove);
            // The order of the arguments is the order of the groups on screen.
            CollapsibleGroup.Stack(this, groupQuestionFormat, groupQuestionBody, groupSidePanel, groupAttributeLevelDisplay, groupAttributeLevelSettings);
        }
    }
}
