#region using

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// A titled list of check boxes with instructions above it. CheckedItemIdxs holds the 0-based
    /// indexes of the checked Items and follows every check the user makes.
    /// </summary>
    public class CheckListBoxCtrl : UserControl
    {
        #region Members

        private Label lblTitle;
        private Label lblInstructions;
        private CheckedListBox lstItems;
        private bool m_bLoading;

        #endregion

        public CheckListBoxCtrl()
        {
            InitializeComponent();
            Items = new List<string>();
            CheckedItemIdxs = new CLongArray();
        }

        #region Properties

        /// <summary>
        /// The texts of the check boxes, in order. Initialize shows them.
        /// </summary>
        public List<string> Items { get; set; }

        /// <summary>
        /// Indexes into Items of the checked boxes.
        /// </summary>
        public CLongArray CheckedItemIdxs { get; set; }

        public string Instructions
        {
            get { return lblInstructions.Text; }
            set { lblInstructions.Text = value; }
        }

        public override string Text
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows Items, checking those whose index is in CheckedItemIdxs.
        /// </summary>
        public void Initialize()
        {
            if (CheckedItemIdxs == null)
                CheckedItemIdxs = new CLongArray();

            m_bLoading = true;
            lstItems.BeginUpdate();
            lstItems.Items.Clear();
            for (int i = 0; i < Items.Count; i++)
                lstItems.Items.Add(Items[i], CheckedItemIdxs.Exists(i));
            lstItems.EndUpdate();
            m_bLoading = false;
        }

        private void lstItems_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_bLoading)
                return;

            // ItemCheck comes before the box changes, so the list is rebuilt from the new value
            List<int> lstChecked = new List<int>();
            for (int i = 0; i < lstItems.Items.Count; i++)
            {
                bool bChecked = i == e.Index ? e.NewValue == CheckState.Checked : lstItems.GetItemChecked(i);
                if (bChecked)
                    lstChecked.Add(i);
            }
            CheckedItemIdxs.RemoveAll();
            foreach (int i in lstChecked)
                CheckedItemIdxs.Add(i);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblInstructions = new Label();
            this.lstItems = new CheckedListBox();
            this.SuspendLayout();

            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Height = 20;
            this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);

            this.lblInstructions.Dock = DockStyle.Top;
            this.lblInstructions.Height = 32;

            this.lstItems.Dock = DockStyle.Fill;
            this.lstItems.CheckOnClick = true;
            this.lstItems.IntegralHeight = false;
            this.lstItems.ItemCheck += new ItemCheckEventHandler(this.lstItems_ItemCheck);

            this.Controls.Add(this.lstItems);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.lblTitle);
            this.Size = new Size(360, 260);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
