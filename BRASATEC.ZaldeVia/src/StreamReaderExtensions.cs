using System;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    //The Stream Reader readline function does not have a timeout built in method
    //as a work around making an async delegate that may or may not finish so it can be checked later for results
    public static class StreamReaderExtensions
    {
        /// <summary>
        /// Returns false with a null result when no line arrives within the timeout. The read is
        /// not cancelled and keeps running on the reader in the background.
        /// </summary>
        public static bool ReadLine(this StreamReader reader, int millisecondsTimeout, out string strResult)
        {
            return ReadString(reader.ReadLine, millisecondsTimeout, out strResult);
        }

        public static bool ReadToEnd(this StreamReader reader, int millisecondsTimeout, out string strResult)
        {
            return ReadString(reader.ReadToEnd, millisecondsTimeout, out strResult);
        }

        /// <summary>
        /// On timeout iResult is null. The background read may still write into buffer later.
        /// </summary>
        public static bool Read(this StreamReader reader, int millisecondsTimeout, char[] buffer, int index, int count, out int? iResult)
        {
            Func<char[], int, int, int> d = reader.Read;

            // Call an async method  
            IAsyncResult arIOp;
            // The delegate runs the read on a thread-pool thread, so the caller is only blocked
            // for the timeout.
            arIOp = d.BeginInvoke(buffer, index, count, null, null);

            // Dont wait forever for the fn to complete  
            arIOp.AsyncWaitHandle.WaitOne(millisecondsTimeout);

            // if the wait resulted in a timeout, the fn may not have completed,  
            // so check for that in the if/else condition  
           if (arIOp.IsCompleted)
            {
                iResult = (int?)d.EndInvoke(arIOp);
            }
            else // wait failed, timeout occurred                
            {
                // end the wait handle explicitly, before returning  
                arIOp.AsyncWaitHandle.Dispose();
                iResult = null;
            }

           // return whether or not the wait for the function succeeded before getting result  
           return arIOp.IsCompleted;
        }

        /// <summary>
        /// A true result means the delegate finished, and only then is EndInvoke called. EndInvoke
        /// passes on any exception the read threw.
        /// </summary>
        private static bool ReadString(Func<string> d, int millisecondsTimeout, out string strResult)
        {
            // Call an async method  
            IAsyncResult arIOp;
            arIOp = d.BeginInvoke(null, null);

            // Dont wait forever for the fn to complete  
            arIOp.AsyncWaitHandle.WaitOne(millisecondsTimeout);

            // if the wait resulted in a timeout, the fn may not have completed,  
            // so check for that in the if/else condition  
            if (arIOp.IsCompleted)
                strResult = d.EndInvoke(arIOp);
            else // wait failed, timeout occurred                
                strResult = null;  

            // return whether or not the wait for the function succeeded before getting result  
            return arIOp.IsCompleted;
        }
    }
}
