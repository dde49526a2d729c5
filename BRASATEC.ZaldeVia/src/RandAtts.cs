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
        private readonly ComboBox cboRandType;
        private readonly NumericTextBox txtFirst;
        private readonly Label lblTo;
        private readonly NumericTextBox txtLast;

        public RandAtts()
        {
            cboRandType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(0, 4), Width = 128 };
            cboRandType.Items.AddRange(new object[] { "None", "All Attributes", "Range of Attributes" });
            txtFirst = new NumericTextBox { Location = new Point(132, 4), Width = 30, MaxLength = 3 };
            lblTo = new Label { Text = "to", AutoSize = true, Location = new Point(164, 8) };
            txtLast = new NumericTextBox { Location = new Point(184, 4), Width = 30, MaxLength = 3 };

            Controls.AddRange(new Control[] { cboRandType, txtFirst, lblTo, txtLast });
            Size = new Size(214, 30);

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
            if (!txtFirst.VerifyBetween("First Attribute", 1, Math.Max(lNumAtts, 1)))
            {
                return false;
            }
            return txtLast.VerifyBetween("Last Attribute", txtFirst.TextAsLong, Math.Max(lNumAtts, 1));
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            cboRandType.Enabled = Enabled;
            RefreshRange();
        }

        private void RefreshRange()
        {
            bool bRange = Enabled && RandType == ERandType.Enum.RANGE;
            txtFirst.Enabled = lblTo.Enabled = txtLast.Enabled = bRange;
        }
    }
}
