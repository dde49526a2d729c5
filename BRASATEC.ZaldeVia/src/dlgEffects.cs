/*
 * Shows an upper-triangular grid of attributes in which the user picks the effects a design test
 * simulates, then returns the picks as a new CEffects. The caller fills AttributeLabels and can
 * preset Effects; Load draws one row and one column per label and checks the cells that Effects
 * already holds. Cells below the diagonal are greyed and read-only, so each pair of attributes has
 * exactly one cell. OK replaces Effects with a fresh collection read from the grid, and Cancel
 * keeps the one the caller gave. Help and F1 both open HelpContextId.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Chooses the effects a design test simulates: a check on the diagonal is an attribute's main
    /// effect, one above it the interaction of its row and column attributes. After OK, Effects
    /// holds the checked effects.
    /// </summary>
    public class dlgEffects : Form
    {
        private readonly Label lblInstructions;
        private readonly DataGridView dgvEffects;
        private readonly Button cmdHelp;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public dlgEffects()
        {
            lblInstructions = new Label
            {
                Text = "Check the diagonal for an attribute's main effect, or a cell above it for the interaction of two attributes.",
                AutoSize = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(584, 32)
            };
            dgvEffects = new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 44),
                Size = new Size(584, 310),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 180,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            cmdHelp = new Button { Text = "Help", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 364), Size = new Size(80, 25) };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(426, 364), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(512, 364), Size = new Size(80, 25) };

            Text = "Effects";
            ClientSize = new Size(600, 397);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, dgvEffects, cmdHelp, cmdOK, cmdCancel });

            // Defaults mean an unconfigured dialog shows an empty grid and returns an empty effect
            // set instead of failing on null.
            AttributeLabels = new List<string>();
            Effects = new CEffects();

            Load += dlgEffects_Load;
            cmdOK.Click += cmdOK_Click;
            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                e.Handled = true;
            };
        }

        public List<string> AttributeLabels { get; set; }

        public CEffects Effects { get; set; }

        public string HelpContextId { get; set; }

        private void dlgEffects_Load(object sender, EventArgs e)
        {
            int lCount = AttributeLabels.Count;
            for (int j = 0; j < lCount; j++)
            {
                // Columns carry only the 1-based attribute number to keep them narrow; the full
                // label is in the row header.
                dgvEffects.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = (j + 1).ToString(), Width = 40, SortMode = DataGridViewColumnSortMode.NotSortable });
            }
            for (int i = 0; i < lCount; i++)
            {
                int lRow = dgvEffects.Rows.Add();
                dgvEffects.Rows[lRow].HeaderCell.Value = (i + 1) + ". " + AttributeLabels[i];
                for (int j = 0; j < lCount; j++)
                {
                    DataGridViewCell oCell = dgvEffects[j, lRow];
                    // Cells left of the diagonal would repeat pair (j, i), which already has a
                    // cell above the diagonal, so they are locked to false.
                    if (j < i)
                    {
                        oCell.ReadOnly = true;
                        oCell.Style.BackColor = SystemColors.ButtonFace;
                        oCell.Value = false;
                    }
                    else
                    {
                        // Cell (i, j) with j >= i asks the preset collection for pair (i, j); for
                        // example, with three attributes, row 0 column 2 is the interaction of
                        // attributes 1 and 3, and row 1 column 1 is attribute 2's main effect.
                        oCell.Value = Effects.Exists(i, j);
                    }
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Commits a check box that is still in edit mode, so its last click is read below.
            dgvEffects.EndEdit();
            var oEffects = new CEffects();
            for (int i = 0; i < dgvEffects.RowCount; i++)
            {
                // Starting at j = i reads only the diagonal and the cells above it, so every pair
                // is added with its smaller index first and the locked cells are never read.
                for (int j = i; j < dgvEffects.ColumnCount; j++)
                {
                    if (dgvEffects[j, i].Value is bool bChecked && bChecked)
                    {
                        oEffects.Add(i, j);
                    }
                }
            }
            // Effects gets a new object rather than having the caller's collection changed in
            // place, so nothing changes unless OK is clicked.
            Effects = oEffects;
            DialogResult = DialogResult.OK;
        }
    }
}
