using System;
using System.Diagnostics;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Times one operation and writes its name and duration to the trace listeners.
    /// </summary>
    public class TraceTimer
    {
        private readonly string strName;
        private readonly Stopwatch watch;

        public TraceTimer(string strName)
        {
            this.strName = strName;
            this.watch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the timer and traces the elapsed time; bShowMessage also writes it to the debug
        /// output.
        /// </summary>
        public TimeSpan Finish(bool bShowMessage)
        {
            watch.Stop();
            string strMessage = String.Format("{0}: {1:F3} seconds", strName, watch.Elapsed.TotalSeconds);
            Trace.WriteLine(strMessage);
            if (bShowMessage)
                Debug.WriteLine(strMessage);
            return watch.Elapsed;
        }
    }
}
