/*
 * Wraps one SQLite file and mirrors its table layout in an in-memory DataSet. Connect opens the
 * file and, if it already existed, LoadInfo parses each table's CREATE TABLE text from
 * sqlite_master into that schema. SelectAllData fills a copy of the schema table by table, Select
 * takes column definitions from it for query results, and Delete gets a table's key column from
 * it. SaveOverwrite deletes the file, writes every table of a given DataSet in one transaction and
 * then reloads the schema. Types go out through DataToColumnType and come back through LoadInfo's
 * token switch, so an int column returns as long.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia
{
	using SQLiteConnection = System.Data.SQLite.SQLiteConnection;
	using System;
	using System.Data;
	using System.Globalization;
	using System.IO;

	internal class CSQLiteDatabase
	{
		/// <summary>
		/// Holds schema only, never rows; callers get clones of it.
		/// </summary>
		private DataSet m_oDataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
		/// <summary>
		/// Group 1 is a backticked column name, and group 2 is its type text up to a comma or a ")"
		/// that no digit precedes. A size such as "VARCHAR(255)" therefore stays inside the column
		/// instead of ending it.
		/// </summary>
		private readonly Regex m_rColumns = new Regex("`([0-9_a-z\\.]+)`\\s+(.*?)(?:,|(?<!\\d+)\\))",
		                                              RegexOptions.Compiled | RegexOptions.IgnoreCase);
		private SQLiteConnection m_oConnection;

		// http://msdn.microsoft.com/en-us/library/83svy2a1%28v=VS.100%29.aspx
		private enum SchemaColumns
		{
			/// <summary>
			/// Each member's position matches the column order of a reader's schema table; casting
			/// a member to int gives the column index read in Select.
			/// </summary>
			ColumnName,
			ColumnOrdinal,
			ColumnSize,
			NumericPrecision,
			NumericScale,
			IsUnique,
			IsKey,
			BaseServerName,
			BaseCatalogName,
			BaseColumnName,
			BaseSchemaName,
			BaseTableName,
			DataType,
			AllowDBNull,
			ProviderType,
			IsAliased,
			IsExpression,
			IsAutoIncrement,
			IsRowVersion,
			IsHidden,
			IsLong,
			IsReadOnly,
			ProviderSpecificDataType,
			DefaultValue,
			DataTypeName,
			CollationType
		}

		public string DataSource { get; private set; }

		public bool IsReadOnly { get; private set; }

		public void Connect(string strFile, bool bReadOnly = false)
		{
			DataSource = strFile;
			IsReadOnly = bReadOnly;
			m_oDataSet.Tables.Clear();

			var strConnection = "Data Source=" + strFile + ";";
			if (bReadOnly)
			{
				strConnection += "Read Only=True;";
			}

			// Checked before Open, which creates a missing file; only a file that already existed
			// has a schema to load.
			var bLoad = File.Exists(strFile);
			m_oConnection = new SQLiteConnection(strConnection);
			m_oConnection.Open();

			if (bLoad)
			{
				// read in schema here.
				LoadInfo();
			}
		}

		public void Close()
		{
			if (m_oConnection != null)
			{
				m_oConnection.Close();
				m_oConnection = null;
			}
		}

		public bool TableExists(string strTableName)
		{
			// Answers from the loaded schema, not by querying the file.
			return (m_oDataSet.Tables[strTableName] != null);
		}

		public DataSet GetSchema()
		{
			return m_oDataSet.Clone();
		}

		public DataSet SelectAllData()
		{
			// just grab new data tables from the existing schema
			var oLocalDs = m_oDataSet.Clone();
			oLocalDs.Locale = CultureInfo.InvariantCulture;
			if (m_oDataSet.Tables.Count > 0)
			{
				using (var dataAccess = m_oConnection.CreateCommand())
				{
					foreach (DataTable oDataTable in oLocalDs.Tables)
					{
						dataAccess.CommandText = "SELECT * FROM `" + oDataTable.TableName + "`";

						using (var dataReader = dataAccess.ExecuteReader())
						{
							while (dataReader.Read())
							{
								// Values are copied by position, up to whichever of the table and
								// the reader has fewer columns.
								var nCount = Math.Min(oDataTable.Columns.Count, dataReader.FieldCount);
								var oDataRow = oDataTable.NewRow();
								for (var i = 0; i < nCount; i++)
								{
									oDataRow[i] = dataReader[i];
								}
								oDataTable.Rows.Add(oDataRow);
							}
						}
					}
				}
			}
			return oLocalDs;
		}

		public DataTable Select(string strQuery)
		{
			var oTable = new DataTable { Locale = CultureInfo.InvariantCulture };
			using (var dataAccess = m_oConnection.CreateCommand())
			{
				// enough to strip off the select failed work SELECT SELECT * FROM ...
				dataAccess.CommandText = "SELECT " + strQuery.Trim();
				using (var dataReader = dataAccess.ExecuteReader())
				{
					var oSchemaTable = dataReader.GetSchemaTable();

					// Create a new DataTable.
					var oPkCols = new List<DataColumn>();
					foreach (DataRow oSchemaRow in oSchemaTable.Rows)
					{
						var oBaseTable = oSchemaRow.Field<string>((int)SchemaColumns.BaseTableName);
						var oBaseColumn = oSchemaRow.Field<string>((int)SchemaColumns.BaseColumnName);
						// A result column is copied from its base column in the loaded schema and
						// named as the result names it (its alias); a computed column, or one whose
						// table is not in the loaded schema, takes the reader's type.
						var oSourceCol = oBaseTable == null ? null : m_oDataSet.Tables[oBaseTable]?.Columns[oBaseColumn];
						// Clone copies the base column's type and settings; the name is then
						// replaced by the result's own column name, so an alias is kept.
						var oBaseCol = oSourceCol != null ? oSourceCol.Clone() : new DataColumn(null, oSchemaRow.Field<Type>((int)SchemaColumns.DataType));
						oBaseCol.ColumnName = oSchemaRow.Field<string>((int)SchemaColumns.ColumnName);
						oTable.Columns.Add(oBaseCol);
						if (oSchemaRow.Field<bool>((int)SchemaColumns.IsKey))
						{
							oPkCols.Add(oBaseCol);
						}
					}
					// Result columns the reader marks as keys become the primary key, so rows with
					// duplicate keys make Rows.Add throw.
					oTable.PrimaryKey = oPkCols.ToArray();

					// now read in the data
					while (dataReader.Read())
					{
						var oRowVal = new object[dataReader.FieldCount];
						dataReader.GetValues(oRowVal);
						oTable.Rows.Add(oRowVal);
					}
				}
			}
			return oTable;
		}

		public bool Delete<T>(T oId, string strTableName)
		{
			int count;
			using (var dataAccess = m_oConnection.CreateCommand())
			{
				// The table must be in the loaded schema and have a primary key; only its first
				// key column is matched. The id is bound as text, and true means exactly one row
				// was removed.
				dataAccess.CommandText = "DELETE FROM `" + strTableName + "` WHERE `" + m_oDataSet.Tables[strTableName].PrimaryKey[0].ColumnName + "`=@id";
				dataAccess.Parameters.AddWithValue("@id", Convert.ToString(oId));
				count = dataAccess.ExecuteNonQuery();
			}
			return count == 1;
		}

		public object Compute(string strExpression)
		{
			object value = null;
			using (var dataAccess = m_oConnection.CreateCommand())
			{
				dataAccess.CommandText = strExpression;
				// ExecuteScalar gives the first column of the first row, or null when the
				// statement returns no rows.
				value = dataAccess.ExecuteScalar();
			}
			return value;
		}

		public void SaveOverwrite(DataSet oDs)
		{
			var oFileInfo = new FileInfo(DataSource);
			if (oFileInfo.Exists)
			{
				if (oFileInfo.IsReadOnly)
				{
					throw new Exception("Cannot edit " + DataSource);
				}

				// The connection is closed before the delete and reopened after it, which leaves a
				// new empty file to write into.
				m_oConnection.Close();
				oFileInfo.Delete();
				m_oConnection.Open();
			}
			// All tables go in one transaction, so a failure in any CREATE or INSERT rolls back
			// the whole write.
			using (var oTransaction = m_oConnection.BeginTransaction())
			{
				try
				{
					using (var dataAccess = m_oConnection.CreateCommand())
					{
						var oTemplateSchemaSb = new StringBuilder();
						var oTemplateDataSb = new StringBuilder();
						foreach (DataTable oDataTable in oDs.Tables)
						{
							oTemplateSchemaSb.Clear();
							oTemplateDataSb.Clear();

							// create the template strings
							oTemplateDataSb.Append("INSERT INTO ");
							oTemplateSchemaSb.Append("CREATE TABLE `" + oDataTable.TableName + "` (");
							oTemplateDataSb.Append("`" + oDataTable.TableName + "` (");

							foreach (DataColumn oDataColumn in oDataTable.Columns)
							{
								oTemplateDataSb.Append("`" + oDataColumn.ColumnName + "`");
								ColumnToSqLiteSchema(oTemplateSchemaSb, oDataColumn);
								if (oDataColumn.Ordinal != oDataTable.Columns.Count - 1)
								{
									oTemplateSchemaSb.Append(", ");
									oTemplateDataSb.Append(", ");
								}
							}
							// A single-column key is written inline by ColumnToSqLiteSchema; a key
							// of two or more columns is written here as a separate table
							// constraint.
							if (oDataTable.PrimaryKey.Length > 1)
							{
								oTemplateSchemaSb.Append(", PRIMARY KEY (" + string.Join(", ", oDataTable.PrimaryKey.Select(c => "`" + c.ColumnName + "`")) + ")");
							}
							oTemplateSchemaSb.Append(");");
							dataAccess.CommandText = oTemplateSchemaSb.ToString();
							dataAccess.ExecuteNonQuery();

							// schema write out to file completed.  Now serialize the data
							oTemplateDataSb.Append(") VALUES (" + string.Join(",", new string('?', oDataTable.Columns.Count).ToArray()) + ")");
							dataAccess.Parameters.Clear();
							dataAccess.CommandText = oTemplateDataSb.ToString();
							foreach (var row in oDataTable.Columns)
							{
								dataAccess.Parameters.Add(dataAccess.CreateParameter());
							}
							using (var oTableReader = oDataTable.CreateDataReader())
							{
								while (oTableReader.Read())
								{
									for (var i = 0; i < oTableReader.FieldCount; i++)
									{
										dataAccess.Parameters[i].Value = oTableReader[i];
									}
									dataAccess.ExecuteNonQuery();
								}
							}
						}
					}
					oTransaction.Commit();
				}
				catch
				{
					//we need to undo what we did on the DB, since something failed to write to the file
					oTransaction.Rollback();
					throw;
				}
			}

			// load the newly written study so there don't appear to be any changes to the DS
			m_oDataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
			LoadInfo();
		}

		private void LoadInfo()
		{
			// get all of the tables that are in the file already
			using(var dataAccess = m_oConnection.CreateCommand())
			{
				dataAccess.CommandText = "SELECT name,sql FROM `sqlite_master` WHERE type='table' AND name!='sqlite_sequence';";

				using(var dataReader = dataAccess.ExecuteReader())
				{
					while(dataReader.Read())
					{
						var oDataTable = m_oDataSet.Tables.Add(dataReader.GetString(0));
						var oPkColumns = new List<DataColumn>();
						var strSql = dataReader.GetString(1); //parse only the table defn
						// Matching starts just past the backticked table name, so the name is not
						// taken for a column; e.g. "CREATE TABLE `t` (" starts at the space after
						// `t`.
						foreach (var columnMatch in m_rColumns.Matches(strSql, strSql.IndexOf('`') + oDataTable.TableName.Length + 2))
						{
							var strColName = ((Match)columnMatch).Groups[1].Value;
							// A size in parentheses becomes a space, so "VARCHAR(255) NOT NULL"
							// splits into tokens VARCHAR, NOT and NULL; the empty tokens left by
							// the extra spaces match no case.
							var strColType = Regex.Replace(((Match)columnMatch).Groups[2].Value, @"\s*\(\s*\d+\s*\)\s*", " ");
							var oDataColumn = oDataTable.Columns.Add(strColName);
							var bNegateNull = false;
							foreach (var strToken in strColType.Trim().Split(new[] { ' ' }))
							{
								switch (strToken.ToUpper())
								{
									case "KEY":
										continue;

									case "COLLATE":
										continue;

									case "NOCASE":
										continue;

									case "INT":
									case "INTEGER":
										// Any integer column reads back as long, whatever width
										// was saved.
										oDataColumn.DataType = typeof(long);
										continue;

									case "VARCHAR":
									case "TEXT":
									case "LONGTEXT":
										oDataColumn.DataType = typeof(string);
										continue;

									case "DOUBLE":
									case "REAL":
										oDataColumn.DataType = typeof(double);
										continue;

									case "TINYINT":
									case "NUMERIC":
										// Booleans are saved as NUMERIC through DataToColumnType,
										// so NUMERIC and TINYINT map back to bool.
										oDataColumn.DataType = typeof(bool);
										continue;

									case "NOT":
										bNegateNull = true;
										continue;
										
									case "NULL":
										// NULL only sets AllowDBNull false when NOT came just
										// before it; a bare NULL changes nothing.
										if (!bNegateNull)
										{
											continue;
										}
										oDataColumn.AllowDBNull = false;
										bNegateNull = false;
										continue;

									case "UNIQUE":
										oDataColumn.Unique = true;
										continue;

									case "PRIMARY":
										oDataColumn.Unique = true;
										oPkColumns.Add(oDataColumn);
										continue;

									case "AUTOINCREMENT":
										oDataColumn.AutoIncrement = true;
										oDataColumn.AutoIncrementSeed = 1;
										oDataColumn.AutoIncrementStep = 1;
										break;
								}
							}
						}
						oDataTable.PrimaryKey = oPkColumns.ToArray();
					}
				}
			}
		}

		/// <summary>
		/// Types missing from this map are written with no type name, and LoadInfo then leaves such
		/// a column as string.
		/// </summary>
		private static readonly Dictionary<Type, string> DataToColumnType = new Dictionary<Type, string>
		{
			{ typeof(bool), "NUMERIC" },
			{ typeof(int), "INTEGER" },
			{ typeof(long), "INTEGER" },
			{ typeof(short), "INTEGER" },
			{ typeof(string), "TEXT" },
			{ typeof(double), "DOUBLE" },
			{ typeof(float), "DOUBLE" }
		};

		private static void ColumnToSqLiteSchema(StringBuilder builder, DataColumn column)
		{
			builder.Append("`" + column.ColumnName + "` ");
			string strDataType;
			if (DataToColumnType.TryGetValue(column.DataType, out strDataType))
			{
				builder.Append(strDataType);
			}
			if (!column.AllowDBNull)
			{
				builder.Append(" NOT NULL");
			}
			if (column.Unique)
			{
				builder.Append(" UNIQUE");
			}
			// PRIMARY KEY is written inline only for a single-column key; multi-column keys are
			// written by SaveOverwrite after the columns.
			if (column.Table.PrimaryKey.Length == 1 && column.Table.PrimaryKey.Contains(column))
			{
				builder.Append(" PRIMARY KEY");
			}
			if (column.AutoIncrement)
			{
				builder.Append(" AUTOINCREMENT");
			}
		}
	}

	internal class UseWebBrowserException : Exception
	{
		/// <summary>
		/// HTML text carried along with the message.
		/// </summary>
		public string Html { get; private set; }

		public UseWebBrowserException(string message, string html)
			: base(message)
		{
			Html = html;
		}
	}
}
