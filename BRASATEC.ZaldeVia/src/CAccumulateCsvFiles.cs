/*
 * Reads survey response rows from CSV files for the accumulate step, and can first fetch those
 * files over HTTP from a server admin page. PrepAccumulate sends a GET, then a form POST with
 * credentials, and scrapes the reply for download-table ids and a session value. It then either
 * fetches one combined file or fetches each table and merges them into one wide CSV, staging rows
 * in a temporary SQLite database keyed by respondent number. The resulting path replaces
 * Parent.FileNames. Open builds the CSV reader that GetFieldHeaders, the enumerator and Progress
 * read, so Open must run before any of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Net;
using System.Linq;
using System.Web;
using LumenWorks.Framework.IO.Csv;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.IO.Compression;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Rows come straight from the reader built by the latest Open call, as string arrays in file
    /// column order.
    /// </summary>
    public class CAccumulateCsvFiles : IAccumulate, IEnumerable<string[]>
    {
        /// <summary>
        /// Created by Open over LocalStream and released by Dispose, which also sets it to null.
        /// </summary>
        protected CsvReader CsvReader;
        /// <summary>
        /// Kept after Dispose because Progress reads its underlying stream position and length.
        /// </summary>
        protected StreamReader LocalStream;

        /// <summary>
        /// Supplies Callback, which is used for cancel checks, progress messages and as the
        /// message-box owner, and FileNames, which the download paths overwrite and
        /// CleanUpAccumulate deletes.
        /// </summary>
        public CAccumulate Parent { get; set; }

        public virtual string AccumulateFeature
        {
            get { return "Accumulate CSV Files"; }
        }

        /// <summary>
        /// When false, PrepAccumulate returns true at once, and AdminModuleUrl is never read.
        /// </summary>
        public bool DownloadFromServer { get; set; }
        public string AdminModuleUrl { get; set; }

        public int Progress
        {
            // Measures bytes taken from the file rather than rows parsed, so the buffered reader
            // can put it ahead of the current row; for example, position 2500 of 10000 gives 25.
            get { return (int)((double)LocalStream.BaseStream.Position / LocalStream.BaseStream.Length * 100); }
        }

        /// <summary>
        /// Returns false on cancel, a failed POST or a missing response, and throws when the server
        /// sends a reply it cannot recognise.
        /// </summary>
        public virtual bool PrepAccumulate()
        {
            if(DownloadFromServer)
            {
                HttpWebRequest oRequest;
                HttpWebResponse oResponse;
                // Credentials are URL-encoded as they are stored here; the study name may later be
                // replaced by a value scraped from the landing page or taken from the URL query.
                var post = new System.Collections.Generic.Dictionary<string, string>() { 
                    { "hid_page", "advanced" },
                    { "hid_studyname", CGlobalVariables.Singleton.Study.Name },
                    { "username", HttpUtility.UrlEncode(CGlobalVariables.Singleton.Study.ServerSettings.AdminUserName) },
                    { "password", HttpUtility.UrlEncode(CGlobalVariables.Singleton.Study.ServerSettings.AdminModifyPassword) }};

                try
                {
                    // Create returns the request type that matches the URL scheme, so a non-HTTP
                    // scheme such as ftp fails this cast and is reported as an invalid URL.
                    oRequest = (HttpWebRequest)HttpWebRequest.Create(AdminModuleUrl);
                }
                catch(InvalidCastException)
                {
                    throw new Exception("Not a valid URL");
                }

                oRequest.KeepAlive = false;
                oRequest.Method = "GET";

                // This first GET only fetches a page, and its HTML is used only when the URL does
                // not name the admin script directly.
                oResponse = GetResponse(oRequest);
                if(oResponse == null)
                    return false;
                string strHtml;
                string strNextUrl;
                using(Stream objStream = oResponse.GetResponseStream())
                using(StreamReader sr = new StreamReader(objStream))
                {
                    strHtml = sr.ReadToEnd();
                    oResponse.Close();
                }

                // A URL naming admin.pl or admin.exe is posted to directly. Any other URL is
                // treated as a landing page whose meta refresh supplies the script path and the
                // study name.
                if(!Regex.IsMatch(AdminModuleUrl, @"admin\.(?>pl|exe)"))
                {
                    // For content="0;url=cgi-bin/admin.pl?hid_studyname=abc", group 1 is
                    // cgi-bin/admin.pl and group 2 is abc.
                    Match cfgMatch = Regex.Match(strHtml, "http-equiv=\"refresh\" content=\"0;url=([^?]+).*?hid_studyname=([^&\"]+).*?\"",
                                                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if(!cfgMatch.Success)
                        throw new Exception("Unable to find cgi-bin path for admin module");

                    Regex rgx = new Regex("(.*)/.*$", RegexOptions.Compiled);
                    strNextUrl = rgx.Match(AdminModuleUrl).Groups[1].Value + "/" + cfgMatch.Groups[1].Value;
                    post["hid_studyname"] = HttpUtility.UrlEncode(cfgMatch.Groups[2].Value);

                    // Rejects a refresh target that is the study's entry script rather than the
                    // admin module.
                    if (strNextUrl.EndsWith("ciwweb.pl") || strNextUrl.EndsWith("ciwweb.exe"))
                        throw new Exception("Please change the link to point to the admin module and not the first page of the study.");
                }
                else
                {
                    Uri uri = new Uri(AdminModuleUrl);
                    strNextUrl = new Uri(AdminModuleUrl).GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped) + uri.AbsolutePath;
                    if(uri.Query.Length > 0)
                    {
                        foreach(string s in uri.Query.Substring(1).Split('&'))
                        {
                            string[] parts = s.Split('=');
                            post[parts[0]] = parts[1];
                        }
                    }
                }

                oRequest = (HttpWebRequest)HttpWebRequest.Create(strNextUrl);
                // The credentialled POST returns the page that lists the download tables and holds
                // the session field.
                if(!PostRequest(oRequest, post))
                    return false;

                oResponse = GetResponse(oRequest);
                if(oResponse == null)
                    return false;

                List<string> downloadLinks = new List<string>();
                using(Stream objStream = oResponse.GetResponseStream())
                using(StreamReader sr = new StreamReader(objStream))
                {
                    strHtml = sr.ReadToEnd();
                    // Gathers each span id of the form download_dataN_table; for example, three
                    // such spans yield three names, which later become hid_page values.
                    downloadLinks.AddRange(Regex.Matches(strHtml, "<span.*?id=['\"](download_data\\d+_table)['\"]").Cast<Match>().Select(match => match.Groups[1].Value));

                    // The scraped hid_session is carried in every later post.
                    post["hid_session"] = Regex.Match(strHtml, @"<input.*?name=['""]hid_session['""][^>]+value=['""]([^""']+)['""][^>]*>").Groups[1].Value;
                }
                oResponse.Close();
                // Later download posts send the session value in place of the credentials.
                post.Remove("username");
                post.Remove("password");

                if(downloadLinks.Count == 0)
                    throw new Exception("Unable to download from the admin module because it returned an unknown response:\r\n" + strHtml);
                // With fewer than three tables, or a lab licence, the server's single download_all
                // file is fetched. Otherwise each table is fetched, and the clists table is added
                // last because BatchDownload reads the final file as id, field and value rows.
                if(downloadLinks.Count < 3 || CGlobalVariables.Singleton.LicenseManager.IsLab)
                    return DownloadSingleFile(post, strNextUrl);

                downloadLinks.Add("download_clists_table");
                return BatchDownload(downloadLinks, post, strNextUrl);
            }
            return true;
        }

        /// <summary>
        /// Saves the server's combined download to the temp folder under the name the server
        /// supplies, and makes it the only entry in Parent.FileNames.
        /// </summary>
        private bool DownloadSingleFile(Dictionary<string, string> oPostData, string strNextUrl)
        {
            oPostData["hid_page"] = "download_all";
            HttpWebRequest oRequest = (HttpWebRequest)HttpWebRequest.Create(strNextUrl);
            if(!PostRequest(oRequest, oPostData))
                return false;

            HttpWebResponse oResponse = GetResponse(oRequest);
            if(oResponse == null)
                return false;
            if(oResponse.ContentType.Contains("application/octet-stream"))
            {
                // From attachment; filename="study_data.csv" this takes study_data.csv;
                // Path.GetFileName then strips any directory part, so the file lands directly in
                // the temp folder.
                string strFileName = Regex.Match(oResponse.GetResponseHeader("Content-Disposition"), @"filename=[""'](.*?)[""']", RegexOptions.IgnoreCase).Groups[1].Value;
                ((IReportProgress)Parent.Callback).SendMessage("Downloading " + strFileName);
                strFileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(strFileName));
                DownloadFile(oResponse, strFileName);
                // On cancel the file is deleted and Parent.FileNames keeps its previous value.
                if(Parent.Callback.CheckForCancel())
                {
                    File.Delete(strFileName);
                    return false;
                }
                // Parent.FileNames is replaced only when the reply is a file. Any other content
                // type, such as an error page, fails the download.
                Parent.FileNames = new[] { strFileName };
            }
            else
                using(StreamReader sr = new StreamReader(oResponse.GetResponseStream()))
                    throw new Exception("Unable to download from the admin module because it returned an unknown response:\r\n" + sr.ReadToEnd());
            return true;
        }

        /// <summary>
        /// Fetches every table in list order, reporting progress by index; with 4 links, the first
        /// request reports 25%. It then joins the tables by respondent number into one CSV whose
        /// path becomes the only entry in Parent.FileNames.
        /// </summary>
        private bool BatchDownload(List<string> downloadLinks, Dictionary<string, string> oPostData, string strNextUrl)
        {
            var downloadedFiles = new List<string>();
            for(int i = 0; i < downloadLinks.Count; i++)
            {
                if(Parent.Callback.CheckForCancel())
                    return false;
                string link = downloadLinks[i];
                ((IReportProgress)Parent.Callback).SendProgress(GlobalMethods.ToPercentage(i + 1, downloadLinks.Count));
                // The same form data is reused for each request, with only hid_page switched to
                // the current table id.
                oPostData["hid_page"] = link;
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(strNextUrl);
                if(!PostRequest(oRequest, oPostData))
                    return false;

                HttpWebResponse oResponse = GetResponse(oRequest);
                if(oResponse == null)
                    return false;
                if(oResponse.ContentType.Contains("application/octet-stream"))
                {
                    string strFileName = Regex.Match(oResponse.GetResponseHeader("Content-Disposition"), @"filename=[""'](.*?)[""']", RegexOptions.IgnoreCase).Groups[1].Value;
                    ((IReportProgress)Parent.Callback).SendMessage("Downloading " + strFileName);
                    strFileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(strFileName));
                    // The path is recorded before writing, so the cancel cleanup also removes a
                    // partly written file.
                    downloadedFiles.Add(strFileName);
                    DownloadFile(oResponse, strFileName);
                    if(Parent.Callback.CheckForCancel())
                    {
                        Parallel.ForEach(downloadedFiles, file => { try { File.Delete(file); } catch { } });
                        return false;
                    }
                }
                else
                {
                    // A non-file reply removes every file fetched so far, then throws with the
                    // reply body.
                    Parallel.ForEach(downloadedFiles, file => { try { File.Delete(file); } catch { } });
                    using(StreamReader sr = new StreamReader(oResponse.GetResponseStream()))
                        throw new Exception("Unable to download from the admin module because it returned an unknown response:\r\n" + sr.ReadToEnd());
                }
            }
            if(Parent.Callback.CheckForCancel())
            {
                Parallel.ForEach(downloadedFiles, file => { try { File.Delete(file); } catch { } });
                return false;
            }

            //Merge the data together
            var newFields = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            var idToNewFields = new SortedDictionary<string, Dictionary<string, string>>();
            // The last file is the clists table, read as id, field and value. For example, rows
            // (17,q5,yes) and (17,q6,no) give idToNewFields["17"] = {q5:yes, q6:no} and newFields
            // {q5, q6}; a repeated id and field pair keeps the later value.
            using(var fs = File.Open(downloadedFiles.Last(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using(var lsr = new StreamReader(fs, Encoding.UTF8, true))
            using(var csvreader = new CsvReader(lsr, true, CultureInfo.InvariantCulture))
                foreach(var row in csvreader)
                {
                    Dictionary<string, string> newdata;
                    if(!idToNewFields.TryGetValue(row[0], out newdata))
                    {
                        newdata = new Dictionary<string, string>();
                        idToNewFields[row[0]] = newdata;
                    }
                    newdata[row[1]] = row[2];
                    newFields.Add(row[1]);
                }
            // Removing the clists file from the list leaves only data tables, so index i matches
            // table `i+1` and columncounts[i].
            File.Delete(downloadedFiles.Last());
            downloadedFiles.RemoveAt(downloadedFiles.Count - 1);
            string outFile = Path.Combine(Path.GetTempPath(), CGlobalVariables.Singleton.Study.Name + "_combined_data.csv");
            var csvreaders = new CsvReader[downloadedFiles.Count];
            
            try
            {
                // Any older database file for this study is deleted first, so CREATE TABLE runs
                // against an empty file.
                var dbPath = Path.Combine(Path.GetTempPath(), CGlobalVariables.Singleton.Study.Name + ".sqlite");
                if(File.Exists(dbPath))
                    File.Delete(dbPath);
                var newdataDefault = new Dictionary<string, string>();
                int respCount = 0;
                using(var cn = new SQLiteConnection("Data Source=" + dbPath))
                {
                    cn.Open();
                    int[] columncounts = new int[downloadedFiles.Count];
                    using(var cmd = cn.CreateCommand())
                    {
                        // The whole load runs in one transaction, which is committed before the
                        // ordered read.
                        cmd.Transaction = cn.BeginTransaction();
                        // Only table `1`, built from the first data file, stores the status used
                        // for output ordering. Each data column holds the compressed full row.
                        cmd.CommandText = "CREATE TABLE `1` (sys_RespNum INTEGER PRIMARY KEY, sys_RespStatus INTEGER NOT NULL, data BLOB NOT NULL)";
                        cmd.ExecuteNonQuery();
                        ((IReportProgress)Parent.Callback).SendMessage("Parsing CSV files");
                        using(var fs = File.Open(outFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        using(var lsw = new StreamWriter(fs, Encoding.UTF8))
                        {
                            using(var fs2 = File.Open(downloadedFiles[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using(var lsr = new StreamReader(fs2, Encoding.UTF8, true))
                            using(var csvreader = new CsvReader(lsr, true, CultureInfo.InvariantCulture))
                            {
                                // The first file's headers are written unchanged. Later files add
                                // their headers minus column 0, which is the shared respondent
                                // number.
                                string[] headers = csvreader.GetFieldHeaders();
                                columncounts[0] = headers.Length;
                                int statusIndex = csvreader.GetFieldIndex("sys_RespStatus");
                                lsw.Write(string.Join(",", headers));
                                cmd.CommandText = "INSERT INTO `1` VALUES (?, ?, ?)";
                                cmd.Parameters.Add(null, System.Data.DbType.Int64);
                                cmd.Parameters.Add(null, System.Data.DbType.Int64);
                                cmd.Parameters.Add(null, System.Data.DbType.Binary);
                                foreach(var row in csvreader)
                                {
                                    // Column 0 becomes the integer primary key, so a non-numeric
                                    // value or a repeated respondent number raises an exception
                                    // and ends the merge.
                                    cmd.Parameters[0].Value = long.Parse(row[0]);
                                    cmd.Parameters[1].Value = long.Parse(row[statusIndex]);
                                    cmd.Parameters[2].Value = Compress(row);
                                    cmd.ExecuteNonQuery();
                                    respCount++;
                                }
                            }
                            ((IReportProgress)Parent.Callback).SendProgress(GlobalMethods.ToPercentage(1, downloadedFiles.Count));

                            // The parameters are rebuilt for the two-column tables that the
                            // remaining files use.
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(null, System.Data.DbType.Int64);
                            cmd.Parameters.Add(null, System.Data.DbType.Binary);
                            for(int i = 1; i < downloadedFiles.Count; i++)
                            {
                                ((IReportProgress)Parent.Callback).SendProgress(GlobalMethods.ToPercentage(i, downloadedFiles.Count));
                                // Tables are named by 1-based file position, so the second data
                                // file goes into table `2`.
                                cmd.CommandText = "CREATE TABLE `" + (i + 1) + "` (sys_RespNum INTEGER PRIMARY KEY, data BLOB NOT NULL)";
                                cmd.ExecuteNonQuery();
                                using(var fs2 = File.Open(downloadedFiles[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                using(var lsr = new StreamReader(fs2, Encoding.UTF8, true))
                                using(var csvreader = new CsvReader(lsr, true, CultureInfo.InvariantCulture))
                                {
                                    lsw.Write("," + string.Join(",", csvreader.GetFieldHeaders().Skip(1)));
                                    // Used later to pad missing respondents; a file with 5 columns
                                    // gets 4 commas, one for each non-id column.
                                    columncounts[i] = csvreader.FieldCount;
                                    cmd.CommandText = "INSERT INTO `" + (i + 1) + "` VALUES (?, ?)";
                                    foreach(var row in csvreader)
                                    {
                                        cmd.Parameters[0].Value = long.Parse(row[0]);
                                        cmd.Parameters[1].Value = Compress(row);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                            
                            // Ends the header line with one column for each sorted extra field
                            // name.
                            if(newFields.Count > 0)
                                lsw.WriteLine("," + string.Join(",", newFields));
                            else
                                lsw.WriteLine();
                            
                            ((IReportProgress)Parent.Callback).SendMessage("Combining CSV Files");

                            cmd.Transaction.Commit();
                            cmd.Parameters.Clear();
                            // Output rows run by status, highest first, then by respondent number;
                            // each row is then joined to the other tables by lookup.
                            cmd.CommandText = "SELECT * FROM `1` ORDER BY sys_RespStatus DESC,sys_RespNum";
                            using(var reader = cmd.ExecuteReader())
                            {
                                int cnt = 0;
                                while(reader.Read())
                                {
                                    ((IReportProgress)Parent.Callback).SendProgress(GlobalMethods.ToPercentage(cnt++, respCount));
                                    long respnum = reader.GetInt64(0);
                                    Dictionary<string, string> newdata;

                                    // The id stays as text from the CSV, so it matches the clists
                                    // ids only when the text is identical.
                                    string[] row = Decompress((byte[])reader[2]);
                                    string id = row[0];
                                    // Data values are escaped, but the header line above is
                                    // written as read.
                                    lsw.Write(string.Join(",", row.Select(EscapeCsvString)));
                                    using(var cmd2 = cn.CreateCommand())
                                    {
                                        // One parameter holds the respondent number for the lookup
                                        // in every other table.
                                        cmd2.Parameters.AddWithValue(null, respnum);
                                        for(int i = 1; i < downloadedFiles.Count; i++)
                                        {
                                            cmd2.CommandText = "SELECT data FROM `" + (i + 1) + "` WHERE sys_RespNum=?";
                                            using(var reader2 = cmd2.ExecuteReader())
                                                if(reader2.Read())
                                                {
                                                    row = Decompress((byte[])reader2[0]);
                                                    lsw.Write("," + string.Join(",", row.Skip(1).Select(EscapeCsvString)));
                                                }
                                                else
                                                    lsw.Write(new string(',', columncounts[i] - 1));
                                        }
                                    }

                                    // Respondents with no extra fields use an empty dictionary, so
                                    // each new field still writes an empty cell and the row width
                                    // matches the header.
                                    if(!idToNewFields.TryGetValue(id, out newdata))
                                        newdata = newdataDefault;
                                    foreach(string newField in newFields)
                                        if(newdata.TryGetValue(newField, out string strOutVal))
                                            lsw.Write("," + EscapeCsvString(strOutVal));
                                        else
                                            lsw.Write(",");
                                    lsw.WriteLine();
                                }
                            }
                        }
                    }
                }
                // The database file is deleted only after a successful merge; the finally block
                // deletes the downloaded data files either way.
                File.Delete(dbPath);
            }
            finally
            {
                Parallel.For(0, csvreaders.Length, i =>
                {
                    if(csvreaders[i] != null)
                        csvreaders[i].Dispose();
                    File.Delete(downloadedFiles[i]);
                });
            }
            // The combined file becomes the only input for the accumulate step.
            Parent.FileNames = new[] { outFile };
            return true;
        }

        /// <summary>
        /// Reverses Compress by inflating the bytes, decoding them as UTF-8 and splitting on NUL to
        /// restore the fields.
        /// </summary>
        static string[] Decompress(byte[] data)
        {
            using(var ms = new MemoryStream(data))
            using(var outStream = new MemoryStream())
            {
                using(var decompStream = new DeflateStream(ms, CompressionMode.Decompress, true))
                    decompStream.CopyTo(outStream);
                return Encoding.UTF8.GetString(outStream.ToArray()).Split('\0');
            }
        }

        /// <summary>
        /// Joins the fields with NUL, encodes them as UTF-8 and deflates them; for example,
        /// ["17","2","a,b"] is stored as the deflated form of 17\02\0a,b.
        /// </summary>
        static byte[] Compress(string[] row)
        {
            using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\0", row))))
            using(var outStream = new MemoryStream())
            {
                // The deflate stream must be disposed before ToArray so its final block is
                // flushed; leaveOpen keeps outStream readable after that.
                using(var compStream = new DeflateStream(outStream, CompressionMode.Compress, true))
                    ms.CopyTo(compStream);

                return outStream.ToArray();
            }
        }

        private void DownloadFile(HttpWebResponse oResponse, string downloadedFile)
        {
            // Create truncates, so an older, longer file at this path keeps none of its trailing
            // bytes.
            using(FileStream oFileWriter = File.Create(downloadedFile))
            using(var objStream = oResponse.GetResponseStream())
            {
                // Copies in 512-byte chunks and reports whole kilobytes, so 5000 bytes shows as 4.
                // The loop stops at end of stream or on cancel, and the final zero-length write
                // adds nothing.
                var buff = new byte[512];
                int readBytes;
                int totalBytes = 0;
                do
                {
                    readBytes = objStream.Read(buff, 0, buff.Length);
                    oFileWriter.Write(buff, 0, readBytes);
                    totalBytes += readBytes;
                    ((IReportProgress)Parent.Callback).SendMessage("Downloading " + downloadedFile + " - " + (totalBytes >> 10) + " kbytes");
                } while (readBytes > 0 && !Parent.Callback.CheckForCancel());
            }
        }

        /// <summary>
        /// Sends the form as URL-encoded POST data, with ContentLength set before the body is
        /// written. A WebException is shown as a warning owned by Callback and returns false; other
        /// exceptions propagate.
        /// </summary>
        private bool PostRequest(HttpWebRequest oRequest, Dictionary<string, string> oPostData)
        {
            // Sets the connection limit on the service point for this host, so other requests to
            // the same host are affected too.
            oRequest.ServicePoint.ConnectionLimit = 1;
            oRequest.KeepAlive = false;
            oRequest.Method = "POST";

            oRequest.ContentType = "application/x-www-form-urlencoded";

            byte[] postData = GlobalMethods.MakePostData(oPostData);
            oRequest.ContentLength = postData.Length;

            try
            {
                using(Stream stream = oRequest.GetRequestStream())
                {
                    stream.Write(postData);
                }
                return true;
            }
            catch(WebException ex)
            {
                MessageBox.Show((IWin32Window)Parent.Callback, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Starts the request asynchronously and polls every 250 ms, so a cancel returns null
        /// without waiting for the server. A failure from EndGetResponse is rethrown with its
        /// message only.
        /// </summary>
        private HttpWebResponse GetResponse(HttpWebRequest oRequest)
        {
            HttpWebResponse oResponse = null;
            Exception re = null;
            oRequest.BeginGetResponse(x =>
                                          {
                                              try
                                              {
                                                  oResponse = (HttpWebResponse) oRequest.EndGetResponse(x);
                                              }
                                              catch(Exception e)
                                              {
                                                  re = e;
                                              }
                                          }, null);
            while(oResponse == null && re == null && !Parent.Callback.CheckForCancel())
            {
                System.Threading.Thread.Sleep(250);
            }
            if(Parent.Callback.CheckForCancel())
                return null;
            if(re != null)
                throw new Exception(re.Message);
            if(oResponse == null)
                return null;

            // A non-200 status closes the response and throws with the code and description, for
            // example 500 Internal Server Error.
            if(oResponse.StatusCode != HttpStatusCode.OK)
            {
                oResponse.Close();
                throw new Exception((int) oResponse.StatusCode + " " + oResponse.StatusDescription);
            }
            // Catches servers that redirect to a status-named page: a final URL ending in
            // /404.html throws with the page body, while one ending in /200.htm passes.
            Match m = Regex.Match(oResponse.ResponseUri.ToString(), "/(\\d{3,3}).html?$",
                                  RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if(m.Success && int.Parse(m.Groups[1].Value) >= 400)
            {
                using(Stream objStream = oResponse.GetResponseStream())
                using(StreamReader sr = new StreamReader(objStream))
                {
                    string strHtml = sr.ReadToEnd();
                    oResponse.Close();
                    throw new Exception(m.Groups[1].Value + " " + strHtml);
                }
            }
            return oResponse;
        }

        /// <summary>
        /// Quotes a value that holds a line break, comma or quote, and doubles any inner quotes;
        /// a"b,c becomes "a""b,c".
        /// </summary>
        static string EscapeCsvString(string value)
        {
            if (value.IndexOfAny(new[] {'\r', '\n', ',', '"'}) != -1)
                return '"' + value.Replace("\"", "\"\"") + '"';
            return value;
        }

        /// <summary>
        /// Deletes the listed files only in download mode, where they are temp files this class
        /// created.
        /// </summary>
        public virtual void CleanUpAccumulate()
        {
            if(DownloadFromServer)
            {
                foreach(string strFileName in Parent.FileNames)
                    if(File.Exists(strFileName))
                        File.Delete(strFileName);
            }
        }

        /// <summary>
        /// Needs a prior Open; the headers come from the first line of the file.
        /// </summary>
        public virtual string[] GetFieldHeaders()
        {
            return CsvReader.GetFieldHeaders();
        }

        public virtual IEnumerator<string[]> GetEnumerator()
        {
            return CsvReader.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Dispose()
        {
            if(CsvReader != null)
            {
                CsvReader.Dispose();
                CsvReader = null;
            }
        }

        /// <summary>
        /// Disposes any earlier reader before replacing it. FileShare.ReadWrite allows the file to
        /// be opened while another process writes it, the reader detects encoding from a byte order
        /// mark, and the CSV reader treats the first line as headers.
        /// </summary>
        public virtual void Open(string strFileName)
        {
            if(CsvReader != null)
                CsvReader.Dispose();

            LocalStream = new StreamReader(File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true);
            CsvReader = new CsvReader(LocalStream, true);
        }
    }
}
