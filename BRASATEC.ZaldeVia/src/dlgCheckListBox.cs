/*
 * Shows a list of texts with check boxes and returns the positions of the checked texts. The list
 * is filled in the Load handler, so Items and CheckedItemIdxs must be set before the dialog is
 * shown. OK replaces CheckedItemIdxs with a new array of the checked indexes in ascending order.
 * The array the caller gave is not changed, and after Cancel the property still refers to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Lets the user check items of a list. Items are the texts, CheckedItemIdxs the positions of
    /// the checked ones: given, they are checked when the dialog opens; after OK they are the
    /// user's choice.
    /// </summary>
    public class dlgCheckListBox : Form
    {
        private readonly Label lblInstructions;
        private readonly CheckedListBox lstItems;
        private readonly Button cmdCheckAll;
        private readonly Button cmdUncheckAll;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public dlgCheckListBox()
        {
            lblInstructions = new Label { AutoSize = false, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(8, 8), Size = new Size(364, 40) };
            lstItems = new CheckedListBox
            {
                CheckOnClick = true,
                IntegralHeight = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 52),
                Size = new Size(364, 240)
            };
            cmdCheckAll = new Button { Text = "Check All", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 300), Size = new Size(80, 25) };
            cmdUncheckAll = new Button { Text = "Uncheck All", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(94, 300), Size = new Size(80, 25) };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(206, 300), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(292, 300), Size = new Size(80, 25) };

            ClientSize = new Size(380, 333);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, lstItems, cmdCheckAll, cmdUncheckAll, cmdOK, cmdCancel });

            // The defaults mean that a caller who sets nothing sees an empty list instead of a
            // null reference in Load.
            Items = new List<string>();
            CheckedItemIdxs = new CLongArray();

            Load += (sender, e) =>
            {
                // Clearing first means showing the dialog again does not duplicate the items.
                lstItems.Items.Clear();
                for (int i = 0; i < Items.Count; i++)
                {
                    // An index in CheckedItemIdxs that is at or beyond Items.Count has no item and
                    // is ignored.
                    lstItems.Items.Add(Items[i], CheckedItemIdxs.Exists(i));
                }
            };
            cmdCheckAll.Click += (sender, e) => SetAllChecked(true);
            cmdUncheckAll.Click += (sender, e) => SetAllChecked(false);
            cmdOK.Click += (sender, e) =>
            {
                var oChecked = new CLongArray();
                foreach (int i in lstItems.CheckedIndices)
                {
                    oChecked.Add(i);
                }
                // A new array is assigned rather than the given one being edited, so only OK
                // changes what the caller reads.
                CheckedItemIdxs = oChecked;
                DialogResult = DialogResult.OK;
            };
        }

        public List<string> Items { get; set; }

        public CLongArray CheckedItemIdxs { get; set; }

        public string Instructions
        {
            get { return lblInstructions.Text; }
            set { lblInstructions.Text = value; }
        }

        /// <summary>
        /// This affects only the check boxes. Nothing is stored until OK.
        /// </summary>
        private void SetAllChecked(bool bChecked)
        {
            for (int i = 0; i < lstItems.Items.Count; i++)
            {
                lstItems.SetItemChecked(i, bChecked);
            }
        }
    }
}
