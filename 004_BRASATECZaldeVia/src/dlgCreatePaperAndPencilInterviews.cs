using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Creates the paper-and-pencil interviews of one exercise: one questionnaire file a design version, printed
    /// from the caller's subset study (the exercise and its questions), into OutputFolder as
    /// STUDY_EXERCISE_VersionN.txt. Created_Renamed tells the caller whether the interviews were written.
    /// </summary>
    public class dlgCreatePaperAndPencilInterviews : Form
    {
        private readonly Label lblExercise;
        private readonly NumericUpDown numVersions;
        private readonly TextBox txtFolder;

        public dlgCreatePaperAndPencilInterviews()
        {
            Text = "Create Paper-and-Pencil Interviews";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(500, 150);
            HelpContextId = "";

            lblExercise = new Label { Location = new Point(12, 12), AutoSize = true };
            Controls.Add(lblExercise);
            Controls.Add(new Label { Text = "Number of versions:", Location = new Point(12, 45), AutoSize = true });
            numVersions = new NumericUpDown { Location = new Point(140, 42), Width = 70, Minimum = 1, Maximum = 9999 };
            Controls.Add(numVersions);
            Controls.Add(new Label { Text = "Output folder:", Location = new Point(12, 77), AutoSize = true });
            txtFolder = new TextBox { Location = new Point(140, 74), Width = 348 };
            Controls.Add(txtFolder);

            var cmdHelp = new Button { Text = "Help", Location = new Point(12, 112) };
            cmdHelp.Click += (s, e) => Program.ShowHelpTopic(this, HelpContextId);
            var cmdCreate = new Button { Text = "Create", Location = new Point(332, 112) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(413, 112) };
            cmdCreate.Click += cmdCreate_Click;
            Controls.Add(cmdHelp);
            Controls.Add(cmdCreate);
            Controls.Add(cmdCancel);
            AcceptButton = cmdCreate;
            CancelButton = cmdCancel;

            Load += (s, e) =>
            {
                lblExercise.Text = String.Format("Exercise '{0}' ({1} of {2}), design seed {3}", ExerciseName, CurExercise, MaxExercise, DesignSeed);
                numVersions.Value = Math.Max(numVersions.Minimum, Math.Min(numVersions.Maximum, NumberOfVersions));
                txtFolder.Text = OutputFolder;
            };
        }

        public string HelpContextId { get; set; }
        public int DesignSeed { get; set; }
        public int NumberOfVersions { get; set; }
        public string OutputFolder { get; set; }
        public string ExerciseName { get; set; }
        public int CurExercise { get; set; }
        public int MaxExercise { get; set; }
        public string StudyName { get; set; }

        /// <summary>
        /// The study to print: the exercise and its questions.
        /// </summary>
        public CStudy Study { get; set; }

        /// <summary>
        /// True once the interviews were written.
        /// </summary>
        public bool Created_Renamed { get; private set; }

        private void cmdCreate_Click(object sender, EventArgs e)
        {
            string strFolder = txtFolder.Text.Trim();
            Cursor = Cursors.WaitCursor;
            try
            {
                Directory.CreateDirectory(strFolder);
                var colNodes = new ArrayList();
                Study.GetTreeViewNodes(colNodes, EPrintMethod.Enum.TEXT);
                for (int lVersion = 1; lVersion <= numVersions.Value; lVersion++)
                {
                    var oFile = new CPrintToText();
                    oFile.StartPrint(Path.Combine(strFolder, StudyName + "_" + ExerciseName + "_Version" + lVersion + ".txt"), StudyName);
                    oFile.Header1("Exercise " + ExerciseName + ", version " + lVersion + " (design seed " + DesignSeed + ")");
                    Study.PrintToFile(oFile, new Hashtable(), false);
                    oFile.EndPrint();
                }
                Created_Renamed = true;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The paper-and-pencil interviews could not be created.\n\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            MessageBox.Show(this, numVersions.Value + " interview version(s) written to\n\n" + strFolder, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }
    }
}
