/*
 * Binds an AttributeTable to an attribute grid, a level grid and an interactions box. Initialize
 * must run before any editing, because the handlers use the stored table. It fills the coding
 * choices before the rows, so each row's coding is among the column's items. m_bLoading silences
 * the grid's change events while rows are rebuilt. Grid edits are committed as soon as a combo
 * value is picked, written to the attribute by matching display names, and then reported through
 * OnChanged. Interaction edits go through the table, after which the list is rebuilt.
 */
#region using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BRASATEC.Data.Conjoint;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// Shows and edits an analysis' attribute table in place: each attribute's coding method and
    /// rank order, the levels of the selected attribute, and the two-way interactions. Every change
    /// is written straight into the table and reported through the handler given to Initialize.
    /// </summary>
    public class AttributeView : UserControl
    {
        #region Members

        /// <summary>
        /// These match the order in which InitializeComponent adds the columns, so both must change
        /// together.
        /// </summary>
        private const int ColLabel = 0;
        private const int ColCoding = 1;
        private const int ColRankOrder = 2;

        private ToolStrip tsTools;
        private SplitContainer splitMain;
        private DataGridView grdAttributes;
        private DataGridView grdLevels;
        private GroupBox fraInteractions;
        private ListBox lstInteractions;
        private ComboBox cboInteraction1;
        private ComboBox cboInteraction2;
        private Button cmdAddInteraction;
        private Button cmdRemoveInteraction;

        private AttributeTable m_oAttributes;
        private EventHandler m_oChanged;
        /// <summary>
        /// True while the rows are rebuilt, so that CellValueChanged neither writes back nor
        /// reports, and CurrentCellChanged does not reload the levels.
        /// </summary>
        private bool m_bLoading;
        private bool m_bReadOnly;
        /// <summary>
        /// Kept separately because the strip's visibility also depends on whether it has any items.
        /// </summary>
        private bool m_bShowBuildAttributeTable;

        #endregion

        public AttributeView()
        {
            InitializeComponent();
        }

        #region Properties

        public bool ShowCodingMethods
        {
            get { return grdAttributes.Columns[ColCoding].Visible; }
            set { grdAttributes.Columns[ColCoding].Visible = value; }
        }

        public bool ShowRankOrders
        {
            get { return grdAttributes.Columns[ColRankOrder].Visible; }
            set { grdAttributes.Columns[ColRankOrder].Visible = value; }
        }

        /// <summary>
        /// Shows the interactions box; when hidden, the table's interactions stay as they are.
        /// </summary>
        public bool ShowInteractions
        {
            get { return !splitMain.Panel2Collapsed; }
            set { splitMain.Panel2Collapsed = !value; }
        }

        /// <summary>
        /// Shows the level labels and values of the selected attribute.
        /// </summary>
        public bool ShowImportLevelData
        {
            get { return grdLevels.Visible; }
            set { grdLevels.Visible = value; }
        }

        /// <summary>
        /// Shows the tool strip with the items handed to Initialize.
        /// </summary>
        public bool ShowBuildAttributeTable
        {
            get { return m_bShowBuildAttributeTable; }
            set
            {
                m_bShowBuildAttributeTable = value;
                // For example, requesting the strip while there are no tool items leaves it
                // hidden. Initialize reapplies this after refilling the items.
                tsTools.Visible = value && tsTools.Items.Count > 0;
            }
        }

        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set
            {
                m_bReadOnly = value;
                // Takes effect at once, whether it is set before or after Initialize.
                UpdateEnabled();
            }
        }

        #endregion

        #region Methods

        public void Initialize(AttributeTable oAttributes)
        {
            // Passes no tool items and no handler, so edits are made but not reported.
            Initialize(oAttributes, new List<ToolStripItem>(), null);
        }

        /// <summary>
        /// Shows oAttributes for editing. lstToolItems go on the tool strip; oChanged (may be null)
        /// is called after each change the user makes.
        /// </summary>
        public void Initialize(AttributeTable oAttributes, List<ToolStripItem> lstToolItems, EventHandler oChanged)
        {
            m_oAttributes = oAttributes;
            m_oChanged = oChanged;

            tsTools.Items.Clear();
            if (lstToolItems != null)
                tsTools.Items.AddRange(lstToolItems.ToArray());
            // Reapplied so that the strip's visibility reflects the new item count.
            ShowBuildAttributeTable = m_bShowBuildAttributeTable;

            m_bLoading = true;
            LoadCodingChoices();
            LoadAttributes();
            LoadInteractions();
            m_bLoading = false;
            // Runs after loading ends, because CurrentCellChanged was suppressed during the
            // reload. It shows the levels of whichever row is current afterwards.
            LoadLevels();
            UpdateEnabled();
        }

        private void LoadCodingChoices()
        {
            DataGridViewComboBoxColumn oCoding = (DataGridViewComboBoxColumn)grdAttributes.Columns[ColCoding];
            oCoding.Items.Clear();
            // A null table or a null list gives no choices, and Distinct keeps names from
            // repeating.
            IEnumerable<AttributeCodingMethod> aeMethods = m_oAttributes == null ? Enumerable.Empty<AttributeCodingMethod>() : (m_oAttributes.AvailableCodingMethods ?? new AttributeCodingMethod[0]);
            foreach (AttributeCodingMethod eMethod in aeMethods.Distinct())
                oCoding.Items.Add(CodingMethodName(eMethod));
        }

        private void LoadAttributes()
        {
            grdAttributes.Rows.Clear();
            cboInteraction1.Items.Clear();
            cboInteraction2.Items.Clear();
            if (m_oAttributes == null)
                return;

            DataGridViewComboBoxColumn oCoding = (DataGridViewComboBoxColumn)grdAttributes.Columns[ColCoding];
            for (int i = 0; i < m_oAttributes.AttributeCount; i++)
            {
                Data.Conjoint.Attribute oAttribute = m_oAttributes[i];
                string strCoding = CodingMethodName(oAttribute.CodingMethod);
                // A coding that is not offered is still added, so the cell's value is always among
                // the column's items. TryParseCodingMethod also searches the attributes' own
                // codings for the same reason.
                if (!oCoding.Items.Contains(strCoding))
                    oCoding.Items.Add(strCoding);
                grdAttributes.Rows.Add(oAttribute.Label, strCoding, RankOrderName(oAttribute.RankOrder));
                // Both combos list the attributes in table order, so their SelectedIndex is the
                // attribute index.
                cboInteraction1.Items.Add(oAttribute.Label);
                cboInteraction2.Items.Add(oAttribute.Label);
            }
        }

        private void LoadInteractions()
        {
            lstInteractions.Items.Clear();
            if (m_oAttributes == null)
                return;
            for (int i = 0; i < m_oAttributes.InteractionCount; i++)
            {
                int iAtt1 = 0, iAtt2 = 0;
                m_oAttributes.GetInteraction(i, ref iAtt1, ref iAtt2);
                // Labels are looked up through the stored indices, so an interaction naming an
                // index outside the table throws here.
                lstInteractions.Items.Add(m_oAttributes.GetAttributeLabel(iAtt1) + " x " + m_oAttributes.GetAttributeLabel(iAtt2));
            }
        }

        private void LoadLevels()
        {
            grdLevels.Rows.Clear();
            if (m_oAttributes == null || grdAttributes.CurrentRow == null)
                return;
            // Rows are added one per attribute in table order, and adding and deleting rows is
            // turned off.
            int iAtt = grdAttributes.CurrentRow.Index;
            if (iAtt < 0 || iAtt >= m_oAttributes.AttributeCount)
                return;
            for (int i = 0; i < m_oAttributes.GetAttributeLevelCount(iAtt); i++)
                grdLevels.Rows.Add(m_oAttributes.GetAttributeLevelLabel(iAtt, i), m_oAttributes.GetAttributeLevelValue(iAtt, i));
        }

        private void grdAttributes_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 belongs to the header; such events, and those raised while loading,
            // are ignored.
            if (m_bLoading || m_oAttributes == null || e.RowIndex < 0 || e.RowIndex >= m_oAttributes.AttributeCount)
                return;

            string strValue = Convert.ToString(grdAttributes.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            Data.Conjoint.Attribute oAttribute = m_oAttributes[e.RowIndex];
            if (e.ColumnIndex == ColCoding)
            {
                AttributeCodingMethod eMethod;
                // An unrecognised name leaves the coding unchanged, but OnChanged is still raised
                // below.
                if (TryParseCodingMethod(strValue, out eMethod))
                    oAttribute.CodingMethod = eMethod;
            }
            else if (e.ColumnIndex == ColRankOrder)
            {
                // Any name other than the two ordered ones becomes None.
                oAttribute.RankOrder = RankOrderFromName(strValue);
            }
            OnChanged();
        }

        private void cmdAddInteraction_Click(object sender, EventArgs e)
        {
            int iAtt1 = cboInteraction1.SelectedIndex;
            int iAtt2 = cboInteraction2.SelectedIndex;
            // Does nothing unless an attribute is chosen in both combos.
            if (iAtt1 < 0 || iAtt2 < 0)
                return;
            if (iAtt1 == iAtt2)
            {
                MessageBox.Show(this, "An attribute cannot interact with itself.", "Interactions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The check ignores order, so (B,A) is refused while (A,B) exists.
            if (m_oAttributes.DoesInteractionExist(iAtt1, iAtt2))
            {
                MessageBox.Show(this, "This interaction is already in the list.", "Interactions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            m_oAttributes.AddInteraction(iAtt1, iAtt2);
            // Rebuilt from the table, so a list index equals the interaction index that Remove
            // passes on.
            LoadInteractions();
            OnChanged();
        }

        private void cmdRemoveInteraction_Click(object sender, EventArgs e)
        {
            int iIndex = lstInteractions.SelectedIndex;
            if (iIndex < 0)
                return;
            m_oAttributes.RemoveInteraction(iIndex);
            LoadInteractions();
            OnChanged();
        }

        private void OnChanged()
        {
            if (m_oChanged != null)
                m_oChanged(this, EventArgs.Empty);
        }

        private void UpdateEnabled()
        {
            grdAttributes.ReadOnly = m_bReadOnly;
            // Reapplied after the grid-wide flag, so the labels stay uneditable in both modes.
            grdAttributes.Columns[ColLabel].ReadOnly = true;
            cboInteraction1.Enabled = !m_bReadOnly;
            cboInteraction2.Enabled = !m_bReadOnly;
            cmdAddInteraction.Enabled = !m_bReadOnly;
            cmdRemoveInteraction.Enabled = !m_bReadOnly;
        }

        private static string CodingMethodName(AttributeCodingMethod eMethod)
        {
            switch (eMethod)
            {
                case AttributeCodingMethod.Excluded: return "Excluded";
                case AttributeCodingMethod.PartWorth: return "Part-Worth";
                case AttributeCodingMethod.Dummy: return "Dummy";
                case AttributeCodingMethod.Linear: return "Linear";
                case AttributeCodingMethod.LogLinear: return "Log-Linear";
                case AttributeCodingMethod.Piecewise: return "Piecewise";
                case AttributeCodingMethod.QuasiLinear: return "Quasi-Linear";
                case AttributeCodingMethod.UserSpecified: return "User-Specified";
                // Other codings show their enum name, so Quadratic appears as "Quadratic".
                default: return eMethod.ToString();
            }
        }

        private bool TryParseCodingMethod(string strName, out AttributeCodingMethod eMethod)
        {
            // Searches the offered codings, then the attributes' current codings, the same sources
            // LoadAttributes used for the combo; the first match wins. When false is returned, the
            // caller does not use eMethod.
            foreach (AttributeCodingMethod eCandidate in (m_oAttributes.AvailableCodingMethods ?? new AttributeCodingMethod[0]).Concat(m_oAttributes.Attributes.Select(a => a.CodingMethod)))
            {
                if (CodingMethodName(eCandidate) == strName)
                {
                    eMethod = eCandidate;
                    return true;
                }
            }
            eMethod = AttributeCodingMethod.PartWorth;
            return false;
        }

        private static string RankOrderName(AttributeRankOrder eOrder)
        {
            // RankOrderFromName parses these names back, so renaming one affects both directions.
            switch (eOrder)
            {
                case AttributeRankOrder.Ascending: return "Worst to Best";
                case AttributeRankOrder.Descending: return "Best to Worst";
                default: return "None";
            }
        }

        private static AttributeRankOrder RankOrderFromName(string strName)
        {
            if (strName == RankOrderName(AttributeRankOrder.Ascending))
                return AttributeRankOrder.Ascending;
            if (strName == RankOrderName(AttributeRankOrder.Descending))
                return AttributeRankOrder.Descending;
            return AttributeRankOrder.None;
        }

        /// <summary>
        /// Builds the controls. The coding column starts empty and is filled by LoadCodingChoices,
        /// while the rank-order choices are fixed. Committing a combo cell as soon as it becomes
        /// dirty makes CellValueChanged fire when a choice is picked, not when the cell is left.
        /// CurrentCellChanged reloads the level grid except while loading. The tool strip and the
        /// level grid start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsTools = new ToolStrip();
            this.splitMain = new SplitContainer();
            this.grdAttributes = new DataGridView();
            this.grdLevels = new DataGridView();
            this.fraInteractions = new GroupBox();
            this.lstInteractions = new ListBox();
            this.cboInteraction1 = new ComboBox();
            this.cboInteraction2 = new ComboBox();
            this.cmdAddInteraction = new Button();
            this.cmdRemoveInteraction = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdAttributes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdLevels)).BeginInit();
            this.splitMain.SuspendLayout();
            this.SuspendLayout();

            this.tsTools.Dock = DockStyle.Top;
            this.tsTools.GripStyle = ToolStripGripStyle.Hidden;
            this.tsTools.Visible = false;

            this.splitMain.Dock = DockStyle.Fill;
            this.splitMain.Orientation = Orientation.Horizontal;
            this.splitMain.SplitterDistance = 180;

            DataGridViewTextBoxColumn colLabel = new DataGridViewTextBoxColumn { HeaderText = "Attribute", ReadOnly = true };
            DataGridViewComboBoxColumn colCoding = new DataGridViewComboBoxColumn { HeaderText = "Coding", FlatStyle = FlatStyle.Flat };
            DataGridViewComboBoxColumn colRankOrder = new DataGridViewComboBoxColumn { HeaderText = "Rank Order", FlatStyle = FlatStyle.Flat };
            colRankOrder.Items.AddRange(RankOrderName(AttributeRankOrder.None), RankOrderName(AttributeRankOrder.Ascending), RankOrderName(AttributeRankOrder.Descending));
            this.grdAttributes.Columns.AddRange(new DataGridViewColumn[] { colLabel, colCoding, colRankOrder });
            this.grdAttributes.AllowUserToAddRows = false;
            this.grdAttributes.AllowUserToDeleteRows = false;
            this.grdAttributes.RowHeadersVisible = false;
            this.grdAttributes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdAttributes.EditMode = DataGridViewEditMode.EditOnEnter;
            this.grdAttributes.Dock = DockStyle.Fill;
            this.grdAttributes.CellValueChanged += new DataGridViewCellEventHandler(this.grdAttributes_CellValueChanged);
            this.grdAttributes.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (grdAttributes.IsCurrentCellDirty)
                    grdAttributes.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            this.grdAttributes.CurrentCellChanged += (s, e) =>
            {
                if (!m_bLoading)
                    LoadLevels();
            };

            this.grdLevels.Columns.Add("Level", "Level");
            this.grdLevels.Columns.Add("Value", "Value");
            this.grdLevels.ReadOnly = true;
            this.grdLevels.AllowUserToAddRows = false;
            this.grdLevels.AllowUserToDeleteRows = false;
            this.grdLevels.RowHeadersVisible = false;
            this.grdLevels.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdLevels.Dock = DockStyle.Right;
            this.grdLevels.Width = 200;
            this.grdLevels.Visible = false;

            this.splitMain.Panel1.Controls.Add(this.grdAttributes);
            this.splitMain.Panel1.Controls.Add(this.grdLevels);

            this.fraInteractions.Text = "Interactions";
            this.fraInteractions.Dock = DockStyle.Fill;
            this.fraInteractions.Size = new Size(382, 116);

            this.lstInteractions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstInteractions.IntegralHeight = false;
            this.lstInteractions.Location = new Point(8, 48);
            this.lstInteractions.Size = new Size(300, 60);

            this.cboInteraction1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboInteraction1.Location = new Point(8, 20);
            this.cboInteraction1.Size = new Size(130, 21);

            this.cboInteraction2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboInteraction2.Location = new Point(144, 20);
            this.cboInteraction2.Size = new Size(130, 21);

            this.cmdAddInteraction.Location = new Point(280, 19);
            this.cmdAddInteraction.Size = new Size(60, 23);
            this.cmdAddInteraction.Text = "&Add";
            this.cmdAddInteraction.Click += new EventHandler(this.cmdAddInteraction_Click);

            this.cmdRemoveInteraction.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdRemoveInteraction.Location = new Point(314, 48);
            this.cmdRemoveInteraction.Size = new Size(60, 23);
            this.cmdRemoveInteraction.Text = "&Remove";
            this.cmdRemoveInteraction.Click += new EventHandler(this.cmdRemoveInteraction_Click);

            this.fraInteractions.Controls.Add(this.lstInteractions);
            this.fraInteractions.Controls.Add(this.cboInteraction1);
            this.fraInteractions.Controls.Add(this.cboInteraction2);
            this.fraInteractions.Controls.Add(this.cmdAddInteraction);
            this.fraInteractions.Controls.Add(this.cmdRemoveInteraction);
            this.splitMain.Panel2.Controls.Add(this.fraInteractions);

            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.tsTools);
            this.Size = new Size(400, 320);
            ((System.ComponentModel.ISupportInitialize)(this.grdAttributes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdLevels)).EndInit();
            this.splitMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
