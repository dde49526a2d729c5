/*
 * Extension helpers for DataColumn: one copies a column through reflection, the other builds a
 * short text naming its data type for display.
 */
using System;
using System.Data;
using System.Reflection;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    public static class DataColumnExtensions
    {
        /// <summary>
        /// Copies every public writable property from the old column in the order reflection lists
        /// them, then the extended properties; the new column is not added to any table. Values are
        /// assigned as they are, so reference-type values end up shared by both columns.
        /// </summary>
        public static DataColumn Clone(this DataColumn oOldColumn)
        {
            DataColumn oNewColumn = new DataColumn();
    
            foreach (PropertyInfo pi in typeof(DataColumn).GetProperties()
                .Where(p => p.CanWrite))
            {
                object oValue = pi.GetValue(oOldColumn, null);
                pi.SetValue(oNewColumn, oValue, null);
            }

            // Copy extended properties
            foreach (System.Collections.DictionaryEntry oEntry in oOldColumn.ExtendedProperties)
            {
                // The new column's collection starts empty, so Add meets no duplicate keys; the
                // value objects are the same ones the old column holds.
                oNewColumn.ExtendedProperties.Add(oEntry.Key, oEntry.Value);
            }

            return oNewColumn;
        }

        /// <summary>
        /// "Unique " is prefixed for unique columns; string gives "Text", Boolean and the listed
        /// 32- and 64-bit integer types give "Integer", and every other type, such as Int16 or
        /// Double, gives "Decimal". A unique Int32 column yields "Unique Integer".
        /// </summary>
        public static string DataTypeLabel(this DataColumn oColumn)
        {
            string strResult = "";
            if (oColumn.Unique) strResult = "Unique ";
            if (oColumn.DataType == typeof(string)) strResult += "Text";
            else if (oColumn.DataType == typeof(Boolean) || oColumn.DataType == typeof(Int64) || oColumn.DataType == typeof(Int32) || oColumn.DataType == typeof(UInt32) || oColumn.DataType == typeof(UInt64) || oColumn.DataType == typeof(Int64)) strResult += "Integer";
            else strResult += "Decimal";
            return strResult;
        }
    }
}
