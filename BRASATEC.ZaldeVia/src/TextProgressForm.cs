using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Runs Action on a worker thread while showing its progress: a title, a message and a bar. The
    /// action reports through the IReportProgress/IProgressMeter members and polls CheckForCancel
    /// (or CancelThread), which turn true once the user presses Cancel (allowed with CancelEnable).
    /// ShowDialog returns OK when the action finished, Cancel when it was cancelled, and Abort when
    /// it failed; the failure is shown to the user.
    /// </summary>
    public class TextProgressForm : Form, IReportProgress, BRASATEC.Application.IProgressMeter
    {
        private readonly Label lblTitle;
        private readonly Label lblMessage;
        private readonly ProgressBar prgProgress;
        private readonly Button cmdCancel;
        private readonly CancellationTokenSource m_oCancel = new CancellationTokenSource();
        private Thread m_oWorker;

        public TextProgressForm()
        {
            lblTitle = new Label { AutoSize = false, Location = new Point(12, 12), Size = new Size(376, 18), Font = new Font(Font, FontStyle.Bold) };
            lblMessage = new Label { AutoSize = false, Location = new Point(12, 34), Size = new Size(376, 34) };
            prgProgress = new ProgressBar { Location = new Point(12, 72), Size = new Size(376, 18), Minimum = 0, Maximum = 100, Style = ProgressBarStyle.Marquee };
            cmdCancel = new Button { Text = "Cancel", Location = new Point(308, 100), Size = new Size(80, 25), Enabled = false };

            Text = "Progress";
            ClientSize = new Size(400, 136);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { lblTitle, lblMessage, prgProgress, cmdCancel });

            RunMode = ApartmentState.MTA;
            cmdCancel.Click += (sender, e) =>
            {
                cmdCancel.Enabled = false;
                lblMessage.Text = "Canceling...";
                m_oCancel.Cancel();
            };
        }

        #region Properties

        /// <summary>
        /// The work to run; it runs once, when the form is shown.
        /// </summary>
        public Action Action { get; set; }

        /// <summary>
        /// The apartment of the worker thread (COM engines need STA).
        /// </summary>
        public ApartmentState RunMode { get; set; }

        /// <summary>
        /// Whether the user may cancel.
        /// </summary>
        public bool CancelEnable { get; set; }

        public ProgressBarStyle ProgressBarStyle
        {
            get { return prgProgress.Style; }
            set { prgProgress.Style = value; }
        }

        /// <summary>
        /// Cancelled once the user presses Cancel.
        /// </summary>
        public CancellationToken CancelThread
        {
            get { return m_oCancel.Token; }
        }

        public bool Failed { get; set; }

        #endregion

        #region IReportProgress / IProgressMeter

        public bool CheckForCancel()
        {
            return m_oCancel.IsCancellationRequested;
        }

        public void SendTitleMessage(string strTitle)
        {
            RunOnUiThread(() => lblTitle.Text = strTitle);
        }

        public void SendMessage(string strMsg)
        {
            RunOnUiThread(() => lblMessage.Text = strMsg);
        }

        public void SendProgress(int iProgress)
        {
            RunOnUiThread(() => prgProgress.Value = Math.Max(0, Math.Min(100, iProgress)));
        }

        public void SetPosition(int iPercent, string strText)
        {
            RunOnUiThread(() =>
            {
                prgProgress.Value = Math.Max(0, Math.Min(100, iPercent));
                lblMessage.Text = strText;
            });
        }

        #endregion

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            cmdCancel.Enabled = CancelEnable;
            if (Action == null)
            {
                DialogResult = DialogResult.OK;
                return;
            }

            m_oWorker = new Thread(RunAction) { IsBackground = true, Name = "TextProgressForm" };
            m_oWorker.SetApartmentState(RunMode);
            m_oWorker.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The form closes only when the action is over; the close box is hidden and Cancel
            // only asks the action to stop.
            if (m_oWorker != null && m_oWorker.IsAlive && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_oCancel.Dispose();
            }
            base.Dispose(disposing);
        }

        private void RunAction()
        {
            Exception oError = null;
            try
            {
                Action();
            }
            catch (Exception ex)
            {
                oError = ex;
            }

            RunOnUiThread(() =>
            {
                m_oWorker = null;
                if (oError != null && !(oError is OperationCanceledException))
                {
                    Failed = true;
                    MessageBox.Show(this, oError.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    DialogResult = m_oCancel.IsCancellationRequested || oError != null ? DialogResult.Cancel : DialogResult.OK;
                }
            });
        }

        private void RunOnUiThread(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
