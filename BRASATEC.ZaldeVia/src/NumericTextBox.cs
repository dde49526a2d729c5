using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A text box for a number. It takes only the characters a number of its kind can hold
    /// (digits, and a point or a leading minus where AllowDecimal/AllowNegative allow them), reads
    /// its text as an integer (TextAsLong) or a double (TextAsDouble), and checks the value with the
    /// Verify* methods. A failed check tells the user what is wrong, naming the field by the caption
    /// it is given (usually its label), selects the text and returns false.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public delegate void ChangeHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised whenever the text changes.
        /// </summary>
        public event ChangeHandler Change;

        [DefaultValue(false)]
        public bool AllowDecimal { get; set; }

        [DefaultValue(false)]
        public bool AllowNegative { get; set; }

        [DefaultValue(false)]
        public bool AllowEmpty { get; set; }

        /// <summary>
        /// The text as a whole number; empty or unreadable text reads as 0, a decimal is rounded.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TextAsLong
        {
            get
            {
                double dValue = TextAsDouble;
                if (dValue > int.MaxValue) return int.MaxValue;
                if (dValue < int.MinValue) return int.MinValue;
                return (int)Math.Round(dValue, MidpointRounding.AwayFromZero);
            }
            set { Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The text as a number; empty or unreadable text reads as 0.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double TextAsDouble
        {
            get
            {
                double dValue;
                return double.TryParse(Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? dValue : 0.0;
            }
            set { Text = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public bool VerifyIsNumeric(string strCaption)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify());
        }

        public bool VerifyBetween(string strCaption, double dMin, double dMax)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify() && oValidator.VerifyBetween(dMin, dMax));
        }

        /// <summary>
        /// Zero, or a value from dMin to dMax.
        /// </summary>
        public bool VerifyZeroOrBetween(string strCaption, double dMin, double dMax)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify() && oValidator.VerifyZeroOrBetween(dMin, dMax));
        }

        public bool VerifyGreaterThan(string strCaption, double dValue)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify() && oValidator.VerifyGreaterThan(dValue));
        }

        public bool VerifyGreaterThanOrEqual(string strCaption, double dValue)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify() && oValidator.VerifyGreaterThanOrEqual(dValue));
        }

        public bool VerifyLessThanOrEqual(string strCaption, double dValue)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator, oValidator.Verify() && oValidator.VerifyLessThanOrEqual(dValue));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Change?.Invoke(this, e);
        }

        /// <summary>
        /// Lets through control keys, digits, one point where decimals are allowed and a minus at
        /// the start where negatives are allowed.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
            {
                return;
            }

            string strAfter = Text.Remove(SelectionStart, SelectionLength);
            if (e.KeyChar == '.' && AllowDecimal && strAfter.IndexOf('.') == -1)
            {
                return;
            }
            if (e.KeyChar == '-' && AllowNegative && SelectionStart == 0 && strAfter.IndexOf('-') == -1)
            {
                return;
            }
            e.Handled = true;
        }

        private NumericValidator CreateValidator(string strCaption)
        {
            return new NumericValidator
            {
                AllowDecimal = AllowDecimal,
                AllowEmpty = AllowEmpty,
                AllowNegative = AllowNegative,
                Description = CaptionToDescription(strCaption),
                Text = Text.Trim()
            };
        }

        private bool Report(NumericValidator oValidator, bool bValid)
        {
            if (!bValid)
            {
                MessageBox.Show(FindForm(), oValidator.LastError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Focus();
                SelectAll();
            }
            return bValid;
        }

        /// <summary>
        /// A label's text without its mnemonic ampersand and trailing colon.
        /// </summary>
        internal static string CaptionToDescription(string strCaption)
        {
            return (strCaption ?? "").Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&").Trim().TrimEnd(':').Trim();
        }
    }
}
