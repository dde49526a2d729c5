/*
 * A fixed-size modal dialog that holds a question's error message, extra head HTML and custom
 * JavaScript verification, each exposed as a property that reads and writes its control directly.
 * Reading a property returns what the control holds at that moment, so the caller reads them only
 * after the dialog returns OK. The custom JavaScript check box decides whether the order buttons
 * and the script box can be used. OK and Cancel close the dialog through their DialogResult
 * values, and Escape also acts as Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits a question's advanced web settings: the error message, the extra HTML of the page's
    /// head tag, and the custom JavaScript verification with whether it runs before or after the
    /// built-in checks. The caller sets the properties, shows the dialog and reads them back after
    /// OK.
    /// </summary>
    public class frmAdvancedCiWSettings : Form
    {
        private readonly TextBox txtErrorString;
        private readonly TextBox txtHtmlHead;
        private readonly CheckBox chkCallJavaScript;
        private readonly RadioButton optBefore;
        private readonly RadioButton optAfter;
        private readonly TextBox txtJavaScript;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public frmAdvancedCiWSettings()
        {
            txtErrorString = new TextBox { Location = new Point(8, 24), Size = new Size(464, 20) };
            // Multiline with AcceptsReturn, so Enter starts a new line in the head HTML instead of
            // being taken by the form.
            txtHtmlHead = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, Location = new Point(8, 68), Size = new Size(464, 80) };
            chkCallJavaScript = new CheckBox { Text = "Custom JavaScript verification", AutoSize = true, Location = new Point(8, 158) };
            // Both radio captions start with the enum's own string form, so their wording follows
            // EJavaScriptCallOrder.EnumToString and only the suffix is fixed here.
            optBefore = new RadioButton { Text = EJavaScriptCallOrder.EnumToString(EJavaScriptCallOrder.Enum.BEFORE) + " built-in verification", AutoSize = true, Location = new Point(24, 182) };
            optAfter = new RadioButton { Text = EJavaScriptCallOrder.EnumToString(EJavaScriptCallOrder.Enum.AFTER) + " built-in verification", AutoSize = true, Location = new Point(220, 182) };
            // AcceptsTab lets Tab be typed into the script instead of moving focus to the next
            // control.
            txtJavaScript = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true, Location = new Point(8, 208), Size = new Size(464, 140) };
            // Setting DialogResult on the buttons closes the modal dialog with that result, so
            // neither button needs a click handler.
            cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(306, 358), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(392, 358), Size = new Size(80, 25) };

            Text = "Advanced Settings";
            ClientSize = new Size(480, 391);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Error message:", AutoSize = true, Location = new Point(8, 6) }, txtErrorString,
                new Label { Text = "HTML <head> tag:", AutoSize = true, Location = new Point(8, 50) }, txtHtmlHead,
                chkCallJavaScript, optBefore, optAfter, txtJavaScript, cmdOK, cmdCancel
            });

            // Keeps the order buttons and script box enabled in step with the check box. The
            // direct call below sets the starting state, because CheckedChanged does not fire for
            // the unchecked state the box is created with.
            chkCallJavaScript.CheckedChanged += (sender, e) => EnableJavaScript();
            EnableJavaScript();
        }

        public string ErrorString
        {
            get { return txtErrorString.Text; }
            set { txtErrorString.Text = value; }
        }

        public string HtmlHead
        {
            get { return txtHtmlHead.Text; }
            set { txtHtmlHead.Text = value; }
        }

        public bool CallJavaScript
        {
            get { return chkCallJavaScript.Checked; }
            // Assigning a different value raises CheckedChanged, which re-runs EnableJavaScript,
            // so setting this property also updates which controls are enabled.
            set { chkCallJavaScript.Checked = value; }
        }

        /// <summary>
        /// Whether the custom JavaScript runs before or after the built-in verification; a value
        /// that is neither shows as after.
        /// </summary>
        public EJavaScriptCallOrder.Enum JavaScriptCallOrder
        {
            get { return optBefore.Checked ? EJavaScriptCallOrder.Enum.BEFORE : EJavaScriptCallOrder.Enum.AFTER; }
            set
            {
                // Exactly one button ends up checked. For example, assigning AFTER, or any value
                // other than BEFORE, unchecks optBefore and then checks optAfter.
                optBefore.Checked = value == EJavaScriptCallOrder.Enum.BEFORE;
                optAfter.Checked = !optBefore.Checked;
            }
        }

        public string JavaScript
        {
            get { return txtJavaScript.Text; }
            set { txtJavaScript.Text = value; }
        }

        /// <summary>
        /// Only the enabled state changes. Text and choices are kept, so the JavaScript and order
        /// properties still return their values while the check box is clear.
        /// </summary>
        private void EnableJavaScript()
        {
            optBefore.Enabled = chkCallJavaScript.Checked;
            optAfter.Enabled = chkCallJavaScript.Checked;
            txtJavaScript.Enabled = chkCallJavaScript.Checked;
        }
    }
}
