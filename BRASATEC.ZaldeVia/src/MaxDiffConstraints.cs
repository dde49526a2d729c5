/*
 * Lets the user build "preferred > less preferred" item pairs for MaxDiff constraints and shows
 * them as text. ItemsList fills both combo boxes with one entry per list member, and Constraints
 * supplies the tuple array that is edited in place. Both setters redraw the list box through
 * FillConstraints, so they may be set in either order. Add appends a two-slot tuple of 1-based
 * item numbers. Remove deletes by list position, which relies on the list box holding exactly one
 * row per tuple.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The constraints page of MaxDiff analyses: pairs "item A is preferred to item B" that the
    /// estimation must respect, picked from the exercise's list (items numbered from 1, as the
    /// constraint coder reads them), and for latent class the option to use scale constraints.
    /// The page edits its own Constraints array; the manager writes it back on Save.
    /// </summary>
    public class MaxDiffConstraints : UserControl
    {
        private Label lblBetter;
        private ComboBox cboBetter;
        private Label lblWorse;
        private ComboBox cboWorse;
        private Button cmdAdd;
        private ListBox lstConstraints;
        private Button cmdRemove;
        private CheckBox chkUseScaleConstraints;

        /// <summary>
        /// Starts empty and is never null, because the setter replaces null with a new array;
        /// FillConstraints and the click handlers iterate it without a check.
        /// </summary>
        private CTupleArray m_oConstraints = new CTupleArray();
        private CPredefinedList m_oItemsList;

        public MaxDiffConstraints()
        {
            InitializeComponent();
        }

        public CTupleArray Constraints
        {
            get { return m_oConstraints; }
            set
            {
                m_oConstraints = value ?? new CTupleArray();
                FillConstraints();
            }
        }

        public CPredefinedList ItemsList
        {
            get { return m_oItemsList; }
            set
            {
                m_oItemsList = value;
                cboBetter.Items.Clear();
                cboWorse.Items.Clear();
                if (value != null)
                {
                    // Combo index i stands for item i + 1, which is why cmdAdd adds 1 to
                    // SelectedIndex; for example, the third entry is item 3.
                    for (int i = 0; i < value.Count; i++)
                    {
                        cboBetter.Items.Add(ItemText(i + 1));
                        cboWorse.Items.Add(ItemText(i + 1));
                    }
                }
                // Redrawn so that existing constraints pick up the new item labels.
                FillConstraints();
            }
        }

        public bool ShowScaleConstraints
        {
            get { return chkUseScaleConstraints.Visible; }
            set { chkUseScaleConstraints.Visible = value; }
        }

        public bool UseScaleConstraints
        {
            get { return chkUseScaleConstraints.Checked; }
            set { chkUseScaleConstraints.Checked = value; }
        }

        /// <summary>
        /// Shows the constraints and the item choices again (after the manager reset them).
        /// </summary>
        public void Reset()
        {
            // With both choices cleared, cmdAdd does nothing until two items are picked again.
            cboBetter.SelectedIndex = -1;
            cboWorse.SelectedIndex = -1;
            FillConstraints();
        }

        private string ItemText(int lItem)
        {
            // Numbers outside 1..Count, or any number while no list is set, show as the bare
            // number; otherwise 3 becomes "3. " plus the label of member index 2.
            if (m_oItemsList == null || lItem < 1 || lItem > m_oItemsList.Count)
                return lItem.ToString();
            return lItem + ". " + m_oItemsList[lItem - 1].Label;
        }

        private void FillConstraints()
        {
            lstConstraints.BeginUpdate();
            lstConstraints.Items.Clear();
            foreach (CTuple oTuple in m_oConstraints)
                lstConstraints.Items.Add(oTuple.Count < 2 ? "" : ItemText(oTuple[0]) + "  >  " + ItemText(oTuple[1]));
            lstConstraints.EndUpdate();
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            int lBetter = cboBetter.SelectedIndex + 1;
            int lWorse = cboWorse.SelectedIndex + 1;
            // A missing choice gives -1 + 1 = 0, so the handler ends here without a message.
            if (lBetter < 1 || lWorse < 1)
                return;
            if (lBetter == lWorse)
            {
                MessageBox.Show("An item cannot be constrained against itself.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An identical ordered pair already present is skipped without a message; the reverse
            // pair (B > A) is not treated as the same.
            foreach (CTuple oExisting in m_oConstraints)
                if (oExisting.Count >= 2 && oExisting[0] == lBetter && oExisting[1] == lWorse)
                    return;
            var oTuple = new CTuple();
            oTuple.Initialize(2);
            oTuple[0] = lBetter;
            oTuple[1] = lWorse;
            m_oConstraints.Add(oTuple);
            FillConstraints();
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            // Removing from the highest selected row down keeps the positions still to be removed
            // valid, since each removal shifts only the rows after it.
            for (int i = lstConstraints.SelectedIndices.Count - 1; i >= 0; i--)
                m_oConstraints.Remove(lstConstraints.SelectedIndices[i]);
            FillConstraints();
        }

        private void InitializeComponent()
        {
            this.lblBetter = new Label { AutoSize = true, Location = new Point(8, 10), Text = "&Preferred item:" };
            this.cboBetter = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 7), Size = new Size(290, 21) };
            this.lblWorse = new Label { AutoSize = true, Location = new Point(8, 38), Text = "&Less preferred item:" };
            this.cboWorse = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 35), Size = new Size(290, 21) };
            this.cmdAdd = new Button { Location = new Point(345, 63), Size = new Size(75, 23), Text = "&Add" };
            this.cmdAdd.Click += new EventHandler(this.cmdAdd_Click);
            this.lstConstraints = new ListBox { Location = new Point(8, 94), Size = new Size(412, 200), SelectionMode = SelectionMode.MultiExtended };
            this.cmdRemove = new Button { Location = new Point(345, 300), Size = new Size(75, 23), Text = "&Remove" };
            this.cmdRemove.Click += new EventHandler(this.cmdRemove_Click);
            this.chkUseScaleConstraints = new CheckBox { AutoSize = true, Location = new Point(8, 334), Text = "Use &scale constraints" };

            this.Controls.AddRange(new Control[]
            {
                this.lblBetter, this.cboBetter, this.lblWorse, this.cboWorse, this.cmdAdd,
                this.lstConstraints, this.cmdRemove, this.chkUseScaleConstraints
            });
            this.Size = new Size(430, 360);
        }
    }
}
