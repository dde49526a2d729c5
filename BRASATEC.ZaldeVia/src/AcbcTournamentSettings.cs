/*
 * Builds the settings panel of the ACBC choice tournament question. The constructor places each
 * public control in one of three groups and stacks them with CollapsibleGroup.Stack, format first
 * and level display last. The layout matches the screening panel, with cell padding added to the
 * format group. The acceptance and rejection labels are replaced by an alternating-colors choice
 * and two color pickers for levels that all concepts share. Nothing here loads values, fills the
 * drop-down lists or checks input; that is left to the code that owns the panel.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings panel of the ACBC choice tournament question (CAcbcTournamentTemplate): question format,
    /// attribute labels and level display with the colors of levels common to all concepts.
    /// </summary>
    public class AcbcTournamentSettings : UserControl
    {
        public readonly CollapsibleGroup groupQuestionFormat = new CollapsibleGroup("Question Format");
        public readonly CollapsibleGroup groupAttributeLabelsDisplay = new CollapsibleGroup("Attribute Labels Display");
        public readonly CollapsibleGroup groupLevelDisplay = new CollapsibleGroup("Level Display");

        public readonly TextBox txtQuestionWidth = new TextBox();
        public readonly TextBox txtTaskWidth = new TextBox();
        public readonly ComboBox cboTaskAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// This field appears only on this panel. It sits between the task alignment and cell
        /// border fields in the format group.
        /// </summary>
        public readonly TextBox txtCellPadding = new TextBox();
        public readonly TextBox txtCellBorder = new TextBox();
        public readonly TextBox txtConceptBorder = new TextBox();
        /// <summary>
        /// Both drop-down lists start empty and, being drop-down lists, cannot take typed text, so
        /// nothing can be chosen until the owner adds items.
        /// </summary>
        public readonly ComboBox cboShowAttributeColumn = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlAttColWidth = new ScriptTextBox();
        public readonly TextFormatEditor ctlAttLabels = new TextFormatEditor { ShowLabel = false };
        public readonly TextFormatEditor ctlLevLabels = new TextFormatEditor { ShowLabel = false };
        public readonly ComboBox cboShowAltColors = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The two pickers go last in the level group, after the alternating-colors choice.
        /// </summary>
        public readonly ColorPicker ctlCommonLevelBgColor = new ColorPicker();
        public readonly ColorPicker ctlCommonLevelTextColor = new ColorPicker();
        /// <summary>
        /// This holds the caption label that AddField returns for the attribute column width field,
        /// so the owner can reach that caption after construction.
        /// </summary>
        public readonly Label lblAttColWidth;

        public AcbcTournamentSettings()
        {
            groupQuestionFormat.AddField("Question Width", txtQuestionWidth);
            groupQuestionFormat.AddField("Task Width", txtTaskWidth);
            groupQuestionFormat.AddField("Task Alignment", cboTaskAlign);
            groupQuestionFormat.AddField("Cell Padding", txtCellPadding);
            groupQuestionFormat.AddField("Cell Border", txtCellBorder);
            groupQuestionFormat.AddField("Concept Border", txtConceptBorder);
            groupAttributeLabelsDisplay.AddField("Show Attribute Column", cboShowAttributeColumn);
            lblAttColWidth = groupAttributeLabelsDisplay.AddField("Attribute Column Width", ctlAttColWidth);
            groupAttributeLabelsDisplay.AddField("Attribute Labels", ctlAttLabels);
            groupLevelDisplay.AddField("Level Labels", ctlLevLabels);
            groupLevelDisplay.AddField("Show Alternating Colors", cboShowAltColors);
            groupLevelDisplay.AddField("Common Level Background Color", ctlCommonLevelBgColor);
            groupLevelDisplay.AddField("Common Level Text Color", ctlCommonLevelTextColor);
            // This call fixes the on-screen order of the three groups.
            CollapsibleGroup.Stack(this, groupQuestionFormat, groupAttributeLabelsDisplay, groupLevelDisplay);
        }
    }
}
