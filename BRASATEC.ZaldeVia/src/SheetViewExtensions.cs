/*
 * Writes a sheet view to a CSV file row by row, skipping columns listed in the optional exclusion
 * list and overwriting any existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FarPoint.Win.Spread;
using BRASATEC.ZaldeVia;

namespace BRASATEC.ZaldeVia
{
    internal static class SheetViewExtensions
    {
        public static void WriteToCsv(this SheetView oSheet, string fileName, List<int> lstExcludedColumns = null)
        {
            using (StreamWriter oWriter = new StreamWriter(fileName))
            {
                for (int iRow = 0; iRow < oSheet.RowCount; iRow++)
                {
                    // Empty before the first written cell, so commas go only between kept columns
                    // and an excluded first column leaves no leading comma.
                    String sComma = "";
                    for (int iCol = 0; iCol < oSheet.ColumnCount; iCol++)
                    {
                        if (lstExcludedColumns == null || !lstExcludedColumns.Contains(iCol))
                        {
                            oWriter.Write(sComma);
                            double lVal;
                            // A value that parses as a double is written as the parsed number; any
                            // other, including null or empty, is passed to
                            // GlobalMethods.FormatCsvString.
                            if (Double.TryParse(Convert.ToString(oSheet.Cells[iRow, iCol].Value), out lVal))
                            {
                                oWriter.Write(lVal);
                            }
                            else
                            {
                                oWriter.Write(GlobalMethods.FormatCsvString(Convert.ToString(oSheet.Cells[iRow, iCol].Value)));
                            }
                            sComma = ",";
                        }
                    }
                    oWriter.WriteLine();
                }
            }
        }
    }
}
