/*
 * Keeps user settings for the forms application in one JSON object, loaded from and saved to a
 * file under the user's application-data folder. Load must run first because it creates the
 * in-memory object that the other methods read and change. A missing file yields an empty object,
 * and so does an empty or unreadable one, after a warning box. Typed GetSetting overloads look up
 * values by a dotted path and fall back to the given default when a value is absent or fails to
 * convert. SetSetting creates any missing path segments before it stores a value, and changes
 * reach disk only through Save.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A JSON-based settings class for saving application settings for ZaldeVia_Forms.
    /// </summary>
    public class CFormsSettings
    {
        /// <summary>
        /// Fixed location of the settings file inside the application-data folder.
        /// </summary>
        private readonly string m_strAppSettingsFile = Path.Combine(FileMethods.GetSpecialFolder(System.Environment.SpecialFolder.ApplicationData),
            "Valletec Software, Inc", "BRASATEC Web", "ZaldeVia_Forms.settings");
        /// <summary>
        /// In-memory settings tree. It stays null until Load runs.
        /// </summary>
        private JObject m_oJObject;

        public void Load()
        {
            FileInfo oSettingsFile = new FileInfo(m_strAppSettingsFile);
            if (oSettingsFile.Exists)
            {
                try
                {
                    if (oSettingsFile.Length == 0)
                    {
                        throw new Exception(); // skip straight to the below catch-block and make the default object
                    }
                    // FileShare.ReadWrite lets the file be opened while another process has it
                    // open for writing. The reader picks the encoding from a byte-order mark when
                    // one is present.
                    using (FileStream oFile = System.IO.File.Open(m_strAppSettingsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader oStreamReader = new StreamReader(oFile, true))
                    {
                        m_oJObject = JObject.Parse(oStreamReader.ReadToEnd());
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("BRASATEC Web is unable to read the application settings. The default settings will be assumed.", 
                        "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    m_oJObject = new JObject();
                }
            }
            else
            {
                m_oJObject = new JObject();
            }
        }

        public void Save()
        {
            FileInfo oSettingsFile = new FileInfo(m_strAppSettingsFile);
            // A read-only file is left untouched, and the save is skipped without notice.
            if (oSettingsFile.Exists && oSettingsFile.IsReadOnly)
            {
                return;
            }
            // The folder is created when it is missing, and nothing is written if that fails. The
            // StreamWriter replaces any existing contents.
            if (oSettingsFile.Directory.Exists || FileMethods.CreateFolderAndParentFolders(oSettingsFile.DirectoryName))
            {
                using (StreamWriter oStreamWriter = new StreamWriter(m_strAppSettingsFile))
                {
                    oStreamWriter.Write(m_oJObject.ToString(Formatting.Indented));
                }
            }
        }


        public bool SettingsExist(string strLocation)
        {
            // The location uses Json.NET SelectToken path syntax, for example "MainForm.Width".
            return m_oJObject.SelectToken(strLocation) != null;
        }

        public string[] GetSetting(string strLocation, string[] oDefaultValue = null)
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                if (oSetting == null)
                {
                    return oDefaultValue;
                }

                // A token that is not an array makes this cast throw, and the catch then returns
                // the default.
                JArray oArray = (JArray)oSetting;
                string[] values = new string[oArray.Count];
                for (int i = 0; i < oArray.Count; i++)
                {
                    values[i] = (string)oArray[i];
                }
                return values;
            }
            catch
            {
                return oDefaultValue;
            }
        }

        public string GetSetting(string strLocation, string strDefaultValue = "")
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                // A token that cannot convert to the requested type makes the explicit cast throw;
                // the catch turns that into the default, and the other typed overloads behave the
                // same way.
                return oSetting == null ? strDefaultValue : (string)oSetting;
            }
            catch
            {
                return strDefaultValue;
            }
        }

        public int GetSetting(string strLocation, int iDefaultValue = 0)
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                return oSetting == null ? iDefaultValue : (int)oSetting;
            }
            catch
            {
                return iDefaultValue;
            }
        }

        public bool GetSetting(string strLocation, bool bDefaultValue = false)
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                return oSetting == null ? bDefaultValue : (bool)oSetting;
            }
            catch
            {
                return bDefaultValue;
            }
        }

        public double GetSetting(string strLocation, double dDefaultValue = 0.0)
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                return oSetting == null ? dDefaultValue : (double)oSetting;
            }
            catch
            {
                return dDefaultValue;
            }
        }

        public float GetSetting(string strLocation, float fDefaultValue = 0)
        {
            try
            {
                JToken oSetting = m_oJObject.SelectToken(strLocation);
                return oSetting == null ? fDefaultValue : (float)oSetting;
            }
            catch
            {
                return fDefaultValue;
            }
        }

        public void SetSetting<T>(string strLocation, T oValue)
        {
            JToken oSetting = m_oJObject.SelectToken(strLocation);
            if (oSetting == null) // json does not exist, so create it
            {
                StringBuilder sb = new StringBuilder();
                // Walks the dotted path to find the longest prefix that already exists. sb
                // collects that prefix with a trailing dot, and n stops at the first missing
                // segment.
                string[] objectHierarchy = strLocation.Split('.');
                int n = 0;
                for (; n < objectHierarchy.Length; n++)
                {
                    oSetting = m_oJObject.SelectToken(sb.ToString() + objectHierarchy[n]);
                    if (oSetting == null)
                    {
                        break;
                    }
                    sb.Append(objectHierarchy[n]);
                    sb.Append(".");
                }

                JObject obj = null;
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                    // Drops the trailing dot and fetches the deepest existing node. That node must
                    // be a JSON object, or the cast throws.
                    obj = (JObject)m_oJObject.SelectToken(sb.ToString());
                }
                else
                {
                    obj = m_oJObject;
                }

                // Creates an empty object for each missing intermediate segment, leaving n on the
                // last segment. With {"Main":{}} and path "Main.Grid.Width", the walk stops at n =
                // 1, this loop adds Grid under Main, and Width is then added under Grid.
                for (; n < objectHierarchy.Length - 1; n++)
                {
                    JObject newObj = new JObject();
                    obj.Add(objectHierarchy[n], newObj);
                    obj = newObj;
                }

                // Arrays are stored as a JArray, which the string[] GetSetting overload reads
                // back; any other value becomes a JValue.
                if (oValue.GetType().IsArray)
                {
                    obj.Add(objectHierarchy[n], new JArray(oValue));
                }
                else
                {
                    obj.Add(objectHierarchy[n], new JValue(oValue));
                }
            }
            else // json already exists, so just update the value
            {
                // Replace swaps the token in place under its existing parent and keeps its key.
                if (oValue.GetType().IsArray)
                {
                    oSetting.Replace(new JArray(oValue));
                }
                else
                {
                    oSetting.Replace(new JValue(oValue));
                }
            }
        }

    }
}
