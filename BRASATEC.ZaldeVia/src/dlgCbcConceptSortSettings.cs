/*
 * Lists the attributes as numbered lines and reads the selection back as a zero-based index
 * through SortAttribute. OK, or a double-click on the list, closes the dialog only when a line is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Picks the attribute whose levels order the concepts within each CBC task. SortAttribute is
    /// the zero-based attribute index, -1 while none is chosen; OK requires a choice.
    /// </summary>
    public class dlgCbcConceptSortSettings : Form
    {
        private Label lblAttribute;
        private ListBox lstAttributes;
        private Button cmdOK;
        private Button cmdCancel;

        public dlgCbcConceptSortSettings()
        {
            InitializeComponent();
        }

        public List<string> AttLabels
        {
            set
            {
                lstAttributes.Items.Clear();
                for (int i = 0; value != null && i < value.Count; i++)
                {
                    // Lines are numbered from 1, so index 1 labelled "Price" shows as "2. Price".
                    lstAttributes.Items.Add((i + 1) + ". " + value[i]);
                }
            }
        }

        public int SortAttribute
        {
            get { return lstAttributes.SelectedIndex; }
            // The value is checked against the items already listed, so AttLabels must be set
            // first; an out-of-range value such as 5 with three items clears the selection.
            set { lstAttributes.SelectedIndex = value >= 0 && value < lstAttributes.Items.Count ? value : -1; }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // A double-click on the list also reaches this handler, so a double-click with nothing
            // selected shows this warning too.
            if (lstAttributes.SelectedIndex < 0)
            {
                MessageBox.Show(this, "Please select the attribute to sort the concepts by.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblAttribute = new Label { AutoSize = true, Location = new Point(12, 12), Text = "Sort the concepts by the levels of &attribute:" };
            this.lstAttributes = new ListBox { Location = new Point(12, 32), Size = new Size(300, 160) };
            this.lstAttributes.DoubleClick += new EventHandler(this.cmdOK_Click);
            this.cmdOK = new Button { Location = new Point(156, 204), Size = new Size(75, 23), Text = "OK" };
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            this.cmdCancel = new Button { Location = new Point(237, 204), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { this.lblAttribute, this.lstAttributes, this.cmdOK, this.cmdCancel });
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(324, 239);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Concept Sort Settings";
        }
    }
}
