/*
 * Shows a read-only report dialog that, once displayed, imports the chosen language file into the
 * open study and writes the outcome into its text box. The caller sets FilterIndex and FullPath
 * before showing it, and the Shown handler runs Import. Import loads the XLIFF file, passes the
 * study a dictionary of the file's unit ids, refreshes the tree view, then lists the progress
 * messages and any ids left over. Any failure becomes one report line instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Imports a translated language file (FullPath; FilterIndex 1 is XLIFF) into the open study when shown,
    /// and lists what was imported, what had no translation and the file's units the study did not use.
    /// </summary>
    public class ImportLanguageReportForm : Form
    {
        private readonly TextBox txtReport;

        public ImportLanguageReportForm()
        {
            Text = "Import Language File";
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            FilterIndex = 1;
            FullPath = "";

            txtReport = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdClose = new Button { Text = "Close", DialogResult = DialogResult.OK };
            oButtons.Controls.Add(cmdClose);
            Controls.Add(txtReport);
            Controls.Add(oButtons);
            AcceptButton = cmdClose;
            CancelButton = cmdClose;

            // Import runs on Shown, not in the constructor, so properties set after construction
            // are read and the window is already visible while it works.
            Shown += (sender, e) => Import();
        }

        /// <summary>
        /// The kind of language file, as the file dialog's filter index: 1 is XLIFF, the only kind.
        /// </summary>
        public int FilterIndex { get; set; }

        /// <summary>
        /// The language file imported.
        /// </summary>
        public string FullPath { get; set; }

        private void Import()
        {
            var oReport = new CoReportProgress();
            var astrLines = new List<string>();
            Cursor = Cursors.WaitCursor;
            try
            {
                // Only index 1 is handled; any other value ends the import with the message below.
                if (FilterIndex != 1)
                {
                    throw new Exception("Unknown language file type.");
                }
                var oXliff = new CXliff();
                if (!oXliff.Load(FullPath))
                {
                    throw new Exception("The file could not be read as an XLIFF file.");
                }
                // Each id maps to itself; whatever is still in the dictionary after
                // LoadFromLangFile is reported as not used.
                Dictionary<string, string> dictUnusedTransIds = oXliff.UIDs.ToDictionary(s => s, s => s);
                CGlobalVariables.Singleton.Study.LoadFromLangFile(oXliff, dictUnusedTransIds, oReport, "", "");
                CGlobalVariables.Singleton.Study.UpdateTreeView();

                astrLines.Add("Imported " + FullPath);
                astrLines.Add("");
                astrLines.AddRange(oReport.Messages);
                if (dictUnusedTransIds.Count > 0)
                {
                    astrLines.Add("");
                    astrLines.Add("Not used (no such text in the study):");
                    astrLines.AddRange(dictUnusedTransIds.Keys);
                }
            }
            catch (Exception ex)
            {
                astrLines.Add("The import failed: " + ex.Message);
            }
            finally
            {
                // The cursor is restored even when loading throws.
                Cursor = Cursors.Default;
            }
            // The lines are assigned after the try, so the report appears after both success and
            // failure.
            txtReport.Lines = astrLines.ToArray();
        }
    }
}
