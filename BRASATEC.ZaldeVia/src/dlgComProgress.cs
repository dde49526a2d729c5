using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The progress window handed to a COM engine: when shown it starts its User, which runs the
    /// engine and reports through SetStatus; Cancel makes CheckCancel true. When the run is over
    /// the window closes and tells how it ended: CancelClicked, Error (the run threw; the message
    /// was shown) and FinalReport, the engine's report.
    /// </summary>
    public class dlgComProgress : Form, CoCBCDesign2Lib.IProgressWindow
    {
        private readonly Label lblStatus;
        private readonly ProgressBar prgProgress;
        private readonly Button cmdCancel;
        private bool m_bRunning;

        public dlgComProgress()
        {
            lblStatus = new Label { AutoSize = false, Location = new Point(12, 12), Size = new Size(376, 34) };
            prgProgress = new ProgressBar { Location = new Point(12, 50), Size = new Size(376, 18), Minimum = 0, Maximum = 100 };
            cmdCancel = new Button { Text = "Cancel", Location = new Point(308, 78), Size = new Size(80, 25) };

            Text = "Progress";
            ClientSize = new Size(400, 114);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { lblStatus, prgProgress, cmdCancel });

            FinalReport = "";
            cmdCancel.Click += (sender, e) =>
            {
                CancelClicked = true;
                cmdCancel.Enabled = false;
                lblStatus.Text = "Canceling...";
            };
        }

        /// <summary>
        /// Runs the engine when the window is shown.
        /// </summary>
        public IComProgressUser User { get; set; }

        public bool CancelClicked { get; private set; }

        public bool Error { get; private set; }

        public string FinalReport { get; private set; }

        #region IProgressWindow

        /// <summary>
        /// Shows the status and the progress (a fraction from 0 to 1) and lets the window handle
        /// its messages, so Cancel can be pressed while the engine runs.
        /// </summary>
        public void SetStatus(string bstrText, double dProgress)
        {
            lblStatus.Text = bstrText;
            prgProgress.Value = Math.Max(0, Math.Min(100, (int)(dProgress * 100)));
            System.Windows.Forms.Application.DoEvents();
        }

        public bool CheckCancel()
        {
            System.Windows.Forms.Application.DoEvents();
            return CancelClicked;
        }

        public void SetFinalReport(string bstrReport)
        {
            FinalReport = bstrReport ?? "";
        }

        #endregion

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_bRunning)
            {
                return;
            }

            m_bRunning = true;
            Cursor oPreviousCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                User?.Start(this);
            }
            catch (Exception ex)
            {
                Error = true;
                Cursor.Current = oPreviousCursor;
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = oPreviousCursor;
                m_bRunning = false;
            }
            DialogResult = CancelClicked ? DialogResult.Cancel : Error ? DialogResult.Abort : DialogResult.OK;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_bRunning && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
