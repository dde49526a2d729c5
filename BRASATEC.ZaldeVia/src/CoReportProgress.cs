using System.Collections.Generic;
using System.Diagnostics;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Stands in for the CoReportProgress class of the program's old COM helper library: a progress
    /// callback without a window, for jobs that run where no progress dialog is shown. It keeps the
    /// title, the messages, the last position and the failure flag, and writes each message to the
    /// trace log. It is called from parallel workers, so every member locks. With no window, no
    /// user can ask to cancel.
    /// </summary>
    public class CoReportProgress : IReportProgress, BRASATEC.Application.IProgressMeter
    {
        private readonly object m_oLock = new object();
        private readonly List<string> m_oMessages = new List<string>();
        private bool m_bFailed;
        private string m_strTitle = "";
        private int m_iProgress;

        public bool Failed
        {
            get { lock (m_oLock) { return m_bFailed; } }
            set { lock (m_oLock) { m_bFailed = value; } }
        }

        public string Title
        {
            get { lock (m_oLock) { return m_strTitle; } }
        }

        /// <summary>The messages sent so far, oldest first.</summary>
        public IList<string> Messages
        {
            get { lock (m_oLock) { return m_oMessages.ToArray(); } }
        }

        /// <summary>The last progress value, from 0 to 100.</summary>
        public int Progress
        {
            get { lock (m_oLock) { return m_iProgress; } }
        }

        public void SendTitleMessage(string strTitle)
        {
            lock (m_oLock)
            {
                m_strTitle = strTitle ?? "";
            }
            Trace.WriteLine(strTitle, "Progress");
        }

        public void SendMessage(string strMsg)
        {
            lock (m_oLock)
            {
                m_oMessages.Add(strMsg ?? "");
            }
            Trace.WriteLine(strMsg, "Progress");
        }

        public void SendProgress(int iProgress)
        {
            lock (m_oLock)
            {
                m_iProgress = iProgress;
            }
        }

        public void SetPosition(int iPercent, string strText)
        {
            SendProgress(iPercent);
            if (!string.IsNullOrEmpty(strText))
            {
                SendMessage(strText);
            }
        }

        public bool CheckForCancel()
        {
            return false;
        }
    }
}
