using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// Asks for a new name of the question being edited. The listeners check the new name
        /// first (a refused name is reported and nothing changes); then the study renames the
        /// question and everything that refers to it, and the question object given takes the
        /// name too. Returns whether the question was renamed.
        /// </summary>
        public static bool RenameQuestion(IQuestion oQuestion)
        {
            string strNewName;
            if (!RenameQuestion(oQuestion.Name, "Rename Question", null, out strNewName))
            {
                return false;
            }
            oQuestion.Name = strNewName;
            return true;
        }

        /// <summary>
        /// Asks, in a dialog of the title given over owner (may be null), for a new name of the
        /// question strOldName. The listeners check the new name first (a refused name is reported
        /// and nothing changes); then the rename goes out to them. Returns whether it was renamed.
        /// </summary>
        public static bool RenameQuestion(string strOldName, string strTitle, IWin32Window owner, out string strNewName)
        {
            strNewName = strOldName;
            using (var frmRename = new Form())
            {
                var txtName = new TextBox { Text = strOldName, Location = new Point(8, 28), Size = new Size(264, 20) };
                var cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(106, 58), Size = new Size(80, 25) };
                var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(192, 58), Size = new Size(80, 25) };
                frmRename.Text = strTitle;
                frmRename.ClientSize = new Size(280, 91);
                frmRename.FormBorderStyle = FormBorderStyle.FixedDialog;
                frmRename.MinimizeBox = false;
                frmRename.MaximizeBox = false;
                frmRename.ShowInTaskbar = false;
                frmRename.StartPosition = FormStartPosition.CenterParent;
                frmRename.AcceptButton = cmdOK;
                frmRename.CancelButton = cmdCancel;
                frmRename.Controls.AddRange(new Control[] { new Label { Text = "New name for " + strOldName + ":", AutoSize = true, Location = new Point(8, 8) }, txtName, cmdOK, cmdCancel });

                if (frmRename.ShowDialog(owner) != DialogResult.OK)
                {
                    return false;
                }
                strNewName = txtName.Text.Trim();
            }
            return RenameQuestion(strOldName, strNewName, owner);
        }

        /// <summary>
        /// Renames the question strOldName to strNewName through the listeners: they check the new name
        /// first (a refused name is reported over owner and nothing changes), then the rename goes out to
        /// them. An empty or unchanged name does nothing. Returns whether it was renamed.
        /// </summary>
        public static bool RenameQuestion(string strOldName, string strNewName, IWin32Window owner)
        {
            if (strNewName == "" || strNewName == strOldName)
            {
                return false;
            }

            bool bCancel = false;
            string strError = "";
            CGlobalVariables.Singleton.EventManager.InitiateQueryMessage(EEventMessage.Enum.RENAME_QUESTION, ref bCancel, ref strError, strOldName, strNewName);
            if (bCancel)
            {
                MessageBox.Show(owner, strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, strOldName, strNewName);
            return true;
        }
    }
}
