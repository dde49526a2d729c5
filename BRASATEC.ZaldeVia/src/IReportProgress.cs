namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Used for a callback from processing functions.
    /// </summary>
    public interface IReportProgress
    {
        /// <summary>Gets or sets whether the operation failed.</summary>
        bool Failed { get; set; }

        /// <summary>Sends a title message.</summary>
        /// <remarks>This title is used for the detailed progress dialog. The
        /// title should indicate a task that is to be performed. SendMessage
        /// calls can then indicate steps in the task if desired.</remarks>
        void SendTitleMessage(string strTitle);

        /// <summary>Sends a progress message.</summary>
        void SendMessage(string strMsg);

        /// <summary>Sends a progress value ranging from 0 to 100.</summary>
        void SendProgress(int iProgress);
    }
}
