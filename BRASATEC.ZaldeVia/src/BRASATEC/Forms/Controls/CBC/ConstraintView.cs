/*
 * Shows a CBC analysis's constraints as readable lines and edits the ConstraintInfo given to
 * Initialize in place. Initialize must run first: it fills the attribute choices and stores the
 * attribute table and constraint set. The type and attribute combos rebuild the other choices
 * through UpdateAddChoices. Add and Remove each replace the Constraints array and then reload the
 * whole list. List positions match array positions, so Remove can drop an entry by its selected
 * index.
 */
#region using

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;

#endregion

namespace BRASATEC.Forms.Controls.CBC
{
    /// <summary>
    /// Lists and edits the utility constraints of a CBC analysis in place: a level preferred to
    /// another level of a part-worth attribute, a linear attribute's coefficient above or below
    /// zero, or one linear coefficient above or below another. Attributes and levels are shown by
    /// their labels from the attribute table; indexes are 0-based.
    /// </summary>
    public class ConstraintView : UserControl
    {
        #region Members

        /// <summary>
        /// Maps each cboType index to its constraint type, so its order must match the three items
        /// added to cboType in InitializeComponent.
        /// </summary>
        private static readonly ConstraintType[] s_aeTypes = { ConstraintType.Level, ConstraintType.LinearZero, ConstraintType.TwoLinears };

        private ListBox lstConstraints;
        private Button cmdRemove;
        private GroupBox fraAdd;
        private ComboBox cboType;
        private ComboBox cboAttribute;
        private ComboBox cboFirst;
        private ComboBox cboComparator;
        private ComboBox cboSecond;
        private Button cmdAdd;

        /// <summary>
        /// Supplies the labels for attributes and levels; it may be null before Initialize, which
        /// the label helpers allow for.
        /// </summary>
        private AttributeTable m_oAttributes;
        /// <summary>
        /// The constraint set being edited; while it is null, Add and Remove do nothing and the
        /// list stays empty.
        /// </summary>
        private ConstraintInfo m_oConstraints;

        #endregion

        public ConstraintView()
        {
            InitializeComponent();
        }

        #region Methods

        public void Initialize(AttributeTable oAttributes, ConstraintInfo oConstraints)
        {
            m_oAttributes = oAttributes;
            m_oConstraints = oConstraints;

            // Clearing cboSecond here drops choices built for an earlier attribute table before
            // UpdateAddChoices rebuilds them.
            cboAttribute.Items.Clear();
            cboSecond.Items.Clear();
            for (int i = 0; i < oAttributes.AttributeCount; i++)
                cboAttribute.Items.Add(oAttributes.GetAttributeLabel(i));
            if (cboAttribute.Items.Count > 0)
                cboAttribute.SelectedIndex = 0;
            cboType.SelectedIndex = 0;
            // Called directly so the choices match the new table even if neither index assignment
            // above raised SelectedIndexChanged.
            UpdateAddChoices();
            LoadConstraints();
        }

        private void LoadConstraints()
        {
            lstConstraints.Items.Clear();
            if (m_oConstraints == null)
                return;
            for (int i = 0; i < m_oConstraints.ConstraintCount; i++)
                lstConstraints.Items.Add(Describe(m_oConstraints.Constraints[i]));
        }

        /// <summary>
        /// Builds one list line from a constraint. A level constraint reads "attribute: level
        /// comparator level", a linear-zero one ends in "0", and every other type names the second
        /// attribute. LessThan shows "&lt;", Equal shows "=", and any other comparator shows
        /// "&gt;".
        /// </summary>
        private string Describe(Constraint oConstraint)
        {
            string strAttribute = AttributeLabel(oConstraint.Attribute);
            string strComparator = oConstraint.Comparator == ConstraintComparator.LessThan ? "<" : (oConstraint.Comparator == ConstraintComparator.Equal ? "=" : ">");
            switch (oConstraint.Type)
            {
                case ConstraintType.Level:
                    return string.Format("{0}: {1} {2} {3}", strAttribute, LevelLabel(oConstraint.Attribute, oConstraint.Level1), strComparator, LevelLabel(oConstraint.Attribute, oConstraint.Level2));
                case ConstraintType.LinearZero:
                    return string.Format("{0} {1} 0", strAttribute, strComparator);
                default:
                    return string.Format("{0} {1} {2}", strAttribute, strComparator, AttributeLabel(oConstraint.Attribute2));
            }
        }

        /// <summary>
        /// Falls back to a 1-based name when the index is outside the table or no table is set, so
        /// index 4 in a three-attribute table gives "Attribute 5".
        /// </summary>
        private string AttributeLabel(int iAttribute)
        {
            return m_oAttributes != null && iAttribute >= 0 && iAttribute < m_oAttributes.AttributeCount
                ? m_oAttributes.GetAttributeLabel(iAttribute)
                : "Attribute " + (iAttribute + 1);
        }

        /// <summary>
        /// Same fallback for levels: the level index must also be below that attribute's level
        /// count, so level 3 of a three-level attribute shows "Level 4".
        /// </summary>
        private string LevelLabel(int iAttribute, int iLevel)
        {
            return m_oAttributes != null && iAttribute >= 0 && iAttribute < m_oAttributes.AttributeCount && iLevel >= 0 && iLevel < m_oAttributes.GetAttributeLevelCount(iAttribute)
                ? m_oAttributes.GetAttributeLevelLabel(iAttribute, iLevel)
                : "Level " + (iLevel + 1);
        }

        /// <summary>
        /// Fills the choices that depend on the constraint type and attribute: the two levels of a
        /// level constraint, or the second attribute of a two-linears constraint.
        /// </summary>
        private void UpdateAddChoices()
        {
            ConstraintType eType = cboType.SelectedIndex < 0 ? ConstraintType.Level : s_aeTypes[cboType.SelectedIndex];
            int iAttribute = cboAttribute.SelectedIndex;

            cboFirst.Items.Clear();
            cboSecond.Items.Clear();
            cboComparator.Items.Clear();
            if (eType == ConstraintType.Level)
            {
                // A level constraint has only one comparator, so cmdAdd_Click always stores
                // GreaterThan for it whatever this combo shows.
                cboComparator.Items.Add("preferred to");
                if (iAttribute >= 0)
                {
                    for (int i = 0; i < m_oAttributes.GetAttributeLevelCount(iAttribute); i++)
                    {
                        cboFirst.Items.Add(m_oAttributes.GetAttributeLevelLabel(iAttribute, i));
                        cboSecond.Items.Add(m_oAttributes.GetAttributeLevelLabel(iAttribute, i));
                    }
                }
            }
            else
            {
                cboComparator.Items.Add(">");
                cboComparator.Items.Add("<");
                if (eType == ConstraintType.LinearZero)
                    cboSecond.Items.Add("0");
                else if (m_oAttributes != null)
                {
                    for (int i = 0; i < m_oAttributes.AttributeCount; i++)
                        cboSecond.Items.Add(m_oAttributes.GetAttributeLabel(i));
                }
            }
            // The first-level combo only matters for level constraints and is hidden for the
            // linear types.
            cboFirst.Visible = eType == ConstraintType.Level;
            cboComparator.SelectedIndex = 0;
            if (cboFirst.Items.Count > 0)
                cboFirst.SelectedIndex = 0;
            // For level constraints the second combo starts on the second level so the default
            // pair differs (0 vs 1); with a single level both start at 0 and Add rejects the pair.
            if (cboSecond.Items.Count > 0)
                cboSecond.SelectedIndex = eType == ConstraintType.Level && cboSecond.Items.Count > 1 ? 1 : 0;
        }

        /// <summary>
        /// Builds a constraint from the current choices, checks it, and appends it. For linear
        /// types, comparator index 1 ("&lt;") gives LessThan and index 0 ("&gt;") gives
        /// GreaterThan. A linear-zero constraint needs no second value.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            if (m_oConstraints == null || cboAttribute.SelectedIndex < 0 || cboType.SelectedIndex < 0)
                return;

            ConstraintType eType = s_aeTypes[cboType.SelectedIndex];
            Constraint oConstraint = new Constraint
            {
                Type = eType,
                Attribute = cboAttribute.SelectedIndex,
                Comparator = eType != ConstraintType.Level && cboComparator.SelectedIndex == 1 ? ConstraintComparator.LessThan : ConstraintComparator.GreaterThan,
            };

            string strError = null;
            if (eType == ConstraintType.Level)
            {
                oConstraint.Level1 = cboFirst.SelectedIndex;
                oConstraint.Level2 = cboSecond.SelectedIndex;
                if (oConstraint.Level1 < 0 || oConstraint.Level2 < 0)
                    strError = "Please choose both levels.";
                else if (oConstraint.Level1 == oConstraint.Level2)
                    strError = "Please choose two different levels.";
            }
            else if (eType == ConstraintType.TwoLinears)
            {
                oConstraint.Attribute2 = cboSecond.SelectedIndex;
                if (oConstraint.Attribute2 < 0)
                    strError = "Please choose the second attribute.";
                else if (oConstraint.Attribute2 == oConstraint.Attribute)
                    strError = "Please choose two different attributes.";
            }

            // A rejected constraint is reported and nothing is stored.
            if (strError != null)
            {
                MessageBox.Show(this, strError, "Constraints", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // A null array is treated as empty, so the first Add produces a one-element array.
            m_oConstraints.Constraints = (m_oConstraints.Constraints ?? new Constraint[0]).Concat(new[] { oConstraint }).ToArray();
            LoadConstraints();
            // Selects the new line, which is last because the constraint was appended.
            lstConstraints.SelectedIndex = lstConstraints.Items.Count - 1;
        }

        /// <summary>
        /// Removes the constraint at the selected position and keeps a nearby line selected.
        /// Removing index 2 of three leaves two lines and selects Math.Min(2, 1) = 1.
        /// </summary>
        private void cmdRemove_Click(object sender, EventArgs e)
        {
            int iIndex = lstConstraints.SelectedIndex;
            if (m_oConstraints == null || iIndex < 0)
                return;
            // The indexed Where drops only the entry at iIndex, so an identical constraint
            // elsewhere in the array is kept.
            m_oConstraints.Constraints = m_oConstraints.Constraints.Where((c, i) => i != iIndex).ToArray();
            LoadConstraints();
            if (lstConstraints.Items.Count > 0)
                lstConstraints.SelectedIndex = Math.Min(iIndex, lstConstraints.Items.Count - 1);
        }

        /// <summary>
        /// The last control added docks first, so fraAdd takes the very bottom, the Remove button
        /// sits above it, and the list fills the rest. Both type and attribute changes rebuild the
        /// dependent choices.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstConstraints = new ListBox();
            this.cmdRemove = new Button();
            this.fraAdd = new GroupBox();
            this.cboType = new ComboBox();
            this.cboAttribute = new ComboBox();
            this.cboFirst = new ComboBox();
            this.cboComparator = new ComboBox();
            this.cboSecond = new ComboBox();
            this.cmdAdd = new Button();
            this.SuspendLayout();

            this.fraAdd.Dock = DockStyle.Bottom;
            this.fraAdd.Height = 80;
            this.fraAdd.Text = "Add a constraint";

            this.cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboType.Location = new Point(8, 20);
            this.cboType.Size = new Size(140, 21);
            this.cboType.Items.AddRange(new object[] { "Level preference", "Linear vs. zero", "Linear vs. linear" });
            this.cboType.SelectedIndexChanged += (s, e) => UpdateAddChoices();

            this.cboAttribute.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboAttribute.Location = new Point(154, 20);
            this.cboAttribute.Size = new Size(140, 21);
            this.cboAttribute.SelectedIndexChanged += (s, e) => UpdateAddChoices();

            this.cboFirst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboFirst.Location = new Point(8, 48);
            this.cboFirst.Size = new Size(140, 21);

            this.cboComparator.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboComparator.Location = new Point(154, 48);
            this.cboComparator.Size = new Size(90, 21);

            this.cboSecond.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSecond.Location = new Point(250, 48);
            this.cboSecond.Size = new Size(140, 21);

            this.cmdAdd.Location = new Point(400, 47);
            this.cmdAdd.Size = new Size(70, 23);
            this.cmdAdd.Text = "&Add";
            this.cmdAdd.Click += new EventHandler(this.cmdAdd_Click);

            this.fraAdd.Controls.Add(this.cboType);
            this.fraAdd.Controls.Add(this.cboAttribute);
            this.fraAdd.Controls.Add(this.cboFirst);
            this.fraAdd.Controls.Add(this.cboComparator);
            this.fraAdd.Controls.Add(this.cboSecond);
            this.fraAdd.Controls.Add(this.cmdAdd);

            this.cmdRemove.Dock = DockStyle.Bottom;
            this.cmdRemove.Height = 23;
            this.cmdRemove.Text = "&Remove selected constraint";
            this.cmdRemove.Click += new EventHandler(this.cmdRemove_Click);

            this.lstConstraints.Dock = DockStyle.Fill;
            this.lstConstraints.IntegralHeight = false;

            this.Controls.Add(this.lstConstraints);
            this.Controls.Add(this.cmdRemove);
            this.Controls.Add(this.fraAdd);
            this.Size = new Size(480, 300);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
