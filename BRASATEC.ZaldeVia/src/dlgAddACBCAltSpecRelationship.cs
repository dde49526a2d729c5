/*
 * Fills a primary-attribute drop-down and a checked list of conditional attributes from
 * AttributeListManager, using ListManager's attribute list for display labels. The chosen indexes
 * are returned through two properties. Both managers must be set before the dialog loads, because
 * the Load handler reads them at once. The Load handler records every usable attribute index,
 * offers only those not yet primary as candidates, and selects the first. Through
 * SelectedIndexChanged, that fills the conditional list with every other usable attribute. OK
 * validates both choices and only then copies them into the result properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Starts an alternative-specific relationship: the primary attribute, whose levels decide
    /// which other attributes a concept shows, and the conditional attributes that depend on it.
    /// Only ACBC attributes with a level list take part, and an attribute that is already the
    /// primary attribute of a relationship is not offered again. The levels are set afterwards
    /// (dlgEditACBCAltSpecRelationship).
    /// </summary>
    public class dlgAddACBCAltSpecRelationship : Form
    {
        private readonly Label lblPrimary;
        private readonly ComboBox cboPrimary;
        private readonly Label lblConditional;
        private readonly CheckedListBox lstConditional;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        /// <summary>
        /// Indexes, in ascending order, of every ACBC attribute with a level list, including ones
        /// already primary elsewhere; the conditional list is built from it.
        /// </summary>
        private readonly List<int> m_lstAttIdxs = new List<int>();

        public dlgAddACBCAltSpecRelationship()
        {
            lblPrimary = new Label { Text = "Primary attribute:", AutoSize = true, Location = new Point(8, 8) };
            cboPrimary = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, 26), Width = 364 };
            lblConditional = new Label { Text = "Conditional attributes (shown only with some levels of the primary attribute):", AutoSize = false, Location = new Point(8, 56), Size = new Size(364, 30) };
            lstConditional = new CheckedListBox { CheckOnClick = true, IntegralHeight = false, Location = new Point(8, 88), Size = new Size(364, 200) };
            cmdOK = new Button { Text = "Next >", Location = new Point(206, 298), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(292, 298), Size = new Size(80, 25) };

            Text = "Add Alternative-Specific Relationship";
            ClientSize = new Size(380, 331);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblPrimary, cboPrimary, lblConditional, lstConditional, cmdOK, cmdCancel });

            // These are the values a caller sees when the dialog is cancelled: an empty list and
            // -1.
            ConditionalAttributeIdxs = new List<int>();
            PrimaryAttributeIdxAdjusted = -1;
            Load += dlgAddACBCAltSpecRelationship_Load;
            cboPrimary.SelectedIndexChanged += (sender, e) => FillConditional();
            cmdOK.Click += cmdOK_Click;
        }

        public CAttributeListManager AttributeListManager { get; set; }

        public CListManager ListManager { get; set; }

        /// <summary>
        /// The primary attribute chosen, as its index among all attributes.
        /// </summary>
        public int PrimaryAttributeIdxAdjusted { get; private set; }

        /// <summary>
        /// The conditional attributes chosen, as indexes among all attributes.
        /// </summary>
        public IEnumerable<int> ConditionalAttributeIdxs { get; private set; }

        private void dlgAddACBCAltSpecRelationship_Load(object sender, EventArgs e)
        {
            CPredefinedList oAttList = ListManager.GetParentListByName(AttributeListManager.AttributeListName);
            for (int i = 0; i < AttributeListManager.Attributes.Count; i++)
            {
                CAcbcAttribute oAttribute = AttributeListManager.Attributes[i] as CAcbcAttribute;
                if (oAttribute == null || string.IsNullOrEmpty(oAttribute.LevelListName))
                {
                    continue;
                }
                m_lstAttIdxs.Add(i);
                // Falls back to "Attribute n" when the attribute list is missing or shorter than
                // the attributes; e.g. index 2 labelled "Size" becomes the item "3. Size" with 2
                // as its value.
                string strLabel = oAttList != null && i < oAttList.Count ? oAttList[i].Label : "Attribute " + (i + 1);
                // An attribute whose AltSpecDesigns is not empty is already a primary attribute,
                // so it is left out of the drop-down but still kept as a conditional candidate.
                if (oAttribute.AltSpecDesigns.Count == 0)
                {
                    cboPrimary.Items.Add(new KeyValuePair<string, int>((i + 1) + ". " + strLabel, i));
                }
            }
            // Items are key/value pairs; showing the Key puts the numbered label on screen while
            // the Value keeps the zero-based index.
            cboPrimary.DisplayMember = "Key";
            if (cboPrimary.Items.Count > 0)
            {
                // Selecting raises SelectedIndexChanged, which fills the conditional list; when no
                // attribute qualifies, nothing is selected and that list stays empty.
                cboPrimary.SelectedIndex = 0;
            }
        }

        private void FillConditional()
        {
            // Rebuilt from scratch on every primary change, so checks made under an earlier
            // primary are dropped.
            lstConditional.Items.Clear();
            if (cboPrimary.SelectedIndex < 0)
            {
                return;
            }
            int lPrimary = ((KeyValuePair<string, int>)cboPrimary.SelectedItem).Value;
            CPredefinedList oAttList = ListManager.GetParentListByName(AttributeListManager.AttributeListName);
            // The chosen primary is left out so an attribute cannot be made conditional on itself.
            foreach (int i in m_lstAttIdxs.Where(i => i != lPrimary))
            {
                string strLabel = oAttList != null && i < oAttList.Count ? oAttList[i].Label : "Attribute " + (i + 1);
                lstConditional.Items.Add(new KeyValuePair<string, int>((i + 1) + ". " + strLabel, i));
            }
            lstConditional.DisplayMember = "Key";
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // OK has no DialogResult of its own, so returning here keeps the dialog open for
            // another choice.
            if (cboPrimary.SelectedIndex < 0)
            {
                MessageBox.Show(this, "There is no attribute that can be the primary attribute of a new relationship.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (lstConditional.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, "Please check at least one conditional attribute.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            PrimaryAttributeIdxAdjusted = ((KeyValuePair<string, int>)cboPrimary.SelectedItem).Value;
            // CheckedItems follows list order, so the indexes come out ascending; ToList takes a
            // copy that later changes to the list do not affect.
            ConditionalAttributeIdxs = lstConditional.CheckedItems.Cast<KeyValuePair<string, int>>().Select(p => p.Value).ToList();
            DialogResult = DialogResult.OK;
        }
    }
}
