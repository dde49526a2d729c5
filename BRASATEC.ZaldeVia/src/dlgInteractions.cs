/*
 * Lets the user build the list of attribute pairs an ACBC analysis estimates as interactions. The
 * combo boxes list AttNames by settings-grid row, and AttListIndex turns a chosen row into the
 * attribute-list index stored in Interactions. Add and Remove change the caller's Interactions
 * collection at once, so Close and Escape both end the dialog with OK and nothing is undone. The
 * list box is redrawn from the collection after each change, so list position i always stands for
 * Interactions[i].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the interactions an ACBC analysis estimates: pairs of two different attributes, chosen
    /// by name (in the settings grid's row order) and kept as attribute-list indices. The dialog
    /// changes the Interactions collection it is given as the user adds and removes pairs.
    /// </summary>
    public class dlgInteractions : Form
    {
        private readonly ComboBox cboAttribute1;
        private readonly ComboBox cboAttribute2;
        private readonly Button cmdAdd;
        private readonly ListBox lstInteractions;
        private readonly Button cmdRemove;
        /// <summary>
        /// Close is both the accept and the cancel button, so every way of leaving returns OK with
        /// the edits already applied.
        /// </summary>
        private readonly Button cmdClose;

        /// <summary>Attribute names in the settings grid's row order.</summary>
        public List<string> AttNames { get; set; }

        /// <summary>Attribute-list index of each row.</summary>
        public CLongArray AttListIndex { get; set; }

        /// <summary>The interactions, as attribute-list index pairs.</summary>
        public CEffects Interactions { get; set; }

        public dlgInteractions()
        {
            Text = "Interactions";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 330);

            Label lblAdd = new Label { Text = "Interaction between", AutoSize = true, Location = new Point(12, 14) };
            cboAttribute1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 34), Width = 170 };
            Label lblAnd = new Label { Text = "and", AutoSize = true, Location = new Point(190, 38) };
            cboAttribute2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(222, 34), Width = 170 };
            cmdAdd = new Button { Text = "Add", Location = new Point(398, 33), Width = 50 };
            Label lblList = new Label { Text = "Interactions", AutoSize = true, Location = new Point(12, 70) };
            lstInteractions = new ListBox { Location = new Point(12, 90), Size = new Size(380, 190) };
            cmdRemove = new Button { Text = "Remove", Location = new Point(398, 90), Width = 50 };
            cmdClose = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(373, 292), Width = 75 };

            Controls.AddRange(new Control[] { lblAdd, cboAttribute1, lblAnd, cboAttribute2, cmdAdd, lblList, lstInteractions, cmdRemove, cmdClose });
            AcceptButton = cmdClose;
            CancelButton = cmdClose;

            Load += dlgInteractions_Load;
            cmdAdd.Click += cmdAdd_Click;
            cmdRemove.Click += cmdRemove_Click;
            lstInteractions.SelectedIndexChanged += (sender, e) => cmdRemove.Enabled = lstInteractions.SelectedIndex >= 0;
        }

        private void dlgInteractions_Load(object sender, EventArgs e)
        {
            cboAttribute1.Items.AddRange(AttNames.ToArray());
            cboAttribute2.Items.AddRange(AttNames.ToArray());
            // Preselects two different rows so that Add gives a valid pair at once; with fewer
            // than two attributes no pair is possible and Add stays disabled.
            if (AttNames.Count >= 2)
            {
                cboAttribute1.SelectedIndex = 0;
                cboAttribute2.SelectedIndex = 1;
            }
            cmdAdd.Enabled = AttNames.Count >= 2;
            ShowInteractions();
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            int lRow1 = cboAttribute1.SelectedIndex;
            int lRow2 = cboAttribute2.SelectedIndex;
            // A combo box with no selection, as when there are fewer than two attributes, adds
            // nothing.
            if (lRow1 < 0 || lRow2 < 0)
            {
                return;
            }
            if (lRow1 == lRow2)
            {
                MessageBox.Show(this, "An interaction needs two different attributes.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Rows are mapped to attribute-list indices before the duplicate check, because
            // Interactions holds list indices, not grid rows.
            int lAtt1 = AttListIndex[lRow1];
            int lAtt2 = AttListIndex[lRow2];
            if (Interactions.Exists(lAtt1, lAtt2))
            {
                MessageBox.Show(this, "This interaction is already in the list.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Interactions.Add(lAtt1, lAtt2);
            ShowInteractions();
            // Selects the last entry of the redrawn list.
            lstInteractions.SelectedIndex = lstInteractions.Items.Count - 1;
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            int lSel = lstInteractions.SelectedIndex;
            if (lSel < 0)
            {
                return;
            }
            // Works because ShowInteractions lists the pairs in collection order, so the selected
            // position is the collection index.
            KeyValuePair<int, int> oPair = Interactions[lSel];
            Interactions.Remove(oPair.Key, oPair.Value);
            ShowInteractions();
            if (lstInteractions.Items.Count > 0)
            {
                // Keeps the selection at the same position, or on the new last entry when the last
                // one was removed: removing entry 2 of 3 selects entry 1.
                lstInteractions.SelectedIndex = Math.Min(lSel, lstInteractions.Items.Count - 1);
            }
        }

        /// <summary>
        /// Lists the pairs in the collection's order, so list position i is Interactions[i].
        /// </summary>
        private void ShowInteractions()
        {
            lstInteractions.Items.Clear();
            for (int i = 0; i < Interactions.Count; i++)
            {
                lstInteractions.Items.Add(AttName(Interactions[i].Key) + " x " + AttName(Interactions[i].Value));
            }
            // Clearing the items drops the selection, so Remove is disabled until the user picks
            // an entry again.
            cmdRemove.Enabled = lstInteractions.SelectedIndex >= 0;
        }

        private string AttName(int lAttListIdx)
        {
            // A list index with no row in AttListIndex gets a 1-based fallback name, such as
            // "Attribute 6" for index 5.
            int lRow = AttListIndex.Find(lAttListIdx);
            return lRow >= 0 ? AttNames[lRow] : "Attribute " + (lAttListIdx + 1);
        }
    }
}
