/*
 * Collects report output in memory as a list of sheets, each a list of rows of cell objects, and
 * renders it as tab-separated text. Callers start with BeginWriting, which discards earlier
 * sheets. Write then appends a cell to the last row of the last sheet, and LineFeed starts new
 * rows. AddTab opens a further sheet, which later writes go to. Writing before any sheet exists
 * creates an untitled one, so no call order is strictly required. Write accepts alignment, font
 * and cell styles but does not keep them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// An IReportGrid kept in memory: sheets of rows of cell values, for reports that are shown
    /// later or only read back (e.g. one report per interaction-search scenario).
    /// </summary>
    public class ReportGridData : IReportGrid
    {
        public class Sheet
        {
            public string Title { get; set; }
            public List<List<object>> Rows { get; private set; }

            public Sheet(string strTitle)
            {
                Title = strTitle;
                // Every sheet starts with one empty row, and rows are only ever appended, so the
                // last row that Write adds to always exists.
                Rows = new List<List<object>> { new List<object>() };
            }
        }

        private readonly List<Sheet> lstSheets = new List<Sheet>();

        public ReportGridData()
        {
            Precision = 5;
        }

        public IList<Sheet> Sheets
        {
            get { return lstSheets; }
        }

        public int Precision { get; set; }

        private Sheet Current
        {
            get
            {
                // Creates an untitled sheet on first use, so Write or LineFeed called before
                // BeginWriting or AddTab still has a target.
                if (lstSheets.Count == 0)
                    AddTab();
                return lstSheets[lstSheets.Count - 1];
            }
        }

        public void Clear()
        {
            lstSheets.Clear();
        }

        public void BeginWriting(bool bAddTab, string strTitle = "")
        {
            lstSheets.Clear();
            if (bAddTab)
                AddTab(!string.IsNullOrEmpty(strTitle) ? strTitle : "Summary");
        }

        public void AddTab(string strTitle = "")
        {
            lstSheets.Add(new Sheet(strTitle));
        }

        public void Write(object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.None)
        {
            Sheet s = Current;
            s.Rows[s.Rows.Count - 1].Add(obj);
        }

        public void Write()
        {
            Write(null);
        }

        public void LineFeed(int iNumRows = 1)
        {
            Sheet s = Current;
            // A count of zero or less adds no rows. Each call leaves an empty row at the end,
            // which ToString prints as a blank line until something is written into it.
            for (int i = 0; i < iNumRows; i++)
                s.Rows.Add(new List<object>());
        }

        public void FinishedWriting()
        {
        }

        /// <summary>
        /// The sheets as tab-separated text, numbers rounded to Precision places.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Sheet s in lstSheets)
            {
                if (!string.IsNullOrEmpty(s.Title))
                    sb.AppendLine(s.Title);
                foreach (List<object> row in s.Rows)
                    sb.AppendLine(string.Join("\t", row.Select(FormatCell)));
            }
            return sb.ToString();
        }

        private string FormatCell(object o)
        {
            // Only doubles are rounded: with Precision 5, 0.1234567 prints as 0.12346, using the
            // current culture's decimal separator. Other types go through Convert.ToString
            // unrounded, and a null cell becomes an empty field.
            if (o is double)
                return ((double)o).ToString("F" + Precision, CultureInfo.CurrentCulture);
            return Convert.ToString(o, CultureInfo.CurrentCulture) ?? "";
        }
    }
}
