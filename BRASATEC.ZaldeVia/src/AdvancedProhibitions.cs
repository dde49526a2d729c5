using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the pairwise prohibitions between the levels of two attributes: the user picks the two
    /// attributes and checks the level combinations that may not appear together in a concept.
    ///
    /// The control keeps the prohibition manager of the first attribute manager it is given; an
    /// attribute manager given later (the attributes as the screen shows them) gets that same
    /// prohibition manager, so edits are never lost when the attributes are rebuilt.
    /// </summary>
    public class AdvancedProhibitions : UserControl
    {
        private readonly Label lblAtt1;
        private readonly ComboBox cboAtt1;
        private readonly Label lblAtt2;
        private readonly ComboBox cboAtt2;
        private readonly DataGridView dgvPairs;
        private readonly Button cmdClearPair;
        private readonly Label lblNote;

        private CAttributeManager m_oAttributeManager;
        private CProhibitionManager m_oProhibitions;
        private int m_lShownAtt1 = -1;
        private int m_lShownAtt2 = -1;
        private bool m_bLoading;

        public AdvancedProhibitions()
        {
            lblAtt1 = new Label { Text = "Attribute (rows):", AutoSize = true, Location = new Point(6, 8) };
            cboAtt1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(6, 26), Width = 240 };
            lblAtt2 = new Label { Text = "Attribute (columns):", AutoSize = true, Location = new Point(256, 8) };
            cboAtt2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(256, 26), Width = 240 };
            cmdClearPair = new Button { Text = "Clear", Location = new Point(506, 25), Size = new Size(80, 23) };
            lblNote = new Label { Text = "Check the combinations of levels that may not appear together.", AutoSize = true, Location = new Point(6, 54) };
            dgvPairs = new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(6, 74),
                Size = new Size(580, 260),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 200,
                EditMode = DataGridViewEditMode.EditOnEnter
            };

            Size = new Size(592, 340);
            Controls.AddRange(new Control[] { lblAtt1, cboAtt1, lblAtt2, cboAtt2, cmdClearPair, lblNote, dgvPairs });

            MaxConcepts = 1;
            cboAtt1.SelectedIndexChanged += (sender, e) => ShowPair();
            cboAtt2.SelectedIndexChanged += (sender, e) => ShowPair();
            cmdClearPair.Click += (sender, e) =>
            {
                foreach (DataGridViewRow oRow in dgvPairs.Rows)
                {
                    foreach (DataGridViewCell oCell in oRow.Cells)
                    {
                        oCell.Value = false;
                    }
                }
                StorePair();
            };
            dgvPairs.CurrentCellDirtyStateChanged += (sender, e) =>
            {
                if (dgvPairs.IsCurrentCellDirty)
                {
                    dgvPairs.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            dgvPairs.CellValueChanged += (sender, e) =>
            {
                if (!m_bLoading)
                {
                    StorePair();
                }
            };
        }

        #region Properties

        /// <summary>
        /// The attributes whose levels are prohibited; see the class remarks for its prohibitions.
        /// </summary>
        public CAttributeManager AttributeManager
        {
            get { return m_oAttributeManager; }
            set
            {
                StorePair();
                m_oAttributeManager = value;
                if (value != null)
                {
                    if (m_oProhibitions == null)
                    {
                        m_oProhibitions = value.ProhibitionManager;
                    }
                    else
                    {
                        value.ProhibitionManager = m_oProhibitions;
                    }
                }
                if (IsHandleCreated || cboAtt1.Items.Count > 0)
                {
                    Load_Renamed();
                }
            }
        }

        /// <summary>
        /// The most concepts a prohibition may span (1: prohibitions within a concept).
        /// </summary>
        public long MaxConcepts { get; set; }

        /// <summary>
        /// Whether a level may be prohibited with every level of another attribute.
        /// </summary>
        public bool AllowProhibitAllLevels { get; set; }

        public string HelpContextId { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Prepares the control before its first load.
        /// </summary>
        public void Initialize()
        {
            m_lShownAtt1 = m_lShownAtt2 = -1;
            cboAtt1.Items.Clear();
            cboAtt2.Items.Clear();
            dgvPairs.Columns.Clear();
        }

        /// <summary>
        /// Offers the attributes and shows the prohibitions between the first two.
        /// </summary>
        public void Load_Renamed()
        {
            m_bLoading = true;
            try
            {
                int lPrev1 = cboAtt1.SelectedIndex;
                int lPrev2 = cboAtt2.SelectedIndex;
                m_lShownAtt1 = m_lShownAtt2 = -1;
                cboAtt1.Items.Clear();
                cboAtt2.Items.Clear();
                int lCount = m_oAttributeManager == null ? 0 : m_oAttributeManager.Count;
                for (int i = 0; i < lCount; i++)
                {
                    string strText = (i + 1) + ". " + m_oAttributeManager[i].Text;
                    cboAtt1.Items.Add(strText);
                    cboAtt2.Items.Add(strText);
                }
                if (lCount >= 2)
                {
                    cboAtt1.SelectedIndex = lPrev1 >= 0 && lPrev1 < lCount ? lPrev1 : 0;
                    cboAtt2.SelectedIndex = lPrev2 >= 0 && lPrev2 < lCount && lPrev2 != cboAtt1.SelectedIndex ? lPrev2 : (cboAtt1.SelectedIndex == 0 ? 1 : 0);
                }
            }
            finally
            {
                m_bLoading = false;
            }
            ShowPair();
        }

        /// <summary>
        /// Keeps the checks shown in the prohibition manager.
        /// </summary>
        public void Save()
        {
            StorePair();
        }

        /// <summary>
        /// Unless AllowProhibitAllLevels, no level may be prohibited with every level of another
        /// attribute. With bQuiet the result is only returned; otherwise the user is told which.
        /// </summary>
        public bool Verify(bool bQuiet)
        {
            StorePair();
            if (AllowProhibitAllLevels || m_oAttributeManager == null || m_oProhibitions == null)
            {
                return true;
            }

            for (int a1 = 0; a1 < m_oAttributeManager.Count; a1++)
            {
                for (int a2 = 0; a2 < m_oAttributeManager.Count; a2++)
                {
                    if (a1 == a2 || m_oAttributeManager[a2].LevelCount == 0)
                    {
                        continue;
                    }
                    bool[,] abProhibited = ReadPair(a1, a2);
                    for (int l1 = 0; l1 < m_oAttributeManager[a1].LevelCount; l1++)
                    {
                        bool bAll = true;
                        for (int l2 = 0; l2 < m_oAttributeManager[a2].LevelCount && bAll; l2++)
                        {
                            bAll = abProhibited[l1, l2];
                        }
                        if (bAll)
                        {
                            if (!bQuiet)
                            {
                                MessageBox.Show(FindForm(), string.Format("Level {0} of attribute {1} is prohibited with every level of attribute {2}, so no concept could show it.  Please remove some of these prohibitions.",
                                    l1 + 1, a1 + 1, a2 + 1), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                cboAtt1.SelectedIndex = a1;
                                cboAtt2.SelectedIndex = a2;
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the levels of the chosen attributes with their prohibited combinations checked.
        /// </summary>
        private void ShowPair()
        {
            if (m_bLoading)
            {
                return;
            }
            StorePair();

            int a1 = cboAtt1.SelectedIndex;
            int a2 = cboAtt2.SelectedIndex;
            m_bLoading = true;
            try
            {
                dgvPairs.Rows.Clear();
                dgvPairs.Columns.Clear();
                m_lShownAtt1 = m_lShownAtt2 = -1;
                if (m_oAttributeManager == null || a1 < 0 || a2 < 0 || a1 == a2)
                {
                    return;
                }

                CAttribute oAtt1 = m_oAttributeManager[a1];
                CAttribute oAtt2 = m_oAttributeManager[a2];
                for (int l2 = 0; l2 < oAtt2.LevelCount; l2++)
                {
                    dgvPairs.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = oAtt2.GetLevel(l2).Text, Width = 80, SortMode = DataGridViewColumnSortMode.NotSortable });
                }
                bool[,] abProhibited = ReadPair(a1, a2);
                for (int l1 = 0; l1 < oAtt1.LevelCount && oAtt2.LevelCount > 0; l1++)
                {
                    int lRow = dgvPairs.Rows.Add();
                    dgvPairs.Rows[lRow].HeaderCell.Value = oAtt1.GetLevel(l1).Text;
                    for (int l2 = 0; l2 < oAtt2.LevelCount; l2++)
                    {
                        dgvPairs[l2, lRow].Value = abProhibited[l1, l2];
                    }
                }
                // The first cell went into editing before its value was set: leaving that edit
                // keeps the value, which ending it would overwrite.
                dgvPairs.CancelEdit();
                m_lShownAtt1 = a1;
                m_lShownAtt2 = a2;
            }
            finally
            {
                m_bLoading = false;
            }
        }

        /// <summary>
        /// Replaces the prohibitions between the shown attributes with the checked combinations.
        /// </summary>
        private void StorePair()
        {
            if (m_bLoading || m_oProhibitions == null || m_lShownAtt1 < 0 || m_lShownAtt2 < 0)
            {
                return;
            }
            // Ending the edit changes the cell's value again; the value-changed handler must not
            // store the pair once more while it is stored here.
            m_bLoading = true;
            try
            {
                dgvPairs.EndEdit();
            }
            finally
            {
                m_bLoading = false;
            }
            m_oProhibitions.RemovePairs(m_lShownAtt1, m_lShownAtt2);
            for (int lRow = 0; lRow < dgvPairs.RowCount; lRow++)
            {
                for (int lCol = 0; lCol < dgvPairs.ColumnCount; lCol++)
                {
                    if (dgvPairs[lCol, lRow].Value is bool bChecked && bChecked)
                    {
                        CProhibition oProhib = new CProhibition();
                        oProhib.AddAttLev(m_lShownAtt1, lRow);
                        oProhib.AddAttLev(m_lShownAtt2, lCol);
                        m_oProhibitions.Add(oProhib);
                    }
                }
            }
        }

        /// <summary>
        /// The prohibited level combinations of two attributes, indexed [level of a1, level of a2].
        /// </summary>
        private bool[,] ReadPair(int a1, int a2)
        {
            var abProhibited = new bool[m_oAttributeManager[a1].LevelCount, m_oAttributeManager[a2].LevelCount];
            if (m_oProhibitions == null)
            {
                return abProhibited;
            }
            CProhibition oProhib = null;
            m_oProhibitions.InitializePairIterator(a1, a2);
            while (m_oProhibitions.GetNextPair(ref oProhib))
            {
                int lAttA, lLevA, lAttB, lLevB;
                oProhib.GetAttLev(0, out lAttA, out lLevA);
                oProhib.GetAttLev(1, out lAttB, out lLevB);
                int l1 = lAttA == a1 ? lLevA : lLevB;
                int l2 = lAttA == a1 ? lLevB : lLevA;
                if (l1 >= 0 && l1 < abProhibited.GetLength(0) && l2 >= 0 && l2 < abProhibited.GetLength(1))
                {
                    abProhibited[l1, l2] = true;
                }
            }
            return abProhibited;
        }

        #endregion
    }
}
