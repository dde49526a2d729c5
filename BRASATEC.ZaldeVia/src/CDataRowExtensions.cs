/*
 * Tests whether a DataRow cell is null (DBNull) or becomes an empty string, addressing the cell by
 * index, name, column, or column plus row version; each NotEmpty overload is the exact negation of
 * its IsEmpty counterpart.
 */
using System.Data;

namespace BRASATEC.ZaldeVia {
    public static class CDataRowExtensions {
        /// <summary>
        /// IsNull или IsEmpty.
        /// </summary>
        public static bool IsEmpty(this DataRow row, int columnIndex) {
            // IsNull runs first, so ToString is called only on a non-null value; a cell holding "
            // " or 0 counts as filled.
            return row.IsNull(columnIndex) || row[columnIndex].ToString() == "";
        }
        public static bool IsEmpty(this DataRow row, string columnName) {
            return row.IsNull(columnName) || row[columnName].ToString() == "";
        }
        public static bool IsEmpty(this DataRow row, DataColumn column) {
            return row.IsNull(column) || row[column].ToString() == "";
        }
        public static bool IsEmpty(this DataRow row, DataColumn column, DataRowVersion version) {
            // Both checks read the requested version, so Original can be empty while Current is
            // filled.
            return row.IsNull(column, version) || row[column, version].ToString() == "";
        }
        /// <summary>
        /// !IsNull && !IsEmpty.
        /// </summary>
        public static bool NotEmpty(this DataRow row, int columnIndex) {
            // A null cell returns false without calling ToString.
            return !row.IsNull(columnIndex) && row[columnIndex].ToString() != "";
        }
        public static bool NotEmpty(this DataRow row, string columnName) {
            return !row.IsNull(columnName) && row[columnName].ToString() != "";
        }
        public static bool NotEmpty(this DataRow row, DataColumn column) {
            return !row.IsNull(column) && row[column].ToString() != "";
        }
        public static bool NotEmpty(this DataRow row, DataColumn column, DataRowVersion version) {
            return !row.IsNull(column, version) && row[column, version].ToString() != "";
        }
    }
}
