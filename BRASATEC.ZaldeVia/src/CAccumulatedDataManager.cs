using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The study's accumulated respondent data as the analysis settings see it: its columns, their data
    /// information and its segment variables. It reads the open respondents data table
    /// (RespondentsDataTable.ActiveRespondentsDataTable) and, when none is open, opens the study's data file
    /// for the query.
    /// </summary>
    public class CAccumulatedDataManager
    {
        private static T Query<T>(Func<RespondentsDataTable, T> oQuery)
        {
            RespondentsDataTable oActive = RespondentsDataTable.ActiveRespondentsDataTable;
            if (oActive != null)
            {
                return oQuery(oActive);
            }

            using (RespondentsDataTable oTable = RespondentsDataTable.GetRespondentsDataTable())
            {
                return oQuery(oTable);
            }
        }

        /// <summary>
        /// Every column of the data, in data order.
        /// </summary>
        public List<DataColumn> GetAllDataColumns()
        {
            return Query(t => t.Schema.Columns.Cast<DataColumn>().ToList());
        }

        /// <summary>
        /// The column of that name, or null when the data has none.
        /// </summary>
        public DataColumn GetColumn(string strName)
        {
            if (String.IsNullOrEmpty(strName))
            {
                return null;
            }

            return Query(t => t.Schema.Columns.Contains(strName) ? t.Schema.Columns[strName] : null);
        }

        /// <summary>
        /// The data information (type and owner) of the columns, keyed by column name; oSymbols are the
        /// upload symbols that claim columns (null: the study's own).
        /// </summary>
        public Dictionary<string, CDataInfo> GetDataInfo(IEnumerable<CUploadSymbol> oSymbols)
        {
            return Query(t => t.GetDataInfo(oSymbols));
        }

        public IEnumerable<CSegmentVariable> GetSegmentVariables()
        {
            return Query(t => t.SegmentVariables.ToList());
        }
    }
}
