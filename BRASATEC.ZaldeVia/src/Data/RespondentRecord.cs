/*
 * Holds one respondent's row as an array of strings and reads it back as typed values, using the
 * owning respondents table's schema to map a column name or ordinal to a slot. Each column
 * accessor resolves a DataColumn from the schema, and GetDataIndex turns that column into an index
 * into Data. Data must therefore be set, and be long enough for every data_index, before any read
 * or write. Typed getters either throw on missing or bad text, return a nullable null, or return
 * DBNull.Value; GetNonNullString returns an empty string instead. The numbering properties pick
 * the respondent's displayed number from the internal number, the sequential number or a chosen
 * field.
 */
using System;
using System.Data;

namespace BRASATEC.ZaldeVia.Data
{
    public class RespondentRecord
    {
        /// <summary>
        /// The table supplies only the schema here; the values themselves live in Data, which is
        /// assigned from outside.
        /// </summary>
        private readonly RespondentsDataTable m_dataTable;

        internal RespondentRecord(RespondentsDataTable dataTable)
        {
            m_dataTable = dataTable;
        }

        public ERespondentNumbering.Enum Numbering { get; set; }

        public string NumberingField { get; set; }

        /// <summary>
        /// Raw text per column, placed by each column's "data_index" extended property rather than
        /// by its ordinal; null means no value was recorded.
        /// </summary>
        internal string[] Data { get; set; }

        public DataTable Schema
        {
            get { return m_dataTable.Schema; }
        }

        /// <summary>
        /// Data holds only strings, so the integer is stored as its ToString text; for example, 42
        /// is stored as "42".
        /// </summary>
        internal void PutValue(string columnName, int value)
        {
            PutValue(columnName, value.ToString());
        }

        internal void PutValue(string columnName, string value)
        {
            // DataColumnCollection returns null for an unknown name, so a misspelled column fails
            // later inside GetDataIndex with a NullReferenceException.
            PutValue(m_dataTable.Schema.Columns[columnName], value);
        }

        internal void PutValue(int ordinal, string value)
        {
            PutValue(m_dataTable.Schema.Columns[ordinal], value);
        }

        private void PutValue(DataColumn column, string value)
        {
            Data[GetDataIndex(column)] = value;
        }

        public Int64 RespondentNumberingValueInt64
        {
            get
            {
                // INTERNAL gives sys_RespNum and SEQUENTIAL gives the position in the view. Any
                // other mode reads NumberingField, which must exist in the schema and hold a
                // non-null value that parses as Int64. For example, a field holding "1005" yields
                // 1005, and a null entry raises the second exception.
                switch (Numbering)
                {
                    case ERespondentNumbering.Enum.INTERNAL: return InternalRespondentNumber;
                    case ERespondentNumbering.Enum.SEQUENTIAL: return SequentialRespondentNumber;
                }

                if (!Schema.Columns.Contains(NumberingField))
                    throw new Exception("The field name '" + NumberingField + "' does not exist, which has been chosen as the respondent numbering method.");

                if (IsNull(NumberingField))
                    throw new Exception("The respondent with internal respondent number '" + GetString("sys_RespNum") + "' does not have a response recorded for the data field (" + NumberingField + ") which has been chosen as the respondent numbering method.");

                return GetInt64(NumberingField);
            }
        }

        public string RespondentNumberingValueString
        {
            get
            {
                // Unlike the Int64 version, a missing value in the chosen field yields "" rather
                // than an exception.
                switch (Numbering)
                {
                    case ERespondentNumbering.Enum.INTERNAL: return GetString("sys_RespNum");
                    case ERespondentNumbering.Enum.SEQUENTIAL: return SequentialRespondentNumber.ToString();
                }

                // macro crosstab uses it, and considers it as INTERNAL.
                if (NumberingField == "sys_SequentialRespNum")
                    return SequentialRespondentNumber.ToString();

                if (!Schema.Columns.Contains(NumberingField))
                    throw new Exception("The field name '" + NumberingField + "' does not exist, which has been chosen as the respondent numbering method.");

                return GetNonNullString(NumberingField);
            }
        }

        public Int64 InternalRespondentNumber
        {
            // Parsed from sys_RespNum on every read; Int64.Parse throws if that text is null or
            // not an integer.
            get { return GetInt64("sys_RespNum"); }
        }

        /// <summary>
        /// Not stored in Data; the view sets it from the respondent's 1-based position each time it
        /// hands out the record.
        /// </summary>
        public Int64 SequentialRespondentNumber { get; set; }

        public bool IsNull(string columnName)
        {
            return IsNull(m_dataTable.Schema.Columns[columnName]);
        }

        public bool IsNull(int ordinal)
        {
            return IsNull(m_dataTable.Schema.Columns[ordinal]);
        }

        private bool IsNull(DataColumn column)
        {
            // The cast to long requires the data_type property to be a boxed long. For data type 9
            // only a null entry counts as missing, so "" is a recorded value; for every other
            // type, empty text counts as missing too.
            var dataIndex = GetDataIndex(column);

            var dataTypeID = (long)column.ExtendedProperties["data_type"];
            switch (dataTypeID)
            {
                case 9L: return Data[dataIndex] == null;
                default: return string.IsNullOrEmpty(Data[dataIndex]);
            }
        }

        public bool IsEmpty(string columnName)
        {
            return IsEmpty(m_dataTable.Schema.Columns[columnName]);
        }

        public bool IsEmpty(int ordinal)
        {
            return IsEmpty(m_dataTable.Schema.Columns[ordinal]);
        }

        private bool IsEmpty(DataColumn column)
        {
            // Unlike IsNull, this ignores the data type: both null and "" count as empty for every
            // column.
            return string.IsNullOrEmpty(GetString(column));
        }

        public bool NotEmpty(string columnName)
        {
            return !IsEmpty(columnName);
        }

        public bool NotEmpty(int ordinal)
        {
            return !IsEmpty(ordinal);
        }

        public bool GetBoolean(string columnName)
        {
            return GetBoolean(m_dataTable.Schema.Columns[columnName]);
        }

        public bool GetBoolean(int ordinal)
        {
            return GetBoolean(m_dataTable.Schema.Columns[ordinal]);
        }

        private bool GetBoolean(DataColumn column)
        {
            // Accepts only the exact texts "1" and "0". Anything else, including null, throws, so
            // check IsNull first or use GetNullableBoolean.
            switch (Data[GetDataIndex(column)])
            {
                case "1": return true;
                case "0": return false;
                default: throw new InvalidCastException("Column '" + column.ColumnName + "' cannot be a Boolean because it contains a null value.");
            }
        }

        public bool? GetNullableBoolean(string columnName)
        {
            return GetNullableBoolean(Schema.Columns[columnName]);
        }

        public bool? GetNullableBoolean(int ordinal)
        {
            return GetNullableBoolean(Schema.Columns[ordinal]);
        }

        private bool? GetNullableBoolean(DataColumn column)
        {
            // "1" gives true and "0" gives false; any other text, or null, gives null.
            switch (Data[GetDataIndex(column)])
            {
                case "1": return true;
                case "0": return false;
                default: return null;
            }
        }

        public object GetNonNullBoolean(string columnName)
        {
            return GetNonNullBoolean(m_dataTable.Schema.Columns[columnName]);
        }

        public object GetNonNullBoolean(int ordinal)
        {
            return GetNonNullBoolean(m_dataTable.Schema.Columns[ordinal]);
        }

        private object GetNonNullBoolean(DataColumn column)
        {
            // Returns a boxed bool, or DBNull.Value when the text is neither "1" nor "0", which is
            // how ADO.NET marks a missing value.
            switch (Data[GetDataIndex(column)])
            {
                case "1": return true;
                case "0": return false;
                default: return DBNull.Value;
            }
        }

        public int GetInt32(string columnName)
        {
            return GetInt32(m_dataTable.Schema.Columns[columnName]);
        }

        public int GetInt32(int ordinal)
        {
            return GetInt32(m_dataTable.Schema.Columns[ordinal]);
        }

        private int GetInt32(DataColumn column)
        {
            // Int32.Parse throws on null, non-numeric or out-of-range text such as "3000000000";
            // use GetNonNullInt32 where the value may be absent.
            return Int32.Parse(Data[GetDataIndex(column)]);
        }

        public object GetNonNullInt32(string columnName)
        {
            return GetNonNullInt32(m_dataTable.Schema.Columns[columnName]);
        }

        public object GetNonNullInt32(int ordinal)
        {
            return GetNonNullInt32(m_dataTable.Schema.Columns[ordinal]);
        }

        private object GetNonNullInt32(DataColumn column)
        {
            // Null and unparseable text both map to DBNull.Value; for example, "7" boxes 7 and "x"
            // gives DBNull.Value.
            if (Data[GetDataIndex(column)] == null) return DBNull.Value;

            Int32 value;
            return Int32.TryParse(Data[GetDataIndex(column)], out value) ? (object)value : DBNull.Value;
        }

        public Int64 GetInt64(string columnName)
        {
            return GetInt64(m_dataTable.Schema.Columns[columnName]);
        }

        public Int64 GetInt64(int ordinal)
        {
            return GetInt64(m_dataTable.Schema.Columns[ordinal]);
        }

        private Int64 GetInt64(DataColumn column)
        {
            // Throws when the text is null or not a valid Int64; InternalRespondentNumber relies
            // on this for sys_RespNum.
            return Int64.Parse(Data[GetDataIndex(column)]);
        }

        public Int64? GetNullableInt64(string columnName)
        {
            return GetNullableInt64(Schema.Columns[columnName]);
        }

        public Int64? GetNullableInt64(int ordinal)
        {
            return GetNullableInt64(Schema.Columns[ordinal]);
        }

        private Int64? GetNullableInt64(DataColumn column)
        {
            // A null entry gives null; otherwise "12" gives 12 and "abc" gives null.
            if (Data[GetDataIndex(column)] == null) return null;

            Int64 value;
            return Int64.TryParse(Data[GetDataIndex(column)], out value) ? value : (Int64?)null;
        }

        public object GetNonNullInt64(string columnName)
        {
            return GetNonNullInt64(m_dataTable.Schema.Columns[columnName]);
        }

        public object GetNonNullInt64(int ordinal)
        {
            return GetNonNullInt64(m_dataTable.Schema.Columns[ordinal]);
        }

        private object GetNonNullInt64(DataColumn column)
        {
            // Same rules as GetNonNullInt32, but with the wider Int64 range.
            if (Data[GetDataIndex(column)] == null) return DBNull.Value;

            Int64 value;
            return Int64.TryParse(Data[GetDataIndex(column)], out value) ? (object)value : DBNull.Value;
        }

        public double GetDouble(string columnName)
        {
            return GetDouble(m_dataTable.Schema.Columns[columnName]);
        }

        public double GetDouble(int ordinal)
        {
            return GetDouble(m_dataTable.Schema.Columns[ordinal]);
        }

        private double GetDouble(DataColumn column)
        {
            return GlobalMethods.StringToDouble(Data[GetDataIndex(column)], false);
        }

        public double? GetNullableDouble(string columnName)
        {
            return GetNullableDouble(Schema.Columns[columnName]);
        }

        public double? GetNullableDouble(int ordinal)
        {
            return GetNullableDouble(Schema.Columns[ordinal]);
        }

        private double? GetNullableDouble(DataColumn column)
        {
            // Returns null for a null entry, or when GlobalMethods.IsDouble rejects the text.
            if (Data[GetDataIndex(column)] == null) return null;

            double value;
            return GlobalMethods.IsDouble(Data[GetDataIndex(column)], out value, false) ? value : (double?)null;
        }

        public object GetNonNullDouble(string columnName)
        {
            return GetNonNullDouble(m_dataTable.Schema.Columns[columnName]);
        }

        public object GetNonNullDouble(int ordinal)
        {
            return GetNonNullDouble(m_dataTable.Schema.Columns[ordinal]);
        }

        private object GetNonNullDouble(DataColumn column)
        {
            if (Data[GetDataIndex(column)] == null) return DBNull.Value;

            double value;
            return GlobalMethods.IsDouble(Data[GetDataIndex(column)], out value, true) ? (object)value : DBNull.Value;
        }

        public string GetString(string columnName)
        {
            return GetString(m_dataTable.Schema.Columns[columnName]);
        }

        public string GetString(int ordinal)
        {
            return GetString(m_dataTable.Schema.Columns[ordinal]);
        }

        private string GetString(DataColumn column)
        {
            // Returns the stored text unchanged, including null for an absent value; no type check
            // is made.
            return Data[GetDataIndex(column)];
        }

        public string GetNonNullString(string columnName)
        {
            // Turns an absent value into "" so callers can concatenate or compare without a null
            // check.
            return GetString(columnName) ?? "";
        }

        public string GetNonNullString(int ordinal)
        {
            return GetString(ordinal) ?? "";
        }

        /// <summary>
        /// Both indexers return the raw string boxed as object, not a typed value.
        /// </summary>
        public object this[string columnName]
        {
            get { return GetString(columnName); }
        }

        public object this[int ordinal]
        {
            get { return GetString(ordinal); }
        }

        private static int GetDataIndex(DataColumn column)
        {
            // The data_index property must hold a boxed int. Any other type makes the unboxing
            // cast throw InvalidCastException, and a missing property throws
            // NullReferenceException.
            return (int)column.ExtendedProperties["data_index"];
        }
    }
}
