/*
 * Shows a conditional relationship as a grid. It has one read-only column for each of its
 * attributes, showing level texts, and a final editable text column. The Load handler walks the
 * relationship's text iterator, keeps only the tuples in which every attribute has a level, and
 * records each row's tuple in m_lstTuples. On OK every row's text is written back to its tuple.
 * CondRel and AttMgr must be set before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the texts of a conditional relationship: one row for each combination of levels of
    /// its attributes, with the text (HTML with BRASATEC Script) shown for that combination. The
    /// dialog works on the CondRel it is given; after OK it holds the edited texts.
    /// </summary>
    public class dlgCondRelTable : Form
    {
        private readonly Label lblInstructions;
        private readonly DataGridView dgvTable;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        /// <summary>
        /// Entry k is the tuple of grid row k. The user cannot add or delete rows, so this pairing
        /// holds until OK.
        /// </summary>
        private readonly List<CTuple> m_lstTuples = new List<CTuple>();
        /// <summary>
        /// Index of the text column. Because it is added after the attribute columns, it equals
        /// CondRel.AttributeCount.
        /// </summary>
        private int m_lTextColumn;

        public dlgCondRelTable()
        {
            lblInstructions = new Label
            {
                Text = "Enter the text shown for each combination of levels.",
                AutoSize = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(684, 20)
            };
            dgvTable = new DataGridView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 32),
                Size = new Size(684, 380),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                EditMode = DataGridViewEditMode.EditOnEnter
            };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(526, 420), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(612, 420), Size = new Size(80, 25) };

            Text = "Conditional Relationship Table";
            ClientSize = new Size(700, 453);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, dgvTable, cmdOK, cmdCancel });

            Load += dlgCondRelTable_Load;
            cmdOK.Click += cmdOK_Click;
        }

        public ICondRel CondRel { get; set; }

        /// <summary>
        /// The attributes and levels as the settings screen shows them.
        /// </summary>
        public CAttributeManager AttMgr { get; set; }

        public CAttributeListManager AttributeListManager { get; set; }

        public IExercise Exercise { get; set; }

        /// <summary>
        /// Lists every combination in which each attribute shows a level (tuple values are levels
        /// counted from 1; 0 would be "no level").
        /// </summary>
        private void dlgCondRelTable_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < CondRel.AttributeCount; i++)
            {
                // GetAttributeIndex maps the relationship's i-th attribute to its position in
                // AttMgr.
                CAttribute oAttribute = AttMgr[CondRel.GetAttributeIndex(i)];
                dgvTable.Columns.Add(new DataGridViewTextBoxColumn
                {
                    HeaderText = oAttribute.Text,
                    ReadOnly = true,
                    Width = 140,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle = { BackColor = SystemColors.ButtonFace }
                });
            }
            m_lTextColumn = dgvTable.Columns.Add(new DataGridViewTextBoxColumn
            {
                HeaderText = "Text",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            });

            CTuple oTuple = null;
            string strText = null;
            // The level counts from AttMgr set how far the iterator runs. GetNextText returns
            // false when no tuple is left.
            CondRel.InitializeTextIterator(AttMgr.LevelCounts);
            while (CondRel.GetNextText(ref oTuple, ref strText))
            {
                bool bAllLevels = true;
                for (int i = 0; i < oTuple.Count && bAllLevels; i++)
                {
                    bAllLevels = oTuple[i] > 0;
                }
                if (!bAllLevels)
                {
                    continue;
                }

                int lRow = dgvTable.Rows.Add();
                for (int i = 0; i < oTuple.Count; i++)
                {
                    CAttribute oAttribute = AttMgr[CondRel.GetAttributeIndex(i)];
                    // A tuple value of 2 shows the attribute's level 1 (zero-based), that is, its
                    // second level.
                    dgvTable[i, lRow].Value = oAttribute.GetLevel(oTuple[i] - 1).Text;
                }
                // A null text is shown as an empty cell.
                dgvTable[m_lTextColumn, lRow].Value = strText ?? "";
                // A copy is kept for each row, so every row has its own tuple object, separate
                // from the one the iterator passes back by ref.
                m_lstTuples.Add(oTuple.Clone());
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // EndEdit commits the cell being edited. Without it the last text typed would not be
            // in the cell values read below.
            dgvTable.EndEdit();
            for (int lRow = 0; lRow < m_lstTuples.Count; lRow++)
            {
                CondRel.SetConditionalText(m_lstTuples[lRow], Convert.ToString(dgvTable[m_lTextColumn, lRow].Value) ?? "");
            }
            DialogResult = DialogResult.OK;
        }
    }
}
