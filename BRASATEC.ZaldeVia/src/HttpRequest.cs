/*
 * Parses one HTTP/1.x request from a raw stream into a HttpRequestHead plus convenience
 * properties. The constructor drives a fixed order: the request line, then header lines up to the
 * blank line, then values derived from the Host header and URI, and finally, for POST only, the
 * body sized by Content-Length. Each step reads further into the same stream, so the order cannot
 * change, and any malformed line throws out of the constructor. HttpRequestHead is a plain holder
 * whose ToString renders the method, URI and headers as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Read http request from stream
    /// </summary>
    class HttpRequest
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public HttpRequest(Stream inputStream, int localPort)
        {
            Cookies = new CookieCollection();
            // Header names are looked up without regard to case, so Host, host and HOST all hit
            // the same entry in SetProperties and HandlePostRequest.
            Head = new HttpRequestHead { Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };

            ParseRequest(inputStream);
            ReadHeaders(inputStream);

            SetProperties(localPort);

            // Method was upper-cased in ParseRequest, so post or Post also take the body path;
            // every other method takes the GET path, which reads nothing more from the stream.
            if (Head.Method == "POST")
                HandlePostRequest(inputStream);
            else
                HandleGetRequest();

        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Parse request.
        /// </summary>
        /// <param name="inputStream"></param>
        private void ParseRequest(Stream inputStream)
        {
            // The request line must split on single spaces into exactly three tokens, e.g. GET
            // /p/a?x=1 HTTP/1.1; a URI containing a space, or a double space anywhere, gives more
            // tokens and is rejected.
            string[] tokens = StreamReadLine(inputStream).Split(' ');

            if (tokens.Length != 3)
                throw new Exception("Invalid http request line");

            Head.Method = tokens[0].ToUpper();
            Head.Uri = tokens[1];
            // Remove(0, 5) drops the five characters of HTTP/, so HTTP/1.1 becomes Version 1.1; a
            // token shorter than five characters throws.
            Head.Version = new Version(tokens[2].Remove(0, 5));
        }

        /// <summary>
        /// Read header from stream.
        /// </summary>
        /// <param name="inputStream"></param>
        private void ReadHeaders(Stream inputStream)
        {
            String line;
            // StreamReadLine returns an empty string at end of stream rather than null, so the
            // loop always ends on an empty line: either the blank line that closes the header
            // block or a stream that ran out.
            while ((line = StreamReadLine(inputStream)) != null)
            {
                if (line.Equals(""))
                {
                    return;
                }

                int separator = line.IndexOf(':');
                if (separator == -1)
                {
                    throw new Exception("Invalid http header line: " + line);
                }
                String name = line.Substring(0, separator);
                int pos = separator + 1;
                // Only spaces right after the colon are stripped, e.g. Host:   a:80 gives name
                // Host and value a:80; tabs and trailing spaces stay in the value, and the name is
                // not trimmed.
                while ((pos < line.Length) && (line[pos] == ' '))
                {
                    pos++; // strip any spaces
                }
                String value = line.Substring(pos, line.Length - pos);
                // Dictionary.Add throws ArgumentException when a header name repeats, with names
                // compared without regard to case.
                Head.Headers.Add(name, value);
            }
        }

        /// <summary>
        /// Set properties
        /// </summary>
        /// <param name="localPort"></param>
        private void SetProperties(int localPort)
        {
            string userAgent;
            // User-Agent is optional and becomes null when absent, but Host is read with the
            // indexer below, so a request without it throws KeyNotFoundException.
            UserAgent = Head.Headers.TryGetValue("User-Agent", out userAgent) ? userAgent : null;

            IsLocal = Head.Headers["Host"].Contains(IPAddress.Loopback.ToString()) || Head.Headers["Host"].Contains("localhost");

            // The last colon separates the port: for localhost:8080 hostId is localhost and port
            // is 8080; with no colon the port falls back to localPort.
            var colon = Head.Headers["Host"].LastIndexOf(":", StringComparison.InvariantCultureIgnoreCase);
            var hostId = colon < 0 ? Head.Headers["Host"] : Head.Headers["Host"].Substring(0, colon);
            var port = colon < 0 ? localPort.ToString() : Head.Headers["Host"].Substring(colon + 1);

            IPAddress address;
            // RemoteEndPoint is built from the Host header, not the socket; it stays null when the
            // host is neither an IP literal nor local, and int.Parse throws if the port text is
            // not a number.
            if (IPAddress.TryParse(hostId, out address))
                RemoteEndPoint = new IPEndPoint(address, int.Parse(port));
            else if (IsLocal)
                RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, int.Parse(port));

            // Apache rewrites the url to be relative to the project so that the resources respond properly in a browser.
            // Note that this Uri is only used for parsing the variables.
            var uri = new Uri("http://127.0.0.1:" + localPort + Head.Uri);

            // Get the query string and drop the leading question mark
            Head.QueryString = uri.Query.Length > 0 ? uri.Query.Substring(1) : "";
            // For /proj/page.htm?a=b the query string becomes a=b, Segments are /, proj/ and
            // page.htm, and Path is /proj/page.htm; Head.Uri must start with a slash for the
            // concatenation above to form a valid URI.
            Segments = uri.Segments;
            Head.Path = uri.AbsolutePath;
        }

        /// <summary>
        /// Handle Get request.
        /// </summary>
        private void HandleGetRequest()
        {
        }

        /// <summary>
        /// Handle Post request.
        /// </summary>
        /// <param name="inputStream"></param>
        private void HandlePostRequest(Stream inputStream)
        {
            // Without Content-Length the body is not read at all and PostData stays null.
            HasEntityBody = Head.Headers.ContainsKey("Content-Length");
            if (HasEntityBody)
            {
                ContentLength64 = long.Parse(Head.Headers["Content-Length"]);
                if (ContentLength64 < 0)
                    throw new Exception("Invalid http Content-Length: " + ContentLength64);
                // Content-Type is required whenever Content-Length is present; a missing one
                // throws KeyNotFoundException.
                ContentType = Head.Headers["Content-Type"];
                // see HttpListenerRequest.ProcessEntityBody()
                using (var body = new MemoryStream())
                {
                    // The buffer is capped at 8192 bytes, so a 10000-byte body is read as up to
                    // 8192 bytes and then up to the remaining 1808. A length of 0 gives an empty
                    // buffer, no reads and an empty PostData.
                    var buffer = new byte[(int)Math.Min(ContentLength64, 8192)];
                    long total = 0;
                    while (total < ContentLength64)
                    {
                        int read = inputStream.Read(buffer, 0, (int)Math.Min(buffer.Length, ContentLength64 - total));
                        // A closed stream ends the loop early, so PostData can hold fewer bytes
                        // than Content-Length promised, without any error.
                        if (read <= 0)
                            break;
                        body.Write(buffer, 0, read);
                        total += read;
                    }
                    // GetBuffer can be larger than the data written, so only body.Length bytes are
                    // decoded, as UTF-8.
                    PostData = Encoding.UTF8.GetString(body.GetBuffer(), 0, (int)body.Length);
                }
            }

        }

        /// <summary>
        /// Read a line from stream.
        /// </summary>
        /// <param name="inputStream"></param>
        /// <returns></returns>
        private String StreamReadLine(Stream inputStream)
        {
            var data = "";
            while (true)
            {
                // Reads one byte at a time so nothing past the line is consumed, which leaves the
                // stream positioned at the body for HandlePostRequest; each byte becomes one char
                // of the same code, so a multibyte UTF-8 sequence appears as several chars.
                int next_char = inputStream.ReadByte();
                if (next_char == '\n') { break; }
                // Carriage returns are dropped wherever they appear, so both CRLF and a bare LF
                // end a line.
                if (next_char == '\r') { continue; }
                if (next_char == -1) { break; }
                data += Convert.ToChar(next_char);
            }
            return data;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read only HTTP request head attribute.
        /// </summary>
        public HttpRequestHead Head
        {
            get;
            private set;
        }

        public String ContentType
        {
            get;
            private set;
        }

        public long ContentLength64
        {
            get;
            private set;
        }

        public CookieCollection Cookies
        {
            get;
            private set;
        }

        public Boolean HasEntityBody
        {
            get;
            private set;
        }

        public Boolean IsLocal
        {
            get;
            private set;
        }
        
        public String PostData
        {
            get;
            private set;
        }


        public IPEndPoint RemoteEndPoint
        {
            get;
            private set;
        }

        public String[] Segments
        {
            get;
            private set;
        }

        public String UserAgent
        {
            get;
            private set;
        }
        #endregion
    }

    /// <summary>
    /// Request Head
    /// </summary>
    class HttpRequestHead
    {
        /// <summary>
        /// GET, HEAD, etc for simple
        /// </summary>
        public string Method
        {
            get;
            set;
        }

        /// <summary>
        /// e.g. http://notadomain.com/something
        /// </summary>
        public string Uri
        {
            get;
            set;
        }

        /// <summary>
        /// e.g. /something
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// e.g. ?a=b&c=d
        /// </summary>
        public string QueryString
        {
            get;
            set;
        }

        /// <summary>
        /// The fragment part of the URI - used less often in web requests
        /// </summary>
        public string Fragment
        {
            get;
            set;
        }

        public Version Version
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the headers from an HTTP request lead.
        /// </summary>
        public IDictionary<string, string> Headers
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Gives the method, a space, the URI, a CRLF, one Name: value line per header and a
            // final CRLF; the HTTP version is left out.
            return string.Format("{0} {1}\r\n{2}\r\n", Method, Uri, Headers != null ? Headers.Aggregate("", (acc, kvp) => acc + string.Format("{0}: {1}\r\n", kvp.Key, kvp.Value)) : "");
        }
    }
}
