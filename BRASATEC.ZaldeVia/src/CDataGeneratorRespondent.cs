using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using HtmlAgilityPack;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One generated respondent walking the survey through a web driver. The survey's page carries
    /// its hidden fields (zv_resp, the respondent number the survey gave; zv_page, the page number)
    /// and the description of its data fields (a &lt;fields&gt; list of &lt;field&gt; elements in
    /// the element with id "zv_fields"). Answers are posted under their variable names with the
    /// page's hidden fields; a page without a form is the survey's last.
    /// </summary>
    public class CDataGeneratorRespondent : IDataGeneratorRespondent
    {
        private readonly CDataGeneratorWebDriver m_oDriver;
        private List<XElement> m_oDataFields;

        internal CDataGeneratorRespondent(CDataGeneratorWebDriver oDriver)
        {
            m_oDriver = oDriver;
            DataAnswers = new Dictionary<string, string>();
            ReportingInfo = new Dictionary<string, string>();
        }

        public int RespondentNumber { get; private set; }

        /// <summary>
        /// The survey's test-mode settings (CRunSurveyOptions.ToPerlTestModeSettings, zv_test), sent
        /// when the survey starts the respondent; null sends none.
        /// </summary>
        public string TestModeSettings { get; set; }

        public int PageNumber { get; private set; }

        /// <summary>
        /// The respondent's current pass of each loop by loop name; null while the survey shows
        /// no loop.
        /// </summary>
        public Dictionary<string, int> Loops { get; private set; }

        public IDictionary<string, string> DataAnswers { get; private set; }

        /// <summary>
        /// Question, field and message of the answer being given, for error reports.
        /// </summary>
        public Dictionary<string, string> ReportingInfo { get; private set; }

        public List<XElement> DataFields
        {
            get
            {
                if (m_oDataFields == null)
                {
                    // Each field is a tree of its own: the responder finds a field's parts by paths from its root ("/levs").
                    HtmlNode oFields = m_oDriver.WebPage.GetElementbyId("zv_fields");
                    m_oDataFields = oFields == null ? new List<XElement>() : XElement.Parse(oFields.InnerText).Elements("field").Select(f => new XElement(f)).ToList();
                }
                return m_oDataFields;
            }
        }

        /// <summary>
        /// Opens the survey: the survey starts a new respondent and shows its first page.
        /// </summary>
        public void GetFirstPage()
        {
            m_oDriver.UrlArguments.Clear();
            if (TestModeSettings != null)
            {
                m_oDriver.UrlArguments["zv_test"] = TestModeSettings;
            }
            m_oDriver.Get();
            ReadPage();
        }

        public bool GetNextPage()
        {
            HtmlNode oDocument = m_oDriver.WebPage.DocumentNode;
            if (oDocument.SelectSingleNode("//form") == null)
            {
                return false;
            }
            m_oDriver.UrlArguments.Clear();
            foreach (HtmlNode oHidden in oDocument.SelectNodes("//input[@type='hidden']") ?? Enumerable.Empty<HtmlNode>())
            {
                m_oDriver.UrlArguments[oHidden.GetAttributeValue("name", "")] = HtmlEntity.DeEntitize(oHidden.GetAttributeValue("value", ""));
            }
            foreach (KeyValuePair<string, string> kv in DataAnswers)
            {
                m_oDriver.UrlArguments[kv.Key] = kv.Value;
            }
            m_oDriver.Post();
            ReadPage();
            return true;
        }

        public void InvalidatePage()
        {
            m_oDataFields = null;
        }

        /// <summary>
        /// True when the page has a form element named strName.
        /// </summary>
        public bool ElementExistsProperlyInPage(string strName)
        {
            return m_oDriver.WebPage.DocumentNode.SelectNodes("//*[@name]")?.Any(n => n.GetAttributeValue("name", "") == strName) ?? false;
        }

        private void ReadPage()
        {
            if (m_oDriver.StatusCode != HttpStatusCode.OK)
            {
                throw new ResponderErrorException(m_oDriver.StatusDescription + "\n" + m_oDriver.RawWebPage);
            }
            InvalidatePage();
            HtmlNode oDocument = m_oDriver.WebPage.DocumentNode;
            HtmlNode oResp = oDocument.SelectSingleNode("//input[@name='zv_resp']");
            HtmlNode oPage = oDocument.SelectSingleNode("//input[@name='zv_page']");
            if (oResp != null)
            {
                RespondentNumber = oResp.GetAttributeValue("value", 0);
            }
            if (oPage != null)
            {
                PageNumber = oPage.GetAttributeValue("value", 0);
            }
        }
    }
}
