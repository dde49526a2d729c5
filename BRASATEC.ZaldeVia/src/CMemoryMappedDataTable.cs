/*
 * Keeps a DataTable's rows as Deflate-compressed byte records in memory-mapped storage managed by
 * the base class, and exposes them as a list of DataRow. Add and the indexer setter serialize a
 * row and append it at the write position, recording its absolute position and length in an index
 * list. Select and the indexer getter read a record back through the read view and decode it into
 * a DataRow. Enumeration reuses a single scratch row in the schema table, so only one decoded row
 * exists at a time. A lock on the instance is taken around writes and is held for the whole of
 * each enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Logical row order is the order of m_oRows, not the order of bytes in the file, so reordering
    /// or removing entries never moves stored data.
    /// </summary>
    public class CMemoryMappedDataTable : CMemoryBackedObject, IList<DataRow>
    {
        public Object Tag { get; set; }

        /// <summary>
        /// Supplies the column layout and also serves as the one-row scratch table that Select
        /// filters on; the DataTable passed in therefore has its rows cleared and replaced during
        /// enumeration.
        /// </summary>
        private readonly DataTable m_oSchema;
        /// <summary>
        /// One entry per logical row: Position is the absolute offset of the compressed record and
        /// Size its length in bytes, so Count is this list's length.
        /// </summary>
        private readonly List<CMemoryBackedIndex> m_oRows;

        /// <summary>
        /// Rows are serialized one by one through Add while the constructor runs; the optional
        /// reporter gets one progress message per row, numbered from 1.
        /// </summary>
        public CMemoryMappedDataTable(DataTable schema, IEnumerable<DataRow> rows, IReporter reporter = null)
        {
            // Storage starts empty: no bytes written, both views at offset 0 and the view sized to
            // MinViewSize.
            MaxItemSize = 0;
            Size = 0;
            WriteOffset = 0;
            ReadViewOffset = 0;
            WriteViewOffset = 0;
            ViewSize = MinViewSize;

            m_oRows = new List<CMemoryBackedIndex>();
            // The first mapped file backs a single accessor shared by reads and writes until the
            // base class moves either view.
            MappedFile.Add(CreateNewFile());

            ReadViewAccessor = MappedFile[0].CreateViewAccessor(0, MinViewSize);
            WriteViewAccessor = ReadViewAccessor;

            int i = 1;
            m_oSchema = schema;
            foreach(DataRow row in rows)
            {
                if(reporter != null)
                {
                    reporter.SendMessage("Processing Respondent " + i);
                }
                Add(row);
                i++;
            }
        }

        public DataColumnCollection Columns
        {
            get
            {
                return m_oSchema.Columns;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<DataRow> GetEnumerator()
        {
            return Select().GetEnumerator();
        }

        /// <summary>
        /// Yields each stored row whose values match a DataView RowFilter expression; an empty
        /// expression applies no filter, so every row is yielded.
        /// </summary>
        public IEnumerable<DataRow> Select(string filterexpression = "")
        {
            if(m_oRows.Count > 0)
            {
                // Because this is an iterator, the lock is taken on the first MoveNext and held
                // until the enumeration finishes or is disposed, so writers on other threads wait;
                // the same thread may still re-enter, for example to read through the indexer
                // inside the loop.
                lock(this)
                {
                    byte[] bytes = new byte[0];
                    DataRow row;

                    // A row left in the scratch table by an enumeration that stopped early is
                    // dropped first, so stored row 0 is always decoded.
                    m_oSchema.Rows.Clear();

                    if(m_oSchema.Rows.Count > 0)
                    {
                        m_oSchema.DefaultView.RowFilter = filterexpression;

                        if(m_oSchema.DefaultView.Count == 1)
                        {
                            yield return m_oSchema.Rows[0];
                        }

                        row = m_oSchema.NewRow();
                    }
                    else
                    {
                        row = m_oSchema.NewRow();

                        bytes = new byte[m_oRows[0].Size];

                        // FilePosition is set before each read and the read offset is taken modulo
                        // ViewSize, so the read is relative to the current view rather than the
                        // file start.
                        FilePosition = m_oRows[0].Position;
                        ReadViewAccessor.Read(m_oRows[0].Position % ViewSize, bytes);

                        // Deserialize overwrites the fields of the one row instance, which is then
                        // placed in the scratch table so the filter can be evaluated on it.
                        Deserialize(bytes, row);

                        m_oSchema.Rows.Add(row);

                        // The filter is set once here and stays in effect while later rows are
                        // swapped in by the loop below.
                        m_oSchema.DefaultView.RowFilter = filterexpression;

                        // With exactly one row in the scratch table, a view count of 1 means that
                        // row passes the filter.
                        if(m_oSchema.DefaultView.Count == 1)
                        {
                            // The same DataRow instance is yielded for every match and is
                            // overwritten on the next MoveNext, so callers that keep rows must
                            // copy their values first.
                            yield return row;
                        }
                    }

                    for(int i = 1; i < m_oRows.Count; ++i)
                    {
                        // Taking the previous row out first keeps the scratch table at one row,
                        // which the view count test above depends on.
                        m_oSchema.Rows.RemoveAt(0);

                        // The buffer is resized to each record's stored length, since compressed
                        // rows differ in size.
                        Array.Resize(ref bytes, (int) m_oRows[i].Size);

                        FilePosition = m_oRows[i].Position;
                        ReadViewAccessor.Read(m_oRows[i].Position % ViewSize, bytes);

                        Deserialize(bytes, row);

                        m_oSchema.Rows.Add(row);

                        if(m_oSchema.DefaultView.Count == 1)
                        {
                            yield return row;
                        }
                    }

                    // This cleanup runs only when enumeration reaches the end; a loop that breaks
                    // early leaves the filter and the scratch row behind, which the Clear at the
                    // start of the next Select removes.
                    m_oSchema.DefaultView.RowFilter = "";
                    m_oSchema.Rows.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Same record walk as the filter overload, but each decoded scratch row is tested with the
        /// predicate; the predicate sees the reused row and should not keep a reference to it.
        /// </summary>
        public IEnumerable<DataRow> Select(Predicate<DataRow> predicate)
        {
            if(m_oRows.Count > 0)
            {
                lock(this)
                {
                    byte[] bytes = new byte[0];
                    DataRow row;

                    m_oSchema.Rows.Clear();

                    if(m_oSchema.Rows.Count > 0)
                    {
                        if(predicate(m_oSchema.Rows[0]))
                        {
                            yield return m_oSchema.Rows[0];
                        }

                        row = m_oSchema.NewRow();
                    }
                    else
                    {
                        row = m_oSchema.NewRow();

                        bytes = new byte[m_oRows[0].Size];

                        FilePosition = m_oRows[0].Position;
                        ReadViewAccessor.Read(m_oRows[0].Position % ViewSize, bytes);

                        Deserialize(bytes, row);

                        m_oSchema.Rows.Add(row);

                        if(predicate(row))
                        {
                            yield return row;
                        }
                    }

                    for(int i = 1; i < m_oRows.Count; ++i)
                    {
                        m_oSchema.Rows.RemoveAt(0);

                        Array.Resize(ref bytes, (int) m_oRows[i].Size);

                        FilePosition = m_oRows[i].Position;
                        ReadViewAccessor.Read(m_oRows[i].Position % ViewSize, bytes);

                        Deserialize(bytes, row);

                        m_oSchema.Rows.Add(row);

                        if(predicate(row))
                        {
                            yield return row;
                        }
                    }

                    m_oSchema.Rows.RemoveAt(0);
                }
            }
        }

        public void Add(DataRow item)
        {
            // Serialization reads only the given row, so it is done before taking the lock to keep
            // the locked section short.
            byte[] bytes = Serialize(item);

            lock(this)
            {
                // EnsureCapacity runs before WriteOffset and WriteViewOffset are read, so the
                // index records the position in effect after any capacity change.
                EnsureCapacity(bytes.Length);

                // The stored position is absolute while the write is relative to the view: with
                // WriteViewOffset 4096, WriteOffset 100 and a 50-byte record, the index gets 4196,
                // the bytes go to view offset 100 and WriteOffset becomes 150.
                m_oRows.Add(new CMemoryBackedIndex(WriteOffset + WriteViewOffset, bytes.Length));

                WriteViewAccessor.Write(WriteOffset, bytes);

                WriteOffset += bytes.Length;

                // Size totals the bytes of every live record; MaxItemSize is not changed here.
                Size += bytes.Length;
            }
        }

        /// <summary>
        /// Resets the index and every offset to the constructor's starting state and opens a new
        /// view of the first mapped file at offset 0 for both reading and writing.
        /// </summary>
        public void Clear()
        {
            lock(this)
            {
                m_oRows.Clear();
                MaxItemSize = 0;
                Size = 0;
                WriteOffset = 0;
                ReadViewOffset = 0;
                WriteViewOffset = 0;
                ViewSize = MinViewSize;

                // A new file is appended to MappedFile, while the new accessor is created on
                // MappedFile[0].
                MappedFile.Add(CreateNewFile());

                ReadViewAccessor = MappedFile[0].CreateViewAccessor(0, MinViewSize);
                WriteViewAccessor = ReadViewAccessor;
            }
        }

        /// <summary>
        /// Found by IndexOf, which decodes stored rows in order until one matches on column values.
        /// </summary>
        public bool Contains(DataRow item)
        {
            return IndexOf(item) != -1;
        }

        public void CopyTo(DataRow[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes only the first row whose values equal the item's, as found by IndexOf.
        /// </summary>
        public bool Remove(DataRow item)
        {
            int index = IndexOf(item);

            if(index != -1)
            {
                RemoveAt(index);
            }

            return index != -1;
        }

        public int Count
        {
            get
            {
                return m_oRows.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public int IndexOf(DataRow item)
        {
            // Compares column values against rows that Select yields, because those are reused
            // scratch rows.
            return Select().IndexOf(i => DataRowComparer.Default.Equals(item, i));
        }

        /// <summary>
        /// The row is appended at the end, then Swap is called with the target index and the
        /// appended row's position, the old count.
        /// </summary>
        public void Insert(int index, DataRow item)
        {
            int last = m_oRows.Count;

            Add(item);

            m_oRows.Swap(index, last);
        }

        /// <summary>
        /// Only the index entry is dropped; the record's bytes stay in storage and Size is not
        /// reduced.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_oRows.RemoveAt(index);
        }

        /// <summary>
        /// The getter returns a row that is independent of the scratch row, so it remains valid
        /// after later reads or enumerations.
        /// </summary>
        public DataRow this[int index]
        {
            get
            {
                // A schema clone gives the returned row its own table, so it can be added as a
                // full row without touching m_oSchema.
                DataTable schema = m_oSchema.Clone();

                DataRow row = schema.NewRow();
                byte[] bytes = new byte[m_oRows[index].Size];

                lock(this)
                {
                    // Reads the same way Select does: FilePosition first, then an offset modulo
                    // ViewSize, inside the lock so another read or write cannot change the view
                    // between the two steps.
                    FilePosition = m_oRows[index].Position;
                    ReadViewAccessor.Read(m_oRows[index].Position % ViewSize, bytes);
                    Deserialize(bytes, row);

                    schema.Rows.Add(row);
                }

                return row;
            }
            // The new value is appended as a new record and the index entry is repointed to it;
            // the old bytes stay in storage.
            set
            {
                byte[] bytes = Serialize(value);

                lock(this)
                {
                    EnsureCapacity(bytes.Length);

                    // Size drops by the old record's length and grows by the new one, so it tracks
                    // only records the index still points to.
                    Size -= m_oRows[index].Size;

                    m_oRows[index] = new CMemoryBackedIndex(WriteOffset + WriteViewOffset, bytes.Length);

                    WriteViewAccessor.Write(WriteOffset, bytes);

                    WriteOffset += bytes.Length;

                    Size += bytes.Length;
                }
            }
        }

        /// <summary>
        /// Encodes the row's stored columns in table order into one Deflate-compressed byte array;
        /// Deserialize must read the fields back in exactly this order.
        /// </summary>
        private static byte[] Serialize(DataRow row)
        {
            DataTable table = row.Table;

            using(MemoryStream xml = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream stays usable after the DeflateStream is
                // disposed, which flushes the compressed data.
                using(DeflateStream ds = new DeflateStream(xml, CompressionMode.Compress, true))
                {
                    foreach(DataColumn column in table.Columns)
                    {
                        // Columns with an Expression are computed by the table and are not stored.
                        if(String.IsNullOrEmpty(column.Expression))
                        {
                            // Nullable columns carry a leading boolean presence flag; a null
                            // writes only false and skips its value, while non-nullable columns
                            // have no flag.
                            if(column.AllowDBNull)
                            {
                                if(row.IsNull(column.ColumnName))
                                {
                                    ds.Write(false);
                                    continue;
                                }
                                else
                                {
                                    ds.Write(true);
                                }
                            }

                            // The type code from CMemoryBackedSerializer.TypeNumber picks the
                            // writer, and Deserialize switches on the same codes.
                            switch(CMemoryBackedSerializer.TypeNumber.Value[column.DataType])
                            {
                                case 0:
                                    ds.Write(row.Field<sbyte>(column.ColumnName));
                                    break;
                                case 1:
                                    ds.WriteByte(row.Field<byte>(column.ColumnName));
                                    break;
                                case 2:
                                    ds.Write(row.Field<short>(column.ColumnName));
                                    break;
                                case 3:
                                    ds.Write(row.Field<ushort>(column.ColumnName));
                                    break;
                                case 4:
                                    ds.Write(row.Field<int>(column.ColumnName));
                                    break;
                                case 5:
                                    ds.Write(row.Field<uint>(column.ColumnName));
                                    break;
                                case 6:
                                    ds.Write(row.Field<long>(column.ColumnName));
                                    break;
                                case 7:
                                    ds.Write(row.Field<ulong>(column.ColumnName));
                                    break;
                                case 8:
                                    ds.Write(row.Field<char>(column.ColumnName));
                                    break;
                                case 9:
                                    ds.Write(row.Field<float>(column.ColumnName));
                                    break;
                                case 10:
                                    ds.Write(row.Field<double>(column.ColumnName));
                                    break;
                                case 11:
                                    ds.Write(row.Field<decimal>(column.ColumnName));
                                    break;
                                case 12:
                                    ds.Write(row.Field<bool>(column.ColumnName));
                                    break;
                                case 13:
                                    ds.WriteString(row.Field<string>(column.ColumnName));
                                    break;
                            }
                        }
                    }
                }

                // The array is taken after the inner using ends, so it holds the complete
                // compressed output.
                return xml.ToArray();
            }
        }

        /// <summary>
        /// Fills an existing row from a record written by Serialize; the row must belong to a table
        /// with the same stored columns in the same order.
        /// </summary>
        private static void Deserialize(byte[] data, DataRow row)
        {
            DataTable table;

            using(MemoryStream ms = new MemoryStream())
            {
                using(MemoryStream xml = new MemoryStream(data))
                {
                    using(DeflateStream ds = new DeflateStream(xml, CompressionMode.Decompress, true))
                    {
                        // The whole record is decompressed into memory first, then read field by
                        // field.
                        ds.CopyTo(ms);
                    }
                }

                ms.Position = 0;

                table = row.Table;

                for(int i = 0; i < table.Columns.Count; ++i)
                {
                    if(String.IsNullOrEmpty(table.Columns[i].Expression))
                    {
                        bool isReadOnly = table.Columns[i].ReadOnly;

                        // ReadOnly is lifted for the assignment and restored on every path, so
                        // read-only columns can still be filled.
                        table.Columns[i].ReadOnly = false;

                        // When data ends early, the current column becomes DBNull and the method
                        // returns, leaving any later columns as they were.
                        if (ms.Position == ms.Length)
                        {
                            row[i] = DBNull.Value;
                            table.Columns[i].ReadOnly = isReadOnly;
                            return;
                        }

                        bool hasData = true;

                        // Only nullable columns have the presence flag, mirroring Serialize; other
                        // columns are read as always present.
                        if(table.Columns[i].AllowDBNull)
                        {
                            hasData = ms.ReadBoolean();
                        }

                        if(!hasData)
                        {
                            row[i] = DBNull.Value;
                            table.Columns[i].ReadOnly = isReadOnly;
                        }
                        else
                        {
                            switch(CMemoryBackedSerializer.TypeNumber.Value[table.Columns[i].DataType])
                            {
                                case 0:
                                    row.SetField<sbyte>(i, (sbyte) ms.ReadByte());
                                    break;
                                case 1:
                                    // The single byte is stored through SetField<int> rather than
                                    // SetField<byte>.
                                    row.SetField<int>(i, ms.ReadByte());
                                    break;
                                case 2:
                                    row.SetField<short>(i, ms.ReadInt16());
                                    break;
                                case 3:
                                    row.SetField<ushort>(i, ms.ReadUInt16());
                                    break;
                                case 4:
                                    row.SetField<int>(i, ms.ReadInt32());
                                    break;
                                case 5:
                                    row.SetField<uint>(i, ms.ReadUInt32());
                                    break;
                                case 6:
                                    row.SetField<long>(i, ms.ReadInt64());
                                    break;
                                case 7:
                                    row.SetField<ulong>(i, ms.ReadUInt64());
                                    break;
                                case 8:
                                    row.SetField<char>(i, ms.ReadChar());
                                    break;
                                case 9:
                                    row.SetField<float>(i, ms.ReadSingle());
                                    break;
                                case 10:
                                    row.SetField<double>(i, ms.ReadDouble());
                                    break;
                                case 11:
                                    row.SetField<decimal>(i, ms.ReadDecimal());
                                    break;
                                case 12:
                                    row.SetField<bool>(i, ms.ReadBoolean());
                                    break;
                                case 13:
                                    row.SetField<string>(i, ms.ReadString());
                                    break;
                            }

                            table.Columns[i].ReadOnly = isReadOnly;
                        }
                    }
                }
            }
        }
    }
}
