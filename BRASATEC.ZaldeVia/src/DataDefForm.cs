/*
 * Dialog that edits either a CPasswordDef or a CDataDef; the type passed in decides the title, the
 * height, the name type to verify and whether the masked and case-sensitive boxes show. The
 * controls start from the field's values. On OK the trimmed name is checked with the name manager,
 * and only if it passes is every control written back to the field; Cancel leaves the field
 * untouched.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits one field of Questionnaire Access and Passwords: a password field (CPasswordDef: name, type,
    /// label, masked, case sensitive) or a merged field (CDataDef: name, type, comment). OK only with a
    /// name the name manager accepts; the field is changed only on OK.
    /// </summary>
    public class DataDefForm : Form
    {
        /// <summary>
        /// Only these three data types are offered, and a combo box index is the same as the index
        /// into this array.
        /// </summary>
        private static readonly EDataType.Enum[] s_aenumTypes = { EDataType.Enum.TEXT, EDataType.Enum.INTEGER, EDataType.Enum.NUMERIC };

        private readonly IDataDef m_oDataDef;
        private readonly CNameManager m_oNameManager;
        private readonly ENameType.Enum m_enumNameType;
        private readonly TextBox txtName;
        private readonly ComboBox cboType;
        private readonly TextBox txtText;
        private readonly CheckBox chkMasked;
        private readonly CheckBox chkCaseSensitive;

        /// <summary>
        /// oNameManager holds every name of the study but the one of the edited field.
        /// </summary>
        public DataDefForm(IDataDef oDataDef, CNameManager oNameManager)
        {
            m_oDataDef = oDataDef;
            m_oNameManager = oNameManager;
            var oPwdDef = oDataDef as CPasswordDef;
            // The name is checked as a password name or a merged-field name depending on the kind
            // of field.
            m_enumNameType = oPwdDef != null ? ENameType.Enum.PASSWORD : ENameType.Enum.MERGED_FIELD;

            Text = oPwdDef != null ? "Password Field" : "Merged Field";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            // The password form is taller to fit its two check boxes, and the OK and Cancel
            // buttons are placed from this height.
            ClientSize = new Size(360, oPwdDef != null ? 190 : 140);

            Controls.Add(new Label { Text = "Name:", Location = new Point(12, 15), AutoSize = true });
            txtName = new TextBox { Text = oDataDef.Name, Location = new Point(100, 12), Width = 248 };
            Controls.Add(txtName);
            Controls.Add(new Label { Text = "Type:", Location = new Point(12, 45), AutoSize = true });
            cboType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 42), Width = 248 };
            cboType.Items.AddRange(s_aenumTypes.Select(t => (object)t.ToDescription()).ToArray());
            // A type not in the array gives IndexOf -1, so TEXT is selected; pressing OK then
            // stores TEXT.
            cboType.SelectedIndex = Math.Max(0, Array.IndexOf(s_aenumTypes, oDataDef.DataType));
            Controls.Add(cboType);
            Controls.Add(new Label { Text = oPwdDef != null ? "Label:" : "Comment:", Location = new Point(12, 75), AutoSize = true });
            // oDataDef must be a CPasswordDef or a CDataDef; for any other type this cast throws.
            txtText = new TextBox { Text = oPwdDef != null ? oPwdDef.Label : ((CDataDef)oDataDef).Comment, Location = new Point(100, 72), Width = 248 };
            Controls.Add(txtText);
            chkMasked = new CheckBox { Text = "Masked", Checked = oPwdDef != null && oPwdDef.Masked, Location = new Point(100, 100), AutoSize = true, Visible = oPwdDef != null };
            Controls.Add(chkMasked);
            chkCaseSensitive = new CheckBox { Text = "Case sensitive", Checked = oPwdDef != null && oPwdDef.CaseSensitive, Location = new Point(100, 125), AutoSize = true, Visible = oPwdDef != null };
            Controls.Add(chkCaseSensitive);

            var cmdOK = new Button { Text = "OK", Location = new Point(192, ClientSize.Height - 35) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, ClientSize.Height - 35) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            string strName = txtName.Text.Trim();
            string strError = "";
            // On a failed check the error is shown, nothing is written to the field and the form
            // stays open.
            if (!m_oNameManager.Verify(strName, m_enumNameType, ref strError))
            {
                MessageBox.Show(this, strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            m_oDataDef.Name = strName;
            // DropDownList style and the index set in the constructor keep SelectedIndex a valid
            // index into s_aenumTypes.
            m_oDataDef.DataType = s_aenumTypes[cboType.SelectedIndex];
            var oPwdDef = m_oDataDef as CPasswordDef;
            if (oPwdDef != null)
            {
                oPwdDef.Label = txtText.Text;
                oPwdDef.Masked = chkMasked.Checked;
                oPwdDef.CaseSensitive = chkCaseSensitive.Checked;
            }
            else
            {
                ((CDataDef)m_oDataDef).Comment = txtText.Text;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
