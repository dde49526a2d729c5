using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Chooses how the attribute order is randomized: not at all, all attributes, or a range of
    /// attributes (FirstRandomAtt to LastRandomAtt, numbered from 1).
    /// </summary>
    public class RandAtts : UserControl
    {
        private readonly Label lblRandType;
        private readonly ComboBox cboRandType;
        private readonly Label lblFirst;
        private readonly NumericTextBox txtFirst;
        private readonly Label lblLast;
        private readonly NumericTextBox txtLast;

        public RandAtts()
        {
            lblRandType = new Label { Text = "Randomize Attribute Order", AutoSize = true, Location = new Point(0, 4) };
            cboRandType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(0, 20), Width = 150 };
            cboRandType.Items.AddRange(new object[] { "None", "All Attributes", "Range of Attributes" });
            lblFirst = new Label { Text = "First Attribute", AutoSize = true, Location = new Point(158, 4) };
            txtFirst = new NumericTextBox { Location = new Point(158, 20), Width = 60, MaxLength = 3 };
            lblLast = new Label { Text = "Last Attribute", AutoSize = true, Location = new Point(226, 4) };
            txtLast = new NumericTextBox { Location = new Point(226, 20), Width = 60, MaxLength = 3 };

            Controls.AddRange(new Control[] { lblRandType, cboRandType, lblFirst, txtFirst, lblLast, txtLast });
            Size = new Size(290, 44);

            cboRandType.SelectedIndex = 0;
            cboRandType.SelectedIndexChanged += (sender, e) => RefreshRange();
            RefreshRange();
        }

        public ERandType.Enum RandType
        {
            get
            {
                switch (cboRandType.SelectedIndex)
                {
                    case 1: return ERandType.Enum.ALL;
                    case 2: return ERandType.Enum.RANGE;
                    default: return ERandType.Enum.NONE;
                }
            }
            set
            {
                cboRandType.SelectedIndex = value == ERandType.Enum.ALL ? 1 : value == ERandType.Enum.RANGE ? 2 : 0;
            }
        }

        public int FirstRandomAtt
        {
            get { return txtFirst.TextAsLong; }
            set { txtFirst.TextAsLong = value; }
        }

        public int LastRandomAtt
        {
            get { return txtLast.TextAsLong; }
            set { txtLast.TextAsLong = value; }
        }

        /// <summary>
        /// A range must start at an attribute and end at it or a later one.
        /// </summary>
        public bool Verify(int lNumAtts)
        {
            if (RandType != ERandType.Enum.RANGE)
            {
                return true;
            }
            if (!txtFirst.VerifyBetween(lblFirst.Text, 1, Math.Max(lNumAtts, 1)))
            {
                return false;
            }
            return txtLast.VerifyBetween(lblLast.Text, txtFirst.TextAsLong, Math.Max(lNumAtts, 1));
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            lblRandType.Enabled = cboRandType.Enabled = Enabled;
            RefreshRange();
        }

        private void RefreshRange()
        {
            bool bRange = Enabled && RandType == ERandType.Enum.RANGE;
            lblFirst.Enabled = txtFirst.Enabled = lblLast.Enabled = txtLast.Enabled = bRange;
        }
    }
}
