using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using HtmlAgilityPack;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Fetches and posts the pages of a survey on a web server over HTTP; Destination is the survey
    /// script's URL. The server's cookies are kept for the respondent's later pages.
    /// </summary>
    internal class CHttpWebDriver : CDataGeneratorWebDriver
    {
        private readonly CookieContainer m_oCookies = new CookieContainer();

        public CHttpWebDriver()
        {
            WebPage = new HtmlDocument { OptionOutputAsXml = true };
            UrlArguments = new ConcurrentDictionary<string, string>();

            Destination = "";
            StatusDescription = "";
        }

        /// <summary>
        /// Executes a GET request, the arguments in the URL's query.
        /// </summary>
        public override void Get()
        {
            Send(MakeGetUrl(), "GET", null);
        }

        /// <summary>
        /// Executes a POST request, the arguments as a form's body.
        /// </summary>
        public override void Post()
        {
            Send(new Uri(Destination), "POST", MakeUrlAsBytesFromArguments());
        }

        /// <summary>
        /// An error status of the server is kept like a page, for the caller to report.
        /// </summary>
        private void Send(Uri oUrl, string strMethod, byte[] abytBody)
        {
            var oRequest = (HttpWebRequest)WebRequest.Create(oUrl);
            oRequest.Method = strMethod;
            oRequest.UserAgent = UserAgent;
            oRequest.CookieContainer = m_oCookies;
            if (abytBody != null)
            {
                oRequest.ContentType = "application/x-www-form-urlencoded";
                using (Stream oBody = oRequest.GetRequestStream())
                {
                    oBody.Write(abytBody, 0, abytBody.Length);
                }
            }

            HttpWebResponse oResponse;
            try
            {
                oResponse = (HttpWebResponse)oRequest.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                oResponse = (HttpWebResponse)ex.Response;
            }
            using (oResponse)
            using (var oReader = new StreamReader(oResponse.GetResponseStream(), Encoding.UTF8))
            {
                StatusCode = oResponse.StatusCode;
                StatusDescription = Destination + ": " + oResponse.StatusDescription;
                RawWebPage = oReader.ReadToEnd();
            }
            WebPage = new HtmlDocument { OptionOutputAsXml = true };
            WebPage.LoadHtml(RawWebPage);
        }
    }
}
