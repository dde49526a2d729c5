/*
 * Dialog that lists every ACBC attribute beside an editable text and writes the edited texts back
 * to the attribute objects when OK is pressed. The constructor builds all controls in code. The
 * Load handler fills one grid row per ACBC attribute from AttributeListManager, taking labels from
 * the list that ListManager finds under the attribute list's name. Both properties must be set
 * before the form is shown, since Load reads them without checks. Cancel closes without touching
 * any attribute.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the text each ACBC attribute shows in a concept where an alternative-specific design
    /// leaves it out (CBaseAttribute.MissingLevelText). The dialog works on the managers it is given;
    /// after OK they hold the edits.
    /// </summary>
    public class ACBCAltSpecMissingLevelTextForm : Form
    {
        private readonly Label lblInstructions;
        private readonly DataGridView dgvTexts;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public ACBCAltSpecMissingLevelTextForm()
        {
            lblInstructions = new Label
            {
                Text = "Enter the text a concept shows for an attribute that does not apply to it in an alternative-specific design.  Leave it empty to show nothing.",
                AutoSize = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(584, 32)
            };
            // Rows can be neither added nor deleted, so the grid's rows always match the ones Load
            // created. EditOnEnter opens a cell for typing as soon as it gets focus.
            dgvTexts = new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 44),
                Size = new Size(584, 300),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            dgvTexts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Attribute", ReadOnly = true, Width = 240, SortMode = DataGridViewColumnSortMode.NotSortable, DefaultCellStyle = { BackColor = SystemColors.ButtonFace } });
            dgvTexts.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Text When Not Applicable", Width = 320, SortMode = DataGridViewColumnSortMode.NotSortable });
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(426, 352), Size = new Size(80, 25) };
            // Only Cancel carries a DialogResult. OK closes the dialog when its click handler sets
            // DialogResult after saving.
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(512, 352), Size = new Size(80, 25) };

            Text = "Text for Attributes Not Applicable";
            ClientSize = new Size(600, 385);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, dgvTexts, cmdOK, cmdCancel });

            Load += ACBCAltSpecMissingLevelTextForm_Load;
            cmdOK.Click += cmdOK_Click;
        }

        public CAttributeListManager AttributeListManager { get; set; }

        public CListManager ListManager { get; set; }

        /// <summary>
        /// One row per ACBC attribute; the row's Tag is the attribute's index.
        /// </summary>
        private void ACBCAltSpecMissingLevelTextForm_Load(object sender, EventArgs e)
        {
            CPredefinedList oAttList = ListManager.GetParentListByName(AttributeListManager.AttributeListName);
            for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
            {
                CBaseAttribute oAttribute = AttributeListManager.Attributes[i] as CBaseAttribute;
                // Items that are not CBaseAttribute, or not of ACBC type, get no row, so row
                // positions and attribute indices can differ. The row Tag keeps the mapping back
                // to the attribute.
                if (oAttribute == null || oAttribute.AttributeType != EAttributeType.Enum.ACBC)
                {
                    continue;
                }
                // Falls back to "Attribute N" when the label list is missing or shorter than the
                // attribute list. The number shown is the position in the whole attribute list, so
                // if only attributes 1 and 3 are ACBC, the rows read "1." and "3.".
                string strLabel = oAttList != null && i < oAttList.Count ? oAttList[i].Label : "Attribute " + (i + 1);
                int lRow = dgvTexts.Rows.Add((i + 1) + ". " + strLabel, oAttribute.MissingLevelText ?? "");
                dgvTexts.Rows[lRow].Tag = i;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Commits the cell still being edited. Without it, text typed into a cell that is
            // still open could be left out of the cell value that the loop reads.
            dgvTexts.EndEdit();
            foreach (DataGridViewRow oRow in dgvTexts.Rows)
            {
                CBaseAttribute oAttribute = (CBaseAttribute)AttributeListManager.Attributes[(int)oRow.Tag];
                // An empty cell stores an empty string, so an attribute whose text was null holds
                // an empty string after OK.
                oAttribute.MissingLevelText = Convert.ToString(oRow.Cells[1].Value) ?? "";
            }
            DialogResult = DialogResult.OK;
        }
    }
}
