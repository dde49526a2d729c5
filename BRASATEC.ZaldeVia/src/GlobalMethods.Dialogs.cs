using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings screens of the exercises, opened from the study tree (frmStudy.tvStudy_DoubleClick).
    /// Each returns OK only when the user accepted the screen and its settings were saved into the
    /// exercise; the caller then saves the study.
    /// </summary>
    public static partial class GlobalMethods
    {
        private const string AcbcSettingsHelpId = "HID_WEB_ACBC_ATTRIBUTES";

        /// <summary>
        /// Hosts AcbcSettings for the exercise in a dialog. OK verifies the screen and saves it into
        /// the exercise before the dialog closes; a failed verification keeps the dialog open.
        /// </summary>
        public static DialogResult ShowAcbcSettingsDlg(int lExerciseId)
        {
            CAcbcExercise oExercise = CGlobalVariables.Singleton.Study.AcbcManager.ExerciseById(lExerciseId);

            using (Form dlg = new Form())
            using (AcbcSettings ctlSettings = new AcbcSettings())
            {
                var cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Size = new Size(80, 25) };
                var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Size = new Size(80, 25) };
                var pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 40 };

                dlg.Text = "ACBC Exercise Settings - " + oExercise.Name;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowInTaskbar = false;
                dlg.MinimizeBox = false;
                dlg.AcceptButton = cmdOK;
                dlg.CancelButton = cmdCancel;
                dlg.ClientSize = new Size(ctlSettings.Width, ctlSettings.Height + pnlButtons.Height);

                cmdCancel.Location = new Point(pnlButtons.Width - cmdCancel.Width - 10, 8);
                cmdOK.Location = new Point(cmdCancel.Left - cmdOK.Width - 8, 8);
                pnlButtons.Controls.Add(cmdOK);
                pnlButtons.Controls.Add(cmdCancel);

                ctlSettings.Dock = DockStyle.Fill;
                ctlSettings.Exercise = oExercise;
                ctlSettings.ListManager = CGlobalVariables.Singleton.Study.ListManager;
                ctlSettings.AcbcManager = CGlobalVariables.Singleton.Study.AcbcManager;
                // Questions the exercise does not have yet go at the end of the questionnaire.
                ctlSettings.PreferredQIdx = CGlobalVariables.Singleton.Study.QuestionManager.Count;
                ctlSettings.HelpContextId = AcbcSettingsHelpId;

                dlg.Controls.Add(ctlSettings);
                dlg.Controls.Add(pnlButtons);

                cmdOK.Click += (sender, e) =>
                {
                    if (ctlSettings.Verify())
                    {
                        ctlSettings.Save();
                        dlg.DialogResult = DialogResult.OK;
                    }
                };
                dlg.HelpRequested += (sender, e) =>
                {
                    Program.ShowHelpTopic(dlg, ctlSettings.HelpContextId);
                    e.Handled = true;
                };

                ctlSettings.Initialize();
                return dlg.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }

        /// <summary>
        /// The CBC exercise screen saves itself when closed with OK.
        /// </summary>
        public static DialogResult ShowCbcSettingsDlg(int lExerciseId)
        {
            using (frmCBC frm = new frmCBC { Exercise = CGlobalVariables.Singleton.Study.CBCManager.ExerciseById(lExerciseId) })
            {
                return frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }

        /// <summary>
        /// The CVA exercise screen keeps its settings in the exercise when closed with OK.
        /// </summary>
        public static DialogResult ShowCvaSettingsDlg(int lExerciseId)
        {
            using (frmCVA frm = new frmCVA { Exercise = CGlobalVariables.Singleton.Study.CVAManager.ExerciseById(lExerciseId) })
            {
                return frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }

        /// <summary>
        /// The MaxDiff exercise screen applies its settings to the exercise before it closes with OK.
        /// </summary>
        public static DialogResult ShowMaxDiffSettingsDlg(int lExerciseId)
        {
            using (frmMaxDiff frm = new frmMaxDiff { Exercise = CGlobalVariables.Singleton.Study.MaxDiffManager.ExerciseById(lExerciseId) })
            {
                return frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }

        /// <summary>
        /// The ACA exercise screen writes its settings into the exercise when closed with OK.
        /// </summary>
        public static DialogResult ShowACASettingsDlg(int lExerciseId)
        {
            using (frmACA frm = new frmACA { Exercise = CGlobalVariables.Singleton.Study.ACAManager.ExerciseById(lExerciseId) })
            {
                return frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }
    }
}
