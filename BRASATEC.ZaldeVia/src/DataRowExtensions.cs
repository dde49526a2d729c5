/*
 * Adds empty checks to DataRow for each way of naming a column. A cell is empty when it is DBNull
 * or its ToString gives an empty string, and NotEmpty is the exact opposite of IsEmpty.
 */
using System.Data;

namespace BRASATEC.ZaldeVia {
public static class DataRowExtensions {
	/// <summary>
	/// IsNull is checked first. A cell that holds spaces or 0 is not empty, and only DBNull and
	/// values whose text is empty count.
	/// </summary>
	public static bool IsEmpty(this DataRow row, int columnIndex) {
		return row.IsNull(columnIndex) || row[columnIndex].ToString() == "";
	}
	public static bool IsEmpty(this DataRow row, string columnName) {
		return row.IsNull(columnName) || row[columnName].ToString() == "";
	}
	public static bool IsEmpty(this DataRow row, DataColumn column) {
		return row.IsNull(column) || row[column].ToString() == "";
	}
	public static bool IsEmpty(this DataRow row, DataColumn column, DataRowVersion version) {
		return row.IsNull(column, version) || row[column, version].ToString() == "";
	}
	public static bool NotEmpty(this DataRow row, int columnIndex) {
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
