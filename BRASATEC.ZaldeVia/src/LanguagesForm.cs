/*
 * Shows a fixed dialog with two editable combo boxes listing every culture name, for the source
 * and target languages. On Export it asks for a file name, fills a CXliff from the current study
 * through SaveToLangFile, and saves it. The dialog closes with OK only after the save returns; an
 * empty language or a cancelled save dialog leaves it open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Export for translation: asks for the source and target languages of the study's text and exports the
    /// text into an XLIFF file the user names. OK only after the file was written.
    /// </summary>
    public class LanguagesForm : Form
    {
        private readonly ComboBox cboSource;
        private readonly ComboBox cboTarget;

        public LanguagesForm()
        {
            Text = "Export for Translation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 130);

            // Names are sorted ordinally by OrderBy's default string comparer and blank names are
            // dropped. The boxes stay editable, so a name outside this list can also be typed.
            string[] astrLanguages = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Select(c => c.Name).Where(s => s != "").OrderBy(s => s).ToArray();

            Controls.Add(new Label { Text = "Source language:", Location = new Point(12, 15), AutoSize = true });
            cboSource = new ComboBox { Location = new Point(130, 12), Width = 218 };
            cboSource.Items.AddRange(astrLanguages);
            Controls.Add(cboSource);
            Controls.Add(new Label { Text = "Target language:", Location = new Point(12, 50), AutoSize = true });
            cboTarget = new ComboBox { Location = new Point(130, 47), Width = 218 };
            cboTarget.Items.AddRange(astrLanguages);
            Controls.Add(cboTarget);

            // The OK button has no DialogResult of its own, so clicking it does not close the
            // form; only cmdOK_Click does, at its end.
            var cmdOK = new Button { Text = "Export...", Location = new Point(192, 92) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 92) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        public string SourceLanguage
        {
            // Trimmed, so a box holding only spaces counts as empty in cmdOK_Click.
            get { return cboSource.Text.Trim(); }
            set { cboSource.Text = value; }
        }

        public string TargetLanguage
        {
            get { return cboTarget.Text.Trim(); }
            set { cboTarget.Text = value; }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (SourceLanguage == "" || TargetLanguage == "")
            {
                MessageBox.Show("Please choose the source and the target language.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            CStudy oStudy = CGlobalVariables.Singleton.Study;
            using (var dlgSave = new SaveFileDialog())
            {
                dlgSave.Title = "Export language file";
                dlgSave.Filter = FileFilters.BuildFilter(FileFilters.STR_FILE_FILTER_XLF);
                dlgSave.InitialDirectory = oStudy.Path;
                // Suggests a name built from the study and target language. For example, study
                // "Cars" with target "de" gives "Cars_de.xlf".
                dlgSave.FileName = oStudy.Name + "_" + TargetLanguage + ".xlf";
                if (dlgSave.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                Cursor = Cursors.WaitCursor;
                try
                {
                    var oXliff = new CXliff { SourceLanguage = SourceLanguage, TargetLanguage = TargetLanguage, StudyName = oStudy.Name };
                    // The study writes its text into oXliff in memory; nothing reaches disk until
                    // oXliff.Save.
                    oStudy.SaveToLangFile(oXliff, new CoReportProgress(), "");
                    oXliff.Save(dlgSave.FileName);
                }
                finally
                {
                    // The cursor is restored even if exporting or saving throws. In that case
                    // DialogResult is never set, so the dialog stays open.
                    Cursor = Cursors.Default;
                }
            }
            DialogResult = DialogResult.OK;
        }
    }
}
