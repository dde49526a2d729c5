/*
 * Stores survey respondent data in a SQLite file and serves it to a spreadsheet grid through the
 * sheet data model base class. Each respondent is one field_data row whose data column is a
 * deflate-compressed UTF-8 string of field values joined by two NUL characters. column_map
 * describes the columns: a column's data_index, which follows column_id order, is its slot in that
 * string, and its ordinal is its display position. Open must run first; it creates the tables,
 * loads the properties and builds the in-memory schema DataTable that most members index into.
 * Segment and weight values come from compiled category filters, evaluated every time a respondent
 * is loaded, and a memory cache keyed by row position holds loaded field arrays until a structural
 * change clears it. Static members convert two older file layouts into this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CoCBCHBEngineLib;
using CoLClassEngineLib;
using CoUtilGraphLib;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.Model;
using HtmlAgilityPack;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRASATEC.ZaldeVia.Extensions;
using Enumerable = System.Linq.Enumerable;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using NameValueCollection = System.Collections.Specialized.NameValueCollection;
using Path = System.IO.Path;
using Regex = System.Text.RegularExpressions.Regex;
using Task = System.Threading.Tasks.Task;

namespace BRASATEC.ZaldeVia.Data
{
	/// <summary>
	/// Dispose closes the connection, committing any open transaction, and then also disposes the
	/// respondent cache. Close alone resets the instance and leaves it ready for another Open.
	/// </summary>
	public class RespondentsDataTable : BaseSheetDataModel, IDisposable
	{
		#region constants

		/// <summary>
		/// Written as schema_version into new files; Upgrade and ShouldConvert compare the stored
		/// property against this value.
		/// </summary>
		private const int CurrentSchemaVersion = 1;
		/// <summary>
		/// Written as data_schema_version; ShouldConvert treats any other stored value as a file
		/// that needs conversion.
		/// </summary>
		private const int CurrentDataSchemaVersion = 1;

		/// <summary>
		/// Key/value store for file-level settings; LoadProperties reads every row into
		/// m_properties and turns numeric text into long or double.
		/// </summary>
		private const string PropertiesSchema =
			"CREATE TABLE IF NOT EXISTS properties (key TEXT COLLATE NOCASE NOT NULL UNIQUE PRIMARY KEY, value TEXT COLLATE NOCASE)";

		/// <summary>
		/// One row per column. column_id is assigned on insert and fixes the column's slot in the
		/// packed respondent string, while ordinal is the display position. Because ordinal is
		/// UNIQUE, SwapColumns has to park one column at -1 during a swap.
		/// </summary>
		private const string ColumnsSchema =
			"CREATE TABLE IF NOT EXISTS column_map (column_id INTEGER NOT NULL UNIQUE PRIMARY KEY, column_name TEXT COLLATE NOCASE NOT NULL UNIQUE, ordinal INTEGER UNIQUE NOT NULL, data_type INTEGER NOT NULL, variable_type INTEGER NOT NULL)";

		/// <summary>
		/// Keyed by respondent number. data holds the compressed, UTF-8 field values that
		/// ZipFieldData produces, joined with two NUL characters.
		/// </summary>
		private const string FieldDataSchema =
			"CREATE TABLE IF NOT EXISTS field_data (sys_RespNum INTEGER NOT NULL UNIQUE PRIMARY KEY, data BLOB)";

		/// <summary>
		/// Category rows for merged, segment and weight columns, read back in insertion order by
		/// sorting on ROWID. For a segment, label is a filter name and value is the text the
		/// segment yields when that filter matches.
		/// </summary>
		private const string SegmentSchema =
			"CREATE TABLE IF NOT EXISTS segment_and_category_values (column_id INTEGER NOT NULL, label TEXT COLLATE NOCASE, value TEXT COLLATE NOCASE, FOREIGN KEY(column_id) REFERENCES column_map(column_id))";

		/// <summary>
		/// Formatted with the resolved database path; Open then appends the Read Only setting to
		/// it.
		/// </summary>
		private const string ConnectionStringFormat =
			"Data Source={0};Max Page Count=2147483646;Cache Size=268435456;Page Size=65536;Journal Mode=Off;Count Changes=Off;";

		#endregion

		#region private data members

		/// <summary>
		/// File properties from the properties table, with case-insensitive keys; each value is a
		/// long, a double or a string, as TryConvertType decided.
		/// </summary>
		private readonly Dictionary<string, object> m_properties;

		/// <summary>
		/// Maps a zero-based row position, as a string, to that row's field array, computed segment
		/// values included. Any change that shifts rows, columns or segment logic must clear it, as
		/// FireColumnDeleted, FireRowDeleted and UpdateVariableCategories do.
		/// </summary>
		private readonly MemoryCache m_respondentcache;


		/// <summary>
		/// Compiled category logic for each segment or weight column name. It runs after every
		/// respondent load and overwrites that column's value. Entries are replaced when categories
		/// change and are renamed along with the column.
		/// </summary>
		private readonly Dictionary<string, Func<RespondentRecord, string>> m_compiledSegments;

		/// <summary>
		/// Prepared commands that exist while a bulk insert or update is open, keyed
		/// "insert_respondent" or "update_respondent". AddRespondent and UpdateRespondent reuse
		/// them instead of building a command on every call.
		/// </summary>
		private readonly Dictionary<string, SQLiteCommand> m_bulkCommands;
		private SQLiteConnection m_connection;

		/// <summary>
		/// -1 means not yet counted. ColumnCount and RowCount query the database on their first
		/// read and keep the result here.
		/// </summary>
		private int m_columnCount = -1;
		private int m_rowCount = -1;
		/// <summary>
		/// Columns in display order. Each DataColumn carries column_id, column_name, ordinal,
		/// data_type, variable_type and data_index in ExtendedProperties. The field stays null
		/// until LoadSchema or the first AddColumn.
		/// </summary>
		private DataTable m_schema;

		/// <summary>
		/// Shared transaction opened by BeginTransaction or a bulk begin. Every write command joins
		/// it while it is set, and only Commit or Close ends it.
		/// </summary>
		private SQLiteTransaction m_transaction;

		#endregion

		public static RespondentsDataTable ActiveRespondentsDataTable { get; set; }

		#region constructors

		/// <summary>
		/// Only prepares empty collections and a private cache; Open must be called before any
		/// member that uses the connection.
		/// </summary>
		public RespondentsDataTable()
		{
			LastError = "";
			m_bulkCommands = new Dictionary<string, SQLiteCommand>();
			m_compiledSegments = new Dictionary<string, Func<RespondentRecord, string>>();
			m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// The random name keeps each instance's cache apart from others. Entries are evicted
			// once the cache passes 256 MB, which is checked every ten seconds.
			m_respondentcache = new MemoryCache(Path.GetRandomFileName(), new NameValueCollection
			{
				{"CacheMemoryLimitMegabytes", "256"},
				{"PollingInterval", "00:00:10"},
			});
		}

		#endregion

		#region public properties

		/// <summary>
		/// Streams names lazily in display order; the command and reader stay open until
		/// enumeration finishes or the enumerator is disposed.
		/// </summary>
		public IEnumerable<string> ColumnNames
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText = "SELECT column_name from column_map ORDER BY ordinal";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							yield return reader.GetString(0);
						}
					}
				}
			}
		}

		public bool Connected => m_connection != null;

		public bool ReadOnly { get; private set; }

		public string FileName { get; private set; }

		public string LastError { get; private set; }

		public bool HasError => !string.IsNullOrWhiteSpace(LastError);

		/// <summary>
		/// The first read may run two COUNT queries, because both counts are computed lazily.
		/// </summary>
		public bool HasData => ColumnCount > 0 && RowCount > 0;

		/// <summary>
		/// Builds one merged variable for each Merged row of column_map and copies the raw row
		/// values into ExtendedProperties, so later updates can find the variable's column_id.
		/// </summary>
		public IEnumerable<CMergedVariable> MergedVariables
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText =
						$"SELECT * FROM column_map WHERE variable_type={(long) (int) VariableType.Merged} ORDER BY ordinal";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							var mergedVariable = new CMergedVariable
							{
								Name = reader.GetString(1),
								DataType = DataType.ToType(reader.GetInt64(3)),
								VariableType = DataType.ToMergedType(reader.GetInt64(3)),
							};
							mergedVariable.ExtendedProperties.Add("column_id", reader.GetInt64(0));
							mergedVariable.ExtendedProperties.Add("column_name", reader.GetString(1));
							mergedVariable.ExtendedProperties.Add("ordinal", reader.GetInt64(2));
							mergedVariable.ExtendedProperties.Add("data_type", reader.GetInt64(3));
							mergedVariable.ExtendedProperties.Add("variable_type", reader.GetInt64(4));

							// VariableType is derived from data_type: byte, integer and boolean
							// types are categorical, so only those variables read category rows.
							if (mergedVariable.VariableType == EMergedVariableType.Enum.CATEGORICAL)
							{
								using (SQLiteCommand subcommand = m_connection.CreateCommand())
								{
									subcommand.CommandText =
										$"SELECT label,value FROM segment_and_category_values WHERE column_id={reader.GetInt64(0)} ORDER BY ROWID";

									using (SQLiteDataReader subreader = subcommand.ExecuteReader())
									{
										while (subreader.Read())
										{
											string key = subreader.GetString(0);
											// The value column is parsed as a double and passed
											// through TryToLong before it is stored against the
											// label text.
											double label = subreader.GetString(1).StringToDouble(false);

											mergedVariable.Categories.Add(
												new KeyValuePair<string, ValueType>(key, label.TryToLong()));
										}
									}
								}
							}

							yield return mergedVariable;
						}
					}
				}
			}
		}

		public IEnumerable<string> MergedVariableNames
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText =
						$"SELECT column_name FROM column_map WHERE variable_type={(long) (int) VariableType.Merged} ORDER BY ordinal";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							yield return reader.GetString(0);
						}
					}
				}
			}
		}


		public IReporter Reporter { get; set; }

		/// <summary>
		/// Respondent numbers in ascending order, the same order that LoadRespondent uses for row
		/// positions.
		/// </summary>
		public IEnumerable<long> RespondentNumbers
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText = "SELECT sys_RespNum FROM field_data ORDER BY sys_RespNum";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							yield return reader.GetInt64(0);
						}
					}
				}
			}
		}

		public IEnumerable<RespondentRecord> Respondents
		{
			get
			{
				// A single record and field array are refilled and yielded again for every row. A
				// caller that keeps a yielded record will see later rows' data, so copy Data to
				// keep a row.
				var respondent = new RespondentRecord(this) {Data = new string[ColumnCount]};
				// Counts from 1, unlike the zero-based positions used by LoadRespondent and the
				// grid.
				long rownumber = 1;
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText = "SELECT * FROM field_data ORDER BY sys_RespNum";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							var field0 = (byte[]) reader[1];
							FillRespondentFieldData(respondent.Data, field0);
							// Segment values are recomputed from the fields just filled, not taken
							// from the stored string.
							foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
							{
								respondent.PutValue(pair.Key, pair.Value(respondent));
							}
							respondent.SequentialRespondentNumber = rownumber++;
							yield return respondent;
						}
					}
				}
			}
		}

		/// <summary>
		/// Weight columns are included as well; GetSegmentVariable tells them apart through
		/// IsWeight.
		/// </summary>
		public IEnumerable<CSegmentVariable> SegmentVariables
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText =
						$"SELECT * FROM column_map WHERE variable_type IN ({(long) (int) VariableType.Segment},{(long) (int) VariableType.Weight}) ORDER BY ordinal";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							yield return GetSegmentVariable(reader.GetInt64(0), reader.GetString(1), reader.GetInt64(2),
								reader.GetInt64(3), reader.GetInt64(4));
						}
					}
				}
			}
		}

		public IEnumerable<string> SegmentVariableNames
		{
			get
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText =
						$"SELECT column_name FROM column_map WHERE variable_type IN ({(long) (int) VariableType.Segment},{(long) (int) VariableType.Weight}) ORDER BY ordinal";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							yield return reader.GetString(0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads on first use, which also compiles the segment logic. After Close the schema is
		/// null again until it is reloaded.
		/// </summary>
		public DataTable Schema
		{
			get
			{
				if (m_schema == null)
				{
					LoadSchema();
				}

				return m_schema;
			}
		}

		#endregion

		#region overridden base class properties and methods

		/// <summary>
		/// Counts column_map rows once. A file without that table reports 0 instead of throwing.
		/// The setter ignores assignments.
		/// </summary>
		public override int ColumnCount
		{
			get
			{
				if (m_columnCount == -1)
				{
					try
					{
						using (SQLiteCommand command = m_connection.CreateCommand())
						{
							command.CommandText = "SELECT COUNT(*) FROM column_map";

							using (SQLiteDataReader reader = command.ExecuteReader())
							{
								if (reader.Read())
								{
									m_columnCount = (int) reader.GetInt64(0);
								}
							}
						}
					}
					catch (SQLiteException exception)
					{
						// A missing table is told apart from other SQLite errors only by the
						// message text; any other failure propagates.
						if (!exception.Message.Contains("no such table: column_map"))
						{
							throw;
						}

						m_columnCount = 0;
					}
				}

				return m_columnCount;
			}
			set { }
		}

		/// <summary>
		/// Every row position is a real respondent, so no row is reported as unused.
		/// </summary>
		public override bool IsRowUsed(int row)
		{
			return true;
		}

		/// <summary>
		/// Uses the schema's ReadOnly flag once the schema is loaded. Otherwise it looks the column
		/// up by ordinal, so the column argument must be a display position. An ordinal that isn't
		/// found is treated as editable.
		/// </summary>
		public override bool IsEditable(int row, int column)
		{
			if (m_schema != null)
				return !m_schema.Columns[column].ReadOnly;

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = $"SELECT variable_type FROM column_map WHERE ordinal={column}";

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						return !VariableType.ReadOnly(reader.GetInt64(0));
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Always reports content, so the grid never treats the model as blank.
		/// </summary>
		public override bool IsEmpty()
		{
			return false;
		}

		/// <summary>
		/// Lazy count over field_data, the same way ColumnCount works. AddRespondent and
		/// DeleteRespondents then adjust it instead of recounting.
		/// </summary>
		public override int RowCount
		{
			get
			{
				if (m_rowCount == -1)
				{
					try
					{
						using (SQLiteCommand command = m_connection.CreateCommand())
						{
							command.CommandText = "SELECT COUNT(*) FROM field_data";

							using (SQLiteDataReader reader = command.ExecuteReader())
							{
								if (reader.Read())
								{
									m_rowCount = (int) reader.GetInt64(0);
								}
							}
						}
					}
					catch (SQLiteException exception)
					{
						if (!exception.Message.Contains("no such table: field_data"))
						{
							throw;
						}

						m_rowCount = 0;
					}
				}

				return m_rowCount;
			}
			set { }
		}

		/// <summary>
		/// Needs a loaded schema. The row comes from the cache or from one OFFSET query, and the
		/// column's stored data_type picks the typed getter that converts the text. Codes that are
		/// not listed, such as Byte and Blob, fall back to text.
		/// </summary>
		public override object GetValue(int row, int column)
		{
			RespondentRecord respondent = LoadRespondent(row);
			long datatype = (long) m_schema.Columns[column].ExtendedProperties["data_type"];

			switch (datatype)
			{
				case (long) DataType.Boolean:
					return respondent.GetNonNullBoolean(column);
				case (long) DataType.Int16:
				case (long) DataType.Int32:
					return respondent.GetNonNullInt32(column);
				case (long) DataType.Int64:
					return respondent.GetNonNullInt64(column);
				case (long) DataType.Single:
				case (long) DataType.Double:
				case (long) DataType.Decimal:
					return respondent.GetNonNullDouble(column);
				case (long) DataType.String:
					return respondent.GetNonNullString(column);
			}

			return respondent.GetNonNullString(column);
		}

		/// <summary>
		/// Ignores read-only columns, which are auto fields, segments and weights. A boolean is
		/// stored as "1" or "0", null clears the field, and any other value is stored through
		/// ToString.
		/// </summary>
		public override void SetValue(int row, int column, object value)
		{
			if (m_schema.Columns[column].ReadOnly)
				return;

			RespondentRecord respondent = LoadRespondent(row);
			long datatype = (long) m_schema.Columns[column].ExtendedProperties["data_type"];

			if (value == null)
				respondent.PutValue(column, null);
			else if (datatype == (long) DataType.Boolean)
			{
				// A direct cast, so a boolean column needs a bool here; a string such as "true"
				// throws InvalidCastException.
				var boolValue = (bool) value;
				respondent.PutValue(column, boolValue ? "1" : "0");
			}
			else
			{
				var strValue = value as string;
				respondent.PutValue(column, strValue ?? value.ToString());
			}

			// null all segment values, then update respondent,
			// then recalc all segment values against updated
			// respondent
			foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
			{
				respondent.PutValue(pair.Key, null);
			}
			// The stored string therefore holds null, read back as empty text, in every segment
			// column. The segment values exist only in the recomputed in-memory copy that is
			// cached below.
			UpdateRespondent(respondent);
			foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
			{
				respondent.PutValue(pair.Key, pair.Value(respondent));
			}
			// Replaces this row's cache entry, so the next GetValue sees the recomputed segments
			// without another query.
			m_respondentcache[row.ToString()] = respondent.Data;
			OnChanged(new SheetDataModelEventArgs(row, column,1,1, SheetDataModelEventType.CellsUpdated));
		}

		/// <summary>
		/// Cached arrays still hold the removed column's slot, so every cached row is dropped
		/// before the grid is told that one column went.
		/// </summary>
		public void FireColumnDeleted(int column)
		{
			m_respondentcache.Clear();
			OnChanged(new SheetDataModelEventArgs(-1,column, -1,1 , SheetDataModelEventType.ColumnsRemoved));
		}

		/// <summary>
		/// Cache keys are row positions, which shift after a delete, so the whole cache is
		/// discarded.
		/// </summary>
		public void FireRowDeleted(int row)
		{
			m_respondentcache.Clear();
			OnChanged(new SheetDataModelEventArgs(row,-1,1, -1, SheetDataModelEventType.RowsRemoved));
		}

		/// <summary>
		/// Needs a loaded schema. The row count goes back to -1 to force a recount, while the
		/// column count is taken from the schema, not the database.
		/// </summary>
		public void FireAllDataUpdate()
		{
			m_rowCount = -1;
			m_columnCount = m_schema.Columns.Count;
			m_respondentcache.Clear();
			OnChanged(new SheetDataModelEventArgs(-1, -1,-1,-1, SheetDataModelEventType.ModelChanged));
		}
		#endregion

		#region public methods

		/// <summary>
		/// Appends the column at the end of both the display order and the packed string. It then
		/// pads every stored respondent with one empty field, so each string still has one field
		/// per schema column. The DataColumn must not already carry these ExtendedProperties keys,
		/// because Add throws on a duplicate key.
		/// </summary>
		public void AddColumn(DataColumn column, int variableType)
		{
			LastError = "";

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				// The ordinal is computed in SQL as one past the highest, or 0 when the table is
				// empty: with ordinals 0 to 4, the new column gets 5.
				command.CommandText =
					$@"INSERT INTO column_map (column_name,ordinal,data_type,variable_type) SELECT ?, IFNULL(MAX(ordinal)+1,0),{
							DataType.ToValue(column.DataType)
						},{variableType} FROM column_map";
				command.Parameters.AddWithValue(null, column.ColumnName);
				command.ExecuteNonQuery();
				command.Parameters.Clear();

				// LastInsertRowId is the column_id SQLite just assigned; it is used again below to
				// read the ordinal back.
				column.ExtendedProperties.Add("column_id", m_connection.LastInsertRowId);
				column.ExtendedProperties.Add("column_name", column.ColumnName);
				column.ExtendedProperties.Add("data_type", DataType.ToValue(column.DataType));
				column.ExtendedProperties.Add("variable_type", (long) variableType);
				// Read before the column joins the schema, so it equals the old count, which is
				// the new column's zero-based slot.
				column.ExtendedProperties.Add("data_index", ColumnCount);
				column.ReadOnly = VariableType.ReadOnly(variableType);
				column.AllowDBNull = VariableType.AllowDBNull(variableType);

				command.CommandText = $"SELECT ordinal FROM column_map WHERE column_id={m_connection.LastInsertRowId}";

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						column.ExtendedProperties.Add("ordinal", reader.GetInt64(0));
					}
				}

				if (m_schema == null)
				{
					m_schema = new DataTable {Locale = CultureInfo.InvariantCulture};
				}
				m_schema.Columns.Add(column);

				m_columnCount = m_schema.Columns.Count;

				// Reading RowCount may run a query here; with no respondents there is nothing to
				// pad.
				if (RowCount > 0)
				{
					command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
					command.Parameters.Add(null, DbType.Binary);
					command.Parameters.Add(null, DbType.Int64);

					using (SQLiteCommand selectcommand = m_connection.CreateCommand())
					{
						selectcommand.CommandText = "SELECT * FROM field_data ORDER BY sys_RespNum";

						using (SQLiteDataReader reader = selectcommand.ExecuteReader())
						{
							int index = 0;

							while (reader.Read())
							{
								if (Reporter != null)
								{
									index++;
									Reporter.SendProgress(GlobalMethods.ToPercentage(index, RowCount));
								}

								long rowid = reader.GetInt64(0);
								var field0 = (byte[]) reader[1];
								byte[] unzipped = UnzipFieldData(field0);
								// Two extra zero bytes add one more delimiter, so a string holding
								// fields a and b splits into a, b and a third, empty field.
								Array.Resize(ref unzipped, unzipped.Length + 2);
								field0 = ZipFieldData(unzipped);

								command.Parameters[0].Value = field0;
								command.Parameters[1].Value = rowid;
								command.ExecuteNonQuery();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Batch form of AddColumn. It registers every column first and then rewrites each stored
		/// respondent once, padding it with one empty field per new column. Progress is reported
		/// per column and per row when a Reporter is set.
		/// </summary>
		public void AddColumns(IList<KeyValuePair<DataColumn, int>> columnInfo)
		{
			LastError = "";
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}
				if (m_schema == null)
				{
					m_schema = new DataTable {Locale = CultureInfo.InvariantCulture};
				}
				int oldcolumncount = m_schema.Columns.Count;
				int datatablecounter = oldcolumncount;

				for (var index = 0; index < columnInfo.Count; index++)
				{
					if (Reporter != null)
					{
						Reporter.SendProgress(GlobalMethods.ToPercentage(index, columnInfo.Count));
					}

					KeyValuePair<DataColumn, int> item = columnInfo[index];
					DataColumn column = item.Key;
					int variableType = item.Value;
					command.CommandText =
						$@"INSERT INTO column_map (column_name,ordinal,data_type,variable_type) SELECT ?, IFNULL(MAX(ordinal)+1,0),{
								DataType.ToValue(column.DataType)
							},{variableType} FROM column_map";
					command.Parameters.AddWithValue(null, column.ColumnName);
					command.ExecuteNonQuery();
					command.Parameters.Clear();

					column.ExtendedProperties.Add("column_id", m_connection.LastInsertRowId);
					column.ExtendedProperties.Add("column_name", column.ColumnName);
					column.ExtendedProperties.Add("data_type", DataType.ToValue(column.DataType));
					column.ExtendedProperties.Add("variable_type", (long) variableType);
					// Slots continue from the schema's previous count: adding two columns to a
					// ten-column schema gives data_index 10 and 11.
					column.ExtendedProperties.Add("data_index", datatablecounter++);
					command.CommandText = $"SELECT ordinal FROM column_map WHERE column_id={m_connection.LastInsertRowId}";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							column.ExtendedProperties.Add("ordinal", reader.GetInt64(0));
						}
					}
					m_schema.Columns.Add(column);
				}
				if (Reporter != null)
				{
					Reporter.SendProgress(100);
				}

				m_columnCount = m_schema.Columns.Count;

				// The row rewrite is skipped when nothing was added or there are no respondents.
				if (oldcolumncount < m_schema.Columns.Count && RowCount > 0)
				{
					command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
					command.Parameters.Add(null, DbType.Binary);
					command.Parameters.Add(null, DbType.Int64);

					using (SQLiteCommand selectcommand = m_connection.CreateCommand())
					{
						selectcommand.CommandText = "SELECT * FROM field_data ORDER BY sys_RespNum";

						using (SQLiteDataReader reader = selectcommand.ExecuteReader())
						{
							int index = 0;

							if (Reporter != null)
								Reporter.SendMessage("Updating existing respondents with new field information");

							while (reader.Read())
							{
								if (Reporter != null)
								{
									Reporter.SendProgress(GlobalMethods.ToPercentage(index, RowCount));
									index++;
								}

								long rowid = reader.GetInt64(0);
								var field0 = (byte[]) reader[1];
								byte[] unzipped = UnzipFieldData(field0);
								// Each new column needs two more zero bytes; three new columns
								// make the decompressed string six bytes longer.
								Array.Resize(ref unzipped, unzipped.Length + (m_schema.Columns.Count - oldcolumncount)*2);
								field0 = ZipFieldData(unzipped);

								command.Parameters[0].Value = field0;
								command.Parameters[1].Value = rowid;
								command.ExecuteNonQuery();
							}

							if (Reporter != null) Reporter.SendProgress(100);
						}
					}
				}
			}
		}

		/// <summary>
		/// For each named column, removes its categories, compiled logic, column_map row and schema
		/// entry. It then rewrites every respondent without the removed slots and recompiles the
		/// remaining segment logic against the new schema. Every name must exist in the schema.
		/// </summary>
		public void DeleteColumns(IEnumerable<string> columnNames)
		{
			LastError = "";
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}
				int oldcolumncount = ColumnCount;
				var indicies = new List<int>();
				command.Parameters.Add(null, DbType.Int64);

				foreach (string columnname in columnNames)
				{
					// Both values are read before this column's schema change; dataindex already
					// reflects the shifts caused by columns removed earlier in this loop.
					long columnid = (long) m_schema.Columns[columnname].ExtendedProperties["column_id"];
					int dataindex = (int) m_schema.Columns[columnname].ExtendedProperties["data_index"];

					command.CommandText = "DELETE FROM segment_and_category_values WHERE column_id=?";
					command.Parameters[0].Value = columnid;
					command.ExecuteNonQuery();

					m_compiledSegments.Remove(columnname);

					command.CommandText = "DELETE FROM column_map WHERE column_id=?";
					command.ExecuteNonQuery();

					// Columns after the removed slot move down by one, so data_index stays dense;
					// the removed column's own index is equal, not greater, and so is left alone.
					Parallel.For(0, m_schema.Columns.Count, i =>
					{
						var olddataindex = (int) m_schema.Columns[i].ExtendedProperties["data_index"];
						if (olddataindex > dataindex)
						{
							m_schema.Columns[i].ExtendedProperties["data_index"] = olddataindex - 1;
						}
					});

					m_schema.Columns.Remove(columnname);
					// dataindex is in the already shifted layout; map it back to the original
					// blob position that the rewrite below walks.
					int originalindex = dataindex;
					// Example: with slots A0, B1, C2 and D3, deleting B records 1. D has shifted
					// to 2, and because 1 is at or below 2 it maps back to 3, so indicies ends up
					// holding 1 and 3.
					foreach (int removed in indicies.OrderBy(x => x))
					{
						if (removed <= originalindex)
						{
							originalindex++;
						}
					}
					indicies.Add(originalindex);
				}

				m_columnCount = m_schema.Columns.Count;

				// Rewrites only when columns were really removed; oldcolumncount was read from
				// ColumnCount before the loop.
				if (RowCount > 0 && oldcolumncount != m_columnCount)
				{
					command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
					command.Parameters.Clear();
					command.Parameters.Add(null, DbType.Binary);
					command.Parameters.Add(null, DbType.Int64);

					using (SQLiteCommand selectcommand = m_connection.CreateCommand())
					{
						selectcommand.CommandText = "SELECT * FROM field_data ORDER BY sys_RespNum";

						using (SQLiteDataReader reader = selectcommand.ExecuteReader())
						{
							// Sized to the layout before the delete, which the stored strings
							// still have.
							var oldstrings = new string[oldcolumncount];
							var newstrings = new string[oldcolumncount - indicies.Count];
							int index = 0;

							while (reader.Read())
							{
								long rowid = reader.GetInt64(0);
								var field0 = (byte[]) reader[1];

								if (Reporter != null)
								{
									index++;
									Reporter.SendProgress(GlobalMethods.ToPercentage(index, m_rowCount));
								}

								FillRespondentFieldData(oldstrings, field0);

								using (var ms = new MemoryStream())
								{
									using (var compressor = new DeflateStream(ms, CompressionMode.Compress, true))
									{
										var stringBuilder = new StringBuilder();
										string delimiter = "";
										int j = 0;

										// Keeps every slot whose original position is not in
										// indicies and rejoins the kept values with the same
										// two-NUL delimiter that ZipFieldData uses.
										for (int i = 0; i < oldstrings.Length; i++)
										{
											if (!indicies.Contains(i))
											{
												string cur = oldstrings[i];
												newstrings[j++] = cur;

												stringBuilder.Append(delimiter);
												stringBuilder.Append(cur);
												delimiter = "\0\0";
											}
										}

										byte[] buffer = Encoding.UTF8.GetBytes(stringBuilder.ToString());

										compressor.Write(buffer);
									}
									command.Parameters[0].Value = ms.ToArray();
									command.Parameters[1].Value = rowid;
									command.ExecuteNonQuery();
								}
							}
						}
					}
				}

				// Asks SQLite to free cached memory after the large rewrite.
				m_connection.ReleaseMemory();

				// Segment logic compiled against the old schema is rebuilt, and the errors from
				// each segment are gathered into one LastError message.
				if (m_compiledSegments.Count > 0 && oldcolumncount != m_columnCount)
				{
					DataColumn[] array = (from segmentName in m_compiledSegments.Keys
						select m_schema.Columns[segmentName]).ToArray();

					int i = 0;
					var stringBuilder = new StringBuilder();
					foreach (
						Func<RespondentRecord, string> segvalfunc in
						CompileSegments(array))
					{
						// CompileSegments sets LastError just before it yields a failing segment's
						// placeholder, so the error is read and reset after each item.
						if (LastError.Length > 0)
						{
							stringBuilder.AppendLine(LastError);
							LastError = "";
						}
						m_compiledSegments[array[i].ColumnName] = segvalfunc;
						i++;
					}

					if (stringBuilder.Length > 0)
					{
						LastError = stringBuilder.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Renames in column_map, the schema and the compiled segment map together. The SQL name
		/// match ignores case because of the column's NOCASE collation.
		/// </summary>
		public void RenameColumn(string oldname, string newname)
		{
			LastError = "";
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.CommandText = "UPDATE column_map SET column_name=? WHERE column_name=?";
				command.Parameters.AddWithValue(null, newname);
				command.Parameters.AddWithValue(null, oldname);
				command.ExecuteNonQuery();

				if (m_schema != null)
				{
					// ExtendedProperties is updated first, because both statements find the column
					// by its old name.
					m_schema.Columns[oldname].ExtendedProperties["column_name"] = newname;
					m_schema.Columns[oldname].ColumnName = newname;
				}

				Func<RespondentRecord, string> value;
				if (m_compiledSegments.TryGetValue(oldname, out value))
				{
					m_compiledSegments.Remove(oldname);
					m_compiledSegments[newname] = value;
				}
			}
		}

		/// <summary>
		/// Swaps display positions only. column_id and data_index, and so the packed data, are left
		/// untouched.
		/// </summary>
		public void SwapColumns(DataColumn col1, DataColumn col2)
		{
			LastError = "";
			var ordinal1 = (long) col1.ExtendedProperties["ordinal"];
			var ordinal2 = (long) col2.ExtendedProperties["ordinal"];
			var column_id1 = (long) col1.ExtendedProperties["column_id"];
			var column_id2 = (long) col2.ExtendedProperties["column_id"];

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				// Joins the shared transaction when one is open; otherwise it runs its own, so the
				// three updates are committed together.
				bool createtransaction = true;
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
					createtransaction = false;
				}
				else
				{
					command.Transaction = m_connection.BeginTransaction();
				}

				// ordinal is UNIQUE, so col1 is parked at -1 first. With ordinals 2 and 7, col1
				// goes to -1, col2 goes to 2, and then col1 goes to 7.
				command.CommandText = "UPDATE column_map SET ordinal=? WHERE column_id=?";
				command.Parameters.AddWithValue(null, -1);
				command.Parameters.AddWithValue(null, column_id1);
				command.ExecuteNonQuery();

				command.Parameters[0].Value = ordinal1;
				command.Parameters[1].Value = column_id2;
				command.ExecuteNonQuery();

				command.Parameters[0].Value = ordinal2;
				command.Parameters[1].Value = column_id1;
				command.ExecuteNonQuery();

				if (createtransaction)
				{
					command.Transaction.Commit();
				}
				col1.ExtendedProperties["ordinal"] = ordinal2;
				col2.ExtendedProperties["ordinal"] = ordinal1;
				// Mirrors the swap in the DataTable, so column order there matches the new
				// ordinals.
				int position1 = col1.Ordinal;
				int position2 = col2.Ordinal;
				col1.SetOrdinal(position2);
				col2.SetOrdinal(position1);
			}
		}

		/// <summary>
		/// Stores a new respondent under the given number, which must not be in use because
		/// sys_RespNum is the primary key. The array needs one entry per data slot in column_id
		/// order, and null entries are stored as empty text. The prepared bulk command is used
		/// while a bulk insert is open.
		/// </summary>
		public void AddRespondent(long respondentId, string[] respondent)
		{
			LastError = "";

			if (m_bulkCommands.ContainsKey("insert_respondent"))
			{
				SQLiteCommand command = m_bulkCommands["insert_respondent"];
				command.Parameters[0].Value = respondentId;
				command.Parameters[1].Value = ZipFieldData(respondent);
				command.ExecuteNonQuery();
			}
			else
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					if (m_transaction != null)
					{
						command.Transaction = m_transaction;
					}

					command.CommandText = "INSERT INTO field_data (sys_RespNum, data) VALUES(?, ?)";
					command.Parameters.AddWithValue(null, respondentId);
					command.Parameters.AddWithValue(null, ZipFieldData(respondent));

					command.ExecuteNonQuery();
				}
			}
			// Adjusts the cached count instead of recounting.
			m_rowCount++;
		}

		/// <summary>
		/// Returns a record with no Data when the number is not found, rather than throwing.
		/// </summary>
		public RespondentRecord SelectRespondent(long respondentId)
		{
			LastError = "";
			var respondent = new RespondentRecord(this);

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = "SELECT data FROM field_data WHERE sys_RespNum=?";
				command.Parameters.AddWithValue(null, respondentId);

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						respondent.Data = new string[ColumnCount];
						var field0 = (byte[]) reader[0];
						FillRespondentFieldData(respondent.Data, field0);

						foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
						{
							respondent.PutValue(pair.Key, pair.Value(respondent));
						}
					}

					return respondent;
				}
			}
		}

		/// <summary>
		/// Same lookup, but it fills a record the caller supplies; a number that is not found
		/// leaves that record unchanged.
		/// </summary>
		internal void SelectRespondent(long respondentId, RespondentRecord respondent)
		{
			LastError = "";

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = "SELECT data FROM field_data WHERE sys_RespNum=?";
				command.Parameters.AddWithValue(null, respondentId);

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						respondent.Data = new string[ColumnCount];
						var field0 = (byte[]) reader[0];
						FillRespondentFieldData(respondent.Data, field0);

						foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
						{
							respondent.PutValue(pair.Key, pair.Value(respondent));
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites the whole packed string for the record's InternalRespondentNumber. A number
		/// that is not found updates no row and raises no error.
		/// </summary>
		public void UpdateRespondent(RespondentRecord respondent)
		{
			LastError = "";

			if (m_bulkCommands.ContainsKey("update_respondent"))
			{
				SQLiteCommand command = m_bulkCommands["update_respondent"];
				command.Parameters[0].Value = ZipFieldData(respondent.Data);
				command.Parameters[1].Value = respondent.InternalRespondentNumber;
				command.ExecuteNonQuery();
				return;
			}

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
				command.Parameters.AddWithValue(null, ZipFieldData(respondent.Data));
				command.Parameters.AddWithValue(null, respondent.InternalRespondentNumber);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes by respondent number, then lowers the cached row count by the number of ids
		/// passed in.
		/// </summary>
		public void DeleteRespondents(params long[] respondentIds)
		{
			LastError = "";
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.Parameters.Add(null, DbType.Int64);
				command.CommandText = "DELETE FROM field_data WHERE sys_RespNum=?";

				foreach (long id in respondentIds)
				{
					command.Parameters[0].Value = id;
					command.ExecuteNonQuery();
				}
			}

			m_rowCount -= respondentIds.Length;
			m_connection.ReleaseMemory();
		}

		/// <summary>
		/// Opens the shared transaction if needed and prepares one insert command for AddRespondent
		/// to reuse. EndBulkInsertRespondent disposes the command but leaves the transaction open;
		/// Commit or Close writes the rows.
		/// </summary>
		public void BeginBulkInsertRespondent()
		{
			LastError = "";

			SQLiteCommand command = m_connection.CreateCommand();

			if (m_transaction == null)
			{
				m_transaction = m_connection.BeginTransaction();
			}

			command.CommandText = "INSERT INTO field_data (sys_RespNum, data) VALUES(?, ?)";
			command.Parameters.Add(null, DbType.Int64);
			command.Parameters.Add(null, DbType.Binary);

			m_bulkCommands["insert_respondent"] = command;
		}

		/// <summary>
		/// Throws KeyNotFoundException if no bulk insert was begun.
		/// </summary>
		public void EndBulkInsertRespondent()
		{
			LastError = "";

			SQLiteCommand command = m_bulkCommands["insert_respondent"];
			m_bulkCommands.Remove("insert_respondent");
			EndBulkTransaction(command);
		}

		/// <summary>
		/// Update counterpart of BeginBulkInsertRespondent; the parameters are data and then
		/// respondent number, matching the order in the SQL.
		/// </summary>
		public void BeginBulkUpdateRespondent()
		{
			LastError = "";

			SQLiteCommand command = m_connection.CreateCommand();

			if (m_transaction == null)
			{
				m_transaction = m_connection.BeginTransaction();
			}

			command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
			command.Parameters.Add(null, DbType.Binary);
			command.Parameters.Add(null, DbType.Int64);

			m_bulkCommands["update_respondent"] = command;
		}

		public void EndBulkUpdateRespondent()
		{
			LastError = "";

			SQLiteCommand command = m_bulkCommands["update_respondent"];
			m_bulkCommands.Remove("update_respondent");
			EndBulkTransaction(command);
		}

		/// <summary>
		/// A second call while a transaction is open does nothing, so nested callers share one
		/// transaction.
		/// </summary>
		public void BeginTransaction()
		{
			LastError = "";
			if (m_transaction == null)
			{
				m_transaction = m_connection.BeginTransaction();
			}
		}

		/// <summary>
		/// Disposes bulk commands, commits any open transaction and closes the connection. It then
		/// resets the cached counts, properties, compiled segments and schema, so the instance can
		/// be opened again. Each step checks for null, so it can be called when the instance is
		/// already closed.
		/// </summary>
		public void Close()
		{
			if (m_bulkCommands.Count > 0)
			{
				foreach (SQLiteCommand command in m_bulkCommands.Values)
				{
					command.Dispose();
				}
				m_bulkCommands.Clear();
			}

			if (m_transaction != null)
			{
				m_transaction.Commit();
				m_transaction.Dispose();
				m_transaction = null;
			}

			if (m_connection != null)
			{
				m_connection.Close();
				m_connection.Dispose();
				m_connection = null;
			}

			LastError = "";
			FileName = null;
			ReadOnly = false;
			m_respondentcache.Clear();
			m_compiledSegments.Clear();
			m_properties.Clear();

			m_columnCount = -1;
			m_rowCount = -1;
			m_schema = null;

			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Ends the shared transaction; rows written during a bulk operation stay uncommitted until
		/// this call or Close.
		/// </summary>
		public void Commit()
		{
			if (m_transaction != null)
			{
				m_transaction.Commit();
				m_transaction.Dispose();
				m_transaction = null;
			}
		}

		public void Dispose()
		{
			Close();
			m_respondentcache.Dispose();
		}

		/// <summary>
		/// Closes any previous file and opens the named one. A read-only request for a missing file
		/// still opens writable, so the file gets created, but the instance reports ReadOnly and
		/// creates no tables. A writable open creates missing tables. Properties are then loaded
		/// and defaults inserted, and the schema is loaded only when loadSchema is set.
		/// </summary>
		public void Open(string filename, bool readOnly = false, bool loadSchema = true)
		{
			LastError = "";
			Close();
			// FileName keeps the path as given; only the connection uses the UNC-resolved form.
			FileName = filename;
			filename = GetUNCDbPath(filename);
			string connectionString = string.Format(ConnectionStringFormat, filename);

			if (readOnly)
			{
				if (!File.Exists(filename))
				{
					connectionString += "Read Only=False;";
				}
				else
				{
					connectionString += "Read Only=True;";
				}
			}
			else
			{
				connectionString += "Read Only=False;";
			}

			ReadOnly = readOnly;
			m_connection = new SQLiteConnection(connectionString);
			m_connection.Open();

			if (!readOnly)
			{
				CreateTables();
			}

			LoadProperties();
			if (loadSchema)
			{
				LoadSchema();
			}
		}

		/// <summary>
		/// VACUUM rebuilds the database file, reclaiming the space left by deletes and rewrites.
		/// </summary>
		public void Vacuum()
		{
			LastError = "";
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.CommandText = "VACUUM";
				command.ExecuteNonQuery();
			}
			m_connection.ReleaseMemory();
		}

		/// <summary>
		/// Adds a Merged column and copies the generated ExtendedProperties, column_id included,
		/// back onto the variable. Categories are stored only for categorical variables.
		/// </summary>
		public void AddMergedVariable(CMergedVariable variable)
		{
			LastError = "";
			var column = new DataColumn(variable.Name, variable.DataType);
			AddColumn(column, (int) VariableType.Merged);

			foreach (string key in column.ExtendedProperties.Keys)
			{
				variable.ExtendedProperties[key] = column.ExtendedProperties[key];
			}

			if (variable.VariableType == EMergedVariableType.Enum.CATEGORICAL)
			{
				UpdateVariableCategories(variable);
			}
		}

		/// <summary>
		/// Adds a Segment or Weight column and always stores its categories, which also compiles
		/// the segment logic.
		/// </summary>
		public void AddSegmentVariable(CSegmentVariable variable)
		{
			LastError = "";
			var column = new DataColumn(variable.Name, variable.DataType);
			AddColumn(column, variable.IsWeight ? (int) VariableType.Weight : (int) VariableType.Segment);

			foreach (string key in column.ExtendedProperties.Keys)
			{
				variable.ExtendedProperties[key] = column.ExtendedProperties[key];
			}

			UpdateVariableCategories(variable);
		}

		/// <summary>
		/// Checks a segment's categories against the filter manager. First it checks that each key
		/// names an existing filter. Only if that added no errors does it check that categories
		/// exist and that the filters' combined logic verifies. Each problem is appended to
		/// oResults at level 2.
		/// </summary>
		public static void VerifySegmentVariable(CSegmentVariable segment, CFilterManager oFilterManager,
			CVerifyResultCollection oResults)
		{
			//Verify filters exist for all segments
			int count = oResults.ErrorCount;
			for (int i = 0; i < segment.Categories.Count; i++)
			{
				string filter = segment.Categories[i].Key;
				if (string.IsNullOrWhiteSpace(filter))
				{
					oResults.Add(new CVerifyResult
					{
						ErrorLevel = 2,
						ErrorMessage =
							$"Category {i + 1} for {(segment.IsWeight ? "weight" : "segment")} '{segment.Name}' does not have an assigned filter.",
					});
				}
				else if (oFilterManager.FilterByName(filter) == null)
				{
					oResults.Add(new CVerifyResult
					{
						ErrorLevel = 2,
						ErrorMessage =
							$"Category {i + 1} for {(segment.IsWeight ? "weight" : "segment")} '{segment.Name}' is using a filter named '{filter}' which is no longer available.",
					});
				}
			}

			//If we are not throwing errors verify the logic is correct
			if (count != oResults.ErrorCount) return;

			//If we have no categories there is something wrong
			if (segment.Categories.Count == 0)
			{
				oResults.Add(new CVerifyResult(2, $"Segment variable '{segment.Name}' has no categories."));
				return;
			}

			var filters = segment.Categories.Select(pair => pair.Key).ToList();

			CVerifyResultCollection oresults;
			oFilterManager.VerifyRespFilterLogic(filters, out oresults);
			if (oresults.Count > 0)
			{
				oResults.AddRange(oresults);
			}
		}

		/// <summary>
		/// Runs every usable category filter over all respondents. It throws an Exception whose
		/// message lists filters that no longer exist and any respondent matched by more than one
		/// category. Blank keys, and filters whose logic fails verification, are skipped without a
		/// message.
		/// </summary>
		public void CheckSegmentVariableCategories(CSegmentVariable oSegmentVariable)
		{
			LastError = "";
			var stringBuilder = new StringBuilder();
			CFilterManager oFilters = CGlobalVariables.Singleton.Study.FilterManager;
			var missingFilters = new List<string>();
			// Maps each respondent number to every category filter that matched it; a list longer
			// than one marks an overlap.
			var segments = new CMultiDictionary<long, string>();
			var view = new RespondentsDataView
			{
				Numbering = ERespondentNumbering.Enum.INTERNAL,
				NumberingField = "sys_RespNum",
			};

			foreach (KeyValuePair<string, ValueType> o in oSegmentVariable.Categories)
			{
				if (string.IsNullOrWhiteSpace(o.Key))
					continue;

				if (oFilters.FilterByName(o.Key) == null)
				{
					missingFilters.Add(o.Key);
					continue;
				}

				CVerifyResultCollection oresults;
				var filter = new List<string> {o.Key};
				if (
					CGlobalVariables.Singleton.Study.FilterManager.VerifyRespFilterLogic(filter, out oresults))
				{
					view.SetView(filter, this);
					foreach (RespondentRecord r in view)
					{
						segments.Add(r.InternalRespondentNumber, o.Key);
					}
				}
			}

			if (missingFilters.Count == 1)
			{
				stringBuilder.AppendFormat("{0} '{1}' is missing a category (filter) named '{2}'\r\n\r\n",
					oSegmentVariable.IsWeight ? "Weight" : "Segment", oSegmentVariable.Name, missingFilters[0]);
			}
			else if (missingFilters.Count > 1)
			{
				stringBuilder.AppendFormat(
					"{0} '{1}' is missing the following categories (filters):\r\n       {2}\r\n\r\n",
					oSegmentVariable.IsWeight ? "Weight" : "Segment", oSegmentVariable.Name,
					string.Join("\r\n       ", missingFilters));
			}

			if (segments.Any(p => p.Value.Count > 1))
			{
				stringBuilder.Append("Some respondents qualified for multiple categories (filters).\r\n\r\n");
			}
			foreach (KeyValuePair<long, List<string>> segment in segments)
			{
				if (segment.Value.Count > 1)
				{
					stringBuilder.AppendFormat(
						"Respondent {0} qualifies for the following categories (filters):\r\n       {1}\r\n\r\n", segment.Key,
						string.Join("\r\n       ", segment.Value));
				}
			}

			if (stringBuilder.Length > 0)
			{
				throw new Exception(stringBuilder.ToString());
			}
		}

		/// <summary>
		/// Writes only what changed: the SET list and its positional parameters are appended in the
		/// same order, with column_id last. A rename moves the compiled segment entry, which must
		/// already exist. Changed categories are rewritten and recompiled through
		/// UpdateVariableCategories.
		/// </summary>
		public void UpdateSegmentVariable(CSegmentVariable oldvariable, CSegmentVariable newvariable)
		{
			LastError = "";
			if (oldvariable.Equals(newvariable))
				return;

			bool weightsame = oldvariable.IsWeight == newvariable.IsWeight;
			bool datatypesame = oldvariable.DataType == newvariable.DataType;
			bool categoriessame = oldvariable.Categories.Equals(newvariable.Categories);
			bool namesame = oldvariable.Name == newvariable.Name;

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.CommandText = "UPDATE column_map SET ";
				string seperator = "";

				DataColumn datacolumn = m_schema.Columns[oldvariable.Name];

				if (!namesame)
				{
					command.CommandText += "column_name=?";
					command.Parameters.AddWithValue(null, newvariable.Name);
					seperator = ",";

					Func<RespondentRecord, string> value = m_compiledSegments[oldvariable.Name];
					m_compiledSegments.Remove(oldvariable.Name);
					m_compiledSegments[newvariable.Name] = value;

					datacolumn.ColumnName = newvariable.Name;
					datacolumn.ExtendedProperties["column_name"] = newvariable.Name;
				}

				if (!datatypesame)
				{
					command.CommandText += seperator + "data_type=?";
					command.Parameters.AddWithValue(null, DataType.ToValue(newvariable.DataType));
					seperator = ",";

					datacolumn.ExtendedProperties["data_type"] = DataType.ToValue(newvariable.DataType);
				}

				if (!weightsame)
				{
					command.CommandText += seperator + "variable_type=?";
					command.Parameters.AddWithValue(null,
						newvariable.IsWeight ? VariableType.Weight : VariableType.Segment);

					datacolumn.ExtendedProperties["variable_type"] =
						(long) (newvariable.IsWeight ? VariableType.Weight : VariableType.Segment);
				}

				// No SQL runs when only the categories differ.
				if (!namesame || !datatypesame || !weightsame)
				{
					command.CommandText += " WHERE column_id=?";
					command.Parameters.AddWithValue(null, oldvariable.ExtendedProperties["column_id"]);
					command.ExecuteNonQuery();
				}

				if (!categoriessame)
				{
					UpdateVariableCategories(newvariable);
				}
			}
		}

		/// <summary>
		/// Reads column_id, ordinal, data_type and variable_type from the column's
		/// ExtendedProperties, so the column must come from this table's schema.
		/// </summary>
		public CSegmentVariable GetSegmentVariable(DataColumn column)
		{
			LastError = "";
			return GetSegmentVariable((long) column.ExtendedProperties["column_id"], column.ColumnName,
				(long) column.ExtendedProperties["ordinal"], (long) column.ExtendedProperties["data_type"],
				(long) column.ExtendedProperties["variable_type"]);
		}

		/// <summary>
		/// Weight categories keep their double value, while segment categories pass through
		/// TryToLong; a weight category stored as 1.5 stays 1.5.
		/// </summary>
		public CSegmentVariable GetSegmentVariable(long columnId, string name, long ordinal, long datatype, long variabletype)
		{
			LastError = "";
			var segment = new CSegmentVariable
			{
				Name = name,
				DataType = DataType.ToType(datatype),
				IsWeight = variabletype == (long) VariableType.Weight
			};

			segment.ExtendedProperties.Add("column_id", columnId);
			segment.ExtendedProperties.Add("column_name", name);
			segment.ExtendedProperties.Add("ordinal", ordinal);
			segment.ExtendedProperties.Add("data_type", datatype);
			segment.ExtendedProperties.Add("variable_type", variabletype);

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = $"SELECT label,value FROM segment_and_category_values WHERE column_id={columnId} ORDER BY ROWID";

				using (SQLiteDataReader reader2 = command.ExecuteReader())
				{
					while (reader2.Read())
					{
						var key = reader2.GetString(0);
						double label = reader2.GetString(1).StringToDouble(false);

						segment.Categories.Add(new KeyValuePair<string, ValueType>(key, segment.IsWeight ? (ValueType)label : label.TryToLong()));
					}
				}
			}
			return segment;
		}

		/// <summary>
		/// Updates the name and data type the same way UpdateSegmentVariable does, and rewrites the
		/// categories when they differ. When the new VariableType sorts below the old one, the
		/// cache is cleared and the column is blanked in every stored respondent.
		/// </summary>
		public void UpdateMergedVariable(CMergedVariable oldvariable, CMergedVariable newvariable)
		{
			LastError = "";
			if (oldvariable.Equals(newvariable))
				return;

			bool removedCategories = newvariable.VariableType < oldvariable.VariableType;
			bool datatypesame = oldvariable.DataType == newvariable.DataType;
			bool categoriessame = oldvariable.Categories.Equals(newvariable.Categories);
			bool namesame = oldvariable.Name == newvariable.Name;

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					command.Transaction = m_transaction;
				}

				command.CommandText = "UPDATE column_map SET ";
				string seperator = "";
				DataColumn datacolumn = m_schema.Columns[oldvariable.Name];

				if (!namesame)
				{
					command.CommandText += "column_name=?";
					command.Parameters.AddWithValue(null, newvariable.Name);
					seperator = ",";

					datacolumn.ColumnName = newvariable.Name;
					datacolumn.ExtendedProperties["column_name"] = newvariable.Name;
				}

				if (!datatypesame)
				{
					command.CommandText += seperator + "data_type=?";
					command.Parameters.AddWithValue(null, DataType.ToValue(newvariable.DataType));

					datacolumn.DataType = newvariable.DataType;
					datacolumn.ExtendedProperties["data_type"] = DataType.ToValue(newvariable.DataType);
				}

				if (!namesame || !datatypesame)
				{
					command.CommandText += " WHERE column_id=?";
					command.Parameters.AddWithValue(null, oldvariable.ExtendedProperties["column_id"]);
					command.ExecuteNonQuery();
				}

				if (!categoriessame)
				{
					UpdateVariableCategories(newvariable);
				}

				if (removedCategories && RowCount > 0)
				{
					m_respondentcache.Clear();
					command.Parameters.Clear();
					command.CommandText = "UPDATE field_data SET data=? WHERE sys_RespNum=?";
					command.Parameters.Add(null, DbType.Binary);
					command.Parameters.Add(null, DbType.Int64);

					using (SQLiteCommand selectcommand = m_connection.CreateCommand())
					{
						selectcommand.CommandText = "SELECT * FROM field_data";

						using (SQLiteDataReader reader = selectcommand.ExecuteReader())
						{
							// One array is refilled for every row.
							var respondent = new RespondentRecord(this) {Data = new string[ColumnCount]};
							int index = 0;
							while (reader.Read())
							{
								if (Reporter != null)
								{
									index++;
									Reporter.SendProgress(GlobalMethods.ToPercentage(index, RowCount));
								}

								long rowid = reader.GetInt64(0);
								var field0 = (byte[]) reader[1];
								FillRespondentFieldData(respondent.Data, field0);
								// Looks the column up by its current name, which the rename above
								// has already applied.
								respondent.PutValue(datacolumn.ColumnName, null);

								command.Parameters[0].Value = ZipFieldData(respondent.Data);
								command.Parameters[1].Value = rowid;
								command.ExecuteNonQuery();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each variable, deletes its category rows and inserts the current ones in order. It
		/// then recompiles the logic for the segment variables among them and clears the cache.
		/// Every variable needs a column_id in ExtendedProperties, which is set when its column is
		/// added.
		/// </summary>
		public void UpdateVariableCategories(params CAnalysisVariable[] oVariables)
		{
			LastError = "";
			using (SQLiteCommand deletecommand = m_connection.CreateCommand())
			using (SQLiteCommand insertcommand = m_connection.CreateCommand())
			{
				if (m_transaction != null)
				{
					deletecommand.Transaction = m_transaction;
					insertcommand.Transaction = m_transaction;
				}

				deletecommand.CommandText = "DELETE FROM segment_and_category_values WHERE column_id=?";
				deletecommand.Parameters.Add(null, DbType.Int64);

				insertcommand.CommandText =
					"INSERT INTO segment_and_category_values (column_id, label, value) VALUES(?, ?, ?)";
				insertcommand.Parameters.Add(null, DbType.Int64);
				insertcommand.Parameters.Add(null, DbType.String);
				insertcommand.Parameters.Add(null, DbType.Int64);

				var computedsegment = new List<DataColumn>();
				for (var index = 0; index < oVariables.Length; index++)
				{
					CAnalysisVariable variable = oVariables[index];
					if (Reporter != null)
					{
						Reporter.SendProgress(GlobalMethods.ToPercentage(index, oVariables.Length));
					}

					var columnid = (long) variable.ExtendedProperties["column_id"];

					deletecommand.Parameters[0].Value = columnid;
					deletecommand.ExecuteNonQuery();

					insertcommand.Parameters[0].Value = columnid;
					foreach (KeyValuePair<string, ValueType> category in variable.Categories)
					{
						insertcommand.Parameters[1].Value = category.Key;
						// Resetting the DbType lets the parameter infer its type from each value,
						// instead of keeping Int64 or the previous value's type.
						insertcommand.Parameters[2].ResetDbType();
						insertcommand.Parameters[2].Value = category.Value;
						insertcommand.ExecuteNonQuery();
					}

					// Only segment variables get compiled logic; the categories of other variables
					// are just stored.
					if (variable.Category == EDataCategory.Enum.SEGMENT_VARIABLE)
					{
						computedsegment.Add(m_schema.Columns[variable.Name]);
					}
				}

				// CompileSegments yields nothing when no segment variables were collected.
				if (oVariables.Length != 0)
				{
					int i = 0;
					var stringBuilder = new StringBuilder();
					foreach (
						Func<RespondentRecord, string> segvalfunc in CompileSegments(computedsegment.ToArray()))
					{
						if (LastError.Length > 0)
						{
							stringBuilder.AppendLine(LastError);
							LastError = "";
						}
						m_compiledSegments[computedsegment[i].ColumnName] = segvalfunc;
						i++;
					}
					m_respondentcache.Clear();

					if (stringBuilder.Length > 0)
					{
						LastError = stringBuilder.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Discards all compiled segment logic and rebuilds it for every Segment and Weight column
		/// in display order, collecting each segment's errors into LastError. Needs a loaded
		/// schema.
		/// </summary>
		public void RefreshSegments()
		{
			int i = 0;
			var stringBuilder = new StringBuilder();
			var segments = SegmentVariableNames.Select(s => m_schema.Columns[s]).ToArray();
			m_compiledSegments.Clear();
			foreach (Func<RespondentRecord, string> segvalfunc in CompileSegments(segments))
			{
				if (LastError.Length > 0)
				{
					stringBuilder.AppendLine(LastError);
					LastError = "";
				}
				m_compiledSegments[segments[i].ColumnName] = segvalfunc;
				i++;
			}

			m_respondentcache.Clear();

			if (stringBuilder.Length > 0)
			{
				LastError = stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Builds a case-insensitive map from name to info for the given columns, or for the whole
		/// schema, plus a synthetic sys_SequentialRespNum column. Each column goes to the first
		/// matcher that claims it, with its owner taken from the paired converter. Columns that no
		/// matcher claims get a null owner.
		/// </summary>
		public Dictionary<string, CDataInfo> GetDataInfo(IEnumerable<CUploadSymbol> oSymbols = null,
			IEnumerable<DataColumn> columns = null)
		{
			var dataInfo = new Dictionary<string, CDataInfo>(StringComparer.OrdinalIgnoreCase);
			var oListMgr = (CListManager) CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			var oPwdMgr = (CPasswordManager) CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager");
			var oMergeFieldMgr =
				(CMergedFieldManager) CGlobalVariables.Singleton.EventManager.GetListener("CMergedFieldManager");
			var oPassMgr = (CPassInFieldManager) CGlobalVariables.Singleton.EventManager.GetListener("CPassInFieldManager");
			var oSystemMgr = new CSystemExportSymbolManager();

			var dataColumns = new List<DataColumn>(columns ?? m_schema.Columns.Cast<DataColumn>());
			dataColumns.AddRange(new[] {new DataColumn("sys_SequentialRespNum", typeof (long))});

			Dictionary<string, CMergedVariable> oMergedVars = MergedVariables.ToDictionary(v => v.Name,
				StringComparer.OrdinalIgnoreCase);

			var oSegVars = new HashSet<string>(SegmentVariableNames, StringComparer.OrdinalIgnoreCase);

			var names = new List<string>();
			oListMgr.GetFriendlyItems(names);
			var oListVars = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);

			names.Clear();
			oPwdMgr.GetFriendlyItems(names);
			var oPassVars = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);

			names.Clear();
			oMergeFieldMgr.GetFriendlyItems(names);
			var oMergedFieldVars = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);

			names.Clear();
			oPassMgr.GetFriendlyItems(names);
			var oPassinVars = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);

			Dictionary<string, CUploadSymbol> oUploadSymbols;
			if (oSymbols == null)
			{
				var symbolMgr = new CExportSymbolManager();
				IList<CUploadSymbol> symbols = symbolMgr.LoadUploadSymbols(new CoReportProgress(), ESymbolUse.Enum.EXPORT);
				oUploadSymbols = symbols.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				oUploadSymbols = oSymbols.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
			}

			// Matches names that start with sys_ unless the next characters are one of the listed
			// prefixes: sys_RespNum matches, a name starting sys_CBC does not.
			var rSystemFields = new Regex("^sys_(?!MXD|CBC|ACBC|CVA|ACA)", RegexOptions.Compiled);

			// Order matters: upload symbols win over merged variables, which win over segments,
			// and so on. matchers[i] is paired with converters[i].
			var matchers = new Predicate<DataColumn>[]
			{
				x => oUploadSymbols.ContainsKey(x.ColumnName),
				x => oMergedVars.ContainsKey(x.ColumnName),
				x => oSegVars.Contains(x.ColumnName),
				x => IsConstructedList(x, oListVars),
				x => oPassVars.Contains(x.ColumnName),
				x => oMergedFieldVars.Contains(x.ColumnName),
				x => oPassinVars.Contains(x.ColumnName),
				x => rSystemFields.IsMatch(x.ColumnName),
			};

			var converters = new Converter<DataColumn, IDataOwner>[]
			{
				x => oUploadSymbols[x.ColumnName].Owner,
				x => oMergedVars[x.ColumnName],
				GetSegmentVariable,
				x => oListMgr,
				x => oPwdMgr,
				x => oMergeFieldMgr,
				x => oPassMgr,
				x => oSystemMgr
			};

			// CategorizeFields nulls claimed entries instead of removing them, so Count never
			// changes and this check only skips the loop when the input is empty.
			for (int i = 0; i < matchers.Length && dataColumns.Count > 0; i++)
			{
				CategorizeFields(dataColumns, dataInfo, matchers[i], converters[i]);
			}

			foreach (DataColumn item in dataColumns.Where(c => c != null))
			{
				EDataType.Enum datatype;
				// Maps by type name: String is TEXT, Double is NUMERIC, and every other type,
				// Boolean and Single included, is INTEGER.
				switch (item.DataType.Name)
				{
					case "String":
						datatype = EDataType.Enum.TEXT;
						break;
					case "Double":
						datatype = EDataType.Enum.NUMERIC;
						break;
					default:
						datatype = EDataType.Enum.INTEGER;
						break;
				}

				var data = new CDataInfo
				{
					Name = item.ColumnName,
					Owner = null,
					DBInfo = item,
					DataType = datatype
				};
				dataInfo.Add(item.ColumnName, data);
			}

			return dataInfo;
		}

		public void ClearLastError()
		{
			LastError = "";
		}

		#endregion public methods

		#region DataType

		/// <summary>
		/// variable_type codes stored in column_map.
		/// </summary>
		public static class VariableType
		{
			public const int Collected = 0;
			public const int AutoField = 1;
			public const int Merged = 2;
			public const int Segment = 3;
			public const int Weight = 4;

			/// <summary>
			/// Only auto fields reject nulls.
			/// </summary>
			public static bool AllowDBNull(long variableType)
			{
				switch (variableType)
				{
					case AutoField:
						return false;
				}
				return true;
			}

			/// <summary>
			/// Auto fields and computed segment and weight columns are not editable; collected and
			/// merged columns are.
			/// </summary>
			public static bool ReadOnly(long variableType)
			{
				switch (variableType)
				{
					case AutoField:
					case Segment:
					case Weight:
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// data_type codes stored in column_map. The numbers are persisted in files, so changing
		/// one would make existing files be read with a different type.
		/// </summary>
		public static class DataType
		{
			public const int Byte = 1;
			public const int Boolean = 2;
			public const int Int16 = 3;
			public const int Int32 = 4;
			public const int Int64 = 5;
			public const int Single = 6;
			public const int Double = 7;
			public const int Decimal = 8;
			public const int String = 9;
			public const int Blob = 10;

			/// <summary>
			/// Byte and any code not listed throw; Blob has an empty name.
			/// </summary>
			public static string FriendlyName(long type)
			{
				switch (type)
				{
					case Boolean:
						return "Binary 1 or 0 value";
					case Int16:
					case Int32:
					case Int64:
						return "Integer number";
					case Single:
					case Double:
					case Decimal:
						return "Decimal number";
					case String:
						return "Text value";
					case Blob:
						return "";
				}
				throw new Exception("Unknown Type");
			}

			/// <summary>
			/// Byte through Int64 and Boolean are categorical and the floating types are
			/// continuous; every other code, String and Blob included, is text.
			/// </summary>
			public static EMergedVariableType.Enum ToMergedType(long value)
			{
				switch (value)
				{
					case Byte:
					case Boolean:
					case Int16:
					case Int32:
					case Int64:
						return EMergedVariableType.Enum.CATEGORICAL;
					case Single:
					case Double:
					case Decimal:
						return EMergedVariableType.Enum.CONTINUOUS;
				}
				return EMergedVariableType.Enum.TEXT;
			}

			/// <summary>
			/// The reverse of ToValue, except that Byte has no CLR type here and throws, as does
			/// any unknown code.
			/// </summary>
			public static Type ToType(long type)
			{
				switch (type)
				{
					case Boolean:
						return typeof (bool);
					case Int16:
						return typeof (short);
					case Int32:
						return typeof (int);
					case Int64:
						return typeof (long);
					case Single:
						return typeof (float);
					case Double:
						return typeof (double);
					case Decimal:
						return typeof (decimal);
					case String:
						return typeof (string);
					case Blob:
						return typeof (byte[]);
				}
				throw new Exception("Unknown Type");
			}

			/// <summary>
			/// Types that aren't mapped, such as byte or DateTime, return 0, which matches no code.
			/// </summary>
			public static long ToValue(Type type)
			{
				var dictionary = new Dictionary<Type, long>
				{
					{typeof (bool), Boolean},
					{typeof (short), Int16},
					{typeof (int), Int32},
					{typeof (long), Int64},
					{typeof (float), Single},
					{typeof (double), Double},
					{typeof (decimal), Decimal},
					{typeof (string), String},
					{typeof (byte[]), Blob},
				};
				long ret;
				dictionary.TryGetValue(type, out ret);
				return ret;
			}
		}

		#endregion

		/// <summary>
		/// Converts a version 5 or earlier respondent datatable into a version 6+ respondent datatable
		/// </summary>
		public static void Convert()
		{
			// Prefers the current _data.db3 file and falls back to the older _data.sqlite name; it
			// does nothing when neither exists.
			string respondentDatabaseFilename = GetDataTableFileName();
			if (!File.Exists(respondentDatabaseFilename))
				respondentDatabaseFilename = GetOldDatabaseFilename();
			if (!File.Exists(respondentDatabaseFilename))
				return;

			string extension = Path.GetExtension(respondentDatabaseFilename);
			switch (extension)
			{
				case ".sqlite":
					ConvertSqliteExtension(respondentDatabaseFilename);
					return;
				case ".db3":
					if (IsOldRespondentDatabaseFormat(respondentDatabaseFilename))
					{
						ConvertOldRespondentDatabaseFormat(respondentDatabaseFilename);
						return;
					}
					break;
				default:
					return;
			}

			// Reached only for a .db3 file that isn't in the old layout. It is opened writable
			// without a schema, and Upgrade warns when its schema_version differs.
			using (var respondentsDataTable = new RespondentsDataTable())
			{
				respondentsDataTable.Open(respondentDatabaseFilename, false, false);
				respondentsDataTable.Upgrade();
			}
		}

		/// <summary>
		/// True for any .sqlite path, and for a .db3 that has the old info and columnmap tables or
		/// whose stored versions differ from the current ones. Null and other extensions give
		/// false.
		/// </summary>
		public static bool ShouldConvertDatabaseFormat(string databaseFilename)
		{
			if (databaseFilename == null)
				return false;

			string extension = Path.GetExtension(databaseFilename);

			switch (extension)
			{
				case ".sqlite":
					return true;
				case ".db3":
					if (IsOldRespondentDatabaseFormat(databaseFilename))
						return true;
					using (var respondentsDataTable = new RespondentsDataTable())
					{
						respondentsDataTable.Open(databaseFilename, true, false);
						return respondentsDataTable.ShouldConvert();
					}
			}

			return false;
		}

		/// <summary>
		/// Moves the old file to a temporary name, opens it directly, and builds a current-format
		/// file at the original path. Columns are recreated in old ordinal order. Each respondent
		/// is then assembled from data1 and its matching rows in data2 through dataN, and
		/// bulk-inserted under one transaction that is committed before VACUUM.
		/// </summary>
		private static void ConvertOldRespondentDatabaseFormat(string databaseFileName)
		{
			string filename = Path.GetTempFileName();
			// GetTempFileName creates an empty file, so it is deleted before the move takes its
			// name.
			if (File.Exists(filename))
				File.Delete(filename);
			File.Move(databaseFileName, filename);
			filename = GetUNCDbPath(filename);

			using (var oldconnection = new SQLiteConnection("Data Source=" + filename))
			{
				oldconnection.Open();

				using (var datatable = new RespondentsDataTable())
				{
					datatable.Open(databaseFileName, false, false);
					datatable.BeginTransaction();
					long numberofdatatables = 0;

					using (var datacommand = oldconnection.CreateCommand())
					{
						datacommand.CommandText = "SELECT number_of_datatables FROM info";
						using (SQLiteDataReader datareader = datacommand.ExecuteReader())
						{
							if (datareader.Read())
							{
								numberofdatatables = System.Convert.ToInt64(datareader[0]);
							}
						}

						datacommand.CommandText = "SELECT column_map_id,name,variable_type,data_type FROM columnmap ORDER BY ordinal";

						var nametoordinal = new Dictionary<string, int>();
						int ordinal = 0;

						using (SQLiteDataReader datareader = datacommand.ExecuteReader())
						{
							while (datareader.Read())
							{
								var columnmapid = System.Convert.ToInt64(datareader[0]);

								// column_map_id 1 is skipped and gets no slot.
								if (columnmapid == 1)
									continue;

								var name = datareader.GetString(1);
								var vartype = datareader.GetByte(2);
								var datatype = datareader.GetByte(3);

								// Columns in the data tables are named var followed by the
								// column_map_id, so var17, for example, maps to the next slot.
								// Every kept column takes a slot here, merged and segment columns
								// included, in the order the new table adds them.
								nametoordinal[$"var{columnmapid}"] = ordinal++;

								EMergedVariableType.Enum mergedVariableType = EMergedVariableType.Enum.TEXT;
								Type type;
								switch (datatype)
								{
									case (byte) EDatabaseDataType.Enum.BYTE:
									case (byte) EDatabaseDataType.Enum.INT16:
									case (byte) EDatabaseDataType.Enum.INT32:
									case (byte) EDatabaseDataType.Enum.INT64:
									case (byte) EDatabaseDataType.Enum.UINT16:
									case (byte) EDatabaseDataType.Enum.UINT32:
									case (byte) EDatabaseDataType.Enum.UINT64:
										type = typeof (long);
										mergedVariableType = EMergedVariableType.Enum.CATEGORICAL;
										break;
									case (byte) EDatabaseDataType.Enum.BOOLEAN:
										mergedVariableType = EMergedVariableType.Enum.CATEGORICAL;
										type = typeof (bool);
										break;

									case (byte) EDatabaseDataType.Enum.STRING:
									case (byte) EDatabaseDataType.Enum.CHAR:
									case (byte) EDatabaseDataType.Enum.GUID:
										type = typeof (string);
										break;
									case (byte) EDatabaseDataType.Enum.SINGLE:
									case (byte) EDatabaseDataType.Enum.DOUBLE:
									case (byte) EDatabaseDataType.Enum.DECIMAL:
										mergedVariableType = EMergedVariableType.Enum.CONTINUOUS;
										type = typeof (double);
										break;
									default:
										type = typeof (string);
										break;
								}

								// 1 equals VariableType.AutoField: these two system columns become
								// auto fields, and every other plain column is Collected (0).
								int columnIsCollected = 0;

								switch (vartype)
								{
									case (byte) EVariableType.Enum.AUTO_FIELD:
										if (name == "sys_RespNum" || name == "sys_ElapsedTime")
											columnIsCollected = 1;
										break;
									case (byte) EVariableType.Enum.MERGED_VARIABLE:
										var mergedVariable = new CMergedVariable
										{
											Name = name,
											DataType = type,
											VariableType = mergedVariableType
										};
										if (mergedVariableType == EMergedVariableType.Enum.CATEGORICAL)
										{
											using (SQLiteCommand subcommand = oldconnection.CreateCommand())
											{
												subcommand.CommandText =
													"SELECT label,value FROM segment_and_category_values WHERE column_map_id=" + columnmapid;
												using (SQLiteDataReader subreader = subcommand.ExecuteReader())
												{
													while (subreader.Read())
													{
														mergedVariable.Categories.Add(new KeyValuePair<string, ValueType>(subreader.GetString(0),
															(subreader.GetDouble(1)).TryToLong()));
													}
												}
											}
										}
										datatable.AddMergedVariable(mergedVariable);
										continue;
									case (byte) EVariableType.Enum.SEGMENT_VARIABLE:
									case (byte) EVariableType.Enum.WEIGHT_VARIABLE:
										var oSegment = new CSegmentVariable
										{
											Name = name,
											DataType = type,
											IsWeight = vartype == (byte)EVariableType.Enum.WEIGHT_VARIABLE
										};

										using (SQLiteCommand subcommand = oldconnection.CreateCommand())
										{
											subcommand.CommandText =
												"SELECT label,value FROM segment_and_category_values WHERE column_map_id=" +
												columnmapid;
											using (SQLiteDataReader subreader = subcommand.ExecuteReader())
											{
												while (subreader.Read())
												{
													oSegment.Categories.Add(new KeyValuePair<string, ValueType>(subreader.GetString(0), subreader.GetDouble(1).TryToLong()));
												}
											}
										}
										datatable.AddSegmentVariable(oSegment);
										continue;
								}
								datatable.AddColumn(new DataColumn(name, type), columnIsCollected);
							}
						}

						if (numberofdatatables > 0)
						{
							// Slots follow the new schema's column count and are filled in the
							// order nametoordinal assigned them.
							var respondent = new string[datatable.Schema.Columns.Count];
							datacommand.CommandText = "SELECT * FROM data1";
							datatable.BeginBulkInsertRespondent();

							using (SQLiteCommand subcommand = oldconnection.CreateCommand())
							{

								using (SQLiteDataReader reader = datacommand.ExecuteReader())
								{
									while (reader.Read())
									{
										// The first column of data1 is the key for finding
										// matching rows in the other data tables; the stored
										// respondent number comes from slot 0 instead.
										long respondentid = System.Convert.ToInt64(reader[0]);

										for (int i = 1; i < reader.FieldCount; i++)
										{
											ordinal = nametoordinal[reader.GetName(i)];
											respondent[ordinal] = GetValueToConvert(reader, i);
										}

										for (int i = 2; i <= numberofdatatables; i++)
										{
											subcommand.CommandText = $"SELECT * FROM data{i} WHERE sys_SequentialRespNum={respondentid}";
											using (SQLiteDataReader subreader = subcommand.ExecuteReader())
											{
												while (subreader.Read())
												{
													for (int j = 1; j < subreader.FieldCount; j++)
													{
														ordinal = nametoordinal[subreader.GetName(j)];
														respondent[ordinal] = GetValueToConvert(subreader, j);
													}
												}
											}
										}
										// Slot 0 must hold a numeric respondent number, or
										// long.Parse throws.
										datatable.AddRespondent(long.Parse(respondent[0]), respondent);
									}
								}
							}
							datatable.EndBulkInsertRespondent();
						}
					}
					datatable.Commit();
					datatable.Vacuum();
				}
			}
		}

		/// <summary>
		/// Determines whether a respondent database is in the old format.
		/// </summary>
		private static bool IsOldRespondentDatabaseFormat(string oldDatabaseFilename)
		{
			// A missing or empty file is never treated as old format.
			var fileInfo = new FileInfo(oldDatabaseFilename);
			//Brand new datatables can have zero size so don't convert unless there is data.
			if (!fileInfo.Exists || fileInfo.Length == 0)
				return false;

			oldDatabaseFilename = GetUNCDbPath(oldDatabaseFilename);

			using (var oldconnection = new SQLiteConnection("Data Source=" + oldDatabaseFilename))
			{
				oldconnection.Open();

				using (SQLiteCommand datacommand = oldconnection.CreateCommand())
				{
					datacommand.CommandText =
						"SELECT name FROM sqlite_master WHERE type='table' AND name!='sqlite_sequence'";

					var tablenames = new HashSet<string>();

					using (SQLiteDataReader datareader = datacommand.ExecuteReader())
					{
						while (datareader.Read())
						{
							tablenames.Add(datareader.GetString(0));
						}
					}

					// The old layout is recognised by having both an info table and a columnmap
					// table.
					if (tablenames.Contains("info") && tablenames.Contains("columnmap"))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Moves the .sqlite file to a temporary path and writes a .db3 file at its old location.
		/// Tables are read in natural name order, and their columns become the new schema, with
		/// merged and segment columns identified from merged_vars and segment_vars. Each respondent
		/// is built from t1 plus the matching rows of the other tables.
		/// </summary>
		private static void ConvertSqliteExtension(string oldDatabaseFilename)
		{
			var fileInfo = new FileInfo(oldDatabaseFilename);
			//Brand new datatables can have zero size so don't convert unless there is data.
			if (!fileInfo.Exists || fileInfo.Length == 0)
				return;

			string filename = Path.GetTempFileName();
			if (File.Exists(filename))
				File.Delete(filename);
			fileInfo.MoveTo(filename);

			using (var oldconnection = new SQLiteConnection("Data Source=" + GetUNCDbPath(filename)))
			{
				oldconnection.Open();

				using (var datatable = new RespondentsDataTable())
				{
					string oldFilename = Path.ChangeExtension(oldDatabaseFilename, ".db3");

					datatable.Open(oldFilename, false, false);
					datatable.BeginTransaction();

					using (SQLiteCommand datacommand = oldconnection.CreateCommand())
					{
						datacommand.CommandText =
							"SELECT name FROM sqlite_master WHERE type='table' AND name!='sqlite_sequence'";

						var tables = new HashSet<string>();

						using (SQLiteDataReader datareader = datacommand.ExecuteReader())
						{
							while (datareader.Read())
							{
								tables.Add(datareader.GetString(0));
							}
						}

						var mergedvariablenames = new HashSet<string>();
						if (tables.Contains("merged_vars"))
						{
							datacommand.CommandText = "SELECT * FROM merged_vars";
							using (SQLiteDataReader datareader = datacommand.ExecuteReader())
							{
								while (datareader.Read())
								{
									mergedvariablenames.Add(datareader.GetString(0));
								}
							}
						}

						var segmentvariables = new Dictionary<string, CSegmentVariable>(StringComparer.OrdinalIgnoreCase);
						if (tables.Contains("segment_vars"))
						{
							datacommand.CommandText = "SELECT * FROM segment_vars";
							using (SQLiteDataReader datareader = datacommand.ExecuteReader())
							{
								while (datareader.Read())
								{
									segmentvariables[datareader.GetString(0)] = new CSegmentVariable
									{
										Name = datareader.GetString(0),
										IsWeight = datareader.GetBoolean(1)
									};
								}
							}

							foreach (KeyValuePair<string, CSegmentVariable> s in segmentvariables)
							{
								// Each segment's categories live in a table named after it with
								// two leading underscores; the runtime type of the value column
								// becomes the segment's DataType.
								datacommand.CommandText = "SELECT * FROM __" + s.Key;
								using (SQLiteDataReader datareader = datacommand.ExecuteReader())
								{
									while (datareader.Read())
									{
										s.Value.DataType = datareader[1].GetType();
										var key = (ValueType) datareader[1];
										s.Value.Categories.Add(new KeyValuePair<string, ValueType>(datareader.GetString(0), key));
									}
								}
							}
						}

						tables.Remove("merged_vars");
						tables.Remove("segment_vars");
						var naturalStringComparer = new CNaturalStringComparer();
						var orderedtables = tables.ToArray();
						// Natural ordering puts t10 after t9, which a plain string sort would not;
						// the respondent assembly below relies on this same order.
						orderedtables.TimSort(naturalStringComparer.Compare);

						foreach (string tablename in orderedtables)
						{
							datacommand.CommandText = "PRAGMA table_info(" + tablename + ")";
							using (SQLiteDataReader datareader = datacommand.ExecuteReader())
							{
								while (datareader.Read())
								{
									AddConvertedSqliteColumn(datatable, datareader, mergedvariablenames, segmentvariables);
								}
							}
						}

						using (SQLiteCommand respondentcommand = oldconnection.CreateCommand())
						{
							datatable.BeginBulkInsertRespondent();
							// t1 must sort first in natural order, because the loop below skips
							// the first ordered table as already read.
							datacommand.CommandText = "SELECT * FROM t1";
							var respondent = new string[datatable.Schema.Columns.Count];

							using (SQLiteDataReader reader = datacommand.ExecuteReader())
							{
								while (reader.Read())
								{
									long respondentid = reader.GetInt64(0);
									int nextindex = 0;

									// Field 0 is sys_SequentialRespNum, which
									// AddConvertedSqliteColumn leaves out of the schema, so it is
									// skipped here and in every other table.
									for (int i = 1; i < reader.FieldCount; i++)
									{
										respondent[nextindex++] = GetValueToConvert(reader, i);
									}

									foreach (string tablename in orderedtables.Skip(1))
									{
										respondentcommand.CommandText = $"SELECT * FROM {tablename} WHERE sys_SequentialRespNum={respondentid}";
										using (SQLiteDataReader subreader = respondentcommand.ExecuteReader())
										{
											while (subreader.Read())
											{
												for (int j = 1; j < subreader.FieldCount; j++)
												{
													respondent[nextindex++] = GetValueToConvert(subreader, j);
												}
											}
										}
									}
									datatable.AddRespondent(long.Parse(respondent[0]), respondent);
								}
							}
							datatable.EndBulkInsertRespondent();
						}

					}

					datatable.Commit();
					datatable.Vacuum();
				}
			}
		}

		/// <summary>
		/// Maps a declared SQLite type to a CLR type: INTEGER to long, NUMERIC to bool, DOUBLE to
		/// double, and anything else to string. It then adds the column as an auto field, a merged,
		/// a segment or a plain collected column. sys_SequentialRespNum is not carried over.
		/// </summary>
		private static void AddConvertedSqliteColumn(RespondentsDataTable datatable, IDataRecord reader, ICollection<string> oldMergedVars, IDictionary<string, CSegmentVariable> oldSegmentVariables)
		{
			int variabletype = 0;
			string columnname = reader.GetString(1);
			string typename = reader.GetString(2);
			long nullabe = reader.GetInt64(3);

			Type datatype;
			switch (typename)
			{
				case "INTEGER":
					datatype = typeof (long);
					break;
				case "NUMERIC":
					datatype = typeof (bool);
					break;
				case "DOUBLE":
					datatype = typeof (double);
					break;
				case "TEXT":
					datatype = typeof (string);
					break;
				default:
					datatype = typeof (string);
					break;
			}


			switch (columnname)
			{
				case ("sys_SequentialRespNum"):
					return;
				case ("sys_RespNum"):
				case ("sys_ElapsedTime"):
					variabletype = (int) VariableType.AutoField;
					break;
				default:
					if (oldMergedVars.Contains(columnname))
					{
						EMergedVariableType.Enum mergedType = EMergedVariableType.Enum.TEXT;
						// Numeric merged variables become continuous here, not categorical, so no
						// categories are converted for them.
						if (typename == "INTEGER" || typename == "NUMERIC" || typename == "DOUBLE")
							mergedType = EMergedVariableType.Enum.CONTINUOUS;
						datatable.AddMergedVariable(new CMergedVariable
						{
							DataType = datatype,
							Name = columnname,
							VariableType = mergedType
						});
						return;
					}
					if (oldSegmentVariables.ContainsKey(columnname))
					{
						datatable.AddSegmentVariable(oldSegmentVariables[columnname]);
						return;
					}

					break;
			}

			datatable.AddColumn(new DataColumn(columnname, datatype) {AllowDBNull = nullabe == 1,}, variabletype);
		}

		/// <summary>
		/// Nulls stay null and are later written as empty text. Doubles are formatted through
		/// ToFloatingPointString with 15 as the argument, and other values use ToString.
		/// </summary>
		private static string GetValueToConvert(IDataRecord reader, int i)
		{
			if (reader.IsDBNull(i))
				return null;
			if (DataType.ToValue(reader[i].GetType()) == DataType.Double)
				return reader.GetDouble(i).ToFloatingPointString(15);
			return reader[i].ToString();
		}

		/// <summary>
		/// Resolves a mapped drive to its UNC form. A path that then starts with two backslashes
		/// gets two more, so it starts with four.
		/// </summary>
		private static string GetUNCDbPath(string filename)
		{
			filename = GlobalMethods.GetUNCPath(filename);
			if (filename.Length >= 2 && filename.StartsWith(@"\\"))
				filename = @"\\" + filename;
			return filename;
		}

		/// <summary>
		/// only used in Conversion.
		/// </summary>
		public static string GetOldDatabaseFilename()
		{
			return Path.Combine(CGlobalVariables.Singleton.Study.Path,
				CGlobalVariables.Singleton.Study.Name + "_data.sqlite");
		}

		/// <summary>
		/// Opens the study's data file read-only without loading the schema, only to count rows,
		/// and closes it again.
		/// </summary>
		public static int GetRespondentRowCount()
		{
			using (var datatable = new RespondentsDataTable())
			{
				datatable.Open(GetDataTableFileName(), true, false);
				return datatable.RowCount;
			}
		}

		public static void GetRowAndColumnCount(out int rowcount, out int columncount)
		{
			using (var datatable = new RespondentsDataTable())
			{
				datatable.Open(GetDataTableFileName(), true, false);
				rowcount = datatable.RowCount;
				columncount = datatable.ColumnCount;
			}
		}

		/// <summary>
		/// The caller owns the returned open instance and must dispose it.
		/// </summary>
		public static RespondentsDataTable GetRespondentsDataTable()
		{
			var datatable = new RespondentsDataTable();
			datatable.Open(GetDataTableFileName(), false, true);

			return datatable;
		}

		/// <summary>
		/// Runs the same open on a thread-pool task; the caller disposes the result.
		/// </summary>
		public static Task<RespondentsDataTable> GetRespondentsDataTableAsync()
		{
			return Task.Factory.StartNew(() =>
			{
				var datatable = new RespondentsDataTable();
				datatable.Open(GetDataTableFileName(), false, true);
				return datatable;
			});
		}

		public static string GetDataTableFileName()
		{
			return Path.Combine(CGlobalVariables.Singleton.Study.Path,
				CGlobalVariables.Singleton.Study.Name + "_data.db3");
		}

		/// <summary>
		/// Repeatedly finds the next non-null entry the matcher accepts and records it under its
		/// column name, so a later match with the same name replaces an earlier one. It then nulls
		/// that list entry so later categories skip it. Only Double maps to NUMERIC and String to
		/// TEXT; every other type, Single included, is INTEGER.
		/// </summary>
		public static void CategorizeFields(List<DataColumn> oDataColumns, Dictionary<string, CDataInfo> oDataInfo,
			Predicate<DataColumn> oColumnMatcher, Converter<DataColumn, IDataOwner> oColumnToOwner)
		{
			int findIndex = oDataColumns.FindIndex(x => x != null && oColumnMatcher(x));
			while (findIndex != -1)
			{
				DataColumn dc = oDataColumns[findIndex];

				EDataType.Enum datatype;
				long longenum = DataType.ToValue(dc.DataType);
				switch (longenum)
				{
					case DataType.Double:
						datatype = EDataType.Enum.NUMERIC;
						break;
					case DataType.String:
						datatype = EDataType.Enum.TEXT;
						break;
					default:
						datatype = EDataType.Enum.INTEGER;
						break;
				}
				CDataInfo oData = new CDataInfo
				{
					Name = dc.ColumnName,
					Owner = oColumnToOwner(dc),
					DBInfo = dc,
					DataType = datatype
				};
				oDataInfo[oData.Name] = oData;
				oDataColumns[findIndex] = null;
				findIndex = oDataColumns.FindIndex(findIndex + 1, x => x != null && oColumnMatcher(x));
			}
		}

		/// <summary>
		/// If the loop-variable pattern matches and its first group names a known list, that base
		/// name is checked; otherwise the name is looked up as given.
		/// </summary>
		public static bool IsConstructedList(string strField, HashSet<string> oListVars)
		{
			Match loopMatch = CGlobalVariables.Singleton.LoopVar.Match(strField);

			if (loopMatch.Success &&
				oListVars.Contains(loopMatch.Groups[1].Value))
			{
				strField = loopMatch.Groups[1].Value;
			}

			return oListVars.Contains(strField);
		}

		public static bool IsConstructedList(DataColumn oItem, HashSet<string> oListVars)
		{
			return IsConstructedList(oItem.ColumnName, oListVars);
		}

		#region private methods

		/// <summary>
		/// All tables and the category index are created in one transaction; IF NOT EXISTS leaves
		/// an existing file's tables as they are.
		/// </summary>
		private void CreateTables()
		{
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				using (SQLiteTransaction transaction = m_connection.BeginTransaction())
				{
					command.Transaction = transaction;

					command.CommandText = PropertiesSchema;
					command.ExecuteNonQuery();

					command.CommandText = ColumnsSchema;
					command.ExecuteNonQuery();

					command.CommandText = FieldDataSchema;
					command.ExecuteNonQuery();

					command.CommandText = SegmentSchema;
					command.ExecuteNonQuery();

					command.CommandText =
						"CREATE INDEX IF NOT EXISTS segment_and_category_index1 ON segment_and_category_values (column_id, label)";
					command.ExecuteNonQuery();

					transaction.Commit();
				}
			}
			m_connection.ReleaseMemory();
		}

		/// <summary>
		/// Inserts only the keys missing from m_properties and records them in memory too; it runs
		/// after LoadProperties has read the stored keys.
		/// </summary>
		private void InsertPropertyDefaults()
		{
			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				using (SQLiteTransaction transaction = m_connection.BeginTransaction())
				{
					command.Transaction = transaction;
					command.CommandText = "INSERT INTO properties (key, value) VALUES(?, ?)";
					command.Parameters.Add(null, DbType.String);
					command.Parameters.Add(null, DbType.String);

					if (!m_properties.ContainsKey("schema_version"))
					{
						command.Parameters[0].Value = "schema_version";
						command.Parameters[1].Value = CurrentSchemaVersion;
						command.ExecuteNonQuery();
						m_properties["schema_version"] = (long) CurrentSchemaVersion;
					}

					if (!m_properties.ContainsKey("data_schema_version"))
					{
						command.Parameters[0].Value = "data_schema_version";
						command.Parameters[1].Value = CurrentDataSchemaVersion;
						command.ExecuteNonQuery();
						m_properties["data_schema_version"] = (long) CurrentDataSchemaVersion;
					}

					if (!m_properties.ContainsKey("zaldevia_version"))
					{
						command.Parameters[0].Value = "zaldevia_version";
						command.Parameters[1].Value = "8_4_8";
						command.ExecuteNonQuery();
						m_properties["zaldevia_version"] = "8_4_8";
					}

					transaction.Commit();
				}
			}
			m_connection.ReleaseMemory();
		}

		/// <summary>
		/// Reads every property, converting each value with TryConvertType, and then fills in
		/// defaults when the file is writable. A file without a properties table is left with no
		/// properties, which ShouldConvert treats as not needing conversion.
		/// </summary>
		private void LoadProperties()
		{
			m_properties.Clear();
			try
			{
				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					command.CommandText = "SELECT * FROM properties";

					using (SQLiteDataReader reader2 = command.ExecuteReader())
					{
						while (reader2.Read())
						{
							var key = reader2.GetString(0);
							string value = reader2.GetString(1);
							m_properties[key] = TryConvertType(value);
						}
					}

					if (!ReadOnly)
						InsertPropertyDefaults();
				}
			}
			catch (SQLiteException exception)
			{
				if (!exception.Message.Contains("no such table: properties"))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Only warns: a schema_version other than the current one shows a message box and changes
		/// nothing.
		/// </summary>
		private void Upgrade()
		{
			var schemaversion = m_properties.Field<long>("schema_version");
			if (schemaversion != CurrentSchemaVersion)
			{
				MessageBox.Show(CGlobalVariables.Singleton.FrmApp, "Unknown version of database opened", "BRASATEC Web",
					MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// With no properties there is nothing to compare, so no conversion is asked for; otherwise
		/// either version differing asks for one.
		/// </summary>
		private bool ShouldConvert()
		{
			if (m_properties.Count == 0)
				return false;
			var schemaversion = m_properties.Field<long>("schema_version");
			if (schemaversion != CurrentSchemaVersion)
				return true;
			var dataversion = m_properties.Field<long>("data_schema_version");
			if (dataversion != CurrentDataSchemaVersion)
				return true;
			return false;
		}

		/// <summary>
		/// Reads columns in column_id order, so data_index numbers them in creation order, which is
		/// their slot order in the packed string. It then adds them to the DataTable sorted by
		/// ordinal for display. Segment and weight columns are compiled last, with errors collected
		/// into LastError.
		/// </summary>
		private void LoadSchema()
		{
			var columns = new List<DataColumn>();

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = "SELECT * FROM column_map ORDER BY column_id";
				int counter = 0;
				var segmentColumns = new List<DataColumn>();
				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						long columnId = reader.GetInt64(0);
						var columnName = reader.GetString(1);
						long ordinal = reader.GetInt64(2);
						long datatype = reader.GetInt64(3);
						long varType = reader.GetInt64(4);

						var column = new DataColumn
						{
							ColumnName = columnName,
							DataType = DataType.ToType(datatype),
							AllowDBNull = VariableType.AllowDBNull(varType),
							ReadOnly = VariableType.ReadOnly(varType),
						};

						if (datatype == DataType.String)
						{
							column.MaxLength = Int32.MaxValue;
						}

						column.ExtendedProperties.Add("column_id", columnId);
						column.ExtendedProperties.Add("column_name", columnName);
						column.ExtendedProperties.Add("ordinal", ordinal);
						column.ExtendedProperties.Add("data_type", datatype);
						column.ExtendedProperties.Add("variable_type", varType);
						column.ExtendedProperties.Add("data_index", counter++);

						columns.Add(column);
						if (varType == VariableType.Segment || varType == VariableType.Weight)
						{
							segmentColumns.Add(column);
						}
					}
				}

				m_columnCount = columns.Count;

				m_schema = new DataTable {Locale = CultureInfo.InvariantCulture};
				m_schema.BeginLoadData();
				m_schema.Columns.AddRange(columns.OrderBy(c => (long) c.ExtendedProperties["ordinal"]).ToArray());
				m_schema.EndLoadData();

				if (segmentColumns.Count > 0)
				{
					m_compiledSegments.Clear();
					int i = 0;
					var stringBuilder = new StringBuilder();

					foreach (
						Func<RespondentRecord, string> segvalfunc in CompileSegments(segmentColumns.ToArray()))
					{
						if (LastError.Length > 0)
						{
							stringBuilder.AppendLine(LastError);
							LastError = "";
						}
						m_compiledSegments[segmentColumns[i].ColumnName] = segvalfunc;
						i++;
					}

					if (stringBuilder.Length > 0)
					{
						LastError = stringBuilder.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields one compiled function per given column, in order, so callers pair the
		/// results by index. Each function tests the column's categories in stored order and
		/// returns the value of the first one whose filter matches, or null when none does.
		/// Categories naming an unknown filter are left out. When a filter refers to missing
		/// columns, LastError is set and that column gets a function returning null.
		/// </summary>
		private IEnumerable<Func<RespondentRecord, string>> CompileSegments(params DataColumn[] segmentVariables)
		{
			if (segmentVariables.Length == 0)
				yield break;

			Hashtable intrinsicFnTable;
			CSymbolTable functionSymbolTable, variableSymbolTable;
			CSymbolTables symbolTables;
			// Reuses the active symbol tables when there are any; otherwise builds analysis tables
			// bound to this data table.
			if (CSymbolTables.ActiveSymbolTable == null)
			{
				intrinsicFnTable = new Hashtable();
				functionSymbolTable = ScriptMethods.GetAnalysisFunctionSymbolTable();
				variableSymbolTable = ScriptMethods.GetAnalysisVariableSymbolTable(this);
				symbolTables = new CSymbolTables(intrinsicFnTable, functionSymbolTable, variableSymbolTable);
			}
			else
			{
				symbolTables = CSymbolTables.ActiveSymbolTable;
			}

			var oParser = new CSSIParser();
			var oTypeChecker = new CTypeChecker();
			var errors = new List<string>();
			var expressions = new List<Expression>();
			var filters = new List<string>();
			var missingColumnNames = new List<string>();

			var expressionParameter = Expression.Parameter(typeof (RespondentRecord), "respondentrecord");

			using (SQLiteCommand command = m_connection.CreateCommand())
			{
				command.CommandText = "SELECT label,value FROM segment_and_category_values WHERE column_id=?";
				command.Parameters.Add(null, DbType.Int64);

				foreach (DataColumn segment in segmentVariables)
				{
					errors.Clear();
					expressions.Clear();
					filters.Clear();

					var columnid = (long) segment.ExtendedProperties["column_id"];
					command.Parameters[0].Value = columnid;
					var categoryVariables = new List<string>();
					var filterslookup = new HashSet<string>();

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						var oExpressionTrees = new List<Expression>();
						while (reader.Read())
						{
							missingColumnNames.Clear();
							oExpressionTrees.Clear();
							string categoryvariable = reader.GetString(0);
							string filter = reader.GetString(1);
							categoryVariables.Add(categoryvariable);
							filters.Add(filter);
							var filterobject = CGlobalVariables.Singleton.Study.FilterManager.FilterByName(categoryvariable);
							if (filterobject != null)
							{
								filterslookup.Add(categoryvariable);
								oParser.Parse(filterobject.Logic, symbolTables);
								oTypeChecker.TypeCheck(oParser.IL, symbolTables);

								// Only the parsed IL's CILExpression items are converted, and the
								// first of them is used as the filter's condition.
								oExpressionTrees.AddRange(oParser.IL.Cast<object>().Where(t => t.GetType().Name == "CILExpression").Select(
									t => IilExpressionToDynamicExpression(((CILExpression) t).GetIILExpression(),
										expressionParameter, missingColumnNames)));

								if (missingColumnNames.Count > 0)
								{
									errors.Add("The following columns are missing for segment " + segment.ColumnName +
														  " - '" + categoryvariable + "': " +
														  string.Join(",", missingColumnNames) +
														  "\nPlease adjust the logic for filter '" + categoryvariable +
														  "' to fix " +
														  "the issue");
								}
								else
								{
									expressions.Add(oExpressionTrees[0]);
								}
							}
						}
					}

					if (errors.Count > 0)
					{
						LastError = string.Join("\n\n", errors);
						yield return r => null;
						continue;
					}

					Expression expression = Expression.Constant(null, typeof (string));

					// Built back to front, so the first category ends up outermost. Categories F1
					// with value 1 and F2 with value 2 give r => F1(r) ? "1" : (F2(r) ? "2" :
					// null). j steps through expressions in step with the categories that had
					// filters.
					for (int i = filters.Count - 1, j = expressions.Count - 1; i >= 0; i--)
					{
						if (filterslookup.Contains(categoryVariables[i]))
						{
							expression = Expression.Condition(expressions[j--],
								Expression.Constant(filters[i]), expression);
						}
					}

					Expression<Func<RespondentRecord, string>> lambda = Expression.Lambda<Func<RespondentRecord, string>>(
						expression, expressionParameter);

					yield return lambda.Compile();
				}
			}
		}

		/// <summary>
		/// Compiles a Dynamic linq expression for the logic of a filter. This function can only be used
		/// by filter sub expressions because the way it deals with the result of the expression. Read
		/// the code carefully.
		/// </summary>
		/// <param name="logic">The C# logic of a query filter</param>
		/// <returns>Returns a function which accepts a respondentrecord as a parameter and produces an expression
		/// which is optimised for evaluating the truthness of a filter for a respondent.</returns>
		internal Func<RespondentRecord, bool> CompileFilter(string logic)
		{
			// Null logic accepts every respondent.
			if (logic == null)
			{
				return r => true;
			}

			CSymbolTables symboltables;
			if (CSymbolTables.ActiveSymbolTable == null)
			{
				symboltables = new CSymbolTables(CSymbolTables.SymbolTypes.ANALYSIS);
			}
			else
			{
				symboltables = CSymbolTables.ActiveSymbolTable;
			}

			var parser = new CSSIParser();
			var typeChecker = new CTypeChecker();
			var expressionTrees = new List<Expression>();
			var expressionParameter = Expression.Parameter(typeof (RespondentRecord), "respondentrecord");
			var missingColumnNames = new List<string>();
			// Cleared here so that HasError below reflects only this compilation.
			LastError = "";

			parser.Parse(logic, symboltables);
			typeChecker.TypeCheck(parser.IL, symboltables);
			expressionTrees.AddRange(parser.IL.Cast<object>().Where(t => t.GetType().Name == "CILExpression").Select(
				t => IilExpressionToDynamicExpression(((CILExpression) t).GetIILExpression(),
					expressionParameter, missingColumnNames)));

			if (missingColumnNames.Count > 0)
			{
				LastError += "The following columns are missing: " +
							 string.Join(",", missingColumnNames) +
							 "Please adjust the logic to fix " +
							 "the issue.";
			}

			// Any missing column makes the whole filter reject every respondent instead of
			// compiling.
			if (HasError)
			{
				return r => false;
			}

			// All top-level expressions are combined with OrElse; Aggregate throws if the logic
			// produced none.
			Expression bodyexpression = expressionTrees.Aggregate(Expression.OrElse);
			Expression<Func<RespondentRecord, bool>> lambda =
				Expression.Lambda<Func<RespondentRecord, bool>>(bodyexpression, expressionParameter);

			return lambda.Compile();
		}

		/// <summary>
		/// Compiles a Dynamic linq expression for the logic of a filter in Context of the filters List Ie. the output of every
		/// filter in the list will be or'd together.
		/// </summary>
		/// <returns>Returns a function which accepts a respondentrecord as a parameter and produces an expression
		/// which is optimised for evaluating the truthness of a filter for a respondent.</returns>
		internal Func<RespondentRecord, bool> CompileFilter(List<string> filters)
		{
			if (filters == null || filters.Count == 0 || 
				filters.All(f=>CGlobalVariables.Singleton.Study.FilterManager.FilterByName(f) == null))
			{
				//Invalid is always true
				return r => true;
			}

			CSymbolTables symboltables;
			if (CSymbolTables.ActiveSymbolTable == null)
			{
				symboltables = new CSymbolTables(CSymbolTables.SymbolTypes.ANALYSIS);
			}
			else
			{
				symboltables = CSymbolTables.ActiveSymbolTable;
			}

			var parser = new CSSIParser();
			var typeChecker = new CTypeChecker();
			var expressionTrees = new List<Expression>();
			var expressionParameter = Expression.Parameter(typeof(RespondentRecord), "respondentrecord");
			var missingColumnNames = new List<string>();
			LastError = "";

			// Unknown filter names are skipped, and the missing columns of each known filter are
			// appended to LastError.
			foreach (string s in filters)
			{
				var filter = CGlobalVariables.Singleton.Study.FilterManager.FilterByName(s);
				if (filter != null)
				{
					missingColumnNames.Clear();
					parser.Parse(filter.Logic, symboltables);
					typeChecker.TypeCheck(parser.IL, symboltables);
					expressionTrees.AddRange(parser.IL.Cast<object>().Where(t => t.GetType().Name == "CILExpression").Select(
						t => IilExpressionToDynamicExpression(((CILExpression) t).GetIILExpression(),
							expressionParameter, missingColumnNames)));

					if (missingColumnNames.Count > 0)
					{
						LastError += "The following columns are missing from filter '" + s + "': " +
									 string.Join(",", missingColumnNames) +
									 "Please adjust the logic to fix " +
									 "the issue.";
					}
				}
			}

			if (HasError)
			{
				return r => false;
			}

			Expression bodyexpression = expressionTrees.Aggregate(Expression.OrElse);
			Expression<Func<RespondentRecord, bool>> lambda =
				Expression.Lambda<Func<RespondentRecord, bool>>(bodyexpression, expressionParameter);

			return lambda.Compile();
		}

		/// <summary>
		/// Converts one parsed node into an expression over the record parameter. Numbers become
		/// nullable double constants, strings become string constants, and symbols become calls to
		/// a typed getter on RespondentRecord. A symbol of an unknown type yields null, which
		/// parent nodes pass upward. Symbols that are not in the schema are added to missingColumns
		/// but still compiled.
		/// </summary>
		private Expression IilExpressionToDynamicExpression(IILExpression oExpression,
			ParameterExpression respondentRecord,
			List<string> missingColumns)
		{
			Expression expression = null;
			string typeName = oExpression.GetType().Name;

			switch (typeName)
			{
				case "CILNumber":
					{
						string numberString = oExpression.Token.Value;

						// Strips leading zeros but keeps at least one character: 007 becomes 7,
						// 0.5 becomes .5, and 0. becomes a lone dot, which the next check turns
						// into 0.
						while (numberString[0].ToString() == "0" && numberString.Length > 1)
						{
							numberString = numberString.Substring(1);
						}

						if (numberString == ".")
						{
							numberString = "0";
						}

						// Converted to double? so that it shares a type with the values
						// GetNullableDouble returns.
						expression = Expression.Convert(Expression.Constant(GlobalMethods.StringToDouble(numberString, false)),
							typeof (double?));
					}
					break;
				case "CILString":
					// Each backslash in the literal becomes two in the constant.
					expression = Expression.Constant(oExpression.Token.Value.Replace(@"\", @"\\"), typeof (string));
					break;
				case "CILSymbol":
					if (!m_schema.Columns.Contains(oExpression.Token.Value))
						missingColumns.Add(oExpression.Token.Value);
					string functionname = "";
					switch (oExpression.ILType)
					{
						case EIlType.Enum.NUMBER_TYPE:
							functionname = "GetNullableDouble";
							break;
						case EIlType.Enum.STRING_TYPE:
							functionname = "GetNonNullString";
							break;
						case EIlType.Enum.BOOLEAN_TYPE:
							functionname = "GetNullableBoolean";
							break;
						default:
							return null;
					}

					Expression arg = Expression.Constant(oExpression.Token.Value, typeof (string));
					MethodInfo method = typeof (RespondentRecord).GetMethod(functionname, new[] {typeof (string)});
					// The getter is found by name, with a single string parameter, and is called
					// with the column name.
					expression = Expression.Call(respondentRecord, method, arg);
					break;
				case "CILFunctionCall":
					return IlFunctionCallToExpressionTree((CILFunctionCall) oExpression, respondentRecord,
						missingColumns);
				case "CILBinaryExpression":
					return IlBinaryExpressionToExpressionTree((CILBinaryExpression) oExpression, respondentRecord,
						missingColumns);
				case "CILUnaryExpression":
					return IilUnaryExpressionToExpressionTree((CILUnaryExpression) oExpression,
						respondentRecord, missingColumns);
			}

			return expression;
		}

		/// <summary>
		/// Applies not, in any case, or unary minus to the operand; any other operator returns the
		/// operand unchanged.
		/// </summary>
		private Expression IilUnaryExpressionToExpressionTree(CILUnaryExpression oUnaryExpression,
			ParameterExpression respondentRecord,
			List<string> missingColumns)
		{
			Expression expression = IilExpressionToDynamicExpression(oUnaryExpression.Expression, respondentRecord,
				missingColumns);

			if (expression == null)
				return null;

			if (string.Compare(oUnaryExpression.Token.Value, "not", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return Expression.Not(expression);
			}

			if (oUnaryExpression.Token.Value == "-")
			{
				return Expression.Negate(expression);
			}

			return expression;
		}

		private Expression IlBinaryExpressionToExpressionTree(CILBinaryExpression oIlBinaryExpression,
			ParameterExpression respondentRecord,
			List<string> missingColumns)
		{
			Expression leftExpression = IilExpressionToDynamicExpression(oIlBinaryExpression.LeftExpression,
				respondentRecord, missingColumns);
			Expression rightExpression = IilExpressionToDynamicExpression(oIlBinaryExpression.RightExpression,
				respondentRecord, missingColumns);

			// If either side is null, the whole node is null.
			if (leftExpression == null | rightExpression == null)
				return null;

			// Operators are matched in lower case, so AND and Mod work too. & concatenates
			// strings, and an unrecognised operator yields a block whose value is the right
			// operand.
			switch (oIlBinaryExpression.Token.Value.ToLower())
			{
				case "^":
					return Expression.Power(leftExpression, rightExpression);
				case "*":
					return Expression.Multiply(leftExpression, rightExpression);
				case "/":
					return Expression.Divide(leftExpression, rightExpression);
				case "mod":
					return Expression.Modulo(leftExpression, rightExpression);
				case "+":
					return Expression.Add(leftExpression, rightExpression);
				case "-":
					return Expression.Subtract(leftExpression, rightExpression);
				case "<":
					return Expression.LessThan(leftExpression, rightExpression);
				case ">":
					return Expression.GreaterThan(leftExpression, rightExpression);
				case "<=":
					return Expression.LessThanOrEqual(leftExpression, rightExpression);
				case ">=":
					return Expression.GreaterThanOrEqual(leftExpression, rightExpression);
				case "=":
					return Expression.Equal(leftExpression, rightExpression);
				case "<>":
					return Expression.NotEqual(leftExpression, rightExpression);
				case "&":
					return Expression.Call(
						typeof (string).GetMethod("Concat", new[] {typeof (string), typeof (string)}),
						leftExpression, rightExpression);
				case "and":
					return Expression.AndAlso(leftExpression, rightExpression);
				case "or":
					return Expression.OrElse(leftExpression, rightExpression);
			}
			return Expression.Block(leftExpression, rightExpression);
		}

		/// <summary>
		/// CONTAINS is a case-insensitive substring test using IndexOf from position 0, and BLANK
		/// tests for null or empty text. Any other function becomes a null constant.
		/// </summary>
		private Expression IlFunctionCallToExpressionTree(CILFunctionCall oIlFunctionCall,
			ParameterExpression respondentRecord,
			List<string> missingColumns)
		{
			string functionName = oIlFunctionCall.Token.Value;
			functionName = functionName.ToUpper();

			switch (functionName)
			{
				case "CONTAINS":
					{
						Expression left = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(0),
							respondentRecord, missingColumns);
						Expression right = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(1),
							respondentRecord, missingColumns);
						if (left == null || right == null)
							return null;
						MethodInfo containsMethod = typeof (string).GetMethod("IndexOf",
							new[] {typeof (string), typeof (int), typeof (StringComparison)});
						var expression = Expression.NotEqual(
							Expression.Call(left, containsMethod, right, Expression.Constant(0),
								Expression.Constant(StringComparison.OrdinalIgnoreCase)),
							Expression.Constant(-1));
						return expression;
					}
				case "BLANK":
					Expression expression2 = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(0),
						respondentRecord, missingColumns);
					if (expression2 == null)
						return null;
					MethodInfo nullorempty = typeof (object).GetMethod("ToString");
					Expression nullTest = Expression.Equal(expression2, Expression.Constant(null));
					Expression emptyTest = Expression.Equal(Expression.Call(expression2, nullorempty),
						Expression.Constant(""));
					return Expression.Or(nullTest, emptyTest);
				default:
					return Expression.Constant(null);
				
			}
		}

		#region binary respondent compression helpers

		/// <summary>
		/// Unpacks a stored string into the array. The split must produce at least length fields,
		/// and only the first length are copied; length defaults to the array's own length.
		/// </summary>
		private static void FillRespondentFieldData(string[] fieldData, byte[] data, int length = -1)
		{
			if (length == -1)
				length = fieldData.Length;
			Array.Copy(
				Encoding.UTF8.GetString(UnzipFieldData(data)).Split(new[] {"\0\0"}, StringSplitOptions.None),
				fieldData, length);
		}

		/// <summary>
		/// Inflates raw deflate data, with no zlib or gzip header, back to bytes.
		/// </summary>
		private static byte[] UnzipFieldData(byte[] zipped)
		{
			using (var output = new MemoryStream())
			{
				using (var input = new MemoryStream(zipped))
				{
					using (var uncompressor = new DeflateStream(input, CompressionMode.Decompress))
					{
						uncompressor.CopyTo(output);
					}
				}
				return output.ToArray();
			}
		}

		/// <summary>
		/// Disposes the prepared command and frees SQLite cache memory; the shared transaction
		/// stays open.
		/// </summary>
		private void EndBulkTransaction(SQLiteCommand bulkCommand)
		{
			bulkCommand.Dispose();
			m_connection.ReleaseMemory();
		}

		/// <summary>
		/// Returns the row at a zero-based position in sys_RespNum order, from the cache when it is
		/// there. Otherwise it fetches the row with LIMIT 1 OFFSET, recomputes segments and caches
		/// the array. A position past the end throws. A cached array is shared with the returned
		/// record, so changing its Data changes the cache entry.
		/// </summary>
		private RespondentRecord LoadRespondent(int sequentialRespondentNumber)
		{
			var record = new RespondentRecord(this);

			var data = (string[])m_respondentcache.Get(sequentialRespondentNumber.ToString());

			if (data != null)
			{
				record.Data = data;
			}
			else
			{

				using (SQLiteCommand command = m_connection.CreateCommand())
				{
					// OFFSET steps past every earlier row, so the cost grows with the position;
					// the cache saves repeating it.
					command.CommandText = $"SELECT data FROM field_data ORDER BY sys_RespNum LIMIT 1 OFFSET {sequentialRespondentNumber}";

					using (SQLiteDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							var field0 = (byte[])reader[0];

							record.Data = new string[ColumnCount];
							FillRespondentFieldData(record.Data, field0);

							foreach (KeyValuePair<string, Func<RespondentRecord, string>> pair in m_compiledSegments)
							{
								record.PutValue(pair.Key, pair.Value(record));
							}
						}
						else
						{
							throw new Exception("An error occured while reading respondent " + sequentialRespondentNumber);
						}
					}

					m_respondentcache[sequentialRespondentNumber.ToString()] = record.Data;
				}
			}
			record.SequentialRespondentNumber = sequentialRespondentNumber;
			return record;
		}

		/// <summary>
		/// Joins the fields with two NULs and compresses them; string.Join writes null entries as
		/// empty text, so nulls read back as empty strings.
		/// </summary>
		private static byte[] ZipFieldData(IEnumerable<string> fieldData)
		{
			return ZipFieldData(Encoding.UTF8.GetBytes(string.Join("\0\0", fieldData)));
		}

		/// <summary>
		/// Compresses as raw deflate. leaveOpen keeps the MemoryStream readable after the
		/// compressor's disposal flushes the final block.
		/// </summary>
		private static byte[] ZipFieldData(byte[] data)
		{
			using (var ms = new MemoryStream())
			{
				using (var compressor = new DeflateStream(ms, CompressionMode.Compress, true))
				{
					compressor.Write(data);
				}
				return ms.ToArray();
			}
		}

		#endregion

		/// <summary>
		/// Property text becomes a long if it parses as an integer, then a double through IsDouble,
		/// and otherwise stays a string: "2" gives 2L and "2.5" gives 2.5.
		/// </summary>
		private static object TryConvertType(string value)
		{
			long lresult;
			if (long.TryParse(value, out lresult))
				return lresult;

			double dresult;
			if (value.IsDouble(out dresult, false))
				return dresult;

			return value;
		}

		#endregion
	}
}
