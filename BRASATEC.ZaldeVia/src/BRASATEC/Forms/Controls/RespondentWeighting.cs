/*
 * Initialize stores the respondent field, the candidate columns and the data info, rebuilds both
 * lists, and then applies the preselected weight through WeightField. The three radio buttons call
 * UpdateEnabled, which enables only the controls of the checked mode and disables a mode whose
 * list is empty. Picking a category column fills the grid with one row per value label at weight 1
 * and suggests a variable name. m_bLoading suppresses that while Initialize reloads the lists.
 * Verify should pass before WeightField or SegmentVariable are read, because those parse the grid
 * weights without reporting bad entries.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// Chooses how respondents are weighted in an analysis: equally, by a numeric data field, or by
    /// the categories of a categorical field, each category given its own weight. The category
    /// weights become a segment variable (SegmentVariable), whose name is then the weight field.
    /// </summary>
    public class RespondentWeighting : UserControl
    {
        /// <summary>
        /// A categorical data column as the category list offers it, with the value labels of its
        /// categories.
        /// </summary>
        public class ComboBoxDataColumn
        {
            public ComboBoxDataColumn(DataColumn oColumn, List<CExportSymbol.SValueLabel> oValueLabels)
            {
                Column = oColumn;
                ValueLabels = oValueLabels;
            }

            public DataColumn Column { get; private set; }

            public List<CExportSymbol.SValueLabel> ValueLabels { get; private set; }

            public override string ToString()
            {
                // cboCategory has no DisplayMember, so the list shows this text.
                return Column.ColumnName;
            }
        }

        #region Members

        private RadioButton optEqual;
        private RadioButton optField;
        private RadioButton optCategory;
        private ComboBox cboField;
        private ComboBox cboCategory;
        private Label lblSegmentName;
        private TextBox txtSegmentName;
        private DataGridView grdCategoryWeights;

        /// <summary>
        /// Excluded from the weight field list; compared by reference.
        /// </summary>
        private DataColumn m_oRespNumField;
        private List<DataColumn> m_lstDataColumns = new List<DataColumn>();
        private Dictionary<string, CDataInfo> m_dctDataInfo = new Dictionary<string, CDataInfo>();
        /// <summary>
        /// True only inside Initialize's reload, so selection changes in cboCategory do not rebuild
        /// the grid meanwhile.
        /// </summary>
        private bool m_bLoading;

        #endregion

        public RespondentWeighting()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The respondent numbering field; it is not offered as a weight.
        /// </summary>
        public DataColumn RespNumField
        {
            get { return m_oRespNumField; }
            set
            {
                m_oRespNumField = value;
                // Remembers the current weight field before LoadFieldList clears the list. It is
                // selected again afterwards unless it is the column that is now excluded.
                DataColumn oWeight = optField.Checked ? cboField.SelectedItem as DataColumn : null;
                LoadFieldList();
                if (oWeight != null && oWeight != m_oRespNumField)
                    cboField.SelectedItem = oWeight;
                UpdateEnabled();
            }
        }

        /// <summary>
        /// The weight field: null for equal weights; for category weights a column named after the
        /// segment variable. Setting null selects equal weights.
        /// </summary>
        public DataColumn WeightField
        {
            get
            {
                if (optField.Checked)
                    return cboField.SelectedItem as DataColumn;
                // Builds a fresh, table-less double column on every read, named after the trimmed
                // weight variable name. For example, choosing category column "region" with an
                // empty name suggests "region_weight", so the result is a column named
                // "region_weight".
                if (optCategory.Checked && ChosenCategory != null && txtSegmentName.Text.Trim().Length > 0)
                    return new DataColumn(txtSegmentName.Text.Trim(), typeof(double));
                return null;
            }
            set
            {
                if (value == null)
                {
                    optEqual.Checked = true;
                }
                else
                {
                    // Matches by ColumnName rather than by reference. A weight column that is not
                    // in the list is appended, so it can be selected even if it is not numeric or
                    // not among the data columns.
                    DataColumn oColumn = cboField.Items.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == value.ColumnName);
                    if (oColumn == null)
                    {
                        cboField.Items.Add(value);
                        oColumn = value;
                    }
                    cboField.SelectedItem = oColumn;
                    optField.Checked = true;
                }
                // Called explicitly because checking an already checked button raises no
                // CheckedChanged.
                UpdateEnabled();
            }
        }

        /// <summary>
        /// The categorical column chosen for category weights, or null.
        /// </summary>
        public ComboBoxDataColumn ChosenCategory
        {
            // Null whenever category mode is not checked, even if a category column is still
            // selected.
            get { return optCategory.Checked ? cboCategory.SelectedItem as ComboBoxDataColumn : null; }
        }

        /// <summary>
        /// With category weights, a new weight segment variable whose categories are the chosen
        /// column's labels, each with its weight, in the order of ChosenCategory.ValueLabels.
        /// Otherwise null.
        /// </summary>
        public CSegmentVariable SegmentVariable
        {
            get
            {
                ComboBoxDataColumn oCategory = ChosenCategory;
                if (oCategory == null)
                    return null;

                CSegmentVariable oVar = new CSegmentVariable();
                oVar.Name = txtSegmentName.Text.Trim();
                oVar.IsWeight = true;
                oVar.DataType = typeof(double);
                // Each grid row becomes one category: its label comes from column 0 and its weight
                // from column 1. For example, rows "Male" "1.5" and "Female" "0.8" give (Male,
                // 1.5) and (Female, 0.8). A weight that does not parse becomes 0, because TryParse
                // yields 0 on failure.
                for (int i = 0; i < grdCategoryWeights.Rows.Count; i++)
                {
                    double dWeight;
                    TryGetWeight(i, out dWeight);
                    oVar.Categories.Add(new KeyValuePair<string, ValueType>(Convert.ToString(grdCategoryWeights.Rows[i].Cells[0].Value), dWeight));
                }
                return oVar;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Offers the numeric columns of lstDataColumns as weight fields and the columns whose data
        /// owner has value labels as categories. oWeightField (may be null) is preselected.
        /// </summary>
        public void Initialize(DataColumn oRespNumField, DataColumn oWeightField, List<DataColumn> lstDataColumns, Dictionary<string, CDataInfo> dctDataInfo)
        {
            m_bLoading = true;
            m_oRespNumField = oRespNumField;
            // Null inputs become empty collections so the list loaders can loop without checks.
            m_lstDataColumns = lstDataColumns ?? new List<DataColumn>();
            m_dctDataInfo = dctDataInfo ?? new Dictionary<string, CDataInfo>();

            LoadFieldList();
            LoadCategoryList();
            // Clears the previous name and grid. After the reload cboCategory has no selection, so
            // an empty grid matches it.
            txtSegmentName.Text = "";
            grdCategoryWeights.Rows.Clear();
            m_bLoading = false;

            // Applied after m_bLoading is reset. Null selects equal weights. A non-null column
            // always comes back in field mode, never in category mode.
            WeightField = oWeightField;
        }

        /// <summary>
        /// Checks the choice and tells the user (over oOwner) what is missing. True when the
        /// choice can be saved.
        /// </summary>
        public bool Verify(IWin32Window oOwner)
        {
            string strError = null;
            // Equal weights always pass; field mode only needs a selection.
            if (optField.Checked && cboField.SelectedItem == null)
            {
                strError = "Please choose the field that holds the respondent weights.";
            }
            else if (optCategory.Checked)
            {
                if (cboCategory.SelectedItem == null)
                    strError = "Please choose the field whose categories are weighted.";
                else if (txtSegmentName.Text.Trim().Length == 0)
                    strError = "Please enter a name for the weight variable.";
                else if (m_dctDataInfo.ContainsKey(txtSegmentName.Text.Trim()))
                    strError = "The name \"" + txtSegmentName.Text.Trim() + "\" is already used by a data field.";
                else
                {
                    for (int i = 0; i < grdCategoryWeights.Rows.Count; i++)
                    {
                        double dWeight;
                        // Blank, non-numeric or negative weights fail, and only the first such row
                        // is reported. Zero is accepted, and an empty grid passes.
                        if (!TryGetWeight(i, out dWeight) || dWeight < 0)
                        {
                            strError = "The weight of \"" + grdCategoryWeights.Rows[i].Cells[0].Value + "\" must be a number of 0 or more.";
                            break;
                        }
                    }
                }
            }

            if (strError == null)
                return true;
            MessageBox.Show(oOwner, strError, "Respondent Weighting", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        private void LoadFieldList()
        {
            cboField.Items.Clear();
            foreach (DataColumn oColumn in m_lstDataColumns)
            {
                // Only exact numeric types listed in IsNumeric qualify, so a column of another
                // type, such as string or uint, is not offered.
                if (oColumn != m_oRespNumField && IsNumeric(oColumn.DataType))
                    cboField.Items.Add(oColumn);
            }
        }

        private void LoadCategoryList()
        {
            cboCategory.Items.Clear();
            foreach (DataColumn oColumn in m_lstDataColumns)
            {
                CDataInfo oInfo;
                // Columns without a data info entry or owner are skipped. Of the rest, only those
                // with at least one value label are listed.
                if (!m_dctDataInfo.TryGetValue(oColumn.ColumnName, out oInfo) || oInfo.Owner == null)
                    continue;
                List<CExportSymbol.SValueLabel> oLabels = oInfo.Owner.GetValueLabels(oColumn.ColumnName);
                if (oLabels != null && oLabels.Count > 0)
                    cboCategory.Items.Add(new ComboBoxDataColumn(oColumn, oLabels));
            }
        }

        private void LoadCategoryWeights()
        {
            grdCategoryWeights.Rows.Clear();
            ComboBoxDataColumn oCategory = cboCategory.SelectedItem as ComboBoxDataColumn;
            if (oCategory == null)
                return;
            foreach (CExportSymbol.SValueLabel oLabel in oCategory.ValueLabels)
                grdCategoryWeights.Rows.Add(oLabel.Label, 1.0.ToString(CultureInfo.CurrentCulture));
            // Suggests a name only when the box is empty, so a typed name survives switching
            // columns.
            if (txtSegmentName.Text.Trim().Length == 0)
                txtSegmentName.Text = oCategory.Column.ColumnName + "_weight";
        }

        private bool TryGetWeight(int iRow, out double dWeight)
        {
            // A null cell becomes an empty string and fails to parse. NumberStyles.Float allows a
            // sign, a decimal point, an exponent and surrounding spaces, but no thousands
            // separator, so "1,000" fails under an English culture.
            return double.TryParse(Convert.ToString(grdCategoryWeights.Rows[iRow].Cells[1].Value), NumberStyles.Float, CultureInfo.CurrentCulture, out dWeight);
        }

        private static bool IsNumeric(Type oType)
        {
            return oType == typeof(double) || oType == typeof(float) || oType == typeof(decimal)
                || oType == typeof(int) || oType == typeof(long) || oType == typeof(short) || oType == typeof(byte);
        }

        private void UpdateEnabled()
        {
            cboField.Enabled = optField.Checked;
            cboCategory.Enabled = optCategory.Checked;
            txtSegmentName.Enabled = optCategory.Checked;
            lblSegmentName.Enabled = optCategory.Checked;
            grdCategoryWeights.Enabled = optCategory.Checked;
            // A mode's button is disabled when its list is empty, unless that mode is currently
            // checked, so the current choice stays visible.
            optField.Enabled = optField.Checked || cboField.Items.Count > 0;
            optCategory.Enabled = optCategory.Checked || cboCategory.Items.Count > 0;
        }

        /// <summary>
        /// The Category column is read-only and rows cannot be added or removed, so the grid keeps
        /// exactly one row per value label and only the weights are edited.
        /// </summary>
        private void InitializeComponent()
        {
            this.optEqual = new RadioButton();
            this.optField = new RadioButton();
            this.optCategory = new RadioButton();
            this.cboField = new ComboBox();
            this.cboCategory = new ComboBox();
            this.lblSegmentName = new Label();
            this.txtSegmentName = new TextBox();
            this.grdCategoryWeights = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grdCategoryWeights)).BeginInit();
            this.SuspendLayout();

            this.optEqual.AutoSize = true;
            this.optEqual.Location = new Point(8, 8);
            this.optEqual.Text = "&Equal weights";
            this.optEqual.Checked = true;

            this.optField.AutoSize = true;
            this.optField.Location = new Point(8, 34);
            this.optField.Text = "Weight by &field:";

            this.cboField.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboField.DisplayMember = "ColumnName";
            this.cboField.Location = new Point(160, 32);
            this.cboField.Size = new Size(200, 21);

            this.optCategory.AutoSize = true;
            this.optCategory.Location = new Point(8, 62);
            this.optCategory.Text = "Weight by &category of:";

            this.cboCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboCategory.Location = new Point(160, 60);
            this.cboCategory.Size = new Size(200, 21);

            this.lblSegmentName.AutoSize = true;
            this.lblSegmentName.Location = new Point(26, 91);
            this.lblSegmentName.Text = "Weight variable &name:";

            this.txtSegmentName.Location = new Point(160, 88);
            this.txtSegmentName.Size = new Size(200, 20);

            this.grdCategoryWeights.AllowUserToAddRows = false;
            this.grdCategoryWeights.AllowUserToDeleteRows = false;
            this.grdCategoryWeights.RowHeadersVisible = false;
            this.grdCategoryWeights.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdCategoryWeights.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.grdCategoryWeights.Location = new Point(26, 116);
            this.grdCategoryWeights.Size = new Size(334, 150);
            this.grdCategoryWeights.Columns.Add("Category", "Category");
            this.grdCategoryWeights.Columns.Add("Weight", "Weight");
            this.grdCategoryWeights.Columns[0].ReadOnly = true;

            this.optEqual.CheckedChanged += (s, e) => UpdateEnabled();
            this.optField.CheckedChanged += (s, e) => UpdateEnabled();
            this.optCategory.CheckedChanged += (s, e) => UpdateEnabled();
            this.cboCategory.SelectedIndexChanged += (s, e) =>
            {
                if (!m_bLoading)
                    LoadCategoryWeights();
            };

            this.Controls.Add(this.optEqual);
            this.Controls.Add(this.optField);
            this.Controls.Add(this.cboField);
            this.Controls.Add(this.optCategory);
            this.Controls.Add(this.cboCategory);
            this.Controls.Add(this.lblSegmentName);
            this.Controls.Add(this.txtSegmentName);
            this.Controls.Add(this.grdCategoryWeights);
            this.Size = new Size(370, 275);
            ((System.ComponentModel.ISupportInitialize)(this.grdCategoryWeights)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
