/*
 * Turns each SQLite input file into a CSV in its own new temp folder and puts that path in
 * Parent.FileNames, so the inherited CSV accumulation reads the converted files. For each file it
 * opens a read-only connection and lists the tables in comparer order. It then writes one header
 * row, built from the columns of the study's _data tables followed by the distinct list names in
 * the _clists table. After that it writes one line per respondent, joining that respondent's rows
 * from the other data tables and then the list values. FormatForCSV handles quoting and number
 * formatting, and progress messages go to Parent.Callback, cast to IReportProgress.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    class CAccumulateSqliteFiles : CAccumulateCsvFiles
    {
        /// <summary>
        /// This comparer orders both the table names and the list-name headers, so the header
        /// columns and the respondent values come out in the same order.
        /// </summary>
        private readonly CNaturalStringComparer m_cmp = new CNaturalStringComparer();

        /// <summary>
        /// Each SQLite file is replaced in place by a CSV in the temp folder, so the base CSV
        /// accumulation reads the converted files. Each CSV goes in its own temp folder, so two
        /// inputs with the same base name write to different CSVs.
        /// </summary>
        public override bool PrepAccumulate()
        {
            for (int iFile = 0; iFile < Parent.FileNames.Length; iFile++)
            {
                string strFilenameWithoutExtension = Path.GetFileNameWithoutExtension(Parent.FileNames[iFile]);
                // GetRandomFileName gives each input its own new folder under the temp path, and
                // the CSV takes the input's base name with a .csv extension.
                string strCsvPath = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, strFilenameWithoutExtension + ".csv");
                ChangeToCsv(Parent.FileNames[iFile], strCsvPath);
                // The entry is replaced in place, so every later accumulation step sees the CSV
                // path instead of the SQLite path.
                Parent.FileNames[iFile] = strCsvPath;
            }
            return true;
        }

        private void ChangeToCsv(string sqlitefilename, string csvfilename)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
            {
                DataSource = sqlitefilename,
                ReadOnly = true
            };

            // FileMode.Create truncates any existing file. Dispose runs in reverse order, so the
            // connection closes before the writer flushes and the file closes.
            using (FileStream outFs = File.Open(csvfilename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (StreamWriter writer = new StreamWriter(outFs, Encoding.UTF8))
            using (SQLiteConnection connection = new SQLiteConnection(builder.ConnectionString))
            {
                connection.Open();

                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    List<string> tableNames = GetTableNames(cmd);
                    // WriteHeaders and WriteRespondents both use this sorted list, which keeps the
                    // column order of the header and of the data lines the same.
                    tableNames.TimSort(m_cmp.Compare);
                    List<string> clistHeaders = WriteHeaders(cmd, writer, tableNames);
                    WriteRespondents(cmd, writer, tableNames, clistHeaders);
                }
            }
        }

        private static string QuoteIdentifier(string name)
        {
            // Backticks inside the name are doubled and the whole name is wrapped in backticks, so
            // a`b becomes `a``b`; a null name becomes an empty quoted identifier.
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        private List<string> GetTableNames(SQLiteCommand command)
        {
            ((IReportProgress)Parent.Callback).SendMessage("Reading tables");

            var result = new List<string>();
            // sqlite_sequence is SQLite's internal table for AUTOINCREMENT counters, so it is left
            // out.
            command.CommandText = "SELECT `name` FROM `sqlite_master` WHERE `type`='table' AND `name`!='sqlite_sequence'";
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(reader.GetString(0));
                }
            }

            return result;
        }

        private List<string> WriteHeaders(SQLiteCommand command, StreamWriter writer, List<string> tableNames)
        {
            ((IReportProgress)Parent.Callback).SendMessage("Reading headers");

            bool bIncludedRespNum = false;
            string strSeparator = "";
            // Only tables named as the study name followed by _data and digits add header columns.
            foreach (string tableName in tableNames.Where(t => Regex.IsMatch(t, "^" + CGlobalVariables.Singleton.Study.Name + "_data\\d+$")))
            {
                command.CommandText = "PRAGMA table_info(" + QuoteIdentifier(tableName) + ")";
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader.GetString(1);

                        // sys_RespNum goes into the header only once, from the first table.
                        // WriteRespondents matches this by dropping the first field of each later
                        // table's row.
                        if (name == "sys_RespNum")
                        {
                            if (bIncludedRespNum)
                            {
                                continue;
                            }
                            else
                            {
                                bIncludedRespNum = true;
                            }
                        }

                        writer.Write(strSeparator);
                        writer.Write(name);
                        strSeparator = ",";
                    }
                }
            }

            // The first table whose name ends in _clists supplies the list names, which are added
            // as extra header columns after the data columns.
            var strClistTable = tableNames.Find(x => x.EndsWith("_clists"));
            command.CommandText = "SELECT DISTINCT(`list_name`) FROM " + QuoteIdentifier(strClistTable);
            var clistHeaders = new List<string>();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    clistHeaders.Add(reader.GetString(0));
                }
            }
            clistHeaders.TimSort(m_cmp.Compare);
            // With no list names, the header line just ends after the data columns.
            if (clistHeaders.Count > 0)
            {
                writer.WriteLine("," + string.Join(",", clistHeaders));
            }
            else
            {
                writer.WriteLine();
            }

            return clistHeaders;
        }

        private void WriteRespondents(SQLiteCommand command, StreamWriter writer, List<string> tableNames, List<string> clistHeaders)
        {
            var reportProgress = (IReportProgress)Parent.Callback;
            reportProgress.SendMessage("Reading respondents");

            long totalRespondents = 0;
            string strClistTable = tableNames.Find(t => t.EndsWith("_clists"));
            // This keeps only names ending in _data plus digits that do not start with test_, and
            // the list itself is changed, so tableNames afterwards holds only data tables.
            tableNames.RemoveAll(m => !Regex.IsMatch(m, @"^(?!test_).+?_data\d+$"));
            string[] amTableNames = tableNames.ToArray();
            // The first data table in sorted order decides which respondents appear and their
            // order; each remaining table is joined to it by respondent number.
            string strRespondentsTable = amTableNames[0];
            tableNames.RemoveAt(0);
            // The row count is used only as the denominator for the progress percentage.
            command.CommandText = "SELECT COUNT(*) FROM " + QuoteIdentifier(strRespondentsTable);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    totalRespondents = reader.GetInt64(0);
                }
            }

            var clists = new Dictionary<string, string>();
            // sort by start and then miss and then cell for fast switching when creating the data file
            command.CommandText = "SELECT * FROM " + QuoteIdentifier(strRespondentsTable) + " ORDER BY `sys_RespStatus` DESC,`sys_RespNum` ASC";
            long numRespondents = 0;
            using (SQLiteDataReader respondents = command.ExecuteReader())
            {
                while (respondents.Read())
                {
                    reportProgress.SendProgress(GlobalMethods.ToPercentage(numRespondents++, totalRespondents));
                    // Column 0 of the first table is read as the respondent number, and that is
                    // the value bound for the later per-table and list lookups.
                    long respNum = respondents.GetInt64(0);
                    object[] allValues = new object[respondents.FieldCount];
                    respondents.GetValues(allValues);
                    writer.Write(FormatForCSV(allValues));
                    using (SQLiteCommand respondentCommand = command.Connection.CreateCommand())
                    {
                        // parameter binding
                        respondentCommand.Parameters.AddWithValue(null, respNum);
                        foreach (string table in tableNames)
                        {
                            respondentCommand.CommandText = "SELECT * FROM " + QuoteIdentifier(table) + " WHERE `sys_RespNum`=?";
                            using (SQLiteDataReader data = respondentCommand.ExecuteReader())
                            {
                                // A respondent with no row in a table gets empty fields for it, so
                                // the later columns in that CSV line stay in place.
                                if (data.Read())
                                {
                                    allValues = new object[data.FieldCount];
                                    data.GetValues(allValues);
                                    writer.Write("," + FormatForCSV(allValues.Skip(1)));
                                }
                                else
                                {
                                    // A table with 4 columns, sys_RespNum included, gets 3 commas
                                    // here. That matches the data branch, which writes a leading
                                    // comma and then 3 fields joined by 2 commas.
                                    writer.Write(new string(',', data.FieldCount - 1));
                                }
                            }
                        }

                        // The dictionary is reused for each respondent; if the same list_name
                        // appears more than once, the last value read wins.
                        clists.Clear();
                        respondentCommand.CommandText = "SELECT `list_name`,`value` FROM " + QuoteIdentifier(strClistTable) + " WHERE `sys_RespNum`=?";
                        using (SQLiteDataReader data = respondentCommand.ExecuteReader())
                        {
                            while (data.Read())
                            {
                                clists[data.GetString(0)] = data.GetString(1);
                            }
                        }
                        // The values are written in header order, and an empty field is left for
                        // any list this respondent has no value for.
                        foreach (string header in clistHeaders)
                        {
                            string value;
                            if (clists.TryGetValue(header, out value))
                            {
                                // List values are quoted with embedded quotes doubled and
                                // newlines replaced, like FormatForCSV.
                                value = Regex.Replace(value, @"(?:\r\n|\n)+", " ").Replace("\"", "\"\"");
                                // List values are always wrapped in quotes, while FormatForCSV
                                // quotes a string only when it contains a comma or a quote.
                                writer.Write(",\"" + value + "\"");
                            }
                            else
                            {
                                writer.Write(",");
                            }
                        }
                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Joins the fields with commas. DBNull gives an empty field, a double is written with
        /// ToFloatingPointString, and any other non-string value uses StringBuilder's default text
        /// for it.
        /// </summary>
        private static string FormatForCSV(IEnumerable<object> row)
        {
            var line = new StringBuilder();
            string separator = "";
            foreach (object fld in row)
            {
                line.Append(separator);
                separator = ",";
                if (fld is DBNull)
                {
                    continue;
                }

                // need to escape fields containing these
                string str = fld as string;
                if (str != null)
                {
                    // newline gets replaced with a space to fit a single line on the page
                    str = Regex.Replace(str, @"(?:\r\n|\n)+", " ");
                    // A quote inside a field is doubled and the field is wrapped in quotes, so a"b
                    // becomes "a""b" and x,y becomes "x,y".
                    if (str.IndexOfAny(new[] { ',', '\"' }) != -1)
                    {
                        line.Append("\"" + str.Replace("\"", "\"\"") + "\"");
                    }
                    else
                    {
                        line.Append(str);
                    }
                }
                else if (fld is double)
                {
                    line.Append(((double)fld).ToFloatingPointString());
                }
                else
                {
                    line.Append(fld);
                }
            }
            return line.ToString();
        }
    }
}
