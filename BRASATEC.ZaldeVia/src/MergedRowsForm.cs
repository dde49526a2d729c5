/*
 * Dialog that edits one merged row group on a working copy and commits it to MergedRowManager only
 * when OK passes its checks. Load clones the group being edited or starts a new one, ticks its
 * attributes in a checked list whose positions are 0-based attribute indices, and copies its texts
 * into the boxes. The destination combo is rebuilt from the ticked attributes whenever a tick
 * changes, and it keeps the earlier choice if that attribute is still ticked. OK requires at least
 * two attributes and rejects any attribute already used by another group. It then replaces the
 * edited group or appends the new one and closes. AttributeListManager, ListManager and
 * MergedRowManager must be set before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Adds a merged row group (IdxToEdit -1) or edits the group at IdxToEdit: the attributes whose
    /// rows are shown as one row, its label, where it is shown, and the texts that start, separate
    /// and end the levels when several are shown. An attribute belongs to at most one group. After
    /// OK, MergedRowManager holds the change.
    /// </summary>
    public class MergedRowsForm : Form
    {
        private readonly Label lblAttributes;
        private readonly CheckedListBox lstAttributes;
        private readonly Label lblLabel;
        private readonly TextBox txtLabel;
        private readonly Label lblDestination;
        private readonly ComboBox cboDestination;
        private readonly Label lblStart;
        private readonly TextBox txtStart;
        private readonly Label lblSeparator;
        private readonly TextBox txtSeparator;
        private readonly Label lblEnd;
        private readonly TextBox txtEnd;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        /// <summary>
        /// Working copy: changes reach MergedRowManager only in cmdOK_Click, so Cancel leaves the
        /// stored group as it was.
        /// </summary>
        private CMergedRowGroup m_oGroup;

        public MergedRowsForm()
        {
            lblAttributes = new Label { Text = "Attributes to merge into one row:", AutoSize = true, Location = new Point(8, 8) };
            lstAttributes = new CheckedListBox { CheckOnClick = true, IntegralHeight = false, Location = new Point(8, 26), Size = new Size(300, 250) };
            lblLabel = new Label { Text = "Merged Row Label:", AutoSize = true, Location = new Point(320, 8) };
            txtLabel = new TextBox { Location = new Point(320, 26), Width = 260 };
            lblDestination = new Label { Text = "Show the merged row in place of:", AutoSize = true, Location = new Point(320, 56) };
            cboDestination = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(320, 74), Width = 260 };
            lblStart = new Label { Text = "Text before several levels:", AutoSize = true, Location = new Point(320, 104) };
            txtStart = new TextBox { Location = new Point(320, 122), Width = 260 };
            lblSeparator = new Label { Text = "Text between levels:", AutoSize = true, Location = new Point(320, 152) };
            txtSeparator = new TextBox { Location = new Point(320, 170), Width = 260 };
            lblEnd = new Label { Text = "Text after several levels:", AutoSize = true, Location = new Point(320, 200) };
            txtEnd = new TextBox { Location = new Point(320, 218), Width = 260 };
            cmdOK = new Button { Text = "OK", Location = new Point(414, 288), Size = new Size(80, 25) };
            // Only Cancel closes the form by itself; OK has no DialogResult, so cmdOK_Click can
            // keep the dialog open when a check fails.
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(500, 288), Size = new Size(80, 25) };

            Text = "Merged Rows";
            ClientSize = new Size(590, 322);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblAttributes, lstAttributes, lblLabel, txtLabel, lblDestination, cboDestination,
                                              lblStart, txtStart, lblSeparator, txtSeparator, lblEnd, txtEnd, cmdOK, cmdCancel });

            // Means a new group unless the caller sets IdxToEdit after construction and before
            // Load reads it.
            IdxToEdit = -1;
            Load += MergedRowsForm_Load;
            // ItemCheck fires before the item's checked state changes, so FillDestinations is
            // deferred with BeginInvoke until CheckedIndices include the new state.
            lstAttributes.ItemCheck += (sender, e) => BeginInvoke((Action)FillDestinations);
            cmdOK.Click += cmdOK_Click;
        }

        public CAttributeListManager AttributeListManager { get; set; }

        public CListManager ListManager { get; set; }

        public CMergedRowManager MergedRowManager { get; set; }

        /// <summary>
        /// The group edited, or -1 for a new one.
        /// </summary>
        public int IdxToEdit { get; set; }

        private void MergedRowsForm_Load(object sender, EventArgs e)
        {
            m_oGroup = IdxToEdit >= 0 ? MergedRowManager.Groups[IdxToEdit].Clone() : new CMergedRowGroup();
            Text = IdxToEdit >= 0 ? "Edit Merged Rows" : "Add Merged Rows";

            CPredefinedList oAttList = ListManager.GetParentListByName(AttributeListManager.AttributeListName);
            for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
            {
                // Labels come from the attribute list found by name; with no such list, or fewer
                // members than attributes, the row reads "Attribute n" with n counted from 1.
                string strLabel = oAttList != null && i < oAttList.Count ? oAttList[i].Label : "Attribute " + (i + 1);
                // Item i is checked when the group's AttributesInvolved holds index i, so those
                // stored indices are 0-based.
                lstAttributes.Items.Add((i + 1) + ". " + strLabel, m_oGroup.AttributesInvolved.Contains(i));
            }
            txtLabel.Text = m_oGroup.MergedRowLabel;
            txtStart.Text = m_oGroup.MultipleStartText;
            txtSeparator.Text = m_oGroup.MultipleItemSeparator;
            txtEnd.Text = m_oGroup.MultipleEndText;
            FillDestinations();
        }

        /// <summary>
        /// The merged row takes the place of one of its attributes' rows.
        /// </summary>
        private void FillDestinations()
        {
            // On the first fill nothing is selected, so the group's stored MergedDestination is
            // the value to keep; later fills keep the current pick.
            int lPrevious = cboDestination.SelectedIndex >= 0 ? ((KeyValuePair<string, int>)cboDestination.SelectedItem).Value : m_oGroup.MergedDestination;
            cboDestination.Items.Clear();
            foreach (int i in lstAttributes.CheckedIndices)
            {
                // Each entry pairs the shown text (Key, used as DisplayMember) with the attribute
                // index (Value) that becomes MergedDestination.
                cboDestination.Items.Add(new KeyValuePair<string, int>(lstAttributes.Items[i].ToString(), i));
            }
            cboDestination.DisplayMember = "Key";
            for (int j = 0; j < cboDestination.Items.Count; j++)
            {
                if (((KeyValuePair<string, int>)cboDestination.Items[j]).Value == lPrevious)
                {
                    cboDestination.SelectedIndex = j;
                }
            }
            // When the earlier destination is no longer ticked, the first ticked attribute takes
            // its place; with nothing ticked the combo stays empty.
            if (cboDestination.SelectedIndex < 0 && cboDestination.Items.Count > 0)
            {
                cboDestination.SelectedIndex = 0;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            List<int> lstChecked = lstAttributes.CheckedIndices.Cast<int>().ToList();
            if (lstChecked.Count < 2)
            {
                MessageBox.Show(this, "Please check at least two attributes to merge.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            for (int g = 0; g < MergedRowManager.Groups.Count; g++)
            {
                if (g == IdxToEdit)
                {
                    continue;
                }
                // DefaultIfEmpty(-1).First() yields the first attribute this other group shares
                // with the ticked ones, or -1 when there is none. For example, another group on
                // {1, 4} with ticks {0, 4} gives 4, which is reported as attribute 5.
                int lShared = MergedRowManager.Groups[g].AttributesInvolved.Where(a => lstChecked.Contains(a)).DefaultIfEmpty(-1).First();
                if (lShared >= 0)
                {
                    MessageBox.Show(this, "Attribute " + (lShared + 1) + " is already merged in another row.  An attribute may be merged in one row only.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // The form's values go into the working copy only after all checks pass, so a refused
            // OK leaves it as loaded.
            m_oGroup.AttributesInvolved = lstChecked;
            m_oGroup.MergedRowLabel = txtLabel.Text;
            m_oGroup.MergedDestination = cboDestination.SelectedIndex >= 0 ? ((KeyValuePair<string, int>)cboDestination.SelectedItem).Value : -1;
            m_oGroup.MultipleStartText = txtStart.Text;
            m_oGroup.MultipleItemSeparator = txtSeparator.Text;
            m_oGroup.MultipleEndText = txtEnd.Text;

            if (IdxToEdit >= 0)
            {
                MergedRowManager.Groups[IdxToEdit] = m_oGroup;
            }
            else
            {
                MergedRowManager.Groups.Add(m_oGroup);
            }
            // Setting DialogResult closes the modal dialog and tells the caller that the manager
            // now holds the change.
            DialogResult = DialogResult.OK;
        }
    }
}
