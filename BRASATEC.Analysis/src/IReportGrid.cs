using System.Drawing;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// A report written cell by cell: Write fills the next cell of the current row, LineFeed
    /// starts new rows, AddTab starts a new sheet.
    /// </summary>
    public interface IReportGrid
    {
        void Clear();

        void BeginWriting(bool bAddTab, string strTitle = "");

        void AddTab(string strTitle = "");

        void Write(object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.None);

        /// <summary>
        /// Leaves the next cell empty.
        /// </summary>
        void Write();

        void LineFeed(int iNumRows = 1);

        void FinishedWriting();

        /// <summary>
        /// Decimal places used for numbers.
        /// </summary>
        int Precision { get; }
    }
}
