/*
 * Writes one text questionnaire for each version of the exercise's design. The dialog shows the
 * exercise and its seed, clamps NumberOfVersions to 1 to 9999, and lets the user change the count
 * and the folder. Create writes each version's file: a heading, the version's tasks from the
 * design file, then the printed study. If the design holds fewer versions, the count is lowered
 * during the loop. Any exception stops the run, shows its message and keeps the dialog open.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Creates the paper-and-pencil interviews of one exercise: one questionnaire file a design version, printed
    /// from the caller's subset study (the exercise and its questions), into OutputFolder as
    /// STUDY_EXERCISE_VersionN.txt, each with its version's tasks from the exercise's design file. Created_Renamed tells the caller whether the interviews were written.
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
                // NumericUpDown rejects values outside its range, so the caller's count is clamped
                // first. For example, 0 becomes 1 and 20000 becomes 9999.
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
                // CreateDirectory succeeds when the folder already exists. An empty or invalid
                // path throws and ends up in the catch below.
                Directory.CreateDirectory(strFolder);
                var colNodes = new ArrayList();
                Study.GetTreeViewNodes(colNodes, EPrintMethod.Enum.TEXT);
                // The loop condition reads numVersions.Value again on each pass, so lowering it
                // inside the loop ends the run early.
                for (int lVersion = 1; lVersion <= numVersions.Value; lVersion++)
                {
                    var oFile = new CPrintToText();
                    // A study "S", exercise "E" and version 2 give "S_E_Version2.txt" in the
                    // chosen folder. An existing file of that name is printed to again.
                    oFile.StartPrint(Path.Combine(strFolder, StudyName + "_" + ExerciseName + "_Version" + lVersion + ".txt"), StudyName);
                    oFile.Header1("Exercise " + ExerciseName + ", version " + lVersion + " (design seed " + DesignSeed + ")");
                    // No more versions than the design file holds (a demo design holds one).
                    numVersions.Value = Math.Min(numVersions.Value, PrintVersionTasks(oFile, lVersion - 1));
                    Study.PrintToFile(oFile, new Hashtable(), false);
                    oFile.EndPrint();
                }
                // This is set only after every version was written. An exception leaves it false,
                // although files written before the failure remain.
                Created_Renamed = true;
            }
            catch (Exception ex)
            {
                // The cursor is reset before the message box appears. The finally block resets it
                // again on every path.
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The paper-and-pencil interviews could not be created.\n\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // This reports the count after any lowering, for example 1 when a single-version
            // design ended the loop.
            MessageBox.Show(this, numVersions.Value + " interview version(s) written to\n\n" + strFolder, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Prints the tasks of one version (from 0) as the exercise's design file sets them: the items of each
        /// MaxDiff set, or the attribute levels of each concept of the CBC and CVA tasks. An exercise without
        /// a design file (a CBC exercise of fixed tasks only) prints none. Returns the number of versions of the design.
        /// </summary>
        private int PrintVersionTasks(CPrintToText oFile, int lVersion)
        {
            // The design file path is the current global study's folder plus StudyName, followed
            // by the exercise's DesignFileNameSuffix.
            string strDesignPath = CGlobalVariables.Singleton.Study.Path + "\\" + StudyName;
            // Only exercise 0 of one manager is printed. MaxDiff is tried first, then CBC, and CVA
            // only when there is no CBC exercise.
            if (Study.MaxDiffManager.Count > 0)
            {
                CMaxDiffExercise oExercise = Study.MaxDiffManager.GetExercise(0);
                if (!File.Exists(strDesignPath + oExercise.DesignFileNameSuffix))
                {
                    // When the design file is missing, int.MaxValue is returned so that the caller
                    // keeps its version count.
                    return int.MaxValue;
                }
                var oDesign = new CMaxDiffDesignFile();
                oDesign.ReadDesignFile(strDesignPath + oExercise.DesignFileNameSuffix);
                int[,] alSets = oDesign.GetVersion(lVersion);
                CPredefinedList oList = CGlobalVariables.Singleton.Study.ListManager.GetParentListByName(oExercise.ListName);
                for (int lSet = 0; lSet < oDesign.NumSets; lSet++)
                {
                    oFile.Header2(oExercise.Name + "_" + (lSet + 1));
                    // For each item number of the set, this prints its list text followed by
                    // "(item n)", with n counted from 1. The text is empty when the list is not
                    // found or the number is beyond its end.
                    oFile.NumberedList(Enumerable.Range(0, oDesign.NumItemsPerSet).Select(p => alSets[lSet, p]).Select(i => (oList != null && i < oList.Count ? oList[i].Text : "") + " (item " + (i + 1) + ")").ToList());
                }
                return oDesign.NumVersions;
            }
            CAttributeManager oAttributes;
            int lNumTasks, lNumVersions;
            int[] alVersion = null;
            if (Study.CBCManager.Count > 0)
            {
                CCbcExercise oExercise = Study.CBCManager.GetExercise(0);
                if (!File.Exists(strDesignPath + oExercise.DesignFileNameSuffix))
                {
                    return int.MaxValue;
                }
                var oDesign = new CCBCDesignFile();
                oDesign.ReadDesignFile(strDesignPath + oExercise.DesignFileNameSuffix);
                // The CBC and CVA design readers fill alVersion through out and ref parameters
                // respectively. Both give the same task, concept, attribute layout.
                oDesign.GetVersion(lVersion, out alVersion);
                oAttributes = oExercise.AttManager;
                lNumTasks = oDesign.NumTasks;
                lNumVersions = oDesign.NumVersions;
            }
            else
            {
                CCvaExercise oExercise = Study.CVAManager.GetExercise(0);
                if (!File.Exists(strDesignPath + oExercise.DesignFileNameSuffix))
                {
                    return int.MaxValue;
                }
                var oDesign = new CCVADesignFile();
                oDesign.ReadDesignFile(strDesignPath + oExercise.DesignFileNameSuffix);
                oDesign.GetVersion(lVersion, ref alVersion);
                oAttributes = oExercise.AttManager;
                lNumTasks = oDesign.NumTasks;
                lNumVersions = oDesign.NumVersions;
            }
            // The design holds task by task, concept by concept, one zero-based level a attribute (-1: not shown).
            int lNumConcepts = alVersion.Length / Math.Max(1, lNumTasks * oAttributes.Count);
            for (int lTask = 0; lTask < lNumTasks; lTask++)
            {
                oFile.Header2("Task " + (lTask + 1));
                for (int lConcept = 0; lConcept < lNumConcepts; lConcept++)
                {
                    oFile.Label1("Concept " + (lConcept + 1));
                    for (int lAtt = 0; lAtt < oAttributes.Count; lAtt++)
                    {
                        // For example, task 2, concept 1 and attribute 3 with 3 concepts and 4
                        // attributes read index (2*3+1)*4+3 = 31.
                        int lLevel = alVersion[(lTask * lNumConcepts + lConcept) * oAttributes.Count + lAtt];
                        // Negative or out-of-range levels print nothing, so a concept may show
                        // fewer lines than there are attributes.
                        if (lLevel >= 0 && lLevel < oAttributes[lAtt].LevelCount)
                        {
                            oFile.TabbedText(oAttributes[lAtt].Label + ": " + oAttributes[lAtt].GetLevel(lLevel).Text);
                        }
                    }
                }
            }
            return lNumVersions;
        }
    }
}
