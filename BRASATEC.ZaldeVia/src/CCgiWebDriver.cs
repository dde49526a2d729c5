using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using HtmlAgilityPack;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Simulates web requests.
    /// </summary>
    internal class CCgiWebDriver : CDataGeneratorWebDriver
    {
        public string HtDocsFolder { get; set; }
        public string TargetFile { get; set; }

        public CCgiWebDriver() :
            base()
        {
            WebPage = new HtmlDocument{ OptionOutputAsXml = true };
            UrlArguments = new ConcurrentDictionary<string, string>();

            Destination = "";
            StatusDescription = "";
        }

        /// <summary>
        /// Executes a GET request.
        /// Arguments are provided by <see cref="CDataGeneratorWebDriver.UrlArguments"/>.
        /// </summary>
        /// <remarks>
        /// This is really POST because CGI programs are *not* read from the environment block.
        /// </remarks>
        public override void Get()
        {
            Post();
        }

        /// <summary>
        /// Executes a POST request.
        /// Arguments are provided by <see cref="CDataGeneratorWebDriver.UrlArguments"/>.
        /// </summary>
        public override void Post()
        {
            string arguments = MakeUrlFromArguments();

            // The file name, environment and query string are built here; Destination must parse
            // as an absolute URI or the constructor throws before any process starts.
            ProcessStartInfo info = MakeCgiEnvironmentInfo(new Uri(Destination));
            info.RedirectStandardInput = true; // CGI processes are really detached
            info.RedirectStandardError = true; // on receiving HTTP 500, stderr holds the details
            info.EnvironmentVariables["REQUEST_METHOD"] = "POST";
            // CONTENT_LENGTH counts characters, which matches the bytes only while the encoded
            // arguments stay ASCII, as URL encoding keeps them.
            info.EnvironmentVariables["CONTENT_LENGTH"] = arguments.Length.ToString();
            info.EnvironmentVariables["CONTENT_TYPE"] = "application/x-www-form-urlencoded";

            Process p = Process.Start(info);
            // The body is written before any output is read, so a script that fills its stdout
            // pipe before reading stdin can block both sides until the read times out.
            p.StandardInput.Write(arguments);
            p.StandardInput.Flush();

            ParseCgiOutput(p);
        }

        private ProcessStartInfo MakeCgiEnvironmentInfo(Uri url)
        {
            var info = new ProcessStartInfo {
            	CreateNoWindow = true,
                FileName = Path.Combine(HtDocsFolder, TargetFile),
                RedirectStandardOutput = true,
                UseShellExecute = false,                    // needed to redirect streams
                StandardOutputEncoding = Encoding.UTF8      // not UTF-8 w/BOM, since CGI lacks BOM filters
            };

            info.EnvironmentVariables["GATEWAY_INTERFACE"] = "CGI/1.1";
            info.EnvironmentVariables["SERVER_NAME"] = IPAddress.Loopback.ToString();
            info.EnvironmentVariables["SERVER_SOFTWARE"] = "ZALDEVIA8_4_8";
            info.EnvironmentVariables["SERVER_PROTOCOL"] = "HTTP/1.1";
            info.EnvironmentVariables["SERVER_PORT"] = "";
            info.EnvironmentVariables["REQUEST_METHOD"] = "GET";
            string currentPath = Environment.GetEnvironmentVariable("PATH");
            if (null != currentPath)
            {
                 // Cygwin perl.exe expects slshes not backslashes
                info.EnvironmentVariables["PATH"] = currentPath.Replace('\\', '/');
            }
            info.EnvironmentVariables["SCRIPT_NAME"] = TargetFile.Replace('\\', '/');
            info.EnvironmentVariables["SCRIPT_FILENAME"] = info.FileName.Replace('\\', '/');
            info.EnvironmentVariables["DOCUMENT_ROOT"] = HtDocsFolder.Replace('\\', '/');
            info.EnvironmentVariables["QUERY_STRING"] = url.Query;
            info.EnvironmentVariables["REQUEST_URI"] = url.PathAndQuery;
            info.EnvironmentVariables["HTTP_USER_AGENT"] = UserAgent;
            info.EnvironmentVariables["REMOTE_ADDR"] = IPAddress.Loopback.ToString();

            return info;
        }

        private void ParseCgiOutput(Process p)
        {
            string currentLine;
            bool successfulExecution = false;

            // on success, stdout is headers followed by an empty line followed by HTML output, generally containing a CR
            using (StreamReader output = p.StandardOutput)
            {
                // CGI scripts emit HTTP/1.1 headers such as 200. BRASATEC 8.2 ignored these with a check for output starting with
                // "HTTP/1.1" but BRASATEC 8.4+ allows other scripted web drivers which require these headers for network setup.
                StringBuilder responseHeaders = new StringBuilder();
                // Headers end at the first empty line; a null line means stdout closed or the read
                // timed out before the blank separator arrived.
                while (output.ReadLine(60000, out currentLine) && !String.IsNullOrEmpty(currentLine))
                {
                    responseHeaders.AppendLine(currentLine);
                }

                // first line is never a CR and not null if successful
                StringBuilder cgiOutput = new StringBuilder();
                // A null here means no header terminator was seen, so the run counts as a failure
                // and only stderr is reported.
                if (currentLine != null)
                {
                    // the presence of the empty line is jettisoned per CGI/1.1 rules (https://en.wikipedia.org/wiki/Common_Gateway_Interface)
                    while (output.ReadLine(60000, out currentLine) && currentLine != null)
                    {
                        cgiOutput.AppendLine(currentLine);
                    }

                    // Exit code is checked only after output ends; a script still running after 60
                    // seconds falls through to the failure branch and is killed.
                    p.WaitForExit(60000);
                    if (p.HasExited && (0 == p.ExitCode))
                    {
                        RawWebPage = cgiOutput.ToString();
                        WebPage.LoadHtml(cgiOutput.ToString());

                        StatusCode = HttpStatusCode.OK;
                        // currentLine is null at this point, so the description is just the
                        // headers plus a newline.
                        StatusDescription = responseHeaders + Environment.NewLine + currentLine;
                        successfulExecution = true;
                    }
                }
            }

            // it's generally a Perl script and those output to stderr
            if (!successfulExecution)
            {
                // Stderr is read only after stdout is drained, so a script that writes a lot to
                // stderr first can stall until the timeout.
                p.StandardError.ReadToEnd(60000, out currentLine);
                RawWebPage = currentLine ?? "";

                // The previous page is replaced with an empty document so callers never parse
                // stale HTML after a failure.
                WebPage = new HtmlDocument{ OptionOutputAsXml = true };
                StatusCode = HttpStatusCode.InternalServerError;
                StatusDescription =  Destination + " encountered a failure using arguments: " + MakeUrlFromArguments();
                if (p.HasExited == false)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception e)
                    {
                        // A kill can fail if the process exits in between; the message is appended
                        // rather than thrown so the 500 status still stands.
                        StatusDescription += e.Message;
                    }
                }
            }

            // The process is disposed on every path, including after a kill.
            p.Dispose();
        }
    }
}
