using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The anchored scaling page of MaxDiff analyses: whether the indirect (dual-response) and
    /// the direct anchor are used, and for the direct anchor one logic expression per list item
    /// (e.g. Q5>3) that tells when the item lies above the anchor. The grid lists the items of the
    /// exercise's list; GetLogic returns one entry per item, indexed like the list.
    /// </summary>
    public class AnchoredScaling : UserControl
    {
        public CheckBox chkUseIndirectInAnalysis;
        public CheckBox chkUseDirectInAnalysis;
        private Label lblLogic;
        private DataGridView grdLogic;
        private DataGridViewTextBoxColumn colItem;
        private DataGridViewTextBoxColumn colLogic;

        public AnchoredScaling(CMaxDiffExerciseAna oExerciseAna)
        {
            InitializeComponent();
            FillItems(oExerciseAna);
        }

        private void FillItems(CMaxDiffExerciseAna oExerciseAna)
        {
            if (oExerciseAna == null)
                return;
            var oMaxDiffManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
            CMaxDiffExercise oExercise = oMaxDiffManager.ExerciseById(oExerciseAna.ExerciseId);
            if (oExercise == null)
                return;
            CPredefinedList oList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"))
                                        .GetParentListByName(oExercise.ListName);
            if (oList == null)
                return;
            for (int i = 0; i < oList.Count; i++)
                grdLogic.Rows.Add((i + 1) + ". " + oList[i].Label, "");
        }

        /// <summary>
        /// Puts the stored logic into the grid, entry i beside item i. Items without an entry
        /// get empty logic.
        /// </summary>
        public void SetLogic(List<string> astrLogic)
        {
            for (int i = 0; i < grdLogic.Rows.Count; i++)
                grdLogic.Rows[i].Cells[1].Value = astrLogic != null && i < astrLogic.Count ? astrLogic[i] : "";
        }

        public List<string> GetLogic()
        {
            grdLogic.EndEdit();
            var astrLogic = new List<string>();
            foreach (DataGridViewRow oRow in grdLogic.Rows)
                astrLogic.Add(Convert.ToString(oRow.Cells[1].Value).Trim());
            return astrLogic;
        }

        /// <summary>
        /// The logic grid is editable only while the direct anchor is used.
        /// </summary>
        public void chkUseDirectInAnalysis_Click(object sender, EventArgs e)
        {
            grdLogic.Enabled = chkUseDirectInAnalysis.Checked;
            lblLogic.Enabled = chkUseDirectInAnalysis.Checked;
            grdLogic.DefaultCellStyle.BackColor = grdLogic.Enabled ? SystemColors.Window : SystemColors.Control;
        }

        private void InitializeComponent()
        {
            this.chkUseIndirectInAnalysis = new CheckBox { AutoSize = true, Location = new Point(8, 8), Text = "Use &indirect (dual-response) anchoring" };
            this.chkUseDirectInAnalysis = new CheckBox { AutoSize = true, Location = new Point(8, 34), Text = "Use &direct anchoring" };
            this.chkUseDirectInAnalysis.Click += new EventHandler(this.chkUseDirectInAnalysis_Click);
            this.lblLogic = new Label { AutoSize = true, Location = new Point(8, 62), Text = "Threshold &logic (an item is above the anchor when its logic is true):" };
            this.colItem = new DataGridViewTextBoxColumn { HeaderText = "Item", ReadOnly = true, Width = 200 };
            this.colLogic = new DataGridViewTextBoxColumn { HeaderText = "Logic", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            this.grdLogic = new DataGridView
            {
                Location = new Point(8, 82),
                Size = new Size(440, 300),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false
            };
            this.grdLogic.Columns.AddRange(new DataGridViewColumn[] { this.colItem, this.colLogic });

            this.Size = new Size(460, 400);
            this.Controls.AddRange(new Control[] { this.chkUseIndirectInAnalysis, this.chkUseDirectInAnalysis, this.lblLogic, this.grdLogic });
        }
    }
}
