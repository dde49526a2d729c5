using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Compose > Questionnaire Access and Passwords: whether respondents define their own passwords,
    /// the password fields and merged fields (CPasswordManager, CMergedFieldManager) and, through the
    /// Password Data dialog, the password table of STUDY_pwds.csv (CPasswordFile). Works on copies;
    /// OK puts them into the study and writes the password table.
    /// </summary>
    public class QASettingsForm : Form
    {
        private readonly CStudy m_oStudy;
        private readonly CDataDefArray m_oPwdDefs;
        private readonly CDataDefArray m_oMergedDefs;
        private readonly CNameManager m_oNameManager;
        private DataTable m_oPasswordData;
        private readonly CheckBox chkAllowRespDefinedPwds;
        private readonly NumericUpDown nudMinRespDefinedPwdLen;

        public QASettingsForm(CStudy oStudy)
        {
            m_oStudy = oStudy;
            m_oPwdDefs = oStudy.PasswordManager.DataDefs.Clone();
            m_oMergedDefs = oStudy.MergedFieldManager.DataDefs.Clone();
            m_oNameManager = ((CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager")).Clone();
            m_oPasswordData = new DataTable();
            PasswordDataForm.ReadPasswordFile(PasswordFileName, m_oPasswordData);

            Text = "Questionnaire Access and Passwords";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 400);

            chkAllowRespDefinedPwds = new CheckBox { Text = "Respondents may define their own passwords", Checked = oStudy.PasswordManager.AllowRespDefinedPwds, Location = new Point(12, 12), AutoSize = true };
            Controls.Add(chkAllowRespDefinedPwds);
            Controls.Add(new Label { Text = "Minimum password length:", Location = new Point(30, 40), AutoSize = true });
            nudMinRespDefinedPwdLen = new NumericUpDown { Minimum = 1, Maximum = 255, Value = Math.Max(1, oStudy.PasswordManager.MinRespDefinedPwdLen), Location = new Point(200, 38), Width = 60 };
            Controls.Add(nudMinRespDefinedPwdLen);
            chkAllowRespDefinedPwds.CheckedChanged += (s, e) => nudMinRespDefinedPwdLen.Enabled = chkAllowRespDefinedPwds.Checked;
            nudMinRespDefinedPwdLen.Enabled = chkAllowRespDefinedPwds.Checked;

            var tabFields = new TabControl { Location = new Point(12, 70), Size = new Size(536, 280) };
            tabFields.TabPages.Add(CreateFieldsTab("Password Fields", m_oPwdDefs, "Label"));
            tabFields.TabPages.Add(CreateFieldsTab("Merged Fields", m_oMergedDefs, "Comment"));
            Controls.Add(tabFields);

            var cmdPasswordData = new Button { Text = "Password Data...", Location = new Point(12, 362), Width = 120 };
            cmdPasswordData.Click += cmdPasswordData_Click;
            Controls.Add(cmdPasswordData);
            var cmdOK = new Button { Text = "OK", Location = new Point(392, 362) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(473, 362) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        private string PasswordFileName
        {
            get { return Path.Combine(m_oStudy.Path, m_oStudy.Name + ZaldeViaConstants.FS_PASSWORDS_FILE); }
        }

        /// <summary>
        /// A tab listing oDefs (name, type and the label or comment) with Add, Edit and Delete.
        /// </summary>
        private TabPage CreateFieldsTab(string strText, CDataDefArray oDefs, string strTextColumn)
        {
            var tabPage = new TabPage(strText);
            var lvFields = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Location = new Point(6, 6), Size = new Size(420, 240) };
            lvFields.Columns.Add("Name", 120);
            lvFields.Columns.Add("Type", 100);
            lvFields.Columns.Add(strTextColumn, 190);
            tabPage.Controls.Add(lvFields);
            Action fillList = () =>
            {
                lvFields.Items.Clear();
                foreach (IDataDef oDef in oDefs)
                {
                    var oPwdDef = oDef as CPasswordDef;
                    lvFields.Items.Add(new ListViewItem(new[] { oDef.Name, oDef.DataType.ToDescription(), oPwdDef != null ? oPwdDef.Label : ((CDataDef)oDef).Comment }));
                }
            };
            fillList();

            var cmdAdd = new Button { Text = "Add...", Location = new Point(436, 6) };
            var cmdEdit = new Button { Text = "Edit...", Location = new Point(436, 36) };
            var cmdDelete = new Button { Text = "Delete", Location = new Point(436, 66) };
            cmdAdd.Click += (s, e) =>
            {
                IDataDef oDef = oDefs == m_oPwdDefs ? (IDataDef)new CPasswordDef() : new CDataDef { DataDefType = EDataDefType.Enum.MERGED, DataType = EDataType.Enum.TEXT };
                if (EditDataDef(oDef))
                {
                    oDefs.Add(oDef);
                    fillList();
                }
            };
            EventHandler editClick = (s, e) =>
            {
                if (lvFields.SelectedIndices.Count == 1 && EditDataDef(oDefs[lvFields.SelectedIndices[0]]))
                {
                    fillList();
                }
            };
            cmdEdit.Click += editClick;
            lvFields.DoubleClick += editClick;
            cmdDelete.Click += (s, e) =>
            {
                if (lvFields.SelectedIndices.Count != 1)
                {
                    return;
                }
                int lIdx = lvFields.SelectedIndices[0];
                m_oNameManager.RemoveName(oDefs[lIdx].Name);
                if (m_oPasswordData.Columns.Contains(oDefs[lIdx].Name))
                {
                    m_oPasswordData.Columns.Remove(oDefs[lIdx].Name);
                }
                oDefs.Remove(lIdx);
                fillList();
            };
            tabPage.Controls.AddRange(new Control[] { cmdAdd, cmdEdit, cmdDelete });
            return tabPage;
        }

        /// <summary>
        /// Shows the field dialog for oDef; a renamed field renames its column of the password table.
        /// </summary>
        private bool EditDataDef(IDataDef oDef)
        {
            string strOldName = oDef.Name;
            m_oNameManager.RemoveName(strOldName);
            bool bOK;
            using (var dlg = new DataDefForm(oDef, m_oNameManager))
            {
                bOK = dlg.ShowDialog(this) == DialogResult.OK;
            }
            string strError = "";
            if (oDef.Name != "")
            {
                m_oNameManager.AddNameNoVerify(oDef.Name, oDef is CPasswordDef ? ENameType.Enum.PASSWORD : ENameType.Enum.MERGED_FIELD, ref strError);
            }
            if (bOK && strOldName != "" && m_oPasswordData.Columns.Contains(strOldName) && !m_oPasswordData.Columns.Contains(oDef.Name))
            {
                m_oPasswordData.Columns[strOldName].ColumnName = oDef.Name;
            }
            return bOK;
        }

        private void cmdPasswordData_Click(object sender, EventArgs e)
        {
            using (var dlg = new PasswordDataForm(m_oPasswordData.Copy(), m_oPwdDefs, m_oMergedDefs))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    m_oPasswordData = dlg.PasswordData;
                }
            }
        }

        /// <summary>
        /// Puts the settings and fields into the study, their names into the study's name manager, and
        /// writes the password table to STUDY_pwds.csv.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            m_oStudy.PasswordManager.AllowRespDefinedPwds = chkAllowRespDefinedPwds.Checked;
            m_oStudy.PasswordManager.MinRespDefinedPwdLen = (int)nudMinRespDefinedPwdLen.Value;
            m_oStudy.PasswordManager.DataDefs = m_oPwdDefs;
            m_oStudy.MergedFieldManager.DataDefs = m_oMergedDefs;

            var oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            oNameManager.RemoveAllNamesOfType(ENameType.Enum.PASSWORD);
            oNameManager.RemoveAllNamesOfType(ENameType.Enum.MERGED_FIELD);
            string strError = "";
            foreach (IDataDef oDef in m_oPwdDefs)
            {
                oNameManager.AddNameNoVerify(oDef.Name, ENameType.Enum.PASSWORD, ref strError);
            }
            foreach (IDataDef oDef in m_oMergedDefs)
            {
                oNameManager.AddNameNoVerify(oDef.Name, ENameType.Enum.MERGED_FIELD, ref strError);
            }

            var oPwdFile = new CPasswordFile();
            oPwdFile.OpenFile(PasswordFileName);
            oPwdFile.BeginWrite();
            oPwdFile.RemoveColumns(oPwdFile.GetColumnNames());
            foreach (DataColumn oColumn in m_oPasswordData.Columns)
            {
                oPwdFile.AddColumn(oColumn.ColumnName);
            }
            foreach (DataRow oRow in m_oPasswordData.Rows)
            {
                oPwdFile.AddRecord(m_oPasswordData.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => oRow[c].ToString()));
            }
            oPwdFile.EndWrite();
            DialogResult = DialogResult.OK;
        }
    }
}
