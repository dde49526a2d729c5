/*
 * Holds a status text and header map for an HTTP response and writes them to a network stream as
 * an HTTP/1.1 header block, after which the caller sends any body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Write http response to stream
    /// </summary>
    class HttpResponseHead
    {
        public string Status
        {
            get;
            set;
        }

        public IDictionary<string, string> Headers
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Status appears without the HTTP/1.1 prefix that Render adds, and header values are
            // not split on CRLF here.
            return string.Format("{0}\r\n{1}\r\n", Status, Headers != null ? Headers.Aggregate("", (acc, kvp) => acc + string.Format("{0}: {1}\r\n", kvp.Key, kvp.Value)) : "");
        }

        /// <summary>
        /// Render the headers
        /// </summary>
        /// <param name="stream"></param>
        public void Render(NetworkStream stream)
        {
            var headerBuilder = new StringBuilder();
            headerBuilder.AppendFormat("HTTP/1.1 {0}\r\n", Status);

            if (Headers != null)
            {
                foreach (var kvp in Headers)
                {
                    // A value containing CRLF is written as several lines under the same name,
                    // e.g. two Set-Cookie values joined by CRLF become two Set-Cookie lines; empty
                    // pieces are dropped.
                    foreach (var header in kvp.Value.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        headerBuilder.AppendFormat("{0}: {1}\r\n", kvp.Key, header);
                    }
                }
            }

            // The blank line ends the header block, so the body must be written only after Render
            // returns.
            headerBuilder.Append("\r\n");

            // ASCII encoding turns any non-ASCII character in the status or headers into a
            // question mark.
            var headerBytes = Encoding.ASCII.GetBytes(headerBuilder.ToString());
            stream.Write(headerBytes, 0, headerBytes.Length);
        }
    }
}
