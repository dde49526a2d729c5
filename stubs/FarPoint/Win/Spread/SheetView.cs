// Stand-in for FarPoint.Win.Spread.SheetView (FarPoint Spread for WinForms): one sheet of the grid. It holds
// the cells' values, notes, cell types and styles, the rows and columns with their sizes, the spans, the
// headers, the active cell and the selection.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
  public class SheetView : ISupportInitialize
  {
    private static readonly GeneralCellType s_oGeneralCellType = new GeneralCellType();

    private Dictionary<long, CellInfo> m_oCells = new Dictionary<long, CellInfo>();
    private List<Row> m_oRows = new List<Row>();
    private List<Column> m_oColumns = new List<Column>();
    private readonly List<CellRange> m_oSpans = new List<CellRange>();
    private readonly List<CellRange> m_oSelections = new List<CellRange>();
    private int m_iRowCount;
    private int m_iColumnCount;
    private int m_iActiveRow;
    private int m_iActiveColumn;

    public SheetView()
    {
      Reset();
    }

    public SheetView(string sheetName)
      : this()
    {
      SheetName = sheetName;
    }

    internal event EventHandler Changed;

    public string SheetName { get; set; }
    public bool Protect { get; set; }
    public bool AutoUpdateNotes { get; set; }
    public bool AutoCalculation { get; set; }
    public bool AllowTableCorner { get; set; }
    public bool ColumnHeaderVisible { get; set; }
    public bool RowHeaderVisible { get; set; }
    public Color GrayAreaBackColor { get; set; }
    public Color LockBackColor { get; set; }
    public Model.SelectionPolicy SelectionPolicy { get; set; }
    public int FrozenRowCount { get; set; }
    public int FrozenColumnCount { get; set; }
    public StyleInfo DefaultStyle { get; private set; }
    public SheetColumnHeader ColumnHeader { get; private set; }
    public SheetRowHeader RowHeader { get; private set; }
    public Cells Cells { get; private set; }
    public Rows Rows { get; private set; }
    public Columns Columns { get; private set; }

    public int RowCount
    {
      get { return m_iRowCount; }
      set
      {
        if (value < m_iRowCount)
        {
          RemoveRows(value, m_iRowCount - value);
        }
        m_iRowCount = Math.Max(0, value);
        OnChanged();
      }
    }

    public int ColumnCount
    {
      get { return m_iColumnCount; }
      set
      {
        if (value < m_iColumnCount)
        {
          RemoveColumns(value, m_iColumnCount - value);
        }
        m_iColumnCount = Math.Max(0, value);
        OnChanged();
      }
    }

    public int ActiveRowIndex
    {
      get { return m_iActiveRow; }
      set { m_iActiveRow = value; OnChanged(); }
    }

    public int ActiveColumnIndex
    {
      get { return m_iActiveColumn; }
      set { m_iActiveColumn = value; OnChanged(); }
    }

    public Cell ActiveCell => m_iRowCount > 0 && m_iColumnCount > 0 ? Cells[m_iActiveRow, m_iActiveColumn] : null;

    public Row ActiveRow => m_iRowCount > 0 ? Rows[m_iActiveRow] : null;

    public Column ActiveColumn => m_iColumnCount > 0 ? Columns[m_iActiveColumn] : null;

    /// <summary>Puts the sheet back to one without cells, rows, columns, spans or selection.</summary>
    public void Reset()
    {
      m_oCells = new Dictionary<long, CellInfo>();
      m_oRows = new List<Row>();
      m_oColumns = new List<Column>();
      m_oSpans.Clear();
      m_oSelections.Clear();
      m_iRowCount = 500;
      m_iColumnCount = 26;
      m_iActiveRow = 0;
      m_iActiveColumn = 0;
      FrozenRowCount = 0;
      FrozenColumnCount = 0;
      ColumnHeaderVisible = true;
      RowHeaderVisible = true;
      AutoUpdateNotes = true;
      AutoCalculation = true;
      AllowTableCorner = true;
      GrayAreaBackColor = SystemColors.ControlDark;
      LockBackColor = Color.Empty;
      DefaultStyle = new StyleInfo();
      ColumnHeader = new SheetColumnHeader();
      RowHeader = new SheetRowHeader();
      Cells = new Cells(this);
      Rows = new Rows(GetRow, () => m_iRowCount);
      Columns = new Columns(GetColumn, () => m_iColumnCount);
      OnChanged();
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
      OnChanged();
    }

    public void SetActiveCell(int row, int column)
    {
      m_iActiveRow = row;
      m_iActiveColumn = column;
      OnChanged();
    }

    public void AddSpanCell(int row, int column, int rowCount, int columnCount)
    {
      m_oSpans.RemoveAll(s => s.Row == row && s.Column == column);
      m_oSpans.Add(new CellRange(row, column, rowCount, columnCount));
      OnChanged();
    }

    public CellRange GetSpanCell(int row, int column)
    {
      return m_oSpans.FirstOrDefault(s => s.Contains(row, column));
    }

    internal IList<CellRange> Spans => m_oSpans;

    public void AddSelection(int row, int column, int rowCount, int columnCount)
    {
      m_oSelections.Add(new CellRange(row, column, rowCount, columnCount));
      OnChanged();
    }

    public CellRange GetSelection(int index)
    {
      return index >= 0 && index < m_oSelections.Count ? m_oSelections[index] : null;
    }

    public CellRange[] GetSelections()
    {
      return m_oSelections.ToArray();
    }

    public void ClearSelection()
    {
      m_oSelections.Clear();
      OnChanged();
    }

    public void AddRows(int row, int count)
    {
      ShiftRows(row, count);
      m_iRowCount += count;
      OnChanged();
    }

    public void RemoveRows(int row, int count)
    {
      if (count <= 0 || row >= m_iRowCount)
      {
        return;
      }
      count = Math.Min(count, m_iRowCount - row);
      ShiftRows(row + count, -count);
      m_iRowCount -= count;
      if (m_iActiveRow >= m_iRowCount)
      {
        m_iActiveRow = Math.Max(0, m_iRowCount - 1);
      }
      OnChanged();
    }

    public void AddColumns(int column, int count)
    {
      ShiftColumns(column, count);
      m_iColumnCount += count;
      OnChanged();
    }

    public void RemoveColumns(int column, int count)
    {
      if (count <= 0 || column >= m_iColumnCount)
      {
        return;
      }
      count = Math.Min(count, m_iColumnCount - column);
      ShiftColumns(column + count, -count);
      m_iColumnCount -= count;
      if (m_iActiveColumn >= m_iColumnCount)
      {
        m_iActiveColumn = Math.Max(0, m_iColumnCount - 1);
      }
      OnChanged();
    }

    public object GetValue(int row, int column)
    {
      return PeekCell(row, column)?.Value;
    }

    public void SetValue(int row, int column, object value)
    {
      GetCell(row, column).Value = value;
      OnChanged();
    }

    public string GetText(int row, int column)
    {
      return GetCellType(row, column).Format(GetValue(row, column));
    }

    public void SetText(int row, int column, string value)
    {
      GetCell(row, column).Value = GetCellType(row, column).Parse(value);
      OnChanged();
    }

    /// <summary>The size the cell's text needs in the cell's font, as its cell type measures it.</summary>
    public Size GetPreferredCellSize(int row, int column)
    {
      using (Bitmap bmp = new Bitmap(1, 1))
      using (Graphics g = Graphics.FromImage(bmp))
      {
        return GetCellType(row, column).GetPreferredSize(g, Size.Empty, GetAppearance(row, column), GetValue(row, column), 1f);
      }
    }

    /// <summary>
    /// Writes the sheet as delimited text, one line a row, each cell's text as shown; a cell holding
    /// the delimiter, a quote or a line break is put in quotes with its quotes doubled (as in .csv).
    /// </summary>
    public void SaveTextFile(string fileName, string columnDelimiter)
    {
      using (StreamWriter oWriter = new StreamWriter(fileName, false, Encoding.UTF8))
      {
        for (int r = 0; r < m_iRowCount; r++)
        {
          StringBuilder oLine = new StringBuilder();
          for (int c = 0; c < m_iColumnCount; c++)
          {
            if (c > 0)
            {
              oLine.Append(columnDelimiter);
            }
            string strText = GetText(r, c);
            if (strText.Contains(columnDelimiter) || strText.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
            {
              strText = "\"" + strText.Replace("\"", "\"\"") + "\"";
            }
            oLine.Append(strText);
          }
          oWriter.WriteLine(oLine.ToString());
        }
      }
    }

    // ---- storage used by Cell, FpSpread and the Excel and text writers ----

    internal void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    private static long Key(int row, int column)
    {
      return ((long)row << 32) | (uint)column;
    }

    internal CellInfo PeekCell(int row, int column)
    {
      CellInfo oInfo;
      return m_oCells.TryGetValue(Key(row, column), out oInfo) ? oInfo : null;
    }

    internal CellInfo GetCell(int row, int column)
    {
      long lKey = Key(row, column);
      CellInfo oInfo;
      if (!m_oCells.TryGetValue(lKey, out oInfo))
      {
        oInfo = new CellInfo();
        m_oCells[lKey] = oInfo;
      }
      return oInfo;
    }

    internal IEnumerable<KeyValuePair<int, int>> UsedCells()
    {
      return m_oCells.Keys.Select(k => new KeyValuePair<int, int>((int)(k >> 32), (int)(k & 0xffffffff)));
    }

    internal Row PeekRow(int row)
    {
      return row < m_oRows.Count ? m_oRows[row] : null;
    }

    internal Column PeekColumn(int column)
    {
      return column < m_oColumns.Count ? m_oColumns[column] : null;
    }

    private Row GetRow(int row)
    {
      while (m_oRows.Count <= row)
      {
        m_oRows.Add(null);
      }
      return m_oRows[row] ?? (m_oRows[row] = new Row(row));
    }

    private Column GetColumn(int column)
    {
      while (m_oColumns.Count <= column)
      {
        m_oColumns.Add(null);
      }
      return m_oColumns[column] ?? (m_oColumns[column] = new Column(column));
    }

    internal BaseCellType GetCellType(int row, int column)
    {
      return PeekCell(row, column)?.CellType ?? PeekRow(row)?.CellType ?? PeekColumn(column)?.CellType ?? s_oGeneralCellType;
    }

    internal Color GetBackColor(int row, int column)
    {
      return PeekCell(row, column)?.BackColor ?? PeekRow(row)?.BackColorSet ?? PeekColumn(column)?.BackColorSet ?? DefaultStyle.BackColor;
    }

    internal Color GetForeColor(int row, int column)
    {
      return PeekCell(row, column)?.ForeColor ?? DefaultStyle.ForeColor;
    }

    internal Font GetFont(int row, int column)
    {
      return PeekCell(row, column)?.Font ?? PeekRow(row)?.Font ?? PeekColumn(column)?.Font ?? DefaultStyle.Font;
    }

    internal CellHorizontalAlignment GetHorizontalAlignment(int row, int column)
    {
      return PeekCell(row, column)?.HorizontalAlignment ?? PeekRow(row)?.HorizontalAlignmentSet ?? PeekColumn(column)?.HorizontalAlignmentSet ?? DefaultStyle.HorizontalAlignment;
    }

    internal CellVerticalAlignment GetVerticalAlignment(int row, int column)
    {
      return PeekCell(row, column)?.VerticalAlignment ?? PeekRow(row)?.VerticalAlignmentSet ?? PeekColumn(column)?.VerticalAlignmentSet ?? DefaultStyle.VerticalAlignment;
    }

    internal bool GetLocked(int row, int column)
    {
      return PeekCell(row, column)?.Locked ?? PeekRow(row)?.LockedSet ?? PeekColumn(column)?.LockedSet ?? false;
    }

    internal Appearance GetAppearance(int row, int column)
    {
      CellHorizontalAlignment eAlign = GetHorizontalAlignment(row, column);
      if (eAlign == CellHorizontalAlignment.General)
      {
        eAlign = GetValue(row, column) is double || GetCellType(row, column) is NumberCellType ? CellHorizontalAlignment.Right : CellHorizontalAlignment.Left;
      }
      TextCellType oText = GetCellType(row, column) as TextCellType;
      return new Appearance
      {
        BackColor = GetBackColor(row, column),
        ForeColor = GetForeColor(row, column),
        Font = GetFont(row, column) ?? Control.DefaultFont,
        HorizontalAlignment = eAlign,
        VerticalAlignment = GetVerticalAlignment(row, column),
        WordWrap = oText != null && oText.WordWrap
      };
    }

    // Moves every cell, row, span and selection at or after iFrom by iBy rows; rows that a negative
    // shift covers are dropped.
    private void ShiftRows(int iFrom, int iBy)
    {
      var oCells = new Dictionary<long, CellInfo>();
      foreach (var kv in m_oCells)
      {
        int r = (int)(kv.Key >> 32);
        int c = (int)(kv.Key & 0xffffffff);
        if (r < iFrom + Math.Min(0, iBy))
        {
          oCells[kv.Key] = kv.Value;
        }
        else if (r >= iFrom)
        {
          oCells[Key(r + iBy, c)] = kv.Value;
        }
      }
      m_oCells = oCells;
      if (iFrom < m_oRows.Count)
      {
        if (iBy > 0)
        {
          m_oRows.InsertRange(iFrom, new Row[iBy]);
        }
        else
        {
          m_oRows.RemoveRange(iFrom + iBy, -iBy);
        }
      }
      for (int i = 0; i < m_oRows.Count; i++)
      {
        if (m_oRows[i] != null)
        {
          m_oRows[i].Index = i;
        }
      }
      ShiftRanges(m_oSpans, true, iFrom, iBy);
      ShiftRanges(m_oSelections, true, iFrom, iBy);
    }

    private void ShiftColumns(int iFrom, int iBy)
    {
      var oCells = new Dictionary<long, CellInfo>();
      foreach (var kv in m_oCells)
      {
        int r = (int)(kv.Key >> 32);
        int c = (int)(kv.Key & 0xffffffff);
        if (c < iFrom + Math.Min(0, iBy))
        {
          oCells[kv.Key] = kv.Value;
        }
        else if (c >= iFrom)
        {
          oCells[Key(r, c + iBy)] = kv.Value;
        }
      }
      m_oCells = oCells;
      if (iFrom < m_oColumns.Count)
      {
        if (iBy > 0)
        {
          m_oColumns.InsertRange(iFrom, new Column[iBy]);
        }
        else
        {
          m_oColumns.RemoveRange(iFrom + iBy, -iBy);
        }
      }
      for (int i = 0; i < m_oColumns.Count; i++)
      {
        if (m_oColumns[i] != null)
        {
          m_oColumns[i].Index = i;
        }
      }
      ShiftRanges(m_oSpans, false, iFrom, iBy);
      ShiftRanges(m_oSelections, false, iFrom, iBy);
    }

    private static void ShiftRanges(List<CellRange> oRanges, bool bRows, int iFrom, int iBy)
    {
      int iGone = iFrom + Math.Min(0, iBy);
      oRanges.RemoveAll(r => (bRows ? r.Row : r.Column) >= iGone && (bRows ? r.Row : r.Column) < iFrom);
      foreach (CellRange r in oRanges)
      {
        if (bRows && r.Row >= iFrom)
        {
          r.Row += iBy;
        }
        else if (!bRows && r.Column >= iFrom)
        {
          r.Column += iBy;
        }
      }
    }
  }
}
