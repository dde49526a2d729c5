/*
 * Holds a counts table of weighted data points per cell and derives proportions, averages of
 * proportions and chi-square statistics from it. Each proportion divides a weighted-value total by
 * a weight total taken from the base class, and returns double.MinValue as a marker when the
 * weight is zero. The average and chi-square loops skip any cell or margin carrying that marker.
 * Interactions selects one of two chi-square models. With 1 the rows are tested against a single
 * proportion. With 2 a column is first reshaped into a second table by ComputeLogicalTable, then
 * tested with a row-average times column-average model.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC.Analysis.CBC;
    using System;
    using System.Linq;

    public class CCBCCountsMathTable : CCBCCountsBaseTable
    {
        /// <summary>
        /// Number of levels that ComputeLogicalTable divides the data-row count by when reshaping a
        /// column; a value of zero makes that integer division throw.
        /// </summary>
        public int AttLevels { get; set; }

        /// <summary>
        /// Selects the chi-square model in both ComputeChiSquare overloads: 1 for the
        /// single-proportion test, 2 for the reshaped two-way test. Any other value returns 0, with
        /// iDoF 0 and an empty significance.
        /// </summary>
        public int Interactions { get; set; }

        public string Description { get; set; }

        public CCBCCountsMathTable()
            : base()
        {
            this.AttLevels = 0;
            this.Interactions = 0;
            this.Description = "";
        }

        /// <summary>
        /// Copies another table so that this table's cells can be changed without touching the
        /// source's cell lists.
        /// </summary>
        public CCBCCountsMathTable(CCBCCountsMathTable other)
        {
            this.AttLevels = other.AttLevels;
            this.Interactions = other.Interactions;
            this.Description = other.Description;

            this.Rows = other.Rows;
            this.Columns = other.Columns;
            // Allocates a fresh grid of the source's Rows by Columns size; cells that are null in
            // the source stay null here.
            this.m_aaoCells = new System.Collections.Generic.List<CCBCCountsDataPoint>[this.Rows, this.Columns];
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Columns; j++)
                {
                    System.Collections.Generic.List<CCBCCountsDataPoint> oCell = other.m_aaoCells[i, j];
                    if (oCell != null)
                    {
                        // Each point is copied into a new list through the CCBCCountsDataPoint
                        // copy constructor, so adding to or removing from this cell does not alter
                        // the source's list.
                        System.Collections.Generic.List<CCBCCountsDataPoint> oCellCopy = oCell.Select<CCBCCountsDataPoint, CCBCCountsDataPoint>(oPoint => new CCBCCountsDataPoint(oPoint)).ToList<CCBCCountsDataPoint>();
                        this.m_aaoCells[i, j] = oCellCopy;
                    }
                }
            }

            // The remaining members are assigned as they stand, with no further copying in this
            // constructor.
            this.IncludeMissingColumn = other.IncludeMissingColumn;
            this.IncludeMissingRow = other.IncludeMissingRow;
            this.m_bMutExclCols = other.m_bMutExclCols;
            this.m_bMutExclRows = other.m_bMutExclRows;
            this.m_apoAddToColTotal = other.m_apoAddToColTotal;
            this.m_apoAddToRowTotal = other.m_apoAddToRowTotal;
            this.m_poMissing = other.m_poMissing;
            this.MaxTableColumns = other.MaxTableColumns;
            this.MaxTableRows = other.MaxTableRows;
            this.MissingColumnIndex = other.MissingColumnIndex;
            this.MissingRowIndex = other.MissingRowIndex;
            this.TotalColumnIndex = other.TotalColumnIndex;
            this.TotalRowIndex = other.TotalRowIndex;
        }

        /// <summary>
        /// Weighted value over weight of one cell, e.g. a weighted value of 12 over a weight of 40
        /// gives 0.3. A zero weight returns double.MinValue, which callers compare against instead
        /// of dividing.
        /// </summary>
        public double GetCellProportion(int iRow, int iCol)
        {
            double val = GetCellWeight(iRow, iCol);
            return val != 0 ? (GetCellWeightedValue(iRow, iCol)) / val : double.MinValue;
        }

        /// <summary>
        /// Same ratio over a whole row's totals, with the same double.MinValue marker for zero
        /// weight.
        /// </summary>
        public double GetRowProportion(int iRow)
        {
            double val = GetRowWeightTotal(iRow);
            return val != 0 ? (GetRowWeightedValueTotal(iRow)) / val : double.MinValue;
        }

        /// <summary>
        /// Same ratio over a whole column's totals.
        /// </summary>
        public double GetColProportion(int iCol)
        {
            double val = GetColWeightTotal(iCol);
            return val != 0 ? (GetColWeightedValueTotal(iCol)) / val : double.MinValue;
        }

        /// <summary>
        /// Ratio of the table's weighted-value total to its weight total, computed without the
        /// double.MinValue check used by the cell, row and column versions.
        /// </summary>
        public double GetTableProportion()
        {
            return GetTableWeightedValueTotal() / GetTableWeightTotal();
        }

        /// <summary>
        /// Unweighted mean of the cell proportions across one row, skipping cells marked
        /// double.MinValue; e.g. proportions 0.2 and 0.4 plus one empty cell give (0.2 + 0.4) / 2 =
        /// 0.3. Returns double.MinValue if no cell in the row has weight.
        /// </summary>
        public double GetRowProportionAverage(int iRow)
        {
            int cnt = 0;
            double sum = 0;
            // The scan runs to MaxTableColumns rather than Columns, so its range follows that
            // property.
            for (int i = 0; i < this.MaxTableColumns; i++)
            {
                double cellval = GetCellProportion(iRow, i);
                if (cellval != double.MinValue)
                {
                    sum += cellval;
                    cnt++;
                }
            }
            return cnt != 0 ? sum / cnt : double.MinValue;
        }

        /// <summary>
        /// Column counterpart of GetRowProportionAverage, scanning rows up to MaxTableRows.
        /// </summary>
        public double GetColProportionAverage(int iCol)
        {
            int cnt = 0;
            double sum = 0;
            for (int i = 0; i < this.MaxTableRows; i++)
            {
                double cellval = GetCellProportion(i, iCol);
                if (cellval != double.MinValue)
                {
                    sum += cellval;
                    cnt++;
                }
            }
            return cnt != 0 ? sum / cnt : double.MinValue;
        }

        /// <summary>
        /// Mean of every non-empty cell proportion in the table, each cell counting once regardless
        /// of its weight; the two-way chi-square model uses it as the grand average.
        /// </summary>
        public double GetTableProportionAverage()
        {
            double sum = 0;
            int cnt = 0;

            for (int i = 0; i < this.MaxTableRows; i++)
            {
                for (int j = 0; j < this.MaxTableColumns; j++)
                {
                    double cellval = GetCellProportion(i, j);
                    if (cellval != double.MinValue)
                    {
                        sum += cellval;
                        cnt++;
                    }
                }
            }
            return cnt != 0 ? sum / cnt : double.MinValue;
        }

        /// <summary>
        /// Chi-square for the single column iCol. bWarning reports that some evaluated cell had an
        /// expected value below 5. iDoF holds the degrees of freedom, or 0 when they are not
        /// positive. strSignificance holds the LookupChi text, left empty when iDoF is 0.
        /// </summary>
        public double ComputeChiSquare(int iCol, out bool bWarning, out int iDoF, out string strSignificance)
        {
            bWarning = false;
            double dChiSquare = 0;
            iDoF = 0;
            strSignificance = "";
            // Compute based on columns
            if (this.Interactions == 1)
            {
                double ColProp = GetColProportion(iCol);
                if (ColProp == double.MinValue)
                {
                    return 0;
                }

                // Only rows before MissingRowIndex are tested, and rows whose cell in this column
                // has no weight are skipped.
                for (int i = 0; i < this.MissingRowIndex; i++)
                {
                    if (GetCellProportion(i, iCol) != double.MinValue)
                    {
                        bool bCheck = true;
                        double observed = GetCellWeightedValue(i, iCol);
                        // Expected weighted value if this cell followed the column's overall
                        // proportion, e.g. a column proportion of 0.25 and a cell weight of 40
                        // give 10.
                        double expected = ColProp * GetCellWeight(i, iCol);
                        // Cells with an expected value of 1 or less add nothing to the sum but
                        // still set bWarning, because bCheck stays true. Cells between 1 and 5 add
                        // to the sum and also warn.
                        if (expected > 1)
                        {
                            if (expected >= 5)
                            {
                                bCheck = false;
                            }
                            dChiSquare += Math.Pow(expected - observed, 2) / expected;
                        }
                        // Once set, bWarning stays true for the rest of the loop.
                        if (!bWarning)
                        {
                            bWarning = bCheck;
                        }
                    }
                }

                // Starts at Rows − 3 and subtracts one for each tested row without weight; e.g.
                // Rows 7 with one empty row gives 7 − 3 − 1 = 3.
                iDoF = this.Rows - 3;
                for (int ri = 0; ri < this.MissingRowIndex; ri++)
                {
                    if (GetCellProportion(ri, iCol) == double.MinValue)
                    {
                        --iDoF;
                    }
                }

                if (iDoF > 0)
                {
                    strSignificance = LookupChi(dChiSquare, iDoF);
                }
                else
                {
                    iDoF = 0;
                }
            }
            else if (this.Interactions == 2)
            {
                // Two-way case: the column is reshaped into a new table, with the missing row and
                // column turned off, before testing.
                CCBCCountsMathTable oMathCounts = new CCBCCountsMathTable();
                oMathCounts.IncludeMissingRow = false;
                oMathCounts.IncludeMissingColumn = false;
                oMathCounts.AttLevels = this.AttLevels;
                ComputeLogicalTable(oMathCounts, iCol);
                double tableavg = oMathCounts.GetTableProportionAverage();
                if (tableavg == double.MinValue)
                {
                    return 0;
                }

                // The last two rows and columns of the reshaped table take no part in the test,
                // and whole rows or columns without weighted cells are skipped.
                for (int i = 0; i < oMathCounts.Rows - 2; i++)
                {
                    double rowavg = oMathCounts.GetRowProportionAverage(i);
                    if (rowavg != double.MinValue)
                    {
                        for (int j = 0; j < oMathCounts.Columns - 2; j++)
                        {
                            double colavg = oMathCounts.GetColProportionAverage(j);
                            if (colavg != double.MinValue)
                            {
                                bool bCheck = true;
                                double observed = oMathCounts.GetCellWeightedValue(i, j);
                                // The expected value scales the cell weight by its row and column
                                // averages relative to the grand average; e.g. weight 20, row
                                // average 0.3, column average 0.5 and table average 0.25 give 20 ×
                                // 0.3 × 0.5 / 0.25 = 12.
                                double expected = (oMathCounts.GetCellWeight(i, j) * rowavg * colavg) / tableavg;
                                if (expected > 1)
                                {
                                    if (expected >= 5)
                                    {
                                        bCheck = false;
                                    }
                                    dChiSquare += Math.Pow(expected - observed, 2) / expected;
                                }
                                if (!bWarning)
                                {
                                    bWarning = bCheck;
                                }
                            }
                        }
                    }
                }
                // Degrees of freedom are (data rows − 1) × (data columns − 1) of the reshaped
                // table, less one per empty row or column. E.g. a 5 by 6 table (3 by 4 data) with
                // one empty column gives 2 × 2 = 4.
                int iCountRows = oMathCounts.Rows - 3;
                int iCountCols = oMathCounts.Columns - 3;
                for (int ri = 0; ri < oMathCounts.Rows - 2; ri++)
                {
                    if (oMathCounts.GetRowProportionAverage(ri) == double.MinValue)
                    {
                        --iCountRows;
                    }
                }
                for (int rc = 0; rc < oMathCounts.Columns - 2; rc++)
                {
                    if (oMathCounts.GetColProportionAverage(rc) == double.MinValue)
                    {
                        --iCountCols;
                    }
                }
                // Significance is looked up only when both factors stay positive; otherwise iDoF
                // is reset to 0 and the text stays empty.
                if (iCountRows > 0 && iCountCols > 0)
                {
                    iDoF = iCountRows * iCountCols;
                    strSignificance = LookupChi(dChiSquare, iDoF);
                }
                else
                {
                    iDoF = 0;
                }
            }
            return dChiSquare;
        }

        /// <summary>
        /// Row-based counterpart of the column overload. With Interactions 1 it tests each row's
        /// total against the table-wide proportion; with 2 it reshapes the total column. The out
        /// parameters have the same meaning.
        /// </summary>
        public double ComputeChiSquare(out bool bWarning, out int iDoF, out string strSignificance)
        {
            bWarning = false;
            double dChiSquare = 0;
            iDoF = 0;
            strSignificance = "";
            // Compute based on rows
            if (this.Interactions == 1)
            {
                double TableProp = GetTableProportion();
                // With no usable table proportion to compare against, the result is 0, with iDoF 0
                // and no significance.
                if (TableProp == double.MinValue || TableProp == 0)
                {
                    return 0;
                }

                // The missing and total rows are left out.
                for (int i = 0; i < this.MissingRowIndex; i++)
                {
                    if (GetRowProportion(i) != double.MinValue)
                    {
                        bool bCheck = true;
                        double observed = GetRowWeightedValueTotal(i);
                        // E.g. a row weight of 50 and a table proportion of 0.2 give an expected
                        // 10, set against the row's observed weighted total.
                        double expected = GetRowWeightTotal(i) * TableProp;
                        if (expected > 1)
                        {
                            if (expected >= 5)
                            {
                                bCheck = false;
                            }
                            dChiSquare += Math.Pow(expected - observed, 2) / expected;
                        }
                        if (!bWarning)
                        {
                            bWarning = bCheck;
                        }
                    }
                }

                // Same degrees-of-freedom rule as the column overload: start from Rows − 3 and
                // subtract one per tested row without weight.
                iDoF = this.Rows - 3;
                for (int ri = 0; ri < this.MissingRowIndex; ri++)
                {
                    if (GetRowProportion(ri) == double.MinValue)
                    {
                        --iDoF;
                    }
                }

                if (iDoF > 0)
                {
                    strSignificance = LookupChi(dChiSquare, iDoF);
                }
                else
                {
                    iDoF = 0;
                }
            }
            else if (this.Interactions == 2)
            {
                CCBCCountsMathTable oMathCounts = new CCBCCountsMathTable();
                oMathCounts.IncludeMissingRow = false;
                oMathCounts.IncludeMissingColumn = false;
                // The total column is reshaped here, so the result covers the whole table rather
                // than one column.
                ComputeLogicalTable(oMathCounts, this.TotalColumnIndex);
                double tableavg = oMathCounts.GetTableProportionAverage();
                // A zero grand average would divide every expected value by zero, so the method
                // returns 0 first.
                if (tableavg == double.MinValue || tableavg == 0)
                {
                    return 0;
                }

                for (int i = 0; i < oMathCounts.Rows - 2; i++)
                {
                    double rowavg = oMathCounts.GetRowProportionAverage(i);
                    if (rowavg != double.MinValue)
                    {
                        for (int j = 0; j < oMathCounts.Columns - 2; j++)
                        {
                            double colavg = oMathCounts.GetColProportionAverage(j);
                            if (colavg != double.MinValue)
                            {
                                bool bCheck = true;
                                double observed = oMathCounts.GetCellWeightedValue(i, j);
                                double expected = (oMathCounts.GetCellWeight(i, j) * rowavg * colavg) / tableavg;
                                if (expected > 1)
                                {
                                    if (expected >= 5)
                                    {
                                        bCheck = false;
                                    }
                                    dChiSquare += Math.Pow(expected - observed, 2) / expected;
                                }
                                if (!bWarning)
                                {
                                    bWarning = bCheck;
                                }
                            }
                        }
                    }
                }
                int iCountRows = oMathCounts.Rows - 3;
                int iCountCols = oMathCounts.Columns - 3;
                for (int ri = 0; ri < oMathCounts.Rows - 2; ri++)
                {
                    if (oMathCounts.GetRowProportionAverage(ri) == double.MinValue)
                    {
                        --iCountRows;
                    }
                }
                for (int rc = 0; rc < oMathCounts.Columns - 2; rc++)
                {
                    if (oMathCounts.GetColProportionAverage(rc) == double.MinValue)
                    {
                        --iCountCols;
                    }
                }
                if (iCountRows > 0 && iCountCols > 0)
                {
                    iDoF = iCountRows * iCountCols;
                    strSignificance = LookupChi(dChiSquare, iDoF);
                }
                else
                {
                    iDoF = 0;
                }
            }
            return dChiSquare;
        }

        /// <summary>
        /// Chi-square of independence over this table's own rows and columns, without reshaping. It
        /// is computed only when both rows and columns are mutually exclusive; otherwise
        /// strSignificance carries an explanation and the result is 0.
        /// </summary>
        public double ComputeBetweenGroupChiSquare(out bool bWarning, out int iDoF, out string strSignificance)
        {
            bWarning = false;
            double dChiSquare = 0;
            iDoF = 0;
            strSignificance = "";
            double TableProp = GetTableProportion();
            if (TableProp == double.MinValue || TableProp == 0)
            {
                return 0;
            }

            if (!this.m_bMutExclRows || !this.m_bMutExclCols)
            {
                strSignificance = "Chi-Square could not be computed because the banner is not mutually exclusive.";
                return 0;
            }

            // Cells are tested only before the missing row and the missing column, skipping rows
            // and columns without weight.
            for (int i = 0; i < this.MissingRowIndex; i++)
            {
                double dRowProp = GetRowProportion(i);
                if (dRowProp != double.MinValue)
                {
                    for (int j = 0; j < this.MissingColumnIndex; j++)
                    {
                        double dColProp = GetColProportion(j);
                        if (dColProp != double.MinValue)
                        {
                            bool bCheck = true;
                            // The observed value is summed straight from the cell's data points,
                            // with a null cell counting as 0.
                            double observed = this.m_aaoCells[i, j] != null ? this.m_aaoCells[i, j].Sum(cd => cd.WeightedValue) : 0;
                            // The expected value is the cell weight times the row and column
                            // proportions, divided by the table proportion; e.g. weight 30, row
                            // 0.4, column 0.5 and table 0.3 give 30 × 0.4 × 0.5 / 0.3 = 20.
                            double expected = GetCellWeight(i, j) * dRowProp * dColProp / TableProp;
                            if (expected > 1)
                            {
                                if (expected >= 5)
                                {
                                    bCheck = false;
                                }
                                dChiSquare += Math.Pow(expected - observed, 2) / expected;
                            }
                            if (!bWarning)
                            {
                                bWarning = bCheck;
                            }
                        }
                    }
                }
            }
            // Degrees of freedom count every row and column except the last two, less one per row
            // or column without weight, then multiply the two counts.
            int iCountRows = this.Rows - 3;
            int iCountCols = this.Columns - 3;
            for (int ri = 0; ri < this.Rows - 2; ri++)
            {
                if (GetRowProportion(ri) == double.MinValue)
                {
                    --iCountRows;
                }
            }
            for (int rc = 0; rc < this.Columns - 2; rc++)
            {
                if (GetColProportion(rc) == double.MinValue)
                {
                    --iCountCols;
                }
            }
            if (iCountRows > 0 && iCountCols > 0)
            {
                iDoF = iCountRows * iCountCols;
                strSignificance = LookupChi(dChiSquare, iDoF);
            }
            else
            {
                iDoF = 0;
            }
            return dChiSquare;
        }

        /// <summary>
        /// Fills oCountsTable by laying the data rows of one column of this table into a grid in
        /// row-major order. Source row r lands at row r / (oCountsTable.Columns − 2) and at column
        /// r modulo that width; e.g. with 3 grid columns, source row 4 goes to row 1, column 1.
        /// </summary>
        public void ComputeLogicalTable(CCBCCountsMathTable oCountsTable, int iCol)
        {
            // Columns at or beyond the missing column index fall back to the total column.
            if (iCol < this.MissingColumnIndex)
            {
                // Integer division drops leftover data rows, so only as many source rows are read
                // as the grid has data cells.
                oCountsTable.InitTable(this.AttLevels, (this.Rows - 2) / this.AttLevels);
                int r = 0;
                for (int j = 0; j < oCountsTable.Rows - 2; j++)
                {
                    for (int k = 0; k < oCountsTable.Columns - 2; k++)
                    {
                        // An empty source cell adds nothing but still advances r, so the later
                        // rows land in their proper grid positions.
                        var cd = m_aaoCells[r, iCol] ?? new System.Collections.Generic.List<CCBCCountsDataPoint>();
                        foreach (CCBCCountsDataPoint oCCBCPoint in cd)
                        {
                            // Each data point is added as its own respondent, bracketed by
                            // BeginRespondent and EndRespondent.
                            oCountsTable.BeginRespondent();
                            oCountsTable.AddCell(j, k, oCCBCPoint.Value, oCCBCPoint.Weight);
                            oCountsTable.EndRespondent(oCCBCPoint.Value, oCCBCPoint.Weight);
                        }
                        r++;
                    }
                }
            }
            else
            {
                // Same layout as the branch above, read from the total column.
                oCountsTable.InitTable(this.AttLevels, (this.Rows - 2) / this.AttLevels);
                int r = 0;
                for (int j = 0; j < oCountsTable.Rows - 2; j++)
                {
                    for (int k = 0; k < oCountsTable.Columns - 2; k++)
                    {
                        var cd = m_aaoCells[r, this.TotalColumnIndex] ?? new System.Collections.Generic.List<CCBCCountsDataPoint>();
                        foreach (CCBCCountsDataPoint oCCBCPoint in cd)
                        {
                            oCountsTable.BeginRespondent();
                            oCountsTable.AddCell(j, k, oCCBCPoint.Value, oCCBCPoint.Weight);
                            oCountsTable.EndRespondent(oCCBCPoint.Value, oCCBCPoint.Weight);
                        }
                        r++;
                    }
                }
            }
        }
    }
}
