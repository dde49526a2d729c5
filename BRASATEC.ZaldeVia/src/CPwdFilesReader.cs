/*
 * Loads user name, password and maximum-response records for a study from a numbered set of
 * fixed-width text files, and can delete that set. An index file named <study>pidx.cgi in the
 * study folder holds the number of data files in its first 8 characters and, after one skipped
 * character, a case-sensitivity flag. The data files are named <study>p001.cgi, <study>p002.cgi
 * and so on. ReadFiles fills three parallel lists and resets the cursor, and GetNext then returns
 * one record per call until the lists run out.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class CPwdFilesReader
    {
        /// <summary>
        /// Set only by ReadFiles, from the index file's tenth character. If the index file is
        /// absent, the previous value stays in place.
        /// </summary>
        private bool m_bCaseSensitive;
        /// <summary>
        /// Cursor into the three parallel lists. The same index selects one record from each list.
        /// </summary>
        private int m_lIterator;
        private CLongArray m_oMaxResps = new CLongArray();
        private List<string> m_oPasswords = new List<string>();
        private List<string> m_oUserNames = new List<string>();

        public bool CaseSensitive
        {
            get
            {
                return this.m_bCaseSensitive;
            }
        }

        public void DeleteFiles(string strStudyPath, string strStudyName)
        {
            int num = 0;
            CoUtf8File file = null;
            string str = "";
            try
            {
                // Only the index file is checked. If it is absent, nothing is deleted, even if
                // numbered files remain.
                str = (strStudyPath + @"\") + strStudyName + "pidx.cgi";
                if (File.Exists(str))
                {
                    file = new CoUtf8File();
                    file.OpenForRead(str);
                    string str2 = file.Read(8).Trim();
                    if (!GlobalMethods.IsDouble(str2, false))
                    {
                        throw new Exception("Corrupt password index file.");
                    }
                    file.Close();
                    File.Delete(str);
                    num = Convert.ToInt32(str2);
                    // Numbered files that do not exist are skipped here, whereas ReadFiles throws
                    // on a missing one. With a count of 3, this deletes p001.cgi to p003.cgi.
                    for (int i = 1; i <= num; i++)
                    {
                        str = ((strStudyPath + @"\") + strStudyName + "p") + string.Format("{0:000}", i) + ".cgi";
                        if (File.Exists(str))
                        {
                            File.Delete(str);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message,
                // after the index file is closed if it was opened.
                string message = exception.Message;
                if (file != null)
                {
                    file.Close();
                }
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Returns false once every record has been handed out, and the ref arguments are then left
        /// unchanged. ReadFiles must run first, because it is what resets the cursor.
        /// </summary>
        public bool GetNext(ref string strUserName, ref string strPassword, ref int lMaxResps)
        {
            if (this.m_lIterator >= this.m_oUserNames.Count)
            {
                return false;
            }
            strUserName = this.m_oUserNames[this.m_lIterator];
            strPassword = this.m_oPasswords[this.m_lIterator];
            lMaxResps = this.m_oMaxResps[this.m_lIterator];
            this.m_lIterator++;
            return true;
        }

        public void ReadFiles(string strStudyPath, string strStudyName)
        {
            string str;
            int num = 0;
            int num2 = 0;
            int num3;
            CoUtf8File file = null;
            string str2 = "";
            string str3 = "";
            string str4 = "";
            string str5 = "";
            string str6 = "";
            // Earlier results are discarded before reading. If a later file fails, the lists keep
            // only the records read before the failure.
            this.m_oPasswords.Clear();
            this.m_oUserNames.Clear();
            this.m_oMaxResps.RemoveAll();
            this.m_lIterator = 0;
            try
            {
                str3 = (strStudyPath + @"\") + strStudyName + "pidx.cgi";
                if (File.Exists(str3))
                {
                    file = new CoUtf8File();
                    file.OpenForRead(str3);
                    str2 = file.Read(8).Trim();
                    if (!GlobalMethods.IsDouble(str2, false))
                    {
                        throw new Exception("Corrupt password index file.");
                    }
                    num = int.Parse(str2);
                    // Skips the separator after the 8-character count. The next single character
                    // is "1" for case-sensitive and anything else for not.
                    file.Read(1);
                    str2 = file.Read(1).Trim();
                    this.m_bCaseSensitive = str2 == "1";
                    file.Close();
                    for (int i = 1; i <= num; i++)
                    {
                        // {0:000} zero-pads the file number, so file 7 becomes <study>p007.cgi.
                        str3 = ((strStudyPath + @"\") + strStudyName + "p") + string.Format("{0:000}", i) + ".cgi";
                        if (!File.Exists(str3))
                        {
                            throw new Exception("Missing password file.");
                        }
                        file = new CoUtf8File();
                        file.OpenForRead(str3);
                        // Each data file starts with a 12-character header to skip, followed by a
                        // 4-character record count.
                        file.Read(12);
                        str2 = file.Read(4);
                        if (!GlobalMethods.IsDouble(str2, false))
                        {
                            throw new Exception("Corrupt password file.");
                        }
                        num2 = Convert.ToInt32(str2);
                        for (int j = 1; j <= num2; j++)
                        {
                            // Each record is 48 characters: 8 for the password, 12 for the user
                            // name, 12 skipped, 6 for the maximum responses and 10 skipped. Fields
                            // are trimmed of their padding.
                            str4 = file.Read(8).Trim();
                            str5 = file.Read(12).Trim();
                            file.Read(12);
                            str6 = file.Read(6).Trim();
                            // A non-integer maximum-responses field rejects the file. Otherwise
                            // the three values are appended together, so the lists stay aligned
                            // index by index.
                            if (!int.TryParse(str6, out num3))
                            {
                                throw new Exception("Corrupt password file.");
                            }
                            file.Read(10);
                            this.m_oPasswords.Add(str4);
                            this.m_oUserNames.Add(str5);
                            this.m_oMaxResps.Add(Convert.ToInt32(str6));
                        }
                        file.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                str = exception.Message;
                if (file != null)
                {
                    file.Close();
                }
                if (str == null)
                {
                    str = "";
                }
                throw new Exception(str);
            }
        }
    }
}
