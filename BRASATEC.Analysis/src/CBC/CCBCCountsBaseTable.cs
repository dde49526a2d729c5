using System.Collections.Generic;
using System.Linq;
using BRASATEC.ZaldeVia;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Weighted counts table: a row per level (or level combination), a column per banner
    /// category, then a missing row and column and a total row and column. Each cell keeps its
    /// data points (value, weight), so proportions are weighted value over weight. Data goes in per
    /// respondent: BeginRespondent, AddCell for each of his cells, EndRespondent. The totals get
    /// every cell's point when the rows and columns are mutually exclusive; a respondent who falls
    /// in several rows (or columns) adds his point to the column (or row) totals only once.
    /// </summary>
    public class CCBCCountsBaseTable
    {
        protected List<CCBCCountsDataPoint>[,] m_aaoCells;
        protected bool m_bMutExclRows;
        protected bool m_bMutExclCols;

        /// <summary>
        /// The pending points of the current respondent for the total column (by row) and the
        /// total row (by column).
        /// </summary>
        protected CCBCCountsDataPoint[] m_apoAddToColTotal;
        protected CCBCCountsDataPoint[] m_apoAddToRowTotal;

        /// <summary>
        /// The current respondent's point when he added no cell, which EndRespondent puts in the
        /// missing cell.
        /// </summary>
        protected CCBCCountsDataPoint m_poMissing;

        private HashSet<int> setRespondentRows = new HashSet<int>();
        private HashSet<int> setRespondentCols = new HashSet<int>();

        public CCBCCountsBaseTable()
        {
            m_bMutExclRows = true;
            m_bMutExclCols = true;
        }

        /// <summary>
        /// All rows, data rows plus the missing and total rows.
        /// </summary>
        public int Rows { get; set; }

        /// <summary>
        /// All columns, data columns plus the missing and total columns.
        /// </summary>
        public int Columns { get; set; }

        public bool IncludeMissingRow { get; set; }

        public bool IncludeMissingColumn { get; set; }

        /// <summary>
        /// The rows (columns) the averages run over: the data rows, and the missing row when it
        /// is included.
        /// </summary>
        public int MaxTableRows { get; set; }

        public int MaxTableColumns { get; set; }

        public int MissingRowIndex { get; set; }

        public int MissingColumnIndex { get; set; }

        public int TotalRowIndex { get; set; }

        public int TotalColumnIndex { get; set; }

        /// <summary>
        /// An empty table of iRows data rows and iColumns data columns.
        /// </summary>
        public void InitTable(int iRows, int iColumns)
        {
            Rows = iRows + 2;
            Columns = iColumns + 2;
            MissingRowIndex = iRows;
            TotalRowIndex = iRows + 1;
            MissingColumnIndex = iColumns;
            TotalColumnIndex = iColumns + 1;
            MaxTableRows = IncludeMissingRow ? iRows + 1 : iRows;
            MaxTableColumns = IncludeMissingColumn ? iColumns + 1 : iColumns;

            m_aaoCells = new List<CCBCCountsDataPoint>[Rows, Columns];
            m_apoAddToColTotal = new CCBCCountsDataPoint[Rows];
            m_apoAddToRowTotal = new CCBCCountsDataPoint[Columns];
            m_poMissing = null;
            m_bMutExclRows = true;
            m_bMutExclCols = true;
        }

        public void BeginRespondent()
        {
            setRespondentRows.Clear();
            setRespondentCols.Clear();
            for (int i = 0; i < m_apoAddToColTotal.Length; i++)
                m_apoAddToColTotal[i] = null;
            for (int i = 0; i < m_apoAddToRowTotal.Length; i++)
                m_apoAddToRowTotal[i] = null;
            m_poMissing = null;
        }

        public void AddCell(int iRow, int iCol, double dValue, double dWeight)
        {
            Add(iRow, iCol, new CCBCCountsDataPoint(dValue, dWeight));

            // A respondent in more than one row (column) means the rows (columns) are not
            // mutually exclusive.
            setRespondentRows.Add(iRow);
            setRespondentCols.Add(iCol);
            if (setRespondentRows.Count > 1)
                m_bMutExclRows = false;
            if (setRespondentCols.Count > 1)
                m_bMutExclCols = false;

            m_apoAddToColTotal[iRow] = new CCBCCountsDataPoint(dValue, dWeight);
            m_apoAddToRowTotal[iCol] = new CCBCCountsDataPoint(dValue, dWeight);
        }

        /// <summary>
        /// Adds the respondent's point once to each total his cells lie in and to the grand total;
        /// with no cell added it goes to the missing cell.
        /// </summary>
        public void EndRespondent(double dValue, double dWeight)
        {
            if (setRespondentRows.Count == 0)
            {
                m_poMissing = new CCBCCountsDataPoint(dValue, dWeight);
                Add(MissingRowIndex, MissingColumnIndex, m_poMissing);
            }
            for (int r = 0; r < m_apoAddToColTotal.Length; r++)
                if (m_apoAddToColTotal[r] != null)
                    Add(r, TotalColumnIndex, m_apoAddToColTotal[r]);
            for (int c = 0; c < m_apoAddToRowTotal.Length; c++)
                if (m_apoAddToRowTotal[c] != null)
                    Add(TotalRowIndex, c, m_apoAddToRowTotal[c]);
            Add(TotalRowIndex, TotalColumnIndex, new CCBCCountsDataPoint(dValue, dWeight));
        }

        private void Add(int iRow, int iCol, CCBCCountsDataPoint oPoint)
        {
            if (m_aaoCells[iRow, iCol] == null)
                m_aaoCells[iRow, iCol] = new List<CCBCCountsDataPoint>();
            m_aaoCells[iRow, iCol].Add(oPoint);
        }

        public double GetCellWeight(int iRow, int iCol)
        {
            return m_aaoCells[iRow, iCol] == null ? 0.0 : m_aaoCells[iRow, iCol].Sum(p => p.Weight);
        }

        public double GetCellWeightedValue(int iRow, int iCol)
        {
            return m_aaoCells[iRow, iCol] == null ? 0.0 : m_aaoCells[iRow, iCol].Sum(p => p.WeightedValue);
        }

        public double GetRowWeightTotal(int iRow)
        {
            return GetCellWeight(iRow, TotalColumnIndex);
        }

        public double GetRowWeightedValueTotal(int iRow)
        {
            return GetCellWeightedValue(iRow, TotalColumnIndex);
        }

        public double GetColWeightTotal(int iCol)
        {
            return GetCellWeight(TotalRowIndex, iCol);
        }

        public double GetColWeightedValueTotal(int iCol)
        {
            return GetCellWeightedValue(TotalRowIndex, iCol);
        }

        public double GetTableWeightTotal()
        {
            return GetCellWeight(TotalRowIndex, TotalColumnIndex);
        }

        public double GetTableWeightedValueTotal()
        {
            return GetCellWeightedValue(TotalRowIndex, TotalColumnIndex);
        }

        /// <summary>
        /// The significance of a chi-square with iDoF degrees of freedom, e.g. "p < .01".
        /// </summary>
        public string LookupChi(double dChiSquare, int iDoF)
        {
            double p = Statistics.ChiSquaredC(dChiSquare, iDoF);
            if (p < 0.01)
                return "p < .01";
            if (p < 0.05)
                return "p < .05";
            if (p < 0.10)
                return "p < .10";
            return "not sig.";
        }
    }
}
