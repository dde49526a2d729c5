using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The analysis dialog that frmStudy.HandleAnalysisClick opens: the user picks an exercise,
    /// edits its analysis settings, and Compute hands the exercise and its settings to the analyzer,
    /// which runs the analysis and shows its report. While it runs, the analyzer reports through
    /// Status/ShowStatus and through the IReporter members, which may be called from other threads.
    /// </summary>
    public class dlgAnalysis : Form, IReporter
    {
        private readonly Label lblExercise;
        private readonly ComboBox cboExercise;
        private readonly Button cmdSettings;
        private readonly Button cmdCompute;
        private readonly Button cmdClose;
        private readonly Button cmdHelp;
        private readonly Label lblStatus;
        private readonly ProgressBar prgStatus;

        private string m_strComputeCaption = "Compute";
        private bool m_bComputing;
        private bool m_bCancelRequested;
        private BRASATEC.ZaldeVia.Data.RespondentsDataTable m_oOpenedData;

        public dlgAnalysis()
        {
            lblExercise = new Label { Text = "Select Exercise:", AutoSize = true, Location = new Point(12, 15) };
            cboExercise = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 35), Width = 300 };
            cmdSettings = new Button { Text = "Settings...", Location = new Point(320, 34), Size = new Size(90, 23) };
            lblStatus = new Label { AutoSize = false, Location = new Point(12, 70), Size = new Size(398, 18), Visible = false };
            prgStatus = new ProgressBar { Location = new Point(12, 92), Size = new Size(398, 16), Minimum = 0, Maximum = 100, Visible = false };
            cmdHelp = new Button { Text = "Help", Location = new Point(12, 122), Size = new Size(80, 25) };
            cmdCompute = new Button { Text = m_strComputeCaption, Location = new Point(238, 122), Size = new Size(86, 25) };
            cmdClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(330, 122), Size = new Size(80, 25) };

            Text = "Analysis";
            ClientSize = new Size(424, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdCompute;
            CancelButton = cmdClose;
            Controls.AddRange(new Control[] { lblExercise, cboExercise, cmdSettings, lblStatus, prgStatus, cmdHelp, cmdCompute, cmdClose });

            Load += dlgAnalysis_Load;
            FormClosing += dlgAnalysis_FormClosing;
            FormClosed += dlgAnalysis_FormClosed;
            cboExercise.SelectedIndexChanged += (sender, e) => UpdateButtons();
            cmdSettings.Click += cmdSettings_Click;
            cmdCompute.Click += cmdCompute_Click;
            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                e.Handled = true;
            };
        }

        #region Properties

        public string HelpContextId { get; set; }

        /// <summary>
        /// Runs when Compute is pressed.
        /// </summary>
        public IAnalyzer Analyzer { get; set; }

        public string DialogCaption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string ComputeCaption
        {
            get { return m_strComputeCaption; }
            set
            {
                m_strComputeCaption = value;
                cmdCompute.Text = value;
            }
        }

        /// <summary>
        /// The analysis the dialog is for; it chooses the settings screen.
        /// </summary>
        public EAnalysisSettings.Enum SettingsUI { get; set; }

        /// <summary>
        /// The exercises offered in the list.
        /// </summary>
        public IExerciseManager ExerciseMgr { get; set; }

        /// <summary>
        /// Holds each exercise's analysis settings by exercise id.
        /// </summary>
        public IAnaManager ExerciseAnaMgr { get; set; }

        /// <summary>
        /// The status line shown while an analysis runs.
        /// </summary>
        public string Status
        {
            get { return lblStatus.Text; }
            set
            {
                RunOnUiThread(() =>
                {
                    lblStatus.Text = value;
                    lblStatus.Refresh();
                });
            }
        }

        /// <summary>
        /// Shows or hides the status line and the progress bar.
        /// </summary>
        public bool ShowStatus
        {
            get { return lblStatus.Visible; }
            set
            {
                RunOnUiThread(() =>
                {
                    lblStatus.Visible = value;
                    prgStatus.Visible = value;
                    if (!value)
                    {
                        prgStatus.Value = 0;
                    }
                    Refresh();
                });
            }
        }

        private IExercise SelectedExercise
        {
            get { return cboExercise.SelectedIndex < 0 ? null : ExerciseMgr.GetExercise(cboExercise.SelectedIndex); }
        }

        #endregion

        #region IReporter

        public void Begin()
        {
            ShowStatus = true;
            SendProgress(0);
        }

        public void End()
        {
            SendProgress(100);
            ShowStatus = false;
        }

        /// <summary>
        /// Set by the analysis when it fails; Compute clears it before each run.
        /// </summary>
        public bool Failed { get; set; }

        public void SendTitleMessage(string strTitle)
        {
            Status = strTitle;
        }

        public void SendMessage(string strMessage)
        {
            Status = strMessage;
        }

        /// <summary>
        /// True once the user has closed the window while an analysis runs.
        /// </summary>
        public bool CheckForCancel()
        {
            return m_bCancelRequested;
        }

        public void SendProgress(int iPercent)
        {
            RunOnUiThread(() =>
            {
                prgStatus.Value = Math.Max(prgStatus.Minimum, Math.Min(prgStatus.Maximum, iPercent));
                prgStatus.Refresh();
            });
        }

        #endregion

        #region Events

        /// <summary>
        /// The settings screens and the analyzers read the study's data through
        /// RespondentsDataTable.ActiveRespondentsDataTable; while none is open, the dialog opens the
        /// study's data file as the active table and closes it again in FormClosed.
        /// </summary>
        private void dlgAnalysis_Load(object sender, EventArgs e)
        {
            if (BRASATEC.ZaldeVia.Data.RespondentsDataTable.ActiveRespondentsDataTable == null)
            {
                m_oOpenedData = BRASATEC.ZaldeVia.Data.RespondentsDataTable.GetRespondentsDataTable();
                BRASATEC.ZaldeVia.Data.RespondentsDataTable.ActiveRespondentsDataTable = m_oOpenedData;
            }

            cboExercise.Items.Clear();
            for (int i = 0; i < ExerciseMgr.Count; i++)
            {
                cboExercise.Items.Add(ExerciseMgr.GetExercise(i).Name);
            }
            if (cboExercise.Items.Count > 0)
            {
                cboExercise.SelectedIndex = 0;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Opens the settings screen of the chosen analysis on a copy of the exercise's settings;
        /// the copy replaces the stored settings only when the screen is closed with OK.
        /// </summary>
        private void cmdSettings_Click(object sender, EventArgs e)
        {
            IExercise oExercise = SelectedExercise;
            if (oExercise == null)
            {
                return;
            }

            try
            {
                IAnalysisSettingsUI oSettingsUI = CreateSettingsUI();
                if (oSettingsUI == null)
                {
                    return;
                }

                oSettingsUI.Exercise = oExercise;
                oSettingsUI.ExerciseAna = GetExerciseAna(oExercise).Clone();
                oSettingsUI.FilterManager = CGlobalVariables.Singleton.Study.FilterManager;
                try
                {
                    if (oSettingsUI.ShowDialog(this) == DialogResult.OK)
                    {
                        ExerciseAnaMgr.SetExerciseAnaById(oExercise.ExerciseId, oSettingsUI.ExerciseAna);
                    }
                }
                finally
                {
                    (oSettingsUI as IDisposable)?.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Runs the analysis for the chosen exercise. The analyzer shows its own report; a
        /// CIgnoredException means the user stopped it and needs no message.
        /// </summary>
        private void cmdCompute_Click(object sender, EventArgs e)
        {
            IExercise oExercise = SelectedExercise;
            if (oExercise == null || Analyzer == null)
            {
                return;
            }

            Cursor oPreviousCursor = Cursor.Current;
            SetButtonsEnabled(false);
            Failed = false;
            m_bCancelRequested = false;
            m_bComputing = true;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Analyzer.ComputeClicked(oExercise, GetExerciseAna(oExercise), this);
            }
            catch (CIgnoredException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                m_bComputing = false;
                Cursor.Current = oPreviousCursor;
                ShowStatus = false;
                SetButtonsEnabled(true);
                UpdateButtons();
            }
        }

        /// <summary>
        /// Closing the window while an analysis runs asks the analysis to stop instead; the window
        /// stays open until it has.
        /// </summary>
        private void dlgAnalysis_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_bComputing)
            {
                m_bCancelRequested = true;
                e.Cancel = true;
            }
        }

        private void dlgAnalysis_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_oOpenedData != null)
            {
                BRASATEC.ZaldeVia.Data.RespondentsDataTable.ActiveRespondentsDataTable = null;
                m_oOpenedData.Dispose();
                m_oOpenedData = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The stored settings of the exercise; an exercise without any gets new default settings,
        /// which are stored for it.
        /// </summary>
        private IExerciseAna GetExerciseAna(IExercise oExercise)
        {
            IExerciseAna oExerciseAna = ExerciseAnaMgr.ExerciseAnaById(oExercise.ExerciseId);
            if (oExerciseAna == null)
            {
                oExerciseAna = oExercise.CreateExerciseAna();
                ExerciseAnaMgr.SetExerciseAnaById(oExercise.ExerciseId, oExerciseAna);
            }
            return oExerciseAna;
        }

        /// <summary>
        /// The settings screen of each analysis. ACA and CVA analyses have none.
        /// </summary>
        private IAnalysisSettingsUI CreateSettingsUI()
        {
            switch (SettingsUI)
            {
                case EAnalysisSettings.Enum.CBC_COUNTS:
                case EAnalysisSettings.Enum.CBC_LOGIT:
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                case EAnalysisSettings.Enum.CBC_HB:
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    return new AnalysisSettingsForm(new CbcAnaFormMgr(), SettingsUI);
                case EAnalysisSettings.Enum.ACBC_HB:
                case EAnalysisSettings.Enum.ACBC_MONOREG:
                case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
                case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                    return new dlgAcbcAnaSettings { SettingsType = SettingsUI, DialogCaption = DialogCaption + " Settings" };
                case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
                    return new ACBCCountsReportSettingsForm();
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    return new AnalysisSettingsForm(new MaxDiffAnaFormMgr(), SettingsUI);
                default:
                    return null;
            }
        }

        private void UpdateButtons()
        {
            bool bExercise = cboExercise.SelectedIndex >= 0;
            cmdCompute.Enabled = bExercise && Analyzer != null;
            cmdSettings.Enabled = bExercise && HasSettingsUI();
        }

        private bool HasSettingsUI()
        {
            switch (SettingsUI)
            {
                case EAnalysisSettings.Enum.ACA_HB:
                case EAnalysisSettings.Enum.ACA_OLS:
                case EAnalysisSettings.Enum.CVA_HB:
                case EAnalysisSettings.Enum.CVA_OLS:
                case EAnalysisSettings.Enum.CVA_MONOREG:
                    return false;
                default:
                    return true;
            }
        }

        private void SetButtonsEnabled(bool bEnabled)
        {
            cboExercise.Enabled = cmdSettings.Enabled = cmdCompute.Enabled = cmdClose.Enabled = bEnabled;
        }

        private void RunOnUiThread(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        #endregion
    }
}
