using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace BRASATEC.Application
{
    /// <summary>
    /// Asks the update service which releases exist, and compares version texts.
    /// </summary>
    public static class WebUpdateCheck
    {
        /// <summary>
        /// The appSettings key (in the program's .exe.config) that holds the address of the update
        /// service. Without it the default address is asked.
        /// </summary>
        public const string AddressSettingName = "UpdateCheckAddress";

        private const string DefaultAddress = "http://www.fabrikamlabs.example/version/update.pl";

        private const int TimeoutMilliseconds = 15000;

        /// <summary>
        /// Asks the update service about strProduct as installed in strVersion (e.g. "8.4.8" or
        /// "8.2.2-Alpha1"). The service answers with JSON: {"Latest":{"Version":…,"Url":…,"Notes":…},
        /// "Update":{…}}. Returns null when the service does not answer or the answer names no
        /// latest release.
        /// </summary>
        public static WebUpdateCheckResult CheckForUpdate(string strProduct, string strVersion)
        {
            string strAddress = GetServiceAddress();
            string strUrl = strAddress + (strAddress.Contains("?") ? "&" : "?")
                + "pro=" + Uri.EscapeDataString(strProduct ?? "")
                + "&ver=" + Uri.EscapeDataString(strVersion ?? "");

            try
            {
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                oRequest.Timeout = TimeoutMilliseconds;
                oRequest.ReadWriteTimeout = TimeoutMilliseconds;
                oRequest.Accept = "application/json";

                string strAnswer;
                using (WebResponse oResponse = oRequest.GetResponse())
                using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream(), Encoding.UTF8))
                {
                    strAnswer = oReader.ReadToEnd();
                }

                WebUpdateCheckResult oResult = JsonConvert.DeserializeObject<WebUpdateCheckResult>(strAnswer);
                if (oResult == null || oResult.Latest == null || string.IsNullOrEmpty(oResult.Latest.Version))
                    return null;
                return oResult;
            }
            catch (WebException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
            catch (UriFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Compares two version texts: negative when strVersion1 is older than strVersion2, 0 when
        /// they name the same version, positive when it is newer. The numbers before a '-' are
        /// compared part by part (a missing part counts as 0, so "8.4" equals "8.4.0"). After a '-'
        /// comes a pre-release tag: a version with a tag is older than the same version without one
        /// ("8.2.2-Alpha1" &lt; "8.2.2"), and tags compare letters without case and numbers by value
        /// ("Alpha2" &lt; "Alpha10" &lt; "Beta1").
        /// </summary>
        public static int CompareVersions(string strVersion1, string strVersion2)
        {
            string strTag1, strTag2;
            long[] aiParts1 = ParseNumbers(strVersion1, out strTag1);
            long[] aiParts2 = ParseNumbers(strVersion2, out strTag2);

            int iCount = Math.Max(aiParts1.Length, aiParts2.Length);
            for (int i = 0; i < iCount; i++)
            {
                long i1 = i < aiParts1.Length ? aiParts1[i] : 0;
                long i2 = i < aiParts2.Length ? aiParts2[i] : 0;
                if (i1 != i2)
                    return i1 < i2 ? -1 : 1;
            }

            bool bHasTag1 = strTag1.Length > 0;
            bool bHasTag2 = strTag2.Length > 0;
            if (!bHasTag1 && !bHasTag2)
                return 0;
            if (!bHasTag1)
                return 1;
            if (!bHasTag2)
                return -1;
            return CompareTags(strTag1, strTag2);
        }

        private static long[] ParseNumbers(string strVersion, out string strTag)
        {
            string strText = (strVersion ?? "").Trim();
            int iDash = strText.IndexOf('-');
            strTag = iDash >= 0 ? strText.Substring(iDash + 1).Trim() : "";
            string strNumbers = iDash >= 0 ? strText.Substring(0, iDash) : strText;

            return strNumbers.Split(new[] { '.' }, StringSplitOptions.None)
                .Select(s =>
                {
                    long iValue;
                    return long.TryParse(s.Trim(), out iValue) ? iValue : 0;
                })
                .ToArray();
        }

        private static int CompareTags(string strTag1, string strTag2)
        {
            List<string> asRuns1 = SplitRuns(strTag1);
            List<string> asRuns2 = SplitRuns(strTag2);

            int iCount = Math.Min(asRuns1.Count, asRuns2.Count);
            for (int i = 0; i < iCount; i++)
            {
                string s1 = asRuns1[i];
                string s2 = asRuns2[i];
                int iResult;
                long i1, i2;
                if (char.IsDigit(s1[0]) && char.IsDigit(s2[0]) && long.TryParse(s1, out i1) && long.TryParse(s2, out i2))
                    iResult = i1.CompareTo(i2);
                else
                    iResult = string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);
                if (iResult != 0)
                    return iResult < 0 ? -1 : 1;
            }
            return asRuns1.Count.CompareTo(asRuns2.Count);
        }

        /// <summary>
        /// Splits a tag into runs of digits and runs of other characters; separators ('.', '-',
        /// '_') end a run and are dropped.
        /// </summary>
        private static List<string> SplitRuns(string strTag)
        {
            List<string> asRuns = new List<string>();
            StringBuilder sbRun = new StringBuilder();
            foreach (char c in strTag)
            {
                if (c == '.' || c == '-' || c == '_')
                {
                    if (sbRun.Length > 0)
                        asRuns.Add(sbRun.ToString());
                    sbRun.Clear();
                    continue;
                }
                if (sbRun.Length > 0 && char.IsDigit(c) != char.IsDigit(sbRun[sbRun.Length - 1]))
                {
                    asRuns.Add(sbRun.ToString());
                    sbRun.Clear();
                }
                sbRun.Append(c);
            }
            if (sbRun.Length > 0)
                asRuns.Add(sbRun.ToString());
            return asRuns;
        }

        /// <summary>
        /// Reads the service address from the appSettings of the program's configuration file.
        /// </summary>
        private static string GetServiceAddress()
        {
            try
            {
                string strConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                if (!string.IsNullOrEmpty(strConfigFile) && File.Exists(strConfigFile))
                {
                    XElement oSetting = XDocument.Load(strConfigFile).Root?
                        .Elements("appSettings").Elements("add")
                        .FirstOrDefault(e => (string)e.Attribute("key") == AddressSettingName);
                    string strValue = oSetting == null ? null : (string)oSetting.Attribute("value");
                    if (!string.IsNullOrWhiteSpace(strValue))
                        return strValue.Trim();
                }
            }
            catch (System.Xml.XmlException)
            {
                // an unreadable configuration file counts as no setting
                return DefaultAddress;
            }
            catch (IOException)
            {
                return DefaultAddress;
            }
            return DefaultAddress;
        }
    }
}
