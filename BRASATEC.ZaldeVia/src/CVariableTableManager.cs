/*
 * Creates empty DataTable schemas for merged and segment variables, and fills a per-segment table
 * from a segment variable's categories. Both variable tables key on a unique, non-null name
 * column, so adding a second row with the same name throws. The segment variable table also has a
 * Boolean isweight column.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BRASATEC.ZaldeVia
{
    class CVariableTableManager
    {
        public const string MergedVariableTableName = "merged_vars";
        public const string SegmentVariableTableName = "segment_vars";
        public const string SegmentTablePrefix = "__";

        public static DataTable MakeMergedVariableTable()
        {
            DataTable oVariablesTable = new DataTable(MergedVariableTableName);
            DataColumn dcNameColumn = oVariablesTable.Columns.Add("name", typeof(string));
            dcNameColumn.Unique = true;
            dcNameColumn.AllowDBNull = false;
            oVariablesTable.PrimaryKey = new DataColumn[] { dcNameColumn };

            return oVariablesTable;
        }

        public static DataTable MakeSegmentVariableTable()
        {
            DataTable oVariablesTable = new DataTable(SegmentVariableTableName);
            DataColumn dcNameColumn = oVariablesTable.Columns.Add("name", typeof(string));
            dcNameColumn.Unique = true;
            dcNameColumn.AllowDBNull = false;
            oVariablesTable.PrimaryKey = new DataColumn[] { dcNameColumn };
            oVariablesTable.Columns.Add("isweight", typeof(Boolean));

            return oVariablesTable;
        }

        public static DataTable MakeNamedSegmentTable(CSegmentVariable oSegVar)
        {
            // The table name is the prefix plus the segment name, for example "__region" for a
            // segment named region.
            DataTable oNamedSegmentTable = new DataTable(SegmentTablePrefix + oSegVar.Name);
            oNamedSegmentTable.Columns.Add("filter", typeof(string));
            // The value column takes its type from DataType, which must hold a Type at run time
            // for this cast to succeed.
            oNamedSegmentTable.Columns.Add("value", (Type)oSegVar.DataType);

            // BeginLoadData suspends notifications, index maintenance and constraints until
            // EndLoadData is called.
            oNamedSegmentTable.BeginLoadData();

            // Each category becomes one row, with its key in filter and its value in value.
            foreach (KeyValuePair<string, ValueType> Category in oSegVar.Categories)
            {
                oNamedSegmentTable.Rows.Add(new object[] { Category.Key, Category.Value});
            }

            oNamedSegmentTable.EndLoadData();
            return oNamedSegmentTable;
        }

        
    }
}
