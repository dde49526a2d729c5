/*
 * Builds the settings panel for an ACBC Build Your Own question from eight CollapsibleGroup
 * sections, each holding captioned input controls, stacked on this UserControl. Every group and
 * control is a public readonly field, so code that owns the panel reads and writes the settings
 * straight from the controls. This class itself loads no values, saves nothing and adds no items
 * to any combo box. The constructor only places controls: each AddField call puts one control
 * under one caption in a group, in call order. The final Stack call then hands the groups over in
 * the order given.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings panel of the ACBC Build Your Own question (CAcbcByoTemplate): question format,
    /// attribute, level and price columns and the four side panels, each in a group that opens and closes.
    /// </summary>
    public class AcbcByoSettings : UserControl
    {
        /// <summary>
        /// The groups are created with their captions by field initializers, which run before the
        /// constructor body, so they already exist when the constructor adds fields to them.
        /// </summary>
        public readonly CollapsibleGroup groupQuestionFormat = new CollapsibleGroup("Question Format");
        public readonly CollapsibleGroup groupAttributeLabelsDisplay = new CollapsibleGroup("Attribute Labels Display");
        public readonly CollapsibleGroup groupLevelDisplay = new CollapsibleGroup("Level Display");
        public readonly CollapsibleGroup groupPriceDisplay = new CollapsibleGroup("Price Display");
        public readonly CollapsibleGroup groupTopPanel = new CollapsibleGroup("Top Panel");
        public readonly CollapsibleGroup groupBottomPanel = new CollapsibleGroup("Bottom Panel");
        public readonly CollapsibleGroup groupLeftPanel = new CollapsibleGroup("Left Panel");
        public readonly CollapsibleGroup groupRightPanel = new CollapsibleGroup("Right Panel");

        /// <summary>
        /// DropDownList combo boxes only allow picking an existing item. Nothing here fills them,
        /// so the owner must add items before a selection can be made.
        /// </summary>
        public readonly ComboBox cboLayout = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The question format's widths, padding and borders are plain TextBox controls, while the
        /// column labels, panel texts and the other widths use ScriptTextBox. This class does no
        /// parsing or range checks on any of them.
        /// </summary>
        public readonly TextBox txtQuestionWidth = new TextBox();
        public readonly TextBox txtTaskWidth = new TextBox();
        public readonly ComboBox cboTaskAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly TextBox txtCellPadding = new TextBox();
        public readonly TextBox txtCellBorder = new TextBox();
        public readonly TextBox txtConceptBorder = new TextBox();
        public readonly ColorPicker ctlHeaderRowBackColor = new ColorPicker();
        public readonly ColorPicker ctlProhibErrorColor = new ColorPicker();
        public readonly ComboBox cboShowAttributeColumn = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlAttColLabel = new ScriptTextBox();
        public readonly ComboBox cboAttColLabelAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlAttColWidth = new ScriptTextBox();
        /// <summary>
        /// The attribute and level label editors are created with ShowLabel off. The caption given
        /// to AddField is the only caption this class sets for them.
        /// </summary>
        public readonly TextFormatEditor ctlAttLabels = new TextFormatEditor { ShowLabel = false };
        public readonly ScriptTextBox ctlLevColLabel = new ScriptTextBox();
        public readonly ComboBox cboLevColLabelAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlLevDefaultText = new ScriptTextBox();
        public readonly TextFormatEditor ctlLevLabels = new TextFormatEditor { ShowLabel = false };
        public readonly ScriptTextBox ctlPriceColLabel = new ScriptTextBox();
        public readonly ComboBox cboPriceColLabelAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlPositivePrice = new ScriptTextBox();
        public readonly ScriptTextBox ctlNegativePrice = new ScriptTextBox();
        public readonly ScriptTextBox ctlNeutralPrice = new ScriptTextBox();
        public readonly ScriptTextBox ctlTotalLabel = new ScriptTextBox();
        public readonly ScriptTextBox ctlPriceBoxWidth = new ScriptTextBox();
        public readonly ColorPicker ctlTotalRowBackColor = new ColorPicker();
        public readonly ColorPicker ctlPriceAdjustmentWarningColor = new ColorPicker();
        /// <summary>
        /// The top and bottom panels get text and a horizontal position only. The left and right
        /// panels below also get a vertical position and a width.
        /// </summary>
        public readonly ScriptTextBox ctlTopPanelText = new ScriptTextBox();
        public readonly ComboBox cboTopPanelHorizontalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlBottomPanelText = new ScriptTextBox();
        public readonly ComboBox cboBottomPanelHorizontalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlLeftPanelText = new ScriptTextBox();
        public readonly ComboBox cboLeftPanelHorizontalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ComboBox cboLeftPanelVerticalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlLeftPanelWidth = new ScriptTextBox();
        public readonly ScriptTextBox ctlRightPanelText = new ScriptTextBox();
        public readonly ComboBox cboRightPanelHorizontalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ComboBox cboRightPanelVerticalPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly ScriptTextBox ctlRightPanelWidth = new ScriptTextBox();
        /// <summary>
        /// These are the only two captions kept. They hold the Label that AddField returns for the
        /// attribute column width and the price box width, so outside code can reach them. Being
        /// readonly, they can only be assigned in the constructor.
        /// </summary>
        public readonly Label lblAttColWidth;
        public readonly Label lblPriceBoxWidth;

        public AcbcByoSettings()
        {
            groupQuestionFormat.AddField("Layout", cboLayout);
            groupQuestionFormat.AddField("Question Width", txtQuestionWidth);
            groupQuestionFormat.AddField("Task Width", txtTaskWidth);
            groupQuestionFormat.AddField("Task Alignment", cboTaskAlign);
            groupQuestionFormat.AddField("Cell Padding", txtCellPadding);
            groupQuestionFormat.AddField("Cell Border", txtCellBorder);
            groupQuestionFormat.AddField("Concept Border", txtConceptBorder);
            groupQuestionFormat.AddField("Header Row Background Color", ctlHeaderRowBackColor);
            groupQuestionFormat.AddField("Prohibition Error Color", ctlProhibErrorColor);
            groupAttributeLabelsDisplay.AddField("Show Attribute Column", cboShowAttributeColumn);
            groupAttributeLabelsDisplay.AddField("Attribute Column Label", ctlAttColLabel);
            groupAttributeLabelsDisplay.AddField("Attribute Column Label Alignment", cboAttColLabelAlign);
            // Keeps the caption of the attribute column width field; the results of the other
            // AddField calls are dropped.
            lblAttColWidth = groupAttributeLabelsDisplay.AddField("Attribute Column Width", ctlAttColWidth);
            groupAttributeLabelsDisplay.AddField("Attribute Labels", ctlAttLabels);
            groupLevelDisplay.AddField("Level Column Label", ctlLevColLabel);
            groupLevelDisplay.AddField("Level Column Label Alignment", cboLevColLabelAlign);
            groupLevelDisplay.AddField("Default Level Text", ctlLevDefaultText);
            groupLevelDisplay.AddField("Level Labels", ctlLevLabels);
            groupPriceDisplay.AddField("Price Column Label", ctlPriceColLabel);
            groupPriceDisplay.AddField("Price Column Label Alignment", cboPriceColLabelAlign);
            groupPriceDisplay.AddField("Positive Price", ctlPositivePrice);
            groupPriceDisplay.AddField("Negative Price", ctlNegativePrice);
            groupPriceDisplay.AddField("Neutral Price", ctlNeutralPrice);
            groupPriceDisplay.AddField("Total Label", ctlTotalLabel);
            // The price box width caption is kept in the same way as the attribute column width
            // caption.
            lblPriceBoxWidth = groupPriceDisplay.AddField("Price Box Width", ctlPriceBoxWidth);
            groupPriceDisplay.AddField("Total Row Background Color", ctlTotalRowBackColor);
            groupPriceDisplay.AddField("Price Adjustment Warning Color", ctlPriceAdjustmentWarningColor);
            groupTopPanel.AddField("Text", ctlTopPanelText);
            groupTopPanel.AddField("Horizontal Position", cboTopPanelHorizontalPosition);
            groupBottomPanel.AddField("Text", ctlBottomPanelText);
            groupBottomPanel.AddField("Horizontal Position", cboBottomPanelHorizontalPosition);
            groupLeftPanel.AddField("Text", ctlLeftPanelText);
            groupLeftPanel.AddField("Horizontal Position", cboLeftPanelHorizontalPosition);
            groupLeftPanel.AddField("Vertical Position", cboLeftPanelVerticalPosition);
            groupLeftPanel.AddField("Width", ctlLeftPanelWidth);
            groupRightPanel.AddField("Text", ctlRightPanelText);
            groupRightPanel.AddField("Horizontal Position", cboRightPanelHorizontalPosition);
            groupRightPanel.AddField("Vertical Position", cboRightPanelVerticalPosition);
            groupRightPanel.AddField("Width", ctlRightPanelWidth);
            // Stack runs last, after every field is in its group. It takes this panel as its first
            // argument, followed by the groups in declaration order, from Question Format to Right
            // Panel.
            CollapsibleGroup.Stack(this, groupQuestionFormat, groupAttributeLabelsDisplay, groupLevelDisplay, groupPriceDisplay, groupTopPanel, groupBottomPanel, groupLeftPanel, groupRightPanel);
        }
    }
}
