using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Prints the study to a text file: the user checks the parts of the study to print (the
    /// study's print tree), chooses the file, and the file is written and opened. QuickPrint prints
    /// one screen's contents the same way, to a temporary file.
    /// </summary>
    public class dlgPrintStudy : Form
    {
        private readonly Label lblInstructions;
        private readonly brasatecCheckTreeView tvPrint;
        private readonly CheckBox chkShowIndex;
        private readonly Button cmdPrint;
        private readonly Button cmdCancel;
        private ArrayList m_colNodes;

        public dlgPrintStudy()
        {
            lblInstructions = new Label { Text = "Check the parts of the study to print:", AutoSize = true, Location = new Point(8, 8) };
            tvPrint = new brasatecCheckTreeView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 28),
                Size = new Size(404, 320)
            };
            chkShowIndex = new CheckBox { Text = "Include a table of contents", AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 356), Checked = true };
            cmdPrint = new Button { Text = "Print...", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(246, 380), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(332, 380), Size = new Size(80, 25) };

            Text = "Print Study";
            ClientSize = new Size(420, 413);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdPrint;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, tvPrint, chkShowIndex, cmdPrint, cmdCancel });

            Load += dlgPrintStudy_Load;
            cmdPrint.Click += cmdPrint_Click;
        }

        public CStudy Study { get; set; }

        /// <summary>
        /// Prints a screen's contents under a title and opens the file.
        /// </summary>
        public void QuickPrint(string strTitle, CStudy oStudy, IQuickPrint oQuickPrint, int hWnd)
        {
            string strFile = Path.Combine(Path.GetTempPath(), MakeFileName(oStudy.Name + " - " + strTitle) + ".txt");
            var oFile = new CPrintToText { ShowIndex = false };
            oFile.StartPrint(strFile, oStudy.Name);
            oFile.Header1(strTitle);
            oQuickPrint.QuickPrint(oFile, new Hashtable());
            oFile.EndPrint();
            OpenFile(strFile, oFile.ShellOperation);
        }

        private void dlgPrintStudy_Load(object sender, EventArgs e)
        {
            m_colNodes = new ArrayList();
            Study.GetTreeViewNodes(m_colNodes, EPrintMethod.Enum.TEXT);
            tvPrint.SetCheckTreeViewNodes(m_colNodes);
        }

        /// <summary>
        /// Keeps the checked parts in the study's print settings, writes the file and opens it.
        /// </summary>
        private void cmdPrint_Click(object sender, EventArgs e)
        {
            var colNodes = new ArrayList();
            tvPrint.GetCheckTreeViewNodes(colNodes);
            Study.SetTreeViewNodes(colNodes, EPrintMethod.Enum.TEXT);

            var oFile = new CPrintToText();
            using (SaveFileDialog dlgSave = new SaveFileDialog())
            {
                dlgSave.Filter = oFile.Filter;
                dlgSave.FileName = Study.Name + ".txt";
                dlgSave.InitialDirectory = Study.Path;
                if (dlgSave.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                Cursor oPreviousCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    oFile.ShowIndex = chkShowIndex.Checked;
                    oFile.StartPrint(dlgSave.FileName, Study.Name);
                    Study.PrintToFile(oFile, new Hashtable(), false);
                    oFile.EndPrint();
                }
                catch (Exception ex)
                {
                    Cursor.Current = oPreviousCursor;
                    MessageBox.Show(this, "The study could not be printed.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                finally
                {
                    Cursor.Current = oPreviousCursor;
                }
                OpenFile(dlgSave.FileName, oFile.ShellOperation);
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens the file with the first of the shell verbs (separated by "|") that works.
        /// </summary>
        private static void OpenFile(string strFile, string strShellOperation)
        {
            foreach (string strVerb in (strShellOperation ?? "Open").Split('|'))
            {
                try
                {
                    Process.Start(new ProcessStartInfo(strFile) { UseShellExecute = true, Verb = strVerb });
                    return;
                }
                catch (Exception)
                {
                    // This verb is not available for the file: the next one is tried.
                    continue;
                }
            }
            MessageBox.Show("The printout was saved to\n\n" + strFile, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private static string MakeFileName(string strName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                strName = strName.Replace(c, '_');
            }
            return strName;
        }
    }
}
