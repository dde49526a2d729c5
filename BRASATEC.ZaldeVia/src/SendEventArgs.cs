using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Class SendEventArgs extends EventArgs, used to send a message.
    /// </summary>
    public class SendEventArgs : EventArgs
    {
        /// <summary>
        /// message
        /// </summary>
        public SendEventArgs(string message, int progress = 0, Boolean isupload = false)
        {
            // Progress defaults to 0 and IsUpload to false when a caller passes only a message.
            Message = message;
            Progress = progress;
            // IsUpload separates upload messages from other send messages; all values are fixed
            // after construction.
            IsUpload = isupload;
        }
        /// <summary>
        /// message
        /// </summary>
        public String Message { get; private set; }
        /// <summary>
        /// progress
        /// </summary>
        public int Progress { get; private set; }
        /// <summary>
        /// IsUpload
        /// </summary>
        public Boolean IsUpload { get; private set; }
    }
    /// <summary>
    /// Class ReceiveEventArgs extends EventArgs, used to receive a message.
    /// </summary>
    public class ReceiveEventArgs : EventArgs
    {
        /// <summary>
        /// Mirrors SendEventArgs for the receive side; IsDownload defaults to false, so a message
        /// alone reports no download progress.
        /// </summary>
        public ReceiveEventArgs(string message, int progress = 0, Boolean isdownload = false)
        {
            Message = message;
            Progress = progress;
            // Properties have private setters, so handlers cannot change the values.
            IsDownload = isdownload;
        }
        /// <summary>
        /// message
        /// </summary>
        public String Message { get; private set; }
        /// <summary>
        /// progress
        /// </summary>
        public int Progress { get; private set; }
        /// <summary>
        /// IsDownload
        /// </summary>
        public Boolean IsDownload { get; private set; }
    }
    /// <summary>
    /// Description of NoRetryException.
    /// </summary>
    public class NoRetryException : Exception
    {
        /// <summary>
        /// Description of NoRetryException's constructor.
        /// </summary>
        public NoRetryException()
        {
        }
    }
}
