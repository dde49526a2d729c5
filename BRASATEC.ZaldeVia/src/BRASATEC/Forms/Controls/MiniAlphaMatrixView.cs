/*
 * Edits the AlphaMatrixInfo given to Initialize in place. Each grid row keeps its
 * CovariateVariableInfo in Tag, so a cell edit writes straight to that object. RefreshDisplay
 * rebuilds the type combo and the grid from the info with m_bLoading set, which stops the change
 * handlers from writing back during the rebuild. UpdateEnabled works out which parts can be edited
 * from CovariatesClosed and the three editing flags. Choosing a type or restoring defaults raises
 * AlphaMatrixTypeChanged.
 */
#region using

using System;
using System.Drawing;
using System.Windows.Forms;

using BRASATEC.Data.HB;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// A compact editor of an HB alpha matrix: its type (no covariates, covariates, custom prior)
    /// and, for covariates, which covariate variables are included and how they are coded. It
    /// edits the AlphaMatrixInfo given to Initialize in place.
    /// </summary>
    public class MiniAlphaMatrixView : UserControl
    {
        #region Members

        /// <summary>
        /// Column indexes into grdCovariates; they must match the order of the columns added in
        /// InitializeComponent.
        /// </summary>
        private const int ColInclude = 0;
        private const int ColLabel = 1;
        private const int ColType = 2;
        private const int ColCategories = 3;

        /// <summary>
        /// Maps cboType indexes to alpha matrix types in the order of the combo's items.
        /// </summary>
        private static readonly AlphaMatrixType[] s_aeTypes = { AlphaMatrixType.NONE, AlphaMatrixType.ALPHAMATRIX, AlphaMatrixType.REPPRICE };

        private Label lblType;
        private ComboBox cboType;
        private Button cmdRefreshCovariates;
        private DataGridView grdCovariates;

        private AlphaMatrixInfo m_oInfo;
        /// <summary>
        /// True only while RefreshDisplay fills the controls, so the type and cell handlers ignore
        /// changes made by loading.
        /// </summary>
        private bool m_bLoading;
        private bool m_bCovariatesClosed;
        private bool m_bEnableLabelEditing = true;
        private bool m_bEnableTypeEditing = true;
        private bool m_bEnableCategoryEditing = true;

        #endregion

        /// <summary>
        /// Raised when the user asks to reload the covariates from the data; the display is
        /// refreshed after the handlers ran.
        /// </summary>
        public event EventHandler RefreshCovariates;

        /// <summary>
        /// Raised after the alpha matrix type changed.
        /// </summary>
        public event EventHandler AlphaMatrixTypeChanged;

        public MiniAlphaMatrixView()
        {
            InitializeComponent();
        }

        #region Properties

        public bool AllowCovariateColumnSorting
        {
            // Reads only the label column, while the setter applies the same sort mode to every
            // column.
            get { return grdCovariates.Columns[ColLabel].SortMode != DataGridViewColumnSortMode.NotSortable; }
            set
            {
                foreach (DataGridViewColumn oColumn in grdCovariates.Columns)
                    oColumn.SortMode = value ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// True closes the covariate list (it is shown but cannot be edited or refreshed).
        /// </summary>
        public bool CovariatesClosed
        {
            get { return m_bCovariatesClosed; }
            set
            {
                m_bCovariatesClosed = value;
                UpdateEnabled();
            }
        }

        public bool EnableLabelEditing
        {
            get { return m_bEnableLabelEditing; }
            set
            {
                m_bEnableLabelEditing = value;
                UpdateEnabled();
            }
        }

        public bool EnableTypeEditing
        {
            get { return m_bEnableTypeEditing; }
            set
            {
                m_bEnableTypeEditing = value;
                UpdateEnabled();
            }
        }

        public bool EnableCategoryEditing
        {
            get { return m_bEnableCategoryEditing; }
            set
            {
                m_bEnableCategoryEditing = value;
                UpdateEnabled();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the info and shows it at once; the info may be null, which leaves the grid empty.
        /// </summary>
        public void Initialize(AlphaMatrixInfo oInfo)
        {
            m_oInfo = oInfo;
            RefreshDisplay();
        }

        /// <summary>
        /// Shows the alpha matrix as it now is.
        /// </summary>
        public void RefreshDisplay()
        {
            m_bLoading = true;
            grdCovariates.Rows.Clear();
            if (m_oInfo != null)
            {
                // A type not in the map gives IndexOf = -1, so NONE is shown.
                cboType.SelectedIndex = Math.Max(0, Array.IndexOf(s_aeTypes, m_oInfo.XmlType));
                if (m_oInfo.XmlCovariates != null)
                {
                    foreach (CovariateVariableInfo oCovariate in m_oInfo.XmlCovariates)
                    {
                        int iRow = grdCovariates.Rows.Add(oCovariate.Include, oCovariate.Label, oCovariate.Type.ToString(), oCovariate.NumCategories);
                        // Sorting rows cannot break the link between a row and its covariate,
                        // because the covariate is kept on the row.
                        grdCovariates.Rows[iRow].Tag = oCovariate;
                    }
                }
            }
            m_bLoading = false;
            UpdateEnabled();
        }

        /// <summary>
        /// Sets the type to eType and leaves every covariate out.
        /// </summary>
        public void RestoreDefaults(AlphaMatrixType eType)
        {
            // RestoreDefaults raises AlphaMatrixTypeChanged even when eType equals the current
            // type.
            if (m_oInfo == null)
                return;
            m_oInfo.XmlType = eType;
            if (m_oInfo.XmlCovariates != null)
            {
                foreach (CovariateVariableInfo oCovariate in m_oInfo.XmlCovariates)
                    oCovariate.Include = false;
            }
            RefreshDisplay();
            OnAlphaMatrixTypeChanged();
        }

        /// <summary>
        /// Writes the chosen type into the info and notifies listeners; changes made while loading
        /// are ignored.
        /// </summary>
        private void cboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bLoading || m_oInfo == null || cboType.SelectedIndex < 0)
                return;
            m_oInfo.XmlType = s_aeTypes[cboType.SelectedIndex];
            OnAlphaMatrixTypeChanged();
        }

        /// <summary>
        /// Handlers run before the redraw, so anything they change in the info is shown afterwards.
        /// </summary>
        private void cmdRefreshCovariates_Click(object sender, EventArgs e)
        {
            if (RefreshCovariates != null)
                RefreshCovariates(this, EventArgs.Empty);
            RefreshDisplay();
        }

        /// <summary>
        /// Copies one edited cell into the covariate kept on its row. Any type text other than the
        /// Categorical name is stored as Continuous. A category count must be a whole number of 0
        /// or more; otherwise the cell is reset to the stored count. That reset raises this handler
        /// once more, this time with a valid value.
        /// </summary>
        private void grdCovariates_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_bLoading || e.RowIndex < 0)
                return;
            CovariateVariableInfo oCovariate = grdCovariates.Rows[e.RowIndex].Tag as CovariateVariableInfo;
            if (oCovariate == null)
                return;

            object oValue = grdCovariates.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            switch (e.ColumnIndex)
            {
                case ColInclude:
                    oCovariate.Include = Convert.ToBoolean(oValue);
                    break;
                case ColLabel:
                    oCovariate.Label = Convert.ToString(oValue);
                    break;
                case ColType:
                    oCovariate.Type = Convert.ToString(oValue) == CovariateType.Categorical.ToString() ? CovariateType.Categorical : CovariateType.Continuous;
                    break;
                case ColCategories:
                    int iCategories;
                    if (int.TryParse(Convert.ToString(oValue), out iCategories) && iCategories >= 0)
                        oCovariate.NumCategories = iCategories;
                    else
                        grdCovariates.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = oCovariate.NumCategories;
                    break;
            }
        }

        private void OnAlphaMatrixTypeChanged()
        {
            if (AlphaMatrixTypeChanged != null)
                AlphaMatrixTypeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A closed covariate list makes every column read-only whatever the editing flags say. The
        /// Include column depends only on whether the list is open.
        /// </summary>
        private void UpdateEnabled()
        {
            bool bOpen = !m_bCovariatesClosed;
            cmdRefreshCovariates.Enabled = bOpen;
            grdCovariates.Enabled = bOpen;
            grdCovariates.Columns[ColInclude].ReadOnly = !bOpen;
            grdCovariates.Columns[ColLabel].ReadOnly = !bOpen || !m_bEnableLabelEditing;
            grdCovariates.Columns[ColType].ReadOnly = !bOpen || !m_bEnableTypeEditing;
            grdCovariates.Columns[ColCategories].ReadOnly = !bOpen || !m_bEnableCategoryEditing;
        }

        /// <summary>
        /// The dirty-state handler commits check box and combo cells as soon as they change, so
        /// CellValueChanged fires at once rather than when the cell loses focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblType = new Label();
            this.cboType = new ComboBox();
            this.cmdRefreshCovariates = new Button();
            this.grdCovariates = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grdCovariates)).BeginInit();
            this.SuspendLayout();

            this.lblType.AutoSize = true;
            this.lblType.Location = new Point(8, 11);
            this.lblType.Text = "&Prior alpha:";

            this.cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboType.Location = new Point(90, 8);
            this.cboType.Size = new Size(200, 21);
            this.cboType.Items.AddRange(new object[] { "No covariates", "Use covariates", "Custom prior" });
            this.cboType.SelectedIndexChanged += new EventHandler(this.cboType_SelectedIndexChanged);

            this.cmdRefreshCovariates.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdRefreshCovariates.Location = new Point(300, 7);
            this.cmdRefreshCovariates.Size = new Size(120, 23);
            this.cmdRefreshCovariates.Text = "&Refresh Covariates";
            this.cmdRefreshCovariates.Click += new EventHandler(this.cmdRefreshCovariates_Click);

            DataGridViewComboBoxColumn colType = new DataGridViewComboBoxColumn { HeaderText = "Type", FlatStyle = FlatStyle.Flat };
            colType.Items.AddRange(CovariateType.Continuous.ToString(), CovariateType.Categorical.ToString());
            this.grdCovariates.Columns.AddRange(new DataGridViewColumn[]
            {
                new DataGridViewCheckBoxColumn { HeaderText = "Include" },
                new DataGridViewTextBoxColumn { HeaderText = "Covariate" },
                colType,
                new DataGridViewTextBoxColumn { HeaderText = "Categories" },
            });
            this.grdCovariates.AllowUserToAddRows = false;
            this.grdCovariates.AllowUserToDeleteRows = false;
            this.grdCovariates.RowHeadersVisible = false;
            this.grdCovariates.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdCovariates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.grdCovariates.Location = new Point(8, 38);
            this.grdCovariates.Size = new Size(412, 250);
            this.grdCovariates.CellValueChanged += new DataGridViewCellEventHandler(this.grdCovariates_CellValueChanged);
            this.grdCovariates.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (grdCovariates.IsCurrentCellDirty)
                    grdCovariates.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };

            this.Controls.Add(this.lblType);
            this.Controls.Add(this.cboType);
            this.Controls.Add(this.cmdRefreshCovariates);
            this.Controls.Add(this.grdCovariates);
            this.Size = new Size(428, 296);
            ((System.ComponentModel.ISupportInitialize)(this.grdCovariates)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
