/*
 * Load fills one grid row per attribute that has levels, and each row's combo offers "(Any)"
 * followed by that attribute's levels. The list view is rebuilt in full from PriceAdjustments by
 * ShowAdjustments after every add, update or delete, which also restores the selection and the
 * state of Update and Delete. Selecting a list item copies its attribute/level pairs and price
 * into the grid and text box, and StoreEditor reads them back into a new or existing adjustment.
 * AttMgr must be set before the form loads, because Load and LevelText read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the conditional prices of the summed pricing: each adjustment adds its price (a
    /// number or BRASATEC Script) to a concept that shows all of its levels. The upper list shows
    /// the adjustments; below, a level is chosen for each attribute involved ("(Any)" leaves an
    /// attribute out) with the price, and Add or Update stores them. After OK, PriceAdjustments
    /// holds the edits.
    /// </summary>
    public class dlgPriceAdjustments : Form
    {
        /// <summary>
        /// "(Any)" is always item 0 of each level combo, so StoreEditor takes the item index minus
        /// one as the level index and treats item 0 as leaving the attribute out.
        /// </summary>
        private const string AnyLevelText = "(Any)";

        private readonly ListView lvAdjustments;
        private readonly DataGridView dgvLevels;
        private readonly Label lblPrice;
        private readonly TextBox txtPrice;
        private readonly Button cmdAdd;
        private readonly Button cmdUpdate;
        private readonly Button cmdDelete;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public dlgPriceAdjustments()
        {
            lvAdjustments = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                Location = new Point(8, 8),
                Size = new Size(584, 150),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            lvAdjustments.Columns.Add("Levels", 440);
            lvAdjustments.Columns.Add("Price", 120);

            dgvLevels = new DataGridView
            {
                Location = new Point(8, 166),
                Size = new Size(420, 190),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            dgvLevels.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Attribute", ReadOnly = true, Width = 200, SortMode = DataGridViewColumnSortMode.NotSortable });
            // The column has no items of its own; each cell gets its own attribute's levels in
            // Load.
            dgvLevels.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = "Level", Width = 200, DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton });

            lblPrice = new Label { Text = "Price Adjustment:", AutoSize = true, Location = new Point(438, 166), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            txtPrice = new TextBox { Location = new Point(438, 184), Width = 154, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            cmdAdd = new Button { Text = "Add", Location = new Point(438, 214), Size = new Size(74, 25), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            cmdUpdate = new Button { Text = "Update", Location = new Point(518, 214), Size = new Size(74, 25), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            cmdDelete = new Button { Text = "Delete", Location = new Point(438, 244), Size = new Size(74, 25), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(426, 366), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(512, 366), Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

            Text = "Price Adjustments";
            ClientSize = new Size(600, 399);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lvAdjustments, dgvLevels, lblPrice, txtPrice, cmdAdd, cmdUpdate, cmdDelete, cmdOK, cmdCancel });

            // Starts as an empty array. Add, Update and Delete change this array and its
            // adjustment objects directly, so a caller's array set before showing is edited in
            // place.
            PriceAdjustments = new CPriceAdjustmentArray();
            Load += dlgPriceAdjustments_Load;
            lvAdjustments.SelectedIndexChanged += (sender, e) => ShowSelected();
            cmdAdd.Click += (sender, e) => StoreEditor(-1);
            cmdUpdate.Click += (sender, e) => StoreEditor(SelectedIndex());
            cmdDelete.Click += cmdDelete_Click;
        }

        /// <summary>
        /// The attributes and levels as the settings screen shows them.
        /// </summary>
        public CAttributeManager AttMgr { get; set; }

        public CPriceAdjustmentArray PriceAdjustments { get; set; }

        private void dlgPriceAdjustments_Load(object sender, EventArgs e)
        {
            // Attributes without levels get no row, so a row's position can differ from its
            // attribute index. For example, if index 1 has no levels, attribute index 2 lands in
            // row 1, which is why the index is kept in the row Tag.
            for (int a = 0; a < AttMgr.Count; a++)
            {
                if (AttMgr[a].LevelCount == 0)
                {
                    continue;
                }
                int lRow = dgvLevels.Rows.Add();
                dgvLevels.Rows[lRow].Tag = a;
                dgvLevels[0, lRow].Value = (a + 1) + ". " + AttMgr[a].Text;
                var oCell = (DataGridViewComboBoxCell)dgvLevels[1, lRow];
                oCell.Items.Add(AnyLevelText);
                for (int l = 0; l < AttMgr[a].LevelCount; l++)
                {
                    oCell.Items.Add(LevelText(a, l));
                }
                oCell.Value = AnyLevelText;
            }
            // -1 selects nothing, so Update and Delete start disabled.
            ShowAdjustments(-1);
        }

        private void ShowAdjustments(int lSelect)
        {
            lvAdjustments.BeginUpdate();
            lvAdjustments.Items.Clear();
            for (int i = 0; i < PriceAdjustments.Count; i++)
            {
                CPriceAdjustment oAdjustment = PriceAdjustments[i];
                // Key is the attribute index and Value the level index, both shown one-based. For
                // example, the pair (0, 2) reads "Attribute 1: 3. " followed by that level's text.
                string strLevels = string.Join("; ", oAdjustment.AttLevs.Select(p => "Attribute " + (p.Key + 1) + ": " + LevelText(p.Key, p.Value)));
                lvAdjustments.Items.Add(new ListViewItem(new[] { strLevels, oAdjustment.Price ?? "" }));
            }
            lvAdjustments.EndUpdate();
            // Out-of-range values, such as -1 after the last adjustment is deleted, leave nothing
            // selected.
            if (lSelect >= 0 && lSelect < lvAdjustments.Items.Count)
            {
                lvAdjustments.Items[lSelect].Selected = true;
            }
            // Clearing the items drops the selection, so the buttons are set from the selection
            // just restored.
            cmdUpdate.Enabled = cmdDelete.Enabled = SelectedIndex() >= 0;
        }

        /// <summary>
        /// Shows the selected adjustment in the editor.
        /// </summary>
        private void ShowSelected()
        {
            int lIndex = SelectedIndex();
            cmdUpdate.Enabled = cmdDelete.Enabled = lIndex >= 0;
            if (lIndex < 0)
            {
                return;
            }
            CPriceAdjustment oAdjustment = PriceAdjustments[lIndex];
            foreach (DataGridViewRow oRow in dgvLevels.Rows)
            {
                // Every row was created in Load with its attribute index as Tag.
                int lAtt = (int)oRow.Tag;
                // When the adjustment has no pair for this attribute, FirstOrDefault returns the
                // default pair (0, 0). The Any check below decides whether the pair is real, so a
                // missing attribute shows "(Any)" rather than level 1.
                var oPair = oAdjustment.AttLevs.FirstOrDefault(p => p.Key == lAtt);
                bool bUsed = oAdjustment.AttLevs.Any(p => p.Key == lAtt);
                oRow.Cells[1].Value = bUsed ? LevelText(lAtt, oPair.Value) : AnyLevelText;
            }
            txtPrice.Text = oAdjustment.Price ?? "";
        }

        /// <summary>
        /// Stores the editor as a new adjustment (lIndex -1) or into the one at lIndex.
        /// </summary>
        private void StoreEditor(int lIndex)
        {
            // Commits a combo that is still being edited, so its chosen value is read below.
            dgvLevels.EndEdit();
            var oAttLevs = new List<KeyValuePair<int, int>>();
            foreach (DataGridViewRow oRow in dgvLevels.Rows)
            {
                int lAtt = (int)oRow.Tag;
                var oCell = (DataGridViewComboBoxCell)oRow.Cells[1];
                // Finds the shown text among the cell's items. "(Any)" gives 0 and is skipped;
                // item 3 gives level index 2.
                int lItem = oCell.Items.IndexOf(oCell.Value);
                if (lItem > 0)
                {
                    oAttLevs.Add(new KeyValuePair<int, int>(lAtt, lItem - 1));
                }
            }
            // Both checks return before anything is changed, so a rejected edit leaves the list as
            // it was.
            if (oAttLevs.Count == 0)
            {
                MessageBox.Show(this, "Please choose a level of at least one attribute.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (txtPrice.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter the price adjustment.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPrice.Focus();
                return;
            }

            // Update overwrites the existing object, so its position in the list stays the same.
            CPriceAdjustment oAdjustment = lIndex >= 0 ? PriceAdjustments[lIndex] : new CPriceAdjustment();
            oAdjustment.AttLevs = oAttLevs;
            oAdjustment.Price = txtPrice.Text.Trim();
            if (lIndex < 0)
            {
                PriceAdjustments.Add(oAdjustment);
                // A new adjustment is appended last, and that index is selected after the rebuild.
                lIndex = PriceAdjustments.Count - 1;
            }
            ShowAdjustments(lIndex);
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            int lIndex = SelectedIndex();
            if (lIndex < 0)
            {
                return;
            }
            PriceAdjustments.Remove(lIndex);
            // Selects the item that moved into the deleted position, or the new last item. When
            // the list becomes empty, Count - 1 is -1 and nothing is selected.
            ShowAdjustments(Math.Min(lIndex, PriceAdjustments.Count - 1));
        }

        private int SelectedIndex()
        {
            // With MultiSelect off, at most one item is selected; -1 means none.
            return lvAdjustments.SelectedIndices.Count == 1 ? lvAdjustments.SelectedIndices[0] : -1;
        }

        private string LevelText(int lAtt, int lLev)
        {
            // Pairs that point past AttMgr's attributes or levels still get a label. For example,
            // level index 5 of an attribute with 3 levels shows "Level 6".
            return lAtt < AttMgr.Count && lLev < AttMgr[lAtt].LevelCount ? (lLev + 1) + ". " + AttMgr[lAtt].GetLevel(lLev).Text : "Level " + (lLev + 1);
        }
    }
}
