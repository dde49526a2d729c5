/*
 * A grouped check-box list whose caller sets Items and CheckedItemIdxs and then calls Initialize
 * to fill it. After that the ItemCheck handler keeps CheckedItemIdxs in step with every check
 * change, including those made by the Check All and Uncheck All buttons, which go through
 * SetItemChecked. m_bLoading stops the handler while Initialize fills the list, so filling never
 * edits CheckedItemIdxs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A titled list of items with check boxes. Initialize shows Items with the positions in
    /// CheckedItemIdxs checked; from then on CheckedItemIdxs follows every check the user makes.
    /// </summary>
    public class CheckListBoxCtrl : UserControl
    {
        private readonly GroupBox fraItems;
        private readonly Label lblInstructions;
        private readonly CheckedListBox lstItems;
        private readonly Button cmdCheckAll;
        private readonly Button cmdUncheckAll;
        /// <summary>
        /// True only while Initialize is filling the list.
        /// </summary>
        private bool m_bLoading;

        public CheckListBoxCtrl()
        {
            fraItems = new GroupBox { Dock = DockStyle.Fill, Padding = new Padding(8) };
            lblInstructions = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 36 };
            lstItems = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
            var pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            cmdCheckAll = new Button { Text = "Check All", Size = new Size(90, 25) };
            cmdUncheckAll = new Button { Text = "Uncheck All", Size = new Size(90, 25) };
            pnlButtons.Controls.AddRange(new Control[] { cmdCheckAll, cmdUncheckAll });

            // The Fill-docked list is added first so that the top label and the bottom buttons
            // dock before it, and it takes the space between them.
            fraItems.Controls.Add(lstItems);
            fraItems.Controls.Add(lblInstructions);
            fraItems.Controls.Add(pnlButtons);
            Controls.Add(fraItems);
            Size = new Size(400, 300);

            // Empty defaults let Initialize run before the caller has set anything.
            Items = new List<string>();
            CheckedItemIdxs = new CLongArray();

            lstItems.ItemCheck += lstItems_ItemCheck;
            cmdCheckAll.Click += (sender, e) => SetAllChecked(true);
            cmdUncheckAll.Click += (sender, e) => SetAllChecked(false);
        }

        public List<string> Items { get; set; }

        /// <summary>
        /// The positions of the checked items.
        /// </summary>
        public CLongArray CheckedItemIdxs { get; set; }

        public string Instructions
        {
            get { return lblInstructions.Text; }
            set { lblInstructions.Text = value; }
        }

        /// <summary>
        /// The title above the list.
        /// </summary>
        public override string Text
        {
            get { return fraItems.Text; }
            set { fraItems.Text = value; }
        }

        public void Initialize()
        {
            // Any ItemCheck raised while the items are re-added returns at once, so
            // CheckedItemIdxs is read here and never changed.
            m_bLoading = true;
            try
            {
                lstItems.Items.Clear();
                for (int i = 0; i < Items.Count; i++)
                {
                    // An item is checked when its position is in CheckedItemIdxs; positions past
                    // the end of Items show nothing but stay in the array.
                    lstItems.Items.Add(Items[i], CheckedItemIdxs.Exists(i));
                }
            }
            finally
            {
                m_bLoading = false;
            }
        }

        private void lstItems_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_bLoading)
            {
                return;
            }
            // ItemCheck fires before the state changes, so e.NewValue is the coming state. Find
            // gives a negative result when the position is not in the array, which keeps the array
            // free of duplicates; any state other than Checked counts as unchecked.
            int lPos = CheckedItemIdxs.Find(e.Index);
            if (e.NewValue == CheckState.Checked && lPos < 0)
            {
                CheckedItemIdxs.Add(e.Index);
            }
            else if (e.NewValue != CheckState.Checked && lPos >= 0)
            {
                CheckedItemIdxs.Remove(lPos);
            }
        }

        private void SetAllChecked(bool bChecked)
        {
            // Each call raises ItemCheck, so Check All appends, in list order, the positions not
            // yet in CheckedItemIdxs.
            for (int i = 0; i < lstItems.Items.Count; i++)
            {
                lstItems.SetItemChecked(i, bChecked);
            }
        }
    }
}
