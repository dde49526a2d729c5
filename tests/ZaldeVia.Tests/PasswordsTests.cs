/*
 * Plays a user through the password dialogs: a handler on Application.Idle finds the last visible
 * open form that is not waiting on one of its own button clicks and presses the button the step
 * calls for. PerformClick on a button that shows a modal dialog does not return until that dialog
 * closes, and the dialog's message loop raises Idle again, so m_oBusy keeps the handler off the
 * form underneath. The first test walks a new study through Questionnaire Access and Passwords and
 * checks what a reopened study and its test folder hold. The second types one grid row and checks
 * the saved CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class PasswordsTests : StudyFolderTests
    {
        /// <summary>
        /// Depth-first flattening of the control tree below the parent, each control before its
        /// children; the parent itself is not included.
        /// </summary>
        private static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Forms whose pressed button has not returned yet: the window it opened is the user's.
        /// </summary>
        private readonly HashSet<Form> m_oBusy = new HashSet<Form>();

        /// <summary>
        /// The form is marked busy before the click and unmarked only after the click returns, so
        /// any window the click opens is the one the Idle handler sees. The button is matched among
        /// visible buttons with mnemonic ampersands stripped; First throws when none matches.
        /// </summary>
        private void Press(Form oForm, string strText)
        {
            m_oBusy.Add(oForm);
            All(oForm).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == strText).PerformClick();
            m_oBusy.Remove(oForm);
        }

        /// <summary>
        /// Compose > Questionnaire Access and Passwords as a user: a password field and a merged field
        /// added, a four-row password CSV with one empty password imported and checked, OK; the reopened
        /// study has the fields and the table, and its test copy the server password file.
        /// </summary>
        [Fact]
        public void FieldsAndCheckedPasswordDataComeBackWithTheStudy()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "zvpw" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(strFolder);
            string strCsv = Path.Combine(strFolder, "import.csv");
            // Four data rows under the header; the second row has an empty password, which the
            // Check step reports.
            File.WriteAllText(strCsv, "pw,city,Max Respondents\na1,Rome,1\n,Oslo,1\nc3,Lima,1\nd4,Kiev,1\n");
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            var oNames = new Queue<string>(new[] { "pw", "city" });
            var oBoxes = new List<string>();
            // Step counter shared by the two dialog branches: steps 0 and 1 press Add... on tab 0
            // and then tab 1, step 2 opens Password Data on tab 1, steps 3 to 5 press Import...,
            // Check and OK there, and later QASettingsForm visits press OK.
            int lStep = 0;
            EventHandler oUser = (s, e) =>
            {
                Form oForm = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !m_oBusy.Contains(f));
                // A message box is recognised by its private msgbox_text field; its text is
                // recorded and its first button pressed.
                FieldInfo fiText = oForm?.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fiText != null)
                {
                    oBoxes.Add((string)fiText.GetValue(oForm));
                    Press(oForm, All(oForm).OfType<Button>().First().Text);
                }
                else if (oForm?.GetType().Name == "DialogForm")
                {
                    // The file dialog takes the CSV path in its editable combo box before Open.
                    All(oForm).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = strCsv;
                    Press(oForm, "Open");
                }
                else if (oForm is DataDefForm)
                {
                    // Each field definition dialog takes the next queued name, so the first Add...
                    // creates "pw" and the second "city".
                    All(oForm).OfType<TextBox>().First().Text = oNames.Dequeue();
                    Press(oForm, "OK");
                }
                else if (oForm is QASettingsForm && lStep < 3)
                {
                    All(oForm).OfType<TabControl>().First().SelectedIndex = Math.Min(lStep, 1);
                    Press(oForm, new[] { "Add...", "Add...", "Password Data..." }[lStep++]);
                }
                else if (oForm is PasswordDataForm && lStep < 6)
                {
                    Press(oForm, new[] { "Import...", "\u2714 Check", "OK" }[lStep++ - 3]);
                }
                else if (oForm is QASettingsForm)
                {
                    Press(oForm, "OK");
                }
            };
            Application.Idle += oUser;
            try
            {
                oMain.Show();
                string strStudyFile = Path.Combine(strFolder, "pwd.brasatec");
                Assert.True(oMain.NewStudy(strStudyFile));
                CGlobalVariables.Singleton.Study.StudyForm.MenuClick_ComposeQASettings();
                // The empty-password row is the only message raised during the whole walk.
                Assert.Equal(new[] { "Row 2: the password field 'pw' is empty." }, oBoxes);

                // Reopening from disk proves the fields and table were saved, not just held in
                // memory.
                Assert.True(oMain.OpenStudy(strStudyFile, false));
                CStudy oStudy = CGlobalVariables.Singleton.Study;
                Assert.Equal(new[] { "pw" }, oStudy.PasswordManager.DataDefs.GetNames());
                Assert.Equal(new[] { "city" }, oStudy.MergedFieldManager.DataDefs.GetNames());
                // The saved table matches the imported CSV apart from line endings.
                Assert.Equal(File.ReadAllText(strCsv), File.ReadAllText(Path.Combine(strFolder, "pwd_pwds.csv")).Replace("\r", ""));

                GlobalMethods.PrepareTestStudyFolder(null, oStudy, Path.Combine(strFolder, "test"));
                // The server copy lowercases the header and replaces the space in Max Respondents
                // with an underscore.
                Assert.EndsWith("pw,city,max_respondents\na1,Rome,1\n,Oslo,1\nc3,Lima,1\nd4,Kiev,1\n",
                    File.ReadAllText(Path.Combine(strFolder, "test", "admin", "pwd_pwds.cgi")).Replace("\r", ""));
            }
            finally
            {
                // The handler is removed first so it cannot press buttons while the main window
                // closes.
                Application.Idle -= oUser;
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
                Directory.Delete(strFolder, true);
            }
        }

        /// <summary>
        /// Password Data with a row loaded from STUDY_pwds.csv: a row typed into the grid's new row, as a
        /// user clicks into it, types and clicks OK, is written to STUDY_pwds.csv by the dialog's OK.
        /// </summary>
        [Fact]
        public void RowTypedIntoPasswordDataIsSaved()
        {
            CStudy oStudy = NewStudy(Path.Combine(m_strDir, "pwd.brasatec"));
            string strCsv = Path.Combine(m_strDir, "pwd_pwds.csv");
            File.WriteAllText(strCsv, "pw,Max Respondents\na1,1\n");
            bool bTyped = false;
            EventHandler oUser = (s, e) =>
            {
                Form oForm = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !m_oBusy.Contains(f));
                if (oForm is PasswordDataForm)
                {
                    // Focus, current cell on the new row, BeginEdit and a dirty notice mimic a
                    // user typing; moving focus to OK lets the grid commit the row before OK
                    // saves.
                    DataGridView grdPasswords = All(oForm).OfType<DataGridView>().Single();
                    grdPasswords.Focus();
                    grdPasswords.CurrentCell = grdPasswords[0, grdPasswords.NewRowIndex];
                    grdPasswords.BeginEdit(true);
                    grdPasswords.EditingControl.Text = "b2";
                    grdPasswords.NotifyCurrentCellDirty(true);
                    bTyped = true;
                    All(oForm).OfType<Button>().First(b => b.Text == "OK").Focus();
                    Press(oForm, "OK");
                }
                else if (oForm is QASettingsForm)
                {
                    // The first Idle on the settings dialog opens Password Data; after the row is
                    // typed the next one presses OK.
                    Press(oForm, bTyped ? "OK" : "Password Data...");
                }
            };
            Application.Idle += oUser;
            try
            {
                using (var dlg = new QASettingsForm(oStudy))
                {
                    dlg.ShowDialog();
                }
                // The typed row has no Max Respondents value, so it is written as "b2," with an
                // empty last column.
                Assert.Equal("pw,Max Respondents\na1,1\nb2,\n", File.ReadAllText(strCsv).Replace("\r", ""));
            }
            finally
            {
                Application.Idle -= oUser;
            }
        }
    }
}
