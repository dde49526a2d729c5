namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One accumulation run: the data files to read and the progress display it reports to.
    /// The IAccumulate readers (CSV, SQLite, dat files) get it as their Parent; a reader that
    /// downloads or converts the files replaces FileNames with the files it made, and polls
    /// Callback to stop when the user cancels.
    /// </summary>
    public class CAccumulate
    {
        /// <summary>
        /// The files to accumulate, in order.
        /// </summary>
        public string[] FileNames { get; set; }

        /// <summary>
        /// The progress window of the run. Readers also send it IReportProgress messages and use
        /// it as the owner of their message boxes.
        /// </summary>
        public BRASATEC.Application.IProgressMeter Callback { get; set; }
    }
}
