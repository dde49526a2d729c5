/*
 * Builds the settings panel of the ACBC must-have question from public controls that the owning
 * code reads and writes directly. The constructor first builds the grid columns, then puts each
 * control into its group and hands the four groups to CollapsibleGroup.Stack in display order. The
 * check box picks which label input is live: the single at-least/at-most pair with its position
 * list, or the per-attribute grid. ShowLabelMode keeps the two enabled states opposite. The
 * constructor adds no grid rows, and the user cannot add or delete them, so every row must be
 * filled by the code that owns the panel.
 */
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings panel of the ACBC must-have question (CAcbcMustHaveTemplate): question body, side
    /// panel texts, how attributes and levels are offered, and the "at least" / "at most" labels,
    /// either one pair for all attributes or one pair and position per attribute (grid rows in
    /// attribute order). Each part is a group that opens and closes.
    /// </summary>
    public class AcbcMustHaveSettings : UserControl
    {
        /// <summary>
        /// The order the groups appear on screen comes from the Stack call at the end of the
        /// constructor, not from the order of these fields.
        /// </summary>
        public readonly CollapsibleGroup groupQuestionBody = new CollapsibleGroup("Question Body");
        public readonly CollapsibleGroup groupSidePanel = new CollapsibleGroup("Side Panel");
        public readonly CollapsibleGroup groupAttributeLevelSettings = new CollapsibleGroup("Attribute Level Settings");
        public readonly CollapsibleGroup groupLeastMostLabels = new CollapsibleGroup("At Least / At Most Labels");

        /// <summary>
        /// The fields are readonly, so the owner can change each control's values but cannot swap
        /// the control for another one.
        /// </summary>
        public readonly FormattedTextEditor ctlBodyText = new FormattedTextEditor { Label = "Body Text" };
        public readonly ScriptTextBox ctlSidePanel = new ScriptTextBox();
        public readonly ScriptTextBox ctlNoRulesExistLabel = new ScriptTextBox();
        public readonly ScriptTextBox ctlRulesExistLabel = new ScriptTextBox();
        public readonly ScriptTextBox ctlLabelSeparator = new ScriptTextBox();
        public readonly ScriptTextBox ctlNoneOfTheAbove = new ScriptTextBox();
        public readonly CheckBox chkLabelPerAttribute = new CheckBox { Text = "Different labels for each attribute", AutoSize = true };
        public readonly ScriptTextBox ctlAtLeastLabel = new ScriptTextBox();
        public readonly ScriptTextBox ctlAtMostLabel = new ScriptTextBox();
        public readonly ComboBox cboLabelLocation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Users can neither add, delete nor resize rows, so the row count is always whatever the
        /// owning code put in, one row per attribute.
        /// </summary>
        public readonly DataGridView dgvAttributeLabels = new DataGridView
        {
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            Height = 160
        };

        public AcbcMustHaveSettings()
        {
            // Columns are added in this order, so their indexes are fixed: 0 is the read-only
            // attribute name, 1 the at-least label, 2 the at-most label and 3 the position.
            dgvAttributeLabels.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Attribute", ReadOnly = true, Width = 140 });
            dgvAttributeLabels.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "At Least Label", Width = 120 });
            dgvAttributeLabels.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "At Most Label", Width = 120 });
            DataGridViewComboBoxColumn colLocation = new DataGridViewComboBoxColumn { HeaderText = "Label Position", Width = 100 };
            // The grid's position column and cboLabelLocation both take their items from
            // EAlign.GetLrOptions, so a grid row offers the same choices as the single-pair list.
            colLocation.Items.AddRange(EAlign.GetLrOptions());
            dgvAttributeLabels.Columns.Add(colLocation);

            groupQuestionBody.AddWide(ctlBodyText);
            groupSidePanel.AddField("Side Panel Text", ctlSidePanel);
            groupSidePanel.AddField("No Rules Exist Label", ctlNoRulesExistLabel);
            groupSidePanel.AddField("Rules Exist Label", ctlRulesExistLabel);
            groupAttributeLevelSettings.AddField("Label Separator", ctlLabelSeparator);
            groupAttributeLevelSettings.AddField("None of the Above Text", ctlNoneOfTheAbove);
            // The check box goes first in its group, above the single-pair fields it switches off
            // and the grid it switches on.
            groupLeastMostLabels.AddWide(chkLabelPerAttribute);
            groupLeastMostLabels.AddField("At Least Label", ctlAtLeastLabel);
            groupLeastMostLabels.AddField("At Most Label", ctlAtMostLabel);
            groupLeastMostLabels.AddField("Label Position", cboLabelLocation);
            groupLeastMostLabels.AddWide(dgvAttributeLabels);
            CollapsibleGroup.Stack(this, groupQuestionBody, groupSidePanel, groupAttributeLevelSettings, groupLeastMostLabels);

            cboLabelLocation.Items.AddRange(EAlign.GetLrOptions());
            // The handler is attached before the direct call below. The direct call sets the
            // starting state: unchecked, so the single pair is enabled and the grid is disabled.
            chkLabelPerAttribute.CheckedChanged += (sender, e) => ShowLabelMode();
            ShowLabelMode();
        }

        /// <summary>
        /// Enables the one-pair fields or the per-attribute grid, as the check box says.
        /// </summary>
        private void ShowLabelMode()
        {
            // Traced: when checked, the at-least box, the at-most box and the position list are
            // disabled and the grid is enabled; when unchecked, the reverse.
            bool bPerAttribute = chkLabelPerAttribute.Checked;
            ctlAtLeastLabel.Enabled = ctlAtMostLabel.Enabled = cboLabelLocation.Enabled = !bPerAttribute;
            dgvAttributeLabels.Enabled = bPerAttribute;
        }
    }
}
