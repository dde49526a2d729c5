/*
 * Makes a new study through the main window and checks the tree in its study window. The root
 * node's four fixed children come first; the Questions label includes the questionnaire's
 * data-field count. A CBC exercise is then added and the tree is rebuilt. The finally block resets
 * the shared singleton and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class StudyWindowTests
    {
        /// <summary>
        /// The study window of a new study shows the study's tree: its fixed nodes with the
        /// questionnaire's data-field count, and an exercise the study gains under Exercises.
        /// </summary>
        [Fact]
        public void NewStudyWindowTreeIsFilledFromTheStudy()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "zvtree" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Path.Combine(strFolder, "tree"));
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            try
            {
                oMain.Show();
                Assert.True(oMain.NewStudy(Path.Combine(strFolder, "tree", "tree.brasatec")));
                CStudy oStudy = CGlobalVariables.Singleton.Study;
                TreeView tvStudy = oStudy.StudyForm.tvStudy;

                // There must be exactly one root node, the study's own.
                TreeNode oStudyNode = Assert.Single(tvStudy.Nodes.Cast<TreeNode>());
                // The count comes from GetCiwSize at the time of the check, so the expected label
                // follows whatever the new study holds.
                Assert.Equal(new[] { "Study Notes", "Questions (" + oStudy.QuestionManager.GetCiwSize() + "/50 Data Fields)", "Lists", "Questionnaire Access and Passwords" },
                    oStudyNode.Nodes.Cast<TreeNode>().Select(n => n.Text));

                // The exercise id comes from the manager, so it does not clash with existing
                // exercises.
                oStudy.CBCManager.Add(new CCbcExercise { Name = "Shoes", ExerciseId = oStudy.CBCManager.GetNextExerciseId() });
                // Adding the exercise does not refresh the tree by itself. After this call the
                // tree has an Exercises node with "Shoes" as its only child.
                oStudy.UpdateTreeView();
                TreeNode oExercises = oStudyNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Exercises");
                Assert.Equal("Shoes", Assert.Single(oExercises.Nodes.Cast<TreeNode>()).Text);
            }
            finally
            {
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
                Directory.Delete(strFolder, true);
            }
        }
    }
}
