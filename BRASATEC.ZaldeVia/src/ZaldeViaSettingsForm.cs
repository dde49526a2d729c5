/*
 * Builds a fixed-size settings dialog in code. Each control's starting value is loaded from the
 * shared form settings object, and all five values are written back to that same object only when
 * OK is clicked. The two folder rows come from one helper that wires its own browse button to its
 * text box. The constructor keeps the returned text boxes in fields so the OK handler can read
 * them. Stored numbers are clamped into each control's range before being shown, and Cancel closes
 * the dialog without touching the settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// File > BRASATEC Web Settings: the program's own settings (the styles and graphics library folders, the
    /// update check at start, the local web server's port and whether it starts with the program), read from
    /// and saved to the form settings file on OK.
    /// </summary>
    public class ZaldeViaSettingsForm : Form
    {
        private readonly TextBox txtStylesFolder;
        private readonly TextBox txtGraphicsFolder;
        private readonly ComboBox cboUpdates;
        private readonly NumericUpDown numPort;
        private readonly CheckBox chkAutoStart;

        public ZaldeViaSettingsForm()
        {
            Text = GlobalStrings.ST_PROGRAM_TITLE + " Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 230);

            // The OK handler fetches this same global settings object again, so the values shown
            // and the values saved come from one store.
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            // The second argument is the fallback when the key is absent, so a first run shows
            // empty folder boxes; 12 and 44 are the rows' top edges, which AddFolderRow offsets
            // its label and button from.
            txtStylesFolder = AddFolderRow("Styles library folder:", 12, oSettings.GetSetting("BRASATEC_Web_Settings.StylesLibraryFolder", ""));
            txtGraphicsFolder = AddFolderRow("Graphics library folder:", 44, oSettings.GetSetting("BRASATEC_Web_Settings.GraphicsLibraryFolder", ""));

            Controls.Add(new Label { Text = "Check for updates:", Location = new Point(12, 79), AutoSize = true });
            cboUpdates = new ComboBox { Location = new Point(160, 76), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            cboUpdates.Items.AddRange(new object[] { "Never", "Updates of this release", "All new versions" });
            // A stored value outside 0..2 is pulled back into the list's range, since setting
            // SelectedIndex out of range throws; e.g. 5 shows "All new versions" and -1 shows
            // "Never".
            cboUpdates.SelectedIndex = Math.Max(0, Math.Min(2, oSettings.GetSetting("BRASATEC_Web_Settings.AutoCheckForUpdates", (int)WebUpdateCheckOptions.AllVersions)));
            Controls.Add(cboUpdates);

            Controls.Add(new Label { Text = "Local web server port:", Location = new Point(12, 113), AutoSize = true });
            numPort = new NumericUpDown { Location = new Point(160, 110), Width = 90, Minimum = 1024, Maximum = 65535 };
            // NumericUpDown throws when Value falls outside Minimum..Maximum, so the stored port
            // is clamped first: a stored 80 is shown as 1024.
            numPort.Value = Math.Max(1024, Math.Min(65535, oSettings.GetSetting("BRASATEC_Web_Settings.LocalWebPort", ZaldeViaConstants.g_lDefaultLocalWebPortNumber)));
            Controls.Add(numPort);
            chkAutoStart = new CheckBox { Text = "Start the local web server with the program", Location = new Point(160, 142), AutoSize = true, Checked = GlobalMethods.GetApacheAuto() };
            Controls.Add(chkAutoStart);

            // OK has no DialogResult of its own, so the dialog closes only when cmdOK_Click sets
            // one after saving; Cancel's DialogResult closes it with nothing saved.
            var cmdOK = new Button { Text = "OK", Location = new Point(352, 190) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(433, 190) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        private TextBox AddFolderRow(string strLabel, int lTop, string strValue)
        {
            // The label sits 3 pixels lower and the button 1 pixel higher than lTop so their text
            // lines up with the text box.
            Controls.Add(new Label { Text = strLabel, Location = new Point(12, lTop + 3), AutoSize = true });
            var txtFolder = new TextBox { Location = new Point(160, lTop), Width = 270, Text = strValue };
            var cmdBrowse = new Button { Text = "Browse...", Location = new Point(437, lTop - 1) };
            // The handler captures this row's text box, so each Browse button fills only its own
            // row; the folder dialog opens at the path already typed and leaves the box unchanged
            // when cancelled.
            cmdBrowse.Click += (sender, e) =>
            {
                using (var dlg = new FolderBrowserDialog { SelectedPath = txtFolder.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        txtFolder.Text = dlg.SelectedPath;
                    }
                }
            };
            Controls.Add(txtFolder);
            Controls.Add(cmdBrowse);
            return txtFolder;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            // Folder paths are trimmed before saving; the updates choice is stored as the list
            // index and the port as an int, the same forms the constructor reads back.
            oSettings.SetSetting("BRASATEC_Web_Settings.StylesLibraryFolder", txtStylesFolder.Text.Trim());
            oSettings.SetSetting("BRASATEC_Web_Settings.GraphicsLibraryFolder", txtGraphicsFolder.Text.Trim());
            oSettings.SetSetting("BRASATEC_Web_Settings.AutoCheckForUpdates", cboUpdates.SelectedIndex);
            oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", (int)numPort.Value);
            oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebAutoStart", chkAutoStart.Checked);
            // DialogResult is set only after Save returns, so if saving throws the dialog stays
            // open.
            oSettings.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
