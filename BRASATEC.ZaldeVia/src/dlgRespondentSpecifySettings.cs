/*
 * Edits the entry and error-message settings of a respondent specify answer. The caller sets each
 * value and its EMultiEditValueStatus before showing the dialog. Load then copies them into the
 * controls, leaving a box blank or a check box Indeterminate when the status is UNDEFINED. The
 * event handlers mark a status CHANGED when the user edits its control, and m_bProgrammaticCheck
 * keeps Load's own check box updates from counting as edits. On OK, Verify runs first and Save
 * then copies the controls back into the fields, so the caller reads the properties after
 * ShowDialog returns OK.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public partial class dlgRespondentSpecifySettings : Form
    {
        private Boolean m_bMultiLine;
        /// <summary>
        /// This is true only while Load sets the check boxes and calls their handlers itself, so that
        /// neither counts as a user edit.
        /// </summary>
        private Boolean m_bProgrammaticCheck;
        private Boolean m_bRequired;
        /// <summary>
        /// Each value has its own status. UNDEFINED makes Load show the control blank or
        /// Indeterminate, and lets Verify skip the max and min character checks. The handlers set
        /// CHANGED when the control is edited.
        /// </summary>
        private EMultiEditValueStatus.Enum m_enumErrorStringMEVStatus;
        private EMultiEditValueStatus.Enum m_enumRespondentSpecifyHeightMEVStatus;
        private EMultiEditValueStatus.Enum m_enumMaxCharsMEVStatus;
        private EMultiEditValueStatus.Enum m_enumMinCharsMEVStatus;
        private EMultiEditValueStatus.Enum m_enumMultiLineMEVStatus;
        private EMultiEditValueStatus.Enum m_enumRequiredMEVStatus;
        private EMultiEditValueStatus.Enum m_enumRespondentSpecifyWidthMEVStatus;
        /// <summary>
        /// Character limits. Verify keeps max within 1 to 10000 and min within 1 to max, and Save
        /// updates min only while Require Response is checked.
        /// </summary>
        private Int32 m_lMaxChars;
        private Int32 m_lMinChars;
        private String m_strErrorString = "";
        /// <summary>
        /// Height and width are kept as the typed text, so an empty box is stored as an empty
        /// string. Save takes the height only while Multiple Lines is checked.
        /// </summary>
        private String m_strRespondentSpecifyHeight = "";
        private String m_strRespondentSpecifyWidth = "";

        public dlgRespondentSpecifySettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The properties below are plain get/set pairs over the fields. Set them before
        /// ShowDialog, since Load reads them, and read them back after it returns OK.
        /// </summary>
        public Boolean MultiLine
        {
            get { return m_bMultiLine; }
            set { m_bMultiLine = value; }
        }

        public Boolean Required
        {
            get { return m_bRequired; }
            set { m_bRequired = value; }
        }

        public String ErrorString
        {
            get { return m_strErrorString; }
            set { m_strErrorString = value; }
        }

        public Int32 MaxChars
        {
            get { return m_lMaxChars; }
            set { m_lMaxChars = value; }
        }

        public Int32 MinChars
        {
            get { return m_lMinChars; }
            set { m_lMinChars = value; }
        }

        public String RespondentSpecifyHeight
        {
            get { return m_strRespondentSpecifyHeight; }
            set { m_strRespondentSpecifyHeight = value; }
        }

        public String RespondentSpecifyWidth
        {
            get { return m_strRespondentSpecifyWidth; }
            set { m_strRespondentSpecifyWidth = value; }
        }

        public EMultiEditValueStatus.Enum ErrorStringMEVStatus
        {
            get { return m_enumErrorStringMEVStatus; }
            set { m_enumErrorStringMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum MultiLineMEVStatus
        {
            get { return m_enumMultiLineMEVStatus; }
            set { m_enumMultiLineMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum RequiredMEVStatus
        {
            get { return m_enumRequiredMEVStatus; }
            set { m_enumRequiredMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum MaxCharsMEVStatus
        {
            get { return m_enumMaxCharsMEVStatus; }
            set { m_enumMaxCharsMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum MinCharsMEVStatus
        {
            get { return m_enumMinCharsMEVStatus; }
            set { m_enumMinCharsMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum RespondentSpecifyHeightMEVStatus
        {
            get { return m_enumRespondentSpecifyHeightMEVStatus; }
            set { m_enumRespondentSpecifyHeightMEVStatus = value; }
        }

        public EMultiEditValueStatus.Enum RespondentSpecifyWidthMEVStatus
        {
            get { return m_enumRespondentSpecifyWidthMEVStatus; }
            set { m_enumRespondentSpecifyWidthMEVStatus = value; }
        }

        /// <summary>
        /// Marks multi-line as changed only when the change did not come from Load. The height
        /// label and box are enabled only for Checked, so both Indeterminate and Unchecked disable
        /// them.
        /// </summary>
        private void chkMultiLine_CheckStateChanged(System.Object sender, System.EventArgs e)
        {
            if (!m_bProgrammaticCheck)
            {
                m_enumMultiLineMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
            }

            lblHeight.Enabled = (Boolean)(chkMultiLine.CheckState == CheckState.Checked);
            ctlHeight.Enabled = (Boolean)(chkMultiLine.CheckState == CheckState.Checked);
        }

        /// <summary>
        /// Follows the same pattern as the multi-line handler, tying the minimum character count to
        /// Require Response.
        /// </summary>
        private void chkRequired_CheckStateChanged(System.Object sender, System.EventArgs e)
        {
            if (!m_bProgrammaticCheck)
            {
                m_enumRequiredMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
            }

            lblMinChars.Enabled = (Boolean)(chkRequired.CheckState == CheckState.Checked);
            ctlMinChars.Enabled = (Boolean)(chkRequired.CheckState == CheckState.Checked);
        }

        /// <summary>
        /// Save is not called here, so the properties keep the values the caller passed in. The
        /// caller sees Cancel because the designer gives cmdCancel that DialogResult.
        /// </summary>
        private void cmdCancel_Click(System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A failed Verify leaves the dialog open with focus on the failing box. Only a passing
        /// Verify saves and returns OK, because cmdOK, unlike cmdCancel, has no DialogResult set in
        /// the designer.
        /// </summary>
        private void cmdOK_Click(System.Object sender, System.EventArgs e)
        {
            if (!Verify())
            {
                return;
            }

            Save();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The four NumericTextBox handlers only mark their value CHANGED. They copy no text; Save
        /// does that on OK.
        /// </summary>
        private void ctlHeight_Change(System.Object Sender, System.EventArgs e)
        {
            m_enumRespondentSpecifyHeightMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
        }

        private void ctlMaxChars_Change(System.Object Sender, System.EventArgs e)
        {
            m_enumMaxCharsMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
        }

        private void ctlMinChars_Change(System.Object Sender, System.EventArgs e)
        {
            m_enumMinCharsMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
        }

        private void ctlWidth_Change(System.Object Sender, System.EventArgs e)
        {
            m_enumRespondentSpecifyWidthMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
        }

        private void dlgRespondentSpecifySettings_Load(System.Object sender, System.EventArgs e)
        {
            // required

            // The flag is set before the check box is assigned, since the assignment raises
            // CheckStateChanged whenever it changes the state, and that is no user edit.
            m_bProgrammaticCheck = true;
            if (m_enumRequiredMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                chkRequired.CheckState = CheckState.Indeterminate;
            }
            else
            {
                // Turns the flag into a check state: true gives 1, which is CheckState.Checked,
                // and false gives 0, which is Unchecked.
                chkRequired.CheckState = (CheckState)Math.Abs(Convert.ToInt32(m_bRequired));
            }

            // The handler is called directly because the assignment raises CheckStateChanged only
            // when the state differs. If Required stays Unchecked, the min-chars controls would
            // otherwise keep the enabled state they get from the designer.
            chkRequired_CheckStateChanged(chkRequired, new EventArgs());
            m_bProgrammaticCheck = false;

            // min chars

            ctlMinChars.AllowEmpty = false;
            // An UNDEFINED count is shown as an empty box; otherwise the stored number is written
            // through TextAsLong.
            if (m_enumMinCharsMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                ctlMinChars.Text = "";
            }
            else
            {
                ctlMinChars.TextAsLong = m_lMinChars;
            }

            // max chars

            ctlMaxChars.AllowEmpty = false;
            if (m_enumMaxCharsMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                ctlMaxChars.Text = "";
            }
            else
            {
                ctlMaxChars.TextAsLong = m_lMaxChars;
            }

            // multi line

            m_bProgrammaticCheck = true;
            if (m_enumMultiLineMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                chkMultiLine.CheckState = CheckState.Indeterminate;
            }
            else
            {
                chkMultiLine.CheckState = (CheckState)Math.Abs(Convert.ToInt32(m_bMultiLine));
            }
            // This does the same for Multiple Lines: the height label and box are enabled only
            // when the box is Checked, and the flag, set before the assignment, keeps the status
            // untouched.
            chkMultiLine_CheckStateChanged(chkMultiLine, new EventArgs());
            m_bProgrammaticCheck = false;

            // respondent width and height

            ctlHeight.AllowEmpty = true;
            // Height and width are copied as plain text rather than through TextAsLong, matching
            // their string fields.
            if (m_enumRespondentSpecifyHeightMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                ctlHeight.Text = "";
            }
            else
            {
                ctlHeight.Text = m_strRespondentSpecifyHeight;
            }

            ctlWidth.AllowEmpty = true;
            if (m_enumRespondentSpecifyWidthMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                ctlWidth.Text = "";
            }
            else
            {
                ctlWidth.Text = m_strRespondentSpecifyWidth;
            }

            // error string

            if (m_enumErrorStringMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED)
            {
                txtErrorString.Text = "";
            }
            else
            {
                // Assigning Text raises TextChanged whenever the text differs, so a non-empty
                // stored string here sets the error-string status to CHANGED through
                // txtErrorString_TextChanged. Assigning an empty string to the already empty box
                // raises nothing.
                txtErrorString.Text = m_strErrorString;
            }
        }

        /// <summary>
        /// Shows a fixed help text in a modal frmTip, which the using block disposes once it
        /// closes.
        /// </summary>
        private void imgErrorStringTip_Click(object sender, EventArgs e)
        {

            frmTip TipForm = new frmTip();
            TipForm.TipText = "The \"Error Text\" setting is an optional string that can be unique for each CiW Question, Grid Row/Column, and Free Format Variable.  This text will be substituted for the [%ErrText()%] function in the error messages when an error occurs for this specific question.";
            using (TipForm)
            {
                TipForm.ShowDialog();
            }
        }

        /// <summary>
        /// Any change to the text, typed or assigned in code, marks the error string CHANGED.
        /// </summary>
        private void txtErrorString_TextChanged(System.Object sender, System.EventArgs e)
        {
            m_enumErrorStringMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
        }

        /// <summary>
        /// Copies control values back into the fields for the caller. The min count and height are
        /// read only when their check box is Checked; otherwise those fields keep the values passed
        /// in. Required and MultiLine become false for both Unchecked and Indeterminate.
        /// </summary>
        private void Save()
        {
            m_bRequired = chkRequired.CheckState == CheckState.Checked;
            if (m_bRequired)
            {
                m_lMinChars = ctlMinChars.TextAsLong;
            }
            m_lMaxChars = ctlMaxChars.TextAsLong;
            m_bMultiLine = chkMultiLine.CheckState == CheckState.Checked;
            if (m_bMultiLine)
            {
                m_strRespondentSpecifyHeight = ctlHeight.Text;
            }
            m_strRespondentSpecifyWidth = ctlWidth.Text;
            m_strErrorString = txtErrorString.Text;
        }

        /// <summary>
        /// Checks max chars, then min chars, then height. It stops at the first failure and moves
        /// focus to that box.
        /// </summary>
        private Boolean Verify()
        {
            // Max must be between 1 and 10000 unless its status is still UNDEFINED. The label text
            // is passed along with the range.
            if ((Boolean)(m_enumMaxCharsMEVStatus != EMultiEditValueStatus.Enum.UNDEFINED) && (!ctlMaxChars.VerifyBetween(lblMaxChars.Text, 1d, 10000d)))
            {
                ctlMaxChars.Focus();
                return false;
            }

            // Min is checked only when Require Response is Checked. Its upper bound is the max box
            // when the max status is defined, so a max of 50 allows a min of 1 to 50; otherwise
            // the bound is 10000.
            if ((Boolean)(chkRequired.CheckState == CheckState.Checked) && (Boolean)(m_enumMinCharsMEVStatus != EMultiEditValueStatus.Enum.UNDEFINED))
            {
                if ((Boolean)(m_enumMaxCharsMEVStatus != EMultiEditValueStatus.Enum.UNDEFINED))
                {
                    if (!ctlMinChars.VerifyBetween(lblMinChars.Text, 1d, (double)Convert.ToDouble(ctlMaxChars.TextAsDouble)))
                    {
                        ctlMinChars.Focus();
                        return false;
                    }
                }
                else
                {
                    if (!ctlMinChars.VerifyBetween(lblMinChars.Text, 1d, 10000d))
                    {
                        ctlMinChars.Focus();
                        return false;
                    }
                }
            }

            // Height must be at least 1 only when Multiple Lines is Checked. Width is not
            // verified.
            if ((Boolean)(chkMultiLine.CheckState == CheckState.Checked) && (!ctlHeight.VerifyGreaterThanOrEqual(lblHeight.Text, 1d)))
            {
                ctlHeight.Focus();
                return false;
            }

            return true;
        }
    }
}
